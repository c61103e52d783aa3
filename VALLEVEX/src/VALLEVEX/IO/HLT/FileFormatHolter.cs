/*
 * Reads and writes a Holter recording. read parses a versioned header from a BinaryReader, and the
 * last four digits of the version string decide which fields are present. It can also copy the
 * sample block to a temporary file, which a native library then decompresses into ECGData. Header
 * values land in private fields, many exposed through properties, and the event records are built
 * into m_eventList along the way. A full read ends by calling getDescr to compose Description.
 * write emits the patient record and then the header fields in the same order read consumes them,
 * up to the amplitude coefficient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using System.Windows;
using System.Windows.Controls;

namespace VALLEVEX.IO.HLT
{
    public class FileFormatHolter : Fileformat
    {
        /// <summary>
        /// Holds the decompressed sample buffer, which read fills only through the native call,
        /// sized as 3 × the sample count. The setter replaces the reference as given.
        /// </summary>
        public byte[] ECGData
        {
            get { return m_pAllData; }
            set { m_pAllData = value; }
        }
        public string Summary
        {
            get { return m_szSummary; }
            set { m_szSummary = value; }
        }
        public string Reason
        {
            get { return m_szReason; }
            set { m_szReason = value; }
        }
        public string Medication
        {
            get { return m_szMedication; }
            set { m_szMedication = value; }
        }
        public short Channels
        {
            get { return m_wChanNum; }
            set { m_wChanNum = value; }
        }

        /// <summary>
        /// Builds a new list on each get from the three per-signal flags read for version 1004 and
        /// later, mapping any nonzero value to true. For example, {1, 0, 5} gives {true, false,
        /// true}. In older files all three stay zero from the constructor, so the list is all
        /// false.
        /// </summary>
        public List<bool> AnalyzedChannels
        {
            get
            {
                List<bool> aChannels = new List<bool>(m_aSignal.Length);
                foreach (int val in m_aSignal)
                    aChannels.Add(val == 0 ? false : true);
                return aChannels;
            }
        }
        public short Resolution
        {
            get { return m_wSignalRes; }
            set { m_wSignalRes = value; }
        }
        public short SampleRate
        {
            get { return m_wSampleRate; }
            set { m_wSampleRate = value; }
        }
        /// <summary>
        /// Byte size of the measurement block stored in an event record; readEventData copies
        /// exactly this many bytes into CEvent.m_pMeas when MeasSave is positive.
        /// </summary>
        public const int qrs_struct_bytes_size = 2032;
        byte[] m_pAllData;
        /// <summary>
        /// Offset table present from version 1002; its length comes from the file and is checked
        /// against the remaining stream before allocation.
        /// </summary>
        uint[] m_dwOffset;
        string m_szSummary;
        string m_szReason;
        string m_szModel;
        string m_szSerial;
        string m_szMedication;
        string m_szAdditional;
        /// <summary>
        /// Returns the literal "n/d" when the stored serial is null or empty; getDescr reads the
        /// field directly rather than this property.
        /// </summary>
        public string RecorderSerial
        {
            get
            {
                if (!string.IsNullOrEmpty(m_szSerial))
                    return m_szSerial;
                else
                    return "n/d";
            }
            set
            {
                m_szSerial = value;
            }
        }
        public string RecorderModel
        {
            get
            {
                if (!string.IsNullOrEmpty(m_szModel))
                    return m_szModel;
                else
                    return "n/d";
            }
            set
            {
                m_szModel = value;
            }
        }
        string[] m_szHospAddr;
        string[] m_szHospPhone;
        short m_wSignalRes;
        short m_wSampleRate;
        short m_wChanNum;
        double m_TimeCoeff;
        double m_AmpCoeff;
        double m_PowAmpCoeff;
        double m_baseLine;

        int m_dwRecOffs;
        int[] m_aSignal;
        int m_dwPQDLen;
        int m_dwLLen;
        int m_dwPLen;
        int m_dwQRSLen;
        int m_dwRRLen;
        int m_dwTLen;
        int m_dwTime;
        int m_dwSpecQRSCount;
        int m_dwNormQRSCount;
        int m_dwAnalDur;
        int m_dwReserved;
        int[] m_lpdwSign16;
        int[][] m_lpdwRythmEvent16;
        int m_dwRythmEvent16Count;
        int m_dwRewrButton;
        uint m_dwHardChanges;
        uint m_dwExpertChanges;
        bool IsIndexTooBig = false;

        // For compressed files
        [DllImport(@"Dependences\ECGFormat\HolterHelper.dll")]
        static extern int GetUncompressedData([MarshalAs(UnmanagedType.LPStr)] string path, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] byte[] uncompressedData, int ver, int SampleRate, int SampleNumEstimation, int SignalRes, int PQDLen, int LLen, int PLen, int QRSLen);

        /// <summary>
        /// One event record as laid out by readEventData: type, start sample and heart rate as
        /// 32-bit values, then three ST doubles and a remark. For files older than 2501,
        /// m_SampleEnd copies m_Sample.
        /// </summary>
        public class CEvent
        {
            public int MeasSave;
            public byte[] m_pMeas = new byte[qrs_struct_bytes_size];
            /// <summary>
            /// Receives the two bytes that separate consecutive event records; the last event in
            /// the list leaves it zeroed.
            /// </summary>
            public byte[] Data = new byte[2];
            public UInt32 m_Sample;
            public UInt32 m_SampleEnd;
            public UInt32 m_Type;
            public UInt32 m_HR;
            public double[] m_ST = new double[3];
            public string m_Rem;
            public byte m_bUserAdd_Del;
        };
        /// <summary>
        /// Stays null unless read reaches the version 1002 block that builds it.
        /// </summary>
        public CEvent[] m_eventList;

        /// <summary>
        /// A Holter file to be read with readFile (header and samples) or readPartial (header).
        /// The arrays are sized for what read fills: 16 hospital address and 8 phone lines, 3
        /// signals, 19 rhythm event pairs and 2 sign values.
        /// </summary>
        public FileFormatHolter(string fileName)
            : base(fileName, 0)
        {
            // Empty strings instead of null keep the Equals("") checks in getDescr working when an
            // older version skips reading summary, medication or reason.
            m_szSummary = "";
            m_szReason = "";
            m_szModel = "";
            m_szSerial = "";
            m_szMedication = "";
            m_szAdditional = "";
            // Each array is filled only once the version reaches its threshold in read: addresses
            // at 1003, signal flags at 1004, phones at 2100, rhythm pairs and sign values at 2970.
            // Below that they keep null strings or zeros.
            m_szHospAddr = new string[16];
            m_szHospPhone = new string[8];
            m_aSignal = new int[3];
            m_lpdwSign16 = new int[2];
            m_lpdwRythmEvent16 = new int[19][];
            for (int i = 0; i < m_lpdwRythmEvent16.Length; i++)
                m_lpdwRythmEvent16[i] = new int[2];
        }

        /// <summary>
        /// Starts from the remarks and appends summary, test remark, medication and reason, each
        /// only when non-empty. It then adds duration, model and serial and stores the result in
        /// Description.
        /// </summary>
        protected override void getDescr()
        {
            string result;
            result = getRemarks();
            if (!Summary.Equals(""))
                result += (" " + Summary + ".");
            if (!TestRem.Equals(""))
                result += (" " + TestRem + ".");
            if (!Medication.Equals(""))
                result += (" : " + Medication + ".");
            if (!Reason.Equals(""))
                result += (": " + Reason + ".");
            // TestSmp / m_wSampleRate is integer division, so partial seconds drop: 921600 samples
            // at 256 Hz give 3600 seconds. Wrapping the ticks in a DateTime lets a date-time
            // format string from the resources print the span.
            TimeSpan duration = TimeSpan.FromSeconds(TestSmp / m_wSampleRate);
            result += "   : " + new DateTime(duration.Ticks).ToString(Resources2.StringTable.ubw(69086)) + ".";
            if (!m_szModel.Equals(""))
                result += ("   : " + m_szModel + ".");
            if (!m_szSerial.Equals(""))
                result += ("S/N " + m_szSerial);
            Description = result;
        }
        /// <summary>
        /// With param 0 or 99, read stops after the header. Any other value also reads the sample
        /// block into a temporary file and, at sample rates up to 256, decompresses it into
        /// m_pAllData. In every such case it then calls getDescr.
        /// </summary>
        public override void read(System.IO.BinaryReader br, int param)
        {
            int i;
            int version;
            int dwSize;
            int dwSignalSize;
            int dwDataSize;
            int wSigNum = 3;
            string strData;
            byte[] lpData;
            string tmpSampleFilePath;

            Patient = readPatient(0, br);
            FileVer = ReadCString(br);
            // A version string ending in "2976" yields 2976, and every later branch compares
            // against this number. Values outside 1001–2998 are rejected. int.Parse throws on
            // non-digits, and Substring throws when the string is shorter than four characters.
            version = int.Parse(FileVer.Substring(FileVer.Length - 4, 4));
            if (version < 1001 || version > 2998) throw new Exception("   .");
            // Weight sits before the hospital name only from version 2340, and write mirrors this
            // gate.
            if (version >= 2340)
            {
                // read weight
                Patient.Weight = br.ReadDouble();
            }
            HospName = ReadCString(br);
            HospAddr = ReadCString(br);
            HospDoctor = ReadCString(br);
            if (version >= 2910)
                PhysName = ReadCString(br);
            if (version >= 1005)
            {
                TechName = ReadCString(br);
                m_szSummary = ReadCString(br);
            }
            TestRem = ReadCString(br);
            if (version >= 1100)
            {
                m_szMedication = ReadCString(br);
                m_szReason = ReadCString(br);
            }
            TestDateTime = readTime(2, 1, br);
            m_wChanNum = br.ReadInt16();
            m_wSignalRes = br.ReadInt16();
            m_wSampleRate = br.ReadInt16();
            SampleRate = m_wSampleRate;
            TestSmp = br.ReadInt32();
            m_szModel = ReadCString(br);
            m_szSerial = ReadCString(br);
            m_TimeCoeff = br.ReadDouble();
            m_AmpCoeff = br.ReadDouble();

            // From version 1002 the offset table and event list come before the record offset, so
            // skipping this block would misalign every later read.
            if (version >= 1002)
            {
                dwSize = br.ReadInt32();
                checkCount(br, dwSize, 4);
                m_dwOffset = new uint[dwSize];
                for (i = 0; i < dwSize; i++)
                    m_dwOffset[i] = br.ReadUInt32();
                readEventData(br, version);
            }

            m_dwRecOffs = br.ReadInt32();
            if (version >= 1003)
            {
                for (i = 0; i < 16; i++)
                    m_szHospAddr[i] = ReadCString(br);
            }
            if (version >= 1004)
            {
                for (i = 0; i < 3; i++)
                    m_aSignal[i] = br.ReadInt32();
                m_dwTime = br.ReadInt32();
                m_dwRRLen = br.ReadInt32();
                m_dwTLen = br.ReadInt32();
                m_dwSpecQRSCount = br.ReadInt32();
                m_PowAmpCoeff = br.ReadDouble();
                m_baseLine = br.ReadDouble();
                m_dwNormQRSCount = br.ReadInt32();
                m_dwReserved = br.ReadInt32();
            }
            if (version >= 2050)
            {
                m_dwAnalDur = br.ReadInt32();
            }
            if (version >= 1500)
            {
                m_dwHardChanges = br.ReadUInt32();
                m_dwExpertChanges = br.ReadUInt32();
            }
            if (version >= 2100)
            {
                for (i = 0; i < 8; i++)
                    m_szHospPhone[i] = ReadCString(br);
            }
            if (version >= 2700)
            {
                m_dwQRSLen = br.ReadInt32();
            }
            if (version >= 2750)
            {
                readChans(br);
            }
            // The averaged-measurement block exists only for version 2901+ at sample rates of at
            // least 256; readMeasAvgPars just moves past it.
            if (version >= 2901 && m_wSampleRate >= 256)
            {
                readMeasAvgPars(br, version);
            }
            // From version 2970 an additional text follows, then 19 rhythm event pairs of two ints
            // each and two sign values.
            if (version >= 2970)
            {
                m_szAdditional = ReadCString(br);
                for (i = 0; i < 19; i++)
                {
                    m_lpdwRythmEvent16[i][0] = br.ReadInt32();
                    m_lpdwRythmEvent16[i][1] = br.ReadInt32();
                }
                m_lpdwSign16[0] = br.ReadInt32();
                m_lpdwSign16[1] = br.ReadInt32();
            }
            if (version >= 2976)
            {
                m_dwPQDLen = br.ReadInt32();
                m_dwLLen = br.ReadInt32();
                m_dwPLen = br.ReadInt32();
                m_dwRewrButton = br.ReadInt32();
                m_dwRythmEvent16Count = br.ReadInt32();
                IsIndexTooBig = false;
            }
            // Applies to exactly version 2995, not later ones. The report date must match
            // "yyyy-MM-dd HH:mm:ss.fff" or ParseExact throws, while an empty string leaves
            // ReportDate unchanged. The last three strings are read only to move the reader past
            // them.
            if (version == 2995)
            {
                ReportPhys = ReadCString(br);
                strData = ReadCString(br);
                RefDepart = ReadCString(br);
                Priority = br.ReadInt16();
                Archive = br.ReadInt16();
                if (!strData.Equals(""))
                    ReportDate = DateTime.ParseExact(strData, "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                ModalityName = ReadCString(br);
                Category = ReadCString(br);
                ReportNumber = br.ReadInt16();
                ReadCString(br);
                ReadCString(br);
                ReadCString(br);
            }
            if (version >= 2998)
            {
                Patient.Height = br.ReadInt32();
            }

            if (param == 99) return; // finished reading process
            if (param == 0) return;  // header only

            // parse samples
            dwSignalSize = br.ReadInt32();
            // The signal block is a count of 4-byte items; checkCount guards the allocation of
            // count × 4 bytes.
            checkCount(br, dwSignalSize, 4);
            lpData = new byte[dwSignalSize * 4];
            tmpSampleFilePath = "";
            // getTmpWriter returns the stream and sets the path through ref, and the decompression
            // call needs that path. The using blocks close writer and stream before the native
            // code opens the file.
            FileStream tmpStream = getTmpWriter(ref tmpSampleFilePath);
            using (tmpStream)
            {
                using (BinaryWriter wr = new BinaryWriter(tmpStream))
                {
                    if (dwSignalSize > 0)
                    {
                        readSignal(br, dwSignalSize, lpData);
                        writeSignal(wr, lpData, dwSignalSize);
                    }
                    // After the signal items, writeDataToTmpFile continues from the same reader
                    // into the same writer, with 16384 as its argument.
                    writeDataToTmpFile(br, wr, 16384);
                }
            }
            if (SampleRate <= 256)
            {
                // Rejects negative counts and counts whose product with three signals would
                // overflow an int; TestSmp 1,000,000 needs a 3,000,000-byte buffer.
                if (TestSmp < 0 || TestSmp > int.MaxValue / wSigNum)
                    throw new Exception("Invalid file format");
                dwDataSize = wSigNum * TestSmp;
                m_pAllData = new byte[dwDataSize];
                // The native call's return value replaces TestSmp, so getDescr uses the sample
                // count it reports. A return of 0 raises "File is Empty", but only after the
                // temporary file is removed.
                TestSmp = GetUncompressedData(tmpSampleFilePath, m_pAllData, dwDataSize,
                    m_wSampleRate, TestSmp, m_wChanNum, m_dwPQDLen, m_dwLLen, m_dwPLen, m_dwQRSLen);
                // Deletion failures are swallowed, so a leftover temporary file does not abort a
                // read whose samples are already in memory.
                if (File.Exists(tmpSampleFilePath))
                {
                    try
                    {
                        File.Delete(tmpSampleFilePath);
                    }
                    catch
                    {
                    }
                }
                if (TestSmp == 0)
                {
                    throw new Exception("File is Empty");
                }
            }
            getDescr();
        }
        /// <summary>
        /// Throws for a negative count. For seekable streams it also throws when count × itemSize
        /// exceeds the bytes left, and the long cast keeps that product from overflowing. Example:
        /// count 1000 with itemSize 4 needs 4000 bytes, so 3000 remaining throws. Non-seekable
        /// streams get only the sign check.
        /// </summary>
        private static void checkCount(BinaryReader br, int count, int itemSize)
        {
            if (count < 0)
                throw new Exception("Invalid file format");
            Stream s = br.BaseStream;
            if (s.CanSeek && (long)count * itemSize > s.Length - s.Position)
                throw new Exception("Invalid file format");
        }
        /// <summary>
        /// Writes the count, then each 4-byte group as low and high 16-bit halves in little-endian
        /// order, so bytes keep their read order. For example, 01 02 03 04 gives wLo 0x0201 and wHi
        /// 0x0403, written back as 01 02 03 04.
        /// </summary>
        void writeSignal(BinaryWriter wr, byte[] lpData, int count)
        {
            ushort wLo, wHi;

            wr.Write(count);
            for (int i = 0; i < count * 4; i += 4)
            {
                wLo = (ushort)(lpData[i] | lpData[i + 1] << 8);
                wHi = (ushort)(lpData[i + 2] | lpData[i + 3] << 8);
                wr.Write(wLo);
                wr.Write(wHi);
            }
        }
        /// <summary>
        /// Moves past three length-prefixed channel blocks. A 16-bit length equal to 0xff means a
        /// 32-bit length follows, whose low 16 bits become the length. A negative result makes
        /// checkCount throw.
        /// </summary>
        void readChans(BinaryReader br)
        {
            int i, dw;
            short k1;
            byte[] pData = null;

            for (i = 0; i < 3; i++)
            {
                k1 = br.ReadInt16();
                if (k1 == 0xff)
                {
                    dw = br.ReadInt32();
                    k1 = (short)dw;
                }
                checkCount(br, k1, 1);
                pData = new byte[k1];
                br.Read(pData, 0, k1);
            }
        }
        /// <summary>
        /// BinaryReader.Read may return fewer than count × 4 bytes at end of stream, leaving the
        /// rest of lpData zero.
        /// </summary>
        void readSignal(BinaryReader br, int count, byte[] lpData)
        {
            br.Read(lpData, 0, count * 4);
        }

        /// <summary>
        /// Reads Count pairs of 32-bit values, with a two-byte separator between items but none
        /// after the last, only to advance the reader; getCount supplies the number.
        /// </summary>
        void readMeasAvgPars(BinaryReader br, int version)
        {
            int Count;
            byte[] pData;

            pData = new byte[2];
            Count = getCount(18, 2, br);
            for (int i = 0; i < Count; i++)
            {
                br.ReadUInt32();
                br.ReadUInt32();
                if (i < Count - 1)
                    br.Read(pData, 0, 2);
            }
        }
        /// <summary>
        /// Builds one CEvent per record. checkCount with itemSize 1 only ensures Count bytes
        /// remain, since record length varies with the remark string and the version-gated fields
        /// below.
        /// </summary>
        void readEventData(BinaryReader br, int version)
        {
            CEvent m_pEvent1;
            int Count = getCount(27, 13, br);
            int i, j;

            checkCount(br, Count, 1);
            m_eventList = new CEvent[Count];
            for (i = 0; i < Count; i++)
            {
                m_pEvent1 = new CEvent();
                m_eventList[i] = m_pEvent1;

                m_pEvent1.m_Type = br.ReadUInt32();
                m_pEvent1.m_Sample = br.ReadUInt32();
                m_pEvent1.m_HR = br.ReadUInt32();
                for (j = 0; j < 3; j++)
                {
                    m_pEvent1.m_ST[j] = br.ReadDouble();
                }
                m_pEvent1.m_Rem = ReadCString(br);

                if (version >= 2384)
                {
                    m_pEvent1.MeasSave = br.ReadInt32();
                    // A positive MeasSave means a 2032-byte measurement block follows; otherwise
                    // m_pMeas stays zero-filled.
                    if (m_pEvent1.MeasSave > 0)
                        br.Read(m_pEvent1.m_pMeas, 0, qrs_struct_bytes_size);
                }
                if (version >= 2501)
                    m_pEvent1.m_SampleEnd = br.ReadUInt32();
                else
                    m_pEvent1.m_SampleEnd = m_pEvent1.m_Sample;

                if (version >= 2751)
                    m_pEvent1.m_bUserAdd_Del = br.ReadByte();
                else
                    m_pEvent1.m_bUserAdd_Del = 0;

                // Records are separated by two bytes that the last record lacks, so reading them
                // after the final event would consume the field that follows.
                if (i < Count - 1)
                    br.Read(m_pEvent1.Data, 0, 2);
            }
        }

        /// <summary>
        /// Derives the version from FileVer exactly as read does and writes header fields under the
        /// same thresholds, ending with the descriptor values through m_AmpCoeff.
        /// </summary>
        public override void write(BinaryWriter wr)
        {
            int version = int.Parse(FileVer.Substring(FileVer.Length - 4, 4));

            writePatient(6, wr, Patient);

            wr.Write(FileVer);
            if (version >= 2340)
            {
                wr.Write(Patient.Weight);
            }
            wr.Write(HospName);
            wr.Write(HospAddr);
            wr.Write(HospDoctor);
            if (version >= 2910)
            {
                wr.Write(PhysName);
            }
            if (version >= 1005)
            {
                wr.Write(TechName);
                wr.Write(m_szSummary);
            }
            wr.Write(TestRem);
            if (version >= 1100)
            {
                wr.Write(m_szMedication);
                wr.Write(m_szReason);
            }

            writeTime(version, TestDateTime, wr);

            // Descriptor
            wr.Write(m_wChanNum);
            wr.Write(m_wSignalRes);
            wr.Write(m_wSampleRate);
            wr.Write(TestSmp);
            wr.Write(m_szModel);
            wr.Write(m_szSerial);
            wr.Write(m_TimeCoeff);
            wr.Write(m_AmpCoeff);
        }
    }
}
