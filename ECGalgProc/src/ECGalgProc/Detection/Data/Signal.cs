using System;
using System.IO;

namespace ECGalgProc.Detection.Data
{
    /// <summary>
    /// Represents data kept on the HDD.
    /// </summary>
    public class Signal : IDisposable
    {
        #region Variables.

        /// <summary>
        /// Path to the file containing this data.
        /// </summary>
        readonly string FilePath;

        /// <summary>
        /// Olny to store one sample (ushort; 2 bytes) with atomic interaction with file.
        /// </summary>
        readonly byte[] OneCellStorage = new byte[2];

        /// <summary>
        /// File containing this data.
        /// </summary>
        internal readonly Stream stream;

        /// <summary>
        /// Locker to all accesses to drive.
        /// </summary>
        object Locker;

        /// <summary>
        /// Set to true when the object has been disposed.
        /// </summary>
        bool Disposed;

        #endregion

        #region Public interface.

        /// <summary>
        /// Opens the signal file, which must exist; other handles may read and write it too.
        /// </summary>
        public Signal(string filePath)
        {
            FilePath = filePath;
            Locker = new object();
            stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
        }

        /// <summary>
        /// Read whole input from HDD. Do it before input processing if input is completely stored on the HDD. Will increase performance since you will have to access only local Ram.
        /// </summary>
        public ushort[] GetBuffer()
        {
            // The lock covers the whole read because Length and every Seek move the shared file
            // pointer. Another locked caller could otherwise seek between these reads.
            lock (Locker)
            {
                // Input's buffer.
                ushort[] inputBuffer = new ushort[Length];

                // Make file pointer move to the beging.
                stream.Seek(0, SeekOrigin.Begin);

                // Buffer-size used while reading file.
                const int bufferSize = 1024 * 4;

                // 4096 bytes is 2048 samples per read.
                byte[] bufferBytes = new byte[bufferSize];

                // Number of readbytes in bufferBytes.
                int readBytes = 0;

                // Total number of read bytes (used to update elements in inputBuffer.
                int totalReadBytes = 0;

                // Read may return fewer bytes than asked for, so the loop keeps going until it
                // returns 0 at end of file.
                while ((readBytes = stream.Read(bufferBytes, 0, bufferSize)) > 0)
                {
                    // BlockCopy offsets count bytes, not samples. After one full read the next
                    // copy starts at sample 2048. Bytes keep file order, which is low byte first.
                    Buffer.BlockCopy(bufferBytes, 0, inputBuffer, totalReadBytes, readBytes);
                    totalReadBytes += readBytes;
                }

                return inputBuffer;
            }
        }

        /// <summary>
        /// Write samples at the current file pointer position.
        /// </summary>
        /// <param name="buffer">Samples to write.</param>
        public void AppendBuffer(ushort[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                ushort value = buffer[i];

                // Each sample is written low byte first, so 0x1234 goes out as 0x34, 0x12. The
                // indexer reads samples back in the same order.
                stream.WriteByte((byte)(value & 0xFF));
                stream.WriteByte((byte)((value & 0xFF00) >> 8));
            }

            // Leaves the file pointer at the end, so the next append continues the file even if
            // this write began mid-file.
            stream.Seek(0, SeekOrigin.End);
            stream.Flush();
        }

        /// <summary>
        /// Write bytes as samples at the current file pointer position.
        /// </summary>
        /// <param name="buffer">Bytes to write, one per sample.</param>
        /// <param name="length">Maximum number of samples to write.</param>
        public void AppendBuffer(byte[] buffer, int length)
        {
            // Each byte becomes one sample with a zero high byte, so 0x7F is stored as sample 127.
            // At most length samples are written. A zero or negative length writes nothing.
            for (int i = 0; i < buffer.Length; i++)
            {
                byte value = buffer[i];

                if (length <= 0)
                    continue;

                stream.WriteByte(value);
                stream.WriteByte(0);
                length--;
            }

            // Position stays just after the last written sample.
            stream.Seek(0, SeekOrigin.Current);
            stream.Flush();
        }

        #endregion
        /// <summary>
        /// Read all bytes from a stream.
        /// </summary>
        /// <param name="source">Stream to read from.</param>
        public static byte[] ReadAllBytes(Stream source)
        {
            // The caller's position is saved here and put back in finally, even when a read
            // throws. Reading always starts from byte 0, so the stream must support seeking.
            long origPos = source.Position;
            source.Position = 0;

            try
            {
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;

                int bytesRead;
                // Each read fills only the still-free tail of readBuffer.
                while ((bytesRead = source.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    Console.WriteLine(totalBytesRead);

                    // When the buffer is full, one extra byte is read to probe for more data. At
                    // end of stream the full buffer is returned as it is, without reallocating.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = source.ReadByte();
                        if (nextByte == -1)
                            continue;

                        // Point to a new array, with size doubled.
                        byte[] larger = new byte[readBuffer.Length * 2];
                        // Doubling keeps the probed byte. For example, 4096 bytes plus a probed
                        // byte become an 8192-byte array holding 4097 bytes.
                        Buffer.BlockCopy(readBuffer, 0, larger, 0, readBuffer.Length);
                        larger[readBuffer.Length] = (byte)nextByte;
                        readBuffer = larger;
                        totalBytesRead++;
                    }
                }

                byte[] buffer = readBuffer;
                // Trims to the exact byte count, so the result length always equals the bytes
                // read.
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                source.Position = origPos;
            }
        }

