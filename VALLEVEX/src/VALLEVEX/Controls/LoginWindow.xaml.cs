using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for LoginWindow.xaml
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// The adorner
        /// </summary>
        private readonly UIElement m_AdornerElement;

        /// <summary>
        /// Greys out m_AdornerElement while the window is shown.
        /// </summary>
        private readonly GreyOutAdorner m_GreyOutAdorner;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginWindow"/> class.
        /// </summary>
        /// <param name="AdornerElement">The element that is greyed out while the window is shown.</param>
        public LoginWindow(UIElement AdornerElement)
        {
            PrepareInstance(this);
            InitializeComponent();
            // With a null element no adorner is created, so the Loaded and Unloaded handlers do
            // nothing and no part of the main window is greyed out.
            if (AdornerElement != null)
            {
                m_AdornerElement = AdornerElement;
                // The adorner is created once here and reused. Loaded adds it to the element's
                // adorner layer and Unloaded removes it again.
                m_GreyOutAdorner = new GreyOutAdorner(AdornerElement);
            }
            // Attach to the window's Loaded and Unloaded events
            this.Loaded += new RoutedEventHandler(window_Loaded);
            this.Unloaded += new RoutedEventHandler(LoginWindow_Unloaded);
        }

        private static void PrepareInstance(LoginWindow window)
        {
        }

        /// <summary>
        /// handles LoginWindow window Unloaded event to remove
        /// adorner added in LoginWindow window Loaded event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void LoginWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_AdornerElement != null)
            {
                if (m_GreyOutAdorner != null)
                {
                    // Removing the adorner here keeps the grey overlay from staying on the main
                    // window after the dialog closes.
                    AdornerLayer.GetAdornerLayer(m_AdornerElement).Remove(m_GreyOutAdorner);
                }
            }
        }

        /// <summary>
        /// hendles LoginWindow window Loaded event to add
        /// adorner to the UI element that is over-layed
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        
        void window_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_AdornerElement != null)
            {
                if (m_GreyOutAdorner != null)
                {
                    // The adorner is added only once the dialog has loaded, so the element is
                    // greyed out just while the dialog is on screen.
                    AdornerLayer.GetAdornerLayer(m_AdornerElement).Add(m_GreyOutAdorner);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnLogin control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true. If the window was not shown modally, setting it throws
            // InvalidOperationException.
            this.DialogResult = true;
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // This closes the dialog the same way, and ShowDialog returns false.
            this.DialogResult = false;
        }
    }
}
