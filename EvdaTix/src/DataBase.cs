/*
 * Declares the abstract back end that callers use for database requests: a concrete subclass
 * implements the abstract members, and the virtual members in the region are written here on top
 * of ListsObjectDB and ObjectDB, so a subclass can keep them or override them. A search member
 * builds a fresh ListsObjectDB from ConnectionString, stores it in m_ldb and only then calls
 * initObjectList. Results are therefore read from m_ldb or Count after the call, and the next
 * search replaces them. Parameterised requests are an array whose first element is SQL text with ?
 * placeholders and whose other elements are the values in placeholder order. Setting rows in a
 * caller-named table are found by KeyName and UID and are rewritten by a delete followed by an
 * insert.
 */
using System;
using System.Data;

namespace EvdaTix
{
    /// <summary>
    /// The database back end (SQLDataBase for SQL Server, AccessDataBase for an Access file).
    /// A request is given either as SQLString, or through initParamValues as the SQL text or
    /// "dbo.procedure" name followed by its values. Lists read by the search members are left in
    /// m_ldb.
    /// </summary>
    public abstract class DataBase
    {
        /// <summary>
        /// Every ListsObjectDB and ObjectDB request made in this class gets its connection string
        /// through ConnectionString, so replacing the value affects each request made afterwards.
        /// </summary>
        private string m_connectionString;
        /// <summary>
        /// Each search member assigns a new list here before loading it, so the previous list is
        /// dropped. It stays null until the first search, and Count treats that case as zero.
        /// </summary>
        public ListsObjectDB m_ldb;
        /// <summary>
        /// This is the backing field of SQLString and is public as well, so code can change it
        /// directly. It starts as an empty string, not null, so Equals and concatenation on it do
        /// not throw before the first request.
        /// </summary>
        public string m_sqlstr;

        protected DataBase(string connectionString)
        {
            m_connectionString = connectionString;
            m_sqlstr = "";
        }

        public string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        public string SQLString
        {
            get { return m_sqlstr; }
            set { m_sqlstr = value; }
        }

        /// <summary>
        /// A value as text for SQL: a date as yyyy-MM-dd HH:mm:ss, any other value with its single
        /// quotes doubled.
        /// </summary>
        public static string antiGeresh(object value)
        {
            // A null value gives an empty string, not an exception and not the text "null".
            if (value == null)
                return "";
            // A DateTime is never quoted or escaped. It uses the 24-hour clock (HH) and drops
            // fractional seconds.
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
            // Every other value goes through Convert.ToString, and each single quote is doubled so
            // the text can sit inside a quoted SQL literal. For example, it's becomes it''s.
            return Convert.ToString(value).Replace("'", "''");
        }

        public abstract void initParamValues(params object[] parameterValues);

