/*
 * Follows a Job through the extension methods the windows use. ToProject turns the job into a
 * Project, and ToSections turns a collection of projects into Section rows. ToJob turns a TreeItem
 * back into a Job. No registry or files are involved.
 */
using System;
using System.Collections.ObjectModel;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    public class DataExtensionsTests
    {
        [Fact]
        public void FoundJob_BecomesAProjectAndARowOfTheList()
        {
            var job = new Job
            {
                Name = "MYJOB",
                Path = @"C:\sisgml\working\Jobs\MYJOB",
                Title = "Clinic",
                Contract = "W912",
                Location = "Fort Test",
                ReviewStatusIndex = 4,
                MainSpecifier = "J. SMITH",
                CreateDate = new DateTime(2024, 3, 5),
            };

            // Find Jobs and Masters keeps a Project; the main window lists it as a row.
            Project project = job.ToProject();
            Section row = Assert.Single(new ObservableCollection<Project> { project }.ToSections());

            Assert.Equal("MYJOB", row.Name);
            Assert.Equal("Clinic", row.Title);
            // PreparingActivity takes the folder two levels above the job:
            // C:\sisgml\working\Jobs\MYJOB gives C:\sisgml\working.
            Assert.Equal(@"C:\sisgml\working", row.PreparingActivity);
            Assert.Equal("J. SMITH", row.Specifier);
            // The row reuses Section columns for job data: Contract lands in Division and Location
            // in ModifiedOn.
            Assert.Equal("W912", row.Division);
            Assert.Equal("Fort Test", row.ModifiedOn);
            // ReviewStatusIndex 4 is shown as "FINAL".
            Assert.Equal("FINAL", row.DisplayStatus);
            Assert.Equal(new DateTime(2024, 3, 5).ToShortDateString(), row.SectionDate);

            // A job picked in the tree becomes the job again.
            Job picked = new TreeItem("MYJOB", "Clinic") { Path = job.Path }.ToJob();
            // The tree item carries only name, title and path, so an equal SectionsPath shows that
            // ToJob derives it from Path.
            Assert.Equal(job.SectionsPath, picked.SectionsPath);
        }
    }
}
