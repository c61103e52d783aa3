/*
 * Holds one patient record, fills it from a row of a DataSet and saves it through the base class's
 * database helper. Either constructor starts from defaults where empty strings, zero numbers,
 * Undefined sex and a year-1800 birth date mean "unknown". initFields reads the row's ID and, when
 * m_paramInitialize is 1, the full record through initRegularPatient; initHL7Patient reads a
 * differently named column set. saveToDB asks the database whether the patient exists and then
 * updates or inserts. The compare methods, isEmpty and calculateAge work only on the in-memory
 * fields.
 */
using System;
using System.Data;

namespace EvdaTix
{
    // this object read patient data from database
    [Serializable()]
    public class Patient:ObjectDB
    {
        /// <summary>
        /// Stored in m_Sex as uint, so Female is 0, Male is 1 and Undefined is 2; the default of 2
        /// set in initializeWithDefault therefore means Undefined.
        /// </summary>
        public enum Gender:int{Female, Male, Undefined};
        
	private string m_ID;
	

        private string m_MRN;
        private string m_LastName;
        private string m_FirstName;
	
        /// <summary>
        /// A year-1800 value here means "unknown"; calculateAge returns -1 for it and
        /// initRegularPatient never copies it in.
        /// </summary>
        private DateTime m_BirthDate;
        private uint m_Sex;
        private double m_Weight;
        private double m_Height;
        /// <summary>
        /// When this is 1, initFields reads the whole RegularPatient row; otherwise it sets only
        /// ID. saveToDB sets it, and insert resets it to 0.
        /// </summary>
        private int m_paramInitialize;   
        /// <summary>
        /// Because of NonSerialized, a deserialized copy comes back with a group of 0.
        /// </summary>
        [NonSerialized]
        public uint m_GroupID;
        private string m_Medications;
        private string m_Other;
        private string m_Phone1;
        private string m_Phone2;
        private string m_Fax;
        private string m_EMail;
        private string m_Address;
        private string m_Indications;

        /// <summary>
        /// Leaves m_paramInitialize untouched, so each constructor sets it itself if a full read is
        /// wanted.
        /// </summary>
        private void initializeWithDefault()
        {
            m_ID = "";
	    m_MRN = "";
            m_LastName = "";
            m_FirstName = "";
            m_BirthDate = new DateTime(1800, 1, 1);
            m_Sex = 2;
            m_Weight = 0.0;
            m_Height = 0.0;
            
	    ID = 0;
            m_GroupID = 0;
            m_Medications = "";
            m_Other = "";
            m_Phone1 = "";
            m_Phone2 = "";
            m_Fax = "";
            m_EMail = "";
            m_Address = "";

            m_Indications = "";
        }

        public void setParam(int param)
        {
            m_param = param;
        }

        public void setParamInitialize(int param)
        {
            m_paramInitialize = param;
        } 


	 /// <summary>
	 /// Copies field by field into a Patient built by the default constructor, so the copy has
	 /// table "RegularPatient" and m_paramInitialize 0. CombinedField, MiddleName, City and
	 /// Education are not carried over.
	 /// </summary>
	 public Patient clone()
        {
            Patient ob = new Patient();
            ob.m_ID = m_ID;
	    ob.m_MRN = m_MRN;
            ob.m_LastName = m_LastName;
            ob.m_FirstName = m_FirstName;
            ob.m_BirthDate = m_BirthDate;
            ob.m_Sex = m_Sex;
            ob.m_Weight = m_Weight;
            ob.m_Height = m_Height;
            ob.ID = ID;
            ob.m_GroupID = m_GroupID;
            ob.m_Medications = m_Medications;
            ob.m_Other = m_Other;
            ob.m_Phone1 = m_Phone1;
            ob.m_Phone2 = m_Phone2;
            ob.m_Fax = m_Fax;
            ob.m_EMail = m_EMail;
            ob.m_Address = m_Address;
            ob.m_Indications = m_Indications;
            return ob;

        }
       
