using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Setup.SetupItems
{
    /// <summary>
    /// The department the reports name, and the physician: the name and stamp in
    /// PhysicianPropertiesEditor (which sets the name itself), and the password the report asks for
    /// before it is printed, changed in EditPasswordWindow and applied with the page.
    /// </summary>
    public partial class MainSetupItem : UserControl, ISetupItem
    {
        /// <summary>The physician's encrypted password to apply; empty for none.</summary>
        string physicianEncryptedPassword;

        public MainSetupItem()
        {
            InitializeComponent();
            // The controls start with the current setup.
            Cancel();
        }

        public SetupItemType Type => SetupItemType.Main;

        public bool IsRestartRequierd { get; set; }

        public void Cancel()
        {
            departmentTextBox.Text = ProgramData.CurrentSetup.Department;
            addressTextBox.Text = ProgramData.CurrentSetup.Address;
            physicianEncryptedPassword = ProgramData.CurrentSetup.PhysicianEncryptedPassword;
        }

        public void Apply()
        {
            ProgramData.CurrentSetup.Department = departmentTextBox.Text;
            ProgramData.CurrentSetup.Address = addressTextBox.Text;
            ProgramData.CurrentSetup.PhysicianEncryptedPassword = physicianEncryptedPassword;
        }

        /// <summary>Nothing on this page blocks saving.</summary>
        public void CheckSavePreconditions() { }

        void PhysicianPropertiesButton_Click(object sender, RoutedEventArgs e)
        {
            new PhysicianPropertiesEditor { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        void PasswordButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new EditPasswordWindow(physicianEncryptedPassword, ProgramData.CurrentSetup.Physician) { Owner = Window.GetWindow(this) };
            // A cleared password comes back as the encrypted empty password, which is kept as none.
            if (dialog.ShowDialog() == true)
                physicianEncryptedPassword = EditPasswordWindow.IsEmptyPassword(dialog.NewEncryptedPassword) ? string.Empty : dialog.NewEncryptedPassword;
        }
    }
}
