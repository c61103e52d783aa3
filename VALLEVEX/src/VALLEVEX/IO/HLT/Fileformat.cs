/*  ================================================================================
    Data Module. (File format for various EMS).
    Patient, test, ecg.
    ================================================================================
*/


using System;
using System.IO;
using System.Text;
using EvdaTix;

namespace VALLEVEX.IO.HLT
{
	public partial class Fileformat
	{
		/// <summary>
		/// Number of lead buffers the constructor allocates and copyFields copies. calculateLeads
		/// writes leads 2 to 5 from leads 0 and 1, so this must stay at least 6.
		/// </summary>
		public const int MAXLEAD = 12;
		/// <summary>
		/// Default sample count per lead. The constructor uses it to size every lead buffer.
		/// calculateLeads loops over exactly this many samples. updateFile also passes it as the
		/// chunk size when copying the remaining file bytes.
		/// </summary>
		public const int MAXSMP = 5000;
		public const int SMPAVER = 400;

		/// <summary>
		/// Created fresh by the constructor. copyFields replaces it with the source object's
		/// reference, not a copy.
		/// </summary>
		private Patient m_Patient;

		private string m_HospitalName;
		private string m_HospitalAddr;
		private string m_HospitalDoctor;
		private string m_TechnicanName;
		private string m_PhysicianName;

		/// <summary>
		/// Path used by readFile, readPartial and updateFile. writeFile takes its own path and
		/// ignores this one.
		/// </summary>
		private string m_FileName;
		private int m_FileType;
		protected string m_strAppVer;
		private string m_BPSistolic;
		private string m_BPDiastolic;
		private string m_Description;
        protected string m_orderNumber;
        protected int m_PatHeight;
		private int m_ECGAmpl;
		/// <summary>
		/// Length given to every lead buffer at construction. Changing it later through TestSmp
		/// does not resize the buffers.
		/// </summary>
		private int m_testSmp;
		private int m_EcgFilterLow;
		private int m_EcgFilterHigh;
		private int m_Ecg50Filter;

		private DateTime m_testDateTime;
		private DateTime m_reportDateTime;
		protected string m_CaseID;
		protected int m_LastVersion;

		/// <summary>
		/// Starts at MAXLEAD. Nothing in this class checks it against the real number of buffers.
		/// </summary>
		private int m_TotalLeadNum;
		private int m_StartLead;
		private int m_SampleRate;

		private string m_RefPhysicianName;
		private string m_RefDepartmentName;	
		private string m_TestCategory;	
		private string m_TestRem;	
		private string m_ReportPhysicianName;	
		private string m_ModalityName;	
		private string m_DESString;	
		private string m_FileVer;

		private short m_priority;
		private short m_archive;
		private short m_reportNumber;

		public uint m_SerialNumber;
		/// <summary>
		/// Indexed first by lead, then by sample. copyFields assigns the inner arrays by reference,
		/// so after copying, two instances write into the same sample buffers.
		/// </summary>
		public short[][] m_ECGData;

		
		public int FileType
		{
			get {return m_FileType;}
			set {m_FileType = value;}
		}		
		public int ECGAmpl
		{
			get { return m_ECGAmpl; }
			set { m_ECGAmpl = value; }
		}
		public int SampleRate
		{
			get { return m_SampleRate; }
			set { m_SampleRate = value; }
		}
		public int StartLead
		{
			get { return m_StartLead; }
			set { m_StartLead = value; }
		}
		public int TotalLeadNum
		{
			get { return m_TotalLeadNum; }
			set { m_TotalLeadNum = value; }
		}
		
		public string FileName
		{
			get { return m_FileName; }
			set { m_FileName = value; }
		}
		
		public string BPSistolic
		{
			get { return m_BPSistolic; }
			set { m_BPSistolic = value; }
		}
		
		public string BPDiastolic
		{
			get { return m_BPDiastolic; }
			set { m_BPDiastolic = value; }
		}
		
