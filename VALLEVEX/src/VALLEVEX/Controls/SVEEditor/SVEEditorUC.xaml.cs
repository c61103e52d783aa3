using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using VALLEVEX.Viewers.HRV;

namespace VALLEVEX.Controls.SVEEditor
{
    /// <summary>
    /// The SVE editor: the prematurity histogram of the SVE beats and the range of prematurity
    /// that keeps a beat S. Confirming relabels the beats outside the range (SVEEditorVM).
    /// </summary>
    public partial class SVEEditorUC : UserControl
    {
        private readonly SVEEditorVM viewModel;

        public SVEEditorUC(SVEEditorVM viewModel)
        {
            this.viewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;
            viewModel.PropertyChanged += (s, e) => DrawHistogram();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The command closes the dialog that hosts the editor, so it gets that window.
            refineButton.CommandParameter = Window.GetWindow(this);
            DrawHistogram();
        }

        private void OnHistogramSizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawHistogram();
        }

        /// <summary>
        /// One bar per prematurity percentage; bars inside the kept range are drawn darker.
        /// </summary>
        private void DrawHistogram()
        {
            histogramCanvas.Children.Clear();
            if (viewModel.HistogramPoints == null || viewModel.HistogramPoints.Count == 0)
                return;
            double width = histogramCanvas.ActualWidth;
            double height = histogramCanvas.ActualHeight;
            if (!(width > 0) || !(height > 0))
                return;
            double minX = ConstantPrematurityRanges.Minimum_Range;
            double maxX = ConstantPrematurityRanges.Maximum_Range;
            double maxY = Math.Max(1, viewModel.HistogramPoints.Max(p => p.ValueY));
            double barWidth = Math.Max(1, width / (maxX - minX + 1));
            foreach (XYData point in viewModel.HistogramPoints)
            {
                if (point.ValueY <= 0)
                    continue;
                bool kept = point.ValueX >= viewModel.SelectedPrematurityPercentageTo
                            && point.ValueX <= viewModel.SelectedPrematurityPercentageFrom;
                var bar = new Rectangle
                {
                    Width = barWidth,
                    Height = height * point.ValueY / maxY,
                    Fill = kept ? Brushes.SteelBlue : Brushes.LightGray
                };
                Canvas.SetLeft(bar, (point.ValueX - minX) * width / (maxX - minX + 1));
                Canvas.SetTop(bar, height - bar.Height);
                histogramCanvas.Children.Add(bar);
            }
        }
    }
}
