using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace EvdaTix
{
    /// <summary>
    /// The XML settings file shared by the FromXmlFile adapters: one element per store
    /// (UploaderSettings, External_HIS, DALLEDORSettings) under the root. A store whose element
    /// the file lacks is null. The service and web-service sections have no store class, so
    /// they stay null (FromXmlFile then gives the caller's default and drops saved values).
    /// </summary>
    public class SettingsManager
    {
        private static SettingsManager m_instance;
        public static string settingsFile = "";
        public static string applicationName = "";

        private UploaderSettings m_uploaderSettings;
        private External_HIS m_externalHIS;
        private DALLEDORSettings m_dalledorSettings;

        /// <summary>
        /// Names the settings file; an empty name keeps the file named before. The next Instance
        /// reads the file again.
        /// </summary>
        public static void setSettingsFileName(string appName, string fileName)
        {
            applicationName = appName;
            if (!String.IsNullOrEmpty(fileName))
                settingsFile = fileName;
            m_instance = null;
        }

        /// <summary>
        /// The settings of the named file, read on first use. A file that cannot be read or is
        /// not settings XML throws.
        /// </summary>
        public static SettingsManager Instance
        {
            get
            {
                if (m_instance == null)
                {
                    SettingsManager manager = new SettingsManager();
                    manager.Load(settingsFile);
                    m_instance = manager;
                }
                return m_instance;
            }
        }

        public ISettings UploaderSettings
        {
            get { return m_uploaderSettings; }
        }

        public ISettings External_HIS
        {
            get { return m_externalHIS; }
        }

        public ISettings DALLEDORSettings
        {
            get { return m_dalledorSettings; }
        }

        public ISettings ServiceSettings
        {
            get { return null; }
        }

        public ISettings WebServiceSettings
        {
            get { return null; }
        }

        private void Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            m_uploaderSettings = (UploaderSettings)Read(doc, typeof(UploaderSettings), "UploaderSettings");
            m_externalHIS = (External_HIS)Read(doc, typeof(External_HIS), "External_HIS");
            m_dalledorSettings = (DALLEDORSettings)Read(doc, typeof(DALLEDORSettings), "DALLEDORSettings");
        }

        private static object Read(XmlDocument doc, Type type, string element)
        {
            XmlNode node = doc.DocumentElement.Name == element ? doc.DocumentElement : doc.DocumentElement[element];
            if (node == null)
                return null;
            using (XmlNodeReader reader = new XmlNodeReader(node))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        /// <summary>
        /// Writes every store into the settings file, under the root "Settings".
        /// </summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("Settings");
            doc.AppendChild(root);
            Write(root, m_uploaderSettings);
            Write(root, m_externalHIS);
            Write(root, m_dalledorSettings);
            doc.Save(settingsFile);
        }

        private static void Write(XmlElement root, object store)
        {
            if (store == null)
                return;
            XmlDocument part = new XmlDocument();
            using (XmlWriter writer = part.CreateNavigator().AppendChild())
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ns.Add("", "");
                new XmlSerializer(store.GetType()).Serialize(writer, store, ns);
            }
            root.AppendChild(root.OwnerDocument.ImportNode(part.DocumentElement, true));
        }
    }
}
