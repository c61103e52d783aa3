using VALLEVEX.Data.Tools;

namespace VALLEVEX.Resources
{
    /// <summary>
    /// Texts of the main window's file dialogs, in the language chosen.
    /// </summary>
    internal static class GlobalResources
    {
        internal static string LOCALIZE_ECG_FILES_FILTER
        {
            get { return LocalizationHelper.GetLocalizedValue("LOCALIZE_ECG_FILES_FILTER", "ECG files"); }
        }

        internal static string LOCALIZE_ALL_FILES_FILTER
        {
            get { return LocalizationHelper.GetLocalizedValue("LOCALIZE_ALL_FILES_FILTER", "All files"); }
        }
    }
}
