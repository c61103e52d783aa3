using VALLEVEX.Data.Report;
using VALLEVEX.Data.Tools;
using System;
using System.IO;
using System.Printing;
using System.Reflection;
using System.Windows;

namespace VALLEVEX.Data.Static
{
    /// <summary>
    /// This Static class stores some global Data.
    /// </summary>
    public static class ProgramData
    {
        /// <summary>
        /// This string stores the ProgramVersion, e.g. 1.0.0
        /// </summary>
        public static string VersionString
        {
            get
            {
                // A version with one part or none yields an empty string.
                if (Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.').Length > 1)
                {
                    return Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.')[0] + '.' + Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.')[1] + '.' + Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.')[2];
                }
                else
                {
                    return "";
                }
            }
        }

        public static string FullVersionString
        {
            get
            {
                if (Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.').Length > 1)
                {
                    string[] slice = Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');

                    return slice[0] + '.' + slice[1] + '.' + slice[2] + '.' + slice[3] + "_" + Detection.ALG.Version;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// This variable store the localized Channel Names.
        /// </summary>
        public static ChannelNames LocalizedChnnelNames;

        public static Report.Setup CurrentSetup;

        public static string DemoFilesPath;

        public static string DemoDocPath;

        public static string DemoMD5;

        public static string LockedDemoFilesPath;

        /// <summary>
        /// This String stores the path to the /VALLEVEX/ folder where the LockedFiles are stored.
        /// </summary>
        public static string LockedPath;

        /// <summary>
        /// Raised when changed settings are to be applied, so open editors reload what the
        /// settings point at.
        /// </summary>
        public static event EventHandler ApplyingChangesRequested;

        /// <summary>
        /// The amplitude measurements of the open study; nothing in the program fills them yet, so
        /// the report menu never waits for a confirmed report because of them.
        /// </summary>
        public static class Measurement
        {
            public static double[] AmplitudeValues;
        }

        public static void RequestApplyingChanges()
        {
            EventHandler handler = ApplyingChangesRequested;
            if (handler != null)
                handler(null, EventArgs.Empty);
        }

        /// <summary>
        /// This method deletes all data of the currently loaded Setup.
        /// </summary>
        public static void ResetAll()
        {
            ResetDpProperties(CurrentSetup);
        }

        /// <summary>
        /// This method deletes all ValueProperties properties for the handed DepObj.
        /// </summary>
        /// <param name="DpObj">The DependencyObject with values to delete.</param>
        public static void ResetDpProperties(DependencyObject DpObj)
        {
            LocalValueEnumerator Enum = DpObj.GetLocalValueEnumerator();

            // Each property returned by the enumerator is cleared in turn.
            while (Enum.MoveNext())
            {
                DpObj.ClearValue(Enum.Current.Property);
            }
        }

        /// <summary>
        /// On first load, this Constructor initializes the global data and the folder paths.
        /// </summary>
        static ProgramData()
        {
            // Locked files live in an VALLEVEX folder beside the executable, not in a user or common
            // data folder.
            LockedPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VALLEVEX");
            LocalizedChnnelNames = new ChannelNames();
            CurrentSetup = new Report.Setup();

            // Where the demo file is stored
            DemoFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RenbeTor\ERS 3.0\";

            // Where the demo.doc file is stored
            DemoDocPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\RenbeTor\ERS 3.0\";

            // Expected MD5 hash as 32 uppercase hex characters.
            DemoMD5 = "050EB0C34B31EB77DF52289638C42F85";

            // Where the VALLEVEX Ressources are stored
            LockedDemoFilesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VALLEVEX");
        }
    }
}
