/*
 * Holds settings read from an External_HIS XML document as a tree of serializable objects, and
 * answers section and key string lookups against them. External_HIS.GetSetting picks a child
 * object by section name and hands the key to that child's lookup. NAMER_SETTINGS passes unmatched
 * keys on to its WebService, and HL7_SETTINGS passes empty results on to its SharedFolder. Each
 * lookup starts from the caller's Default and replaces it only when a key matches, so a missing
 * section object or an unknown key yields Default. Constructors seed the fields that XmlSerializer
 * leaves untouched when the matching XML is absent.
 */
using System;

namespace EvdaTix
{
    public class ViewSetting
    {
        public ViewSetting() { }

        public void SaveSetting(string Section, string Key, string Setting) { }
        public void SaveSetting(string Section, string Key, int Setting) { }

        public string GetKeyValue(string Key, string Default) { return ""; }

        public int GetSetting(string Section, string Key, int Default) { return 0; }
    }

    /// <summary>
    /// Makes External_HIS the top element that XmlSerializer reads and writes; public fields
    /// without attributes become child elements named after the field.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("External_HIS")]
    public class External_HIS: ISettings
    {
        /// <summary>
        /// The constructor does not create these four section objects, so each stays null unless
        /// its element appears in the XML, and GetSetting then returns Default for that section.
        /// </summary>
        public NAMER_SETTINGS NAMER;
        public HL7_SETTINGS HL7;
        public EXPORTPATIENT ExportPatList;
        public EXPORTRALLAVIOPATIENT ValidatePatientInWebservice;
        public External_HIS() { }
        ~External_HIS() { }

        public void SaveSetting(string Section, string Key, string Setting) { }
        public void SaveSetting(string Section, string Key, int Setting) { }

        /// <summary>
        /// Routes a lookup by exact, case-sensitive section name, and an unrecognised section
        /// returns Default unchanged. Section must be non-null, because Equals is called on it with
        /// no catch. Example: GetSetting("NAMER", "ValidatePatientInNamer", "d") returns NAMER's
        /// attribute value, or "d" if NAMER is null.
        /// </summary>
        public string GetSetting(string Section, string Key, string Default)
        {
            string res = Default;
            if (Section.Equals("NAMER"))
            {
                if (NAMER != null)
                {
                    res = NAMER.GetKeyValue(Key, Default);
                }
            }
            else if (Section.Equals("HL7_Settings"))
            {
                if (HL7 != null)
                {
                    res = HL7.GetSetting(Key, Default);
                }

            }
            else if (Section.Equals("EXPORT_PATIENT_LIST_SETTINGS"))
            {
                if (ExportPatList != null)
                {
                    res = ExportPatList.GetSetting(Key, Default);
                }

            }
            else if (Section.Equals("RALLAVIOPATIENT"))
            {
                if (ValidatePatientInWebservice != null)
                {
                    // EXPORTRALLAVIOPATIENT is not shown here, so its lookup rules are not assumed
                    // to match the other sections.
                    res = ValidatePatientInWebservice.GetSetting(Key, Default);
                }

            }
            return res;
        }

        public int GetSetting(string Section, string Key, int Default) { return 0; }
    }

    public class NAMER_SETTINGS
    {
        /// <summary>
        /// Serialized as an attribute on the NAMER element rather than as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string ValidatePatientInNamer;
        public WebService WebService;
        /// <summary>
        /// Seeds defaults that survive deserialization when the XML omits them; creating WebService
        /// here lets GetKeyValue delegate even when the XML has no WebService element.
        /// </summary>
        public NAMER_SETTINGS()
        {
            //init XmlAttribute value
            ValidatePatientInNamer = Constant.Auth;
            this.WebService = new WebService();
        }

        /// <summary>
        /// Answers ValidatePatientInNamer itself and sends every other key to
        /// WebService.GetSetting, which returns Default for keys it does not know. A null Key
        /// throws on Equals, and the empty catch then returns Default.
        /// </summary>
        internal string GetKeyValue(string Key, string Default)
        {
            string res = Default;
            try
            {
                if (Key.Equals("ValidatePatientInNamer"))
                {
                    res = ValidatePatientInNamer;
                }
                else if (WebService != null)
                {
                    res = WebService.GetSetting(Key, Default);
                }
            }
            catch { }
            return res;
        }
    }

    public class HL7_SETTINGS
    {
        [System.Xml.Serialization.XmlAttribute]
        public string enabled;
        public SharedFolder SharedFolder;
        public string DalledorApplication;
        public string DalledorFacility;
        public string ExternalApplication;
        public string ExternalFacility;
        /// <summary>
        /// enabled starts from Constant.Enable_HIS and the four strings start empty, so lookups of
        /// those four keys fall through to SharedFolder until the XML fills them.
        /// </summary>
        public HL7_SETTINGS()
        {
            //init XmlAttribute value
            enabled = Constant.Enable_HIS;
            this.SharedFolder = new SharedFolder();
            DalledorApplication = "";
            DalledorFacility = "";
            ExternalApplication = "";
            ExternalFacility = "";
        }

