using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using EMSDB_dll;
using EvdaTix;
using Xunit;

namespace EvdaTix.Tests
{
    public class DatabaseLayerTests
    {
        // A server that refuses at once: nothing listens on port 1.
        private const string NoServer = "server=127.0.0.1,1;user id=u;password=p;database=ems;Connect Timeout=2";

        private static string WriteFile(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void UploaderSettingsAreReadFromTheXmlFile()
        {
            string path = WriteFile("<Settings><UploaderSettings>" +
                "<DatabaseName>ems</DatabaseName><SQLServer>db1\\SQLExpress</SQLServer><Trusted>true</Trusted>" +
                "<InboxFileDirectory>/data/inbox</InboxFileDirectory><SQL_ACCESS>1</SQL_ACCESS>" +
                "<ValidatePatient enabled=\"yes\"><CheckID>1</CheckID></ValidatePatient>" +
                "</UploaderSettings></Settings>");

            FromXmlFile file = new FromXmlFile(FromXmlFile.UPLOADER_SETTINGS_SECTION, UploaderSettings.XML_ELEM, path);
            UploaderSettings settings = (UploaderSettings)file.getSettingObject(FromXmlFile.UPLOADER_SETTINGS_SECTION);

            Assert.Equal("1", settings.SQL_ACCESS);
            Assert.Equal("/data/inbox", settings.InboxFileDirectory);
            Assert.Equal("db1\\SQLExpress", settings.SQLServer);
            Assert.Equal("ems", settings.DatabaseName);
            Assert.Equal("true", file.GetSetting("", "Trusted", "false"));
            Assert.Equal("yes", file.GetSetting("", "enabled", ""));
            Assert.Null(file.getSettingObject(FromXmlFile.EXTERNAL_HIS_SETTINGS_SECTION));
        }

        [Fact]
        public void ASavedSettingIsWrittenToTheFile()
        {
            string path = WriteFile("<Settings><UploaderSettings><DatabaseName>ems</DatabaseName></UploaderSettings></Settings>");
            new FromXmlFile(FromXmlFile.UPLOADER_SETTINGS_SECTION, UploaderSettings.XML_ELEM, path).SaveSetting("UploaderSettings", "SQL_ACCESS", "1");

            FromXmlFile again = new FromXmlFile(FromXmlFile.UPLOADER_SETTINGS_SECTION, UploaderSettings.XML_ELEM, path);
            Assert.Equal("1", ((UploaderSettings)again.getSettingObject(FromXmlFile.UPLOADER_SETTINGS_SECTION)).SQL_ACCESS);
            Assert.Equal("ems", again.GetSetting("", "DatabaseName", ""));
        }

        [Fact]
        public void AMissingOrBrokenSettingsFileThrows()
        {
            Assert.ThrowsAny<Exception>(() => new FromXmlFile(FromXmlFile.UPLOADER_SETTINGS_SECTION, UploaderSettings.XML_ELEM, Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))));
            string broken = WriteFile("<Settings><UploaderSettings>");
            Assert.ThrowsAny<Exception>(() => new FromXmlFile(FromXmlFile.UPLOADER_SETTINGS_SECTION, UploaderSettings.XML_ELEM, broken));
        }

        [Fact]
        public void TheSqlServerConnectionStringHasTwoForms()
        {
            DataBaseClass db = new DataBaseClass((int)DataBaseClass.PARAM.SQLServer);
            db.initConnectionString("db1\\SQLExpress", "ems", "true", "u", "p");
            Assert.Equal("server=db1\\SQLExpress;integrated security=true;database=ems", db.ConnectionString);
            Assert.Equal(db.ConnectionString, db.Database.ConnectionString);

            db.initConnectionString("db1", "ems", "True", "u", "p");
            Assert.Equal("server=db1;user id=u;password=p;database=ems", db.ConnectionString);
            Assert.IsType<SQLDataBase>(db.Database);
        }

        [Fact]
        public void NoDatabaseNameKeepsTheConnectionString()
        {
            DataBaseClass db = new DataBaseClass((int)DataBaseClass.PARAM.SQLServer);
            db.initConnectionString("db1", "ems", "true", "", "");
            db.initConnectionString("db2", "", "true", "", "");
            Assert.Equal("server=db1;integrated security=true;database=ems", db.ConnectionString);
        }

