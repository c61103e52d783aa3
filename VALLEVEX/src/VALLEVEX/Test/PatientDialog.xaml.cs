/*
 * A WPF dialog that collects either a patient ID or a first and last name, chosen by the
 * constructor flag. CheckAllEntries runs when the window is initialized and from textChanged,
 * enabling the continue button and showing a message while the input is invalid. The continue
 * click validates again before setting DialogResult to true, and cancel sets it to false. FileName
 * builds a name from whichever fields the mode uses, and NeedValidation applies the same rules to
 * the properties alone.
 */
using System;
using VALLEVEX.Data.Tools;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;

namespace VALLEVEX.Test
{
    /// <summary>
    /// Interaction logic for PatientDialog.xaml
    /// </summary>
    public partial class PatientDialog : Window
    {
        /// <summary>
        /// Matches one or more ASCII letters or digits, so an empty ID fails.
        /// </summary>
        private Regex _patientIDRegex;
        /// <summary>
        /// Matches one or more letters (any Unicode letter through \p{L}), whitespace, hyphens or
        /// slashes, so an empty name fails.
        /// </summary>
        private Regex _patientNameRegex;

        //ID is mandatory?
        bool _validateID;

        String _invalidNameMsg;
        String _invalidIDMsg;
        /// <summary>
        /// Shown whenever the last name fails the name pattern, whether it is empty or holds other
        /// characters.
        /// </summary>
        String _tMsg;
        

        public string FileName
        {
            get
            {
                // In name mode, LastName "Doe" and FirstName "Jane" give "Doe_Jane", then
                // "Doe-Jane". An ID such as "AB12" is returned unchanged.
                return (_validateID ? ID : LastName + "_" + FirstName).Replace("_", "-");
            }
        }

        public PatientDialog(bool ValidateID)
        {
            _patientIDRegex = new Regex("^[a-zA-Z0-9]+$");
            _patientNameRegex = new Regex("^[-a-zA-ZäüöÄÜÖß/\\p{L}\\s]+$");
            
            _validateID = ValidateID;

            _invalidNameMsg = LocalizationHelper.GetLocalizedValue("strValidateNamesNOK", "Patient name(s) invalid. Only alphanumeric chars allowed");
            _invalidIDMsg = LocalizationHelper.GetLocalizedValue("strValidateIDNOK", "Patient ID invalid. Please enter a valid ID");
            _tMsg = LocalizationHelper.GetLocalizedValue("strValidateNamesEmpty", "Patient name(s) cannot be empty");

            PrepareDialog(this);

            // Subscribed before InitializeComponent so the handler is in place when loading the
            // XAML raises Initialized.
            this.Initialized += Window_Initialized;
            InitializeComponent();

            this.Loaded += Window_Loaded;
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            bool entriesValid = CheckAllEntries();
            // Guards the case where the named button has not been created yet.
            if (DownloadContinueBtn != null)
                DownloadContinueBtn.IsEnabled = entriesValid;
        }

        private void textChanged(object sender, EventArgs e)
        {
            bool entriesValid = CheckAllEntries();
            if (DownloadContinueBtn != null)
                DownloadContinueBtn.IsEnabled = entriesValid;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets any application-wide cursor override once the window has loaded.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Validates again, so the dialog only returns true when the entries pass at the moment
            // of the click.
            if (CheckAllEntries())
                this.DialogResult = true;
        }

        /// <summary>
        /// Validates patient ID or patient names, including the current text of the input boxes
        /// </summary>
        /// <returns>False if the entries are not valid; True if they are valid</returns>
        private bool CheckAllEntries()
        {
            // Each check requires both the property and the text box's current text to match, so
            // text typed but not yet copied into the property is also validated.
            bool ret = true;
            
            //either ID or name
            if (_validateID)
            {
                //valid ID
                if (!_patientIDRegex.IsMatch(ID) || !_patientIDRegex.IsMatch(IdTextBox.Text))
                {
                    //Error: Invalid ID
                    messageTxtBlock.Text = _invalidIDMsg;
                    ret = false;
                }
            }
            else //only names
            {
                // If the first name fails, its message is set and then replaced by _tMsg when the
                // last name also fails. With both names empty, only _tMsg is shown.
                if (!_patientNameRegex.IsMatch(FirstName) || !_patientNameRegex.IsMatch(firstNameTextBox.Text))
                {
                    //Error: invalid first name
                    messageTxtBlock.Text = _invalidNameMsg;
                    ret = false;

                    if (!_patientNameRegex.IsMatch(LastName) || !_patientNameRegex.IsMatch(lastNameTextBox.Text))
                        messageTxtBlock.Text = _tMsg;
                }
                else if (!_patientNameRegex.IsMatch(LastName) || !_patientNameRegex.IsMatch(lastNameTextBox.Text))
                {
                    //Error: invalid last name
                    messageTxtBlock.Text = _tMsg;
                    ret = false;
                }
            }

            // The message is cleared only on success. On failure, the last message written stays
            // visible.
            if (ret)
                messageTxtBlock.Text = string.Empty;
            return ret;
        }

        /// <summary>
        /// Validates patient ID or patient names
        /// </summary>
        /// <returns>False if the entries are not valid; True if they are valid</returns>
        public bool NeedValidation()
        {
            // Uses the same rules as CheckAllEntries but reads only the dependency properties, not
            // the text boxes. It returns true when the entries are valid.
            bool ret = true;

            //either ID or name
            if (_validateID)
            {
                //valid ID
                if (!_patientIDRegex.IsMatch(ID))
                {
                    //Error: Invalid ID
                    messageTxtBlock.Text = _invalidIDMsg;
                    ret = false;
                }
            }
            else //only names
            {
                if (!_patientNameRegex.IsMatch(FirstName))
                {
                    //Error: invalid first name
                    messageTxtBlock.Text = _invalidNameMsg;
                    ret = false;

                    if (!_patientNameRegex.IsMatch(LastName))
                        messageTxtBlock.Text = _tMsg;
                }
                else if (!_patientNameRegex.IsMatch(LastName))
                {
                    //Error: invalid last name
                    messageTxtBlock.Text = _tMsg;
                    ret = false;
                }
            }

            if (ret)
                messageTxtBlock.Text = string.Empty;
            return ret;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // When the window was opened with ShowDialog, this closes it, and ShowDialog returns
            // false.
            this.DialogResult = false;
        }

        #region MemberVariables
        public String FirstName
        {
            get { return (String)GetValue(FirstNameProperty); }
            set { SetValue(FirstNameProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty string, which fails the name pattern, so in name mode the continue
        /// button starts disabled.
        /// </summary>
        public static readonly DependencyProperty FirstNameProperty =
            DependencyProperty.Register("FirstName", typeof(string), typeof(PatientDialog), new UIPropertyMetadata(string.Empty));

        public String LastName
        {
            get { return (String)GetValue(LastNameProperty); }
            set { SetValue(LastNameProperty, value); }
        }
        public static readonly DependencyProperty LastNameProperty =
            DependencyProperty.Register("LastName", typeof(string), typeof(PatientDialog), new UIPropertyMetadata(string.Empty));

        public String ID
        {
            get { return (string)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }
        /// <summary>
        /// Defaults to an empty string, which fails the ID pattern, so in ID mode the continue
        /// button starts disabled.
        /// </summary>
        public static readonly DependencyProperty IDProperty =
            DependencyProperty.Register("ID", typeof(string), typeof(PatientDialog), new UIPropertyMetadata(string.Empty));
        #endregion MemberVariables
    }
}