		public string Description
		{
			get {return m_Description;}
			set {m_Description = value;}
		}

        public string ModalityName
        {
            get { return m_ModalityName; }
            set { m_ModalityName = value; }
        }

		public string DevString
		{
			get { return m_DESString; }
			set { m_DESString = value; }
		}
		public string CaseID
		{
			get { return m_CaseID; }
			set { m_CaseID = value; }
		}

		public string Category
		{
			get { return m_TestCategory; }
			set { m_TestCategory = value; }
		}
		
		public string HospName
		{
			get {return m_HospitalName;}
			set {m_HospitalName = value;}
		}

		public int EcgFlt50
		{
			get { return m_Ecg50Filter; }
			set { m_Ecg50Filter = value; }
		}
		public int EcgFltLow
		{
			get { return m_EcgFilterLow; }
			set { m_EcgFilterLow = value; }
		}
		public int TestSmp
		{
			get { return m_testSmp; }
			set { m_testSmp = value; }
		}
		public int EcgFltHigh
		{
			get { return m_EcgFilterHigh; }
			set { m_EcgFilterHigh = value; }
		}
		public string HospAddr
		{
			get {return m_HospitalAddr;}
			set {m_HospitalAddr = value;}
		}
		public string HospDoctor
		{
			get {return m_HospitalDoctor;}
			set {m_HospitalDoctor = value;}
		}
		public string TechName
		{
			get {return m_TechnicanName;}
			set  {m_TechnicanName = value;}
		}
		public string PhysName
		{
			get {return m_PhysicianName;}
			set {m_PhysicianName = value;}
		}

		public short ReportNumber
		{
			get { return m_reportNumber; }
			set { m_reportNumber = value; }
		}

        public string Order
        {
            get { return m_orderNumber; }
            set { m_orderNumber = value; }
        }

		public string FileVer
		{
			get { return m_FileVer; }
			set { m_FileVer = value; }
		}

		public string TestRem
		{
			get { return m_TestRem; }
			set { m_TestRem = value; }
		}
		
		public DateTime TestDateTime
		{
			get {return m_testDateTime;}
			set {m_testDateTime = value;}
		}

		public DateTime ReportDate
		{
			get { return m_reportDateTime; }
			set { m_reportDateTime = value; }
		}

		public Patient Patient
		{
			get {return m_Patient;}
			set {m_Patient = value;}
		}

		public string RefPhys
		{
			get { return m_RefPhysicianName; }
			set { m_RefPhysicianName = value; }
		}

		public string RefDepart
		{
			get { return m_RefDepartmentName; }
			set { m_RefDepartmentName = value; }
		}

		public string ReportPhys
		{
			get { return m_ReportPhysicianName; }
			set { m_ReportPhysicianName = value; }
		}

		public Int16 Priority
		{
			get { return m_priority; }
			set { m_priority = value; }
		}

		public Int16 Archive
		{
			get { return m_archive; }
			set { m_archive = value; }
		}

