/*
 * A user control that holds the chosen sort mode in the CurrentSortType dependency property, which
 * defaults to Chronological. The list box drives it: changing the selection writes the selected
 * item's content, cast to SortModes, into the property. A double click moves the selection forward
 * by one and wraps from the last item back to the first. Moving the mouse onto the control
 * collapses its expander.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;



namespace VALLEVEX.Viewers.Controls
{
    /// <summary>
    /// Interaction logic for EventsSortSelector.xaml
    /// </summary>
    public partial class EventsSortSelector : UserControl
    {
        public static readonly DependencyProperty CurrentSortTypeProperty = 
            DependencyProperty.Register("CurrentSortType", typeof(SortModes), 
                                   typeof (EventsSortSelector), new UIPropertyMetadata(SortModes.Chronological, new PropertyChangedCallback(OnCurrentSortTypeChanged)));

        public SortModes CurrentSortType
        {
            get { return (SortModes)GetValue(CurrentSortTypeProperty); }
            set { this.SetValue(CurrentSortTypeProperty, value); }
        }

        private static void OnCurrentSortTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             EventsSortSelector o = (d as EventsSortSelector);
        }

        

         public EventsSortSelector()
            {
            InitializeComponent();
               }
         
       

        void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           
            if (listBox.SelectedItem != null)
                listBox.SelectedItem = listBox.Items[listBox.SelectedIndex == listBox.Items.Count - 1 ? 0 : listBox.SelectedIndex + 1];
            else
                listBox.SelectedItem = listBox.Items[0];
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each item's Content must already be a SortModes value, because a string content
            // would make this unboxing cast throw.
            CurrentSortType =  (SortModes)(((ListBoxItem)listBox.SelectedItem).Content) ;
        }

        private void SelectorControl_MouseLeave(object sender, MouseEventArgs e)
        {
            
        }

        private void MainExpander_Expanded(object sender, RoutedEventArgs e)
        {
           
            }

        private void SelectorControl_MouseEnter(object sender, MouseEventArgs e)
        {
            MainExpander.IsExpanded = false;
            }
        }
    }
