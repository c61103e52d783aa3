/*
 * Resets the main window to its no-record state and shows or hides the busy overlays that block
 * input during long operations. RunStartupSequence clears the viewers, undo history and record
 * data, then switches the UI to the no-file state. It uses Yield to let the dispatcher process
 * queued work before memory is freed. DecorationLoading, DecorationSaving and
 * DecorationInitializeALG share the isBusy flag: a true call dims or hides mainDock, blocks hit
 * testing, shows a spinner and disables the header controls, and a later call undoes this.
 * ShowDecorationOverlay builds a progress panel with a cancel button, guarded by IsRecordLocked,
 * and that button's handler stops either analysisWorker or ALG.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Timers;
using Xceed.Wpf.Toolkit;
using System.Data;
using System.Windows.Threading;
using System.Drawing;
using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Collections;
using VALLEVEX.Controls.SpinningDialog;
using System.Drawing.Imaging;
using VALLEVEX.Controls.EcgAnimation;
using System.Windows.Markup;
using VALLEVEX.Detection;
using System.Windows.Resources;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Tools.Undo;
using VALLEVEX.Viewers.HRV;
using System.Windows.Documents.Serialization;
using System.Windows.Xps;
using VALLEVEX.Viewers.Reporting;
using VALLEVEX.Viewers.TemplatesViewer;
using VALLEVEX.Data.Objects;
using System.Windows.Media.Effects;

namespace VALLEVEX {
    public sealed partial class MainWindow : Window {

        #region INITIALIZATION

        /// <summary>
        /// Trace indentation is raised for the nested startup messages and put back to 0 at the
        /// end, so later trace output is not indented.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RunStartupSequence() {
            Trace.IndentLevel = 1;
            Trace.WriteLine(Resources2.StringTable.GetString(131720));
            Trace.IndentLevel = 2;

            HolterRecordType = RecordType.Other;

            // Очистка пользовательского интерфейса
            templatesViewer.Clear();

            // Очистка ресурсов открытой записи
            RefreshAppObjects();
            ResetLayout();
            ClearRecordState();
            graphsHrvView.Clear();
            UndoManager.Instance.Clear();
            ResetDataTool();
            reportViewer.Clear();

            // Установка состояний
            UpdateUI(ApplicationState.NoFile);
            ResetStatusBar();
            // Yield runs here after the UI has been switched to NoFile, so the pending layout and
            // render work can run before memory is released.
            Instance.Yield(1000L);
            App.ClearMemory();

            App.dataToolIsUsing = false;
            GDTHelper.Initialize();

            Trace.IndentLevel = 1;
            Trace.WriteLine("MainWindow Initialization: OK");
            Trace.IndentLevel = 0;
        }

        #endregion

        #region Anti-Freeze Callback

        /// <summary>
        /// Устраняет зависания и подергивания окна. Лучше не трогать..
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Yield(long ticks) {
            // The deadline is the current time plus the given ticks, where one tick is 100 ns; for
            // example, 1000 ticks is 0.1 ms and 10,000,000 ticks is one second.
            var now = DateTime.Now.AddTicks(ticks);

            // The loop busy-waits on the calling thread. Each pass invokes an empty callback at
            // Background priority, so the dispatcher first handles pending operations of higher
            // priority, such as input and rendering.
            while (DateTime.Now.Ticks < now.Ticks) {
                this.Dispatcher.Invoke(DispatcherPriority.Background, (DispatcherOperationCallback)(delegate {
                    return null;
                }), null);
            }
        }

        #endregion

        /// <summary>
        /// Replaces the global beat list only for a record that has not been analysed, so existing
        /// detection results are never overwritten. It seeds the list with two Q beats, at sample 0
        /// and ChannelLength - 10; for example, a channel of 1000 samples gives beats at 0 and 990.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeBeatList() {

            if (FileData.IsAnalised)
                return;

            Collections.GlobalBeatsList = new BeatCollection(1);
            Collections.GlobalBeatsList.Add(new Beat(0, 0, Annotation.Q, FileData.Channels));
            Collections.GlobalBeatsList.Add(new Beat(FileData.ChannelLength - 10, 0, Annotation.Q, FileData.Channels));

            // The list is sorted twice, first with argument 0 and then with 1.
            DetectionExporter.SortBeatList(Collections.GlobalBeatsList, 0);
            DetectionExporter.SortBeatList(Collections.GlobalBeatsList, 1);
        }

        #region Other Functions

        /// <summary>
        /// Splits the data into blocks of k samples and computes each block's integer mean and
        /// standard deviation. It then scans the first data.Length / len samples and records every
        /// sample further than three deviations from its block's mean. For example, with k = 4 the
        /// block 10,10,10,30 has mean 15 and deviation about 8.66, so the 30 is 15 away and is not
        /// flagged, because the limit is about 26.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<int> DetectAmplitudeOutliers(ushort[] data, int k, int len) {
            var result = new List<int>();

            // There is one block slot per k samples of data.Length / len, plus one; for example,
            // 1000 samples with len 2 and k 50 give 11 blocks.
            int[] aMatsOnParts = new int[data.Length / len / k + 1];
            double[] siMatsOnParts = new double[data.Length / len / k + 1];

            for (int i = 0; i < aMatsOnParts.Length; i++) {
                int sum = 0;
                for (int j = 0; j < k; j++) {
                    sum += data[i * k + j];
                }

                // Integer division truncates the mean, so the deviations below are measured from
                // the rounded-down value.
                aMatsOnParts[i] = sum / k;

                double res = 0;
                for (int j = 0; j < k; j++) {
                    res += (int)Math.Pow(data[i * k + j] - aMatsOnParts[i], 2);
                }
                siMatsOnParts[i] = Math.Sqrt(res / k);
            }

            int lastPoint = 0;

            for (int i = 0; i < data.Length / len; i++) {
                // The sample's block is chosen by i / k, so samples 0 to k-1 use block 0, and so
                // on.
                if (Math.Abs(data[i] - aMatsOnParts[i / k]) > 3 * siMatsOnParts[i / k]) {
                    result.Add(i - lastPoint);
                    // After a hit, the scan skips k / 4 samples plus the loop's own increment; for
                    // example, with k = 50 a hit at index 100 resumes at 113.
                    i += k / 4;
                }
            }

            return result;
        }

        #endregion

        #region LoadAsync

        /// <summary>
        /// When no background analysis is running, the click cancels ALG directly. Otherwise it
        /// only requests cancellation, which the worker must notice, and disables the clicked
        /// button so the request cannot be repeated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancelButtonClick(object sender, RoutedEventArgs e) {
            if ((analysisWorker == null) || !analysisWorker.IsBusy) {
                ALG.Cancel();
                return;
            }

            analysisWorker.CancelAsync();
            ((Button)sender).IsEnabled = false;
        }

        #endregion

        #region Dec[Visual appearance]

        /// <summary>
        /// A true call while already busy skips the first branch and falls through to the restore
        /// path, so it ends the busy state just as a false call does. A false call while idle does
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecorationLoading(bool Add) {
            if (Add && !isBusy) {
                isBusy = true;
                mainDock.Opacity = 0;
                mainGrid.IsHitTestVisible = false;

                System.Windows.Media.Brush background = null;
                try {
                    // If the brush lookup fails, the error is ignored and the spinner gets a null
                    // background.
                    background = (ImageBrush)FindResource(Resources2.StringTable.GetString(131978));
                }
                catch {
                }
                SpinnerControl.DialogBackGround = background;
                SpinnerControl.ShowDialog();

                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
                return;
            }

            if (!isBusy)
                return;

            isBusy = false;
            mainDock.Opacity = 1;
            SpinnerControl.HideDialog();
            mainGrid.IsHitTestVisible = true;

            mainTab.IsEnabled = true;
            // Only this restore path checks HeaderContent and SecondButton for null before
            // enabling them.
            if (HeaderContent != null)
                HeaderContent.IsEnabled = true;
            if (SecondButton != null)
                SecondButton.IsEnabled = true;
        }

        #endregion

        #region Dec[Visual disappearance]

        /// <summary>
        /// Follows the same isBusy protocol as DecorationLoading, but dims mainDock to 30% instead
        /// of hiding it and uses PrimarySpinner.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecorationSaving(bool Add) {
            if (Add && !isBusy) {
                isBusy = true;
                mainDock.Opacity = 0.3;
                mainGrid.IsHitTestVisible = false;
                PrimarySpinner.ShowDialog();

                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
                return;
            }

            if (!isBusy)
                return;

            isBusy = false;
            mainDock.Opacity = 1;
            PrimarySpinner.HideDialog();
            mainGrid.IsHitTestVisible = true;

            mainTab.IsEnabled = true;
            HeaderContent.IsEnabled = true;
            SecondButton.IsEnabled = true;
        }

        #endregion

        /// <summary>
        /// Follows the same isBusy protocol using DownloadSpinner. On restore it also clears
        /// Mouse.OverrideCursor, so the cursor returns to normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecorationInitializeALG(bool Add) {
            if (Add && !isBusy) {
                isBusy = true;
                mainDock.Opacity = 0.3;
                mainGrid.IsHitTestVisible = false;
                DownloadSpinner.ShowDialog();

                mainTab.IsEnabled = false;
                HeaderContent.IsEnabled = false;
                SecondButton.IsEnabled = false;
                return;
            }

            if (!isBusy)
                return;

            isBusy = false;
            mainDock.Opacity = 1;
            mainGrid.IsHitTestVisible = true;
            DownloadSpinner.HideDialog();
            Mouse.OverrideCursor = null;

            mainTab.IsEnabled = true;
            HeaderContent.IsEnabled = true;
            SecondButton.IsEnabled = true;
        }

        /// <summary>
        /// A true call while IsRecordLocked is already set goes to the else branch and removes the
        /// overlay, the same as a false call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowDecorationOverlay(bool show) {
            if (show && !IsRecordLocked) {
                // Building and removing the overlay both lock mainGrid, so the two branches do not
                // interleave.
                lock (mainGrid) {
                    IsRecordLocked = true;
                    CloseRecordButtonIsEnabled = false;
                    mainDock.Opacity = 0.3;
                    mainDock.IsHitTestVisible = false;
                    this.Cursor = Cursors.Wait;
                    // The new grid is kept in decorationGrid, so the removal branch can take out
                    // exactly this instance.
                    decorationGrid = new Grid();

                    Border border = new Border();
                    border.BorderThickness = new Thickness(2);
                    border.BorderBrush = System.Windows.Media.Brushes.Gray;
                    border.CornerRadius = new CornerRadius(10);
                    border.VerticalAlignment = VerticalAlignment.Center;
                    border.HorizontalAlignment = HorizontalAlignment.Center;
                    try {
                        // If either brush is missing, the error is ignored and the gray border
                        // with the default background stays.
                        border.Background = (GradientBrush)FindResource(Resources2.StringTable.GetString(4548));
                        border.BorderBrush = (GradientBrush)FindResource(Resources2.StringTable.GetString(4572));
                    }
                    catch {
                    }

                    StackPanel content = new StackPanel();
                    content.VerticalAlignment = VerticalAlignment.Center;
                    content.HorizontalAlignment = HorizontalAlignment.Center;

                    StackPanel header = new StackPanel();
                    header.Margin = new Thickness(10, 10, 10, 5);
                    header.Orientation = Orientation.Horizontal;

                    string text = (string)LocalizationHelper.GetLocalizedValue(
                        Resources2.StringTable.GetString(132010), Resources2.StringTable.GetString(132132));

                    TextBlock title = new TextBlock();
                    title.Text = text;
                    title.FontSize = 24;
                    title.FontWeight = FontWeights.Bold;
                    title.VerticalAlignment = VerticalAlignment.Center;
                    title.HorizontalAlignment = HorizontalAlignment.Center;
                    header.Children.Add(title);

                    EcgAnimationControl animation = new EcgAnimationControl();
                    animation.Width = 100;
                    animation.Height = 30;
                    header.Children.Add(animation);

                    content.Children.Add(header);

                    DockPanel footer = new DockPanel();
                    footer.Margin = new Thickness(10, 5, 10, 10);
                    footer.LastChildFill = true;

                    // The progress bar is stored in a field, unlike the other controls built here.
                    progressBar = new ProgressBar();
                    progressBar.VerticalAlignment = VerticalAlignment.Center;
                    progressBar.HorizontalAlignment = HorizontalAlignment.Stretch;
                    progressBar.Height = 25;
                    progressBar.MinWidth = 200;

                    text = LocalizationHelper.GetLocalizedValue(
                        Resources2.StringTable.GetString(132166), Resources2.StringTable.GetString(132268));

                    Button cancelButton = new Button();
                    cancelButton.Name = Resources2.StringTable.GetString(132284);
                    cancelButton.Content = text;
                    cancelButton.Cursor = Cursors.Hand;
                    cancelButton.MinWidth = 60;
                    cancelButton.Margin = new Thickness(10, 0, 0, 0);
                    // The cancel button is docked right and added before the progress bar; with
                    // LastChildFill set, the progress bar fills the remaining width.
                    DockPanel.SetDock(cancelButton, Dock.Right);

                    footer.Children.Add(cancelButton);
                    footer.Children.Add(progressBar);
                    content.Children.Add(footer);

                    try {
                        cancelButton.Background = (GradientBrush)FindResource(Resources2.StringTable.GetString(4548));
                    }
                    catch {
                    }
                    cancelButton.Focus();
                    // Clicks go to OnCancelButtonClick, which disables this button once a worker
                    // cancellation has been requested.
                    cancelButton.Click += OnCancelButtonClick;

                    border.Child = content;
                    decorationGrid.Children.Add(border);
                    mainGrid.Children.Add(decorationGrid);

                    mainTab.IsEnabled = false;
                    HeaderContent.IsEnabled = false;
                    SecondButton.IsEnabled = false;
                }
            }
            else if (IsRecordLocked) {
                // The cancel button is found again through IsCancelButton so its Click handler can
                // be detached before the overlay is removed.
                lock (mainGrid) {
                    IsRecordLocked = false;

                    Button cancelButton;
                    DependencyObjExtensions.TryFindChild<Button>(mainGrid, IsCancelButton, out cancelButton);
                    if (cancelButton != null)
                        cancelButton.Click -= OnCancelButtonClick;

                    mainDock.Opacity = 1;
                    mainGrid.Children.Remove(decorationGrid);
                    mainDock.IsHitTestVisible = true;
                    this.Cursor = null;
                    // Clearing the field lets the next show call build a fresh overlay.
                    decorationGrid = null;

                    mainTab.IsEnabled = true;
                    HeaderContent.IsEnabled = true;
                    SecondButton.IsEnabled = true;
                    // The close-record button is re-enabled last, after IsRecordLocked has been
                    // cleared.
                    CloseRecordButtonIsEnabled = true;
                }
            }
        }
    }
}
