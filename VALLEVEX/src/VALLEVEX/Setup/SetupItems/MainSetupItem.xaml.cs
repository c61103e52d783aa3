using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The department and address the reports name, and the physician's password asked for before
    /// printing; PhysicianPropertiesEditor sets name and stamp itself.
    /// </summary>
    public partial class MainSetupItem : UserControl, ISetupItem
    {
        /// <summary>The physician's encrypted password to apply; empty for none.</summary>
        string physicianEncryptedPassword;

        bool isRestartRequierd;

        public MainSetupItem()
        {
            InitializeComponent();
            Cancel();
        }

        public SetupItemType Type
        {
            get { return SetupItemType.Main; }
        }

        public bool IsRestartRequierd
        {
            get { return this.isRestartRequierd; }
            set { this.isRestartRequierd = value; }
        }

        public void Cancel()
        {
            this.departmentTextBox.Text = ProgramData.CurrentSetup.Department;
            this.addressTextBox.Text = ProgramData.CurrentSetup.Address;
            this.physicianEncryptedPassword = ProgramData.CurrentSetup.PhysicianEncryptedPassword;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.Department = this.departmentTextBox.Text;
            ProgramData.CurrentSetup.Address = this.addressTextBox.Text;
            ProgramData.CurrentSetup.PhysicianEncryptedPassword = this.physicianEncryptedPassword;
        }

        public void CheckSavePreconditions() { }

        void PhysicianPropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            new PhysicianPropertiesEditor { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        void PasswordButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new EditPasswordWindow(this.physicianEncryptedPassword, ProgramData.CurrentSetup.Physician) { Owner = Window.GetWindow(this) };
            // A cleared password comes back as the encrypted empty password, which is kept as none.
            if (dialog.ShowDialog() == true)
                this.physicianEncryptedPassword = EditPasswordWindow.IsEmptyPassword(dialog.NewEncryptedPassword) ? string.Empty : dialog.NewEncryptedPassword;
        }
    }
}