		/// <summary>
		/// Every string that getRemarks and getDescr compare with Equals("") is set to "" here. A
		/// null in any of those fields would throw a NullReferenceException there.
		/// </summary>
		public Fileformat(string fileName, int fileType)
		{
			InitializeInstance(this);
			m_Description = "";
			m_BPSistolic = "";
			m_BPDiastolic = "";
            m_TestRem = "";
            m_orderNumber = "";
			m_FileName = fileName;
			m_FileType = fileType;
            m_ECGAmpl = 0;
            m_PatHeight = 0;
			m_ECGData = new short[MAXLEAD][];

			m_ReportPhysicianName = "";
			m_HospitalName = "";
			m_ModalityName = "";	
			m_DESString = "";


            m_Patient = new Patient();
			m_TotalLeadNum = MAXLEAD;
			m_HospitalAddr = "";
			m_HospitalDoctor = "";
			m_FileVer = "";
			m_EcgFilterLow = 0;
			m_EcgFilterHigh = 0;
			m_TechnicanName = "";
			m_PhysicianName = "";
			m_Ecg50Filter = 0;

			m_priority = 0;
			m_archive = 0;

			m_testSmp = MAXSMP;
			m_SampleRate = 500;
			m_StartLead = 0;

			m_testDateTime = DateTime.Now;
			// The report date starts at a fixed 1 January 1800, while the test date takes the
			// current local time.
			m_reportDateTime = new DateTime(1800, 1, 1, 0, 0, 0);
			m_RefPhysicianName = "";
			m_RefDepartmentName = "";	
			m_TestCategory= "";

			// This relies on m_testSmp having been set above, so each lead gets MAXSMP shorts.
			// Moving this loop earlier would size the buffers with zero length.
			for (int index = 0; index < MAXLEAD; index++)
			{
				m_ECGData[index] = new short[m_testSmp];
			}
		}

        /// <summary>
        /// Shallow copy of a fixed set of fields. CaseID, ModalityName, DevString, ReportNumber,
        /// m_SerialNumber, m_PatHeight, m_strAppVer and m_LastVersion are left untouched. FileName
        /// is copied too, so afterwards this object points at the source's path.
        /// </summary>
        public void copyFields(Fileformat fFormat)
        {
            m_testDateTime = fFormat.m_testDateTime;
            m_HospitalName = fFormat.m_HospitalName;
            m_Description = fFormat.m_Description;
            m_TotalLeadNum = fFormat.m_TotalLeadNum;
            m_archive = fFormat.m_archive;
            m_FileType = fFormat.m_FileType;
            m_FileName = fFormat.m_FileName;
            m_TechnicanName = fFormat.m_TechnicanName;
            m_PhysicianName = fFormat.m_PhysicianName;
            for (int index = 0; index < MAXLEAD; index++)
            {
                m_ECGData[index] = fFormat.m_ECGData[index];
            }
            m_HospitalDoctor = fFormat.m_HospitalDoctor;
            m_FileVer = fFormat.m_FileVer;
            m_testSmp = fFormat.m_testSmp;
            m_HospitalAddr = fFormat.m_HospitalAddr;
            m_orderNumber = fFormat.m_orderNumber;
            m_StartLead = fFormat.m_StartLead;
            m_SampleRate = fFormat.m_SampleRate;
            m_EcgFilterHigh = fFormat.m_EcgFilterHigh;
            m_EcgFilterLow = fFormat.m_EcgFilterLow;
            m_Ecg50Filter = fFormat.m_Ecg50Filter;
            m_ECGAmpl = fFormat.m_ECGAmpl;
            m_BPSistolic = fFormat.m_BPSistolic;
            m_BPDiastolic = fFormat.m_BPDiastolic;
            m_TestCategory = fFormat.m_TestCategory;
            m_priority = fFormat.m_priority;
            m_ReportPhysicianName = fFormat.m_ReportPhysicianName;
            m_RefPhysicianName = fFormat.m_RefPhysicianName;
            m_RefDepartmentName = fFormat.m_RefDepartmentName;
            m_TestRem = fFormat.m_TestRem;
            m_Patient = fFormat.m_Patient;
            m_reportDateTime = fFormat.m_reportDateTime;
        }

		/// <summary>
		/// Format-specific reading hook, empty here. Callers pass 1 from readFile, 99 from
		/// readPartial and 0 from updateFile; what each value selects is up to the override.
		/// </summary>
		public virtual void read(System.IO.BinaryReader br, int param)
		{}
		
		/// <summary>
		/// Format-specific writing hook, empty here. updateFile expects it to emit exactly the part
		/// that read consumed before the raw copy starts.
		/// </summary>
		public virtual void write(System.IO.BinaryWriter wr) 
		{}