        [Fact]
        public void APatientRowBecomesAPatient()
        {
            DataTable t = new DataTable("RegularPatient");
            foreach (string c in new[] { "Patient_ID", "Last_Name", "First_Name", "Sex", "Weight", "height", "Address", "MRN" })
                t.Columns.Add(c);
            t.Columns.Add("BirthDate", typeof(DateTime));
            t.Rows.Add("42", "Doe", "Jane", "F", "61.5", "170", "1 Main St", "M-7", new DateTime(1970, 5, 6));
            DataSet ds = new DataSet();
            ds.Tables.Add(t);

            Patient p = new Patient(ds, 0, "RegularPatient");
            Assert.Equal(42u, p.ID);
            Assert.Equal("42", p.IDNumber);
            Assert.Equal("Doe", p.LastName);
            Assert.Equal("Jane", p.FirstName);
            Assert.Equal((uint)Patient.Gender.Female, p.Sex);
            Assert.Equal(61.5, p.Weight);
            Assert.Equal(170.0, p.Height);
            Assert.Equal(new DateTime(1970, 5, 6), p.BirthDate);

            // Any other table reads nothing.
            Patient other = new Patient(ds, 0, "Other");
            Assert.Equal(0u, other.ID);
            Assert.Equal("", other.LastName);
        }

        [Fact]
        public void APatientRowWithoutABirthDateLeavesItUnknown()
        {
            DataTable t = new DataTable("RegularPatient");
            foreach (string c in new[] { "Patient_ID", "Last_Name", "First_Name" })
                t.Columns.Add(c);
            t.Rows.Add("42", "Doe", "Jane");
            DataSet ds = new DataSet();
            ds.Tables.Add(t);

            Patient p = new Patient(ds, 0, "RegularPatient");
            Assert.Equal(new DateTime(1800, 1, 1), p.BirthDate);
            Assert.Equal(-1, p.getAge());

            t.Columns.Add("BirthDate", typeof(DateTime));
            Assert.Equal(new DateTime(1800, 1, 1), new Patient(ds, 0, "RegularPatient").BirthDate);
        }

        [Fact]
        public void RowsWithAnEmptyDateAreRead()
        {
            DataTable st = new DataTable("Study");
            st.Columns.Add("ID");
            st.Columns.Add("Start_Date", typeof(DateTime));
            st.Columns.Add("Completion_Date", typeof(DateTime));
            st.Rows.Add("3", new DateTime(2020, 1, 2), DBNull.Value);
            DataSet sds = new DataSet();
            sds.Tables.Add(st);
            Study study = new Study(sds, 0, "Study");
            Assert.Equal(3u, study.ID);
            Assert.Equal(new DateTime(2020, 1, 2), study.StartDate);
            Assert.Equal(new DateTime(1800, 1, 1), study.CompletionDate);

            DataTable su = new DataTable("Site_Subject");
            su.Columns.Add("Subject_ID");
            su.Columns.Add("Last_Name");
            su.Columns.Add("Birth_Date", typeof(DateTime));
            su.Rows.Add("5", "Doe", DBNull.Value);
            DataSet uds = new DataSet();
            uds.Tables.Add(su);
            Site_Subject subject = new Site_Subject(uds, 0);
            Assert.Equal(5u, subject.ID);
            Assert.Equal("Doe", subject.LastName);
            Assert.Equal(new DateTime(1800, 1, 1), subject.BirthDate);

            DataTable te = new DataTable("Test");
            foreach (string c in new[] { "GEMU_ID", "GEMU_PATIENTID", "GEMU_BACKUPID", "SEX", "GEMU_RECORD_TYPE", "GEMU_INACTIVE", "GEMU_FILENAME", "GEMU_IMPRESSION", "GEMU_TECHNAME", "GEMU_LASTNAME" })
                te.Columns.Add(c);
            foreach (string c in new[] { "GEMU_BEGINTIME", "GEMU_FILEDATE", "GEMU_DateOfBirth" })
                te.Columns.Add(c, typeof(DateTime));
            DataRow r = te.NewRow();
            r["GEMU_ID"] = "7"; r["GEMU_LASTNAME"] = "Doe";
            te.Rows.Add(r);
            DataSet tds = new DataSet();
            tds.Tables.Add(te);
            Test test = new Test(tds, 0, false, "Test");
            Assert.Equal(7u, test.ID);
            Assert.Equal("Doe", test.PatientProp.LastName);
            Assert.Equal(new DateTime(1800, 1, 1), test.PatientProp.BirthDate);
        }

