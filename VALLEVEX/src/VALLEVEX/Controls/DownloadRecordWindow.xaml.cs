/*
 * Runs a dialog that edits a RecordData before a download. The constructor makes the record the
 * DataContext. Once XAML initialization ends, it installs required-field rules on either the ID
 * box or the two name boxes, then adds a birth-date rule and date limits and sets the gender radio
 * and order text. Clicking a gender button writes straight to the record. OK trims the identity
 * fields, builds TargetFileName, copies the order text and the auto-load checkbox state, and sets
 * a true dialog result. The static AutoLoadLastStatus carries the checkbox value from one dialog
 * instance to the next.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VALLEVEX.Data;
using VALLEVEX.Data.Report;
using VALLEVEX.Data.Tools;
using VALLEVEX.Controls.Validation;
using Xceed.Wpf.Toolkit;

namespace VALLEVEX.Controls
{
  public partial class DownloadRecordWindow
  {
    /// <summary>
    /// Chooses which identity is required. True validates only the ID box and names the file by ID;
    /// false validates first and last names and builds the file name from them.
    /// </summary>
    private bool identifyById;

    /// <summary>
    /// The record data to set
    /// </summary>
    private RecordData record;

    /// <summary>
    /// Shared across instances. It is read into the auto-load checkbox when a dialog initializes,
    /// overwritten on OK, and reset to false by the finalizer.
    /// </summary>
    public static bool AutoLoadLastStatus = false;

    /// <summary>
    ///   Initializes DownloadRecordWindow control
    /// </summary>
    public DownloadRecordWindow(ref RecordData record, bool identifyById)
    {
      this.record = record;
      this.identifyById = identifyById;
      this.DataContext = record;
      // Runs when InitializeComponent ends, so the bindings declared in XAML exist and their
      // validation rules can be swapped according to identifyById.
      this.Initialized += delegate
                            {
                              this.automationControl.LoadValuesFromDB();

                              this.automationControl.chkAutoLoadRecordAfterDownload.IsChecked = AutoLoadLastStatus;

                              // Each branch clears the binding's current rules before adding one,
                              // so the box ends up with only the required-field rule created here
                              // and its localized message.
                              if (this.identifyById)
                              {
                                System.Windows.Data.BindingOperations.GetBinding(this.IdTextBox, TextBox.TextProperty).ValidationRules.Clear();

                                var bind3 = new IsRequiredFieldRule { ValidatesOnTargetUpdated = true, ErrorMessage = (string)LocalizationHelper.GetLocalizedValue((string)Resources2.StringTable.GetString(15462), Resources2.StringTable.GetString(15540)) };

                                System.Windows.Data.BindingOperations.GetBinding(this.IdTextBox, TextBox.TextProperty).ValidationRules.Add(bind3);
                              }
                              else
                              {
                                System.Windows.Data.BindingOperations.GetBinding(this.firstNameTextBox, TextBox.TextProperty).ValidationRules.Clear();

                                var bind2 = new IsRequiredFieldRuleIncludeSlash { ValidatesOnTargetUpdated = true, ErrorMessage = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(15564), (string)Resources2.StringTable.GetString(15656)) };

                                System.Windows.Data.BindingOperations.GetBinding(this.firstNameTextBox, TextBox.TextProperty).ValidationRules.Add(bind2);

                                System.Windows.Data.BindingOperations.GetBinding(this.lastNameTextBox, TextBox.TextProperty).ValidationRules.Clear();

                                var bind = new IsRequiredFieldRuleIncludeSlash { ValidatesOnTargetUpdated = true, ErrorMessage = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(15696), (string)Resources2.StringTable.GetString(15786)) };

                                System.Windows.Data.BindingOperations.GetBinding(this.lastNameTextBox, TextBox.TextProperty).ValidationRules.Add(bind);
                              }

                              // The birth-date picker gets the same clear-then-add treatment with
                              // a date-specific rule.
                              Binding bodBinding = System.Windows.Data.BindingOperations.GetBinding(this.bodCalendar, DatePicker.SelectedDateProperty);

                              bodBinding.ValidationRules.Clear();

                              bodBinding.ValidationRules.Add(new DOBFieldRule()
                                                               {
                                                                 ValidatesOnTargetUpdated = true,
                                                                 ErrorMessage = (string)LocalizationHelper.GetLocalizedValue(Resources2.StringTable.GetString(15824), (string)Resources2.StringTable.GetString(15920))
                                                               });

                              // Limits the calendar display to the span from 120 years before now
                              // up to the current moment, so future days are outside the shown
                              // range.
                              this.bodCalendar.DisplayDateStart = DateTime.Now.AddYears(-120);
                              this.bodCalendar.DisplayDateEnd = DateTime.Now;

                              // The radio buttons are checked by hand here rather than bound;
                              // OnGenderRadioButtonClick writes later changes back to the record.
                              switch (this.record.Gender)
                              {
                                case Genders.Male:
                                  this.radioMale.IsChecked = true;
                                  break;
                                case Genders.Female:
                                  this.radioFemale.IsChecked = true;
                                  break;
                                case Genders.Undefined:
                                  this.radioUndefined.IsChecked = true;
                                  break;
                              }

                              // The order text is pushed into the box once and read back only in
                              // OnOkButtonClick, not through a binding.
                              this.orderIDTextBox.Text = this.record.Order;
                            };
      this.InitializeComponent();
    }

    /// <summary>
    /// Runs only when the garbage collector finalizes a window, and resets the shared auto-load
    /// flag to false at that point.
    /// </summary>
    ~DownloadRecordWindow()
    {
      AutoLoadLastStatus = false;
    }

    /// <summary>
    /// Keeps the picker's visual state in step with IsEnabled: enabled goes to the "Valid" state,
    /// anything else to "Disabled".
    /// </summary>
    private void OnBirthDateCalendarIsEnabledChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs eventArgs)
    {
      var picker = sender as DatePicker;
      if (picker != null && picker.IsEnabled)
      {
        System.Windows.VisualStateManager.GoToState(picker, "Valid", true);
        return;
      }

      System.Windows.VisualStateManager.GoToState(picker, "Disabled", true);
    }

    /// <summary>
    /// Handles the Click event of the OkButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnOkButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // Trims the identity fields first so the stored values and TargetFileName carry no leading
      // or trailing whitespace. Null fields are left null.
      if (this.record.FirstName != null)
      {
        this.record.FirstName = ((string)(this.record.FirstName)).Trim();
      }

      if (this.record.LastName != null)
      {
        this.record.LastName = ((string)(this.record.LastName)).Trim();
      }

      if (this.record.ID != null)
      {
        this.record.ID = ((string)(this.record.ID)).Trim();
      }

      // The name is the ID, or else the last name, a string-table separator and the first name.
      // Every occurrence of that separator and of a second string-table value is then removed from
      // the result.
      this.record.TargetFileName = (this.identifyById ? this.record.ID : this.record.LastName + Resources2.StringTable.GetString(11838) + this.record.FirstName)
                                     .Replace(Resources2.StringTable.GetString(11838), "")
                                     .Replace(Resources2.StringTable.GetString(16002), "");

      this.record.Order = ((string)this.orderIDTextBox.Text).Trim();

      // Saved to the static flag so the next dialog opens with the same checkbox state.
      bool autoLoadChecked = this.automationControl.chkAutoLoadRecordAfterDownload.IsChecked.Value;

      AutoLoadLastStatus = autoLoadChecked;

      this.DialogResult = true;
    }

    private void OnGenderRadioButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
      // Identifies the clicked button by its XAML name. Any name other than radioMale or
      // radioFemale maps to Undefined.
      string gender = (string)((sender as RadioButton).Name);

      if (gender.Equals((string)("radioMale")))
      {
        this.record.Gender = Genders.Male;
      }
      else
        if (gender.Equals((string)("radioFemale")))
        {
          this.record.Gender = Genders.Female;
        }
        else
        {
          this.record.Gender = Genders.Undefined;
        }

    }
  }
}
