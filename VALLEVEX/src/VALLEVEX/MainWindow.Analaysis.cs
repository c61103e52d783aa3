/*
 * Dims and locks the main window around long operations, and starts event analysis of the loaded
 * recording. Analyze checks that a file is loaded and picks either the whole file on every channel
 * or the saved range and channel selection. It then clears earlier results and viewers, and hands
 * the algorithm parameter string to a BackgroundWorker whose handlers are attached by name.
 * ShowProgressOverlay and the three Decoration methods disable mainTab, HeaderContent and
 * SecondButton under the IsRecordLocked and isBusy flags, so each show call needs a matching hide
 * call. PrepareAnalysis runs the same detection synchronously over the full file and traces its
 * duration.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX
{
    public sealed partial class MainWindow
    {
        #region Decoration

        /// <summary>
        /// Shows or removes the progress overlay with a cancel button
        /// </summary>
        /// <param name="Add">Enable decoration</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowProgressOverlay(bool Add)
        {
            // The else branch tests only the flag, so a call with true while the overlay is
            // already up takes that branch and removes the overlay instead of building a second
            // one; callers must alternate true and false.
            if (Add && !IsRecordLocked)
            {
                IsRecordLocked = true;
                // Opacity 0.3 keeps the window visible behind the overlay, while turning off hit
                // testing makes it ignore clicks; the remove branch restores opacity 1 and hit
                // testing.
                mainDock.Opacity = 0.3;
                mainDock.IsHitTestVisible = false;
                Cursor = GetWaitCursor();
                // decorationGrid is held in a field because the remove branch must pass this same
                // instance to mainGrid.Children.Remove.
                decorationGrid = new Grid();

                Border overlayBorder = new Border();
                overlayBorder.BorderThickness = new Thickness(2d);
                overlayBorder.BorderBrush = GetGrayBrush();
                overlayBorder.CornerRadius = new CornerRadius(10d);
                overlayBorder.VerticalAlignment = VerticalAlignment.Center;
                overlayBorder.HorizontalAlignment = HorizontalAlignment.Center;
                // FindResource throws when a key is missing, and the cast throws on a brush that
                // is not a gradient; the empty catch then keeps the gray border brush set just
                // above and the default background.
                try
                {
                    overlayBorder.Background = (GradientBrush)FindResource(Resources2.StringTable.ubw(4548));
                    overlayBorder.BorderBrush = (GradientBrush)FindResource(Resources2.StringTable.ubw(4572));
                }
                catch
                {
                }

                StackPanel contentPanel = new StackPanel();
                contentPanel.VerticalAlignment = VerticalAlignment.Center;
                contentPanel.HorizontalAlignment = HorizontalAlignment.Center;

                // Header with animation
                StackPanel headerPanel = new StackPanel();
                headerPanel.Margin = new Thickness(10d, 10d, 10d, 5d);
                headerPanel.Orientation = Orientation.Horizontal;
                // Each GetLocalizedValue call here takes two string-table entries, in the same
                // two-argument shape as the literal calls in Analyze.
                string text = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(132010), Resources2.StringTable.ubw(132132));
                TextBlock headerText = new TextBlock();
                headerText.Text = text;
                headerText.FontSize = 24d;
                headerText.FontWeight = FontWeights.Bold;
                headerText.VerticalAlignment = VerticalAlignment.Center;
                headerText.HorizontalAlignment = HorizontalAlignment.Center;
                headerPanel.Children.Add(headerText);
                VALLEVEX.Controls.EcgAnimation.EcgAnimationControl animation = new VALLEVEX.Controls.EcgAnimation.EcgAnimationControl();
                animation.Width = 100d;
                animation.Height = 30d;
                headerPanel.Children.Add(animation);
                contentPanel.Children.Add(headerPanel);

                // Progress bar and cancel button
                DockPanel bottomPanel = new DockPanel();
                bottomPanel.Margin = new Thickness(10d, 5d, 10d, 10d);
                bottomPanel.LastChildFill = true;
                ProgressBar bar = new ProgressBar();
                bar.VerticalAlignment = VerticalAlignment.Center;
                bar.HorizontalAlignment = HorizontalAlignment.Stretch;
                bar.Height = 25d;
                bar.MinWidth = 200d;
                // The bar is stored in the progressBar field so other members of the class can
                // reach it after this method returns.
                progressBar = bar;
                text = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(132166), Resources2.StringTable.ubw(132268));
                Button cancelButton = new Button();
                cancelButton.Content = text;
                cancelButton.Cursor = GetHandCursor();
                cancelButton.MinWidth = 60d;
                cancelButton.Margin = new Thickness(10d, 0d, 0d, 0d);
                // With LastChildFill true, docking the button right and adding it before the bar
                // makes the bar the last child, so it stretches over the remaining width but stays
                // at least 200 wide.
                DockPanel.SetDock(cancelButton, Dock.Right);
                bottomPanel.Children.Add(cancelButton);
                bottomPanel.Children.Add(progressBar);
                contentPanel.Children.Add(bottomPanel);
                try
                {
                    // Only the button background is themed; if the lookup fails, the button keeps
                    // its default look.
                    cancelButton.Background = (GradientBrush)FindResource(Resources2.StringTable.ubw(4548));
                }
                catch
                {
                }

                // Warning box
                text = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(132312), Resources2.StringTable.ubw(132432));
                Border warningBorder = new Border();
                TextBlock warningText = new TextBlock();
                warningText.Text = text;
                warningText.FontWeight = GetBoldFontWeight();
                warningText.FontSize = 18d;
                warningText.TextAlignment = TextAlignment.Center;
                warningText.Margin = new Thickness(2d);
                warningBorder.Child = warningText;
                // Alpha 127 of 255 gives a roughly half-transparent red fill behind the warning
                // text, framed by a solid red border.
                warningBorder.Background = new SolidColorBrush(Color.FromArgb(127, 255, 0, 0));
                warningBorder.HorizontalAlignment = HorizontalAlignment.Center;
                warningBorder.VerticalAlignment = VerticalAlignment.Center;
                warningBorder.Margin = new Thickness(2d, 4d, 2d, 4d);
                warningBorder.BorderBrush = GetRedBrush();
                warningBorder.BorderThickness = new Thickness(2d);
                warningBorder.CornerRadius = new CornerRadius(4d);
                contentPanel.Children.Add(warningBorder);

                cancelButton.CaptureMouse();
                // A fresh button gets the handler on every build, so removing the grid discards
                // the button together with its handler.
                cancelButton.Click += OnCancelButtonClick;
                overlayBorder.Child = contentPanel;
                decorationGrid.Children.Add(overlayBorder);
                mainGrid.Children.Add(decorationGrid);

                // Disabling these three controls, on top of the hit-test switch, greys them out
                // and blocks keyboard focus until the remove branch enables them again.
                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
            }
            else if (IsRecordLocked)
            {
                // The flag is cleared first so that a later call with true builds a new overlay.
                IsRecordLocked = false;
                mainDock.Opacity = 1d;
                mainGrid.Children.Remove(decorationGrid);
                mainDock.IsHitTestVisible = true;
                // A null Cursor drops the wait cursor and lets the default cursor apply again.
                Cursor = null;
                decorationGrid = null;
                mainTab.IsEnabled = true;
                HeaderContent.IsEnabled = true;
                SecondButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Decorates main window for calculation process
        /// </summary>
        /// <param name="Add">Enable decoration</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecorationCalculating(bool Add)
        {
            // isBusy is shared with DecorationPleaseWait and DecorationPleaseWaitDownloading, so
            // only one of the three spinners is shown at a time. The hide branch always hides this
            // method's own ValidationSpinner, so a true call here must be closed by a false call
            // to this same method. As with the overlay, a second true call while busy takes the
            // hide branch.
            var _add = Add;
            if (_add && !isBusy)
            {
                isBusy = true;
                // Opacity 0.1 dims further than the 0.3 used by the progress overlay.
                mainDock.Opacity = 0.1;
                // Disable main grid
                mainGrid.IsHitTestVisible = false;
                //Showing spinner
                ValidationSpinner.ShowDialog();
                // Disable main tab
                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
            }
            else if (isBusy)
            {
                // Restores exactly what the show branch changed: opacity, spinner, hit testing and
                // the three controls.
                isBusy = false;
                mainDock.Opacity = 1d;
                //Hiding spinner
                ValidationSpinner.HideDialog();
                // Enable main grid
                mainGrid.IsHitTestVisible = true;
                // Enable main tab
                mainTab.IsEnabled = true;
                HeaderContent.IsEnabled = true;
                SecondButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Decorates main window for please wait operation
        /// </summary>
        /// <param name="Add">Enable decoration</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecorationPleaseWait(bool Add)
        {
            // Same pattern and shared isBusy flag as DecorationCalculating, but with ReadSpinner,
            // so the hide call must come through this method.
            var _add = Add;
            if (_add && !isBusy)
            {
                isBusy = true;
                mainDock.Opacity = 0.1;
                // Disable main grid
                mainGrid.IsHitTestVisible = false;
                //Showing spinner
                ReadSpinner.ShowDialog();
                // Disable main tab
                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
            }
            else if (isBusy)
            {
                isBusy = false;
                mainDock.Opacity = 1d;
                //Hiding spinner
                ReadSpinner.HideDialog();
                // Enable main grid
                mainGrid.IsHitTestVisible = true;
                // Enable main tab
                mainTab.IsEnabled = true;
                HeaderContent.IsEnabled = true;
                SecondButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Decorates main window for download operation
        /// </summary>
        /// <param name="Add">Enable decoration</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DecorationPleaseWaitDownloading(bool Add)
        {
            // Same pattern again with FinishSpinner; a true call made while another decoration
            // holds isBusy hides FinishSpinner and clears the flag.
            var _add = Add;
            if (_add && !isBusy)
            {
                isBusy = true;
                mainDock.Opacity = 0.1;
                // Disable main grid
                mainGrid.IsHitTestVisible = false;
                // Showing spinner
                FinishSpinner.ShowDialog();
                // Disable main tab
                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
            }
            else if (isBusy)
            {
                isBusy = false;
                mainDock.Opacity = 1d;
                // Hiding spinner
                FinishSpinner.HideDialog();
                // Enable main grid
                mainGrid.IsHitTestVisible = true;
                // Enable main tab
                mainTab.IsEnabled = true;
                HeaderContent.IsEnabled = true;
                SecondButton.IsEnabled = true;
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// Runs a timed detection over the whole file on all channels
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PrepareAnalysis()
        {
            Stopwatch stopwatch = new Stopwatch();
            // analysisStart and analysisEnd are the fields Analyze also writes; the range is
            // inclusive, so 1000 samples give 0 to 999.
            analysisStart = 0;
            analysisEnd = (uint)FileData.ChannelLength - 1;
            // The mask has one entry per file channel, and every entry is set true, so all
            // channels are searched.
            bool[] channels = new bool[GetFileChannels()];
            for (int c = 0; c < channels.Length; c++)
            {
                channels[c] = true;
            }
            // A fixed string-table entry is used as the event type here, unlike Analyze, which
            // builds it with GetAlgParametersString.
            string eventsType = Resources2.StringTable.ubw(132474);
            stopwatch.Start();
            // The search runs on the calling thread, and the stopwatch spans both INIT_ALG and
            // CalculateEvents. ProgressPercent goes into the mainsFrequency parameter; Analyze
            // sets it to 60 or 50.
            InitAlgorithmAndCalculateEvents(channels, analysisStart, analysisEnd, eventsType, ProgressPercent);
            StopStopwatch(stopwatch);
            // The elapsed milliseconds are appended to a string-table prefix and written to the
            // Trace listeners.
            TraceLine(Resources2.StringTable.ubw(132698) + GetElapsedMilliseconds(stopwatch).ToString());
        }

        #endregion

        /// <summary>
        /// Запускает анализ
        /// </summary>
        /// <param name="debugMode">
        /// Режим отладки.
        /// </param>
        /// <param name="fullAnalyze">
        /// Если истина - анализируется весь файл по всем каналам.
        /// </param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Analyze(int debugMode, bool fullAnalyze)
        {
            // The stopwatch is restarted again just before the worker starts, so the final reading
            // excludes the clearing, the garbage collection and the Yield below.
            RestartStopwatch(analysisStopwatch);
            // Without initialized file data, the user gets a warning box and the method returns
            // before any state or viewer is changed.
            if (!FileData.IsInitialized)
            {
                var _text = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue(Resources2.StringTable.ubw(132740), Resources2.StringTable.ubw(132868));
                var _title = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("GuiMessageQuestionTitle", "Question");
                DispatherMessageBox.Show(_text + "\n", _title, System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return;
            }

            // ProgressPercent becomes 60 when the Noise60 setting is on and 50 otherwise;
            // PrepareAnalysis passes this field as the mainsFrequency argument.
            ProgressPercent = ProgramData.CurrentSetup.Noise60 ? 60 : 50;
            // Whole-file bounds are written first and kept when fullAnalyze is true; the else
            // branch replaces them with the saved range.
            analysisStart = 0;
            analysisEnd = (uint)FileData.ChannelLength - 1;
            isLayoutReady = ReportData.CurrentAnalysisData.Qt;

            if (fullAnalyze)
            {
                // To be sure we'll analyzing full file
                analysisMask = new bool[GetFileChannels()];
                for (int c = 0; c < analysisMask.Length; c++)
                {
                    analysisMask[c] = true;
                }
            }
            else
            {
                // Set variables to analysis params
                analysisStart = ReportData.CurrentAnalysisData.StartAnalysisSample;
                analysisEnd = ReportData.CurrentAnalysisData.EndAnalysisSample;
                analysisMask = ReportData.CurrentAnalysisData.AnalysisSelectedChannels.ToArray();
                ReportData.CurrentAnalysisData.AnalyzedChannels = ReportData.CurrentAnalysisData.AnalysisSelectedChannels;
            }

            // AnalyzedStartSample comes from GetAnalysisMinStartPoint rather than from
            // analysisStart, so full and partial runs set it the same way.
            ReportData.CurrentAnalysisData.AnalyzedStartSample = ReportData.CurrentAnalysisData.GetAnalysisMinStartPoint();
            ReportData.CurrentAnalysisData.EndAnalysisSample = ReportData.CurrentAnalysisData.EndAnalysisSample;

            // This string becomes the RunWorkerAsync argument; BackgroundWorker hands it to the
            // DoWork handler as DoWorkEventArgs.Argument.
            string eventsType = ProgramData.CurrentSetup.GetAlgParametersString();
            // The static auto-exclude flag is set from the current setup before the worker starts,
            // so the run uses the setting in force now.
            VALLEVEX.Detection.ALG._isEventsAutoExclude = ProgramData.CurrentSetup.EventsAutoExclude;

            // Get Global noisy
            VALLEVEX.Data.Collections.NoisyRegionCollection gn = new VALLEVEX.Data.Collections.NoisyRegionCollection(VALLEVEX.Data.Static.Collections.GlobalPreAnalysysNoisyRegionCollection);
            ClearUndoHistory(VALLEVEX.Data.Tools.Undo.UndoManager.Instance);
            ClearCollections();
            VALLEVEX.Data.Static.Collections.GlobalNoisyRegionCollection = gn;
            EventViewer.Clear(false);

            // Clear viewers
            ClearTemplatesViewer(templatesViewer);
            ClearHrvViewer(graphsHrvView);
            ClearReportViewer(reportViewer);
            // After the viewers are cleared, finalizers are awaited, a full collection is forced
            // and the thread sleeps 100 ms, all before the worker is created.
            WaitForPendingFinalizers();
            CollectGeneration(2);
            SleepMilliseconds(100);

            // Create new background worker
            analysisWorker = new BackgroundWorker();
            analysisWorker.WorkerReportsProgress = true;
            analysisWorker.WorkerSupportsCancellation = true;
            // Do analysis
            analysisWorker.DoWork += OnDoWork;
            analysisWorker.ProgressChanged += OnProgressChanged;
            // When analysis finished
            analysisWorker.RunWorkerCompleted += OnWorkerCompleted;
            analysisWorker.Disposed += delegate(object s, EventArgs args)
            {
            };

            // RunWorkerAsync returns at once, so on success this method ends while the analysis is
            // still running, and results come back through OnWorkerCompleted.
            try
            {
                ShowDecorationOverlay(true);
                Yield(1000);
                RestartStopwatch(analysisStopwatch);
                using (BackgroundWorker worker = analysisWorker)
                {
                    worker.RunWorkerAsync(eventsType);
                }
            }
            catch (Exception f)
            {
                // The trace gets the full exception text, while the user sees only its Message in
                // an error box.
                try
                {
                    string _title5 = VALLEVEX.Data.Tools.LocalizationHelper.GetLocalizedValue("err_mess_Connection", "VALLEVEX");
                    Trace.WriteLine(string.Concat(Resources2.StringTable.ubw(133144), ExceptionText(f)));
                    DispatherMessageBox.Show(this, f.Message, _title5, System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Error);
                }
                finally
                {
                    // The finally block runs even if the message box throws, so a fresh stopwatch
                    // and worker replace the used ones and the overlay is always taken down.
                    analysisStopwatch = new Stopwatch();
                    analysisWorker = new BackgroundWorker();
                    ShowDecorationOverlay(false);
                }
            }
        }

        #region Call helpers

        // One-line forwarders to framework and model members, as the calls above use them.

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static System.Windows.Input.Cursor GetWaitCursor() { return System.Windows.Input.Cursors.Wait; }

        /// <summary>
        /// Gray is only the fallback border brush in ShowProgressOverlay; a resource brush that is
        /// found replaces it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Brush GetGrayBrush() { return Brushes.Gray; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static System.Windows.Input.Cursor GetHandCursor() { return System.Windows.Input.Cursors.Hand; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static FontWeight GetBoldFontWeight() { return FontWeights.Bold; }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Brush GetRedBrush() { return Brushes.Red; }

        /// <summary>
        /// The channel count sizes both the PrepareAnalysis mask and the full-run mask in Analyze,
        /// one bool per channel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetFileChannels() { return FileData.Channels; }

        /// <summary>
        /// Detection of the range on the channels: the library is started on them with the mains
        /// frequency, then the events are calculated and kept.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitAlgorithmAndCalculateEvents(bool[] channels, uint first, uint last, string eventsType, double mainsFrequency) { VALLEVEX.Detection.ALG.INIT_ALG(channels, first, last, mainsFrequency); VALLEVEX.Detection.ALG.CalculateEvents(true, eventsType); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void StopStopwatch(Stopwatch stopwatch) { stopwatch.Stop(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void TraceLine(string message) { Trace.WriteLine(message); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static long GetElapsedMilliseconds(Stopwatch stopwatch) { return stopwatch.ElapsedMilliseconds; }

        /// <summary>
        /// Restart sets elapsed time to zero and starts timing in one call, so both uses in Analyze
        /// measure from that point.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RestartStopwatch(Stopwatch stopwatch) { stopwatch.Restart(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClearUndoHistory(VALLEVEX.Data.Tools.Undo.UndoManager undoManager) { undoManager.Clear(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClearCollections() { VALLEVEX.Data.Static.Collections.ClearAll(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClearTemplatesViewer(VALLEVEX.Viewers.TemplatesViewer.TemplatesViewer viewer) { viewer.Clear(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClearHrvViewer(VALLEVEX.Viewers.HRV.HrvViewer viewer) { viewer.Clear(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ClearReportViewer(VALLEVEX.Viewers.Reporting.ReportViewer viewer) { viewer.Clear(); }

        /// <summary>
        /// Waiting for finalizers before CollectGeneration(2) lets objects released by the viewer
        /// Clear calls finish finalizing before the collection sweeps every generation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void WaitForPendingFinalizers() { GC.WaitForPendingFinalizers(); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CollectGeneration(int generation) { GC.Collect(generation); }

        /// <summary>
        /// Blocks the calling thread for the given milliseconds; in Analyze, that is the thread
        /// running the method before the worker starts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void SleepMilliseconds(int milliseconds) { System.Threading.Thread.Sleep(milliseconds); }

        /// <summary>
        /// ToString includes the type, message, stack trace and inner exceptions, which is more
        /// than the Message shown to the user.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string ExceptionText(Exception exception) { return exception.ToString(); }

        #endregion
    }
}