        [Fact]
        public void ATestRowBecomesATest()
        {
            DataTable t = new DataTable("Test");
            foreach (string c in new[] { "GEMU_ID", "GEMU_PATIENTID", "GEMU_BACKUPID", "SEX", "GEMU_RECORD_TYPE", "GEMU_INACTIVE", "GEMU_FILENAME", "GEMU_IMPRESSION", "GEMU_TECHNAME", "GEMU_REFPHYSICIAN", "GEMU_Location", "GEMU_Category" })
                t.Columns.Add(c);
            foreach (string c in new[] { "GEMU_BEGINTIME", "GEMU_FILEDATE", "GEMU_UploadedDate" })
                t.Columns.Add(c, typeof(DateTime));
            DataRow r = t.NewRow();
            r["GEMU_ID"] = "7"; r["GEMU_PATIENTID"] = "42"; r["GEMU_TECHNAME"] = "Tech"; r["GEMU_REFPHYSICIAN"] = "Dr Ref";
            r["GEMU_Location"] = "Ward 3"; r["GEMU_Category"] = "Holter"; r["GEMU_BEGINTIME"] = new DateTime(2020, 1, 2, 8, 0, 0);
            t.Rows.Add(r);
            DataSet ds = new DataSet();
            ds.Tables.Add(t);

            Test test = new Test(ds, 0, false, "Test");
            Assert.Equal(7u, test.ID);
            Assert.Equal(42u, test.PatientID);
            Assert.Equal(new DateTime(2020, 1, 2, 8, 0, 0), test.TestDateTime);
            Assert.Equal("Dr Ref", test.RefPhysician);
            Assert.Equal("Ward 3", test.Location);
            Assert.Equal("Holter", test.Category);
            Assert.NotNull(test.PatientProp);
        }

        [Fact]
        public void AValueRowBecomesAListItem()
        {
            DataTable t = new DataTable("ORDERS");
            t.Columns.Add("ID");
            t.Columns.Add("THERAPY");
            t.Rows.Add("5", "ABPM");
            DataSet ds = new DataSet();
            ds.Tables.Add(t);

            ObjectDB named = new ObjectDB(ds, 0, "ID", "THERAPY");
            Assert.Equal(5u, named.ID);
            Assert.Equal("ABPM", named.Name);
            ObjectDB first = new ObjectDB(ds, 0, "", "Return therapy");
            Assert.Equal("5", first.Name);
            Assert.Equal("5", first.getNum());
        }

        [Fact]
        public void QuestionMarksTakeTheValuesInOrderAsServerTypes()
        {
            SqlCommand command = DBTask.PrepareCommand(new SqlConnection(), "SELECT * FROM Patient WHERE Patient_ID = ? AND Last_Name = ? AND Group_ID = ?", new object[] { 42u, "Doe", null });

            Assert.Equal(CommandType.Text, command.CommandType);
            Assert.Equal("SELECT * FROM Patient WHERE Patient_ID = @p0 AND Last_Name = @p1 AND Group_ID = @p2", command.CommandText);
            // A row id (uint), which SqlClient refuses as it is, goes as a bigint.
            Assert.Equal(SqlDbType.BigInt, command.Parameters["@p0"].SqlDbType);
            Assert.Equal(42L, command.Parameters["@p0"].Value);
            Assert.Equal("Doe", command.Parameters["@p1"].Value);
            Assert.Equal(DBNull.Value, command.Parameters["@p2"].Value);
        }

        [Fact]
        public void WithoutAServerNothingIsFoundAndNoListIsRead()
        {
            Test test = new Test();
            test.ID = 7;
            Assert.False(test.isExists(NoServer, ""));
            User user = new User();
            user.ID = 1;
            Assert.False(user.isExist(NoServer));

            ListsObjectDB list = new ListsObjectDB(NoServer, "RegularPatient", "select * from Patient where ID=42", "", "", "Patient", false);
            Assert.False(list.initObjectList());
            Assert.Empty(list.m_List);
        }

        [Fact]
        public void ATransferCallerSettingLeavesTheUploadersOwn()
        {
            UploaderSettings settings = new UploaderSettings();
            settings.SaveSetting("UploaderSettings", "ServerURL", "http://main");
            settings.SaveSetting("UploaderSettings", "enabled", "yes");

            settings.SaveSetting("UploaderTransferCaller", "ServerURL", "ftp://transfer");
            settings.SaveSetting("UploaderTransferCaller", "enabled", "no");

            Assert.Equal("http://main", settings.GetSetting("UploaderSettings", "ServerURL", ""));
            Assert.Equal("yes", settings.GetSetting("UploaderSettings", "enabled", ""));
            Assert.Equal("ftp://transfer", settings.GetSetting("UploaderTransferCaller", "ServerURL", ""));
            Assert.Equal("no", settings.GetSetting("UploaderTransferCaller", "enabled", ""));
        }

        [Fact]
        public void ASettingSavedWithoutABoundSectionGoesToTheNamedSection()
        {
            string path = WriteFile("<Settings><UploaderSettings><DatabaseName>ems</DatabaseName></UploaderSettings></Settings>");
            SettingsManager.setSettingsFileName(UploaderSettings.XML_ELEM, path);
            new FromXmlFile().SaveSetting(FromXmlFile.UPLOADER_SETTINGS_SECTION, "SQL_ACCESS", "1");

            FromXmlFile again = new FromXmlFile(FromXmlFile.UPLOADER_SETTINGS_SECTION, UploaderSettings.XML_ELEM, path);
            Assert.Equal("1", again.GetSetting("", "SQL_ACCESS", ""));
        }
    }
}