		/// <summary>
		/// Any exception is rethrown, so this returns 0 whenever it returns at all.
		/// </summary>
		public int readFile() 
		{
			int err = 0;
			
			try 
			{
				FileStream fileins = new FileStream(FileName, FileMode.Open,
													FileAccess.Read); 
				// Disposing the BinaryReader also closes the FileStream it wraps.
				using (BinaryReader br = new BinaryReader(fileins)) 
				{
					read(br, 1);
				} 
			}
			catch(Exception e) 
			{
				throw e;
			}
			return err;
		}

        /// <summary>
        /// This method is used to convert an ascii string to unicode string
        /// </summary>
        /// <param name="theAsciiString">string that needs conversion</param>
        /// <returns>the converted string</returns>
        protected string ConvertAsciiToUnicode(string theAsciiString)
        {
            Encoding asciiEncoding = null, unicodeEncodeing;
            byte[] asciiBytes;
            char[] asciiChars;

            // The text is taken to be bytes in code page 1255 and re-decoded to .NET characters
            // through a UTF-8 round trip.
            asciiEncoding = System.Text.Encoding.GetEncoding(1255);

            unicodeEncodeing = System.Text.Encoding.UTF8;
            asciiChars = theAsciiString.ToCharArray();
            asciiBytes = new byte[theAsciiString.Length];
            // Each char is narrowed to its low byte. This is only lossless for chars 0 to 255,
            // which is how ReadCString produces single-byte strings.
            for (int index = 0; index < asciiBytes.Length; index++)
            {
                asciiBytes[index] = (byte)asciiChars[index];
            }

            byte[] unicodeData = Encoding.Convert(asciiEncoding, unicodeEncodeing, asciiBytes);

            char[] unicodeChars = new char[unicodeEncodeing.GetCharCount(unicodeData, 0, unicodeData.Length)];
            unicodeEncodeing.GetChars(unicodeData, 0, unicodeData.Length, unicodeChars, 0);
            string newString = new String(unicodeChars);
            return newString;
        }

        /// <summary>
        /// This method is used to convert a unicode string to ascii
        /// </summary>
        /// <param name="theUnicodeString">unicode string to be converted</param>
        /// <returns>converted ascii string</returns>
        protected string ConvertUnicodeToAscii(string theUnicodeString)
        {
            Encoding asciiEncoding = null, unicodeEncodeing;
            byte[] asciiBytes = { }, temp = { };
            char[] asciiChars = { };

            // Reverse of ConvertAsciiToUnicode: the text is UTF-8 encoded and then converted into
            // code page 1255 bytes.
            asciiEncoding = System.Text.Encoding.GetEncoding(1255);
            unicodeEncodeing = System.Text.Encoding.UTF8;
            temp = (byte[])unicodeEncodeing.GetBytes(theUnicodeString);

            asciiBytes = System.Text.Encoding.Convert(unicodeEncodeing, asciiEncoding, temp);
            asciiChars = new char[asciiEncoding.GetCharCount(asciiBytes, 0, asciiBytes.Length)];

            // Each code page byte becomes a char with the same numeric value, matching what
            // WriteCString later narrows back to one byte. For a single-byte code page the char
            // count equals the byte count, so the array fits.
            for (int index = 0; index < asciiBytes.Length; index++)
            {
                asciiChars[index] = (char)asciiBytes[index];
            }

            string newString = new String(asciiChars);

            return newString;
        }

		/// <summary>
		/// Same as readFile, but it passes 99 to read and disposes both streams. Exceptions still
		/// propagate to the caller.
		/// </summary>
		public int readPartial() 
		{
			int err = 0;
            try
            {
                using (FileStream fileins = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader br = new BinaryReader(fileins))
                    {
                        read(br, 99);
                    }
                }
            }
            catch (Exception e)
            {
                err = 1;
                throw e;
            }
			return err;
		}


