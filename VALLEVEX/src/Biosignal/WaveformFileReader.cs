/*
 * Loads a waveform recording that is described by a two-line text header and stored in a separate
 * binary sample file, and puts the samples into a FileBuffer. Initialize calls ReadHeader and then
 * ReadData. ReadHeader sets the channel count, lengths, scaling, data-file path and container
 * type. ReadData then uses those values to pick a decoding branch. Each branch turns interleaved
 * frames (one sample per channel in turn) into unsigned 16-bit values laid out channel-major, so
 * channel c fills one contiguous block of ChannelLength samples. Failures at each level are
 * rethrown with a table string prepended to the inner message, and the original is kept as the
 * inner exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using VALLEVEX.IO;

namespace Biosignal
{
    class WaveformFileReader :VALLEVEX.IO.DataReader
    {
        /// <summary>
        /// Full path of the binary sample file, built in ReadHeader from the header file's
        /// directory and the first field of the second header line; ReadData opens it.
        /// </summary>
        string filenameHeader;
        /// <summary>
        /// Second field of the second header line, compared against table strings to choose both
        /// the Min_mV formula and the ReadData branch.
        /// </summary>
        string ContainerType;
        /// <summary>
        /// Scale parsed from the second header line; ADU2mV is its reciprocal, and it falls back to
        /// 200.0 when parsing yields zero.
        /// </summary>
        double adc2muV;
        /// <summary>
        /// The order is required: ReadData reads filenameHeader, ContainerType, Channels and
        /// ChannelLength, which only ReadHeader sets. Any failure is rethrown with FileName in the
        /// message.
        /// </summary>
        private void Initialize()
        {
            try
            {
                ReadHeader();ReadData();
            }
            catch(Exception ex )
            {
                throw new Exception(Resources2.StringTable.ubw(66320)+FileName+Resources2.StringTable.ubw(66354)+ex.Message,ex);
            }
        }
        private void ReadHeader()
        {
            try
            {
                using (StreamReader HeaderStream = new StreamReader(FileName))
                {
                    string line;
                    int stage = 0;
                    // Only two lines are processed (stage 0, then stage 1). With a one-line file,
                    // filenameHeader and ContainerType are never set.
                    while ((line = HeaderStream.ReadLine()) != null && stage < 2)
                    {
                        if (stage == 0)
                        {
                            // Field 0 is skipped; fields 1 to 3 are the channel count, sample rate
                            // and samples per channel.
                            string[] header = line.Split(' ');
                            if (header.Length < 4)
                            {
                                throw new Exception(Resources2.StringTable.ubw(95486));
                            }
                            int num = 0;
                            // TryParse leaves num at 0 on failure. A bad channel count is
                            // therefore rejected below, while a bad or zero length passes and lets
                            // some ReadData branches derive the length from the file size.
                            int.TryParse(header[1], out num);
                            Channels = num;
                            // Twelve channels set an application-wide flag, so loading a file
                            // changes global state.
                            VALLEVEX.App.IsTwelveChannelRecord = num == 12;
                            int.TryParse(header[2], out num);
                            SampleRate = num;
                            int.TryParse(header[3], out num);
                            ChannelLength = num;
                            if (Channels < 1 || ChannelLength < 0)
                            {
                                throw new Exception(Resources2.StringTable.ubw(95486));
                            }
                            // No start time is read from the header, so the base time is the
                            // moment of loading.
                            BaseDateTime = DateTime.Now;
                        }
                        else
                        {
                            string[] fieldInfos = line.Split(' ');
                            if (fieldInfos.Length < 4)
                            {
                                throw new Exception(Resources2.StringTable.ubw(95486));
                            }
                            // The data file must sit in the same directory as the header file.
                            filenameHeader = Path.GetDirectoryName(FileName) + Resources2.StringTable.ubw(6632) + fieldInfos[0];
                            ContainerType = fieldInfos[1];
                            string scTime = string.Empty;
                            string data = fieldInfos[2];
                            // Keeps only the leading run of digits, dots and commas. For example,
                            // "204,8uV" becomes "204,8" and then "204.8" after the comma swap, and
                            // it is parsed with the invariant culture.
                            for (int j = 0; j < data.Length; j++)
                            {
                                char mV = data[j];
                                if (!char.IsDigit(mV) && mV != '.' && mV != ',')
                                {
                                    break;
                                }
                                scTime += mV;
                            }
                            scTime = scTime.Replace(',', '.');
                            double scale;
                            double.TryParse(scTime, NumberStyles.Float, CultureInfo.InvariantCulture, out scale);
                            adc2muV = scale == 0.0 ? 200.0 : scale;
                            int i;
                            int.TryParse(fieldInfos[3], out i);
                            Resolution = i;
                            // Example: with Resolution 12 and adc2muV 200, Range_mV = (4096 - 1) /
                            // 200 = 20.475.
                            Range_mV = (Math.Pow(2.0, Resolution) - 1.0) / adc2muV;
                            ADU2mV = 1.0 / adc2muV;
                            double mintemp = 0.0;
                            // The optional fifth field is an offset in ADC units. It is parsed
                            // with the current culture, unlike the scale, and stays 0 when it is
                            // absent.
                            if (fieldInfos.Length > 4)
                                double.TryParse(fieldInfos[4], out mintemp);
                            string ctempstr = ContainerType;
                            // For the offset-binary container types, the midpoint
                            // (2^(Resolution-1), 2^11 or 2^9) is added before scaling, matching
                            // the shifts ReadData adds to each sample. Example: Resolution 12,
                            // scale 200 and offset 0 give -(0 + 2048) / 200 = -10.24 mV.
                            if (ctempstr == Resources2.StringTable.ubw(95542))
                            {
                                Min_mV = -mintemp * ADU2mV;
                            }
                            else if (ctempstr == Resources2.StringTable.ubw(95550))
                            {
                                Min_mV = -(mintemp + Math.Pow(2.0, Resolution - 1)) * ADU2mV;
                            }
                            else if (ctempstr == Resources2.StringTable.ubw(95558))
                            {
                                Min_mV = -(mintemp + Math.Pow(2.0, 11.0)) * ADU2mV;
                            }
                            else if (ctempstr == Resources2.StringTable.ubw(95568))
                            {
                                Min_mV = -(mintemp + Math.Pow(2.0, 9.0)) * ADU2mV;
                            }
                            else if (ctempstr == Resources2.StringTable.ubw(95578))
                            {
                                Min_mV = -(mintemp + Math.Pow(2.0, Resolution - 1)) * ADU2mV;
                            }
                        }
                        stage++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any header failure, including a missing file, with a header-specific
                // prefix.
                throw new Exception(Resources2.StringTable.ubw(95588)+ex.Message,ex);
            }
        }
        private void ReadData()
        {
            try
            {
                ushort[] xBuffer = null;
                // l is the per-channel stride: sample n of channel c goes to byte offset (c*l +
                // n)*2 in the output.
                long l = ChannelLength;
                int num2 = Channels;
                using (Stream ins = new FileStream(filenameHeader, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader bins = new BinaryReader(ins))
                    {
                        // num3 counts bytes consumed, as a double, and num4 counts completed
                        // frames; most branches loop until num3 reaches the file length.
                        double num3 = 0.0;
                        long num4 = 0L;
                        long length = bins.BaseStream.Length;
                        if (ContainerType == Resources2.StringTable.ubw(95662))
                        {
                            // The checked cast throws OverflowException when
                            // Channels*ChannelLength*2 exceeds int range.
                            using (ChunkedMemoryStream ms2 = new ChunkedMemoryStream(checked((int)(Channels * ChannelLength * 2))))
                            {
                                while (num3 < (double)length)
                                {
                                    for (int num = 0; num < num2; num++)
                                    {
                                        // One byte per sample is read, and only the first byte of
                                        // each two-byte output slot is written.
                                        ms2.Seek((num * l + num4) * 2L, SeekOrigin.Begin);
                                        ms2.WriteByte(bins.ReadByte());
                                        num3 += 1.0;
                                    }
                                    num4 += 1;
                                }
                                ms2.Seek(0L, SeekOrigin.Begin);
                                // FileBuffer is sized in 16-bit samples, which is half the stream
                                // length in bytes.
                                FBuffer = new FileBuffer((long)ms2.Length / (long)2);
                                ms2.CopyTo(FBuffer.InternalStream);
                            }
                        }
                        // One byte per sample, split into one temporary file per channel and then
                        // joined channel-major into the first file.
                        if (ContainerType == Resources2.StringTable.ubw(95542))
                        {
                            BinaryWriter[] outs = new BinaryWriter[num2];
                            string tempFileName = FileHelper.GetTempFullFileName();
                            for (int k = 0; k < outs.Length; k++)
                            {
                                // Pauses 100 ms before creating each temporary file, so n channels
                                // add n tenths of a second to loading.
                                Thread.Sleep(TimeSpan.FromMilliseconds(100.0));
                                outs[k] = new BinaryWriter(new FileStream((k != 0) ? FileHelper.GetTempFullFileName() : tempFileName, FileMode.Create, FileAccess.ReadWrite));
                            }
                            while (num3 < (double)length)
                            {
                                for (int num = 0; num < num2; num++)
                                {
                                    // The byte is widened to ushort, so each sample is written as
                                    // two little-endian bytes.
                                    ushort dataByte = bins.ReadByte();
                                    outs[num].Write(dataByte);
                                    num3 += 1.0;
                                }
                                num4 += 1;
                            }
                            // Appending in channel order makes channel k start at byte
                            // k*2*samples-per-channel in the first file.
                            for (int j = 1; j < num2; j++)
                            {
                                outs[j].Seek(0, SeekOrigin.Begin);
                                FileHelper.CopyStream(outs[j].BaseStream, outs[0].BaseStream);
                                outs[j].Close();
                                outs[j].Dispose();
                            }
                            // The first writer is closed before FileBuffer opens that file by
                            // name.
                            outs[0].Seek(0, SeekOrigin.Begin);
                            outs[0].Close();
                            outs[0].Dispose();
                            FBuffer = new FileBuffer(tempFileName);
                        }
                        else if (ContainerType == Resources2.StringTable.ubw(95550))
                        {
                            // When the header gave length 0, it is derived from the file size: for
                            // example, 16000 bytes of 8 channels with 16-bit samples gives 1000.
                            if (ChannelLength == 0)
                            {
                                length = bins.BaseStream.Length;
                                l = ChannelLength = length / 2 / Channels;
                            }
                            // Offset that maps signed samples to unsigned ones: Resolution 16
                            // gives 32768, so -32768 becomes 0; Resolution 12 gives 2048.
                            int eeesht = (int)Math.Pow(2.0, Resolution - 1);
                            using (ChunkedMemoryStream ms3 = new ChunkedMemoryStream(checked((int)(Channels * ChannelLength * 2))))
                            {
                                using (BinaryWriter outms = new BinaryWriter(ms3))
                                {
                                    // Reads exactly ChannelLength frames rather than reading until
                                    // end of file.
                                    for (int n = 0; n < ChannelLength; n++)
                                    {
                                        for (int i = 0; i < num2; i++)
                                        {
                                            outms.BaseStream.Seek((i * l + n) * 2L, SeekOrigin.Begin);
                                            outms.Write((ushort)(bins.ReadInt16() + eeesht));
                                        }
                                    }
                                    outms.Seek(0, SeekOrigin.Begin);
                                    FBuffer = new FileBuffer((long)outms.BaseStream.Length / (long)2);
                                    ms3.CopyTo(FBuffer.InternalStream);
                                }
                            }
                        }
                        else if (ContainerType == Resources2.StringTable.ubw(95558))
                        {
                            // Packed 12-bit samples, two per three bytes. A frame takes Channels +
                            // (Channels+1)/2 bytes: 4 channels take 6 bytes, and 3 channels take 5
                            // bytes.
                            if (ChannelLength == 0)
                            {
                                l = ChannelLength = length / (Channels + (Channels + 1) / 2);
                            }
                            using (ChunkedMemoryStream ms4 = new ChunkedMemoryStream(checked((int)(Channels * ChannelLength * 2))))
                            {
                                using (BinaryWriter outms2 = new BinaryWriter(ms4))
                                {
                                    while (num3 < (double)length)
                                    {
                                        short dc = 0;
                                        byte wlsez = 0;
                                        byte ck = 0;
                                        byte next = 0;
                                        int h = 0;
                                        // h alternates within a frame and restarts at 0 for every
                                        // frame, so an odd channel count ends the frame on a
                                        // two-byte sample.
                                        for (int ghfghfg = 0; ghfghfg < Channels; ghfghfg++)
                                        {
                                            // The first sample of a pair takes its low byte from
                                            // the first byte and its bits 8 to 11 from the low
                                            // nibble of the shared byte. The second sample uses
                                            // the shared byte's high nibble and the next byte.
                                            // Example: 0x34, 0x12, 0x56 gives 0x234 and 0x156.
                                            if (h++ == 0)
                                            {
                                                wlsez = bins.ReadByte();
                                                ck = bins.ReadByte();
                                                dc = (short)(((ck << 8) | wlsez) & 0xFFF);
                                                num3 += 2.0;
                                            }
                                            else
                                            {
                                                next = bins.ReadByte();
                                                dc = (short)((((ck >> 4) << 8) | next) & 0xFFF);
                                                h = 0;
                                                num3 += 1.0;
                                            }
                                            // Sign-extends bit 11, so 0xFFF becomes -1. Adding
                                            // 2048 then maps -2048..2047 to 0..4095, so 0xFFF is
                                            // stored as 2047.
                                            if ((dc & 0x800) > 0)
                                            {
                                                dc |= -4096;
                                            }
                                            else
                                            {
                                                dc &= 0xFFF;
                                            }
                                            outms2.BaseStream.Seek((ghfghfg * l + num4) * 2L, SeekOrigin.Begin);
                                            outms2.Write((ushort)(dc + 2048));
                                        }
                                        num4 += 1;
                                    }
                                    outms2.Seek(0, SeekOrigin.Begin);
                                    FBuffer = new FileBuffer((long)ms4.Length / (long)2);
                                    ms4.CopyTo(FBuffer.InternalStream);
                                }
                            }
                        }
                        else if (ContainerType == Resources2.StringTable.ubw(95568))
                        {
                            // Packed 10-bit samples, three per two 16-bit words; the top two bits
                            // of the second word are not used. Decoded values go into an in-memory
                            // array instead of a stream.
                            xBuffer = new ushort[Channels * ChannelLength];
                            if (ChannelLength == 0)
                            {
                                // The length is derived from the bit count: 1000 bytes of 4
                                // channels gives 8000 / 10 / 4 = 200.
                                ChannelLength = l = bins.BaseStream.Length * 8 / 10 / num2;
                                xBuffer = new ushort[num2 * ChannelLength];
                            }
                            while (num3 < (double)length)
                            {
                                short a1 = 0;
                                short a2 = 0;
                                int n2 = 0;
                                for (int i = 0; i < Channels; i++)
                                {
                                    short x;
                                    switch (n2++)
                                    {
                                        case 0:
                                            // The sign step below keeps only the low 10 bits of
                                            // the first word.
                                            x = (a1 = bins.ReadInt16());
                                            num3 += 2.0;
                                            break;
                                        case 1:
                                            a2 = bins.ReadInt16();
                                            // Bits 10 to 15 of the first word become the sample's
                                            // low 6 bits, and the low 4 bits of the second word
                                            // become bits 6 to 9.
                                            x = (short)(((a1 & 0xFC00) >> 10) | ((a2 & 0xF) << 6));
                                            num3 += 2.0;
                                            break;
                                        default:
                                            n2 = 0;
                                            // No read happens here: the third sample is bits 4 to
                                            // 13 of the second word, and n2 restarts at 0 for the
                                            // next triple.
                                            x = (short)(a2 >> 4);
                                            break;
                                    }
                                    // Sign-extends bit 9. Adding 512 maps -512..511 to 0..1023.
                                    if ((x & 0x200) > 0)
                                    {
                                        x |= -1024;
                                    }
                                    else
                                    {
                                        x &= 0x3FF;
                                    }
                                    xBuffer[i * l + num4] = (ushort)(x + 512);
                                }
                                num4 += 1;
                            }
                        }
                        else if (ContainerType == Resources2.StringTable.ubw(95578))
                        {
                            // Samples are used exactly as stored, through a temporary copy of the
                            // data file.
                            string tempFileName2 = FileHelper.GetTempFullFileName();
                            File.Copy(filenameHeader, tempFileName2);
                            FBuffer = new FileBuffer(tempFileName2);
                        }
                        else
                        {
                            // Any container type not matched by the chain above stops loading
                            // here.
                            throw new Exception(Resources2.StringTable.ubw(95672));
                        }
                    }
                }
                {
                    // Runs after the reader is disposed, for types outside these four branches,
                    // which is how the in-memory 10-bit array becomes the buffer. The local
                    // reference is then dropped and the array's GC generation is collected.
                    if (ContainerType != Resources2.StringTable.ubw(95542) && ContainerType != Resources2.StringTable.ubw(95558) && ContainerType != Resources2.StringTable.ubw(95550) && ContainerType != Resources2.StringTable.ubw(95578))
                    {
                        FBuffer = new FileBuffer(xBuffer);
                        int gen = GC.GetGeneration(xBuffer);
                        xBuffer = null;
                        GC.Collect(gen);
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps decoding failures, including EndOfStreamException from a truncated last
                // frame, with a data-specific prefix.
                throw new Exception(Resources2.StringTable.ubw(95728)+ex.Message,ex);
            }
        }
    }
}
