#pragma warning disable 1591

namespace VALLEVEX.Controls {
    
    
    /// <summary>
    /// EditPasswordWindow
    /// </summary>
    public class EditPasswordWindow : VALLEVEX.Data.ShaderWindow, System.Windows.Markup.IComponentConnector {
        
        internal System.Windows.Controls.RowDefinition rowOldPassword;
        
        internal System.Windows.Controls.TextBlock txtBlPhysName;
        
        internal System.Windows.Controls.PasswordBox passBoxBlOldPassword;
        
        internal System.Windows.Controls.PasswordBox passBoxBlNewPassword;
        
        internal System.Windows.Controls.PasswordBox passBoxBlConfirmNewPassword;
        
        internal System.Windows.Controls.Button CancelButton;
        
        internal System.Windows.Controls.Button OkButton;
        
        private bool _contentLoaded;
        
        public static readonly System.Windows.DependencyProperty IsValidPasswordProperty;
        
        public static readonly System.Windows.DependencyProperty ErrorMessageProperty;
        
        private string _encryptedPassword;
        
        private string _oldEncryptedPassword;
        
        private string _newEncryptedPassword;
        
        private PassworMode _mode;
        
        private string _physName;
        
        /// <summary>
        /// For the stored encrypted password (empty when none is set, which the dialog knows as
        /// the encrypted empty password) and the physician it belongs to.
        /// </summary>
        public EditPasswordWindow(string encryptedPassword, string physicianName) {
            this.InitializeComponent();
            this._encryptedPassword = string.IsNullOrEmpty(encryptedPassword) ? new global::App.Encryption.PasswordEncryptor(string.Empty).EncryptedPassword : encryptedPassword;
            this.PhysicianName = physicianName;
        }
        
        private string OldEncryptedPassword {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this._oldEncryptedPassword;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this._oldEncryptedPassword = value;
            }
        }
        