		/// <summary>
		/// FileMode.Create truncates any existing file. Any failure, including one thrown by write,
		/// is swallowed and reported as 1.
		/// </summary>
		public int writeFile(string fileName) 
		{
			int err = 0;
			try 
			{
				FileStream fileouts = new FileStream(fileName, 
						FileMode.Create); 
				using (BinaryWriter wr = new BinaryWriter(fileouts)) 
				{
					write(wr);
					wr.Close();
				}
				fileouts.Close();	
			} 
			catch (Exception) 
			{
				err = 1;
			}
			return err;
		}

        /// <summary>
        /// Rewrites a file in place. read(br, 0) consumes the existing header, fields from fFormat
        /// overwrite this object, and write emits the new header into a temp file. The bytes left
        /// after the header are then copied through unchanged. The original is replaced only if the
        /// copy reports 0. Any exception returns 1.
        /// </summary>
        public int updateFile(Fileformat fFormat)
        {
            string tmpfilename = "";
            int err = 0;
            try
            {
                FileStream fileins = new FileStream(this.FileName, FileMode.Open, FileAccess.Read);
                using (BinaryReader br = new BinaryReader(fileins))
                {
                    FileStream tmpFile = getTmpWriter(ref tmpfilename);
                    using (BinaryWriter wr = new BinaryWriter(tmpFile))
                    {
                        this.read(br, 0);
                        this.copyFields(fFormat);
                        this.write(wr);
                        err = this.writeDataToTmpFile(br, wr, MAXSMP);
                        wr.Close();
                    }
                    tmpFile.Close();
                    br.Close();
                    fileins.Close();
                }

                // This.FileName is read after copyFields, so it holds the name taken from fFormat.
                if (err == 0)
                {
                    System.IO.File.Delete(this.FileName);
                    // The delete comes first because File.Move does not overwrite an existing
                    // target.
                    System.IO.File.Move(tmpfilename, this.FileName);
                }
            }
            catch
            {
                err = 1;
            }
            return err;
        }


		public FileStream getTmpWriter(ref string tmpfilename) 
		{
			// Path.GetTempFileName already creates an empty file. FileMode.Create opens it
			// truncated, and the name reaches the caller through the ref argument.
			tmpfilename = Path.GetTempFileName();
            FileStream fileouts = new FileStream(tmpfilename, FileMode.Create);

			return fileouts;
		}

		public int writeDataToTmpFile(BinaryReader br, BinaryWriter wr, int bytesToRead)
		{
			int err = 0;
            int lenRead = 0;
            byte[] data = new byte[bytesToRead];
			
			try
			{

				// Writes exactly the count each Read returned and stops on a 0 read, which is end
				// of stream. Example: 12,345 bytes left with a 5,000-byte chunk copies 5,000,
				// 5,000, 2,345, then 0.
				do
				{
					lenRead = br.Read(data, 0, bytesToRead);
					wr.Write(data, 0, lenRead);
				}while (lenRead != 0);
			}
			catch (Exception) 
			{
				err = 1;
			}

			return err;
		}

		public DateTime readTime(int VerNum, int type, BinaryReader br) 
		{
			DateTime dt = new DateTime();

			// Two on-disk layouts. The old one is chosen when VerNum < 3060 and either VerNum < 2
			// or type is not 1. VerNum 1 with type 1 takes the old layout; VerNum 100 with type 1,
			// or any VerNum from 3060 up, takes the new one.
			if ((VerNum < 3060) && ((VerNum < 2) || type != 1)) 
			{
				int time = br.ReadInt32();
				// Old layout: an Int32 count of seconds since 1970-01-01. Multiplying by the long
				// 10000000L converts it to ticks in long arithmetic without overflow; 86400 gives
				// 1970-01-02.
				TimeSpan dts = TimeSpan.FromTicks(time * 10000000L);
				DateTime midnight = new DateTime(1970, 1, 1); 
				dt = midnight.Add(dts);
			} 
			else 
			{
				// New layout: an Int32 that is skipped, followed by an OLE Automation date as a
				// double.
				br.ReadInt32();
				double tm = br.ReadDouble();
				dt = convertCOleDateTimeToDateTime(tm);
			}
			return dt;
		}
		
