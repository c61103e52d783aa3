/*
 * Draws one rectangle over the whole adorned element, filled with Background and outlined with
 * StrokeBorder. Both stay unset until a caller assigns them. OnRender gets the element and its
 * size through the static helpers. Those helpers cast their object argument, so they throw an
 * InvalidCastException when the adorned element is not a FrameworkElement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Runtime.CompilerServices;

namespace EcgReport
{
    public partial class ShaderAdorner : Adorner
    {
        /// <summary>
        /// Null unless assigned, and a null brush makes DrawRectangle draw no fill.
        /// </summary>
        SolidColorBrush background;	//背景颜色
        /// <summary>
        /// Null unless assigned, and a null pen makes DrawRectangle draw no outline.
        /// </summary>
        Pen strokeBorder;	//边缘颜色

        public SolidColorBrush Background
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return background;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                background = value;
            }
        }

        public Pen StrokeBorder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return strokeBorder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                strokeBorder = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShaderAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnRender(DrawingContext drawingContext)
        {
            FrameworkElement main;	// 主窗口
            Rect bounds;	//设置窗口区域

            main = (FrameworkElement)GetAdornedElement(this);
            // The origin is (0,0) because the adorner uses the adorned element's coordinate space,
            // so a 300 by 200 element yields a rectangle from (0,0) to (300,200).
            bounds = new Rect(0, 0, GetActualWidth(main), GetActualHeight(main));

            drawingContext.DrawRectangle(Background, StrokeBorder, bounds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAdornedElement( object adorner )
        {
            return (( Adorner )adorner).AdornedElement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetActualWidth(object element)
        {
            return (( FrameworkElement )element).ActualWidth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetActualHeight(object element)
        {
            return (( FrameworkElement )element).ActualHeight;
        }
    }
}
