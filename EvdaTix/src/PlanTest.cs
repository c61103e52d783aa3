/*
 * Holds one test-plan record's values and fills them from a single row of the first table in a
 * DataSet. The parameterless constructor gives every field a default: empty strings, zero, false,
 * or 1 January 1800 for dates. The DataSet constructor runs that reset before initFields, so any
 * column that is missing or empty in the row keeps its default. initFields overrides the ObjectDB
 * method, copies each recognised column into its field and derives OptionalValue from the
 * PrimaryKey and OptionalText columns. The remaining members are plain get/set properties over the
 * fields.
 */
using System;
using System.Data;

namespace EvdaTix
{
    [Serializable]
    public class PlanTest:ObjectDB
    {
       
        private string m_PlanName;
        /// <summary>
        /// After initFields this is "NULL", "PRIMARY KEY" or "UNIQUE" when the derived code is 0, 1
        /// or 2. For any other code it keeps its earlier value, which is empty after initdata.
        /// </summary>
        private string m_OptionalValue;
        private uint m_TestType;
        private uint m_TestID;
        private int m_StageNum;
        /// <summary>
        /// Every date field starts at 1 January 1800, so that date means the field was never
        /// loaded, unless the row itself held that date.
        /// </summary>
        private DateTime m_StartDate;
        private DateTime m_EndDate;
        private DateTime m_EditDate;
        private string m_TestTypeDesc;
        private string m_Message;
        private string m_VisitNumber;
        private string m_FileName;
        private uint m_plan_Raw_ID;
        /// <summary>
        /// The upload mechanism, address, validation and upload flag are set only through their
        /// properties. initFields reads no column for them, so they keep their defaults after
        /// loading.
        /// </summary>
        private string m_uploadMechanism;
        private string m_uploadAddress;        
        private DateTime m_uploadDate;
        private bool m_uploadValidation;
        private bool m_upload;
        private DateTime m_TestDate;
        private string m_GUID;
        private int m_SubjectID;
        private int m_StudyID;
        private int m_SiteID;
        public PlanTest()
            :base()
        {
            try
            {
                // Runs before any loading, so string properties start out empty rather than null,
                // and dates start at the 1800 marker.
                initdata();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Resets every field, including the upload settings and the subject, study and site IDs,
        /// which no other path clears.
        /// </summary>
        private void initdata()
        {
            m_PlanName = "";
            m_OptionalValue = "";
            m_TestType = 0;
            m_TestID = 0;
            m_StageNum = 0;
            m_StartDate = new DateTime(1800, 1, 1);
            m_EndDate = new DateTime(1800, 1, 1);
            m_EditDate = new DateTime(1800, 1, 1);
            m_TestTypeDesc = "";
            m_Message = "";
            m_VisitNumber = "";
            m_FileName = "";
            m_plan_Raw_ID = 0;
            m_uploadMechanism="";
            m_uploadAddress="";
            m_uploadDate=new DateTime(1800,1,1);
            m_uploadValidation = false;
            m_upload = false;
            m_TestDate = new DateTime(1800,1,1);
            m_GUID = "";
            m_SubjectID = 0;
            m_StudyID = 0;
            m_SiteID = 0;
        }
       
        public int SubjectID
        {
            get { return m_SubjectID; }
            set { m_SubjectID = value; }
        }
        public int StudyID
        {
            get { return m_StudyID; }
            set { m_StudyID = value; }
        }
        public int SiteID
        {
            get { return m_SiteID; }
            set { m_SiteID = value; }
        }
        public string PlanName
        {
            get
            {
                return m_PlanName;
            }
            set
            {
                m_PlanName = value;
            }
        }
        public string GUID
        {
            get
            {
                return m_GUID;
            }
            set
            {
                m_GUID = value;
            }
        }
        public uint TestID
        {
            get
            {
                return m_TestID;
            }
            set
            {
                m_TestID = value;
            }
        }
        public string FileName
        {
            get
            {
                return m_FileName;
            }
            set
            {
                m_FileName = value;
            }
        }
        public string VisitNumber
        {
            get
            {
                return m_VisitNumber;
            }
            set
            {
                m_VisitNumber = value;
            }
        }
        public string Message
        {
            get
            {
                return m_Message;
            }
            set
            {
                m_Message = value;
            }
        }
        public uint TestType
        {
            get
            {
                return m_TestType;
            }
            set
            {
                m_TestType = value;
            }
        }
        public uint Plan_Raw_ID
        {
            get
            {
                return m_plan_Raw_ID;
            }
            set
            {
                m_plan_Raw_ID = value;
            }
        }
        public string TestTypeDesc
        {
            get
            {
                return m_TestTypeDesc;
            }
            set
            {
                m_TestTypeDesc = value;
            }
        }
        public string OptionalValue
        {
            get
            {
                return m_OptionalValue;
            }
            set
            {
                m_OptionalValue = value;
            }
        }
        public int StageNumber
        {
            get
            {
                return m_StageNum;
            }
            set
            {
                m_StageNum = value;
            }
        }
        public DateTime StartDate
        {
            get
            {
                return m_StartDate;
            }
            set
            {
                m_StartDate = value;
            }
        }
        public DateTime EndDate
        {
            get
            {
                return m_EndDate;
            }
            set
            {
                m_EndDate = value;
            }
        }
        public DateTime EditDate
        {
            get
            {
                return m_EditDate;
            }
            set
            {
                m_EditDate = value;
            }
        }
        public DateTime TestDate
        {
            get { return m_TestDate; }
            set { m_TestDate = value; }
        }
        public DateTime UploadDate
        {
            get { return m_uploadDate; }
            set { m_uploadDate = value; }
        }
        public string UploadAddress
        {
            get { return m_uploadAddress; }
            set { m_uploadAddress = value; }
        }
        public string UploadMechanism
        {
            get { return m_uploadMechanism; }
            set { m_uploadMechanism = value; }
        }
        public bool UploadValidation
        {
            get { return m_uploadValidation; }
            set { m_uploadValidation = value; }
        }
        public bool Upload
        {
            get { return m_upload; }
            set { m_upload = value; }
        }          
        /// <summary>
        /// Reads ds.Tables[0].Rows[row]. Each known column is copied only if the table has it and
        /// the cell's text is non-empty. DBNull.ToString() yields an empty string, so database
        /// nulls are skipped too, and the field keeps whatever value it already had.
        /// </summary>
        public override bool initFields(DataSet ds, int row)
        {
            string type;
            try
            {
                // Code for OptionalValue: 0 maps to "NULL", 1 to "PRIMARY KEY" and 2 to "UNIQUE".
                // It stays 0 unless the PrimaryKey or OptionalText column sets it.
                int prim = 0;
                type = "PRIMARY KEY";
                if (ds.Tables[0].Columns.Contains("ID"))
                {
                    if (!ds.Tables[0].Rows[row]["ID"].ToString().Equals(""))
                    {
                        // ID is inherited from ObjectDB. Convert.ToUInt32 throws FormatException
                        // for non-numeric text and OverflowException for text such as "-1" or
                        // anything above uint.MaxValue.
                        ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["ID"].ToString());
                    }
                }
                if (ds.Tables[0].Columns.Contains("TestID"))
                {
                    if (!ds.Tables[0].Rows[row]["TestID"].ToString().Equals(""))
                        m_TestID = Convert.ToUInt32(ds.Tables[0].Rows[row]["TestID"].ToString());
                }
                // Takes the code directly from the row. For example, a PrimaryKey of "2" gives
                // "UNIQUE", unless OptionalText later replaces the code.
                if (ds.Tables[0].Columns.Contains("PrimaryKey"))
                {
                    if (!ds.Tables[0].Rows[row]["PrimaryKey"].ToString().Equals(""))
                        prim = System.Convert.ToInt32(ds.Tables[0].Rows[row]["PrimaryKey"].ToString());
                }

                if (ds.Tables[0].Columns.Contains("PlanName"))
                {
                    if (ds.Tables[0].Rows[row]["PlanName"].ToString() != "")
                        PlanName = ds.Tables[0].Rows[row]["PlanName"].ToString();
                }
                if (ds.Tables[0].Columns.Contains(("StageNumber")))
                {
                    if (ds.Tables[0].Rows[row]["StageNumber"].ToString() != "")
                        StageNumber = Convert.ToInt32(ds.Tables[0].Rows[row]["StageNumber"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("TestType"))
                {
                    if (ds.Tables[0].Rows[row]["TestType"].ToString() != "")
                        TestType = Convert.ToUInt32(ds.Tables[0].Rows[row]["TestType"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("TestTypeDesc"))
                {
                    if (ds.Tables[0].Rows[row]["TestTypeDesc"].ToString() != "")
                        TestTypeDesc = ds.Tables[0].Rows[row]["TestTypeDesc"].ToString();
                }
                // A non-empty OptionalText replaces the PrimaryKey code, even though it is checked
                // later. The code becomes 1, or 0 if the text is "NULL" in any letter case. So
                // PrimaryKey "2" with OptionalText "abc" yields "PRIMARY KEY", and OptionalText
                // "null" yields "NULL". Only this comparison uses the text; it is not stored.
                if (ds.Tables[0].Columns.Contains("OptionalText"))
                {
                    if (ds.Tables[0].Rows[row]["OptionalText"].ToString() != "")
                    {
                        prim = 1;
                        type = ds.Tables[0].Rows[row]["OptionalText"].ToString();
                        if (type.ToUpper() == "NULL")
                            prim = 0;
                    }
                }
                // Date cells are cast directly rather than parsed, so the column must hold
                // DateTime values. A string cell passes the empty check but throws
                // InvalidCastException here.
                if (ds.Tables[0].Columns.Contains("TestDate"))
                {
                    if (!ds.Tables[0].Rows[row]["TestDate"].ToString().Equals(""))
                        TestDate = (DateTime)ds.Tables[0].Rows[row]["TestDate"];
                }
                if (ds.Tables[0].Columns.Contains("StartDate"))
                {
                    if (ds.Tables[0].Rows[row]["StartDate"].ToString() != "")
                        StartDate = (DateTime)ds.Tables[0].Rows[row]["StartDate"];
                }
                if (ds.Tables[0].Columns.Contains("EndDate"))
                {
                    if (ds.Tables[0].Rows[row]["EndDate"].ToString() != "")
                        EndDate = (DateTime)ds.Tables[0].Rows[row]["EndDate"];
                }
                // Writes the field directly; the EditDate setter does the same thing, so either
                // route gives the same result.
                if (ds.Tables[0].Columns.Contains("EditDate"))
                {
                    if (!ds.Tables[0].Rows[row]["EditDate"].ToString().Equals(""))
                        m_EditDate = (DateTime)ds.Tables[0].Rows[row]["EditDate"];
                }
                if (ds.Tables[0].Columns.Contains("VisitNumber"))
                {
                    if (!ds.Tables[0].Rows[row]["VisitNumber"].ToString().Equals(""))
                        VisitNumber = ds.Tables[0].Rows[row]["VisitNumber"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Message"))
                {
                    if (!ds.Tables[0].Rows[row]["Message"].ToString().Equals(""))
                        Message = ds.Tables[0].Rows[row]["Message"].ToString();
                }
                // The column name PlanRaw_ID differs from the property name Plan_Raw_ID. A row
                // must use the column spelling for the value to load.
                if (ds.Tables[0].Columns.Contains("PlanRaw_ID"))
                {
                    if (!ds.Tables[0].Rows[row]["PlanRaw_ID"].ToString().Equals(""))
                        Plan_Raw_ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["PlanRaw_ID"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("Filename"))
                {
                    if (!ds.Tables[0].Rows[row]["Filename"].ToString().Equals(""))
                        FileName = ds.Tables[0].Rows[row]["Filename"].ToString();
                }
                // UploadDate is the only upload-related value loaded from the row.
                if (ds.Tables[0].Columns.Contains("UploadDate"))
                {
                    if (!ds.Tables[0].Rows[row]["UploadDate"].ToString().Equals(""))
                    {
                        m_uploadDate = (DateTime)ds.Tables[0].Rows[row]["UploadDate"];
                    }
                }
                // The GUID is kept as plain text, with no format check.
                if (ds.Tables[0].Columns.Contains("GUID"))
                {
                    if (!ds.Tables[0].Rows[row]["GUID"].ToString().Equals(""))
                        m_GUID = ds.Tables[0].Rows[row]["GUID"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("StudyID"))
                {
                    if (!ds.Tables[0].Rows[row]["StudyID"].ToString().Equals(""))
                        StudyID = System.Convert.ToInt32(ds.Tables[0].Rows[row]["StudyID"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("SubjectID"))
                {
                    // SubjectID and SiteID go through Convert.ToInt32, so values outside the int
                    // range throw OverflowException rather than wrapping.
                    if (!ds.Tables[0].Rows[row]["SubjectID"].ToString().Equals(""))
                        m_SubjectID = System.Convert.ToInt32(ds.Tables[0].Rows[row]["SubjectID"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("SiteID"))
                {
                    if (!ds.Tables[0].Rows[row]["SiteID"].ToString().Equals(""))
                        m_SiteID = System.Convert.ToInt32(ds.Tables[0].Rows[row]["SiteID"].ToString());
                }

                // Maps the code to its text. A code outside 0 to 2, such as a PrimaryKey of "5"
                // with no OptionalText, leaves m_OptionalValue unchanged.
                if (prim == 0)
                    m_OptionalValue = "NULL";
                else if (prim == 1)
                    m_OptionalValue = "PRIMARY KEY";
                else if (prim == 2)
                    m_OptionalValue = "UNIQUE";
            }
            catch (Exception ex)
            {                
                // Rethrows the same exception to the caller. Fields set from columns before the
                // failing one keep their new values, so the object may be partly loaded.
                throw ex;
            }
            // Every path that does not throw returns true, so the result does not tell the caller
            // whether any column was found.
            return true;
        }
    
        /// <summary>
        /// The this() call runs initdata before initFields, so absent columns get the defaults
        /// rather than leftover values. The bool from initFields is ignored, but any exception it
        /// throws ends construction.
        /// </summary>
        public PlanTest(DataSet ds, int row)
            : this()
        {
            initFields(ds, row);
        }
}
}
