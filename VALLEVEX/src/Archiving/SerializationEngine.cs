/*
 * Saves and loads an archive file that holds the analysis state. ExportReportData gathers the
 * global collections and the current report's properties into an IOData and passes it to
 * WriteIODataFile; PopulateIOData reads it back through ReadIOData and fills any gaps. The file
 * starts with a 10-byte header: the first two bytes are zero and the next eight hold the offset of
 * the main segment. Between the header and that offset sits a smaller IOTestData segment with only
 * the property dictionaries and start time, which ReadIOTestData can load alone. Both segments are
 * gzip-compressed and then Rijndael-encrypted with a key and IV built by
 * ByteToStringWithPrecision, so the writer and the readers must agree on that string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.Serialization;
using VALLEVEX.IO.Serialization.Events;
using VALLEVEX.IO.Serialization.NoisyRegions;
using VALLEVEX.IO.Serialization.TemplatesAndBeats;

namespace Archiving
{

	internal static class SerializationEngine
	{
		#region SaveIOData

		/// <summary>
		/// The flags SetValues | Valid keep only properties that were set and pass validation, so
		/// each dictionary can be smaller than its object's full property list.
		/// </summary>
		public static void ExportReportData(string pFilePath)
		{
			IOData lIOData = new IOData();
			lIOData.tbc = new TemplatesAndBeatsSerializableCollection(Collections.GlobalTemplatesList);
			lIOData.nrpac = new NoisyRegionsSerializableCollection(Collections.GlobalPreAnalysysNoisyRegionCollection);
			lIOData.nrc = new NoisyRegionsSerializableCollection(Collections.GlobalNoisyRegionCollection);
			lIOData.ec = new EventsSerializableCollection(Collections.GlobalEventCollectionList);
			lIOData.dec = new EventsSerializableCollection(Collections.GlobalDeletedEventCollectionList);
			SerializationHelper.FillPropertyDictionary(out lIOData.analysisDataPropertiesDictionary, ReportData.CurrentAnalysisData, PropertyFilterOptions.SetValues | PropertyFilterOptions.Valid);
			SerializationHelper.FillPropertyDictionary(out lIOData.patientPropertiesDictionary, ReportData.CurrentPatient, PropertyFilterOptions.SetValues | PropertyFilterOptions.Valid);
			SerializationHelper.FillPropertyDictionary(out lIOData.studyPropertiesDictionary, ReportData.CurrentStudy, PropertyFilterOptions.SetValues | PropertyFilterOptions.Valid);
			lIOData.BaseStartTime = FileData.BaseDateTime;
			SerializationEngine.WriteIODataFile(lIOData, pFilePath);
		}

		/// <summary>
		/// pRetVal is replaced outright, not merged. Missing event and noisy-region collections
		/// become empty ones, so callers can iterate without null checks.
		/// </summary>
		public static void PopulateIOData(string pFilePath, ref IOData pRetVal)
		{
			pRetVal = SerializationEngine.ReadIOData(pFilePath);
			if (pRetVal.ec == null)
			{
				pRetVal.ec = new EventsSerializableCollection();
			}
			if (pRetVal.dec == null)
			{
				pRetVal.dec = new EventsSerializableCollection();
			}
			if (pRetVal.nrc == null)
			{
				pRetVal.nrc = new NoisyRegionsSerializableCollection();
			}
			if (pRetVal.nrpac == null)
			{
				pRetVal.nrpac = new NoisyRegionsSerializableCollection();
			}
			// Decoding goes on only when the file carries raw test bytes but no stored templates
			// collection; otherwise the result is returned as read.
			if (pRetVal.test == null || pRetVal.tbc != null)
			{
				return;
			}

			Stopwatch lStopwatch = Stopwatch.StartNew();
			MemoryStream lMemoryStream = new MemoryStream();

			lMemoryStream.Write(pRetVal.test, 0, pRetVal.test.Length);
			lMemoryStream.Position = 0L;
			// The three reads share one stream and must stay in this order, because each continues
			// where the previous one stopped. The templates reader gets the Count of a list taken
			// from the analysis-data dictionary, and a missing key throws KeyNotFoundException.
			pRetVal.tbc = TemplatesAndBeatsSerializableCollection.ReadFromStream(
				lMemoryStream, ((List<bool>)pRetVal.analysisDataPropertiesDictionary[Resources2.StringTable.ubw(54770)]).Count);
			// This overwrites ec and dec even though the checks above already set them to empty
			// collections.
			pRetVal.ec = EventsSerializableCollection.ReadFromStream(lMemoryStream);
			pRetVal.dec = EventsSerializableCollection.ReadFromStream(lMemoryStream);
			Trace.WriteLine(Resources2.StringTable.ubw(74828) + lStopwatch.Elapsed.ToString());
		}

		/// <summary>
		/// Errors are logged with Trace. A missing directory or denied access is rethrown as a
		/// plain Exception with a fixed message; any other error is rethrown as caught.
		/// </summary>
		public static void WriteIODataFile(IOData pIOData, string pFilePath)
		{
			try
			{
				// The summary object shares its dictionaries by reference with pIOData, so the
				// same content lands in both segments.
				IOTestData temp = new IOTestData();
				temp.patientPropertiesDictionary = pIOData.patientPropertiesDictionary;
				temp.analysisDataPropertiesDictionary = pIOData.analysisDataPropertiesDictionary;
				temp.studyPropertiesDictionary = pIOData.studyPropertiesDictionary;
				temp.BaseStartTime = pIOData.BaseStartTime;
				IOTestData lIOTestData = temp;

				Stopwatch lStopwatch = Stopwatch.StartNew();
				using (FileStream lFileStream = new FileStream(pFilePath, FileMode.Create, FileAccess.Write))
				{
					// Ten zero bytes reserve the header. Bytes 0-1 stay zero as the marker the
					// readers check, and bytes 2-9 are overwritten with the offset below.
					byte[] indexPlaceholder = new byte[10];
					lFileStream.Write(indexPlaceholder, 0, indexPlaceholder.Length);

					using MemoryStream memoryStream = new MemoryStream();
					// The summary is encrypted into memory first, so its length, and with it the
					// main segment's offset, is known before anything follows it in the file.
					using (RijndaelManaged rijndaelManagedInner = new RijndaelManaged())
					using (CryptoStream cryptoStreamInner = new CryptoStream(
						memoryStream, rijndaelManagedInner.CreateEncryptor(Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8)), Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8))), CryptoStreamMode.Write))
					using (GZipStream gZipStreamInner = new GZipStream(cryptoStreamInner, CompressionMode.Compress))
					{
						// Leaving this block disposes the gzip stream and then the crypto stream,
						// which flushes the last compressed data and the final padded cipher
						// block. ToArray must come after that, or the segment is cut short.
						DataContractSerializer dataContractSerializer1 = new DataContractSerializer(typeof(IOTestData));
						dataContractSerializer1.WriteObject(gZipStreamInner, lIOTestData);
					}
					var memoryStreamBytes = memoryStream.ToArray();
					lFileStream.Write(memoryStreamBytes, 0, memoryStreamBytes.Length);
					// Example: a 1000-byte encrypted summary ends at position 1010, so 1010 goes
					// into bytes 2-9 and ReadIOTestData later reads 1010 - 10 = 1000 bytes.
					long index = lFileStream.Position;
					byte[] indexBytes = BitConverter.GetBytes(index);
					// BitConverter writes the offset in the machine's byte order, and the readers
					// decode it with BitConverter the same way.
					lFileStream.Seek(2, SeekOrigin.Begin);
					lFileStream.Write(indexBytes, 0, indexBytes.Length);

					// move pointer in file
					lFileStream.Seek(index, SeekOrigin.Begin);

					using RijndaelManaged rijndaelManaged = new RijndaelManaged();
					using CryptoStream cryptoStream = new CryptoStream(
						lFileStream, rijndaelManaged.CreateEncryptor(Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8)), Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8))), CryptoStreamMode.Write);
					using GZipStream gZipStream = new GZipStream(cryptoStream, CompressionMode.Compress);
					// The main segment goes straight from the offset onward through the gzip and
					// crypto streams into the file; their disposal at the end of the block flushes
					// it.
					DataContractSerializer contractSerializer = new DataContractSerializer(typeof(IOData));
					contractSerializer.WriteObject(gZipStream, pIOData);
				}

				lStopwatch.Stop();
				Trace.WriteLine("SaveIOData: " + lStopwatch.Elapsed.ToString());
			}
			catch (DirectoryNotFoundException dnfException)
			{
				Trace.WriteLine("SerializationHelper // " + dnfException.Source + " // " + dnfException.Message);
				throw new Exception("FILE SAVE ERROR FILE PATH");
			}
			catch (UnauthorizedAccessException uaException)
			{
				Trace.WriteLine("SerializationHelper // " + uaException.Source + " // " + uaException.Message);
				throw new Exception("FILE SAVE ERROR INVALID CHARACTERS");
			}
			catch (Exception exception)
			{
				Trace.WriteLine("SerializationHelper // " + exception.Source + " // " + exception.Message);
				throw exception;
			}
		}

		/// <summary>
		/// Builds the same header, summary and offset layout as WriteIODataFile, but in memory and
		/// with neither compression nor encryption, so the decrypting readers in this class do not
		/// read it. The returned stream is left positioned at its end.
		/// </summary>
		public static MemoryStream SerializeToMemoryStream(IOData pIOData)
		{
			try
			{
				IOTestData temp = new IOTestData();
				temp.patientPropertiesDictionary = pIOData.patientPropertiesDictionary;
				temp.analysisDataPropertiesDictionary = pIOData.analysisDataPropertiesDictionary;
				temp.studyPropertiesDictionary = pIOData.studyPropertiesDictionary;
				temp.BaseStartTime = pIOData.BaseStartTime;
				IOTestData pIOTestData = temp;

				Stopwatch lStopwatch = Stopwatch.StartNew();
				// Serialize the object into a memory stream. 
				MemoryStream memoryStream = new MemoryStream();


				byte[] indexPlaceholder = new byte[10];
				memoryStream.Write(indexPlaceholder, 0, indexPlaceholder.Length);

				MemoryStream memoryStreamInner = new MemoryStream();
				DataContractSerializer dataContractSerializer1 = new DataContractSerializer(typeof(IOTestData));
				dataContractSerializer1.WriteObject(memoryStreamInner, pIOTestData);
				var memoryStreamBytes = memoryStreamInner.ToArray();
				memoryStream.Write(memoryStreamBytes, 0, memoryStreamBytes.Length);

				// Here the offset is 10 plus the length of the uncompressed summary XML.
				long index = memoryStream.Position;

				byte[] indexBytes = BitConverter.GetBytes(index);
				memoryStream.Seek(2, SeekOrigin.Begin);
				memoryStream.Write(indexBytes, 0, indexBytes.Length);

				memoryStream.Seek(index, SeekOrigin.Begin);

				DataContractSerializer contractSerializer = new DataContractSerializer(typeof(IOData));
				contractSerializer.WriteObject(memoryStream, pIOData);
				lStopwatch.Stop();
				Trace.WriteLine("SaveIOTestData: " + lStopwatch.Elapsed.ToString());
				return memoryStream;
			}
			catch (DirectoryNotFoundException dnfException)
			{
				Trace.WriteLine("SerializationHelper // " + dnfException.Source + " // " + dnfException.Message);
				throw new Exception("FILE SAVE ERROR FILE PATH");
			}
			catch (UnauthorizedAccessException uaException)
			{
				Trace.WriteLine("SerializationHelper // " + uaException.Source + " // " + uaException.Message);
				throw new Exception("FILE SAVE ERROR INVALID CHARACTERS");
			}
			catch (Exception exception)
			{
				Trace.WriteLine("SerializationHelper // " + exception.Source + " // " + exception.Message);
				throw exception;
			}
		}



		/// <summary>
		/// A file that starts with two zero bytes is read from the stored offset, skipping the
		/// summary; any other file is read from byte 0 as one encrypted, compressed IOData segment.
		/// The result is null if the deserialized object is not an IOData.
		/// </summary>
		public static IOData ReadIOData(string pFilePath)
		{
			try
			{
				IOData retVal = null;
				Stopwatch lStopwatch = Stopwatch.StartNew();
				XmlReader lXmlReader = null;
				DataContractSerializer contractSerializer = null;
				using (FileStream lFileStream = new FileStream(pFilePath, FileMode.Open, FileAccess.Read))
				{
					// Read header byte 
					if (lFileStream.ReadByte() == 0
						&& lFileStream.ReadByte() == 0)
					{
						// read byte uint64 start data
						long start = 0;
						var bufferLong = BitConverter.GetBytes(start);
						// Reads bytes 2-9, the eight bytes after the marker, into a buffer sized
						// for an Int64.
						lFileStream.Read(bufferLong, 0, bufferLong.Length);
						start = BitConverter.ToInt64(bufferLong, 0);
						lFileStream.Seek(start, SeekOrigin.Begin);
					}
					else
					{
						lFileStream.Seek(0, SeekOrigin.Begin);
						lFileStream.Flush();
					}

					Trace.WriteLine("GetIOData1: " + lStopwatch.Elapsed.ToString());

					using RijndaelManaged rijndaelManaged = new RijndaelManaged();
					using CryptoStream cryptoStream = new CryptoStream(
					  lFileStream, rijndaelManaged.CreateDecryptor(Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8)), Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8))), CryptoStreamMode.Read);
					using GZipStream memoryStream1 = new GZipStream(cryptoStream, CompressionMode.Decompress);
					contractSerializer = new DataContractSerializer(typeof(IOData));
					using XmlReader dictionaryReader = XmlReader.Create(memoryStream1);
					retVal = contractSerializer.ReadObject(dictionaryReader) as IOData;
				}
				contractSerializer = null;
				lXmlReader = null;
				lStopwatch.Stop();
				Trace.WriteLine("GetIOData2: " + lStopwatch.Elapsed.ToString());
				return retVal;

			}
			catch (Exception exception)
			{
				Trace.WriteLine("SerializationHelper // " + exception.Source + " // " + exception.Message);
				throw exception;
			}
		}

		/// <summary>
		/// Decodes only the summary segment, the bytes between the 10-byte header and the stored
		/// offset. It returns null for a file without the two-zero-byte marker.
		/// </summary>
		public static IOTestData ReadIOTestData(string pFilePath)
		{
			IOTestData retVal = null;
			try
			{
				using FileStream lFileStream = new FileStream(pFilePath, FileMode.Open, FileAccess.Read);
				if (lFileStream.ReadByte() == 0
					&& lFileStream.ReadByte() == 0)
				{
					long start = 0;
					byte[] bufferLong = BitConverter.GetBytes(start);
					lFileStream.Read(bufferLong, 0, bufferLong.Length);
					start = BitConverter.ToInt64(bufferLong, 0);

					// The summary length is the offset minus the header; an offset below 10 makes
					// the array size negative and throws.
					byte[] bufferWhole = new byte[start - 10];
					lFileStream.Read(bufferWhole, 0, bufferWhole.Length);

					using MemoryStream memoryStream = new MemoryStream(bufferWhole);
					using RijndaelManaged rijndaelManaged = new RijndaelManaged();
					using CryptoStream cryptoStream = new CryptoStream(
					  memoryStream, rijndaelManaged.CreateDecryptor(Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8)),
					  Encoding.ASCII.GetBytes(ByteToStringWithPrecision(8))), CryptoStreamMode.Read);
					using GZipStream memoryStream1 = new GZipStream(cryptoStream, CompressionMode.Decompress);
					DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(IOTestData));

					using XmlReader dictionaryReader = XmlReader.Create(memoryStream1);

					retVal = dataContractSerializer.ReadObject(dictionaryReader) as IOTestData;

				}
				else
				{
					lFileStream.Seek(0, SeekOrigin.Begin);
					lFileStream.Flush();
				}
			}
			catch (Exception exception)
			{
				Trace.WriteLine("SerializationHelper // " + exception.Source + " // " + exception.Message);
				throw exception;
			}
			return retVal;
		}

		/// <summary>
		/// Builds the string whose ASCII bytes serve as both key and IV for every encryptor and
		/// decryptor in this class, so changing it leaves existing archives unreadable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ByteToStringWithPrecision(int precision)
		{
			decimal s = 0;
			for (int i = 0; i <= precision; i++)
			{
				s = s + (decimal)(i * Math.Pow(10, i));
				if (i == 8)
				{
					// Once i reaches 8, this loop adds descending digits at ever higher powers of
					// ten and advances i past precision, which ends the outer loop after this
					// pass.
					for (int d = precision; d > 0; d--)
					{
						i = i + 1;
						s = s + (decimal)(d * Math.Pow(10, i));
					}
				}
			}
			// For precision 8 every term is a whole number, so TrimEnd drops trailing zero digits
			// of the integer itself, not decimal places.
			return s.ToString().TrimEnd('0');
		}

		/// <summary>
		/// Round-trips a [Serializable] object graph through BinaryFormatter as a byte array;
		/// DeserializeBinary is the inverse.
		/// </summary>
		public static byte[] SerializeBinary(object obj)
		{
			MemoryStream ms = new MemoryStream();
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, obj);

			return ms.ToArray();
		}

		public static object DeserializeBinary(byte[] arrBytes)
		{
			MemoryStream memStream = new MemoryStream();
			memStream.Write(arrBytes, 0, arrBytes.Length);
			// The rewind is required: writing left the position at the end, and Deserialize reads
			// from the current position.
			memStream.Seek(0, SeekOrigin.Begin);
			BinaryFormatter binForm = new BinaryFormatter();

			return binForm.Deserialize(memStream);
		}

		#endregion
	}
}
