/*
 * Reads and writes software change-request files in a tagged markup format, and saves the
 * submitter's contact details to the registry. WriteCR checks the request, moves any existing file
 * aside as a .bak, then writes the header and the body in order before storing the user profile.
 * ReadCR turns a written file back into a SoftwareChangeRequest. It parses the file as XML, keeps
 * the text nodes in document order, and maps them by position and by the section headings the
 * writers emit. Heading strings in WriteCRHeader and WriteCRBody must match the strings ReadCR
 * searches for, including the three spaces after each section number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Has no fields, so each call works only from its arguments and the files or registry it
    /// touches.
    /// </summary>
    public class ChangeRequestRepository : IChangeRequestRepository
    {

        /// <summary>
        /// Read and parse the Change Request file 
        /// </summary>
        /// <param name="path"></param>
        public SoftwareChangeRequest ReadCR(string path)
        {

            // Holds the non-whitespace text nodes in document order; everything below indexes into
            // this list.
            List<string> xmlPartsList = new List<string>();
            SoftwareChangeRequest sCR = new SoftwareChangeRequest();
            // Stays false unless a report-type branch below finds its expected heading, so every
            // early return reports failure.
            sCR.CRcreatedSuccess = false;
            string readerText = string.Empty;
            // Character 20 is a control character that XML 1.0 does not allow, so it is mapped to
            // '|' before parsing.
            char BreakChar = (char)20;

            if (File.Exists(path))
            {
                // An empty file skips parsing, leaves the list empty and fails the count check
                // below.
                if (new FileInfo(path).Length != 0)
                {
                    try
                    {

                        using (StreamReader sr = new StreamReader(path))
                        {
                            readerText = sr.ReadToEnd();
                        }

                        // Without this replacement XmlReader would throw on the first such
                        // character and no parts would be collected.
                        string tempRaderText = readerText.Replace(BreakChar, '|');
                        XmlReader reader = XmlReader.Create(new StringReader(tempRaderText));

                        while (reader.Read())
                        {
                            // Whitespace between tags arrives as Whitespace nodes and empty
                            // elements produce no text, so only real content is collected.
                            if ((reader.NodeType == XmlNodeType.Text))
                                {
                                    // A text node made only of two replaced break characters
                                    // carries no content and is dropped.
                                    if (reader.Value != "||")
                                    {
                                        xmlPartsList.Add(reader.Value);
                                    }
                                }
                        }


                        reader.Close();
                        reader.Dispose();
                    }
                    catch (Exception ex)
                    {
                        // An exception with this HResult is not treated as a read failure; parsing
                        // stops and the method carries on with the parts collected so far.
                        if (ex.HResult != -2146232000)
                        {
                            ErrorLog.LogException(ex.Message + "\n");
                            sCR.CRcreatedSuccess = false;
                            sCR.FailureReason = "Unable to Read File" + System.IO.Path.GetFileName(path);
                            return sCR;
                        }
                    }
                }

                // The first four parts are read by position below, so fewer than four means the
                // file cannot be mapped.
                if (xmlPartsList.Count < 4)
                {
                    sCR.FailureReason = "There was an issue reading the file " + System.IO.Path.GetFileName(path);
                    return sCR;
                }

                int LocationIndex = -1;


                // Parts 0 to 3 match the order WriteCRHeader emits: report type, title, date, then
                // the version line.
                sCR.Title = xmlPartsList[1];
                sCR.DateEntered = xmlPartsList[2];

                // Description
                LocationIndex = xmlPartsList.FindIndex((a) => a.StartsWith("1.1   DESCRIPTION"));
                // An empty description writes an empty element with no text node. The part after
                // the heading is then the next heading, and the check below clears it.
                sCR.Description = (LocationIndex >= 0 && LocationIndex + 1 < xmlPartsList.Count) ? xmlPartsList[LocationIndex + 1] : string.Empty;
                if (sCR.Description.StartsWith("1.2  "))
                {
                    sCR.Description = string.Empty;
                }

                // SpecsIntact Version
                sCR.SIVersion = xmlPartsList[3].Replace("Reported from SpecsIntact Version:", string.Empty).Trim();

                // OS Version
                LocationIndex = xmlPartsList.FindIndex((a) => a.StartsWith("Operating System:"));
                if (LocationIndex >= 0)
                {
                    sCR.OperatingSystem = xmlPartsList[LocationIndex].Replace("Operating System:", string.Empty).Trim();
                }
                // The cases must equal the strings WriteCRHeader writes in its first heading; any
                // other value leaves the request unsuccessful.
                switch (xmlPartsList[0])
                    {
                        case "Enhancement Request":
                            sCR.TypeIsEnhancement = true;

                            // Recommendations
                            LocationIndex = xmlPartsList.FindIndex((a) => a.StartsWith("1.2   RECOMMENDATION"));
                            if (LocationIndex >= 0)
                            {
                                // When the recommendation was empty, the next part is the 1.3
                                // heading, so it is cleared below.
                                sCR.Recommendation = xmlPartsList[LocationIndex + 1];
                                if (sCR.Recommendation.StartsWith("1.3   "))
                                {
                                    sCR.Recommendation = string.Empty;
                                }

                                sCR.StepsToReproduce = string.Empty;

                                sCR.CRcreatedSuccess = true;
                            }
                            break;

                        case "Problem Report":

                            // Problem Report this computer

                            LocationIndex = xmlPartsList.FindIndex((a) => a.Contains("1.3   LOCAL SYSTEM INFORMATION"));
                            // This search uses Contains while the remote search uses StartsWith.
                            // Both headings are tested, so a file holding both sets both computer
                            // flags, and the remote branch's steps win.
                            if (LocationIndex >= 0)
                            {
                                sCR.TypeIsThisComputer = true;
                                
                                // Steps To Recreate
                                sCR.StepsToReproduce = xmlPartsList[xmlPartsList.FindIndex((a) => a.StartsWith("1.2   STEPS TO RECREATE")) + 1];
                                if (sCR.StepsToReproduce.StartsWith("1.3   "))
                                {
                                    sCR.StepsToReproduce = string.Empty;
                                }

                                sCR.Recommendation = string.Empty;
                                sCR.CRcreatedSuccess = true;
                            }

                            LocationIndex = xmlPartsList.FindIndex((a) => a.StartsWith("1.3   REMOTE SYSTEM INFORMATION"));
                            if (LocationIndex >= 0)
                            {
                                sCR.TypeIsAnotherComputer = true;
                                
                                // Steps To Recreate
                                sCR.StepsToReproduce = xmlPartsList[xmlPartsList.FindIndex((a) => a.StartsWith("1.2   STEPS TO RECREATE")) + 1];
                                if (sCR.StepsToReproduce.StartsWith("1.3   "))
                                {
                                    sCR.StepsToReproduce = string.Empty;
                                }

                                sCR.Recommendation = string.Empty;
                                sCR.CRcreatedSuccess = true;
                            }


                            // Catches the plain heading that WriteCRBody emits when neither
                            // computer flag is set.
                            if (!sCR.CRcreatedSuccess)
                            {
                                // Some Users are not converting XML the same way, so into if
                                // Problem Report this computer

                                LocationIndex = xmlPartsList.FindIndex((a) => a.StartsWith("1.3   SYSTEM INFORMATION"));
                                if (LocationIndex >= 0)
                                {
                                    sCR.TypeIsThisComputer = true;
                                    
                                    // Steps To Recreate
                                    sCR.StepsToReproduce = xmlPartsList[xmlPartsList.FindIndex((a) => a.StartsWith("1.2   STEPS TO RECREATE")) + 1];

                                    sCR.Recommendation = string.Empty;
                                    sCR.CRcreatedSuccess = true;
                                }
                            }
                            break;

                        default: // So there was a problem with the determining the Problem type
                            break;


                    }

            }
            // Covers a missing file, an unknown report type and a missing section heading, all
            // with the same message.
            if (!sCR.CRcreatedSuccess)
            {
                sCR.FailureReason = "There was an issue reading the file " + System.IO.Path.GetFileName(path);
            }

            return sCR;
        }

        /// <summary>
        /// Write the new Change Request to a file
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public string WriteCR(string sPath, SoftwareChangeRequest sCR)
        {
            // Empty on success; otherwise holds the last failure message, which callers can show
            // to the user.
            string strStatus = string.Empty;

            // Step 1)  Make sure the Change Request has valid data
            if (sCR == null)
            {
                strStatus = "SpecsIntact was unable to save empty software Change Request.";
            }
            else if (string.IsNullOrEmpty(sCR.Title))
            {
                strStatus = "Please specify a Change Request title, which SpecsIntact will use as the name of the Change Request file.";
            }
            else
            {
                try
                {
                    // The folder must exist before StreamWriter opens the file, because
                    // StreamWriter throws when the directory is missing.
                    string CRdirectory = Path.GetDirectoryName(sPath);

                    // Step 1) Ensure the folder the CR lives in
                    if (!Directory.Exists(CRdirectory))
                    {
                        CRdirectory.CreateDirectory();
                    }

                    // Step 2) Create the file name
                    if (File.Exists(sPath))
                    {
                        // The backup keeps the base name with a .bak extension, e.g. a path ending
                        // in Crash.xml backs up to Crash.bak in the same folder.
                        string strBackupPath = Path.Combine(CRdirectory, Path.GetFileNameWithoutExtension(sPath) + ".bak");

                        // If a previous copy of the file exists use .bak appended to it
                        if (File.Exists(strBackupPath))
                        {
                            // File.Delete throws on a read-only file, so the attribute is cleared
                            // first.
                            strBackupPath.SetFileReadOnly(false);  // Remove ReadOnly attribute if set before delete
                            File.Delete(strBackupPath); // Delete the backup file first
                        }

                        // File.Move throws when the destination exists, which is why the old
                        // backup is deleted above; the move also frees sPath for the new file.
                        File.Move(sPath, strBackupPath);
                    }

                    using (StreamWriter sw = new StreamWriter(sPath))
                    {

                        // Short-circuit evaluation means the body is not written when the header
                        // reports failure.
                        if (!WriteCRHeader(sw, sCR) || !WriteCRBody(sw, sCR))
                        {
                            strStatus = "We apologize, but SpecsIntact was unable to save the Change Request.  Please contact SpecsIntact support.";
                        }
                    }

                    // Now that the Change Request has been saved save the user info
                    if (!WriteCRUserData(sCR))
                    {
                        // The profile is saved even when the file write reported failure, and this
                        // message then replaces the earlier one.
                        strStatus = "We apologize, but SpecsIntact was unable to save your personal Change Request profile.  Please contact SpecsIntact support.";
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    // Any exception from the folder, backup, write or registry steps ends up here,
                    // and the path is added to the message.
                    strStatus = string.Format("SpecsIntact encountered an unexpected error, {0}, while attempting to save software Change Request\n{1}", ex.Message, sPath);
                }
            }

            return strStatus;
        }

        /// <summary>
        /// Get the default Change Request Folder Name
        /// </summary>
        /// <returns></returns>
        public string GetDefaultChangeRequestFolder()
        {
            string sWorkingFolder = string.Empty;
            try
            {
                // Builds the folder under the current user's roaming application data folder, so
                // each user gets a separate archive.
                sWorkingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"SpecsIntact\Template\Comment Archive");


            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                // Callers get an empty string rather than an exception when the path cannot be
                // built.
                sWorkingFolder = string.Empty;
            }

            return sWorkingFolder;
        }

        /// <summary>
        /// Write the user information for the Change Request to the registry
        /// </summary>
        /// <param name="sCR"></param>
        /// <returns></returns>
        public bool WriteCRUserData(SoftwareChangeRequest sCR)
        {
            // Turns true only after all twelve writes finish. An exception midway leaves the
            // values already written in place and returns false.
            bool status = false;
            try
            {
                RegistryFunctions objRegLst = new RegistryFunctions();

                // Every value passes through Denullify before being written under the FrontEnd and
                // Change Request keys.
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Addr1", sCR.Address1.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Addr2", sCR.Address2.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "City", sCR.City.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Company", sCR.UserCompany.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Country", sCR.SelectedCountry.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "EMail", sCR.Email.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Fax", sCR.UserFax.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Name", sCR.UserName.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Office", sCR.SelectedAgency.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Phone", sCR.UserPhone.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "State", sCR.SelectedState.Denullify());
                objRegLst.WriteOurRegistryString("FrontEnd", "Change Request", "Zip", sCR.ZipCode.Denullify());
                status = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Writes nothing and returns false for null or empty text, so optional fields leave no
        /// trace. Prepend and append are not escaped, so they can carry markup. WriteLine adds a
        /// further newline after sAppend.
        /// </summary>
        bool WriteLineIfNotEmpty(StreamWriter sw, string sText, string sPrepend = "", string sAppend = "<BRK/>\n")
        {
            bool bSuccess = false;

            if (!string.IsNullOrEmpty(sText))
            {
                sw.WriteLine(string.Format("{0}{1}{2}", sPrepend, EscapeText(sText), sAppend));
                bSuccess = true;
            }

            return bSuccess;
        }

        /// <summary>
        /// SecurityElement.Escape turns &lt;, &gt;, &amp;, " and ' into entities, so user text
        /// cannot open or close tags. XmlReader in ReadCR turns them back when reading.
        /// </summary>
        private static string EscapeText(string sText)
        {
            return System.Security.SecurityElement.Escape(sText.Denullify());
        }

        /// <summary>
        /// Always returns true as written; writer exceptions propagate to the catch in WriteCR
        /// instead.
        /// </summary>
        bool WriteCRHeader(StreamWriter sw, SoftwareChangeRequest sCR)
        {


            sw.WriteLine(Defaults.SI_DOC_PROLOGUE);

            // The first text parts ReadCR maps by position come from these lines, so the type,
            // title, date and version must stay in this order.
            string line = string.Format("<HL3><HL4>{0}</HL4></HL3><BRK/>\n<BRK/>\n",
                                                        sCR.TypeIsEnhancement ? "Enhancement Request" : "Problem Report");
            sw.WriteLine(line);

            line = string.Format("<STL>{0}</STL><BRK/>\n<BRK/>\n", EscapeText(sCR.Title));
            sw.WriteLine(line);

            line = string.Format("<DTE>{0}</DTE><BRK/>\n<BRK/>\n", sCR.DateEntered.Denullify());
            sw.WriteLine(line);

            // Writes only the version number after the label. ReadCR strips the label and trims to
            // recover it.
            WriteLineIfNotEmpty(sw, sCR.SIVersion, "<HL4>Reported from SpecsIntact Version:  ", "</HL4><BRK/>\n<BRK/>\n");

            line = "<OAD>TO:  SpecsIntact Support<BRK/>\nSample Engineering Support Center<BRK/>\nSpringfield, ST  00000<BRK/>\n";
            sw.WriteLine(line);

            line = "Support: 555-0100<BRK/>\ne-mail: support@helpdesk.example</OAD><BRK/>\n<BRK/>\n";
            sw.WriteLine(line);


            // Opens the FROM block, which the line written after the contact fields closes; the
            // fields in between appear only when they are set.
            line = "<OAD>FROM:  ";
            sw.WriteLine(line);

            WriteLineIfNotEmpty(sw, sCR.UserName, string.Empty, "<BRK/>\n");
            WriteLineIfNotEmpty(sw, sCR.UserCompany, string.Empty, "<BRK/>\n");
            WriteLineIfNotEmpty(sw, sCR.Address1, string.Empty, "<BRK/>\n");
            WriteLineIfNotEmpty(sw, sCR.Address2, string.Empty, "<BRK/>\n");

            // One non-empty field is enough to write the whole line, leaving empty slots: City
            // "Austin" alone gives "Austin,  ,     - <BRK/>".
            if (!string.IsNullOrEmpty(sCR.City) ||
                    !string.IsNullOrEmpty(sCR.SelectedState) ||
                    !string.IsNullOrEmpty(sCR.ZipCode) ||
                    !string.IsNullOrEmpty(sCR.SelectedCountry))
            {
                line = string.Format("{0},  {1},  {2}   - {3}<BRK/>\n", new object[] {   EscapeText(sCR.City),
                                                                                        EscapeText(sCR.SelectedState),
                                                                                        EscapeText(sCR.ZipCode),
                                                                                        EscapeText(sCR.SelectedCountry)});
                sw.WriteLine(line);
            }

            WriteLineIfNotEmpty(sw, sCR.UserPhone, "Phone: ", "<BRK/>\n");
            WriteLineIfNotEmpty(sw, sCR.Email, "e-mail: ", "<BRK/>\n");

            sw.WriteLine("</OAD><BRK/>\n");

            return true;
        }

        bool WriteCRBody(StreamWriter sw, SoftwareChangeRequest sCR)
        {
            // Each section title starts with the heading text ReadCR matches, and the content sits
            // in an LST element right after it, so it becomes the next text part.
            string line = string.Format("<PRT><SPT><TTL>1.1   DESCRIPTION</TTL><BRK/>\n<BRK/>\n<LST>{0}</LST><BRK/>\n<BRK/></SPT>\n", EscapeText(sCR.Description));
            sw.WriteLine(line);

            // The report type decides which 1.2 section is written, mirroring the two switch cases
            // in ReadCR.
            if (sCR.TypeIsEnhancement)
            {
                line = string.Format("<SPT><TTL>1.2   RECOMMENDATION</TTL><BRK/>\n<BRK/>\n<LST>{0}</LST><BRK/>\n<BRK/></SPT>\n", EscapeText(sCR.Recommendation));
            }
            else
            {
                line = string.Format("<SPT><TTL>1.2   STEPS TO RECREATE</TTL><BRK/>\n<BRK/>\n<LST>{0}</LST><BRK/>\n<BRK/></SPT>\n", EscapeText(sCR.StepsToReproduce));

            }

            sw.WriteLine(line);

            // REMOTE wins when both flags are set; with neither, the plain heading matches
            // ReadCR's fallback search.
            line = string.Format("<SPT><TTL>1.3   {0}SYSTEM INFORMATION</TTL><BRK/>\n<BRK/>\n",
                                            sCR.TypeIsAnotherComputer ? "REMOTE " :
                                            sCR.TypeIsThisComputer ? "LOCAL " : string.Empty);
            sw.WriteLine(line);


            // The "Operating System:" prefix is what ReadCR searches for and then strips.
            line = string.Format("<LST>Operating System: {0}</LST><BRK/>\n<BRK/>\n", sCR.OperatingSystem.Denullify());
            sw.WriteLine(line);

            line = string.Format("<LST>SpecsIntact Version: {0}</LST><BRK/>\n<BRK/>\n", sCR.SIVersion.Denullify());
            sw.WriteLine(line);

            line = string.Format("<LST>SpecsIntact is installed on a {0} computer.</LST><BRK/>\n<BRK/>\n", sCR.SelectedInstallation.Denullify());
            sw.WriteLine(line);

            // A null WorkingDirectory writes an empty quoted path instead of throwing.
            string strWorkingDirectory = sCR.WorkingDirectory == null ? string.Empty : sCR.WorkingDirectory.Path.Denullify();
            // Closes the open SPT and PRT elements and the document element, so the file parses as
            // well-formed markup when read back.
            line = string.Format("<LST>The SpecsIntact Default Working Directory is \"{0}\"</LST><BRK/>\n<BRK/></SPT>\n</PRT><BRK/></DOC>\n", strWorkingDirectory);
            sw.WriteLine(line);

            // Always true as written, so only an exception from the writer can stop WriteCR.
            return true;
        }


    }
}
