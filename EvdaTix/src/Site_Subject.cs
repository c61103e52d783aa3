/*
 * Site_Subject holds one subject's record fields, loads them from one row of a query result set,
 * and asks the database layer whether that subject already exists. The constructor calls
 * initFields(DataSet, int). That method first resets every field to its empty default, then copies
 * each column that is present, so any column the query omits keeps its default. isExist calls
 * initDB with the connection string before using m_db, and passes the whole object so the check
 * sees its current attribute values.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace EvdaTix
{
    /// <summary>
    /// Afin d'obtenir des valeurs cohérentes pour le sexe, utiliser l'énumération Gender
    /// </summary>
    public class Site_Subject : ObjectDB
    {
        /*******************************************************
              Constantes
        *******************************************************/
        // Constantes pour la gestion du genre
        public enum Gender
        {
            /// <summary>
            /// These numbers are the codes stored in m_Sex and set by initFields(DataSet, int); any
            /// Sex column text other than M or F maps to 2.
            /// </summary>
            Female = 0,    // F
            Male = 1,    // M
            Undefined = 2  // U
        }

        /*******************************************************
              Variables internes
        *******************************************************/
        // Attributs internes pour les patients
        private string m_SubjectID;
        private string m_LastName;
        private string m_FirstName;
        private string m_Race;
        private int m_RaceID;
        private int m_Status;
        private string m_Sequence;
        private string m_Initials;
        private string m_Randomization;
        private string m_VisitNumber;
        /// <summary>
        /// Keeps the 1 January 1800 default from initFields() when the Birth_Date column is absent
        /// or DBNull.
        /// </summary>
        private DateTime m_BirthDate;
        /// <summary>
        /// Holds Gender codes as a plain uint, not the enum, so comparisons need a cast, e.g.
        /// (uint)Gender.Male is 1.
        /// </summary>
        private uint m_Sex;
        private double m_Weight;
        private double m_Height;

        /// <summary>
        /// Formate les champs à des valeurs vides
        /// </summary>
        private void initFields()
        {
            // Runs first in initFields(DataSet, int), so values from an earlier load cannot
            // survive when a column is missing; -1 for RaceID and 2 for Sex are the empty values
            // of the numeric fields.
            m_SubjectID = "";
            m_LastName = "";
            m_FirstName = "";
            m_BirthDate = new DateTime(1800, 1, 1);
            m_Sex = 2;  // 2 = Sex undefined
            m_Weight = 0;
            m_Height = 0;
            m_Race = "";
            m_RaceID = -1;
            m_VisitNumber = "";
            m_Sequence = "";
            m_Initials = "";
            m_Randomization = "";
            m_Status = 0;
        }

        #region Properties

        public string SubjectID
        {
            get { return m_SubjectID; }
            set { m_SubjectID = value; }
        }

        public string LastName
        {
            get { return m_LastName; }
            set { m_LastName = value; }
        }

        public int Race_ID
        {
            get { return m_RaceID; }
            set { m_RaceID = value; }
        }

        public string FirstName
        {
            get { return m_FirstName; }
            set { m_FirstName = value; }
        }

        public string Race
        {
            get { return m_Race; }
            set { m_Race = value; }
        }

        public int Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        public string Sequence
        {
            get { return m_Sequence; }
            set { m_Sequence = value; }
        }

        public string Initials
        {
            get { return m_Initials; }
            set { m_Initials = value; }
        }

        public string Randomization
        {
            get { return m_Randomization; }
            set { m_Randomization = value; }
        }

        public string VisitNumber
        {
            get { return m_VisitNumber; }
            set { m_VisitNumber = value; }
        }

        public DateTime BirthDate
        {
            get { return m_BirthDate; }
            set { m_BirthDate = value; }
        }

        public uint Sex
        {
            get { return m_Sex; }
            set { m_Sex = value; }
        }

        public double Weight
        {
            get { return m_Weight; }
            set { m_Weight = value; }
        }

        public double Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        #endregion
        /// <summary>
        /// Vérifie l'existance du patient dans la DB à partir des valeurs d'attributs de l'objet, et retourne le résultat
        /// </summary>
        /// <param name="connstring"> chaîne de connection à la db </param>
        /// <returns> le résultat de la requête de vérification </returns>
        public bool isExist(string connstring)
        {
            // initDB must run before m_db is used here.
            initDB(connstring);
            return m_db.isSubjectExist(this);
        }

        /// <summary>
        /// Initialiser les champs à partir du query result set en ignorant les colonnes manquantes
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="row"></param>
        public override bool initFields(DataSet ds, int row)
        {
            // Holds the raw Sex column text; inside this method the local name hides the State
            // property declared below.
            string State;
            try
            {
                // Initialisation champs
                initFields();

                // Each column is guarded by Columns.Contains, so a query returning only some
                // columns still loads. A present column with unusable content still throws: an
                // empty Subject_ID makes Convert.ToUInt32 fail, and a row index outside
                // Tables[0].Rows throws IndexOutOfRangeException.
                if (ds.Tables[0].Columns.Contains("Subject_ID"))
                    this.ID = Convert.ToUInt32(ds.Tables[0].Rows[row]["Subject_ID"].ToString());
                if (ds.Tables[0].Columns.Contains("SubjectID"))
                    this.SubjectID = ds.Tables[0].Rows[row]["SubjectID"].ToString();
                if (ds.Tables[0].Columns.Contains("Weight") && ds.Tables[0].Rows[row]["Weight"].ToString() != "")
                    this.Weight = Convert.ToDouble(ds.Tables[0].Rows[row]["Weight"].ToString());
                if (ds.Tables[0].Columns.Contains("Height") && ds.Tables[0].Rows[row]["Height"].ToString() != "")
                    this.Height = Convert.ToDouble(ds.Tables[0].Rows[row]["Height"].ToString());
                if (ds.Tables[0].Columns.Contains("Last_Name"))
                    this.LastName = ds.Tables[0].Rows[row]["Last_Name"].ToString();
                if (ds.Tables[0].Columns.Contains("First_Name"))
                    this.FirstName = ds.Tables[0].Rows[row]["First_Name"].ToString();
                if (ds.Tables[0].Columns.Contains("Race"))
                    this.Race = ds.Tables[0].Rows[row]["Race"].ToString();
                if (ds.Tables[0].Columns.Contains("Sequence"))
                    this.Sequence = ds.Tables[0].Rows[row]["Sequence"].ToString();
                if (ds.Tables[0].Columns.Contains("Subject_Initials"))
                    this.Initials = ds.Tables[0].Rows[row]["Subject_Initials"].ToString();
                if (ds.Tables[0].Columns.Contains("Randomization"))
                    this.Randomization = ds.Tables[0].Rows[row]["Randomization"].ToString();
                if (ds.Tables[0].Columns.Contains("VisitNumber"))
                    this.VisitNumber = ds.Tables[0].Rows[row]["VisitNumber"].ToString();
                // Unlike the text columns, Birth_Date is tested against DBNull and then cast
                // directly, so the cell must hold a DateTime or the cast throws
                // InvalidCastException.
                if (ds.Tables[0].Columns.Contains("Birth_Date") && ds.Tables[0].Rows[row]["Birth_Date"] != DBNull.Value)
                    this.BirthDate = (DateTime)ds.Tables[0].Rows[row]["Birth_Date"];
                if (ds.Tables[0].Columns.Contains("Sex"))
                {
                    // The comparison is exact and case-sensitive: "M" gives 1, "F" gives 0, and
                    // "m", "" from NULL, or any other text gives 2.
                    State = ds.Tables[0].Rows[row]["Sex"].ToString();

                    if (State == "M")
                    {
                        this.Sex = 1; //1 pour Male
                    }
                    else
                    {
                        if (State == "F")
                        {
                            this.Sex = 0; //0 pour Female
                        }
                        else
                        {
                            this.Sex = 2; //2 pour gender undefined
                        }
                    }
                }
                // There is no empty-text test here, so a NULL Status becomes "" and
                // Convert.ToInt32 throws FormatException.
                if (ds.Tables[0].Columns.Contains("Status"))
                    this.Status = Convert.ToInt32(ds.Tables[0].Rows[row]["Status"].ToString());
            }
            catch (Exception e) { throw e; }

            // Every completed pass returns true; any failure reaches the caller as an exception,
            // since the catch rethrows it.
            return true;
        }

    
        /// <summary>
        /// Loads the row numbered row of ds.Tables[0]; exceptions from initFields propagate out of
        /// the constructor.
        /// </summary>
        public Site_Subject(DataSet ds, int row)
        {
            initFields(ds, row);
        }

        /// <summary>
        /// initFields does not set these auto-properties, so after construction the ints stay 0 and
        /// the strings stay "". Sex_ID is separate from the Sex code.
        /// </summary>
        public int SiteID { get; set; }
        public string MiddleName { get; set; } = "";
        public int Sex_ID { get; set; }
        public string Address { get; set; } = "";
        public string State { get; set; } = "";
        public int Province_ID { get; set; }
        public string Comment { get; set; } = "";
        public string UIC { get; set; } = "";
}


}
