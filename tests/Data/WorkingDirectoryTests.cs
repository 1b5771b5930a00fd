/*
 * Tests WorkingDirectoryRepository's list of Working Directories: saving it and reading it back,
 * tracking a default folder that disappears and returns, vetting a proposed new folder, and
 * removing one entry. Hives.Delete is called on "Working Directories" around each test, and each
 * test gets its own temporary folder. The availability test follows a fixed order: GetAll, then a
 * Check method that receives the list by ref, then SaveChanges(all) to persist whatever the check
 * changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    /// <summary>
    /// xUnit never runs test classes in the same collection in parallel, so classes sharing
    /// "Registry" cannot interleave with this one.
    /// </summary>
    [Collection("Registry")]
    public class WorkingDirectoryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-wd-" + Guid.NewGuid().ToString("N"));
        private readonly WorkingDirectoryRepository repository = new WorkingDirectoryRepository();

        public WorkingDirectoryTests()
        {
            Hives.Delete("Working Directories");
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Hives.Delete("Working Directories");
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void SavedDirectories_AreReadBack_AndAMissingDefaultIsReplacedUntilItReturns()
        {
            string first = Directory.CreateDirectory(Path.Combine(this.folder, "wd1")).FullName;
            string second = Directory.CreateDirectory(Path.Combine(this.folder, "wd2")).FullName;

            // The Working Directories dialog saves its list with the second folder made default.
            this.repository.SaveChanges(new List<WorkingDirectory>
            {
                new WorkingDirectory { Path = first, IsActive = true, IsNew = true },
                new WorkingDirectory { Path = second, IsActive = true, IsNew = true, IsDefaultDirectory = true },
            });
            Assert.Equal(second, this.repository.GetDefaultPath());
            // Both saved entries were IsActive, which gives a count of 2.
            Assert.Equal(2, this.repository.CountActive());

            // At start the default folder is gone: it is marked unavailable and the other one becomes default.
            Directory.Delete(second);
            List<WorkingDirectory> all = this.repository.GetAll();
            // Both this check and GetUnavailableDirectoriesMsg take all by ref, and saving all
            // afterwards persists the new default and the unavailable flags; the returned list
            // holds only the missing folder.
            List<WorkingDirectory> lost = this.repository.CheckforUnavailableDirectories(ref all);
            Assert.Equal(second, Assert.Single(lost).Path);
            Assert.Contains("selected a new default Working Directory:\n" + first, this.repository.GetUnavailableDirectoriesMsg(ref lost, ref all));
            this.repository.SaveChanges(all);

            Assert.Equal(first, this.repository.GetDefaultPath());
            WorkingDirectory missing = this.repository.GetAll().Single(w => w.Path == second);
            // The lost folder stays in the list, inactive and flagged as the lost default.
            Assert.True(missing.IsUnavailable && missing.IsDefaultUnavailable && !missing.IsActive);

            // The folder comes back: it is active and default again.
            Directory.CreateDirectory(second);
            all = this.repository.GetAll();
            // Only second was unavailable, so it is the single entry found.
            List<WorkingDirectory> found = this.repository.CheckforAvailableDirectories(ref all);
            Assert.Equal(second, Assert.Single(found).Path);
            this.repository.SaveChanges(all);

            Assert.Equal(second, this.repository.GetDefaultPath());
            // The count returning to 2 shows the folder was reactivated, not only made default
            // again.
            Assert.Equal(2, this.repository.CountActive());
        }

        [Fact]
        public void NewFolder_IsRefusedAtADriveRoot_InOrAroundAnotherDirectory_AndUnderOneDrive()
        {
            string wd = Path.Combine(this.folder, "wd");
            this.repository.AddNew(new WorkingDirectory { Path = wd });

            Assert.Equal("You cannot add a Working Directory at the root of a drive", this.repository.CheckIfNestedOrRoot(@"C:\"));
            Assert.StartsWith("SpecsIntact is already using this folder", this.repository.CheckIfNestedOrRoot(wd));
            // Nesting is checked in both directions, and each direction has its own message: a
            // path inside wd here, and wd's parent folder on the next line.
            Assert.Contains("It is nested inside an existing", this.repository.CheckIfNestedOrRoot(Path.Combine(wd, "sub")));
            Assert.Contains("Nested inside it is an existing", this.repository.CheckIfNestedOrRoot(this.folder));
            Assert.Equal(string.Empty, this.repository.CheckIfNestedOrRoot(Path.Combine(this.folder, "other")));

            // A sibling whose name only starts or ends like the existing one is neither nested nor nesting.
            Assert.Equal(string.Empty, this.repository.CheckIfNestedOrRoot(wd + "2"));
            Assert.Equal(string.Empty, this.repository.CheckIfNestedOrRoot(Path.Combine(this.folder, "w")));

            // The check is given only a path string; the temporary wd path draws no warning.
            Assert.Contains("Microsoft OneDrive", this.repository.CheckForOneDrive(@"C:\Users\pat\OneDrive\Specs"));
            Assert.Equal(string.Empty, this.repository.CheckForOneDrive(wd));
        }

        [Fact]
        public void Remove_DropsOnlyTheEntryOfThatRegistryName()
        {
            this.repository.AddNew(new WorkingDirectory { Path = Path.Combine(this.folder, "a") });
            this.repository.AddNew(new WorkingDirectory { Path = Path.Combine(this.folder, "b") });
            // Neither folder is created on disk before AddNew. Single fails the test unless
            // exactly one entry ends with "a".
            WorkingDirectory duplicate = this.repository.GetAll().Single(w => w.Path.EndsWith("a"));

            this.repository.Remove(duplicate);

            // Only b remains, so removing a left the other entry untouched.
            Assert.Equal(Path.Combine(this.folder, "b"), Assert.Single(this.repository.GetAll()).Path);
        }
    }
}
