using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Linq;
using System.Text;

namespace EvdaTix
{
    /// <summary>
    /// Contains file helper functions
    /// </summary>
    public static class FileHelper
    {
        // declare function to convert a long file name to short name
        /// <summary>
        /// GetShortPathName
        /// </summary>
        /// <param name="path"></param>
        /// <param name="shortPath"></param>
        /// <param name="shortPathLength"></param>
        /// <returns></returns>
        // ReSharper disable InconsistentNaming
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName(
            [MarshalAs(UnmanagedType.LPTStr)]
            string path,
            [MarshalAs(UnmanagedType.LPTStr)]
            StringBuilder shortPath,
            int shortPathLength
        );
        // ReSharper restore InconsistentNaming

        private static string GetShortPath(string path)
        {
            // The buffer holds 255 characters and the returned length is not checked, so a short
            // path that does not fit leaves the builder empty and the caller gets an empty string.
            StringBuilder shortPath = new StringBuilder(255);
            GetShortPathName(path, shortPath, 255);
            return shortPath.ToString();
        }

        /// <summary>
        /// The name of the temporary directory where EMS software will store all its temporary files
        /// This field must be set before any members of this class are used.
        /// </summary>
        public static string TemporaryFolderName = "";

        /// <summary>
        /// Generates a name for file in the temporary files directory of the current user.
        /// The name should be unique for this user, and should not exist at the time of the call to this method.
        /// </summary>
        /// <returns>The full path name of a file within the current user's temporary directory.</returns>
        public static string GetTempFullFileName()
        {
            // The name is the current tick count plus the executable's file name, for example
            // "638400000000000000_App.exe"; two calls within the same tick return the same name.
            string tempFileName = DateTime.Now.Ticks.ToString() + "_" + Path.GetFileName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            // Nothing is created on disk here; the folder must already exist for the returned path
            // to be usable.
            return Path.Combine(GetTempFolderName(), tempFileName);
        }

        /// <summary>
        /// Generates the full path name of the temporary folder for this user.
        /// </summary>
        /// <returns>The full path name of a folder within the current user's temporary directory.</returns>
        public static string GetTempFolderName()
        {
            // possible bug in .net framework: the program is crashing when path names have spaces or large names! Use short name.
            return Path.Combine(GetShortPath(Path.GetTempPath()), TemporaryFolderName);
        }

        /// <summary>
        /// GetFilesRecursive
        /// </summary>
        /// <param name="b"></param>
        /// <param name="searchFilePattern"></param>
        /// <returns></returns>
        public static List<string> GetECGalgFilesRecursive(string b, string searchFilePattern)
        {
            var result = new List<string>();
            var stack = new Stack<string>();

            stack.Push(b);

            while (stack.Count > 0)
            {
                var dir = stack.Pop();

                try
                {
                    // Files are only collected from directories whose full path contains
                    // "MCRCache", but every subdirectory is still walked so cache folders nested
                    // deeper are reached.
                    if (dir.Contains("MCRCache"))
                    {
                        // The pattern is passed to Directory.GetFiles as is, so without wildcards
                        // it matches only an exact file name.
                        result.AddRange(Directory.GetFiles(dir, searchFilePattern));
                    }

                    // The walk uses an explicit stack instead of recursion, so deep trees cannot
                    // overflow the call stack; the order is depth first, last pushed first.
                    foreach (var dn in Directory.GetDirectories(dir))
                    {
                        stack.Push(dn);
                    }
                }
                catch
                {
                }
            }

            // An empty list means nothing matched or the start directory could not be read.
            return result;
        }

