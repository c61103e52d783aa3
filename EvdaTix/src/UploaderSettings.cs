/*
 * Holds the uploader's settings as an XML-serializable object rooted at an UploaderSettings
 * element, and answers string section/key reads and writes against its fields. Keys under the
 * "UploaderTransferCaller" section go to the nested TransferCaller object when one exists. The
 * keys enabled, CheckID and CheckOrderID go to the nested PatientValidation object. Every other
 * known key maps to the field of the same name. Unknown keys are ignored on save and give back the
 * caller's default on read, and the integer read parses the result of the string read.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace EvdaTix
{
    [XmlRoot("UploaderSettings")]
    public class UploaderSettings : ISettings
    {
        /// <summary>
        /// The element (and application) name of these settings in the settings file.
        /// </summary>
        public const string XML_ELEM = "UploaderSettings";

        /// <summary>
        /// Field names match the keys that SaveSetting and GetSetting accept, and the switches
        /// compare them case-sensitively.
        /// </summary>
        public string UploadName;
        public string ServerURL;
        public string FileDirectory;
        public string UserName;
        public string Password;
        public string DatabaseName;
        /// <summary>
        /// The interval fields are unsigned, so saving negative text such as "-5" throws in the
        /// conversion and the catch keeps the old value.
        /// </summary>
        public uint UploaderInterval;
        public string ZippedFileDirectory;
        public string SQLServer;
        public string LocalPath;
        public string Trusted;
        public string Time;
        public string DataDirectory;
        public String ValidateIN;
        public String ValidateOUT;
        public String InboxFileDirectory;
        public String OutboxFileDirectory;
        public String SQL_ACCESS;
        public String TxtFileDirectory;
        public uint UploaderIntervalRetry;
        /// <summary>
        /// Both nested objects are created by the constructor, so the null checks in SaveSetting
        /// and GetSetting matter only if these public fields are later set to null.
        /// </summary>
        public PatientValidation ValidatePatient;
        public TransferCaller TransferCaller;

        /// <summary>
        /// Initializer
        /// </summary>
        public UploaderSettings()
        {
            // Strings start empty rather than null, so GetSetting returns "" for a top-level text
            // key that was never saved; the nested objects' own fields still start null.
            UploadName = String.Empty;
            ServerURL = String.Empty;
            FileDirectory = String.Empty;
            UserName = String.Empty;
            Password = String.Empty; 
            DatabaseName = String.Empty; 
            UploaderInterval = 0;
            ZippedFileDirectory = String.Empty;
            SQLServer = String.Empty;
            LocalPath = String.Empty;
            Trusted = String.Empty;
            Time = String.Empty;
            DataDirectory = String.Empty;
            this.ValidateIN = "";
            this.ValidateOUT = "";
            this.InboxFileDirectory = "";
            this.OutboxFileDirectory = "";
            this.SQL_ACCESS = "";
            this.TxtFileDirectory = "";
            this.UploaderIntervalRetry = 0;            
            this.ValidatePatient = new PatientValidation();
            this.TransferCaller = new TransferCaller();
        }

        /// <summary>
        /// Save a setting
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Setting"></param>
        public void SaveSetting(string Section, string Key, string Setting)
        {
            string sSet = Setting;

            // Any conversion failure below is swallowed by the empty catch, so a bad number leaves
            // the previous value in place and the caller gets no signal.
            try
            {
                // The top-level switch is skipped only when the section is
                // "UploaderTransferCaller" and a TransferCaller exists. Any other section name,
                // including unknown ones, writes the top-level fields. With TransferCaller null,
                // the transfer caller's keys land on the top-level fields too.
                if (!(Section == "UploaderTransferCaller" && this.TransferCaller != null))
                switch (Key)
                {
                    case "UploaderIntervalRetry":
                        // An empty string keeps the current interval instead of resetting it; for
                        // example, saving "" after "30" leaves 30.
                        if (Setting != "")
                        {
                            UploaderIntervalRetry = Convert.ToUInt32(Setting);
                        }
                        break;
                    case "UploadName":
                        UploadName = sSet;
                        break;
                    case "ServerURL":
                        ServerURL = sSet;
                        break;
                    case "FileDirectory":
                        FileDirectory = sSet;
                        break;
                    case "UserName":
                        UserName = sSet;
                        break;
                    case "Password":
                        Password = sSet;
                        break;
                    case "DatabaseName":
                        DatabaseName = sSet;
                        break;
                    case "UploaderInterval":
                        if (Setting != "")
                        {
                            UploaderInterval = System.Convert.ToUInt32(Setting);
                        }
                        break;
                    case "ZippedFileDirectory":
                        ZippedFileDirectory = sSet;
                        break;
                    case "SQLServer":
                        SQLServer = sSet;
                        break;
                    case "LocalPath":
                        LocalPath = sSet;
                        break;
                    case "Trusted":
                        Trusted = sSet;
                        break;
                    case "SQL_ACCESS":
                        SQL_ACCESS = sSet;
                        break;
                    case "TxtFileDirectory":
                        TxtFileDirectory = sSet;
                        break;
                    case "DataDirectory":
                        DataDirectory = sSet;
                        break;                    
                    case "ValidateIN":
                        this.ValidateIN = sSet;
                        break;
                    case "ValidateOUT":
                        this.ValidateOUT = sSet;
                        break;
                    case "InboxFileDirectory":
                        this.InboxFileDirectory = sSet;
                        break;
                    case "OutboxFileDirectory":
                        this.OutboxFileDirectory = sSet;
                        break;
                    case "Time":
                        Time = sSet;                        
                        break;
                    // These three keys are stored only on the patient check object, in any section
                    // but the transfer caller's.
                    case "enabled":
                    case "CheckID":
                    case "CheckOrderID":
                        // With ValidatePatient null these keys are dropped without any error.
                        if (this.ValidatePatient != null)
                        {
                            this.ValidatePatient.SaveSetting(Key, sSet);
                        }
                        break;
                }

                // This runs after the switch, which is skipped for this section, so a key that
                // also exists at the top level is written only here. For example, "ServerURL" saved under
                // "UploaderTransferCaller" updates ServerURL in TransferCaller alone.
                if (Section.Equals("UploaderTransferCaller") && this.TransferCaller != null)
                {
                    this.TransferCaller.SaveSetting(Key, Setting);
                }

            }
            catch { }
        }

        public void SaveSetting(string Section, string Key, int Setting)
        {
        }

        /// <summary>
        /// Get a specific setting
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Default"></param>
        /// <returns></returns>
        public string GetSetting(string Section, string Key, string Default)
        {
            // Default comes back unchanged for a section other than "UploaderSettings", the
            // transfer caller's or "", and for any unknown key; for example, GetSetting("Other",
            // "ServerURL", "x") returns "x".
            string value = Default;

            // name of transfercaller section in settings file
            String sTransferCaller = "UploaderTransferCaller";

            // transferring utility settings?
            if (Section.Equals(sTransferCaller) && (this.TransferCaller != null))
            {
                // This returns the TransferCaller field as stored, so a key it knows but that was
                // never set comes back null, not Default.
                value = this.TransferCaller.GetSetting(Key, Default);                    
                return value;
            }
            // The transfer caller's section name reaches this test only when TransferCaller is
            // null, so its keys then read the top-level fields.
            if (Section.Equals("UploaderSettings") || Section.Equals(sTransferCaller) || Section == "")
            {
                switch (Key)
                {
                    case "UploadName": { value = UploadName; break; }
                    case "ServerURL": { value = ServerURL; break; }
                    case "FileDirectory": { value = FileDirectory; break; }
                    case "UserName": { value = UserName; break; }
                    case "Password": { value = Password; break; }
                    case "DatabaseName": { value = DatabaseName; break; }
                    // Numbers are always turned into text, so an interval never saved reads as "0"
                    // rather than Default.
                    case "UploaderInterval": { value = UploaderInterval.ToString(); break; }
                    case "ZippedFileDirectory": { value = ZippedFileDirectory; break; }
                    case "SQLServer": { value = SQLServer; break; }
                    case "LocalPath": { value = LocalPath; break; }
                    case "Trusted": { value = Trusted; break; }
                    case "Time": { value = Time; break; }
                    case "DataDirectory": { value = DataDirectory; break; }
                    case "ValidateIN": { value = ValidateIN; break; }
                    case "ValidateOUT": { value = ValidateOUT; break; }
                    case "InboxFileDirectory": { value = InboxFileDirectory; break; }
                    case "OutboxFileDirectory": { value = OutboxFileDirectory; break; }
                    case "SQL_ACCESS": { value = SQL_ACCESS; break; }
                    case "TxtFileDirectory": { value = TxtFileDirectory; break; }
                    case "UploaderIntervalRetry": { value = UploaderIntervalRetry.ToString(); break; }
                    case "enabled":
                    case "CheckID":
                    case "CheckOrderID":
                        {
                            if (this.ValidatePatient != null)
                            {
                                // PatientValidation fields start null, so on a fresh object these
                                // keys read null even though a Default was passed.
                                value = ValidatePatient.GetSetting(Key, Default);
                            }
                            break;
                        }
                }
            }
            // return value
            return value;
        }

        /// <summary>
        /// Parses the string read; text that is not an Int32, such as a Trusted value of "yes" or
        /// an UploaderInterval above 2147483647, falls back to Default.
        /// </summary>
        public int GetSetting(string Section, string Key, int Default)
        {
            try
            {
                // Passing Default as text means an unknown key or section yields Default itself
                // after the round trip.
                return Convert.ToInt32(GetSetting(Section, Key, Default.ToString()));
            }
            catch { return (Default); }
        }    
    }

    /// <summary>
    /// Holds the patient check values as raw text; with no constructor, each field stays null until
    /// SaveSetting or deserialization sets it.
    /// </summary>
    public class PatientValidation
    {
        /// <summary>
        /// The XML serializer writes enabled as an attribute of the element and the other two
        /// fields as child elements.
        /// </summary>
        [XmlAttribute]
        public string enabled;
        public string CheckID;
        public string CheckOrderID;

        /// <summary>
        /// Unknown keys return d; known keys return the field even when it is null.
        /// </summary>
        internal String GetSetting(String k, String d) {
            String v = d;

            if (k == "enabled")
            {
                v = enabled;
            }
            else if (k == "CheckID")
            {
                v = CheckID;
            }
            else if (k == "CheckOrderID")
            {
                v = CheckOrderID;
            }

            return (v);
        }
		
        /// <summary>
        /// Any key other than these three is ignored.
        /// </summary>
        internal void SaveSetting(string k, string s)
        {
            switch (k)
            {
                case "CheckID":
                    CheckID = s;
                    break;
                case "CheckOrderID":
                    CheckOrderID = s;
                    break;
                case "enabled":
                    enabled = s;
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the transfer caller's own connection values, which UploaderSettings reads and writes
    /// under the "UploaderTransferCaller" section. enabled is serialized as an XML attribute, the
    /// rest as child elements, and all of them start null.
    /// </summary>
    public class TransferCaller {

        [XmlAttribute]
        public string enabled;
        public string ServerURL;
        public string UserName;
        public string Password;
        public string FileDirectory;
        public string ProtocolType;

        internal string GetSetting( string k, string d ) {
            // Every branch replaces this empty start, so d comes back only for an unrecognised
            // key.
            string v = "";

            if (k == "enabled")
            {
                v = enabled;
            }
            else if (k == "ServerURL")
            {
                v = ServerURL;
            }
            else if (k == "UserName")
            {
                v = UserName;
            }
            else if (k == "Password")
            {
                v = Password;
            }
            else if (k == "FileDirectory")
            {
                v = FileDirectory;
            }
            else if (k == "ProtocolType")
            {
                v = ProtocolType;
            }
            else
            {
                v = d;
            }
            return (v);
        }

        /// <summary>
        /// Takes the same keys as GetSetting; any other key is ignored here and never reaches
        /// UploaderSettings' top-level fields.
        /// </summary>
        internal void SaveSetting(string k, string s)
        {
            switch (k)
            {
                case "ServerURL":
                    ServerURL = s;
                    break;
                case "UserName":
                    UserName = s;
                    break;
                case "Password":
                    Password = s;
                    break;
                case "FileDirectory":
                    FileDirectory = s;
                    break;
                case "ProtocolType":
                    ProtocolType = s;
                    break;
                case "enabled":
                    enabled = s;
                    break;
            }
        }

    }

}
