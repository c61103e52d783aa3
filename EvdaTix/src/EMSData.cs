using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Net.Sockets;

namespace EvdaTix
{
	//Simple class to read setting from database. It is an assistant class to
	//read and write basic settings of program from the database
	public class FromDatabase : ISettings
	{
		//Indicates whether you want to access an Access or SqlServer DB
		public enum PARAM
		{
			Access=0,
			SQLServer=1,
		}
		private DataBase dBase;
		private uint mUID;
		//Read settings from the database using its driver and provider in the connection string
		//This circumvents the configuration file reading
		public FromDatabase(int param, string constring)
		{
			// Every read and write passes this id, which stays 0 here.
			mUID = 0;
			//create a dBase object either of access or of SqlServer
			if (param != (int)PARAM.SQLServer)
				dBase = new AccessDataBase(constring);
			else
				dBase = new SQLDataBase(constring);
		}

		//Store a setting specified by its section, key of type string
		public void SaveSetting(string Section, string Key, string Setting)
		{
			if (dBase != null)
				dBase.saveKeyValue(Section, Key, Setting, mUID);
		}
		//Store a setting specified by its section, key of type int
		public void SaveSetting(string Section, string Key, int Setting)
		{
            if (dBase != null)
                dBase.saveKeyValue(Section, Key,(object) Setting, mUID);
		}

		//Retrieve a setting specified by its section, key of type string
		public string GetSetting(string Section, string Key, string Default)
		{
			if (dBase != null) 
            	return (string)dBase.getKeyValue(Section, Key, (object)Default, mUID);
			// Without a database this returns an empty string, not the caller's default.
			return "";
		}

		//Retrieve a setting specified by its section, key of type int
		public int GetSetting(string Section, string Key, int Default)
		{
			int value=Default;
			string stext="";

			try
			{
				if (dBase != null)
				{
					// The int default is boxed into the call, and the cast to string throws if
					// that boxed int comes back; the catch then keeps Default.
					stext = (string)dBase.getKeyValue(Section, Key, (object)Default, mUID);
				} 

				// An empty stored value keeps Default; text that is not a number is caught and
				// also keeps Default.
				if (!stext.Equals("")) 
					value =  Convert.ToInt32(stext);
			}
			catch{;}

			return value;
		}

	}	//class FromDatabase end

	//Simple class to read setting from an ini-file
	public class FromIniFile : ISettings
	{
		//-------------Win Functions for reading and writing ini-files
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
		private static extern long WritePrivateProfileString(string p0, string p1, string p2, string p3);

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string p0, string p1, string p2, System.Text.StringBuilder p3, int p4, String p5);

		public string m_path; //holds the ini file path

		//Initialize a ini-file used for retrieving settings
		public FromIniFile(string constring)
		{
			m_path = constring;
		}

		//Store a setting specified by its section, key of type string
		public void SaveSetting(string Section, string Key, string Setting)
		{
			WritePrivateProfileString(Section, Key, Setting, m_path);
		}
		//Store a setting specified by its section, key of type int
		public void SaveSetting(string Section, string Key, int Setting)
		{
			WritePrivateProfileString(Section, Key, Setting.ToString(), m_path);
		}

		//Retrieve a setting specified by its section, key of type string
		public string GetSetting(string Section, string Key, string Default)
		{
			try
			{
				// Values longer than 254 characters are cut off, since the buffer holds 255
				// including the terminating null.
				StringBuilder temp = new StringBuilder(255);
				// A missing section or key yields Default; a relative m_path is looked up by
				// Windows in its own directory, not the working directory.
				GetPrivateProfileString(Section, Key, Default, temp, 255, m_path);
				return temp.ToString();
			}
			catch {return "";};
		}
		//Retrieve a setting specified by its section, key of type int
		public int GetSetting(string Section, string Key, int Default)
		{
			try
			{
				// Unlike the database version, text that is not a number returns 0, not Default.
				return Convert.ToInt32(GetSetting(Section, Key, Default.ToString()));
			}
			catch{return 0;}
		}

	}
};
