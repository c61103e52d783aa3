/*
 * Prints, saves, exports and mails the report shown in this viewer, and loads and saves the study
 * summary text. GenerateReport is the main path: it may reprint the last generated file, may ask
 * for a password, then locks the UI with ShowProgress and writes the report to a temporary file on
 * a background task, printing afterwards if asked. OnExportClick and SendReportByMail reuse that
 * file and hand a copy to SendMail. ProcessPdfDocument runs an external program on the generated
 * file and then stamps the PDF's document properties. ShowProgress and ResetDecoration lock and
 * unlock the main window as a pair.
 */
namespace VALLEVEX.Viewers.Reporting
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.IO;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Xml;
    using PdfSharp.Pdf;
    using VALLEVEX.IO;
    using VALLEVEX.Controls;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using VALLEVEX.Data;

public partial class ReportViewer : UserControl
{

/// <summary>
/// Quick Print Method
/// </summary>
public void QuickPrint(int Sample, string Remarks) {
            // Hands this viewer's printDocument and the control's current font settings to the
            // quick-print routine, so the printout takes the viewer's typography.
            QuickPrint2(printDocument, Sample, Remarks, FontStyle, FontWeight, FontStretch, FontSize);
}

/// <summary>
/// Quick Print method for the Standart recording, which the report has been created automatically to.
/// </summary>
public void QuickPrintStandartSelection(int Channel, int SampleStart, int SampleEnd, string Remarks) {
     // Same as QuickPrint, but the channel and sample range are passed on as well.
     QuickPrintStandardSelection(printDocument, Channel, SampleStart, SampleEnd, Remarks, FontStyle, FontWeight, FontStretch, FontSize);
}


/// <summary>
/// Enables controlling elements of ReportViewer
/// </summary>
void ResetDecoration() {

    // Without a main window there is nothing to unlock, so the local controls are left untouched
    // as well.
    if (MainWindow.Instance == null) return;

    popCancel.Visibility = Visibility.Collapsed;
    popCancel.IsOpen = false;

    // The selected tab stays enabled throughout, so only the other tabs are re-enabled, undoing
    // ShowProgress.
    foreach (TabItem item in MainWindow.Instance.mainTab.Items) {
        if (item.IsSelected) continue;
        item.IsEnabled = true;
    }

    MainWindow.Instance.IsEnabled = true;
    reportConfigurationPanel.IsEnabled = true;
    decorationProgressBar.Value = 0;
    decorationGrid.Visibility = Visibility.Hidden;
    decorationText.Text = "";
}


        /// <summary>
        /// Locks the main panel for editing 
        /// During print or report generation add printer cancel button added
        /// to popText panel at the bottom of report generation text
        /// </summary>
void ShowProgress(string text, bool openCancelWindow = false)
{
            // Cleared before the null check, so even without a main window an old progress message
            // does not stay visible.
            decorationProgressText.Text = "";
            if (MainWindow.Instance == null) return;

            decorationProgressBar.Value = 0;
            decorationGrid.Visibility = Visibility.Visible;

            // Every tab except the current one is disabled, and then the whole main window, so no
            // other view can be opened while the job runs.
            foreach (TabItem item in MainWindow.Instance.mainTab.Items)
            {
                if (item.IsSelected) continue;
                item.IsEnabled = false;
            }

            MainWindow.Instance.IsEnabled = false;
            reportConfigurationPanel.IsEnabled = false;
            decorationText.Text = text;

            if (!openCancelWindow)
            {
                // A zero height hides the cancel button without closing the popup. In this branch
                // the popup's Visibility and IsOpen are left as they were.
                _btnCancel.Height = 0;
                return;
            }

            _btnCancel.Height = 30;
            popCancel.Visibility = Visibility.Visible;
            popCancel.IsOpen = openCancelWindow;
            popCancel.Focus();
}



        /// <summary>
        /// Opens Print dialog and prints the report.
        /// </summary>
        public void DoPrintReport()
        {
            GenerateReport(true, true);
        }

