/*
 * Reads a list of user data from a record header, where a 32-bit length at byte 16 marks the end
 * of an XML block that starts at byte 20. LoadUserData must run before UserDataArray is read. On
 * null data nothing happens, and on short data, a bad length or XML that fails to parse it writes
 * a trace line and leaves UserDataArray unset.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace VALLEVEX.IO.NR_Recorder.Record.Section3
{
    public class Section3Manager
    {
        private byte[] recordHeaderData;

        public List<UserData> UserDataArray { get; private set; }

        public Section3Manager(byte[] recordHeaderData)
        {
            this.recordHeaderData = recordHeaderData;
        }

        internal void LoadUserData()
        {
            int offset = 0;

            if (recordHeaderData != null)
            {
                offset = 0;

                // The length of the user data follows the first 16 bytes
                offset += 16;

                // Get length of USER DATA
                if (recordHeaderData.Length < 20)
                {
                    Trace.WriteLine("Unable to parse XML in memo field");
                    return;
                }
                uint lengthOfUserData = GetLengthOfUserDataSection(recordHeaderData, offset);
                // The length counts the 20 header bytes too, so a value below 20 would give a
                // negative buffer size.
                if (lengthOfUserData < 20 || lengthOfUserData > recordHeaderData.Length)
                {
                    Trace.WriteLine("Unable to parse XML in memo field");
                    return;
                }
                // Example: a length of 120 copies bytes 20 through 119, 100 bytes; a length of
                // exactly 20 gives an empty buffer, which the serializer rejects and the catch
                // reports.
                byte[] serializedBytes = new byte[lengthOfUserData - 20];
                
                // Copying the [$XMLDoc] data to a buffer
                Array.Copy(recordHeaderData, 20, serializedBytes, 0, serializedBytes.Length);

                var deSerializer = new UserDataSerializer();
                try
                {
                    UserDataArray = deSerializer.Deserialize(serializedBytes);
                }
                catch
                {
                    Trace.WriteLine("Unable to parse XML in memo field");
                }
            }
        }

        private uint GetLengthOfUserDataSection(byte[] recordHeaderData, int offset)
        {
            return BitConverter.ToUInt32(recordHeaderData, offset);
        }
    }
}
