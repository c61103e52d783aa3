using System;
using System.Windows;
using App.Encryption;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Setup
{
    /// <summary>
    /// Asks for the administrator password before the setup is switched to admin mode. The dialog
    /// ends with a true result only for the password whose encrypted form is the stored one.
    /// </summary>
    public partial class CheckAdminPasswordWindow : VALLEVEX.Data.ShaderWindow
    {
        public static readonly DependencyProperty IsNotEmptyPasswordProperty =
            DependencyProperty.Register("IsNotEmptyPassword", typeof(bool), typeof(CheckAdminPasswordWindow),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(CheckAdminPasswordWindow),
                new UIPropertyMetadata(String.Empty));

        public CheckAdminPasswordWindow()
        {
            InitializeComponent();
            passBoxPassword.Focus();
        }

        public bool IsNotEmptyPassword
        {
            get { return (bool)GetValue(IsNotEmptyPasswordProperty); }
            set { SetValue(IsNotEmptyPasswordProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        private void passBoxPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(passBoxPassword.Password))
            {
                ErrorMessage = LocalizationHelper.GetLocalizedValue("{strPassIsEmpty}", "Пароль не может быть пустым");
                IsNotEmptyPassword = false;
            }
            else
            {
                ErrorMessage = String.Empty;
                IsNotEmptyPassword = true;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (CheckPassword())
            {
                DialogResult = true;
            }
            else
            {
                passBoxPassword.Focus();
                ErrorMessage = LocalizationHelper.GetLocalizedValue("{strIncorrectPass}", "Введен неверный пароль!");
            }
        }

        /// <summary>
        /// The typed password is encrypted as the stored one was and the encrypted forms are
        /// compared.
        /// </summary>
        private bool CheckPassword()
        {
            PasswordEncryptor encodedPasswordData = new PasswordEncryptor(passBoxPassword.Password);
            return encodedPasswordData.EncryptedPassword.Equals(ProgramData.CurrentSetup.AdminEncryptedPassword);
        }
    }
}
