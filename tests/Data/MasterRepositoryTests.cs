/*
 * Checks MasterRepository, which reads masters from the FrontEnd "Masters" hive. Each master there
 * is a value named after it, whose data is its path followed by three y/n flags. Connect writes
 * such values and can create the folder. A master whose folder is missing is reported by
 * GetAllOffLine instead of GetAll, and it comes back to GetAll once the folder exists. The tests
 * also cover the default master, removing a master, scanning a folder, the Masters tree and
 * specsgml.ini. The four touched hives and a temp folder are reset around each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class MasterRepositoryTests : IDisposable
    {
        private const string MasterHive = Hives.FrontEnd + "Masters";
        /// <summary>
        /// These are the hives the repository reads or writes; they are deleted before and after
        /// each test so no values carry over.
        /// </summary>
        private static readonly string[] Touched = { "Masters", "OffLineMasters", "Working Directories", "Settings" };
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-mst-" + Guid.NewGuid().ToString("N"));
        private readonly RegistryFunctions registry = new RegistryFunctions();
        private readonly MasterRepository repository = new MasterRepository();

        public MasterRepositoryTests()
        {
            Hives.Delete(Touched);
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Hives.Delete(Touched);
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// The flags go right after the path. As the asserts show, the first flag is submittal
        /// procedures, the second reference publications and the third a read-only device: ",y,n,n"
        /// sets only the first, and ",n,y,y" the last two.
        /// </summary>
        private string Connect(string name, string flags, bool present)
        {
            string path = Path.Combine(this.folder, "Masters", name);
            if (present)
            {
                Directory.CreateDirectory(path);
            }

            this.registry.AddNewKeyAndValue(MasterHive, name, path + flags, RegistryValueKind.String);
            return path;
        }

        [Fact]
        public void ConnectedMasters_GoOffLineWhileTheirFolderIsAway_AndComeBack()
        {
            string ufgs = this.Connect("UFGS", ",y,n,n", true);
            string navy = this.Connect("NAVY", ",n,y,y", false);

            // NAVY's folder does not exist yet, so only UFGS is listed as connected.
            Master master = Assert.Single(this.repository.GetAll());
            Assert.Equal(ufgs, master.Path);
            Assert.True(master.IsActive && master.HasSubmittalProcedures && !master.HasReferencePublications && !master.IsReadOnlyDevice);
            Assert.Equal("NAVY", Assert.Single(this.repository.GetAllOffLine()).Name);
            Assert.False(this.repository.IsMasterConnected("NAVY"));

            Directory.CreateDirectory(navy);
            List<Master> masters = this.repository.GetAll();
            // With its folder back, NAVY is listed too and comes first, though UFGS was added
            // first; nothing is left offline.
            Assert.Equal(new[] { "NAVY", "UFGS" }, masters.Select(m => m.Name));
            Assert.True(masters[0].IsReadOnlyDevice && masters[0].HasReferencePublications);
            Assert.Empty(this.repository.GetAllOffLine());

            // The Connect Masters dialog makes NAVY default and disconnects UFGS.
            // (Mono's registry drops a key that another handle closes, so GetAll is not read again here.)
            this.repository.SetDefault("NAVY");
            // masters[1] is UFGS here, the second in the order checked above.
            this.repository.Remove(masters[1]);
            Assert.Equal("NAVY", this.repository.GetDefaultMasterName());
            Assert.True(this.repository.IsDefaultMaster(masters[0]));
            Assert.False(this.repository.IsMasterConnected("UFGS"));
            // The path check ignores case: NAVY's upper-cased path still matches.
            Assert.True(this.repository.IsMasterConnected("NAVY", navy.ToUpper()));
        }

        [Fact]
        public void AMasterWithoutPath_LeavesTheOthersListed_AndConnectedMastersAreNotFoundAgainInAnyCase()
        {
            // A master whose value holds no path must not stop the others from being listed.
            this.registry.AddNewKeyAndValue(MasterHive, "AAA", string.Empty, RegistryValueKind.String);
            string ufgs = this.Connect("UFGS", ",y,n,n", true);
            // An empty pull.tbl is placed in the UFGS folder before SearchPath scans the Masters
            // folder.
            File.WriteAllText(Path.Combine(ufgs, "pull.tbl"), string.Empty);

            Assert.Contains(this.repository.GetAll(), m => m.Name == "UFGS");

            // Connect Masters scans the folder: UFGS is connected already, though the scan upper-cases its path.
            Assert.Empty(this.repository.SearchPath(Path.Combine(this.folder, "Masters")));
        }

        [Fact]
        public void MastersTree_HoldsTheConnectedMastersButTheOneLeftOut()
        {
            string wd = Path.Combine(this.folder, "wd");
            var directories = new WorkingDirectoryRepository();
            directories.AddNew(new WorkingDirectory { Path = wd });
            // The working directory made default here becomes the tree root's Path.
            directories.SetDefault(new WorkingDirectory { Path = wd });
            string ufgs = this.Connect("UFGS", ",y,n,n", true);
            this.Connect("NAVY", ",n,y,y", true);

            // NAVY is passed as the master to leave out, so UFGS is the only child, and it takes
            // the second color.
            TreeItem root = new TreeViewRepository().GetTreeViewOfType(TreeViewType.Masters, "NAVY", null, "#ff00ff00", "#ff0000ff");

            Assert.Equal("Masters", root.Name);
            Assert.Equal(wd, root.Path);
            TreeItem node = Assert.Single(root.Children);
            Assert.Equal("UFGS", node.Name);
            // A master node's SectionsPath is the master folder itself.
            Assert.Equal(ufgs, node.SectionsPath);
            Assert.Equal("Master", node.BaseType);
            Assert.Equal("#ff0000ff", node.ImageColor);
            Assert.Same(root, node.Parent);
        }

        [Fact]
        public void GetMastersFromIni_ReadsTheMastersAndTheDefaultOfSpecsgmlIni()
        {
            string ini = Directory.CreateDirectory(Path.Combine(this.folder, "INI_Files")).FullName;
            // GetMastersFromIni looks for specsgml.ini in the folder saved under "Ini Files Path".
            new ApplicationSettingRepository().SaveSingleSetting("Ini Files Path", ini);
            File.WriteAllLines(ini + @"\specsgml.ini", new[]
            {
                "[Masters]",
                @"UFGS=C:\sisgml\working\Masters\UFGS",
                "; old masters",
                @"navy = ""C:\sisgml\NAVY""",
                "[MSTRINFO]",
                "DEFMSTR=UFGS",
            });

            Dictionary<string, string> masters = this.repository.GetMastersFromIni();

            // Names keep their case as written ("navy"), the comment line is skipped, and DEFMSTR
            // from [MSTRINFO] is added last as "Default Master".
            Assert.Equal(new[] { "UFGS", "navy", "Default Master" }, masters.Keys);
            // Spaces around "=" and the quotes around the value are dropped.
            Assert.Equal(@"C:\sisgml\NAVY", masters["navy"]);
            Assert.Equal("UFGS", masters["Default Master"]);

            File.Delete(ini + @"\specsgml.ini");
            // Without the file, the result still holds one entry, with an empty value.
            Assert.Equal(string.Empty, Assert.Single(this.repository.GetMastersFromIni()).Value);
        }
    }
}
