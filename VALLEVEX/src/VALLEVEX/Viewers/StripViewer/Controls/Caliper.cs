using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VALLEVEX.Viewers.StripViewer.Controls
{
    /// <summary>
    /// The strip's caliper: a see-through band over a time range of the strip, moved by dragging
    /// it (MoveThumb), with the measured text written in it. The strip viewer sets its size, its
    /// place on the canvas, the samples it spans and its texts.
    /// </summary>
    public class Caliper : UserControl
    {
        private readonly TextBlock label = new TextBlock { IsHitTestVisible = false, Margin = new Thickness(2.0, 12.0, 2.0, 0.0) };
        private string msText = string.Empty;

        public Caliper()
        {
            Grid grid = new Grid();
            grid.Children.Add(new MoveThumb { DataContext = this, Opacity = 0.3 });
            grid.Children.Add(label);
            Content = grid;
            BorderBrush = Brushes.Blue;
            BorderThickness = new Thickness(1.0, 0.0, 1.0, 0.0);
        }

        /// <summary>First sample of the range the caliper covers.</summary>
        public int StartSample { get; set; }

        /// <summary>Last sample of the range the caliper covers.</summary>
        public int EndSample { get; set; }

        /// <summary>The measured interval; MsText is built from it.</summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>The text shown in the caliper.</summary>
        public string MsText
        {
            get { return msText; }
            set
            {
                msText = value;
                label.Text = value;
            }
        }
    }
}
