/*
 * Dialog code-behind for editing the physician name stored in ProgramData.CurrentSetup and
 * choosing a signature image. The name is copied into the text box at construction and written
 * back only when OK is pressed, which also closes the dialog by setting DialogResult; closing any
 * other way leaves the setup unchanged. Choosing or clearing a signature goes through
 * SignaturePath, whose setter reloads SignatureImage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using VALLEVEX.Data.Report;
using System.Windows.Forms;
using Rendering;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for PhysicianPropertiesEditor.xaml
    /// </summary>
    public partial class PhysicianPropertiesEditor : VALLEVEX.Data.ShaderWindow
    {
        #region SignaturePath Property
        private string _SignaturePath;
        /// <summary>
        /// Gets or sets path for signature image
        /// </summary>
        public string SignaturePath
        {
            get { return _SignaturePath; }
            set 
            {
                // The image is loaded before the path is stored, so if LoadBitmapImage throws,
                // _SignaturePath keeps its previous value.
                this.SignatureImage = ChartRenderer.LoadBitmapImage(value);
                this._SignaturePath = value; 
            }
        }
        #endregion

        #region SignatureImage Property

        /// <summary>
        /// Dependency property so that XAML bindings see the new image whenever SignaturePath
        /// replaces it; defaults to null.
        /// </summary>
        public static readonly DependencyProperty SignatureImageProperty =
            DependencyProperty.Register("SignatureImage", typeof(BitmapImage), typeof(PhysicianPropertiesEditor), new UIPropertyMetadata(null));


        /// <summary>
        /// Gets or sets image for physician signature
        /// </summary>
        public BitmapImage SignatureImage
        {
            get { return (BitmapImage)GetValue(SignatureImageProperty); }
            set { SetValue(SignatureImageProperty, value); }
        }
        #endregion


        public PhysicianPropertiesEditor()
        {
            InitializeComponent();
            this.PhysicianText.Text = VALLEVEX.Data.Static.ProgramData.CurrentSetup.Physician;
        }

        private void FriendlyPopup_Opened(object sender, RoutedEventArgs e)
        {
            
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            VALLEVEX.Data.Static.ProgramData.CurrentSetup.Physician = this.PhysicianText.Text;
            this.DialogResult = true;
        }

        private void btnSelectStampPath_Click(object sender, RoutedEventArgs e)
        {
            using (OpenFileDialog file_dialog = new OpenFileDialog())
            {
                file_dialog.Filter = "Image files (*.bmp;*.jpg;*.jpeg;*.png;*.gif)|*.bmp;*.jpg;*.jpeg;*.png;*.gif";

                // The path only changes when the user confirms; cancelling keeps the current
                // signature.
                if (file_dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SignaturePath = file_dialog.FileName;
                }
            }
        }

        private void btnClearStamp_Click(object sender, RoutedEventArgs e)
        {
            SignaturePath = string.Empty;
        }
    }
}
