using System;

namespace EvdaTix
{
    /// <summary>
    /// A settings store read and written by section and key (XML file, registry, INI file, database).
    /// </summary>
    public interface ISettings
    {
        void SaveSetting(string Section, string Key, string Setting);
        void SaveSetting(string Section, string Key, int Setting);
        string GetSetting(string Section, string Key, string Default);
        int GetSetting(string Section, string Key, int Default);
    }
}
