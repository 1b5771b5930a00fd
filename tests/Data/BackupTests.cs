/*
 * Builds backup archives from a job's folders and from a supplemental reference file, then reads
 * them back, lists clashes and restores them. All of this happens inside a temporary folder that
 * is removed after each test. Each archive carries a SIB entry named after the zip, and the tests
 * read its elements to check what was recorded. The last test feeds in a non-zip file and an
 * archive whose entry climbs out of the target folder, and expects each to be refused with its own
 * return value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    public class BackupTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-bak-" + Guid.NewGuid().ToString("N"));
        private readonly string backups;
        private readonly BackupRepository repository = new BackupRepository();

        public BackupTests()
        {
            this.backups = Directory.CreateDirectory(Path.Combine(this.folder, "backups")).FullName;
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void JobBackup_HoldsItsSectionsAndBackupInformation()
        {
            // The code builds the job's folders the Windows way: wd\Jobs\MYJOB\pulldata and ...\pulldata\Properties.
            var job = new Job { Name = "MYJOB", Path = Path.Combine(this.folder, "wd") + @"\Jobs\MYJOB", Title = "Clinic", ReviewStatusIndex = 4 };
            Directory.CreateDirectory(job.SectionsPath);
            Directory.CreateDirectory(job.PropertiesFilesPath);
            File.WriteAllText(Path.Combine(job.SectionsPath, "01350.SEC"), "<DOC/>");
            File.WriteAllText(Path.Combine(job.PropertiesFilesPath, "01350.xml"), "<SectionProperties/>");

            // BackupSelections.None still packs the sections and properties found in the job
            // folder.
            Assert.Equal(ReturnValues.Success, this.repository.CompressFolder(job, "MYJOB_J.ZIP", this.backups, "SpecsIntact", "5.5.0.192", BackupSelections.None));

            string zip = Path.Combine(this.backups, "MYJOB_J.ZIP");
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Entries keep backslash separators and a lower-case properties folder. Folder
                // entries come before their files, and the SIB, named after the zip with .SIB,
                // comes last.
                Assert.Equal(new[] { @"pulldata\", @"pulldata\01350.SEC", @"pulldata\properties\", @"pulldata\properties\01350.xml", "MYJOB_J.SIB" }, archive.Entries.Select(e => e.FullName));
            }

            XDocument sib = this.repository.ReadSIBFromArchive(zip);
            Assert.Equal("MYJOB", sib.GetElement("Name").Value);
            Assert.Equal("J", sib.GetElement("Type").Value);
            Assert.Equal("Clinic", sib.GetElement("Title").Value);
            // The review status index 4 is recorded as FINAL.
            Assert.Equal("FINAL", sib.GetElement("Status").Value);

            // Restoring over a job that still has the section: that file is the one to confirm.
            string restore = Directory.CreateDirectory(Path.Combine(this.folder, "restore")).FullName;
            File.WriteAllText(Path.Combine(restore, @"pulldata\01350.SEC"), "<DOC/>");
            // Only the section already present under the restore folder is reported; the SIB and
            // the folder entries are not.
            Assert.Equal(@"pulldata\01350.SEC", Assert.Single(this.repository.ReportExistingFilesInArchive(zip, restore)).FullName);
        }

        [Fact]
        public void SupplementalReferenceBackup_IsRestoredToAnotherFolder()
        {
            string supp = Path.Combine(this.folder, "supp.ref");
            File.WriteAllText(supp, "ASTM A36");
            var templates = new List<Template> { new Template { Name = "supp", Path = supp } };

            Assert.Equal(ReturnValues.Success, this.repository.CompressTemplateList(templates, "SUPP_S.ZIP", this.backups, "SpecsIntact", "5.5.0.192"));

            string zip = Path.Combine(this.backups, "SUPP_S.ZIP");
            Assert.True(this.repository.HasSIBInArchive(zip));
            XDocument sib = this.repository.ReadSIBFromArchive(zip);
            Assert.Equal("S", sib.GetElement("Type").Value);
            // Size is the byte length of the reference file: "ASTM A36" is eight ASCII characters,
            // so 8.
            Assert.Equal("8", sib.GetElement("Size").Value);

            string restore = Path.Combine(this.folder, "Supp_Ref");
            // The restore folder does not exist yet; the restore creates it and writes supp.ref
            // into it.
            Assert.Equal(ReturnValues.Success, this.repository.UncompressSupplementalReference(zip, restore));
            Assert.Equal("ASTM A36", File.ReadAllText(Path.Combine(restore, "supp.ref")));
        }

        [Fact]
        public void GetValidFilename_TakesTheNextFreeNumber()
        {
            File.WriteAllText(Path.Combine(this.backups, "MYJOB_J.ZIP"), string.Empty);
            File.WriteAllText(Path.Combine(this.backups, "MYJOB_J1.zip"), string.Empty);
            File.WriteAllText(Path.Combine(this.backups, "SUPP_S.ZIP"), string.Empty);

            // MYJOB_J.ZIP and MYJOB_J1.zip are taken, so numbering goes on to 2, with the
            // extension in lower case.
            Assert.Equal("MYJOB_J2.zip", this.repository.GetValidFilename(this.backups, "MYJOB_J.ZIP", "MYJOB", true));
            // A name not yet in the folder comes back unchanged.
            Assert.Equal("MYJOB_M.ZIP", this.repository.GetValidFilename(this.backups, "MYJOB_M.ZIP", "MYJOB", false));
            Assert.Equal("SUPP_S1.zip", this.repository.GetValidFilename(this.backups, "SUPP_S.ZIP", false));
        }

        [Fact]
        public void Archives_ThatAreBrokenOrReachOutsideTheRestoreFolder_AreNotRestored()
        {
            string notZip = Path.Combine(this.backups, "BROKEN_S.ZIP");
            File.WriteAllText(notZip, "not a zip");
            Assert.False(this.repository.HasSIBInArchive(notZip));
            Assert.Null(this.repository.ReadSIBFromArchive(notZip));
            // A file that is not a zip gives Error, no SIB and a null document rather than an
            // exception.
            Assert.Equal(ReturnValues.Error, this.repository.UncompressSupplementalReference(notZip, this.folder));

            string zip = Path.Combine(this.backups, "EVIL_S.ZIP");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                // Seen from the backups folder, "../outside.SEC" points at the test folder, where
                // the next step puts a real file.
                archive.CreateEntry("../outside.SEC");
                archive.CreateEntry("supp.ref");
                archive.CreateEntry("SUPP_S.SIB");
            }

            File.WriteAllText(Path.Combine(this.folder, "outside.SEC"), string.Empty);
            // The clash list stays empty even though that outside file exists, so an entry that
            // leaves the target folder is not treated as a clash.
            Assert.Empty(this.repository.ReportExistingFilesInArchive(zip, this.backups));
            // The restore returns Fail, which differs from the Error given for the broken archive.
            Assert.Equal(ReturnValues.Fail, this.repository.UncompressSupplementalReference(zip, Path.Combine(this.folder, "Supp_Ref")));
        }
    }
}
