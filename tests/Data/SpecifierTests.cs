/*
 * Checks SpecifierRepository, which keeps the specifier list in the "Specifiers" hive, and
 * DivisionRepository, which builds each division's specifier choices for a job. Ids follow list
 * position from 0, AddNew appends after the saved list, and Save replaces the whole list. The hive
 * is cleared before and after each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class SpecifierTests : IDisposable
    {
        private readonly SpecifierRepository repository = new SpecifierRepository();

        public SpecifierTests()
        {
            Hives.Delete("Specifiers");
        }

        public void Dispose()
        {
            Hives.Delete("Specifiers");
        }

        [Fact]
        public void SavedSpecifiers_AreOfferedInEachDivisionOfAJob()
        {
            // Setup Options saves the list; New Job adds a specifier typed into a division.
            this.repository.Save(new List<Specifier> { new Specifier { Name = "J. SMITH" }, new Specifier { Name = "A. JONES" } });
            // AddNew appends after the two saved names, so B. BROWN gets Id 2.
            this.repository.AddNew(new Specifier { Name = "B. BROWN", IsNew = true });

            List<Specifier> all = this.repository.GetAll().OrderBy(s => s.Id).ToList();
            Assert.Equal(new int?[] { 0, 1, 2 }, all.Select(s => s.Id));
            Assert.Equal(new[] { "J. SMITH", "A. JONES", "B. BROWN" }, all.Select(s => s.Name));

            // The job's specifiers by division: one known, one blank, one not in the list.
            List<Division> divisions = new DivisionRepository().GetDivisionSpecifiersForJob(new[] { "A. JONES", string.Empty, "C. GREEN" }, true);

            Assert.Equal(50, divisions.Count);
            Assert.Equal("Division 02", divisions[2].DivisionName);
            // A. JONES is found in the saved list with Id 1, and division 0 offers the three saved
            // names.
            Assert.Equal(1, divisions[0].SelectedSpecifier.Id);
            Assert.Equal(3, divisions[0].DivisionSpecifiers.Count);
            Assert.Equal("C. GREEN", divisions[2].SelectedSpecifier.Name);
            // An unknown name gets the next Id, 3, and is added only to its own division's
            // choices: 4 there, against 3 in division 0.
            Assert.Equal(3, divisions[2].SelectedSpecifier.Id);
            Assert.Equal(4, divisions[2].DivisionSpecifiers.Count);
            // Divisions past the end of the array get an empty specifier name.
            Assert.Equal(string.Empty, divisions[49].SelectedSpecifier.Name);

            // Divisions unused by the job's MasterFormat are disabled.
            Assert.True(divisions[14].IsEnabled);
            Assert.False(divisions[15].IsEnabled);
            // With the flag false, division 17 is disabled as well.
            Assert.False(new DivisionRepository().GetDivisionSpecifiersForJob(new string[0], false)[17].IsEnabled);
        }

        [Fact]
        public void Save_ReplacesThePreviousList()
        {
            this.repository.Save(new List<Specifier> { new Specifier { Name = "OLD" }, new Specifier { Name = "KEPT" } });

            // The second Save drops OLD instead of merging, and KEPT is renumbered from position
            // 0.
            this.repository.Save(new List<Specifier> { new Specifier { Name = "KEPT" } });

            Specifier only = Assert.Single(this.repository.GetAll());
            Assert.Equal("KEPT", only.Name);
            Assert.Equal(0, only.Id);
        }
    }
}
