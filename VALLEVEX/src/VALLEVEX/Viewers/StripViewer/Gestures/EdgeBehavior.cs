/*
 * Easing choices at an edge: in, out or both.
 */
namespace VALLEVEX.Viewers.StripViewer.Gestures
{
    public enum EdgeBehavior
    {
        EaseIn = 0,
        EaseOut = 1,
        EaseInOut = 2
    }
}
