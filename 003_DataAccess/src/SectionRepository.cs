namespace Lorvavex.Solveno.SIExplorer.Data
{
    #region Using Directives

    using Common;

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;

    #endregion

    /// <summary>
    /// Reads and writes Master and Job section files, pull tables and properties files on disk.
    /// Most members log exceptions and return empty or default results. The name validators and
    /// IsValidSIFile rethrow, and GetJobByPath and GetAllSectionsForAllMasters let exceptions
    /// through.
    /// </summary>
    public class SectionRepository : ISectionRepository
    {
        /// <summary>
        /// The program sectcutter relies on the parsing of the 3rd ^ in the Outline File Master column (5) to be the Title.
        /// If that text is blank, then the Title is retrieved via SgmlLib.  A Title longer than 120 characters may cause
        /// issues in the program cutsects.exe.
        /// </summary>
        private const int MAXTTAGLENGTH = 120;
        /// <summary>
        /// These throw at construction if DefaultIconColors lacks a key. GetMasterByPath and
        /// GetJobByPath replace them when given colors.
        /// </summary>
        private string sectionColor = Defaults.DefaultIconColors.First(y => y.Key == "SectionsRGB").Value;
        private string jobColor = Defaults.DefaultIconColors.First(y => y.Key == "JobFoldersRGB").Value;
        private string masterColor = Defaults.DefaultIconColors.First(y => y.Key == "MasterFoldersRGB").Value;

        private string keyVals;

        #region Reading Data

        /// <summary>
        /// This method will use the pull table in the Master as the inital section list.  For each
        /// section in the pull table, it will read the section to get additional properties like
        /// ScopeNotesFlag.  This will also retrieve the properties file and read the comments and
        /// summary
        /// </summary>
        /// <param name="path">Master Path</param>
        /// <param name="iconColors">Grid Icon colors</param>
        /// <param name="name">Master Name</param>
        /// <param name="bReloadSectionIfInComplete">Master Name</param>
        /// <param name="mstrSaveRead">Master object and Save Read causes Reload all</param>
        /// <param name="iReadCommentsEditor">Comments Editor Read Indicator</param>
        /// <param name="tiProj">The tree view item for this project</param>
        /// <returns></returns>
        public List<Section> GetMasterByPath(string path, Dictionary<string, string> iconColors, string name = null, bool bReloadSectionIfInComplete = true, Project mstrSaveRead = null, int iReadCommentsEditor = 0, TreeItem tiProj = null)
        {
            var sections = new List<Section>();

            // The colors passed in replace the instance fields and stay in effect for later calls
            // on this repository. jobColor is left as it was.
            if (iconColors != null)
            {
                this.sectionColor = iconColors.Where(y => y.Key == "SectionsRGB").First().Value;
                this.masterColor = iconColors.Where(y => y.Key == "MasterFoldersRGB").First().Value;
            }

            try
            {
                if (path != null)
                {
                    if (Directory.Exists(path))
                    {
                        // Directory.Exists tests the path as given. Afterwards it is lowercased
                        // and a doubled masters segment is collapsed, and that form is used for
                        // every file below. For example, C:\Data\Masters\Masters\M1 becomes
                        // c:\data\masters\m1.
                        path = path.ToLower().Replace(@"\masters\masters\", @"\masters\");
                        // mstrSaveRead must be a Master or null. Any other Project type fails this
                        // cast, and the catch below returns an empty list.
                        var master = (Master)mstrSaveRead;
                        var bLoadedFromPullTbl = false;
                        List<Section> sections_pull = this.GetPullTbl(path, ref bLoadedFromPullTbl);

                        if (tiProj != null)
                        {
                            tiProj.SectionsLoadedFromPullTable = bLoadedFromPullTbl;
                        }

                        if (sections_pull.Count >= 0)
                        {
                            if (master == null)
                            {
                                var mstrRepos = new MasterRepository();
                                master = mstrRepos.GetMaster(name);
                            }

                            // A null first division specifier becomes empty, so sections of
                            // division 0 get an empty Specifier rather than null.
                            if (master.DivisionSpecifiers[0] == null)
                            {
                                master.DivisionSpecifiers[0] = string.Empty;
                            }

                            foreach (var sec in sections_pull)
                            {
                                // Sections get only division and specifier when the pull table
                                // held full rows and comments are not forced to Yes. Otherwise the
                                // header is read, and the properties file too for Yes, or for Ask
                                // without full rows.
                                if (bLoadedFromPullTbl && iReadCommentsEditor != (int)ReadCommentsEditor.Yes)
                                {
                                    sections.Add(this.SetMinimalDisplayProperties(sec, path, master, null));
                                }
                                else
                                {
                                    sections.Add(this.SetSectionDisplayProperties(sec, path, master, null, bReloadSectionIfInComplete, iReadCommentsEditor == (int)ReadCommentsEditor.Yes || (iReadCommentsEditor == (int)ReadCommentsEditor.Ask && !bLoadedFromPullTbl)));
                                }
                            }
                        }

                        var parent = new TreeItem { Name = name, BaseType = "Master" };
                        // The master folder's DOC files follow the sections in the same list.
                        // Passing master saves ReadDirectory a second master lookup.
                        sections.AddRange(this.ReadDirectory(path, "DOC", parent, iconColors, string.Empty, null, master));
                    }
                }
                else
                {
                    // With no path, the list holds one folder row per master, not sections.
                    sections = this.GetAllSectionsForAllMasters();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the rows gathered so far are returned, so the list may be
                // partial.
                ErrorLog.LogException(ex);
            }

            return sections;
        }

        /// <summary>
        /// This method will use the pull table in the Job as the inital section list. For each
        /// section in the pull table, it will read the section to get additional properties like
        /// ScopeNotesFlag and SourceJobFlag.This will also retrieve the outline file to set the
        /// section status.In addition, this method will retrieve the all directories and files
        /// above the sections working directory
        /// </summary>
        /// <param name="path">List of associated folders/files</param>
        /// <param name="iconColors">Grid Icon colors</param>
        /// <param name="name">Job Name</param>
        /// <param name="bOtherFiles">Other files indicator</param>
        /// <param name="bReloadSectionIfInComplete">Reload a section for all properties</param>
        /// <param name="jobSaveRead">Job object and Save Read causes Reload all</param>
        /// <param name="iReadCommentsEditor">Comments Editor Read Indicator</param>
        /// <param name="tiProj">The tree view item for this project</param>
        /// <returns></returns>
        public List<Section> GetJobByPath(string path, Dictionary<string, string> iconColors, string name = null, bool bOtherFiles = true, bool bReloadSectionIfInComplete = false, Project jobSaveRead = null, int iReadCommentsEditor = 0, TreeItem tiProj = null)
        {
            var sections = new List<Section>();
            this.GetColumnVisibility();

            string pullTblPath = null;
            string fullJobPath = null;
            if (iconColors != null)
            {
                this.sectionColor = iconColors.Where(y => y.Key == "SectionsRGB").First().Value;
                this.jobColor = iconColors.Where(y => y.Key == "JobFoldersRGB").First().Value;
            }

            if (path != null)
            {
                // The pulldata folder is appended unless already present, and fullJobPath is the
                // part before it. For example, C:\W\Jobs\J1 gives C:\W\Jobs\J1\pulldata and
                // C:\W\Jobs\J1.
                pullTblPath = (path.ToLower().IndexOf(@"\pulldata") < 0) ? path + @"\pulldata" : path;
                fullJobPath = pullTblPath.ToLower();
                var iPos = fullJobPath.IndexOf(@"\pulldata");
                if (iPos > 0)
                {
                    // The index found in the lowercased copy is applied to the original string,
                    // which works because ToLower keeps the length.
                    fullJobPath = pullTblPath.Left(iPos);
                }

                var bLoadedFromPullTbl = false;
                List<Section> sections_pull = this.GetPullTbl(pullTblPath, ref bLoadedFromPullTbl);

                if (tiProj != null)
                {
                    tiProj.SectionsLoadedFromPullTable = bLoadedFromPullTbl;
                }

                // jobSaveRead must be a Job or null. This method has no catch, so a failed cast or
                // lookup reaches the caller.
                var job = (Job)jobSaveRead;
                if (sections_pull.Count >= 0)
                {
                    var jobReps = new JobRepository();
                    if (job == null)
                    {
                        job = jobReps.GetByNameandPath(name, fullJobPath, false);
                    }

                    var recs = jobReps.ReadJobOutline(job.SectionsPath);

                    foreach (var pullTableItem in sections_pull)
                    {
                        // Outline records match on the exact, case-sensitive section name, and the
                        // first match wins. Unmatched rows are marked FALSELOAD with source
                        // Unknown, and an outline title is used only when the pull table gave
                        // none.
                        iPos = recs.FindIndex(o => o.Section == pullTableItem.Name);
                        if (iPos >= 0)
                        {
                            pullTableItem.Status = recs[iPos].Status;
                            pullTableItem.Source = recs[iPos].Source;
                            if (string.IsNullOrEmpty(pullTableItem.Title))
                            {
                                pullTableItem.Title = recs[iPos].Title;
                            }
                        }
                        else
                        {
                            pullTableItem.Status = JobOtlRecordType.FALSELOAD;
                            pullTableItem.Source = "Unknown";
                        }
                    }

                    // job.Sections is the pulled list itself, so the changes made to these Section
                    // objects below are visible through the job too.
                    job.Sections = sections_pull;
                    foreach (var sec in sections_pull)
                    {
                        if (bLoadedFromPullTbl && iReadCommentsEditor != (int)ReadCommentsEditor.Yes)
                        {
                            sections.Add(this.SetMinimalDisplayProperties(sec, fullJobPath, null, job));
                        }
                        else
                        {
                            sections.Add(this.SetSectionDisplayProperties(sec, fullJobPath, null, job, bReloadSectionIfInComplete, iReadCommentsEditor == (int)ReadCommentsEditor.Yes || (iReadCommentsEditor == (int)ReadCommentsEditor.Ask && !bLoadedFromPullTbl)));
                        }

                    }
                }

                var parent = new TreeItem { Name = name, BaseType = "Job", Path = fullJobPath, Title = this.GetParentJobTitle(fullJobPath) };
                if (bOtherFiles)
                {
                    // Only files matching *.TPL in pulldata are added, and only when bOtherFiles
                    // is set.
                    sections.AddRange(this.ReadDirectory(pullTblPath, "TPL", parent, iconColors, string.Empty, null, job));
                }
            }
            else
            {
                sections = this.GetallSectionsForAllJobs();
                // Job rows from all active working directories are sorted by name, while the
                // master list is not sorted.
                sections = sections.OrderBy(n => n.Name).ToList();
            }

            return sections;
        }

        /// <summary>
        /// Reads the pull table file for the Master/Job sections
        /// </summary>
        /// <param name="path">Path for pull table file</param>
        /// <param name="bLoadedFromPull">Indicator of successful pull table load</param>
        /// <param name="iReadCommentsEditor">Comments Editor Read Indicator</param>
        /// <returns>List of Sections</returns>
        public List<Section> GetPullTbl(string path, ref bool bLoadedFromPull, int iReadCommentsEditor = 0)
        {
            var sections = new List<Section>();
            // Reset first, so a missing pull.tbl, or one without full rows, reports false.
            bLoadedFromPull = false;
            if (path != null)
            {
                if (File.Exists(path + @"\pull.tbl"))
                {
                    foreach (string line in File.ReadAllLines(path + @"\pull.tbl"))
                    {
                        var bValid = false;
                        // A row counts only if it has a caret after the first character, or,
                        // lacking one, its first space falls at index 5 or 6. The name is
                        // everything before that separator, so caret rows may carry names with
                        // spaces while space rows give five or six character names. Rows that meet
                        // neither test, blank rows included, are skipped.
                        var k = line.IndexOf(@"^");
                        if (k > 0)
                        {
                            bValid = true;
                        }
                        else
                        {
                            k = line.IndexOf(@" ");
                            if (k == 5 || k == 6)
                            {
                                bValid = true;
                            }
                        }

                        if (bValid)
                        {
                            var newSection = new Section();
                            newSection.Name = line.Substring(0, k);
                            newSection.Type = SectionTypes.SECTION_FILE;
                            var sPath = path + "\\" + newSection.Name + ".sec";
                            var pullTableColumns = line.Split(new[] { '^' });
                            // Only rows with at least ten caret-separated fields are read as full
                            // records, with column 0 holding the name. One full row is enough to
                            // set bLoadedFromPull, and nothing clears it again for later short
                            // rows.
                            if (pullTableColumns.Length > 9)
                            {
                                newSection.Title = pullTableColumns[1].Trim();
                                newSection.PreparingActivity = pullTableColumns[2].Trim();
                                newSection.SectionDate = pullTableColumns[3].Trim();
                                // The section is read-only only when column 4 is exactly 1 after
                                // trimming.
                                newSection.IsReadOnly = (pullTableColumns[4].Trim() == "1");
                                newSection.ModifiedOn = pullTableColumns[5].Trim();
                                newSection.Specifier = pullTableColumns[6].Trim();
                                // The literal value res1 here, and res2 for the summary below, are
                                // read as empty.
                                if (newSection.Specifier == "res1")
                                {
                                    newSection.Specifier = string.Empty;
                                }

                                newSection.Summary = pullTableColumns[7].Trim();
                                if (newSection.Summary == "res2")
                                {
                                    newSection.Summary = string.Empty;
                                }

                                newSection.LastEditor = pullTableColumns[8].Trim();
                                newSection.Scope = pullTableColumns[9].Trim();
                                bLoadedFromPull = true;
                            }
                            else
                            {
                                newSection.LastEditor = string.Empty;
                                newSection.Summary = string.Empty;
                                // A short row needs at least two characters after the separator to
                                // supply a title. Otherwise, or if the rest is only blanks, the
                                // title, date, preparing activity and scope come from the section
                                // file header.
                                if (line.Substring(k + 1).Length > 1)
                                {
                                    newSection.Title = line.Substring(k + 1).Trim();
                                    if (string.IsNullOrEmpty(newSection.Title))
                                    {
                                        var retVals = this.GetAllSectionHeaderText(sPath);
                                        newSection.Title = retVals.Item1;
                                        newSection.SectionDate = retVals.Item2;
                                        newSection.PreparingActivity = retVals.Item3;
                                        newSection.Scope = retVals.Item4;
                                    }
                                }
                                else
                                {
                                    var retVals = this.GetAllSectionHeaderText(sPath);
                                    newSection.Title = retVals.Item1;
                                    newSection.SectionDate = retVals.Item2;
                                    newSection.PreparingActivity = retVals.Item3;
                                    newSection.Scope = retVals.Item4;
                                }

                                // Short rows take read-only state and modified time from the .sec
                                // file beside pull.tbl instead of from columns.
                                newSection.IsReadOnly = Common.Extensions.IsFileReadOnly(sPath);
                                newSection.ModifiedOn = this.GetFileModifiedOn(sPath);
                            }

                            newSection.SectionColor = this.sectionColor;
                            newSection.FolderVisible = "Hidden";
                            newSection.FileVisible = "Visible";
                            // CsiMasterFormat is set for names containing a space, the same test
                            // SetMinimalDisplayProperties applies.
                            newSection.CsiMasterFormat = (newSection.Name.Contains(' ') ? true : false);
                            try
                            {
                                DateTime modifiedDateTime;
                                // ModifiedDateTime keeps its default when ModifiedOn does not
                                // parse with the current culture.
                                if (DateTime.TryParse(newSection.ModifiedOn, out modifiedDateTime))
                                {
                                    newSection.ModifiedDateTime = modifiedDateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.LogException(ex);
                            }

                            // With Ask, bLoadedFromPull is tested as rows are read. Rows before
                            // the first full row read their properties file, and that row and
                            // later ones do not. With Yes every row reads it, and the file then
                            // replaces LastEditor, Summary and Specifier taken from the columns.
                            if (iReadCommentsEditor == (int)ReadCommentsEditor.Yes ||
                                (!bLoadedFromPull && iReadCommentsEditor == (int)ReadCommentsEditor.Ask))
                            {
                                var secPropFilePath = $@"{path}\Properties\{newSection.PropertiesFilename}";
                                var propTbl = this.GetAllSectPropFileProperties(secPropFilePath);
                                newSection.LastEditor = propTbl.Item1;
                                newSection.Summary = propTbl.Item2;
                                newSection.Comments = propTbl.Item3;
                                newSection.Specifier = propTbl.Item4;
                                newSection.CommentsRead = true;
                            }
                            else
                            {
                                // Comments stay empty and CommentsRead is false, so callers can
                                // tell the properties file was not consulted.
                                newSection.Comments = string.Empty;
                                newSection.CommentsRead = false;
                            }

                            sections.Add(newSection);
                        }
                    }
                }
            }

            return sections;
        }

        /// <summary>
        /// Set Source section properties.
        /// </summary>
        /// <param name="path">String section path.</param>
        /// <returns>List of section objects.</returns>
        public List<Section> GetJobSectionsWithSources(string path)
        {
            var sections = new List<Section>();
            string pullTblPath = null;
            if (path != null)
            {
                pullTblPath = (path.ToLower().IndexOf(@"\pulldata") < 0) ? path + @"\pulldata" : path;
                var bLoadedFromPullTbl = false;
                sections = this.GetPullTbl(pullTblPath, ref bLoadedFromPullTbl);

                if (sections.Count >= 0)
                {
                    var jobReps = new JobRepository();
                    // The outline is read from the pulldata folder derived from path, not from
                    // job.SectionsPath, and no display properties are set.
                    var recs = jobReps.ReadJobOutline(pullTblPath);

                    foreach (var pullTableItem in sections)
                    {
                        var iPos = recs.FindIndex(o => o.Section == pullTableItem.Name);
                        if (iPos >= 0)
                        {
                            pullTableItem.Status = recs[iPos].Status;
                            pullTableItem.Source = recs[iPos].Source;
                            if (string.IsNullOrEmpty(pullTableItem.Title))
                            {
                                pullTableItem.Title = recs[iPos].Title;
                            }
                        }
                        else
                        {
                            pullTableItem.Status = JobOtlRecordType.FALSELOAD;
                            pullTableItem.Source = "Unknown";
                        }
                    }
                }
            }

            return sections;
        }

        /// <summary>
        /// Read all files in a given directory
        /// </summary>
        /// <param name="path">string path</param>
        /// <param name="fileType">string fileType</param>
        /// <param name="parent">object parent</param>
        /// <param name="iconColors">string color for icons</param>
        /// <param name="sectionPath">string csectionPath</param>
        /// <param name="filetypes">string[] filetypes</param>
        /// <param name="proj">Project Object</param>
        /// <returns>newSection</returns>
        public List<Section> ReadDirectory(string path, string fileType, TreeItem parent, Dictionary<string, string> iconColors, string sectionPath = "", string[] filetypes = null, Project proj = null)
        {
            List<Section> newSections = null;
            try
            {
                newSections = new List<Section>();
                if (Directory.Exists(path))
                {
                    // Get the folder
                    var currentDir = new DirectoryInfo(path);

                    // Without proj, the project is looked up from parent by BaseType, and other
                    // base types leave it null.
                    Project project = null;
                    if (proj == null)
                    {
                        if (parent.BaseType == "Job")
                        {
                            var jobs = new JobRepository();
                            project = jobs.GetByNameandPath(parent.Name, parent.Path, true);
                        }
                        else if (parent.BaseType == "Master")
                        {
                            var masters = new MasterRepository();
                            project = masters.GetMaster(parent.Name);
                        }
                    }
                    else
                    {
                        project = proj;
                    }

                    // A missing WordFilesPath is filled in on the project object, which is the
                    // caller's own object when proj is passed.
                    if (project != null && string.IsNullOrEmpty(project.WordFilesPath))
                    {
                        var projectRepository = new ProjectRepository();
                        project.WordFilesPath = projectRepository.GetPublishFolder(project, "word");
                    }

                    // Add each list of files/directories to treeview
                    var foundFiles = new List<FileInfo>();
                    if (filetypes == null)
                    {
                        // A three-character extension pattern also matches longer extensions that
                        // begin with it, so *.DOC returns .docx files and *.TPL returns .tplx. The
                        // switch below still types each file by its real extension.
                        foundFiles = currentDir.EnumerateFiles("*." + fileType).ToList();
                    }
                    else
                    {
                        // Entries in filetypes must be lowercase and include the dot, since they
                        // are compared with the lowercased file extension.
                        foreach (var file in currentDir.EnumerateFiles().ToList())
                        {
                            // ADD FILES OF SPECIFIED FILETYPE
                            if (filetypes.Contains(file.Extension.ToLower()))
                            {
                                if (file.Extension.ToLower() == ".prn")
                                {
                                    // .prn files are kept only when their base name is a valid
                                    // section name.
                                    if (IsValidSectionName(Path.GetFileNameWithoutExtension(file.Name)))
                                    {
                                        foundFiles.Add(file);
                                    }
                                }
                                else
                                {
                                    foundFiles.Add(file);
                                }
                            }
                        }
                    }

                    foreach (var file in foundFiles)
                    {
                        var s = new Section();
                        s.Name = file.Name;
                        s.ModifiedOn = file.LastWriteTime.ToString("M/d/yy HH:mm");
                        s.ModifiedDateTime = file.LastWriteTime;
                        s.IsReadOnly = file.IsReadOnly;
                        switch (file.Extension.ToLower())
                        {
                            case ".sec":
                                s.Type = SectionTypes.SECTION_FILE;
                                break;
                            case ".doc":
                                // A .doc file under the project's Word output folder, compared
                                // case-insensitively as a prefix, is Word output, and any other
                                // .doc is a table of contents. This needs a resolved project;
                                // otherwise the exception ends the scan and the rows gathered so
                                // far are returned.
                                s.Type = file.DirectoryName.ToUpper().StartsWith(project.WordFilesPath.ToUpper())
                                    ? SectionTypes.WORD_FILE_OUTPUT
                                    : SectionTypes.TOC_FILE;
                                break;
                            case ".docx":
                                // No need to check if part of exported word docs, because .docx denotes it is from the Exported Files tab
                                s.Type = SectionTypes.WORD_FILE_OUTPUT;
                                break;

                            case ".prn":
                                s.Type = SectionTypes.WORD_FILE_PRN;
                                break;
                            case ".rpt":
                                s.Type = SectionTypes.PDF_RPT;
                                break;
                            case ".pdf":
                                s.Type = SectionTypes.PDF_FILE;
                                break;
                            case ".toc":
                                s.Type = SectionTypes.TOC_FILE;
                                break;
                            case ".scp":
                                s.Type = SectionTypes.TOC_FILE;
                                break;
                            case ".htm":
                            case ".html":
                                s.Type = SectionTypes.HTML_FILE;
                                // Gives titles such as htm file or xlsx file. A name that passes
                                // IsValidSectionNameOrPossibleSIDocument has it overwritten by the
                                // header title, and an empty header title then goes through the
                                // fallbacks.
                                s.Title = file.Extension.ToString().Replace(".", string.Empty) + " file";
                                break;
                            case ".txt":
                                s.Type = SectionTypes.TEXT_FILE;
                                s.Title = file.Extension.ToString().Replace(".", string.Empty) + " file";
                                break;
                            case ".xls":
                            case ".xlsx":
                                s.Type = SectionTypes.EXCEL_FILE;
                                s.Title = file.Extension.ToString().Replace(".", string.Empty) + " file";
                                break;
                            default:
                                s.Type = SectionTypes.OTHER_FILE_TYPE;
                                break;
                        }

                        s.SectionColor = this.GetSectionFileColor(s.Type, iconColors);
                        s.FolderVisible = "Hidden";
                        s.FileVisible = "Visible";

                        if (this.IsValidSectionNameOrPossibleSIDocument(s.Name))
                        {
                            s.Title = this.GetSectionTitle(path + "\\" + s.Name);
                        }

                        if (string.IsNullOrEmpty(s.Title))
                        {
                            if (!string.IsNullOrEmpty(sectionPath))
                            {
                                // With a sectionPath, the title is borrowed from the matching
                                // section. The extension is dropped, a trailing scp is removed if
                                // the name is longer than three characters, and .sec is added, so
                                // AB12scp.pdf looks up AB12.sec.
                                string newFile = file.Name.Substring(0, file.Name.LastIndexOf("."));
                                if (newFile.Length > 3 && (newFile.Right(3).ToLower() == "scp"))
                                {
                                    newFile = newFile.Substring(0, newFile.Length - 3);
                                }

                                newFile += ".sec";
                                if (this.IsValidSectionNameOrPossibleSIDocument(newFile))
                                {
                                    s.Title = this.GetSectionTitle(sectionPath + "\\" + newFile);
                                }
                            }

                            if (string.IsNullOrEmpty(s.Title))
                            {
                                // Last fallback: fixed titles for known report PDF names, and
                                // empty otherwise.
                                s.Title = this.TempReportTitleCheck(file.Name);
                            }
                        }

                        newSections.Add(s);
                    }
                }
                else
                {
                    // A missing folder yields a single Section carrying only ErrorMsg, which
                    // callers such as GetMasterByPath add to their lists like any other row.
                    var newSection = new Section { ErrorMsg = "File path does not exist" };
                    newSections.Add(newSection);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return newSections;
        }

        /// <summary>
        /// Parses SpecsIntact section and returns a Tuple containing the header. Indicator variable
        /// after each item determines whether SgmlLib is to be read for the section.
        /// </summary>
        /// <param name="sPath">Section Path</param>
        /// <returns>string Tuple, whose Items contain 1) Section title, 2) Section date, 3) Section
        /// preparing activity, and 4) Section scope</returns>
        public Tuple<string, string, string, string> GetAllSectionHeaderText(string sPath)
        {
            // Any failure in the wrapper leaves four empty strings, so callers cannot tell a
            // failed read from a header with no values.
            var result = new Tuple<string, string, string, string>(string.Empty, string.Empty, string.Empty, string.Empty);
            try
            {
                var prtProc = new SIPrntProcWrapper();
                result = prtProc.GetAllSectionHeaderText(sPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Parse a SpecsIntact Section to retrieve Title
        /// </summary>
        /// <param name="sPath">Section Path</param>
        /// <returns>If Title not found, string.empty. Returns a string containing the document title</returns>
        public string GetSectionTitle(string sPath)
        {
            // Empty when the title is missing or the read fails, and the getters below follow the
            // same pattern.
            var result = string.Empty;
            try
            {
                var prtProc = new SIPrntProcWrapper();
                result = prtProc.GetSectionTitle(sPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Parse a SpecsIntact Section to retrieve "PRA"
        /// </summary>
        /// <param name="sPath">Section Path</param>
        /// <returns>Returns a string containing the document PRA</returns>
        public string GetSectionPreparingActivity(string sPath)
        {
            var result = string.Empty;
            try
            {
                var prtProc = new SIPrntProcWrapper();
                result = prtProc.GetSectionHeaderText(sPath, "PRA");
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Parse a SpecsIntact Section to retrieve the SectionDate
        /// </summary>
        /// <param name="sPath">Section Path</param>
        /// <returns>Returns a string containing the document date</returns>
        public string GetSectionDate(string sPath)
        {
            var result = string.Empty;
            try
            {
                var prtProc = new SIPrntProcWrapper();
                result = prtProc.GetSectionDate(sPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Parse a SpecsIntact Section to retrieve the Scopenotesflag
        /// </summary>
        /// <param name="sPath">Section Path</param>
        /// <returns>Returns a string containing the document scope</returns>
        public string GetSectionScope(string sPath)
        {
            var result = string.Empty;
            try
            {
                var prtProc = new SIPrntProcWrapper();
                result = prtProc.GetSectionScope(sPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Parses SpecsIntact Section Properties File to retrieve last editor, comments and summary. This method will
        /// return "", if file does not exist.
        /// </summary>
        /// <param name="sPath">Section Properties file path</param>
        /// <returns>None</returns>
        public Tuple<string, string, string, string> GetAllSectPropFileProperties(string sPath)
        {
            // Item order is LastEditor, SectionSummary, Comments, SectionSpecifier.
            // WriteAllSectPropFileProperties and DeleteSectionPropertyFromPropFile use the same
            // order, numbered 1 to 4. A missing file, missing element or XML error yields empty
            // strings, and this overload never returns null.
            var result = new Tuple<string, string, string, string>(string.Empty, string.Empty, string.Empty, string.Empty);
            try
            {
                if (File.Exists(sPath))
                {
                    var xDoc = XDocument.Load(sPath);
                    var xEleLastEditor = xDoc.GetElement("LastEditor");
                    var xEleSectionSummary = xDoc.GetElement("SectionSummary");
                    var xEleComments = xDoc.GetElement("Comments");
                    var xEleSectionSpecifier = xDoc.GetElement("SectionSpecifier");
                    result = new Tuple<string, string, string, string>(
                        (xEleLastEditor == null) ? string.Empty : xEleLastEditor.Value,
                        (xEleSectionSummary == null) ? string.Empty : xEleSectionSummary.Value,
                        (xEleComments == null) ? string.Empty : xEleComments.Value,
                        (xEleSectionSpecifier == null) ? string.Empty : xEleSectionSpecifier.Value);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }
        public bool GetAllSectPropFileProperties(string secPropPath, Section sec)
        {
            var bSuccess = false;
            if (ReferenceEquals(sec, null) == false && string.IsNullOrEmpty(secPropPath) == false)
            {
                try
                {
                    // Fields are cleared first so a failure leaves them empty rather than holding
                    // earlier values.
                    sec.LastEditor = sec.Comments = sec.Summary = sec.Specifier = string.Empty;
                    var props = this.GetAllSectPropFileProperties(secPropPath);
                    // The tuple overload never returns null, so this reports true whenever both
                    // arguments are given and no exception escapes, even if the file does not
                    // exist.
                    if (ReferenceEquals(props, null) == false)
                    {
                        sec.LastEditor = props.Item1;
                        sec.Summary = props.Item2;
                        sec.Comments = props.Item3;
                        sec.Specifier = props.Item4;
                        bSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// writes SpecsIntact Section Properties file from parsing *.sec file.  Note: this
        /// method will not delete properties that are not sent in as parameters
        /// </summary>
        /// <param name="sSecPropFilePath">Section Properties Path</param>
        /// <param name="sLastEd">Section Last Editor</param>
        /// <param name="sSummary">Section Summary</param>
        /// <param name="sComments">Section comments</param>
        /// <param name="sSpecifier">Section Specifier</param>
        /// <returns>True if successful, else false</returns>
        public bool WriteAllSectPropFileProperties(string sSecPropFilePath, string sLastEd, string sSummary, string sComments, string sSpecifier)
        {
            var result = false;
            if (!string.IsNullOrEmpty(sSecPropFilePath))
            { // we have a valid Section Path
                try
                {
                    var prtProc = new SIPrntProcWrapper();

                    // Null or empty values are skipped, so this can add or change properties but
                    // never clear one. DeleteSectionPropertyFromPropFile rewrites the file for
                    // that.
                    if (!string.IsNullOrEmpty(sLastEd))
                    {
                        prtProc.WriteSecPropFileProperty(sSecPropFilePath, "LastEditor", sLastEd);
                    }

                    if (!string.IsNullOrEmpty(sSummary))
                    {
                        prtProc.WriteSecPropFileProperty(sSecPropFilePath, "SectionSummary", sSummary);
                    }

                    if (!string.IsNullOrEmpty(sComments))
                    {
                        prtProc.WriteSecPropFileProperty(sSecPropFilePath, "Comments", sComments);
                    }

                    if (!string.IsNullOrEmpty(sSpecifier))
                    {
                        prtProc.WriteSecPropFileProperty(sSecPropFilePath, "SectionSpecifier", sSpecifier);
                    }

                    // True means no exception was raised. It is also returned when every value was
                    // empty and nothing was written, and properties written before a failure stay
                    // written.
                    result = true;
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes a single property from a SpecsIntact Section Properties file.  The file is
        /// deleted and the remaining properties are written back.
        /// </summary>
        /// <param name="sSecPropFilePath">Section Properties Path</param>
        /// <param name="PropertyName">Name of the property to remove</param>
        /// <returns>Integer: 1 = success, 0 = nothing removed, -1 = failure</returns>
        public int DeleteSectionPropertyFromPropFile(string sSecPropFilePath, string PropertyName)
        {
            var result = 0;
            if (!string.IsNullOrEmpty(sSecPropFilePath) && !string.IsNullOrEmpty(PropertyName))
            {
                try
                {
                    var propIndex = 0;
                    // Property names map to tuple items 1 to 4. Any other name leaves propIndex at
                    // 0, and the method returns 0 without touching the file.
                    switch (PropertyName)
                    {
                        case "LastEditor":
                            propIndex = 1;
                            break;
                        case "SectionSummary":
                            propIndex = 2;
                            break;
                        case "Comments":
                            propIndex = 3;
                            break;
                        case "SectionSpecifier":
                            propIndex = 4;
                            break;
                    }

                    if (propIndex > 0)
                    {
                        var props = this.GetAllSectPropFileProperties(sSecPropFilePath);
                        if (props != null)
                        {
                            // The file is deleted before the remaining properties are rewritten,
                            // because writing cannot remove a property. Result becomes 1 even if
                            // the property was already empty or the file did not exist.
                            this.DeleteFile(sSecPropFilePath);
                            result = 1;

                            // Write back the remaining properties, if any
                            if ((propIndex != 1 && !string.IsNullOrEmpty(props.Item1)) ||
                                (propIndex != 2 && !string.IsNullOrEmpty(props.Item2)) ||
                                (propIndex != 3 && !string.IsNullOrEmpty(props.Item3)) ||
                                (propIndex != 4 && !string.IsNullOrEmpty(props.Item4)))
                            {
                                // If every other property is empty, the file stays deleted. A
                                // failed rewrite returns -1, and the remaining values are then no
                                // longer on disk.
                                var bWritten = this.WriteAllSectPropFileProperties(
                                    sSecPropFilePath,
                                    propIndex == 1 ? string.Empty : props.Item1,
                                    propIndex == 2 ? string.Empty : props.Item2,
                                    propIndex == 3 ? string.Empty : props.Item3,
                                    propIndex == 4 ? string.Empty : props.Item4);
                                if (!bWritten)
                                {
                                    result = -1;
                                    // The exception only carries the message to the log in the
                                    // catch below, which keeps result at -1.
                                    throw new Exception($"Unable to write Section properties file {sSecPropFilePath}.");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    result = -1;
                }
            }

            return result;
        }

        #endregion

        #region General Functions

        /// <summary>
        /// Verify whether a Section Name is a valid SpecsIntact name for any Section including Scope Notes.
        /// </summary>
        /// <param name="secStr">Section Name.</param>
        /// <returns>Bolean indicating whether the sec name is valid.</returns>
        public bool IsValidSectionNameOrPossibleSIDocument(string secStr)
        {
            bool result = false;
            try
            {
                result = this.IsValidSectionName(secStr);

                // Any name containing TOC, RPT or TPL anywhere counts, in any case, such as
                // MYRPT1.PDF. SHELF.DOC and SCOPE.DOC must match whole, ignoring case. Exceptions
                // here are logged and rethrown, so one raised in IsValidSectionName is logged
                // twice.
                if (secStr.ToUpper().Contains("TOC") || secStr.ToUpper().Contains("RPT") || secStr.ToUpper().Contains("TPL") ||
                    secStr.ToUpper().Equals("SHELF.DOC") || secStr.ToUpper().Equals("SCOPE.DOC"))
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Verify whether a Section Name is a valid SpecsIntact name
        /// </summary>
        /// <param name="secStr">Section Name</param>
        /// <returns>True if valid</returns>
        public bool IsValidSectionName(string secStr)
        {
            bool result = false;
            try
            {
                var sgmlLibWrapper = new SgmlLibWrapper();
                result = sgmlLibWrapper.IsValidSISectionName(secStr);
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Verify whether a Section Name is a valid current MasterFormat SpecsIntact name
        /// </summary>
        /// <param name="secStr">Section Name</param>
        /// <returns>True if valid</returns>
        public bool IsValidCurrentMFSectionName(string secStr)
        {
            var result = false;
            try
            {
                var sgmlLibWrapper = new SgmlLibWrapper();
                result = sgmlLibWrapper.IsValidSICurrentMFSectionName(secStr);
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Checks file to see if it is a valid SpecsIntact file.
        ///   File must be less than 512,000 bytes.
        /// </summary>
        /// <param name="sPath">file path</param>
        /// <returns>True/False to indicate that the file is a valid SpecsIntact file</returns>
        public string IsValidSIFile(string sPath)
        {
            string result = string.Empty;
            try
            {
                // An empty string is returned for a blank or missing path; otherwise the wrapper's
                // string is returned unchanged.
                if (!string.IsNullOrWhiteSpace(sPath) && File.Exists(sPath))
                {
                    var prtProc = new SIPrntProcWrapper();
                    result = prtProc.IsSIFile(sPath);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Handles the movment of sections from a Templates folder
        /// </summary>
        /// <param name="sectionsToAdd">List of sections</param>
        /// <param name="path">list of path to add the files/folder too</param>
        /// <param name="basetype">string type parameter</param>
        /// <returns>items not able to me moved</returns>
        public List<TreeItem> AddSections(List<TreeItem> sectionsToAdd, string path, string basetype)
        {
            var itemsNotHandled = new List<TreeItem>();
            if (sectionsToAdd != null)
            {
                try
                {
                    foreach (var ti in sectionsToAdd)
                    {
                        var fixedPath = this.FixPath(path, ti.Name + ".sec", basetype);
                        // Items of base type Other use ti.Path as the full source file. Others are
                        // built from folder, name and .sec like the target.
                        var fixedSource = ti.BaseType == "Other" ? ti.Path : this.FixPath(ti.Path, ti.Name + ".sec", ti.BaseType);

                        try
                        {
                            // Existing targets are overwritten, and the read-only flag copied from
                            // the source is cleared so the renumber step and later edits can write
                            // the file.
                            File.Copy(fixedSource, fixedPath, true);
                            Common.Extensions.RemoveReadOnlyAttribute(fixedPath);

                            // Perform renumber/retitle based on "Add Template" flag
                            if (ti.Action == "Add Template")
                            {
                                // RenumberRetitleSection catches its own exceptions, so a failed
                                // renumber does not put the item in itemsNotHandled.
                                this.RenumberRetitleSection(fixedPath, ti.Name, ti.Title);
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.LogException(ex);
                            itemsNotHandled.Add(ti);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return itemsNotHandled;
        }

        /// <summary>
        /// Moves/Copies Sections/SIDocs from one project to another
        /// NOTE:  RenumberRetitle only functions for Master To Job
        /// </summary>
        /// <param name="filesToAdd">List of file system objects being moved.</param>
        /// <param name="sFromProjType">From Proj Type</param>
        /// <param name="sFromProjName">From Proj Name</param>
        /// <param name="sFromSecPath">From Proj Section Path</param>
        /// <param name="sToProjType">To Proj Type</param>
        /// <param name="sToProjName">To Proj Name</param>
        /// <param name="sToSecPath">To Proj Section Path</param>
        /// <returns>Number of files copied.</returns>
        public int AddSectionsOrSIDocs(List<Section> filesToAdd, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath)
        {
            var result = 0;
            if (filesToAdd != null)
            {
                foreach (Section sec in filesToAdd)
                {
                    if ((sec.Type == SectionTypes.SECTION_FILE) || sFromProjType != "Job" || sToProjType != "Master")
                    {
                        // Can only move/copy Sections from Job to Master

                        var fixedSecPath = sToSecPath.ToLower();
                        // Only section files get .sec appended, and other entries use their names
                        // as they are. The target folder is lowercased before the path is built.
                        string sTo = this.FixPath(fixedSecPath, sec.Name + (sec.Type == SectionTypes.SECTION_FILE ? ".sec" : string.Empty), sToProjType);
                        string sFrom = this.FixPath(sFromSecPath, sec.Name + (sec.Type == SectionTypes.SECTION_FILE ? ".sec" : string.Empty), sFromProjType);

                        if (sec.Type == SectionTypes.OTHER_FILE_TYPE && sFromProjType == "Master" && sToProjType == "Job")
                        {
                            // Non-section files copied from a Master to a Job get a .tpl
                            // extension, so NOTES.DOC arrives as NOTES.tpl.
                            sTo = Path.ChangeExtension(sTo, ".tpl");
                        }

                        try
                        {
                            File.Copy(sFrom, sTo, true);
                            Common.Extensions.RemoveReadOnlyAttribute(sTo);
                            // Only successful copies are counted.
                            result++;
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.LogException(ex);
                        }

                        if (sec.Type == SectionTypes.SECTION_FILE)
                        {
                            // Perform renumber/retitle based on "Add Template" flag
                            if (sec.Action == "Add Template")
                            {
                                this.RenumberRetitleSection(sTo, sec.Name, sec.Title);
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Other Functions

        /// <summary>
        /// Create a treeview section with basic information based on path provided
        /// </summary>
        /// <param name="sSectionName">string sectionName</param>
        /// <param name="sProjSource">string projectSource</param>
        /// <param name="sFullPath">string fullPath</param>
        /// <returns>newTInode</returns>
        public TreeItem CreateSectionTreeItem(string sSectionName, string sProjSource, string sFullPath)
        {
            TreeItem newTInode = null;
            try
            {
                newTInode = new TreeItem();
                newTInode.Name = sSectionName;
                newTInode.Source = sProjSource;
                newTInode.ModifiedOn = this.GetFileModifiedOn(sFullPath);
                newTInode.Title = this.GetSectionTitle(sFullPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return newTInode;
        }

        /// <summary>
        /// Create a treeview section with basic information based on zip file list provided
        /// </summary>
        /// <param name="entry">ZipArchiveEntry entry</param>
        /// <returns>newTInode</returns>
        public TreeItem CreateSectionTreeItem(System.IO.Compression.ZipArchiveEntry entry)
        {
            TreeItem newTInode = null;
            try
            {
                newTInode = new TreeItem();
                newTInode.Name = entry.Name;
                // Converted to local time and shown in the same M/d/yy HH:mm form used for files
                // on disk.
                newTInode.ModifiedOn = entry.LastWriteTime.LocalDateTime.ToString("M/d/yy HH:mm");
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return newTInode;
        }

        /// <summary>
        /// Retitle and Renumber SI Section.
        /// </summary>
        /// <param name="sPath">Sections path.</param>
        /// <param name="sNewNumber">Section new number.</param>
        /// <param name="sNewTitle">Section new Title.</param>
        /// <returns>Integer indicating success 1/fail -1.</returns>
        public int RenumberRetitleSection(string sPath, string sNewNumber, string sNewTitle)
        {
            var result = 0;
            try
            {
                var prtProc = new SIPrntProcWrapper();
                result = prtProc.CallRenumberTemplate(sPath, sNewNumber, sNewTitle);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Renumber the given sections
        /// </summary>
        /// <param name="secPath">Sections path</param>
        /// <param name="sPrntDir">Print directory</param>
        /// <param name="currentSections">Sections to renumber</param>
        /// <returns>integer either successfull or not</returns>
        public int RenumberSections(string secPath, string sPrntDir, List<Section> currentSections)
        {
            var result = 0;
            if ((currentSections != null) && (currentSections.Count() > 0))
            {
                try
                {
                    string cur = currentSections.ToNullTerminatedString(section => section.Name);
                    // The wrapper is called only when the joined name string is longer than four
                    // characters. Otherwise 0 is returned, as for an empty list, and -1 means an
                    // exception.
                    if (cur.Length > 4)
                    {
                        var prntProc = new SIPrntProcWrapper();
                        result = prntProc.RenumberSections(secPath, sPrntDir, cur, currentSections.Count());
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    result = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert the ListView Section items to List of section items
        /// </summary>
        /// <param name="ti">List of Listview section items</param>
        /// <returns>List of Named/Titled Section objects</returns>
        public List<Section> ConvertTreeItemsToSections(List<TreeItem> ti)
        {
            var list = new List<Section>();
            foreach (var l in ti)
            {
                var sec = new Section
                {
                    Name = l.Name,
                    Action = l.Action,
                    Title = l.Title,
                    Source = l.Source,
                    ModifiedOn = l.ModifiedOn,
                    CsiMasterFormat = this.IsValidCurrentMFSectionName(l.Name)
                };
                DateTime modifiedDateTime;
                if (DateTime.TryParse(sec.ModifiedOn, out modifiedDateTime))
                {
                    sec.ModifiedDateTime = modifiedDateTime;
                }

                list.Add(sec);
            }

            return list;
        }

        /// <summary>
        /// Overwrite Section
        /// </summary>
        /// <param name="selectedProject">Project object.</param>
        /// <param name="selectedSection">Section object.</param>
        /// <returns>String array containing the following:
        /// [0] = NoSource   ==> No Section in the Source project.
        ///                      [1] contains the Source project name.
        /// [0] = Success    ==> Successfully moved. [1] not needed.
        ///                      [1] contains the Source project name.
        /// [0] = Exception  ==> An exception occurred while moving the Section.
        ///                      [1] contains the Section name.</returns>
        public string[] OverWriteSection(Project selectedProject, Section selectedSection)
        {
            // Besides NoSource, Success and Exception, NoSourceFile is returned when a source was
            // found but its .sec file is missing. For Exception, [1] holds the source file path.
            string[] result = new string[2] {"Success", string.Empty};

            Section sec = selectedProject.Sections.FirstOrDefault(s => s.Name == selectedSection.Name);
            string sSrcProject = string.Empty;
            string sPath = string.Empty;

            var srcProject = new Master();

            if (sec != null)
            {
                sSrcProject = sec.Source;
                // A source of Unknown, in any case, marks a section missing from the job outline
                // and ends the method at once.
                if (sSrcProject != null && sSrcProject.ToLower() == "unknown")
                {
                    result[0] = "NoSource";
                    result[1] = sSrcProject;
                    return result;
                }

                var path = $@"{selectedProject.SectionsPath}\{sec.Name}.sec";
                if (sSrcProject != null)
                {
                    var masterRepos = new MasterRepository();
                    try
                    {
                        // If the master lookup throws, including on a null result, or the master
                        // has no Path, the Jobs folders of the active working directories are
                        // searched instead.
                        srcProject = masterRepos.GetMaster(sSrcProject);
                        if (srcProject.Path != null)
                        {
                            sPath = $@"{srcProject.Path}\{sec.Name}.sec";
                        }
                    }
                    catch (Exception ex)
                    {
                        sPath = string.Empty;
                        ErrorLog.LogException(ex);
                    }

                    if (string.IsNullOrEmpty(sPath))
                    {
                        try
                        {
                            var workDirs = new WorkingDirectoryRepository();
                            foreach (var item in workDirs.GetActive())
                            {
                                // The loop does not stop at a match, so the last working directory
                                // holding the job wins.
                                var fullPath = item.Path + @"\Jobs\" + sSrcProject;
                                if (Directory.Exists(fullPath))
                                {
                                    sPath = fullPath + @"\pulldata\" + sec.Name + ".sec";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            sPath = string.Empty;
                            ErrorLog.LogException(ex);
                        }
                    }

                    if (!string.IsNullOrEmpty(sPath))
                    {
                        if (File.Exists(sPath))
                        {
                            try
                            {
                                // The delete comes first because File.Copy here does not
                                // overwrite. If the delete fails, the copy throws and Exception is
                                // reported.
                                this.DeleteFile(path);
                                File.Copy(sPath, path);
                            }
                            catch (Exception ex)
                            {
                                result[0] = "Exception";
                                result[1] = sPath;
                                ErrorLog.LogException(ex);
                            }
                        }
                        else
                        {
                            result[0] = "NoSourceFile";
                            result[1] = sSrcProject;
                        }
                    }
                    else
                    {
                        result[0] = "NoSource";
                        result[1] = sSrcProject;
                    }
                }
                else
                {
                    result[0] = "NoSource";
                    result[1] = sSrcProject;
                }
            }
            else
            {
                result[0] = "NoSource";
                result[1] = sSrcProject;
            }

            return result;
        }

        /// <summary>
        /// Delete Selected SpecsIntact Sections
        /// </summary>
        /// <param name="selectedProject">Selected Project.</param>
        /// <param name="selectedSections">Selected Sections.</param>
        /// <returns>Tuple of type List, List with [1] = List of deleted Sections and [2] = List of non-deleted Sections.</returns>
        public Tuple<List<string>, List<string>> DeleteSections(Project selectedProject, List<Section> selectedSections)
        {
            Tuple<List<string>, List<string>> results = new Tuple<List<string>, List<string>>(new List<string>(), new List<string>());
            if (selectedSections.Count > 0)
            { // Something is in the grid
                string secPath;
                string propPath = string.Empty;

                // Job only variables
                JobRepository jobRepos = null;
                Job theJobExpanded = null;

                // Master only variables
                MasterRepository mstrRepos = null;
                Master theMstrExpanded = null;

                // Create repositories, based on the type of project that is passed into the method
                if (selectedProject is Job)
                {
                    jobRepos = new JobRepository();
                    theJobExpanded = jobRepos.GetByNameandPath(selectedProject.Name, selectedProject.Path, true);
                }
                else
                {
                    mstrRepos = new MasterRepository();
                    theMstrExpanded = mstrRepos.GetMaster(selectedProject.Name);
                }

                // Loop through all selected sections from the grid
                foreach (Section sec in selectedSections)
                {
                    secPath = selectedProject.SectionsPath + @"\" + sec.Name + ".sec";
                    // The properties file is deleted before the section file, and the section file
                    // is kept if that fails. A section file is therefore never removed while its
                    // properties file remains.
                    propPath = System.IO.Path.Combine(selectedProject.PropertiesFilesPath, sec.PropertiesFilename);

                    // Section properties file
                    bool bSuccess = true;
                    if (System.IO.File.Exists(propPath))
                    {
                        bSuccess = DeleteFile(propPath);

                        // Error - could not delete section properties file
                        if (bSuccess == false)
                        {
                            results.Item2.Add(sec.Name + " (error deleting Section properties file)");
                        }
                    }

                    // Section file
                    if (bSuccess == true && System.IO.File.Exists(secPath))
                    {
                        bSuccess = DeleteFile(secPath);

                        // Error - could not delete pulldata section file
                        if (bSuccess == false)
                        {
                            results.Item2.Add(sec.Name + " (error deleting Section file)");
                        }
                    }

                    // After all deletes happen for current Section; check for success and remove associated data.
                    if (bSuccess == true)
                    {
                        // Success: add to collection of successful deleted items
                        results.Item1.Add(sec.Name);

                        // If the selected project is a job, remove each of the selected sec from the jobexpanded Sections List<>
                        if (selectedProject is Job)
                        {
                            theJobExpanded.Sections.RemoveAll(s => s.Name == sec.Name);
                        }
                    }
                }

                // If the selected project is a job, remove the sections and update the other indicators
                if (selectedProject is Job)
                {
                    if (jobRepos != null)
                    {
                        jobRepos.RemoveSections(theJobExpanded, selectedSections);
                    }
                }
                else if (mstrRepos != null)
                { // Master is being deleted
                    /*
                    * This method will remove the selected sections from the SectionOutline, update
                    * the indicator flags for the remaining sections in the selected master, and run
                    * issi.exe to update the jobLocations file.
                    */
                    mstrRepos.DeleteSections(theMstrExpanded, selectedSections);
                }
            }

            return results;
        }

        /// <summary>
        /// Combines path + file and deletes the file.
        /// </summary>
        /// <param name="sFolder">string folder name</param>
        /// <param name="sFileName">string filename</param>
        /// <returns>true for successful delete/Exists</returns>
        public bool DeleteFile(string sFolder, string sFileName)
        {
            return this.DeleteFile(System.IO.Path.Combine(sFolder, sFileName));
        }

        /// <summary>
        /// Simple Delete of File function
        /// </summary>
        /// <param name="sPath">File path</param>
        /// <returns>true for successful delete/Exists</returns>
        public bool DeleteFile(string sPath)
        {
            var result = true;
            try
            {
                if (File.Exists(sPath))
                {
                    // False is set before the attribute change so a throw from either step returns
                    // false. Clearing the attributes lets read-only files be deleted, and a
                    // missing file returns true.
                    result = false;
                    File.SetAttributes(sPath, System.IO.FileAttributes.Normal);
                    result = NativeMethods.DeleteFileOperation(sPath, true);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Converts a section to the new XML format.
        /// </summary>
        /// <param name="selectedProject">Project with selected sections</param>
        /// <param name="section">Section to convert</param>
        /// <returns>true if successful, else false</returns>
        public bool ConvertSectionToXMLFormat(Project selectedProject, Section section)
        {
            var secPath = $@"{selectedProject.SectionsPath}\{section.Name}.sec";
            // The switch is joined directly, so "/a " gives "/a /s" and "/a" gives "/a/s".
            var launchSwits = selectedProject.EditorSectionSwitches + @"/s";
            var result = false;
            try
            {
                result = Launch.LaunchAndWaitEditor(secPath, launchSwits, null);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Get Tailoring tags from Section
        /// </summary>
        /// <param name="path">Section path</param>
        /// <param name="name">Section name</param>
        /// <returns>List of TreeItem of name/value for each tag option and count</returns>
        public List<TreeItem> GetTailorTags(string path, string name)
        {
            var tagValues = new List<string>();
            var tags = new List<TreeItem>();
            var taiElements = path.GetElement("TAI", true);

            // tailorRemove.tag sits beside the section. The replace is case-sensitive and needs
            // name.sec to appear in path exactly.
            var tailorFile = path.Replace($@"{name}.sec", "tailorRemove.tag");
            var tailorRemoved = this.GetListOfDeSelectedTailoringTags(tailorFile);

            // Populate list of nodes attributes
            foreach (var tag in taiElements)
            {
                // Each TAI element's first attribute holds its options. Values are split on commas
                // only if the first comma is past index 0, and they are not trimmed, so "A,B"
                // gives A and B while "A, B" gives A and " B".
                string val = tag.FirstAttribute.Value;
                if (val.IndexOf(',') >= 1)
                {
                    foreach (string tagVal in val.Split(new[] { ',' }))
                    {
                        tagValues.Add(tagVal);
                    }
                }
                else
                {
                    tagValues.Add(val);
                }
            }

            // Order by
            tagValues = tagValues.OrderBy(o => o).ToList();

            // Iterate through distinct attributes, and count the occurrences
            foreach (var option in tagValues.Select(o => o).Distinct().ToList())
            {
                // Counts are per option over all elements, so "A,B" and "B" give A (1) and B (2),
                // listed in sorted order.
                int count = tagValues.Count(s => option.Equals(s));
                tags.Add(new TreeItem
                {
                    Path = path,
                    Name = option,
                    Title = string.Format("({0})", count),
                    IsChecked = tailorRemoved.Contains(option, StringComparer.OrdinalIgnoreCase) == false,
                    ParentName = name,
                    IsCbx3State = false,
                    ItemLevel = 2,
                    Visibility = "Visible",
                    IsNodeExpanded = true,
                    ToolTip = $"{option} occurs {count} time{(count == 1 ? string.Empty : "s")}"
                });
            }

            return tags;
        }

        /// <summary>
        /// Add Basename to path
        /// </summary>
        /// <param name="path">Origination path</param>
        /// <param name="filename">basename or empty</param>
        /// <param name="baseType">type string</param>
        /// <returns>"fixed" path with "pulldata" and/or basename</returns>
        public string FixPath(string path, string filename, string baseType)
        {
            // ("C:\W\J1", "AB.sec", "Job") gives C:\W\J1\pulldata\AB.sec, and ("C:\M\M1",
            // "AB.sec", "Master") gives C:\M\M1\AB.sec. Job and Jobs match in any case and the
            // pulldata test ignores case, but the filename test is a case-sensitive substring
            // check. An empty filename leaves the path unchanged apart from pulldata.
            if (filename != string.Empty)
            {
                filename = @"\" + filename;
            }

            if (baseType.ToLower() == "job" || baseType.ToLower() == "jobs")
            {
                if (!path.ToLower().Contains("pulldata"))
                {
                    path = path + @"\pulldata" + filename;
                }
            }

            if (!path.Contains(filename))
            {
                path += filename;
            }

            return path;
        }

        /// <summary>
        /// Get the unselected tailoring tags
        /// </summary>
        /// <param name="path">Section path plus the tailorRemove.tag file</param>
        /// <returns>list of removed tailoring tags</returns>
        public List<string> GetListOfDeSelectedTailoringTags(string path)
        {
            var tags = new List<string>();
            if (File.Exists(path))
            {
                var content = new SgmlLibWrapper().GetFileAsArrayOfLines(path, true, null);
                if (content != null && content.Length != 0)
                {
                    foreach (var c in content)
                    {
                        // Lines of 120 characters or more are dropped, so a 119-character line is
                        // kept. Kept lines lose control and invalid XML characters.
                        if (c.Length < MAXTTAGLENGTH)
                        {
                            tags.Add(c.NoControlOrBadXMLChars());
                        }
                    }
                }
            }

            return tags;
        }

        /// <summary>
        /// Set the list of unselected tailoring tags
        /// </summary>
        /// <param name="path">Section path plus the tailorRemove.tag file</param>
        /// <param name="tailorRemoved">Tailoring tags removed from excluded section</param>
        public void SetListOfDeSelectedTailoringTags(string path, List<string> tailorRemoved)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // An empty list still leaves an empty file, which reads back as no deselected tags.
            using (var file = new StreamWriter(path))
            {
                foreach (var tag in tailorRemoved)
                {
                    file.WriteLine(tag);
                }
            }
        }
        #endregion

        /// <summary>
        /// Save Comments and Summary fields for Section in grid.
        /// </summary>
        /// <param name="sPath">String section path.</param>
        /// <param name="comments">String comments.</param>
        /// <param name="summary">String summary.</param>
        /// <returns>Boolean indicating success or failure.</returns>
        public bool SaveCommentsSummaryForSection(string sPath, string comments, string summary)
        {
            var result = true;
            try
            {
                var prntProc = new SIPrntProcWrapper();
                // Comments is written before SectionSummary, and an exception from either returns
                // false.
                result = prntProc.WriteSectionProperty(sPath, "Comments", comments);
                result = prntProc.WriteSectionProperty(sPath, "SectionSummary", summary);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Save Section Specifier for Section in grid.
        /// </summary>
        /// <param name="sPath">String section path.</param>
        /// <param name="sectionSpecifier">String section number.</param>
        /// <returns>Boolean indicating success or failure.</returns>
        public bool SaveSectionSpecifier(string sPath, string sectionSpecifier)
        {
            var result = true;
            try
            {
                // A null specifier writes nothing and returns true, while an empty string is
                // written.
                if (sectionSpecifier != null)
                {
                    var prntProc = new SIPrntProcWrapper();
                    result = prntProc.WriteSectionProperty(sPath, "SectionSpecifier", sectionSpecifier);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Check for issues when moving a section from one MasterFormat to a project with
        /// another MasterFormat.
        /// </summary>
        /// <param name="psgmllib">Instance of SgmlLib DLL Wrapper to test, can be null.</param>
        /// <param name="sSecToAdd">Section name.</param>
        /// <param name="sDestProjName">Project name.</param>
        /// <param name="sDestProjType">Project type.</param>
        /// <param name="sDestSecPath">Project path to move sections to.</param>
        /// <param name="bToProjectUsesCurrentMF">Indicates whether to use the current MasterFormat.</param>
        /// <returns>Tuple: 1) successful/continue indicator, 2) caption, 3) message, 4)
        /// windows message box buttons, 5) windows message box icon.</returns>
        public Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage> CheckSecMasterFormatforProj(Common.SgmlLibWrapper psgmllib, string sSecToAdd, string sDestProjName, string sDestProjType, string sDestSecPath, bool bToProjectUsesCurrentMF)
        {
            // Set default return values.
            Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage> result =
                new Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>(true, string.Empty, string.Empty, System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);

            if (psgmllib == null)
            {
                // attempt to create one.
                try
                {
                    // If the wrapper cannot be created, the error tuple with OKCancel and Hand is
                    // returned and no checks run.
                    psgmllib = new SgmlLibWrapper();
                }
                catch (Exception ex)
                {
                    // Change default return value to report error.
                    result = new Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>(false, "Error Determining Section MasterFormat", ex.Message, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Hand);

                    // Allow null == psgmllib comparison on return.
                    psgmllib = null;
                }
            }

            if (psgmllib != null)
            {
                string existsAs = string.Empty;
                // The trailing space joins type and name in messages, so "Job " and J1 give Job
                // J1.
                string toProjType = sDestProjType + " ";

                // Check for Submittal Procedures Section already in destination project.
                if (psgmllib.IsSubmittalProceduresSection(sSecToAdd) == true && psgmllib.HasSubmittalProceduresSection(sDestProjName, sDestSecPath, ref existsAs))
                {
                    if (string.Compare(sSecToAdd, existsAs) == 0)
                    {
                        // NOP okay, same Submittal Procedures Section in both projects.
                    }
                    else
                    {
                        // Error
                        result = new Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>(
                                false, "Duplicate Submittal Procedures Section", "Cannot add Submittal Procedures Section " + sSecToAdd +
                                ", because you already have a Submittal Procedures Section " + existsAs + " in " + toProjType + sDestProjName +
                                ".\nYou cannot have two Submittal Procedures Sections in the same " + sDestProjType + ".",
                                System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation);
                    }
                }
                else if (psgmllib.IsReferenceAddressSection(sSecToAdd) == true && psgmllib.HasReferenceAddressSection(sDestProjName, sDestSecPath, ref existsAs))
                {
                    // Check for Address Reference Section already in Destination project.
                    if (string.Compare(sSecToAdd, existsAs) == 0)
                    {
                        // NOP Okay, same Reference Address Section in both projects.
                    }
                    else
                    {
                        // Error
                        result = new Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>(
                                false, "Duplicate Reference Address Section", "Cannot add Reference Address Section " + sSecToAdd +
                                ", because you already have a Reference Address Section " + existsAs + " in " + toProjType + sDestProjName +
                                ".\nYou cannot have two Reference Address Sections in the same " + sDestProjType + ".",
                                System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Exclamation);
                    }
                }
                else if (bToProjectUsesCurrentMF == true && psgmllib.IsValidMF1995SectionName(sSecToAdd) == true)
                {
                    // Trying to add a 1995 Format Section to a Current Format Project
                    result = new Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>(
                            false, "Conflicting MasterFormat", "Section " + sSecToAdd + " is a MasterFormat 1995 Section, but " + toProjType +
                            sDestProjName + " uses the current MasterFormat.\n\nAre you sure you want to continue?",
                            System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);
                }
                else if (bToProjectUsesCurrentMF == false && psgmllib.IsValidSICurrentMFSectionName(sSecToAdd) == true)
                {
                    // Trying to add a Current Format Section to a 1995 Format Project
                    result = new Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage>(
                            false, "Conflicting MasterFormat", "Section " + sSecToAdd + " is a current MasterFormat Section, but " + toProjType +
                            sDestProjName + " uses MasterFormat 1995.\n\nAre you sure you want to continue?",
                            System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);
                }
            }

            return result;
        }

        #region Obfusticated Functions

        private string GetFileModifiedOn(string path)
        {
            var result = DateTime.Now;
            try
            {
                // File.GetLastWriteTime does not throw for a missing file but returns a fixed
                // placeholder time, so DateTime.Now is used only for errors such as a malformed
                // path.
                result = File.GetLastWriteTime(path);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result.ToString("M/d/yy HH:mm");
        }

        private string TempReportTitleCheck(string reportName)
        {
            var title = string.Empty;
            // Matching ignores case, and reportName must not be null.
            switch (reportName.ToUpper())
            {
                case "ADDRVER.PDF":
                    title = "ADDRESS VERIFICATION REPORT";
                    break;
                case "BRKTVER.PDF":
                    title = "BRACKET VERIFICATION REPORT";
                    break;
                case "DUPEREF.PDF":
                    title = "REFERENCE VERIFICATION REPORT";
                    break;
                case "PUBLISH.PDF":
                    title = "COMBINED SPECIFICATIONS";
                    break;
                case "PROJECT.PDF":
                case "PROJSCP.PDF":
                    title = "PROJECT TABLE OF CONTENTS";
                    break;
                case "REFKYLST.PDF":
                    title = "REFERENCE LOCATION LIST";
                    break;
                case "REFVER.PDF":
                    title = "REFERENCE VERIFICATION REPORT";
                    break;
                case "REGISTER.PDF":
                    title = "SUBMITTAL REGISTER";
                    break;
                case "SECTVER.PDF":
                    title = "SECTION VERIFICATION REPORT";
                    break;
                case "SHELF.PDF":
                case "SCOPE.PDF":
                    title = "MASTER TABLE OF CONTENTS";
                    break;
                case "SUBMVER.PDF":
                    title = "SUBMITTAL VERIFICATION REPORT";
                    break;
                case "SUBMLIST.PDF":
                    title = "SUBMITTAL LIST";
                    break;
                case "TSTRQLST.PDF":
                    title = "TEST REQUIREMENT LIST";
                    break;
                case "TTLDIFFS.PDF":
                    title = "REFERENCE TITLE REPORT";
                    break;
                case "ATTACHMT.PDF":
                    title = "ATTACHMENT LIST";
                    break;
                default:
                    title = string.Empty;
                    break;
            }

            return title;
        }

        /// <summary>
        /// Retrieves all jobs in the active working directories
        /// </summary>
        /// <returns>List of jobs</returns>
        private List<Section> GetallSectionsForAllJobs()
        {
            var sections = new List<Section>();

            var jobRepos = new JobRepository();
            var workRepos = new WorkingDirectoryRepository();

            // Get the working directory paths
            foreach (var currentWorkingDirectory in workRepos.GetAll().Where(y => y.IsActive == true))
            {
                // Retrieve the projects found in the working directories
                foreach (var job in jobRepos.GetAll(currentWorkingDirectory.Path))
                {
                    var section = job.ToSection();
                    section.SectionColor = this.jobColor;
                    // Job rows reuse section fields: Division holds the contract, ModifiedOn the
                    // location and DisplayStatus the job status.
                    section.Division = job.Contract;
                    section.ModifiedOn = job.Location;
                    section.DisplayStatus = job.JobStatus;
                    sections.Add(section);
                }
            }

            return sections;
        }

        /// <summary>
        /// Parses wjob.hdr and sets the Job Title in the Section TreeView
        /// </summary>
        /// <param name="path">Job path</param>
        /// <returns>the parent job title</returns>
        private string GetParentJobTitle(string path)
        {
            var parentTitle = string.Empty;
            var headerLine = string.Empty;
            var jobHeaderFile = path + @"\pulldata\wjob.hdr";
            // The length check matters because ReadLine returns null for an empty file, and
            // IndexOf would then throw.
            if (File.Exists(jobHeaderFile) && new FileInfo(jobHeaderFile).Length != 0)
            {
                using (var header = new StreamReader(jobHeaderFile))
                {
                    headerLine = header.ReadLine();

                    /*
                    ----XX---------------YYYXXX
                    ----1----5----------8-12---
                    01  SITE                SIT
                    */
                    var k = headerLine.IndexOf("\0"); // Null = length of title
                    // A title followed by NUL padding, such as SITE and then NULs, gives SITE. A
                    // NUL at index 0 falls to the else branch.
                    if (k > 0)
                    {
                        parentTitle = headerLine.Substring(0, k).Trim();
                    }
                    else
                    {
                        parentTitle = headerLine.Trim(); // wjob.hdr may not be padded out to 69 char
                    }
                }
            }

            return parentTitle;
        }

        /// <summary>
        /// Pareses wmaster.hdr to retrieve the Master Title
        /// </summary>
        /// <param name="path">Master path</param>
        /// <returns>Master parent title</returns>
        private string GetParentMasterTitle(string path)
        {
            string firstLine = string.Empty;
            string parentTitle = string.Empty;
            if (File.Exists(path + @"\wmaster.hdr"))
            {
                using (var header = new StreamReader(path + @"\wmaster.hdr"))
                {
                    firstLine = header.ReadLine();

                    if (firstLine != null)
                    {
                        // Takes characters 2 through 70, so the first line needs at least 71
                        // characters or Substring throws.
                        parentTitle = firstLine.Substring(2, 69).Trim();
                    }
                }
            }

            return parentTitle;
        }

        private string GetDivision(string name, bool csiMasterFormat, out int mydivId)
        {
            var divs = new DivisionRepository();
            // mydivId is returned too so SetMinimalDisplayProperties can pick the division
            // specifier.
            mydivId = divs.GetDivisionNumber(name);
            return divs.GetDivisionTitle(mydivId, true, false);
        }

        /// <summary>
        /// Retrieves all sections for all masters
        /// </summary>
        /// <returns>List of masters</returns>
        private List<Section> GetAllSectionsForAllMasters()
        {
            var masterReps = new MasterRepository();
            var allMasters = masterReps.GetAll();
            var sections = new List<Section>();

            foreach (var master in allMasters)
            {
                var section = new Section
                {
                    Name = master.Name,
                    IsReadOnly = false,
                    Type = SectionTypes.None,
                    PreparingActivity = master.WorkingDirectory,
                    SectionColor = masterColor,
                    FolderVisible = "Visible",
                    FileVisible = "Hidden"
                };

                // Refactor path, should exist already, won't if read in wrong
                string masterPath = master.Path;
                masterPath = masterPath.ToLower().Replace(@"\masters\masters\", @"\masters\");
                // The normalized, lowercased path is written back to the master object, as
                // GetMasterByPath does for its own path.
                master.Path = masterPath;

                string firstLine = string.Empty;
                if (File.Exists(masterPath + @"\wmaster.hdr"))
                {
                    using (StreamReader header = new StreamReader(masterPath + @"\wmaster.hdr"))
                    {
                        // UPDATE THE PARENT TITLE
                        firstLine = header.ReadLine();

                        if (firstLine != null)
                        {
                            // The same 71-character rule applies, and with no catch here a short
                            // header line reaches the caller.
                            section.Title = firstLine.Substring(2, 69).Trim();
                        }
                    }
                }

                sections.Add(section);
            }

            return sections;
        }

        /// <summary>
        /// Set all Master/Job section display properties
        /// </summary>
        /// <param name="section">Section</param>
        /// <param name="path">Path to section</param>
        /// <param name="master">Master when retieving the Sections</param>
        /// <param name="job">Job when retieving the sections</param>
        /// <param name="bReloadSection">Reload the section for all properties</param>
        /// <param name="bReadCommentsEditor">Indicator to read the comments and editor</param>
        /// <returns>The updated Section Object</returns>
        private Section SetSectionDisplayProperties(Section section, string path, Master master, Job job, bool bReloadSection = false, bool bReadCommentsEditor = false)
        {
            // For a master, path is the folder holding the .sec files; for a job it is the job
            // root and pulldata is added, so C:\W\J1 and AB give C:\W\J1\pulldata\AB.sec. The
            // properties file is expected in a Properties folder beside it.
            var sectionPath = (master != null) ? (path + @"\" + section.Name + ".sec") : (path + @"\pulldata\" + section.Name + ".sec");
            var sectionPropertiesPath = $@"{System.IO.Path.GetDirectoryName(sectionPath)}\Properties\{section.PropertiesFilename}";
            // The header is reread when asked, or when date or preparing activity is missing, and
            // this replaces the title from the pull table or outline.
            if (bReloadSection || string.IsNullOrEmpty(section.SectionDate) || string.IsNullOrEmpty(section.PreparingActivity))
            {
                var retVals = this.GetAllSectionHeaderText(sectionPath);
                section.Title = retVals.Item1;
                section.SectionDate = retVals.Item2;
                section.PreparingActivity = retVals.Item3;
                section.Scope = retVals.Item4;
            }

            // An existing ModifiedOn, such as the pull table's, is kept.
            if (string.IsNullOrEmpty(section.ModifiedOn))
            {
                section.ModifiedOn = this.GetFileModifiedOn(sectionPath);
            }

            section.IsReadOnly = Common.Extensions.IsFileReadOnly(sectionPath);
            section.Source = string.Empty;

            if (bReadCommentsEditor)
            {
                var propTbl = this.GetAllSectPropFileProperties(sectionPropertiesPath);
                section.LastEditor = propTbl.Item1;
                section.Summary = propTbl.Item2;
                section.Comments = propTbl.Item3;
                section.Specifier = propTbl.Item4;
                section.CommentsRead = true;
            }
            else
            {
                section.Comments = string.Empty;
                section.CommentsRead = false;
            }

            // Source is taken from the job's entry of the same name, or Unknown when none matches,
            // and for a master it stays empty.
            if (job != null)
            {
                var s = job.Sections.FirstOrDefault(y => y.Name == section.Name);
                section.Source = (s != null) ? s.Source : "Unknown";
            }

            // The full path ends with the minimal one, so every section gets division and
            // specifier either way.
            section = this.SetMinimalDisplayProperties(section, path, master, job);

            return section;
        }

        /// <summary>
        /// Set minimal Master/Job section display properties
        /// </summary>
        /// <param name="section">current Section</param>
        /// <param name="path">Path to section</param>
        /// <param name="master">requested Master</param>
        /// <param name="job">requested Job</param>
        /// <returns>The updated Section Object</returns>
        private Section SetMinimalDisplayProperties(Section section, string path, Master master, Job job)
        {
            var mydivId = 0;
            section.Type = SectionTypes.SECTION_FILE;
            section.Division = this.GetDivision(section.Name, true, out mydivId);
            section.CsiMasterFormat = section.Name.Contains(' ') ? true : false;
            if (string.IsNullOrEmpty(section.Specifier))
            {
                // A specifier is filled only when empty, from the master if given and otherwise
                // from the job, so one of them must be non-null. Division ids outside 0 to
                // NUMBEROFDIVISIONS - 1, or past the specifier array, give an empty specifier.
                section.Specifier = master != null ? ((mydivId >= 0 && (mydivId < Defaults.NUMBEROFDIVISIONS) && (mydivId < master.DivisionSpecifiers.Count())) ? master.DivisionSpecifiers[mydivId] : string.Empty) :
                                                    ((mydivId >= 0 && (mydivId < Defaults.NUMBEROFDIVISIONS) && (mydivId < job.DivisionSpecifiers.Count())) ? job.DivisionSpecifiers[mydivId] : string.Empty);
            }

            return section;
        }

        private string GetSectionFileColor(SectionTypes sectionType, Dictionary<string, string> iconColors)
        {
            var color = string.Empty;

            // Every key used below must be in the dictionary, since First throws when it is
            // absent. Types not listed, such as None, get an empty color.
            if (iconColors == null)
            {
                iconColors = Defaults.DefaultIconColors;
            }

            switch (sectionType)
            {
                case SectionTypes.SECTION_FILE:
                    // Can come from Master or Job
                    color = iconColors.Where(y => y.Key == "SectionsRGB").First().Value;
                    break;

                case SectionTypes.WORD_FILE_OUTPUT:
                    // Can come from Master or Job
                    color = iconColors.Where(y => y.Key == "WordDocsRGB").First().Value;
                    break;

                case SectionTypes.PDF_FILE:
                    // Can come from Master or Job
                    color = iconColors.Where(y => y.Key == "PDFFilesRGB").First().Value;
                    break;

                case SectionTypes.WORD_FILE_PRN:
                    // Comes only from Job
                    color = iconColors.Where(y => y.Key == "PrintFilesRGB").First().Value;
                    break;

                case SectionTypes.PDF_RPT:
                    // Comes only from Job
                    color = iconColors.Where(y => y.Key == "ReportsRGB").First().Value;
                    break;

                case SectionTypes.TOC_FILE:
                    // Can come from Master or Job
                    color = iconColors.Where(y => y.Key == "TableContentsRGB").First().Value;
                    break;

                case SectionTypes.OTHER_FILE_TYPE:
                    // Can come from Master or Job
                    color = iconColors.Where(y => y.Key == "OtherDocsRGB").First().Value;
                    break;

                case SectionTypes.HTML_FILE:
                case SectionTypes.TEXT_FILE:
                case SectionTypes.EXCEL_FILE:
                    color = iconColors.Where(y => y.Key == "ExportedFilesRGB").First().Value;
                    break;
            }

            return color;
        }
        #endregion

        private void GetColumnVisibility()
        {
            // Reads the Sections value under the FrontEnd Columns key, with an empty string as the
            // default.
            this.keyVals = new RegistryFunctions().GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Columns", "Sections", string.Empty);
        }

        /// <summary>
        /// Read all change request (.tpl) files in a given directory
        /// </summary>
        /// <param name="path">string folderRoot</param>
        /// <returns>holder</returns>
        public List<Section> GetChangeRequests(string path)
        {
            List<Section> newSections = null;
            try
            {
                newSections = new List<Section>();
                if (Directory.Exists(path))
                {
                    // Get the folder
                    var currentDir = new DirectoryInfo(path);

                    // Get Files
                    foreach (var file in currentDir.EnumerateFiles("*.tpl").ToList())
                    {
                        var s = new Section();
                        s.Name = file.Name;
                        s.ModifiedOn = file.LastWriteTime.ToString("M/d/yy HH:mm");
                        s.ModifiedDateTime = file.LastWriteTime;
                        s.IsReadOnly = file.IsReadOnly;
                        s.Type = SectionTypes.OTHER_FILE_TYPE;
                        s.SectionColor = this.GetSectionFileColor(s.Type, Defaults.DefaultIconColors);
                        s.FolderVisible = "Hidden";
                        s.FileVisible = "Visible";
                        s.Source = path;
                        newSections.Add(s);
                    }
                }
                else
                {
                    var newSection = new Section { ErrorMsg = "File path does not exist" };
                    newSections.Add(newSection);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return newSections;
        }
    }
}
