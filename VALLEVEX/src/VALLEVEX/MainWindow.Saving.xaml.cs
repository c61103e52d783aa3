/*
 * Saves the current report and copies a source recording to a target path, each on a
 * BackgroundWorker so the slow file work stays off the UI thread. SaveAsync runs SaveAction in the
 * background. When it finishes, it reports errors, clears the modified flag on success, may close
 * the window, and then signals the caller's ManualResetEvent. SaveToPdfFile renders the report to
 * a GUID-named PDF, optionally stores that file's MD5 on the current study, and returns the
 * transformed local path, or null on failure. CopyAndOpenFolderAsync looks up an existing record
 * by the source file's MD5 and copies the file either way; the two branches differ in how they
 * dispatch the work and word their errors.
 */
using System;
using System.Windows;
using ECGalgProc.Detection;
using System.ComponentModel;
using ECGalgProc.Detection.Data.Analysis;
using VALLEVEX;
using VALLEVEX.IO.Serialization;
using System.Windows.Controls.Primitives;
using VALLEVEX.Controls;
using System.Diagnostics;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;
using System.Printing;
using System.IO;
using System.Windows.Controls;
using VALLEVEX.Data.PatientManager;
using System.Diagnostics.Eventing;
using VALLEVEX.Data.Report;
using System.Threading;
using System.Net.Sockets;
using System.Collections.Concurrent;

