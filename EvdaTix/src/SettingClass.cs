using System;
using System.Xml.Serialization;


namespace EvdaTix
{
    #region DALLEDOR Settings

    [XmlRoot("DALLEDORSettings")]
    public class DALLEDORSettings : ISettings
    {
        //Destination Workspace, empty for autostart, must be relative in Spiro Version
        public Workspace Workspace;

        //Codepage
        public String GDT_CodePage;
        //Optional: GDT import to a Database
        public GDT_Import GDT_Import;
        //Optional: GDT export to GDT file(s)
        public GDT_Export GDT_Export;


        public DALLEDORSettings()
        {
        }

        #region ISettings member

        public void SaveSetting(string Section, string Key, string Setting)
        {
            ISettings myConfig = null;

            // Keys are matched in upper case, so callers may pass any case. Sections are not
            // normalised.
            Key = Key.ToUpper();
            //Special for Codepage
            if (Key == "CODEPAGE")
            {
                this.GDT_CodePage=Setting;
            }
            initSettingObject(ref myConfig, Section);

            // Saves to an unknown section, or to one that is not loaded, are dropped silently.
            if (myConfig == null)
            {
                return;
            }
            myConfig.SaveSetting(Section, Key, Setting);

        }
        /// <summary>
        /// Integer values cannot be stored. Callers must pass them as strings, which the int
        /// GetSetting parses back.
        /// </summary>
        public void SaveSetting(string Section, string Key, int Setting)
        {
            return;	// not allowed
        }

        public string GetSetting(string Section, string Key, string Default)
        {
            ISettings myConfig = null;
            Key = Key.ToUpper();

            // For CODEPAGE the stored code page replaces Default. It is returned when the section
            // is unknown or has no object, and also when the section object does not know the key.
            if (Key == "CODEPAGE")
            {
                Default = GDT_CodePage;
            }
            initSettingObject(ref myConfig, Section);

            if (myConfig == null)
            {
                return Default;
            }

            // Section is passed empty because the sub objects select only by Key.
            return myConfig.GetSetting("", Key, Default);
        }

        /// <summary>
        /// If the Section is unknown, setobj keeps whatever the caller passed in, which is null at
        /// both call sites. The match is exact and case-sensitive, unlike Key. A known section
        /// whose field was never assigned or deserialized also gives null, because the constructor
        /// creates no sub objects.
        /// </summary>
        public void initSettingObject(ref ISettings setobj, String Section)
        {
            if (Section.Equals("MAIN"))
            {
                setobj = (ISettings)Workspace;
                return;
            }
            if (Section.Equals("GDT_IMPORT"))
            {
                setobj = (ISettings)GDT_Import;
                return;
            }
            if (Section.Equals("GDT_EXPORT"))
            {
                setobj = (ISettings)GDT_Export;
                return;
            }
            return;	//not found
        }

        /// <summary>
        /// Parses the string value as unsigned and then casts it to int, so "4294967295" comes back
        /// as -1. "TRUE" in any case gives 1 and "FALSE" gives 0. Other text that is not a number,
        /// or is negative, throws inside the try and leaves the Default.
        /// </summary>
        public int GetSetting(String Section, String Key, int Default)
        {
            uint returnvalue = (uint)Default;
            String temp = "";

            try
            {
                // Goes through the string lookup so the CODEPAGE and section handling apply to
                // numbers too.
                temp = GetSetting(Section, Key, Default.ToString());
                temp = temp.ToUpper();
                switch (temp)
                {
                    case "TRUE":
                        {
                            returnvalue = (uint)(1);
                            break;
                        }
                    case "FALSE":
                        {
                            returnvalue = (uint)(0);
                            break;
                        }
                    default:
                        {
                            returnvalue = System.Convert.ToUInt32(temp);
                            break;
                        }
                }
            }
            catch { }

            // A negative Default passes through the uint round trip unchanged: -5 becomes
            // 4294967291 and then -5 again.
            return (int)returnvalue;	//prefix uint for value if higher than 0x7F...0x7FFFFFFF
        }

