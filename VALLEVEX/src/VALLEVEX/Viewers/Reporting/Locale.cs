using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers.Reporting
{
    /// <summary>
    /// Texts of the printed report that the localization dictionary holds.
    /// </summary>
    internal static class Locale
    {
        /// <summary>The mark printed across the pages of a demo report.</summary>
        internal static string NoPrint
        {
            get { return (string)LocalizationHelper.GetLocalizedValue("string-ed8be431-f221-4b30-971b-05828c5eb26a", "string-01e1db70-a127-4a80-9e04-8316e9fac910"); }
        }
    }
}
