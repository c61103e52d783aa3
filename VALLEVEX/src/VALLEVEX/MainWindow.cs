/*
 * Gets record files into the setup's save folder and handles parts of the main window's interface.
 * Three import paths each read a source file: ResolveDataFile with a patient dialog,
 * ImportDataFile directly, and ShowRecordDownloadDialog with two record dialogs. Each then builds
 * a target path not yet on disk from the tick count and runs the copy or save through
 * BackgroundTaskManager. It then polls isBusy with Yield and reports success through the helper's
 * downloadOK flag. Rejected files and cancelled dialogs call RunStartupSequence before returning.
 * The other members handle spinners, title-bar drag and maximize, link clicks, argument checks and
 * the open-file dialog.
 */
using DataFiles;
using QUADEBEX;
using VALLEVEX.Controls;
using VALLEVEX.Controls.SpinningDialog;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;
using VALLEVEX.IO;
using VALLEVEX.IO.Tordalin;
using VALLEVEX.IO.DATRIX;
using VALLEVEX.IO.NR_Recorder.Record.Section0.Descriptor;
using VALLEVEX.Test;
using System;
using System.Data;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using StringTable = Resources2.StringTable;

namespace VALLEVEX
{
    public sealed partial class MainWindow : Window
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ResolveDataFile(string fileName, out string firstName, out string lastName, out string patientId)
        {
            // The holder carries the source file name and this window as owner, and it is handed
            // to the copy helper as its Owner below.
            FileNameHolder source = new FileNameHolder();
            source.FileName = fileName;
            source.Owner = this;
            firstName = lastName = patientId = string.Empty;

            Stopwatch stopwatch = Stopwatch.StartNew();
            DataReader reader = new TordalinDataReader(source.FileName, true);
            stopwatch.Stop();
            Trace.WriteLine(string.Concat(StringTable.GetString(130794), stopwatch.Elapsed.ToString()));

            // The dialog is prefilled with the patient fields read from the file, so the user only
            // edits them.
            PatientDialog dialog = new PatientDialog(ProgramData.CurrentSetup.SetFileNameByID);
            dialog.Owner = this;
            dialog.InitializeComponent();
            dialog.FirstName = reader.FirstName;
            dialog.LastName = reader.LastName;
            dialog.ID = reader.ID;

            // The reader is built as a TordalinDataReader, so the cast passed to the check is
            // never null here. A file that fails the check gets an error box and a restart of the
            // startup sequence, and the method returns null.
            if (!IsEncryptedTordalin(reader as TordalinDataReader))
            {
                string message = LocalizationHelper.GetLocalizedValue(StringTable.GetString(130618), StringTable.GetString(130748));
                string caption = LocalizationHelper.GetLocalizedValue(StringTable.GetString(14608), StringTable.GetString(14714));
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                RunStartupSequence();
                return null;
            }

            // When the dialog reports that no validation is needed it is never shown, and the
            // values read from the file pass straight through. Otherwise closing it with anything
            // but a positive result cancels the import.
            if (!dialog.NeedValidation())
            {
                bool? result = dialog.ShowDialog();
                if (!result.Value)
                {
                    RunStartupSequence();
                    return null;
                }
            }

            RecordFileCopy download = new RecordFileCopy();
            download.Owner = source;
            // The out values are only set from the dialog past this point; every earlier return
            // leaves them as the empty strings set at the top.
            firstName = dialog.FirstName;
            lastName = dialog.LastName;
            patientId = dialog.ID;
            string targetName = dialog.FileName;
            // Each match of a string-table pattern in the chosen name is turned into the
            // placeholder token, so the tick count later lands in those spots.
            targetName = Regex.Replace(targetName, StringTable.GetString(130842), StringTable.GetString(6626));
            if (string.IsNullOrEmpty(targetName))
            {
                // A name left empty after the replacement falls back to a default name from the
                // string table.
                targetName = StringTable.GetString(130862);
            }

            string savePath = ProgramData.CurrentSetup.SavePath;
            // Each candidate name takes the template's placeholder token, found by
            // StringTable.GetString(6626), and puts the current tick count in its place. Ticks
            // change every 100 ns, so the loop below usually leaves after one or two tries. If the
            // template holds no placeholder, a retry adds one at the end.
            download.uniqueValidFileName = targetName.Replace(StringTable.GetString(6626), DateTime.Now.Ticks.ToString());
            while (File.Exists(Path.Combine(savePath, download.uniqueValidFileName + StringTable.GetString(130882))))
            {
                download.uniqueValidFileName = ReplacePlaceholder(targetName, DateTime.Now.Ticks.ToString());
            }
            // From here uniqueValidFileName holds the full target path with its extension, not
            // just the name.
            download.uniqueValidFileName = Path.Combine(savePath, download.uniqueValidFileName + StringTable.GetString(130882));

            DecorationPleaseWaitDownloading(true);
            // downloadOK is reset before the copy starts, so a copy that never reports success
            // makes the method return null.
            download.downloadOK = false;
            BackgroundTaskManager.RunBackgroundTask<Exception>(new Func<Exception>(download.CopyFile), new Action<Exception>(download.OnCopyCompleted));
            // The loop polls isBusy, which nothing in this method clears, and calls Yield between
            // polls so the window keeps responding while the background copy runs. A longer Yield
            // follows once the flag drops.
            while (isBusy)
            {
                Yield(100000L);
            }
            Yield(1000000L);
            if (download.downloadOK)
            {
                return download.uniqueValidFileName;
            }
            return null;
        }

