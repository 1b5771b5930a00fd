/*
 * Checks that ProjectRepository.CheckForDuplicateName warns when a new name is already taken by
 * any of three things. These are a job folder in a known working directory, a connected master in
 * the "Masters" hive, and an offline master in "OffLineMasters". The three hives and a temp folder
 * are reset around each test.
 */
using System;
using System.IO;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Microsoft.Win32;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class ProjectRepositoryTests : IDisposable
    {
        private static readonly string[] Touched = { "Working Directories", "Masters", "OffLineMasters" };
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-prj-" + Guid.NewGuid().ToString("N"));

        public ProjectRepositoryTests()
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
        public void CheckForDuplicateName_WarnsOfJobsAndOfConnectedOrDisconnectedMasters()
        {
            string wd = Path.Combine(this.folder, "wd");
            // A job is known by its folder under the working directory's Jobs folder.
            Directory.CreateDirectory(Path.Combine(wd, "Jobs", "MYJOB"));
            new WorkingDirectoryRepository().AddNew(new WorkingDirectory { Path = wd });
            var registry = new RegistryFunctions();
            registry.AddNewKeyAndValue(Hives.FrontEnd + "Masters", "UFGS", wd + @"\Masters\UFGS,y,y,n", RegistryValueKind.String);
            // The offline master points at a path that need not exist; only its name in the hive
            // counts.
            registry.AddNewKeyAndValue(Hives.FrontEnd + "OffLineMasters", "OLDM", @"X:\Masters\OLDM,y,y,n", RegistryValueKind.String);
            var projects = new ProjectRepository();

            // The message is matched exactly, including the "\n" between its two sentences.
            Assert.Equal("MYJOB is already in use as a Job name.\nPlease select a unique name for this Job.", Assert.Single(projects.CheckForDuplicateName("MYJOB", "Job", true)).Message);
            Assert.StartsWith("UFGS is already in use as a connected Master.", Assert.Single(projects.CheckForDuplicateName("UFGS", "Master", true)).Message);
            // An offline master's name is reported as a Warning, even when the name is checked for
            // a Job.
            Assert.Equal(MsgCategory.Warning, Assert.Single(projects.CheckForDuplicateName("OLDM", "Job", true)).CategoryOfMsg);
            // A name nobody uses gives an empty list.
            Assert.Empty(projects.CheckForDuplicateName("NEWJOB", "Job", true));
        }
    }
}
