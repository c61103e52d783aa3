using System;
using System.Collections.Generic;
using System.IO;
using VALLEVEX.IO;
using VALLEVEX.Data.Report;
using System.Linq;
using VALLEVEX.IO.Serialization;
using System.Diagnostics;
using VALLEVEX.Controls;
using Archiving;
using VALLEVEX.Common;

namespace VALLEVEX.Data.PatientManager
{
    /// <summary>
    /// Patient record manager class
    /// </summary>
    public class PatientRecordsManager
    {
        // Dictionary hosting all records
        public ObservableDictionary<string, PatientRecord> RecordsDictionary;

        /// <summary>
        /// name of the folder with records
        /// </summary>
        string directoryName;

        /// <summary>
        /// file name of the serialized records dictionary
        /// </summary>
        string fileName;

        #region properties
        /// <summary>
        /// Directory Name
        /// </summary>
        internal string DirectoryName
        {
            get { return directoryName; }
            set { directoryName = value; }
        }
        /// <summary>
        /// File name
        /// </summary>
        internal string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        #endregion

        #region contructors

        /// <summary>
        /// Constructor, loads the serialized records dictionary
        /// </summary>
        public PatientRecordsManager(string DirectoryName, string FileName)
        {
            this.RecordsDictionary = new ObservableDictionary<string, PatientRecord>();
            this.DirectoryName = DirectoryName;
            this.FileName = FileName;
            // The serializer path is static, so every instance saves to the path set by the last
            // one built.
            PatientRecordsSerializer.FullPath = Path.Combine(DirectoryName, FileName);
            try
            {
                LoadRecords();
            }
            // file is not there or corrupt
            catch
            {
                try
                {
                    Trace.WriteLine("Source HL4 study file not found! Creating new HL4 study file...");
                    CreateNew(true);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Can't create valid patient records database!");
                    throw new Exception("Can't create valid patient records database!", ex);
                }
            }
        }