        /// <summary>
        /// Expects the row to have Patient_ID, Last_Name and First_Name columns; every other column
        /// is read only if the table has it.
        /// </summary>
        public void initRegularPatient(DataSet ds, int row)
        {
            uint sex;
            string gender = "";
            double weight = 0.0, height = 0.0;
            DateTime birthDate;

            m_ID = ds.Tables[0].Rows[row]["Patient_ID"].ToString();

            birthDate = new DateTime(1800, 1, 1);
		  m_BirthDate = new DateTime(1800, 1, 1);

            m_LastName = ds.Tables[0].Rows[row]["Last_Name"].ToString();
            m_FirstName = ds.Tables[0].Rows[row]["First_Name"].ToString();

	    if(ds.Tables[0].Columns.Contains("Sex"))
                gender = ds.Tables[0].Rows[row]["Sex"].ToString();

            // Any other text, or no Sex column, leaves Undefined; for example "F" and "Female"
            // both give 0 and "U" gives 2.
            sex = (uint)Gender.Undefined;
            switch (gender)
            {
                case "F":
                    sex = (uint)Gender.Female;
                    break;
                case "M":
                    sex = (uint)Gender.Male;
                    break;
                case "U":
                    sex = (uint)Gender.Undefined;
                    break;
                case "Female":
                    sex = (uint)Gender.Female;
                    break;
                case "Male":
                    sex = (uint)Gender.Male;
                    break;
            }

            // A Sex_Unknown cell of exactly "M" forces Undefined, whatever Sex said.
            if (ds.Tables[0].Columns.Contains("Sex_Unknown") && ds.Tables[0].Rows[row]["Sex_Unknown"].ToString() != "")
            {
                if (ds.Tables[0].Rows[row]["Sex_Unknown"].ToString().Equals("M"))
                    sex = (uint)Gender.Undefined;
            }
            if (sex != m_Sex)
                m_Sex = sex;

	    if(ds.Tables[0].Columns.Contains("BirthDate") && ds.Tables[0].Rows[row]["BirthDate"].ToString() != "")
		birthDate = (DateTime)ds.Tables[0].Rows[row]["BirthDate"];
            // The 1800-01-01 sentinel is never copied in, so a stored "unknown" birth date does
            // not replace the value already set above; without the column or with an empty cell,
            // birthDate stays at the sentinel and the birth date stays unknown.
            if (birthDate != m_BirthDate && birthDate.Year != 1800)
                m_BirthDate = birthDate;

	    if (ds.Tables[0].Columns.Contains("Weight") && ds.Tables[0].Rows[row]["Weight"].ToString() != "")
                weight = Convert.ToDouble(ds.Tables[0].Rows[row]["Weight"].ToString());
            if (weight != m_Weight && m_Weight == 0.0)
                m_Weight = weight;

            // The column name here is lower-case "height"; the value is kept only while m_Height
            // is still 0.0.
            if (ds.Tables[0].Columns.Contains("height") && ds.Tables[0].Rows[row]["height"].ToString() != "")
                height = Convert.ToDouble(ds.Tables[0].Rows[row]["height"].ToString());
            if (height != m_Height && m_Height == 0.0)
                m_Height = height;

            // The cell text must parse as an unsigned integer, or Convert throws and the exception
            // leaves this method.
            if (ds.Tables[0].Columns.Contains("Group_ID"))
                m_GroupID = Convert.ToUInt32(ds.Tables[0].Rows[row]["Group_ID"].ToString());

            // Medications and Indications are filled only while still empty, unlike the fields
            // below, which are overwritten whenever their column exists.
            if (ds.Tables[0].Columns.Contains("Medication"))
            {
                if (m_Medications.Equals(""))
                    m_Medications = ds.Tables[0].Rows[row]["Medication"].ToString();
            }
            if (ds.Tables[0].Columns.Contains("Indications"))
            {
                if (m_Indications.Equals(""))
                    m_Indications = ds.Tables[0].Rows[row]["Indications"].ToString();
            }

		if(ds.Tables[0].Columns.Contains("Other"))
            m_Other = ds.Tables[0].Rows[row]["Other"].ToString();
	    if(ds.Tables[0].Columns.Contains("Phone1"))
            	m_Phone1 = ds.Tables[0].Rows[row]["Phone1"].ToString();
	    if(ds.Tables[0].Columns.Contains("Phone2"))
            	m_Phone2 = ds.Tables[0].Rows[row]["Phone2"].ToString();
		if(ds.Tables[0].Columns.Contains("Fax"))
            m_Fax = ds.Tables[0].Rows[row]["Fax"].ToString();
		if(ds.Tables[0].Columns.Contains("EMail"))
            m_EMail = ds.Tables[0].Rows[row]["EMail"].ToString();
		if(ds.Tables[0].Columns.Contains("Address"))
            m_Address = ds.Tables[0].Rows[row]["Address"].ToString();

            if (ds.Tables[0].Columns.Contains("CombinedField"))
                this.CombinedField = ds.Tables[0].Rows[row]["CombinedField"].ToString();

	    if(ds.Tables[0].Columns.Contains("MRN"))
            	m_MRN = ds.Tables[0].Rows[row]["MRN"].ToString();
        }





