using System.Windows.Controls;
using System.Windows.Data;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// The patient's identity on the patient tab, bound to the patient in the DataContext.
    /// </summary>
    public class PatientInformationControl : UserControl
    {
        public TextBox IdTextBox;
        public TextBox lastNameTextBox;
        public TextBox firstNameTextBox;

        public PatientInformationControl()
        {
            IdTextBox = CreateField("ID");
            lastNameTextBox = CreateField("LastName");
            firstNameTextBox = CreateField("FirstName");

            StackPanel panel = new StackPanel();
            panel.Children.Add(IdTextBox);
            panel.Children.Add(lastNameTextBox);
            panel.Children.Add(firstNameTextBox);
            Content = panel;
        }

        private static TextBox CreateField(string path)
        {
            TextBox textBox = new TextBox();
            textBox.SetBinding(TextBox.TextProperty, new Binding(path) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return textBox;
        }
    }
}