        public string NewEncryptedPassword {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this._newEncryptedPassword;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this._newEncryptedPassword = value;
            }
        }
        
        public bool IsValidForm {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((bool)(this.GetValue(IsValidPasswordProperty)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetValue(IsValidPasswordProperty, value);
            }
        }
        
        private PassworMode Mode {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this._mode;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this._mode = value;
            }
        }
        
        public string ErrorMessage {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return ((string)(this.GetValue(ErrorMessageProperty)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetValue(ErrorMessageProperty, value);
            }
        }
        
        public string PhysicianName {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this._physName;
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this._physName = value;
            }
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShaderWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (!IsEmptyPassword(this._encryptedPassword)) {
                this.Mode = PassworMode.Change;
                this.OldEncryptedPassword = this._encryptedPassword;
                this.Title = Data.Tools.LocalizationHelper.GetLocalizedValue("ch.belvovex.vallevex.edit_password", "Add Password");
                this.passBoxBlOldPassword.Focus();
            }
            else
            {
                this.Mode = PassworMode.Set;
                this.txtBlPhysName.Text = this.PhysicianName;
                this.rowOldPassword.Height = new System.Windows.GridLength(0);
                this.rowOldPassword.IsEnabled = false;
                this.Title = Data.Tools.LocalizationHelper.GetLocalizedValue("ch.belvovex.emssetup.interfacesmemory.str768", "Edit Password");
                this.passBoxBlNewPassword.Focus();
            }
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DontCopy_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            e.Handled = true;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            if (!Data.Static.ProgramData.CurrentSetup.Physician.Equals(this.PhysicianName))
            {
                Data.Static.ProgramData.CurrentSetup.Physician = this.PhysicianName;
            }
            this.NewEncryptedPassword = new global::App.Encryption.PasswordEncryptor(this.passBoxBlNewPassword.Password).EncryptedPassword;
            this.DialogResult = true;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OldPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            this.OnPasswordChanged();
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void NewPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            this.OnPasswordChanged();
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConfirmNewPassword_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            this.OnPasswordChanged();
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPasswordChanged() {
            this.IsValidForm = this.IsValidOldPasswordBox() && this.IsValidNewPasswordBox();
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsValidNewPasswordBox() {
            if ((string.IsNullOrEmpty(this.passBoxBlNewPassword.Password) == false))
            {
                if ((this.passBoxBlNewPassword.Password.Equals(this.passBoxBlConfirmNewPassword.Password) == false))
                {
                    this.ErrorMessage = Data.Tools.LocalizationHelper.GetLocalizedValue("ch.belvovex.emssetup.interfacesmemory.str775", "New password mismatch");
                    return false;
                }
            }
            this.ErrorMessage = string.Empty;
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsValidOldPasswordBox() {
            global::App.Encryption.PasswordEncryptor secureString;
            if ((Mode == PassworMode.Change))
            {
                secureString = new global::App.Encryption.PasswordEncryptor(this.passBoxBlOldPassword.Password);
                if ((secureString.EncryptedPassword.Equals(this.OldEncryptedPassword) == false))
                {
                    this.ErrorMessage = Data.Tools.LocalizationHelper.GetLocalizedValue("ch.belvovex.emssetup.interfacesmemory.str776", "The entered password is incorrect");
                    return false;
                }
                this.ErrorMessage = string.Empty;
            }
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsEmptyPassword(string encodedPassword) {
            global::App.Encryption.PasswordEncryptor secureString;
            secureString = new global::App.Encryption.PasswordEncryptor(string.Empty);
            return secureString.EncryptedPassword.Equals(encodedPassword);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VALLEVEX;component/src/vallevex/controls/editpasswordwindow.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);

            // The XAML has no x:Class, so its named elements are connected here by name, in the
            // order of their connection ids; ids 4, 6 and 8 are the command bindings of the
            // password boxes, and the window's Loaded handler is attached here too.
            this.Loaded += new System.Windows.RoutedEventHandler(this.ShaderWindow_Loaded);
            System.Windows.Markup.IComponentConnector connector = this;
            connector.Connect(1, this.FindName("rowOldPassword"));
            connector.Connect(2, this.FindName("txtBlPhysName"));
            connector.Connect(3, this.FindName("passBoxBlOldPassword"));
            connector.Connect(4, this.passBoxBlOldPassword.CommandBindings[0]);
            connector.Connect(5, this.FindName("passBoxBlNewPassword"));
            connector.Connect(6, this.passBoxBlNewPassword.CommandBindings[0]);
            connector.Connect(7, this.FindName("passBoxBlConfirmNewPassword"));
            connector.Connect(8, this.passBoxBlConfirmNewPassword.CommandBindings[0]);
            connector.Connect(9, this.FindName("CancelButton"));
            connector.Connect(10, this.FindName("OkButton"));
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateHandlerDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.rowOldPassword = ((System.Windows.Controls.RowDefinition)(target));
            return;
            case 2:
            this.txtBlPhysName = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 3:
            this.passBoxBlOldPassword = ((System.Windows.Controls.PasswordBox)(target));
            
            this.passBoxBlOldPassword.PasswordChanged += new System.Windows.RoutedEventHandler(this.OldPassword_PasswordChanged);
            
            return;
            case 4:
            
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.DontCopy_CanExecute);
            
            return;
            case 5:
            this.passBoxBlNewPassword = ((System.Windows.Controls.PasswordBox)(target));
            
            this.passBoxBlNewPassword.PasswordChanged += new System.Windows.RoutedEventHandler(this.NewPassword_PasswordChanged);
            
            return;
            case 6:
            
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.DontCopy_CanExecute);
            
            return;
            case 7:
            this.passBoxBlConfirmNewPassword = ((System.Windows.Controls.PasswordBox)(target));
            
            this.passBoxBlConfirmNewPassword.PasswordChanged += new System.Windows.RoutedEventHandler(this.ConfirmNewPassword_PasswordChanged);
            
            return;
            case 8:
            
            ((System.Windows.Input.CommandBinding)(target)).CanExecute += new System.Windows.Input.CanExecuteRoutedEventHandler(this.DontCopy_CanExecute);
            
            return;
            case 9:
            this.CancelButton = ((System.Windows.Controls.Button)(target));
            
            this.CancelButton.Click += new System.Windows.RoutedEventHandler(this.CancelButton_Click);
            
            return;
            case 10:
            this.OkButton = ((System.Windows.Controls.Button)(target));
            
            this.OkButton.Click += new System.Windows.RoutedEventHandler(this.OkButton_Click);
            
            return;
            }
            this._contentLoaded = true;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static EditPasswordWindow() {
            IsValidPasswordProperty = System.Windows.DependencyProperty.Register("IsValidForm", typeof(bool), typeof(EditPasswordWindow), new System.Windows.UIPropertyMetadata(false));
            ErrorMessageProperty = System.Windows.DependencyProperty.Register("ErrorMessage", typeof(string), typeof(EditPasswordWindow), new System.Windows.UIPropertyMetadata(string.Empty));
        }
        
        private enum PassworMode {
            
            Set = 0,
            
            Change = 1,
        }
    }
}

#pragma warning restore 1591
