using System;
using System.IO;
using VALLEVEX.IO.Serialization.DefaultSettings;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>Rule: without a settings file the shipped defaults (UserSetup.nhs) are used and written as the file, which loads them back; a damaged file gives empty settings.</summary>
    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void FirstRunWritesTheShippedDefaultsWhichLoadBack()
        {
            string file = Path.Combine(folder, "Settings.nhs");
            SettingsObject defaults = IOSettingsSerializer.ReadShippedDefaults();

            SettingsObject first = IOSettingsSerializer.ValidateSettingFile(file);
            SettingsObject loaded = IOSettingsSerializer.ValidateSettingFile(file);

            // Every setting at its registered default, the passwords left as they are.
            Assert.Equal(73, defaults.setupPropertiesDictionary.Count);
            Assert.False(defaults.setupPropertiesDictionary.ContainsKey("PhysicianEncryptedPassword"));
            foreach (SettingsObject settings in new[] { first, loaded })
            {
                Assert.Equal(defaults.setupPropertiesDictionary, settings.setupPropertiesDictionary);
                Assert.Equal(false, settings.setupPropertiesDictionary["GDTIsAutoImport"]);
                Assert.Equal(437, settings.setupPropertiesDictionary["GDTCodePage"]);
                Assert.Equal(22.0, settings.setupPropertiesDictionary["DisplaySize"]);
                Assert.Equal(1, settings.Page_PageGain);
                Assert.True(settings.ReportsShowFullDisclosure);
            }
        }

        [Fact]
        public void DamagedSettingsFileGivesEmptySettings()
        {
            string file = Path.Combine(folder, "Settings.nhs");
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, "<SettingsObject xmlns=\"NH300V4\"><Analyze_PageGain>x");

            SettingsObject loaded = IOSettingsSerializer.ValidateSettingFile(file);

            Assert.Null(loaded.setupPropertiesDictionary);
        }
    }
}
