namespace VALLEVEX.Viewers.StripViewer
{
    /// <summary>
    /// The straight line y = k * x + b that takes the range [min, max] onto [a, b]: min gives a
    /// and max gives b. For example, -40..40 onto 0..1 gives k = 1/80 and b = 0.5.
    /// </summary>
    public class LinearScale
    {
        public readonly double k;
        public readonly double b;

        public LinearScale(double min, double max, double a, double b)
        {
            k = (b - a) / (max - min);
            this.b = a - k * min;
        }
    }
}