        /// <summary>
        /// Overloaded constructor
        /// Loads internal Dictionary with records using md5 sum of the source HL4 file
        /// </summary>
        /// <param name="DemoDirectoryName">Folder with the HL4 files</param>
        /// <param name="FileName">File name of the serialized records dictionary</param>
        /// <param name="demoMD5">Md5 hash of the source file</param>
        public PatientRecordsManager(string DemoDirectoryName, string FileName, string demoMD5)
        {
            RecordsDictionary = new ObservableDictionary<string, PatientRecord>();
            DirectoryName = DemoDirectoryName;
            this.FileName = FileName;
            PatientRecordsSerializer.FullPath = Path.Combine(DirectoryName, FileName);
            try
            {
                DirectoryInfo directory = new DirectoryInfo(DirectoryName);
                FileInfo[] files = directory.GetFiles(Localization.LocalizationDictionary.Instance.PatientsRecordSearchFilter, SearchOption.TopDirectoryOnly);
                for (int i = 0; i < files.Length; i++)
                {
                    // Only the first file whose hash matches is loaded; if none matches, the index
                    // stays empty and is still saved.
                    if (!(demoMD5 == SerializationHelper.GetMd5String(files[i].FullName)))
                    {
                        continue;
                    }
                    this.AddRecord(files[i].FullName, true);
                    break;
                }
                // If any record points to a missing file, the index is emptied before saving.
                if (!RecordsDictionary.Keys.All(File.Exists))
                {
                    RecordsDictionary.Clear();
                }
                SaveRecords();
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Loads internal dictionary from a serialized dictionary
        /// </summary>
        internal void LoadRecords()
        {   
            // load dictionary
            ObservableDictionary<string,PatientRecord> dictionary = PatientRecordsSerializer.Load();
            // A null result from the serializer rebuilds the index from the folder instead of
            // leaving it empty.
            if (dictionary == null)
            {
                CreateNew(true);
                return;
            }
            RecordsDictionary = dictionary;
        }
        #endregion

        #region public methods 
        /// <summary>
        /// Saves internal dictionary to a serialized dictionary
        /// </summary>
        internal void SaveRecords()
        {
            PatientRecordsSerializer.Save(RecordsDictionary);
        }
        
        /// <summary>
        /// Deletes record from the list, .hl4 file and associated files, keeping a copy in the reports folder
        /// </summary>
        /// <param name="patientRecord">Record to be deleted</param>
        public void Delete(PatientRecord patientRecord)
        {
            string[] array;
            string str;
            List<string> filesRecursive;
            string ReportsDirectory;
            // The last underscore-separated part of the file name is the suffix that ties a study
            // to its associated files.
            array = Path.GetFileNameWithoutExtension(patientRecord.FileName).Split("_".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            str = string.Empty;
            if (array.Length > 0)
            {
                str = array[array.Length - 1];
            }
            else
            {
                // With an empty suffix the pattern below becomes "*_.*", which still matches any
                // file whose name has "_." in it.
                Trace.WriteLine("Corrupt filename: " + patientRecord.FileName);
            }
            // The record is removed from memory before the files are touched, so it stays removed
            // even if the copy or delete below fails.
            RecordsDictionary.Remove(patientRecord.FileName);
            // Every file in the records folder and its subfolders whose name ends in "_" plus the
            // last underscore part is copied and deleted. For "Doe_John_0042.hl4" the pattern is
            // "*_0042.*", which takes the study file and its associated files.
            filesRecursive = FileHelper.GetFilesRecursive(DirectoryName, "*_" + str + ".*");
            ReportsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Reports");
            try
            {
                if (!Directory.Exists(ReportsDirectory))
                {
                    Directory.CreateDirectory(ReportsDirectory);
                }
            }
            catch (Exception)
            {
                Trace.WriteLine("Can't create directory " + ReportsDirectory + "!");
                return;
            }
            try
            {
                foreach (string current in filesRecursive)
                {
                    // Each file is copied to the reports folder before it is deleted, so a failed
                    // copy leaves the source file in place; an existing copy of the same name is
                    // overwritten.
                    File.Copy(current, Path.Combine(ReportsDirectory, Path.GetFileName(current)), true);
                    File.Delete(current);
                    Trace.WriteLine("Deleting " + current + " from records");
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Delete Failed: " + e.Message);
                return;
            }
            // The record left the dictionary before the rescan, so the rescan sees no change and the
            // index is saved here.
            Update();
            SaveRecords();
        }
        #endregion

        /// <summary>
        /// Updates/inserts record in the dictionary
        /// </summary>
        /// <param name="HL4FileName">HL4 study file name</param>
        public void Update(string HL4FileName)
        {
            PatientRecord key;
            string md5;
            if (!RecordsDictionary.ContainsKey(HL4FileName))
            {
                AddRecord(HL4FileName, false);
                return;
            }
            key = RecordsDictionary[HL4FileName];
            // A key that is still in the index but whose file is gone is dropped here without
            // saving.
            if (!File.Exists(HL4FileName))
            {
                RecordsDictionary.Remove(key.FileName);
                return;
            }
            md5 = SerializationHelper.GetMd5String(HL4FileName);
            // An unchanged hash means the stored record is still current, so the file is not read
            // again.
            if (md5.Equals(key.MD5))
            {
                return;
            }
            // The old entry is replaced by a freshly read record carrying the new hash.
            RecordsDictionary.Remove(key.FileName);
            RecordsDictionary.Add(HL4FileName, HL4RecordCreator(HL4FileName, md5));
        }

        public void UpdateCurrent()
        {
        }

        /// <summary>
        /// Updates the records by checking is all files exis
        /// </summary>
        /// <returns>returns true if all files are valid</returns>
        public bool ValidateRecords(bool delete)
        {
            bool flag;
            List<string> list;
            string[] filesInDir;
            flag = true;
            list = new List<string>();
            foreach (string current in RecordsDictionary.Keys)
            {
                if (File.Exists(current))
                {
                    continue;
                }
                if (delete)
                {
                    list.Add(current);
                }
                else
                {
                    flag = false;
                }
            }
            // Keys are removed after the loop because a dictionary can't be changed while its keys
            // are being enumerated.
            foreach (string current in list)
            {
                RecordsDictionary.Remove(current);
            }
            filesInDir = Directory.GetFiles(DirectoryName, Localization.LocalizationDictionary.Instance.PatientsRecordSearchFilter);
            // HL4 files in the folder that are not yet in the index are added, and each one is
            // saved right away by Update.
            foreach (string str in filesInDir.Where(IsNewHl4File))
            {
                Update(str);
            }
            Trace.WriteLine("Records valid: " + flag.ToString());
            Trace.WriteLine(RecordsDictionary.Count.ToString() + " records");
            return flag;
        }
        /// <summary>
        /// Synchronizes the records with the HL4 files in the folder
        /// </summary>
        public void Update()
        {
            string[] files;
            bool continueSearch;
            List<string> notUsedKeys;
            string key;
            files = Directory.GetFiles(DirectoryName, Localization.LocalizationDictionary.Instance.PatientsRecordSearchFilter, SearchOption.TopDirectoryOnly);
            // Only files with the HL4 extension are kept; files whose extension differs are
            // skipped.
            files = files.Where(IsHl4File).ToArray<string>();
            continueSearch = false;
            notUsedKeys = new List<string>();
            // Keys are compared with the folder listing ignoring case, so a key that differs from
            // the file name only in case is kept.
            foreach (string current in RecordsDictionary.Keys)
            {
                if (!files.Contains(current, StringComparer.InvariantCultureIgnoreCase))
                {
                    notUsedKeys.Add(current);
                }
            }
            foreach (string current in notUsedKeys)
            {
                RecordsDictionary.Remove(current);
                continueSearch = true;
            }
            for (int i = 0; i < files.Length; i++)
            {
                key = files[i];
                if (!RecordsDictionary.ContainsKey(key))
                {
                    AddRecord(key, true);
                    continueSearch = true;
                }
            }
            // The index is written only when a record was added or removed.
            if (continueSearch)
            {
                SaveRecords();
            }
        }
        /// <summary>
        /// Adds new record to the recods list
        /// </summary>
        /// <param name="HL4FileName">Source HL4 file name</param>
        public void AddRecord(string HL4FileName, bool batch)
        {
            try
            {
                try
                {
                    // The shared folder watcher is paused while the file is hashed and read, so
                    // this method's own file access raises no watcher events.
                    RecordsListControl.watcher.EnableRaisingEvents = false;
                    if (Path.GetExtension(HL4FileName).ToLower() != ".hl4")
                    {
                        Exception ex = new Exception("The file does not have .hl4 extension");
                        ex.Source = "header";
                        throw ex;
                    }
                    string value = SerializationHelper.GetMd5String(HL4FileName);
                    if (this.RecordsDictionary.ContainsKey(HL4FileName))
                    {
                        if (!(this.RecordsDictionary[HL4FileName].MD5.Equals(value)))
                        {
                            this.RecordsDictionary[HL4FileName] = this.HL4RecordCreator(HL4FileName, value);
                        }
                    }
                    else
                    {
                        this.RecordsDictionary.Add(HL4FileName, this.HL4RecordCreator(HL4FileName, value));
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }
            finally
            {
                // In batch mode the caller saves once after the whole scan, not once per file.
                if (!batch)
                {
                    SaveRecords();
                }
            }
            // The watcher is turned back on only after the finally block returns normally; if
            // SaveRecords throws there, it stays off.
            RecordsListControl.watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Converts HL4 file to record
        /// </summary>
        /// <param name="fileName">HL4 file name</param>
        /// <param name="md5">Md5 hash of the HL4 file</param>
        /// <returns>New record</returns>
        private PatientRecord HL4RecordCreator (string fileName, string md5)
        {
            PatientRecord result;
            IOTestData hL4TestData;
            IOData hL4Data;
            DateTime studyDateTime;
            Patient patient;
            Study study;
            object value;
            result = new PatientRecord();
            hL4TestData = SerializationEngine.ReadIOTestData(fileName);
            // Test data is tried first; only its property dictionaries and start time are used. If
            // that read gives null, the file is read as plain data.
            if (hL4TestData != null)
            {
                hL4Data = new IOData();
                hL4Data.patientPropertiesDictionary = hL4TestData.patientPropertiesDictionary;
                hL4Data.analysisDataPropertiesDictionary = hL4TestData.analysisDataPropertiesDictionary;
                hL4Data.studyPropertiesDictionary = hL4TestData.studyPropertiesDictionary;
                hL4Data.BaseStartTime = hL4TestData.BaseStartTime;
            }
            else
            {
                hL4Data = SerializationEngine.ReadIOData(fileName);
            }
            if (hL4Data == null)
            {
                // An unreadable file yields an empty record with no file name and no hash, so a
                // later hash check never matches it.
                return result;
            }
            // With no stored start time, the study date falls back to the time the record is
            // built.
            studyDateTime = DateTime.Now;                
            if (hL4Data.BaseStartTime != DateTime.MinValue)
            {
                studyDateTime = hL4Data.BaseStartTime;
            }
            patient = new Patient();
            SerializationHelper.LoadPropertyDictionary(hL4Data.patientPropertiesDictionary, patient);
            study = new Study();
            SerializationHelper.LoadPropertyDictionary(hL4Data.studyPropertiesDictionary, study);
            result.FileName = fileName;
            result.FirstName = patient.FirstName;
            result.LastName = patient.LastName;
            result.Gender = patient.Gender;
            result.ID = patient.ID;
            result.RecordDate = studyDateTime;
            result.OrderNumber = study.OrderNumber;
            // A missing status, or one that is not a StudyStatus, is recorded as Unknown.
            if (hL4Data.studyPropertiesDictionary.TryGetValue(Localization.LocalizationDictionary.Instance.StudyqStatusPropertiesKey, out value) && value is StudyStatus)
            {
                result.Status = (StudyStatus)value;
            }
            else
            {
                result.Status = StudyStatus.Unknown;
            }
            result.MD5 = md5;
            result.Duration = study.RecordDuration;
            return result;
        }
        /// <summary>
        /// The study properties of an HL4 file: from its head when it has one, else from the
        /// whole file
        /// </summary>
        private static IOData ReadStudyHead(string fileName)
        {
            IOTestData hL4TestData = SerializationEngine.ReadIOTestData(fileName);
            if (hL4TestData == null)
            {
                return SerializationEngine.ReadIOData(fileName);
            }
            IOData hL4Data = new IOData();
            hL4Data.studyPropertiesDictionary = hL4TestData.studyPropertiesDictionary;
            return hL4Data;
        }
        /// <summary>
        /// Finds the record whose HL4 file holds the given study ID
        /// </summary>
        /// <param name="studyId">Study ID to look for</param>
        /// <param name="record">Output record</param>
        /// <returns> Returns true if a matching record was found </returns>
        internal bool TryFindRecord(string studyId, out PatientRecord record)
        {
            IOData hL4Data;
            record = null;
            // Each study file is read from disk for every record until a match is found, so the
            // cost grows with the number of records.
            foreach (KeyValuePair<string, PatientRecord> current in RecordsDictionary)
            {
                hL4Data = ReadStudyHead(current.Value.FileName);
                if (hL4Data == null)
                {
                    continue;
                }
                object value;
                // The first record whose study ID equals the given one is returned; the stored
                // value is cast to string, so a value of another type throws.
                if (hL4Data.studyPropertiesDictionary.TryGetValue(Localization.LocalizationDictionary.Instance.StudyIDPropertyKey, out value) && studyId.Equals((string)value))
                {
                    record = current.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the record whose study was made from a source recording with the given MD5
        /// </summary>
        /// <param name="sourceFileMd5">Md5 hash of the source recording</param>
        /// <param name="record">Output record</param>
        /// <returns> Returns true if a matching record was found </returns>
        public bool TryGetRecordBySourceFileMd5(string sourceFileMd5, out PatientRecord record)
        {
            IOData hL4Data;
            object value;
            record = null;
            foreach (KeyValuePair<string, PatientRecord> current in RecordsDictionary)
            {
                hL4Data = ReadStudyHead(current.Value.FileName);
                if (hL4Data == null || hL4Data.studyPropertiesDictionary == null)
                {
                    continue;
                }
                if (hL4Data.studyPropertiesDictionary.TryGetValue(SourceFileMD5PropertyKey, out value) && sourceFileMd5.Equals(value as string, StringComparison.InvariantCultureIgnoreCase))
                {
                    record = current.Value;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Key of the source recording's MD5 among the stored study properties
        /// </summary>
        private const string SourceFileMD5PropertyKey = "SourceFileMD5";

        /// <summary>
        /// Finds the record made from the same source recording, before that recording is loaded again
        /// </summary>
        public bool TryToPriorityLoadFullPatientRecordFromSource(string sourceFileMd5, out PatientRecord record)
        {
            return TryGetRecordBySourceFileMd5(sourceFileMd5, out record);
        }

        /// <summary>
        /// Finds the archived record made from the same source recording
        /// </summary>
        public bool TryGetRecordFromArchive(string sourceFileMd5, out PatientRecord record)
        {
            return TryGetRecordBySourceFileMd5(sourceFileMd5, out record);
        }

        /// <summary>
        /// Removes the record a newly loaded recording replaces, with its files (see Delete)
        /// </summary>
        public void RemoveRecordAfterSwitch(PatientRecord patientRecord)
        {
            if (patientRecord == null)
            {
                return;
            }
            Delete(patientRecord);
        }

        /// <summary>
        /// Adds or updates the record of a study file just saved into the records folder
        /// </summary>
        public void SaveRecord(string HL4FileName)
        {
            Update(HL4FileName);
            SaveRecords();
        }

        /// <summary>
        /// Creates new dictionary with records by scanning all HL4 files in the folder
        /// </summary>
        public void CreateNew(bool fromScratch)
        {
            DirectoryInfo directory;
            IEnumerable<FileInfo> enumerable;
            Stopwatch stopwatch;
            Trace.WriteLine("Creating new records, from scratch: " + fromScratch);
            if (fromScratch)
            {
                Clear();
            }
            directory = new DirectoryInfo(DirectoryName);
            // Only the leading run of HL4 files is added here; scanning stops at the first non-HL4
            // file, and ValidateRecords below picks up any HL4 file left out.
            enumerable = directory.GetFiles(Localization.LocalizationDictionary.Instance.PatientsRecordSearchFilter, SearchOption.TopDirectoryOnly).TakeWhile(IsHl4FileInfo);
            foreach (FileInfo current in enumerable)
            {
                AddRecord(current.FullName, true);
            }
            stopwatch = Stopwatch.StartNew();
            // A rebuild empties the index when a record's file is missing, then saves the result.
            if (!ValidateRecords(true))
            {
                RecordsDictionary.Clear();
            }
            Trace.WriteLine(string.Format("Update records duration: {0}", stopwatch.Elapsed.ToString()));
            stopwatch = Stopwatch.StartNew();
            SaveRecords();
            Trace.WriteLine(string.Format("Save records duration: {0}", stopwatch.Elapsed.ToString()));
        }
        /// <summary>
        /// Clears the records dictioanary
        /// </summary>
        public void Clear()
        {
            RecordsDictionary.Clear();
        }

        /// <summary>
        /// Checks for an HL4 file not yet in the records
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private bool IsNewHl4File(string element)
        {
            return !RecordsDictionary.ContainsKey(element) && Path.GetExtension(element).Equals(".hl4", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Checks for the HL4 extension
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        internal static bool IsHl4File(string element)
        {
            return Path.GetExtension(element).Equals(".hl4", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Conditional inline function
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static bool IsHl4FileInfo(FileInfo element)
        {
            return element.Extension.Equals(".hl4", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
