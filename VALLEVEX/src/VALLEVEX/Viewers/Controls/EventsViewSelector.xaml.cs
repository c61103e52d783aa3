using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VALLEVEX.Viewers.Controls
{
    /// <summary>
    /// Interaction logic for EventsViewSelector.xaml
    /// </summary>
    public class EventsViewSelector : UserControl, System.Windows.Markup.IComponentConnector
    {
        public static readonly DependencyProperty RowsProperty, ColumnsProperty, SelectedRowsProperty,
            SelectedColumnsProperty, DropDownHeightProperty, DropDownWidthProperty;
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }
        public int SelectedRows
        {
            get { return (int)GetValue(SelectedRowsProperty); }
            set { SetValue(SelectedRowsProperty, value); }
        }
        public int SelectedColumns
        {
            get { return (int)GetValue(SelectedColumnsProperty); }
            set { SetValue(SelectedColumnsProperty, value); }
        }
        public double DropDownHeight
        {
            get { return (double)GetValue(DropDownHeightProperty); }
            set { SetValue(DropDownHeightProperty, value); }
        }
        public double DropDownWidth
        {
            get { return (double)GetValue(DropDownWidthProperty); }
            set { SetValue(DropDownWidthProperty, value); }
        }
        int tempRow = 1, tempCol = 1;

        internal EventsViewSelector SelectorControl;
        internal Expander MainExpander;
        internal TextBlock InfoTextBlock;
        internal Grid SelectionGrid;
        private bool _contentLoaded;

        static EventsViewSelector()
        {
            RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(EventsViewSelector),
                new UIPropertyMetadata(5));

            ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(EventsViewSelector),
                new UIPropertyMetadata(5));

            SelectedRowsProperty = DependencyProperty.Register("SelectedRows", typeof(int), typeof(EventsViewSelector),
                new UIPropertyMetadata(1));

            SelectedColumnsProperty = DependencyProperty.Register("SelectedColumns", typeof(int), typeof(EventsViewSelector),
                new UIPropertyMetadata(1));

            DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(EventsViewSelector),
                new UIPropertyMetadata(120.0));

            DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(EventsViewSelector),
                new UIPropertyMetadata(120.0));
        }

        public EventsViewSelector()
        {
            InitializeComponent();

            MouseEnter += SelectorMouseEnter;
            MainExpander.Expanded += items_Expanded;
            MouseLeave += Main_MouseLeave; ;
        }

        void SelectorMouseEnter(object sender, MouseEventArgs e)
        {
            tempCol = SelectedColumns;
            tempRow = SelectedRows;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name == "SelectedColumns" || e.Property.Name == "SelectedRows")
                UpdateInfoText();

            base.OnPropertyChanged(e);
        }

        void items_Expanded(object sender, RoutedEventArgs e)
        {
            GenerateContents();
        }

        void Main_MouseLeave(object sender, MouseEventArgs e)
        {
            SelectedColumns = tempCol;
            SelectedRows = tempRow;
            SetSelected(SelectedColumns, SelectedRows);
            MainExpander.IsExpanded = false;
        }

        void CaptureChanged(object sender, MouseButtonEventArgs e)
        {
            tempRow = (int)((Border)sender).GetValue(Grid.RowProperty) + 1;
            tempCol = (int)((Border)sender).GetValue(Grid.ColumnProperty) + 1;
            MainExpander.IsExpanded = false;
        }

        void GridChanged(object sender, MouseEventArgs e)
        {
            SetSelected(SelectedColumns, SelectedRows);
        }

        void SelectedChanged(object sender, MouseEventArgs e)
        {
            SelectedRows = (int)((Border)sender).GetValue(Grid.RowProperty) + 1;
            SelectedColumns = (int)((Border)sender).GetValue(Grid.ColumnProperty) + 1;
            SetSelected(SelectedColumns, SelectedRows);
        }

        void GenerateContents()
        {
            SelectionGrid.Children.Clear();
            SelectionGrid.RowDefinitions.Clear();
            SelectionGrid.ColumnDefinitions.Clear();

            for (int i = 0; i < Rows; i++)
            {
                var rowDef = new RowDefinition { Height = new GridLength(DropDownHeight / Rows, GridUnitType.Pixel) };
                SelectionGrid.RowDefinitions.Add(rowDef);
            }

            for (int row = 0; row < Rows; row++)
                for (int col = 0; col < Columns; col++)
                    SelectionGrid.Children.Add(CreateBorder(row, col));

            for (int i = 0; i < Columns; i++)
                SelectionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(DropDownWidth / Columns, GridUnitType.Pixel) });

            SetSelected(SelectedColumns, SelectedRows);
        }

        void SetSelected(int col, int row)
        {
            foreach (var child in SelectionGrid.Children)
            {
                if ((int)((Border)child).GetValue(Grid.RowProperty) < row && (int)((Border)child).GetValue(Grid.ColumnProperty) < col)
                    ((Border)child).Background = new SolidColorBrush(Color.FromArgb(255, 121, 162, 111));
                else if ((int)((Border)child).GetValue(Grid.RowProperty) < tempRow && (int)((Border)child).GetValue(Grid.ColumnProperty) < tempCol)
                    ((Border)child).Background = new SolidColorBrush(Color.FromArgb(255, 227, 226, 226));
                else
                    ((Border)child).Background = new SolidColorBrush(Color.FromArgb(255, 195, 194, 194));
            }
        }

        Border CreateBorder(int row, int col)
        {
            var border = new Border();
            border.Background = Brushes.LightBlue;
            border.BorderBrush = Brushes.Gray;
            border.BorderThickness = new Thickness(1);
            border.CornerRadius = new CornerRadius(3d);
            border.Margin = new Thickness(1);
            Grid.SetRow(border, row);
            Grid.SetColumn(border, col);
            border.Padding = new Thickness(0);
            border.MouseEnter += SelectedChanged;
            border.MouseLeave += GridChanged;
            border.MouseUp += CaptureChanged;
            return border;
        }

        void UpdateInfoText()
        {
            InfoTextBlock.Text = SelectedColumns.ToString() + "x" + SelectedRows.ToString();
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VALLEVEX;component/src/vallevex/viewers/controls/eventsviewselector.xaml", System.UriKind.Relative);

#line 1 "..\..\..\Viewers\Controls\EventsViewSelector.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            // The XAML has no x:Class, so its named elements are connected here.
            string[] names = { "SelectorControl", "MainExpander", "InfoTextBlock", "SelectionGrid" };
            for (int i = 0; i < names.Length; i++)
            {
                ((System.Windows.Markup.IComponentConnector)this).Connect(i + 1, FindName(names[i]));
            }

#line default
#line hidden
        }

        /// <summary>
        /// Connect
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.SelectorControl = ((VALLEVEX.Viewers.Controls.EventsViewSelector)(target));
                    return;
                case 2:
                    this.MainExpander = ((System.Windows.Controls.Expander)(target));
                    return;
                case 3:
                    this.InfoTextBlock = ((System.Windows.Controls.TextBlock)(target));
                    return;
                case 4:
                    this.SelectionGrid = ((System.Windows.Controls.Grid)(target));
                    return;
            }
            this._contentLoaded = true;
        }
    }
}
