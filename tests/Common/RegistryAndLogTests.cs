/*
 * Exercises the registry helpers, two Launch routines and the error log against the real
 * current-user registry and temp files. Each test works under its own random subkey of
 * Software\SpecsIntact, and Dispose deletes that subtree afterwards. The Launch replace-settings
 * test writes to the FrontEnd key, outside that subtree. The log test swaps a static log path for
 * a temp file and puts the old path back when it finishes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Lorvavex.Solveno.SIExplorer.Common;
using Microsoft.Win32;
using Xunit;

namespace SpecsIntact.Tests.Common
{
    /// <summary>
    /// xUnit never runs tests that share a collection in parallel, so these registry writes cannot
    /// interleave with other registry-bound test classes.
    /// </summary>
    [Collection("Registry")]
    public class RegistryAndLogTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets a distinct 32-hex-digit subkey
        /// and never sees another test's values.
        /// </summary>
        private readonly string sub = "Tests" + Guid.NewGuid().ToString("N");
        private readonly RegistryFunctions registry = new RegistryFunctions();

        private string Hive
        {
            get { return @"Software\SpecsIntact\" + this.sub; }
        }

        public void Dispose()
        {
            // Passing false keeps this from throwing when a test never created the key, as in the
            // defaults test before AddIfNotExists.
            Registry.CurrentUser.DeleteSubKeyTree(this.Hive, false);
        }

        [Fact]
        public void RegistryFunctions_ReadsBackWhatItWrote()
        {
            this.registry.WriteOurRegistryString(this.sub, "Settings", "Last-Used Project", "MYJOB");
            Assert.Equal("MYJOB", this.registry.ReadOurRegistryString(this.sub, "Settings", "Last-Used Project"));
            Assert.Equal("MYJOB", this.registry.GetSingleKeyValue(this.Hive + @"\Settings", "Last-Used Project", "x"));

            this.registry.AddNewKeyAndValue(this.Hive, "Count", 3, RegistryValueKind.DWord);
            var values = this.registry.GetKeyKind(this.Hive);
            // Index 0 works only because Count is the sole value directly on Hive; Settings is a
            // subkey and is not listed here.
            Assert.Equal(Tuple.Create("Count", (object)3, RegistryValueKind.DWord), values[0]);
            Assert.Equal(3, this.registry.GetKey(this.Hive)["Count"]);

            // The kind changes from DWord to String, so the read-back is the text "4", not the
            // number 4.
            this.registry.ModifyKey(this.Hive, "Count", "4", RegistryValueKind.String);
            Assert.Equal("4", this.registry.GetSingleKeyValue(this.Hive, "Count", "x"));
        }

        [Fact]
        public void RegistryFunctions_DefaultsWhenNothingIsThere()
        {
            // Runs before anything is written, so every lookup below must fall back to its default
            // instead of throwing.
            Assert.False(this.registry.CheckIfHiveExists(this.Hive));
            Assert.Equal("dflt", this.registry.GetSingleKeyValue(this.Hive, "Missing", "dflt"));
            Assert.Null(this.registry.GetSingleKeyValueOrDefault(this.Hive, "Missing"));
            Assert.Equal(string.Empty, this.registry.ReadOurRegistryString(this.sub, "Settings", "Missing"));
            Assert.Equal(string.Empty, this.registry.GetString("CurrentUser", this.Hive, "Missing"));
            Assert.Empty(this.registry.GetKey(this.Hive));

            this.registry.AddIfNotExists(this.Hive);
            Assert.True(this.registry.CheckIfHiveExists(this.Hive));
        }

        [Fact]
        public void RegistryFunctions_RemovesValuesAndSubKeys()
        {
            this.registry.WriteOurRegistryString(this.sub, "Columns", "Jobs", "Name,130");
            this.registry.WriteOurRegistryString(this.sub, "Settings", "Re-Open Last", "True");

            this.registry.RemoveKey(this.Hive + @"\Settings", "Re-Open Last");
            Assert.Null(this.registry.GetSingleKeyValueOrDefault(this.Hive + @"\Settings", "Re-Open Last"));

            // Window Sizes is never created, so RemoveSubKey is expected to skip a missing name
            // and still delete Columns while leaving Settings intact.
            this.registry.RemoveSubKey(this.Hive, new[] { "Columns", "Window Sizes" });
            Assert.False(this.registry.CheckIfHiveExists(this.Hive + @"\Columns"));
            Assert.True(this.registry.CheckIfHiveExists(this.Hive + @"\Settings"));
        }

        [Fact]
        public void Launch_SavesTheEditorsReplaceSettings()
        {
            // Flags are expected to be stored as "1"/"0" under FrontEnd\Settings, and the
            // search-excluding-redlines flag is expected to be "1" even though no argument sets
            // it.
            Assert.True(Launch.SaveSettingsForEditorReplace("steel", "iron", bWholeWord: true, bReplaceAll: false));

            Assert.Equal("steel", this.registry.ReadOurRegistryString("FrontEnd", "Settings", Defaults.siLastSearch));
            Assert.Equal("iron", this.registry.ReadOurRegistryString("FrontEnd", "Settings", Defaults.siLastReplace));
            Assert.Equal("1", this.registry.ReadOurRegistryString("FrontEnd", "Settings", Defaults.siSearchWholeWord));
            Assert.Equal("1", this.registry.ReadOurRegistryString("FrontEnd", "Settings", Defaults.siSearchExRedlines));
            Assert.Equal("0", this.registry.ReadOurRegistryString("FrontEnd", "Settings", Defaults.siReplaceAll));
        }

        [Fact]
        public async Task Launch_WaitsForTheDownloadedFile_AndStopsWhenTheDownloaderEndedWithoutIt()
        {
            // No SIDownload.exe runs here. The code names the file the Windows way: folder\UFGS_M.zip.
            string folder = Path.Combine(Path.GetTempPath(), "si-download-" + Guid.NewGuid().ToString("N"));
            string zip = folder + @"\UFGS_M.zip";
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(zip, new byte[10]);
                // A file already present makes the call return 1 at once.
                Assert.Equal(1, Launch.CheckSIDownload(folder, "UFGS_M.zip"));

                File.Delete(zip);
                // Run off-thread so that if the wait never ends, the 30-second race fails the test
                // instead of hanging it; with no downloader running it should give up and return
                // 0.
                var wait = Task.Run(() => Launch.CheckSIDownload(folder, "UFGS_M.zip"));
                Assert.Same(wait, await Task.WhenAny(wait, Task.Delay(TimeSpan.FromSeconds(30))));
                Assert.Equal(0, await wait);
            }
            finally
            {
                File.Delete(zip);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ErrorLog_AppendsEachEntryToItsFile()
        {
            string log = Path.Combine(Path.GetTempPath(), "si-log-" + Guid.NewGuid().ToString("N") + ".log");
            // ErrLogPath is static, so the old value is restored in finally or later tests would
            // keep logging to a deleted temp file.
            string previous = ErrorLog.ErrLogPath;
            try
            {
                ErrorLog.ErrLogPath = log;
                ErrorLog.LogException("first entry");
                // The exception overload is expected to record the message after an "Exception: "
                // prefix.
                ErrorLog.LogException(new InvalidOperationException("second entry"));

                string text = File.ReadAllText(log);
                Assert.Contains("first entry", text);
                Assert.Contains("Exception: second entry", text);
            }
            finally
            {
                ErrorLog.ErrLogPath = previous;
                File.Delete(log);
            }
        }
    }
}
