/*
 * Turns an object graph into a byte array with BinaryFormatter and back, using a fresh in-memory
 * stream for each call. Both public methods are Synchronized, which for static methods locks on
 * the type, so a serialize and a deserialize never run at the same time.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ECGalgProc.Detection.Data
{
	public static class SerializationHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static byte[] SerializeObjectToByteArray(Object obj)
		{
			MemoryStream memStream;
			BinaryFormatter bf;

			memStream = new MemoryStream();
			bf = new BinaryFormatter();
			SerializeTo(bf, memStream, obj);

			// ToArray copies every written byte regardless of the stream position.
			return memStream.ToArray();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static Object DeSerializeByteArrayToObject(byte[] byteArray)
		{
			MemoryStream memStream;
			BinaryFormatter bf;

			memStream = new MemoryStream();
			// A null array throws here when byteArray.Length is read, and an empty array leaves
			// nothing for Deserialize to read, so it fails.
			memStream.Write(byteArray, 0, byteArray.Length);
			// Write leaves the position at the end of the data, so without rewinding Deserialize
			// would find nothing to read.
			memStream.Seek(0, SeekOrigin.Begin);
			bf = new BinaryFormatter();

			return DeserializeFrom(bf, memStream);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SerializeTo(object formatter, object stream, object graph)
		{
			((BinaryFormatter)formatter).Serialize((Stream)stream, graph);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object DeserializeFrom(object formatter, object stream)
		{
			return ((BinaryFormatter)formatter).Deserialize((Stream)stream);
		}
	}
}
