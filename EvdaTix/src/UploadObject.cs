/*
 * Holds one upload record (ID, parent ID, file name, date, chunk, status, size), filled from a
 * DataSet row, from defaults, or from caller-supplied values.
 */
using System;
using System.Data;

namespace EvdaTix
{
    class UploadObject : ObjectDB
    {
        string m_UPFileName;
        public uint m_UID;
        uint m_UpTID;
        
        uint m_UpChunk;
        DateTime m_uploadDate;
        uint m_UpSize;
        uint m_UpStatus;

        public UploadObject(DataSet ds, int row)
        {
            try
            {
                // Each value is turned to text and parsed, so an empty or DBNull cell, a negative
                // number or one above uint.MaxValue makes Convert throw, and the catch passes it
                // on.
                m_UID = Convert.ToUInt32(ds.Tables[0].Rows[row]["UPID"].ToString());
                m_UpTID = Convert.ToUInt32(ds.Tables[0].Rows[row]["UPTID"].ToString());
                m_UPFileName = (string)ds.Tables[0].Rows[row]["UPFileName"].ToString();
                // Cast directly rather than parsed, so UploadDate must already hold a DateTime.
                m_uploadDate = (DateTime)(ds.Tables[0].Rows[row]["UploadDate"]);
                m_UpChunk = Convert.ToUInt32(ds.Tables[0].Rows[row]["UPChank"].ToString());
                m_UpStatus = Convert.ToUInt32(ds.Tables[0].Rows[row]["UPStatus"].ToString());
                m_UpSize = Convert.ToUInt32(ds.Tables[0].Rows[row]["UPSize"].ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public UploadObject()
        {
            m_UID = 0;
            m_UpTID = 0;
            m_UPFileName = "";
            // The date defaults to the local time of construction.
            m_uploadDate = DateTime.Now;
            m_UpChunk = 0;
            m_UpStatus = 0;
            m_UpSize = 0;
        }

        /// <summary>
        /// m_UID, chunk and status start at zero; m_UID is public and can be assigned afterwards.
        /// </summary>
        public UploadObject(uint TID, string fileName, DateTime upldate, uint fsize)
        {
            m_UID = 0;
            m_UpTID = TID;
            m_UPFileName = fileName;
            m_uploadDate = upldate;
            m_UpChunk = 0;
            m_UpStatus = 0;
            m_UpSize = fsize;
        }

        public String FileName
        {
            get { return m_UPFileName; }
            set { m_UPFileName = value; }
        }
    }
}
