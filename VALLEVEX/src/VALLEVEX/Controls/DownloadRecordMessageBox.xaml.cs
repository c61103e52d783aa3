/*
 * A dialog that compares the patient details held in a RecordData with those read by a DataReader
 * and lets the user keep either set. IsAppropriateRecords and IsAppropriateNRRecords both go
 * through CompareStringExceptNull, which treats a blank value on either side as a match. Both
 * buttons close the dialog with DialogResult true, but only the recorder button first copies the
 * reader's fields into the record.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Data.Report;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using VALLEVEX.IO;
using System.Xml.Serialization;
using System.Windows.Media.Effects;
using VALLEVEX.Data;
using System.Windows.Threading;
using System.ComponentModel.Design;
using System.IO.Ports;


namespace VALLEVEX.Controls
{  
    /// <summary>
    /// Interaction logic for DownloadRecordMessageBox.xaml
    /// </summary>
    public partial class DownloadRecordMessageBox : ShaderWindow
    {  
        /// <summary>
        /// Record that the recorder choice overwrites in place.
        /// </summary>
        private RecordData RecordData;
        private DataReader dataReader;

        public bool IsAppropriateRecords()
        {
            // The ID, first name and last name must all match, so a single differing non-blank
            // field gives false.
            return CompareStringExceptNull(RecordData.ID, dataReader.ID)
                && CompareStringExceptNull(RecordData.FirstName, dataReader.FirstName)
                && CompareStringExceptNull(RecordData.LastName, dataReader.LastName);
        }

        public bool IsAppropriateNRRecords()
        {
            bool isAppropriateName = false;
            bool isNameEqual = false;

            // The ID is not checked here, and a name where both sides are null counts as a match.
            if (RecordData.FirstName != null || dataReader.FirstName != null)
            {
                isAppropriateName = CompareStringExceptNull(RecordData.FirstName, dataReader.FirstName);
            }
            else
            {
                isAppropriateName = true;
            }

            if(RecordData.LastName != null || dataReader.LastName != null)
            {
                isNameEqual = CompareStringExceptNull(RecordData.LastName, dataReader.LastName);
            }
            else
            {
                isNameEqual = true;
            }
            
            // The result is true only when both the first-name and last-name checks pass.
            if (isAppropriateName)
            {
                return isNameEqual;
            }
            return false;
        }

        /// <summary>
        /// Both values are trimmed, a null or empty side matches anything, and otherwise the
        /// comparison ignores case. For example, "Ann " against "ann" gives true, and "Ann" against
        /// null gives true.
        /// </summary>
        private bool CompareStringExceptNull(string strA, string strB)
        {
            if (strA != null)
            {
                strA = strA.Trim();
            }

            if (strB != null)
            {
                strB = strB.Trim();
            }

            if (String.IsNullOrEmpty(strA))
            {
                return true;
            }

            if (String.IsNullOrEmpty(strB))
            {
                return true;
            }

            return strA.Equals(strB, StringComparison.InvariantCultureIgnoreCase);
        }

        private void BtnOrder_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching RecordData, so the order's details stay as they were.
            DialogResult = true;
        }

        private void btnRecorder_Click(object sender, RoutedEventArgs e)
        {
            // set properties to be recorded
            RecordData.ID = dataReader.ID;
            RecordData.FirstName = dataReader.FirstName;
            RecordData.LastName = dataReader.LastName;
            RecordData.Gender = dataReader.Gender;
            RecordData.DOB = dataReader.DOB;
            // The reader's date of birth fills both DOB and BindingDOB.
            RecordData.BindingDOB = dataReader.DOB;
            // The record date comes from the reader's BaseDateTime.
            RecordData.RecordDate = dataReader.BaseDateTime;

            DialogResult = true;
        }

        public DownloadRecordMessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks whether the order's patient details or the recorder's are kept; the choice is
        /// written into recordData.
        /// </summary>
        public DownloadRecordMessageBox(ref RecordData recordData, DataReader dataReader)
            : this()
        {
            // The comparison methods dereference these fields, so a dialog built with the
            // parameterless constructor throws NullReferenceException if it calls them.
            this.RecordData = recordData;
            this.dataReader = dataReader;
        }
    }
}
