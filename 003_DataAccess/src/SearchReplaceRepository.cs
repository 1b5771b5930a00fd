/*
 * Keeps a short history of search terms in an INI file and writes search results out as an HTML
 * report. SetSearchKeys reads entries through IniRepository and writes them through
 * SgmlLibWrapper.SetProfileString, using keys FIND0 to FIND9 under the section passed as
 * keytofind. ExportSearch turns a collection of sections into a five-column table file. It reports
 * failure by returning false rather than throwing.
 */
using System;
using System.Collections.Generic;
using Lorvavex.Solveno.SIExplorer.Common;
using System.IO;
using System.Collections.ObjectModel;
using System.Net;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class SearchReplaceRepository : ISearchReplaceRepository
    {
        /// <summary>
        /// FIND0 holds the newest term. Matching ignores case through ToUpper, so searching Steel
        /// when FIND0 is STEEL writes nothing.
        /// </summary>
        public void SetSearchKeys(string inifile, string searchTerm, string keytofind, string popKey)
        {

            List<string> l = new List<string>();
            var x = new Lorvavex.Solveno.SIExplorer.Common.SgmlLibWrapper();


            
            var w = new IniRepository(inifile);
            var Totalkeystofind = (w.GetKeys(keytofind)).Length;

            string currvalueKey = "FIND";
            string nextvalueKey = "FIND";
            string value;

            //First update Value of "FIND0" and replace it with last searchterm if it does not exist
            value = w.GetValue("FIND0", keytofind);
            // An early return here leaves the whole history untouched.
            if (value.ToUpper() == searchTerm.ToUpper())
            {
                //The value exists, so no updating is required
                return;
            }
            else
                //First update Value of "FIND0" and replace it with first searchterm
                x.SetProfileString(keytofind, "FIND0", searchTerm, inifile);

            // Update remaining values in reverse order 
            for (int i = 1; i < 10; i++)
            {
                // Each pass reads the entry at FIND(i-1) through w and writes it into FIND(i).
                // With i running from 1 to 9, the history spans at most ten keys, FIND0 to FIND9,
                // and the value read for FIND8 is written over FIND9.
                currvalueKey = "FIND" + i.ToString();
                nextvalueKey = "FIND" + (i - 1).ToString();

                value = w.GetValue(nextvalueKey, keytofind);
                // Reaching an entry equal to the term stops the shift at that point, and the keys
                // after it keep their values.
                if (value.ToUpper() == searchTerm.ToUpper())
                {
                    //The value exists, so no updating is required
                    return;
                }

                x.SetProfileString(keytofind, currvalueKey, value, inifile);

            }
        }

        /// <summary>
        /// Returns true without writing a file when results is null or empty, though the folder is
        /// still created first. Any failure while creating the folder or writing the file is
        /// logged, and the method returns false.
        /// </summary>
        public bool ExportSearch(ObservableCollection<Section> results,TreeItem selectedTreeItem ,string term ,string fileName)
        {
            bool bRetVal = true;
            
            
            try
            {

                // Ensure folder exists
                var folderPath = Path.GetDirectoryName(fileName);
                // Creating the folder up front lets StreamWriter open a file in a directory that
                // did not exist before.
                if (!Directory.Exists(folderPath))
                {
                    //add if doesn't exist
                    Directory.CreateDirectory(folderPath);
                }



                if (results != null && results.Count > 0)
                {
                    // The same title fills both the page title and the first table row, which
                    // spans the columns.
                    var m_title = string.Format("{0} Search results - Search term {1}", selectedTreeItem.Name, WebUtility.HtmlEncode(term));
                    //Create Header
                    //row header: Arial 11 black Bold
                    //row data : 9 pt Bold Row Header, Regular Data

                    var sCss1 = ".RowHeader{font-family:'Arial';font-size:11pt;text-align:left;vertical-align:middle;font-weight:bold;}";
                    var sCss2 = ".DataRow{font-family:'Arial';font-size:9pt;text-align:left;vertical-align:middle;font-weight:normal;}";
                    var sCss3 = ".DataRow2{font-family:'Arial';font-size:9pt;text-align:center;vertical-align:middle;font-weight:normal}";
                    var sHeader = string.Format("<html><head><style type='text/css'>{0}\n{1}\n{2}</style" +
                                                  "\n><title>{3}</title></head>", sCss1,sCss2, sCss3, m_title);


                    var sBodyStart = string.Format("<body>\n<table cellpadding = 5>\n  <tr>\n    <td colspan=4  class='RowHeader'>{0}</td>\n  </tr>\n" +
                        "  <tr>\n    <td  class='RowHeader'>Name</td>\n    <td  class='RowHeader'>Title</td>\n    <td  class='RowHeader'>" +
                        "Section Date</td>\n    <td  class='RowHeader'>Modified Date</td>\n    <td  class='RowHeader'>Occurences</td>\n  </tr>\n",
                        m_title);

                    // The footer stamps the local date and time of the export below the table.
                    var sBodyEnd = string.Format("</table><br><br><span class='DataRow'>{0}</span></body></html>",
                        DateTime.Now);
                    // Placeholders 0 to 4 take Name, Title, SectionDate, ModifiedOn and
                    // FoundCount, in the same order as the header columns. The count cell is
                    // padded with non-breaking spaces and centred by the DataRow2 class.
                    var sRowTemplate =
                        "<tr><td class='DataRow'>{0}</td><td class='DataRow'>{1}</td><td class='DataRow'>{2}</td><td class='DataRow'>{3}</td><td  class='DataRow2'>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{4}&nbsp;&nbsp;</td></tr>";

                    // StreamWriter replaces any existing file at fileName. The using block closes
                    // the file even if writing a row throws.
                    using (var outfile = new StreamWriter(fileName))
                    {
                        outfile.WriteLine(sHeader);
                        outfile.WriteLine(sBodyStart);
                        foreach (Section s in results)
                        {
                            var sNewRow = string.Format(sRowTemplate, s.Name, s.Title, s.SectionDate,s.ModifiedOn,s.FoundCount);
                            outfile.WriteLine(sNewRow);
                        }
                        outfile.WriteLine(sBodyEnd);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                bRetVal = false;
            }

            
            return bRetVal;
        }


        
    }
}
