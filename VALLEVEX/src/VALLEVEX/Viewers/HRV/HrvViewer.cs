using System.Collections.Generic;
using System.Windows.Controls;

namespace VALLEVEX.Viewers.HRV
{
    /// <summary>
    /// The graphs tab: the 2-D histograms RR(n)/RR(n+1), QT and QTc, one per tab.
    /// </summary>
    public class HrvViewer : UserControl
    {
        private readonly List<Histogram2D> histograms = new List<Histogram2D>();

        public HrvViewer()
        {
            var tabs = new TabControl();
            foreach (Histogram2D.Modes mode in new[] { Histogram2D.Modes.HRV, Histogram2D.Modes.QT, Histogram2D.Modes.QTc })
            {
                var histogram = new Histogram2D { Mode = mode };
                histograms.Add(histogram);
                tabs.Items.Add(new TabItem { Header = mode.ToString(), Content = histogram });
            }
            Content = tabs;
        }

        /// <summary>Removes the drawn histograms and axes of the closed recording.</summary>
        public void Clear()
        {
            foreach (Histogram2D histogram in histograms)
            {
                histogram.vBox.Child = null;
                histogram.cv.Child = null;
                histogram.xAxisCanvas.Children.Clear();
                histogram.yAxisCanvas.Children.Clear();
            }
        }
    }
}
