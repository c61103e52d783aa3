/*
 * Replaces the content of a part inside a DatePicker's text box once the picker has loaded. The
 * Loaded handler finds the first DatePickerTextBox in the picker's visual tree by a recursive
 * search. It then finds a ContentControl in that box's template by the name from ubw(0) and sets
 * its content to ubw(0x12b). If any lookup fails, the handler stops without error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace VALLEVEX.Controls
{
    public partial class DatePickerHelper
    {
        public DatePickerHelper()
        {
            InitializeInstance(this);
        }

        /// <summary>
        /// The search succeeds only after the template has been applied, because before that the
        /// visual tree holds no DatePickerTextBox. A sender that is not a DatePicker is ignored.
        /// </summary>
        public void DatePicker_Loaded(Object sender, RoutedEventArgs e)
        {
            DatePicker selectedObject = sender as DatePicker;
            if (selectedObject != null)
            {
                DatePickerTextBox child = GetChild<DatePickerTextBox>(selectedObject);
                if (child != null)
                {
                    ContentControl control2 = child.Template.FindName(Resources2.StringTable.ubw(0), child) as ContentControl;
                    if (control2 != null)
                    {
                        control2.Content = Resources2.StringTable.ubw(0x12b);
                    }
                }
            }
        }
        /// <summary>
        /// Depth-first search that tests each child and descends into it before trying the next
        /// sibling, so the first match in that order is returned. The parent itself is never
        /// tested, and a null parent or no match gives null.
        /// </summary>
        private T GetChild<T>(DependencyObject parent) where T: DependencyObject
        {
            if (parent == null)
            {
                return default(T);
            }
            for (Int32 num = 0; num < VisualTreeHelper.GetChildrenCount(parent); num++)
            {
                DependencyObject obj3 = VisualTreeHelper.GetChild(parent, num);
                T local = obj3 as T;
                if (local == null)
                {
                    local = this.GetChild<T>(obj3);
                }
                if (local != null)
                {
                    return local;
                }
            }
            return default(T);
        }
    }
}
