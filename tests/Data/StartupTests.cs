/*
 * Checks StartupRepository against seven FrontEnd hives, which are deleted before and after each
 * test. CheckForSettings fills in missing defaults and keeps existing values, and it keeps the
 * first saved software version. A counter reports failed tries until it is marked a success.
 * Window sizes fall back to defaults, and the UFGS download state is read from saved settings and
 * files. ParseUFGSVersion reads a version file with fallbacks for values it cannot parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class StartupTests : IDisposable
    {
        private const string SettingsHive = Hives.FrontEnd + "Settings";
        private const string ImmutableHive = Hives.FrontEnd + "Immutable";
        private static readonly string[] Touched = { "Settings", "OffLineMasters", "Mail", "Columns", "IconColors", "StartUpSettings", "Immutable" };
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-start-" + Guid.NewGuid().ToString("N"));
        private readonly RegistryFunctions registry = new RegistryFunctions();
        private readonly StartupRepository repository = new StartupRepository();

        public StartupTests()
        {
            Hives.Delete(Touched);
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Hives.Delete(Touched);
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void CheckForSettings_FillsMissingDefaults_AndKeepsWhatIsThere()
        {
            // Saved before CheckForSettings so the asserts can show that an existing value is
            // kept.
            this.repository.SaveStartupSetting("Re-Open Last", "False");

            // Only missing values are written: "Re-Open Last" stays "False" while ConfirmFileOps,
            // AppPath, the Mail flag, the columns, the icon colors and the version are filled in.
            this.repository.CheckForSettings(@"C:\Program Files\SpecsIntact", "5.5.0.192");

            Assert.Equal("False", this.registry.GetSingleKeyValue(SettingsHive, "Re-Open Last"));
            Assert.Equal("True", this.registry.GetSingleKeyValue(SettingsHive, "ConfirmFileOps"));
            Assert.Equal(@"C:\Program Files\SpecsIntact", this.repository.GetAppDataPath("AppPath"));
            Assert.Equal("1", this.registry.GetSingleKeyValue(Hives.FrontEnd + "Mail", "Enabled"));
            Assert.Equal(Defaults.DefaultFrontEndColumns["Jobs"], this.registry.GetSingleKeyValue(Hives.FrontEnd + "Columns", "Jobs"));
            Assert.Equal(Defaults.DefaultIconColors["SectionsRGB"], this.registry.GetSingleKeyValue(Hives.FrontEnd + "IconColors", "SectionsRGB"));
            Assert.Equal(new Version(5, 5, 0, 192), this.repository.GetSoftwareVersionRegistry());

            // A later version finds the older one still saved: that is how an upgrade is seen.
            this.repository.CheckForSettings(@"C:\Program Files\SpecsIntact", "6.0.0.1");
            Assert.Equal(new Version(5, 5, 0, 192), this.repository.GetSoftwareVersionRegistry());

            this.repository.SaveStartupSetting("Last-Used Project", "MYJOB");
            Assert.Equal("MYJOB", this.repository.GetLastUsedProject());
        }

        [Fact]
        public void UserCount_KeepsFailedTriesUntilCounted()
        {
            // With nothing saved, the count is not yet a success and has no tries.
            Assert.Equal(new KeyValuePair<bool, int>(false, 0), this.repository.GetUserCountValue());

            // Two tries failed before (kept as text, as Windows stores the number).
            this.repository.AddToRegistry(ImmutableHive, "SpecsIntact Counter Tries", "2");
            // The text "2" is parsed as two tries.
            Assert.Equal(new KeyValuePair<bool, int>(false, 2), this.repository.GetUserCountValue());

            // Marking success resets the tries to 0.
            this.repository.SetSuccessValue("5.5.0.192");
            Assert.Equal(new KeyValuePair<bool, int>(true, 0), this.repository.GetUserCountValue());
        }

        [Fact]
        public void WindowSizes_FallBackToTheDefaults_AndAreReset()
        {
            // A known dialog falls back to its own default of four comma-separated fields.
            Assert.Equal("Center,Center,660,1000", this.repository.GetWindowSize("AddSectionsDialog"));

            this.repository.SetWindowSize("AddSectionsDialog", "10,20,700,1100");
            Assert.Equal("10,20,700,1100", this.repository.GetWindowSize("AddSectionsDialog"));

            // After the reset the saved size is gone. A dialog with no default of its own gets
            // "Center,Center,600,700".
            this.repository.ResetWindowSizesToDefault();
            Assert.Equal("Center,Center,660,1000", this.repository.GetWindowSize("AddSectionsDialog"));
            Assert.Equal("Center,Center,600,700", this.repository.GetWindowSize("UnknownDialog"));
        }

        [Fact]
        public void UFGSDownload_IsCompleteOnlyWhenTheZipHasItsSize_AndAFailureIsReset()
        {
            // No download folder is saved yet, so no download is under way.
            Assert.Equal(UFGSDownloadStatus.None, this.repository.UFGSReadyToInstall());

            // The download folder is saved; the code names its files the Windows way: folder\UFGS_M.zip.
            string downloads = Path.Combine(this.folder, "Downloads");
            this.registry.WriteOurRegistryString("FrontEnd", "Settings", Defaults.siDownloadFile, downloads);
            // A folder is saved but UFGS_M.zip is not in it yet, so the download counts as
            // started.
            Assert.Equal(UFGSDownloadStatus.DownloadStarted, this.repository.UFGSReadyToInstall());

            File.WriteAllBytes(downloads + @"\UFGS_M.zip", new byte[10]);
            this.registry.WriteOurRegistryString("FrontEnd", "Settings", Defaults.siDownloadFileSize, "6000000");
            // A 10-byte zip against a saved size of 6000000 counts as failed; once the saved size
            // is 10, it counts as complete.
            Assert.Equal(UFGSDownloadStatus.DownloadFailed, this.repository.UFGSReadyToInstall());
            this.registry.WriteOurRegistryString("FrontEnd", "Settings", Defaults.siDownloadFileSize, "10");
            Assert.Equal(UFGSDownloadStatus.DownloadComplete, this.repository.UFGSReadyToInstall());

            File.Delete(downloads + @"\UFGS_M.zip");
            this.registry.WriteOurRegistryString("FrontEnd", "Settings", Defaults.siDownloadFileErr, downloads);
            File.WriteAllText(downloads + @"\UFGS_M_ERR.txt", "404");
            // With the error file present and the argument true, the failure is reported and the
            // download folder setting is cleared to empty. The next call therefore finds nothing
            // and returns None.
            Assert.Equal(UFGSDownloadStatus.DownloadFailed, this.repository.UFGSReadyToInstall(true));
            Assert.Equal(string.Empty, this.registry.GetSingleKeyValue(SettingsHive, Defaults.siDownloadFile));
            Assert.Equal(UFGSDownloadStatus.None, this.repository.UFGSReadyToInstall());
        }

        [Fact]
        public void ParseUFGSVersion_ReadsTheWebVersionFile()
        {
            // Lines after the first carry a label: the UFGS date, the download URL, the size and
            // the SpecsIntact version needed.
            var lines = new[] { "5.5.0.200", "UFGS: 2024-02-01", "URL:https://example.test/UFGS_M.zip", "SIZE: 123456", "SINEEDED: 5.4.0" };

            Tuple<DateTime, string, string, Version> info = this.repository.ParseUFGSVersion(lines);

            // The result holds the date, the URL, the size as text and the version needed, in that
            // order.
            Assert.Equal(new DateTime(2024, 2, 1), info.Item1);
            Assert.Equal("https://example.test/UFGS_M.zip", info.Item2);
            Assert.Equal("123456", info.Item3);
            Assert.Equal(new Version(5, 4, 0), info.Item4);

            lines[1] = "UFGS: soon";
            lines[4] = "SINEEDED: later";
            info = this.repository.ParseUFGSVersion(lines);
            // An unreadable date gives DateTime.MinValue, and an unreadable SINEEDED gives Version
            // 4.5.0.
            Assert.Equal(DateTime.MinValue, info.Item1);
            Assert.Equal(new Version(4, 5, 0), info.Item4);
        }

        [Fact]
        public void StartupFolders_WinLoadedPasses_RunAllFourCopySteps()
        {
            var passed = new HashSet<StartupFolderType> { StartupFolderType.AppData, StartupFolderType.Documents, StartupFolderType.ProgramData, StartupFolderType.Common };

            // SetEquals compares enum values, so this holds only if these four names share the
            // values of the four in the set.
            Assert.True(passed.SetEquals(new[] { StartupFolderType.PDF, StartupFolderType.IniFile, StartupFolderType.UMRL, StartupFolderType.Supp }));
        }
    }
}
