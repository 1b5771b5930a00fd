/*
 * Checks the shared string, file, folder, XML and color helpers against fixed inputs and their
 * expected outputs. xUnit builds a new instance for each test, so the constructor makes a fresh
 * temporary folder and Dispose deletes it afterwards. The file and folder tests work only inside
 * that folder. The string tests need no files and compare return values only, including the empty
 * and null cases.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using Xunit;
using Extensions = Lorvavex.Solveno.SIExplorer.Common.Extensions;

namespace SpecsIntact.Tests.Common
{
    public class ExtensionsTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the "N" form (32 hex digits, no hyphens) keeps parallel or leftover runs
        /// from sharing a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-ext-" + Guid.NewGuid().ToString("N"));

        public ExtensionsTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // Clearing every attribute first lets the recursive delete succeed even when a test
            // stopped while a file was still read-only, since Windows refuses to delete read-only
            // files that way.
            foreach (string file in Directory.GetFiles(this.folder, "*", SearchOption.AllDirectories))
            {
                File.SetAttributes(file, FileAttributes.Normal);
            }

            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ValidateFileName_AcceptsPlainNameAndExplainsWhatIsWrong()
        {
            // An empty return means the name passed; any failure comes back as the text to show
            // the user.
            Assert.Equal(string.Empty, "MYJOB".ValidateFileName());
            Assert.Equal("Please specify a file name with no file extension.", Extensions.ValidateFileName("MYJOB.SEC"));
            // An empty name fails with the same message as a name with an extension.
            Assert.Equal("Please specify a file name with no file extension.", Extensions.ValidateFileName(string.Empty));

            // The invalid-character message quotes the offending character, here the slash.
            string message = Extensions.ValidateFileName("MY/JOB");
            Assert.StartsWith("The file name you specified contains the following invalid character:", message);
            Assert.Contains("/", message);
        }

        [Fact]
        public void PathPunctOK_AllowsOnlyTheSpecialPunctuation()
        {
            // Backslash, colon, hyphen, underscore, space, parentheses and the hash sign all pass;
            // a single apostrophe or semicolon makes the path fail.
            Assert.True(@"C:\sisgml\working\Jobs\My-Job_1 (new) #2".PathPunctOK());
            Assert.False(Extensions.PathPunctOK(@"C:\sisgml\jobs\it's"));
            Assert.False(Extensions.PathPunctOK(@"C:\sisgml\jobs\a;b"));
        }

        [Fact]
        public void QuoteString_AddsOnlyTheMissingQuotes()
        {
            // Quotes are added only on the sides that lack one. "a b" gets both, a string opening
            // with a quote gets only the closing one, and an empty string becomes two quotes.
            Assert.Equal("\"a b\"", "a b".QuoteString());
            Assert.Equal("\"a b\"", "\"a b\"".QuoteString());
            Assert.Equal("\"a b\"", "\"a b".QuoteString());
            Assert.Equal("\"\"", string.Empty.QuoteString());
            // Null passes through QuoteString as null, while Denullify turns it into an empty
            // string.
            Assert.Null(Extensions.QuoteString(null));
            Assert.Equal(string.Empty, ((string)null).Denullify());
        }

        [Fact]
        public void LeftRightAndParseInt_KeepTheirBounds()
        {
            // Left counts characters, spaces included, so 4 takes "01 3"; a count past the end
            // returns the whole string rather than throwing.
            Assert.Equal("01 3", "01 35 00".Left(4));
            Assert.Equal("01 35 00", "01 35 00".Left(40));
            Assert.Equal("00", "01 35 00".Right(2));
            // ParseInt returns its fallback, 7 here, when the text is not a number.
            Assert.Equal(7, "x".ParseInt(7));
            Assert.Equal(12, "12".ParseInt(7));
            // An empty string gives a null date, not an exception.
            Assert.Null(string.Empty.DateFromString());
            Assert.Equal(new DateTime(2024, 3, 5), "2024-03-05".DateFromString());
        }

        [Fact]
        public void ToNullTerminatedString_OrdersTheTwoNames()
        {
            // The names come back sorted, each ending in a NUL, with one more NUL closing the
            // list: "B","A" becomes A, NUL, B, NUL, NUL.
            Assert.Equal("A\0B\0\0", Extensions.ToNullTerminatedString("B", "A"));
            Assert.Equal("A\0\0", Extensions.ToNullTerminatedString("A"));
            // The list form, fed through a selector, ends differently: an empty list gives two
            // NULs, and two items get three extra NULs after the last one.
            Assert.Equal("\0\0", new System.Collections.Generic.List<string>().ToNullTerminatedString(s => s));
            Assert.Equal("x\0y\0\0\0\0", new System.Collections.Generic.List<string> { "x", "y" }.ToNullTerminatedString(s => s));
        }

        [Fact]
        public void HashtagColor_PassesHexAndNoneThroughAndTranslatesNames()
        {
            // Picture names become eight-digit ARGB hex with full alpha (HotPink gives ff then
            // ff69b4). "0" and strings already starting with a hash pass through unchanged, even a
            // six-digit one.
            Assert.Equal("0", PictureNumbers.PIC_NONE.HashtagColor());
            Assert.Equal("#ffff69b4", PictureNumbers.HotPink.HashtagColor());
            Assert.Equal("0", Extensions.HashtagColor("0"));
            Assert.Equal("#ff00ff", Extensions.HashtagColor("#ff00ff"));
            Assert.Equal("#ff4169e1", Extensions.HashtagColor("RoyalBlue"));
        }

        [Fact]
        public void Folders_AreCreatedFoundEmptyAndDeleted()
        {
            string sub = Path.Combine(this.folder, "Jobs");
            Extensions.CreateDirectory(sub);
            Assert.True(Extensions.IsFolderEmpty(sub));

            File.WriteAllText(Path.Combine(sub, "a.sec"), "x");
            Assert.False(Extensions.IsFolderEmpty(sub));

            // The call with false still removes a folder that holds a file, and returns true.
            Assert.True(Extensions.DeleteDirectory(sub, false));
            Assert.False(Directory.Exists(sub));
            // Deleting a folder that no longer exists returns false instead of throwing.
            Assert.False(Extensions.DeleteDirectory(sub, false));
        }

        [Fact]
        public void ReadOnlyAttribute_IsSetReadAndRemoved()
        {
            string file = Path.Combine(this.folder, "a.sec");
            // The check runs before the file exists and gives false rather than throwing.
            Assert.False(Extensions.IsFileReadOnly(file));

            File.WriteAllText(file, "x");
            Extensions.SetFileReadOnly(file, true);
            Assert.True(Extensions.IsFileReadOnly(file));

            Extensions.RemoveReadOnlyAttribute(file);
            Assert.False(Extensions.IsFileReadOnly(file));
        }

        [Fact]
        public void FileDateComparison_TellsWhichFileIsNewer()
        {
            string older = Path.Combine(this.folder, "old.sec");
            string newer = Path.Combine(this.folder, "new.sec");
            File.WriteAllText(older, "x");
            File.WriteAllText(newer, "y");
            // Only the first file is backdated, so the two differ even if both writes land in the
            // same clock tick.
            File.SetLastWriteTime(older, new DateTime(2020, 1, 1));

            // 1 means the first file is older and -1 means it is newer; 0 comes back when either
            // file is missing.
            Assert.Equal(1, Extensions.FileDateComparison(older, newer));
            Assert.Equal(-1, Extensions.FileDateComparison(newer, older));
            Assert.Equal(0, Extensions.FileDateComparison(older, Path.Combine(this.folder, "missing.sec")));
        }

        [Fact]
        public void LoadSIBDocument_ReadsMetaEntriesFromXmlAndFromLines()
        {
            string xml = Path.Combine(this.folder, "a.sib");
            // The META entry's NAME becomes the element name, with the space turned into an
            // underscore ("Job Name" reads as Job_Name), and its DATA becomes the value.
            File.WriteAllText(xml, "<BACKUP><META NAME=\"Job Name\" DATA=\"MYJOB\"/><META NAME=\"Type\" DATA=\"Job\"/></BACKUP>");
            XDocument doc = Extensions.LoadSIBDocument(xml);
            Assert.Equal("MYJOB", doc.GetElement("Job_Name").Value);
            Assert.Equal("Job", doc.GetElement("Type").Value);

            string lines = Path.Combine(this.folder, "b.sib");
            // This file is not well-formed XML (it has no closing BACKUP and holds a plain-text
            // line), yet the META line is still read.
            File.WriteAllLines(lines, new[] { "<BACKUP>", "<META NAME=\"Job Name\" DATA=\"OTHER\"/>", "not xml" });
            Assert.Equal("OTHER", Extensions.LoadSIBDocument(lines).GetElement("Job_Name").Value);
        }

        [Fact]
        public void AddElementWithAttribute_LeavesDataOutWhenNull()
        {
            XElement withData = Extensions.AddElementWithAttribute("META", "Job Name", "MYJOB");
            Assert.Equal("Job Name", withData.Attribute("NAME").Value);
            Assert.Equal("MYJOB", withData.Attribute("DATA").Value);
            // With null data the DATA attribute is left out entirely rather than written empty.
            Assert.Null(Extensions.AddElementWithAttribute("META", "Job Name", null).Attribute("DATA"));
        }

        [Fact]
        public void StripTagAndContents_RemovesEachDeletionWithWhatItHolds()
        {
            var wrapper = new SIPrntProcWrapper();
            // Nested deletions go with the outer one, and the text around them, including the
            // enclosing TAI element, stays as it was.
            Assert.Equal("<TAI NAME=\"a\">keep</TAI> end", wrapper.StripTagAndContents("<TAI NAME=\"a\">keep<DEL>gone <DEL>too</DEL></DEL></TAI> end", "<DEL>"));
            // The match ignores case and attributes, and removes the tag with its contents but not
            // the space before it.
            Assert.Equal("a b", wrapper.StripTagAndContents("a <del REV=\"1\">x</del>b", "<DEL>"));
            // DELX starts the same way but is a longer tag name, so it is not a match.
            Assert.Equal("a <DELX>b</DELX>", wrapper.StripTagAndContents("a <DELX>b</DELX>", "<DEL>"));
            // An opening tag with no closing tag is left in place.
            Assert.Equal("a <DEL>open", wrapper.StripTagAndContents("a <DEL>open", "<DEL>"));
        }

        [Fact]
        public void GetDriveTypeFromPath_TellsALocalFolderFromANetworkShare()
        {
            // Only asserts that the local temporary folder is not reported as a remote drive.
            Assert.NotEqual(SI_GLOBALS.DRIVE_REMOTE, NativeMethods.GetDriveTypeFromPath(this.folder));
        }

        [Fact]
        public void Defaults_DisableDivisionsAndStartWithEmptySpecifiers()
        {
            // There is one specifier per division, all of them empty. The MF95 disabled-division
            // table has the same length and begins with 17.
            Assert.Equal(Defaults.NUMBEROFDIVISIONS, Defaults.DEFAULTSPECIFIERS.Length);
            Assert.All(Defaults.DEFAULTSPECIFIERS, s => Assert.Equal(string.Empty, s));
            Assert.Equal(17, Defaults.DISABLEDDIVISIONSMF95.First());
            Assert.Equal(Defaults.NUMBEROFDIVISIONS, Defaults.DISABLEDDIVISIONSMF95.Length);
            // The default color for PDF folders equals the translated folder picture color, so
            // both go through the same HashtagColor path.
            Assert.Equal(Extensions.HashtagColor(PictureNumbers.PIC_FOLDER_COLOR), Defaults.DefaultIconColors["PDFFoldersRGB"]);
        }
    }
}
