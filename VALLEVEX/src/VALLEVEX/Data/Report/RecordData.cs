/*
 * Holds one record's file names, identity, names, gender, dates and length as bindable properties;
 * each setter stores a changed value and raises PropertyChanged through a weak-event helper. DOB
 * and BindingDOB share the birth date: BindingDOB reports it only while it lies within the last
 * 120 years, and clearing BindingDOB keeps the stored date. The string indexer checks ID,
 * FirstName and LastName for characters not allowed in file names and returns a localized message,
 * or an empty string when the value passes or the column is not checked.
 */
using System;
using System.IO;
using System.Linq;
using SmartWeakEvent;
using System.ComponentModel;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Data.Report
{
    [Serializable]
    public class RecordData : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _TargetFileName;
        public string TargetFileName
        {
            get { return _TargetFileName; }
            set
            {
                // The equality check means that assigning the current value raises no
                // notification; every setter in this class follows the same pattern.
                if (value != _TargetFileName)
                {
                    _TargetFileName = value;
                    NotifyPropertyChanged("TargetFileName");
                }
            }
        }

        private string _SourceFileName;
        public string SourceFileName
        {
            get { return _SourceFileName; }
            set
            {
                if (value != _SourceFileName)
                {
                    _SourceFileName = value;
                    NotifyPropertyChanged("SourceFileName");
                }
            }
        }

        private DateTime _RecordDate;
        public DateTime RecordDate 
        {
            get { return _RecordDate; }
            set
            {
                if (value != _RecordDate)
                {
                    _RecordDate = value;
                    NotifyPropertyChanged("RecordDate");
                }
            }
        }
        private string _ID;
        public string ID { 
            get { return _ID; }
            set
            {
                if (value != _ID)
                {
                    _ID = value;
                    NotifyPropertyChanged("ID");
                }
            }
        }

        private string _FirstName;
        public string FirstName { 
            get { return _FirstName; }
            set
            {
                if (value != _FirstName)
                {
                    _FirstName = value;
                    NotifyPropertyChanged("FirstName");
                }
            }
        }
        private string _LastName;
        public string LastName { 
            get { return _LastName; }
            set
            {
                if (value != _LastName)
                {
                    _LastName = value;
                    NotifyPropertyChanged("LastName");
                }
            }
        }
        private Genders _Gender;
        public Genders Gender
        {
            get { return _Gender; }
            set
            {
                if (value != _Gender)
                {
                    _Gender = value;
                    NotifyPropertyChanged("Gender");
                }
            }
        }
        private Genders _optGender;
        public Genders optGender
        {
            get { return _optGender; }
            set
            {
                if (value != _optGender)
                {
                    _optGender = value;
                    NotifyPropertyChanged("optGender");
                }
            }
        }
        /// <summary>
        /// Stored as a plain Int64; nothing in this class converts it to a TimeSpan or checks its
        /// range.
        /// </summary>
        private Int64 _RecordLengthTicks;
        public Int64 RecordLengthTicks
        {
            get { return _RecordLengthTicks; }
            set
            {
                if (value != _RecordLengthTicks)
                {
                    _RecordLengthTicks = value;
                    NotifyPropertyChanged("RecordLengthTicks");
                }
            }
        }
        private DateTime _DOB;
        public DateTime DOB
        {
            get
            {
                // A non-null BindingDOB overrides the stored date; a direct assignment to DOB
                // keeps it in step with _DOB.
                if (_BindingDOB != null)
                    return (DateTime)_BindingDOB;

                // When _BindingDOB is null, the raw stored date is returned even if it is default
                // or out of range.
                return _DOB;
            }
            set
            {
                if (value != _DOB)
                {
                    _DOB = value;
                    _BindingDOB = value;
                    NotifyPropertyChanged("DOB");
                }
            }
        }

        private DateTime? _BindingDOB;
        public DateTime? BindingDOB
        {
            get
            {
                // Reads _DOB rather than _BindingDOB, with both bounds exclusive and measured
                // against the current time on each read: an unset DateTime or a date 130 years
                // back gives null, while one 30 years back is returned.
                if (_DOB > DateTime.Now.AddYears(-120) && _DOB < DateTime.Now)
                    return _DOB;

                return null;
            }
            set
            {
                if (value != _BindingDOB)
                {
                    _BindingDOB = value;
                    // A null value clears the override but keeps the last stored date, so DOB then
                    // falls back to _DOB.
                    _DOB = value ?? _DOB;
                    // Announced under the name DOB, the property whose getter reflects this
                    // override.
                    NotifyPropertyChanged("DOB");
                }
            }
        }

        private string _order;
        public string Order
        {
            get { return _order; }
            set
            {
                if (value != _order)
                {
                    _order = value;
                    NotifyPropertyChanged("Order");
                }
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The weak-event helper keeps the subscribed handlers, and the add and remove accessors
        /// below route to it.
        /// </summary>
        private readonly FastSmartWeakEvent<PropertyChangedEventHandler> _PropertyChanged = new FastSmartWeakEvent<PropertyChangedEventHandler>();
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged.Add(value); }
            remove { _PropertyChanged.Remove(value); }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            // Passes this record as the sender; the setters call it only after their backing field
            // has changed.
            _PropertyChanged.Raise(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged Members

        #region IDataErrorInfo Members

        public string Error
        {
            // Always empty, so errors are reported only per property through the indexer.
            get { return string.Empty; }
        }

        private bool IsLegalName(string str)
        {
            // A null string, like an empty one, contains no invalid characters.
            return str == null || str.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
        }

        private bool IsLegalNameIncludeSlash(string str)
        {
            // Same test as IsLegalName except that '/' is allowed, so a name such as "A/B" passes
            // here but fails IsLegalName, while the remaining invalid file-name characters still
            // fail.
            char[] invalids =
                Path.GetInvalidFileNameChars()
                    .Where(p => !p.Equals('/'))
                    .ToArray();

            return str == null || str.IndexOfAny(invalids) == -1;
        }

        public string this[string columnName]
        {
            get
            {
                string message = string.Empty;
                // Only the column being asked about is checked; for any other column name the
                // message stays empty, which means valid.
                if (columnName == "ID" && !IsLegalName(ID))
                    message = LocalizationHelper.GetLocalizedValue("PathInvalid_Title", "NH301RResourcesAssembly");
                // Unlike ID, which uses the stricter test, the two name columns accept '/'.
                if (columnName == "LastName" && !IsLegalNameIncludeSlash(LastName))
                    message = LocalizationHelper.GetLocalizedValue("LastNameInvalid_Title", "NH301RResourcesAssembly");
                if (columnName == "FirstName" && !IsLegalNameIncludeSlash(FirstName))
                    message = LocalizationHelper.GetLocalizedValue("FirstNameInvalid_Title", "NH301RResourcesAssembly");

                // An empty string tells the binding that the value is valid.
                return message;
            }
        }
        #endregion IDataErrorInfo Members
    }
}
