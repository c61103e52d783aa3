/*
 * Holds one diary entry (symptom, activity, timestamp, TID, row ID) read from the first table of a
 * DataSet and writes it back through the inherited m_db gateway. saveToDB prepares the gateway
 * with initDB, checks whether the entry exists, and then skips, updates or inserts it.
 */
using System;
using System.Data;
namespace EvdaTix
{
	/// <summary>
	/// Summary description for DiaryObject.
	/// </summary>
	[Serializable]
	public class DiaryObject:ObjectDB
	{
		public DiaryObject()
		{
		}

		private uint m_RowID;
		public uint RowID
		{
			get
			{
				return m_RowID;
			}
			set
			{
				m_RowID = value;
			}
		}

		private uint m_TID;
		public uint TID
		{
			get
			{
				return m_TID;
			}
			set
			{
				m_TID = value;
			}
		}

		private DateTime m_timeStamp;
		public DateTime TimeStamp
		{
			get
			{
				return m_timeStamp;
			}
			set
			{
				m_timeStamp = value;
			}
		}

		private string m_Symptom;
		public string Symptom
		{
			get
			{
				return m_Symptom;
			}
			set
			{
				m_Symptom = value;
			}
		}

		private string m_Activity;
		public string Activity
		{
			get
			{
				return m_Activity;
			}
			set
			{
				m_Activity = value;
			}
		}

        /// <summary>
        /// Reads each column from row `row` of the first table. A missing column, a null timestamp
        /// or an unparsable number returns false, and any fields set before the failure keep their
        /// new values.
        /// </summary>
        public override Boolean initFields(DataSet ds, int row)
        {
            try
            {
                this.ID =
                    Convert.ToUInt32(ds.Tables[0].Rows[row]["id"].ToString());

                m_TID = Convert.ToUInt32( ds.Tables[0].Rows[row]["TID"].ToString());
                m_RowID = Convert.ToUInt32( ds.Tables[0].Rows[row]["rowID"].ToString());
                m_timeStamp = (DateTime)ds.Tables[0].Rows[row]["timestamp"];
                m_Symptom =  ds.Tables[0].Rows[row]["Symptom"].ToString();
                m_Activity = ds.Tables[0].Rows[row]["Activity"].ToString();
            }
            catch
            {
                return false;
            }
            return true;
        }


		
		/// <summary>
		/// Returns false when the stored entry already has the same symptom, activity and
		/// timestamp, so unchanged entries are not rewritten. Otherwise it returns the result of
		/// update or insert.
		/// </summary>
		public bool saveToDB(String connstring)
		{
			DiaryObject dbO = null;
			initDB(connstring);
			dbO= clone();
			if( m_db.isDiaryExist(dbO) )
			{
				if( this.compare(dbO) )
					return false;
				return this.update(connstring);
			}
			return this.insert(connstring);
		}
		
		

		/// <summary>
		/// Only symptom, activity and timestamp are compared, so entries that differ only in ID,
		/// TID or row ID count as equal.
		/// </summary>
		public override bool compare(DiaryObject diary)
		{
			if(( m_Symptom == diary.m_Symptom) 
				&& ( m_Activity == diary.m_Activity)
				&& ( m_timeStamp.Equals(diary.m_timeStamp))
				)
				return true;
			return false;
		}

		protected override bool update(string connstring)
		{
			initDB(connstring);

            return m_db.updateDiary(this);

		}

		protected override bool insert(string connstring)
		{
			initDB(connstring);

			// After the insert, the entry is looked up again, so success means the new row can be
			// found.
			if( !m_db.insertDiary( this ) )
				return false;

			if( !m_db.isDiaryExist(this))
				return false;

			return true;
		}

		public DiaryObject clone()
		{
			DiaryObject dbO = new DiaryObject();
			
			dbO.ID = this.ID;
			dbO.m_RowID = m_RowID;
			dbO.m_TID = m_TID;
			dbO.m_Activity = m_Activity;
			dbO.m_Symptom = m_Symptom;
			dbO.m_timeStamp = m_timeStamp;
			
			return dbO;
		}
	
		/// <summary>
		/// The result of initFields is ignored, so a failed load leaves a partly filled object.
		/// </summary>
		public DiaryObject(DataSet ds, int row, string table)
			: base("", table)
		{
			initFields(ds, row);
		}
}
}
