/*
 * Adds per-field validation to Patient through IDataErrorInfo, so a binding that asks about a
 * property gets a resource message or null. Error always returns null, so there is no object-level
 * error.
 */
namespace VALLEVEX.Data.Report
{
    using System;
    using System.ComponentModel;

    public class PreparePatient : Patient, IDataErrorInfo
    {
        public string Error
        {
            get { return null; }

        }

        /// <summary>
        /// True when the text contains none of the characters that the platform disallows in file
        /// names.
        /// </summary>
        private bool ValidateFileName(string testName)
        {
            if (testName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) == -1)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Only FirstName, LastName, ID and MRN get the file-name character check; the other
        /// properties are checked as below.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                if (columnName == "FirstName")
                {
                    if (!ValidateFileName(this.FirstName))
                        result = Properties.Resources.VALIDATE_FIRSTNAME;
                }

                if (columnName == "ID")
                {
                    if (!ValidateFileName(this.ID))
                        result = Properties.Resources.VALIDATE_ID;
                }

                // Rejects any time on today's date, for example today at noon; the default
                // 1800-01-01 passes.
                if (columnName == "DOB")
                {
                    if (this.DOB >= DateTime.Today && this.DOB < DateTime.Today.AddDays(1))
                        result = Properties.Resources.VALIDATE_DOB;
                }

                if (columnName == "LastName")
                {
                    if (!ValidateFileName(this.LastName))
                        result = Properties.Resources.VALIDATE_LASTNAME;
                }

                if (columnName == "MRN")
                {
                    if (!ValidateFileName(this.MRN))
                        result = Properties.Resources.VALIDATE_MRN;
                }

                if (columnName == "Gender")
                {
                    if (this.Gender == Data.Genders.Undefined)
                        result = Properties.Resources.VALIDATE_GENDER;
                }
                
                // Null means the field is valid, and so does any column name not listed above.
                return result;
            }
        }
    }
}
