/*
 * Connects the application to GDT data exchange through the QUADEBEX library. Initialize copies
 * the current setup into the static QUADEBEX settings, makes sure the queue directory exists,
 * validates the settings, subscribes OnImportComplete to the library's ImportComplete event and
 * starts or stops the import and export managers. When an import completes, the handler checks on
 * the UI thread whether auto import is allowed. If it is, the handler queues an ImportEventRelay
 * on the dispatcher, which reads the sentence type from the parsed fields and opens the download
 * dialog, the prepare recorder dialog or a stored recording; any request it does not handle makes
 * Initialize run again. ExportCurrentStudy goes the other way, building a field collection from
 * the current patient and study and handing it to the export queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using VALLEVEX.Data;
using VALLEVEX.Data.PatientManager;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Setup;
using QUADEBEX;
using QUADEBEX.Data;
using QUADEBEX.Handlers;
using QUADEBEX.IO;

namespace VALLEVEX.Data.Tools
{
    /// <summary>
    /// Declares no fields of its own. All state it relies on is the static QUADEBEX.Settings and
    /// the ImportManager and ExportManager, so each call here affects the whole process.
    /// </summary>
    public static class GDTHelper
    {
        #region public static bool Initialize()
        /// <summary>
        /// Initializes the GDT settings, the queue directory and
        /// the import and export managers from the current setup.
        /// </summary>
        /// <returns>Returns false if the queue directory cannot be created
        /// or the GDT settings are not valid, otherwise true.</returns>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Initialize()
        {
            // Logs the start of initialization; a matching message is logged only when every step
            // below succeeds.
            GDTHelper.LogMessage(GDTHelper.LookupString(61806));

            // Register the import handler only once
            QUADEBEX.Handlers.DataHandlers.ImportComplete -= new System.EventHandler<QUADEBEX.Handlers.DataHandlers.ImportEventArgs>(GDTHelper.OnImportComplete);
            // Removing the handler before adding it keeps exactly one subscription when Initialize
            // runs again, for example from ImportEventRelay.Process. Removing a delegate that is
            // not subscribed does nothing.
            QUADEBEX.Handlers.DataHandlers.ImportComplete += new System.EventHandler<QUADEBEX.Handlers.DataHandlers.ImportEventArgs>(GDTHelper.OnImportComplete);

            // These lines copy the setup values into the static QUADEBEX settings. A later change to
            // the setup has no effect on GDT until Initialize runs again.
            QUADEBEX.Settings.GDTDirectory = (string)GDTHelper.GetGdtDirectory(ProgramData.CurrentSetup);
            // The scan periods are read from the setup as whole seconds and stored as unsigned
            // values in the library settings.
            QUADEBEX.Settings.ImportScanPerioudInSeconds = (uint)GDTHelper.GetImportScanPeriod(ProgramData.CurrentSetup);
            QUADEBEX.Settings.ExportScanPerioudInSeconds = (uint)ProgramData.CurrentSetup.GDTExportScanPerioudInSeconds;
            // The code page number from the setup is turned into an Encoding here. A code page the
            // platform does not know makes GetEncoding throw, and Initialize does not catch that
            // exception.
            QUADEBEX.Settings.GDTEncoding = System.Text.Encoding.GetEncoding(ProgramData.CurrentSetup.GDTCodePage);
            QUADEBEX.Settings.DeviceToken = (string)ProgramData.CurrentSetup.GDTDeviceToken;
            QUADEBEX.Settings.EDPToken = ProgramData.CurrentSetup.GDTEDPToken;
            QUADEBEX.Settings.IsValidatingReceiverGDTID = ProgramData.CurrentSetup.GDTIsValidatingReceiverGDTID;
            // The receiver and sender IDs are copied together with their validation flags, so the
            // library receives both the IDs and whether it should check them.
            QUADEBEX.Settings.ReceiverGDTID = (string)GDTHelper.GetReceiverId(ProgramData.CurrentSetup);

            QUADEBEX.Settings.IsValidatingSenderGDTID = ProgramData.CurrentSetup.GDTIsValidatingSenderGDTID;
            QUADEBEX.Settings.SenderGDTID = ProgramData.CurrentSetup.GDTSenderGDTID;

            QUADEBEX.Settings.IsUsingStaticExtension = ProgramData.CurrentSetup.GDTIsUsingStaticExtension;
            QUADEBEX.Settings.StaticExtension = (string)ProgramData.CurrentSetup.GDTStaticExtension;

            // Initialize the Queue directory location
            QUADEBEX.Settings.GDTQueueDirectory = (string)GDTHelper.ConcatStrings(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GDTHelper.LookupString(58536));

            // If the directory does not exists than create it
            if (Directory.Exists(QUADEBEX.Settings.GDTQueueDirectory) == false)
            {
                // Creation can fail, for example for lack of rights on the common application data
                // folder. The failure is logged and Initialize stops before the settings are
                // validated and before either manager is started or stopped.
                try
                {
                    // Builds the same path that was stored in GDTQueueDirectory just above.
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Resources2.StringTable.ubw(58536)));
                }
                catch (Exception)
                {
                    GDTHelper.LogMessage(Resources2.StringTable.ubw(61862));
                    // Returning here leaves the import and export managers in whatever state an
                    // earlier call left them.
                    return false;
                }
            }

            // Validation runs only after all values have been copied, because IsValidSettings
            // reads the static settings that were just written.
            if (QUADEBEX.Settings.IsValidSettings == false)
            {
                GDTHelper.LogMessage(GDTHelper.LookupString(61986));
                return false;
            }

            // Start Import Manager
            if (GDTHelper.ShouldImport() == true)
                QUADEBEX.IO.ImportManager.Start();
            else
                QUADEBEX.IO.ImportManager.Stop();

            // Start Export Manager
            if (ProgramData.CurrentSetup.GDTIsAutoExport == true)
                QUADEBEX.IO.ExportManager.Start();
            else
                QUADEBEX.IO.ExportManager.Stop();

            // Reaching this point means the queue directory exists and the settings passed
            // validation; the managers have been started or stopped to match the setup.
            GDTHelper.LogMessage(GDTHelper.LookupString(62094));

            return true;
        }
        #endregion

        #region private static bool IsAutoImportAllowed()
        /// <summary>
        /// Checks on the UI thread whether GDT auto import may run now.
        /// </summary>
        /// <returns>true when auto import is enabled and the application is idle in stand alone mode.</returns>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsAutoImportAllowed()
        {
            // The check object carries the result back from the UI thread, because the delegate
            // passed to the dispatcher returns no value.
            GDTHelper.AutoImportCheck check = new GDTHelper.AutoImportCheck();
            check.result = false;

            // Invoke is synchronous, so the calling thread waits until Evaluate has run on the UI
            // thread. Evaluate reads window and application state, which this routes onto that
            // thread.
            Application.Current.Dispatcher.Invoke(new Action(check.Evaluate));

            // Evaluate has finished by now, so reading the field sees its result. It stays false
            // if no condition was met.
            return check.result;
        }
        #endregion

        #region private static void OnImportComplete(object sender, QUADEBEX.Handlers.DataHandlers.ImportEventArgs e)
        /// <summary>
        /// Handles the ImportComplete event of the DataHandler control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">QUADEBEX.Handlers.DataHandlers.ImportEventArgs.</param>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void OnImportComplete(object sender, QUADEBEX.Handlers.DataHandlers.ImportEventArgs e)
        {
            // The relay holds the event arguments so that the delegate queued below can still
            // reach them after this handler has returned.
            GDTHelper.ImportEventRelay relay = new GDTHelper.ImportEventRelay();
            relay.Args = e;
            try
            {
                // The same UI-thread check used by Initialize decides whether this import may be
                // processed now; if not, the event is left unhandled.
                if (!(GDTHelper.ShouldImport() == true))
                {
                    GDTHelper.LogMessage(Resources2.StringTable.ubw(62256));
                    relay.Args.Handled = false;
                }
                else
                {
                    // BeginInvoke only queues Process on the UI thread and returns at once. This
                    // handler therefore sets Handled before the fields are actually processed.
                    Application.Current.Dispatcher.BeginInvoke(new Action(relay.Process));
                    Trace.WriteLine((string)GDTHelper.LookupString(62148));
                    // Handled = true means the request was accepted for processing, not that
                    // ProcessFields succeeded; a failure there is dealt with later inside
                    // ImportEventRelay.Process.
                    relay.Args.Handled = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions, for example from the dispatcher call, are logged with their message
                // and are not passed on to the library that raised the event.
                GDTHelper.LogMessage(Resources2.StringTable.ubw(62372) + ex.Message);
            }
        }
        #endregion

        #region public static void StopGDTImport()
        /// <summary>
        /// Stops the GDT import.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void StopGDTImport()
        {
            // Only the import manager is stopped; the export manager keeps its current state.
            QUADEBEX.IO.ImportManager.Stop();
        }
        #endregion

        #region private static bool ProcessFields(QUADEBEX.Data.FieldsCollection a)
        /// <summary>
        /// Reads the sentence type of the parsed GDT fields
        /// and handles the request accordingly.
        /// </summary>
        /// <param name="a">Parsed GDT fields.</param>
        /// <returns>true when the request was handled.</returns>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ProcessFields(QUADEBEX.Data.FieldsCollection a)
        {
            // Stays NotDefined when the collection has no sentence ID field, which makes the
            // switch below fall through and return false.
            FK fk = FK.NotDefined;

            using (IEnumerator<Field> enumerator = a.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Field current = enumerator.Current;

                    // Fields are checked in collection order, and only the first field whose FK is
                    // SentenceID is used.
                    if (GDTHelper.GetFieldFk(current) != FK.SentenceID)
                    {
                        continue;
                    }

                    // The sentence ID value is a code string that is mapped back to an FK. For
                    // example, a value that maps to SentenceType6311 leads to
                    // OpenPatientRecording.
                    fk = DefaultFieldsCollection.GetFieldFKByCode((string)GDTHelper.GetFieldValue(current));
                    break;
                }
            }

            // 6301 opens the download dialog, 6302 the prepare recorder dialog and 6311 a stored
            // recording. 6310 and every other value return false, which makes
            // ImportEventRelay.Process run Initialize again.
            switch (fk)
            {
                case FK.SentenceType6301:
                    return GDTHelper.DownloadFromFields(a);

                case FK.SentenceType6302:
                    return GDTHelper.ShowPrepareRecorderDialog(a);

                // A 6310 sentence is the type that ExportCurrentStudy writes; when such a sentence
                // is imported, it is not handled here.
                case FK.SentenceType6310:
                    return false;

                case FK.SentenceType6311:
                    return GDTHelper.OpenPatientRecording(a);
            }
            // Reached for NotDefined and for any sentence type not listed above.
            return false;
        }
        #endregion

        #region private static VALLEVEX.Data.Report.RecordData CreateRecordData(QUADEBEX.Data.FieldsCollection a)
        /// <summary>
        /// Creates a new RecordData by the given fields
        /// </summary>
        /// <param name="a">The GDT fields from which the data is generated.</param>
        /// <returns>Report.RecordData.</returns>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Report.RecordData CreateRecordData(QUADEBEX.Data.FieldsCollection a)
        {
            // Fallback date of birth used when the field is missing or cannot be parsed, so a
            // RecordData is always returned with some DOB.
            DateTime dateTime = new DateTime(1800, 1, 1);
            try
            {
                // The date is parsed against a fixed format from the string table in the invariant
                // culture. Any exception, whether the value does not match the format or is
                // missing, is swallowed and the fallback date is kept.
                dateTime = DateTime.ParseExact((string)a.GetFirstFieldValueByFK(FK.PatientDateofBirth), (string)GDTHelper.LookupString(62494), CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            Report.RecordData result = new Report.RecordData();
            result.ID = (string)a.GetFirstFieldValueByFK(FK.PatientID);
            result.FirstName = (string)a.GetFirstFieldValueByFK(FK.PatientFirstName);
            result.LastName = (string)a.GetFirstFieldValueByFK(FK.PatientLastName);
            // Gender is Male only when the sex value contains the text looked up under 18378,
            // compared ordinally and case-sensitively. Any other value gives Female.
            // ExportCurrentStudy writes the same 18378 text for male patients.
            result.Gender = GDTHelper.ContainsText(a.GetFirstFieldValueByFK(FK.PatientSex), GDTHelper.LookupString(18378)) ? Genders.Male : Genders.Female;
            result.DOB = dateTime;
            return result;
        }
        #endregion

        #region private static bool ShowDownloadDialog(QUADEBEX.Data.FieldsCollection a)
        /// <summary>
        /// Parses the data and generate RecordData object
        /// and than, display the download dialog.
        /// </summary>
        /// <param name="a">Parsed GDT fields.</param>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ShowDownloadDialog(QUADEBEX.Data.FieldsCollection a)
        {

            // Parse the recordData
            Report.RecordData c = GDTHelper.CreateRecordData(a);

            // Display download data dialog
            MainWindow.Instance.Download(c, null, null, true);

            // Returns true once the download dialog has been opened, whatever Download itself does
            // with the data.
            return true;
        }
        #endregion

        #region private static bool ShowPrepareRecorderDialog(QUADEBEX.Data.FieldsCollection a)
        /// <summary>
        /// Parses the data and generate RecordData object
        /// and than display The prepare recorder dialog.
        /// </summary>
        /// <param name="a">Parsed GDT fields.</param>
        /// <returns>System.Boolean.</returns>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ShowPrepareRecorderDialog(QUADEBEX.Data.FieldsCollection a)
        {
            // Parse the data 
            Report.RecordData recordData = (Report.RecordData)GDTHelper.BuildRecordFromFields(a);

            // Display the prepare recorder dialog
            return MainWindow.OpenPrepareRecorderDialog(recordData, null);
        }
        #endregion

        #region private static bool OpenPatientRecording(QUADEBEX.Data.FieldsCollection a)
        /// <summary>
        /// Parses the data and Displays the recordings.
        /// </summary>
        /// <param name="a">Parsed GDT fields.</param>
        /// <returns>returns the result of loading the recording of the patient with the patient ID,
        /// false when no such patient is found.</returns>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool OpenPatientRecording(QUADEBEX.Data.FieldsCollection a)
        {
            // The patient ID from the request is the only key used to find a stored recording.
            string text = (string)a.GetFirstFieldValueByFK(FK.PatientID);
            if (GDTHelper.IsNullOrEmpty(text) == true)
            {
                return false;
            }
            // Searches every patient record known to the records list on the main window.
            IEnumerator<PatientRecord> enumerator = MainWindow.Instance.RecordsList.patientRecordsManager.RecordsDictionary.Values.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    PatientRecord current = enumerator.Current;
                    // IDs are compared ordinally, ignoring case; the first record that matches
                    // wins, even if others share the ID.
                    if (!GDTHelper.EqualsIgnoreCase(GDTHelper.GetPatientRecordId(current), text, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // The matching record's file is loaded with empty values for the three
                    // remaining arguments, and LoadFile's result becomes the result of this
                    // request.
                    return MainWindow.Instance.LoadFile((string)GDTHelper.GetPatientRecordFileName(current), string.Empty, string.Empty, string.Empty);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    // Runs on every exit, including the early return from inside the loop, so the
                    // enumerator is always disposed.
                    GDTHelper.DisposeObject(enumerator);
                }
            }

            // No record carried the requested ID.
            return false;
        }
        #endregion

        #region public static void ExportCurrentStudy()
        /// <summary>
        /// Exports the current study.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ExportCurrentStudy()
        {
            // Starts a 6310 sentence for the current patient. The library constructor receives the
            // sentence type, a string from the table, the patient ID and the device value.
            FieldsCollection fieldsCollection = new FieldsCollection(FK.SentenceType6310, Resources2.StringTable.ubw(62514), (string)GDTHelper.GetPatientId(ReportData.CurrentPatient), DeviceValues.EKG04);

            Field firstNameField = new Field(FK.PatientFirstName);
            firstNameField.Value = ReportData.CurrentPatient.FirstName;
            fieldsCollection.Add(firstNameField);

            Field lastNameField = new Field(FK.PatientLastName);
            lastNameField.Value = ReportData.CurrentPatient.LastName;
            fieldsCollection.Add(lastNameField);

            Field dateOfBirthField = new Field(FK.PatientDateofBirth);
            // Dates are written using a format string from the string table. The same format index
            // is also used for the save day and the reading date below.
            GDTHelper.SetFieldValue(dateOfBirthField, GDTHelper.FormatString(GDTHelper.LookupString(62528), ReportData.CurrentPatient.DOB));
            fieldsCollection.Add(dateOfBirthField);

            Field sexField = new Field(FK.PatientSex);
            // Male patients get the 18378 text and all others the 18384 text, the reverse of the
            // check made in CreateRecordData.
            GDTHelper.SetFieldValue(sexField, GDTHelper.GetPatientGender(ReportData.CurrentPatient) == Genders.Male ? GDTHelper.LookupString(18378) : GDTHelper.LookupString(18384));
            fieldsCollection.Add(sexField);

            Field heightField = new Field(FK.PatientHeight_cm);
            // Height and weight are written as their plain ToString results, with no unit added.
            GDTHelper.SetFieldValue(heightField, GDTHelper.GetPatientHeight(ReportData.CurrentPatient).ToString());
            fieldsCollection.Add(heightField);

            Field weightField = new Field(FK.PatientWeight_kg);
            weightField.Value = ReportData.CurrentPatient.Weight.ToString();
            fieldsCollection.Add(weightField);

            Field savedDayField = new Field(FK.DayTreatmentDataWereSaved);
            // Save day and reading date both use the study's record start, so the two fields
            // always hold the same value.
            savedDayField.Value = (string)GDTHelper.FormatString(Resources2.StringTable.ubw(62528), GDTHelper.GetStudyRecordStart(ReportData.CurrentStudy));
            fieldsCollection.Add(savedDayField);

            Field readingDateField = new Field(FK.ReadingDate);
            // Here string.Format is called directly, while the lines above use FormatString; both
            // use the same format string and value.
            GDTHelper.SetFieldValue(readingDateField, string.Format((string)GDTHelper.LookupString(62528), GDTHelper.GetStudyRecordStart(ReportData.CurrentStudy)));
            fieldsCollection.Add(readingDateField);

            Field readingTimeField = new Field(FK.ReadingTime);
            // The reading time uses its own format string applied to the same record start value.
            GDTHelper.SetFieldValue(readingTimeField, GDTHelper.FormatString(GDTHelper.LookupString(62556), GDTHelper.GetStudyRecordStart(ReportData.CurrentStudy)));
            fieldsCollection.Add(readingTimeField);

            // Builds the first result text line: a localized label, a text from the string table,
            // then the study's record start as stored on the study.
            string startText = string.Concat((string)GDTHelper.GetLocalizedValue(Resources2.StringTable.ubw(62580), GDTHelper.LookupString(62660)), (string)GDTHelper.LookupString(62674), ReportData.CurrentStudy.RecordStartString);
            Field startTextField = new Field(FK.ResultTableText);
            // Every occurrence of the 21206 text in the line is replaced with the 11838 text
            // before the line is stored; the stop line below gets the same replacement.
            startTextField.Value = (string)GDTHelper.ReplaceText(startText, Resources2.StringTable.ubw(21206), GDTHelper.LookupString(11838));
            fieldsCollection.Add(startTextField);

            // Built like the start line, but from the study's record stop string and a different
            // localized label.
            string stopText = (string)GDTHelper.ConcatThreeStrings(LocalizationHelper.GetLocalizedValue((string)GDTHelper.LookupString(62680), (string)GDTHelper.LookupString(62758)), GDTHelper.LookupString(62674), GDTHelper.GetStudyRecordStop(ReportData.CurrentStudy));
            Field stopTextField = new Field(FK.ResultTableText);
            GDTHelper.SetFieldValue(stopTextField, GDTHelper.ReplaceText(stopText, Resources2.StringTable.ubw(21206), GDTHelper.LookupString(11838)));
            fieldsCollection.Add(stopTextField);

            // The order of the Add calls sets the field order in the collection, so the start line
            // always comes before the stop line.
            GDTHelper.EnqueueExportOrder(fieldsCollection);
            // The queue is purged right after the new order has been added to it, and that purge
            // is left entirely to the export manager.
            GDTHelper.PurgeExportQueue();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The helpers in this region are thin wrappers that cast their object arguments to the
        /// expected type and pass the call on. A wrong argument type throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int a)
        {
            return Resources2.StringTable.ubw(a);
        }

        /// <summary>
        /// Writes to the trace listeners, not to a user-visible log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogMessage(object a)
        {
            System.Diagnostics.Trace.WriteLine((string)a);
        }

        /// <summary>
        /// Casts the argument to the setup type and returns its GDT directory, which Initialize
        /// then stores as a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGdtDirectory(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTDirectory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetImportScanPeriod(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTImportScanPerioudInSeconds;
        }

        /// <summary>
        /// Writes straight into the shared library settings, so the new value applies to the whole
        /// process.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetImportScanPeriod(uint a)
        {
            QUADEBEX.Settings.ImportScanPerioudInSeconds = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEncoding(object a)
        {
            QUADEBEX.Settings.GDTEncoding = (System.Text.Encoding)a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDeviceToken(object a)
        {
            QUADEBEX.Settings.DeviceToken = (string)a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEdpToken(object a)
        {
            QUADEBEX.Settings.EDPToken = (string)a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetIsValidatingReceiverId(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTIsValidatingReceiverGDTID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIsValidatingReceiverId(bool a)
        {
            QUADEBEX.Settings.IsValidatingReceiverGDTID = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReceiverId(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTReceiverGDTID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIsValidatingSenderId(bool a)
        {
            QUADEBEX.Settings.IsValidatingSenderGDTID = a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSenderId(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTSenderGDTID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSenderId(object a)
        {
            QUADEBEX.Settings.SenderGDTID = (string)a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetIsUsingStaticExtension(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTIsUsingStaticExtension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStaticExtension(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).GDTStaticExtension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStaticExtension(object a)
        {
            QUADEBEX.Settings.StaticExtension = (string)a;
        }

        /// <summary>
        /// Returns the path as an object; callers cast it back to string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFolderPath(System.Environment.SpecialFolder a)
        {
            return System.Environment.GetFolderPath(a);
        }

        /// <summary>
        /// Plain concatenation with no path separator added. A path built this way needs its
        /// separator to come from one of the two parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object b)
        {
            return string.Concat((string)a, (string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetQueueDirectory(object a)
        {
            QUADEBEX.Settings.GDTQueueDirectory = (string)a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object a)
        {
            return System.IO.Directory.Exists((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreSettingsValid()
        {
            return QUADEBEX.Settings.IsValidSettings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShouldImport()
        {
            return GDTHelper.IsAutoImportAllowed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopExport()
        {
            QUADEBEX.IO.ExportManager.Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentApplication()
        {
            return System.Windows.Application.Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDispatcher(object a)
        {
            return ((System.Windows.Threading.DispatcherObject)a).Dispatcher;
        }

        /// <summary>
        /// Queues the delegate with its argument array and returns the dispatcher's operation
        /// without waiting for it to run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeOnDispatcher(object a, object b, object c)
        {
            return ((System.Windows.Threading.Dispatcher)a).BeginInvoke((System.Delegate)b, (object[])c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static QUADEBEX.Data.FK GetFieldFk(object a)
        {
            return ((QUADEBEX.Data.Field)a).FK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFieldValue(object a)
        {
            return ((QUADEBEX.Data.Field)a).Value;
        }

        /// <summary>
        /// Advances a non-generic enumerator and returns whether an element is available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNext3(object a)
        {
            return ((System.Collections.IEnumerator)a).MoveNext();
        }

        /// <summary>
        /// Used by ProcessFields for 6301 sentences; it returns whatever ShowDownloadDialog
        /// returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DownloadFromFields(object a)
        {
            return GDTHelper.ShowDownloadDialog((QUADEBEX.Data.FieldsCollection)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFieldValueByFk(object a, QUADEBEX.Data.FK b)
        {
            return ((QUADEBEX.Data.FieldsCollection)a).GetFirstFieldValueByFK(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInvariantCulture()
        {
            return System.Globalization.CultureInfo.InvariantCulture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRecordFirstName(object a, object b)
        {
            ((VALLEVEX.Data.Report.RecordData)a).FirstName = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRecordLastName(object a, object b)
        {
            ((VALLEVEX.Data.Report.RecordData)a).LastName = (string)b;
        }

        /// <summary>
        /// string.Contains here is ordinal and case-sensitive, so "Male" does not contain "m".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ContainsText(object a, object b)
        {
            return ((string)a).Contains((string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRecordDob(object a, System.DateTime value)
        {
            ((VALLEVEX.Data.Report.RecordData)a).DOB = value;
        }

        /// <summary>
        /// Returns the new RecordData typed as object; ShowPrepareRecorderDialog casts it back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BuildRecordFromFields(object a)
        {
            return GDTHelper.CreateRecordData((QUADEBEX.Data.FieldsCollection)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object a)
        {
            return string.IsNullOrEmpty((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPatientRecordId(object a)
        {
            return ((VALLEVEX.Data.PatientManager.PatientRecord)a).ID;
        }

        /// <summary>
        /// The kind of comparison comes from the caller; only the call in OpenPatientRecording
        /// passes OrdinalIgnoreCase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EqualsIgnoreCase(object a, object b, System.StringComparison c)
        {
            return ((string)a).Equals((string)b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPatientRecordFileName(object a)
        {
            return ((VALLEVEX.Data.PatientManager.PatientRecord)a).FileName;
        }

        /// <summary>
        /// Casts to IDisposable, so the argument must implement it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object a)
        {
            ((System.IDisposable)a).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPatientId(object a)
        {
            return ((VALLEVEX.Data.Report.Patient)a).ID;
        }

        /// <summary>
        /// Formats a single value into the given format string using the current culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatString(object a, object b)
        {
            return string.Format((string)a, b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFieldValue(object a, object b)
        {
            ((QUADEBEX.Data.Field)a).Value = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Genders GetPatientGender(object a)
        {
            return ((VALLEVEX.Data.Report.Patient)a).Gender;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPatientHeight(object a)
        {
            return ((VALLEVEX.Data.Report.Patient)a).Height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.DateTime GetStudyRecordStart(object a)
        {
            return ((VALLEVEX.Data.Report.Study)a).RecordStart;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLocalizedValue(object a, object b)
        {
            return LocalizationHelper.GetLocalizedValue((string)a, (string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object a, object b, object c)
        {
            return ((string)a).Replace((string)b, (string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStudyRecordStop(object a)
        {
            return ((VALLEVEX.Data.Report.Study)a).RecordStopString;
        }

        /// <summary>
        /// Joins three strings in order; a null part counts as empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object a, object b, object c)
        {
            return string.Concat((string)a, (string)b, (string)c);
        }

        /// <summary>
        /// Hands the finished collection to the export manager's queue, which is located in the
        /// queue directory set up by Initialize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnqueueExportOrder(object a)
        {
            QUADEBEX.IO.ExportManager.ExportOrderToQueue((QUADEBEX.Data.FieldsCollection)a);
        }

        /// <summary>
        /// Purges the export queue after new orders have been added to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PurgeExportQueue()
        {
            QUADEBEX.IO.ExportManager.PurgeExportQueue();
        }

        /// <summary>
        /// Carries the auto-import decision from the UI thread back to the thread that asked for
        /// it.
        /// </summary>
        private sealed class AutoImportCheck
        {
            /// <summary>
            /// Written by Evaluate and read by IsAutoImportAllowed once Invoke has returned.
            /// </summary>
            public bool result;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Evaluate()
            {
                // Every condition must hold: auto import enabled in the setup, application in
                // stand-alone mode, not in demo mode, setup not open, FileData.IsInitialized false
                // and the main window not closing. The && operator stops at the first condition
                // that fails.
                result = IsAutoImportEnabled(VALLEVEX.Data.Static.ProgramData.CurrentSetup) && App.Mode == App.ApplicationMode.StandAlone && !IsDemoMode() && !IsSetupOpen() && !VALLEVEX.Data.Static.FileData.IsInitialized && !MainWindow.Instance.IsClosing;
            }

            /// <summary>
            /// Reads the auto-import flag from the setup object passed in.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsAutoImportEnabled(object a)
            {
                return ((VALLEVEX.Data.Report.Setup)a).GDTIsAutoImport;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDemoMode()
            {
                return MainWindow.Demo;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsSetupOpen()
            {
                return VALLEVEX.Setup.Setup.IsOpen;
            }
        }

        /// <summary>
        /// Carries the import event arguments into the delegate that OnImportComplete queues on the
        /// dispatcher.
        /// </summary>
        private sealed class ImportEventRelay
        {
            /// <summary>
            /// Set by OnImportComplete before Process is queued, and read when Process later runs
            /// on the UI thread.
            /// </summary>
            public QUADEBEX.Handlers.DataHandlers.ImportEventArgs Args;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Process()
            {
                // Runs on the UI thread. A false result from ProcessFields, whether from an
                // unknown sentence type, a missing patient or a failed dialog, is traced and
                // followed by a full Initialize, which reads the setup again and restarts or stops
                // the managers.
                if (!DispatchParsedFields(GetParsedFields(Args)))
                {
                    WriteTrace(Resources2.StringTable.ubw(137366));
                    GDTHelper.Initialize();
                }
                // This trace line is written whether or not the fields were handled.
                System.Diagnostics.Trace.WriteLine((string)LookupText(137476));
            }

            /// <summary>
            /// Returns the fields parsed from the import, typed as object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetParsedFields(object a)
            {
                return ((QUADEBEX.Handlers.DataHandlers.ImportEventArgs)a).ParsedFieldsCollection;
            }

            /// <summary>
            /// Casts the parsed fields back to a FieldsCollection and passes them to ProcessFields,
            /// which acts on the sentence type.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool DispatchParsedFields(object a)
            {
                return GDTHelper.ProcessFields((QUADEBEX.Data.FieldsCollection)a);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void WriteTrace(object a)
            {
                System.Diagnostics.Trace.WriteLine((string)a);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object LookupText(int a)
            {
                return Resources2.StringTable.ubw(a);
            }
        }
        #endregion
    }

}