        /// <summary>
        /// Prints or saves the report.
        /// </summary>
        void GenerateReport(bool isPrint, bool useDefaultPrinter = false)
        {
            PrintJob normalPrint = new PrintJob();
            normalPrint.print = isPrint;
            normalPrint.useDefaultPrinter = useDefaultPrinter;
            normalPrint.Viewer = this;

            // An edited preview skips both the reprint shortcut and the password check and goes
            // straight to the regeneration below.
            if (!IsEditedFlag)
            {
                // If the nerve data is unchanged and the report was already confirmed in this
                // session, nothing is regenerated. A print request sends the last generated file
                // to the printer again, and a preview request simply returns.
                if (!GetNervesIsModified() && Nerves.IsReportConfirmedInSession)
                {
                    if (normalPrint.print)
                    {
                        printDocument.PrintLastGeneratedDocumentAsync(GeneratedReportPath, false);
                    }
                    return;
                }

                // In standalone mode a stored physician password must be entered first. Cancelling
                // the dialog ends the call before the UI is locked.
                if (App.Mode == App.ApplicationMode.StandAlone &&
                    !string.IsNullOrEmpty((string)GetPhysicianEncryptedPassword(ProgramData.CurrentSetup)))
                {
                    CheckPasswordWindow dlgProtected = new CheckPasswordWindow();
                    dlgProtected.Owner = Window.GetWindow(this);
                    if (!dlgProtected.ShowDialog().Value)
                        return;
                }
            }

            string progressText = LocalizationHelper.GetLocalizedValue((string)GetResourceName(113308), (string)GetResourceName(113450));
            ShowProgress(progressText, false);

            normalPrint.outFileName = "";
            SetStudyReportDate(ReportData.CurrentStudy, GetCurrentDateTime());

            // The counter goes up only on the first confirmation in a session. Later regenerations
            // keep the same number until the session flag is reset.
            if (!Nerves.IsReportConfirmedInSession)
            {
                Nerves.IsReportConfirmedInSession = true;
                ReportData.CurrentStudy.ReportCounter += 1;
            }

            // The temporary file is named after the strong file name when one is set, otherwise
            // after the plain file name, with the extension swapped. OnExportClick builds the same
            // path, so the two must stay in step.
            if (FileData.IsStrongFileNameSet)
            {
                normalPrint.outFileName = Path.Combine(FileHelper.GetTempFolderName(), Path.ChangeExtension(Path.GetFileName(FileData.StrongFileName), (string)GetResourceName(113496)));
            }
            else
            {
                normalPrint.outFileName = Path.Combine(FileHelper.GetTempFolderName(), Path.ChangeExtension(Path.GetFileName(FileData.FileName), (string)GetResourceName(113496)));
            }

            // An edited preview leaves here, before the old file is deleted or a background save
            // is started.
            if (IsEditedFlag)
            {
                oyc();
                return;
            }

            // An existing file of the same name is deleted first, so a file at this path
            // afterwards comes from the new save.
            if (File.Exists(normalPrint.outFileName))
            {
                File.Delete(normalPrint.outFileName);
            }

            normalPrint.quality = GetPdfQuality(ProgramData.CurrentSetup);
            // RunSaveDocument runs off the UI thread. Its int result is then passed to
            // PrintDocumentIfRequested, which prints only when print was set above.
            BackgroundTaskManager.RunBackgroundTask<int>(new Func<int>(normalPrint.RunSaveDocument), new Action<int>(normalPrint.PrintDocumentIfRequested));
        }

        /// <summary>
        /// Saves the plain text of the summary template editor as the study conclusion.
        /// </summary>
        void SaveSummaryTemplateText()
        {
            // Only the plain text is kept; formatting goes to Summary through SaveSummaryDocument.
            FlowDocument document = summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document;
            string text = new TextRange(document.ContentStart, document.ContentEnd).Text;
            ReportData.CurrentStudy.Conclusion = text;
        }


        /// <summary>
        /// Loads summary SectionData from template file
        /// </summary>
        public void StudySummaryLoad()
        {

            // The flag is saved and then restored at the end, so whatever the document changes
            // below do to it, loading leaves it as it was.
            bool isEdited = IsEditedFlag;
            Paragraph paragraph;

            // With no stored XAML summary, the editor falls back to the plain Conclusion text as a
            // single paragraph, or stays empty if that is empty too.
            if (ReportData.CurrentStudy.Summary.Equals(String.Empty))
            {
                summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document.Blocks.Clear();
                if (!ReportData.CurrentStudy.Conclusion.Equals(String.Empty))
                {
                    paragraph = new Paragraph();
                    paragraph.Inlines.Add(ReportData.CurrentStudy.Conclusion);
                    summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document.Blocks.Add(paragraph);
                }
            }
            else
            {
                using (StringReader reader = new StringReader(ReportData.CurrentStudy.Summary))
                using (XmlReader tmpXmlReader = XmlReader.Create(reader))
                {
                    // Summary holds the XAML that SaveSummaryDocument wrote, so it must parse as a
                    // FlowDocument root.
                    summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document = (FlowDocument)XamlReader.Load(tmpXmlReader);
                }
            }

            IsEditedFlag = isEdited;
        }

