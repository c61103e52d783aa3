/*
 * Keeps a sequence of 16-bit samples in a file instead of memory, storing each as two bytes with
 * the low byte first, so sample i sits at byte offset i*2. An instance either opens a named file
 * or creates a temporary one, filled from samples or sized to a sample count. Reads go through
 * GetBuffer, the CopyTo overloads and the indexer; writes go through AppendBuffer, the indexer
 * setter, SetFromTordalinBuffer and SetLength. All of them share one stream and its position, so
 * each call either seeks first or works from wherever the previous call left it. Dispose closes
 * the stream and deletes the file, whichever constructor produced it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace VALLEVEX.IO
{
    public class FileBuffer : IDisposable
    {
        private readonly string bufferFileName;
        internal string BufferFileName
        {
            get
            {
                return bufferFileName;
            }
        }


        /// <summary>
        /// Two-byte scratch area used by the indexer getter; it is shared across calls, which is
        /// why that getter reads under the lock.
        /// </summary>
        readonly byte[] buf = new byte[2];
        readonly Stream fileStream;
        internal Stream InternalStream
        {
            get
            {
                return fileStream;
            }
        }
        bool disposed;

        /// <summary>
        /// Where the samples start in the buffer file, and whether they are stored inverted; a
        /// buffer made here holds them from the start, as they are.
        /// </summary>
        public uint BufferOffset;
        public bool InvData;
        public long BufferStartPosition;

        /// <summary>
        /// Only GetBuffer, both CopyTo overloads, the indexer getter and SetFromTordalinBuffer take
        /// this lock; the other members move the shared stream position without it.
        /// </summary>
        readonly object syncObject = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public FileBuffer(string fileName)
        {

            // OpenOrCreate keeps any existing contents of the named file, and FileShare.ReadWrite
            // lets other handles open it at the same time.
            bufferFileName = fileName;

            fileStream = new FileStream(bufferFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        public FileBuffer(IEnumerable<ushort> buffer)
        {
            bufferFileName = FileHelper.GetTempFullFileName();

            fileStream = new FileStream(bufferFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            // Each value is split low byte first, so 0x1234 is written as 0x34 then 0x12; the
            // stream is left positioned at the end.
            foreach (ushort val in buffer)
            {
                fileStream.WriteByte((byte)(val & 0xFF));
                fileStream.WriteByte((byte)((val & 0xFF00) >> 8));
            }
            fileStream.Flush();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FileBuffer(long Lenght)
        {
            // SetLength on a new file gives Lenght zero-valued samples, for example 1000 samples
            // become 2000 zero bytes.
            bufferFileName = FileHelper.GetTempFullFileName();
            fileStream = new FileStream(bufferFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            fileStream.SetLength(Lenght * 2);
        }
        /// <summary>
        /// 将当前的文件缓存另存为...
        /// </summary>
        /// <param name="fileName"></param>
        public void SaveAs(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                // Rewinds so the copy starts from the first byte; the shared position is left at
                // the end of the file afterwards.
                fileStream.Seek(0, SeekOrigin.Begin);
                this.fileStream.CopyTo(fs);
            }
        }

        public ushort[] GetBuffer()
        {
            ushort[] retval = null;

            lock (syncObject)
            {
                // Length seeks to the end, so the rewind below is needed before reading.
                retval = new ushort[this.Length];
                fileStream.Seek(0, SeekOrigin.Begin);

                const int BufferLength = 4096;
                byte[] buffer = new byte[BufferLength];
                int readCount;
                int offset = 0;
                // offset counts bytes because Buffer.BlockCopy addresses the ushort array in
                // bytes; a 6000-byte file fills 3000 samples in reads of 4096 and 1904 bytes.
                while ((readCount = fileStream.Read(buffer, 0, BufferLength)) > 0)
                {
                    Buffer.BlockCopy(buffer, 0, retval, offset, readCount);
                    offset += readCount;
                }
            }

            return retval;
        }

        public void AppendBuffer(ushort[] buffer)
        {
            // Values are written at the current stream position, not at a forced end; the position
            // is moved to the end only afterwards.
            foreach (ushort value in buffer)
            {
                fileStream.WriteByte((byte)(value & 0xFF));
                fileStream.WriteByte((byte)((value & 0xFF00) >> 8));
            }
            fileStream.Seek(0, SeekOrigin.End);
            fileStream.Flush();
        }

        public void AppendBuffer(byte[] buffer, int length)
        {
            // Only the first length bytes are stored, each widened to a sample whose high byte is
            // zero; the remaining bytes of the array are skipped.
            foreach (byte val in buffer)
            {
                if (length <= 0)
                {
                    continue;
                }
                fileStream.WriteByte(val);
                fileStream.WriteByte((byte)0);
                length -= 1;
            }
            fileStream.Seek(0, SeekOrigin.Current);
            fileStream.Flush();
        }



        /// <summary>
        /// Gets the binary data from a <see cref="Stream"/>.
        /// The position of the <paramref name="source"/> will reset to its older one.
        /// </summary>
        /// <param name="source">The data source.</param>
        /// <returns>Binary data from <paramref name="source"/>.</returns>
        public static byte[] ReadAllBytes(Stream source)
        {
            // The caller's position is saved here and restored in the finally block, even if a
            // read throws.
            var oldPos = source.Position;
            source.Position = 0;
            try
            {
                byte[] buffer = new byte[4096];
                int totalBytesRead = 0;
                int bytesRead;

                // Each read fills the space still free in the current buffer; the running count is
                // also written to the trace output.
                while ((bytesRead = source.Read(buffer, totalBytesRead, buffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;
                    Trace.WriteLine(totalBytesRead);

                    // if buffer is full and not EOF
                    if (totalBytesRead == buffer.Length)
                    {
                        // A one-byte probe separates a buffer that is exactly full at end of
                        // stream from one that needs to grow. For example, with a 5000-byte stream
                        // the first read takes 4096 bytes, the probe takes byte 4097, the buffer
                        // grows to 8192, the next read takes 903, and the result is trimmed to
                        // 5000.
                        int nextByte = source.ReadByte();
                        if (nextByte != -1)
                        {
                            // double buffer size for the next read operation
                            byte[] newBuf = new byte[buffer.Length * 2];
                            Buffer.BlockCopy(buffer, 0, newBuf, 0, buffer.Length);
                            Buffer.SetByte(newBuf, totalBytesRead, (byte)nextByte);
                            buffer = newBuf;
                            totalBytesRead++;
                        }
                    }
                }

                byte[] returnValue = buffer;
                if (buffer.Length != totalBytesRead)
                {
                    // truncate returnValue to the amount of bytes read
                    returnValue = new byte[totalBytesRead];
                    Buffer.BlockCopy(buffer, 0, returnValue, 0, totalBytesRead);
                }

                return returnValue;
            }
            finally
            {
                source.Position = oldPos;
            }
        }

        public void CopyTo(ushort[] targetArray, long startIndex)
        {
            lock (syncObject)
            {
                // The seek is skipped when the stream already sits at the start sample, which
                // happens when consecutive blocks are read in order.
                if (fileStream.Position != startIndex * 2)
                {
                    fileStream.Seek(startIndex * 2, SeekOrigin.Begin);
                }

                byte[] buffer = new byte[targetArray.Length * 2];
                fileStream.Read(buffer, 0, buffer.Length);

                // The whole byte array is copied, so any part that the single Read call leaves
                // unfilled comes through as zero samples.
                Buffer.BlockCopy(buffer, 0, targetArray, 0, buffer.Length);

            }
        }

        public void CopyTo(ushort[] targetArray, long startIndex, int bufferSize)
        {
            lock (syncObject)
            {

                // remainIndex and tempStart count bytes, not samples. For example, 3000 samples
                // with bufferSize 4096 are read as one chunk of 4096 bytes and then a final read
                // of 1904 bytes.
                long remainIndex = targetArray.Length * 2L;
                int readCount, tempStart;
                byte[] buffer;

                if (fileStream.Position != startIndex * 2L)
                {
                    fileStream.Seek(startIndex * 2L, SeekOrigin.Begin);
                }

                buffer = new byte[bufferSize];

                tempStart = 0;
                while (remainIndex > 0L)
                {


                    // When less than a full chunk remains, one last read is made and the loop ends
                    // whatever that read returns.
                    if (remainIndex < bufferSize)
                    {
                        readCount = fileStream.Read(buffer, 0, (int)remainIndex);
                        Buffer.BlockCopy(buffer, 0, targetArray, tempStart, readCount);
                        remainIndex = 0;
                    }
                    else
                    {

                        readCount = fileStream.Read(buffer, 0, bufferSize);
                        // Reaching end of file on a full-size chunk stops the loop, leaving the
                        // rest of targetArray unchanged.
                        if (readCount <= 0)
                        {
                            break;
                        }

                        Buffer.BlockCopy(buffer, 0, targetArray, tempStart, readCount);
                        tempStart += readCount;
                        remainIndex -= readCount;
                    }
                }

            }
        }

        public ushort this[long index]
        {
            get
            {
                lock (syncObject)
                {
                    if (fileStream.Position != index * 2)
                    {
                        fileStream.Seek(index * 2, SeekOrigin.Begin);
                    }

                    fileStream.Read(buf, 0, 2);

                    // The two bytes are rebuilt with the low byte first, so 0x34 followed by 0x12
                    // gives 0x1234.
                    return (ushort)(buf[0] | buf[1] << 8);
                }
            }
            set
            {
                // Writes to consecutive indices skip the seek and flush because each write moves
                // the position forward by two bytes.
                if (fileStream.Position != index * 2)
                {
                    fileStream.Seek(index * 2, SeekOrigin.Begin);
                    fileStream.Flush();
                }

                fileStream.WriteByte((byte)(value & 0xFF));
                fileStream.WriteByte((byte)((value & 0xFF00) >> 8));
            }

        }

        public void SetFromTordalinBuffer(ushort[] buffer, long startPosition, int channels, int readCount, uint channelLength)
        {
            lock (syncObject)
            {
                // The buffer holds one block per channel, each buffer.Length / channels samples
                // long, and the first readCount samples of each block are written.
                byte[] bytes = new byte[buffer.Length * 2];
                Buffer.BlockCopy(buffer, 0, bytes, 0, bytes.Length);

                for (int i = 0; i < channels; i++)
                {
                    // Channel i is written at sample startPosition + channelLength * i. For
                    // example, with 2 channels, a 1000-sample buffer, channelLength 10000 and
                    // startPosition 50, channel 1 reads from byte 1000 of bytes and is written at
                    // file byte 20100.
                    fileStream.Seek((startPosition + channelLength * i) * 2, SeekOrigin.Begin);
                    fileStream.Write(bytes, buffer.Length / channels * i * 2, readCount * 2);
                }
            }
        }

        public long Length
        {
            get
            {
                // Seeking to the end both measures the file and moves the shared position there;
                // an odd trailing byte is not counted.
                return fileStream.Seek(0, SeekOrigin.End) / 2;
            }
        }

        public void SetLength(long newLength)
        {
            // newLength is a sample count, so the file is sized to twice that many bytes.
            fileStream.SetLength(newLength * 2);
            fileStream.Flush();
        }

        private void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing, so the file is deleted at most
            // once.
            if (!this.disposed)
            {
                fileStream.Close();
                fileStream.Dispose();
                File.Delete(bufferFileName);

                disposed = true;
            }

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