        #endregion
    }
    #endregion
    #region From class Workspace

    //Destination Workspace, empty for autostart, must be relative in Spiro Version
    public class Workspace : ISettings	//used by FrontEnd
    {
        /// <summary>
        /// Only AcrobatReader is written as an XML attribute. The following fields become child
        /// elements.
        /// </summary>
        [XmlAttribute]
        public string AcrobatReader;	//Programm to display PDF Files
        public string NBP;			//Executable for spirometry
        public string NBP_database;		//Database file for spirometry
        public string OscarBP;		//Executable for spirometry (alternative)
        public string CheckNETKey;		//Programm to check for the CheckNET Key
        public string NSpiro;		//Spiro Datei
        public string NSpiro_GDT;		//NSpiro GDT Datei
        public string Export_XMLFile;		//XML Datei für den FDA
        public string Import_XMLFile;		//XML Datei für den FDA
        public string FDA_XMLViewer;		//Programm to display the FDA XML (XSLT) Files

        /// <summary>
        /// Every path starts as an empty string, so a lookup of a known key returns "" rather than
        /// null before anything is saved.
        /// </summary>
        public Workspace()
        {
            AcrobatReader = "";
            NBP = "";
            OscarBP = "";
            CheckNETKey = "";
            NSpiro = "";
            NSpiro_GDT = "";
            Export_XMLFile = "";
            Import_XMLFile = "";
            FDA_XMLViewer = "";
            NBP_database = "";
        }

        #region ISettings member

        //non virtutal
		public void SaveSetting(String Section, String Key, String Setting)
		{
			Key = Key.ToUpper();

			// Keys that are not listed here are ignored without notice.
			switch (Key)
			{
			    case "ACROBATREADER":	this.AcrobatReader=Setting;
				    break;
			    case "SPEICHERN":		this.NBP=Setting;
				    break;
			    case "DATABASENAME":	this.NBP_database=Setting;
				    break;
			    case "SAVEFILENAME":	this.OscarBP=Setting;
				    break;
			    case "CHECKNET":		this.CheckNETKey=Setting;
				    break;

			    case "TARGETWORKATIONPROGRAMNAME":	this.NSpiro=Setting;
				    break;
			    case "GDTWORKSPACEOUTPUT":	this.NSpiro_GDT=Setting;
				    break;
			    case "EDGARTERMIBUFILE":	this.Export_XMLFile=Setting;
				    break;
			    case "EDGARPATIENTFILE":	this.Import_XMLFile=Setting;
				    break;
			    case "XMLVIEWER":	this.FDA_XMLViewer=Setting;
				    break;				
				default:
                    return;
			}

		}

        public void SaveSetting(String Section, String Key, int Default)
		{
            //not in use any more
        }
        //non virtutal
        public String GetSetting(String Section, String Key, String Default)
        {
            String temp=Default;
            Key = Key.ToUpper();

            switch (Key)
            {
                case "ACROBATREADER": temp = this.AcrobatReader;
                    break;
                case "SPEICHERN": temp = this.NBP;
                    break;
                case "DATABASENAME":	temp = this.NBP_database;
                    break;
                case "SAVEFILENAME": temp = this.OscarBP;
                    break;
                case "CHECKNET": temp = this.CheckNETKey;
                    break;

                case "TARGETWORKATIONPROGRAMNAME": temp = this.NSpiro;
                    break;
                case "GDTWORKSPACEOUTPUT": temp = this.NSpiro_GDT;
                    break;
                case "EDGARTERMIBUFILE": temp = this.Export_XMLFile;
                    break;
                case "EDGARPATIENTFILE": temp = this.Import_XMLFile;
                    break;
                case "XMLVIEWER": temp = this.FDA_XMLViewer;
                    break;
                default:
                    break;
            }

            return temp;

        }

