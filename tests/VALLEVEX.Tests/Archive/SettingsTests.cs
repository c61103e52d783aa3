using System;
using System.Collections.Generic;
using System.IO;
using VALLEVEX.IO.Serialization.DefaultSettings;
using Xunit;

namespace VALLEVEX.Tests.Archive
{
    /// <summary>Rule: without a settings file the shipped defaults (UserSetup.nhs) are used and the file is made; the saved settings load back; a damaged file gives empty settings.</summary>
    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        [Fact]
        public void FirstRunGivesDefaultsAndSavesTheSettingsThatLoadBack()
        {
            string file = Path.Combine(folder, "Settings.nhs");
            SettingsObject saved = IOSettingsSerializer.ValidateSettingFile(Path.Combine(folder, "none.nhs"));
            saved.setupPropertiesDictionary["Physician"] = "Dr. Who";
            saved.EventsLayout["VPB"] = "1|0|120";
            saved.PreDefinedMedications.Add("Bisoprolol");
            saved.ReportsShowFullDisclosure = false;
            IOSettingsSerializer.Settings = saved;

            SettingsObject defaults = IOSettingsSerializer.ValidateSettingFile(file);
            SettingsObject loaded = IOSettingsSerializer.ValidateSettingFile(file);

            Assert.Empty(defaults.setupPropertiesDictionary);
            Assert.Empty(defaults.PreDefinedMedications);
            Assert.True(defaults.ReportsShowFullDisclosure);
            Assert.Equal(60, defaults.ReportsFullDisclosureDuration);
            Assert.Equal("Dr. Who", loaded.setupPropertiesDictionary["Physician"]);
            Assert.Equal("1|0|120", loaded.EventsLayout["VPB"]);
            Assert.Equal(new List<string> { "Bisoprolol" }, loaded.PreDefinedMedications);
            Assert.False(loaded.ReportsShowFullDisclosure);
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