		public void writeTime(int VerNum, DateTime dt, BinaryWriter wr) 
		{
			// Only the new layout is written: an Int32 zero, then the OLE date. For any VerNum
			// below 306 other than 6, nothing is written, and the record then has no time field at
			// all.
			if (VerNum >= 306 || VerNum == 6) 
			{
				double tm = convertDateTimeToCOleDateTime(dt);
				int len = 0;
				wr.Write(len);
				wr.Write(tm);
			} 
		}

        //Stream must be at appropriate position
        public Patient readPatient(int VerNum, BinaryReader br)
        {
            
			// The stream must already be at the patient record. Fields are read in this order: ID,
			// last name, first name, a skipped Int32, birth date as an OLE double, sex, and
			// integer weight. From version 4350 on, a double weight follows and replaces the
			// integer one.
			String FirstName, LastName, IDNumber;
			uint Sex;
			DateTime BirthDate = new DateTime();
			double Weight = 0;
			int len;

			IDNumber = ReadCString(br);
			LastName = ReadCString(br);
			FirstName = ReadCString(br);
			br.ReadInt32();
			double tm = br.ReadDouble();
			// The birth date is always read in the OLE layout, whatever VerNum is, unlike
			// readTime.
			BirthDate = convertCOleDateTimeToDateTime(tm);
			Sex = (uint)br.ReadInt32();
			len = br.ReadInt32();
			Weight = len;
			if (VerNum >= 4350)
				Weight = br.ReadDouble();

			Patient thePatient = new Patient();
			thePatient.setPatient(IDNumber, FirstName, LastName, BirthDate, Sex, Weight);

			return thePatient;
		}

		/// <summary>
		/// Writes the same field order as readPatient. The birth date goes through writeTime, so it
		/// follows that method's version rule.
		/// </summary>
		public void writePatient(int VerNum, BinaryWriter wr, Patient pat)
		{
			WriteCString(wr, pat.IDNumber);
			WriteCString(wr, (string)pat.LastName);
			WriteCString(wr, pat.FirstName);
			writeTime(VerNum, pat.BirthDate, wr);
			uint gender = pat.Sex;
			wr.Write(gender);
			// The cast truncates, so a weight of 72.9 is stored as 72. From version 4350 on, the
			// exact double follows.
			int len = (int)pat.Weight;
			wr.Write(len);
			if (VerNum >= 4350)
			{
				double weight = pat.Weight;
				wr.Write(weight);
			}
		}

		public void WriteCString(BinaryWriter wr, String str)
        {
            byte[] strByte = { };

            byte len;
			char[] aStr= {};
			// Strings longer than 255 chars go through BinaryWriter.Write(string), which writes a
			// 7-bit-encoded length prefix and then UTF-8 bytes, not the one-byte layout below.
			if (str.Length > 255)
			{
				wr.Write(str);
				return;
			}
				aStr = str.ToCharArray();
			// Short form: one length byte, then each char's low byte. Chars above 255 lose their
			// high bits.
			len = (byte)aStr.Length;
			wr.Write(len);
			strByte = new byte[aStr.Length];
			for (int i = 0; i < aStr.Length; i++) 
			{
				strByte[i] = (byte)aStr[i];
			}
			wr.Write(strByte);
        }
		