	/// <summary>
	/// Reads the HL7 column names; patient_unit_nbr, patient_health_insurance_nbr, first_name and
	/// last_name must exist. initFields does not call it.
	/// </summary>
	public void initHL7Patient(DataSet ds, int row){
		
		int index;
            	string gender="", weight="", temp="";

            // The numeric database ID is set only when the cell is non-empty, and then it must
            // parse as uint.
            if (ds.Tables[0].Columns.Contains("patient_id") && !ds.Tables[0].Rows[row]["patient_id"].ToString().Equals(""))
                ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["patient_id"].ToString());

            m_MRN = ds.Tables[0].Rows[row]["patient_unit_nbr"].ToString();
            // Keeps only the text before the first CRLF, for example "12345\r\nX" becomes "12345".
            index = m_MRN.IndexOf("\r\n");
            if (index >= 0)
                m_MRN = m_MRN.Substring(0, index);

            m_ID = ds.Tables[0].Rows[row]["patient_health_insurance_nbr"].ToString();
	    m_FirstName = ds.Tables[0].Rows[row]["first_name"].ToString();
	    m_LastName = ds.Tables[0].Rows[row]["last_name"].ToString();

	    // Only exact "M" or "F" count; anything else, including a missing column, gives Undefined.
	    if (ds.Tables[0].Columns.Contains("sex"))
                gender = ds.Tables[0].Rows[row]["sex"].ToString();
            if (gender.Equals("M"))
                m_Sex = (uint)Gender.Male;
            else if (gender.Equals("F"))
                m_Sex = (uint)Gender.Female;
	    else
		m_Sex = (uint)Gender.Undefined;

	    if (ds.Tables[0].Columns.Contains("birth_dt") && ds.Tables[0].Rows[row]["birth_dt"].ToString() != "")
                m_BirthDate = (DateTime)ds.Tables[0].Rows[row]["birth_dt"];
	    if (ds.Tables[0].Columns.Contains("attend_phone"))
                Phone1 = ds.Tables[0].Rows[row]["attend_phone"].ToString();

	    if (ds.Tables[0].Columns.Contains("proc_phone"))
                Phone2 = ds.Tables[0].Rows[row]["proc_phone"].ToString();

	    if (ds.Tables[0].Columns.Contains("address"))
                 m_Address = ds.Tables[0].Rows[row]["address"].ToString();

	      // The unit text is trimmed at the end so that "kg  " still matches "kg" below.
	      if (ds.Tables[0].Columns.Contains("weight"))
                {
                    weight = ds.Tables[0].Rows[row]["weight"].ToString();
                    weight = weight.TrimEnd();
                }
	    if (ds.Tables[0].Columns.Contains("stature"))
                {
                    temp = ds.Tables[0].Rows[row]["stature"].ToString();
                    temp = temp.TrimEnd();
                }

            // The weight_value or stature_value column is read only for units kg or cm; other
            // units leave weight and height as they were.
            if (weight.Equals("kg"))
                m_Weight = Convert.ToDouble(ds.Tables[0].Rows[row]["weight_value"].ToString());
            if (temp.Equals("cm"))
                m_Height = Convert.ToDouble(ds.Tables[0].Rows[row]["stature_value"].ToString());
        }


