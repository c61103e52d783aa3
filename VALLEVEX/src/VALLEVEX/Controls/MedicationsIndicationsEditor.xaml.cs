/*
 * Lets the user edit one of two predefined string lists kept in the settings, medications or
 * indications, in a dialog. The constructor sets the mode, which copies the chosen settings list
 * into an observable collection that the list control shows. Add and Remove change only that copy.
 * OK writes it back to the matching settings property and closes with true, while Cancel closes
 * with false and leaves the settings as they were.
 */
using System;
using System.Windows;
using VALLEVEX.Data;
using VALLEVEX.IO.Serialization.DefaultSettings;
using VALLEVEX.Data.Tools;

using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for MedicationsIndicationsEditor.xaml
    /// </summary>
    public partial class MedicationsIndicationsEditor : ShaderWindow
    {
        public enum EditMode
        {
            MedicationsEditor = 0,
            IndicationsEditor = 1,
        }

        private ObservableCollection<string> _StringCollection;
        private EditMode _EditMode;
        /// <summary>
        /// Each set replaces the collection with a fresh copy of the settings list. An undeclared
        /// enum value leaves the collection unchanged, which is null on the first set.
        /// </summary>
        private EditMode Mode
        {
            set
            {
                this.Title = LocalizationHelper.GetLocalizedValue("NotificationMedications.Title", "VALLEVEX.Controls");
                switch (value)
                {
                    case EditMode.MedicationsEditor:
                        _StringCollection = new ObservableCollection<string>(IOSettingsSerializer.Settings.PreDefinedMedications);
                        this.header.Text = LocalizationHelper.GetLocalizedValue("SaveMedications", "VALLEVEX.Controls");
                        break;
                    case EditMode.IndicationsEditor: 
                        _StringCollection = new ObservableCollection<string>(IOSettingsSerializer.Settings.PreDefinedIndications);
                        this.header.Text = LocalizationHelper.GetLocalizedValue("SaveIndications", "VALLEVEX.Controls");
                        break;
                }
                _EditMode = value;
            }
            get
            {
                return this._EditMode;
            }
        }

        public MedicationsIndicationsEditor(EditMode mode)
        {
            InitializeComponent();
            Mode = mode;
            // Bound after Mode is set because the setter creates the collection; binding earlier
            // would bind null.
            itemsList.ItemsSource = _StringCollection;
        }

        private void OnAddClicked(object sender, RoutedEventArgs e)
        {
            string textToAdd;
            textToAdd = txtNew.Text.Trim();
            if (string.IsNullOrEmpty(textToAdd))
            {
                return;
            }
            // Duplicates are checked on the trimmed text, ignoring case: with "Aspirin" listed, "
            // aspirin" is rejected.
            if (_StringCollection.Any(item => item.ToString().ToLower().Equals(textToAdd.ToLower())))
            {
                return;
            }
            _StringCollection.Add(textToAdd);
            // The text box is cleared only after a successful add, so rejected text stays for
            // correction.
            this.txtNew.Clear();
        }

        private void OnRemoveClicked(object sender, RoutedEventArgs e)
        {
            if (!(itemsList.SelectedItem == null))
            {
                // Removes the first string equal to the selection.
                _StringCollection.Remove(itemsList.SelectedItem.ToString());
            }
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            switch (this.Mode)
            {
                case EditMode.MedicationsEditor:
                    // A new list is built so the settings do not share the collection bound to the
                    // control.
                    IOSettingsSerializer.Settings.PreDefinedMedications = new System.Collections.Generic.List<string>( _StringCollection);
                    break;
                case EditMode.IndicationsEditor:
                    IOSettingsSerializer.Settings.PreDefinedIndications = new System.Collections.Generic.List<string>(_StringCollection);
                    break;
            }
            this.DialogResult = true;
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
