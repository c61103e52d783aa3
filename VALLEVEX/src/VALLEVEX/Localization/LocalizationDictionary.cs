namespace VALLEVEX.Localization
{
    /// <summary>
    /// Names the records list works with: the pattern of the study files and the keys of the
    /// study properties stored in them (the property names of Study).
    /// </summary>
    public class LocalizationDictionary
    {
        private static readonly LocalizationDictionary instance = new LocalizationDictionary();

        public static LocalizationDictionary Instance
        {
            get { return instance; }
        }

        public string PatientsRecordSearchFilter
        {
            get { return "*.hl4"; }
        }

        public string StudyqStatusPropertiesKey
        {
            get { return "Status"; }
        }

        public string StudyIDPropertyKey
        {
            get { return "ID"; }
        }
    }
}