	/// <summary>
	/// Sets only these six fields; the phones, address, MRN and the rest keep their values.
	/// </summary>
	public void setPatient(string id, string first, string last, DateTime birth, uint sex, double weight)
        {
            m_ID = id;
            m_FirstName = first;
            m_LastName = last;
            m_BirthDate = birth;
            m_Sex = sex;
            m_Weight = weight;

		
            return;
        }
        /// <summary>
        /// m_table comes from the base constructor's table argument. Patient_ID must parse as uint;
        /// any exception is rethrown to the caller, and the method otherwise returns true.
        /// </summary>
        public override bool initFields(DataSet ds, int row)
        {
	try{

	    if(m_table.Equals("RegularPatient"))
	    {
		ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["Patient_ID"].ToString());            
                // With m_paramInitialize at 0 only the numeric ID is set, which is all the
                // default-constructed case gets.
                if (m_paramInitialize == 1)
                    initRegularPatient(ds, row);
	    }
	    else if(m_table.Equals("HL7Patient"))    
		ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["Patient_ID"].ToString());            

	 }
	catch(Exception e)
	{
		throw e;
	}


            return true;
        }

        
    

        public string IDNumber
        {
            set
            {
                m_ID = value;

            }
            get { return m_ID; }
        }
        
    public string LastName
        {
            set
            {
                m_LastName = value;
            }
            get { return m_LastName; }
        }

        public string FirstName
        {
            set
            {
                m_FirstName = value;
            }
            get { return m_FirstName; }
        }
        public DateTime BirthDate
        {
            set
            {

                m_BirthDate = value;

            }
            get
            {
                return m_BirthDate;
            }
        }

	public string MRNNumber
        {
            set
            {
                m_MRN = value;

            }
            get { return m_MRN; }
        }

        public uint Sex
        {
            get
            {
                return m_Sex;
            }
            set
            {
                m_Sex = value;

            }
        }

         public double Weight
        {
            get
            {
                return m_Weight;
            }
            set
            {
                m_Weight = value;

            }
        }

        public string Medications
        {
            get
            {
                return m_Medications;
            }
            set
            {
                m_Medications = value;

            }
        }

        public string Indications
        {
            get
            {
                return m_Indications;
            }
            set
            {
                m_Indications = value;

            }
        }

        public string EMail
        {
            get
            {
                return m_EMail;
            }
            set
            {
                m_EMail = value;
            }
        }

        public string Other
        {
            get
            {
                return m_Other;
            }
            set
            {
                m_Other = value;
            }
        }

        public string Address
        {
            get
            {
                return m_Address;
            }
            set
            {
                m_Address = value;
            }
        }

        public double Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }
        public string Fax
        {
            get
            {
                return m_Fax;
            }
            set
            {
                m_Fax = value;
            }
        }

        public string Phone1
        {
            get
            {
                return m_Phone1;
            }
            set
            {
                m_Phone1 = value;

            }
        }
        public string Phone2
        {
            get
            {
                return m_Phone2;
            }
            set
            {
                m_Phone2 = value;

            }
        }

        public uint Group
        {
            get
            {
                return m_GroupID;
            }
            set
            {
                m_GroupID = value;

            }
        }

        

        public int getAge(DateTime relativeTime)
        {
            return calculateAge(relativeTime);

        }

        public int getAge()
        {
            return calculateAge(DateTime.Now);

        }

        /// <summary>
        /// When threeParams is true, equal ID, last and first name is enough; if that fails, the
        /// full test below also needs those three fields, so it fails as well. Weight and height
        /// must be exactly equal as doubles.
        /// </summary>
        public bool compare(Patient pat, bool threeParams)
        {
            if (threeParams)
            {
		if((m_ID.Equals(pat.IDNumber)) && (m_LastName.Equals(pat.LastName)) &&
                   (m_FirstName.Equals(pat.FirstName)))
                {    
                    return true;
                }
            }
            if (((m_ID.Equals(pat.IDNumber)) && (m_LastName.Equals(pat.LastName)) &&
                 (m_FirstName.Equals(pat.FirstName)) && (m_BirthDate.Equals(pat.BirthDate)) &&
                 (m_Sex.Equals(pat.Sex)) && (m_Weight == pat.m_Weight) &&
                 (m_Height == pat.m_Height)))
            {
                return true;
            }
	    return false;
            
        }

        /// <summary>
        /// Matches on sex, ID, birth date and both names; weight and height are ignored.
        /// </summary>
        public bool compare(Patient pat)
        {
            if ((m_Sex.Equals(pat.Sex)) && (m_ID.Equals(pat.IDNumber))
                    && (m_BirthDate.Equals(pat.BirthDate)) && (m_FirstName.Equals(pat.FirstName))
                    && m_LastName.Equals(pat.LastName)) 
		return true;
            return false;
        }

        /// <summary>
        /// Uses the same three-field test that insert uses to refuse saving a record with no
        /// identity.
        /// </summary>
        public bool isEmpty()
        {
	    if((m_ID.Equals("")) && (m_LastName.Equals("")) && (m_FirstName.Equals("")))
   		return true;
	    return false;		

        }

        /// <summary>
        /// Gives -1 for the year-1800 birth date and for a birth moment at or after relativeTime.
        /// Otherwise it takes the year difference and subtracts one until the birthday is reached:
        /// born in month 6 on day 15, the result at month 6 day 14 twenty-four years later is 23,
        /// and on day 15 it is 24.
        /// </summary>
        public int calculateAge(DateTime relativeTime)
        {
            int age;
            DateTime neverDate;

            age = -1;
            neverDate = new DateTime(1800, 1, 1);
            if (m_BirthDate == neverDate)
                return -1;
            DateTime pr = relativeTime;

            // This compares full DateTime values including the time of day, so a birth earlier on
            // the same day gives age 0.
            if (m_BirthDate >= pr)
                return -1;
            if (pr.Month < m_BirthDate.Month)
            {
                age = (pr.Year - m_BirthDate.Year) - 1;
            }
            else
            {
                if (pr.Month == m_BirthDate.Month)
                {
                    if (pr.Day < m_BirthDate.Day)
                    {
                        age = (pr.Year - m_BirthDate.Year) - 1;
                    }
                    else
                    {
                        age = pr.Year - m_BirthDate.Year;
                    }
                }
                else
                {
                    age = pr.Year - m_BirthDate.Year;
                }
            }
            return age;
        }


	/// <summary>
	/// param is stored in m_paramInitialize before the existence check, which always passes 1 to
	/// isPatExist. The record is updated if found and inserted otherwise, and the result of that
	/// call is returned.
	/// </summary>
	public bool saveToDB(string connstring, int param)
        {
            setParamInitialize(param);
            if (isExist(connstring, 1))
            {
                return this.update(connstring);
            }
            return insert(connstring);
        }

        public bool saveToDB(string connstring)
        {
            return saveToDB(connstring, 1);
        }

        
	 /// <summary>
	 /// initDB prepares m_db for this connection string before the patient-specific query runs.
	 /// </summary>
	 public bool isExist(string connstring, int param)
        {
            initDB(connstring);
            return m_db.isPatExist(this, param);
        }

        /// <summary>
        /// Returns true only if insertPat succeeds and a second existence check then finds the
        /// record. m_paramInitialize is set to 0 before that check.
        /// </summary>
        protected override bool insert(string connstring)
        {
            if (m_ID.Equals("") && m_LastName.Equals("") && m_FirstName.Equals(""))
                return false;
            initDB(connstring);
                if (m_db.insertPat(this))
                {
                    setParamInitialize(0);
                    if (isExist(connstring, 1))
                        return true;
                }
            
            return false;
        }
        protected override bool update(string connstring)
        {
            initDB(connstring);
            return m_db.updatePat(this);
        }

        public override bool delete(string connstring)
        {
            initDB(connstring);
            return m_db.deletePat(this);
        }

    
        /// <summary>
        /// The table name "RegularPatient" makes initFields use the RegularPatient column names.
        /// m_paramInitialize stays 0 here.
        /// </summary>
        public Patient()
            : base("", "RegularPatient")
        {
            initializeWithDefault();
        }

        /// <summary>
        /// One row of a patients list; table "RegularPatient" or "HL7Patient" says how the row is
        /// read (see initFields), and the whole record is read.
        /// </summary>
        public Patient(DataSet ds, int row, string table)
            : base("", table)
        {
            // m_paramInitialize must be 1 before initFields runs so that a RegularPatient row is
            // read in full rather than ID only.
            initializeWithDefault();
            m_paramInitialize = 1;
            initFields(ds, row);
        }

        /// <summary>
        /// These three are not read from a DataSet, copied by clone or used in either compare.
        /// </summary>
        public string MiddleName { get; set; } = "";
        public string City { get; set; } = "";
        public string Education { get; set; } = "";
}
}