		protected string getRemarks() 
		{
			string temp = "";
			// Appends label, value and a separator for each non-empty field, always in the order
			// hospital, doctor, physician, technician. Empty fields add nothing.
			if (! HospName.Equals(""))
			{
				temp = GetResourceString(68766) + HospName + GetResourceString(10664);
			}

			if (! HospDoctor.Equals(""))
			{
				temp = temp + GetResourceString(68790) + HospDoctor + GetResourceString(10664);
			}

			if (! PhysName.Equals("")) 
			{
				temp = temp + GetResourceString(68840) + PhysName + GetResourceString(10664);
			}
			
			if (! TechName.Equals("")) 
			{
				temp = temp + GetResourceString(68886) + TechName + GetResourceString(10664);
			}
			
			return temp;
		}

		/// <summary>
		/// Derives leads 2 to 5 from leads 0 and 1, sample by sample, over MAXSMP samples. Example
		/// with lead 0 = 100 and lead 1 = 300: lead 2 = 200, lead 3 = -200, lead 4 = 100 - 150 =
		/// -50, lead 5 = 300 - 50 = 250.
		/// </summary>
		public void calculateLeads()
		{
			double num;
			for (short index = 0; index < Fileformat.MAXSMP; index++)
			{
				num = m_ECGData[1][index] - m_ECGData[0][index];
				num = checkOverFlow(num);
				m_ECGData[2][index] = (short)num;
				// The unary minus binds before the shift, and the arithmetic shift rounds toward
				// negative infinity: leads 1 and 2 give -3 >> 1 = -2. This value does not go
				// through checkOverFlow.
				m_ECGData[3][index] = (short)(-(m_ECGData[1][index] + m_ECGData[0][index]) >> 1);
				
				num = m_ECGData[0][index] - (m_ECGData[1][index] >> 1);
				num = checkOverFlow(num);
				m_ECGData[4][index] = (short)num;

				num = m_ECGData[1][index] - (m_ECGData[0][index] >> 1);
				num = checkOverFlow(num);
				m_ECGData[5][index] = (short)num;
			}
		}

		public double checkOverFlow(double num)
		{
			// Clamps to -32767..32766, so even the exact short limits move in by one: 32767
			// becomes 32766, -32768 becomes -32767, and 40000 becomes 32766.
			if (num >= 32767)
			{
				num = 32766;
			}
			if (num <= -32768)
			{
				num = -32767;
			}
			return num;
		}

		/// <summary>
		/// Replaces Description with the remarks plus, if TestRem is non-empty, a label and the
		/// remark text. Any earlier Description is discarded.
		/// </summary>
		protected virtual void getDescr()
		{
			string temp;
			temp = getRemarks();

			if (!this.TestRem.Equals(""))
			{
				temp = temp + GetResourceString(68914) + this.TestRem;
			}
			
			this.Description = temp;
		}

		public DateTime convertCOleDateTimeToDateTime(double time)
		{
			// OLE Automation dates count days from 1899-12-30, with the fraction giving the time
			// of day. For example, 2.5 becomes 1900-01-01 12:00.
			DateTime ob = new DateTime(1899, 12, 30, 0, 0, 0);
			TimeSpan ts = TimeSpan.FromDays(time);
			DateTime ret = ob.Add(ts);

			return ret;

		}

		/// <summary>
		/// Inverse of convertCOleDateTimeToDateTime. DateTime.Kind is ignored, so 1900-01-01 12:00
		/// gives 2.5 whether the time is local or UTC.
		/// </summary>
		public double convertDateTimeToCOleDateTime(DateTime date) 
		{	
			DateTime era = new DateTime(1899, 12, 30, 0, 0, 0);
			TimeSpan ts = date.Subtract(era);
			double ret = ts.TotalDays;

			return ret;	
		}

