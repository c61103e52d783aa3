using System;
using System.Data;
using System.Data.SqlClient;

namespace EvdaTix
{
    /// <summary>
    /// The constructor, the requests of the patient, test, user and group rows (values as
    /// parameters, in the order the callers give them; a request may leave a value unused), and
    /// the small helpers the other parts call.
    /// </summary>
    public partial class SQLDataBase : DataBase
    {
        public SQLDataBase(string connectionString)
            : base(connectionString)
        {
            cmdText = "";
            cmdParameters = new object[0];
        }

        #region requests
        // (ID, group ID, 0, kind, first name, last name, MRN): the patient by ID, or by name and MRN.
        // The patient's sex (Patient.Gender: 0 female, 1 male) is stored as the letter
        // initRegularPatient reads.
        private string SQLgetPat() { return "SELECT * FROM Patient WHERE Patient_ID = @p0 OR (First_Name = @p4 AND Last_Name = @p5 AND MRN = @p6)"; }
        private string SQLgetInsPat() { return "INSERT INTO Patient (First_Name, Last_Name, MRN, BirthDate, Sex, Weight, Education, Group_ID, Phone1, Phone2, Fax, EMail, Address, City, Other, Indications) VALUES (@p0, @p1, @p2, @p3, CASE @p4 WHEN 0 THEN 'F' WHEN 1 THEN 'M' ELSE 'U' END, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15)"; }
        private string SQLgetUpdPat() { return "UPDATE Patient SET First_Name = @p1, Last_Name = @p2, MRN = @p3, BirthDate = @p4, Sex = CASE @p5 WHEN 0 THEN 'F' WHEN 1 THEN 'M' ELSE 'U' END, Weight = @p6, Education = @p7, Group_ID = @p8, Phone1 = @p9, Phone2 = @p10, Fax = @p11, EMail = @p12, Address = @p13, City = @p14, Other = @p15, Indications = @p16 WHERE Patient_ID = @p0"; }
        private string SQLgetDelPat() { return "DELETE FROM Patient WHERE Patient_ID = @p0"; }
        // (patient ID, group ID, test ID, test date, alert date, minute): the test by its ID.
        private string SQLgetNTest() { return "SELECT * FROM Test WHERE GEMU_ID = @p2"; }
        private string SQLgetInsTest() { return "INSERT INTO Test (GEMU_PATIENTID, GEMU_BEGINTIME, GEMU_INDICATION, GEMU_BRADYCARDIA, GEMU_BASELINEPAUSE, GEMU_RECORD_TYPE, GEMU_EXPORTDATE, GEMU_ReportPrintDate, GEMU_PHYSICIAN, GEMU_REPORTPHYSICIAN, GEMTU_ReportDate, GEMU_Order, GEMU_CUSTOMERID, GEMU_PDFREPORTNAME, GEMU_FILENAME, GEMU_Tachycardia, GEMU_ANALYSISCENTER, GEMU_MEDICATIONS) OUTPUT INSERTED.GEMU_ID VALUES (@p0, @p1, @p2, @p3, @p4, @p6, @p8, @p9, @p11, @p13, @p16, @p24, @p25, @p26, @p27, @p28, @p31, @p34)"; }
        private string SQLgetUpdTest() { return "UPDATE Test SET GEMU_BEGINTIME = @p1, GEMU_INDICATION = @p2, GEMU_BRADYCARDIA = @p3, GEMU_BASELINEPAUSE = @p4, GEMU_RECORD_TYPE = @p6, GEMU_EXPORTDATE = @p8, GEMU_ReportPrintDate = @p9, GEMU_PHYSICIAN = @p11, GEMTU_ReportDate = @p12, GEMU_TESTTIME = @p24, GEMU_FILENAME = @p25, GEMU_Tachycardia = @p26, GEMU_IMPRESSION = @p29, GEMU_ANALYSISCENTER = @p31, GEMU_MEDICATIONS = @p32 WHERE GEMU_ID = @p0; SELECT @@ROWCOUNT"; }
        private string SQLgetDelTest() { return "DELETE FROM Test WHERE GEMU_ID = @p0"; }
        // (ID, login, password, max tests): the user by its ID.
        private string SQLgetSelUser() { return "SELECT * FROM Users WHERE ID = @p0"; }
        private string SQLgetInsUser() { return "INSERT INTO Users (Name, Login, Password, Blind, MaxTests, MaxPatients, SQLSettings, Kind) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)"; }
        private string SQLgetUpdUser() { return "UPDATE Users SET Name = @p1, Login = @p2, Password = @p3, MaxTests = @p4, Blind = @p5, MaxPatients = @p6, SQLSettings = @p7, Kind = @p8 WHERE ID = @p0"; }
        private string SQLgetDelUser() { return "DELETE FROM Users WHERE ID = @p0"; }
        private string SQLgetSelGroup() { return "SELECT * FROM Groups WHERE ID = @p0 OR Name = @p1"; }
        private string SQLgetInsGroup() { return "INSERT INTO Groups (Name) VALUES (@p0)"; }
        private string SQLgetUpdGroup() { return "UPDATE Groups SET Name = @p1 WHERE ID = @p0"; }
        private string SQLgetDelGroup() { return "DELETE FROM Groups WHERE ID = @p0"; }
        // (first name, last name, MRN, order name, active, note): the worklist entry.
        private string SelGroupByString(string group) { return "SELECT * FROM WorkList WHERE FirstName = @p0 AND LastName = @p1 AND MRN = @p2 AND OrderName = @p3 AND Active = @p4 AND Note = @p5"; }
        #endregion

