/*
 * A dialog holding a label string passed to its constructor. One handler copies that string into
 * labelTextBox and gives it focus. The other two close the window, setting DialogResult to false
 * or true.
 */
using System.Windows;
using VALLEVEX.Properties;
using VALLEVEX.Data;

namespace VALLEVEX.Viewers
{
    /// <summary>
    /// Interaction logic for EditLabelWindow.xaml
    /// </summary>
    public partial class EditLabelWindow : ShaderWindow
    {
        private string Label;

        public EditLabelWindow(string label)
        {
            InitializeComponent();
            Label = label;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
           
            labelTextBox.Text = Label;
            labelTextBox.Focus();

        }
        private void CancelClick(object sender, RoutedEventArgs e)
        {
           
            DialogResult = false;
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            
            // With the window opened by ShowDialog, this is the value that ShowDialog returns to
            // the caller.
            DialogResult = true;
           
            this.Close();
        }
      
    }
}
