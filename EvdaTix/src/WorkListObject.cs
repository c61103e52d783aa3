/*
 * Holds one work-list order read from a DataSet row, with the order, observation, physician,
 * patient contact, priority and referral values, plus a Patient object. The constructor first
 * gives every field a non-null default. It then copies values from the first table of the data set
 * for the given row, skipping columns that are missing or whose text is empty. isExists uses the
 * database helper from the base class to check whether a matching work-list entry already exists.
 */
using System;
using System.Data;
using EMSC = EvdaTix.EMSC_Common;



namespace EvdaTix
{
	/// <summary>
	/// Serializable, so every field type, Patient included, must also be serializable for an
	/// instance to be serialized.
	/// </summary>
	[Serializable()]
	public class WorkListObject : ObjectDB
	{
		private Patient m_pat;
		private DateTime m_date;
		private string m_orderName;
		private string m_observation_type;
		private string m_phys_first;
		private string m_phys_last;
		private string m_phys_id;
		private string m_category;
		private string m_priority;
		private string m_ref_dep;
		private string m_testreason;
		private string m_description_type;
		private string m_priority_hl7;
		private string m_address;
		private string m_phone_number;
		private string m_observation_type_dbid;


		/// <summary>
		/// Sets every field to an empty string, a default DateTime (DateTime.MinValue) or a new
		/// Patient, so the properties never return null even when the row lacks a column.
		/// </summary>
		private void initFields()
		{
			this.m_orderName = "";
			this.m_phys_first = "";
			this.m_phys_last = "";
			this.m_phys_id = "";
			this.m_date = new DateTime();
			this.m_category = "";
			this.m_pat = new Patient();
			this.m_priority = "";
			this.m_ref_dep = "";
			this.m_testreason = "";
			this.m_observation_type = "";
			this.m_description_type = "";
			this.m_priority_hl7 = "";
			this.m_observation_type_dbid = "";
			this.m_address = "";
			this.m_phone_number = "";
		}

