/*
 * Builds and draws a density map of successive heartbeat intervals as a WPF control. Each run of
 * three normal-annotated beats adds one point: the middle beat's RR on x, and the next beat's RR,
 * QT or QTc on y. The points are counted into a grid of bins. The counts are shaded from a
 * 600-step colour ramp into a System.Drawing bitmap, and that bitmap is shown in vBox. Axis ticks
 * and labels are then rebuilt on their own canvases. Mode picks AlgMode, and DrawHistogram reads
 * AlgMode to choose the y quantity and its bin range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using static VALLEVEX.Detection.ALG;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Shapes;
using System.Windows;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Static;
using System.Windows.Media;
using Rendering;
namespace VALLEVEX.Viewers.HRV
{
    /// <summary>
    /// Interaction logic for Histogram2D.xaml
    /// </summary>
    public partial class Histogram2D : UserControl
    {
        /// <summary>
        /// Public selector for the y quantity. It is turned into an HRV_Mode only through the
        /// change callback of the Mode dependency property.
        /// </summary>
        public enum Modes : byte
        {
            HRV = 0,
            QT = 1,
            QTc = 2,
        }

        /// <summary>
        /// Guards palette rebuilding in the Loaded and SizeChanged handlers; while it stays false,
        /// the palette is rebuilt on each of those events.
        /// </summary>
        bool _sizeChanged;
        /// <summary>
        /// Registered with HRV as the default. WPF does not raise the change callback for a default
        /// value, so AlgMode is set only after Mode is actually changed.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(Modes), typeof(Histogram2D),
            new UIPropertyMetadata(Modes.HRV, new PropertyChangedCallback(OnModeChanged)));

        #region Additional Properties

        public Modes Mode
        {
            get { return (Modes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        #endregion

        /// <summary>
        /// Copies the new Mode onto AlgMode. It does not redraw, so the histogram changes only on
        /// the next DrawHistogram call.
        /// </summary>
        static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Histogram2D temp = (Histogram2D)d;
            Modes mode = temp.Mode;

            switch (mode)
            {
                case Modes.HRV:
                    temp.AlgMode = HRV_Mode.variability_of_RR_HRV;
                    break;
                case Modes.QT:
                    temp.AlgMode = HRV_Mode.variability_of_QT;
                    
                    break;
                case Modes.QTc:
                    temp.AlgMode = HRV_Mode.variability_of_QTc;
                    break;
            }
        }

        /// <summary>
        /// The WPF colour list is allocated here, but only the System.Drawing list below is filled
        /// and used for shading.
        /// </summary>
        private List<System.Windows.Media.Color> _graphMainColors;
        private List<System.Drawing.Color> _graphSubColors;
        /// <summary>
        /// Конструктор компонента гистограммы
        /// </summary>
        public Histogram2D()
        {
            _graphMainColors = new List<System.Windows.Media.Color>();
            _graphSubColors = new List<System.Drawing.Color>();
            PrepareComponent(this);
            InitializeComponent();
            this.Loaded += Histogram2D_Loaded;
            SizeChanged += Histogram2D_SizeChanged;
        }

        /// <summary>
        /// Rebuilds the palette and redraws on every resize, because axis spacing and tick
        /// positions depend on the canvas sizes.
        /// </summary>
        void Histogram2D_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!_sizeChanged)
                PrepareBitmapPalette();

            DrawHistogram();
        }

        void Histogram2D_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_sizeChanged)
                PrepareBitmapPalette();
            if (!FileData.IsInitialized)
                return;
            // On load the RR intervals are always drawn, QT and QTc only when the QT analysis is
            // on. Resizes redraw unconditionally.
            if (Mode == Modes.HRV || ReportData.CurrentAnalysisData.Qt) //Проверка: INT или QT
            {
                DrawHistogram();
            }
        }

        /// <summary>
        /// Базовая заливка + слои для R, G, B
        /// </summary>
        private void PrepareBitmapPalette()
        {
            // Builds a ramp from black through red and yellow to white. It has 200 steps per
            // channel, so 600 entries in total.
            int r = 0, g = 0, b = 0;
            int offset = 1;
            _graphSubColors.Clear();

            for (r = 0; r < 200; r += offset)
                _graphSubColors.Add(System.Drawing.Color.FromArgb(r, g, b));
            // Each loop exits with its channel at 200; stepping back to 199 keeps the next stage
            // continuous with the last shade.
            r--;

            for (g = 0; g < 200; g += offset)
                _graphSubColors.Add(System.Drawing.Color.FromArgb(r, g, b));
            g--;

            for (b = 0; b < 200; b += offset)
                _graphSubColors.Add(System.Drawing.Color.FromArgb(r, g, b));

            // Index 0 becomes transparent, so empty bins would show the background; DrawHistogram
            // also skips index 0 entirely.
            _graphSubColors[0] = System.Drawing.Color.Transparent;
        }

        /// <summary>
        /// Backing value for the y quantity. DrawHistogram switches on it three times, so all three
        /// switches must stay in step.
        /// </summary>
        private HRV_Mode _algMode;
        public HRV_Mode AlgMode
        {
            get { return _algMode; }
            set { _algMode = value; }
        }
        /// <summary>
        /// Метод для перерисовывания (используем при изменении данных)
        /// </summary>
        internal void DrawHistogram()
        {
            int i, j, x, y;
            double xValue;
            int[,] values; // прямоугольный массив int'ов для хранения кол-ва точек графика
            int line;

            if (!FileData.IsInitialized)
                return;
            // Bail out before layout; the axis step sizes divide canvas sizes and would be
            // meaningless at zero.
            if (!(ActualHeight > 0) || !(ActualWidth > 0))
                return;

            // All bin limits are in the same units as sampleRate. The x axis covers 0.4 to 1.4
            // times the sample rate, which is one second wide.
            int sampleRate = FileData.SampleRate;
            int columns = sampleRate;
            int rows = columns;
            double rrMin = 0.4;
            double xMin = rrMin * sampleRate;
            double xMax = 1.4 * sampleRate;
            // For example, at sampleRate 250: xMin is 100 and xMax is 350. That gives dx =
            // ceil(250/250) = 1 and columns = 250. Ceiling keeps bins whole and at least one unit
            // wide.
            double dx = Math.Ceiling((xMax - xMin) / columns);
            // Recomputes columns from the rounded dx, so columns times dx still spans the whole
            // range.
            columns = (int)Math.Ceiling((xMax - xMin) / dx);
            double yMin = 0;
            double dy = 0;

            switch (AlgMode)
            {
                case HRV_Mode.variability_of_RR_HRV:
                    // Same origin, bin width and count on both axes makes the grid square, which
                    // the identity diagonal drawn later relies on.
                    yMin = xMin;
                    dy = dx;
                    rows = columns;
                    break;

                case HRV_Mode.variability_of_QT:
                    // QT spans 0.2 to 0.9 times the sample rate. At 250 that is 50 to 225, so dy =
                    // ceil(175/250) = 1 and rows = 175.
                    yMin = 0.2 * sampleRate;
                    double qtMax = 0.9 * sampleRate;
                    dy = Math.Ceiling((qtMax - yMin) / rows);
                    rows = (int)Math.Ceiling((qtMax - yMin) / dy);
                    break;

                case HRV_Mode.variability_of_QTc:
                    yMin = 0.2 * sampleRate;
                    double qtcMax = 0.9 * sampleRate;
                    // Bin height is widened by 1/sqrt(rrMin) to allow for QTc exceeding QT at
                    // short RR, and it is at least 2. At 250: 175/(0.632*250) ≈ 1.11, ceil gives
                    // 2, and rows = ceil(87.5) = 88.
                    dy = Math.Max(2d, Math.Ceiling((qtcMax - yMin) / (Math.Sqrt(rrMin) * rows)));
                    rows = (int)Math.Ceiling((qtcMax - yMin) / dy);
                    break;
            }

            // One counter per bin. maxValue tracks the largest count, to normalise the shading.
            values = new int[columns, rows];
            int maxValue = 0;
            line = 1;
            // Starts at 1 and stops before the last beat, so each index has a neighbour on both
            // sides. With fewer than three beats nothing is counted.
            while (line < Collections.GlobalBeatsList.Count - 1)
            {
                // A point is taken only when the previous, current and next beats are all
                // annotated N.
                if (Collections.GlobalBeatsList[line - 1].annotation == Annotation.N
                    && Collections.GlobalBeatsList[line].annotation == Annotation.N
                    && Collections.GlobalBeatsList[line + 1].annotation == Annotation.N)
                {
                    // вычисляем номера координат для графика
                    x = (int)Math.Floor((Collections.GlobalBeatsList[line].rr - xMin) / dx);

                    xValue = 0;
                    switch (AlgMode)
                    {
                        case HRV_Mode.variability_of_RR_HRV:
                            xValue = Collections.GlobalBeatsList[line + 1].rr;
                            break;
                        case HRV_Mode.variability_of_QT:
                            xValue = Collections.GlobalBeatsList[line + 1].qt;
                            break;
                        case HRV_Mode.variability_of_QTc:
                            // Bazett-style correction: the next beat's QT is divided by the square
                            // root of the current RR converted to seconds via sampleRate.
                            xValue = (double)Collections.GlobalBeatsList[line + 1].qt / Math.Sqrt((double)Collections.GlobalBeatsList[line].rr / sampleRate);
                            break;
                    }
                    // Points whose x or y bin falls outside the grid are dropped rather than
                    // clamped.
                    y = (int)Math.Floor((xValue - yMin) / dy);

                    if (x >= 0 && x < columns && y >= 0 && y < rows)
                    {
                        values[x, y]++;
                        if (values[x, y] > maxValue)
                            maxValue = values[x, y];
                    }
                }

                line++;
            }

            // Titles are set before the empty-data check, so they follow the mode even when
            // nothing is plotted.
            switch (AlgMode)
            {
                case HRV_Mode.variability_of_RR_HRV:
                    Title.Text = LocalizationHelper.GetLocalizedValue("Histogram2d_Title", "Histogram2d_Title");
                    YTitle.Text = LocalizationHelper.GetLocalizedValue("Histogram2D_YTitle_R_on_Rn", "Histogram2D_YTitle_R_on_Rn");
                    XTitle.Text = LocalizationHelper.GetLocalizedValue("Histogram2D_XTitle_R_on_Rn", "Histogram2D_XTitle_R_on_Rn");
                    break;
                case HRV_Mode.variability_of_QT:
                    Title.Text = LocalizationHelper.GetLocalizedValue("Histogram2d_Title", "Histogram2d_Title");
                    YTitle.Text = LocalizationHelper.GetLocalizedValue("Histogram2D_YTitle_QT_on_RR", "Histogram2D_YTitle_QT_on_RR");
                    XTitle.Text = LocalizationHelper.GetLocalizedValue("Histogram2D_XTitle_R_on_Rn", "Histogram2D_XTitle_R_on_Rn");
                    break;
                case HRV_Mode.variability_of_QTc:
                    Title.Text = LocalizationHelper.GetLocalizedValue("Histogram2d_Title", "Histogram2d_Title");
                    YTitle.Text = LocalizationHelper.GetLocalizedValue("Histogram2D_YTitle_QTC_on_R", "Histogram2D_YTitle_QTC_on_R");
                    XTitle.Text = LocalizationHelper.GetLocalizedValue("Histogram2D_XTitle_R_on_Rn", "Histogram2D_XTitle_R_on_Rn");
                    break;
            }

            // maxValue - макс. кол-во при отображении графика
            if (maxValue <= 0)
            {
                // No in-range point means no bitmap; the image is removed, and the axis canvases
                // are left as they were.
                vBox.Child = null;
                return;
            }

            int gridLineStep = 1;
            // One pixel per bin; the viewbox stretches the bitmap to the available space.
            using (Bitmap block = new Bitmap(columns * gridLineStep, rows * gridLineStep))
            {
                using (System.Drawing.Graphics b = System.Drawing.Graphics.FromImage(block))
                {
                    for (i = 0; i < columns; ++i)
                    {
                        for (j = 0; j < rows; ++j)
                        {
                            // Dividing by maxValue + 0.5 keeps the ratio below 1, so the index
                            // never reaches Count. With maxValue 10, a full bin gives 10/10.5*600
                            // = 571. With maxValue 1000, a count of 1 gives index 0 and is not
                            // drawn.
                            int colorIndex = (int)(values[i, j] / (maxValue + 0.5) * _graphSubColors.Count);
                            if (colorIndex != 0)
                            {
                                // Rows are flipped with rows - j, so larger y bins are painted
                                // nearer the top of the bitmap.
                                b.FillRectangle(new System.Drawing.SolidBrush(_graphSubColors[colorIndex]),
                                    i * gridLineStep, (rows - j) * gridLineStep, gridLineStep, gridLineStep);
                            }
                        }
                    }

                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();
                    image.Source = (ImageSource)ChartRenderer.ConvertBitmapToSource(block);
                    // Nearest-neighbour scaling keeps each bin a sharp block when the small bitmap
                    // is enlarged.
                    RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
                    vBox.Child = image;

                    // Measures a sample label; its height and width, plus 2 pixels, go to
                    // GetAxisNumbers for the y and x axes.
                    TextBlock sizeForScale = new TextBlock();
                    sizeForScale.Text = (0.8).ToString();
                    sizeForScale.FontSize = FontSize;
                    System.Windows.Size scale = ChartRenderer.MeasureTextBlock(sizeForScale);

                    // Pixels per bin on the y axis, found from the canvas height divided by the
                    // number of rows.
                    double yAxisStep = yAxisCanvas.ActualHeight / rows * gridLineStep;          //Промежуток между соседними значениями по оси y в пикселях
                    double[] yPositions, yValues;
                    GetAxisNumbers(yMin, dy, rows, yAxisStep, sampleRate, (int)scale.Height + 2, out yPositions, out yValues);

                    yAxisCanvas.Children.Clear();
                    if (yPositions != null)
                    {
                        for (i = 0; i < yPositions.Length; i++)
                        {
                            Line g1 = new Line();
                            g1.Stroke = new SolidColorBrush(Colors.Black).GetAsFrozen() as SolidColorBrush;
                            g1.StrokeThickness = 1;
                            // Each tick runs 6 pixels inward from the right edge of the y canvas,
                            // next to the plot. Y is measured up from the bottom to match the
                            // flipped bitmap.
                            g1.X1 = yAxisCanvas.ActualWidth + 4 - 10;
                            g1.X2 = yAxisCanvas.ActualWidth;
                            g1.Y1 = yAxisCanvas.ActualHeight - yPositions[i];
                            g1.Y2 = yAxisCanvas.ActualHeight - yPositions[i];
                            g1.SnapsToDevicePixels = true;
                            RenderOptions.SetEdgeMode(g1, EdgeMode.Aliased);
                            yAxisCanvas.Children.Add(g1);

                            TextBlock yAxisLabel = new TextBlock();
                            yAxisLabel.Text = (yValues[i] / 1000).ToString(); //делим на 1000 для приведения значений к секундам
                            yAxisLabel.Width = yAxisCanvas.ActualWidth - 12;
                            yAxisLabel.TextAlignment = TextAlignment.Right;
                            System.Windows.Size yLabelSize = ChartRenderer.MeasureTextBlock(yAxisLabel);
                            // Places the label so that its middle sits level with its tick, using
                            // the measured label height.
                            yAxisLabel.Margin = new Thickness(0, yAxisCanvas.ActualHeight - 1 - yPositions[i] - yLabelSize.Height / 2, 0, 0);
                            yAxisCanvas.Children.Add(yAxisLabel);
                        }
                    }

                    // Pixels per bin on the x axis; the tick positions returned below are in
                    // pixels from the left edge.
                    double xAxisStep = xAxisCanvas.ActualWidth / columns * gridLineStep;        //Расстояние между соседними значениями
                    Line tmpLine;
                    TextBlock tmpLabel;
                    double[] xPositions, xValues;
                    GetAxisNumbers(xMin, dx, columns, xAxisStep, sampleRate, (int)scale.Width + 2, out xPositions, out xValues);

                    xAxisCanvas.Children.Clear();
                    if (xPositions != null)
                    {
                        for (i = 0; i < xPositions.Length; i++)
                        {
                            tmpLine = new Line();
                            tmpLine.Stroke = new SolidColorBrush(Colors.Black).GetAsFrozen() as SolidColorBrush;
                            tmpLine.StrokeThickness = 1;
                            tmpLine.X1 = xPositions[i];
                            tmpLine.X2 = xPositions[i];
                            tmpLine.Y1 = 0;
                            // Ticks alternate between 10 and 20 pixels long, so neighbouring marks
                            // are easy to tell apart.
                            tmpLine.Y2 = 10 + i % 2 * 10;
                            tmpLine.SnapsToDevicePixels = true;
                            RenderOptions.SetEdgeMode(tmpLine, EdgeMode.Aliased);
                            xAxisCanvas.Children.Add(tmpLine);

                            // выбранные цифры
                            tmpLabel = new TextBlock();
                            tmpLabel.Text = (xValues[i] / 1000).ToString();
                            tmpLabel.VerticalAlignment = VerticalAlignment.Top;
                            System.Windows.Size xLabelSize = ChartRenderer.MeasureTextBlock(tmpLabel);
                            // Labels are centred under their ticks and staggered 12 or 24 pixels
                            // down, so adjacent labels do not overlap horizontally.
                            tmpLabel.Margin = new Thickness(xPositions[i] - xLabelSize.Width / 2, 12 + (i % 2) * 12, 0, 0);
                            xAxisCanvas.Children.Add(tmpLabel);
                        }
                    }

                    // Only the RR-versus-next-RR view gets the identity diagonal. There x and y
                    // share origin and bin size, so the line from bottom-left to top-right marks
                    // equal consecutive intervals.
                    if (Mode == Modes.HRV)
                    {
                        cv.Child = null;
                        Line diagonal = new Line();
                        diagonal.Stroke = new SolidColorBrush(Colors.LightGreen);
                        diagonal.StrokeThickness = 1;
                        diagonal.X1 = 0;
                        diagonal.X2 = cv.ActualWidth;
                        diagonal.Y1 = cv.ActualHeight;
                        diagonal.Y2 = 0;
                        diagonal.SnapsToDevicePixels = true;
                        cv.Child = diagonal;
                    }
                }
            }
        }
    }
}
