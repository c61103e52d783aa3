/*
 * Wraps one DataBase back end, either SQLDataBase or AccessDataBase, behind a single object and
 * forwards most public calls to it unchanged. The back end is chosen by an int that matches the
 * PARAM values. The two-argument constructor builds the back end at once from a ready connection
 * string. The one-argument constructor only records the kind and leaves Database null until
 * initConnectionString composes a string and builds the back end; for Access that step may first
 * create the database file and its tables. The list-oriented members (initComboList,
 * GetEnumerator, getDataTable, getDataViewObject, find) reach through to Database.m_ldb rather
 * than calling Database itself.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using EvdaTix;
using System.Runtime.CompilerServices;

namespace EMSDB_dll
{
    /// <summary>
    /// An instance cannot serve data calls until Database is set, either by the two-argument
    /// constructor or by initConnectionString. Until then, every forwarding member throws
    /// NullReferenceException when it dereferences Database.
    /// </summary>
    public class DataBaseClass
    {

        /// <summary>
        /// These are the ints passed as param. By default enum numbering Access is 0 and SQLServer
        /// is 1. The constructors and initConnectionString compare only against SQLServer, so any
        /// int other than 1 selects the Access path.
        /// </summary>
        public enum PARAM
        {
            Access,
            SQLServer
        }

        /// <summary>
        /// Public, so callers can read or replace it. initConnectionString overwrites it with a
        /// fresh instance on each call and drops the reference to the previous one.
        /// </summary>
        public DataBase Database;
        /// <summary>
        /// Starts empty and stays so until a builder, the two-argument constructor or the
        /// ConnectionString setter assigns it. Both builders leave it untouched when they cannot
        /// form a string.
        /// </summary>
        private String ConnString = "";
        /// <summary>
        /// Selects the builder in initConnectionString. Only the one-argument constructor assigns
        /// it, so an instance made with the two-argument constructor keeps the SQLServer default
        /// here.
        /// </summary>
        private int type = (int)PARAM.SQLServer;

        /// <summary>
        /// Records the back-end kind only and leaves Database null, so initConnectionString must
        /// run before any forwarding member is called. NoInlining, used on every member of this
        /// class, stops the JIT from inlining the call, so each wrapper keeps its own frame in
        /// stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataBaseClass(int param)
        {
            type = param;
        }
        /// <summary>
        /// Builds the back end straight away from the caller's connection string, with no parsing
        /// or file checks. Param 1 gives SQLDataBase; 0 or any other value gives AccessDataBase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataBaseClass(int param, String connstring)
        {
            this.ConnString = connstring;
            if (param == (int)PARAM.SQLServer)
            {
                Database = new SQLDataBase(this.ConnString);
            }
            else
            {
                Database = new AccessDataBase(this.ConnString);
            }
        }

        /// <summary>
        /// Composes the connection string for the recorded kind, then builds a matching back end
        /// from it. On the Access path only dbName is read, as the file path. The server, trusted
        /// flag and credentials are used only on the SQL Server path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initConnectionString(String sqlServer, String dbName, String trusted, String ini_uname, String ini_pwd)
        {
            if (type == (int)PARAM.SQLServer)
            {
                setConnectionStringSQL(sqlServer, dbName, trusted, ini_uname, ini_pwd);
                // Built even when setConnectionStringSQL left ConnString unchanged, as with an
                // empty dbName. In that case the new back end receives the earlier string, which
                // is empty if nothing set it before.
                Database = new SQLDataBase(this.ConnString);
            }
            else
            {
                setConnectionStringAccess(dbName);
                // Built even when setConnectionStringAccess could not create the file or its
                // tables. In that case the back end gets whatever ConnString held before this
                // call.
                Database = new AccessDataBase(this.ConnString);
            }
        }

        /// <summary>
        /// Forms a connection string for SQL Server, or leaves ConnString unchanged when dbName is
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setConnectionStringSQL(String server, String dbName, String trusted, String ini_uname, String ini_pwd)
        {
            // An empty dbName skips both forms and keeps the current ConnString. A null dbName, or
            // a null trusted on the next check, throws NullReferenceException at the Equals call.
            if (!dbName.Equals(""))
            {
                // Only the exact, case-sensitive string "true" selects integrated security. Values
                // such as "True" or "yes" fall through to the user id and password form.
                if (trusted.Equals("true"))
                {
                    // Example: server srv1 with dbName ems gives server=srv1;integrated
                    // security=true;database=ems, and the username and password are not used.
                    this.ConnString = String.Format("server={0};integrated security=true;database={1}", server, dbName);
                }
                else
                {
                    // Example: server srv1, user u1, password p1 and dbName ems give
                    // server=srv1;user id=u1;password=p1;database=ems.
                    this.ConnString = String.Format("server={0};user id={1};password={2};database={3}", server, ini_uname, ini_pwd, dbName);
                }
            }
        }
        /// <summary>
        /// The params array is passed on as the same array, so the back end receives exactly the
        /// values the caller listed, in order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLForTest(params object[] parameterValues)
        {
            return Database.getSQLForTest(parameterValues);
        }
        /// <summary>
        /// Creates the Access file when it is missing and fills it with tables before accepting it.
        /// The connection string comes from the Properties.Resources.constr format template, with
        /// dbName as its first format argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setConnectionStringAccess(String dbName)
        {
            bool temp;
            String connStr;
            AccessDataBase accdb;

            // An existing file is used as it stands. createTables runs only for a file created by
            // this call.
            if (!File.Exists(dbName))
            {
                // If creation fails, or createTables below returns false, ConnString keeps its
                // previous value and initConnectionString builds the back end from that.
                temp = AccessDataBase.createAccessDatabaseFile(dbName);

                if (temp == true)
                {
                    connStr = String.Format(Properties.Resources.constr, dbName);
                    // A temporary back end on the new file, used only to create the tables. It is
                    // not stored; initConnectionString builds the instance that is kept.
                    accdb = new AccessDataBase(connStr);
                    if (accdb.createTables())
                    {
                        this.ConnString = connStr;
                    }
                }
            }
            else
            {
                this.ConnString = String.Format(Properties.Resources.constr, dbName);
            }

        }
        /// <summary>
        /// Reading returns the stored string. Assigning replaces it without rebuilding Database, so
        /// an existing back end keeps the string it was built with.
        /// </summary>
        public String ConnectionString
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ConnString; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.ConnString = value; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Count()
        {
            return Database.Count();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initUsers(String sqlselect)
        {
            Database.initUsers(sqlselect);
        }

        /// <summary>
        /// Two-argument form. It forwards changeformat as false, so it behaves like the
        /// three-argument overload called with false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLbyTestDate(DateTime dt_from, DateTime dt_to)
        {
            return Database.getSQLbyTestDate(dt_from, dt_to, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLbyTestDate(DateTime dt_from, DateTime dt_to, bool changeformat)
        {
            return Database.getSQLbyTestDate(dt_from, dt_to, changeformat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isMapTableEmpty()
        {
            return Database.isMapTableEmpty();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLbyEffectiveDate(DateTime dt_from, DateTime dt_to)
        {
            return Database.getSQLbyEffectiveDate(dt_from, dt_to);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLForSameTestName(Test test)
        {
            return Database.getSQLForSameTestName(test);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLForReportPhys(uint id)
        {
            return Database.getSQLForReportPhys(id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLForNotReported()
        {
            return Database.getSQLForNotReported();
        }
        /// <summary>
        /// orderstr is passed by ref, so whatever the back end assigns replaces the caller's
        /// string. The parameter named type hides the field of the same name; the caller's value is
        /// forwarded, not the back-end kind.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOrder(ref String orderstr, Patient pat, int type)
        {
            Database.getOrder(ref orderstr, pat, type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLbyBirthDate(DateTime dt_from, DateTime dt_to)
        {
            return Database.getSQLbyBirthDate(dt_from, dt_to);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initTests(String sqlselect, String column, String strobject)
        {
            Database.initTests(sqlselect, column, strobject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool sendPDFReportMessage(string fName, Test t, string strMeas, string strMeasNames, string DeviceString)
        {
            return Database.sendPDFReportMessage(fName, t, strMeas, strMeasNames, DeviceString);
        }
        /// <summary>
        /// errorMessage is passed by ref so the back end can return text alongside the bool result.
        /// The caller's variable may be overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool sendPatientDetailsMessage(Patient pat, String message_control_id, ref String errorMessage)
        {
            return Database.sendPatientDetailsMessage(pat, message_control_id, ref errorMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchTableFields(String tableName)
        {
            Database.searchTableFields(tableName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertMappingObject(Map_External mobj)
        {
            return Database.insertMappingObject(mobj);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initOrders()
        {
            Database.initOrders();
        }

        /// <summary>
        /// Forwards to Database.searchTestsHistory, not Database.searchTests. searchTestsByDate is
        /// the wrapper that reaches searchTests.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchTests(String sqlselect)
        {
            Database.searchTestsHistory(sqlselect);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deleteWorkList(Test t)
        {
            return Database.deleteWorkList(t);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchTestsOld()
        {
            return Database.searchTestsOld();
        }
        /// <summary>
        /// Forwards to Database.searchTests, the method whose name matches the searchTests wrapper
        /// above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchTestsByDate(String sqlselect)
        {


            Database.searchTests(sqlselect);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchPatients(String sqlselect)
        {
            return Database.searchPatients(sqlselect);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchPatientsUnic(String sqlselect)
        {
            return Database.searchPatientsUnic(sqlselect);
        }

        /// <summary>
        /// Both arguments are passed by ref and are filled by the back end. The uint id has the
        /// same type that getMessageOrderName, getMessageControlID, getMessageType and
        /// setOutgoingMessageSent take.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOutgoingMessageInQUEUE(ref String messStr, ref uint mess_id)
        {
            Database.getOutgoingMessageInQUEUE(ref messStr, ref mess_id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getMessageOrderName(uint mess_id)
        {
            return Database.getMessageOrderName(mess_id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getMessageControlID(uint mess_id)
        {
            return Database.getMessageControlID(mess_id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getMessageType(uint mess_id)
        {
            return Database.getMessageType(mess_id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool setOutgoingMessageSent(uint mess_id)
        {
            return Database.setOutgoingMessageSent(mess_id);
        }
        /// <summary>
        /// Unlike the other m_ldb members below, this one checks m_ldb first and does nothing when
        /// it is null, leaving the combo box as it was. Database itself must still be set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initComboList(ComboBox combo)
        {
            if (Database.m_ldb != null)
                Database.m_ldb.initComboList(combo);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getTestCount(String sqlselect)
        {
            return Database.getTestCount(sqlselect);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchGroups(String sqlselect)
        {
            return Database.searchGroups(sqlselect);
        }
        /// <summary>
        /// The parameter named type hides the field of the same name. The caller's int is forwarded
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchModels(int type)
        {
            Database.searchModels(type);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String makeSQLStringForTypes(String typeStr, String sqlstr)
        {
            return Database.makeSQLStringForTypes(typeStr, sqlstr);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTypeModels(String model)
        {
            Database.getTypeModels(model);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteOrder(String orderName)
        {
            Database.deleteOrder(orderName);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int searchHL7Patients(String sqlselect, bool restrictflag)
        {
            return Database.searchHL7Patients(sqlselect, restrictflag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool alterTestsTable()
        {
            return Database.alterTestsTable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool checkIfAddTables()
        {
            return Database.checkIfAddTables();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchHL7Wards()
        {
            return Database.searchHL7Wards();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchOrders(Test t)
        {
            return Database.searchOrders(t);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchUsers(String sqlselect, String column)
        {
            Database.searchUsers(sqlselect, column);
        }
        /// <summary>
        /// t is passed by ref, so the back end may replace the caller's Test reference itself, not
        /// only change its fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deleteNBPNGOrder(ref Test t)
        {
            Database.deleteNBPNGOrder(ref t);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchPatientABPM(String id, String fn, String ln)
        {

            Database.searchPatientABPM(id, fn, ln);

        }
        /// <summary>
        /// pat is passed by ref and may be replaced by the back end. The short status code comes
        /// back unchanged from Database.getPatientDetailsMessage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public short getPatientDetailsMessage(ref Patient pat, String message_control_id)
        {
            return Database.getPatientDetailsMessage(ref pat, message_control_id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchLists(String sqlselect, String table, String column)
        {
            Database.searchLists(sqlselect, table, column);
        }
        /// <summary>
        /// Arrays are reference types, so the back end works on the caller's own jagged array; no
        /// copy is made here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool initWorklist(String[][] Message)
        {
            return Database.initWorklist(Message);
        }
        /// <summary>
        /// The arrays and both ints are forwarded in the same order. Any changes the back end makes
        /// to the arrays are visible to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool initMessageArraylist(String[][] Message, String[] segNames, String[] segNamesOut, int segmentNum, int messID)
        {
            return Database.initMessageArraylist(Message, segNames, segNamesOut, segmentNum, messID);



        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchDBs()
        {
            Database.searchDBs();
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchBackups()
        {
            return Database.searchBackups();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initProperties(int param, String sqlstr, bool distinct)
        {
            Database.initProperties(param, sqlstr, distinct);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateProperty(Property p)
        {
            return Database.updateProperty(p);
        }

        /// <summary>
        /// A public GetEnumerator lets foreach run over a DataBaseClass directly, yielding each
        /// element of m_ldb.m_List as object. As an iterator, its body does nothing until the first
        /// MoveNext call. It then re-reads Database.m_ldb and the list Count on every step, so it
        /// follows the list as it stands at each step rather than a snapshot, and m_ldb must be
        /// non-null by then.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Database.m_ldb.m_List.Count; i++)
            {
                yield return Database.m_ldb.m_List[i];
            }
        }

        /// <summary>
        /// Like getDataViewObject and find, this reaches m_ldb with no null check, unlike
        /// initComboList, so m_ldb must already be set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataTable getDataTable()
        {
            return Database.m_ldb.getDataTable();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DataView getDataViewObject()
        {
            return Database.m_ldb.getDataViewObject();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool find(String str)
        {
            return Database.m_ldb.find(str);
        }

        /// <summary>
        /// The Patient object is handed over as is; success is reported only through the back end's
        /// bool result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertPat(Patient pat)
        {
            return Database.insertPat(pat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isPatExist(Patient pat, int param)
        {
            return Database.isPatExist(pat, param);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updatePat(Patient pat)
        {
            return Database.updatePat(pat);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deletePat(Patient pat)
        {
            return Database.deletePat(pat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isTestExist(Test test, String sql)
        {
            return Database.isTestExist(test, "");
        }

        /// <summary>
        /// Returns the back end's int result unchanged, as updateTest below does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int insertTest(Test test)
        {
            return Database.insertTest(test);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int updateTest(Test test)
        {
            return Database.updateTest(test);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deleteTest(Test test)
        {
            return Database.deleteTest(test);
        }


        //USERS
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertUser(User user)
        {
            // Forwards the User object unchanged; the bool result comes straight from the back
            // end, as for the other user members.
            return Database.insertUser(user);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isUserExist(User user)
        {
            return Database.isUserExist(user);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateUser(User user)
        {
            return Database.updateUser(user);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deleteUser(User user)
        {
            return Database.deleteUser(user);
        }


        //GROUPS
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isGroupExist(Group group)
        {
            // The group members forward the Group object unchanged and return the back end's bool.
            return Database.isGroupExist(group);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateGroup(Group group)
        {
            return Database.updateGroup(group);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertGroup(Group group)
        {
            return Database.insertGroup(group);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deleteGroup(Group group)
        {
            return Database.deleteGroup(group);
        }

        //PROPERTIES
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isPropertyExist(Property pr, int param)
        {
            // The int param travels with each property call unchanged. Its meaning is decided by
            // the back end.
            return Database.isPropertyExist(pr, param);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateProperty(Property pr, int param)
        {
            return Database.updateProperty(pr, param);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertProperty(Property pr, int param)
        {
            return Database.insertProperty(pr, param);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deleteProperty(Property pr, int param)
        {
            return Database.deleteProperty(pr, param);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertUploads(uint TID, String fileName, DateTime upldate, uint fsize)
        {

            return Database.insertUploads(TID, fileName, upldate, fsize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateTestsUploadStatus(int TID, int status)
        {
            return Database.updateTestsUploadStatus(TID, status);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateTestsUploads(int TID, int upStatus)
        {
            return Database.updateTestsUploads(TID, upStatus);
        }

        /// <summary>
        /// All five values go straight through in the same order, with messageID last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateMessageParameters(String sendingAppl, String sendingFacility, String receivingAppl, String receivingFacility, uint messageID)
        {
            Database.updateMessageParameters(sendingAppl, sendingFacility, receivingAppl, receivingFacility, messageID);
        }


        //Worklist
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isWLObjectExist(WorkListObject wlob, String sql)
        {
            return Database.isWLObjectExist(wlob, sql);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getKeyValue(String tableName, String Key, String Default, uint uid)
        {
            return Database.getKeyValue(tableName, Key, Default, uid);
        }
        /// <summary>
        /// The string and int overloads forward to matching back-end overloads. The compiler picks
        /// one from the argument type, so passing 5 reaches the int version and "5" the string
        /// version.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveKeyValue(String tableName, String Key, String Default, uint uid)
        {
            Database.saveKeyValue(tableName, Key, Default, uid);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveKeyValue(String tableName, String Key, int setting, uint uid)
        {
            Database.saveKeyValue(tableName, Key, setting, uid);
        }
        /// <summary>
        /// Two-argument form. It forwards flag_and as false, so it behaves like the three-argument
        /// overload called with false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLByPatient(Patient pat, bool flag_exact)
        {
            return Database.getSQLByPatient(pat, flag_exact, false);
        }

        /// <summary>
        /// Calls the back end's own one-argument overload rather than the three-argument form, so
        /// its result is whatever that overload produces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLByPatient(Patient pat)
        {
            return Database.getSQLByPatient(pat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLByPatient(Patient pat, bool flag_exact, bool flag_and)
        {
            return Database.getSQLByPatient(pat, flag_exact, flag_and);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool searchRequestList()
        {

            return Database.searchRequestList();

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String getSQLForWorkList(WorkListObject wobj, String sql)
        {
            return Database.getSQLForWorkList(wobj, sql);
        }



        /// <summary>
        /// Returns nothing, so any loaded data stays in back-end state and is not handed to the
        /// caller. The same holds for the parameterless get members that follow.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initSites()
        {
            Database.initSites();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAllocations()
        {

            Database.getAllocations();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getMaskings()
        {
            Database.getMaskings();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getClassifications()
        {
            Database.getClassifications();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPurposes()
        {
            Database.getPurposes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getProtocolTypes()
        {
            Database.getProtocolTypes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getStudyPhases()
        {
            Database.getStudyPhases();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getStatuses()
        {
            Database.getStatuses();
        }

        /// <summary>
        /// The string is forwarded unchanged; the back end decides how it narrows the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getFacilities(String str)
        {
            Database.getFacilities(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getInvestigators()
        {
            Database.getInvestigators();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSponsors()
        {
            Database.getSponsors();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertQuestionnaire(ObjectDB obj, int St_ID)
        {
            return Database.insertQuestionnaire(obj, St_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertOptionalValue(ObjectDB obj, int param)
        {
            return Database.insertOptionalValue(obj, param);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertStudy(Study studyobj)
        {
            return Database.insertStudy(studyobj);

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertPrerequisites(ObjectDB obj, int St_ID)
        {
            return Database.insertPrerequisites(obj, St_ID);
        }

        /// <summary>
        /// The params array is passed on as the same array, as in the other params-based search,
        /// get and setup members further down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchStudies(params object[] parameterValues)
        {
            Database.searchStudies(parameterValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertPlanTest(PlanTest obj_p, int St_ID)
        {
            return Database.insertPlanTest(obj_p, St_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertStudySite(ObjectDB obj, int St_ID)
        {
            return Database.insertStudySite(obj, St_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPlanTests(int ST_ID)
        {
            Database.getPlanTests(ST_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getQuestionnaire(int ST_ID)
        {
            Database.getQuestionnaire(ST_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPrerequisites(int ST_ID)
        {
            Database.getPrerequisites(ST_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSites_Subjects(int ST_ID, String SiteName)
        {
            Database.getSites_Subjects(ST_ID, SiteName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getRelatedInfo()
        {
            Database.getRelatedInfo();
        }

        /// <summary>
        /// obj is passed by ref, so the back end may assign a different ObjectDB to the caller's
        /// variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPropertyOptionID(int param, ref ObjectDB obj)
        {
            Database.getPropertyOptionID(param, ref obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOptional_Values(int class_ID, int question_ID)
        {
            Database.getOptional_Values(class_ID, question_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertFields(ObjectDB obj, int St_ID)
        {
            return Database.insertFields(obj, St_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getFields_Objects(int ST_ID)
        {
            Database.getFields_Objects(ST_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool deleteStudySitesSubjects(uint St_ID)
        {
            return Database.deleteStudySitesSubjects(St_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOptionalTypes()
        {
            Database.getOptionalTypes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchStudiesBySite(params object[] parameterValues)
        {
            Database.searchStudiesBySite(parameterValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchForSubjects(params object[] parameterValues)
        {
            Database.searchForSubjects(parameterValues);
        }

        /// <summary>
        /// Unlike most insert wrappers, this returns an int, forwarded from the back end unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int insertSubject(Site_Subject obj, int St_ID, int Site_ID)
        {
            return Database.insertSubject(obj, St_ID, Site_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getRace_Kinds(String race)
        {
            Database.getRace_Kinds(race);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getAttachments(params object[] parameterValues)
        {
            Database.getAttachments(parameterValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getRemarks(params object[] parameterValues)
        {
            Database.getRemarks(parameterValues);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getTest_Types()
        {
            Database.getTest_Types();
        }

        /// <summary>
        /// The study, site and subject ids are forwarded in that order, as in the attachment,
        /// answer and status members below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertStudySiteRemarks(ObjectDB obj, int St_ID, int SiteID, int SubjectID)
        {
            return Database.insertStudySiteRemarks(obj, St_ID, SiteID, SubjectID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertStudySiteAttachments(ObjectDB obj, int St_ID, int SiteID, int SubjectID)
        {
            return Database.insertStudySiteAttachments(obj, St_ID, SiteID, SubjectID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOptionalValues()
        {
            Database.getOptionalValues();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getOptionalValuesbyQuestion(int QID)
        {
            Database.getOptionalValuesbyQuestion(QID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertPlanTestAnswers(PlanTest obj_p, int St_ID, int SiteID, int SubjectID)
        {
            return Database.insertPlanTestAnswers(obj_p, St_ID, SiteID, SubjectID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPlanTestsAnswers(int ST_ID, int sub_ID)
        {
            Database.getPlanTestsAnswers(ST_ID, sub_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertQuestAnswers(Property obj, int St_ID, int SiteID, int SubjectID)
        {
            return Database.insertQuestAnswers(obj, St_ID, SiteID, SubjectID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getQuestionnaireBySubject(int ST_ID, int sub_ID)
        {
            Database.getQuestionnaireBySubject(ST_ID, sub_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPrerequisitesBySubject(int ST_ID, int sub_ID)
        {
            Database.getPrerequisitesBySubject(ST_ID, sub_ID);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertPrereqAnswers(Property obj, int St_ID, int SiteID, int SubjectID)
        {
            return Database.insertPrereqAnswers(obj, St_ID, SiteID, SubjectID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSites_Subjects_ByStudy_AndSite(int ST_ID, int SiteID, String subject_id)
        {
            Database.getSites_Subjects_ByStudy_AndSite(ST_ID, SiteID, subject_id);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateUploadParameters(PlanTest obj_p)
        {
            Database.updateUploadParameters(obj_p);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateSubjects_Status(int St_ID, int SiteID, int SubjectID)
        {
            Database.updateSubjects_Status(St_ID, SiteID, SubjectID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getSiteName()
        {
            Database.getSiteName();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void deletePlanTestsAnswers(int ST_ID, int Site_ID, int sub_ID)
        {
            Database.deletePlanTestsAnswers(ST_ID, Site_ID, sub_ID);
        }
        /// <summary>
        /// The GUID is passed as a plain string with no format check here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getPlanTestsAnswersByGUID(string GUID)
        {
            Database.getPlanTestsAnswersByGUID(GUID);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getFilesForUpload()
        {
            Database.getFilesForUpload();
        }

        /// <summary>
        /// Diary insert and update both forward the DiaryObject unchanged and return the back end's
        /// bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertDiary(DiaryObject diary)
        {
            return Database.insertDiary(diary);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateDiary(DiaryObject diary)
        {
            return Database.updateDiary(diary);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchDiaryObjects(params object[] parameterValues)
        {
            Database.searchDiaryObjects(parameterValues);
        }

        /// <summary>
        /// Setup-field insert and update take their values as a params array, which is forwarded as
        /// the same array with no checks here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool insertSetupFields(params object[] parameterValues)
        {
            return Database.insertSetupFields(parameterValues);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool updateSetupFields(params object[] parameterValues)
        {
            return Database.updateSetupFields(parameterValues);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void searchSetupFields(params object[] parameterValues)
        {
            Database.searchSetupFields(parameterValues);
        }

    }
}
