/*
 * Dialog for editing one text value, kept in a static string that all instances share, so each new
 * window opens showing the last confirmed text.
 */
using System.Windows;

namespace VALLEVEX.Test
{
    public partial class TextInputWindow : Window
    {
        public static string _alg_params = "";

        public TextInputWindow()
        {
            InitializeComponent();
            // The dialog opens with the text typed last time.
            txtBox.Text = _alg_params;
        }
        
        private void Delete(object sender, RoutedEventArgs e)
        {
            txtBox.Text = string.Empty;
        }

        private void SetRange(object sender, RoutedEventArgs e)
        {
            _alg_params = txtBox.Text;
            // Setting DialogResult closes the dialog with a true result; Delete only clears the
            // box, so the stored value changes only when this handler runs.
            this.DialogResult = true;
        }
    }
}
