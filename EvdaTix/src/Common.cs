using System;

namespace EvdaTix
{
    /// <summary>
    /// String helpers shared by the back ends.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// A test type (Test.Type) as text; "" for the unset type (below 0).
        /// </summary>
        public static string getStringType(int type)
        {
            if (type < 0)
                return "";
            return type.ToString();
        }

        /// <summary>
        /// A (Unicode) text for an SQL literal: its single quotes doubled.
        /// </summary>
        public static string escapeWString(string s)
        {
            return (s ?? "").Replace("'", "''");
        }

        public static string appendStr(string a, string separator, string b)
        {
            if (a.Equals(""))
                return b;
            return a + separator + b;
        }

        public static string[] getStringsArray(string s, string separator)
        {
            return s.Split(new string[] { separator }, StringSplitOptions.None);
        }
    }
}
