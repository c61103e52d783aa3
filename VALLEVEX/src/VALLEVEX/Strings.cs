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

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("VALLEVEX.Strings", typeof(Strings).Assembly);
                return resourceMan;
            }
        }

        internal static string StrECG
        {
            get { return ResourceManager.GetString("StrECG"); }
        }

        internal static string printing_success
        {
            get { return ResourceManager.GetString("printing_success"); }
        }

        internal static string printing_error
        {
            get { return ResourceManager.GetString("printing_error"); }
        }

        internal static string StrCompleted
        {
            get { return ResourceManager.GetString("StrCompleted"); }
        }

        internal static string StrWindowSize
        {
            get { return ResourceManager.GetString("StrWindowSize"); }
        }

        internal static string StrMarkFormat
        {
            get { return ResourceManager.GetString("StrMarkFormat"); }
        }

        internal static string sec
        {
            get { return ResourceManager.GetString("sec"); }
        }

        internal static string mm_sec
        {
            get { return ResourceManager.GetString("mm_sec"); }
        }

        internal static string OpenFile
        {
            get { return ResourceManager.GetString("OpenFile"); }
        }

        internal static string SaveFile
        {
            get { return ResourceManager.GetString("SaveFile"); }
        }

        internal static string FilesFilter
        {
            get { return ResourceManager.GetString("FilesFilter"); }
        }

        internal static string SelectFileToDelete
        {
            get { return ResourceManager.GetString("SelectFileToDelete"); }
        }

        internal static string DeleteFile
        {
            get { return ResourceManager.GetString("DeleteFile"); }
        }

        internal static string ConfirmFileDeletion
        {
            get { return ResourceManager.GetString("ConfirmFileDeletion"); }
        }

        internal static string ReportTemplateFileExtension
        {
            get { return ResourceManager.GetString("ReportTemplateFileExtension"); }
        }


        internal static string PleaseSelectEventsMessage
        {
            get { return ResourceManager.GetString("PleaseSelectEventsMessage"); }
        }





        internal static string LabelPrintDate
        {
            get { return ResourceManager.GetString("LabelPrintDate"); }
        }


        internal static string LabelPage
        {
            get { return ResourceManager.GetString("LabelPage"); }
        }

        internal static string LabelOf
        {
            get { return ResourceManager.GetString("LabelOf"); }
        }
    }
}
