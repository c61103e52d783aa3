/*
 * Reads a Datrix Holter ECG recording into the base DataReader's fields. GetFormat picks VX3, VNL
 * or VX3Plus from the file name, first by exact match against fixed names and then by fragments of
 * the lower-cased name without extension. LoadVersion3Header then reads a companion header file
 * for sample rate, resolution and pacer flag, and for VX3Plus also the start time, patient name
 * and recorder serial. LoadVersion4Header decodes the sample file by format into FBuffer. Both
 * header loaders branch on DataFormat, so the constructor runs GetFormat first, and the sample
 * decoding uses the Resolution set by the version-3 step.
 */
#define TRACE


#pragma warning disable CS1591, CS0282, CS0414, CS0219
namespace DataFiles
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;

	using VALLEVEX.IO;
	using VALLEVEX.IO.DATRIX;

	/// <summary>
	/// Class to convert Datrix Holter formats.
	/// </summary>
	internal class DatrixReader : DataReader
	{
		/// <summary>
		/// When true, the constructor reads only the version-3 header, and LoadVersion4Header sets
		/// ChannelLength without allocating or filling sample buffers.
		/// </summary>
		private bool mInfoOnly = false; //Only load the header information
        /// <summary>
        /// Get or sets the format of the Holter files (e.g. VX3).
        /// </summary>
        public DataFormat DataFormat { get; set; }

		/// <summary>
		/// Reads the Datrix recording fileName: its format from the name, then the header and the
		/// samples and marks.
		/// </summary>
		public DatrixReader(string fileName, bool addToPatientList)
			: base(fileName)
		{
			// Three channels of 8-bit samples at 128 Hz over 10 mV from -5 mV, until a header
			// says otherwise.
			Channels = 3;
			SampleRate = 128;
			Resolution = 8;
			Range_mV = 10;
			Min_mV = -5;
			// With the defaults this is 10 / (2^8 - 1) = 10 / 255, about 0.0392 mV per sample
			// unit; it is recomputed wherever Resolution changes.
			ADU2mV = Range_mV / (System.Math.Pow(2, Resolution) - 1);

			// Must run before either header loader, since both choose their file layout from
			// DataFormat and throw when it is None.
			GetFormat();
			if (mInfoOnly)
			{
				LoadHeaderDatrixOnly();
			}
			else
			{
				LoadHeaderDatrix();
			}
		}

		private void GetFormat()
		{
			//Read the main ECG file (there must be one).
			try
			{
				string name = Path.GetFileName(FileName); //store the filename
				// Exact, case-insensitive comparison of the bare file name against fixed names;
				// the fragment search below runs only when none of these match and DataFormat
				// still holds None.
				if (string.Compare(name, Resources2.StringTable.ubw(65978), StringComparison.InvariantCultureIgnoreCase) == 0 ||
					string.Compare(name, Resources2.StringTable.ubw(66002), StringComparison.InvariantCultureIgnoreCase) == 0 ||
					string.Compare(name, Resources2.StringTable.ubw(66028), StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					this.DataFormat = DataFormat.VX3;
				}
				else if (string.Compare(name, Resources2.StringTable.ubw(66052), StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					this.DataFormat = DataFormat.VNL;
				}
				else if (string.Compare(name, Resources2.StringTable.ubw(66076), StringComparison.InvariantCultureIgnoreCase) == 0 ||
					string.Compare(name, Resources2.StringTable.ubw(66102), StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					this.DataFormat = DataFormat.VX3Plus;
				}

				if (this.DataFormat == DataFormat.None)
				{
					//Find the format from the name of the file
					string nonExtName = Path.GetFileNameWithoutExtension(FileName).ToLowerInvariant();
					// Fragment search on the lower-cased name; VX3 fragments are tested first, so
					// a name holding fragments of several formats is taken as VX3.
					if (nonExtName.Contains(Resources2.StringTable.ubw(66124)) ||
						nonExtName.Contains(Resources2.StringTable.ubw(66144)) ||
						nonExtName.Contains(Resources2.StringTable.ubw(66166)))
					{
						this.DataFormat = DataFormat.VX3;
					}
					else if (nonExtName.Contains(Resources2.StringTable.ubw(66186)))
					{
						this.DataFormat = DataFormat.VNL;
					}
					else if (nonExtName.Contains(Resources2.StringTable.ubw(66206)) ||
						nonExtName.Contains(Resources2.StringTable.ubw(66228)))
					{
						this.DataFormat = DataFormat.VX3Plus;
					}
				}

				switch (this.DataFormat)
				{
                    // An unrecognised name reaches here and aborts the constructor with an
                    // exception.
                    case DataFormat.None: //No data format protocol specified
                        throw new Exception(Resources2.StringTable.ubw(66246));
					case DataFormat.VX3:
					case DataFormat.VNL:
					case DataFormat.VX3Plus:
						break;
				}
			}
			catch
			{
				throw;
			}
        }

		private void LoadHeaderDatrix()
		{
			//Now read the header information
			try
			{
				// The version-3 header must come first, because the sample decoding below reads
				// Resolution and Channels that it may overwrite.
				LoadVersion3Header();
				LoadVersion4Header();
			}
			catch (Exception ex)
			{
				// Any failure is rethrown with the file name and the inner message prefixed,
				// keeping the original as the inner exception.
				throw new Exception(Resources2.StringTable.ubw(66320) + FileName + Resources2.StringTable.ubw(66354) + ex.Message, ex);
			}
        }

		/// <summary>
		/// Reads the header information only.
		/// </summary>
		private void LoadHeaderDatrixOnly()
		{
			//Now read the header information
			try
			{
				LoadVersion3Header();
			}
			catch (Exception ex)
			{
				throw new Exception(Resources2.StringTable.ubw(66320) + FileName + Resources2.StringTable.ubw(66354) + ex.Message, ex);
			}
        }

		private void LoadVersion3Header()
		{   
			// Patient fields are cleared first, so VX3 and VNL recordings, whose header carries no
			// names, end with empty strings.
			FirstName = string.Empty; //Reset the patient information
			LastName = string.Empty;
			ID = string.Empty;

			//Get the path of the file
			string path = Path.GetDirectoryName(FileName);
			try
			{
				if (this.DataFormat == DataFormat.VX3 || this.DataFormat == DataFormat.VNL)
				{
					//Record all the date
					BaseDateTime = new FileInfo(FileName).LastWriteTime;
					//Now open the ecg2 file
					string f2 = Path.Combine(path, Resources2.StringTable.ubw(66378));
					if (File.Exists(f2))
					{
						FileInfo info = new FileInfo(f2);
						// The companion header is used only when it is exactly 512 bytes; if it is
						// missing or another size, the constructor defaults and the file time stay
						// in force.
						if (info.Length == 512)
						{
							//Now read the resolution
							using (Stream str = File.OpenRead(f2))
							{
								using (BinaryReader br = new BinaryReader(str))
								{
									br.BaseStream.Seek(72, SeekOrigin.Begin); //Go the offset
									SampleRate = br.ReadInt16(); //Read back the sample rate
									// A zero or negative stored rate falls back to 128 Hz, and a
									// zero resolution falls back to 8 bits.
									if (SampleRate <= 0)
									{
										SampleRate = 128;
									}

									//Now get the resolution
									br.BaseStream.Seek(75, SeekOrigin.Begin);
									Resolution = br.ReadByte();
                                    if (Resolution <= 0)
                                    {
                                        Resolution = (byte)8;
                                    }

									ADU2mV = Range_mV / (System.Math.Pow(2, Resolution) - 1);

									//Now read the pacer flag
									br.BaseStream.Seek(100, SeekOrigin.Begin);
                                    if (br.ReadByte() == 1)
                                    {
                                        // An empty array is used as a marker that the recording is
                                        // paced; no pacer positions are known for these formats.
                                        Pacer = new uint[0];
                                    }

								}
							}
						}
					}
				}
				else
				{
					string f2 = Path.Combine(path, Resources2.StringTable.ubw(66398));

					//Note the repository is named differently depending on the name of the file
                    string nonExtName = Path.GetFileNameWithoutExtension(FileName);
                    // For any name other than the two fixed ones, the companion file name is
                    // rebuilt from the first and last parts of the split name, but only when there
                    // are more than two parts; otherwise the default name from above is kept.
                    if (!nonExtName.Equals(Resources2.StringTable.ubw(66422), StringComparison.InvariantCultureIgnoreCase) &&
						!nonExtName.Equals(Resources2.StringTable.ubw(66440), StringComparison.InvariantCultureIgnoreCase)
						)
					{
						string[] fileNameParts = Path.GetFileNameWithoutExtension(FileName).Split(Resources2.StringTable.ubw(6626).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
						if (fileNameParts.Length > 2)
						{
							string prefix = fileNameParts[0];
							string sn = fileNameParts[fileNameParts.Length - 1];
							f2 = Path.Combine(path, prefix + Resources2.StringTable.ubw(66454) + sn + Resources2.StringTable.ubw(17488));
						}
					}

					if (File.Exists(f2))
					{
						using (FileStream fs = File.OpenRead(f2))
						{
							using (BinaryReader br = new BinaryReader(fs, new ASCIIEncoding()))
							{
								// Fixed layout read in order: bytes 0 to 2 skipped, month at 3,
								// day at 4, year as Int16 at 6 to 7, and hour, minute and second
								// at 10 to 12.
								br.ReadInt16();
								br.ReadByte();

								//Read the start date and time
								int month = br.ReadByte();
								int day = br.ReadByte();
								br.ReadByte();
								int year = br.ReadInt16();
								br.ReadInt16();
								int hour = br.ReadByte();
								int minute = br.ReadByte();
								int second = br.ReadByte();

								// Invalid stored values, such as month 0, make the DateTime
								// constructor throw, which is wrapped by the catch below.
								BaseDateTime = new DateTime(year, month, day, hour, minute, second);

								br.ReadByte();
								br.ReadByte();
								br.ReadByte();

								//Read the sample rate
								SampleRate = br.ReadInt16(); //Read the sample rate
								br.ReadInt16();
								//Read the name
								char[] arr = br.ReadChars(18);
								string name = new string(arr);
								this.FirstName = name.Split(new char[] { '\0' })[0];
								string lastName = new string(br.ReadChars(18));
								this.LastName = lastName.Split(new char[] { '\0' })[0];

								//Read the raw resolution
								this.Resolution = br.ReadByte();

								//Read the pacer flag
								if (br.ReadByte() > 0)
								{
									this.Pacer = new uint[0];
								}

								br.ReadByte();
								br.ReadByte();
								br.ReadUInt32();
								br.ReadUInt32();
								br.ReadUInt32();

								// The UInt32 at bytes 72 to 75 is replaced at once by the
								// NUL-terminated text in the following 12 bytes, so RecorderSerial
								// ends as that text.
								this.RecorderSerial = Convert.ToString(br.ReadUInt32()); //Read the recorder serial
								char[] dev_sn = br.ReadChars(12); //The device serial number
								string tmp = new string(dev_sn);
								this.RecorderSerial = tmp.Split(new char[] { '\0' })[0];

								Range_mV = 10; //10mV range
								this.Min_mV = -5; //with an offset of -5mV

								ADU2mV = Range_mV / (System.Math.Pow(2, Resolution) - 1);
							}
						}
					}
					else
					{
						// A missing VX3Plus companion header is fatal, unlike for VX3 and VNL.
						throw new Exception(Resources2.StringTable.ubw(66474));
					}
				}
			}
			catch (Exception ex)
			{
				throw new Exception(Resources2.StringTable.ubw(66530) + ex.Message, ex);
            }
        }

		private void LoadVersion4Header()
		{
			int i = 0;
            try
            {
				//Check the size of the file
				long fullLength = new FileInfo(this.FileName).Length; //Length in bytes
				// An empty sample file is rejected before any buffer is sized from its length.
				if (fullLength == 0)
					throw new Exception(Resources2.StringTable.ubw(66562));

                if (this.Buffer != null)
				{
					this.Buffer = null; //Make sure we always unload previous buffers
				}

                switch (this.DataFormat)
                {
                    case DataFormat.None:
						throw new Exception(Resources2.StringTable.ubw(66604));
                    case DataFormat.VX3:
						// Trailing bytes that do not fill a whole frame are dropped; for example
						// 1000 bytes at 8 bits and 3 channels gives 1000 - 1 = 999, so
						// ChannelLength = 333. At 16 bits it gives 1000 - 4 = 996, so
						// ChannelLength = 996 / 2 / 3 = 166.
						fullLength -= (this.Resolution == 8) ? (fullLength % this.Channels) : (fullLength % (2 * this.Channels));
						this.ChannelLength = (this.Resolution == 8) ? fullLength / this.Channels : (fullLength / 2) / this.Channels;

						if (!this.mInfoOnly)
						{
                            if (this.ChannelLength > 0)
                            {
                                this.Buffer = new ushort[this.Channels * this.ChannelLength];

                                long max_count = this.ChannelLength;
                                int cur_count = this.Channels;
                                using (Stream st = new FileStream(this.FileName, FileMode.Open, FileAccess.Read))
                                {
                                    using (System.IO.BinaryReader br = new System.IO.BinaryReader(st))
                                    {
                                        double read_bytes = 0;
                                        long l = 0;
                                        if (this.Resolution != 8)
                                        {
                                            throw new NotSupportedException(Resources2.StringTable.ubw(66684));
                                        }
                                        // Bytes are interleaved by sample and stored by channel.
                                        // With ChannelLength 333, file bytes 0, 1 and 2 go to
                                        // Buffer[0], Buffer[333] and Buffer[666]. Byte 3 then goes
                                        // to Buffer[1], because l advances once per frame.
                                        while (read_bytes < fullLength)
                                        {
                                            for (i = 0; i < cur_count; i++)
                                            {
                                                //Read the samples
                                                this.Buffer[i * max_count + l] = br.ReadByte(); //Read one byte at a time
                                                read_bytes += 1; //Remove the actual byte from the bytes left
                                            }
                                            l++; //Increase the place by 1;
                                        }
                                    }
                                }

                                this.FBuffer = new FileBuffer(this.Buffer);
                            }

                            this.Buffer = null;
						}
                        break;
                    case DataFormat.VNL:
						List<uint> spec_list = new List<uint>();
						// Each channel buffer is bounded by a third of the file, which no
						// channel's 21-byte blocks can exceed.
						int capacity = (int)(fullLength / 3);
						byte[] chan0_buf = new byte[this.mInfoOnly ? 0 : capacity], chan1_buf = new byte[this.mInfoOnly ? 0 : capacity], chan2_buf = new byte[this.mInfoOnly ? 0 : capacity];
						int chan0_count = 0, chan1_count = 0, chan2_count = 0;
                        //Prepare reading
                        int currByte = 1, count_bytes = 0;
						using (Stream str = new FileStream(this.FileName, FileMode.Open, FileAccess.Read))
						{
							bool long_footer = false;
							bool end_of_file = false;
							while (true)
							{
								// The file is scanned byte by byte. A value of 9 records a symptom
								// at the current channel-0 sample count, and a value of 10
								// introduces a 21-byte data block. All other bytes are skipped.
								int value = str.ReadByte();
								end_of_file = (value == -1);
								long_footer = (value == 10);
								if (value == 9 && !this.mInfoOnly)
								{
									spec_list.Add((uint)chan0_count); //Mark where the symptom is
								}
								if (!end_of_file && !long_footer)
								{
									continue;
								}
								// Scanning stops at end of file or when 21 bytes or fewer remain
								// after a block marker, so a final block is never read.
								if (end_of_file || str.Length - str.Position <= 21)
								{
									break;
								}
								if (!this.mInfoOnly)
								{
									// Blocks rotate through channels 0, 1 and 2 in file order,
									// each appended after that channel's earlier blocks.
									switch (currByte)
									{
										case 1:
											str.Read(chan0_buf, chan0_count, 21);
											chan0_count += 21;
											break;
										case 2:
											str.Read(chan1_buf, chan1_count, 21);
											chan1_count += 21;
											break;
										case 3:
											str.Read(chan2_buf, chan2_count, 21);
											chan2_count += 21;
											break;
									}
								}
								// count_bytes grows only after a channel-2 block, so it counts
								// full rounds. For example, seven blocks give 42, and the seventh
								// block, read into channel 0, is left out of ChannelLength and the
								// appended data.
								if (currByte >= 3)
								{
									currByte = 1; //Reset to Chanel 0
									count_bytes += 21;
								}
								else
								{
									currByte++;
								}
							}
						}
						//Use the sample values from the channel array, sizes should be all the same
						this.ChannelLength = count_bytes;
						if (this.mInfoOnly == false)
						{
							// The three channel arrays are appended one after another, each cut to
							// count_bytes, so the buffer is channel-major like the other formats.
							this.FBuffer = new FileBuffer((long)(3 * count_bytes));
							base.FBuffer.AppendBuffer(chan0_buf, count_bytes);
							base.FBuffer.AppendBuffer(chan1_buf, count_bytes);
							base.FBuffer.AppendBuffer(chan2_buf, count_bytes);

							if (spec_list.Count > 0)
							{
								this.Symptom = spec_list.ToArray();
							}
						}
                        break;
                    case DataFormat.VX3Plus:
						List<uint> symptom = new List<uint>();
						List<uint> pacer = new List<uint>();
						// Each 4-byte word holds one sample per channel, and a trailing remainder
						// under 4 bytes is ignored by the read loop.
						this.ChannelLength = fullLength / 4;
						if (this.mInfoOnly == false)
						{
							this.Buffer = new ushort[this.ChannelLength * 3];
							byte[] abuf = new byte[4];
							uint iter = 0;
							using (Stream st = new FileStream(this.FileName, FileMode.Open, FileAccess.Read))
							{
								using (System.IO.BinaryReader br = new System.IO.BinaryReader(st))
								{
									//Decode three 10 bit samples from each 4 bytes
									while (br.Read(abuf, 0, 4) == 4)
									{
										// Three 10-bit samples are unpacked. For bytes {10, 6, 33,
										// 65}, A = 10 + (6 % 4) * 256 = 522, B = 6 / 4 + (33 % 16)
										// * 64 = 65, and C = 33 / 16 + (65 % 64) * 16 = 18.
										this.Buffer[iter] = (ushort)(abuf[0] + (abuf[1] % 4) * 256); //A
										this.Buffer[iter + this.ChannelLength] = (ushort)((abuf[1] / 4) + (abuf[2] % 16) * 64); //B
										this.Buffer[iter + this.ChannelLength * 2] = (ushort)((abuf[2] / 16) + (abuf[3] % 64) * 16); //C
										// Bit 6 of the last byte marks a symptom and bit 7 a pacer
										// spike; when both bits are set, only the symptom is
										// recorded. With 65 in the example, a symptom is recorded.
										if ((abuf[3] & 64) > 0)
										{
											symptom.Add(iter);
										}
										else if ((abuf[3] & 128) > 0)
										{
											pacer.Add(iter);
										}
										iter++;
									}
								}
							}

							this.FBuffer = new FileBuffer(this.Buffer);
							if (symptom.Count > 0)
							{
								this.Symptom = symptom.ToArray();
							}
							if (pacer.Count > 0)
							{
								this.Pacer = pacer.ToArray();
							}
						}
                        break;
                }
            }
			catch (Exception ex)
			{
				// Errors are wrapped with a fixed prefix and the inner message, and the caller
				// wraps them again with the file name.
				throw new Exception(Resources2.StringTable.ubw(66776) + ex.Message, ex);
            }
            finally
            {
				//Unload the local buffer
				this.Buffer = new ushort[0];
				// Whether loading succeeded or failed, Buffer ends as an empty array, after which
				// a full collection is forced and pending finalizers are awaited before returning.
				GC.ReRegisterForFinalize(this.Buffer);
				
				//Do a short collection cycle
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}

        }
    }
}
#pragma warning restore CS1591
