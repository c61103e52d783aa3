/*
 * Lets a WPF Run's text be set through data binding: BoundText is a dependency property, and a
 * static callback copies each new value into the Run's Text.
 */
namespace VALLEVEX.Viewers.Reporting.BindableText
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    public class BindableRun : Run
    {
        public static readonly DependencyProperty BoundTextProperty = DependencyProperty.Register("BoundText", typeof(string),
            typeof(BindableRun), new PropertyMetadata(OnBoundTextChanged));

        /// <summary>
        /// WPF calls this only when BoundText's value actually changes, so Text follows every new
        /// value of the binding.
        /// </summary>
        static void OnBoundTextChanged(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            ((Run)property).Text = (string)args.NewValue;
        }

        public string BoundText
        {
            get { return (string)GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }
    }
}
