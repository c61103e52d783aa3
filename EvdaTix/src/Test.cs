/*
 * Models one test record as a data object. Fields start at fixed defaults (empty strings, zero,
 * -1, and 1 January 1800 for dates); initFields fills them from one row of the first table in a
 * DataSet; saveToDB, delete and isExists call the inherited initDB with a connection string and
 * then hand the object to the inherited m_db. The data constructor runs initAllFields, sets the
 * layout flag and table name, then initFields, so any column that is absent or empty keeps its
 * default. initFields accepts alternate column names and optional columns, and when the old-layout
 * flag is set it stops after the patient and rhythm fields. clone builds a new instance, copies
 * the m_ record fields except m_olddb, and deep-copies the Patient.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.CompilerServices;

namespace EvdaTix
{
    /// <summary>
    /// [Serializable] includes every instance field, so the Patient held in m_Pat is serialized
    /// with the test and its type must be serializable as well.
    /// </summary>
    [Serializable]
    public class Test : ObjectDB
    {
         #region Private DataMemmber
                //test    parameters
        private uint      m_PatientID;
        private string     m_FileName;
        private uint  m_BackupID;
        /// <summary>
        /// Every DateTime field here uses 1 January 1800 as its "not set" value; TestDuration and
        /// TestEstimatedDuration treat any date whose year is 1800 or earlier as unset.
        /// </summary>
        private DateTime       m_TestDate;
        private DateTime       m_TestEndDate;
        private DateTime       m_TestEstimatedEndDate;
        private DateTime       m_FileDate;
        private uint       m_FileSize;
        /// <summary>
        /// Set to -1 by initAllFields, so -1 means no GEMU_RECORD_TYPE value was read.
        /// </summary>
        private int       m_Type;
        private int       m_Status;
        private string     m_Description;
        private string     m_TechName;
        /// <summary>
        /// initAllFields and initFields both assign a new Patient here, so the field is non-null
        /// unless PatientProp is set to null.
        /// </summary>
        private Patient    m_Pat;
        private string     m_Location;
        private string     m_SupervisingPhys;
        private string     m_RefPhys;
        private string     m_RefDepart;
        private string     m_ReportPhys;
        private string     m_Category;
        private string     m_PDFReportName;
        private string     m_Order;
        private short      m_EmergStatus;
        private DateTime       m_ReportedDate;
        private DateTime       m_PrintedDate;
        private DateTime       m_ExportedDate;
        private DateTime       m_UploadedDate;
        private DateTime       m_AlertDate;
        private short      m_Archive;
        private short      m_ReportNum;
        /// <summary>
        /// Set to -1 when unset and also when a GEMU_UPLOADSTATUS cell is empty; otherwise it holds
        /// a value parsed as a 16-bit integer.
        /// </summary>
        private int       m_uploadStatus;
        /// <summary>
        /// Set only by the data constructor; while true, initFields returns before reading
        /// location, physician, report, upload and customer columns.
        /// </summary>
        private bool m_olddb;
        private uint m_CustomerID;

        private uint              m_Tachycardia;
        private uint              m_Bradycardia;
        private double             m_Pause;
        private string             m_AnalysisCenter;
        private string             m_AnalyzingTechnician;
        private string             m_Indications;
        private string             m_Medications;

        #endregion

		/// <summary>
		/// Gives every record field its "empty" value: ID and counters 0, strings "", dates 1
		/// January 1800, m_Type and m_uploadStatus -1, and a new Patient. m_olddb is not touched,
		/// so it keeps the CLR default of false. Both constructors call this first, and clone
		/// relies on it for anything it does not copy.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
private void initAllFields()
{
this.ID	= ((uint)(0));
this.m_PatientID	= ((uint)(0));
this.m_FileName	= "";
this.m_BackupID	= ((uint)(0));
this.m_TestDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_TestEndDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_TestEstimatedEndDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_FileDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_FileSize	= ((uint)(0));
this.m_Type	= ((int)(-1));
this.m_Status	= ((int)(0));
this.m_Description	= "";
this.m_TechName	= "";
this.m_Pat	= new Patient();
this.m_Location	= "";
this.m_SupervisingPhys	= "";
this.m_RefPhys	= "";
this.m_RefDepart	= "";
this.m_ReportPhys	= "";
this.m_Category	= "";
this.m_PDFReportName	= "";
this.m_Order	= "";
this.m_EmergStatus	= ((short)(0));
this.m_ReportedDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_PrintedDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_ExportedDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_UploadedDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_AlertDate	= ((System.DateTime)(new DateTime(1800, 1, 1)));
this.m_Archive	= ((short)(0));
this.m_ReportNum	= ((short)(0));
this.m_uploadStatus	= ((int)(-1));
this.m_CustomerID	= ((uint)(0));
this.m_Tachycardia	= ((uint)(0));
this.m_Bradycardia	= ((uint)(0));
this.m_Pause	= ((double)(0));
this.m_AnalysisCenter	= "";
this.m_AnalyzingTechnician	= "";
this.m_Indications	= "";
this.m_Medications	= "";
}

		/// <summary>
		/// Builds the copy through the parameterless constructor, so members not assigned below
		/// (m_olddb and the auto-implemented properties) keep their constructor defaults. Strings
		/// and DateTimes are shared or copied by value, while the Patient is duplicated through its
		/// own clone, so later edits to the copy's patient do not reach this one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
public EvdaTix.Test clone()
{
EvdaTix.Test ret	= new EvdaTix.Test();
ret.ID	= this.ID;
ret.m_PatientID	= this.m_PatientID;
ret.m_FileName	= this.m_FileName;
ret.m_BackupID	= this.m_BackupID;
ret.m_TestDate	= this.m_TestDate;
ret.m_TestEndDate	= this.m_TestEndDate;
ret.m_TestEstimatedEndDate	= this.m_TestEstimatedEndDate;
ret.m_FileDate	= this.m_FileDate;
ret.m_FileSize	= this.m_FileSize;
ret.m_Type	= this.m_Type;
ret.m_Status	= this.m_Status;
ret.m_Description	= this.m_Description;
ret.m_TechName	= this.m_TechName;
// m_Pat.clone() is called on the field directly, so a Test whose PatientProp was set to null
// throws NullReferenceException here.
ret.m_Pat	= this.m_Pat.clone();
ret.m_Location	= this.m_Location;
ret.m_SupervisingPhys	= this.m_SupervisingPhys;
ret.m_RefPhys	= this.m_RefPhys;
ret.m_RefDepart	= this.m_RefDepart;
ret.m_ReportPhys	= this.m_ReportPhys;
ret.m_Category	= this.m_Category;
ret.m_PDFReportName	= this.m_PDFReportName;
ret.m_Order	= this.m_Order;
ret.m_EmergStatus	= this.m_EmergStatus;
ret.m_ReportedDate	= this.m_ReportedDate;
ret.m_PrintedDate	= this.m_PrintedDate;
ret.m_ExportedDate	= this.m_ExportedDate;
ret.m_UploadedDate	= this.m_UploadedDate;
ret.m_AlertDate	= this.m_AlertDate;
ret.m_Archive	= this.m_Archive;
ret.m_ReportNum	= this.m_ReportNum;
ret.m_uploadStatus	= this.m_uploadStatus;
ret.m_CustomerID	= this.m_CustomerID;
ret.m_Tachycardia	= this.m_Tachycardia;
ret.m_Bradycardia	= this.m_Bradycardia;
ret.m_Pause	= this.m_Pause;
ret.m_AnalysisCenter	= this.m_AnalysisCenter;
ret.m_AnalyzingTechnician	= this.m_AnalyzingTechnician;
ret.m_Indications	= this.m_Indications;
ret.m_Medications	= this.m_Medications;
return ret;
}
        #region Property Test
        /// <summary>
        /// Holds the GEMU_INACTIVE value read by initFields; it stays 0 when that cell is empty.
        /// </summary>
        public int Status
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Status; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Status = value; }
        }
        /// <summary>
        /// -1 stands for "no upload status", both after construction and when the GEMU_UPLOADSTATUS
        /// cell is empty.
        /// </summary>
        public int UploadStatus
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_uploadStatus;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_uploadStatus=value;}
        }
        public uint Size
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_FileSize; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_FileSize = value; }
        }
        public uint CustomerID
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_CustomerID;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_CustomerID = value;}
        }
        public short EmergensyStatus
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_EmergStatus;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_EmergStatus=value;}
        }
        public uint Backup
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_BackupID;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_BackupID = value;}
        }
        
        public string FileName
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_FileName; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_FileName = value; }
        }
        public string PDFReportName
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_PDFReportName; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_PDFReportName = value; }
        }
        public string Order
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Order;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Order = value;}
        }
        public string Location
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Location; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Location = value; }
        }
        /// <summary>
        /// Exposes m_SupervisingPhys, which initFields fills from GEMU_PHYSICIAN only when m_olddb
        /// is false.
        /// </summary>
        public string Physician
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_SupervisingPhys; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_SupervisingPhys = value; }
        }
        public string Category
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Category;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Category = value;}
        }
        public string RefPhysician
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_RefPhys; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_RefPhys = value; }
        }
        public string ReportPhysician
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_ReportPhys; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_ReportPhys = value; }
        }
        public string RefDepartment
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_RefDepart; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_RefDepart = value; }
        }

        public uint PatientID
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_PatientID; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_PatientID = value; }
        }
        /// <summary>
        /// Stays -1 unless initFields reads a non-empty GEMU_RECORD_TYPE.
        /// </summary>
        public int Type
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Type; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Type = value; }
        }

        public short Archive
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Archive;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Archive = value;}
        }
        public short ReportNumber
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_ReportNum;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_ReportNum = value;}
        }

        public DateTime TestDateTime
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_TestDate; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_TestDate = value; }
        }
        public DateTime TestEndDateTime
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_TestEndDate; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_TestEndDate = value; }
        }
        public DateTime TestEstimatedEndDate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_TestEstimatedEndDate; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_TestEstimatedEndDate = value; }
        }
        /// <summary>
        /// Returns estimated end minus start when the estimated end has a year after 1800,
        /// otherwise zero. Example: start 1 Mar 09:00 and estimated end 2 Mar 09:00 give 24 hours.
        /// An estimated end earlier than the start gives a negative span.
        /// </summary>
        public TimeSpan TestEstimatedDuration
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get
            {
                if (TestEstimatedEndDate.Year > 1800)
                {
                    return m_TestEstimatedEndDate.Subtract(TestDateTime);
                }
                else
                    return new TimeSpan(0);

            }
        }

       
        /// <summary>
        /// Same rule as TestEstimatedDuration but with TestEndDateTime: an end still at the 1
        /// January 1800 default gives TimeSpan zero. Example: start 10:00 and end 12:30 on the same
        /// day give 2 h 30 min.
        /// </summary>
        public TimeSpan TestDuration
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get
            {
                DateTime end=TestEndDateTime;
                if (end.Year > 1800)
                {
                    DateTime dt = TestEndDateTime;
                    return dt.Subtract(TestDateTime);
                }
                else
                    return new TimeSpan(0);
            }
        }
        public DateTime UploadDate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_UploadedDate;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_UploadedDate=value;}
        }
        public string Description
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Description; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Description = value; }
        }
        public string Technician
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_TechName; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_TechName = value; }
        }
        public DateTime FileDateTime
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_FileDate; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_FileDate = value; }
        }
        /// <summary>
        /// Filled from GEMTU_ReportDate (note the GEMTU prefix) when that column exists and is not
        /// empty.
        /// </summary>
        public DateTime ReportDate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_ReportedDate;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_ReportedDate=value;}
        }
        public DateTime PrintDate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_PrintedDate;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_PrintedDate=value;}
        }
        public DateTime ExportDate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_ExportedDate;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_ExportedDate=value;}
        }
        /// <summary>
        /// Filled from the DATEOFREPORT column, not from a column with an alert name.
        /// </summary>
        public DateTime AlertDate
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_AlertDate;}
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_AlertDate=value;}
        }
        /// <summary>
        /// Replacing the Patient here affects clone, which calls clone on whatever object this
        /// holds, so it must not be null when clone runs.
        /// </summary>
        public Patient PatientProp
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Pat; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Pat = value; }
        }
        public string AnalysisCenter
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_AnalysisCenter; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_AnalysisCenter = value; }
        }
        /// <summary>
        /// Read from GEMU_Tachycardia when present and non-empty; negative or non-numeric text
        /// makes initFields throw.
        /// </summary>
        public uint Tachycardia
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Tachycardia; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Tachycardia = value; }
        }
        public uint Bradycardia
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Bradycardia; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Bradycardia = value; }
        }
        public double Pause
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Pause; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Pause = value; }
        }
        public string AnalyzingTechnician
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_AnalyzingTechnician; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_AnalyzingTechnician = value; }
        }
        public string Indications
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Indications; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Indications = value; }
        }
        public string Medications
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]get { return m_Medications; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]set { m_Medications = value; }
        } 
        #endregion

        /// <summary>
        /// Exist picks the call: true runs update and false runs insert. Both return the int
        /// produced by the matching m_db method without changing it, so the caller must know
        /// beforehand whether the row exists, for example through isExists.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public int saveToDB(bool Exist,string connstring)
        {
            if(Exist==true)//存在
                return update(connstring);
            else
                return insert(connstring);
        }
        #region private method


        /// <summary>
        /// initDB must run before m_db is used, because it takes the connection string this call
        /// was given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]private  int insert(string connstring)
        {
            initDB(connstring);
            return m_db.insertTest(this);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]private  int update(string connstring)
        {
            initDB(connstring);
            return m_db.updateTest(this);
        }

        /// <summary>
        /// Overrides the base delete. Like the other database calls, it initialises m_db with the
        /// given connection string and then returns its result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public override bool delete(string connstring)
        {
            initDB(connstring);
            return m_db.deleteTest(this);
        }

        /// <summary>
        /// sqlstring is passed straight to m_db.isTestExist together with this object; this method
        /// builds no query itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public bool isExists(string connstring,string sqlstring)
        {
            initDB(connstring);
            return m_db.isTestExist(this,sqlstring);
        }
        #endregion

        /// <summary>
        /// Reads ds.Tables[0].Rows[row] into the fields. A cell counts as empty when its ToString()
        /// is "", which includes DBNull, and empty cells leave the current value. Some columns are
        /// required (GEMU_ID, GEMU_FILEDATE, GEMU_BACKUPID, SEX, GEMU_RECORD_TYPE, GEMU_INACTIVE,
        /// GEMU_FILENAME, GEMU_IMPRESSION, GEMU_TECHNAME and one name of each begin-time and
        /// patient-id pair); if one is missing, the column indexer throws. Date columns must hold
        /// DateTime values, since they are unboxed by cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public override bool initFields(DataSet ds, int row)
        {
            string existColumnName = "";
            string sexText = "";
            uint sex;
            try
            {
                // Each call starts from a fresh Patient and resets most dates to the 1800 default,
                // so values from an earlier call do not leak in. m_TestEstimatedEndDate is not
                // reset here, so an empty or missing estimated-end cell keeps whatever it held
                // before.
                PatientProp = new Patient();
                m_ReportedDate = new DateTime(1800, 1, 1);
                m_PrintedDate = new DateTime(1800, 1, 1);
                m_ExportedDate = new DateTime(1800, 1, 1);
                m_AlertDate = new DateTime(1800, 1, 1);
                m_TestDate = new DateTime(1800, 1, 1);
                m_FileDate = new DateTime(1800, 1, 1);
                m_UploadedDate = new DateTime(1800, 1, 1);
                m_TestEndDate = new DateTime(1800, 1, 1);

                // When GEMU_ID is empty, ID keeps its previous value, which is 0 for an object
                // built by the data constructor.
                if (!ds.Tables[0].Rows[row]["GEMU_ID"].ToString().Equals(""))
                {
                    ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["GEMU_ID"].ToString());
                }

                // Prefers GEMTU_BEGINTIME and falls back to GEMU_BEGINTIME. If neither exists, the
                // row indexer throws on the next line.
                existColumnName = "GEMTU_BEGINTIME";
                if (ds.Tables[0].Columns.Contains(existColumnName) == false)
                    existColumnName = "GEMU_BEGINTIME";
                if (!ds.Tables[0].Rows[row][existColumnName].ToString().Equals(""))
                    m_TestDate = (DateTime)ds.Tables[0].Rows[row][existColumnName];

                // The end time is optional: without a GEMU_TESTTIME column, m_TestEndDate stays at
                // 1800 and TestDuration returns zero.
                if (ds.Tables[0].Columns.Contains("GEMU_TESTTIME") && !ds.Tables[0].Rows[row]["GEMU_TESTTIME"].ToString().Equals(""))
                    m_TestEndDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_TESTTIME"];

                if (ds.Tables[0].Columns.Contains("GEMU_ESTIMATEDENDTIME") && !ds.Tables[0].Rows[row]["GEMU_ESTIMATEDENDTIME"].ToString().Equals(""))
                    m_TestEstimatedEndDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_ESTIMATEDENDTIME"];

                if (!ds.Tables[0].Rows[row]["GEMU_FILEDATE"].ToString().Equals(""))
                    m_FileDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_FILEDATE"];

                //It is tricky here that we believe we do not allow modification of DB structure, yet the column name does have modification.
                existColumnName = "GEMUR_PATIENTID";
                // Same fallback pattern as the begin time: GEMUR_PATIENTID is used when present,
                // otherwise GEMU_PATIENTID. Convert.ToUInt32 throws on negative or non-numeric
                // text.
                if (ds.Tables[0].Columns.Contains(existColumnName) == false)
                    existColumnName = "GEMU_PATIENTID";
                if (ds.Tables[0].Rows[row][existColumnName].ToString().Equals("") == false)
                    m_PatientID = Convert.ToUInt32(ds.Tables[0].Rows[row][existColumnName].ToString());

                if (!ds.Tables[0].Rows[row]["GEMU_BACKUPID"].ToString().Equals(""))
                    m_BackupID = Convert.ToUInt32(ds.Tables[0].Rows[row]["GEMU_BACKUPID"].ToString());

                if (!ds.Tables[0].Rows[row]["SEX"].ToString().Equals(""))
                    m_FileSize= Convert.ToUInt32(ds.Tables[0].Rows[row]["SEX"].ToString());

                // Convert.ToInt32 parses the text form of the cell, so a value such as "3" gives
                // 3, and text outside the int range throws OverflowException.
                if (!ds.Tables[0].Rows[row]["GEMU_RECORD_TYPE"].ToString().Equals(""))
                {
                    m_Type = Convert.ToInt32(ds.Tables[0].Rows[row]["GEMU_RECORD_TYPE"].ToString());
                }

                if (!ds.Tables[0].Rows[row]["GEMU_INACTIVE"].ToString().Equals(""))
                {
                    m_Status = System.Convert.ToInt32(ds.Tables[0].Rows[row]["GEMU_INACTIVE"].ToString());
                }

                // These three string columns are copied without an empty check, so a DBNull cell
                // becomes "".
                m_FileName = ds.Tables[0].Rows[row]["GEMU_FILENAME"].ToString();
                m_Description = ds.Tables[0].Rows[row]["GEMU_IMPRESSION"].ToString();
                m_TechName = ds.Tables[0].Rows[row]["GEMU_TECHNAME"].ToString();

                // The patient's identity columns are optional; a missing column leaves the
                // Patient's own default value for that property.
                if (ds.Tables[0].Columns.Contains("GEMU_UPN"))
                    PatientProp.IDNumber= ds.Tables[0].Rows[row]["GEMU_UPN"].ToString();
                if (ds.Tables[0].Columns.Contains("GEMU_MRN"))
                    PatientProp.MRNNumber = ds.Tables[0].Rows[row]["GEMU_MRN"].ToString();
                if (ds.Tables[0].Columns.Contains("GEMU_LASTNAME"))
                    PatientProp.LastName = ds.Tables[0].Rows[row]["GEMU_LASTNAME"].ToString();
                if (ds.Tables[0].Columns.Contains("GEMU_FIRSTNAME"))
                    PatientProp.FirstName = ds.Tables[0].Rows[row]["GEMU_FIRSTNAME"].ToString();
                // An empty cell leaves the new Patient's default birth date.
                if (ds.Tables[0].Columns.Contains("GEMU_DateOfBirth") && !ds.Tables[0].Rows[row]["GEMU_DateOfBirth"].ToString().Equals("")) {PatientProp.BirthDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_DateOfBirth"];  }
                // sexText stays "" when GEMU_SEX is missing, which the switch below maps to 2.
                if (ds.Tables[0].Columns.Contains("GEMU_SEX"))
                    sexText = ds.Tables[0].Rows[row]["GEMU_SEX"].ToString();

                // The Tachycardia check is nested rather than joined with &&, but it follows the
                // same rule: the column must exist and the cell must be non-empty.
                if (ds.Tables[0].Columns.Contains("GEMU_Tachycardia"))
                    if (!ds.Tables[0].Rows[row]["GEMU_Tachycardia"].ToString().Equals(""))
                        m_Tachycardia = Convert.ToUInt32(ds.Tables[0].Rows[row]["GEMU_Tachycardia"].ToString());
                if (ds.Tables[0].Columns.Contains("GEMU_BRADYCARDIA") && !ds.Tables[0].Rows[row]["GEMU_BRADYCARDIA"].ToString().Equals(""))
                    m_Bradycardia = Convert.ToUInt32(ds.Tables[0].Rows[row]["GEMU_BRADYCARDIA"].ToString());
                if (ds.Tables[0].Columns.Contains("GEMU_BASELINEPAUSE") && !ds.Tables[0].Rows[row]["GEMU_BASELINEPAUSE"].ToString().Equals(""))
                    m_Pause = Convert.ToDouble(ds.Tables[0].Rows[row]["GEMU_BASELINEPAUSE"].ToString());
                if (ds.Tables[0].Columns.Contains("GEMU_ANALYSISCENTER") && !ds.Tables[0].Rows[row]["GEMU_ANALYSISCENTER"].ToString().Equals(""))
                    m_AnalysisCenter = ds.Tables[0].Rows[row]["GEMU_ANALYSISCENTER"].ToString();
                if (ds.Tables[0].Columns.Contains("GEMU_ANALYZINGTECH") && !ds.Tables[0].Rows[row]["GEMU_ANALYZINGTECH"].ToString().Equals(""))
                    m_AnalyzingTechnician = ds.Tables[0].Rows[row]["GEMU_ANALYZINGTECH"].ToString();
                if (ds.Tables[0].Columns.Contains("GEMU_INDICATION") && !ds.Tables[0].Rows[row]["GEMU_INDICATION"].ToString().Equals(""))
                    m_Indications = ds.Tables[0].Rows[row]["GEMU_INDICATION"].ToString();
                if (ds.Tables[0].Columns.Contains("GEMU_MEDICATIONS") && !ds.Tables[0].Rows[row]["GEMU_MEDICATIONS"].ToString().Equals(""))
                    m_Medications = ds.Tables[0].Rows[row]["GEMU_MEDICATIONS"].ToString();

                //it is tricky here it also check a special value to be converted.
                sex = 2;
                // The match is exact and case-sensitive: "M" and the other literal in its group
                // give 0, "F" and its partner give 1, and anything else, including "m", "" or a
                // missing column, gives 2.
                switch (sexText)
                {
                    case "M":
                    case "男":
                        sex = 0;
                        break;
                    case "F":
                    case "女":
                        sex = 1;
                        break;
                }
                PatientProp.Sex = sex;

                // Old-layout rows end here with a success result; the fields below keep the values
                // they had before this call.
                if (m_olddb)
                    return true;

                if (ds.Tables[0].Columns.Contains("GEMU_Location"))
                    m_Location = ds.Tables[0].Rows[row]["GEMU_Location"].ToString();

                if (ds.Tables[0].Columns.Contains("GEMU_PHYSICIAN"))
                    m_SupervisingPhys = ds.Tables[0].Rows[row]["GEMU_PHYSICIAN"].ToString();

                if (ds.Tables[0].Columns.Contains("GEMU_REFPHYSICIAN"))
                    m_RefPhys = ds.Tables[0].Rows[row]["GEMU_REFPHYSICIAN"].ToString();

                if (ds.Tables[0].Columns.Contains("GEMU_REFDEPARTMENT"))
                    m_RefDepart = ds.Tables[0].Rows[row]["GEMU_REFDEPARTMENT"].ToString();

                if (ds.Tables[0].Columns.Contains("GEMU_REPORTPHYSICIAN"))
                    m_ReportPhys = ds.Tables[0].Rows[row]["GEMU_REPORTPHYSICIAN"].ToString();

                if (ds.Tables[0].Columns.Contains("GEMU_Category"))
                    m_Category = ds.Tables[0].Rows[row]["GEMU_Category"].ToString();

                if (ds.Tables[0].Columns.Contains("GEMU_Order"))
                    m_Order = ds.Tables[0].Rows[row]["GEMU_Order"].ToString();

                // Convert.ToInt16 limits the emergency status to -32768..32767; larger text throws
                // OverflowException.
                if (ds.Tables[0].Columns.Contains("GEMU_EmergStatus"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMU_EmergStatus"].ToString().Equals(""))
                        m_EmergStatus = Convert.ToInt16(ds.Tables[0].Rows[row]["GEMU_EmergStatus"].ToString());
                }

                if (ds.Tables[0].Columns.Contains("GEMTU_ReportDate"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMTU_ReportDate"].ToString().Equals(""))
                        m_ReportedDate = (DateTime)ds.Tables[0].Rows[row]["GEMTU_ReportDate"];
                }

                if (ds.Tables[0].Columns.Contains("GEMU_ReportPrintDate"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMU_ReportPrintDate"].ToString().Equals(""))
                        m_PrintedDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_ReportPrintDate"];
                }

                if (ds.Tables[0].Columns.Contains("GEMU_EXPORTDATE"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMU_EXPORTDATE"].ToString().Equals(""))
                        m_ExportedDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_EXPORTDATE"];
                }

                if (ds.Tables[0].Columns.Contains("DATEOFREPORT"))
                {
                    if (!ds.Tables[0].Rows[row]["DATEOFREPORT"].ToString().Equals(""))
                        m_AlertDate = (DateTime)ds.Tables[0].Rows[row]["DATEOFREPORT"];
                }

                if (ds.Tables[0].Columns.Contains("GEMU_ReportNum"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMU_ReportNum"].ToString().Equals(""))
                        m_ReportNum = Convert.ToInt16(ds.Tables[0].Rows[row]["GEMU_ReportNum"].ToString());
                }

                if (ds.Tables[0].Columns.Contains("GEMU_PDFREPORTNAME"))
                {
                    m_PDFReportName = ds.Tables[0].Rows[row]["GEMU_PDFREPORTNAME"].ToString();
                }

                // GEMU_UploadedDate is read without its own column check, so any table with
                // GEMU_UPLOADSTATUS must also have GEMU_UploadedDate, or the indexer throws.
                if (ds.Tables[0].Columns.Contains("GEMU_UPLOADSTATUS"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMU_UPLOADSTATUS"].ToString().Equals(""))
                        m_uploadStatus = Convert.ToInt16(ds.Tables[0].Rows[row]["GEMU_UPLOADSTATUS"].ToString());
                    else
                        m_uploadStatus = -1;

                    if (!ds.Tables[0].Rows[row]["GEMU_UploadedDate"].ToString().Equals(""))
                        m_UploadedDate = (DateTime)ds.Tables[0].Rows[row]["GEMU_UploadedDate"];
                }

                // Customer ID is parsed as unsigned, so text such as "-1" throws instead of
                // storing a negative value.
                if (ds.Tables[0].Columns.Contains("GEMU_CUSTOMERID"))
                {
                    if (!ds.Tables[0].Rows[row]["GEMU_CUSTOMERID"].ToString().Equals(""))
                        this.m_CustomerID = Convert.ToUInt32(ds.Tables[0].Rows[row]["GEMU_CUSTOMERID"].ToString());
                }
            }
            catch (Exception e)
            {
                // The exception goes to the caller after whatever fields were already assigned, so
                // a failed call can leave the object partly filled from the row.
                throw e;
            }

            // The only value returned is true; failures surface only as exceptions.
            return true;
        }
    
        #region constructors and the fields of the insert/update requests
        /// <summary>
        /// Gives an object with all defaults from initAllFields and m_olddb false, ready to be
        /// filled through properties and saved.
        /// </summary>
        public Test()
        {
            initAllFields();
        }

        /// <summary>
        /// One row of a tests list; olddb marks the older table layout.
        /// </summary>
        public Test(DataSet ds, int row, bool olddb, string table)
        {
            // The order matters: initAllFields supplies defaults for absent columns, and m_olddb
            // must be set before initFields, which reads it to decide whether to stop early.
            // m_table is stored on the base class before any database call.
            initAllFields();
            m_olddb = olddb;
            m_table = table;
            initFields(ds, row);
        }

        /// <summary>
        /// None of these auto-implemented properties is set by initAllFields, initFields or clone,
        /// so they hold only what callers assign; a clone starts them again at the defaults here.
        /// </summary>
        public int Minute { get; set; }
        public int Obliteration { get; set; }
        public string BloodPressure { get; set; } = "";
        public uint Sex { get; set; }
        public string Requests { get; set; } = "";
        public string Arterial { get; set; } = "";
        public string Mitral { get; set; } = "";
        public string Aortal { get; set; } = "";
        public string Effects { get; set; } = "";
        public string DataArchivefileName { get; set; } = "";
        public string Aritmiya { get; set; } = "";
        public string Cardiogramma { get; set; } = "";
        public string PICState { get; set; } = "";
        public string Other { get; set; } = "";
        public string AccessionNumber { get; set; } = "";
        /// <summary>
        /// Uses the same 1 January 1800 "not set" date as the record fields.
        /// </summary>
        public DateTime OrderDateTime { get; set; } = new DateTime(1800, 1, 1);

        /// <summary>
        /// The time the test's order was placed.
        /// </summary>
        public static DateTime getServerOrderTime(Test t)
        {
            // Reads only the in-memory OrderDateTime, which stays at its 1800 default unless a
            // caller set it; t must not be null, or this throws NullReferenceException.
            return t.OrderDateTime;
        }
        #endregion
}
}