        /// <summary>
        /// GetFilesRecursive
        /// </summary>
        /// <param name="b"></param>
        /// <param name="searchFilePattern"></param>
        /// <returns></returns>
        public static List<string> GetFilesRecursive(string b, string searchFilePattern)
        {
            List<string> result = new List<string>();
            var stack = new Stack<string>();

            stack.Push(b);

            while (stack.Count > 0)
            {
                var dir = stack.Pop();

                try
                {
                    // A string always contains itself, so every directory visited contributes its
                    // matching files.
                    if (dir.Contains(dir))
                    {
                        result.AddRange(Directory.GetFiles(dir, searchFilePattern));
                    }

                    foreach (var dn in Directory.GetDirectories(dir))
                    {
                        stack.Push(dn);
                    }
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// This function only cleans MCR (Matlab Compiled Runtime) old files.
        /// It will delete the matching files under folders whose path contains 'MCRCache'
        /// </summary>
        public static void CleanMCRCache()
        {
            try
            {
                // Only the user's temp root is searched, and only files under paths containing
                // "MCRCache" are returned.
                List<string> collection = GetECGalgFilesRecursive(Path.GetTempPath(), "macrodictionary");
                foreach (string fileName in collection)
                {
                    // The file may have gone between listing and deleting, so existence is checked
                    // again.
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                            Trace.WriteLine("Delete file " + fileName + " successfully.");
                        }
                        catch
                        {
                            Trace.WriteLine("Error deleting file: " + fileName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any outer error is traced and swallowed; this method never throws to its caller.
                Trace.WriteLine("Error in CleanMCRCache(): " + ex.ToString());
            }
        }

        /// <summary>
        /// HasWriteAccessToFolder
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public static bool HasWriteAccessToFolder(string folderPath)
        {
            // Success means the ACL could be read, the folder listed and a temporary file created
            // and removed in it.
            try
            {
                // Attempt to get a list of security permissions from the folder. 
                // This will raise an exception if the path is read only or do not have access to view the permissions. 
                System.IO.Directory.GetAccessControl(folderPath);
                // In the case permission is ReadOnly, it gets an exception here.
                Directory.GetFiles(folderPath);
                // Creating a file throws when the folder cannot be written; it is removed on close.
                using (File.Create(Path.Combine(folderPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                // Reaching here means all calls succeeded without throwing.
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                Trace.WriteLine("UnauthorizedAccessException Error: " + ex.Message + "\n");
                return false;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("General error occurred: " + ex.Message + "\n");
                return false;
            }
        }

        /// <summary>
        /// Copy steam
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        public static void CopyStream(Stream source, Stream target)
        {
            byte[] buf = new byte[4096];
            int res;
            // Copies until Read returns 0, from the source's current position; neither stream is
            // flushed, rewound or closed.
            while ((res = source.Read(buf, 0, 4096)) > 0)
                target.Write(buf, 0, res);
        }

        /// <summary>
        /// Cleans the entire temporary files directory of the current user.
        /// If specified directory exists first delete it and recreate it 
        /// </summary>
        public static void CleanTemporaryFiles()
        {
            try
            {
                // The path is built from TemporaryFolderName; if that is empty the path is the
                // temp root itself and the whole user temp directory is deleted recursively.
                DirectoryInfo dir = new DirectoryInfo(GetTempFolderName());

                if (dir.Exists)
                {
                    // Cleanup it
                    try
                    {
                        // The delete is recursive, so everything under the folder is lost,
                        // including files other code still has in use.
                        dir.Delete(true);
                        Trace.WriteLine(dir.FullName + " has been deleted.");
                    }
                    catch (Exception ex)
                    {
                        // Wrapping in a new exception only adds context; the outer catch traces it
                        // and the method still returns normally.
                        throw new Exception("Removing directory " + dir.FullName +
                        " failed. " + "The temporary directory may have been " +
                        "corrupted.", ex);
                    }
                }

                // The temporary directory doesn't exist or has been cleaned up:
                // create it again

                try
                {
                    // Create is reached whether or not the folder existed, so on success the
                    // caller always finds an empty folder.
                    dir.Create();
                    Trace.WriteLine(dir.FullName + " has been created.");
                }
                catch (Exception ex)
                {
                    throw new Exception("Creating directory " + dir.FullName +
                        " failed. " + "The temporary directory may have been " +
                        "corrupted.", ex);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are written to trace information, they are not critical
                Trace.WriteLine("Exceptions = " + ex.ToString());
            }
        }

        // Searches all ready drives of the given type for one whose volume label matches one of the given names
        static public bool TryToFindHolterRecord( DriveType driveType, out FileInfo recordFileInfo, out DriveInfo recordDriveInfo, string fileName, string[] volumeNames)
        {
            recordFileInfo = null;
            recordDriveInfo = null;

            DriveInfo[] drives = DriveInfo.GetDrives();

            for (int i = 0; i < drives.Length; i++)
            {
                DriveInfo drive = drives[i];
                if (drive.DriveType == driveType)
                {
                    // Drives that are not ready are skipped before their volume label is read,
                    // since reading it would throw.
                    if (!drive.IsReady) continue;
                }
                else
                    continue;

                string[] volumenames = volumeNames;

                for (int j = 0; j < volumenames.Length; j++)
                {
                    string volumename = volumenames[j];
                    // The first drive whose label matches any given name wins, with case ignored;
                    // later drives are not checked.
                    if (drive.VolumeLabel.Equals(volumename,StringComparison.InvariantCultureIgnoreCase))
                    {
                        recordDriveInfo = drive;

                        // When fileName is empty recordFileInfo stays null even though the method
                        // returns true; the file itself is never checked for existence.
                        if (fileName != "")
                        {
                            string str_file = Path.Combine(drive.RootDirectory.FullName, fileName);

                            recordFileInfo = new FileInfo(str_file);
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        // Searches the root directory of all ready drives of the given type for a known record file
        static public bool TryToFindDatrixRecord( DriveType driveType, out FileInfo recordFileInfo)
        {
            recordFileInfo = null;

            DriveInfo[] drives = DriveInfo.GetDrives();

            for (int i = 0; i < drives.Length; i++)
            {
                DriveInfo drive = drives[i];

                if (drive.DriveType != driveType)
                    continue; //if not right type, continue

                // Readiness is checked before listing the root, because listing a drive with no
                // media throws.
                if (!drive.IsReady) continue; // If not ready, continue

                // Only the root directory is searched, never subfolders, and only files passing
                // HasRecordExtension are kept.
                var query = from f in drive.RootDirectory.GetFiles()
                            where HasRecordExtension(f)
                            select f;

                foreach (FileInfo file in query)
                {
                    // A file counts only if it passes the extension filter and also has one of
                    // these names, with case ignored.
                    if (file.Name.Equals("record.rec", StringComparison.InvariantCultureIgnoreCase)
                        || file.Name.Equals("datrix.asc", StringComparison.InvariantCultureIgnoreCase)
                        || file.Name.Equals("datrix.scl", StringComparison.InvariantCultureIgnoreCase)
                        || file.Name.Equals("infoname.txt", StringComparison.InvariantCultureIgnoreCase)
                        || file.Name.Equals("newpatien.txt", StringComparison.InvariantCultureIgnoreCase)
                        || file.Name.Equals("record.dbe", StringComparison.InvariantCultureIgnoreCase))
                    {
                        recordFileInfo = file;
                        // The first matching file on the first matching drive is returned.
                        return true;
                    }
                }
            }

            return false;
        }

        private static bool HasRecordExtension(FileInfo file)
        {
            // Extension includes the leading dot, so it is compared against the given string
            // including any dot.
            return file.Extension.Equals("datrixfilename", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
