/*
 * Checks that ChangeRequestRepository writes a SoftwareChangeRequest to a .tpl file and reads it
 * back with the same fields. Each test gets a new temp folder from the constructor, and Dispose
 * deletes that folder along with the "Change Request" FrontEnd hive. The class is in the
 * "Registry" collection because WriteCR stores the user name in that hive. WriteCR returns an
 * empty string on success and a message otherwise. ReadCR always returns a request, whose
 * CRcreatedSuccess and FailureReason tell whether the file held one.
 */
using System;
using System.IO;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class ChangeRequestTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance means no two tests share a folder, and files left by an earlier
        /// run are never in the way.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-cr-" + Guid.NewGuid().ToString("N"));
        private readonly ChangeRequestRepository repository = new ChangeRequestRepository();

        public ChangeRequestTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            // WriteCR leaves the user name in this hive, so it is deleted before the next test
            // runs.
            Hives.Delete("Change Request");
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void Enhancement_IsWrittenToItsFolder_AndReadBack()
        {
            var request = new SoftwareChangeRequest
            {
                TypeIsEnhancement = true,
                Title = "Wider columns",
                DateEntered = "03/05/2024",
                Description = "The Title column is too narrow.",
                Recommendation = "Let it grow with the window.",
                SIVersion = "5.5.0.192",
                OperatingSystem = "Windows 11",
                UserName = "Pat Doe",
            };
            // The "Comment Archive" folder is never made by the test, so a successful write shows
            // that WriteCR creates missing folders.
            string path = Path.Combine(this.folder, "Comment Archive", "Wider columns.tpl");

            Assert.Equal(string.Empty, this.repository.WriteCR(path, request));

            SoftwareChangeRequest read = this.repository.ReadCR(path);
            Assert.True(read.CRcreatedSuccess);
            Assert.True(read.TypeIsEnhancement);
            Assert.Equal("Wider columns", read.Title);
            Assert.Equal("03/05/2024", read.DateEntered);
            Assert.Equal("The Title column is too narrow.", read.Description);
            Assert.Equal("Let it grow with the window.", read.Recommendation);
            Assert.Equal("5.5.0.192", read.SIVersion);
            Assert.Equal("Windows 11", read.OperatingSystem);
            // The user name is not read back from the file; it is checked where WriteCR stored it,
            // under FrontEnd\Change Request\Name.
            Assert.Equal("Pat Doe", new RegistryFunctions().ReadOurRegistryString("FrontEnd", "Change Request", "Name"));
        }

        [Fact]
        public void Request_WithAmpersandsAndAngleBrackets_IsReadBackAsTyped()
        {
            string path = Path.Combine(this.folder, "Doors.tpl");
            // The file is made of tags like <DOC>, so "&" and "<" must be escaped on write and
            // unescaped on read to come back as typed.
            var request = new SoftwareChangeRequest { TypeIsEnhancement = true, Title = "Doors & Frames", Description = "Width < 36 in.", SIVersion = "5.5" };

            Assert.Equal(string.Empty, this.repository.WriteCR(path, request));

            SoftwareChangeRequest read = this.repository.ReadCR(path);
            Assert.True(read.CRcreatedSuccess);
            Assert.Equal("Doors & Frames", read.Title);
            Assert.Equal("Width < 36 in.", read.Description);
        }

        [Fact]
        public void ProblemReport_IsReadBackAsOne_AndTheOlderFileIsKeptAsBak()
        {
            string path = Path.Combine(this.folder, "Crash.tpl");
            // A problem report sets TypeIsThisComputer and leaves TypeIsEnhancement false.
            var request = new SoftwareChangeRequest { Title = "Crash", SIVersion = "5.5", TypeIsThisComputer = true, StepsToReproduce = "Open a job." };
            this.repository.WriteCR(path, request);
            // Clearing the steps makes the two writes tell apart: the new Crash.tpl holds empty
            // steps, and the first version, moved to Crash.bak by the second write, still holds
            // "Open a job.".
            request.StepsToReproduce = string.Empty;

            Assert.Equal(string.Empty, this.repository.WriteCR(path, request));

            SoftwareChangeRequest read = this.repository.ReadCR(path);
            Assert.True(read.CRcreatedSuccess && read.TypeIsThisComputer && !read.TypeIsEnhancement);
            Assert.Equal(string.Empty, read.StepsToReproduce);
            Assert.Equal("Open a job.", this.repository.ReadCR(Path.Combine(this.folder, "Crash.bak")).StepsToReproduce);
        }

        [Fact]
        public void Requests_WithoutTitle_AndFilesThatAreNoRequest_AreRefused()
        {
            string path = Path.Combine(this.folder, "x.tpl");
            // A request without a title, or a null request, is refused with its own message, and
            // neither case leaves a file behind.
            Assert.StartsWith("Please specify a Change Request title", this.repository.WriteCR(path, new SoftwareChangeRequest()));
            Assert.StartsWith("SpecsIntact was unable to save empty", this.repository.WriteCR(path, null));
            Assert.False(File.Exists(path));

            // A file that does not exist reads as not created.
            Assert.False(this.repository.ReadCR(path).CRcreatedSuccess);
            File.WriteAllText(path, string.Empty);
            // An empty file fails, and the reason gives only the file name, not the full path.
            Assert.Equal("There was an issue reading the file x.tpl", this.repository.ReadCR(path).FailureReason);
            // Well-formed tags that do not make up a change request are refused as well.
            File.WriteAllText(path, "<DOC><HL4>Memo</HL4><STL>a</STL><DTE>b</DTE><HL4>c</HL4></DOC>");
            Assert.False(this.repository.ReadCR(path).CRcreatedSuccess);
        }
    }
}
