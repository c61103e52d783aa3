/*
 * Lets the user choose which of eight fields make up an export file name, using eight checkboxes
 * and a radio button. Cancel loads the control states from ProgramData.CurrentSetup, and
 * SaveSelections writes them back, so changes in the view stay pending until saved. The Unchecked
 * handler keeps at least one of the eight checkboxes checked and shows a popup when the user tries
 * to clear the last one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VALLEVEX.Data.Static;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Interaction logic for ExportFileNameView.xaml
    /// </summary>
    public partial class ExportFileNameView : UserControl
    {
        public ExportFileNameView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Checkbox event handler for every checkbox in view. Ensures, that the user
        /// cannot uncheck every checkbox.
        /// </summary>
        void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox currentCheckBox = (sender as CheckBox);
            // The handler runs after the box is already cleared, so the check below sees the state
            // that includes this change.
            if (CheckBoxes_All_Unchecked() == true)
            {
                // The box is now false, so negating it sets it back to true. This raises Checked
                // rather than Unchecked, so the handler does not run again.
                currentCheckBox.IsChecked = !currentCheckBox.IsChecked;
                string message = string.Format(LocalizationHelper.GetLocalizedValue(
                    "ExportParamsViewMsg/NoCheckBoxChecked"));
                // The popup is anchored to the checkbox that was just re-checked.
                CustomPopup popup = new CustomPopup(sender,
                    FindResource("wrongInputGradientBrush") as GradientBrush, 12);
                popup.Show(message);
            }
        }

        /// <summary>
        /// Checks if every checkbox (besides those of the radiobutton) in view is unchecked.
        /// </summary>
        private bool CheckBoxes_All_Unchecked()
        {
            // Each box is compared with == false, so a box in the null (indeterminate) state does
            // not count as unchecked.
            return firstNameCheckBox.IsChecked == false &&
                lastNameCheckBox.IsChecked == false &&
                orderIDCheckBox.IsChecked == false &&
                patientIDCheckBox.IsChecked == false &&
                patientBirthDayCheckBox.IsChecked == false &&
                dayOfTestCheckBox.IsChecked == false &&
                timeOfTestCheckBox.IsChecked == false &&
                testTypeCheckBox.IsChecked == false;
        }

        /// <summary>
        /// Discards pending edits by reloading every control from the stored setup. The radio
        /// button maps to SetExportFileNameBy.
        /// </summary>
        internal void Cancel()
        {
            orderIDCheckBox.IsChecked = ProgramData.CurrentSetup.IsOrderIDSelected;
            patientIDCheckBox.IsChecked = ProgramData.CurrentSetup.IsPatientIDSelected;
            lastNameCheckBox.IsChecked = ProgramData.CurrentSetup.IsLastNameSelected;
            firstNameCheckBox.IsChecked = ProgramData.CurrentSetup.IsFirstNameSelected;
            patientBirthDayCheckBox.IsChecked = ProgramData.CurrentSetup.IsBirthDaySelected;
            dayOfTestCheckBox.IsChecked = ProgramData.CurrentSetup.IsDayOfTestSelected;
            timeOfTestCheckBox.IsChecked = ProgramData.CurrentSetup.IsTimeOfTestSelected;
            testTypeCheckBox.IsChecked = ProgramData.CurrentSetup.IsTestTypeSelected;
            rbtnCheckedFields.IsChecked = ProgramData.CurrentSetup.SetExportFileNameBy;
        }

        /// <summary>
        /// Each IsChecked is read with .Value, so every control must be true or false here. A null
        /// state makes .Value throw InvalidOperationException.
        /// </summary>
        internal void SaveSelections()
        {
            ProgramData.CurrentSetup.IsTestTypeSelected = testTypeCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.IsOrderIDSelected = orderIDCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.IsBirthDaySelected = patientBirthDayCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.IsDayOfTestSelected = dayOfTestCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.IsTimeOfTestSelected = timeOfTestCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.SetExportFileNameBy = rbtnCheckedFields.IsChecked.Value;
            ProgramData.CurrentSetup.IsFirstNameSelected = firstNameCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.IsPatientIDSelected = patientIDCheckBox.IsChecked.Value;
            ProgramData.CurrentSetup.IsLastNameSelected = lastNameCheckBox.IsChecked.Value;
        }
    }
}
