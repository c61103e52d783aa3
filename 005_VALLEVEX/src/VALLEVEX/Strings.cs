using System.Globalization;
using System.Resources;

namespace VALLEVEX
{
    /// <summary>
    /// The "Strings" dictionary (Strings.resx): texts of the report printing and of the summary
    /// template files, looked up in the current UI culture.
    /// </summary>
    internal class Strings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("VALLEVEX.Strings", typeof(Strings).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string StrECG
        {
            get { return ResourceManager.GetString("StrECG", resourceCulture); }
        }

        internal static string printing_success
        {
            get { return ResourceManager.GetString("printing_success", resourceCulture); }
        }

        internal static string printing_error
        {
            get { return ResourceManager.GetString("printing_error", resourceCulture); }
        }

        internal static string StrCompleted
        {
            get { return ResourceManager.GetString("StrCompleted", resourceCulture); }
        }

        internal static string StrWindowSize
        {
            get { return ResourceManager.GetString("StrWindowSize", resourceCulture); }
        }

        internal static string StrMarkFormat
        {
            get { return ResourceManager.GetString("StrMarkFormat", resourceCulture); }
        }

        internal static string sec
        {
            get { return ResourceManager.GetString("sec", resourceCulture); }
        }

        internal static string mm_sec
        {
            get { return ResourceManager.GetString("mm_sec", resourceCulture); }
        }

        internal static string OpenFile
        {
            get { return ResourceManager.GetString("OpenFile", resourceCulture); }
        }

        internal static string SaveFile
        {
            get { return ResourceManager.GetString("SaveFile", resourceCulture); }
        }

        internal static string FilesFilter
        {
            get { return ResourceManager.GetString("FilesFilter", resourceCulture); }
        }

        internal static string SelectFileToDelete
        {
            get { return ResourceManager.GetString("SelectFileToDelete", resourceCulture); }
        }

        internal static string DeleteFile
        {
            get { return ResourceManager.GetString("DeleteFile", resourceCulture); }
        }

        internal static string ConfirmFileDeletion
        {
            get { return ResourceManager.GetString("ConfirmFileDeletion", resourceCulture); }
        }

        internal static string ReportTemplateFileExtension
        {
            get { return ResourceManager.GetString("ReportTemplateFileExtension", resourceCulture); }
        }


        internal static string PleaseSelectEventsMessage
        {
            get { return ResourceManager.GetString("PleaseSelectEventsMessage", resourceCulture); }
        }





        internal static string LabelPrintDate
        {
            get { return ResourceManager.GetString("LabelPrintDate", resourceCulture); }
        }


        internal static string LabelPage
        {
            get { return ResourceManager.GetString("LabelPage", resourceCulture); }
        }

        internal static string LabelOf
        {
            get { return ResourceManager.GetString("LabelOf", resourceCulture); }
        }
    }
}
