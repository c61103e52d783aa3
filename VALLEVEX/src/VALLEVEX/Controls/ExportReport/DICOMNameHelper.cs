/*************************************************
 * this class helps to generate  a name
 * which has to be Dicom compatable
*/

using VALLEVEX.Data;
using VALLEVEX.Data.Static;
using System;
using System.Linq;
using System.Text;

namespace VALLEVEX.Controls.ExportReport
{
    public class DICOMNameHelper

    {
        /// <summary>
        /// Starts true on every GetDICOMCompatableName call. EraseIllegalSymbolPatterns sets it
        /// false when any name part contains an entry of Constants.IllegalSymbols, and it is
        /// returned as the second value of LegalNameHandling.
        /// </summary>
        bool _isNameCorrected = false;
        /// <summary>
        /// Builds the export file name from the current patient and study. Every part except the
        /// test type comes back already ending in the separator, so parts join with no extra code.
        /// The trailing separator is trimmed once at the end, and the extension is added after
        /// trimming.
        /// </summary>
        public LegalNameHandling GetDICOMCompatableName()
        {
            _isNameCorrected = true;
            string _filename = string.Empty;
            StringBuilder _bName = (new StringBuilder());

            // When true, only the selected parts are used, still in this fixed order. When false,
            // all eight parts are appended.
            if (ProgramData.CurrentSetup.SetExportFileNameBy)
            {
                if (ProgramData.CurrentSetup.IsOrderIDSelected)
                {
                    _bName.Append(GetResortNo());
                }

                if (ProgramData.CurrentSetup.IsPatientIDSelected)
                {
                    _bName.Append(GetPatientID());
                }           

                if (ProgramData.CurrentSetup.IsLastNameSelected)
                {
                    _bName.Append(GetLastName());
                }                 

                if (ProgramData.CurrentSetup.IsFirstNameSelected)
                {
                    _bName.Append(GetFirstName());

                }
                if (ProgramData.CurrentSetup.IsBirthDaySelected)
                {
                    _bName.Append(GetDOB());

                }
                if (ProgramData.CurrentSetup.IsDayOfTestSelected)
                {
                    _bName.Append(GetRecordStart());

                }
                if (ProgramData.CurrentSetup.IsTimeOfTestSelected)
                {
                    _bName.Append(GetStudyStartTime());
                }

                // The test type text is appended as is: no separator, no substitution and no
                // illegal-symbol check, unlike the other parts.
                if (ProgramData.CurrentSetup.IsTestTypeSelected)
                {
                    _bName.Append(GetTestType());
                }
            }
            else
            {
                _bName.Append(GetResortNo());
                _bName.Append(GetPatientID());
                _bName.Append(GetLastName());
                _bName.Append(GetFirstName());
                _bName.Append(GetDOB());
                _bName.Append(GetRecordStart());
                _bName.Append(GetStudyStartTime());
                _bName.Append(GetTestType());
            }
            _filename = RemoveEmptySymbols( _bName.ToString());

            return new LegalNameHandling(string.Format("{0}{1}", _filename, GetFileExtension()), _isNameCorrected);
        }

        //remove last empty space
        private string RemoveEmptySymbols(string name)
        {
            // Drops one final character when the name ends with the separator. For example, with a
            // separator of '_', 'P1_Doe_' becomes 'P1_Doe'. A name ending with the test type text
            // is left unchanged.
            if (name.EndsWith(GetSymbolSeparator()))
            {
                name = name.Remove(name.Length - 1);
            }
            return name;
        }

        private string GetResortNo()
        {

            // A null order number gives an empty StringBuilder. GetSVSNameString turns that into a
            // lone separator, so the part's slot stays in the name.
            StringBuilder _orderIDSB = new StringBuilder(ReportData.CurrentStudy.OrderNumber);
            return GetSVSNameString(_orderIDSB);
        }

        private string GetPatientID()
        {
            StringBuilder _patientIDSB = new StringBuilder(ReportData.CurrentPatient.ID);
            return GetSVSNameString(_patientIDSB);
        }

        private string GetLastName()
        {

            StringBuilder _patientLastNameSB = new StringBuilder(ReportData.CurrentPatient.LastName);
            return GetSVSNameString(_patientLastNameSB);
        }

        private string GetFirstName()
        {            

            StringBuilder _patientFirstNameSB = new StringBuilder(ReportData.CurrentPatient.FirstName);

            return GetSVSNameString(_patientFirstNameSB);
        }

        private string GetDOB()
        {            
            StringBuilder _patientDobSB = new StringBuilder(ReportData.CurrentPatient.DOB.ToString("yyyy-MM-dd"));
            return GetSVSNameString(_patientDobSB);
        }

        private string GetRecordStart()
        {
            // This part carries both the date and the time, so choosing GetStudyStartTime as well
            // repeats the HH-mm time.
            StringBuilder _studyStartTimeSB = new StringBuilder(ReportData.CurrentStudy.RecordStart.ToString("dd-MM-yyyy HH-mm"));
            return GetSVSNameString(_studyStartTimeSB);
        }


        private string GetStudyStartTime()
        {
            StringBuilder _studyStartTimeSB = new StringBuilder(ReportData.CurrentStudy.RecordStart.ToString("HH-mm"));
            return GetSVSNameString(_studyStartTimeSB);
        }


        private string GetTestType()
        {
            return  Localization.Resources.Controls.View.Service.ExportReport.DICOMNameHelper_TestType;
        }       

        /// <summary>
        /// Normalizes one name part. An empty part becomes just the separator. Otherwise the text
        /// is checked for illegal symbols, which only sets the flag. The substituted text then
        /// replaces the builder's whole content, and the separator is appended.
        /// </summary>
        private string GetSVSNameString(StringBuilder inString)
        {
            if (inString.Length == 0)
            {
                inString = inString.Append(GetSymbolSeparator());
            }
            else
            {
                EraseIllegalSymbolPatterns(inString.ToString());
                inString.Replace(inString.ToString(), SubstituteSymbols(inString.ToString()));
                inString.Append(GetSymbolSeparator());
            }

            return inString.ToString();
        }

        /// <summary>
        /// Leaves the text unchanged. It only clears _isNameCorrected when some pattern is found,
        /// and the flag stays false for the rest of the call.
        /// </summary>
        private void EraseIllegalSymbolPatterns(string inString)
        {
            //foreach illegalpatter
            foreach (string illegalpattern in Constants.IllegalSymbols.Where(x => inString.Contains(x)))
            {
                _isNameCorrected = false;
            }
        }

        /// <summary>
        /// Applies each pair in list order to the previous pair's output, so a later pair can
        /// rewrite symbols an earlier pair produced.
        /// </summary>
        private string SubstituteSymbols(string inString)
        {
            string result = inString;

            foreach (SubstituteSymbol illegalSymbolPattern in VALLEVEX.Data.Constants.SymbolsToSubstitute)
            {
                if (result.Contains(illegalSymbolPattern.SymbolFrom))
                {
                    result = result.Replace(illegalSymbolPattern.SymbolFrom, illegalSymbolPattern.SymbolTo);
                }
            }
            return result;
        }

        private string GetSymbolSeparator()
        {
            return Constants.ExportFileNamePartsSeparator;
        }

        private string GetFileExtension()
        {
            return Constants.ExportFileExtension;
        }
    }
}