namespace VALLEVEX
{
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// The caller's event is set in the finally block of the completion handler, so it is
        /// released whether the save succeeds, fails or the completion code itself throws. A thread
        /// waiting on it resumes only after the window may already have been closed.
        /// </summary>
        public void SaveAsync(System.Threading.ManualResetEvent saveResetEvent)
        {
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += (s, args) =>
            {
                // Exceptions thrown by SaveAction are caught by BackgroundWorker and arrive as
                // args.Error in the completion handler rather than escaping the worker thread.
                this.SaveAction();
            };

            worker.ProgressChanged += (s, args) =>
            {
                // Progress updates are dropped while the shared cancel flag is set.
                if (cancel != null && cancel.Cancel == true) { return; }
                UpdateSaveProgress(args.ProgressPercentage);
            };

            worker.RunWorkerCompleted += (s, args) =>
            {
                try
                {
                    // The shared cancel flag is reset first, so in the finally block it reads true
                    // only after an error in this completion and false otherwise.
                    if (cancel != null)
                        cancel.Cancel = false;

                    if (args.Cancelled == false && args.Error != null)
                    {
                        Controls.DispatherMessageBox.Show(args.Error.Message,
                            this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);

                        if (cancel != null)
                            cancel.Cancel = true;
                    }
                    // Cleared only after a successful save, so a failed save leaves the report
                    // marked as modified.
                    if (args.Cancelled == false && args.Error == null)
                        VALLEVEX.Data.Nerves.IsModified = false;
                    System.Diagnostics.Trace.WriteLine(LocalizationHelper.GetLocalizedValue(@"Report_s1", "Save_On_"));
                }
                catch (Exception ex)
                {
                    Controls.DispatherMessageBox.Show(ex.Message,
                        this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);

                    if (cancel != null)
                        cancel.Cancel = true;
                }
                finally
                {
                    IsClosing = false;
                    DecorationSaving(false);
                    // The window closes only when a cancel object exists and no error occurred;
                    // with cancel null the window stays open even after a successful save.
                    if (cancel != null && cancel.Cancel == false)
                    {
                        IsShutdownRequested = false;

                        this.Close();
                    }
                    // In standalone mode the download-complete trigger fires after every save
                    // attempt, successful or not.
                    if (IsStandAlone)
                        Data.Nerves.DownloadCompleteTrigger();

                    saveResetEvent.Set();
                }
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Saves to PDF file.
        /// </summary>
        /// <returns>The to PDF file.</returns>
        /// <param name="fileName">File name.</param>
        private string SaveToPdfFile(string fileName, bool getMD5 = true)
        {
            try
            {
                // fileName is passed only to SaveToPdf; the document is then written under a newly
                // generated name.
                PdfDocument document = this.SaveToPdf(fileName);

                //Create a unique filename.
                fileName = "PDF" + Guid.NewGuid().ToString() + ".pdf";
                // The name is relative, so the PDF lands in the process's current directory, e.g.
                // "PDF" followed by a 36-character GUID string and ".pdf".
                document.Save(fileName);

                if (getMD5)
                {
                    // The MD5 is computed from the PDF just saved and replaces the study's
                    // SourceFileMD5.
                    VALLEVEX.Data.Static.ReportData.CurrentStudy.SourceFileMD5 = this.RecordsList.ECGRecord.RetrieveMd5(fileName);
                    System.Diagnostics.Trace.WriteLine("Get SourceFileMD5: " + VALLEVEX.Data.Static.ReportData.CurrentStudy.SourceFileMD5);
                }

                // The name is made absolute and wrapped as a file URI so PathTransform can map it;
                // the returned value is that URI's LocalPath.
                Uri uri = new Uri(Path.GetFullPath(fileName));
                uri = VALLEVEX.Data.Nerves.PathTransform(uri);

                fileName = uri.LocalPath;
                return fileName;
            }
            catch (Exception)
            {
                // Any failure in rendering, saving, hashing or the path transform yields null
                // instead of an exception, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// ensureDirectryAction runs on the worker thread before the copy; an exception from it
        /// surfaces as args.Error and is handled like a copy failure.
        /// </summary>
        public void CopyAndOpenFolderAsync(Action ensureDirectryAction, string sourcePath, string targetFileName, bool getMD5 = true)
        {
            var fileInfo = new FileInfo(sourcePath);
            PatientRecord duplicateRecord;
            // The source is hashed by its full path to find a patient record already created from
            // the same file; both outcomes still copy the file.
            var isSameSourceRecordExists = this.RecordsList.patientRecordsManager.TryGetRecordBySourceFileMd5(
                SerializationHelper.GetMd5String(fileInfo.FullName), out duplicateRecord);
            if (isSameSourceRecordExists)
            {
                try
                {
                    // In this branch the wait decoration and the worker start are both queued to
                    // the Dispatcher, so the completion handler runs on the UI thread even if this
                    // method is called from another thread.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        this.DecorationPleaseWaitDownloading(true);
                    }));

                    BackgroundWorker worker = new BackgroundWorker();
                    bool downloadOK = false;
                    worker.DoWork += (s, args) =>
                    {
                        ensureDirectryAction();

                        //download simply the original source
                        args.Result = ((Func<Exception>)(() =>
                        {
                            try
                            {
                                File.Copy(sourcePath, targetFileName);
                            }
                            catch (Exception ex)
                            {
                                return ex;
                            }
                            return null;
                        }))();
                    };

                    worker.RunWorkerCompleted += (s, args) =>
                        {
                            // An error from DoWork itself, such as one from ensureDirectryAction,
                            // takes precedence over the copy exception stored in Result.
                            var result = args.Error ?? (args.Result as Exception);
                            if (result == null)
                            {
                                downloadOK = true;
                            }
                            else
                            {
                                // On any failure the startup sequence runs again before the
                                // message is shown.
                                this.RunStartupSequence();

                                Exception ex = result;
                                // Access-denied failures get a separate localized message about
                                // write permissions; all other errors show the exception message
                                // with a fixed key appended.
                                if (ex is UnauthorizedAccessException)
                                {
                                    var msg = LocalizationHelper.GetLocalizedValue(@"NHLib_Du",
                                        "文件无法写入磁盘!\n 请检查您的相关访问权限设置!");

                                    Controls.DispatherMessageBox.Show(result.Message + string.Format("文件被占用{0}", msg),
                                        LocalizationHelper.GetLocalizedValue("VALLEVEX_k1", "错误"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                }
                                else
                                {
                                    Controls.DispatherMessageBox.Show(ex.Message + "NHLib_Du",
                                        LocalizationHelper.GetLocalizedValue("VALLEVEX_k1", "错误"), MessageBoxButton.OK, MessageBoxImage.Hand);
                                }

                                downloadOK = false;
                            }

                            // The decoration is cleared on both outcomes; the USB popup appears
                            // only after a successful copy.
                            this.DecorationPleaseWaitDownloading(false);

                            if (downloadOK)
                            {
                                this.USBNotNecessaryPopup();
                            }
                        };

                    this.Dispatcher.BeginInvoke((Action)(() => worker.RunWorkerAsync()));
                }
                catch (Exception ex)
                {
                    // Only exceptions raised while setting up and queuing the work are caught
                    // here; copy failures are reported by the completion handler.
                    Controls.DispatherMessageBox.Show(ex.Message);
                }
            }
            else
            {
                // Unlike the matching branch, this one shows the decoration and starts the worker
                // directly on the calling thread.
                this.DecorationPleaseWaitDownloading(true);

                BackgroundWorker worker = new BackgroundWorker();
                bool downloadOK = false;
                worker.DoWork += (s, args) =>
                {
                    ensureDirectryAction();

                    //download simply the original source
                    args.Result = ((Func<Exception>)(() =>
                        {
                            try
                            {
                                // Copies from the full path resolved when fileInfo was created,
                                // under the same no-overwrite rule.
                                File.Copy(fileInfo.FullName, targetFileName);
                            }
                            catch (Exception ex)
                            {
                                return ex;
                            }
                            return null;
                        }))();
                };

                worker.RunWorkerCompleted += (s, args) =>
                {
                    var result = args.Error ?? (args.Result as Exception);
                    if (result == null)
                    {
                        downloadOK = true;
                    }
                    else
                    {
                        this.RunStartupSequence();

                        // Failures in this branch are not split by exception type.
                        Controls.DispatherMessageBox.Show(result.Message + "ReportTemplate_e7",
                            LocalizationHelper.GetLocalizedValue("VALLEVEX_k1", "错误"), MessageBoxButton.OK, MessageBoxImage.Hand);

                        downloadOK = false;
                    }

                    this.DecorationPleaseWaitDownloading(false);

                    if (downloadOK)
                    {
                        this.USBNotNecessaryPopup();
                    }
                };

                worker.RunWorkerAsync();
            }
        }
    }
}
