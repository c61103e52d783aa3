using System.Windows.Media;

namespace VALLEVEX.Data.Converters
{
    /// <summary>
    /// The colour in which beats of each annotation are drawn (traces, marks, letters, buttons).
    /// The brushes are frozen and shared.
    /// </summary>
    public static class AnnotationConverter
    {
        private static readonly SolidColorBrush NBrush = Frozen(Colors.Black);
        private static readonly SolidColorBrush RBrush = Frozen(Colors.DarkRed);
        private static readonly SolidColorBrush FBrush = Frozen(Colors.DarkOrange);
        private static readonly SolidColorBrush VBrush = Frozen(Colors.Red);
        private static readonly SolidColorBrush SBrush = Frozen(Colors.Blue);
        private static readonly SolidColorBrush PBrush = Frozen(Colors.DarkViolet);
        private static readonly SolidColorBrush QBrush = Frozen(Colors.Gray);

        public static SolidColorBrush AnnotatonToBrush(Annotation annotation)
        {
            switch (annotation)
            {
                case Annotation.N:
                    return NBrush;
                case Annotation.R:
                    return RBrush;
                case Annotation.F:
                    return FBrush;
                case Annotation.V:
                    return VBrush;
                case Annotation.S:
                    return SBrush;
                case Annotation.P:
                    return PBrush;
                default:
                    return QBrush;
            }
        }

        private static SolidColorBrush Frozen(Color color)
        {
            SolidColorBrush brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
