/*
 * Inserts a picture into a RichTextBox at the caret, taking the file either from an open-file
 * dialog or from stored signature and logo paths. All three button handlers lead to AddImage.
 * AddImage loads a BitmapImage, wraps it in a full-size Image and places it in the caret's
 * paragraph or in a new paragraph. Once the image is loaded, it attaches a ResizingAdorner. After
 * a successful insert, ExitEvent passes the hosting Window to its subscribers, and load errors are
 * shown in a localized message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Diagnostics;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for ReachTextBoxPictureAdder.xaml
    /// </summary>
    public partial class ReachTextBoxPictureAdder : UserControl
    {
        /// <summary>
        /// AddImage dereferences this box without a null check, so it must be set before any insert
        /// handler runs.
        /// </summary>
        private RichTextBox reachTxtBox;
        String SignatureFileName;
        String LogoFileName;
        public event ExitEventHandler ExitEvent;
        /// <summary>
        /// Subscribers get the control's Parent cast to Window, which is null when the direct
        /// parent is not a Window.
        /// </summary>
        public delegate void ExitEventHandler(Window windowToClose);

        private void AddSignimage(Object sender, System.Windows.RoutedEventArgs e)
        {
            AddImage(SignatureFileName);
        }

        private void AddLogoImage(Object sender, System.Windows.RoutedEventArgs e)
        {
            AddImage(LogoFileName);
        }

        private void FindImage(Object sender, System.Windows.RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Multiselect = false;
            ofd.Filter = "Visa:Bildfiler (Bild.jpeg;Bild.jpg;Bild.jpe;*.gif;*.tiff;*.png;*.ico;*.bmp)|*.jpeg;*.jpg;*.jpe;*.gif;*.tiff;*.png;*.ico;*.bmp|Visa Alla Filer(*.*)|*.*";
            ofd.Title = "Open";
            // ShowDialog returns a nullable bool, and only true (a confirmed file choice) leads to
            // an insert.
            bool? result = ofd.ShowDialog();
            if (result == true)
            {
                AddImage(ofd.FileName);
            }
        }

        public ReachTextBoxPictureAdder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Buttons are only ever disabled here and never turned back on.
        /// </summary>
        private void SetSignButtons()
        {
            if (!FileExists(LogoFileName))
                btnAddCurentLogo.IsEnabled = false;
            if (!FileExists(SignatureFileName))
                btnAddCurentSignature.IsEnabled = false;
        }

        internal static bool FileExists(string fileName)
        {
            return File.Exists(fileName);
        }

        private void AddImage(String fileName)
        {
            System.Uri uri = null;
            try
            {
                // The Uri constructor throws on a null, empty or relative path, which leaves uri
                // null. The exit event is still raised and execution then moves on to the next
                // block.
                uri = new System.Uri(fileName);
            }
            catch
            {
                Trace.WriteLine("The System Doesn't Find Image.");
                if (ExitEvent != null)
                    ExitEvent(this.Parent as Window);
            }
            try
            {
                var bitmapImage = new BitmapImage(uri);

                var image = new Image();
                image.Stretch = Stretch.Fill;
                // The bitmap's Width and Height are in device-independent units of 1/96 inch, so a
                // 200-pixel image at 192 dpi gets a Width of 100.
                image.Width = bitmapImage.Width;
                image.Height = bitmapImage.Height;
                image.Source = bitmapImage;
                // GetInsertionPosition moves forward to the nearest valid spot where text could be
                // typed.
                TextPointer textPointer = reachTxtBox.CaretPosition.GetInsertionPosition(LogicalDirection.Forward);

                Paragraph paragraph;
                if (textPointer.Paragraph != null)
                {
                    // Inlines.Add appends the image to the end of the paragraph rather than
                    // splitting the paragraph at the caret.
                    textPointer.Paragraph.Inlines.Add(image);
                }
                else
                {
                    paragraph = new Paragraph();
                    paragraph.Inlines.Add(image);
                    reachTxtBox.Document.Blocks.Add(paragraph);
                }
                // The adorner layer can only be found once the image is in the visual tree, which
                // is why lookup waits for Loaded.
                image.Loaded += delegate
                {
                    var layer = AdornerLayer.GetAdornerLayer((Visual)image);
                    if (layer != null)
                        layer.Add(new ResizingAdorner(image));
                };
                if (ExitEvent != null)
                    ExitEvent(this.Parent as Window);
            }
            catch (Exception)
            {
                // Any failure during decoding or insertion ends up here.
                DispatherMessageBox.Show(LocalizationHelper.GetLocalizedValue("PrintInsertImageError", "fileError"));
            }
        }
    }
}