		/// <summary>
		/// Always returns 0. Numeric reads go through DALLEDORSettings, which parses the string
		/// overload.
		/// </summary>
		public  int GetSetting(String Section, String Key, int Default)
		{

			return 0;
		}

		#endregion


	}
    #endregion

    #region From class GDT_Import
    public class GDT_Import : ISettings
    {
        /// <summary>
        /// Serialized as an attribute of the GDT_Import element.
        /// </summary>
        [XmlAttribute]
        public string enabled;
        public string GDT_InputToken;
        public string GDT_InputFolder;

        public string GDT_User;     //DB only
        public GDT_Import()
        {
            // The flag is kept as text. The int GetSetting of DALLEDORSettings turns "TRUE" into 1.
            enabled = "false";
            GDT_InputToken="";
            GDT_InputFolder="";
            GDT_User = "";
        }

        #region ISettings member

        //non virtutal
        public void SaveSetting(String Section, String Key, String Setting)
        {
            Key = Key.ToUpper();

            switch (Key)
            {
                case "ENABLED": enabled=Setting;
                    break;
                case "GDT_TOKEN": GDT_InputToken=Setting;
                    break;
                case "INPUTFOLDER": GDT_InputFolder=Setting;
                    break;
                case "GDT_USER": GDT_User=Setting;
                    break;
                default:
                    return;
            }

        }
        public void SaveSetting(String Section, String Key, int Setting)
        {
            return;
        }

        //non virtutal
        public String GetSetting(String Section, String Key, String Default)
        {
            String temp = Default;

            Key=Key.ToUpper();

            switch (Key)
            {
                // Returns the stored flag directly and never the Default.
                case "ENABLED": return enabled;
                case "GDT_TOKEN": temp = GDT_InputToken;
                break;
                case "INPUTFOLDER": temp = GDT_InputFolder;
                    break;
                case "GDT_USER": temp = GDT_User;
                    break;
                // Unknown keys return the caller's Default.
                default:
                    return temp;
            }


            return temp;

        }
        /// <summary>
        /// Always returns 0 whatever the key. Read flags through the DALLEDORSettings int overload
        /// instead.
        /// </summary>
        public int GetSetting(String Section, String Key, int Default)
        {
            return 0;
        }

        #endregion
    }
    #endregion

    #region From class GDT_Export
    //only export to files (not SQL as it is dynamic) from 2.4 onwards
    public class GDT_Export : ISettings
    {
        [XmlAttribute]
        public string enabled;
        public string GDT_OutputToken;
        public string GDT_OutputFolder;

        public GDT_Export()
        {
            // Export is off until a string is saved under ENABLED.
            enabled = "false";
            GDT_OutputToken="";
            GDT_OutputFolder="";
        }

        #region ISettings member

        //non virtutal
        public void SaveSetting(String Section, String Key, String Setting)
        {
            Key = Key.ToUpper();

            switch (Key)
            {
                case "ENABLED":	enabled=Setting;
                    break;
                case "GDT_TOKEN": GDT_OutputToken=Setting;
                    break;
                case "OUTPUTFOLDER": GDT_OutputFolder=Setting;
                    break;
                default:
                    return;
            }

            return;
        }
        public void SaveSetting(String Section, String Key, int Setting)
        {
            return;
        }

        //non virtutal
        public String GetSetting(String Section, String Key, String Default)
        {
            String temp=Default;

            Key=Key.ToUpper();

            switch (Key)
            {
                // Returns the stored flag directly and never the Default.
                case "ENABLED": return enabled;
                case "GDT_TOKEN": temp = GDT_OutputToken;
                    break;
                case "OUTPUTFOLDER": temp = GDT_OutputFolder;
                    break;
                // Unknown keys return the caller's Default.
                default:
                    return temp;
            }

            return temp;

        }
        /// <summary>
        /// Always returns 0 whatever the key.
        /// </summary>
        public int GetSetting(String Section, String Key, int Default)
        {
            return 0;
        }

        #endregion
    }
	#endregion
}
