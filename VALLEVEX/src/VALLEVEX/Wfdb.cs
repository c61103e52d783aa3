namespace VALLEVEX
{
    /// <summary>
    /// WFDB records: a header file describing the signals beside the signal files.
    /// </summary>
    internal static class Wfdb
    {
        /// <summary>The extension of the header file.</summary>
        internal const string BaseExtention = "hea";
    }
}
