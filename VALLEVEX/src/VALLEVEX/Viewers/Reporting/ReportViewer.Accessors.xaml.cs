/*
 * The partial ReportViewer class gathers static helpers that each cast their object-typed
 * arguments to a concrete WPF, process, file, PDFsharp, MAPI or report-data type and make one
 * member access or call. Three nested worker classes hold the state for longer report operations.
 * AnalysisRunner reruns event detection and variability when static flags in Nerves ask for it.
 * PrintJob exports the report and then prints the last generated file if asked. ExportWorker runs
 * the PDF step and then forces a garbage collection. Every method carries NoInlining, so the JIT
 * keeps each one as its own call, and each worker's public fields must be set before its method
 * runs.
 */
namespace VALLEVEX.Viewers.Reporting
{
    using VALLEVEX.Controls;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Report;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using VALLEVEX.Detection;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Printing;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Windows.Xps.Packaging;
    using PdfSharp.Pdf;
    using PdfSharp.Pdf.IO;

    /// <summary>
    /// Interaction logic for ReportViewer.xaml
    /// </summary>
    public partial class ReportViewer : UserControl
    {
        /// <summary>
        /// A method of this shape takes a document file name and returns a FlowDocument, so it can
        /// be passed as the Delegate argument of InvokeOnDispatcher together with a one-element
        /// object array.
        /// </summary>
        public delegate FlowDocument GetDocumentFromResourcesDelegate(string documentFileName);

        /// <summary>
        /// The argument must be a report Setup; any other type throws InvalidCastException, and
        /// null throws NullReferenceException when the property is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPdfQuality(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).PDFQuality;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRichTextDocument(object a)
        {
            return ((System.Windows.Controls.RichTextBox)a).Document;
        }

