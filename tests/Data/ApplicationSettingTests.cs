/*
 * Saves and reads named application settings through the repository and checks the raw registry
 * values behind them. The Settings and IconColors keys are deleted before and after each test, so
 * every test starts from the defaults. The Registry collection keeps this class from running
 * alongside the other registry tests that write the same settings.
 */
using System;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class ApplicationSettingTests : IDisposable
    {
        private const string SettingsHive = Hives.FrontEnd + "Settings";
        private readonly RegistryFunctions registry = new RegistryFunctions();
        private readonly ApplicationSettingRepository repository;

        public ApplicationSettingTests()
        {
            Hives.Delete("Settings", "IconColors");
            this.repository = new ApplicationSettingRepository();
        }

        public void Dispose()
        {
            Hives.Delete("Settings", "IconColors");
        }

        [Fact]
        public void SingleSettings_AreSavedAndReadBackInTheirKinds()
        {
            // The backup dialogs remember their folder; the main window its choices.
            this.repository.SaveSingleSetting("Backup Dir", @"C:\Backups\Jobs");
            this.repository.SaveSingleSetting("Backup Prompt SaveAll", false);
            this.repository.SaveSingleSetting("WarnIfProcessOnlyWithPublishSelected", 0);
            this.repository.SaveSingleSetting("Supp Ref Path", @"C:\SpecsIntact\Supp_Ref");
            this.repository.SaveSingleSetting("JobFoldersRGB", "#ff00ff00");

            // Paths read back in lower case, so the saved mixed-case folder compares lowered.
            Assert.Equal(@"c:\backups\jobs", this.repository.GetSingleSetting("Backup Dir"));
            Assert.Equal(false, this.repository.GetSingleSetting("Backup Prompt SaveAll"));
            Assert.Equal(0, this.repository.GetSingleSetting("WarnIfProcessOnlyWithPublishSelected"));
            // The Supp Ref Path value is stored with supp.ref appended; GetSuppRefFolder returns
            // the folder alone, lowered.
            Assert.Equal(@"C:\SpecsIntact\Supp_Ref\supp.ref", this.registry.GetSingleKeyValue(SettingsHive, "Supp Ref Path"));
            Assert.Equal(@"c:\specsintact\supp_ref", this.repository.GetSuppRefFolder());
            // Color settings go to the IconColors key rather than Settings.
            Assert.Equal("#ff00ff00", this.registry.GetSingleKeyValue(Hives.FrontEnd + "IconColors", "JobFoldersRGB"));

            // Nothing saved yet: the defaults.
            Assert.Equal(true, this.repository.GetSingleSetting("Re-Open Last"));
            // Defaults keep their kinds: a boolean for Re-Open Last and the integer 1 for Check
            // For New UFGS.
            Assert.Equal(1, this.repository.GetSingleSetting("Check For New UFGS"));
            // With no saved value, the user name defaults to Environment.UserName.
            Assert.Equal(Environment.UserName, this.repository.GetSingleSetting("UserName"));
        }

        [Fact]
        public void Settings_RefuseUnknownNames_AndReadNumbersAsBooleans()
        {
            // Unknown names throw a plain Exception on both reading and saving.
            Assert.Equal("Setting 'Font Size' not found", Assert.Throws<Exception>(() => this.repository.GetSingleSetting("Font Size")).Message);
            Assert.Throws<Exception>(() => this.repository.SaveSingleSetting("Font Size", 12));

            // Older installs keep a yes/no setting as a number.
            this.registry.AddNewKeyAndValue(SettingsHive, "ConfirmFileOps", 0, RegistryValueKind.DWord);
            // The raw DWord 0 reads back as false; saving true afterwards reads back as true.
            Assert.Equal(false, this.repository.GetSingleSetting("ConfirmFileOps"));

            this.repository.SaveSingleSetting("ConfirmFileOps", true);
            Assert.Equal(true, this.repository.GetSingleSetting("ConfirmFileOps"));

            // A flag kept as a binary value reads as its default.
            this.registry.AddNewKeyAndValue(SettingsHive, "Re-Open Last", new byte[] { 1, 0, 0, 0 }, RegistryValueKind.Binary);
            Assert.Equal(true, this.repository.GetSingleSetting("Re-Open Last"));
        }
    }
}
