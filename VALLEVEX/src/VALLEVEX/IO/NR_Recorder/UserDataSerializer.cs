using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace VALLEVEX.IO.NR_Recorder
{
    /// <summary>
    /// Converts the list of user data to and from its XML form.
    /// </summary>
    public class UserDataSerializer
    {
        /// <summary>
        /// Reads the list of user data from XML bytes.
        /// </summary>
        public List<UserData> Deserialize(byte[] bytes)
        {
            // Empty input is rejected up front instead of being handed to the XML reader.
            if (bytes == null || bytes.Length == 0)
                throw new InvalidOperationException();

            // The type passed here must stay List<UserData> so that the XML written by Serialize
            // can be read back.
            var serializer = new XmlSerializer(typeof(List<UserData>));
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    return (List<UserData>)serializer.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// Writes the list of user data as XML bytes.
        /// </summary>
        public byte[] Serialize(List<UserData> userDataArray)
        {
            if (userDataArray == null)
                throw new ArgumentNullException();

            var serializer = new XmlSerializer(typeof(List<UserData>));
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream))
                {
                    serializer.Serialize(writer, userDataArray);
                    // The writer is flushed before ToArray, otherwise buffered XML would be
                    // missing from the returned bytes.
                    writer.Flush();
                    return stream.ToArray();
                }
            }
        }
    }
}