        /// <summary>
        /// A null b is allowed and clears the conclusion, because casting null to string succeeds;
        /// a non-string b throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStudyConclusion(object a, object b)
        {
            ((VALLEVEX.Data.Report.Study)a).Conclusion = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStudySummary(object a)
        {
            return ((VALLEVEX.Data.Report.Study)a).Summary;
        }

        /// <summary>
        /// The instance string.Equals(string) compares ordinally and is case-sensitive, so "Abc"
        /// and "abc" give false; a null b gives false, while a null a throws
        /// NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object a, object b)
        {
            return ((string)a).Equals((string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetParagraphInlines(object a)
        {
            return ((System.Windows.Documents.Paragraph)a).Inlines;
        }

        /// <summary>
        /// InlineCollection.Add(string) wraps the text in a new Run at the end of the collection,
        /// so a paragraph's Inlines taken from GetParagraphInlines gains plain text without
        /// building the Run by hand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddInlineText(object a, object b)
        {
            ((System.Windows.Documents.InlineCollection)a).Add((string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRichTextDocument(object a, object b)
        {
            ((System.Windows.Controls.RichTextBox)a).Document = (System.Windows.Documents.FlowDocument)b;
        }

        /// <summary>
        /// XamlWriter.Save returns the object tree as a XAML markup string, for example a
        /// FlowDocument read by GetRichTextDocument. The result is typed object, and callers cast
        /// it back to string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SaveXaml(object a)
        {
            return System.Windows.Markup.XamlWriter.Save(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStudySummary(object a, object b)
        {
            ((VALLEVEX.Data.Report.Study)a).Summary = (string)b;
        }

        /// <summary>
        /// A thread can be started only once, so a second call on the same Thread throws
        /// ThreadStateException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartThread(object a)
        {
            ((System.Threading.Thread)a).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentAppDomain()
        {
            return System.AppDomain.CurrentDomain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppBaseDirectory(object a)
        {
            return ((System.AppDomain)a).BaseDirectory;
        }

        /// <summary>
        /// Only placeholders {0} and {1} can be filled; formatting "{0}-{1}" with "a" and "b" gives
        /// "a-b", and a {2} in the format throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatString(object a, object b, object c)
        {
            return string.Format((string)a, b, c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessStartInfo(object a)
        {
            return ((System.Diagnostics.Process)a).StartInfo;
        }

        /// <summary>
        /// Standard output and error can be redirected only when UseShellExecute is false; with it
        /// true and either redirect flag set, StartProcess throws InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseShellExecute(object a, bool b)
        {
            ((System.Diagnostics.ProcessStartInfo)a).UseShellExecute = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProcessFileName(object a, object b)
        {
            ((System.Diagnostics.ProcessStartInfo)a).FileName = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProcessArguments(object a, object b)
        {
            ((System.Diagnostics.ProcessStartInfo)a).Arguments = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRedirectStandardError(object a, bool b)
        {
            ((System.Diagnostics.ProcessStartInfo)a).RedirectStandardError = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRedirectStandardOutput(object a, bool b)
        {
            ((System.Diagnostics.ProcessStartInfo)a).RedirectStandardOutput = b;
        }

        /// <summary>
        /// Returns true when a new process was started and false when an existing process was
        /// reused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartProcess(object a)
        {
            return ((System.Diagnostics.Process)a).Start();
        }

        /// <summary>
        /// Blocks the calling thread with no timeout until the process ends, so it should not be
        /// called on the UI thread during a long-running job.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WaitForProcessExit(object a)
        {
            ((System.Diagnostics.Process)a).WaitForExit();
        }

        /// <summary>
        /// PdfReader.Open with only a path opens the file in modify mode. The expected order is
        /// open, read Info through GetPdfInfo, set the title with SetPdfTitle, then SavePdf.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenPdfReader(object a)
        {
            return PdfReader.Open((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPdfInfo(object a)
        {
            return ((PdfDocument)a).Info;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPdfTitle(object a, object b)
        {
            ((PdfDocumentInformation)a).Title = (string)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SavePdf(object a, object b)
        {
            ((PdfDocument)a).Save((string)b);
        }

        /// <summary>
        /// FileNotFoundException.FileName can be null when the exception was created without a file
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMissingFileName(object a)
        {
            return ((System.IO.FileNotFoundException)a).FileName;
        }

        /// <summary>
        /// Dispatcher.Invoke runs b on the dispatcher's thread and blocks until it finishes,
        /// returning its result. c must be an object array whose items match the delegate's
        /// parameters, or the call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeOnDispatcher(object a, object b, object c)
        {
            return ((System.Windows.Threading.Dispatcher)a).Invoke((System.Delegate)b, (object[])c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDocSavePath(object a)
        {
            return ((VALLEVEX.Data.Report.Setup)a).DocSavePath;
        }

        /// <summary>
        /// With c false and an existing destination file, File.Copy throws IOException; with c true
        /// the destination is overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyFile(object a, object b, bool c)
        {
            System.IO.File.Copy((string)a, (string)b, c);
        }

        /// <summary>
        /// a must be the MainWindow; the flag is passed on unchanged to DecorationPleaseWait.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDecorationPleaseWait(object a, bool Add)
        {
            ((MainWindow)a).DecorationPleaseWait(Add);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMailAttachment(object a, object b)
        {
            ((VALLEVEX.Data.Tools.MAPI)a).AddAttachment((string)b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShowSendMailPopup(object a, object b, object c)
        {
            return ((VALLEVEX.Data.Tools.MAPI)a).SendMailPopup((string)b, (string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMailLastError(object a)
        {
            return ((VALLEVEX.Data.Tools.MAPI)a).LastError;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.MessageBoxResult ShowMessageBox(object a, object b, System.Windows.MessageBoxButton button, System.Windows.MessageBoxImage icon)
        {
            return DispatherMessageBox.Show((string)a, (string)b, button, icon);
        }

        /// <summary>
        /// FindResource searches the element, its ancestors and then application resources, and
        /// throws ResourceReferenceKeyNotFoundException when the key b is found nowhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindElementResource(object a, object b)
        {
            return ((System.Windows.FrameworkElement)a).FindResource(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object a)
        {
            return ((string)a).Length;
        }

        /// <summary>
        /// Strips the directory and only the last extension, so "a.b.pdf" gives "a.b"; a null path
        /// gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileBaseName(object a)
        {
            return Path.GetFileNameWithoutExtension((string)a);
        }

        /// <summary>
        /// Passes a on as a string to the class's static SendMail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeSendMail(object a)
        {
            SendMail((string)a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToggleButtonToPreventer(object a, object b)
        {
            ((AllToggleButtonsUncheckPreventer)a).AddNewToggleButton((System.Windows.Controls.Primitives.ToggleButton)b);
        }

        /// <summary>
        /// Application.LoadComponent loads the XAML at the given URI into the existing component a;
        /// the URI must be relative, and an absolute one is rejected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadXamlComponent(object a, object b)
        {
            System.Windows.Application.LoadComponent(a, (System.Uri)b);
        }

        /// <summary>
        /// Each call adds another subscription, so registering the same handler twice makes it run
        /// twice for each command execution.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddPreviewExecutedHandler(object a, object b)
        {
            ((CommandBinding)a).PreviewExecuted += (ExecutedRoutedEventHandler)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddExecutedHandler(object a, object b)
        {
            ((CommandBinding)a).Executed += (ExecutedRoutedEventHandler)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object a, object b)
        {
            ((System.Windows.Controls.Primitives.ButtonBase)a).Click += (RoutedEventHandler)b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddCanExecuteHandler(object a, object b)
        {
            ((CommandBinding)a).CanExecute += (CanExecuteRoutedEventHandler)b;
        }

        /// <summary>
        /// The offset is in device-independent units relative to the popup's placement position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetPopupHorizontalOffset(object a)
        {
            return ((System.Windows.Controls.Primitives.Popup)a).HorizontalOffset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPopupHorizontalOffset(object a, double b)
        {
            ((System.Windows.Controls.Primitives.Popup)a).HorizontalOffset = b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopDispatcherTimer(object a)
        {
            ((DispatcherTimer)a).Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetBreakPageBefore(object a)
        {
            return ((Block)a).BreakPageBefore;
        }

        /// <summary>
        /// Waits only for finalizers already queued; objects become queued only after a collection,
        /// which is why ExportWorker calls GC.Collect first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WaitForFinalizers()
        {
            GC.WaitForPendingFinalizers();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProgressIndeterminate(object a, bool b)
        {
            ((System.Windows.Controls.ProgressBar)a).IsIndeterminate = b;
        }

        /// <summary>
        /// a is the property name, b the property type, c the owner type and d the metadata.
        /// Registering the same name twice for one owner type throws ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RegisterDependencyProperty(object a, Type b, Type c, object d)
        {
            return DependencyProperty.Register((string)a, b, c, (System.Windows.PropertyMetadata)d);
        }

        /// <summary>
        /// Carries the viewer and the algorithm parameter string into RunAnalysis, which works on
        /// static state in Nerves, FileData and Collections and not on instance data.
        /// </summary>
        private sealed class AnalysisRunner
        {
            public ReportViewer Viewer;

            public string algParameters;

            /// <summary>
            /// Two independent stages run in order, each gated by a Nerves flag and by
            /// FileData.IsAnalised: event recalculation, then HRV recalculation. If IsAnalised is
            /// false, both flags stay set, so a later run still does the work. Any failure outside
            /// the inner catch, including an HRV failure, is only written to Trace.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RunAnalysis()
            {
                try
                {
                    if (ShouldRecalculateEvents())
                    {
                        if (VALLEVEX.Data.Static.FileData.IsAnalised)
                        {
                            try
                            {
                                // The first argument is CalculateEvents' save parameter and is
                                // always true here; algParameters must be a string or the cast
                                // throws.
                                RunEventCalculation(true, algParameters);
                                // GetType().ToString() gives the full type name, so the line ends
                                // with "VALLEVEX.Viewers.Reporting.ReportViewer" after the
                                // resource text.
                                WriteTraceLine(ConcatStrings(GetResourceString(101856), GetObjectType(Viewer).ToString()));
                                // The stopwatch covers only the HR and RR collection
                                // initialisation, not CalculateEvents before it.
                                global::System.Diagnostics.Stopwatch sw = global::System.Diagnostics.Stopwatch.StartNew();
                                InitHrCollection(VALLEVEX.Data.Static.Collections.GlobalHRCollection);
                                InitRrCollection(VALLEVEX.Data.Static.Collections.GlobalRRCollection);
                                // TimeSpan.ToString uses the constant format, for example
                                // 1.2345678 seconds prints as "00:00:01.2345678".
                                WriteTraceLine(string.Concat((string)GetResourceString(112352), GetStopwatchElapsed(sw).ToString()));
                                InitEventCollections();
                            }
                            catch (System.Exception ex)
                            {
                                // The message box gets the exception message and its source, and
                                // the screen is then put back to the Start state.
                                ShowErrorMessage(GetExceptionMessage(ex), GetExceptionSource(ex));
                                MainWindow.Instance.SetScreenSate(global::VALLEVEX.Data.ScreenStates.Start);
                            }
                            // The flag is cleared on success and after a caught failure alike, so
                            // a failed event calculation is not retried until something sets the
                            // flag again.
                            VALLEVEX.Data.Nerves.ReCalculateEventsFlag = false;
                        }
                    }
                    if (ShouldRecalculateHrv())
                    {
                        if (VALLEVEX.Data.Static.FileData.IsAnalised)
                        {
                            RunVariabilityCalculation();
                            // The flag is cleared only after CalculateAllVariability returns; if
                            // it throws, the outer catch handles it and the flag stays true.
                            SetRecalculateHrvFlag(false);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Trace.Write adds no line break, so the resource text and the exception
                    // message are written back to back.
                    WriteTrace(global::Resources2.StringTable.ubw(137696));
                    WriteTrace(GetExceptionMessage(ex));
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ShouldRecalculateEvents()
            {
                return VALLEVEX.Data.Nerves.ReCalculateEventsFlag;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void RunEventCalculation(bool save, object a)
            {
                global::VALLEVEX.Detection.ALG.CalculateEvents(save, (string)a);
            }

            /// <summary>
            /// Returns whatever StringTable.ubw yields for the key, typed object so callers cast it
            /// to string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int a)
            {
                return global::Resources2.StringTable.ubw(a);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static global::System.Type GetObjectType(object a)
            {
                return a.GetType();
            }

            /// <summary>
            /// string.Concat treats null as empty, so Concat(null, "x") gives "x" instead of
            /// throwing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b)
            {
                return (string.Concat)((string)a, (string)b);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void WriteTraceLine(object a)
            {
                global::System.Diagnostics.Trace.WriteLine((string)a);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitHrCollection(object a)
            {
                ((VALLEVEX.Data.Collections.HrCollection)a).Init();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitRrCollection(object a)
            {
                ((VALLEVEX.Data.Collections.RrCollection)a).Init();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static global::System.TimeSpan GetStopwatchElapsed(object a)
            {
                return ((global::System.Diagnostics.Stopwatch)a).Elapsed;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void InitEventCollections()
            {
                global::VALLEVEX.Data.Static.Collections.InitializeEventCollections();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetExceptionMessage(object a)
            {
                return ((global::System.Exception)a).Message;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetExceptionSource(object a)
            {
                return ((global::System.Exception)a).Source;
            }

            /// <summary>
            /// Uses the two-string overload of DispatherMessageBox.Show, passing the message and
            /// the exception source.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static global::System.Windows.MessageBoxResult ShowErrorMessage(object a, object b)
            {
                return global::VALLEVEX.Controls.DispatherMessageBox.Show((string)a, (string)b);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool ShouldRecalculateHrv()
            {
                return VALLEVEX.Data.Nerves.ReCalculateHRVFlag;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void RunVariabilityCalculation()
            {
                global::VALLEVEX.Detection.ALG.CalculateAllVariability();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetRecalculateHrvFlag(bool value)
            {
                VALLEVEX.Data.Nerves.ReCalculateHRVFlag = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void WriteTrace(object a)
            {
                global::System.Diagnostics.Trace.Write((string)a);
            }
        }

        /// <summary>
        /// Holds the output path, quality, viewer and print options for one report export.
        /// RunSaveDocument does the export, and PrintDocumentIfRequested then runs with an int
        /// result from the save step.
        /// </summary>
        private sealed class PrintJob
        {
            public string outFileName;

            public int quality;

            public ReportViewer Viewer;

            public bool print;

            public bool useDefaultPrinter;

            /// <summary>
            /// Logs the target path, then exports through the viewer's ExportOnStaThread with the
            /// stored quality; it always returns 0.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int RunSaveDocument()
            {
                global::System.Diagnostics.Trace.WriteLine((string)ConcatStrings(GetResourceString(137742), outFileName));
                Viewer.ExportOnStaThread(outFileName, quality);
                return 0;
            }

            /// <summary>
            /// The viewer's decoration is reset before any printing starts, whether or not print is
            /// set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void PrintDocumentIfRequested(int result)
            {
                Viewer.ResetDecoration();
                if (print)
                {
                    // Prints the file at the static GeneratedReportPath, not outFileName, and
                    // passes useDefaultPrinter through; the print runs asynchronously, so this
                    // method returns before printing ends.
                    Viewer.printDocument.PrintLastGeneratedDocumentAsync(ReportViewer.GeneratedReportPath, useDefaultPrinter);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int a)
            {
                return global::Resources2.StringTable.ubw(a);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b)
            {
                return (string.Concat)((string)a, (string)b);
            }
        }

        /// <summary>
        /// Runs the PDF processing for one output path and always ends with a full garbage
        /// collection, even after a failure.
        /// </summary>
        private sealed class ExportWorker
        {
            public ReportViewer Viewer;

            public string outFileName;

            /// <summary>
            /// Exceptions from ProcessPdfDocument are traced and swallowed, so the caller never
            /// sees them. The finally block forces a collection and waits for finalizers, so that
            /// objects left from the PDF step are finalized before this method returns.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SaveDocumentSafely()
            {
                try
                {
                    try
                    {
                        Viewer.ProcessPdfDocument(outFileName);
                    }
                    catch (System.Exception ex)
                    {
                        // Only the resource prefix and the exception message are logged; the stack
                        // trace and inner exceptions are not.
                        global::System.Diagnostics.Trace.WriteLine((string)ConcatStrings(global::Resources2.StringTable.ubw(137812), GetExceptionMessage(ex)));
                    }
                }
                finally
                {
                    global::System.GC.Collect();
                    global::System.GC.WaitForPendingFinalizers();
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetExceptionMessage(object a)
            {
                return ((global::System.Exception)a).Message;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConcatStrings(object a, object b)
            {
                return (string.Concat)((string)a, (string)b);
            }
        }
    }
}
