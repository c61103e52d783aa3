using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace IniFile
{
    /// <summary> 
    /// INI Reader class. It allows to read sections, keys and parameters from INI files.
    /// </summary> 
    class IniApi
    {
        /// <summary>
        /// Win API function to read strings, key names and section names from INI file
        /// </summary>
        /// <param name="lpAppName"></param>
        /// <param name="lpKeyName"></param>
        /// <param name="lpDefault"></param>
        /// <param name="lpReturnedString"></param>
        /// <param name="nSize"></param>
        /// <param name="lpFileName"></param>
        /// <returns></returns>
        [DllImport("KERNEL32.DLL", SetLastError = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, string lpReturnedString, int nSize, string lpFileName);

        /// <summary>
        /// Separator of the strings returned by API function
        /// </summary>
        private static string[] splitter = { "\0" };

        /// <summary>
        /// Returns collection of section that is represented as a list
        /// </summary>
        /// <param name="iniFilePath">path to inifile</param>
        /// <returns>section collections</returns>
        public static List<string> GetSections(string iniFilePath)
        {
            // The buffer is filled with spaces, not zeros; the unused tail stays as spaces after
            // the last null-separated name.
            string _res = new string(' ', 65536);
            // Passing null for the section and key makes the API list all section names, separated
            // by nulls.
            int _chars = GetPrivateProfileString(null, null, null, _res, 65536, iniFilePath);

            // A zero result, such as a missing file or no sections, is only traced; parsing
            // continues on the blank buffer.
            if (_chars == 0)
            {
                string err = (new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error())).Message;
                Trace.WriteLine(err);
            }

            // Empty pieces between consecutive nulls are dropped, and the last piece is the run of
            // leftover spaces.
            List<string> result = new List<string>(_res.Split(splitter, StringSplitOptions.RemoveEmptyEntries));
            // Removes that trailing space run. The list is assumed to be non-empty, which holds
            // because the spaces always give one piece.
            result.RemoveRange(result.Count - 1, 1);
            return result;
        }

        /// <summary>
        /// Returns key names in the particular section
        /// </summary>
        /// <param name="file"></param>
        /// <param name="section"></param>
        /// <returns></returns>
        public static List<string> GetKeys(string file, string section)
        {
            string _res = new string(' ', 32768);
            // A null key makes the API list the key names of the section instead of reading a
            // value.
            GetPrivateProfileString(section, null, null, _res, 32768, file);
            List<string> result = new List<string>(_res.Split(splitter, StringSplitOptions.RemoveEmptyEntries));
            result.RemoveRange(result.Count - 1, 1);
            return result;
        }

        /// <summary>
        /// Reads a string from INI file
        /// </summary>
        /// <param name="file">path to file</param>
        /// <param name="section">section name</param>
        /// <param name="key">paraneter name</param>
        /// <param name="default_value">default value for parameter</param>
        /// <returns>string value</returns>
        public static string GetValue(string file, string section, string key, string default_value)
        {
            string tempStr = new string(' ', 1024);
            GetPrivateProfileString(section, key, default_value, tempStr, 1024, file);

            // The first piece is the value, and the text after the terminating null is dropped. An
            // empty value leaves only the space tail here.
            string _res = tempStr.Split(splitter, StringSplitOptions.RemoveEmptyEntries)[0];
            // Space trimming happens only when the piece is 1023 characters long, which is one
            // less than the buffer size.
            if (1023 == _res.Length)
            {
                _res = _res.Trim();
            }
            return _res;
        }

    }
}
