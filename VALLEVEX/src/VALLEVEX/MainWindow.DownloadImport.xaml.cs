/*
 * Saves the open record when the main window closes, finds and downloads Holter records from
 * removable or fixed drives, imports dropped files, and copies a chosen record into the setup's
 * save folder. A download or import first builds a RecordData and passes it to DownloadRecord.
 * DownloadRecord builds a reader, checks the format, shows the confirmation dialogs and copies the
 * file in the background. On success the record goes on to LoadRecord. Long work runs on
 * background tasks while the UI thread keeps pumping, through Yield or DoEvents loops, until
 * isBusy clears or an event is signaled. The isBusy flag, the shared backgroundWorker field and
 * the static FileData, ReportData and ProgramData state link the steps.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Threading;
using System.ComponentModel;

using VALLEVEX.Data;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Report;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;
using VALLEVEX.IO.NR_Recorder.Record;
using VALLEVEX.IO;
using VALLEVEX.IO.Serialization;

using VALLEVEX.Data.PatientManager;

using System.Diagnostics;
using System.Windows.Automation.Peers;

namespace VALLEVEX
{
   public partial class MainWindow : Window
   {
      /// <summary>
      /// Handle the Closing event to avoid closing the main window
      /// </summary>
      internal void HandleWindowClosing(CancelEventArgs a)
      {
         // Bundles the Closing arguments with this window so the save completion handler and the
         // download context can cancel or finish the close later.
         CloseRequest closeRequest = new CloseRequest();
         closeRequest.cancel = a;
         closeRequest.Owner = this;

         // IsCloseRequested is reset to false right after this check, so a close request that set it
         // skips the focus move only once. Every other close moves focus to the start tab.
         if (IsCloseRequested == false)
         {
            tabStart.Focus();
         }
         IsCloseRequested = false;

         // Closing is allowed only when a record is loaded and its file has one of the five
         // accepted extensions. Any other state shows an error and cancels the close.
         bool isKnownRecordFile = false;

         if (Data.Static.FileData.IsInitialized == true)
         {
            // The extension is lower-cased before the checks, so an upper-case extension on disk
            // still matches a lower-case constant.
            string extension = System.IO.Path.GetExtension(Data.Static.FileData.FileName).ToLower();

            isKnownRecordFile = FileHelper.IsFileExtension(extension, IO.Tordalin.TordalinDataReader.FileExtention)
               || FileHelper.IsFileExtension(extension, Resources2.StringTable.ubw(128404))
               || FileHelper.IsFileExtension(extension, DataFileReader.FileExtention)
               || FileHelper.IsFileExtension(extension, Resources2.StringTable.ubw(17488))
               || FileHelper.IsFileExtension(extension, NR_RecorderDataReader.FileExtention);
         }

         if (isKnownRecordFile == false)
         {
            string msgText = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(129002), Resources2.StringTable.ubw(129136));
            string msgCaption = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(128866), Resources2.StringTable.ubw(128976));

            DispatherMessageBox.Show(msgText + Resources2.StringTable.ubw(10672), msgCaption, MessageBoxButton.OK, MessageBoxImage.Hand);

            // A null argument means there is no Closing event to cancel, so the method only shows
            // the message and returns.
            if (a != null)
            {
               a.Cancel = true;
            }
            return;
         }

         AppModeState appModeState = new AppModeState();

         // One worker field is reused across closes: any earlier instance is disposed and a fresh
         // one is built, so handlers attached on a previous close do not fire again.
         if (backgroundWorker != null)
         {
            backgroundWorker.Dispose();
         }

         backgroundWorker = new BackgroundWorker();
         backgroundWorker.WorkerReportsProgress = true;
         backgroundWorker.WorkerSupportsCancellation = true;

         appModeState.IsStandAlone = App.Mode == App.ApplicationMode.StandAlone;

         string currentSavePath = Data.Static.ProgramData.CurrentSetup.SavePath;

         // The study status follows from its state. A positive ID means the study is already
         // stored, so it becomes Confirmed if the report was confirmed this session and Reviewed
         // otherwise. An unsaved study is Analysed if the analysis screen finished, and Downloaded
         // otherwise.
         bool isPatientRecordSavedAfterClose = ReportData.CurrentStudy.ID > 0;

         if (isPatientRecordSavedAfterClose == true)
         {
            if (Nerves.IsReportConfirmedInSession)
            {
               ReportData.CurrentStudy.Status = StudyStatus.Confirmed;
            }
            else
            {
               ReportData.CurrentStudy.Status = StudyStatus.Reviewed;
            }
         }
         else if (ReportData.CurrentAnalysisData.ScreenState == ScreenStates.Analyzed)
         {
            ReportData.CurrentStudy.Status = StudyStatus.Analysed;
         }
         else
         {
            ReportData.CurrentStudy.Status = StudyStatus.Downloaded;
         }

         // The save folder must be set and must exist. If not, the close is cancelled after the
         // study status has already been updated above.
         if ((currentSavePath == String.Empty) || (Directory.Exists(currentSavePath) == false))
         {
            string msgTextPart1 = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(128416), Resources2.StringTable.ubw(128540));
            string msgTextPart2 = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(128582), Resources2.StringTable.ubw(128732));
            string msgCaption = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(128866), Resources2.StringTable.ubw(128976));

            DispatherMessageBox.Show(String.Concat(msgTextPart1, Resources2.StringTable.ubw(94622), msgTextPart2, Resources2.StringTable.ubw(6620)), msgCaption, MessageBoxButton.OK, MessageBoxImage.Hand);

            if (a != null)
            {
               a.Cancel = true;
            }
            return;
         }

         SaveCompletionHandler saveCompletionHandler = new SaveCompletionHandler();
         saveCompletionHandler.StandAlone = appModeState;
         saveCompletionHandler.Flags = closeRequest;
         // Starts unsignaled. The wait loop at the end of this method polls it, and nothing in
         // this method signals it.
         saveCompletionHandler._saveResetEvent = new ManualResetEvent(false);

         // The worker's only job is to hash the loaded record file on a worker thread. Its
         // completion goes to OnSaveCompleted, which holds the close request and the app mode
         // state.
         backgroundWorker.DoWork += delegate(object md5Sender, DoWorkEventArgs md5DoWorkArgs)
         {
            SerializationHelper.GetMd5String(Data.Static.FileData.FileName);
         };

         backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(saveCompletionHandler.OnSaveCompleted);

         // Switches the window into its saving look before any of the waits below.
         DecorationSaving(true);

         // A study without a report file name first needs the record's MD5. The hash is computed
         // as a background task and delivered to ApplyReportMd5 on the download context.
         if (String.IsNullOrEmpty(ReportData.CurrentStudy.ReportFileName) == true)
         {
            DownloadContext downloadContext = new DownloadContext();
            downloadContext.SaveHandler = saveCompletionHandler;
            downloadContext.StandAlone = appModeState;
            downloadContext.Flags = closeRequest;
            // Cleared before the task starts so that only the callback's update can end the spin
            // loop below.
            downloadContext.getMD5 = false;

            // The hash delegate is created once and kept in the pathProvider field for later
            // closes.
            if (pathProvider == null)
            {
               pathProvider = () => SerializationHelper.GetMd5String(Data.Static.FileData.FileName);
            }

            BackgroundTaskManager.RunBackgroundTask<string>(pathProvider, new Action<string>(downloadContext.ApplyReportMd5));

            // Blocks this handler, yielding repeatedly, until getMD5 turns true. The worker below
            // is only started after the hash step.
            while (downloadContext.getMD5 == false)
            {
               Yield(100000L);
            }
         }

         backgroundWorker.RunWorkerAsync();

         // Waits in 27 ms slices and calls DoEvents between them, so the window keeps handling
         // messages until the save completion event is signaled.
         while (saveCompletionHandler._saveResetEvent.WaitOne(27) == false)
         {
            DoEvents();
         }
      }

      #region ButtonHandling

      /// <summary>
      /// Download method
      /// </summary>
      private void OnDownloadClick(object sender, RoutedEventArgs e)
      {
         // Logs the button press, then starts a download with no existing record and no automation
         // status.
         ButtonLog.Instance.Write(Resources2.StringTable.ubw(129194));
         // Passing a null sender means a failed download never takes the Button branch of the
         // error handler.
         Download(null, null, null, true);
      }

      /// <summary>
      /// Searches drives in a fixed order: an NR record on removable drives, then a Tordalin record
      /// on removable drives, then NR on fixed drives, then Tordalin on fixed drives. The first
      /// match wins. A null inRecordData means a new record is created.
      /// </summary>
      public void Download(VALLEVEX.Data.Report.RecordData inRecordData, object sender, VALLEVEX.Controls.AutomationStatus automationStatus, bool isToReadRecordLength = true)
      {
         FileInfo fi = null;
         DriveInfo removableDriveInfo = null;
         DriveInfo fixedDriveInfo = null;

         // A call made while another operation is running is ignored. So is a call made when the
         // loaded record cannot be unloaded.
         if (isBusy)
            return;

         bool isNewRecordData = inRecordData == null;

         // The printer's PDB is unloaded before any search, even if the method then returns
         // without downloading.
         Data.Peripheral.NR_Printer.UnloadPDB();

         if (Data.Static.FileData.IsInitialized)
         {
            if (UnloadRecord() == false)
               return;
         }

         try
         {
            #region Download from NR device (File Drive) or from Tordalin file (File Drive)

            // Reset first, so the type reflects only the drive search made by this call.
            HolterRecordType = RecordType.Other;

            // Each search fills fi and the DriveInfo for its drive class: removable searches fill
            // removableDriveInfo, fixed searches fill fixedDriveInfo. The error handler later
            // reads these to pick its message.
            bool isFoundDataFile = FileHelper.TryToFindNRRecord(DriveType.Removable, ref fi, ref removableDriveInfo);
            if (isFoundDataFile == true)
            {
               HolterRecordType = RecordType.NR;
            }

            if (isFoundDataFile == false)
            {
               isFoundDataFile = FileHelper.TryToFindTordalinRecord(DriveType.Removable, ref fi, ref removableDriveInfo);
               if (isFoundDataFile == true)
               {
                  HolterRecordType = RecordType.Tordalin;
               }
            }

            if (isFoundDataFile == false)
            {
               isFoundDataFile = FileHelper.TryToFindNRRecord(DriveType.Fixed, ref fi, ref fixedDriveInfo);

               if (isFoundDataFile == true)
               {
                  HolterRecordType = RecordType.NR;
               }
            }

            if (isFoundDataFile == false)
            {
               isFoundDataFile = FileHelper.TryToFindTordalinRecord(DriveType.Fixed, ref fi, ref fixedDriveInfo);
               if (isFoundDataFile == true)
               {
                  HolterRecordType = RecordType.Tordalin;
               }
            }

            if (isFoundDataFile == true && String.IsNullOrEmpty(fi.FullName) == false)
            {
               bool isSameSourceRecordExists = false;
               bool isOverwriteSameSourceRecord = false;

               DuplicateRecordMessageBox duplicateRecordMessageBox = null;

               PatientRecord duplicateRecord = null;

               // Hashes the found file and looks for an existing patient record with the same
               // source hash while the please-wait shader is shown. Both results come back through
               // the captured variables.
               PleaseWaitShader.RunSynchronously(delegate
               {
                  string md5 = SerializationHelper.GetMd5String(fi.FullName);
                  isSameSourceRecordExists = RecordsList.patientRecordsManager.TryToPriorityLoadFullPatientRecordFromSource(md5, out duplicateRecord);
               },
                  false);

               // On a duplicate, cancelling the dialog aborts the download. Accepting without
               // overwrite imports a second copy. Accepting with overwrite also removes the old
               // record once the new one has loaded.
               if (isSameSourceRecordExists == true)
               {
                  duplicateRecordMessageBox = new DuplicateRecordMessageBox();
                  duplicateRecordMessageBox.SetOwner(this);

                  if (duplicateRecordMessageBox.ShowDialog() == true)
                  {
                     if (duplicateRecordMessageBox.IsOverwrite == true)
                     {
                        isOverwriteSameSourceRecord = true;
                     }
                  }
                  else
                  {
                     return;
                  }
               }

               VALLEVEX.Data.Report.RecordData recordData;

               if (inRecordData == null)
               {
                  // For a new record the source name goes through the property initializer. For a
                  // passed-in record it is assigned to SourceFileName.
                  recordData = new VALLEVEX.Data.Report.RecordData() { SourceFileName = fi.FullName };
               }
               else
               {
                  recordData = inRecordData;
                  recordData.SourceFileName = fi.FullName;
               }

               string deviceType = String.Empty;

               Type currentReaderType = null;

               // The reader's extension becomes deviceType, which DownloadRecord appends to the
               // target file name. Only NR and Tordalin can reach this point, because a found file
               // always sets one of them.
               switch (HolterRecordType)
               {
                  case RecordType.Tordalin:
                     deviceType = IO.Tordalin.TordalinDataReader.FileExtention;
                     currentReaderType = typeof(IO.Tordalin.TordalinDataReader);
                     break;
                  case RecordType.NR:
                     deviceType = NR_RecorderDataReader.FileExtention;
                     currentReaderType = typeof(NR_RecorderDataReader);
                     break;
               }

               // A new record lets DownloadRecord fill length, ID, gender, date and order from the
               // reader. A passed-in record keeps its own values.
               bool downloadResult = DownloadRecord(ref recordData, isNewRecordData, currentReaderType, deviceType, automationStatus, isToReadRecordLength);

               if (downloadResult == true)
               {
                  string deviceTypeLocalizedString = String.Empty;
                  string deviceNameLocalizedString = String.Empty;
                  switch (HolterRecordType)
                  {
                     case RecordType.Tordalin:
                        // TargetFileName now holds the full saved path built by DownloadRecord, so
                        // the label starts with that path.
                        deviceTypeLocalizedString = recordData.TargetFileName + Resources2.StringTable.ubw(129220);
                        deviceNameLocalizedString = Resources2.StringTable.ubw(129276);
                        break;
                     case RecordType.NR:
                        deviceTypeLocalizedString = recordData.TargetFileName + Resources2.StringTable.ubw(129338);
                        deviceNameLocalizedString = Resources2.StringTable.ubw(129384);
                        break;
                  }

                  LoadRecord(ref recordData, true, deviceType, deviceTypeLocalizedString, currentReaderType, deviceNameLocalizedString);

                  // The old duplicate is only removed outside demo mode, and only after the new
                  // record was loaded.
                  if (isOverwriteSameSourceRecord == true && Demo == false)
                  {
                     RecordsList.patientRecordsManager.RemoveRecordAfterSwitch(duplicateRecord);
                     RecordsList.UpdateCollection();
                  }
               }
               return;
            }
            #endregion

            // Outside app mode 3 the startup sequence is rerun and a bare exception is thrown. It
            // lands in the general catch below, so the Datrix search runs only in mode 3.
            if (App.AppMode != 3)
            {
               RunStartupSequence();
               throw new Exception();
            }

            #region Download Datrix record

            // Datrix searches fill only fi, so neither DriveInfo is set on this path.
            isFoundDataFile = FileHelper.TryToFindDatrixRecord(DriveType.Removable, ref fi);

            if (isFoundDataFile == false)
            {
               isFoundDataFile = FileHelper.TryToFindDatrixRecord(DriveType.Fixed, ref fi);
            }

            if (isFoundDataFile == true && String.IsNullOrEmpty(fi.FullName) == false)
            {
               bool isOverwriteSameSourceRecord = false;

               PatientRecord duplicateRecord = null;

               // Unlike the NR and Tordalin path, the hash here runs on the UI thread without the
               // please-wait shader, and the duplicate lookup goes to the archive.
               string md5 = SerializationHelper.GetMd5String(fi.FullName);

               if (RecordsList.patientRecordsManager.TryGetRecordFromArchive(md5, out duplicateRecord))
               {
                  DuplicateRecordMessageBox duplicateRecordMessageBox = new DuplicateRecordMessageBox();
                  duplicateRecordMessageBox.SetOwner(this);
                  if (duplicateRecordMessageBox.ShowDialog() == true)
                  {
                     if (duplicateRecordMessageBox.IsOverwrite == true)
                     {
                        isOverwriteSameSourceRecord = true;
                     }
                  }
                  else
                  {
                     return;
                  }
               }

               VALLEVEX.Data.Report.RecordData recordData;

               if (inRecordData == null)
               {
                  recordData = new VALLEVEX.Data.Report.RecordData();
                  recordData.SourceFileName = fi.FullName;
               }
               else
               {
                  recordData = inRecordData;
                  recordData.SourceFileName = fi.FullName;
               }

               // Datrix records use their own dialog and load method instead of DownloadRecord and
               // LoadRecord.
               bool downloadResult = ShowRecordDownloadDialog(ref recordData, isNewRecordData);

               if (downloadResult == true)
               {
                  StartRecordLoad(ref recordData, true);
                  if (isOverwriteSameSourceRecord == true && Demo == false)
                  {
                     RecordsList.patientRecordsManager.RemoveRecordAfterSwitch(duplicateRecord);
                     RecordsList.UpdateCollection();
                  }
               }
               return;
            }

            // Reached when no search found a file. The exception is handled by the general catch
            // below.
            throw new System.IO.FileNotFoundException(Resources2.StringTable.ubw(129436));

            #endregion
         }
         catch (FileLoadException fileLoadException)
         {
            string resultMessageCaptionPart1 = (string)LocalizationHelper.GetLocalizedValue("MessageBox_IsNot_Caption_Part1", "Record IN ");
            string resultMessageCaptionPart2 = (string)LocalizationHelper.GetLocalizedValue("MessageBox_IsNot_Caption_Part2", " is not valid!");

            string resultMessagePart = (string)LocalizationHelper.GetLocalizedValue("MessageBox_BecausOf_Message", "Because of: ");

            DispatherMessageBox.Show(String.Concat(resultMessageCaptionPart1, Resources2.StringTable.ubw(94622), resultMessageCaptionPart2, Resources2.StringTable.ubw(6620)),
            resultMessagePart + Resources2.StringTable.ubw(130032) + fileLoadException.Message);

            string msgText = String.Format(Resources2.StringTable.ubw(16804), LocalizationHelper.GetLocalizedValue("MessageBox_Content_Download_Exception_InformationFVisible", Resources2.StringTable.ubw(130156)));

            CustomPopup cpE = new CustomPopup(sender, (GradientBrush)this.TryFindResource(Resources2.StringTable.ubw(4548)), 12d);

            cpE.Show(msgText);
         }
         catch (Exception ex)
         {
            // Every general failure first shows the invalid-record box with the exception message.
            // A second notice then depends on what the search found.
            string resultMessagePart1 = (string)LocalizationHelper.GetLocalizedValue("MessageBox_IsNot_Caption_Part1", "Record IN ");
            string resultMessagePart2 = (string)LocalizationHelper.GetLocalizedValue("MessageBox_IsNot_Caption_Part2", " is not valid!");

            string resultMessagePart = (string)LocalizationHelper.GetLocalizedValue("MessageBox_BecausOf_Message", "Because of: ");

            DispatherMessageBox.Show(String.Concat(resultMessagePart1, Resources2.StringTable.ubw(94622), resultMessagePart2, Resources2.StringTable.ubw(6620)),
            resultMessagePart + Resources2.StringTable.ubw(130032) + ex.Message);

            // With no file but a drive that was searched, the popup reports corrupted files. With
            // a file and a drive, a warning popup appears instead. Either case returns before the
            // Button check.
            if (fi == null)
            {
               if (removableDriveInfo != null || fixedDriveInfo != null)
               {
                  string msgText = String.Format(Resources2.StringTable.ubw(16804), LocalizationHelper.GetLocalizedValue("MessageBox_Content_Download_Exception_CorruptedFiles", "Corrupted files in the device!"));
                  CustomPopup cp = new CustomPopup(sender, (GradientBrush)this.TryFindResource(Resources2.StringTable.ubw(4548)), 12d);

                  cp.Show(msgText);
                  return;
               }
            }
            else
            {
               if (removableDriveInfo != null || fixedDriveInfo != null)
               {
                  string msgText = String.Format(Resources2.StringTable.ubw(16804), LocalizationHelper.GetLocalizedValue("MessageBox_Content_Download_Exception_InformationFVisible", "Warning message"));
                  CustomPopup cpE = new CustomPopup(sender, (GradientBrush)this.FindResource(Resources2.StringTable.ubw(4548)), 12d);

                  cpE.Show(msgText);
                  return;
               }
            }

            // Only a button-originated call gets the nothing-downloaded popup. Other callers fall
            // through to a second message box without the exception text.
            if (sender != null && sender is Button)
            {
               string msgText = String.Format(Resources2.StringTable.ubw(16804), LocalizationHelper.GetLocalizedValue("MessageBox_NoFilesInDrives_Content", "Nothing was downloaded"));
               CustomPopup cpE = new CustomPopup(sender, (GradientBrush)this.TryFindResource(Resources2.StringTable.ubw(4548)), 12d);

               cpE.Show(msgText);
               return;
            }

            DispatherMessageBox.Show(String.Concat(resultMessagePart1, Resources2.StringTable.ubw(94622), resultMessagePart2, Resources2.StringTable.ubw(6620)),
            resultMessagePart,
            MessageBoxButton.OK,
            MessageBoxImage.Asterisk);
         }
         finally
         {
            // Runs on every exit from the try block, including the early returns after the
            // dialogs. It does not run for the returns made before the try.
            GDTHelper.Initialize();
         }
      }

      private void HandleEventNoOp(object sender, EventArgs e)
      {
      }

      #endregion

      #region Import

      /// <summary>
      /// Файл (ы) перетащенный(ые) внутрь окна
      /// </summary>     
      public void Import(string[] fileNames)
      {
         // Import is abandoned unless TryLoadRecord succeeds. The window is disabled for the whole
         // batch and re-enabled in finally, even after a failure.
         if (TryLoadRecord() == false)
            return;

         try
         {
            SetScreenSate(Data.ScreenStates.Start);

            MainWindow.Instance.IsEnabled = false;

            foreach (var item in fileNames)
            {
               // Each dropped file is dispatched by its lower-cased extension. Files matching none
               // of the three branches are skipped, but still get the busy wait and the startup
               // sequence.
               string extension = System.IO.Path.GetExtension(item).ToLower();

               if (FileHelper.IsFileExtension(extension, IO.Tordalin.TordalinDataReader.FileExtention))
               {
                  VALLEVEX.Data.Report.RecordData recordData = new VALLEVEX.Data.Report.RecordData();
                  recordData.SourceFileName = item;

                  Type currentReaderType = typeof(IO.Tordalin.TordalinDataReader);

                  // The dropped file's own extension is passed as deviceType, so the saved copy
                  // keeps it. The true argument makes DownloadRecord take record details from the
                  // reader.
                  bool downloadResult = DownloadRecord(ref recordData, true, currentReaderType, extension, null, true);

                  if (downloadResult == true)
                  {
                     String deviceTypeLocalizedString = recordData.TargetFileName + Resources2.StringTable.ubw(129220);
                     string deviceNameLocalizedString = Resources2.StringTable.ubw(129276);

                     LoadRecord(ref recordData, true, extension, deviceTypeLocalizedString, currentReaderType, deviceNameLocalizedString);
                  }
               }
               else if (extension == NR_RecorderDataReader.FileExtention)
               {
                  VALLEVEX.Data.Report.RecordData recordData = new VALLEVEX.Data.Report.RecordData();
                  recordData.SourceFileName = item;

                  Type currentReaderType = typeof(NR_RecorderDataReader);

                  bool downloadResult = DownloadRecord(ref recordData, true, currentReaderType, extension, null, true);

                  if (downloadResult == true)
                  {
                     string deviceTypeLocalizedString = recordData.TargetFileName + Resources2.StringTable.ubw(129338);

                     string deviceNameLocalizedString = Resources2.StringTable.ubw(129384);

                     LoadRecord(ref recordData, true, extension, deviceTypeLocalizedString, currentReaderType, deviceNameLocalizedString);
                  }
               }
               else if (FileHelper.IsFileExtension(extension, DataFileReader.FileExtention))
               {
                  // ImportDataFile returns the name to load. A null or empty result skips loading
                  // this file.
                  string fileName = ImportDataFile(item);
                  if (String.IsNullOrEmpty(fileName) == false)
                  {
                     LoadFile(fileName, true);
                  }
               }

               // Waits for the current load to finish before resetting to the start sequence and
               // moving to the next file.
               while (isBusy)
               {
                  Yield(100000L);
               }

               RunStartupSequence();
            }
         }
         catch
         {
            MessageBox.Show(Resources2.StringTable.ubw(130452));
         }
         finally
         {
            MainWindow.Instance.IsEnabled = true;
         }
      }

      #endregion

      /// <summary>
      /// Only the Tordalin and NR readers are accepted. The NR reader takes an extra constructor
      /// argument that controls reading the record length.
      /// </summary>
      internal bool DownloadRecord(ref VALLEVEX.Data.Report.RecordData recordData, bool isMultipleSelected, Type currentReadertype, string deviceType, VALLEVEX.Controls.AutomationStatus automationStatus, bool isToReadRecordLength = true)
      {
         // Times the reader construction and the start-time read. The elapsed time is written to
         // the trace output below.
         Stopwatch sw = Stopwatch.StartNew();

         DataReader dataReader;

         DownloadRecordMessageBox downloadRecordMessageBox;

         // Any other reader type throws before any dialog or file access.
         if (currentReadertype != typeof(IO.Tordalin.TordalinDataReader) && currentReadertype != typeof(NR_RecorderDataReader))
         {
            throw new Exception("Неизвестный тип устройства");
         }

         if (currentReadertype == typeof(NR_RecorderDataReader))
         {
            // Both readers are built through reflection with the source path and true. The NR
            // reader also gets isToReadRecordLength as a third constructor argument.
            dataReader = (DataReader)currentReadertype.InvokeMember(String.Empty, System.Reflection.BindingFlags.CreateInstance, null, null, new object[] { recordData.SourceFileName, true, isToReadRecordLength });
         }
         else
         {
            dataReader = (DataReader)currentReadertype.InvokeMember(String.Empty, System.Reflection.BindingFlags.CreateInstance, null, null, new object[] { recordData.SourceFileName, true });
         }

         // The recording date is set for every record, including passed-in ones, before the format
         // check.
         recordData.RecordDate = GetRecordingStartTime(dataReader);

         sw.Stop();
         System.Diagnostics.Trace.WriteLine(String.Concat(new string[] { currentReadertype.FullName, Resources2.StringTable.ubw(130586), recordData.SourceFileName, Resources2.StringTable.ubw(130592), sw.Elapsed.ToString() }));

         downloadRecordMessageBox = new DownloadRecordMessageBox(ref recordData, dataReader);
         downloadRecordMessageBox.SetOwner(Instance);

         // Support is decided per reader: Tordalin records must pass IsEncryptedTordalin and NR
         // records must pass CanUseRecordFormat. A failure shows an error, reruns the startup
         // sequence and returns false.
         bool isRecordSupported = false;
         if (currentReadertype == typeof(IO.Tordalin.TordalinDataReader))
         {
            isRecordSupported = IsEncryptedTordalin(dataReader);
         }
         else if (currentReadertype == typeof(NR_RecorderDataReader))
         {
            isRecordSupported = CanUseRecordFormat(dataReader);
         }

         if (isRecordSupported == false)
         {
            string msgText = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(130618), Resources2.StringTable.ubw(130748));
            string msgCaption = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(14608), Resources2.StringTable.ubw(14714));

            DispatherMessageBox.Show(this, msgText, msgCaption, MessageBoxButton.OK, MessageBoxImage.Hand);

            RunStartupSequence();
            return false;
         }

         // Only new or imported records take length, ID, genders, date and order from the reader.
         // A passed-in record keeps these fields.
         if (isMultipleSelected == true)
         {
            recordData.RecordLengthTicks = (Int64)GetTestElapsedTimeInTicks(dataReader);
            recordData.ID = dataReader.ID;
            recordData.optGender = GetOptGender(dataReader);
            recordData.RecordDate = GetRecordingStartTime(dataReader);
            recordData.Gender = GetGender(dataReader);
            recordData.Order = dataReader.Order;
         }

         // When the message box's own check rejects the record, the user decides through that
         // dialog instead.
         bool isAppropriate = false;
         if (currentReadertype == typeof(IO.Tordalin.TordalinDataReader))
         {
            isAppropriate = downloadRecordMessageBox.IsAppropriateRecords();
         }
         else if (currentReadertype == typeof(NR_RecorderDataReader))
         {
            isAppropriate = downloadRecordMessageBox.IsAppropriateNRRecords();
         }

         if (isAppropriate == false)
         {
            isAppropriate = downloadRecordMessageBox.ShowDialog().Value;
         }

         // The download window is always built, but because of the short-circuit it is only shown
         // when the record was judged appropriate.
         DownloadRecordWindow downloadRecordWindow = new DownloadRecordWindow(ref recordData, NameHelper.GetSimpleSetupName(ProgramData.CurrentSetup));
         downloadRecordWindow.SetOwner(this);

         if (isAppropriate == false || downloadRecordWindow.ShowDialog().Value == false)
         {
            RunStartupSequence();
            return false;
         }

         DownloadResult downloadResult = new DownloadResult();
         downloadResult.Owner = this;

         string filePath = VALLEVEX.Data.Static.ProgramData.CurrentSetup.SavePath;
         // The target name is the chosen name, an underscore, and the current UTC tick count. For
         // example "Rec" with ticks 100 and deviceType ".dat" gives "Rec_100.dat". The tick count
         // is renewed until no file with that name exists in the save folder.
         string targetFileName = recordData.TargetFileName + "_" + System.DateTime.UtcNow.Ticks.ToString();

         while (File.Exists(System.IO.Path.Combine(filePath, targetFileName + deviceType)))
         {
            targetFileName = recordData.TargetFileName + "_" + System.DateTime.UtcNow.Ticks.ToString();
         }

         // From here TargetFileName holds the full path in the save folder, not the bare name the
         // user entered.
         recordData.TargetFileName = System.IO.Path.Combine(filePath, targetFileName + deviceType);

         DecorationPleaseWaitDownloading(true);

         // Cleared before the copy so a failed or unfinished copy returns false.
         downloadResult.downloadOK = false;
         downloadResult._TargetFileName = recordData.TargetFileName;
         downloadResult._SourceFileName = recordData.SourceFileName;

         // CopyFile runs in the background and returns an Exception value, which
         // OnDownloadCompleted receives. The outcome reaches this method only through downloadOK.
         BackgroundTaskManager.RunBackgroundTask<Exception>(new Func<Exception>(downloadResult.CopyFile), new Action<Exception>(downloadResult.OnDownloadCompleted));

         // Pumps until isBusy clears, then yields once more before reading the result.
         while (isBusy)
         {
            Yield(100000L);
         }
         Yield(1000000L);

         // The automation status passed in is filled from the download window even when it is
         // null, as it is for button and import calls.
         downloadRecordWindow.automationControl.FillAutomationStatus(automationStatus);

         return downloadResult.downloadOK;
      }
   }
}
