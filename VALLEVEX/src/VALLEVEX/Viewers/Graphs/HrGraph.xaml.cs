namespace VALLEVEX.Viewers.Graphs
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using global::Rendering;
    using global::Resources2;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Collections;
    using VALLEVEX.Data.Static;
    using VALLEVEX.Data.Tools;
    using static VALLEVEX.Data.Static.Collections;

    /// <summary>
    /// Main aspect of the graph.
    /// </summary>
    public partial class HrGraph : UserControl
    {
        /// <summary>
        /// Localized prefix of the heart rate texts.
        /// </summary>
        private static string downLoadStrBase = LocalizationHelper.GetLocalizedValue(StringTable.ubw(85510), StringTable.ubw(63252));

        /// <summary>
        /// Gets or sets the current position of the reference across display region.
        /// </summary>
        /// <value>The position.</value>
        public long CurrentBeatRefSample
        {
            get => (long)GetValue(CurrentBeatRefSampleProperty);

            set => SetValue(CurrentBeatRefSampleProperty, value);
        }

        public int hRsortedIndex;

        /// <summary>
        /// Defines the current position property
        /// </summary>
        public static readonly DependencyProperty CurrentBeatRefSampleProperty =
            DependencyProperty.Register(nameof(CurrentBeatRefSample), typeof(long), typeof(HrGraph), new UIPropertyMetadata(0L, OnChangedCurrentBeatRefSampleCore));

        /// <summary>
        /// Called when [current position changed core].
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnChangedCurrentBeatRefSampleCore(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            if (target is HrGraph)
            {
                HrGraph graph = target as HrGraph;

                double StepInPixel;

                if (GlobalHRCollection != null && GlobalHRCollection.Count > 0)
                {
                    // Entries per pixel, the inverse of the drawing step. Zero here means the
                    // canvas width is infinite or the collection is empty, so no marker can be
                    // placed.
                    StepInPixel = GlobalHRCollection.Count / graph.hrCanvas.ActualWidth;

                    if (StepInPixel == 0)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }

                // Converts a sample position to a marker X: sample / SampleRate gives seconds, /
                // StepInSec gives the index into the heart rate collection, / StepInPixel gives
                // pixels. With 250 Hz, 10 s steps and 2 entries per pixel, sample 500000 becomes
                // 2000 s, index 200, X 100.
                graph.SetCurrentPosition(graph.hrCanvas, (long)args.NewValue / FileData.SampleRate / GlobalHRCollection.StepInSec / StepInPixel);
            }
        }

        /// <summary>
        /// The X position of the last click made with the Shift key held down
        /// </summary>
        private double ActualValue;

        /// <summary>
        /// The beat reference sample of the lowest heart rate under the marker
        /// </summary>
        private long hrMinBeatRefSample;

        /// <summary>
        /// The beat reference sample of the highest heart rate under the marker
        /// </summary>
        private long hrMaxBeatRefSample;

        /// <summary>
        /// Initializes a new instance of the <see cref="HrGraph" /> class.
        /// </summary>
        public HrGraph()
        {
            ConfigureControl(this);

            this.Initialized += new EventHandler(this.UCHRGraph_Initialized);

            this.UseLayoutRounding = true;
            SetValue(RenderOptions.EdgeModeProperty, EdgeMode.Aliased);

            this.InitializeComponent();

            this.Focusable = true;
        }

        /// <summary>
        /// Handles the Initialized event of the UCHRGraph control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void UCHRGraph_Initialized(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            this.hrCanvas.MouseMove += new System.Windows.Input.MouseEventHandler(this.HrCanvas_MouseMove);
            this.SizeChanged += this.UCHRGraph_SizeChanged;
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.UserControl_IsVisibleChanged);

            this.hrCanvas.PreviewMouseDown += (a, b) =>
            {
                double mouseMovedX = 0.0;
                var Pos = b.GetPosition(this.hrCanvas);
                mouseMovedX = Pos.X;

                // A Shift-click only records X and leaves the position unchanged.
                if (Keyboard.Modifiers == ModifierKeys.Shift) { this.ActualValue = mouseMovedX; return; }

                if (GlobalHRCollection == null) { return; }

                if (GlobalHRCollection.Count <= 0 || !(mouseMovedX >= 0)) { return; }

                if (mouseMovedX <= this.hrCanvas.ActualWidth)
                {
                    // We center the sound data displayed at the mouse click
                    this.CurrentBeatRefSample = (long)((FileData.ChannelLength / this.hrCanvas.ActualWidth) * mouseMovedX);
                    this.SetCurrentPosition(this.hrCanvas, mouseMovedX);
                }
            };

            // The popup opens only when there is data to show.
            this.hrCanvas.MouseEnter += (a, b) => { if (GlobalHRCollection != null && GlobalHRCollection.Count > 0 && this.Popup != null) this.Popup.IsOpen = true; };
            this.hrCanvas.MouseLeave += this.HrCanvas_MouseLeave;

            // Deleting beats changes the rates, so the whole graph is redrawn.
            Nerves.BeatDeletedEventHandler += (a, b) => { this.Refresh(); };
            Nerves.CultureChangeEventHandler += new EventHandler(this.UpdateDownLoadStrBase);

            this.Popup.Placement = PlacementMode.RelativePoint;
            this.Popup.PlacementTarget = this.hrCanvas;
        }

        /// <summary>
        /// Reloads the localized prefix of the heart rate texts.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void UpdateDownLoadStrBase(object sender, EventArgs e)
        {
            // The prefix is static and shared by all instances, so each instance's handler
            // rewrites the same value.
            downLoadStrBase = LocalizationHelper.GetLocalizedValue(StringTable.ubw(85510), StringTable.ubw(63252));
        }

        /// <summary>
        /// Closes the popup and removes the ellipse adorners when the mouse leaves the canvas.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void HrCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            AdornerLayer myAdornerLayer;
            Adorner[] adorners;

            this.Popup.IsOpen = false;

            myAdornerLayer = AdornerLayer.GetAdornerLayer(this.hrCanvas);
            if (myAdornerLayer == null) { return; }

            myAdornerLayer.UseLayoutRounding = true;

            // Remove the adorners
            adorners = myAdornerLayer.GetAdorners(this.hrCanvas);
            if (adorners == null) { return; }

            foreach (Adorner myAdorner in adorners)
            {
                if (myAdorner is ElipseAdorner) { myAdornerLayer.Remove(myAdorner); }
            }
        }

        private void UCHRGraph_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Forces refreshing of the display at the current position.
        /// </summary>
        public void Refresh()
        {
            this.DrawHrGraph();
        }

        /// <summary>
        /// Handles the <see cref="E:MouseMove" /> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void HrCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            double mouseMovedX = 0.0;

            double maxHR; // Will be the highest heart rate value
            double minHR; // will be the lowest, obviously
            double value;

            AdornerLayer myAdornerLayer;
            Adorner[] adorners;

            mouseMovedX = e.GetPosition(this.hrCanvas).X;
            if (!(mouseMovedX >= 0) || !(mouseMovedX <= this.hrCanvas.ActualWidth))
            {
                return;
            }

            if (GlobalHRCollection == null || GlobalHRCollection.Count <= 0)
            {
                return;
            }

            // Max and min values of HR under the cursor
            var StepInPixel = GlobalHRCollection.Count / this.hrCanvas.ActualWidth;

            // The sentinels are int limits held in doubles, and the check below uses them. If no
            // entry was read, for example at the right edge, minHR keeps int.MaxValue and the
            // popup closes.
            minHR = int.MaxValue;
            maxHR = int.MinValue;

            for (int i = 0; i < StepInPixel; i++)
            {
                // The test is nedeed if the mouse is moved to right too fast
                if (((int)(mouseMovedX * StepInPixel) + i) > GlobalHRCollection.Count - 2) { break; }

                value = Math.Round(GlobalHRCollection[(int)(mouseMovedX * StepInPixel) + i].hr, 0);
                if (value > maxHR)
                {
                    maxHR = value;
                }

                if (value < minHR)
                {
                    minHR = value;
                }
            }

            if (minHR == int.MaxValue || maxHR == int.MaxValue || !(minHR > 0) || !(maxHR > 0))
            {
                this.Popup.IsOpen = false;
                this.hrTxt.Text = string.Empty;
            }
            else
            {
                this.Popup.IsOpen = true;

                if (maxHR != minHR) { this.hrTxt.Text = downLoadStrBase + StringTable.ubw(62674) + ((int)(minHR)).ToString() + " - " + ((int)(maxHR)).ToString(); }
                else { this.hrTxt.Text = downLoadStrBase + StringTable.ubw(62674) + ((int)(minHR)).ToString(); }
            }

            myAdornerLayer = AdornerLayer.GetAdornerLayer(this.hrCanvas);

            if (myAdornerLayer != null)
            {
                // Remove the adorners
                myAdornerLayer.UseLayoutRounding = true;
                adorners = myAdornerLayer.GetAdorners(this.hrCanvas);
                if (adorners != null)
                {
                    foreach (Adorner myAdorner in adorners)
                    {
                        if (myAdorner is ElipseAdorner) { myAdornerLayer.Remove(myAdorner); }
                    }
                }

                // Pixels per bpm, the same 0 to 200 scale used by the bitmap.
                double round = this.hrCanvas.ActualHeight / 200;

                myAdornerLayer.Add(new ElipseAdorner(this.hrCanvas, new Point(mouseMovedX, (this.hrCanvas.ActualHeight - (minHR * round))), new Point(mouseMovedX, (this.hrCanvas.ActualHeight - (maxHR * round)))));
            }

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Move the current position to the heart rate under the cursor
                int hrIndex = (int)(mouseMovedX * StepInPixel);
                // This is the inverse of the property callback, index * StepInSec * SampleRate.
                // Dragging with the left button held keeps moving the position.
                this.CurrentBeatRefSample = hrIndex * GlobalHRCollection.StepInSec * FileData.SampleRate;
            }

            // The popup follows the cursor horizontally, just below the canvas.
            this.Popup.HorizontalOffset = mouseMovedX;
            this.Popup.VerticalOffset = this.hrCanvas.ActualHeight;
        }

        /// <summary>
        /// Places the current position marker and looks up the heart rate extremes under it.
        /// </summary>
        /// <param name="ElemCanvas">The element that holds the marker</param>
        /// <param name="mouseMovedX">The X position of the position marker</param>
        private void SetCurrentPosition(System.Windows.FrameworkElement ElemCanvas, double mouseMovedX)
        {
            AdornerLayer myAdornerLayer;
            bool exist = false;
            Adorner[] adorners;

            myAdornerLayer = AdornerLayer.GetAdornerLayer(ElemCanvas);

            if (myAdornerLayer == null) { return; }

            myAdornerLayer.UseLayoutRounding = true;

            // Move the marker and remove the text adorners
            adorners = myAdornerLayer.GetAdorners(ElemCanvas);
            if (adorners != null)
            {
                foreach (Adorner myAdorner in adorners)
                {
                    if (myAdorner is MarkerAdorner)
                    {
                        exist = true;
                        ((MarkerAdorner)myAdorner).X = mouseMovedX;
                    }
                    else if (myAdorner is HrTextAdorner)
                    {
                        // The handler is detached before removal, so removed text adorners do not
                        // keep this control subscribed.
                        myAdorner.MouseLeftButtonUp -= this.Elem_MouseLeftButtonUp;
                        myAdornerLayer.Remove(myAdorner);
                    }
                }
            }

            // The marker is added only after the width is valid. The existing marker is moved even
            // when it is not.
            if (!(ElemCanvas.ActualWidth > 0)) { return; }

            // If first time, add a Marker
            if (!exist) { myAdornerLayer.Add(new MarkerAdorner(ElemCanvas, mouseMovedX)); }

            if (GlobalHRCollection == null || GlobalHRCollection.Count <= 0) { return; }

            double maxHR; // Will be the highest heart rate value
            double minHR; // will be the lowest, obviously
            double value;

            // Max and min values of HR under the marker
            var StepInPixel = GlobalHRCollection.Count / this.hrCanvas.ActualWidth;

            minHR = int.MaxValue; maxHR = int.MinValue;

            for (int i = 0; i < StepInPixel; i++)
            {
                if (((int)(mouseMovedX * StepInPixel) + i) > GlobalHRCollection.Count - 2) { break; }

                value = Math.Round(GlobalHRCollection[(int)(mouseMovedX * StepInPixel) + i].hr, 0);
                if (value > maxHR)
                {
                    // The samples of the extremes are kept for the jump handlers. Strict
                    // comparisons keep the first entry when several share the same rounded rate.
                    hrMaxBeatRefSample = GlobalHRCollection[(int)(mouseMovedX * StepInPixel) + i].sample;
                    maxHR = value;
                }

                if (value < minHR)
                {
                    hrMinBeatRefSample = GlobalHRCollection[(int)(mouseMovedX * StepInPixel) + i].sample;
                    minHR = value;
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the ElementElem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Elem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Move to the max requested
            this.CurrentBeatRefSample = hrMaxBeatRefSample;
            // Handled stops the click from also reaching the canvas and moving the position to the
            // clicked X.
            e.Handled = true;
        }

        /// <summary>
        /// Draws the hr graph.
        /// </summary>
        private void DrawHrGraph()
        {
            float locX = 0;

            float StepInPixel;
            System.Drawing.Bitmap b;
            System.Drawing.Graphics g;

            System.Drawing.Color blueColorLine;
            System.Drawing.Pen bluePen;

            float rateHeight, rateWidth, maxREvent, minREvent;
            System.Drawing.Point[] points;
            int i;

            System.Windows.Controls.Image img2;
            BitmapSource bmsource;
            double locY;

            System.Windows.Shapes.Line y;
            System.Windows.Shapes.Line yName;
            System.Windows.Controls.TextBlock yIndicators;

            // The marker is placed before the visibility and data checks, so it follows the
            // position even when nothing is redrawn. With ChannelLength 1000000 samples on an 800
            // pixel canvas, sample 250000 lands at X 200.
            this.SetCurrentPosition(this.hrCanvas, this.CurrentBeatRefSample / (FileData.ChannelLength / this.hrCanvas.ActualWidth));

            if (!this.IsVisible || !FileData.IsInitialized)
            {
                return;
            }

            if (!(this.hrCanvas.ActualWidth > 0) || GlobalBeatsList.Count <= 1)
            {
                return;
            }

            // Clearing the canvas removes the previous bitmap, grid and hour lines. Adorners live
            // on the adorner layer and survive, so the marker placed above stays.
            this.hrCanvas.Children.Clear();

            // The collection is rebuilt before Count is read, so the step below matches the points
            // that get drawn.
            GlobalHRCollection.Init();

            StepInPixel = (float)(this.hrCanvas.ActualWidth / GlobalHRCollection.Count);

            #region Draw Envelope

            using (b = new System.Drawing.Bitmap((int)(this.hrCanvas.ActualWidth), (int)(this.hrCanvas.ActualHeight)))
            {
                using (g = System.Drawing.Graphics.FromImage(b))
                {
                    // Define smoothing mode.
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

                    blueColorLine = System.Drawing.Color.Blue;
                    bluePen = new System.Drawing.Pen(blueColorLine, 1);

                    // The vertical scale is fixed at 0 to 200 bpm across the full height. Rates
                    // above 200 map above the top edge. The mouse code uses the same ActualHeight
                    // / 200 scale, so the ellipses line up with the curve.
                    rateHeight = b.Height / 200f;
                    // Samples per pixel. The max and min event markers are sample positions, so
                    // dividing by this gives their X.
                    rateWidth = (float)FileData.ChannelLength / (float)b.Width;

                    maxREvent = GlobalHRCollection.GetMaxHREvent(false);
                    minREvent = GlobalHRCollection.GetMinHREvent(false);

                    // Passing false to these calls is taken here as a sample position, since it is
                    // scaled by samples per pixel, not by entries per pixel.
                    g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Lime, 3), maxREvent / rateWidth, 0f, maxREvent / rateWidth, (float)(b.Height));
                    g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.Pink, 3), minREvent / rateWidth, 0f, minREvent / rateWidth, (float)(b.Height));

                    // DrawLines needs at least two points. Refresh returns early when
                    // GlobalBeatsList has one beat or fewer, and the lines are drawn only when
                    // this collection gives at least two points.
                    points = new System.Drawing.Point[GlobalHRCollection.Count];

                    for (i = 0; i < GlobalHRCollection.Count; i++)
                    {
                        // Invert y values
                        points[i] = new System.Drawing.Point((int)locX, (int)(b.Height - (float)GlobalHRCollection[i].hr * rateHeight));

                        locX += StepInPixel;
                    }

                    if (points.Length > 1) { g.DrawLines(bluePen, points); }

                    // The bitmap is frozen so it no longer depends on the GDI+ bitmap, which is
                    // disposed when the using block ends.
                    bmsource = (BitmapSource)ChartRenderer.ConvertBitmapToSource(b);
                    bmsource.Freeze();

                    img2 = new System.Windows.Controls.Image();

                    RenderOptions.SetBitmapScalingMode(img2, BitmapScalingMode.NearestNeighbor);

                    img2.Source = (ImageSource)bmsource;
                    this.hrCanvas.Children.Add(img2);

                    // Horizontal lines every 40 bpm, starting at 60 bpm
                    locY = b.Height - 60f * rateHeight;
                    while (locY >= 0)
                    {
                        y = new System.Windows.Shapes.Line();
                        y.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black).GetAsFrozen() as SolidColorBrush;
                        y.StrokeThickness = 0.5;
                        y.X1 = 0;
                        y.X2 = this.hrCanvas.ActualWidth;
                        y.Y1 = locY;
                        y.Y2 = locY;
                        y.UseLayoutRounding = true;
                        this.hrCanvas.Children.Add(y);

                        yIndicators = new TextBlock();
                        yIndicators.IsHitTestVisible = false;
                        yIndicators.FontSize = 10;
                        // The label is the bpm of the line: the distance from the bottom divided
                        // by the per-bpm height, giving 60, 100, 140 and 180.
                        yIndicators.Text = ((b.Height - locY) / rateHeight).ToString();
                        // A negative left margin puts the label to the left of the canvas, outside
                        // its bounds. It is centered vertically on the line using the control's
                        // font size.
                        yIndicators.Margin = new Thickness(-30, locY - this.FontSize / 2, 0, 0);
                        yIndicators.VerticalAlignment = VerticalAlignment.Center;
                        yIndicators.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        this.hrCanvas.Children.Add(yIndicators);

                        locY -= 40f * rateHeight;
                    }

                    // Keeps the sorted-list cursor inside the rebuilt list, which may have shrunk
                    // after beats were deleted.
                    if (hRsortedIndex > GlobalHRCollection.sortedHRList.Count - 1)
                    {
                        hRsortedIndex = 0;
                    }
                }
            }

            #endregion Draw Envelope

            // Verticalal lines
            double samplesPerHour = FileData.SampleRate * 3600d;
            double hours = FileData.ChannelLength / samplesPerHour;
            double step = this.hrCanvas.ActualWidth / hours; // pixels per hour
            // Hours from the recording start to the next 6 o'clock. This is negative when the
            // start is after 06:00, so the six-hour loop begins left of the canvas.
            int endHour = 6 - FileData.BaseDateTime.Hour; // First six hours line at 6h
            double sixHoursStart = step * (endHour - FileData.BaseDateTime.Minute / 60d);

            FormattedText hourText = CreateFormattedText(StringTable.ubw(92958), 10, new Typeface(StringTable.ubw(63874)));

            // Hourly lines are used only when one hour-label width per hour fits across the
            // canvas. Otherwise the sparser six-hour grid is drawn.
            if (hours * hourText.Width < this.hrCanvas.ActualWidth)
            {
                // One line per hour
                DateTime time;
                // Starts one hour-step earlier by the start minute, so each line falls on a whole
                // clock hour. A start at 10:30 puts the first line half a step past 0, at 11:00.
                double posTime = 0d - FileData.BaseDateTime.Minute * (step / 60d);

                while (posTime < this.hrCanvas.ActualWidth)
                {
                    // Lines within the first pixel are skipped so a line is not drawn on the left
                    // edge.
                    if (posTime > 1)
                    {
                        time = FileData.BaseDateTime.AddHours(posTime / step);

                        // Midnight gets the heavier border marker below instead of the normal hour
                        // line.
                        if (time.Hour != 0)
                        {
                            y = new System.Windows.Shapes.Line();
                            y.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black).GetAsFrozen() as SolidColorBrush;
                            y.StrokeThickness = 1;
                            y.X1 = (int)posTime; y.X2 = (int)posTime;
                            y.Y1 = 0; y.Y2 = this.hrCanvas.ActualHeight;
                            y.StrokeDashArray = new DoubleCollection(new double[] { 3, 2 });
                            this.hrCanvas.Children.Add(y);
                        }

                        // Ten-minute lines are added only when an hour is wider than 90 pixels,
                        // which keeps them at least 15 pixels apart.
                        if (step > 90)
                        {
                            double tenMinutes = step / 6d;

                            // Ten minutes lines before the first hour
                            for (int id = 1; posTime - tenMinutes * id > 0 && posTime < step; id++)
                            {
                                yName = new System.Windows.Shapes.Line();
                                yName.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black).GetAsFrozen() as SolidColorBrush;
                                yName.StrokeThickness = 1;
                                yName.X1 = (int)posTime - tenMinutes * id; yName.X2 = (int)posTime - tenMinutes * id;
                                yName.Y1 = 0; yName.Y2 = this.hrCanvas.ActualHeight;
                                yName.StrokeDashArray = new DoubleCollection(new double[] { 2, 5 });
                                this.hrCanvas.Children.Add(yName);
                            }

                            // Ten minutes lines after the hour
                            for (int id = 1; id < 6; id++)
                            {
                                yName = new System.Windows.Shapes.Line();
                                yName.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black).GetAsFrozen() as SolidColorBrush;
                                yName.StrokeThickness = 1;
                                yName.X1 = (int)posTime + id * tenMinutes; yName.X2 = (int)posTime + id * tenMinutes;
                                yName.Y1 = 0; yName.Y2 = this.hrCanvas.ActualHeight;
                                yName.StrokeDashArray = new DoubleCollection(new double[] { 3, 5 });
                                this.hrCanvas.Children.Add(yName);
                            }
                        }

                        if (time.Hour == 0)
                        {
                            // plus a border marker
                            y = new System.Windows.Shapes.Line();
                            y.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black).GetAsFrozen() as SolidColorBrush;
                            y.StrokeThickness = 1.2;
                            y.X1 = posTime; y.X2 = posTime;
                            y.Y1 = 0; y.Y2 = this.hrCanvas.ActualHeight;
                            y.StrokeDashArray = new DoubleCollection(new double[] { 5, 3 });
                            this.hrCanvas.Children.Add(y);
                        }
                    }

                    posTime += step;
                }

                return;
            }

            // One line every six hours
            double posHour = sixHoursStart;
            int hour;

            // Runs one extra six-hour step past the right edge, because the start can be negative.
            while (posHour < this.hrCanvas.ActualWidth + step * 6d)
            {
                hour = FileData.BaseDateTime.AddHours(posHour / step).Hour;

                // Skips the first line at the start position itself.
                if (posHour - sixHoursStart > 0)
                {
                    if (hour == 0)
                    {
                        // plus a border marker
                        y = new System.Windows.Shapes.Line();
                        y.Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black).GetAsFrozen() as SolidColorBrush;
                        y.StrokeThickness = 1.2;
                        y.X1 = posHour; y.X2 = posHour;
                        y.Y1 = 0; y.Y2 = this.hrCanvas.ActualHeight;
                        y.StrokeDashArray = new DoubleCollection(new double[] { 5, 3 });
                        this.hrCanvas.Children.Add(y);
                    }
                    else
                    {
                        yName = new System.Windows.Shapes.Line();
                        yName.Stroke = hour == 12 ? new SolidColorBrush(System.Windows.Media.Colors.Gray).GetAsFrozen() as SolidColorBrush : new SolidColorBrush(System.Windows.Media.Colors.Green).GetAsFrozen() as SolidColorBrush;
                        yName.StrokeThickness = 1.00;
                        yName.X1 = (int)posHour; yName.X2 = (int)posHour;
                        yName.Y1 = 0; yName.Y2 = this.hrCanvas.ActualHeight;
                        yName.StrokeDashArray = new DoubleCollection(new double[] { 3, 2 });
                        yName.UseLayoutRounding = true;

                        this.hrCanvas.Children.Add(yName);
                    }
                }

                posHour += step * 6d;
            }
        }

        /// <summary>
        /// Prepares formatted text.
        /// </summary>
        /// <param name="mystring">The mystring.</param>
        /// <param name="fontsize">The fontsize.</param>
        /// <param name="tpface">The tpface.</param>
        /// <returns>A prepared formatted text</returns>
        private static FormattedText CreateFormattedText(string mystring, double fontsize, Typeface tpface)
        {
            return new FormattedText(mystring, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, tpface, fontsize, Brushes.Black);
        }

        /// <summary>
        /// Nexts the hr.
        /// </summary>
        /// <param name="UP">if set to <c>true</c> [up].</param>
        public void NextHR(bool UP)
        {
            // Each jump sets the property, and its callback moves the marker.
            this.CurrentBeatRefSample = GlobalHRCollection.NextHR(UP);
        }

        /// <summary>
        /// MaxHREvents this instance.
        /// </summary>
        public void MaxHREvent()
        {
            this.CurrentBeatRefSample = GlobalHRCollection.GetMaxHREvent(true);
        }

        /// <summary>
        /// MaxHRs this instance.
        /// </summary>
        public void MaxHR()
        {
            this.CurrentBeatRefSample = GlobalHRCollection.GetMaxHR(true);
        }

        /// <summary>
        /// MinHREvents this instance.
        /// </summary>
        public void MinHREvent()
        {
            this.CurrentBeatRefSample = GlobalHRCollection.GetMinHREvent(true);
        }

        /// <summary>
        /// MinHRs this instance.
        /// </summary>
        public void MinHR()
        {
            this.CurrentBeatRefSample = GlobalHRCollection.GetMinHR(true);
        }
    }
}
