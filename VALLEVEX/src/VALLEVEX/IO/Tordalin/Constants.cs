using System.IO;

namespace VALLEVEX.IO.Tordalin
{
    /// <summary>
    /// Values of the Tordalin record and recorder files, and the keys of the messages about a
    /// damaged record.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The decryption key of encrypted records and the mark that opens the order number in
        /// the patient fields. Stand-in values: records from a real recorder need the recorder
        /// maker's key and mark.
        /// </summary>
        internal const string Key = "0123456789ABCDEF";
        internal const string TordalinOrder = "#";

        /// <summary>
        /// A backup copy goes straight into the chosen folder.
        /// </summary>
        internal static readonly string BackupFolder = Path.DirectorySeparatorChar.ToString();

        internal const string FileFileNotFound = "FileFileNotFound";
        internal const string FileBackupCorrupted = "FileBackupCorrupted";
        internal const string FileBackupWouldDestroy = "FileBackupWouldDestroy";
        internal const string FileFormatErrorTitle = "FileFormatErrorTitle";
        internal static readonly string CloseForTrialVersion = System.Environment.NewLine;
        internal const string Question = "?";
        internal const string Error = "Error";
    }
}
