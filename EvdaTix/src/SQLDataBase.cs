/*
 * Implements the DataBase operations for SQL Server by overriding its members. initParamValues
 * stages a statement text and its arguments in cmdText and cmdParameters, and execute,
 * executeQuery and getDataSet then run that text. When cmdText is empty they run the inherited
 * SQLString with no parameters instead. List methods build a ListsObjectDB into the shared m_ldb
 * and hand it to PopulateListView, and the getSQLby* methods return SQL fragments as strings. The
 * entity methods pass ConnectionString, the text from an SQLget* helper and the field values to
 * the entity's own executeReq, isExist or executeQuery. cmdText starts as null, so initParamValues
 * must run before the three executing methods.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.CompilerServices;

namespace EvdaTix
{
    public partial class SQLDataBase : DataBase
    {
        /// <summary>
        /// Statement text taken from the first argument of initParamValues. An empty string selects
        /// the SQLString fallback, and null (before any init) makes the executing methods fail
        /// inside their try blocks.
        /// </summary>
        private string cmdText;
        /// <summary>
        /// Arguments that follow the statement text, kept in call order; empty when only the text
        /// was given.
        /// </summary>
        private object[] cmdParameters;

        /// <summary>
        /// Splits its arguments into text and parameters: initParamValues("q", 5, "x") sets cmdText
        /// to "q" and cmdParameters to {5, "x"}. With no arguments both fields keep their previous
        /// values. A null first argument throws from ToString and is rethrown.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void initParamValues(params Object[] parameterValues)
        {
            try
            {
                if (0 < parameterValues.Length)
                {
                    int i = 0;
                    cmdText = parameterValues[0].ToString();
                    // Reset first so that a text-only call does not keep the arguments of the
                    // previous call.
                    cmdParameters = new object[0];
                    if (1 < parameterValues.Length)
                    {
                        cmdParameters = new object[parameterValues.Length - 1];
                        for (i = 1; i < parameterValues.Length; ++i)
                        {
                            cmdParameters[i - 1] = parameterValues[i];
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        /// <summary>
        /// Runs the staged statement as a scalar and reports success when the value, converted to
        /// int, is zero or more. DBNull counts as 0 and gives true, a scalar of -1 gives false, and
        /// any exception (including a null cmdText or a non-numeric value) gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool execute()
        {
            int ret = 0;
            object o = null;
            try
            {
                // A non-empty cmdText wins; otherwise SQLString runs as plain text with an empty
                // SqlParameter array.
                if (!cmdText.Equals("")) o = DBTask.ExecuteScalar(ConnectionString, cmdText, cmdParameters);
                else o = DBTask.ExecuteScalar(ConnectionString, CommandType.Text, SQLString, new SqlParameter[0]);
                if (!(o is DBNull))
                { ret = Convert.ToInt32(o); }
                else
                { ret = 0; }
            }
            catch (Exception exc)
            {
                return false;
            }
            if (0 <= ret) return true;
            else return false;
        }
        /// <summary>
        /// Same dispatch as execute with the test inverted, but the scalar is turned into a count
        /// by getRows. A count of zero or below, DBNull and any exception all return 0, so callers
        /// cannot tell a failure from an empty result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int executeQuery()
        {
            int rowsAffected = 0;
            object o = null;
            try
            {
                if (cmdText.Equals("")) o = DBTask.ExecuteScalar(ConnectionString, CommandType.Text, SQLString, new SqlParameter[0]);
                else o = DBTask.ExecuteScalar(ConnectionString, cmdText, cmdParameters);
                if (!(o is DBNull))
                { rowsAffected = getRows(o); }
                else
                { rowsAffected = 0; }
            }
            catch (Exception exc)
            {
                return 0;
            }

            // Negative counts are clamped to 0; for example, -1 from getRows yields 0.
            if (0 < rowsAffected) return rowsAffected;
            return 0;
        }
        /// <summary>
        /// Does no work and always reports success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool alterTestsTable()
        {
            return true;
        }

        /// <summary>
        /// Does no work and always reports success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool checkIfAddTables()
        {
            return true;
        }

        /// <summary>
        /// Fills a DataSet for the given table name from cmdText and cmdParameters, or from
        /// SQLString when cmdText is empty. Exceptions propagate to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DataSet getDataSet(String table)
        {
            DataSet ds = null;
            try
            {
                if (!cmdText.Equals(""))
                    ds = DBTask.ExecuteDataset(ConnectionString, cmdText, table, cmdParameters);
                else
                    ds = DBTask.ExecuteDataset(ConnectionString, CommandType.Text, table, SQLString, new SqlParameter[0]);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return ds;
        }
        /// <summary>
        /// Stages a Patient statement fragment with PID as the first argument, then loads it
        /// through getDataSet. It overwrites cmdText and cmdParameters, so later execute or
        /// executeQuery calls run this same statement. Any failure returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DataSet getDataSetPat(String table, uint PID)
        {

            try
            {
                // The text holds two ? placeholders, and the values that follow are passed on in
                // this order as cmdParameters.
                initParamValues("FROM Patient WHERE ProtocolID = ? AND LastName LIKE ? ", PID, 0, 0, 0, "", "", "");
                return getDataSet(table);
            }
            catch (Exception exc)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds a SELECT of one column that leaves out users whose Blind is 0, 3 or 7.
        /// Placeholder {0} appears twice, so column "Name" gives both "SELECT Name" and "ORDER BY
        /// Name".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string getUsersSQL(string column)
        {
            try
            {
                return string.Format("SELECT {0} FROM Users WHERE Blind <> 0 AND Blind <> 3 AND Blind <> 7 ORDER BY {0}", column);
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Loads the whole LOG table, newest Date first, and returns whether PopulateListView
        /// succeeded. The query text is also kept in m_sqlstr. Exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool searchBackups()
        {
            try
            {
                m_sqlstr = "SELECT * FROM [LOG] ORDER BY [Date] DESC";
                // The empty strings and "*" fill the fourth to sixth ListsObjectDB arguments;
                // their roles are defined there.
                m_ldb = new ListsObjectDB(ConnectionString, "log", m_sqlstr, "", "*", "");
                return PopulateListView(m_ldb);
            }
            catch (Exception exc)
            {
                return false;
            }
        }
        /// <summary>
        /// Replaces m_ldb with a Users list built from the caller's select and shows it. The
        /// PopulateListView result is ignored and exceptions are rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void initUsers(string sqlselect)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, "Users", sqlselect, "SELECT Name FROM Users", "", "*");
                PopulateListView(m_ldb);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        /// <summary>
        /// Returns a WHERE/ORDER BY fragment for a test-date range. By default dates are day-first
        /// 24-hour and CONVERT uses style 120. With changeformat they are month-first 12-hour with
        /// AM/PM and style 121, so 14:30 is written "02:30 PM" instead of "14:30".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string getSQLbyTestDate(DateTime dt_from, DateTime dt_to, bool changeformat)
        {
            string sqlstr = "";
            string format = "dd/MM/yyyy HH:mm";
            int style = 120;
            if (changeformat)
            {
                format = "MM/dd/yyyy HH:mm tt";
                style = 121;
            }
            try
            {
                // Only TestEndDateTime goes through CONVERT with the chosen style; TestDate is
                // compared directly against the formatted text. Both bounds are inclusive.
                sqlstr = string.Format("WHERE TestDate >= '{0}' AND CONVERT( DATETIME, TestEndDateTime, {1} ) <= '{2}' ORDER BY TestDate", dt_from.ToString(format), style, dt_to.ToString(format));
            }
            catch
            {
            }
            return sqlstr;
        }
        /// <summary>
        /// Returns a complete SELECT over Protocol whose RoundTime lies between the two day-first
        /// formatted bounds, inclusive, ordered by RoundTime. On a formatting exception it returns
        /// "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string getSQLbyEffectiveDate(DateTime dt_from, DateTime dt_to)
        {
            string sqlstr = "";
            string dateFormat = "dd/MM/yyyy HH:mm";
            try
            {
                sqlstr = string.Format("SELECT * FROM [Protocol] WHERE '{0}' <= [Protocol].[RoundTime] AND [Protocol].[RoundTime] <= '{1}' ORDER BY [Protocol].[RoundTime]", dt_from.ToString(dateFormat), dt_to.ToString(dateFormat));
            }
            catch
            {
            }
            return sqlstr;
        }
        /// <summary>
        /// Returns a BirthDate range fragment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string getSQLbyBirthDate(DateTime dt_from, DateTime dt_to)
        {
            string sqlstr = "";
            try
            {
                // The literal "00:00:00.000" in the format drops the time of both arguments, so
                // each bound becomes midnight of its day.
                sqlstr = string.Format("WHERE BirthDate >= '{0}' AND BirthDate <= '{1}' ORDER BY BirthDate", dt_from.ToString("yyyy-MM-dd 00:00:00.000"), dt_to.ToString("yyyy-MM-dd 00:00:00.000"));
            }
            catch
            {
            }
            return sqlstr;
        }
        /// <summary>
        /// Builds a protocol list from the caller's select, newest TestDate first. The column is
        /// also stored in m_otherparam before the list is shown, and exceptions are rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void initTests(string sqlselect, string column, string strobject)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, "protocol", sqlselect, "ORDER BY TestDate DESC", column, strobject);
                m_ldb.m_otherparam = column;
                PopulateListView(m_ldb);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        /// <summary>
        /// Returns a fixed fragment selecting tests with a ReportDate after the cutoff in the
        /// literal and no ReportfileName, newest first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string getSQLForNotReported()
        {
            string sqlstr = "";
            sqlstr = "WHERE ReportDate > '2000-01-01 00:00' AND ReportfileName IS NULL ORDER BY TestDate DESC";
            return sqlstr;
        }

        /// <summary>
        /// Shows protocol rows for the caller's select, newest TestDate first. Exceptions are
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchTests(string sqlselect)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, "protocol", sqlselect, "ORDER BY TestDate DESC", "", "*");
                PopulateListView(m_ldb);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        /// <summary>
        /// Does no work and always reports success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool searchTestsOld()
        {
            return true;
        }

        /// <summary>
        /// Builds the same protocol list as searchTests.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void searchTestsHistory(string sqlselect)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, "protocol", sqlselect, "ORDER BY TestDate DESC", "", "*");
                PopulateListView(m_ldb);
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Lists patients with ProtocolID, FirstName and LastName, sorted by last then first name.
        /// Returns the PopulateListView result, or false on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool searchPatients(string sqlselect)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, "patient", sqlselect, "ORDER BY LastName, FirstName", "", "ProtocolID, FirstName, LastName ");

                return PopulateListView(m_ldb);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Counts protocol rows for the select through a fresh m_ldb. On an exception it returns
        /// -1, which keeps a failure apart from a real count of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int getTestCount(string sqlselect)
        {
            try
            {
                m_ldb = new ListsObjectDB(ConnectionString, "protocol", sqlselect, "ORDER BY TestDate DESC", "", "");
                return m_ldb.getCount();
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Checks for an existing patient using SQLgetPat. The patient's m_GroupID is passed only
        /// when param is 0; otherwise the group argument is 0. param itself is also forwarded.
        /// Exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isPatExist(Patient pat, int param) 
        {
            bool ret = false;
            uint prg_id = 0;      
            try
            {
                if (param == 0)
                {
                    prg_id = pat.m_GroupID;
                }
                // Name and MRN text goes through antiGeresh before binding.
                ret = pat.isExist(ConnectionString, "", SQLgetPat(), pat.ID, prg_id, 0, param, DataBase.antiGeresh(pat.FirstName), DataBase.antiGeresh(pat.LastName), DataBase.antiGeresh(pat.MRNNumber));
                return ret;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts a patient with SQLgetInsPat. The value order must match that statement's
        /// placeholders, and MRNNumber is passed twice, third and last. Exceptions are rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertPat(Patient pat)
        {
            try
            {
                return pat.executeReq(ConnectionString, "", SQLgetInsPat(), 
                    DataBase.antiGeresh(pat.FirstName), DataBase.antiGeresh(pat.LastName), DataBase.antiGeresh(pat.MRNNumber), pat.BirthDate, pat.Sex, pat.Weight, pat.Education, 
                    pat.Group, pat.Phone1, pat.Phone2, pat.Fax, pat.EMail, DataBase.antiGeresh(pat.Address), DataBase.antiGeresh(pat.City), DataBase.antiGeresh(pat.Other), 
                    DataBase.antiGeresh(pat.Indications), DataBase.antiGeresh(pat.MRNNumber));
            }
            catch (Exception exc)
            {
                throw exc;
            }
            
        }
        /// <summary>
        /// Same value sequence as insertPat but with pat.ID first, matching SQLgetUpdPat.
        /// Exceptions are rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool updatePat(Patient pat)
        {
            try
            {
                return pat.executeReq(ConnectionString, "", SQLgetUpdPat(), 
                    pat.ID, DataBase.antiGeresh(pat.FirstName), DataBase.antiGeresh(pat.LastName), DataBase.antiGeresh(pat.MRNNumber), pat.BirthDate, pat.Sex, pat.Weight, pat.Education, 
                    pat.Group, pat.Phone1, pat.Phone2, pat.Fax, pat.EMail, DataBase.antiGeresh(pat.Address), DataBase.antiGeresh(pat.City), DataBase.antiGeresh(pat.Other), 
                    DataBase.antiGeresh(pat.Indications), DataBase.antiGeresh(pat.MRNNumber));
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

        /// <summary>
        /// Deletes by pat.ID alone and returns false on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool deletePat(Patient pat)
        {
            try
            {
                return pat.executeReq(ConnectionString, "", SQLgetDelPat(), pat.ID);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Resolves four names to property IDs before inserting the test. The kinds are 0 for
        /// Physician, 1 for ReportPhysician, 2 for RefPhysician and 4 for Category. Return codes
        /// are ignored, so an unresolved or empty name leaves its ID at 0. The test.executeQuery
        /// result is returned, or 0 on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int insertTest(Test test)
        {
            uint lid = 0;
            uint refph = 0;
            uint repph = 0;
            uint kind = 0;
            try
            {
                setPropIDByName(0, test.Physician, ref lid); //получили ID Лечащего врача по имени
                setPropIDByName(1, test.ReportPhysician, ref repph);
                setPropIDByName(2, test.RefPhysician, ref refph); //Ответственный физиолог
                setPropIDByName(4, test.Category, ref kind);
                // Values bind by position to the SQLgetInsTest placeholders, so adding or
                // reordering one needs the same change in that text.
                return test.executeQuery(ConnectionString, "", SQLgetInsTest(),
                    test.PatientProp.ID, test.TestDateTime, DataBase.antiGeresh(test.Indications), test.Bradycardia, test.Pause, test.Obliteration,
                    test.Type, test.Minute, DataBase.antiGeresh(test.ExportDate), DataBase.antiGeresh(test.PrintDate), lid, DataBase.antiGeresh(test.Physician), refph, DataBase.antiGeresh(test.ReportPhysician),
                    repph, kind, test.ReportDate, test.BloodPressure, test.Sex, test.Requests, test.Arterial,
                    test.Mitral, test.Aortal, test.Effects, test.Order, test.CustomerID,
                    test.PDFReportName, test.DataArchivefileName, test.Tachycardia, test.Aritmiya, test.Cardiogramma, DataBase.antiGeresh(test.AnalysisCenter),
                    DataBase.antiGeresh(test.PICState), DataBase.antiGeresh(test.Indications), DataBase.antiGeresh(test.Medications));
            }
            catch (Exception exc)
            {
                return 0;
            }
        }
        /// <summary>
        /// Accepts its arguments, does no work and always reports success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertUploads(uint TID, string fileName, DateTime upldate, uint fsize)
        {
            return true;
        }
        /// <summary>
        /// Accepts its arguments, does no work and always reports success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool updateTestsUploads(int TID, int upStatus)
        {
            return true;
        }
        /// <summary>
        /// Finds or creates a Property of kind PID named strname and writes its ID to id. An empty
        /// name returns 0 and leaves id unchanged. Returns 1 when the lookup still fails after the
        /// addProff retry, or on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private short setPropIDByName(short PID, string strname, ref uint id)
        {
            try
            {
                Property prop = new Property(strname, PID);
                if (!strname.Equals(""))
                {
                    // A missing property is inserted before executeReq runs, so executeReq
                    // normally finds it and fills prop.ID.
                    if (!prop.isExist(ConnectionString))
                        prop.insert(ConnectionString);
                    if (!prop.executeReq(ConnectionString))
                    {
                        // Name is cleared before addProff so that the retry uses whatever name
                        // addProff sets.
                        prop.Name = "";
                        addProff(prop, strname);
                        if (!prop.executeReq(ConnectionString))
                            return 1;
                        strname = prop.Name;
                    }
                    id = prop.ID;
                    return 0;
                }
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Like insertTest, but only kinds 1, 2 and 4 are resolved; Physician is passed as text
        /// only. The values must keep the SQLgetUpdTest placeholder order, which repeats some
        /// fields. Any exception returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int updateTest(Test test)
        {
            uint refid = 0;
            uint repid = 0;
            uint kind = 0;
            try
            {
                setPropIDByName(1, test.ReportPhysician, ref repid);
                setPropIDByName(2, test.RefPhysician, ref refid); //Ответственный физиолог
                setPropIDByName(4, test.Category, ref kind);
                return test.executeQuery(ConnectionString, "", SQLgetUpdTest(), test.ID, test.TestDateTime, DataBase.antiGeresh(test.Indications), test.Bradycardia,
                    test.Pause, test.Obliteration, test.Type, test.Minute, DataBase.antiGeresh(test.ExportDate), DataBase.antiGeresh(test.PrintDate), DataBase.antiGeresh(test.AlertDate),
                    DataBase.antiGeresh(test.Physician), test.ReportDate, test.PrintDate, test.ExportDate, test.AlertDate, test.Arterial, test.Mitral, test.Effects,
                    DataBase.antiGeresh(test.Physician), DataBase.antiGeresh(test.Other), refid, repid, kind, test.TestEndDateTime, test.DataArchivefileName, test.Tachycardia, test.Bradycardia,
                    test.Pause, DataBase.antiGeresh(test.Description), DataBase.antiGeresh(test.PICState), DataBase.antiGeresh(test.AnalysisCenter), DataBase.antiGeresh(test.Medications));
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Deletes by test.ID and returns false on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool deleteTest(Test test)
        {
            try
            {
                return test.executeReq(ConnectionString, "", SQLgetDelTest(), test.ID);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts a user with name, login and password passed through antiGeresh, followed by
        /// Blind, MaxTests, MaxPatients, SQLSettings and Kind. Exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertUser(User user)
        {
            try
            {
                return user.executeReq(ConnectionString, "", SQLgetInsUser(), DataBase.antiGeresh(user.Name), DataBase.antiGeresh(user.Login), DataBase.antiGeresh(user.Password), user.Blind,
                    user.MaxTests, user.MaxPatients, user.SQLSettings, user.Kind);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Looks the user up by ID, login, password and MaxTests through SQLgetSelUser; exceptions
        /// give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isUserExist(User user)
        {
            try
            {
                return user.isExist(ConnectionString, "", SQLgetSelUser(), user.ID, DataBase.antiGeresh(user.Login), DataBase.antiGeresh(user.Password), user.MaxTests);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike insertUser, MaxTests comes before Blind here, matching the order SQLgetUpdUser
        /// expects after user.ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool updateUser(User user)
        {
            try
            {
                return user.executeReq(ConnectionString, "", SQLgetUpdUser(), user.ID, DataBase.antiGeresh(user.Name), DataBase.antiGeresh(user.Login), DataBase.antiGeresh(user.Password), user.MaxTests,
                    user.Blind, user.MaxPatients, user.SQLSettings, user.Kind);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes by user.ID and returns false on any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool deleteUser(User user)
        {
            try
            {
                return user.executeReq(ConnectionString, "", SQLgetDelUser(), user.ID);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// With an empty sql, matches a test through SQLgetNTest using patient ID, the patient's
        /// group ID, test ID, date, AlertDate and Minute. Any other sql text is passed to isExist
        /// as is. A null sql or any exception gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isTestExist(Test test, String sql)
        {
            bool result = false;
            try
            {
                if (sql.Equals(""))
                    result = test.isExist(ConnectionString, "", SQLgetNTest(), test.PatientProp.ID, getTheGroupIdFromPatientId(test.PatientProp.ID), 
                                            test.ID, test.TestDateTime, DataBase.antiGeresh(test.AlertDate), test.Minute);
                else
                    result = test.isExist(ConnectionString, sql);
            }
            catch 
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// With an empty sql, uses the statement from SelGroupByString for the item's WLGroup with
        /// patient names, MRN, item name, Active and Note. Active is written as "yyyy-MM-dd
        /// HH:mm:ss". Otherwise sql is used as given, and any exception gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isWLObjectExist(WorkListObject wlob, String sql)
        {
            bool result;
            try
            {
                if (sql.Equals(""))
                    result = wlob.isExist(ConnectionString, "", SelGroupByString(wlob.WLGroup), wlob.Patient.FirstName, wlob.Patient.LastName, wlob.Patient.MRNNumber, wlob.Name, wlob.Active.ToString("yyyy-MM-dd HH:mm:ss"), wlob.Note);
                else
                    result = wlob.isExist(ConnectionString, sql);
            }
            catch 
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Looks the group up by ID and name; exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isGroupExist(Group group)
        {
            try
            {
                return group.isExist(ConnectionString, "", SQLgetSelGroup(), group.ID, group.Name);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Updates the group's Name by ID; exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool updateGroup(Group group)
        {
            try
            {
                return group.executeReq(ConnectionString, "", SQLgetUpdGroup(), group.ID, group.Name);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Inserts a group from its Name only; exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool insertGroup(Group group)
        {
            try
            {
                return group.executeReq(ConnectionString, "", SQLgetInsGroup(), group.Name);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes the group by ID; exceptions give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool deleteGroup(Group group)
        {
            try
            {
                return group.executeReq(ConnectionString, "", SQLgetDelGroup(), group.ID);
            }
            catch
            {
                return false;
            }
        }
    }

}
