/*
 * Renders a polyline by drawing Points into a System.Drawing bitmap the size of the element,
 * turning that bitmap into a frozen WPF image and showing it through a single DrawingVisual child.
 * The constructor only sets up the stroke and pen; drawing happens in the Loaded handler, so
 * points added before Loaded appear then. VisualChildrenCount is fixed at one, and GetVisualChild
 * returns the visual from the latest redraw.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace Graphics
{
    public partial class VisualPolylineAsGDI_Image :System.Windows.FrameworkElement
    {
        private DrawingVisual visual;
        public System.Collections.Generic.IList<System.Windows.Point> Points;
        public System.Windows.Media.SolidColorBrush _stroke;
        public System.Windows.Media.Pen _pen;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VisualPolylineAsGDI_Image(System.Windows.Media.SolidColorBrush Stroke)
        {
            InitializeElement(this);
            Focusable = false;
            IsHitTestVisible = (false);
            ClipToBounds = (false);
            Points = (new Collection<Point>());
            _stroke = Stroke;
            // One-unit pen with bevel joins, frozen so it can no longer be changed.
            _pen = new Pen(Stroke, 1) { LineJoin = (PenLineJoin.Bevel) }.GetAsFrozen() as Pen;
            Loaded += VisualPolylineAsGDI_Image_Loaded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VisualPolylineAsGDI_Image_Loaded(object sender, RoutedEventArgs e)
        {
            RedrawGDIImage();
            // Each redraw creates a new DrawingVisual with no parent, so it has to be added as
            // both a visual and a logical child; the parent check stops a visual already attached
            // here from being added twice.
            if (visual == null || VisualTreeHelper.GetParent(visual) != this)
            {
                this.AddVisualChild(visual);
                this.AddLogicalChild(visual);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RedrawGDIImage()
        {
            // The casts truncate, so a width of 0.8 becomes 0 and the product is 0, which makes
            // the method return without replacing visual.
            if ((int)this.ActualWidth * (int)this.ActualHeight <= 0)
            {
                return;
            }
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)this.ActualWidth, (int)this.ActualHeight);
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
            graphics.SmoothingMode = (System.Drawing.Drawing2D.SmoothingMode.None);
            System.Windows.Media.Color strokeColor = _stroke.Color;
            // Copies the WPF stroke colour into a GDI colour one channel at a time, alpha
            // included.
            System.Drawing.Color color = System.Drawing.Color.FromArgb(strokeColor.A, _stroke.Color.R, _stroke.Color.G, _stroke.Color.B);
            System.Drawing.PointF[] linePoints = new System.Drawing.PointF[Points.Count];
            for (int i = 0; i < Points.Count; i++)
            {
                linePoints[i] = new System.Drawing.PointF((float)Points[i].X, (float)Points[i].Y);
            }
            // DrawLines needs at least two points, so with fewer the bitmap is left blank.
            if (linePoints.Length >= 2)
            {
                graphics.DrawLines(new System.Drawing.Pen(color), linePoints);
            }
            BitmapSource source = (BitmapSource)Rendering.ChartRenderer.ConvertBitmapToSource(bitmap);
            source.Freeze();
            visual = (new DrawingVisual());
            DrawingContext context = visual.RenderOpen();
            // The image is placed at the origin at the bitmap's width and height, so the element's
            // area is covered from its top-left corner.
            context.DrawImage(source, new System.Windows.Rect(0, 0, bitmap.Width, bitmap.Height));
            context.Close();
            graphics.Dispose();
            bitmap.Dispose();
        }

        protected override int VisualChildrenCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (1); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 is valid, matching VisualChildrenCount.
            if(index<0||index>=1)
            {
                throw new System.IndexOutOfRangeException("mouse_index");
            }
            return visual;
        }
    }
}
