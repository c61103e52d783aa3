/*
 * Stores a sequence of 16-bit words in a file, two bytes per word with the low byte first, so
 * large word arrays can live on disk instead of memory. Each constructor opens one exclusive
 * read-write FileStream, either on a given path or on a temporary file that it fills from an array
 * or list or sizes to a word count. Reads and writes share the stream position: the indexer and
 * the CopyTo methods seek to index times two only when the position differs, so sequential access
 * avoids seeks. Dispose closes the stream and deletes the file at the stored path.
 */
namespace EvdaTix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.CompilerServices;

    public class FileBuffer : IDisposable
    {
        /// <summary>
        /// Path deleted on Dispose; for the fileName constructor that is the caller's file, not a
        /// temporary one.
        /// </summary>
        readonly string filePath;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileBuffer(string fileName)
        {
            this.readBuf = new byte[2];
            filePath = fileName;
            // OpenOrCreate keeps an existing file's contents, and FileShare.None keeps other
            // openers out until Dispose.
            this.stream = new FileStream(this.filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }
        /// <summary>
        /// Two-byte scratch for the indexer getter; it is shared, so it is used only inside the
        /// lock.
        /// </summary>
        readonly byte[] readBuf;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileBuffer(ushort[] buffer)
        {
            this.readBuf = new byte[2];
            filePath = FileHelper.GetTempFullFileName();
            this.stream = new FileStream(this.filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            foreach (ushort word in buffer)
            {
                // Low byte first, then high byte: word 0x1234 is stored as 0x34, 0x12, the layout
                // the readers below decode.
                stream.WriteByte((byte)(word & 0xFF));
                stream.WriteByte((byte)((word & 0xFF00) >> 8));
            }

            stream.Flush();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileBuffer(List<ushort> buffer)
        {
            this.readBuf = new byte[2];
            filePath = FileHelper.GetTempFullFileName();
            this.stream = new FileStream(this.filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            foreach (ushort word in buffer)
            {
                stream.WriteByte((byte)(word & 0xFF));
                stream.WriteByte((byte)((word & 0xFF00) >> 8));
            }

            stream.Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FileBuffer(long Lenght)
        {
            this.readBuf = new byte[2];
            filePath = FileHelper.GetTempFullFileName();
            stream = new FileStream(this.filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            // Length is in words, so the file gets twice as many bytes; a count of 1000 gives 2000
            // bytes.
            stream.SetLength(Lenght * 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ushort[] GetBuffer()
        {
            lock (stream)
            {
                // Length seeks to the end, hence the seek back to the start on the next line
                // before reading.
                ushort[] b = new ushort[Length];
                stream.Seek(0, SeekOrigin.Begin);
                int bufferSize = 4096;
                byte[] readBuffer = new byte[bufferSize];
                int readCount = 0;
                int b_pos = 0;
                while ((readCount = stream.Read(readBuffer, 0, bufferSize)) > 0)
                {
                    // b_pos is a byte offset into the ushort array; raw bytes land in place, which
                    // reproduces each word on a little-endian host.
                    Buffer.BlockCopy(readBuffer, 0, b, b_pos, readCount);
                    b_pos += readCount;
                }
                return b;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendBuffer(ushort[] buffer)
        {
            // Words are written at the current position, which is the end only if no earlier read
            // or seek moved it; the seek afterwards leaves the position at the end.
            foreach (ushort word in buffer)
            {
                stream.WriteByte((byte)(word & 0xFF));
                stream.WriteByte((byte)((word & 0xFF00) >> 8));
            }
            stream.Seek(0, SeekOrigin.End);
            stream.Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendBuffer(byte[] buffer, int length)
        {
            // Only the first length bytes are stored, each widened to a word with a zero high
            // byte; later bytes of the array are skipped.
            foreach (byte word in buffer)
            {
                if (length > 0)
                {
                    stream.WriteByte(word);
                    stream.WriteByte(0x00);
                    length--;
                }
            }

            stream.Seek(0, SeekOrigin.Current);
            stream.Flush();
        }
 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ReadAllBytes(Stream source)
        {
            // The caller's position is saved and restored in finally, so reading from offset 0
            // does not disturb it.
            long pos = source.Position;
            source.Position = 0;
            try
            {
                byte[] buffer = new byte[4096];
                int readCount = 0;
                int currChar = 0;
                while ((currChar = source.Read(buffer, readCount, buffer.Length - readCount)) > 0)
                {
                    readCount += currChar;
                    Trace.WriteLine(readCount);

                    // When the buffer is full, one byte is probed; if it exists, the buffer
                    // doubles and the probe is stored. Example: after 4096 bytes a probe succeeds,
                    // the buffer grows to 8192, the byte goes to index 4096 and readCount becomes
                    // 4097.
                    if (readCount == buffer.Length)
                    {
                        int nextByte = source.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[buffer.Length * 2];
                            Buffer.BlockCopy(buffer, 0, temp, 0, buffer.Length);
                            Buffer.SetByte(temp, readCount, (byte)nextByte);
                            buffer = temp;
                            readCount++;
                        }
                    }
                }

                byte[] result = buffer;
                // Trims to the bytes actually read; an empty stream yields a zero-length array.
                if (buffer.Length != readCount)
                {
                    result = new byte[readCount];
                    Buffer.BlockCopy(buffer, 0, result, 0, readCount);
                }
                return result;
            }
            finally
            {
                source.Position = pos;
            }
        } 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(ushort[] targetArray, long startIndex)
        {
            byte[] readBuffer = null;
            lock (stream)
            {
                // Skipping the seek when already positioned lets consecutive calls read on without
                // repositioning.
                if (stream.Position != startIndex * 2)
                    stream.Seek(startIndex * 2, SeekOrigin.Begin);

                readBuffer = new byte[targetArray.Length * 2];

                stream.Read(readBuffer, 0, readBuffer.Length);

                Buffer.BlockCopy(readBuffer, 0, targetArray, 0, readBuffer.Length);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(ushort[] targetArray, long startIndex, int bufferSize)
        {
            byte[] readBuffer = null;
            int toRead = 0;
            int targetPos = 0;
            int readCount = 0;
            lock (stream)
            {
                if (stream.Position != startIndex * 2)
                    stream.Seek(startIndex * 2, SeekOrigin.Begin);

                readBuffer = new byte[bufferSize];
                toRead = targetArray.Length * 2;
                targetPos = 0;
                // Reads in chunks of at most bufferSize bytes until the target's byte count is met
                // or the stream ends. Example: a 5-word target is 10 bytes; with bufferSize 4 the
                // loop reads 4, then 4, then the remaining 2 in the branch below.
                while (toRead > 0)
                {
                    readCount = stream.Read(readBuffer, 0, Math.Min(bufferSize, toRead));
                    if (readCount == 0)
                        break;
                    Buffer.BlockCopy(readBuffer, 0, targetArray, targetPos, readCount);
                    targetPos += readCount;
                    toRead -= readCount;
                    if (toRead == 0)
                        break;
                    if (toRead < bufferSize)
                    {
                        readCount = stream.Read(readBuffer, 0, toRead);
                        Buffer.BlockCopy(readBuffer, 0, targetArray, targetPos, readCount);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Index is in words; index 5 maps to byte offset 10.
        /// </summary>
        public ushort this[long index]
        {
          [MethodImpl(MethodImplOptions.NoInlining)]
          get
          {
            lock (stream)
            {
              if (stream.Position != index * 2)
              {
                stream.Seek(index * 2, SeekOrigin.Begin);
              }
              stream.Read(readBuf, 0, 2);
              // Low byte first: bytes 0x34, 0x12 decode to 0x1234.
              return (ushort)(readBuf[0] | readBuf[1] << 8);
            }
          }
          [MethodImpl(MethodImplOptions.NoInlining)]
          set
          {
            lock (stream)
            {
            if (stream.Position != index * 2)
            {
              stream.Seek(index * 2, SeekOrigin.Begin);
              stream.Flush();
            }

            // Each write leaves the position just past the word, so setting consecutive indexes
            // needs no further seeks.
            stream.WriteByte((byte)(value & 0xFF));

            stream.WriteByte((byte)((value & 0xFF00) >> 8));
            }
          }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFromTordalinBuffer(ushort[] buffer, long startPosition, int channels, int readCount, uint channelLength)
        {
            byte[] data = null;
            lock(stream)
            {
                // buffer is treated as channels equal blocks of buffer.Length / channels words;
                // the first readCount words of block i go to word startPosition + channelLength *
                // i.
                data = new byte[buffer.Length * 2];
                Buffer.BlockCopy(buffer, 0, data, 0, data.Length);
                int i = 0;
                while(i < channels)
                {
                    // Example: 8 words, 2 channels, readCount 3, channelLength 100, startPosition
                    // 10: block 1 starts at source byte 8, and its 6 bytes go to file byte 220.
                    stream.Seek((startPosition + ((long)channelLength) * i) * 2, SeekOrigin.Begin);
                    stream.Write(data, buffer.Length / channels * i * 2, readCount * 2);
                    i += 1;
                }
            }
        }

        public long Length
        {
          [MethodImpl(MethodImplOptions.NoInlining)]
          get
          {
            // Byte length halved to words; this leaves the position at the end, so the next
            // indexed access seeks.
            return stream.Seek(0, SeekOrigin.End) / 2;
          }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLength(long newLength)
        {
            // newLength is in words, doubled to bytes like the long constructor.
            stream.SetLength(newLength * 2);
            stream.Flush();
        }

        readonly Stream stream;
        /// <summary>
        /// Exposes the underlying stream; any position change made through it affects the indexer
        /// and CopyTo.
        /// </summary>
        internal Stream InternalStream
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return stream;
            }
        }
        bool _isDisposed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dispose(bool _dispose)
        {
            // Repeat calls return early, so the stream is closed and the file deleted only once.
            if (_isDisposed)
                return;

            stream.Close();
            stream.Dispose();
            // Deletes whatever file filePath names, including one passed to the path constructor.
            File.Delete(filePath);
            _isDisposed = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()           
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