        /// <summary>
        /// Matches the key against HL7's own fields by switch on Constant values, so callers must
        /// pass those same strings as keys.
        /// </summary>
        internal string GetSetting(string Key, string Default)
        {
            string res = Default;
            try
            {
                switch (Key)
                {
                    case "enabled":
                        res = enabled;
                        break;
                    case Constant.HIS_DALLEDOR_Application_Field_Name:
                        res = DalledorApplication;
                        break;
                    case Constant.HIS_External_Application_Field_Name:
                        res = ExternalApplication;
                        break;
                    case Constant.HIS_DALLEDOR_Facility_Field_Name:
                        res = DalledorFacility;
                        break;
                    case Constant.HIS_External_Facility_Field_Name:
                        res = ExternalFacility;
                        break;
                    default:
                        break;
                }

                // An empty result, whether the key matched a field holding "" or matched nothing,
                // falls through to the shared folder lookup, so a blank DalledorApplication is
                // answered by SharedFolder with Default for unknown keys.
                if (res.Equals("") && this.SharedFolder != null)
                {
                    res = this.SharedFolder.GetSetting(Key, Default);
                }
            }
            catch { }
            // If the matched field is null, res.Equals throws, the empty catch swallows it and
            // that null is returned without the SharedFolder lookup.
            return res;
        }
    }

    public class WebService
    {
        [System.Xml.Serialization.XmlAttribute]
        public string SendPdfLinkToNamer;
        public string URL;
        public string NAMER_USER;
        public string NAMER_PASS;
        public string PARAM_FROM_FILE;
        public string Institution;
        public string orgid;
        public string doccategory;
        public string doccategory_ver;
        public string employee_resp;
        public string MOVENUMBER;

        /// <summary>
        /// Every field starts as an empty string, so a known key returns "" rather than Default
        /// when the XML lacks that element.
        /// </summary>
        public WebService()
        {
            //init XmlAttribute value
            SendPdfLinkToNamer = "";
            URL = "";
            NAMER_USER = "";
            NAMER_PASS = "";
            PARAM_FROM_FILE = "";
            Institution = "";
            orgid = "";
            doccategory = "";
            doccategory_ver = "";
            employee_resp = "";
            MOVENUMBER = "";
        }
        ~WebService() { }

        /// <summary>
        /// Has no try/catch; a null Key reaches the default case, and Default is returned
        /// unchanged.
        /// </summary>
        internal string GetSetting(string Key, string Default)
        {
            string res = Default;
            switch (Key)
            {
                case Constant.WEBSERVICE_URL_Field:
                    res = URL;
                    break;
                case Constant.WEBSERVICE_NAMER_USER_Field:
                    res = NAMER_USER;
                    break;
                case Constant.WEBSERVICE_NAMER_PASS_Field:
                    res = NAMER_PASS;
                    break;
                case Constant.WEBSERVICE_PARAM_FROM_FILE_Field:
                    res = PARAM_FROM_FILE;
                    break;
                case Constant.WEBSERVICE_Institution_Field:
                    res = Institution;
                    break;
                case Constant.WEBSERVICE_orgid_Field:
                    res = orgid;
                    break;
                case Constant.WEBSERVICE_doccategory_Field:
                    res = doccategory;
                    break;
                case Constant.WEBSERVICE_doccategory_ver_Field:
                    res = doccategory_ver;
                    break;
                case Constant.WEBSERVICE_employee_resp_Field:
                    res = employee_resp;
                    break;
                case Constant.WEBSERVICE_MOVENUMBER_Field:
                    res = MOVENUMBER;
                    break;
                case Constant.WEBSERVICE_SendPdfLinkToNamer_Field:
                    res = SendPdfLinkToNamer;
                    break;
                default:
                    break;
            }
            return res;
        }
    }

    /// <summary>
    /// No constructor seeds these fields, so any field whose element is missing from the XML stays
    /// null, and GetSetting returns that null for a matching key.
    /// </summary>
    public class SharedFolder
    {
        [System.Xml.Serialization.XmlAttribute]
        public string shf_enabled;
        public string HL7_Inbox;
        public string HL7_Outbox;

        ~SharedFolder()
        {
        }

        /// <summary>
        /// Maps the inbox, outbox and mode keys to their fields; any other key returns Default,
        /// which is how an unmatched HL7_SETTINGS lookup still ends in the caller's Default.
        /// </summary>
        internal string GetSetting(string Key, string Default)
        {
            string res = Default;

            switch (Key)
            {
                case Constant.Shared_Folder_Inbox_Folder_Field:
                    res = HL7_Inbox;
                    break;
                case Constant.Shared_Folder_Outbox_Folder_Field:
                    res = HL7_Outbox;
                    break;
                case Constant.Shared_Folder_Mode_Field:
                    res = shf_enabled;
                    break;
                default:
                    break;
            }
            return res;
        }
    }

    public class EXPORTPATIENT
    {
        [System.Xml.Serialization.XmlAttribute]
        public string enabled;
        public string SourcePatList;
        public string DestinPatList;
        /// <summary>
        /// All three fields start empty, so a matched key returns "" rather than Default when the
        /// XML omits its element.
        /// </summary>
        public EXPORTPATIENT()
        {
            //init XmlAttribute value
            enabled = "";
            SourcePatList = "";
            DestinPatList = "";
        }

        /// <summary>
        /// The "enabled" key is matched by literal text, while the folder keys use Constant names;
        /// any other key returns Default.
        /// </summary>
        internal string GetSetting(string Key, string Default)
        {
            string res = Default;

            switch (Key)
            {
                case "enabled":
                    res = enabled;
                    break;
                case Constant.Exportpat_Source_Patient_List_Folder_Name_Field:
                    res = SourcePatList;
                    break;
                case Constant.Exportpat_Destination_Patient_List_Folder_Name_Field:
                    res = DestinPatList;
                    break;
                default:
                    break;
            }
            return res;
        }
    }
}
