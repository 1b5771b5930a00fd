namespace Lorvavex.Solveno.SIExplorer.Data
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    using Lorvavex.Solveno.SIExplorer.Common;

    /// <summary>
    /// Exports the Tailoring Options (the TAI tags found by SectionRepository.GetTailorTags) of a job's or
    /// master's Sections to a comma-delimited file and a web file.
    /// </summary>
    public class ExportTailoringRepository : IExportTailoingRepository
    {
        #region Private Fields

        private WindowParameterPasser parentWindowInfo;
        private string folderPath;
        private string outputFileName;
        private bool useColorChecked;
        private bool isBySectionNumber;
        private bool isEveryNumRow;
        private int rowNumber;

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the Sections to export (p.SectionsTree, each Section with its Tailoring Options as children)
        /// and the choices of the Export Tailoring Options dialog.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p, bool comma, string path, string fName, bool doNotColor, bool useColor, bool isSection, bool isEveryRow, int rownum)
        {
            this.parentWindowInfo = p;
            this.folderPath = path;
            this.outputFileName = fName;
            this.useColorChecked = useColor;
            this.isBySectionNumber = isSection;
            this.isEveryNumRow = isEveryRow;
            this.rowNumber = rownum;
        }

        /// <summary>
        /// Writes one line per Section and Tailoring Option (Section, Section title, Tailoring Option, occurrences)
        /// to the comma-delimited file folderPath + (randomFileName or the file name) + ".txt".
        /// </summary>
        public bool CreateCSVFile(string randomFileName = null)
        {
            // Plain concatenation, so folderPath must end with a separator: "C:\Out\" and "Tailor"
            // give "C:\Out\Tailor.txt". A null or empty randomFileName falls back to the file
            // name.
            string fullpath = this.folderPath + (string.IsNullOrEmpty(randomFileName) ? this.outputFileName : randomFileName) + ".txt";

            try
            {
                using (var outfile = new StreamWriter(fullpath))
                {
                    foreach (string[] fields in this.GetRows())
                    {
                        // The three text fields are quoted, with inner quotes doubled, so a title
                        // a "b" is written as "a ""b""". The occurrences field is written bare, as
                        // a number.
                        outfile.WriteLine(Quote(fields[0]) + "," + Quote(fields[1]) + "," + Quote(fields[2]) + "," + fields[3]);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                // Failures are logged and rethrown, so the method never returns false; true only
                // follows a complete write.
                throw;
            }

            return true;
        }

        /// <summary>
        /// Writes the Tailoring Options as a table to the web file folderPath + file name + ".htm",
        /// coloring the rows as chosen (by Section, or every so many rows).
        /// </summary>
        public bool CreateWebFile()
        {
            string fullpath = this.folderPath + this.outputFileName + ".htm";

            // ReportHeader, ColumnHeader, DataRow_1_A, DataRow_2_A
            string[] sets = this.useColorChecked
                ? new[] { "E2EAF9", "E2EAF9", "FFFFFF", "F0F6FF" }
                : new[] { "FEFEFF", "FEFEFF", "FEFEFF", "FEFEFF" };

            // Any JoborMaster holding "master", in any case, gets the master label; everything
            // else is labeled a job.
            string nameLabel = this.parentWindowInfo.JoborMaster.ToLower().Contains("master") ? "MASTER NAME:" : "JOB NAME:";

            try
            {
                using (var outfile = new StreamWriter(fullpath))
                {
                    outfile.WriteLine("<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Strict//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd'>");
                    outfile.WriteLine("<html lang='en'>");
                    outfile.WriteLine("<head><title>SpecsIntact Tailoring Options Data</title>");
                    outfile.WriteLine("<style type='text/css'>");
                    // Without useColor all four classes share one color, so the row class still
                    // alternates below but shows no change.
                    outfile.WriteLine(".ReportHeader{font-family:'Arial';font-size:20pt;background-color:#" + sets[0] + ";text-align:center;font-weight:bold;}");
                    outfile.WriteLine(".ColumnHeader{font-family:'Arial';font-size:9pt;background-color:#" + sets[1] + ";text-align:center;font-weight:bold;}");
                    outfile.WriteLine(".DataRow_1_A{font-family:'Arial';font-size:9pt;background-color:#" + sets[2] + ";text-align:left;}");
                    outfile.WriteLine(".DataRow_2_A{font-family:'Arial';font-size:9pt;background-color:#" + sets[3] + ";text-align:left;}");
                    outfile.WriteLine("</style></head>");
                    outfile.WriteLine("<body>");
                    outfile.WriteLine("<table border='1' cellpadding='2' cellspacing='0'>");
                    outfile.WriteLine("<tr><td Class='ReportHeader' colspan=4>TAILORING OPTIONS</td></tr>");
                    outfile.WriteLine("<tr><td Class='ColumnHeader'>" + nameLabel + "</td><td Class='ColumnHeader' colspan=3>" + WebUtility.HtmlEncode(this.parentWindowInfo.JoborMasterName) + "</td></tr>");
                    outfile.WriteLine("<tr><td Class='ColumnHeader'>Section</td><td Class='ColumnHeader'>Section Title</td><td Class='ColumnHeader'>Tailoring Option</td><td Class='ColumnHeader'>Occurrences</td></tr>");

                    string thisRow = "DataRow_1_A";
                    string prevSectionNumber = null;
                    int counter = 0;

                    foreach (string[] fields in this.GetRows())
                    {
                        // Section coloring wins over row-count coloring when both are set. The
                        // first row never flips, because prevSectionNumber is still null. After
                        // that the class flips each time the Section differs from the row before.
                        if (this.isBySectionNumber && prevSectionNumber != null && prevSectionNumber != fields[0])
                        {
                            thisRow = thisRow == "DataRow_1_A" ? "DataRow_2_A" : "DataRow_1_A";
                        }
                        else if (this.isEveryNumRow && counter >= 1 && (counter % this.rowNumber) == 0)
                        {
                            // Flips every rowNumber rows: with rowNumber 3, rows 0 to 2 are
                            // DataRow_1_A, 3 to 5 DataRow_2_A, and 6 to 8 DataRow_1_A again.
                            // rowNumber must be above zero, as it is the divisor.
                            thisRow = thisRow == "DataRow_1_A" ? "DataRow_2_A" : "DataRow_1_A";
                        }

                        outfile.WriteLine("<tr Class='" + thisRow + "'><td>" + WebUtility.HtmlEncode(fields[0]) + "</td><td>" + WebUtility.HtmlEncode(fields[1])
                            + "</td><td>" + WebUtility.HtmlEncode(fields[2]) + "</td><td align='right'>" + fields[3] + "</td></tr>");

                        counter++;
                        // Set for every row, so the Section test only ever compares neighbouring
                        // rows.
                        prevSectionNumber = fields[0];
                    }

                    outfile.WriteLine("</table><br>");
                    // Local time, in the current culture's format.
                    outfile.WriteLine("<span style='font-family:Arial;'>" + DateTime.Now.ToString() + "</span>");
                    outfile.WriteLine("</body></html>");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                throw;
            }

            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// One row per Section and Tailoring Option: Section, Section title, Tailoring Option, occurrences.
        /// The Tailoring Options are the Section's children as SectionRepository.GetTailorTags made them (Title "(count)").
        /// </summary>
        private List<string[]> GetRows()
        {
            var rows = new List<string[]>();

            foreach (TreeItem section in this.parentWindowInfo.SectionsTree)
            {
                foreach (TreeItem option in section.Children)
                {
                    // Trim drops every leading and trailing parenthesis, so a Title "(12)" gives
                    // "12".
                    rows.Add(new[] { section.Name, section.Title, option.Name, option.Title.Trim('(', ')') });
                }
            }

            return rows;
        }

        private static string Quote(string field)
        {
            // A null field is written as an empty quoted field.
            return "\"" + (field ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }
}
