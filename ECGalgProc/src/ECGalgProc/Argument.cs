/*
 * Defines the two switch strings, -oa and -of, as shared constants.
 */
namespace ECGalgProc
{
    public static class Argument
    {
        public const string OffilineAnalyse = "-oa";
        public const string OfflineFilter = "-of";
    }
}