        /// <summary>
        /// A retry's name: the name with ticks in place of the placeholder token. A name without the
        /// token gets one at its end first, so each retry gives a new name.
        /// </summary>
        private static string ReplacePlaceholder(string name, string ticks)
        {
            string placeholder = StringTable.GetString(6626);
            return (name.Contains(placeholder) ? name : name + placeholder).Replace(placeholder, ticks);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CanUseRecordFormat(DataReader reader)
        {
            Model model;
            Enum.TryParse<Model>(reader.DeviceModel, out model);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsEncryptedTordalin(DataReader reader)
        {
            // This cast assumes a TordalinDataReader. Any other reader type gives null here and
            // throws on the property access.
            bool isEncrypted = (reader as TordalinDataReader).IsEncrypted;
            if (isEncrypted)
            {
                return true;
            }
            // A reader that isn't encrypted still passes when its device model, lowercased,
            // contains a string-table value, or when the app runs in mode 3.
            if (reader.DeviceModel.ToLower().Contains(StringTable.GetString(130894)))
            {
                return true;
            }
            return App.AppMode == 3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ImportDataFile(string fileName)
        {
            CopyFallbackDownloader download = new CopyFallbackDownloader();
            download.FileName = fileName;
            download.Owner = this;

            Stopwatch stopwatch = Stopwatch.StartNew();
            DataReader reader = null;
            try
            {
                // Only the reader's construction is guarded. If it throws, the startup sequence
                // restarts and an error box shows the exception message and the file name, then
                // the method returns null.
                reader = new DataFileReader(download.FileName, true);
            }
            catch (Exception ex)
            {
                RunStartupSequence();
                string message = string.Format(StringTable.GetString(130910), ex.Message, StringTable.GetString(130970), download.FileName);
                MessageBox.Show(message, StringTable.GetString(131044), MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
            stopwatch.Stop();
            Trace.WriteLine(string.Concat(StringTable.GetString(131060), stopwatch.Elapsed.ToString()));

            string savePath = ProgramData.CurrentSetup.SavePath;
            // The target name comes from the reader's FileName without extension, so the imported
            // copy keeps the source's base name plus ticks.
            string baseName = Path.GetFileNameWithoutExtension(reader.FileName);
            download.uniqueValidFileName = baseName.Replace(StringTable.GetString(6626), DateTime.Now.Ticks.ToString());
            while (File.Exists(Path.Combine(savePath, download.uniqueValidFileName + StringTable.GetString(131100))))
            {
                download.uniqueValidFileName = ReplacePlaceholder(baseName, DateTime.Now.Ticks.ToString());
            }
            download.uniqueValidFileName = Path.Combine(savePath, download.uniqueValidFileName + StringTable.GetString(131100));

            DecorationPleaseWaitDownloading(true);
            download.downloadOK = false;
            BackgroundTaskManager.RunBackgroundTask<Exception>(new Func<Exception>(download.CopyFile), new Action<Exception>(download.OnCopyCompleted));
            while (isBusy)
            {
                Yield(100000L);
            }
            Yield(1000000L);
            if (!download.downloadOK)
            {
                return null;
            }
            return download.uniqueValidFileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ShowRecordDownloadDialog(ref RecordData record, bool copyPatientData)
        {
            // This path is only open in app mode 3; any other mode gets the same error box as an
            // unencrypted file in ResolveDataFile.
            if (App.AppMode != 3)
            {
                string message = LocalizationHelper.GetLocalizedValue(StringTable.GetString(130618), StringTable.GetString(130748));
                string caption = LocalizationHelper.GetLocalizedValue(StringTable.GetString(14608), StringTable.GetString(14714));
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                RunStartupSequence();
                return false;
            }

            DataReader reader = new DatrixReader(record.SourceFileName, true);
            // record is passed by ref, so the record date and every field set below reach the
            // caller even when the method returns false.
            record.RecordDate = reader.BaseDateTime;
            DownloadRecordMessageBox messageBox = new DownloadRecordMessageBox(ref record, reader);
            messageBox.Owner = Instance;

            // With copyPatientData the patient fields in the record are overwritten from the file,
            // and the record date is set a second time from the same value.
            if (copyPatientData)
            {
                record.FirstName = reader.FirstName;
                record.LastName = reader.LastName;
                record.ID = reader.ID;
                record.DOB = reader.DOB;
                record.RecordDate = reader.BaseDateTime;
                record.Gender = reader.Gender;
            }

            // The message box only appears when the records are not judged appropriate, and the
            // user's answer then decides.
            bool isAppropriate = messageBox.IsAppropriateRecords();
            if (!isAppropriate)
            {
                bool? result = messageBox.ShowDialog();
                isAppropriate = result.Value;
            }

            DownloadRecordWindow downloadWindow = new DownloadRecordWindow(ref record, ProgramData.CurrentSetup.SetFileNameByID);
            downloadWindow.Owner = this;
            // Because of the short-circuit, the download window is only shown when the records
            // were accepted; a refusal at either step restarts the startup sequence.
            if (!isAppropriate || !downloadWindow.ShowDialog().Value)
            {
                RunStartupSequence();
                return false;
            }

            RecordDownloadContext download = new RecordDownloadContext();
            download.Owner = this;
            download.savePath = ProgramData.CurrentSetup.SavePath;
            download.uniqueExt = DateTime.Now.Ticks.ToString();

            // The first candidate joins the target name, token, source base name, token and ticks.
            // With the token written as T, target "Smith" and source "rec01.dat" give
            // "SmithTrec01T" followed by the ticks.
            string[] nameParts = new string[5];
            nameParts[0] = record.TargetFileName;
            nameParts[1] = StringTable.GetString(6626);
            nameParts[2] = Path.GetFileNameWithoutExtension(reader.FileName);
            nameParts[3] = StringTable.GetString(6626);
            nameParts[4] = download.uniqueExt;
            string targetName = string.Concat(nameParts);

            while (File.Exists(Path.Combine(download.savePath, targetName + StringTable.GetString(131112))))
            {
                download.uniqueExt = DateTime.Now.Ticks.ToString();
                // Retries build the name from record.TargetFileName, replacing the placeholder with the
                // new ticks. That gives a different pattern from the first candidate.
                targetName = ReplacePlaceholder(record.TargetFileName, download.uniqueExt);
            }

            // The name the user picked is kept before record.TargetFileName is overwritten with the full
            // target path.
            download.originalTargetFileName = record.TargetFileName;
            // The record now holds the full target path with extension, which is also handed to
            // the save context below.
            record.TargetFileName = Path.Combine(download.savePath, targetName + StringTable.GetString(131112));
            // The reader was built as a DatrixReader, so this cast is never null; the flag tells
            // the save whether the data is in the VX3Plus format.
            download.isVX3Plus = (reader as DatrixReader).DataFormat == VALLEVEX.IO.DATRIX.DataFormat.VX3Plus;
            DecorationPleaseWaitDownloading(true);
            download.downloadOK = false;
            download._TargetFileName = record.TargetFileName;
            download._SourceFileName = record.SourceFileName;
            // The save runs in the background and is polled through isBusy, as in the other two
            // import paths; the result is downloadOK as set by the save's completion callback.
            BackgroundTaskManager.RunBackgroundTask<Exception>(new Func<Exception>(download.SaveFile), new Action<Exception>(download.OnSaveCompleted));
            while (isBusy)
            {
                Yield(100000L);
            }
            Yield(1000000L);
            return download.downloadOK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSpinnerMessages(object sender, EventArgs e)
        {
            // Each of the six spinners gets its message from a localized value built from a pair
            // of string-table entries.
            PrimarySpinner.UpdateMessage(LocalizationHelper.GetLocalizedValue(StringTable.GetString(125118), StringTable.GetString(125234)));
            SpinnerControl.UpdateMessage(LocalizationHelper.GetLocalizedValue(StringTable.GetString(125266), StringTable.GetString(125384)));
            DownloadSpinner.UpdateMessage(LocalizationHelper.GetLocalizedValue(StringTable.GetString(125418), StringTable.GetString(125558)));
            ValidationSpinner.UpdateMessage(LocalizationHelper.GetLocalizedValue(StringTable.GetString(125618), StringTable.GetString(125756)));
            ReadSpinner.UpdateMessage(LocalizationHelper.GetLocalizedValue(StringTable.GetString(2236), StringTable.GetString(2352)));
            FinishSpinner.UpdateMessage(LocalizationHelper.GetLocalizedValue(StringTable.GetString(125814), StringTable.GetString(125952)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Handled is cleared before the base call, so the base handling sees the key as not
            // yet handled.
            e.Handled = false;
            base.OnPreviewKeyDown(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OpenPrepareRecorderDialog(RecordData recordData, object sender = null)
        {
            try
            {
                // The busy state entered here is always left in the finally block, even when the
                // window's constructor or ShowDialog throws.
                EnterBusyState();
                if (recordData == null)
                {
                    recordData = new RecordData();
                }
                PrepareRecorderWorklistShaderWindow window = new PrepareRecorderWorklistShaderWindow(ProgramData.CurrentSetup.SetFileNameByID, recordData);
                window.Owner = Instance;
                // With no records nothing is shown as a dialog; a popup styled by a brush resource
                // appears only when a sender was passed to anchor it. Both branches return true.
                if (!window.HasRecords)
                {
                    if (sender != null)
                    {
                        string message = string.Format(StringTable.GetString(16804), LocalizationHelper.GetLocalizedValue(StringTable.GetString(19698), StringTable.GetString(19812)));
                        CustomPopup popup = new CustomPopup(sender, (GradientBrush)Instance.FindResource(StringTable.GetString(4548)), 14d);
                        popup.Show(message);
                    }
                }
                else
                {
                    window.ShowDialog();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is only traced, and false tells the caller the dialog could not be
                // run.
                Trace.WriteLine(string.Concat(StringTable.GetString(131124), ex.Message));
                return false;
            }
            finally
            {
                LeaveBusyState();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool TryLoadRecord()
        {
            bool result = false;
            try
            {
                // An exception from PrepareAnalysis is shown with its message put in place of a
                // token in the localized text, and it counts as a failed load.
                result = PrepareAnalysis(true);
            }
            catch (Exception ex)
            {
                string message = LocalizationHelper.GetLocalizedValue(StringTable.GetString(131202), StringTable.GetString(131322));
                string caption = LocalizationHelper.GetLocalizedValue(StringTable.GetString(20810), StringTable.GetString(4098));
                MessageBox.Show(message.Replace(StringTable.GetString(131360), ex.Message), caption, MessageBoxButton.OK, MessageBoxImage.Hand);
                result = false;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanLoadRecordByArguments()
        {
            try
            {
                // Exactly five tokens are required. Tokens 1 and 2 are stripped of a string-table
                // substring in place in the shared static array, so later readers see the stripped
                // values. The result only says whether token 1 names an existing file.
                if (EntryPoint.filterTokens.Length == 5)
                {
                    EntryPoint.filterTokens[1] = EntryPoint.filterTokens[1].Replace(StringTable.GetString(126042), "");
                    EntryPoint.filterTokens[2] = EntryPoint.filterTokens[2].Replace(StringTable.GetString(126042), "");
                    return File.Exists(EntryPoint.filterTokens[1]);
                }
                Trace.WriteLine(StringTable.GetString(131372));
                return false;
            }
            catch
            {
                Trace.WriteLine(StringTable.GetString(131422));
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlaceholderClick(object sender, RoutedEventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNewFileLoaded(object sender, EventArgs e)
        {
            // A newly loaded file enables the start-next button, rebuilds the channel view and
            // sets the analysis controls from whether the file is already analysed.
            hasStartedNext = true;
            StartNextButton.IsEnabled = true;
            ResetChannelView();
            RefreshChannels();
            UpdateAnalysisControls(!FileData.IsAnalised);

            // A record is shown filtered when the setup's filters are on, as Settings filters it:
            // under the wait shader, at the mains frequency in use (ProgressPercent), and a failed
            // run is traced and leaves the record unfiltered.
            var setup = ProgramData.CurrentSetup;
            if (AccessorHolder.FieldAccessors.IsFiltersEnabled(setup))
            {
                PleaseWaitShader.RunSynchronously(() =>
                {
                    try
                    {
                        // The noise argument is the mains frequency cast to int when noise
                        // filtering is on, and 0 when it is off.
                        RunAnalysis(AccessorHolder.FieldAccessors.IsEmgEnabled(setup), AccessorHolder.FieldAccessors.IsNoiseEnabled(setup) ? (int)ProgressPercent : 0, AccessorHolder.FieldAccessors.IsBlfEnabled(setup), ProgressPercent);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(LocalizationHelper.GetLocalizedValue("ExceptionInfo") + ex.ToString());
                        FileData.FilteredFBuffer = null;
                    }
                }, false);
                // The signal is redrawn after the filter run whether or not it failed.
                RedrawSignal();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The target comes from the link control's own NavigateUri rather than from the
                // event arguments. Any failure to start the process is swallowed, and the event is
                // only marked handled on success.
                string url = lanriviaLinkIm.NavigateUri.ToString();
                Process.Start(new ProcessStartInfo(url));
                e.Handled = true;
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTitleBarMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles between maximized and normal and skips the drag; any other
            // press starts a window drag.
            if (e.ClickCount == 2)
            {
                if (WindowState == WindowState.Maximized)
                {
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                }
                return;
            }
            DragMove();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnLoadEcgClicked(object sender, RoutedEventArgs e)
        {
            // LoadECGFile runs whatever TryLoadRecord returns.
            TryLoadRecord();
            LoadECGFile();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOpenFileClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A block is allocated before the dialog opens; the finally block releases it on
                // every path, including cancel and a throwing dialog or import.
                EntryPoint.bufferHandle = EntryPoint.AllocateUnmanagedBlock();
                using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    // The filter is a string-table format filled with the supported extensions.
                    // The dialog opens in the save folder and allows several files, all of which
                    // are passed to Import.
                    dialog.Filter = string.Format(StringTable.GetString(131494), GetSupportedExtensions());
                    dialog.InitialDirectory = ProgramData.CurrentSetup.SavePath;
                    dialog.Title = LocalizationHelper.GetLocalizedValue(StringTable.GetString(131632), StringTable.GetString(131044));
                    dialog.Multiselect = true;
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        EntryPoint.ReleaseUnmanagedBlock();
                        Import(dialog.FileNames);
                    }
                }
            }
            finally
            {
                EntryPoint.ReleaseUnmanagedBlock();
            }
        }
    }
}
