using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VALLEVEX.IO.NR_Recorder.Record;
using System.Runtime.InteropServices;

namespace VALLEVEX.IO
{
    public static class FileHelper
    {
        #region Variables
        public static string TemporaryFolderName = "\\ECGalgProc"; 
        #endregion
        #region Imported Methods

        [DllImport("KERNEL32.DLL", CharSet = CharSet.Auto)]
        public static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, int shortPathLength);
        #endregion
        #region Private Methods

        internal static string ToShortPath(string longPath)
        {
            // The buffer holds 255 characters. If GetShortPathName fails or the result does not
            // fit, the buffer stays empty and the returned string is empty.
            StringBuilder shortBuff = new StringBuilder(255);
            GetShortPathName(longPath, shortBuff, 255);
            return shortBuff.ToString();
        }
        #endregion
        #region Public Methods

        public static bool IsFileExtension(string extension, string fileExtension)
        {
            return extension.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Each character that may not stand in a file name becomes '_'.
        /// </summary>
        public static string GetStringWithReplaceOfForbiddenFileCharacters(string text)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                text = text.Replace(c, '_');
            }
            return text;
        }

        /// <summary>
        /// Drops each character that may not stand in a file name.
        /// </summary>
        public static string CleanFileName(string fileName)
        {
            return new string(fileName.Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        }

        public static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Creates the folder that is to hold fileName.
        /// </summary>
        public static void CreateIfDirNotExists(string fileName)
        {
            string dir = Path.GetDirectoryName(fileName);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        public static string GetTempFullFileName() 
        {
            // The short pause makes the tick-based name of the next call differ, so back-to-back
            // callers such as SplitFile do not get the same cache file name.
            System.Threading.Thread.Sleep(10);
            // Every cache file ends in "_MCRCache.ctf", which is the pattern CleanMCRCache later
            // searches for.
            return Path.Combine(GetTempFolderName(), Path.GetFileName(DateTime.Now.Ticks.ToString() + "_MCRCache.ctf")); 
        }
        public static string GetTempFolderName() 
        { 
            // The temp path is passed through its 8.3 short form, so the folder name used for
            // creating files and for cleaning them up is built the same way each time.
            return ToShortPath(Path.GetTempPath()) + TemporaryFolderName; 
        }
        /// <summary>
        /// 読込んだフォルダ配下で、検索対象ファイルが存在するかチェックする(再帰検索)
        /// </summary>
        /// <param name="rootDir">読込みFolder</param>
        /// <param name="searchFile">探索検索対象ファイル</param>
        /// <returns>List<string>:ファイルパス情報</returns>
        public static List<string> GetECGalgFilesRecursive(string rootDir, string searchFilePattern)
        {
            List<string> files = new List<string>();        
            // 探索予定のディレクトリを格納するスタック
            Stack<string> sourceStack = new Stack<string>();
            // 初期のディレクトリをスタックに格納
            sourceStack.Push(rootDir);
            while (sourceStack.Count > 0)
            {
                // 対象ディレクトリをスタックから取り出す
                string dir = sourceStack.Pop();
                // A directory that cannot be listed is skipped silently together with everything
                // below it, so the walk never throws for access errors.
                try
                {
                    // Files are only collected from directories whose path contains "ECGalgProc",
                    // but subdirectories are still walked, so matches can be found at any depth
                    // below a matching folder.
                    if (dir.Contains("ECGalgProc"))
                    {
                        // ディレクトリに含まれるファイル一覧を取得
                        files.AddRange(Directory.GetFiles(dir, searchFilePattern));
                    }
                    // 取得したディレクトリ一覧をスタックに格納
                    foreach (string subdir in Directory.GetDirectories(dir))
                    {
                        sourceStack.Push(subdir);
                    }
                }
                catch { }
            }
            return files;
        }
        /// <summary>
        /// 読込んだフォルダ配下で、検索対象ファイルを含むフォルダを属して、全てのファイルを取出して来る(再帰検索)
        /// </summary>
        /// <param name="rootDir">読込みFolder</param>
        /// <param name="searchFile">探索検索対象ファイル</param>
        /// <returns>List<string>:ファイルパス情報</returns>
        public static List<string> GetFilesRecursive(string rootDir, string searchFilePattern)
        {
            List<string> files = new List<string>();
            // 探索予定のディレクトリを格納するスタック
            Stack<string> sourceStack = new Stack<string>();
            // 初期のディレクトリをスタックに格納
            sourceStack.Push(rootDir);
            while (sourceStack.Count > 0)
            {                
                // 対象ディレクトリをスタックから取り出す
                string dir = sourceStack.Pop();
                try
                {
                    // This condition is always true, so files are collected from every directory
                    // in the tree.
                    if (dir.Contains(dir))
                    {
                        // ディレクトリに含まれるファイル一覧を取得
                        files.AddRange(Directory.GetFiles(dir, searchFilePattern));
                    }
                    // 取得したディレクトリ一覧をスタックに格納
                    foreach (string subdir in Directory.GetDirectories(dir))
                    {
                        sourceStack.Push(subdir);
                    }
                }
                catch { }
            }
            return files;
        }
        public static void CleanMCRCache()
        {
            try
            {
                // Only *.ctf cache files are removed; the folder itself and any other files stay
                // in place.
                List<string> filesInfoList = GetECGalgFilesRecursive(GetTempFolderName(), "*.ctf");
                foreach (var mcrFileName in filesInfoList)
                {
                    if (File.Exists(mcrFileName))
                    {
                        try
                        {
                            File.Delete(mcrFileName);
                            System.Diagnostics.Trace.WriteLine(GetTempFolderName() + mcrFileName + " remove seccessed!");
                        }
                        catch
                        {
                            System.Diagnostics.Trace.WriteLine("Trace: " + mcrFileName);
                        }
                    }
                }
            }
            catch (System.Exception ee)
            {
                System.Diagnostics.Trace.WriteLine("fileHelper.cs L243 Error: "+ee.ToString());
            }
        }
        public static void CleanMCRCacheAsync()
        {
            // This runs in the background and returns at once, so callers cannot tell when the
            // cleanup has finished or whether it failed.
            Task.Factory.StartNew(()=> CleanMCRCache(), TaskCreationOptions.PreferFairness);
        }
        #region CleanTemporaryFiles

        public static bool HasWriteAccessToFolder(string folderPath)
        {
            try
            {
                // Attempt to get a list of security permissions from the folder. 
                // This will raise an exception if the path is read only or do not have access to view the permissions. 
                System.IO.Directory.GetAccessControl(folderPath);
                // Listing the files checks that the folder can be read.
                System.IO.Directory.GetFiles(folderPath);
                // Creating a file throws when the folder cannot be written; it is removed on close.
                using (File.Create(Path.Combine(folderPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                System.Diagnostics.Trace.WriteLine("FileHelper.cs L401Error: UnauthorizedAccessException =" + ex.Message + " FileEx=" + folderPath);
                return false;
            }
            catch (Exception xxx)
            {
                System.Diagnostics.Trace.WriteLine("FileHelper.cs L404Error: " + xxx.Message + " FileEx=" + folderPath);
                return false;
            }
        }
        /// <summary>
        /// Copies the contents of input to output. Doesn't close either stream.
        /// </summary>
        public static void CopyStream(Stream source, Stream target)
        {
            byte[] buffer = null;
            int bytes;
            buffer = new byte[1024 * 4];
            // Copies until Read returns 0. Neither stream is rewound or closed here, so the copy
            // starts at the source's current position.
            while ((bytes = source.Read(buffer, 0, 1024 * 4)) > 0)
            {
                target.Write(buffer, 0, bytes);
            }
        }
        /// <summary>
        /// Temporary Folder Remove
        /// </summary>
        public static void CleanTemporaryFiles()
        {
            try
            {
                string tempPath = GetTempFolderName();
                DirectoryInfo dirInfo = new DirectoryInfo(tempPath);
                if (dirInfo.Exists)
                { 
                    try
                    {
                        // The whole cache folder, including extracted archives and chunk files, is
                        // removed before it is created empty again.
                        dirInfo.Delete(true); System.Diagnostics.Trace.WriteLine(dirInfo.FullName + " remove seccessed!");
                    }
                    catch (Exception xx)
                    {
                        throw new Exception("Cannot delete " + dirInfo.FullName + " because '" + xx.Source + "'", xx);
                    }
                }
                try
                {
                    dirInfo.Create();
                    System.Diagnostics.Trace.WriteLine(dirInfo.FullName + " create seccessed!");
                }
                catch (Exception xx)
                {
                    throw new Exception("Cannot create folder " + dirInfo.FullName+ " because '" + xx.Source+"'", xx);
                }
            }
            catch (System.Exception e) 
            {
                System.Diagnostics.Trace.WriteLine("Err in CleanTemporaryFiles, detail=" + e.ToString());
            }
        }
        #endregion
        #region TryToFindRecords
        /// <summary>
        /// TordalinRecordのため
        /// </summary>
        public static bool TryToFindTordalinRecord(DriveType driveType, ref FileInfo recordFileInfo, ref DriveInfo recordDriveInfo)
        {
            var drives = DriveInfo.GetDrives();
            for (int i = 0; i < drives.Length; i++)
            {
                var drive = drives[i];
                if (drive.DriveType == driveType && drive.IsReady)
                {
                    // A drive of the type that is ready is taken when the record file is in its
                    // root, as for the NR search.
                    string filePath = Path.Combine(drive.RootDirectory.FullName, "DriveTordalinaInfo");
                    if (File.Exists(filePath))
                    {
                        recordFileInfo = new FileInfo(filePath);
                        recordDriveInfo = drive;
                        return true;
                    }
                }
            }
            recordFileInfo = null;
            recordDriveInfo = null;
            return false;
        }

        public static bool TryToFindNRRecord(DriveType driveType, ref FileInfo recordFileInfo, ref DriveInfo recordDriveInfo)
        {
            var drives = DriveInfo.GetDrives();
            for (int i = 0; i < drives.Length; i++)
            {
                var drive = drives[i];
                if (drive.DriveType == driveType && drive.IsReady
                    && drive.VolumeLabel.Equals(NR_RecorderDataReader.VolumeLabel, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The drive is set even when the record file is missing there. On a false
                    // return both ref arguments may keep stale or partial values.
                    recordDriveInfo = drive;
                    string filePath = Path.Combine(drive.RootDirectory.FullName, NR_RecorderDataReader.FullFileName);
                    if (File.Exists(filePath))
                    {
                        recordFileInfo = new FileInfo(filePath);
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region DatrixRecord
        public static bool TryToFindDatrixRecord(DriveType driveType, ref FileInfo recordFileInfo)
        {
            var drives = DriveInfo.GetDrives();
            for (int i = 0; i < drives.Length; i++)
            {
                var drive = drives[i];
                if (drive.DriveType == driveType && drive.IsReady)
                {
                    // Every file in the drive's root is checked against IsRecordFileInfo's name
                    // list; the first match is the record.
                    var checkPoint = drive.RootDirectory.EnumerateFiles().GetEnumerator();
                    while (checkPoint.MoveNext())
                    {                        
                        var currentFile = checkPoint.Current;
                        if (IsRecordFileInfo(currentFile))
                        {
                            recordFileInfo = currentFile;
                            return true;
                        }
                    }
                }
            }
            recordFileInfo = null;
            return false;
        }

        internal static bool IsRecordFileInfo(FileInfo fi)
        {
            return ((fi.Name.Equals("DATA.GCS-600", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.Equals("@USB_EPR", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.Equals("WEGAREG", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.Equals("IP_DATA", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.Equals("ECG_MONIT", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.Equals("ECG_EVENT", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.Equals("ECG_12", StringComparison.InvariantCultureIgnoreCase)) ||
                (fi.Name.StartsWith("GCLINK", StringComparison.InvariantCultureIgnoreCase))); ;
        }
        #endregion

        #region ECGalgFileExtract
        internal static DirectoryInfo ExtractArchive(string zipFilePath)
        {
            DirectoryInfo dirInfo = default(DirectoryInfo);
            using (var zip = ZipArchive.OpenOnFile(zipFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, leaveOpen: false))
            {
                // Files are extracted into a folder named after the archive inside the cache
                // folder, so CleanTemporaryFiles removes them too.
                dirInfo = Directory.CreateDirectory(GetTempFolderName() + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(zipFilePath));
                foreach (var fn in zip.FileNames)
                {
                    FileInfo fileDetail = new FileInfo(fn);
                    var zipFile = zip.GetFile(fn);
                    // Skip empty directories to avoid an exception.
                    if (!fileDetail.Extension.Equals(String.Empty, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Archive subfolders are flattened. Entries with the same file name in
                        // different folders overwrite each other, and the last one written wins.
                        using (var output = File.Create(Path.Combine(dirInfo.FullName, fileDetail.Name)))
                        {
                            CopyStream(zipFile.GetStream(FileMode.Open, FileAccess.Read), output);
                        }
                    }
                }
            }            
            return dirInfo;
        }
        internal static bool TryFindRecordFile(string zipFilePath, ref FileInfo signalFileInfo)
        {
            try
            {
                // Paths that are not .zip return false without extracting anything.
                if (Path.GetExtension(zipFilePath).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    DirectoryInfo extractedDir = ExtractArchive(zipFilePath);
                    foreach (FileInfo fileDetail in extractedDir.GetFiles())
                    {
                        if (IsRecordFileInfo(fileDetail))
                        {
                            signalFileInfo = fileDetail;
                            return true;
                        }
                    }
                }
            }
            catch (Exception xx)
            {
                // Any extraction error is rethrown with the archive path, so callers must handle
                // exceptions as well as a false result.
                throw new Exception("Cannot unzip " + zipFilePath+ " because '" + xx.Source + "'", xx);
            }
            return false;
        }
        #endregion
        #region CombineMultipleFiles
        internal static void SplitFile(Stream source, int sz, out string[] subFiles)
        {
            var buffer = new byte[4 * 1024 * 1024];
            System.Int32 bytes;
            // Splitting always starts from the beginning, whatever position the caller left the
            // stream at. The source must therefore be seekable.
            source.Seek(0L, SeekOrigin.Begin);
            // Rounds up so a trailing partial chunk gets its own file: a 10 MB stream with sz = 4
            // MB gives (10 + 4 - 1) / 4 = 3 files of 4, 4 and 2 MB. An empty stream gives a
            // zero-length array, and sz must be positive.
            subFiles = new string[(source.Length + sz - 1) / sz];
            int subindex = 0;
            while (source.Position < source.Length)
            {
                subFiles[subindex] = FileHelper.GetTempFullFileName();
                using (Stream str = File.Create(subFiles[subindex]))
                {
                    int toRead = sz;
                    while (toRead > 0)
                    {                       
                        // Each read is capped at both the chunk remainder and the 4 MB buffer, so
                        // no chunk file grows past sz bytes. A zero-byte read ends the chunk
                        // early.
                        if ((bytes = source.Read(buffer, 0, Math.Min(toRead, 4 * 1024 * 1024))) > 0)
                            str.Write(buffer, 0, bytes);
                        else break;
                        toRead = toRead - bytes;
                    }
                }
                subindex++;
            }
        } 
        internal static string MergeFiles(params string[] inputFiles)
        {
            if (inputFiles.Length > 1)
            {
                Stream output = null;
                try
                {
                    // The first file is the merge target and keeps its own contents. Every later
                    // file is appended after them in array order.
                    output = File.OpenWrite(inputFiles[0]);
                    output.Seek(0, SeekOrigin.End);
                    for (int i = 1; i < inputFiles.Length; i++)
                    {
                        using (Stream input = File.OpenRead(inputFiles[i]))
                        {
                            input.CopyTo(output);
                        }
                        // Each part is deleted only after it has been fully copied and its handle
                        // closed. A failed delete leaves the part behind but does not stop the
                        // merge.
                        try { File.Delete(inputFiles[i]); }
                        catch { }; //ignore cleanup failure...
                    }
                }
                finally
                {
                    if (output != null) output.Dispose();
                }
            }
            // With exactly one file nothing is merged and its path is returned unchanged.
            if (inputFiles.Length == 0)
            {
                return string.Empty;
            }
            return inputFiles[0];
        }
        #endregion
        #endregion
    }
}
