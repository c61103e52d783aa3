using System;
using System.Xml.Serialization;

namespace VALLEVEX.IO.NR_Recorder
{
    /// <summary>
    /// Attribute description of the User data here
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        public DataType Type { get; set; }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        public UserData(DataType type, string value)
        {
            // Holds one user note, with its kind taken from DataType.
            Value = value;
            Type = type;
        }

        /// <summary>
        /// Parameter-less constructor: To create an object during serialization.
        /// </summary>
        public UserData()
        {
            // XmlSerializer needs a public parameterless constructor, and the defaults are an
            // empty value with an Undefined type.
            Value = String.Empty;
            Type = DataType.Undefined;
        }
    }
}
