using System;

namespace EvdaTix
{
    public partial class FromXmlFile
    {
        // The section names, each the element of its store in the settings file.
        public const string EXTERNAL_HIS_SETTINGS_SECTION = "External_HIS";
        public const string DALLEDOR_SETTINGS_SECTION = "DALLEDORSettings";
        public const string OPTIONS_SETTINGS_SECTION = "Options";
        public const string UPLOADER_SETTINGS_SECTION = "UploaderSettings";
        public const string SERVICE_SETTINGS_SECTION = "ServiceSettings";
        public const string WEB_SERVICE_SETTINGS_SECTION = "WebServiceSettings";
    }
}
