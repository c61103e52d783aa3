using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace VALLEVEX.IO.Serialization
{
    /// <summary>
    /// Copies an object's properties into a dictionary by name and back (the settings file and the
    /// archive store Setup, Patient, Study and AnalysisData this way), and hashes files.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>MD5 of the file's content as 32 uppercase hex characters.</summary>
        public static string GetMd5String(string fileName)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            }
        }

        /// <summary>
        /// Puts every writable property of source that passes the filter into a new dictionary.
        /// For a DependencyObject, SetValues keeps only the properties set on it (not left at
        /// their defaults); plain properties always pass.
        /// </summary>
        public static void FillPropertyDictionary(out Dictionary<string, object> dictionary, object source, PropertyFilterOptions filter)
        {
            dictionary = new Dictionary<string, object>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source, new Attribute[] { new PropertyFilterAttribute(filter) }))
            {
                if (property.IsReadOnly)
                    continue;
                dictionary[property.Name] = property.GetValue(source);
            }
        }

        /// <summary>
        /// Sets each property of target named in the dictionary to the stored value; names the
        /// target has no writable property for are passed over.
        /// </summary>
        public static void LoadPropertyDictionary(Dictionary<string, object> dictionary, object target)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(target);
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                PropertyDescriptor property = properties[pair.Key];
                if (property == null || property.IsReadOnly)
                    continue;
                property.SetValue(target, pair.Value);
            }
        }
    }
}
