// Stand-in for the Access (Jet/ACE, OLE DB and ADOX) back end of EvdaTix, compiled into
// EvdaTix.dll. Jet and ADOX are Windows COM components that do not exist here: this back end
// creates no database file (createAccessDatabaseFile and createTables answer false, so
// DataBaseClass keeps its previous connection string) and every request throws
// NotSupportedException.
using System;
using System.Data;

namespace EvdaTix
{
    public class AccessDataBase : DataBase
    {
        public AccessDataBase(string connectionString)
            : base(connectionString)
        {
        }

        private static NotSupportedException NoEngine()
        {
            return new NotSupportedException("The Access database engine (Jet/ADOX) is not available.");
        }

        public static bool createAccessDatabaseFile(string path)
        {
            return false;
        }

        public bool createTables()
        {
            return false;
        }

        public override void initParamValues(params object[] parameterValues) => throw NoEngine();
        public override bool isPropertyExist(Property pr, int param) => throw NoEngine();
        public override bool updateProperty(Property pr, int param) => throw NoEngine();
        public override bool insertProperty(Property pr, int param) => throw NoEngine();
        public override bool deleteProperty(Property pr, int param) => throw NoEngine();
        public override void initProperties(int param, string sqlstr, bool distinct) => throw NoEngine();
        public override bool searchPatientsUnic(string sqlstr) => throw NoEngine();
        public override bool isBackupExist(Backup back) => throw NoEngine();
        public override bool updateBackup(Backup back) => throw NoEngine();
        public override bool insertBackup(Backup back) => throw NoEngine();
        public override bool deleteBackup(Backup back) => throw NoEngine();
        public override bool isChangeExist(DBChanges ch) => throw NoEngine();
        public override bool insertChange(DBChanges ch) => throw NoEngine();
        public override bool updateChange(DBChanges ch) => throw NoEngine();
        public override bool updateTestsUploadStatus(int TID, int status) => throw NoEngine();
        public override bool isMapTableEmpty() => throw NoEngine();
        public override bool insertMappingObject(Map_External mobj) => throw NoEngine();
        public override bool sendPDFReportMessage(string fName,Test t,string strMeas,string strMeasNames,string DeviceString) => throw NoEngine();
        public override bool initMessageArraylist(string[][] Message, string[] segNames, string[] segNamesOut, Int32 segmentNum, Int32 messID) => throw NoEngine();
        public override bool setOutgoingMessageSent(uint mess_id) => throw NoEngine();
        public override void deleteNBPNGOrder(ref Test t) => throw NoEngine();
        public override bool sendPatientDetailsMessage(Patient pat,string message_control_id,ref string errorMessage) => throw NoEngine();
        public override void initOrders() => throw NoEngine();
        public override void updateMessageParameters(string sendingAppl, string sendingFacility, string receivingAppl, string receivingFacility, uint messageID) => throw NoEngine();
        public override bool searchHL7Wards() => throw NoEngine();
        public override bool searchOrders(Test t) => throw NoEngine();
        public override bool searchRequestList() => throw NoEngine();
        public override string getSQLForWorkList(WorkListObject wobj, string sql) => throw NoEngine();
        public override void initSites() => throw NoEngine();
        public override bool isStudyExist(Study st) => throw NoEngine();
        public override bool isSubjectExist(Site_Subject sub) => throw NoEngine();
        public override void getAllocations() => throw NoEngine();
        public override void getMaskings() => throw NoEngine();
        public override void getClassifications() => throw NoEngine();
        public override void getPurposes() => throw NoEngine();
        public override void getProtocolTypes() => throw NoEngine();
        public override void getStudyPhases() => throw NoEngine();
        public override void getStatuses() => throw NoEngine();
        public override void getFacilities(string str) => throw NoEngine();
        public override void getInvestigators() => throw NoEngine();
        public override void getRelatedInfo() => throw NoEngine();
        public override void getSponsors() => throw NoEngine();
        public override void getPlanTests(int ST_ID) => throw NoEngine();
        public override void getPlanTestsAnswers(int ST_ID, int sub_ID) => throw NoEngine();
        public override void getPlanTestsAnswersByGUID(string GUID) => throw NoEngine();
        public override void deletePlanTestsAnswers(int ST_ID, int Site_ID, int sub_ID) => throw NoEngine();
        public override void getQuestionnaire(int ST_ID) => throw NoEngine();
        public override void getQuestionnaireBySubject(int ST_ID, int sub_ID) => throw NoEngine();
        public override void getPrerequisitesBySubject(int ST_ID, int sub_ID) => throw NoEngine();
        public override void getPrerequisites(int ST_ID) => throw NoEngine();
        public override void getRemarks(params object[] parameterValues) => throw NoEngine();
        public override void getAttachments(params object[] parameterValues) => throw NoEngine();
        public override void getOptional_Values(int class_ID, int question_ID) => throw NoEngine();
        public override void getSites_Subjects(int ST_ID, string SiteName) => throw NoEngine();
        public override void getSites_Subjects_ByStudy_AndSite(int ST_ID, int SiteID, string subject_id) => throw NoEngine();
        public override void getFields_Objects(int ST_ID) => throw NoEngine();
        public override bool insertQuestionnaire(ObjectDB obj, int St_ID) => throw NoEngine();
        public override bool insertPrerequisites(ObjectDB obj, int St_ID) => throw NoEngine();
        public override int insertSubject(Site_Subject obj, int St_ID, int Site_ID) => throw NoEngine();
        public override void getPropertyOptionID(int param, ref ObjectDB obj) => throw NoEngine();
        public override bool insertOptionalValue(ObjectDB obj, int param) => throw NoEngine();
        public override bool insertStudy(Study studyobj) => throw NoEngine();
        public override void searchStudies(params object[] parameterValues) => throw NoEngine();
        public override void searchStudiesBySite(params object[] parameterValues) => throw NoEngine();
        public override void searchForSubjects(params object[] parameterValues) => throw NoEngine();
        public override bool insertPlanTest(PlanTest obj_p, int St_ID) => throw NoEngine();
        public override bool insertPlanTestAnswers(PlanTest obj_p, int St_ID, int SiteID, int SubjectID) => throw NoEngine();
        public override bool insertQuestAnswers(Property obj, int St_ID, int SiteID, int SubjectID) => throw NoEngine();
        public override bool insertPrereqAnswers(Property obj, int St_ID, int SiteID, int SubjectID) => throw NoEngine();
        public override bool insertFields(ObjectDB obj, int St_ID) => throw NoEngine();
        public override bool insertStudySite(ObjectDB obj, int St_ID) => throw NoEngine();
        public override bool insertStudySiteRemarks(ObjectDB obj, int St_ID, int SiteID, int SubjectID) => throw NoEngine();
        public override bool insertStudySiteAttachments(ObjectDB obj, int St_ID, int SiteID, int SubjectID) => throw NoEngine();
        public override bool deleteStudySitesSubjects(uint St_ID) => throw NoEngine();
        public override void getOptionalTypes() => throw NoEngine();
        public override void getRace_Kinds(string race) => throw NoEngine();
        public override void getTest_Types() => throw NoEngine();
        public override void getOptionalValues() => throw NoEngine();
        public override void getOptionalValuesbyQuestion(int QID) => throw NoEngine();
        public override void updateUploadParameters(PlanTest obj_p) => throw NoEngine();
        public override void updateSubjects_Status(int St_ID, int SiteID, int SubjectID) => throw NoEngine();
        public override void getSiteName() => throw NoEngine();
        public override void getFilesForUpload() => throw NoEngine();
        public override bool insertDiary(DiaryObject diary) => throw NoEngine();
        public override bool updateDiary(DiaryObject diary) => throw NoEngine();
        public override bool isDiaryExist(DiaryObject diary) => throw NoEngine();
        public override void searchDiaryObjects(params object[] parameterValues) => throw NoEngine();
        public override bool insertSetupFields(params object[] parameterValues) => throw NoEngine();
        public override bool updateSetupFields(params object[] parameterValues) => throw NoEngine();
        public override void searchSetupFields(params object[] parameterValues) => throw NoEngine();
        public override bool execute() => throw NoEngine();
        public override int executeQuery() => throw NoEngine();
        public override bool alterTestsTable() => throw NoEngine();
        public override bool checkIfAddTables() => throw NoEngine();
        public override DataSet getDataSet(String table) => throw NoEngine();
        public override DataSet getDataSetPat(String table, uint PID) => throw NoEngine();
        public override string getUsersSQL(string column) => throw NoEngine();
        public override bool searchBackups() => throw NoEngine();
        public override void initUsers(string sqlselect) => throw NoEngine();
        public override string getSQLbyTestDate(DateTime dt_from, DateTime dt_to, bool changeformat) => throw NoEngine();
        public override string getSQLbyEffectiveDate(DateTime dt_from, DateTime dt_to) => throw NoEngine();
        public override string getSQLbyBirthDate(DateTime dt_from, DateTime dt_to) => throw NoEngine();
        public override void initTests(string sqlselect, string column, string strobject) => throw NoEngine();
        public override string getSQLForNotReported() => throw NoEngine();
        public override void searchTests(string sqlselect) => throw NoEngine();
        public override bool searchTestsOld() => throw NoEngine();
        public override void searchTestsHistory(string sqlselect) => throw NoEngine();
        public override bool searchPatients(string sqlselect) => throw NoEngine();
        public override int getTestCount(string sqlselect) => throw NoEngine();
        public override bool isPatExist(Patient pat, int param) => throw NoEngine();
        public override bool insertPat(Patient pat) => throw NoEngine();
        public override bool updatePat(Patient pat) => throw NoEngine();
        public override bool deletePat(Patient pat) => throw NoEngine();
        public override int insertTest(Test test) => throw NoEngine();
        public override bool insertUploads(uint TID, string fileName, DateTime upldate, uint fsize) => throw NoEngine();
        public override bool updateTestsUploads(int TID, int upStatus) => throw NoEngine();
        public override int updateTest(Test test) => throw NoEngine();
        public override bool deleteTest(Test test) => throw NoEngine();
        public override bool insertUser(User user) => throw NoEngine();
        public override bool isUserExist(User user) => throw NoEngine();
        public override bool updateUser(User user) => throw NoEngine();
        public override bool deleteUser(User user) => throw NoEngine();
        public override bool isTestExist(Test test, String sql) => throw NoEngine();
        public override bool isWLObjectExist(WorkListObject wlob, String sql) => throw NoEngine();
        public override bool isGroupExist(Group group) => throw NoEngine();
        public override bool updateGroup(Group group) => throw NoEngine();
        public override bool insertGroup(Group group) => throw NoEngine();
        public override bool deleteGroup(Group group) => throw NoEngine();
    }
}
