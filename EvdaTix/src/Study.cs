/*
 * Holds one study record as plain fields with matching properties, and fills those fields from one
 * row of the first table of a DataSet. The parameterless constructor first gives every field a
 * default, so initFields can then overwrite only the fields whose columns the row actually has;
 * the DataSet constructor relies on that order. The copy constructor and CopyValues clone another
 * instance's field values. isExist hands an existence check to the inherited database helper. The
 * text methods at the end turn selected fields into strings, with dates formatted as yyyy-MM-dd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace EvdaTix
{
    [Serializable]
    public class Study : ObjectDB
    {
        #region member variables
        private string m_StudyID;
        private string m_Protocol;
        private string m_Title;
        private string m_Summary;
        private string m_Sponsor;
        private string m_Investigator;
        private string m_Phase;
        /// <summary>
        /// Both dates default to 1 January 1800 in initAllFields, and that value stays whenever the
        /// row lacks the column or holds NULL there, so callers see 1800-01-01 for a study with no
        /// date.
        /// </summary>
        private DateTime m_StartDate;
        private DateTime m_CompletionDate;
        private string m_Remarks;
        private string m_Allocation;
        private string m_Purpose;
        /// <summary>
        /// Filled from the row's Description column; initFields reads no column named
        /// Classification.
        /// </summary>
        private string m_Classification;
        private string m_Facility;
        private string m_Status;
        private string m_Masking;
        private int m_Facility_ID;
        private int m_TotalSubjects;
        private string m_RelatedInfo;
        private List<ObjectDB> m_ListSites;
        private int m_SponsorID;
        private int m_InvestigatorID;
        /// <summary>
        /// Flags holding 1 when the row's active or deleted column reads "T" in any letter case;
        /// otherwise they keep their current value, which is 0 after the default constructor.
        /// </summary>
        private short m_Active;
        private short m_Deleted;
        #endregion
        public Study()
        {
            initAllFields();
        }
        /// <summary>
        /// Skips initAllFields, so every copied field comes from tobecopied through CopyValues; a
        /// null argument throws NullReferenceException on the first field access.
        /// </summary>
        public Study(Study tobecopied) {
            CopyValues(tobecopied);
        }
        /// <summary>
        /// Copies each backing field plus the inherited ID, sharing the string references, which is
        /// harmless because strings are immutable. SiteID, listPurpose, m_ListSites and m_table are
        /// left as they are on this instance.
        /// </summary>
        public void CopyValues(Study tobecopied) {
            this.m_StudyID = tobecopied.m_StudyID;
            this.m_Protocol = tobecopied.m_Protocol;
            this.m_Title = tobecopied.m_Title;
            this.m_Summary = tobecopied.m_Summary;
            this.m_Sponsor = tobecopied.m_Sponsor;
            this.m_Investigator = tobecopied.m_Investigator;
            this.m_Phase = tobecopied.m_Phase;
            this.m_StartDate = tobecopied.m_StartDate;
            this.m_CompletionDate = tobecopied.m_CompletionDate;
            this.m_Remarks = tobecopied.m_Remarks;
            this.m_Allocation = tobecopied.m_Allocation;
            this.m_Purpose = tobecopied.m_Purpose;
            this.m_Classification = tobecopied.m_Classification;
            this.m_Facility = tobecopied.m_Facility;
            this.m_Status = tobecopied.m_Status;
            this.m_Masking = tobecopied.m_Masking;
            this.m_Facility_ID = tobecopied.m_Facility_ID;
            this.m_TotalSubjects = tobecopied.m_TotalSubjects;
            this.m_RelatedInfo = tobecopied.m_RelatedInfo;
            this.m_SponsorID = tobecopied.m_SponsorID;
            this.m_InvestigatorID = tobecopied.m_InvestigatorID;
            this.m_Active = tobecopied.m_Active;
            this.m_Deleted = tobecopied.m_Deleted;
            this.ID = tobecopied.ID;
        }
        #region properties
        public int InvestigatorID
        {
            get { return m_InvestigatorID; }
            set { m_InvestigatorID = value; }
        }
        public int SponsorID
        {
            get { return m_SponsorID; }
            set { m_SponsorID = value; }
        }
        public string RelatedInfo
        {
            get { return m_RelatedInfo; }
            set { m_RelatedInfo = value; }
        }
        public int Facility_ID
        {
            get { return m_Facility_ID; }
            set { m_Facility_ID = value; }
        }
        public short Deleted
        {
            get { return m_Deleted; }
            set { m_Deleted = value; }
        }
        public short Active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }
        public string StudyID
        {
            get { return m_StudyID; }
            set { m_StudyID = value; }
        }
        public string Protocol
        {
            get { return m_Protocol; }
            set { m_Protocol = value; }
        }
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }
        public string Summary
        {
            get { return m_Summary; }
            set { m_Summary = value; }
        }
        public string Sponsor
        {
            get { return m_Sponsor; }
            set { m_Sponsor = value; }
        }
        public string Investigator
        {
            get { return m_Investigator; }
            set { m_Investigator = value; }
        }
        public string Remarks
        {
            get { return m_Remarks; }
            set { m_Remarks = value; }
        }
        public DateTime StartDate
        {
            get { return m_StartDate; }
            set { m_StartDate = value; }
        }
        public DateTime CompletionDate
        {
            get { return m_CompletionDate; }
            set { m_CompletionDate = value; }
        }
        public string Facility
        {
            get { return m_Facility; }
            set { m_Facility = value; }
        }
        public string Classification
        {
            get { return m_Classification; }
            set { m_Classification = value; }
        }
        public string Phase
        {
            get { return m_Phase; }
            set { m_Phase = value; }
        }
        public string Allocation
        {
            get { return m_Allocation; }
            set { m_Allocation = value; }
        }
        public string Purpose
        {
            get { return m_Purpose; }
            set { m_Purpose = value; }
        }
        public string Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }
        public string Masking
        {
            get { return m_Masking; }
            set { m_Masking = value; }
        }
        public int TotalSubjects
        {
            get { return m_TotalSubjects; }
            set { m_TotalSubjects = value; }
        }
        #endregion
        #region ObjectDB members
        /// <summary>
        /// Reads only ds.Tables[0] at index row, and treats every column as optional: a missing
        /// column leaves its field unchanged. Any exception is rethrown, so the method returns true
        /// only when every present column was read; it has no path that returns false.
        /// </summary>
        public override bool initFields(DataSet ds, int row)
        {
            string row_deleted = "";
            string row_active = "";
            try
            {
                // The value goes through ToString and Convert.ToUInt32, so a NULL ID (which
                // becomes "") throws FormatException and a negative value throws OverflowException
                // instead of yielding 0.
                if (ds.Tables[0].Columns.Contains("ID")) {
                    ID = (uint)Convert.ToUInt32(ds.Tables[0].Rows[row]["ID"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("Study_ID")) {
                    m_StudyID = ds.Tables[0].Rows[row]["Study_ID"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Title")) {
                    m_Title = ds.Tables[0].Rows[row]["Title"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Sponsor")) {
                    m_Sponsor = ds.Tables[0].Rows[row]["Sponsor"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Investigator")) {
                    m_Investigator = ds.Tables[0].Rows[row]["Investigator"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Allocation")) {
                    m_Allocation = ds.Tables[0].Rows[row]["Allocation"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Protocol")) {
                    m_Protocol = ds.Tables[0].Rows[row]["Protocol"].ToString();
                }
                // The cast needs the column to hold a real DateTime; a date stored as text would
                // throw InvalidCastException and abort the whole read.
                if (ds.Tables[0].Columns.Contains("Completion_Date") && !(ds.Tables[0].Rows[row]["Completion_Date"] is DBNull)) {
                    // A NULL date in the row (DBNull) is skipped, so the current value is kept.
                    m_CompletionDate = (DateTime)ds.Tables[0].Rows[row]["Completion_Date"];
                }
                if (ds.Tables[0].Columns.Contains("Start_Date") && !(ds.Tables[0].Rows[row]["Start_Date"] is DBNull)) {
                    // Same as Completion_Date: a NULL start date is skipped.
                    m_StartDate = (DateTime)ds.Tables[0].Rows[row]["Start_Date"];
                }
                if (ds.Tables[0].Columns.Contains("Purpose")) {
                    m_Purpose = ds.Tables[0].Rows[row]["Purpose"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Masking")) {
                    m_Masking = ds.Tables[0].Rows[row]["Masking"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Description")) {
                    m_Classification = ds.Tables[0].Rows[row]["Description"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Facility")) {
                    m_Facility = ds.Tables[0].Rows[row]["Facility"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Phase")) {
                    m_Phase = ds.Tables[0].Rows[row]["Phase"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("Status")) {
                    m_Status = ds.Tables[0].Rows[row]["Status"].ToString();
                }
                // Facility_ID, Sponsor_ID and Investigator_ID have no empty-text check, so a NULL
                // in any of them becomes "" and Convert.ToInt32 throws FormatException.
                if (ds.Tables[0].Columns.Contains("Facility_ID")) {
                    m_Facility_ID = Convert.ToInt32(ds.Tables[0].Rows[row]["Facility_ID"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("Sponsor_ID")) {
                    m_SponsorID = Convert.ToInt32(ds.Tables[0].Rows[row]["Sponsor_ID"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("Investigator_ID")) {
                    m_InvestigatorID = Convert.ToInt32(ds.Tables[0].Rows[row]["Investigator_ID"].ToString());
                }
                // Checks for empty text first, so a NULL count, which ToString turns into "",
                // keeps the current value (0 after the default constructor); "12" gives 12.
                if (ds.Tables[0].Columns.Contains("TotalSubjects") && !ds.Tables[0].Rows[row]["TotalSubjects"].ToString().Equals("")) {
                    m_TotalSubjects = Convert.ToInt32(ds.Tables[0].Rows[row]["TotalSubjects"].ToString());
                }
                if (ds.Tables[0].Columns.Contains("Remarks")) {
                    m_Remarks = ds.Tables[0].Rows[row]["Remarks"].ToString();
                }
                // Only "T" or "t" sets the flag to 1; "F", an empty value or "true" leave it
                // untouched. Nothing here sets it back to 0, so a 1 from an earlier call on the
                // same object stays.
                if (ds.Tables[0].Columns.Contains("active")) {
                    row_active = ds.Tables[0].Rows[row]["active"].ToString();
                    if (row_active.ToUpper().Equals("T")) {
                        m_Active = 1;
                    }
                }
                if (ds.Tables[0].Columns.Contains("deleted")) {
                    row_deleted = ds.Tables[0].Rows[row]["deleted"].ToString();
                    if (row_deleted.ToUpper().Equals("T")) {
                        m_Deleted = 1;
                    }
                }
                if (ds.Tables[0].Columns.Contains("Summary")) {
                    m_Summary = ds.Tables[0].Rows[row]["Summary"].ToString();
                }
                if (ds.Tables[0].Columns.Contains("RelatedInfo")) {
                    m_RelatedInfo = ds.Tables[0].Rows[row]["RelatedInfo"].ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return true;
        }

        /// <summary>
        /// initDB must run with the connection string before m_db is used. The result is whatever
        /// m_db.isStudyExist returns for this instance.
        /// </summary>
        public bool isExist(string connstring) {
            initDB(connstring);
            return m_db.isStudyExist(this);
        }

        /// <summary>
        /// Defaults every string to "", every number to 0 and both dates to 1800-01-01, so a study
        /// read from a sparse row never holds null strings.
        /// </summary>
        private void initAllFields()
        {
            m_StudyID = "";
            m_Protocol = "";
            m_Title = "";
            m_Summary = "";
            m_Sponsor = "";
            m_Investigator = "";
            m_Phase = "";
            m_StartDate = new DateTime(1800, 1, 1);
            m_CompletionDate = new DateTime(1800, 1, 1);
            m_Remarks = "";
            m_Allocation = "";
            m_Purpose = "";
            m_Classification = "";
            m_Facility = "";
            m_Status = "";
            m_Masking = "";
            m_Facility_ID = 0;
            m_TotalSubjects = 0;
            m_RelatedInfo = "";
            m_SponsorID = 0;
            m_InvestigatorID = 0;
            m_Active = 0;
            m_Deleted = 0;
        }
        #endregion
    
        /// <summary>
        /// this() runs initAllFields first, so absent or NULL columns keep the defaults. For
        /// example, a row holding only ID and Title yields empty strings, zero ids and counts, and
        /// 1800-01-01 dates. m_table is set before initFields runs.
        /// </summary>
        public Study(DataSet ds, int row, string table)
            : this()
        {
            m_table = table;
            initFields(ds, row);
        }

        /// <summary>
        /// SiteID and listPurpose sit outside the field set: initFields does not fill them and
        /// CopyValues does not copy them. They start as 0 and "".
        /// </summary>
        public int SiteID { get; set; }
        public string listPurpose { get; set; } = "";

        // The study's values as the study request takes them.
        public string textStatus() { return Status; }
        public string textDepartment() { return Facility; }
        /// <summary>
        /// An unset sponsor id gives "0", not an empty string.
        /// </summary>
        public string textSponsorId() { return SponsorID.ToString(); }
        public string textDetails() { return Summary; }
        public string textMasking() { return Masking; }
        /// <summary>
        /// Returns StartDate, so a study without a start date gives "1800-01-01".
        /// </summary>
        public string textLastVarified() { return StartDate.ToString("yyyy-MM-dd"); }
        /// <summary>
        /// Formats CompletionDate the same way, giving "1800-01-01" when no completion date was
        /// read.
        /// </summary>
        public string textFirstReceived() { return CompletionDate.ToString("yyyy-MM-dd"); }
}
}
