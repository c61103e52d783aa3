/*
 * Reads a test, its patient and the acting user from the EMS database named in an uploader
 * settings XML file, and copies their fields into the report's current patient, study and setup
 * objects; it also locates the EMS application through the registry and starts it or brings it to
 * the front. Both loading entry points share static state: the settings are read from disk only on
 * the first call and then cached, DbType is derived again from the SQL_ACCESS setting on each
 * call, and InitDb rebuilds the shared database object with a connection string for SQL Server or
 * Access. The settings must be loaded before InitDb runs, because InitDb reads the server,
 * database name and credentials from them. Failures are written to Trace rather than passed on, so
 * callers see only a fallback date or a false result. Each internal method after the static
 * constructor casts its object arguments and forwards a single call or property access to the
 * database library, the registry, the file system or Process.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Report;
using System.ComponentModel;
using System.Collections;
using System.Printing;
using EvdaTix;
using EMSDB_dll;
using VALLEVEX.IO;
using System.Runtime.CompilerServices;

#pragma warning disable 436
namespace VALLEVEX.Data.Tools
{
    /// <summary>
    /// functions for loading patient data from the EMS database
    /// </summary>
    public static class EMSHelper
    {
        /// <summary>
        /// EMS Module supported Database types.
        /// see the InitDb function for the implementation for these database types.
        /// </summary>
        public enum DBTYPE
        {
            /// <summary>
            /// Member order fixes the numeric values: Access is 0 and SQLServer is 1. InitDb passes
            /// that number to the DataBaseClass constructor, and both loaders map a SQL_ACCESS
            /// setting of 1 to SQLServer and every other number to Access.
            /// </summary>
            Access,
            SQLServer,
        }

        /// <summary>
        /// Shared database object, assigned through InitDb's out parameter, so each InitDb call
        /// replaces it. The loaders read its ConnectionString after InitDb returns.
        /// </summary>
        private static DataBaseClass m_DBClass = null;

        /// <summary>
        /// Inbox folder from the most recently loaded settings file. It starts empty and is set
        /// only by InitializeUploaderSettings.
        /// </summary>
        public static string LocalPath;
        /// <summary>
        /// Cached settings: both loaders read the file only while this is null, so a later call
        /// with a different settingsFile keeps using the first file's values.
        /// </summary>
        private static UploaderSettings m_UploaderSettings = null;
        /// <summary>
        /// Database kind, derived from the SQL_ACCESS setting on every loader call; the static
        /// constructor starts it as SQLServer.
        /// </summary>
        public static DBTYPE DbType;


        /// <summary>
        /// Gets the date and time of the given test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static DateTime TryGetTestDate(String settingsFile, uint TestID, uint UserID)
        {
            // Fallback value returned whenever a check or lookup fails, so callers must compare
            // against it to detect failure; no exception leaves this method.
            DateTime Result = new DateTime(1800, 01, 01);
            try
            {
                if (m_UploaderSettings == null)
                {
                    // A missing or unreadable file surfaces here as FileNotFoundException and ends
                    // in the catch below, which returns the fallback date.
                    m_UploaderSettings = InitializeUploaderSettings(settingsFile);
                }
                // A setting of "1" gives 1 and so SQLServer; "0" or "2" give 0 and so Access. A
                // null or non-numeric value makes int.Parse throw, which the catch below handles.
                int i = ParseDbTypeSetting(m_UploaderSettings.SQL_ACCESS) == 1 ? 1 : 0;
                DbType = ((EMSHelper.DBTYPE)(i));
                // InitDb reads m_UploaderSettings, so it must follow the settings load above. When
                // it fails it logs on its own, and the exception in the else branch adds a second
                // log line.
                if (InitDb(out m_DBClass, DbType))
                {
                    EvdaTix.Test test = new EvdaTix.Test();
                    SetObjectId(test, TestID);
                    User user = new User();
                    SetObjectId(user, UserID);

                    // Checks run in a fixed order: test, then user, then patient. Any failed check
                    // leaves the fallback date, but only the first two throw and log.
                    if (test.isExists((string)GetConnectionString(m_DBClass), ""))
                    {
                        if (user.isExist(m_DBClass.ConnectionString))
                        {
                            // The patient object taken from the test gets its ID from
                            // test.PatientID before the existence check, so the check targets that
                            // patient row.
                            EvdaTix.Patient patient = (EvdaTix.Patient)GetTestPatient(test);
                            patient.ID = test.PatientID;

                            // A missing patient raises no exception, so the fallback date comes
                            // back without any log line.
                            if (PatientExists(patient, m_DBClass.ConnectionString, 0))
                                Result = GetTestDateTime(test);
                        }
                        else
                        {
                            throw new Exception("Selected user is not valid or does not exist.");
                        }
                    }
                    else
                    {
                        throw new Exception("The test selected not exist, or is corrupted.");
                    }
                }
                else
                {
                    throw new Exception("The uploader settings has no valid Database Type");
                }
            }
            catch (Exception e)
            {
                LogMessage("Error while Trying to get data from DB: " + e.Message);
            }
            return Result;
        }


        /// <summary>
        /// Initialize all Program Data objects with the registered fields from the Registration Tool
        /// </summary>
        /// <param name="settingsFile">Ems Uploader settings file</param>
        /// <param name="TestID">current test ID</param>
        /// <param name="UserID">current user ID</param>
        /// <returns>true if successful</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static bool InitializePatientAndEMSData(String settingsFile, uint TestID, uint UserID)
        {
            EvdaTix.Patient patientInfo;

            try
            {
                if (m_UploaderSettings == null)
                    m_UploaderSettings = (UploaderSettings)LoadUploaderSettings(settingsFile);

                int nfoundSQl = 0;
                try
                {
                    // Unlike TryGetTestDate, a parse failure returns false at once instead of
                    // defaulting to Access; any number other than 1 selects Access.
                    nfoundSQl = ParseDbTypeSetting(m_UploaderSettings.SQL_ACCESS);
                } catch {
                    LogMessage("Failed to initialize SQL_ACCESS");
                    return false;
                }
                DbType = nfoundSQl == 1 ? DBTYPE.SQLServer : DBTYPE.Access;

                // InitDb logs its own failures, so the false returned below adds no further
                // message.
                if (InitDb(out m_DBClass, DbType))
                {
                    EvdaTix.Test test = new EvdaTix.Test();
                    SetObjectId(test, TestID);

                    User user = new User();
                    // Assigned directly rather than through SetObjectId; both set the ObjectDB ID.
                    user.ID = UserID;

                    // Both the test and the user must exist; otherwise the method returns false
                    // without logging.
                    if (test.isExists((string)GetConnectionString(m_DBClass), "") && UserExists(user, GetConnectionString(m_DBClass)))
                    {
                        try
                        {
                            // Query selects the patient row whose ID equals the test's PatientID.
                            // The value is a uint, so the inserted text is digits only.
                            ListsObjectDB lstPatient = new ListsObjectDB(m_DBClass.ConnectionString, Variables.TEMP_PATH,
                                    "select * from " + Variables.PATIENT_TABLE + " where ID=" + test.PatientID, "", "", Variables.PATIENT_TABLE, false);
                            //update the patient Demography according to the ID from the selected test
                            InitObjectList(lstPatient);
                            // Takes the first loaded row. If no row loaded, the indexing throws
                            // and the inner catch logs and returns false before any report field
                            // is written. A row that is not an EvdaTix.Patient becomes null and
                            // fails on the next line.
                            patientInfo = lstPatient.m_List[0] as EvdaTix.Patient;

                            // Fields are copied one at a time into shared report state, so an
                            // exception partway through leaves the earlier fields already
                            // overwritten while the method returns false.
                            ReportData.CurrentPatient.FirstName = (string)GetPatientFirstName(patientInfo);
                            SetReportPatientLastName(ReportData.CurrentPatient, GetPatientLastName(patientInfo));
                            SetReportPatientId(ReportData.CurrentPatient, GetPatientIdNumber(patientInfo));

                            // Weight and height are doubles cast to int, which truncates toward
                            // zero: 72.9 becomes 72.
                            ReportData.CurrentPatient.Weight = (int)GetPatientWeight(patientInfo);
                            SetReportPatientHeight(ReportData.CurrentPatient, (int)GetPatientHeight(patientInfo));
                            SetReportPatientDob(ReportData.CurrentPatient, patientInfo.BirthDate);
                            SetReportPatientAddress(ReportData.CurrentPatient, patientInfo.Address);

                            // Only the three listed values are mapped; any other stored sex value
                            // leaves the previous Gender unchanged.
                            switch ((EvdaTix.Patient.Gender)GetPatientSex(patientInfo))
                            {
                                case EvdaTix.Patient.Gender.Female:
                                    ReportData.CurrentPatient.Gender = Genders.Female;
                                    break;
                                case EvdaTix.Patient.Gender.Male:
                                    SetReportPatientGender(ReportData.CurrentPatient, Genders.Male);
                                    break;
                                case EvdaTix.Patient.Gender.Undefined:
                                    SetReportPatientGender(ReportData.CurrentPatient, Genders.Undefined);
                                    break;
                            }
                            SetReportPatientMedications(ReportData.CurrentPatient, patientInfo.Medications);

                            ReportData.CurrentPatient.ReferringDepartment = (string)GetTestRefDepartment(test);
                            SetReportPatientReferringPhysician(ReportData.CurrentPatient, GetTestRefPhysician(test));
                            SetReportPatientMrn(ReportData.CurrentPatient, GetPatientMrn(patientInfo));

                            ReportData.CurrentStudy.Indications = (string)GetPatientIndications(patientInfo);
                            SetReportStudyPhysician(ReportData.CurrentStudy, GetTestPhysician(test));
                            ReportData.CurrentStudy.HookupTechnician = (string)GetTestTechnician(test);
                            SetReportStudyHookupSite(ReportData.CurrentStudy, GetTestLocation(test));

                            SetReportStudyEstimatedDuration(ReportData.CurrentStudy, GetTestEstimatedDuration(test));
                            SetReportStudyCategory(ReportData.CurrentStudy, test.Category);
                            SetReportStudyOrderNumber(ReportData.CurrentStudy, GetTestOrder(test));

                            // Both setup names are cleared before the user type decides which one
                            // to fill. A user of any other type leaves both empty and leaves the
                            // study's reporting person and technician unchanged.
                            SetReportSetupTechnician(ProgramData.CurrentSetup, String.Empty);
                            ProgramData.CurrentSetup.Physician = String.Empty;
                            // The comparison is ordinal and case-sensitive, so "physician" matches
                            // neither branch. A null user type throws, and the catch below handles
                            // it.
                            if (StringEquals(GetUserType(user), "Physician"))
                            {
                                SetReportStudyReportingPersonName(ReportData.CurrentStudy, GetObjectName(user));
                                SetReportSetupPhysician(ProgramData.CurrentSetup, GetObjectName(user));
                            }
                            else if (StringEquals(user.Type, "Technician"))
                            {
                                // For technicians, the study technician comes from the test's
                                // analyzing technician, while the setup technician is the
                                // logged-in user's name.
                                ReportData.CurrentStudy.StudyTechnician = (string)GetTestAnalyzingTechnician(test);
                                ProgramData.CurrentSetup.Technician = user.Name;
                            }

                            return true;
                        }
                        catch (Exception e)
                        {
                            // The log line joins the exception message and its source; the outer
                            // catch below writes the same form through wrapper methods.
                            LogMessage("Error while Trying to get data from DB: " + e.Message + "\n\nAt: " + e.Source);
                            if (e.StackTrace != null)
                                LogMessage("\nStackTrace: " + e.StackTrace.ToString());
                            return false;
                        }
                    }
                    return false;
                }
                return false;
            }
            catch (Exception e)
            {
                LogMessage("Error while Trying to get data from DB: " + e.Message + "\n\nAt: " + GetExceptionSource(e));
                if (e.StackTrace != null)
                    LogMessage(ConcatStrings("\nStackTrace: ", e.StackTrace.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Brings the records list of the records tab, the studies of the patients, in step with
        /// the records folder. Nothing is done before the list is opened.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static void UpdateCurrentPatientStudyList()
        {
            // MainWindow.Instance must already exist, because only the list and its manager are
            // null-checked.
            VALLEVEX.Controls.RecordsListControl recordsList = MainWindow.Instance.RecordsList;
            // A list that has not been opened yet has no patientRecordsManager, so the refresh is
            // skipped.
            if (recordsList != null && recordsList.patientRecordsManager != null)
            {
                recordsList.RefreshList();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private static bool InitDb(out DataBaseClass m_DBClass, DBTYPE dbtype)
        {
            // The out parameter aliases the caller's static field, so this line clears the shared
            // object at once. If construction succeeds but a later step throws, the field keeps
            // the new object even though false is returned.
            m_DBClass = null;

            try
            {
                // The enum value becomes the library's type code: 0 for Access, 1 for SQL Server.
                m_DBClass = new DataBaseClass((int)dbtype);
                // initialize the sql server connection for the nh-301 module
                switch (dbtype)
                {
                    case DBTYPE.SQLServer:
                        // For SQL Server the inbox folder must exist; a missing folder throws and
                        // ends in the catch, which returns false.
                        if (!DirectoryExists(m_UploaderSettings.InboxFileDirectory))
                        {
                            throw new DirectoryNotFoundException("Inbox folder not found");
                        }

                        // An empty server name is replaced by the local SQL Express instance and
                        // written back into the cached settings, so later calls see the replaced
                        // value as well.
                        if (IsNullOrEmptyString(m_UploaderSettings.SQLServer))
                            m_UploaderSettings.SQLServer =  "localhost\\SQLExpress";

                        
                        InitConnectionString(m_DBClass, m_UploaderSettings.SQLServer, m_UploaderSettings.DatabaseName, m_UploaderSettings.Trusted,
                            m_UploaderSettings.UserName, m_UploaderSettings.Password);
                        break;
                    default:
                        // For Access only the database name is passed; the server, trusted flag,
                        // user name and password are empty.
                        m_DBClass.initConnectionString(String.Empty, m_UploaderSettings.DatabaseName, String.Empty, String.Empty, String.Empty);
                        break;
                }
                return true;
            }
            catch (Exception e)
            {
                // The exception message follows the fixed text directly, with no separator.
                LogMessage("Unable to connect to DB! - InitDB function" + GetExceptionMessage(e));
                if (e.StackTrace != null)
                    LogMessage(ConcatStrings("\nStackTrace: ", e.StackTrace.ToString()));
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool IsSupported()
        {
            // Returns true unconditionally.
            return true;
        }

        
        /// <summary>
        /// initializes the uploader settings object from disk.
        /// </summary>
        /// <param name="settingsFile">the uploader settings file</param>
        /// <returns>the loaded uploader settings</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
public static UploaderSettings InitializeUploaderSettings(String settingsFile)
        {
            UploaderSettings retValue = null;
            try{
                // Reads the setting object named by Variables.SETTING_OBJECT under the
                // UploaderSettings XML element of the given file.
                FromXmlFile settingFile = new FromXmlFile(Variables.SETTING_OBJECT, UploaderSettings.XML_ELEM, settingsFile);
                retValue = (UploaderSettings)GetSettingObject(settingFile, Variables.SETTING_OBJECT);
                // Side effect: LocalPath tracks the inbox folder of whichever file was loaded
                // last.
                LocalPath = retValue.InboxFileDirectory;
            }catch {
                // Every failure is rethrown as FileNotFoundException naming the file, without the
                // inner exception attached. This includes a malformed file, a wrong object type,
                // or a null result that fails on the line above.
                throw new FileNotFoundException("File " + settingsFile + " does not exist.");
            }
            return retValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool IsApplicationInstalled()
        {
            // Runs the full registry and file search on every call; nothing is cached.
            return GetApplicationPath() != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static string FindApplicationPath()
        {
            // Searches the registry first under the display name Microsoft SQL Server, then under
            // the uploader settings element name; the first non-null path is used.
            string installPath = (string)FindInstallPath("Microsoft SQL Server");
            if (installPath == null)
            {
                installPath = (string)FindInstallPath(UploaderSettings.XML_ELEM);
                if (installPath == null)
                    return null;
            }

            // The executable must sit directly in the found folder. If the file is absent, the
            // result is null even though the registry entry exists.
            string EMSApplicationPath = Path.Combine(installPath, "EMSApplication.exe");
            if (!FileExists(EMSApplicationPath))
                return null;
            return EMSApplicationPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static string FindInstallPathInRegistry(string displayName)
        {
            string installPath = null;
            try
            {
                // Three roots are searched in order: the current user, the local machine, and the
                // 32-bit view under Wow6432Node. A root that cannot be opened comes back null and
                // is skipped below.
                var keys = new List<RegistryKey>();
                keys.Add((RegistryKey)OpenSubKey2(Registry.CurrentUser, @"Software\Microsoft\Microsoft SQL Server"));
                keys.Add((RegistryKey)OpenSubKey2(Registry.LocalMachine, @"Software\Microsoft\Microsoft SQL Server"));
                keys.Add((RegistryKey)OpenSubKey2(Registry.LocalMachine, @"Software\Wow6432Node\Microsoft\Microsoft SQL Server"));

                foreach (var key in keys)
                {
                    if (key == null)
                        continue;

                    var subKeys = key.GetSubKeyNames();

                    for (var i = 0; i < subKeys.Length; i++)
                    {
                        // A subkey that cannot be opened gives null, so the next line throws. That
                        // ends the whole search in the catch, which returns whatever path was
                        // found so far.
                        var subKey = (RegistryKey)OpenSubKey2(key, subKeys[i]);

                        var keyDisplayName = subKey.GetValue("DisplayName") as string;
                        if (string.IsNullOrWhiteSpace(keyDisplayName))
                            continue;

                        // The comparison ignores case, so a display name that differs only in
                        // letter case still matches.
                        if (StringEqualsIgnoreCase(displayName, ToLowerInvariantString(keyDisplayName), StringComparison.OrdinalIgnoreCase))
                        {
                            // Takes the SQLPath value. If that value is missing or is not a
                            // string, installPath becomes null.
                            installPath = GetRegistryValue(subKey, "SQLPath") as string;
                            // The break leaves only the inner loop, so the remaining roots are
                            // still searched and a match under a later root replaces one found
                            // under an earlier root.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and the path found so far, possibly null, is returned.
                LogMessage("Failed to find registry key of " + displayName + ".\n" + GetExceptionMessage(ex));
            }
            return installPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool LaunchApplication()
        {
            try
            {
                string ExeFilePathName;

                // This check and the path lookup below each repeat the full registry and file
                // search.
                if (IsApplicationInstalled())
                {
                    Process p;
                    //Check that program exe is not already started.
                    if ((p = ProcessIsRunning()) == null)
                    {
                        ExeFilePathName = (string)GetApplicationPath();
                        if (ExeFilePathName == null)
                        {
                            LogMessage("EMS Application path not found!");
                            return false;
                        }

                        p = new Process();

                        p.StartInfo.FileName = ExeFilePathName;
                        // The new process is handed to BringMainWindowToFront right after Start.
                        p.Start();
                    }
                    IO.Win32.BringMainWindowToFront(p);
                    return true;
                }
                // Reached when the application path search returned null.
                LogMessage("SQL Server not found!");
            }
            catch (Exception e)
            {
                // Exceptions are written to Trace, and the method returns false.
                System.Diagnostics.Trace.WriteLine("Launch SQL Error: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Check if there is already running the EMS Application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
private static Process ProcessIsRunning(string Filename = "EMSApplication.exe", string processName = "EMSApplication")
        {
            // The current process's session is used as the filter, so instances in other logon
            // sessions are ignored.
            Process current = Process.GetCurrentProcess();

            // Loop through the running processes in with the same name 
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                // Only consider processes of the current session
                if (process.SessionId == current.SessionId)
                {
                    try
                    {
                        // Make sure that the process is using the same executable.
                        ProcessModule procesModul = process.MainModule;

                        try
                        {
                            if (procesModul.FileVersionInfo != null)
                            {
                                // Matches on the module's original file name, ignoring case. A
                                // null OriginalFilename throws and ends in the catch, which
                                // returns null.
                                if (procesModul.FileVersionInfo.OriginalFilename.Equals(Filename, StringComparison.OrdinalIgnoreCase))
                                {
                                    //Return the other process instance.
                                    return process;
                                }
                            }
                        }
                        finally
                        {
                            // The module is disposed in finally, including on the return path; the
                            // returned Process itself is left to the caller.
                            if (procesModul != null)
                                ((IDisposable)procesModul).Dispose();
                        }
                    }
                    catch
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
static EMSHelper()
        {
            // Defaults before any loader runs: SQLServer as the type, no settings, no database
            // object and an empty LocalPath.
            DbType = DBTYPE.SQLServer;
            m_UploaderSettings = null;
            m_DBClass = null;
            LocalPath = string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static int ParseDbTypeSetting(object value)
        {
            // Throws on null, on non-numeric text and on values beyond the int range; a non-string
            // argument fails the cast.
            return int.Parse((String)value);
        }

        /// <summary>
        /// Accepts any EvdaTix.ObjectDB subtype, such as the test and user objects used by the
        /// loaders.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetObjectId(object o, uint id)
        {
            ((EvdaTix.ObjectDB)o).ID = id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetConnectionString(object db)
        {
            return ((EMSDB_dll.DataBaseClass)db).ConnectionString;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestPatient(object test)
        {
            // Returns the test's patient object, which TryGetTestDate casts to EvdaTix.Patient and
            // then gives the test's PatientID.
            return ((EvdaTix.Test)test).PatientProp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool PatientExists(object patient, object connectionString, int v)
        {
            // The int argument is passed straight to the library's isExist; TryGetTestDate passes
            // 0.
            return ((EvdaTix.Patient)patient).isExist((string)connectionString, v);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static DateTime GetTestDateTime(object test)
        {
            return ((EvdaTix.Test)test).TestDateTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void LogMessage(object str)
        {
            // The argument must be a string or null; any other type fails the cast.
            Trace.WriteLine((String)str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object LoadUploaderSettings(object settingsFile)
        {
            return InitializeUploaderSettings((string)settingsFile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool UserExists(object user, object connectionString)
        {
            return ((EvdaTix.User)user).isExist((string)connectionString);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static uint GetTestPatientId(object test)
        {
            return ((EvdaTix.Test)test).PatientID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object ConcatObjects(object first, object second)
        {
            // string.Concat treats null as empty, so a null part adds nothing.
            return string.Concat(first, second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool InitObjectList(object lstPatient)
        {
            // The patient loader ignores this bool and indexes the loaded list directly.
            return ((EvdaTix.ListsObjectDB)lstPatient).initObjectList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetPatientFirstName(object patient)
        {
            return ((EvdaTix.Patient)patient).FirstName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetPatientLastName(object patient)
        {
            return ((EvdaTix.Patient)patient).LastName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientLastName(object currentPatient, object lastname)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).LastName = (string)lastname;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetPatientIdNumber(object patient)
        {
            return ((EvdaTix.Patient)patient).IDNumber;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientId(object currentPatient, object id)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).ID = (string)id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static double GetPatientWeight(object patientInfo)
        {
            return ((EvdaTix.Patient)patientInfo).Weight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static double GetPatientHeight(object patientInfo)
        {
            return ((EvdaTix.Patient)patientInfo).Height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientHeight(object currentPatient, int value)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).Height = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientDob(object currentPatient, DateTime value)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).DOB = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientAddress(object currentPatient, object address)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).Address = (string)address;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static uint GetPatientSex(object patientInfo)
        {
            return ((EvdaTix.Patient)patientInfo).Sex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientGender(object currentPatient, Genders value)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).Gender = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientMedications(object currentPatient, object medications)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).Medications = (string)medications;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestRefDepartment(object test)
        {
            return ((EvdaTix.Test)test).RefDepartment;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestRefPhysician(object test)
        {
            return ((EvdaTix.Test)test).RefPhysician;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientReferringPhysician(object currentPatient, object reference)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).ReferringPhysician = (string)reference;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetPatientMrn(object patientInfo)
        {
            return ((EvdaTix.Patient)patientInfo).MRNNumber;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportPatientMrn(object currentPatient, object mrn)
        {
            ((VALLEVEX.Data.Report.Patient)currentPatient).MRN = (string)mrn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetPatientIndications(object patientInfo)
        {
            return ((EvdaTix.Patient)patientInfo).Indications;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestPhysician(object test)
        {
            return ((EvdaTix.Test)test).Physician;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportStudyPhysician(object currentStudy, object physician)
        {
            ((VALLEVEX.Data.Report.Study)currentStudy).StudyPhysician = (string)physician;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestTechnician(object test)
        {
            return ((EvdaTix.Test)test).Technician;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestLocation(object test)
        {
            return ((EvdaTix.Test)test).Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportStudyHookupSite(object currentStudy, object location)
        {
            ((VALLEVEX.Data.Report.Study)currentStudy).HookupSite = (string)location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static TimeSpan GetTestEstimatedDuration(object test)
        {
            return ((EvdaTix.Test)test).TestEstimatedDuration;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportStudyEstimatedDuration(object currentStudy, TimeSpan value)
        {
            ((VALLEVEX.Data.Report.Study)currentStudy).EstimatedDuration = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportStudyCategory(object currentStudy, object category)
        {
            ((VALLEVEX.Data.Report.Study)currentStudy).Category = (string)category;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestOrder(object test)
        {
            return ((EvdaTix.Test)test).Order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportStudyOrderNumber(object currentStudy, object order)
        {
            ((VALLEVEX.Data.Report.Study)currentStudy).OrderNumber = (string)order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportSetupTechnician(object currentSetup, object technician)
        {
            ((VALLEVEX.Data.Report.Setup)currentSetup).Technician = (string)technician;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetUserType(object user)
        {
            return ((EvdaTix.User)user).Type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool StringEquals(object userType, object type)
        {
            // Ordinal, case-sensitive comparison; a null first argument throws.
            return ((string)userType).Equals((string)type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetObjectName(object user)
        {
            return ((EvdaTix.ObjectDB)user).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportStudyReportingPersonName(object currentStudy, object userName)
        {
            ((VALLEVEX.Data.Report.Study)currentStudy).ReportingPersonName = (string)userName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetReportSetupPhysician(object currentSetup, object userName)
        {
            ((VALLEVEX.Data.Report.Setup)currentSetup).Physician = (string)userName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetTestAnalyzingTechnician(object test)
        {
            return ((EvdaTix.Test)test).AnalyzingTechnician;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetExceptionSource(object e)
        {
            return ((System.Exception)e).Source;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object ConcatStrings(object v1, object v2)
        {
            // Null operands are joined as empty strings.
            return (String)v1 + (String)v2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((String)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool IsNullOrEmptyString(object str)
        {
            return String.IsNullOrEmpty((string)str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void InitConnectionString(object dbClass, object server, object name, object trusted, object userName, object password)
        {
            ((EMSDB_dll.DataBaseClass)dbClass).initConnectionString((string)server, (string)name, (string)trusted, (string)userName, (string)password);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetExceptionMessage(object e)
        {
            return ((Exception)e).Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SearchUsers(object dbClass, object v1, object v2)
        {
            ((EMSDB_dll.DataBaseClass)dbClass).searchUsers((string)v1, (string)v2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetDatabaseEnumerator(object dbClass)
        {
            return ((EMSDB_dll.DataBaseClass)dbClass).GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void DisposeObject(object v)
        {
            ((IDisposable)v).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetEnumeratorCurrent(object o)
        {
            return ((System.Collections.IEnumerator)o).Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool MoveNextEnumerator(object o)
        {
            return ((IEnumerator)o).MoveNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetSettingObject(object settingFile, object name)
        {
            return ((EvdaTix.FromXmlFile)settingFile).getSettingObject((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetApplicationPath()
        {
            return FindApplicationPath();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object FindInstallPath(object displayName)
        {
            return FindInstallPathInRegistry((string)displayName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object OpenSubKey2(object reg, object subKeyName)
        {
            // Returns null when the subkey does not exist, which lets the registry search skip
            // absent roots.
            return ((Microsoft.Win32.RegistryKey)reg).OpenSubKey((string)subKeyName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object ToLowerInvariantString(object str)
        {
            return ((string)str).ToLowerInvariant();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool StringEqualsIgnoreCase(object first, object second, StringComparison comparison)
        {
            // The caller chooses the comparison rule; a null first argument throws.
            return ((string)first).Equals((string)second, comparison);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetRegistryValue(object key, object v)
        {
            // Returns null for an absent value, which the registry search then treats as no path.
            return ((Microsoft.Win32.RegistryKey)key).GetValue((string)v);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetProcessFileName(object p, object fileName)
        {
            ((ProcessStartInfo)p).FileName = (string)fileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static void SetProcessStartInfo(object emsProcess, object p)
        {
            ((Process)emsProcess).StartInfo = (ProcessStartInfo)p;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool StartProcess(object emsProcess)
        {
            return ((System.Diagnostics.Process)emsProcess).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static bool BringWindowToFront(object p)
        {
            return VALLEVEX.IO.Win32.BringMainWindowToFront((System.Diagnostics.Process)p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetCurrentProcess()
        {
            return System.Diagnostics.Process.GetCurrentProcess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static int GetSessionId(object tp)
        {
            // Compared against the current process's session when looking for a running instance.
            return ((Process)tp).SessionId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
internal static object GetFileVersionInfo(object procesModul)
        {
            return ((System.Diagnostics.ProcessModule)procesModul).FileVersionInfo;
        }
    }
}
