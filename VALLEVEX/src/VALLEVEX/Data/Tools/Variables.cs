namespace VALLEVEX.Data.Tools
{
    /// <summary>
    /// Names the EMS database link (EMSHelper) reads the uploader settings and the patient with.
    /// </summary>
    public static class Variables
    {
        /// <summary>
        /// The section of the EMS settings file that holds the uploader settings.
        /// </summary>
        public const string SETTING_OBJECT = EvdaTix.FromXmlFile.UPLOADER_SETTINGS_SECTION;

        /// <summary>
        /// The patients table the test's patient is selected from.
        /// </summary>
        public const string PATIENT_TABLE = "Patient";

        /// <summary>
        /// The kind the selected patient rows are read as: EvdaTix.Patient fills its fields only
        /// for rows of the "RegularPatient" kind.
        /// </summary>
        public const string TEMP_PATH = "RegularPatient";
    }
}
