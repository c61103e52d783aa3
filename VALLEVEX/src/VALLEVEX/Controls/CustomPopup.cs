/*
 * Shows a small warning bubble next to a given element: an exclamation icon beside a message,
 * inside a red-bordered box. The constructor stores the target, background brush and font size,
 * and creates one Popup that every Show call reuses. Hide closes that same Popup. It also closes
 * by itself when the user clicks outside it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Xceed.Wpf.Toolkit;

namespace VALLEVEX.Controls
{
    public class CustomPopup
    {
        private Popup popup;
        private object senderObject;
        private Brush borderBackground;
        private double popupTextFontSize;

        public CustomPopup(
            object senderObject,
            Brush borderBackground,
            double popupTextFontSize = 12.0)
        {
            this.senderObject = senderObject;
            this.borderBackground = borderBackground;
            this.popupTextFontSize = popupTextFontSize;
            // AllowsTransparency must be true for WPF to play the scroll animation, and StaysOpen
            // false lets a click outside close the popup.
            popup = new Popup
            {
                StaysOpen = false,
                PopupAnimation = PopupAnimation.Scroll,
                AllowsTransparency = true
            };
        }
        /// <summary>
        /// Формирование всплывающей подсказки с иконкой и текстом и отображение ее рядом с элементом-отправителем
        /// </summary>
        /// <param name="messageToShow"> Текст сообщения с советом </param>
        public void Show(string messageToShow)
        {
            // Формирование сообщения со справкой
            // Текстовое поле
            var textBlock = new TextBlock()
            {
                Text = messageToShow,
                VerticalAlignment = VerticalAlignment.Center,
                FontSize = popupTextFontSize,
                Margin = new Thickness(0, 10, 10, 10)
            };

            Border border;
            // The as-cast gives null when the sender isn't a UIElement, and that null then becomes
            // the placement target.
            var uiElement = senderObject as UIElement;

            var stackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };

            // Reads the system exclamation icon through reflection on the public static
            // SystemIcons.Exclamation property.
            var exanclamation =
                typeof(System.Drawing.SystemIcons)
                    .GetProperty("Exclamation", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                    .GetValue(null, null) as System.Drawing.Icon;

            // Converts the GDI icon handle into a WPF BitmapSource; Int32Rect.Empty takes the
            // whole icon.
            BitmapSource iconSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                exanclamation.Handle,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // Иконка в виде восклицательного знака в кружочке
            var image = new System.Windows.Controls.Image
            {
                Source = iconSource,
                Margin = new Thickness(10)
            };

            border = new Border
            {
                CornerRadius = new CornerRadius(4),
                BorderThickness = new Thickness(1),
                BorderBrush = System.Windows.Media.Brushes.Red,
                Background = borderBackground
            };

            stackPanel.Children.Add(image);
            stackPanel.Children.Add(textBlock);
            border.Child = stackPanel;
            // Each call builds a fresh content tree and replaces the previous child, so repeated
            // Show calls swap the message rather than stack bubbles.
            popup.Child = border;

            popup.PlacementTarget = uiElement;
            popup.IsOpen = true;
        }
        /// <summary>
        /// Закрытие всплывающей подсказки
        /// </summary>
        public void Hide()
        {
            popup.IsOpen = false;
        }
    }
}
