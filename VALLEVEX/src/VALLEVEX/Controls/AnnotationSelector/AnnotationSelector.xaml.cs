/*
 * Shows a strip of annotation buttons in `panel` and reports clicks through `ButtonClicked`. When
 * the control loads, each button whose text equals an `Annotation` name gets that annotation's
 * colour, and image buttons are shown only when `Advanced` is set. A click raises the event with
 * either the matching `Annotation` or a bool telling a "trash" image button from other image
 * buttons. `Orientation` is copied onto the inner panel.
 */
#pragma warning disable 1591

namespace VALLEVEX.Controls.AnnotationSelector {
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using VALLEVEX.Data;
    using VALLEVEX.Data.Converters;

    /// <summary>
    /// Interaction logic for AnnotationSelector.xaml
    /// </summary>
    public partial class AnnotationSelector : UserControl {

        /// <summary>
        /// Raised directly as a plain CLR event with a null sender, so handlers must read the data
        /// from the event args.
        /// </summary>
        public event RoutedEventHandler ButtonClicked; 

        public void ButtonClickedRaise(Annotation Annotation) {
            if (ButtonClicked != null)
                ButtonClicked(null, new AnnotationSelectorEventArgs(Annotation));
        }

        /// <summary>
        /// A bool argument, as sent from btn_Click for image buttons, binds to this overload, while
        /// an `Annotation` value binds to the one above as an exact match.
        /// </summary>
        public void ButtonClickedRaise(object obj) {
            if (ButtonClicked != null)
                ButtonClicked(null, new AnnotationSelectorEventArgs(obj));
        }

        /// <summary>
        /// Each constructor sets only one of the two properties; the other keeps its default, so
        /// handlers need to know which kind of button was clicked.
        /// </summary>
        public class AnnotationSelectorEventArgs : RoutedEventArgs {

            public Annotation Annotation {
                get;
                set;
            }
            public object Arg
            {
                get;
                set;
            }

            public AnnotationSelectorEventArgs(Annotation Annotation)
            {
                this.Annotation = Annotation;
            }

            public AnnotationSelectorEventArgs(object obj) {
                this.Arg = obj;
            }
        }

        public AnnotationSelector() {
            InitializeComponent();
            Loaded += AnnotationSelector_Loaded;
        }

        /// <summary>
        /// `Advanced` is read here when Loaded fires; the property has no change callback, so later
        /// changes do not restyle the buttons.
        /// </summary>
        private void AnnotationSelector_Loaded(object sender, RoutedEventArgs e) {
            foreach (var child in panel.Children) {
                if(child is Button) {
                    Button button = (Button)child;
                    foreach (Annotation item in Enum.GetValues(typeof(Annotation)))
                    {
                        // The button text must equal an enum member name exactly for the button to
                        // be coloured.
                        if(button.Content.ToString()==item.ToString())
                        {
                            object brush = AnnotationConverter.AnnotatonToBrush(item);
                            button.Foreground = (Brush)brush;
                            button.BorderBrush = (Brush)brush;
                            // The background keeps the annotation colour's RGB at alpha 24 of 255;
                            // for a brush of (255,0,0) it becomes ARGB(24,255,0,0), a faint tint
                            // behind the full-colour text and border.
                            button.Background = new SolidColorBrush(Color.FromArgb(24, ((SolidColorBrush)brush).Color.R, ((SolidColorBrush)brush).Color.G, ((SolidColorBrush)brush).Color.B));
                            break;
                        }
                        // This runs on the first enum value for a non-matching button, so an image
                        // button is handled in that first pass and the loop ends.
                        if(button.Content as Image != null) {
                            if ((button.Content as Image).Name == ("trash")) {
                                if (Advanced)
                                {
                                    button.BorderBrush = Brushes.Red;
                                }
                                else
                                {
                                    button.Visibility = Visibility.Collapsed;
                                }
                                break;
                            }
                            if (Advanced)
                            {
                                button.BorderBrush = Brushes.Gray;
                            }
                            else
                            {
                                button.Visibility = Visibility.Collapsed;
                            }
                            break;
                        }
                    }
                }
            }
        }

        private void btn_Click(object sender, RoutedEventArgs args)
        {
            // All nine letter buttons go back to thickness 1 on every click, so in advanced mode
            // only the most recently clicked button keeps the thick border.
            btnD.BorderThickness = btnF.BorderThickness = btnM.BorderThickness = btnN.BorderThickness = 
            btnP.BorderThickness = btnQ.BorderThickness = btnR.BorderThickness = btnS.BorderThickness = btnV.BorderThickness = new Thickness(1);
            if (Advanced)
            {
                ((Button)sender).BorderThickness = new Thickness(3);
            }
            foreach (Annotation annotation in Enum.GetValues(typeof(Annotation)))
            {
                if ((sender as Button).Content.ToString() == annotation.ToString())
                {
                    ButtonClickedRaise(annotation);
                    break;
                }
                // For image content, the "trash" image sends true and any other image sends false.
                if ((sender as Button).Content is Image)
                {
                    if (((sender as Button).Content as Image).Name == "trash")
                    {
                        ButtonClickedRaise(true);
                    }
                    else
                    {
                        ButtonClickedRaise(false);
                    }
                    break;
                }
            }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        /// <summary>
        /// Defaults to horizontal; the change callback pushes each new value onto `panel`.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AnnotationSelector), new UIPropertyMetadata(Orientation.Horizontal, OrientationChanged));
        static void OrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AnnotationSelector)d).panel.Orientation = ((Orientation)e.NewValue);
        }

        public bool Advanced
        {
            get { return (bool)GetValue(AdvancedProperty); }
            set { SetValue(AdvancedProperty, value); }
        }
        /// <summary>
        /// Defaults to false, which hides image buttons and skips the thick selection border.
        /// </summary>
        public static readonly DependencyProperty AdvancedProperty = 
            DependencyProperty.Register("Advanced", 
            typeof(bool), 
            typeof(AnnotationSelector), 
            new UIPropertyMetadata(false));
    }
}

#pragma warning restore 1591
