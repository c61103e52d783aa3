using System;
using System.Windows;
using System.Windows.Input;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Popup that keeps keyboard focus inside its content
    /// </summary>
    public partial class FriendlyPopup : System.Windows.Controls.Primitives.Popup
    {
        /// <summary>
        /// Creates popup
        /// </summary>
        public FriendlyPopup()
        {
            InitializePopup(this);
        }

        /// <summary>
        /// Recognize if popup is opening
        /// </summary>
        /// <param name="e"></param>
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            // Moving focus to the next element in the child places the keyboard inside the popup
            // content as soon as it opens.
            this.Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>
        /// Recognize if focus is lost
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Focus is pulled back only while the popup is open and has lost focus to something
            // outside its own content.
            if (this.IsOpen && !this.IsKeyboardFocusWithin)
            {
                this.Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