        #region lists
        /// <summary>
        /// Loads the list's rows into its objects.
        /// </summary>
        private bool PopulateListView(ListsObjectDB ldb)
        {
            return ldb.initObjectList();
        }

        private bool initPatientsSearch(ListsObjectDB ldb)
        {
            ldb.m_initpat = true;
            return ldb.initObjectList();
        }

        private bool listObjectDBGet(ListsObjectDB ldb)
        {
            return ldb.initObjectList();
        }

        private int getRows(object o)
        {
            return Convert.ToInt32(o);
        }

        private DateTime getServerTime()
        {
            return Convert.ToDateTime(DBTask.ExecuteScalar(ConnectionString, CommandType.Text, "SELECT GETDATE()", new SqlParameter[0]));
        }

        private uint getTheGroupIdFromPatientId(uint patientId)
        {
            object o = DBTask.ExecuteScalar(ConnectionString, "SELECT Group_ID FROM Patient WHERE Patient_ID = ?", patientId);
            return (o == null || o is DBNull) ? 0 : Convert.ToUInt32(o);
        }

        private Patient patientGetCardByPatient(Test t)
        {
            return t.PatientProp;
        }

        private string getTestTypeName(int type)
        {
            return Common.getStringType(type);
        }
        #endregion

        #region property lists
        /// <summary>
        /// The table of a property kind, as isPropertyExist reads it; all its fields.
        /// </summary>
        private void getPropertyParams(int param, ref string tbl, ref string fields)
        {
            fields = "*";
            switch (param)
            {
                case 1: tbl = "Типы"; break;
                case 2: tbl = "Профили"; break;
                case 3: case 14: case 19: tbl = "Пользователи"; break;
                case 4: tbl = "Права"; break;
                case 6: tbl = "Исполнители"; break;
                case 7: tbl = "Ключи"; break;
                case 8: case 11: case 13: tbl = "Организации"; break;
                case 9: case 12: case 18: tbl = "Контакты"; break;
                case 10: tbl = "Протоколы"; break;
                case 15: case 17: tbl = "Группы"; break;
                case 16: tbl = "Справочник"; break;
                case 20: tbl = "Биоматериалы"; break;
                default: tbl = "Пациенты"; break;
            }
        }

        private string getKey(Property pr) { return pr.Key; }
        private string getKey(Backup back) { return back.Name; }
        private string getFieldId(Property pr) { return pr.FieldId; }
        private string getFieldId(Backup back) { return back.Name; }
        private string getNumber(Property pr) { return pr.Number; }
        private string getPatNumber(Property pr) { return pr.PatNumber; }
        private DateTime getDT(Property pr) { return pr.Date; }
        private object getContact(Property pr) { return pr.Contact; }
        // The contact's fields, in the order ContactInfo holds them.
        private string getContactLastName(object contact) { return ((ContactInfo)contact).LastName; }
        private string getContactMiddleName(object contact) { return ((ContactInfo)contact).MiddleName; }
        private string getContactDegree(object contact) { return ((ContactInfo)contact).Degree; }
        private string getContactPhone(object contact) { return ((ContactInfo)contact).Phone; }
        private string getContactEmail(object contact) { return ((ContactInfo)contact).Email; }

        private void addProff(Property prop, string name)
        {
            prop.Name = name;
        }

        private int Dserialize(string total)
        {
            return Convert.ToInt32(total);
        }

        private string getChangesSt(DBChanges ch) { return ch.Changes; }
        private string getPlantID(Map_External mobj) { return mobj.SystemName; }
        private string getDirection(Map_External mobj) { return mobj.SegmentName; }
        private string getTableName(Map_External mobj) { return mobj.TableName; }
        #endregion

        #region clinical-trial values
        private string studySponsor(Study st) { return st.Sponsor; }
        private string studyClassification(Study st) { return st.Classification; }
        private string studyPhase(Study st) { return st.Phase; }
        private string studyId(Study st) { return st.StudyID; }
        private string planOptionalValue(PlanTest p) { return p.OptionalValue ?? ""; }
        private string planName(PlanTest p) { return p.PlanName; }
        private DateTime planEndDate(PlanTest p) { return p.EndDate; }
        private bool planUpload(PlanTest p) { return p.Upload; }
        private string testTypeDesc(PlanTest p) { return p.TestTypeDesc; }
        private string uploadFileName(PlanTest p) { return p.FileName; }
        private string uploadAddress(PlanTest p) { return p.UploadAddress; }
        private string propertyValue(Property p) { return p.Value; }
        private string emptyIfNull(string s) { return s ?? ""; }

        /// <summary>
        /// An answer's status: its number, 0 when it holds none.
        /// </summary>
        private int answerStatus(string s)
        {
            int status;
            return int.TryParse(s, out status) ? status : 0;
        }

        private string diaryTimeText(DiaryObject d) { return d.TimeStamp.ToString("HH:mm:ss"); }
        private DateTime diaryTimeStamp(DiaryObject d) { return d.TimeStamp; }
        private string diaryDateText(DiaryObject d) { return d.TimeStamp.ToString("yyyy-MM-dd"); }
        #endregion
    }
}
