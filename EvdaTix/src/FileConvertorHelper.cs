/*
 * Runs an external converter program to turn a source file into a destination file. It reports
 * whether a new output file appeared and how long the attempt took. convertFileTo gets the
 * program's arguments from getCommandLine, starts the program hidden and waits up to the timeout.
 * It then judges success by the exit code and by the destination file's write time. Calls on the
 * same instance take turns on a lock, and any exception is logged and gives false.
 */
using System;
using System.Diagnostics;
using System.IO;
using EvdaTix;
using EMSC = EvdaTix.EMSC_Common;


namespace EvdaTix
{
    public class FileConvertorHelper
    {
        #region Enum
        public enum fileType
        {
            PDF = 0,
            PNG = 1,
        }
        #endregion

        #region Attribute
        private Object filelock = new Object();
        private Stopwatch stopWatch;
        #endregion

        #region Public Function
        /// <summary>
        /// processTimeout is in milliseconds, as WaitForExit takes it. processTime is set in the
        /// finally block, so it is filled on every return path, including after an exception.
        /// </summary>
        public bool convertFileTo(FileConvertorHelper.fileType fType, string convertorExePath, string sourceFilePath, string destinationFilePath, int processTimeout, out TimeSpan processTime)
        {

            try
            {
                stopWatch = new Stopwatch();
                stopWatch.Start();
                //
                // Acquire a lock
                //
                lock (filelock)
                {
                    DateTime timeCreated;
                    var process = new Process();
                    process.StartInfo.FileName = convertorExePath;
                    process.StartInfo.Arguments = getCommandLine(fType, sourceFilePath, destinationFilePath);
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;

                    timeCreated = DateTime.Now;
                    process.Start();
                    process.BeginOutputReadLine();
                    // If the converter is still running when the timeout ends, reading ExitCode
                    // throws, and the catch below returns false.
                    process.WaitForExit(processTimeout);

                    if (process.ExitCode != 0)
                    {
                        return false;
                    }
                    if (File.Exists(destinationFilePath))
                    {
                        var fileInfo = new FileInfo(destinationFilePath);
                        // A file left over from an earlier run still counts as failure. For
                        // example, a file written at 10:00 is older than a timeCreated of 10:05,
                        // so the call returns false.
                        if (fileInfo.LastWriteTime < timeCreated)
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    WindowsLogHelper.WriteToWindowsLog(ex);
                }
                catch { }
                return false;
            }
            finally
            {
                //
                // Stop the timer
                //
                processTime = stopWatch.Elapsed;
                stopWatch.Stop();
            }

        }
        /// <summary>
        /// Puts the source path in as {0} and the destination path as {1} of the converter's format
        /// string. Any other type, PNG included, returns null, and a formatting exception is
        /// swallowed and also returns null.
        /// </summary>
        private string getCommandLine(fileType fType, string sourceFilePath, string destinationFilePath)
        {
            string Result = null;
            try
            {
                switch (fType)
                {
                    case fileType.PDF:
                        Result = String.Format(EMSC.ConvertorCommandLine.PDF, sourceFilePath, destinationFilePath);
                        break;
                    case fileType.PNG:
                        break;
                }
            }
            catch { }
            return Result;
        }


        #endregion
    }
}