        /// <summary>
        /// The int param of these property members chooses both the table and the set of values
        /// that are bound. The SQLDataBase overrides send any value without a case of its own to
        /// the Пациенты statement.
        /// </summary>
        public abstract bool isPropertyExist(Property pr, int param);
        public abstract bool updateProperty(Property pr, int param);
        public abstract bool insertProperty(Property pr, int param);
        public abstract bool deleteProperty(Property pr, int param);
        public abstract void initProperties(int param, string sqlstr, bool distinct);
        public abstract bool searchPatientsUnic(string sqlstr);
        public abstract bool isBackupExist(Backup back);
        public abstract bool updateBackup(Backup back);
        public abstract bool insertBackup(Backup back);
        public abstract bool deleteBackup(Backup back);
        public abstract bool isChangeExist(DBChanges ch);
        public abstract bool insertChange(DBChanges ch);
        public abstract bool updateChange(DBChanges ch);
        public abstract bool updateTestsUploadStatus(int TID, int status);
        public abstract bool isMapTableEmpty();
        public abstract bool insertMappingObject(Map_External mobj);
        public abstract bool sendPDFReportMessage(string fName,Test t,string strMeas,string strMeasNames,string DeviceString);
        public abstract bool initMessageArraylist(string[][] Message, string[] segNames, string[] segNamesOut, Int32 segmentNum, Int32 messID);
        public abstract bool setOutgoingMessageSent(uint mess_id);
        public abstract void deleteNBPNGOrder(ref Test t);
        public abstract bool sendPatientDetailsMessage(Patient pat,string message_control_id,ref string errorMessage);
        public abstract void initOrders();
        public abstract void updateMessageParameters(string sendingAppl, string sendingFacility, string receivingAppl, string receivingFacility, uint messageID);
        public abstract bool searchHL7Wards();
        public abstract bool searchOrders(Test t);
        public abstract bool searchRequestList();
        public abstract string getSQLForWorkList(WorkListObject wobj, string sql);
        public abstract void initSites();
        public abstract bool isStudyExist(Study st);
        public abstract bool isSubjectExist(Site_Subject sub);
        public abstract void getAllocations();
        public abstract void getMaskings();
        public abstract void getClassifications();
        public abstract void getPurposes();
        public abstract void getProtocolTypes();
        public abstract void getStudyPhases();
        public abstract void getStatuses();
        public abstract void getFacilities(string str);
        public abstract void getInvestigators();
        public abstract void getRelatedInfo();
        public abstract void getSponsors();
        public abstract void getPlanTests(int ST_ID);
        public abstract void getPlanTestsAnswers(int ST_ID, int sub_ID);
        public abstract void getPlanTestsAnswersByGUID(string GUID);
        public abstract void deletePlanTestsAnswers(int ST_ID, int Site_ID, int sub_ID);
        public abstract void getQuestionnaire(int ST_ID);
        public abstract void getQuestionnaireBySubject(int ST_ID, int sub_ID);
        public abstract void getPrerequisitesBySubject(int ST_ID, int sub_ID);
        public abstract void getPrerequisites(int ST_ID);
        public abstract void getRemarks(params object[] parameterValues);
        public abstract void getAttachments(params object[] parameterValues);
        public abstract void getOptional_Values(int class_ID, int question_ID);
        public abstract void getSites_Subjects(int ST_ID, string SiteName);
        public abstract void getSites_Subjects_ByStudy_AndSite(int ST_ID, int SiteID, string subject_id);
        public abstract void getFields_Objects(int ST_ID);
        public abstract bool insertQuestionnaire(ObjectDB obj, int St_ID);
        public abstract bool insertPrerequisites(ObjectDB obj, int St_ID);
        public abstract int insertSubject(Site_Subject obj, int St_ID, int Site_ID);
        public abstract void getPropertyOptionID(int param, ref ObjectDB obj);
        public abstract bool insertOptionalValue(ObjectDB obj, int param);
        public abstract bool insertStudy(Study studyobj);
        public abstract void searchStudies(params object[] parameterValues);
        public abstract void searchStudiesBySite(params object[] parameterValues);
        public abstract void searchForSubjects(params object[] parameterValues);
        public abstract bool insertPlanTest(PlanTest obj_p, int St_ID);
        public abstract bool insertPlanTestAnswers(PlanTest obj_p, int St_ID, int SiteID, int SubjectID);
        public abstract bool insertQuestAnswers(Property obj, int St_ID, int SiteID, int SubjectID);
        public abstract bool insertPrereqAnswers(Property obj, int St_ID, int SiteID, int SubjectID);
        public abstract bool insertFields(ObjectDB obj, int St_ID);
        public abstract bool insertStudySite(ObjectDB obj, int St_ID);
        public abstract bool insertStudySiteRemarks(ObjectDB obj, int St_ID, int SiteID, int SubjectID);
        public abstract bool insertStudySiteAttachments(ObjectDB obj, int St_ID, int SiteID, int SubjectID);
        public abstract bool deleteStudySitesSubjects(uint St_ID);
        public abstract void getOptionalTypes();
        public abstract void getRace_Kinds(string race);
        public abstract void getTest_Types();
        public abstract void getOptionalValues();
        public abstract void getOptionalValuesbyQuestion(int QID);
        public abstract void updateUploadParameters(PlanTest obj_p);
        public abstract void updateSubjects_Status(int St_ID, int SiteID, int SubjectID);
        public abstract void getSiteName();
        public abstract void getFilesForUpload();
        public abstract bool insertDiary(DiaryObject diary);
        public abstract bool updateDiary(DiaryObject diary);
        public abstract bool isDiaryExist(DiaryObject diary);
        public abstract void searchDiaryObjects(params object[] parameterValues);
        public abstract bool insertSetupFields(params object[] parameterValues);
        public abstract bool updateSetupFields(params object[] parameterValues);
        public abstract void searchSetupFields(params object[] parameterValues);
        public abstract bool execute();
        public abstract int executeQuery();
        public abstract bool alterTestsTable();
        public abstract bool checkIfAddTables();
        public abstract DataSet getDataSet(String table);
        public abstract DataSet getDataSetPat(String table, uint PID);
        public abstract string getUsersSQL(string column);
        public abstract bool searchBackups();
        public abstract void initUsers(string sqlselect);
        public abstract string getSQLbyTestDate(DateTime dt_from, DateTime dt_to, bool changeformat);
        public abstract string getSQLbyEffectiveDate(DateTime dt_from, DateTime dt_to);
        public abstract string getSQLbyBirthDate(DateTime dt_from, DateTime dt_to);
        public abstract void initTests(string sqlselect, string column, string strobject);
        public abstract string getSQLForNotReported();
        public abstract void searchTests(string sqlselect);
        public abstract bool searchTestsOld();
        public abstract void searchTestsHistory(string sqlselect);
        public abstract bool searchPatients(string sqlselect);
        public abstract int getTestCount(string sqlselect);
        public abstract bool isPatExist(Patient pat, int param);
        public abstract bool insertPat(Patient pat);
        public abstract bool updatePat(Patient pat);
        public abstract bool deletePat(Patient pat);
        public abstract int insertTest(Test test);
        public abstract bool insertUploads(uint TID, string fileName, DateTime upldate, uint fsize);
        public abstract bool updateTestsUploads(int TID, int upStatus);
        public abstract int updateTest(Test test);
        public abstract bool deleteTest(Test test);
        public abstract bool insertUser(User user);
        public abstract bool isUserExist(User user);
        public abstract bool updateUser(User user);
        public abstract bool deleteUser(User user);
        public abstract bool isTestExist(Test test, String sql);
        public abstract bool isWLObjectExist(WorkListObject wlob, String sql);
        public abstract bool isGroupExist(Group group);
        public abstract bool updateGroup(Group group);
        public abstract bool insertGroup(Group group);
        public abstract bool deleteGroup(Group group);
    
