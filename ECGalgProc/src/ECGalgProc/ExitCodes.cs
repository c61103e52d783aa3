/*
 * Defines integer exit codes, 0 meaning success and 100 meaning nothing succeeded.
 */
namespace ECGalgProc
{
    public static class ExitCodes
    {
        public const int Success = 0;
        public const int PartialSuccess = 1;
        public const int UnrecognizedCommand = 2;
        public const int NothingSucceeded = 100;
    }
}