		public string ReadCString(BinaryReader br)
		{
			String temp;
			uint len, olen;
			byte[] bTemp;
			StringBuilder sb;
			int j = 0;
			int c = 1;
			temp = "";
			len = readVariableLen(br);
			// A first length of 0xFFFFFFFF marks a two-bytes-per-char string, and the real length
			// follows. A second 0xFFFFFFFF right after it means an empty string.
			if (len == 4294967295)
			{
				c = 1 - c;
				len = readVariableLen(br);
				if (len == 4294967295)
				{
					return temp;
				}
			}
			long byteLen = (c == 0) ? (long)len * 2 : len;
			Stream baseStream = br.BaseStream;
			// The claimed byte length is checked before any allocation. Lengths above
			// int.MaxValue, or longer than what remains in a seekable stream, throw
			// EndOfStreamException. A non-seekable stream is checked only by the short-read test
			// below.
			if (byteLen > int.MaxValue ||
				(baseStream.CanSeek && byteLen > baseStream.Length - baseStream.Position))
			{
				throw new EndOfStreamException();
			}
			olen = (uint)byteLen;
			if (len == 0)
			{
				temp = "";
			}
			else
			{
				bTemp = br.ReadBytes((int)olen);
				if (bTemp.Length < olen)
				{
					throw new EndOfStreamException();
				}
				sb= new StringBuilder();
				if (c == 0)
				{
					// Two bytes per char, low byte first. Example: FF FE FF 03 41 00 42 00 43 00
					// gives the sentinel, then length 3, then "ABC".
					while (len > j)
					{
						sb = sb.Append((char)(bTemp[j * 2] + bTemp[j * 2 + 1] * 256));
						j++;
					}
				}
				else
				{
					while (len > j)
					{
						// Single-byte form: each byte becomes the char with the same numeric
						// value, 0 to 255.
						sb = sb.Append((char)(bTemp[j]));
						j++;
					}
				}
				temp = sb.ToString();
			}
			return temp;
		}

        public int getCount(int bytes, int index, BinaryReader br)
        {
			int count;
            byte[] data;

			data = new byte[bytes + 4];
			// Reads index + 2 bytes, and the 16-bit count sits at data[index] (low) and data[index
			// + 1] (high). A zero count returns after consuming only those bytes; otherwise the
			// record is read up to bytes in total. Example: 0x34 and 0x12 give 4660.
			br.Read(data, 0, index + 2);
			count = data[index];
			if (count == 0 && data[index + 1] == 0)
			{
				return count;
			}

			br.Read(data, index + 2, bytes - (index + 2));
            if (data[index + 1] > 0)
			{
				count |= data[index + 1] << 8;
			}
			if (count != 65535)
			{
				return count;
			}

			// 65535 switches to a 32-bit count in data[index + 2..index + 5], which the second
			// read only fills when bytes > index + 5. Above the low byte, any byte of 0 or 255
			// adds nothing. Four more bytes are then consumed.
			count = data[index + 2];
			if (data[index + 3] > 0 && data[index + 3] < 255)
			{
				count |= data[index + 3] << 8;
			}
			if (data[index + 4] > 0 && data[index + 4] < 255)
			{
				count |= data[index + 4] << 16;
			}
			if (data[index + 5] > 0 && data[index + 5] < 255)
			{
				count |= data[index + 5] << 24;
			}
			br.Read(data, 0, 4);
				
			return count;
		}
		
		private uint readVariableLen(BinaryReader r)
		{
			byte b;
			ushort us;
			uint len;

            // Escape-coded length: a byte below 255 is the length itself. A 255 byte means a
            // UInt16 follows: 65534 returns the 0xFFFFFFFF sentinel, 65535 means a UInt32 follows,
            // and any other value is the length. Example: FF 2C 01 gives 300.
            b = r.ReadByte();
            if (b < 255)
            {
                return b;
            }
            us = r.ReadUInt16();
            if (us == 65534)
            {
                return 4294967295;
            }
            if (us != 65535)
            {
                return us;
            }
            len = r.ReadUInt32();
            return len;
		}

		/// <summary>
		/// Every label and separator used by getRemarks and getDescr is looked up through here by
		/// its numeric id.
		/// </summary>
		private static string GetResourceString(int id)
		{
			return Resources2.StringTable.ubw(id);
		}
	}
}
