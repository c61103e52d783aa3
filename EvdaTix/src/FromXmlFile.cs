/*
 * Routes reads and writes for a named settings section to one of the sub-setting stores held by
 * SettingsManager.Instance, and saves through that manager. The three-argument constructor
 * registers the application's settings file name and then binds a section. The parameterless
 * constructor only takes the manager and leaves the section empty, so each call picks its store
 * from its own Section argument. Once a store is chosen it is kept in m_childSettingObject and
 * reused by later reads. Every write saves the whole file afterwards.
 */
using System;

namespace EvdaTix
{
    public partial class FromXmlFile : ISettings
    {
        private string m_settingsFileName;
        /// <summary>
        /// The shared manager that every read, write and Save goes through; it is set by both
        /// constructors.
        /// </summary>
        protected SettingsManager m_settingsManager;
        /// <summary>
        /// Store for the current section. Once it is non-null, both GetSetting overloads reuse it
        /// and ignore their Section argument.
        /// </summary>
        private ISettings m_childSettingObject;
        /// <summary>
        /// Empty means no section is bound; GetSetting and SaveSetting test for this to decide
        /// whether the Section argument chooses the store.
        /// </summary>
        private string m_sectionName = "";
        /// <summary>
        /// The file name is registered on SettingsManager and read back into SettingsFileName
        /// before InitSection first touches SettingsManager.Instance.
        /// </summary>
        public FromXmlFile(string sectionName, string AppName, string settingsFileName)
        {
            SettingsManager.setSettingsFileName(AppName, settingsFileName);
            SettingsFileName = SettingsManager.settingsFile;
            InitSection(sectionName);
        }
        /// <summary>
        /// Leaves m_sectionName empty and m_childSettingObject null, so stores are resolved per
        /// call from the Section argument.
        /// </summary>
        public FromXmlFile()
        {
            try
            {
                m_settingsManager = SettingsManager.Instance;
                if (m_settingsManager == null)
                {
                    throw new Exception("Problem created the settings file.");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public string SettingsFileName
        {
            get { return m_settingsFileName; }
            set { m_settingsFileName = value; }
        }
        /// <summary>
        /// A name that matches no case leaves m_childSettingObject null; later calls then resolve
        /// the store from their Section argument.
        /// </summary>
        private void InitSection(string b)
        {
            m_sectionName = b;
            try
            {
                m_settingsManager = SettingsManager.Instance as SettingsManager;
                if (m_settingsManager != null)
                {
                    switch (m_sectionName)
                    {
                        case EXTERNAL_HIS_SETTINGS_SECTION:
                            m_childSettingObject = m_settingsManager.External_HIS;
                            break;

                        case DALLEDOR_SETTINGS_SECTION:
                            m_childSettingObject = m_settingsManager.DALLEDORSettings;
                            break;

                        // The options and uploader section names share one store, so both read and
                        // write UploaderSettings.
                        case OPTIONS_SETTINGS_SECTION:
                        case UPLOADER_SETTINGS_SECTION:
                            m_childSettingObject = m_settingsManager.UploaderSettings;
                            break;

                        case SERVICE_SETTINGS_SECTION:
                            m_childSettingObject = m_settingsManager.ServiceSettings;
                            break;

                        case WEB_SERVICE_SETTINGS_SECTION:
                            m_childSettingObject = m_settingsManager.WebServiceSettings;
                            break;
                    }
                }
                else
                {
                    throw new Exception("Problem created the settings file.");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns null for an unrecognised name and caches nothing itself; the callers store the
        /// result in m_childSettingObject.
        /// </summary>
        public ISettings getSettingObject(string sectionName)
        {
            ISettings iSettingObject = null;

            try
            {
                switch (sectionName)
                {
                    case EXTERNAL_HIS_SETTINGS_SECTION:
                        iSettingObject = m_settingsManager.External_HIS;
                        break;

                    case DALLEDOR_SETTINGS_SECTION:
                        iSettingObject = m_settingsManager.DALLEDORSettings;
                        break;

                    case OPTIONS_SETTINGS_SECTION:
                    case UPLOADER_SETTINGS_SECTION:
                        iSettingObject = m_settingsManager.UploaderSettings;
                        break;

                    case SERVICE_SETTINGS_SECTION:
                        iSettingObject = m_settingsManager.ServiceSettings;
                        break;

                    case WEB_SERVICE_SETTINGS_SECTION:
                        iSettingObject = m_settingsManager.WebServiceSettings;
                        break;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

		    return iSettingObject;
        }
        /// <summary>
        /// Section, Key and Setting go to the store chosen by the constructor's section; only when
        /// none was bound does the Section argument pick it. Every call writes the whole settings file.
        /// </summary>
        public void SaveSetting(string Section, string Key, string Setting)
        {
            // The store is resolved again on every save, so a bound section overrides any store
            // cached earlier from a Section argument. With no bound section, no case matches and
            // the cached store stays.
            switch (m_sectionName)
            {
                case EXTERNAL_HIS_SETTINGS_SECTION:
                    m_childSettingObject = m_settingsManager.External_HIS;
                    break;

                case DALLEDOR_SETTINGS_SECTION:
                    m_childSettingObject = m_settingsManager.DALLEDORSettings;
                    break;

                case OPTIONS_SETTINGS_SECTION:
                case UPLOADER_SETTINGS_SECTION:
                    m_childSettingObject = m_settingsManager.UploaderSettings;
                    break;

                case SERVICE_SETTINGS_SECTION:
                    m_childSettingObject = m_settingsManager.ServiceSettings;
                    break;

                case WEB_SERVICE_SETTINGS_SECTION:
                    m_childSettingObject = m_settingsManager.WebServiceSettings;
                    break;
            }

            if (m_childSettingObject == null)
            {
                m_childSettingObject = getSettingObject(Section);
            }

            // A section name that maps to no store leaves none: the value is dropped, but the file
            // is still saved.
            if (m_childSettingObject != null)
            {
                m_childSettingObject.SaveSetting(Section, Key, Setting);
            }

            m_settingsManager.Save();
        }
        /// <summary>
        /// The value is stored as its ToString text, for example 42 becomes "42".
        /// </summary>
        public void SaveSetting(string Section, string Key, int Setting)
        {
            SaveSetting(Section, Key, Setting.ToString());
        }
        public string GetSetting(string Section, string Key, string Default)
        {
            // An empty Section argument is replaced by the bound section. For example, an instance
            // bound to the uploader section called with "" looks up using the uploader section
            // name.
            if (!m_sectionName.Equals("") && Section.Equals(""))
            {
                Section = m_sectionName;
            }

            // The first successful lookup is cached, so a later call with a different Section
            // still reads the same store.
            if (m_childSettingObject == null)
            {
                m_childSettingObject = getSettingObject(Section);
            }

            if (m_childSettingObject != null)
            {
                return m_childSettingObject.GetSetting(Section, Key, Default);
            }
            else
            {
                return Default;
            }
        }
        /// <summary>
        /// Unlike the string overload, this one never replaces an empty Section with the bound
        /// section name; it passes Section through unchanged.
        /// </summary>
        public int GetSetting(string Section, string Key, int Default)
        {
            if (m_childSettingObject == null)
            {
                m_childSettingObject = getSettingObject(Section);
            }

            if (m_childSettingObject != null)
            {
                return m_childSettingObject.GetSetting(Section, Key, Default);
            }
            else
            {
                return Default;
            }
        }
        /// <summary>
        /// Writes the current settings to the file through the manager without changing any value.
        /// </summary>
        public void Save()
        {
            m_settingsManager.Save();
        }
    }
}
