/*
 * Tests TemplateRepository against a fresh temporary folder for each test: creating SI document
 * templates, then copying, deleting and renaming them. xUnit builds a new instance of the class
 * for every test, so the constructor creates the folder and Dispose removes it along with
 * everything the test wrote.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    public class TemplateTests : IDisposable
    {
        /// <summary>
        /// The Guid in "N" form (32 hex digits, no hyphens) gives each instance its own folder, so
        /// tests never see each other's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-tpl-" + Guid.NewGuid().ToString("N"));
        private readonly TemplateRepository repository = new TemplateRepository();

        public TemplateTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // Passing true removes subfolders and files as well, since the tests create nested
            // wFormat and wd2 folders.
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void SIDocumentTemplate_IsCreatedCopiedAndDeleted()
        {
            // New SI Document Template: its wFormat folder is made when missing.
            string memo = Path.Combine(this.folder, "Template", "wFormat", "MEMO.tpl");
            Assert.True(this.repository.CreateNewSiDocument(memo, "MEMO", "Site Memo"));
            string text = File.ReadAllText(memo);
            Assert.StartsWith("<?xml version='1.0' encoding='windows-1252'?><DOC ", text);
            // The expected text pins the exact markup, including the bracketed title and where the
            // newlines fall, so any change in how the body is written fails here.
            Assert.Contains("<STL>[Site Memo]</STL><BRK/>\n<BRK/>\n <EOD/><BRK/>\n</DOC>", text);

            // A title with an ampersand still makes a well-formed document.
            string rnd = Path.Combine(this.folder, "Template", "wFormat", "RND.tpl");
            Assert.True(this.repository.CreateNewSiDocument(rnd, "RND", "R&D Memo"));
            // Parsing with XDocument only succeeds if the ampersand was escaped, and Value gives
            // back the unescaped title.
            Assert.Equal("[R&D Memo]", XDocument.Parse(File.ReadAllText(rnd)).Root.Element("STL").Value);

            // Copy Template: not into a folder that is gone.
            string copy = Path.Combine(this.folder, "wd2", "MEMO.tpl");
            // The wd2 folder does not exist yet, so the copy reports false.
            Assert.False(this.repository.CopyTemplate(memo, copy));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            Assert.True(this.repository.CopyTemplate(memo, copy));
            Assert.Equal(text, File.ReadAllText(copy));

            Assert.True(this.repository.DeleteTemplate(memo));
            Assert.False(File.Exists(memo));
        }

        [Fact]
        public void RenameTemplate_RenamesAReadOnlyTemplate_AndFailsForAMissingOne()
        {
            // The code names the files the Windows way: folder\NAME.tpl.
            string wSection = Path.Combine(this.folder, "wSection");
            string old = wSection + @"\OLD.tpl";
            File.WriteAllText(old, "<DOC/>");
            // Marking the file read-only makes the rename below cover that case.
            old.SetFileReadOnly(true);

            Assert.True(this.repository.RenameTemplate(wSection, "OLD", "NEW"));
            Assert.True(File.Exists(wSection + @"\NEW.tpl"));
            Assert.False(File.Exists(old));

            // A template with no matching file makes the rename return false rather than throw.
            Assert.False(this.repository.RenameTemplate(wSection, "GONE", "OTHER"));
        }
    }
}