        /// <summary>
        /// Copy contents of signal from the specified index to target array.
        /// </summary>
        public void CopyTo(ushort[] targetArray, long startIndex)
        {
            // Two bytes per sample, sized to fill the whole target.
            Byte[] bufferBytes = new Byte[targetArray.Length * 2];

            lock (Locker)
            {
                // Sample index times 2 is the byte offset. The seek is skipped when the pointer is
                // already there.
                if (stream.Position != startIndex * 2)
                    stream.Seek(startIndex * 2, SeekOrigin.Begin);

                stream.Read(bufferBytes, 0, bufferBytes.Length);

                Buffer.BlockCopy(bufferBytes, 0, targetArray, 0, bufferBytes.Length);
            }
        }

        #region Helpers.

        /// <summary>
        /// Copy contents of signal from the specified index until the target array is filled.
        /// </summary>
        /// <param name="targetArray">Array to store the data in.</param>
        /// <param name="startIndex">Start index to read from.</param>
        /// <param name="bufferSize">Size in bytes of each read.</param>
        public void CopyTo(ushort[] targetArray, long startIndex, int bufferSize)
        {
            // Holds the lock across seek and reads so the file pointer cannot move between them.
            lock (Locker)
            {
                if (stream.Position != startIndex * 2)
                    stream.Seek(startIndex * 2, SeekOrigin.Begin);

                // Buffer to store some data.
                Byte[] bufferBytes = new Byte[bufferSize];

                // Bytes still to copy.
                int remainingBytes = targetArray.Length * 2;

                // Destination index, for targetArray.
                int targetIndex = 0;

                int readBytes;
                while (remainingBytes > 0)
                {
                    readBytes = stream.Read(bufferBytes, 0, Math.Min(bufferSize, remainingBytes));

                    if (readBytes == 0)
                        break;

                    Buffer.BlockCopy(bufferBytes, 0, targetArray, targetIndex, readBytes);

                    targetIndex += readBytes;

                    if ((remainingBytes -= readBytes) == 0)
                        break;

                    // While at least one full buffer remains, loop for another full-size read.
                    if (remainingBytes >= bufferSize)
                        continue;

                    // The tail, smaller than bufferSize, is read once and ends the copy.
                    readBytes = stream.Read(bufferBytes, 0, remainingBytes);
                    Buffer.BlockCopy(bufferBytes, 0, targetArray, targetIndex, readBytes);

                    break;
                }
            }
        }

        #endregion

        #region Index Property
        public ushort this[long index]
        {
            get
            {
                lock (Locker)
                {
                    // index counts samples, and the byte offset is index * 2.
                    if (stream.Position != index * 2)
                        stream.Seek(index * 2, SeekOrigin.Begin);

                    stream.Read(OneCellStorage, 0, 2);

                    // Low byte first, so bytes 0x34, 0x12 give 0x1234.
                    return (ushort)(OneCellStorage[0] | OneCellStorage[1] << 8);
                }
            }
            set
            {
                lock (Locker)
                {
                    if (stream.Position != index * 2)
                    {
                        stream.Seek(index * 2, SeekOrigin.Begin);
                        stream.Flush();
                    }

                    stream.WriteByte((byte)(value & 0xFF));
                    stream.WriteByte((byte)((value & 0xFF00) >> 8));
                }
            }
        }

        /// <summary>
        /// Copy contents of 2-dimensional array to 2-demensional file.
        /// </summary>
        /// <param name="buffer">Array to take data from.</param>
        /// <param name="startPosition">Start position.</param>
        /// <param name="channels">Number of channels.</param>
        /// <param name="readCount">Length of input in channel.</param>
        /// <param name="channelLength">Length of one channel in the file.</param>
        public void SetFromTordalinBuffer(ushort[] buffer, long startPosition, int channels, int readCount, uint channelLength)
        {
            // buffer holds channels blocks of buffer.Length / channels samples each. The first
            // readCount samples of block i go to file sample startPosition + channelLength * i.
            // For example, with 3000 samples and 3 channels, channel 1 is taken from byte offset
            // 2000.
            lock (Locker)
            {
                byte[] bfr = new byte[buffer.Length * 2];
                Buffer.BlockCopy(buffer, 0, bfr, 0, bfr.Length);

                for (int i = 0; i < channels; i++)
                {
                    stream.Seek((startPosition + (channelLength * i)) * 2, SeekOrigin.Begin);
                    stream.Write(bfr, buffer.Length / channels * i * 2, readCount * 2);
                }
            }
        }

        #endregion

        #region Length
        public long Length
        {
            get
            {
                // Moves the file pointer to the end. An odd trailing byte is dropped, so 11 bytes
                // count as 5 samples.
                return stream.Seek(0, SeekOrigin.End) / 2;
            }
        }

        /// <summary>
        /// Set the length of the signal.
        /// </summary>
        /// <param name="newLength">New length in samples.</param>
        public void SetLength(long newLength)
        {
            // newLength is in samples. Shrinking drops the trailing samples.
            stream.SetLength(newLength * 2);

            stream.Flush();
        }
        #endregion

        #region Destructor
        ~Signal()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable Members
        void Dispose(bool disposing)
        {
            // Repeated Dispose calls, or a later finalizer run, do nothing.
            if (Disposed)
                return;

            stream.Close();

            stream.Dispose();

            Disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            // The stream is already closed, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
