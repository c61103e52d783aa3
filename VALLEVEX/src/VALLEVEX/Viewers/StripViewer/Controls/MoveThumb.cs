/*
 * Thumb that drags the control held in its DataContext sideways on a Canvas by adding each
 * horizontal drag change to its Canvas.Left.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VALLEVEX.Viewers.StripViewer.Controls
{
    public class MoveThumb : Thumb
    {
        public MoveThumb()
        {
            DragDelta += OnDragDelta;
        }

#pragma warning disable IDE1006 // 命名样式
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // If the DataContext is not a Control, the drag does nothing; vertical change is never
            // applied.
            Control c = this.DataContext as Control;
            if (c != null)
            {
                double d = Canvas.GetLeft(c);
                Canvas.SetLeft(c, d + e.HorizontalChange);
            }
        }
#pragma warning restore IDE1006 // 命名样式
    }
}
