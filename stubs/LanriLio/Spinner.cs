// Stand-in for the LanriLio control library's Spinner: a busy indicator, a ring of dots that turns
// for as long as the control is shown. It fills the size it is given.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LanriLio.Controls
{
    public class Spinner : FrameworkElement
    {
        private const int DotCount = 12;

        private readonly RotateTransform rotation = new RotateTransform();

        public Spinner()
        {
            RenderTransform = rotation;
            RenderTransformOrigin = new Point(0.5, 0.5);
            IsHitTestVisible = false;
            Loaded += (s, e) => Start();
            Unloaded += (s, e) => rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        private void Start()
        {
            // Whole steps of one dot, so the ring ticks round like a clock.
            var animation = new DoubleAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever, Duration = TimeSpan.FromSeconds(1.2) };
            for (int i = 0; i <= DotCount; i++)
                animation.KeyFrames.Add(new DiscreteDoubleKeyFrame(i * 360.0 / DotCount, KeyTime.FromPercent((double)i / DotCount)));
            rotation.BeginAnimation(RotateTransform.AngleProperty, animation);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double w = double.IsInfinity(availableSize.Width) ? 40 : availableSize.Width;
            double h = double.IsInfinity(availableSize.Height) ? 40 : availableSize.Height;
            return new Size(w, h);
        }

        protected override void OnRender(DrawingContext dc)
        {
            double size = Math.Min(ActualWidth, ActualHeight);
            if (size <= 0)
                return;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            double dot = size / 10;
            double radius = size / 2 - dot;
            for (int i = 0; i < DotCount; i++)
            {
                double angle = 2 * Math.PI * i / DotCount;
                var brush = new SolidColorBrush(Color.FromArgb((byte)(40 + 215 * i / (DotCount - 1)), 0x33, 0x66, 0xCC));
                dc.DrawEllipse(brush, null, new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle)), dot, dot);
            }
        }
    }
}
