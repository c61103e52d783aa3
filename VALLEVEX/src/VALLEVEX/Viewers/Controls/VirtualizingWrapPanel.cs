/*
 * Lays out an ItemsControl's items in a fixed grid of ChildrenPerRow columns, with ChildrenPerCol
 * rows filling the viewport. It creates containers only for the rows on screen plus one row above
 * and below, and scrolls vertically only, by whole rows. Each measure and arrange pass first runs
 * RecalculateViewport, which derives cell size and extent from the available size. MeasureOverride
 * then realizes the visible range and discards the rest, and ArrangeOverride places each realized
 * child from its item index. The scroll position is kept in m_offset.Y as a fraction of the
 * scrollable height, and scroll commands go through SetVerticalOffset, which clamps, snaps to a
 * row and invalidates measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Input;
using System.Collections.Specialized;

namespace VALLEVEX.Viewers.Controls
{
    public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
    {
        #region ChildWidth

        /// <summary>
        /// Registered as attached but read and written as an ordinary property. The default of 100
        /// holds only until CalculateExtent overwrites it from the viewport width on the first
        /// layout pass.
        /// </summary>
        public static readonly DependencyProperty ChildWidthProperty = DependencyProperty.RegisterAttached("ChildWidth", typeof(double), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        public double ChildWidth
        {
            get { return (double)GetValue(ChildWidthProperty); }
            set { SetValue(ChildWidthProperty, value); }
        }

        #endregion

        #region ChildHeight
        /// <summary>
        /// Like ChildWidth, the default of 100 is replaced by the viewport height divided by
        /// ChildrenPerCol once layout runs.
        /// </summary>
        public static readonly DependencyProperty ChildHeightProperty = DependencyProperty.RegisterAttached("ChildHeight", typeof(double), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender));

        public double ChildHeight
        {
            get { return (double)GetValue(ChildHeightProperty); }
            set { SetValue(ChildHeightProperty, value); }
        }
        #endregion

        #region ChildrenPerRow
        /// <summary>
        /// Number of columns. Integer division by it throws when it is zero. A change resets the
        /// scroll to the top and brings CurrentEventIndex back into view through ChildrenChanged.
        /// </summary>
        public static readonly DependencyProperty ChildrenPerRowProperty = DependencyProperty.Register("ChildrenPerRow", typeof(int), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(4, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, ChildrenChanged));

        public int ChildrenPerRow
        {
            get { return (int)GetValue(ChildrenPerRowProperty); }
            set { SetValue(ChildrenPerRowProperty, value); }
        }
        #endregion

        #region ChildrenPerCol
        /// <summary>
        /// Number of rows that fill the viewport height; CalculateExtent divides the viewport
        /// height by it to get ChildHeight.
        /// </summary>
        public static readonly DependencyProperty ChildrenPerColProperty = DependencyProperty.Register("ChildrenPerCol", typeof(int), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(3, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender, ChildrenChanged));

        /// <summary>
        /// Resetting to the top first means the current item ends up either within the first screen
        /// or on the bottom row of the viewport. Both arguments passed to ScrollInToView are the
        /// current index.
        /// </summary>
        private static void ChildrenChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            VirtualizingWrapPanel panel = a as VirtualizingWrapPanel;
            panel.SetVerticalOffset(0);
            panel.ScrollInToView(panel.CurrentEventIndex, panel.CurrentEventIndex);
        }

        public int ChildrenPerCol
        {
            get { return (int)GetValue(ChildrenPerColProperty); }
            set { SetValue(ChildrenPerColProperty, value); }
        }
        #endregion

        #region CurrentEventIndex

        /// <summary>
        /// Index of the item to keep in view. Values below zero leave the scroll position alone.
        /// </summary>
        public static readonly DependencyProperty CurrentEventIndexProperty = DependencyProperty.Register("CurrentEventIndex", typeof(int), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(0, ChangedEventIndex));

        public int CurrentEventIndex
        {
            get { return (int)GetValue(CurrentEventIndexProperty); }
            set { SetValue(CurrentEventIndexProperty, value); }
        }

        /// <summary>
        /// Runs on every change of CurrentEventIndex, so setting it from code or a binding scrolls
        /// the panel.
        /// </summary>
        private static void ChangedEventIndex(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            VirtualizingWrapPanel panel = a as VirtualizingWrapPanel;
            panel.ScrollInToView((int)b.OldValue, (int)b.NewValue);
        }
        #endregion

        private void Control_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
        TranslateTransform _trans;
        /// <summary>
        /// Returns the whole available size rather than the content size, since the content scrolls
        /// inside the panel. With no items it returns an empty size and realizes nothing.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var itemsControl = ItemsControl.GetItemsOwner(this);
            if (itemsControl.Items.Count == 0)
            {
                return new Size();
            }

            // Must run first: it sets ChildHeight, m_extent and m_viewport, which GetVisibleRange
            // reads.
            RecalculateViewport(availableSize);

            GetVisibleRange(out int startIndex, out int endIndex);

            IItemContainerGenerator generator = this.ItemContainerGenerator;
            GeneratorPosition position = generator.GeneratorPositionFromIndex(startIndex);
            // An offset of 0 means the item at startIndex already has a container at child slot
            // position.Index. A nonzero offset means it lies after that realized child, so new
            // containers go in at Index + 1. This keeps InternalChildren in item order, which the
            // slot-to-index mapping in ArrangeOverride and RemoveRedundantChildren relies on.
            int childIndex = (position.Offset == 0) ? position.Index : position.Index + 1;
            try
            {
                // The third argument is true, so already-realized items are returned again with
                // newlyRealized false and still get measured.
                using (generator.StartAt(position, GeneratorDirection.Forward, true))
                {
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        UIElement child = generator.GenerateNext(out bool newlyRealized) as UIElement;
                        if (newlyRealized)
                        {
                            // Figure out if we need to insert the child at the end or somewhere in the middle
                            if (childIndex >= InternalChildren.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            // Applies the container's style and template, only for containers the
                            // generator has just created.
                            generator.PrepareItemContainer(child);
                        }

                        // Measurements will depend on layout algorithm
                        child.Measure(GetChildSize());
                        // Advanced for both new and reused containers, since each occupies one
                        // child slot in order.
                        childIndex++;
                    }
                }
            }
            catch
            {
                // Any exception during generation ends the pass with an empty size and skips the
                // cleanup of off-screen children.
                return new Size();
            }


            // Runs after generation so that containers outside the new range, including those from
            // an earlier scroll position, are released.
            RemoveRedundantChildren(startIndex, endIndex);
            return availableSize;
        }

        /// <summary>
        /// Recalculates the viewport with the final size so that cell size and extent match what is
        /// drawn.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = (IItemContainerGenerator)ItemContainerGenerator;
            UIElement child;

            // Udpate the viewport & extent values so scrolling works correctly
            RecalculateViewport(finalSize);

            // Arrange loaded items
            // NOTE: This logic assumes all items have the same size

            for (int i = 0; i < InternalChildren.Count; i++)
            {
                child = InternalChildren[i];
                // Child slot i maps to its item index through generator position (i, 0); the item
                // index, not the slot, decides where the child goes.
                int idx = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));

                ArrangeChild(idx, child, finalSize);
            }

            return finalSize;
        }

        void ArrangeChild(int itemIndex, UIElement child, Size finalSize)
        {
            int row = itemIndex / ChildrenPerRow;
            int col = itemIndex % ChildrenPerRow;

            // Example: item 14 with 4 per row, 100 by 100 cells and a vertical offset of 100 lands
            // at row 3, column 2, giving the rect (200, 200, 100, 100). Buffer rows above the
            // viewport get a negative top.
            child.Arrange(new Rect(col * ChildWidth, row * ChildHeight - VerticalOffset, ChildWidth, ChildHeight));
        }

        /// <summary>
        /// Fetches the range of items that are expected to be visible, based on the current size and scroll offset
        /// </summary>
        /// <param name="firstVisibleItemIndex"></param>
        /// <param name="lastVisibleItemIndex"></param>
        void GetVisibleRange(out int firstVisibleItemIndex, out int lastVisibleItemIndex)
        {
            // Rounds the offset to the nearest row and converts rows to item indexes. With
            // 100-pixel rows, 4 per row, a 300-pixel viewport and offset 500, this gives 20 and
            // round(8) * 4 - 1 = 31.
            firstVisibleItemIndex = (int)Math.Round(VerticalOffset / ChildHeight) * ChildrenPerRow;
            lastVisibleItemIndex = (int)Math.Round((VerticalOffset + m_viewport.Height) / ChildHeight) * ChildrenPerRow - 1;

            var itemsControl = ItemsControl.GetItemsOwner(this);
            int itemsCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;

            // Ensure we don't attempt to retrieve children before the first child
            firstVisibleItemIndex = Math.Max(firstVisibleItemIndex - ChildrenPerRow, 0);
            // One extra row on each side is realized as a buffer, so the example becomes 16 to 35,
            // which is then clamped to the item count. With 30 items the end is 29.
            lastVisibleItemIndex = Math.Min(lastVisibleItemIndex + ChildrenPerRow, itemsCount - 1);
        }

        /// <summary>
        /// Determines whether an index is within the currently visible range.
        /// </summary>
        /// <param name="itemIndex"></param>
        /// <returns></returns>
        bool IsInVisibleRange(int itemIndex)
        {
            if (itemIndex <= -1)
                return false;

            // Same row arithmetic as GetVisibleRange, but without the buffer rows or clamping to
            // the item count, so only the strictly on-screen range counts.
            int firstVisibleItemIndex = (int)Math.Round(VerticalOffset / ChildHeight) * ChildrenPerRow;
            int lastVisibleItemIndex = (int)Math.Round((VerticalOffset + m_viewport.Height) / ChildHeight) * ChildrenPerRow - 1;

            if (firstVisibleItemIndex <= -1 || lastVisibleItemIndex <= -1)
                return false;

            if (!(itemIndex >= firstVisibleItemIndex && itemIndex <= lastVisibleItemIndex))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Packs the horizontal offset and the pixel top of the item's row into a Size; the column
        /// does not affect the result.
        /// </summary>
        Size GetItemOffset(int itemIndex)
        {
            int row = itemIndex / ChildrenPerRow;
            return new Size(m_offset.X, ChildHeight * row);
        }

        public void ScrollInToView(int oldIndex, int newIndex)
        {
            // Brings layout up to date first so that ChildHeight, the viewport and the extent
            // reflect the current size before the offset is computed.
            UpdateLayout();
            if (newIndex <= -1)
                return;

            // Despite the names, row holds the item's column and col holds its row; only col is
            // used below.
            int row = newIndex % ChildrenPerRow;
            int col = newIndex / ChildrenPerRow;

            // Distance from the viewport top to the top of the item's row. A negative value moves
            // the offset up to align the row with the top; a row bottom past the viewport bottom
            // moves it down just enough. Example: 4 per row, 100-pixel rows, a 300-pixel viewport,
            // offset 0 and index 14 give row 3 and diff 300, so the offset becomes 100.
            var diff = (col * ChildHeight - this.VerticalOffset);
            if (diff < 0)
            {
                SetVerticalOffset(this.VerticalOffset + diff);
            }
            else if (diff + this.ChildHeight > m_viewport.Height)
            {
                SetVerticalOffset(this.VerticalOffset + (diff + this.ChildHeight - m_viewport.Height));
            }
            // SetVerticalOffset only invalidates measure, so this second pass applies the new
            // offset before returning.
            UpdateLayout();
        }

        Size CalculateExtent(Size viewportSize, int itemsCount)
        {
            // Cells are sized so that exactly ChildrenPerRow columns and ChildrenPerCol rows fill
            // the viewport. Example: 400 by 300 with 4 by 3 gives 100 by 100 cells, and 30 items
            // need ceil(7.5) = 8 rows, an extent of 400 by 800. Extent and viewport heights are
            // thus whole multiples of ChildHeight, and so is their difference.
            ChildWidth = viewportSize.Width / ChildrenPerRow;
            ChildHeight = viewportSize.Height / ChildrenPerCol;
            return new Size(ChildrenPerRow * ChildWidth, ChildHeight * Math.Ceiling((double)itemsCount / (double)ChildrenPerRow));
        }

        Size GetChildSize()
        {
            return new Size(ChildWidth, ChildHeight);
        }

        void RemoveRedundantChildren(int startIndex, int endIndex)
        {
            int stop;
            GeneratorPosition pos;
            int itemIndex;
            stop = InternalChildren.Count - 1;
            // Walks from the last child down so that removing a slot does not shift the slots
            // still to be visited.
            while (stop >= 0)
            {
                // Get the index of the next child
                pos = new GeneratorPosition(stop, 0);
                itemIndex = ItemContainerGenerator.IndexFromGeneratorPosition(pos);

                // If the item falls outside of the visible range, remove it from the panel
                if (itemIndex < startIndex || itemIndex > endIndex)
                {
                    ((IItemContainerGenerator)ItemContainerGenerator).Remove(pos, 1);
                    // The generator releases the container first, then the visual child is removed
                    // from the same slot.
                    RemoveInternalChildRange(stop, 1);
                }

                // Go back for more...
                stop--;
            }
        }
    
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            base.OnItemsChanged(sender, args);

            // Remove and Replace drop the containers at the changed position, and Move drops them
            // at the old position. Other actions only lead to the measure below.
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                    break;
                case NotifyCollectionChangedAction.Move:
                    RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
                    break;
            }

            // Calls MeasureOverride directly with the last viewport, so containers are regenerated
            // now rather than on the next layout pass.
            MeasureOverride(m_viewport);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }

        #region IScrollInfo implementation
        /// <summary>
        /// Last size passed to measure or arrange.
        /// </summary>
        private Size m_viewport = new Size();
        /// <summary>
        /// Total content size computed by CalculateExtent.
        /// </summary>
        private Size m_extent = new Size();
        /// <summary>
        /// X is never changed and stays 0. Y is a fraction of the scrollable height (extent minus
        /// viewport), where 0 is the top and 1 the bottom.
        /// </summary>
        private Point m_offset = new Point();
        private bool _canVerticallyScroll;
        private bool _canHorizontallyScroll;
        #endregion
        /// <summary>
        /// ScrollViewer told to refresh its scroll bars whenever the extent, viewport or offset
        /// changes.
        /// </summary>
        private ScrollViewer m_owner;

        private void RecalculateViewport(Size availableSize)
        {
            // (Re)calculate the child size
            var itemsControl = ItemsControl.GetItemsOwner(this);

            int itemsCount = itemsControl.HasItems ? itemsControl.Items.Count : 0;
            Size newExtent = CalculateExtent(availableSize, itemsCount);

            // If it differs from the current size, use the new size and keep the scroll position
            if (newExtent != m_extent)
            {
                // Because the offset is stored as a fraction, VerticalOffset already rescales with
                // the new extent. The pixel offset is therefore read before the extent changes and
                // set again afterwards. On the first measure m_extent is empty and VerticalOffset
                // is zero, so this is skipped.
                double oldOffset = VerticalOffset;
                m_extent = newExtent;

                // Tell the owner to update scroll information
                if (m_owner != null)
                    m_owner.InvalidateScrollInfo();

                if (oldOffset != 0)
                    SetVerticalOffset(oldOffset);
            }

            // (Re)calculate the viewport
            if (availableSize != m_viewport)
            {
                this.m_viewport = availableSize;

                if (m_owner != null)
                    m_owner.InvalidateScrollInfo();

                // When all rows fit, the scroll position is reset to the top.
                if (m_viewport.Height >= m_extent.Height)
                    m_offset.Y = 0;
            }
        }

        /// <summary>
        /// 행(Row)끼리 스크롤하도록한다.
        /// </summary>
        public void LineUp() { SetVerticalOffset(this.VerticalOffset - ChildHeight); }

        public ScrollViewer ScrollOwner { get { return m_owner; } set { if (m_owner != value) m_owner = value; } }
        public bool CanHorizontallyScroll { get { return _canHorizontallyScroll; } set { _canHorizontallyScroll = value; } }
        public bool CanVerticallyScroll { get { return _canVerticallyScroll; } set { _canVerticallyScroll = value; } }
        public double ExtentHeight { get { return m_extent.Height; } }
        public double ExtentWidth { get { return m_extent.Width; } }
        public double HorizontalOffset { get { return m_offset.X; } }
        /// <summary>
        /// Converts the stored fraction back to pixels: 0.4 with an 800 extent and a 300 viewport
        /// gives 200. The floor of 0 covers content shorter than the viewport, where the range is
        /// negative.
        /// </summary>
        public double VerticalOffset { get { return Math.Max(0.0, m_offset.Y * (m_extent.Height - m_viewport.Height)); } }
        public double ViewportHeight { get { return m_viewport.Height; } }
        public double ViewportWidth { get { return m_viewport.Width; } }
        /// <summary>
        /// Pages move 80 percent of the viewport before row snapping; with a 300-pixel viewport and
        /// 100-pixel rows, 240 rounds to 2 rows.
        /// </summary>
        public void PageDown() { SetVerticalOffset(this.VerticalOffset + m_viewport.Height * 0.8); }
        public void LineDown() { SetVerticalOffset(this.VerticalOffset + ChildHeight); }
        public void PageUp() { SetVerticalOffset(this.VerticalOffset - m_viewport.Height * 0.8); }
        public void MouseWheelUp() { SetVerticalOffset(this.VerticalOffset - ChildHeight); }
        public void MouseWheelDown() { SetVerticalOffset(this.VerticalOffset + ChildHeight); }
        /// <summary>
        /// Scrolling is vertical only, so every horizontal request throws.
        /// </summary>
        public void LineLeft() { throw new InvalidOperationException(); }
        public void LineRight() { throw new InvalidOperationException(); }

        /// <summary>
        /// Returns the rectangle unchanged without scrolling; bringing an item into view is done by
        /// ScrollInToView.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle) { return rectangle; }
        public void MouseWheelLeft() { throw new InvalidOperationException(); }
        public void MouseWheelRight() { throw new InvalidOperationException(); }
        public void PageLeft() { throw new InvalidOperationException(); }
        public void PageRight() { throw new InvalidOperationException(); }
        public void SetHorizontalOffset(double offset) { throw new InvalidOperationException(); }
        /// <summary>
        /// The request is clamped to between 0 and extent minus viewport, which is 0 when the
        /// content fits. It is then snapped to the nearest whole row with Math.Round, which rounds
        /// a half row to the even row number. Example: 250 with 100-pixel rows gives 200.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            //keep the value within the range
            offset = Math.Max(0.0, Math.Min(m_extent.Height - m_viewport.Height, Math.Max(0.0, offset)));

            //ensuring the logical row-scroll
            offset = Math.Round(offset / ChildHeight, 0) * ChildHeight;

            // Stored as a fraction of the scrollable height, so 200 over a 500 range gives 0.4. A
            // zero offset is stored directly, so a zero range never reaches the division.
            m_offset.Y = offset == 0 ? 0 : offset / (m_extent.Height - m_viewport.Height);

            if (ScrollOwner != null)
                m_owner.InvalidateScrollInfo();
            // The new offset takes effect on the next layout pass, which realizes the rows now in
            // range.
            InvalidateMeasure();
        }
    }
}
