/*
 * Produces a submittal register for a project in three forms: a comma-delimited text file written
 * by PrintProcessRepository, an HTML table built from that text, and an Excel workbook made by
 * passing the text file's name and folder to SIExtendWrapper.SIGenerateSR. ParameterInfo must be
 * called first, because it stores the project, output folder, file name and the color, banding and
 * border options that the export methods read. CreateWebFile gets its text either from the .txt
 * named by outputFileName or from a temporary file it creates through CreateCSVFile and deletes
 * after reading. It then splits each line with SplitCSV and writes one shaded table row per line.
 * For jobs, location and contract details come from JobRepository.
 */
#pragma warning disable 1591

namespace Lorvavex.Solveno.SIExplorer.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Security;

    using Lorvavex.Solveno.SIExplorer.Common;

    /// <summary>
    /// Keeps the export settings between ParameterInfo and the Create calls, so one instance serves
    /// one export configuration; none of its fields hold a handle, and the disposal methods only
    /// manage finalization.
    /// </summary>
    public class ExportSubmitalRegisterRepository : IExportSubmitalRegisterRepository, IDisposable
    {
        /// <summary>
        /// Runs only when Dispose was never called, because Dispose() suppresses finalization, and
        /// Dispose(false) then does nothing.
        /// </summary>
        ~ExportSubmitalRegisterRepository()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        /// <summary>
        /// These fields are set only by ParameterInfo; until it runs, project is null and
        /// CreateWebFile and CreateExcelFromCSV throw NullReferenceException on project.IsJob.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        private bool commaDelimitedFileChecked;
        /// <summary>
        /// Joined to file names by plain string concatenation, so it needs its trailing directory
        /// separator: Out\ plus Register gives Out\Register.txt, while Out plus Register gives
        /// OutRegister.txt.
        /// </summary>
        private string folderPath;
        private string outputFileName;
        private bool isDoNotColorRows;
        private bool useColorChecked;
        private bool isBySectionNumber;
        private bool isEveryNumRow;
        /// <summary>
        /// Band size for every-N-rows shading, used by the web export and passed to the Excel
        /// generator; a value of zero with that option on can make the modulo in CreateWebFile
        /// throw DivideByZeroException.
        /// </summary>
        private int rowNumber;
        /// <summary>
        /// Draws a heavy top border on the first row of each new section number in the web export
        /// and is also passed to the Excel generator.
        /// </summary>
        private bool boldLines;
        private Project project;
        /// <summary>
        /// Copies the options into fields without checking them; each Create method reads the
        /// fields at call time, so call this again before exporting with different options.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p, bool comma, string path, string fName, bool doNotColor, bool useColor, bool isSection, bool isEveryRow, int rownum, bool boldLines, Project project)
        {
            parentWindowInfo = p;
            commaDelimitedFileChecked = comma;
            folderPath = path;
            outputFileName = fName;
            isDoNotColorRows = doNotColor;
            useColorChecked = useColor;
            isBySectionNumber = isSection;
            isEveryNumRow = isEveryRow;
            rowNumber = rownum;
            this.boldLines = boldLines;
            this.project = project;
        }
        #region CreateWebFileStuff

        /// <summary>
        /// Returns true only when at least one line was read and the whole .htm was written; when
        /// CreateCSVFile reports failure, nothing is read and the method returns false without
        /// creating the .htm.
        /// </summary>
        public bool CreateWebFile()
        {
            bool bRet = false;
            List<string> lines = new List<string>();
            string fileName = string.Empty;
            string strContract = string.Empty;
            string strLocation = string.Empty;
            // Only jobs supply contract and location; for masters both header cells stay empty.
            if (project.IsJob)
            {
                Job j = new Job();
                JobRepository jr = new JobRepository();
                j = jr.GetByNameandPath(project.Name,project.Path, true); 
                strContract = j.Contract;
                strLocation = j.Location;
            }

            // Errors from creating the temporary text file reach the caller unchanged.
            try
            {
                fileName = DetermineFileToReadFrom();
            }
            catch
            {
                throw;
            }

            // An empty name means CreateCSVFile returned false, so lines stays empty and no HTML
            // is produced.
            if(!string.IsNullOrEmpty(fileName))
            {
                // With commaDelimitedFileChecked set, this opens folderPath + outputFileName +
                // .txt, which must already exist or StreamReader throws FileNotFoundException.
                using (var sr = new StreamReader(fileName))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }

                // Only the temporary file is deleted; the named .txt kept when
                // commaDelimitedFileChecked is set stays on disk.
                if (!commaDelimitedFileChecked)
                {
                    File.Delete(fileName);
                }
            }

            if (lines.Count > 0)
            {

                // The page shares outputFileName with the text export, so the .htm and .txt can
                // sit side by side in the same folder.
                string fullpath = folderPath + outputFileName + ".htm";
                string fileHeaderInit = "<?HTM version='1.0'?>";
                fileHeaderInit = fileHeaderInit + "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.0 Strict//EN' 'http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd'>";
                fileHeaderInit = fileHeaderInit + "<html HTMns='http://www.w3.org/1999/xhtml' lang='en' HTM:lang='en'>";
                fileHeaderInit = fileHeaderInit + " <head><title>SpecsIntact Submittal Register Data</title><head>";
                fileHeaderInit = fileHeaderInit + "<STYLE TYPE='text/css'>";

                // The arrays are index-aligned: slot i of the chosen palette becomes the
                // background of CSS class i, so reordering one array requires reordering the
                // others.
                string[] classNames = new string[9];
                string[] defaultValues = new string[9];
                defaultValues[0] = "FEFEFF"; // 0 ReportHeader
                defaultValues[1] = "FEFEFF"; // 1 RowHeaderLabel
                defaultValues[2] = "FEFEFF"; // 2 RowHeaderData
                defaultValues[3] = "FEFEFF"; // 3 ColumnGroupHeader
                defaultValues[4] = "FEFEFF"; // 4 ColumnHeader
                defaultValues[5] = "FEFEFF"; // 5 DataRow_1_A
                defaultValues[6] = "FEFEFF"; // 6 DataRow_1_B
                defaultValues[7] = "FEFEFF"; // 7 DataRow_2_A
                defaultValues[8] = "FEFEFF"; // 8 DataRow_2_B

                string[] useColorValues = new string[9];
                useColorValues[0] = "E2EAF9"; // ReportHeader
                useColorValues[1] = "E2EAF9"; // RowHeaderLabel
                useColorValues[2] = "F6F6F6"; // RowHeaderData
                useColorValues[3] = "E2EAF9"; // ColumnGroupHeader
                useColorValues[4] = "E2EAF9"; // ColumnHeader
                useColorValues[5] = "FFFFFF"; // DataRow_1_A
                useColorValues[6] = "FFFFFF"; // DataRow_1_B
                useColorValues[7] = "F0F6FF"; // DataRow_2_A
                useColorValues[8] = "F0F6FF"; // DataRow_2_B


                string[] sets = new string[9];

                // Without useColorChecked every class gets the same near-white background, so any
                // banding chosen below changes only class names, not visible color.
                if (useColorChecked)
                {
                    sets = useColorValues;
                }
                else
                {
                    sets = defaultValues;
                }

                // Only the last entry closes the style block and the head, so the nine rules must
                // be written in index order.
                classNames[0] = ".ReportHeader{font-family:'Arial';font-size:26pt;background-color:#" + sets[0] + ";text-align:center;vertical-align:middle;font-weight:bold;}";
                classNames[1] = ".RowHeaderLabel{font-family:'Arial';font-size:11pt;background-color:#" + sets[1] + ";text-align:right;vertical-align:middle;font-weight:bold;}";
                classNames[2] = ".RowHeaderData{font-family:'Arial';font-size:13pt;background-color:#" + sets[2] + ";text-align:left;vertical-align:middle;font-weight:normal;}";
                classNames[3] = ".ColumnGroupHeader{font-family:'Arial';font-size:9pt;background-color:#" + sets[3] + ";text-align:center;vertical-align:middle;font-weight:bold;}";
                classNames[4] = ".ColumnHeader{font-family:'Arial';font-size:9pt;background-color:#" + sets[4] + ";text-align:center;vertical-align:bottom;font-weight:normal;}";
                classNames[5] = ".DataRow_1_A{font-family:'Arial';font-size:9pt;background-color:#" + sets[5] + ";text-align:left;vertical-align:middle;font-weight:normal;}";
                classNames[6] = ".DataRow_1_B{font-family:'Arial';font-size:9pt;background-color:#" + sets[6] + ";text-align:left;vertical-align:middle;font-weight:normal;}";
                classNames[7] = ".DataRow_2_A{font-family:'Arial';font-size:9pt;background-color:#" + sets[7] + ";text-align:left;vertical-align:middle;font-weight:normal;}";
                classNames[8] = ".DataRow_2_B{font-family:'Arial';font-size:9pt;background-color:#" + sets[8] + ";text-align:left;vertical-align:middle;font-weight:normal;}</style></head>";

                // Fixed column widths in points for the register's columns; the table's overall
                // width is set on the same tag.
                string colsDefn = "<table border='1' cellpadding='2' cellspacing='0' style='width: 1138pt'><col style='width: 45pt'/><col style='width: 21pt'/><col style= 'width: 32pt'/><col style= 'width: 80pt'/><col style= 'width: 20pt'/>";
                colsDefn += "<col style= 'width: 139pt'/><col style= 'width: 158pt'/><col style= 'width: 51pt'/><col style= 'width: 75pt'/><col style= 'width: 43pt'/><col style= 'width: 43pt'/><col style= 'width: 43pt'/><col style= 'width: 31pt'/>";
                colsDefn += "<col style= 'width: 48pt'/><col style= 'width: 66pt'/><col style= 'width: 57pt'/><col style= 'width: 52pt'/><col style= 'width: 31pt'/><col style= 'width: 43pt'/><col style= 'width: 58pt'/>";

                // Header template: the brace placeholders are replaced with encoded project values
                // later, and the ReportHeader cell spans five rows so it sits beside the five
                // label rows.
                string replaceWithData = "  <tr>    <td  Class='RowHeaderLabel' colspan=4>TITLE:</td>    <td  Class='RowHeaderData' colspan=8> {TitleAttribute} </td>    <td  Class='ReportHeader' colspan=9 rowspan=5>SUBMITTAL REGISTER</td>  </tr>";
                // The second label reads JOB NAME or MASTER NAME according to project.IsJob.
                replaceWithData = replaceWithData + "  <tr>    <td  Class='RowHeaderLabel' colspan=4>" + (project.IsJob?"JOB NAME:":"MASTER NAME:") + "</td>    <td  Class='RowHeaderData' colspan=8> {NameAttribute} </td>  </tr>";
                replaceWithData = replaceWithData + "  <tr>    <td  Class='RowHeaderLabel' colspan=4>LOCATION:</td>    <td  Class='RowHeaderData' colspan=8> {LocationAttribute} </td>  </tr>";
                replaceWithData = replaceWithData + "  <tr>    <td  Class='RowHeaderLabel' colspan=4>CONTRACT NO:</td>    <td  Class='RowHeaderData' colspan=8> {ContractNoAttribute} </td>  </tr>";
                replaceWithData = replaceWithData + "  <tr>    <td  Class='RowHeaderLabel' colspan=4>CONTRACTOR:</td>    <td  Class='RowHeaderData' colspan=8> {ContractorAttribute} </td>  </tr>";

                // Two group-header rows place the CONTRACTOR, APPROVING AUTHORITY and lettered (a)
                // to (r) captions above the column headings written next.
                replaceWithData = replaceWithData + "  <tr>    <td  Class='ColumnGroupHeader'>&nbsp;</td>    <td  Class='ColumnGroupHeader' colspan=3>&nbsp;</td>    <td  Class='ColumnGroupHeader' colspan=3>&nbsp;</td>    <td  Class='ColumnGroupHeader' colspan=2>&nbsp;</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnGroupHeader' colspan=3>CONTRACTOR SCHEDULE DATES</td>    <td  Class='ColumnGroupHeader' colspan=2>CONTRACTOR ACTION</td>    <td  Class='ColumnGroupHeader'>&nbsp;</td>    <td  Class='ColumnGroupHeader' colspan=4>APPROVING AUTHORITY</td>    <td  Class='ColumnGroupHeader' colspan=2>&nbsp;</td>  </tr>";
                replaceWithData = replaceWithData + "  <tr>    <td  Class='ColumnGroupHeader'>&nbsp;</td>    <td  Class='ColumnGroupHeader'>(a)</td>    <td  Class='ColumnGroupHeader'>(b)</td>    <td  Class='ColumnGroupHeader'>(c)</td>    <td  Class='ColumnGroupHeader' colspan=3>(d)</td>    <td  Class='ColumnGroupHeader'>(e)</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnGroupHeader'>(f)</td>    <td  Class='ColumnGroupHeader'>(g)</td>    <td  Class='ColumnGroupHeader'>(h)</td>    <td  Class='ColumnGroupHeader'>(i)</td>    <td  Class='ColumnGroupHeader'>(j)</td>    <td  Class='ColumnGroupHeader'>(k)</td>    <td  Class='ColumnGroupHeader'>(l)</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnGroupHeader'>(m)</td>    <td  Class='ColumnGroupHeader'>(n)</td>    <td  Class='ColumnGroupHeader'>(o)</td>    <td  Class='ColumnGroupHeader'>(p)</td>    <td  Class='ColumnGroupHeader'>(q)</td>    <td  Class='ColumnGroupHeader'>(r)</td>  </tr>";

                replaceWithData = replaceWithData + "  <tr>    <td  Class='ColumnGroupHeader' colspan=21>&nbsp;</td>  </tr>  <tr>    <td  Class='ColumnHeader'>Line</td>    <td  Class='ColumnHeader'>Activity #</td>    <td  Class='ColumnHeader'>Transmittal #</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnHeader'>Specification Section</td>    <td  Class='ColumnHeader'>SD #</td>    <td  Class='ColumnHeader'>Submittal Description</td>    <td  Class='ColumnHeader'>Item Submitted</td>    <td  Class='ColumnHeader'>Paragraph #</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnHeader'>Classification: GOVT or A/E Reviewer</td>    <td  Class='ColumnHeader'>Submit</td>    <td  Class='ColumnHeader'>Approval Needed By</td>    <td  Class='ColumnHeader'>Material Needed By</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnHeader'>Action Code</td>    <td  Class='ColumnHeader'>Date Of Action</td>    <td  Class='ColumnHeader'>Date FWD to APPR / Auth Date RCD From CONTR</td>    <td  Class='ColumnHeader'>Date FWD To Other Revwr</td>";
                replaceWithData = replaceWithData + "    <td  Class='ColumnHeader'>Date RCD From Other Reviewer</td>    <td  Class='ColumnHeader'>Action Code</td>    <td  Class='ColumnHeader'>Date Of Action</td>    <td  Class='ColumnHeader'>Mailed To CONTR/ Date RCD From APPR Authority</td>    <td  Class='ColumnHeader'>Remarks</td>  </tr>";

                try
                {
                    // StreamWriter creates or overwrites the .htm; bRet turns true once the file
                    // is open and is reset in the catch if any later write fails.
                    using (var outfile = new System.IO.StreamWriter(fullpath))
                    {
                        bRet = true;
                        // Adding a newline after every > only puts each tag on its own line in the
                        // output.
                        outfile.WriteLine(fileHeaderInit.Replace(">", ">" + "\n"));

                        for (int i = 0; i < 9; i++)
                        {
                            // Breaks each CSS rule onto separate lines at every brace and
                            // semicolon.
                            outfile.WriteLine(classNames[i].Replace(";", ";" + "\n").Replace("{", "\n" + "{" + "\n").Replace("}", "}" + "\n"));
                        }

                        outfile.WriteLine(colsDefn.Replace(">", ">" + "\n"));

                        // Line breaks go in before the values are substituted, so project text is
                        // not split by them; HtmlEncode turns any markup characters in that text
                        // into entities.
                        replaceWithData = replaceWithData.Replace("  <tr>", "\n" + "  <tr>" + "\n");
                        replaceWithData = replaceWithData.Replace("td>", "td>" + "\n");
                        replaceWithData = replaceWithData.Replace("{TitleAttribute}", WebUtility.HtmlEncode(this.project.Title));
                        replaceWithData = replaceWithData.Replace("{ContractNoAttribute}", WebUtility.HtmlEncode(strContract));
                        // The contractor cell is always left blank.
                        replaceWithData = replaceWithData.Replace("{ContractorAttribute}", string.Empty);
                        replaceWithData = replaceWithData.Replace("{LocationAttribute}", WebUtility.HtmlEncode(strLocation));
                        replaceWithData = replaceWithData.Replace("{NameAttribute}", WebUtility.HtmlEncode(project.Name));

                        outfile.WriteLine(replaceWithData);

                        // counter is the printed Line number starting at 1, while rowsWritten
                        // starts at 0 and drives every-N-rows banding, so counter is rowsWritten +
                        // 1 at the top of each pass.
                        int counter = 1;
                        int rowsWritten = 0;
                        // Seeding from the first line means the first row never counts as a
                        // section change, so it keeps odd shading and gets no bold border.
                        string prevSectionNumber = SplitCSV(lines.First())[0];

                        // The trailing newline matters: the row template gets the same newline
                        // after DataRow_1_A'> and the final class swap matches only that exact
                        // text.
                        string oddRowA = "DataRow_1_A'>\n";
                        string evenRowA = "DataRow_2_A'>\n";

                        string thisRow = oddRowA;

                        foreach (string line in lines)
                        {
                            // Fields used below: 0 section number, 4 paragraph, 5 item and 6 SD
                            // number; a line that splits into fewer than seven fields makes
                            // fields[6] throw IndexOutOfRangeException, which the catch logs and
                            // rethrows.
                            string[] fields = SplitCSV(line);

                            string erpLine = string.Empty;

                            // 7 is ERPCategory
                            if (fields.Length > 7)
                            {
                                erpLine = fields[7];
                                if (fields.Length > 9)
                                {
                                    erpLine = erpLine + " " + fields[9]; // 9 is ERPSubCategory
                                }
                            }

                            int sdNum = 0;

                            // 6 is SDNumber
                            if (!fields[6].IsNumeric())
                            {
                                sdNum = 100;
                            }
                            else
                            {
                                sdNum = fields[6].ParseInt(0);
                            }

                            // SplitCSV keeps the quotes around quoted fields, so item and
                            // paragraph have every double quote removed before display; the other
                            // fields keep theirs.
                            fields[5] = fields[5].Replace("\"", string.Empty);

                            // Row template of 21 cells matching the header; the cells with
                            // placeholders receive data and the rest stay &nbsp; for manual entry.
                            string tr = "  </tr><tr Class='DataRow_1_A'>    <td align='right'> {LineNumberAttribute}"; 
                                   tr = tr + "  </td>    <td>  &nbsp; </td>    <td>  &nbsp; </td>    <td>"; 
                                   tr = tr + " {SectionNumberAttribute} </td>";
                                   tr = tr + "    <td align='center'> {SDNumberAttribute}"; 
                                   tr = tr + " </td>    <td> {DescriptionAttribute}"; 
                                   tr = tr + " </td>    <td>";
                                   tr = tr + " {ItemAttribute} </td>    <td> {ParagraphAttribute} </td>";
                                   tr = tr + "    <td> {ClassificationAttribute} </td>    <td> &nbsp; </td>";           
                                   tr = tr + "    <td> &nbsp; </td>    <td> &nbsp; </td>    <td> &nbsp; </td>";    
                                   tr = tr + "    <td> &nbsp; </td>    <td> &nbsp; </td>    <td> &nbsp; "; 
                                   tr = tr + "</td>    <td> &nbsp; </td>    <td> &nbsp; </td>    <td> &nbsp; ";
                                   tr = tr + "</td>    <td> &nbsp; </td>    <td> &nbsp; </td>  </tr>";

                            // Line number, section, SD number, item, paragraph and classification
                            // are inserted from the line; only the description comes from
                            // GetSubmittalDescription's fixed text and is not encoded.
                            tr = tr.Replace("{LineNumberAttribute}", counter.ToString());
                            tr = tr.Replace("{SectionNumberAttribute}", WebUtility.HtmlEncode(fields[0]));
                            // Some tokens are replaced together with an adjacent space, so the
                            // template's spacing must stay as written for each Replace to match.
                            tr = tr.Replace(" {SDNumberAttribute}", WebUtility.HtmlEncode(fields[6]));
                            tr = tr.Replace(" {DescriptionAttribute}", GetSubmittalDescription(sdNum));
                            tr = tr.Replace(" {ItemAttribute}", WebUtility.HtmlEncode(fields[5]));
                            tr = tr.Replace(" {ParagraphAttribute}", WebUtility.HtmlEncode(fields[4].Replace("\"", string.Empty)));
                            tr = tr.Replace("{ClassificationAttribute} ", WebUtility.HtmlEncode(erpLine.TrimEnd()));

                            // The second Replace adds the newline that the final class swap
                            // depends on.
                            tr = tr.Replace("</td>", "</td>\n");
                            tr = tr.Replace("DataRow_1_A'>", "DataRow_1_A'>\n");

                            // Section banding takes precedence: when it is on and the section
                            // changes, the shade toggles and the every-N check is skipped for that
                            // row.
                            if (isBySectionNumber && (prevSectionNumber != fields[0]))
                            {
                                //if changed
                                if (thisRow == oddRowA)
                                {
                                    thisRow = evenRowA;
                                }
                                else
                                {
                                    thisRow = oddRowA;
                                }
                            }
                            else if ((this.isEveryNumRow) && (rowsWritten >= 1) && ((rowsWritten % this.rowNumber) == 0))
                            {
                                if (thisRow == oddRowA)
                                {
                                    thisRow = evenRowA;
                                }
                                else
                                {
                                    thisRow = oddRowA;
                                }
                            }

                            // When the section number differs from the previous row, every cell's
                            // opening tag gets a 2px top border; the three patterns cover plain,
                            // right-aligned and centered cells.
                            if (this.boldLines)
                            {
                                if (prevSectionNumber != fields[0])
                                {
                                    tr = tr.Replace("    <td>", "    <td style='border-top: 2px solid black ;'>");
                                    tr = tr.Replace("    <td align='right'>", "    <td align='right' style='border-top: 2px solid black ;'>");
                                    tr = tr.Replace("    <td align='center'>", "    <td align='center' style='border-top: 2px solid black ;'>");
                                }
                                else
                                {
                                    tr = tr.Replace("    <td style='border-top: 2px solid black ;'>", "    <td>");
                                    tr = tr.Replace("    <td align='right' style='border-top: 2px solid black ;'>", "    <td align='right'>");
                                    tr = tr.Replace("    <td align='center' style='border-top: 2px solid black ;'>", "    <td align='center'>");
                                }
                            }
                            // Applies the shade chosen above; when thisRow is oddRowA the class
                            // stays DataRow_1_A.
                            tr = tr.Replace("DataRow_1_A'>\n", thisRow);

                            outfile.WriteLine(tr);
                            counter++;
                            rowsWritten++;
                            // Updated after the row is written so the next line is compared with
                            // this one.
                            prevSectionNumber = fields[0];
                        }

                        // The footer stamps the local time in the current culture's default
                        // format.
                        outfile.WriteLine("</table><br>" + "\n" + "<br>" + "\n" + "<span style='font-family:Arial;'>" + DateTime.Now.ToString() + "</span>" + "\n" + "</html>");
                    }
                }
                catch (Exception e)
                {
                    bRet = false;
                    ErrorLog.LogException(e);
                    throw e;
                }
            }

            return bRet;
        }
        #endregion

        #region CreateCSVFileStuff

        /// <summary>
        /// Writes the submittal text through PrintProcessRepository.ProcessSubmittals and returns
        /// its result; a non-empty randomFileName replaces outputFileName, which is how
        /// DetermineFileToReadFrom gets its temporary file.
        /// </summary>
        public bool CreateCSVFile(string randomFileName = null)
        {
            string fullpath = string.Empty;

            bool bRet = false;

            if (String.IsNullOrEmpty(randomFileName))
            {
                fullpath = folderPath + outputFileName + ".txt";
            }
            else
            {
                fullpath = folderPath + randomFileName + ".txt";
            }

            try
            {
                PrintProcessRepository ppRepo = new PrintProcessRepository();
                bRet = ppRepo.ProcessSubmittals(this.project, fullpath);
            }
            catch (Exception e)
            {
                bRet = false;
                ErrorLog.LogException(e);
                throw e;
            }

            return bRet;
        }
        #endregion

        #region CreateExcelFromCSVStuff

        /// <summary>
        /// Passes only the name outputFileName + .txt and folderPath to the generator, so that text
        /// file must already be there from an earlier CreateCSVFile; unlike the other exports, any
        /// exception is logged and swallowed, and the method returns false.
        /// </summary>
        public bool CreateExcelFromCSV()
        {
            bool bRet = false;

            string fileNameWOPath = outputFileName + ".txt";
            // Color mode: 0 when color is off; otherwise 2 for section banding, 3 for every-N-rows
            // banding and 1 for neither, with section banding winning when both flags are set.
            int iColor = 0;

            if (this.useColorChecked)
            {
                // if useColorChecked = true
                if (this.isBySectionNumber)
                {
                    iColor = 2;
                }
                else if (this.isEveryNumRow)
                {
                    iColor = 3;
                }
                else
                {
                    iColor = 1;
                }
            }

            string strTitle = "";
            string strName = "";
            string strLoc = "";
            string strCon = "";
            // For masters all four title-block strings stay empty, whereas the web export still
            // shows the project's title and name.
            if (project.IsJob)
            {
                Job j = new Job();
                JobRepository jr = new JobRepository();
                j = jr.GetByNameandPath(project.Name,project.Path, true);

                strTitle = j.Title;
                strName = j.Name;
                strLoc = j.Location;
                strCon = j.Contract;
            }

            try
            {
                var s = new SIExtendWrapper();
                bRet = s.SIGenerateSR(fileNameWOPath, this.folderPath, strTitle, strName, strLoc, strCon, string.Empty, iColor, this.rowNumber, this.boldLines);
            }
            catch (Exception e)
            {
                bRet = false;
                ErrorLog.LogException(e);
            }

            return bRet;
        }
        #endregion

        #region GeneralFunctions

        /// <summary>
        /// Maps SD numbers 1 to 11 to their category names and any other number to the undefined
        /// text. With bPrependSDNo the number is padded to two digits: 2 gives SD-02 Shop Drawings
        /// and 11 gives SD-11 Closeout Submittals.
        /// </summary>
        public string GetSubmittalDescription(int iSDNo, bool bPrependSDNo = false)
        {
            string retVal = string.Empty;

            switch (iSDNo)
            {
                case 1:
                    retVal = "Preconstruction Submittals";
                    break;
                case 2:
                    retVal = "Shop Drawings";
                    break;
                case 3:
                    retVal = "Product Data";
                    break;
                case 4:
                    retVal = "Samples";
                    break;
                case 5:
                    retVal = "Design Data";
                    break;
                case 6:
                    retVal = "Test Reports";
                    break;
                case 7:
                    retVal = "Certificates";
                    break;
                case 8:
                    retVal = "Manufacturer\'s Instructions";
                    break;
                case 9:
                    retVal = "Manufacturer\'s Field Reports";
                    break;
                case 10:
                    retVal = "Operation and Maintenance Data";
                    break;
                case 11:
                    retVal = "Closeout Submittals";
                    break;
                default:
                    retVal = "Undefined Submittal Description";
                    break;
            }

            if (bPrependSDNo == true)
            {
                const string sdNoFormat = "00.##";
                return string.Format("SD-{0} {1}", iSDNo.ToString(sdNoFormat), retVal);
            }
            else
            {
                return retVal;
            }
        }

        /// <summary>
        /// Returns the text file CreateWebFile should read: the named output when
        /// commaDelimitedFileChecked is set, otherwise a newly created temporary file, or an empty
        /// string if CreateCSVFile returned false.
        /// </summary>
        private string DetermineFileToReadFrom()
        {
            string retVal = string.Empty;

            if (!commaDelimitedFileChecked)
            {
                // generate random file name
                DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The temporary name is the first eight characters of the seconds since 1970 UTC;
                // a count such as 1234567890.5 gives 12345678, which changes once every 100
                // seconds.
                double cur_time = (DateTime.Now.ToUniversalTime() - epochStart).TotalSeconds;
                string curTime = cur_time.ToString().Substring(0, 8);
                curTime = curTime.Replace(":", "_");

                // Exceptions from CreateCSVFile pass straight to CreateWebFile's caller.
                try
                {
                    if (CreateCSVFile(curTime))
                    {
                        retVal = folderPath + curTime + ".txt";
                    }
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                retVal = folderPath + outputFileName + ".txt";
            }

            return retVal;
        }

        /// <summary>
        /// Each match begins at the start of the line or at a comma and takes either a
        /// double-quoted field, which may contain commas and doubled quotes, or a run of non-comma
        /// characters; the leading comma is then trimmed. For example a,"b,c",,d splits into a,
        /// "b,c" with its quotes kept, an empty string and d.
        /// </summary>
        private string[] SplitCSV(string input)
        {
            input.Replace(";", ":");

            var reg = new Regex(@"(?:^|,)(""(?:[^""]+|"""")*""|[^,]*)", RegexOptions.Compiled);

            var list = new List<string>();
            string curMatch = null;
            foreach (Match match in reg.Matches(input))
            {
                curMatch = match.Value;
                if (0 == curMatch.Length)
                {
                    list.Add(string.Empty);
                }

                list.Add(curMatch.TrimStart(','));
            }

            return list.ToArray();
        }
        #endregion

        /// <summary>
        /// No handle is released; Dispose(true) only suppresses finalization so the finalizer does
        /// not run later.
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
        }
        /// <summary>
        /// bDisposing is false only when called from the finalizer, where nothing is done.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

    }
}
#pragma warning restore 1591
