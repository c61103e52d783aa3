/*
 * Keeps the program's settings in one static SettingsObject and moves it between memory, two XML
 * files written by DataContractSerializer, and ProgramData.CurrentSetup. Loading goes through
 * ValidateSettingFile, which reads a settings file or, when the file is missing, seeds it from the
 * defaults embedded in the assembly. With initialize set, the property dictionary of the result is
 * handed to SerializationHelper.LoadPropertyDictionary along with ProgramData.CurrentSetup. Save
 * goes the other way: PrepareData rebuilds the dictionary from CurrentSetup, and the whole object
 * is written over the personal or the common file. LoadCommonSettings needs Settings to hold a
 * dictionary already, as after LoadPersonalSettings, because it overwrites only a fixed set of
 * keys in it with values from the common file.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

using System.IO;
using System.Diagnostics;

using VALLEVEX.Data.Static;
using System.Runtime.CompilerServices;

namespace VALLEVEX.IO.Serialization.DefaultSettings
{
    /// <summary>
    /// This class serialized the entire settings object to DB 
    /// (XML file).
    /// </summary>
    public static class IOSettingsSerializer
    {
        /// <summary>
        /// The Personal file name and path
        /// </summary>
        static public string PersonalSettingsFileName;
        /// <summary>
        /// The Common (for all users) file name and path
        /// </summary>
        static public string CommonSettingsFileName;

        /// <summary>
        /// The Settings object to save to file
        /// </summary>
        static public SettingsObject Settings;

        /// <summary>
        /// Paths are fixed once per process. The personal file lives under the user's roaming
        /// folder and the shared file under the machine-wide data folder, both at
        /// VALLEVEX\Settings\Settings.nhs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static IOSettingsSerializer()
        {
            PersonalSettingsFileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VALLEVEX\\Settings\\Settings.nhs";
            CommonSettingsFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALLEVEX\\Settings\\Settings.nhs";
            // Settings starts as a constructed object, not a deserialized one, so its dictionary
            // is null and its report fields hold type defaults until a load or PrepareData
            // replaces it.
            Settings = new SettingsObject();
        }

        /// <summary>
        /// Returns a SettingsObject class, or an empty one upon failure.
        /// Extracts information coming from a setting file.
        /// </summary>
        /// <param name="fileName">Settings file name</param>
        /// <param name="initialize">If TRUE, it will load all properties in the dictionary</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SettingsObject ValidateSettingFile(string fileName, bool initialize = false)
        {
            // This stays the returned value if the very first step throws: a constructed
            // SettingsObject with a null dictionary, which the initialize branch below then skips.
            SettingsObject returnObject = new SettingsObject();

            try
            {
                // On a first run, with no file present, the shipped defaults are read, the folder
                // tree is made, the defaults are written to fileName and the same object is
                // returned, so the next call for that name takes the else branch.
                if (File.Exists(fileName) == false)
                {
                    // Assigned before any write, so if creating the folder or the file fails, the
                    // caller still receives the shipped defaults rather than the empty object.
                    returnObject = ReadShippedDefaults();

                    string dir = Path.GetDirectoryName(fileName);

                    // Create the directory (as well as all parent dirs)
                    if (Directory.Exists(dir) == false)
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));

                    // Create new and write some basic options
                    using (var sFile = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        // The first file holds the defaults just read.
                        var sSerializer = new DataContractSerializer(typeof(SettingsObject));
                        sSerializer.WriteObject(sFile, returnObject);
                    }

                    Trace.WriteLine("Successfuly wrote new settings file: " + fileName);
                }
                else
                {
                    // Reading throws a SerializationException when the XML lacks any member marked
                    // IsRequired in SettingsObject; the catch below then leaves returnObject as
                    // the empty object made at the top.
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        var serializer = new DataContractSerializer(typeof(SettingsObject));
                        returnObject = (SettingsObject)serializer.ReadObject(stream);
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure inside the try, whether from file access, the embedded resource or
                // malformed XML, ends here and is not rethrown; the caller sees it only through
                // the returned object.
                Trace.WriteLine("Error in getting profile settings! ");
                Trace.WriteLine("\t Exception: In " + fileName + " : " + e.Source + " : " + e.Message);
                Trace.WriteLine("Error in getting profile settings! ");
            }

            // Without initialize the object is only returned, and ProgramData.CurrentSetup is left
            // as it was.
            if (initialize == false)
                return returnObject;

            if (returnObject.setupPropertiesDictionary == null)
                return returnObject;

            // This runs outside the try, so an exception thrown while loading the dictionary into
            // CurrentSetup reaches the caller instead of being traced here.
            SerializationHelper.LoadPropertyDictionary(returnObject.setupPropertiesDictionary, ProgramData.CurrentSetup);

            return returnObject;
        }

        /// <summary>
        /// The defaults shipped in the assembly (UserSetup.nhs): every setting at its registered
        /// default, save the passwords, the network key check, the installation mode and the
        /// folders, which the machine gives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SettingsObject ReadShippedDefaults()
        {
            // The resource name must match the embedded file's namespace path exactly; otherwise
            // stream is null and ReadObject throws.
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VALLEVEX.IO.Serialization.DefaultSettings.UserSetup.nhs");
            var serializer = new DataContractSerializer(typeof(SettingsObject));
            // Each call deserializes the resource afresh, so every caller gets its own object to
            // modify.
            return (SettingsObject)serializer.ReadObject(stream);
        }

        /// <summary>
        /// If isCommonSettings is set, save settings to CommonSettingsFileName
        /// otherwise save to PersonalSettingsFileName
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Save(bool isCommonSettings = false)
        {
            try
            {
                // Both machine-wide folders are created if absent, whichever of the two files is
                // the target.
                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALLEVEX\\Settings\\"))
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALLEVEX\\Settings\\");

                if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALLEVEX\\Snapshots\\"))
                   Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\VALLEVEX\\Snapshots\\");

                // Save(true) writes CommonSettingsFileName; the default Save() writes the user's
                // file.
                var fileName = (isCommonSettings) ? CommonSettingsFileName : PersonalSettingsFileName;

                // This must precede WriteObject: it replaces setupPropertiesDictionary with one
                // built from ProgramData.CurrentSetup, so the file records the live setup rather
                // than what was last loaded.
                Settings.PrepareData();

                // Create new and write some basic options
                using (var sFile = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    // The stream was opened with FileMode.Create, which truncates any existing
                    // content, so each save replaces the whole file instead of merging into it.
                    var sSerializer = new DataContractSerializer(typeof(SettingsObject));
                    sSerializer.WriteObject(sFile, Settings);
                }
                Trace.WriteLine("Successfuly wrote new settings file: " + fileName);
            }
            catch (Exception e)
            {
                // Failures are only traced; when the write itself fails, the in-memory Settings
                // still keeps the dictionary PrepareData built.
                Trace.WriteLine("Error in setting profile settings! " + e.Source + " : " + e.Message);
            }
        }

        /// <summary>
        /// Loads the common settings file to the
        /// active settings in the memory
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadDefaultSettings()
        {
            // Settings is replaced wholesale by the common file, which is created from the shipped
            // defaults if missing, and its dictionary is pushed into CurrentSetup. There is no try
            // here, so an exception from LoadPropertyDictionary reaches the caller.
            Settings = ValidateSettingFile(CommonSettingsFileName, true);
        }

        /// <summary>
        /// Loads the default local settings for this user
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadPersonalSettings()
        {
            try
            {
                // ValidateSettingFile already catches its own file errors, so this try matters for
                // exceptions from LoadPropertyDictionary; in that case Settings is not reassigned,
                // because the assignment happens only after the call returns.
                Settings = ValidateSettingFile(PersonalSettingsFileName, true);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error in getting profile settings! ");
                Trace.WriteLine("\t Exception: In personal settings: " + e.Source + " : " + e.Message);
                Trace.WriteLine("Error in getting profile settings! ");
            }
        }

        /// <summary>
        /// Merges the common file into the current Settings. The file is read with initialize
        /// false, so its values are not applied as a whole; only the keys copied below override
        /// those already in Settings.setupPropertiesDictionary, and the merged dictionary is then
        /// loaded into CurrentSetup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadCommonSettings()
        {
            try
            {
                var commonObj = ValidateSettingFile(CommonSettingsFileName, false);

                // Each of these 17 lines reads one key from the common dictionary and sets it in
                // the current one, adding it if absent. A key missing from the common file throws
                // KeyNotFoundException, and a null dictionary on either side throws
                // NullReferenceException, for example when Settings was never loaded or the common
                // file failed to read. Keys copied before the failure stay copied, but the
                // LoadPropertyDictionary call below is then skipped.
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.LOFF_LIMITS)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.LOFF_LIMITS)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PACEMAKER_LIMITS)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PACEMAKER_LIMITS)];

                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PATIENT_WEIGHT_KG)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PATIENT_WEIGHT_KG)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PATIENT_HEIGHT_CM)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PATIENT_HEIGHT_CM)];

                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_PASSWORD1)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_PASSWORD1)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_PASSWORD2)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_PASSWORD2)];

                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.USE_DECOMPONED_MESSAGES)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.USE_DECOMPONED_MESSAGES)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.LIVE_ST)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.LIVE_ST)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.ANALYSIS_MODE)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.ANALYSIS_MODE)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.CALCULATE_UQT)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.CALCULATE_UQT)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.EAS_REPORT_LANGUAGE)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.EAS_REPORT_LANGUAGE)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_WRITE_ENABLED)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_WRITE_ENABLED)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_DEVICE_IDENTIFIER)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BATH_DEVICE_IDENTIFIER)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.ALLOW_SMALL_SAMPLE)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.ALLOW_SMALL_SAMPLE)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.ECG_CHANNELS_COLORS)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.ECG_CHANNELS_COLORS)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PLOT_GAIN_MULTY)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.PLOT_GAIN_MULTY)];
                Settings.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BACKGROUND_DATA_UPLOAD)] = commonObj.setupPropertiesDictionary[PropertyNameHelper.GetStaticPropertyName<SetupData>(x => x.BACKGROUND_DATA_UPLOAD)];
                // Applies Settings' own values, now carrying the common overrides, to
                // CurrentSetup.
                SerializationHelper.LoadPropertyDictionary(Settings.setupPropertiesDictionary, ProgramData.CurrentSetup);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Error in getting profile settings! ");
                Trace.WriteLine("\t Exception: In Common VALLEVEX settings: " + e.Source + " : " + e.Message);
                Trace.WriteLine("Error in getting profile settings! ");
            }
        }
    }
}
