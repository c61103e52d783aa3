/*
 * Code-behind for a remarks dialog. The caller sets the page-count text and may switch on
 * blinking. The user types a remark. Print copies the remark into Remark and sets DialogResult to
 * true, while Cancel sets it to false, and both then close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VALLEVEX.Data.Static;
using System.Windows.Forms;
using System.Windows.Threading;
using VALLEVEX.Data;
using RectangleF = System.Drawing.RectangleF;
using System.Printing;
using System.Windows.Controls.Primitives;

namespace VALLEVEX.Controls.RemarksWindow
{
    /// <summary>
    /// Interaction logic for RemarksWindow.xaml
    /// </summary>
    public partial class RemarksWindow : ShaderWindow
    {
        /// <summary>
        /// Filled only when Print is pressed. After Cancel it keeps whatever value it held before,
        /// so callers should read it only on a true dialog result.
        /// </summary>
        public string Remark;
        private DispatcherTimer _blinkTimer;
        private bool _isBlinking;
       
        /// <summary>
        /// Write-only; the value is shown as given, with no parsing or check.
        /// </summary>
        public string PagesNumber
        {
            set
            {
                txtPagesCount.Text = value;
            }
        }

        /// <summary>
        /// Write-only. True starts the timer whose ticks swap the count's colour; false stops it
        /// and leaves whichever colour was last set.
        /// </summary>
        public bool IsPagesTextBlinking
        {
            set
            {
                _isBlinking = value;

                if (value)
                    _blinkTimer.Start();
                else
                    _blinkTimer.Stop();
            }
        }

        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            int pagesCount = 0;

            // Text that is not a whole number, such as an empty box, leaves the panel as it is;
            // only a parsed value of zero or less hides it.
            if (Int32.TryParse(txtPagesCount.Text, out pagesCount))
            {
                if( pagesCount < 1 )
                    numOfPagesPanel.Visibility = Visibility.Hidden;
            }
        }

        private void BlinkTimer_Tick(object sender, EventArgs e)
        {
            // Comparing against the shared Brushes.Red instance decides the next colour, so each
            // tick turns red to black and any other brush to red.
            if (txtPagesCount.Foreground == Brushes.Red)
                txtPagesCount.Foreground = Brushes.Black;

            else
                txtPagesCount.Foreground = Brushes.Red;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (null != _blinkTimer)
                _blinkTimer = null;

            this.DialogResult = false;

            this.Close();
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // Copied before closing so the caller can read the remark after the dialog returns.
            Remark = remarkTextBox.Text;

            if (null != _blinkTimer)
                _blinkTimer = null;

            this.DialogResult = true;

            this.Close();
        }

        public RemarksWindow()
        {
            this.InitializeComponent();
        }
    }
}
