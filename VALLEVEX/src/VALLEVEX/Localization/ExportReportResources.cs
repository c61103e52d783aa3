using VALLEVEX.Data.Tools;

namespace VALLEVEX.Localization.Resources.Controls.View.Service
{
    /// <summary>
    /// Localized texts of the report export.
    /// </summary>
    public static class ExportReport
    {
        /// <summary>
        /// The test type written into an exported report's file name.
        /// </summary>
        public static string DICOMNameHelper_TestType
        {
            get { return LocalizationHelper.GetLocalizedValue("DICOMNameHelper_TestType", "HOLTER"); }
        }
    }
}