		/// <summary>
		/// Reads only table 0. A DBNull cell becomes "" through ToString, so the empty-text checks
		/// keep the defaults for null cells. It always returns true, and a bad cell throws instead.
		/// </summary>
		public override bool initFields(DataSet ds, int row)
		{
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.OrderName))
				this.m_orderName = ds.Tables[0].Rows[row][EMSC.Columns.OrderName].ToString().TrimEnd();
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.Date) && !ds.Tables[0].Rows[row][EMSC.Columns.Date].ToString().Equals(""))
				this.m_date = (DateTime)ds.Tables[0].Rows[row][EMSC.Columns.Date];
			if(ds.Tables[0].Columns.Contains(EMSC.Columns.FirstName))
			{
				if (!ds.Tables[0].Rows[row][EMSC.Columns.FirstName].ToString().Equals(""))
					this.m_phys_first = ds.Tables[0].Rows[row][EMSC.Columns.FirstName].ToString();
			}
			if(ds.Tables[0].Columns.Contains(EMSC.Columns.LastName))
			{
				if (!ds.Tables[0].Rows[row][EMSC.Columns.LastName].ToString().Equals(""))
					this.m_phys_last = ds.Tables[0].Rows[row][EMSC.Columns.LastName].ToString();
			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.PatAddress))
			{
				if (!ds.Tables[0].Rows[row][EMSC.Columns.PatAddress].ToString().Equals(""))
					this.m_address = ds.Tables[0].Rows[row][EMSC.Columns.PatAddress].ToString();
			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.PhoneNumber))
			{
				if (!ds.Tables[0].Rows[row][EMSC.Columns.PhoneNumber].ToString().Equals(""))
					this.m_phone_number = ds.Tables[0].Rows[row][EMSC.Columns.PhoneNumber].ToString();
			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.ID))
				this.ID = (UInt32)Convert.ToUInt32(ds.Tables[0].Rows[row][EMSC.Columns.ID].ToString());
			if(ds.Tables[0].Columns.Contains(EMSC.Columns.Observation_Type))
			{
				if(!ds.Tables[0].Rows[row][EMSC.Columns.Observation_Type].ToString().Equals(""))
					this.m_observation_type = ds.Tables[0].Rows[row][EMSC.Columns.Observation_Type].ToString();
			}
			if(ds.Tables[0].Columns.Contains(EMSC.Columns.PhysID))
			{
				if (!ds.Tables[0].Rows[row][EMSC.Columns.PhysID].ToString().Equals(""))
					this.m_phys_id = ds.Tables[0].Rows[row][EMSC.Columns.PhysID].ToString();
			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.PatCategory) && !ds.Tables[0].Rows[row][EMSC.Columns.PatCategory].ToString().Equals(""))
			{
				this.m_category = ds.Tables[0].Rows[row][EMSC.Columns.PatCategory].ToString();
			}
			if( ds.Tables[0].Columns.Contains(EMSC.Columns.Priority))
			{
				if (!ds.Tables[0].Rows[row][EMSC.Columns.Priority].ToString().Equals(""))
					this.m_priority = ds.Tables[0].Rows[row][EMSC.Columns.Priority].ToString();

			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.PriorityHL7) && !ds.Tables[0].Rows[row][EMSC.Columns.PriorityHL7].ToString().Equals(""))
				this.m_priority_hl7 = ds.Tables[0].Rows[row][EMSC.Columns.PriorityHL7].ToString();
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.RefDep) && !ds.Tables[0].Rows[row][EMSC.Columns.RefDep].ToString().Equals(""))
			{
				this.m_ref_dep = ds.Tables[0].Rows[row][EMSC.Columns.RefDep].ToString();
			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.RefReason)
				&& !ds.Tables[0].Rows[row][EMSC.Columns.RefReason].ToString().Equals(""))
			{
				this.m_testreason = ds.Tables[0].Rows[row][EMSC.Columns.RefReason].ToString();
			}
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.DescriptionType) 
				&& !ds.Tables[0].Rows[row][EMSC.Columns.DescriptionType].ToString().Equals(""))
				this.m_description_type = ds.Tables[0].Rows[row][EMSC.Columns.DescriptionType].ToString();
			if (ds.Tables[0].Columns.Contains(EMSC.Columns.ObservationTypeID) && !ds.Tables[0].Rows[row][EMSC.Columns.ObservationTypeID].ToString().Equals(""))
				this.m_observation_type_dbid = ds.Tables[0].Rows[row][EMSC.Columns.ObservationTypeID].ToString();

			// Replaces any earlier patient with a new one, then passes the same data set and row
			// to initHL7Patient.
			this.m_pat = new Patient();
			Patient.initHL7Patient(ds, row);
			return true;
		}

		public Patient Patient
		{
			get { return this.m_pat; }
			set { this.m_pat = value; }
		}
		public DateTime TestDate
		{
			get { return this.m_date; }
			set { this.m_date = value; }
		}
		public string OrderName
		{
			get { return this.m_orderName; }
			set { this.m_orderName = value; }
		}
		public string TypeDescription
		{
			get { return this.m_description_type; }
			set { this.m_description_type = value; }
		}
		public string Department
		{
			get { return this.m_ref_dep; }
			set { this.m_ref_dep = value; }
		}
		public string Reason
		{
			get { return this.m_testreason; }
			set { this.m_testreason = value; }
		}
		public string Priority
		{
			get { return this.m_priority; }
			set { this.m_priority = value; }
		}
		public string PriorityHL7
		{
			get { return this.m_priority_hl7; }
			set { this.m_priority_hl7 = value; }
		}
		public string Physician
		{
			// Trims both name parts and joins them with one space, so " Ann " and "Lee" give "Ann
			// Lee". If neither name was read, the result is a single space.
			get { return (m_phys_first.Trim()+" "+m_phys_last.Trim()); }
		}
		public string Category
		{
			get { return this.m_category; }
			set { this.m_category = value; }
		}
		public string ObservationType
		{
			get { return this.m_observation_type; }
			set { this.m_observation_type = value; }
		}
		public string ObservationTypeID
		{
			get { return this.m_observation_type_dbid; }
			set { this.m_observation_type_dbid = value; }
		}
		public string Address
		{
			get { return this.m_address; }
			set { this.m_address = value; }
		}
		public string PhoneNumber
		{
			get { return this.m_phone_number; }
			set { this.m_phone_number = value; }
		}
		/// <summary>
		/// The check goes through m_db right after, so initDB is called with the connection string
		/// first. This object and sqlstring are passed on unchanged.
		/// </summary>
		public bool isExists(string connstring, string sqlstring)
		{
			this.initDB(connstring);
			return this.m_db.isWLObjectExist(this, sqlstring); 
		}
	
		/// <summary>
		/// The order matters: the parameterless initFields sets the defaults first, so a column
		/// missing from the row leaves an empty value rather than null.
		/// </summary>
		public WorkListObject(DataSet ds, int row)
		{
			initFields();
			initFields(ds, row);
		}

		/// <summary>
		/// These three are not read from the row. Active holds the time of construction, and the
		/// other two stay empty unless set later.
		/// </summary>
		public string WLGroup { get; set; } = "";
		public DateTime Active { get; set; } = DateTime.Now;
		public string Note { get; set; } = "";
}
}