        #region members the front (DataBaseClass), FromDatabase and LanriviaDB call
        // Requests not in the sources whose results are SQL fragments (a fragment cannot carry
        // its values as parameters) or HL7 messages (their SQL is hidden like that of
        // SQLDataBase.OrdersAndTrialLookups.cs) are not offered: they throw NotSupportedException.
        private static NotSupportedException NotInSources(string member)
        {
            return new NotSupportedException(member + ": the request is not in the sources");
        }

        /// <summary>
        /// request[0] must be a string holding the SQL text; an empty array throws
        /// IndexOutOfRangeException and a non-string throws InvalidCastException. The whole array,
        /// SQL text included, is kept in m_Params with m_objectParam set, so the values travel
        /// apart from the text.
        /// </summary>
        private ListsObjectDB newList(string table, string column, string objectName, params object[] request)
        {
            // The SQL goes in the fourth constructor argument and the third is left empty. This is
            // the reverse of searchUsers, searchGroups and searchLists, which pass the caller's
            // finished SQL as the third argument.
            ListsObjectDB ldb = new ListsObjectDB(ConnectionString, table, "", (string)request[0], column, objectName);
            ldb.m_objectParam = true;
            ldb.m_Params = request;
            return ldb;
        }

        /// <summary>
        /// Returns the number of items in the latest list. Before any search it returns 0 instead
        /// of throwing NullReferenceException on a null m_ldb.
        /// </summary>
        public int Count()
        {
            return m_ldb == null ? 0 : m_ldb.m_List.Count;
        }

        /// <summary>
        /// The caller's SQL is used exactly as given, values included, so any quotes in it must
        /// already be doubled, for example with antiGeresh. Unlike searchGroups, the bool from
        /// initObjectList is discarded here.
        /// </summary>
        public virtual void searchUsers(string sqlselect, string column)
        {
            m_ldb = new ListsObjectDB(ConnectionString, "Users", sqlselect, "", column, "User");
            m_ldb.initObjectList();
        }

        public virtual bool searchGroups(string sqlselect)
        {
            m_ldb = new ListsObjectDB(ConnectionString, "Groups", sqlselect, "", "", "Group");
            return m_ldb.initObjectList();
        }

