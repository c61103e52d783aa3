/*
 * Stores and reads string and integer settings in the registry, under a root key that defaults to
 * HKEY_LOCAL_MACHINE and can be replaced through RegKey or setRegKey. The constructor derives a
 * relative path from the application's per-user registry key name. Each public save or get call
 * goes through getKey to create or open that path plus the section, then passes the key to a
 * helper that reads or writes one value and closes the key. No key is cached between calls, so a
 * new root takes effect on the next call.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EvdaTix
{
    public class FromRegistry : ISettings
    {
        /// <summary>
        /// Relative path put in front of every section, computed once in the constructor; it is
        /// empty if the key name has no backslash.
        /// </summary>
        string sObject;

        private RegistryKey regyHK;

        public FromRegistry()
        {
            sObject = getStringKey(Application.UserAppDataRegistry.ToString());
            // Only the path is reused, because getStringKey strips the hive name, so settings land
            // under the machine hive unless RegKey is changed.
            regyHK = Registry.LocalMachine;
        }
        public void setRegKey(RegistryKey RegKey)
        {
            regyHK = RegKey;
        }

        public RegistryKey RegKey
        {
            get
            {
                return regyHK;
            }
            set
            {
                regyHK = value;
            }
        }

        public void SaveSetting(string Section, string Key, string Setting)
        {
            RegistryKey rKey = getKey(Section);
            if (rKey == null)
            {
                return;
            }
            if (regyHK == null)
            {
                return;
            }
            // setStrSetting closes rKey, so each save opens a fresh key.
            setStrSetting(rKey, Key, Setting);
        }

        private RegistryKey getKey(string Section)
        {
            RegistryKey rKey = null;
            string sSect = "";
            sSect = sObject;

            // A backslash is added only when both prefix and section are non-empty, so prefix
            // "A\B" with section "S" gives "A\B\S", and an empty section targets the prefix
            // itself.
            if (!sSect.Equals(""))
            {
                if (!Section.Equals(""))
                    sSect += "\\";
            }
            sSect += Section;

            try
            {
                // CreateSubKey opens the key writable and creates it if it is missing; any
                // exception, including the one thrown when the root is null, is swallowed.
                rKey = regyHK.CreateSubKey(sSect);
            }
            catch { }
            if (rKey != null)
            {
                return rKey;
            }

            // The fallback opens Section alone, directly under the root and without the prefix,
            // and read-only; it returns null if that also fails.
            rKey = openRegistryKey(Section);
            return rKey;
        }

        public RegistryKey openRegistryKey(string Section)
        {
            RegistryKey rKey = null;

            try
            {
                rKey = regyHK.OpenSubKey(Section);
            }
            catch { }

            return rKey;
        }

        /// <summary>
        /// Drops the last path segment, then everything up to the first backslash, so
        /// "HKEY_CURRENT_USER\A\B\C" becomes "A\B" and "X\Y" becomes "X". Input with no backslash,
        /// or any exception, yields the empty string.
        /// </summary>
        public string getStringKey(string str)
        {
            string sObj = "";
            int iObj = 0;
            try
            {
                iObj = str.LastIndexOf("\\");
                if (iObj >= 0)
                {
                    sObj = str.Substring(0, iObj);
                    iObj = sObj.IndexOf("\\");
                    if (iObj >= 0)
                    {
                        sObj = sObj.Substring(iObj + 1, sObj.Length - (iObj + 1));
                    }
                }
            }
            catch
            {
            }
            return sObj;
        }
        /// <summary>
        /// Takes ownership of rKey: the finally block closes it whether or not SetValue succeeds,
        /// and any exception from SetValue reaches the caller.
        /// </summary>
        public void setStrSetting(RegistryKey rKey, string Key, string Setting)
        {
            if (rKey == null)
            {
                return;
            }
            try
            {
                rKey.SetValue(Key, Setting);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                rKey.Close();
            }

        }

        /// <summary>
        /// Same contract as setStrSetting; an int value is stored as a DWORD.
        /// </summary>
        public void setIntSetting(RegistryKey key1, string Key, int Setting)
        {
            if (key1 == null)
            {
                return;
            }
            try
            {
                key1.SetValue(Key, Setting);
            }
            catch (Exception ee)
            {
                throw ee;
            }
            finally
            {
                key1.Close();
            }
        }

        public void SaveSetting(string Section, string Key, int Setting)
        {
            RegistryKey rKey = getKey(Section);
            if (rKey == null)
            {
                return;
            }
            if (regyHK == null)
            {
                return;
            }
            setIntSetting(rKey, Key, Setting);
        }

        /// <summary>
        /// Returns the empty string rather than Default when no key can be obtained.
        /// </summary>
        public string GetSetting(string Section, string Key, string Default)
        {
            string sSetting = "";
            RegistryKey rKey = getKey(Section);
            if (rKey == null)
            {
                return sSetting;
            }
            if (regyHK == null)
            {
                return sSetting;
            }
            sSetting = GetStrSetting(rKey, Key, Default);
            return sSetting;

        }

        public int GetSetting(string Section, string Key, int Default)
        {
            RegistryKey rKey = getKey(Section);
            if (rKey == null)
            {
                return Default;
            }
            if (regyHK == null)
            {
                return Default;
            }
            return GetStrSetting(rKey, Key, Default);
        }

        /// <summary>
        /// GetValue returns Default only when the value is missing; a stored value of another type,
        /// such as the string "5", yields 0 rather than Default.
        /// </summary>
        private int GetStrSetting(RegistryKey rKey, string Key, int Default)
        {
            int intGetStrSett;
            try
            {
                if (rKey != null)
                {
                    object o = rKey.GetValue(Key, Default);
                    rKey.Close();
                    if (o == null)
                    {
                        intGetStrSett = 0;
                    }
                    else if (o is int)
                    {
                        intGetStrSett = (int)o;
                    }
                    else
                    {
                        intGetStrSett = 0;
                    }
                    return intGetStrSett;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Reached only when rKey is null.
            return Default;
        }

        private string GetStrSetting(RegistryKey rKey, string Key, string Default)
        {
            string strGetStrSett;

            // A null Default becomes the empty string, so a missing value yields "", while a
            // stored non-string value such as a DWORD yields null.
            if (Default == null)
            {
                Default = "";
            }

            try
            {
                if (rKey != null)
                {
                    object o = rKey.GetValue(Key, Default);
                    rKey.Close();
                    if (o == null)
                    {
                        strGetStrSett = null;
                    }
                    else if (o is string)
                    {
                        strGetStrSett = (string)o;
                    }
                    else
                    {
                        strGetStrSett = null;
                    }
                    return strGetStrSett;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return Default;
        }
    }
}
