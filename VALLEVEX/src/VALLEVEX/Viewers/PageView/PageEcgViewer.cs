using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using VALLEVEX.Viewers.PageView;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// Page view of the recording: a WicEcgItem page with keyboard paging (arrows, Page Up/Down,
    /// Home/End; Up/Down step from beat to beat).
    /// </summary>
    public class PageEcgViewer : UserControl
    {
        public static readonly DependencyProperty CurrentBeatRefSampleProperty =
            DependencyProperty.Register(nameof(CurrentBeatRefSample), typeof(long), typeof(PageEcgViewer),
                new FrameworkPropertyMetadata(0L, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly WicEcgItem page;
        private readonly PageNavigation navigation;

        public long CurrentBeatRefSample
        {
            get => (long)GetValue(CurrentBeatRefSampleProperty);
            set => SetValue(CurrentBeatRefSampleProperty, value);
        }

        /// <summary>
        /// While false the page is not drawn (set during long updates); setting it back to true
        /// draws it again.
        /// </summary>
        public bool doDraw
        {
            get => page.IsDrawingEnabled;
            set
            {
                page.IsDrawingEnabled = value;
                if (value)
                    Refresh();
            }
        }

        public PageEcgViewer()
        {
            page = new WicEcgItem();
            page.SetBinding(WicEcgItem.CurrentBeatRefSampleProperty,
                new Binding(nameof(CurrentBeatRefSample)) { Source = this, Mode = BindingMode.TwoWay });
            navigation = new PageNavigation(page);
            Content = page;
            Focusable = true;
            IsVisibleChanged += (a, b) => { if (IsVisible) Refresh(); };
            // PageNavigation moves only while the page's Width and Height are set, so they follow
            // the viewer's size.
            SizeChanged += (a, b) => { page.Width = ActualWidth; page.Height = ActualHeight; };
        }

        public void Refresh()
        {
            page.InvalidateVisual();
        }

        /// <summary>Shows the signal again from its start.</summary>
        public void LoadSignal()
        {
            navigation.MoveToStart();
            Refresh();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Left: navigation.ScrollLeft(); break;
                case Key.Right: navigation.ScrollRight(); break;
                case Key.PageUp: navigation.PageUp(); break;
                case Key.PageDown: navigation.PageDown(); break;
                case Key.Home: navigation.MoveToStart(); break;
                case Key.End: navigation.MoveToEnd(); break;
                case Key.Up: navigation.MoveToPreviousBeat(); break;
                case Key.Down: navigation.MoveToNextBeat(); break;
                default: e.Handled = false; break;
            }
        }
    }
}
