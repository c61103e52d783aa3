using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using Archiving;
using VALLEVEX.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;

namespace VALLEVEX
{
    /// <summary>
    /// The state the download, import and save methods hand to their background work
    /// (MainWindow.cs ResolveDataFile, ImportDataFile, ShowRecordDownloadDialog; MainWindow.DownloadImport.xaml.cs
    /// DownloadRecord and HandleWindowClosing).
    /// </summary>
    public sealed partial class MainWindow
    {
        /// <summary>
        /// The end of a background copy: a failed copy sends the window back to its start and
        /// shows the error. The overlay is lifted either way, which ends the caller's wait on
        /// isBusy. True when the copy succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EndCopy(Exception ex)
        {
            if (ex != null)
            {
                RunStartupSequence();
                DispatherMessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            DecorationPleaseWaitDownloading(false);
            return ex == null;
        }

        /// <summary>Copies a file; the failure is returned, not thrown.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Exception CopyRecordFile(string sourceFileName, string targetFileName)
        {
            try
            {
                File.Copy(sourceFileName, targetFileName);
            }
            catch (Exception ex)
            {
                return ex;
            }
            return null;
        }

        /// <summary>The record file ResolveDataFile works on.</summary>
        private sealed class FileNameHolder
        {
            public string FileName;

            public MainWindow Owner;
        }

        /// <summary>ResolveDataFile's copy of the record into the save folder.</summary>
        private sealed class RecordFileCopy
        {
            public FileNameHolder Owner;

            public string uniqueValidFileName;

            public bool downloadOK;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Exception CopyFile()
            {
                return CopyRecordFile(Owner.FileName, uniqueValidFileName);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnCopyCompleted(Exception ex)
            {
                downloadOK = Owner.Owner.EndCopy(ex);
            }
        }

        /// <summary>ImportDataFile's copy of the imported file into the save folder.</summary>
        private sealed class CopyFallbackDownloader
        {
            public string FileName;

            public MainWindow Owner;

            public string uniqueValidFileName;

            public bool downloadOK;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Exception CopyFile()
            {
                return CopyRecordFile(FileName, uniqueValidFileName);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnCopyCompleted(Exception ex)
            {
                downloadOK = Owner.EndCopy(ex);
            }
        }

        /// <summary>
        /// ShowRecordDownloadDialog's copy of a Datrix record into the save folder. A VX3Plus
        /// record keeps its header in a second file, which is copied along under the name the
        /// reader looks for beside the copied record.
        /// </summary>
        private sealed class RecordDownloadContext
        {
            public MainWindow Owner;

            public string savePath;

            public string uniqueExt;

            /// <summary>The record name the user chose, before it became the full target path.</summary>
            public string originalTargetFileName;

            public bool isVX3Plus;

            public bool downloadOK;

            public string _TargetFileName;

            public string _SourceFileName;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Exception SaveFile()
            {
                Exception ex = CopyRecordFile(_SourceFileName, _TargetFileName);
                if (ex == null && isVX3Plus)
                {
                    string header = HeaderFileName(_SourceFileName);
                    if (File.Exists(header))
                    {
                        ex = CopyRecordFile(header, HeaderFileName(_TargetFileName));
                    }
                }
                return ex;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnSaveCompleted(Exception ex)
            {
                downloadOK = Owner.EndCopy(ex);
            }

            /// <summary>
            /// Where DataFiles.DatrixReader looks for the header of a VX3Plus record file: the
            /// fixed header name beside it, or, for a name of more than two parts, its first part
            /// and last part joined into the header name.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private static string HeaderFileName(string fileName)
            {
                string path = Path.GetDirectoryName(fileName);
                string header = Path.Combine(path, Resources2.StringTable.ubw(66398));
                string nonExtName = Path.GetFileNameWithoutExtension(fileName);
                if (!nonExtName.Equals(Resources2.StringTable.ubw(66422), StringComparison.InvariantCultureIgnoreCase) &&
                    !nonExtName.Equals(Resources2.StringTable.ubw(66440), StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] fileNameParts = nonExtName.Split(Resources2.StringTable.ubw(6626).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (fileNameParts.Length > 2)
                    {
                        header = Path.Combine(path, fileNameParts[0] + Resources2.StringTable.ubw(66454) + fileNameParts[fileNameParts.Length - 1] + Resources2.StringTable.ubw(17488));
                    }
                }
                return header;
            }
        }

        /// <summary>DownloadRecord's copy of the recorder's record into the save folder.</summary>
        private sealed class DownloadResult
        {
            public MainWindow Owner;

            public bool downloadOK;

            public string _TargetFileName;

            public string _SourceFileName;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Exception CopyFile()
            {
                return CopyRecordFile(_SourceFileName, _TargetFileName);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnDownloadCompleted(Exception ex)
            {
                downloadOK = Owner.EndCopy(ex);
            }
        }

        /// <summary>Whether the study is saved in stand-alone mode (HandleWindowClosing).</summary>
        private sealed class AppModeState
        {
            public bool IsStandAlone;
        }

        /// <summary>
        /// HandleWindowClosing's wait for the MD5 of the loaded record, which becomes the study's
        /// source MD5 before the save starts.
        /// </summary>
        private sealed class DownloadContext
        {
            public SaveCompletionHandler SaveHandler;

            public AppModeState StandAlone;

            public CloseRequest Flags;

            public bool getMD5;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ApplyReportMd5(string md5)
            {
                ReportData.CurrentStudy.SourceFileMD5 = md5;
                getMD5 = true;
            }
        }

        /// <summary>
        /// The end of HandleWindowClosing's save: the study (patient, study, analysis, beats,
        /// templates, events and noise) is written to the temp folder under the record's name,
        /// where ExportReportFiles and ArchivePackageFiles take it from. A failed save is shown and
        /// cancels the close; the reset event releases the waiting HandleWindowClosing in every
        /// case.
        /// </summary>
        private sealed class SaveCompletionHandler
        {
            public AppModeState StandAlone;

            public CloseRequest Flags;

            public ManualResetEvent _saveResetEvent;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnSaveCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                try
                {
                    if (e.Error != null)
                    {
                        throw e.Error;
                    }
                    SerializationEngine.ExportReportData(Path.Combine(Path.GetTempPath(),
                        Path.GetFileNameWithoutExtension(FileData.FileName) + Resources2.StringTable.GetString(40794)));
                    Nerves.IsModified = false;
                    // The saved study's result goes back to the practice software (GDT auto export);
                    // a failed export is traced, as the GDT code traces its own, and the save stands.
                    if (ProgramData.CurrentSetup.GDTIsAutoExport)
                    {
                        try
                        {
                            Data.Tools.GDTHelper.ExportCurrentStudy();
                        }
                        catch (Exception exportError)
                        {
                            Data.Tools.GDTHelper.LogMessage("GDT export failed: " + exportError.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    DispatherMessageBox.Show(ex.Message, Flags.Owner.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    if (Flags.cancel != null)
                    {
                        Flags.cancel.Cancel = true;
                    }
                }
                finally
                {
                    Flags.Owner.DecorationSaving(false);
                    if (StandAlone.IsStandAlone)
                    {
                        Nerves.DownloadCompleteTrigger();
                    }
                    _saveResetEvent.Set();
                }
            }
        }
    }
}
