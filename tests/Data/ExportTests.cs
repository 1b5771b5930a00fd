/*
 * Checks the export repositories, which write a comma-delimited .txt file and an .htm page into a
 * project's Exports folder. Each repository is set up with ParameterInfo before its Create methods
 * run. The tests then read the files back and match exact CSV lines and HTML fragments, including
 * how quotes and markup characters are escaped. The "Export Tailoring Options" hive is cleared
 * around each test, and the class is in the Registry collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Xunit;

namespace SpecsIntact.Tests.Data
{
    [Collection("Registry")]
    public class ExportTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "si-exp-" + Guid.NewGuid().ToString("N"));
        private readonly string exports;

        public ExportTests()
        {
            Hives.Delete("Export Tailoring Options");

            // The export dialogs make the project's folder\Exports\ and write their files there.
            this.exports = Path.Combine(this.folder, "Exports") + "\\";
            // The path ends in a backslash because the tests add file names to it directly.
            this.exports.CreateDirectory();
        }

        public void Dispose()
        {
            Hives.Delete("Export Tailoring Options");
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Options come in pairs, name then value: ("Army", "(2)", "Navy", "(1)") gives two child
        /// nodes, Army (2) and Navy (1).
        /// </summary>
        private static TreeItem SectionWithOptions(string name, string title, params string[] options)
        {
            var section = new TreeItem(name, title) { Children = new List<TreeItem>() };
            for (int i = 0; i < options.Length; i += 2)
            {
                section.Children.Add(new TreeItem(options[i], options[i + 1]));
            }

            return section;
        }

        [Fact]
        public void TailoringOptions_AreWrittenAsCommaDelimitedAndWebFiles()
        {
            var parameters = new WindowParameterPasser
            {
                JoborMaster = "Job",
                JoborMasterName = "MY<JOB>",
                SectionsTree = new ObservableCollection<TreeItem>
                {
                    SectionWithOptions("01350", "SPECIAL, \"PROCEDURES\"", "Army", "(2)", "Navy", "(1)"),
                    SectionWithOptions("02220", "DEMOLITION", "Army", "(4)"),
                },
            };

            // The dialog remembers the file name it used last.
            var settings = new ApplicationSettingRepository();
            // Saving and reading back the last-used name, as the dialog does, gives "Options1" as
            // the base name of both files.
            settings.SaveSingleSetting("Output File Name Without Extension", "Options1");
            string name = settings.GetSingleSetting("Output File Name Without Extension").ToString();

            var repository = new ExportTailoringRepository();
            // ParameterInfo stores what both CreateCSVFile and CreateWebFile use, so it has to
            // come first; calling it again below changes the folder for the next Create.
            repository.ParameterInfo(parameters, true, this.exports, name, true, true, true, false, 1);
            Assert.True(repository.CreateCSVFile(null));
            Assert.True(repository.CreateWebFile());

            // Each option makes one line. Text fields are quoted, and inner quotes are doubled, so
            // SPECIAL, "PROCEDURES" becomes "SPECIAL, ""PROCEDURES""". The value "(2)" loses its
            // parentheses and is written unquoted as 2.
            Assert.Equal(
                new[] { "\"01350\",\"SPECIAL, \"\"PROCEDURES\"\"\",\"Army\",2", "\"01350\",\"SPECIAL, \"\"PROCEDURES\"\"\",\"Navy\",1", "\"02220\",\"DEMOLITION\",\"Army\",4" },
                File.ReadAllLines(this.exports + "Options1.txt"));
            string html = File.ReadAllText(this.exports + "Options1.htm");
            // The job name is HTML-escaped: MY<JOB> becomes MY&lt;JOB&gt;.
            Assert.Contains(">JOB NAME:</td><td Class='ColumnHeader' colspan=3>MY&lt;JOB&gt;</td>", html);
            // The row class follows the section, not the row: both options of 01350 get
            // DataRow_1_A, and 02220 gets DataRow_2_A.
            Assert.Equal(
                new[] { "DataRow_1_A 01350", "DataRow_1_A 01350", "DataRow_2_A 02220" },
                Regex.Matches(html, "<tr Class='(DataRow_._A)'><td>(\\d+)</td>").Cast<Match>().Select(m => m.Groups[1].Value + " " + m.Groups[2].Value));

            // A folder that is gone: the dialog shows the error it throws.
            repository.ParameterInfo(parameters, true, Path.Combine(this.folder, "gone", "Exports") + "\\", name, true, true, true, false, 1);
            Assert.ThrowsAny<IOException>(() => repository.CreateCSVFile(null));
        }

        [Fact]
        public void SubmittalRegister_WebFileIsMadeFromTheRegisterFile()
        {
            // The register lines as the print engine writes them: section, ..., paragraph, item, SD number, reviewer.
            File.WriteAllLines(this.exports + "Register.txt", new[]
            {
                "01 33 00,,,,1.2,Schedule,01,G,,",
                "01 33 00,,,,1.3,Drawings & details,02,,,",
                "02 41 00,,,,2.1,Demolition plan,XX,,,",
            });
            // Passing a Master as the last argument makes the page head show "MASTER NAME:" with
            // the escaped master title.
            var master = new Master { Name = "UFGS", Title = "Unified <Guide>", Path = Path.Combine(this.folder, "Masters", "UFGS") };

            var repository = new ExportSubmitalRegisterRepository();
            repository.ParameterInfo(new WindowParameterPasser(), true, this.exports, "Register", false, true, true, false, 1, true, master);
            Assert.True(repository.CreateWebFile());

            string html = File.ReadAllText(this.exports + "Register.htm");
            Assert.Contains("MASTER NAME:", html);
            Assert.Contains("Unified &lt;Guide&gt;", html);
            // SD number 01 is shown as "Preconstruction Submittals". The unknown "XX" is shown as
            // "Undefined Submittal Description", and "&" in an item is escaped.
            Assert.Contains("<td align='center'>01", html);
            Assert.Contains("<td>Preconstruction Submittals", html);
            Assert.Contains("Drawings &amp; details", html);
            Assert.Contains(">Undefined Submittal Description", html);
            // The two lines of 01 33 00 share class 1, so only the one line of 02 41 00 has
            // DataRow_2_A.
            Assert.Single(Regex.Matches(html, "Class='DataRow_2_A'>"));
            // Three lines in two sections give exactly one row with a heavy top border.
            Assert.Single(Regex.Matches(html, "<td align='right' style='border-top: 2px solid black ;'>"));
            // Building the page leaves the register file in place.
            Assert.True(File.Exists(this.exports + "Register.txt"));
        }
    }
}