        /// <summary>
        /// Both the table and the column come from the caller. The object name is left empty,
        /// unlike the User, Group and Patient lists.
        /// </summary>
        public virtual void searchLists(string sqlselect, string table, string column)
        {
            m_ldb = new ListsObjectDB(ConnectionString, table, sqlselect, "", column, "");
            m_ldb.initObjectList();
        }

        /// <summary>
        /// Returns the number of items loaded into m_ldb, which is 0 when nothing matches.
        /// </summary>
        public virtual int searchHL7Patients(string sqlselect, bool restrictflag)
        {
            m_ldb = new ListsObjectDB(ConnectionString, "HL7Patient", sqlselect, "", "", "Patient");
            m_ldb.initObjectList();
            return m_ldb.m_List.Count;
        }

        /// <summary>
        /// All three values must match, and they bind in order to MRN, First_Name and Last_Name.
        /// Passing fn and ln swapped finds nothing unless the two are equal.
        /// </summary>
        public virtual void searchPatientABPM(string id, string fn, string ln)
        {
            m_ldb = newList("RegularPatient", "", "Patient", "SELECT * FROM Patient WHERE MRN = ? AND First_Name = ? AND Last_Name = ?", id, fn, ln);
            m_ldb.initObjectList();
        }

        /// <summary>
        /// Lists the Models rows of one Type and gives Name as the list column. getTypeModels below
        /// uses the same table but filters on an exact Name instead.
        /// </summary>
        public virtual void searchModels(int type)
        {
            m_ldb = newList("Models", "Name", "", "SELECT * FROM Models WHERE Type = ?", type);
            m_ldb.initObjectList();
        }

        public virtual void getTypeModels(string model)
        {
            m_ldb = newList("Models", "Name", "", "SELECT * FROM Models WHERE Name = ?", model);
            m_ldb.initObjectList();
        }

        /// <summary>
        /// sys.databases is a SQL Server catalog view. The request carries no values, so m_Params
        /// holds only the SQL text.
        /// </summary>
        public virtual void searchDBs()
        {
            m_ldb = newList("Databases", "name", "", "SELECT name FROM sys.databases");
            m_ldb.initObjectList();
        }

        /// <summary>
        /// INFORMATION_SCHEMA.COLUMNS is filtered on TABLE_NAME alone, so tables with that name in
        /// different schemas all add their columns to the list.
        /// </summary>
        public virtual void searchTableFields(string tableName)
        {
            m_ldb = newList("Columns", "COLUMN_NAME", "", "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ?", tableName);
            m_ldb.initObjectList();
        }

        /// <summary>
        /// Deletes every ORDERS row with that name. The bool from executeReq is not passed on,
        /// unlike deleteWorkList, so the caller cannot tell whether the delete worked.
        /// </summary>
        public virtual void deleteOrder(string orderName)
        {
            new ObjectDB().executeReq(ConnectionString, "", "DELETE FROM ORDERS WHERE ORDER_NAME = ?", orderName);
        }

        /// <summary>
        /// Matches WorkList.OrderName against t.Order; t must not be null. Returns the result of
        /// executeReq.
        /// </summary>
        public virtual bool deleteWorkList(Test t)
        {
            return new ObjectDB().executeReq(ConnectionString, "", "DELETE FROM WorkList WHERE OrderName = ?", t.Order);
        }

        /// <summary>
        /// Uses the property's own Kind as the param that chooses the table in the two-argument
        /// overload, which each back end implements.
        /// </summary>
        public virtual bool updateProperty(Property p)
        {
            return updateProperty(p, p.Kind);
        }

        public virtual bool isLanriviaDBExist(LanriviaDB db)
        {
            return db.isExist(ConnectionString, "", "SELECT * FROM LanriviaDB WHERE ID = ?", db.ID);
        }

        /// <summary>
        /// Values bind in placeholder order with ID last, for the WHERE. db.SelectionAlert is
        /// stored in the SelAlert column.
        /// </summary>
        public virtual bool updateDB(LanriviaDB db)
        {
            return db.executeReq(ConnectionString, "", "UPDATE LanriviaDB SET Name = ?, DataDir = ?, Alert = ?, SelAlert = ? WHERE ID = ?", db.Name, db.DataDir, db.Alert, db.SelectionAlert, db.ID);
        }

