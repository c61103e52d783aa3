namespace VALLEVEX.Data.Report
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Every field is a dependency property, so changes reach bindings and are re-raised through
    /// PropertyChanged below, keyed by the registered property name.
    /// </summary>
    [Serializable]
    public class Patient : DependencyObject
    {
        // Using a DependencyProperty as the backing store for ID.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IDProperty =
            DependencyProperty.Register("ID", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty));
        public string ID
        {
            get { return (string)GetValue(IDProperty); }
            set { SetValue(IDProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MRN.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MRNProperty =
            DependencyProperty.Register("MRN", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty));
        public string MRN
        {
            get { return (string)GetValue(MRNProperty); }
            set { SetValue(MRNProperty, value); }
        }

        // Using a DependencyProperty as the backing store for FirstName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FirstNameProperty =
            DependencyProperty.Register("FirstName", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty, OnFirstNamePropertyChanged));
        /// <summary>
        /// The attribute is metadata only; the value actually in effect is the registered default,
        /// string.Empty.
        /// </summary>
        [DefaultValue("ggg")]
        public string FirstName
        {
            get { return (string)GetValue(FirstNameProperty); }
            set { SetValue(FirstNameProperty, value); }
        }
        /// <summary>
        /// FullName is rebuilt whenever either name part changes, so it always reflects the latest
        /// FirstName and LastName.
        /// </summary>
        private static void OnFirstNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (Patient)d;
            target.SetFullName();
        }

        // Using a DependencyProperty as the backing store for LastName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LastNameProperty =
            DependencyProperty.Register("LastName", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty, OnLastNamePropertyChanged));
        public string LastName
        {
            get { return (string)GetValue(LastNameProperty); }
            set { SetValue(LastNameProperty, value); }
        }
        private static void OnLastNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (Patient)d;
            target.SetFullName();
        }

        // Using a DependencyProperty as the backing store for FullName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FullNameProperty =
            DependencyProperty.Register("FullName", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty));
        public string FullName
        {
            get { return (string)GetValue(FullNameProperty); }
            set { SetValue(FullNameProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Address.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty));
        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Gender.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GenderProperty =
            DependencyProperty.Register("Gender", typeof(Genders), typeof(Patient), new UIPropertyMetadata(Genders.Undefined, OnGenderPropertyChanged));
        public Genders Gender
        {
            get { return (Genders)GetValue(GenderProperty); }
            set { SetValue(GenderProperty, value); }
        }
        private static void OnGenderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        // Using a DependencyProperty as the backing store for DOB.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DOBProperty =
            DependencyProperty.Register("DOB", typeof(DateTime), typeof(Patient), new UIPropertyMetadata(new DateTime(1800, 1, 1), OnDOBPropertyChanged, CoerceDOBProperty));
        public DateTime DOB
        {
            get { return (DateTime)GetValue(DOBProperty); }
            set { SetValue(DOBProperty, value); }
        }
        /// <summary>
        /// Age is recomputed on every DOB change, so it is never set on its own from here.
        /// DOBString is the displayed form of the date.
        /// </summary>
        private static void OnDOBPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (Patient)d;
            target.Age = target.CalculateAge((DateTime)e.NewValue);

            // A date in January 1800 shows as an empty string, so the default date never appears
            // as text. Any other date uses the short date format of the current culture.
            var initialDate = new DateTime(1800, 1, 1);

            var date1 = target.DOB;
            if (date1.Year == initialDate.Year)
            {
                if (date1.Month != initialDate.Day)
                {
                    target.DOBString = target.DOB.ToShortDateString();
                }
                else
                {
                    target.DOBString = string.Empty;
                }
            }
            else
            {
                target.DOBString = target.DOB.ToShortDateString();
            }
        }

        /// <summary>
        /// Earlier dates are raised to 1800-01-01 before storage, so DOB is never below the
        /// sentinel and never shows as a real date older than it.
        /// </summary>
        private static object CoerceDOBProperty(DependencyObject d, object value)
        {
            var minDate = new DateTime(1800, 1, 1);
            if((DateTime)value < minDate)
            {
                return minDate;
            }
            return value;
        }

        // Using a DependencyProperty as the backing store for DOBString.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DOBStringProperty =
            DependencyProperty.Register("DOBString", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty, OnDOBStringPropertyChanged));
        public string DOBString
        {
            get { return (string)GetValue(DOBStringProperty); }
            set { SetValue(DOBStringProperty, value); }
        }
        private static void OnDOBStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        // Using a DependencyProperty as the backing store for Age.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AgeProperty =
            DependencyProperty.Register("Age", typeof(int), typeof(Patient), new UIPropertyMetadata(0));
        public int Age
        {
            get { return (int)GetValue(AgeProperty); }
            set { SetValue(AgeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Weight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty WeightProperty =
            DependencyProperty.Register("Weight", typeof(int), typeof(Patient), new UIPropertyMetadata(0));
        public int Weight
        {
            get { return (int)GetValue(WeightProperty); }
            set
            {
                // Clamps to 0..400 before storing, e.g. -5 becomes 0 and 450 becomes 400. The
                // clamp applies only when this setter is used.
                var coercedValue = Math.Min(Math.Max(value, 0), 400);
                SetValue(WeightProperty, coercedValue);
            }
        }

        // Using a DependencyProperty as the backing store for Height.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(int), typeof(Patient), new UIPropertyMetadata(0));
        public int Height
        {
            get { return (int)GetValue(HeightProperty); }
            set
            {
                // Clamps to 0..300, e.g. 320 becomes 300.
                var coercedValue = Math.Min(Math.Max(value, 0), 300);
                SetValue(HeightProperty, coercedValue);
            }
        }

        // Using a DependencyProperty as the backing store for Medications.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MedicationsProperty =
            DependencyProperty.Register("Medications", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty, OnMedicationsPropertyChanged));
        public string Medications
        {
            get { return (string)GetValue(MedicationsProperty); }
            set { SetValue(MedicationsProperty, value); }
        }
        private static void OnMedicationsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        // Using a DependencyProperty as the backing store for ReferringDepartment.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ReferringDepartmentProperty =
            DependencyProperty.Register("ReferringDepartment", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty));
        public string ReferringDepartment
        {
            get { return (string)GetValue(ReferringDepartmentProperty); }
            set { SetValue(ReferringDepartmentProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ReferringPhysician.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ReferringPhysicianProperty =
            DependencyProperty.Register("ReferringPhysician", typeof(string), typeof(Patient), new UIPropertyMetadata(string.Empty));
        public string ReferringPhysician
        {
            get { return (string)GetValue(ReferringPhysicianProperty); }
            set { SetValue(ReferringPhysicianProperty, value); }
        }

        /// <summary>
        /// Returns whole years, reduced by one while this year's birthday is still ahead. Never
        /// returns less than 0.
        /// </summary>
        private int CalculateAge(DateTime birthDate)
        {
            var today = DateTime.Today;
            var result = today.Year - birthDate.Year;

            // A birth date in January 1800 yields 0, so an unset DOB shows no age.
            var launchDate = new DateTime(1800, 1, 1);
            if (birthDate.Year == launchDate.Year && birthDate.Month == launchDate.Month)
            {
                if (birthDate.Month == launchDate.Day)
                {
                    return 0;
                }
            }

            // Example: with a year difference of 40, a birth month of 9 and a current month of 3,
            // the birthday has not come yet, so the age is 39.
            if (today.Month < birthDate.Month)
            {
                result--;
            }
            else if (today.Month == birthDate.Month)
            {
                if (today.Day < birthDate.Day)
                {
                    result--;
                }
            }

            // Future birth dates give a negative difference, which is reported as 0.
            return (result > 0) ? result : 0;
        }

        private void SetFullName()
        {
            // Format is "Last,First" with no space. With both names empty, the result is just ",".
            FullName = LastName + "," + FirstName;
        }

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Handlers are held weakly, so a subscribed view does not stay alive because of this
        /// patient.
        /// </summary>
        private SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler> _PropertyChanged = new SmartWeakEvent.FastSmartWeakEvent<PropertyChangedEventHandler>();
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._PropertyChanged.Add(value); }
            remove { this._PropertyChanged.Remove(value); }
        }
        #endregion
        /// <summary>
        /// The base call comes first so the new value is already stored when handlers read it.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // This fires for every dependency property change, including derived ones such as Age,
            // DOBString and FullName.
            this._PropertyChanged.Raise(this, new PropertyChangedEventArgs(e.Property.Name));
        }
    }
}