        /// <summary>
        /// Saves summary SectionData from template editor.
        /// </summary>
        void SaveSummaryDocument()
        {
            FlowDocument doc;
            string xaml;

            doc = summaryReportTemplateEditor.TemplateViewer.TemplateRTB.Document;
            // The whole FlowDocument is serialised, so StudySummaryLoad can restore the formatting
            // as well as the text.
            xaml = XamlWriter.Save(doc);

            ReportData.CurrentStudy.Summary = xaml;
        }


        #region Events

        void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            GenerateReport(false, false);
        }

        /// <summary>
        /// The viewer's own Print (its toolbar button, Ctrl+P) is the program's print.
        /// </summary>
        void OnPrintExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DoPrintReport();
        }

        /// <summary>
        /// As with the PDF button, an edited preview is generated again before it is printed (a
        /// print of an edited preview would leave the window locked).
        /// </summary>
        void OnPrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Marking the event handled stops the CanExecute query from routing further up the
            // tree.
            e.CanExecute = !IsEditedFlag;
            e.Handled = true;
        }

        internal void ExportOnStaThread(string inFileName, int settingsPasswordProtection)
        {
            ExportWorker worker = new ExportWorker();
            worker.outFileName = inFileName;
            worker.Viewer = this;

            // The save runs on its own STA thread, which WPF document objects need. Join blocks
            // the caller until the save has finished.
            Thread thread = new Thread(new ThreadStart(worker.SaveDocumentSafely));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        internal void ProcessPdfDocument(string noteFileName)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            // Invoke runs on the UI thread and waits, so the indeterminate progress is showing
            // before the external process starts.
            this.Dispatcher.Invoke(new Action(ShowProgressIndeterminate), null);

            try
            {
                string absolutePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)GetResourceName(113506));
                // The helper program is looked up next to the application's executable. If it is
                // missing, the FileNotFoundException handler below shows the error box.
                if (!File.Exists(absolutePath)) throw new FileNotFoundException(absolutePath);

                // The output path and the generated report path are put into the argument
                // template. The process runs hidden and is waited on, so the check below sees the
                // finished output.
                string argsString = string.Format((string)GetResourceName(113564), noteFileName, GeneratedReportPath);

                using (Process proc = new Process())
                {
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.StartInfo.FileName = absolutePath;
                    proc.StartInfo.Arguments = argsString;
                    proc.StartInfo.RedirectStandardError = false;
                    proc.StartInfo.RedirectStandardOutput = false;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.CreateNoWindow = true;

                    proc.Start();
                    proc.WaitForExit();
                }

                // The helper's exit code is not checked. Success is judged only by whether the
                // output file exists.
                if (!File.Exists(noteFileName))
                {
                    Trace.WriteLine((string)GetResourceName(113672) + argsString);
                    throw new FileNotFoundException(noteFileName);
                }

                // The finished PDF is reopened so its title, producer and creator can be
                // overwritten, then saved back to the same path.
                PdfDocument document = PdfSharp.Pdf.IO.PdfReader.Open(noteFileName);

                string serviceLocale = LocalizationHelper.GetLocalizedValue((string)GetResourceName(113722), (string)GetResourceName(113846));
                document.Info.Title = serviceLocale;
                document.Info.Elements.SetString("/Producer", (string)GetResourceName(10000));
                document.Info.Creator = (string)GetResourceName(113862);

                document.Save(noteFileName);
            }
            catch (FileNotFoundException fnfex)
            {
                string fileNotFound = LocalizationHelper.GetLocalizedValue((string)GetResourceName(113892), (string)GetResourceName(114024));
                string contactUs = LocalizationHelper.GetLocalizedValue((string)GetResourceName(114076), (string)GetResourceName(114220));

                string msgDlgTitle = LocalizationHelper.GetLocalizedValue((string)GetResourceName(114286), (string)GetResourceName(114406));
                string argsObject = string.Format((string)GetResourceName(114442), fileNotFound, contactUs);

                DispatherMessageBox.Show(argsObject, msgDlgTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                Trace.WriteLine((string)GetResourceName(114464) + fnfex.FileName);
            }
            catch (Exception ex)
            {
                Trace.WriteLine((string)GetResourceName(114564) + ex.Message);
            }
            finally
            {
                // This runs whether or not the export succeeded, so the elapsed time is always
                // logged and the progress display always reset.
                Trace.WriteLine((string)GetResourceName(114624) + stopWatch.Elapsed.ToString());
                this.Dispatcher.Invoke(new Action(ResetProgressBar), null);
            }
        }

        void SendReportByMail(object sender, RoutedEventArgs e)
        {
            try
            {
                // The copy goes to the configured document folder, named after the plain file name
                // with a new extension. An existing copy is overwritten, and nothing is mailed if
                // no generated report exists.
                string copyPath = Path.Combine((string)GetDocSavePath(ProgramData.CurrentSetup), Path.ChangeExtension(Path.GetFileName(FileData.FileName), (string)GetResourceName(114650)));

                if (File.Exists(GeneratedReportPath))
                {
                    File.Copy(GeneratedReportPath, copyPath, true);
                    SendMail(copyPath);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void SendMail(string filePath)
        {
            string messageBody = string.Empty;
            MAPI mapi;
            try
            {
                // The wait decoration is removed in the finally block even if creating the mail or
                // attaching the file throws.
                MainWindow.Instance.DecorationPleaseWait(true);

                messageBody = LocalizationHelper.GetLocalizedValue((string)GetResourceName(114660), (string)GetResourceName(114784));
                mapi = new MAPI();
                mapi.AddAttachment(filePath);

                // If the mail window reports failure, the last mail error is shown, with the
                // localized text used as the dialog title.
                if (!mapi.SendMailPopup("", ""))
                {
                    System.Windows.MessageBox.Show((string)GetMailLastError(mapi), messageBody,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            finally
            {
                MainWindow.Instance.DecorationPleaseWait(false);
            }
        }

        void OnExportClick(object sender, RoutedEventArgs e)
        {
            string fileName;
            string toEncodeName;
            CustomPopup poptDialog;

            fileName = FileData.IsStrongFileNameSet ? FileData.StrongFileName : FileData.FileName;
            string reportPath = Path.Combine(FileHelper.GetTempFolderName(), Path.ChangeExtension(Path.GetFileName(fileName), (string)GetResourceName(113496)));

            // Export needs a report confirmed in this session and its temporary file on disk.
            // Otherwise a localized popup appears next to the clicked control and nothing is
            // mailed.
            if (!Nerves.IsReportConfirmedInSession || !File.Exists(reportPath))
            {
                string message = LocalizationHelper.GetLocalizedValue((string)GetResourceName(114828), (string)GetResourceName(115004));
                poptDialog = new CustomPopup(sender, (GradientBrush)FindResource(GetResourceName(4548)), 12d);
                poptDialog.Show(message);
                return;
            }

            toEncodeName = reportPath;

            // A long base name loses its last underscore-separated part, and the remaining parts
            // are joined without underscores. For example, "AbcDefGh_Record_Part7" (21 characters)
            // becomes "AbcDefGhRecord" plus the report's extension. A name with no underscore
            // keeps only the extension.
            if (Path.GetFileNameWithoutExtension(toEncodeName).Length > 20)
            {
                toEncodeName = Path.GetFileNameWithoutExtension(toEncodeName);
                string[] parts = toEncodeName.Split(new char[] { '_' });
                toEncodeName = string.Empty;

                for (int i = 0; i < parts.Length - 1; i++)
                {
                    toEncodeName += parts[i];
                }

                toEncodeName += Path.GetExtension(reportPath);
                string copyPath = Path.Combine(FileHelper.GetTempFolderName(), toEncodeName);
                // The shortened name is a copy in the temp folder, overwritten if present, so the
                // generated report itself keeps its original name.
                File.Copy(reportPath, copyPath, true);
                toEncodeName = copyPath;
            }

            SendMail(toEncodeName);
        }

        void OnCancelled(object sender, RoutedEventArgs e)
        {
            // This only sets the request flag; it neither closes the popup nor stops any work
            // here.
            cancelRequested = true;
        }


        private void ResetToggleGroup()
        {
            // chkSummary is the button handed to CheckIfNoneChecked, so the summary toggle is the
            // one this group check concerns.
            toggleUncheckPreventer.CheckIfNoneChecked(chkSummary);
        }

        private void RegisterToggleButtons()
        {
            // These eight toggles form the group that toggleUncheckPreventer manages. A toggle
            // that is not added here is outside that group.
            toggleUncheckPreventer.AddNewToggleButton(chkSummary);
            toggleUncheckPreventer.AddNewToggleButton(chkTabular);
            toggleUncheckPreventer.AddNewToggleButton(chkEvents);
            toggleUncheckPreventer.AddNewToggleButton(chkHRV);
            toggleUncheckPreventer.AddNewToggleButton(chkQT);
            toggleUncheckPreventer.AddNewToggleButton(chkQTC);
            toggleUncheckPreventer.AddNewToggleButton(chkST);
            toggleUncheckPreventer.AddNewToggleButton(fullDisclosureCheck);
        }

        #endregion



    }
}
