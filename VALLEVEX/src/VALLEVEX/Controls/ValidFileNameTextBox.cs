using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// A text box for a file name: characters that a file name cannot hold are not taken, neither
    /// typed nor pasted.
    /// </summary>
    public class ValidFileNameTextBox : TextBox
    {
        public ValidFileNameTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsValidFileNameText(e.Text))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetDataPresent(DataFormats.UnicodeText)
                ? e.DataObject.GetData(DataFormats.UnicodeText) as string
                : null;
            if (text == null || !IsValidFileNameText(text))
            {
                e.CancelCommand();
            }
        }

        private static bool IsValidFileNameText(string text)
        {
            return text.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
