/*
 * Checks SearchReplaceRepository.ExportSearch, which writes the sections found by a search to an
 * HTML results page. These tests touch no registry hive, only a temp folder made and deleted
 * around each test. ExportSearch returns true when the page is written, and also when there is
 * nothing to write. It returns false when no file can be made at the given path.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    public class SearchReplaceTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-find-" + Guid.NewGuid().ToString("N"));
        private readonly SearchReplaceRepository repository = new SearchReplaceRepository();

        public SearchReplaceTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void ExportSearch_WritesEachFoundSectionToTheResultsPage()
        {
            var found = new ObservableCollection<Section>
            {
                new Section { Name = "01350", Title = "SPECIAL PROCEDURES", SectionDate = "AUGUST 2020", ModifiedOn = "3/1/24 10:00", FoundCount = 3 },
            };
            // The Exports folder does not exist, so a written page shows that ExportSearch creates
            // it.
            string page = Path.Combine(this.folder, "Exports", "SearchResults.htm");

            // The search term has angle brackets so that the page title below shows them escaped.
            Assert.True(this.repository.ExportSearch(found, new TreeItem("MYJOB", "Clinic"), "<steel>", page));

            string html = File.ReadAllText(page);
            Assert.Contains("<title>MYJOB Search results - Search term &lt;steel&gt;</title>", html);
            Assert.Contains("<td class='DataRow'>01350</td><td class='DataRow'>SPECIAL PROCEDURES</td><td class='DataRow'>AUGUST 2020</td>", html);
            // The found count is written padded with non-breaking spaces.
            Assert.Contains("&nbsp;3&nbsp;", html);
        }

        [Fact]
        public void ExportSearch_WritesNoPageWithoutResults_AndFailsWhereNoFileCanBe()
        {
            string page = Path.Combine(this.folder, "none.htm");
            // With no results, ExportSearch still returns true but writes no page.
            Assert.True(this.repository.ExportSearch(new ObservableCollection<Section>(), new TreeItem("MYJOB", "Clinic"), "steel", page));
            Assert.False(File.Exists(page));

            var found = new ObservableCollection<Section> { new Section { Name = "01350" } };
            // The page path is an existing folder, so no file can be written there; ExportSearch
            // returns false instead of throwing.
            Assert.False(this.repository.ExportSearch(found, new TreeItem("MYJOB", "Clinic"), "steel", this.folder));
        }
    }
}
