/*
 * Asks the user for a password and checks it against the encoded password kept in the current
 * program setup. Each edit of the password box updates an empty-input flag and an error text, both
 * dependency properties. Pressing OK either closes the dialog with a true result or keeps it open
 * with an error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using App.Encryption;
using VALLEVEX.Data.Tools;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for CheckPasswordWindow.xaml
    /// </summary>
    public partial class CheckPasswordWindow : VALLEVEX.Data.ShaderWindow
    {
        public CheckPasswordWindow()
        {
            InitializeComponent();
            // Puts the caret in the password box so the user can type at once without clicking
            // first.
            passBoxPassword.Focus();
        }

        /// <summary>
        /// Defaults to false, so the flag reads as empty until the first PasswordChanged event sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsNotEmptyPasswordProperty =
            DependencyProperty.Register("IsNotEmptyPassword", typeof(bool), typeof(CheckPasswordWindow),
                new UIPropertyMetadata(false));

        public bool IsNotEmptyPassword
        {
            get { return (bool)GetValue(IsNotEmptyPasswordProperty); }
            set { SetValue(IsNotEmptyPasswordProperty, value); }
        }
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(CheckPasswordWindow),
                new UIPropertyMetadata(String.Empty));
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Reports any command routed through this binding as unavailable and marks the event
            // handled, so outer bindings are not asked.
            e.CanExecute = false;
            e.Handled = true;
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
            if (checkPassword())
            {
                // Setting DialogResult closes a window opened with ShowDialog, which then returns
                // true to the caller.
                DialogResult = true;
            }
            else
            {
                passBoxPassword.Focus();
                ErrorMessage = LocalizationHelper.GetLocalizedValue("{strIncorrectPass}", "Введен неверный пароль!");
            }
        }

        /// <summary>
        /// Проверка введенного пользователем пароля и хранящегося в файле имеющихся установок
        /// </summary>
        private bool checkPassword()
        {
            PasswordEncryptor EncodedPasswordData = new PasswordEncryptor(passBoxPassword.Password);
            // Only the encoded form of the typed text is compared, against the encoded value held
            // in ProgramData.CurrentSetup.
            return (EncodedPasswordData.EncryptedPassword.Equals(ProgramData.CurrentSetup.PhysicianEncryptedPassword));
        }
    }
}
