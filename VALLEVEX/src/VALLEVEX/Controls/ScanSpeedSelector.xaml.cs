/*
 * Provides a drop-down picker that sets a scan speed from a grid of cells, each labelled with a
 * power of two. Opening the expander rebuilds the grid from Rows and Columns. Hovering a cell sets
 * SelectedColumns and SelectedRows to its 1-based position, which recomputes Speed and the summary
 * text and recolours the cells. A click stores that position in the lastSelected fields. Leaving
 * the control writes those fields back into the selection and collapses the expander, so a hover
 * without a click is undone. The lastSelected fields are reloaded from the selection each time the
 * mouse enters the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// ScanSpeedSelector.xaml 的交互逻辑
    /// </summary>
    public partial class ScanSpeedSelector : UserControl
    {
        #region 依赖属性
        #region Rows
        /// <summary>
        /// Number of cell rows InitGrid builds; each row gets DropDownHeight / Rows pixels, so the
        /// default of 1 gives one 120-pixel row.
        /// </summary>
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(ScanSpeedSelector), new UIPropertyMetadata(1));


        /// <summary>
        /// 示波器行数
        /// </summary>
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        #endregion

        #region Columns
        /// <summary>
        /// Number of cell columns; with the default of 8 and a 120-pixel width, each column is 15
        /// pixels wide and the labels run from 1 to 128.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(ScanSpeedSelector), new UIPropertyMetadata(8));
        /// <summary>
        /// 示波器列数
        /// </summary>
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        #endregion

        #region SelectedRows
        /// <summary>
        /// Count of rows, from the top, that make up the current selection; hovering a cell sets it
        /// to that cell's row index plus one.
        /// </summary>
        public static readonly DependencyProperty SelectedRowsProperty = DependencyProperty.Register("SelectedRows", typeof(int), typeof(ScanSpeedSelector), new UIPropertyMetadata(1));
        /// <summary>
        /// 已选行数
        /// </summary>
        public int SelectedRows
        {
            get { return (int)GetValue(SelectedRowsProperty); }
            set { SetValue(SelectedRowsProperty, value); }
        }
        #endregion

        #region SelectedColumns
        /// <summary>
        /// Count of columns, from the left, that make up the current selection; each change
        /// recomputes Speed through OnSelectedColumnsChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnsProperty = DependencyProperty.Register("SelectedColumns", typeof(int), typeof(ScanSpeedSelector), new UIPropertyMetadata(1, new PropertyChangedCallback(OnSelectedColumnsChanged)));
        /// <summary>
        /// 已选列数
        /// </summary>
        public int SelectedColumns
        {
            get { return (int)GetValue(SelectedColumnsProperty); }
            set { SetValue(SelectedColumnsProperty, value); }
        }

        static void OnSelectedColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var SpeedSelector = d as ScanSpeedSelector;
            // Speed is two to the power of one less than the column count, so 1 gives 1, 4 gives 8
            // and 8 gives 128; this matches the label CreateBorder puts on the chosen column.
            SpeedSelector.Speed = (int)(Math.Pow(2, ((int)e.NewValue - 1)));
        }
        #endregion

        #region Speed
        /// <summary>
        /// Result of the picker, written only by the SelectedColumns callback; its default of 1
        /// agrees with the default SelectedColumns of 1.
        /// </summary>
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(int), typeof(ScanSpeedSelector), new UIPropertyMetadata(1));

        public int Speed
        {
            get { return (int)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }
        #endregion

        #region DropDownHeight
        /// <summary>
        /// Total height in pixels shared out evenly among the rows when the grid is built.
        /// </summary>
        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(ScanSpeedSelector), new UIPropertyMetadata(120.0));

        /// <summary>
        /// 指定下拉框的高度
        /// </summary>
        public double DropDownHeight
        {
            get { return (double)GetValue(DropDownHeightProperty); }
            set { SetValue(DropDownHeightProperty, value); }
        }
        #endregion

        #region DropDownWidth
        /// <summary>
        /// Total width in pixels shared out evenly among the columns when the grid is built.
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(ScanSpeedSelector), new UIPropertyMetadata(120.0));


        /// <summary>
        /// 指定下拉框的宽度
        /// </summary>
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }
        #endregion
        #endregion
        /// <summary>
        /// Committed column count; hovering changes SelectedColumns freely, and this value is what
        /// MouseLeave restores.
        /// </summary>
        int lastSelectedColumn = 1;//鼠标移出时，选项的储存变量
        /// <summary>
        /// Committed row count, kept and restored the same way as lastSelectedColumn.
        /// </summary>
        int lastSelectedRow = 1;//鼠标移出时，选项的储存变量
        /// <summary>
        /// 构造函数
        /// </summary>
        public ScanSpeedSelector()
        {
            // Must run before the selection is set below, because the property change updates
            // InfoTextBlock, which exists only after this call.
            InitializeComponent();
            MainExpander.Expanded += MainExpander_Expanded;
            this.MouseEnter += (o, e) =>
            {
                // Snapshots the selection on entry so that hovering can change it and leaving can
                // put it back.
                lastSelectedColumn = SelectedColumns;
                lastSelectedRow = SelectedRows;
            };
            //鼠标移出时，对应还原已选项
            this.MouseLeave += MainExpander_MouseLeave;
            // Sets the starting selection to column 4, which gives Speed 8 and fills in the
            // summary text through OnPropertyChanged.
            SelectedColumns = 4;
        }

        /// <summary>
        /// 属性被改变时，就更新输入框显示的值
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Runs for every dependency property change, but only the two selection properties
            // refresh the text; this happens before base.OnPropertyChanged, which is where WPF
            // calls the registered SelectedColumns callback that sets Speed.
            if (e.Property.Name == SelectedColumnsProperty.Name || e.Property.Name == SelectedRowsProperty.Name)
            {
                UpdateSelectText(SelectedColumns, SelectedRows);
            }

            //执行默认操作
            base.OnPropertyChanged(e);
        }

        private void MainExpander_Expanded(object sender, RoutedEventArgs e)
        {
            // Rebuilds the cells on each opening, so changes to Rows, Columns or the drop-down
            // size since the last opening take effect.
            InitGrid();
        }

        private void CollapseExpander(object sender, RoutedEventArgs e)
        {
            // Rebuilds the grid in the same way as the Expanded handler.
            InitGrid();
        }

        private void MainExpander_MouseLeave(object sender, MouseEventArgs e)
        {
            // Restores the committed values; if a cell was clicked these equal the clicked
            // position, otherwise they undo whatever the hover selected.
            SelectedRows = lastSelectedRow;
            SelectedColumns = lastSelectedColumn;
            UpdateGrid(SelectedColumns, SelectedRows);
            MainExpander.IsExpanded = false;
        }

        /// <summary>
        /// 选择某个格子
        /// </summary>
        private void CellMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Stores the cell's 0-based grid position as 1-based counts, so the cell at column
            // index 3 commits 4 columns and Speed 8.
            lastSelectedColumn = (int)((Border)sender).GetValue(Grid.ColumnProperty) + 1;
            lastSelectedRow = (int)((Border)sender).GetValue(Grid.RowProperty) + 1;
            MainExpander.IsExpanded = false;
        }

        /// <summary>
        /// 鼠标悬浮，高亮选择器内容
        /// </summary>
        private void CellMouseEnter(object sender, MouseEventArgs e)
        {
            // Redraws using the current selection; the cell that was left does not change it, and
            // CellMouseEnter2 on the next cell updates it.
            UpdateGrid(SelectedColumns, SelectedRows);
        }
        /// <summary>
        /// 鼠标悬浮，高亮选择器内容
        /// </summary>
        private void CellMouseEnter2(object sender, MouseEventArgs e)
        {
            // Converts the hovered cell's 0-based position into counts, so hovering any cell
            // selects the rectangle from the top-left corner up to it.
            SelectedColumns = (int)((Border)sender).GetValue(Grid.ColumnProperty) + 1;
            SelectedRows = (int)((Border)sender).GetValue(Grid.RowProperty) + 1;
            UpdateGrid(SelectedColumns, SelectedRows);
        }

        /// <summary>
        /// 初始化边框
        /// </summary>
        private void InitGrid()
        {
            // The children and the row and column definitions are cleared, so the grid is rebuilt
            // from scratch each time the expander opens.
            SelectionGrid.Children.Clear();//清楚原有元素
            SelectionGrid.RowDefinitions.Clear();
            SelectionGrid.ColumnDefinitions.Clear();
            //逐行绘制
            for (int row = 0; row < Rows; row++)
            {
                //添加行定义
                SelectionGrid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(DropDownHeight / Rows, GridUnitType.Pixel)
                });
                //逐列绘制
                for (int column = 0; column < Columns; column++)
                {
                    //添加列定义
                    if (row == 0)
                    {
                        SelectionGrid.ColumnDefinitions.Add(new ColumnDefinition()
                        {
                            Width = new GridLength(DropDownWidth / Columns, GridUnitType.Pixel)
                        });
                    }
                    //创建并设置边框
                    Border border = CreateBorder(row, column);
                    //应用边框
                    SelectionGrid.Children.Add(border);
                }
            }
            // Colours the new cells at once, because CreateBorder gives each cell a background
            // that UpdateGrid then replaces.
            UpdateGrid(SelectedColumns, SelectedRows);
        }

        /// <summary>
        /// 更新格子显示
        /// </summary>
        /// <param name="column">已选列数</param>
        /// <param name="row">已选行数</param>
        private void UpdateGrid(int column, int row)
        {
            // Every child is cast to Border, which holds as long as InitGrid is the only code that
            // adds children to this grid.
            foreach (Border border in SelectionGrid.Children)
            {
                // Cells inside the hovered rectangle take the first brush; for example, with 2
                // columns selected, column indices 0 and 1 qualify.
                if (
                    (int)border.GetValue(Grid.RowProperty) < row &&
                    (int)border.GetValue(Grid.ColumnProperty) < column
                    )
                {
                    border.Background = new SolidColorBrush(Color.FromArgb(255, 121, 162, 111));
                }
                else if ((int)border.GetValue(Grid.ColumnProperty) < this.lastSelectedColumn &&
                    (int)border.GetValue(Grid.RowProperty) < this.lastSelectedRow)
                {
                    border.Background = new SolidColorBrush(Color.FromArgb(255, 227, 226, 226));
                }
                else
                {
                    // Cells in neither rectangle take the third brush.
                    border.Background = new SolidColorBrush(Color.FromArgb(255, 195, 194, 194));
                }
            }
        }

        /// <summary>
        /// 创建指定行数与列数的边框
        /// </summary>
        /// <param name="row">行数</param>
        /// <param name="column">列数</param>
        /// <returns></returns>
        private Border CreateBorder(int row, int column)
        {
            //初始化边框
            Border border = new Border
            {
                Background = System.Windows.Media.Brushes.LightBlue,
                BorderBrush = System.Windows.Media.Brushes.Gray,
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(0),
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };

            //设置边框的列
            Grid.SetColumn(border, column);
            // Row and column are stored as attached properties, and the cell handlers and
            // UpdateGrid read them back to find the cell's position.
            Grid.SetRow(border, row);

            //初始化边框中的文本元素
            TextBlock textBlock = new TextBlock
            {
                Text = string.Format("{0}", Math.Pow(2, column)),
                FontSize = 10,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            };
            //应用文本
            border.Child = textBlock;

            //绑定边框内部的事件
            border.MouseUp += CellMouseLeftButtonUp;
            border.MouseEnter += CellMouseEnter2;
            // Leaving a cell only redraws the grid, and entering the next cell moves the
            // selection.
            border.MouseLeave += CellMouseEnter;
            return border;
        }

        /// <summary>
        /// 更新文本显示
        /// </summary>
        /// <param name="column">已选列数</param>
        /// <param name="row">已选行数</param>
        private void UpdateSelectText(int column, int row)
        {
            // The resource string is used as a format string, with the speed, two to the power of
            // one less than the column count, put into its placeholder; for example, 4 columns
            // shows 8.
            InfoTextBlock.Text = string.Format(ResourcesAssembly.NH301Stringres.GetInstance().NH301Res_ResPath_KongJianSuDu, Math.Pow(2, column - 1));
        }

    }
}
