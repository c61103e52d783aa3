/*
 * Restores the default summary report template on disk from a resource embedded in the executing
 * assembly. The dialog method asks the user first and calls the override only on OK. The override
 * makes sure the template directory exists, then picks the resource for the current UI culture or
 * falls back to a default language. It deletes any existing template file and writes the resource
 * bytes in its place. The existence check uses the same path builder as the override, so both
 * refer to the same file.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.Windows;
using VALLEVEX.Data.Tools;
using Resources2;

namespace VALLEVEX.Controls
{
    public partial class DefaultReportTemplateManager
    {
        public DefaultReportTemplateManager()
        {
            RegisterInstance(this);
        }

        /// <summary>
        /// default summary template file base name
        /// </summary>
        private string DefaultSummaryTemplateFileBaseName
        {
            get
            {
                return StringTable.ubw(0x16C8);
            }
        }

        private string DefaultSummaryTemplateDefaultLanguage
        {
            get
            {
                return StringTable.ubw(0x16F8) as string;
            }
        }

        /// <summary>
        /// rewrite default summary template file with defualt predefined file
        /// </summary>
        public void OverrideDefaultSummaryTemplateDialog()
        {
            string strOverrideSummaryTemplate, strOverrideSummaryTemplateConfirm;

            // The message and the caption both come from the localization helper; the as string
            // casts leave either one null if the helper returns a value that is not a string.
            strOverrideSummaryTemplate = LocalizationHelper.GetLocalizedValue(StringTable.ubw(0x1700), StringTable.ubw(0x17A4)) as string;

            strOverrideSummaryTemplateConfirm = LocalizationHelper.GetLocalizedValue(StringTable.ubw(0x1864), StringTable.ubw(0x18F4)) as string;

            // Only OK proceeds; Cancel or closing the box leaves the existing file untouched.
            if (DispatherMessageBox.Show(strOverrideSummaryTemplate, strOverrideSummaryTemplateConfirm, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                OverrideDefaultSummaryTemplate();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// rewrite default summary template file with defualt predefined file
        /// </summary>
        public void OverrideDefaultSummaryTemplate()
        {
            Assembly assembly;
            CultureInfo ciCurr;
            string strResourceBaseName;
            Stream stream;

            // A failure to create the directory is traced and ends the call, so nothing is written
            // and the caller sees no exception.
            if (!Directory.Exists(ReportFileManger.ReportSummaryTemplateDirectory))
            {
                try
                {
                    Directory.CreateDirectory(ReportFileManger.ReportSummaryTemplateDirectory);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(StringTable.ubw(0x1930) + ReportFileManger.ReportSummaryTemplateDirectory + StringTable.ubw(0x1966) + ex.Message);
                    return;
                }
            }

            assembly = Assembly.GetExecutingAssembly();

            // The UI culture name, such as "de-DE", becomes the language segment of the resource
            // name.
            ciCurr = Thread.CurrentThread.CurrentUICulture;

            strResourceBaseName = GetDefaultTemplateResourceName(ciCurr.Name);

            stream = null;

            try
            {
                stream = assembly.GetManifestResourceStream(strResourceBaseName);

                // GetManifestResourceStream returns null when no resource has that name, so a
                // culture without its own template uses the default language's template instead.
                if (stream == null)
                {
                    strResourceBaseName = GetDefaultTemplateResourceName(DefaultSummaryTemplateDefaultLanguage);

                    stream = assembly.GetManifestResourceStream(strResourceBaseName);
                }

                string strDefaultTemplateFile;

                strDefaultTemplateFile = GetDefaultTemplateFullPath();

                // File.Delete does not throw for a missing file, and removing the file first is
                // required because FileMode.CreateNew throws when the file already exists.
                File.Delete(strDefaultTemplateFile);

                using (FileStream fileStr = new FileStream(strDefaultTemplateFile, FileMode.CreateNew, FileAccess.Write))
                {
                    byte[] buffer;

                    // The whole resource is buffered using its reported length and written in one
                    // call.
                    buffer = new byte[stream.Length];

                    stream.Read(buffer, 0, buffer.Length);

                    fileStr.Write(buffer, 0, buffer.Length);
                }
            }
            finally
            {
                // The resource stream is disposed even when deleting or writing throws; those
                // exceptions are not caught here and reach the caller.
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds the manifest resource name from table strings, the template base name, the given
        /// language and the template extension; the same table string comes before both the base
        /// name and the extension.
        /// </summary>
        private string GetDefaultTemplateResourceName(string strCurrentDefaultLanguage)
        {
            StringBuilder templateFullPathConstructor;
            string language;

            templateFullPathConstructor = new StringBuilder();

            templateFullPathConstructor.Append(StringTable.ubw(0x197C));
            templateFullPathConstructor.Append(StringTable.ubw(0x19DC));
            templateFullPathConstructor.Append(DefaultSummaryTemplateFileBaseName);

            language = strCurrentDefaultLanguage;

            templateFullPathConstructor.Append(StringTable.ubw(0x19E2));
            templateFullPathConstructor.Append(language);
            templateFullPathConstructor.Append(StringTable.ubw(0x19DC));
            templateFullPathConstructor.Append(ReportFileManger.TemplateFileExtention);

            return templateFullPathConstructor.ToString();
        }

        /// <summary>
        /// default report template defualt summary template path
        /// </summary>
        /// <returns></returns>
        internal string GetDefaultTemplateFullPath()
        {
            // The disk path has the same base name and extension as the resource name but no
            // language segment, so the template for every culture is written to this one file.
            StringBuilder templateFullPathConstructor;

            templateFullPathConstructor = new StringBuilder();

            templateFullPathConstructor.Append(ReportFileManger.ReportSummaryTemplateDirectory);
            templateFullPathConstructor.Append(StringTable.ubw(0x19E8));
            templateFullPathConstructor.Append(DefaultSummaryTemplateFileBaseName);
            templateFullPathConstructor.Append(StringTable.ubw(0x19DC));
            templateFullPathConstructor.Append(ReportFileManger.TemplateFileExtention);

            return templateFullPathConstructor.ToString();
        }

        /// <summary>
        /// determine whether default summary template file is exist
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultSummaryTemplateExist()
        {
            // Only checks for the file and never creates it; callers can use this to decide
            // whether the override is needed.
            return File.Exists(GetDefaultTemplateFullPath());
        }
    }
}