        /// <summary>
        /// A stored setting of table tableName (columns KeyName, KeyValue, UID); Default when
        /// there is none.
        /// </summary>
        public virtual string getKeyValue(string tableName, string Key, string Default, uint uid)
        {
            // The cast to object makes the call pick the object overload rather than this method
            // itself. When no row exists, the result is Default unchanged, so a null Default gives
            // null.
            return (string)getKeyValue(tableName, Key, (object)Default, uid);
        }

        public virtual object getKeyValue(string tableName, string Key, object Default, uint uid)
        {
            // A table name cannot be a parameter, so it is wrapped in brackets with any ] doubled,
            // while Key and uid are bound as values.
            ObjectDB row = new ObjectDB("", tableName);
            DataSet ds = row.getDataSet(ConnectionString, "", new object[] { "SELECT KeyValue FROM [" + tableName.Replace("]", "]]") + "] WHERE KeyName = ? AND UID = ?", Key, uid });
            // A null DataSet, a DataSet with no table, or a table with no rows all give Default.
            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                return Default;
            // Only the first column of the first row is used, even if several rows match. A DBNull
            // KeyValue turns into an empty string through ToString, not into Default.
            return ds.Tables[0].Rows[0][0].ToString();
        }

        public virtual void saveKeyValue(string tableName, string Key, object setting, uint uid)
        {
            // The table name is bracketed and escaped the same way as in getKeyValue, because it
            // goes into the SQL text while the other values are bound.
            string table = "[" + tableName.Replace("]", "]]") + "]";
            // Both statements go in one request: any existing row for Key and uid is deleted, then
            // a new one is inserted. The five values follow the placeholders: Key and uid for the
            // DELETE, then Key, the text of setting and uid for the INSERT. An int 5 is stored as
            // "5", and getKeyValue returns it as "5".
            new ObjectDB().executeReq(ConnectionString, "", "DELETE FROM " + table + " WHERE KeyName = ? AND UID = ?; INSERT INTO " + table + " (KeyName, KeyValue, UID) VALUES (?, ?, ?)", Key, uid, Key, Convert.ToString(setting), uid);
        }

        public virtual void saveKeyValue(string tableName, string Key, string setting, uint uid)
        {
            // The cast to object sends the call to the object overload; without it, this overload
            // would call itself without end.
            saveKeyValue(tableName, Key, (object)setting, uid);
        }

        public virtual void saveKeyValue(string tableName, string Key, int setting, uint uid)
        {
            // The int is boxed so the object overload stores it through Convert.ToString.
            saveKeyValue(tableName, Key, (object)setting, uid);
        }

        /// <summary>
        /// From here to the end of the region, each member throws the NotInSources exception with
        /// its own name on every call and never touches the database.
        /// </summary>
        public virtual string getSQLByPatient(Patient pat) { throw NotInSources("getSQLByPatient"); }
        public virtual string getSQLByPatient(Patient pat, bool flag_exact, bool flag_and) { throw NotInSources("getSQLByPatient"); }
        public virtual string getSQLForTest(params object[] parameterValues) { throw NotInSources("getSQLForTest"); }
        public virtual string getSQLForSameTestName(Test test) { throw NotInSources("getSQLForSameTestName"); }
        public virtual string getSQLForReportPhys(uint id) { throw NotInSources("getSQLForReportPhys"); }
        public virtual string makeSQLStringForTypes(string typeStr, string sqlstr) { throw NotInSources("makeSQLStringForTypes"); }
        public virtual void getOrder(ref string orderstr, Patient pat, int type) { throw NotInSources("getOrder"); }
        public virtual void getOutgoingMessageInQUEUE(ref string messStr, ref uint mess_id) { throw NotInSources("getOutgoingMessageInQUEUE"); }
        public virtual string getMessageOrderName(uint mess_id) { throw NotInSources("getMessageOrderName"); }
        public virtual string getMessageControlID(uint mess_id) { throw NotInSources("getMessageControlID"); }
        public virtual string getMessageType(uint mess_id) { throw NotInSources("getMessageType"); }
        public virtual short getPatientDetailsMessage(ref Patient pat, string message_control_id) { throw NotInSources("getPatientDetailsMessage"); }
        public virtual bool initWorklist(string[][] Message) { throw NotInSources("initWorklist"); }
        #endregion
}
}
