/*
 * Provides a non-interactive FrameworkElement whose only visual child is the DrawingVisual in
 * _poly. The constructor builds a frozen 1-pixel pen with bevel joins from the given brush, starts
 * PolyPoints as an empty collection, and attaches the child when the element raises Loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Viewers
{
    /// <summary>
    /// VisualSuperImposition
    /// </summary>
    public class VisualSuperImposition : FrameworkElement
    {
        public DrawingVisual _poly;
        public IList<Point[]> PolyPoints;
        public SolidColorBrush _stroke;
        public Pen _pen;

        public VisualSuperImposition(SolidColorBrush Stroke)
        {
            _stroke = Stroke;

            this.Focusable = false;
            this.IsHitTestVisible = false;

            this._pen = new Pen(Stroke, 1);
            _pen.LineJoin = PenLineJoin.Bevel;
            // GetAsFrozen returns a read-only copy, and from here on the field refers to that
            // copy.
            this._pen = _pen.GetAsFrozen() as System.Windows.Media.Pen;

            this.Loaded += new RoutedEventHandler(UpdateVisualState);

            this.ClipToBounds = false;
            PolyPoints = new System.Collections.ObjectModel.Collection<Point[]>();

        }

        private void UpdateVisualState(object sender, RoutedEventArgs e)
        {
            this.UpdateVisualState();

            // Attaching only when _poly is not already parented here keeps a repeated Loaded event
            // from adding it twice.
            if (_poly == null || VisualTreeHelper.GetParent(_poly) != this)
            {
                this.AddVisualChild(_poly);
                this.AddLogicalChild(_poly);
            }
        }

        private void UpdateVisualState()
        {

        }

        /// <summary>
        /// The fixed count of one matches GetVisualChild, which accepts index 0 only.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= 1)
                throw new IndexOutOfRangeException("index / 'visualChildrenCount` - dosanity checks");

            return _poly;
        }
    }  
}
