namespace Lorvavex.Solveno.SIExplorer.Data
{
    using Common;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Project-level file operations: folder moves, duplicate and rename, pull tables, tree nodes
    /// and extended properties. Several methods keep state in readOnlyFiles, so one instance should
    /// not run them concurrently.
    /// </summary>
    public class ProjectRepository : IProjectRepository
    {
        #region Private Fields

        private static IApplicationSettingRepository appRepo;

        protected const string CNULLSTR = "\0";
        protected const char CNULLCHAR = '\0';

        // Private list of readonly files to reset (after we change it temporarily)
        private List<string> readOnlyFiles;

        #endregion Private Fields

        #region Public Constructors

        public ProjectRepository()
        {
            // appRepo is static. The first instance creates it, and every instance shares it.
            if (appRepo == null)
            {
                appRepo = new ApplicationSettingRepository();
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The setter replaces the repository for all instances and accepts null. Callers treat
        /// null as the settings' default values.
        /// </summary>
        public static IApplicationSettingRepository AppRepo
        {
            get
            {
                return appRepo;
            }

            set
            {
                if (appRepo == value)
                {
                    return;
                }

                appRepo = value;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public int AddSIDocuments(List<Section> siDocs, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath)
        {
            // Stays 0 when the copy throws. Otherwise it is whatever AddSectionsOrSIDocs returns.
            int iRC = 0;

            try
            {
                SectionRepository secRepo = new SectionRepository();
                iRC = secRepo.AddSectionsOrSIDocs(siDocs, sFromProjType, sFromProjName, sFromSecPath, sToProjType, sToProjName, sToSecPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return iRC;
        }

        /// <summary>
        /// Change the folder location for pdf or word files to target location.
        /// App Setting is updated to the new location so app will use this new location going forward.
        /// </summary>
        /// <param name="jobOrMaster"></param>
        /// <param name="targetLocation"></param>
        /// <param name="fileExtention"></param>
        /// <param name="moveExtingFiles"></param>
        /// <returns></returns>
        public bool ChangeFolderLocation(Project jobOrMaster, string targetLocation, string fileExtention, bool moveExtingFiles)
        {
            // Any extension other than exactly ".pdf" (case-sensitive) is treated as Word.
            string headerFileName = (fileExtention == ".pdf") ? "SiPDFDir.hdr" : "SiWSPDir.hdr";
            string sFolderDefault = (fileExtention == ".pdf") ? jobOrMaster.DefaultPDFFilesPath : jobOrMaster.DefaultWordFilesPath;

            //save the file which has the new location
            try
            {
                // The old header is deleted first. If the write below fails, no header remains.
                if (File.Exists(jobOrMaster.SectionsPath + "\\" + headerFileName))
                {
                    File.Delete(jobOrMaster.SectionsPath + "\\" + headerFileName);
                }

                // The comparison ignores case. Choosing the default folder leaves no header file
                // at all.
                if (targetLocation.ToUpper() != sFolderDefault.ToUpper())
                {
                    using (StreamWriter outputFile = new StreamWriter(jobOrMaster.SectionsPath + "\\" + headerFileName))
                    {
                        outputFile.Write(targetLocation);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException("ERROR: File location not changed! Could not save new file location. " + jobOrMaster.SectionsPath + "\\" + headerFileName + " Target Location " + targetLocation + "\n" + ex.Message + "\n");
                return false;
            }

            //move the existing pdf/word files to the location
            if (moveExtingFiles)
            {
                // For Word, pass ".docx" so MoveFilesToNewLocation also picks up .doc files.
                string sourceFilePatern = "*" + fileExtention;
                string sourcepath = (fileExtention == ".pdf") ? jobOrMaster.PdfFilesPath : jobOrMaster.WordFilesPath;

                // MoveFilesToNewLocation logs its own failures. This method continues regardless.
                MoveFilesToNewLocation(sourcepath, targetLocation, sourceFilePatern);

                //lets move sub-directory
                var subdirs = Directory.GetDirectories(sourcepath).ToList();

                foreach (var subdir in subdirs)
                {
                    // The name keeps its leading backslash. For example, "C:\pdf\Sub1" gives
                    // "\Sub1", so plain concatenation builds the paths. Only one level of
                    // subfolders is handled.
                    var sFolerName = subdir.Substring(subdir.LastIndexOf("\\"));

                    string targetsubDirLocation = targetLocation + sFolerName;
                    string sourcesubpath = sourcepath + sFolerName;

                    //make dir
                    Directory.CreateDirectory(targetsubDirLocation);

                    MoveFilesToNewLocation(sourcesubpath, targetsubDirLocation, sourceFilePatern);

                    // Delete the empty source directory
                    try
                    {
                        // Directory.Delete is not recursive. It throws if the subfolder still
                        // holds files of other types or nested folders. At that point the header
                        // file has already changed and files have already moved, and the method
                        // returns false.
                        Directory.Delete(sourcesubpath);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// This method checks the working directory for duplicates named Job names and
        /// also the connect master list
        /// </summary>
        /// <param name="name"></param>
        /// <param name="baseType"></param>
        /// <param name="checkDisconnected"></param>
        /// <returns></returns>
        public List<Msg> CheckForDuplicateName(string name, string baseType, bool checkDisconnected = false)
        {
            MasterRepository masterRepository = new MasterRepository();
            IJobRepository jobRepository = new JobRepository();
            IWorkingDirectoryRepository wdRepository = new WorkingDirectoryRepository();
            List<WorkingDirectory> lstWD = new List<WorkingDirectory>();

            List<Msg> msg = new List<Msg>();

            //get the list of active working directories
            lstWD = wdRepository.GetActive();

            // baseType is compared without case. Anything other than "MASTER" is reported as a
            // Job.
            string sProjType = (baseType.ToUpper() == "MASTER") ? "Master" : "Job";

            //First let us check the connected Master list
            bool isDuplicate = masterRepository.IsMasterConnected(name, string.Empty);

            if (isDuplicate)
            {
                msg.Add(new Msg(name + " is already in use as a connected Master.\nPlease select a unique name for this " + sProjType + ".", MsgCategory.Warning));
            }
            else
            {
                // Checks run in order — connected Masters, optionally all Masters, then Jobs — and
                // each later check runs only while nothing was found. At most one message is
                // returned.
                if (checkDisconnected)
                {
                    //Check our whole list of (2500 or so) master names to find disconnected Masters
                    List<Master> allMasters = masterRepository.GetAllOffLine();

                    //Then we check any project with this name
                    isDuplicate = allMasters.Any(y => y.Name == name);

                    // Names are compared with ==, which is case-sensitive.
                    if (isDuplicate)
                    {
                        msg.Add(new Msg(name + " is already in use as a connected Master.\nPlease select a unique name for this " + sProjType + ".", MsgCategory.Warning));
                    }
                }

                //Then we check any project with this name
                if (!isDuplicate)
                {
                    //check for JOBs
                    //now iterate through each wd path is in the active list
                    foreach (var item in lstWD)
                    {
                        //lets get the list of Jobs in that Wd
                        isDuplicate = jobRepository.JobExists(item.Path, name);

                        // The search stops at the first working directory that holds the name.
                        // With no active directories, no Job check happens.
                        if (isDuplicate)
                            break;
                    }

                    if (isDuplicate)
                    {
                        msg.Add(new Msg(name + " is already in use as a Job name.\nPlease select a unique name for this " + sProjType + ".", MsgCategory.Warning));
                    }
                }
            }

            return msg;
        }

        /// <summary>
        /// Convert all sections in a project to XML format
        /// </summary>
        public bool ConvertSectionsToXML(Project project)
        {
            bool result = true;

            SectionRepository secRepo = new SectionRepository();

            // Convert each section to XML format.
            foreach (Section section in project.Sections)
            {
                // The call comes before "&& result" so that every section is still converted after
                // an earlier failure. With the operands swapped, short-circuiting would skip the
                // rest.
                result = secRepo.ConvertSectionToXMLFormat(project, section) && result;
            }

            return result;
        }

        /// <summary>
        /// Duplicate the PublishFolder location if it exists.  New Published folder for Master is relative to project path like all other Jobs.
        /// (So even though this looks like it is duplicating a whole folder, we are only duplicating whole folder because it is
        /// the right thing to ensure all files are included and we are not missing new files in future releases.
        /// We want to only duplicaet the files within the /prntdata/pdf or /prntdata/word folders, but not other possible files (such as .spl files).
        /// </summary>
        /// <returns></returns>
        public bool DuplicateProject(Project sourceProject,
            string newProjectName,
            string workingDirectoryPath,
            bool restorePrinttoDefault,
            bool connectMaster = false,
            bool duplicateSectionComments = false)
        {
            bool result = true;
            Project pFinal = new Project();

            try
            {
                //Move the folders
                bool isJob = sourceProject as Job != null;
                // Jobs go under "Jobs" and Masters under "Masters" in the working directory.
                string jobPath = Path.Combine(workingDirectoryPath, isJob ? "Jobs" : "Masters", newProjectName);
                string prndataPath = Path.Combine(jobPath, "prntdata");
                string pulldataPath = Path.Combine(jobPath, "pulldata");

                //Copy everything from the master folder
                //excpet for master/project specific files
                DirectoryCopy(sourceProject.Path, jobPath, true, duplicateSectionComments);

                // DirectoryCopy has already created jobPath, so these checks only add folders the
                // source lacked. DirectoryCopy does not overwrite, so an existing target file
                // makes the duplicate throw.
                if (!Directory.Exists(jobPath))
                {
                    jobPath.CreateDirectory();
                }

                if (!Directory.Exists(prndataPath))
                {
                    prndataPath.CreateDirectory();
                }

                if (isJob && !Directory.Exists(pulldataPath))
                {
                    pulldataPath.CreateDirectory();
                }

                if (isJob)
                {
                    //get the newly create job
                    JobRepository jobRepo = new JobRepository();
                    pFinal = jobRepo.GetByNameandPath(newProjectName, jobPath, true);
                }
                else
                {
                    //get the newly created master
                    IMasterRepository masterRepo = new MasterRepository();
                    if (connectMaster)
                    {
                        masterRepo.AddNew(newProjectName, jobPath);
                        pFinal = masterRepo.GetMaster(newProjectName);
                    }
                    else
                    {
                        pFinal = masterRepo.GetUnconnectedMaster(newProjectName, jobPath);
                    }
                }

                //Delete prntdata/pdf if the project has publish folder set else copy the existing folder struc.
                if(String.IsNullOrEmpty(pFinal.PdfFilesPath))
                {
                    // Do a copy from source pdf folder
                    string sourceFolder = GetPublishFolder(pFinal, "pdf");
                    // GetPublishFolder reads the locator copied from the source project, or falls
                    // back to prntdata\pdf. Only its top-level files are copied into the new
                    // project's prntdata\pdf. The locator is deleted afterwards.
                    string lastPart = String.Format(@"{0}\{1}\{2}\prntdata\pdf", workingDirectoryPath, (isJob ? "Jobs" : "Masters"), newProjectName);
                    DirectoryCopy(sourceFolder, lastPart, false, true);
                    // Set the pdf file attributes tso that we can delete the thing
                    File.SetAttributes(pFinal.PdfLocatorPath, FileAttributes.Normal);
                    File.Delete(pFinal.PdfLocatorPath);
                }

                if (String.IsNullOrEmpty(pFinal.WordFilesPath))
                {
                    // Do a copy from source word folder
                    string sourceFolder = GetPublishFolder(pFinal, "word");
                    string lastPart = String.Format(@"{0}\{1}\{2}\prntdata\word", workingDirectoryPath, (isJob ? "Jobs" : "Masters"), newProjectName);
                    // Same steps as for pdf: copy top-level files from the publish folder, then
                    // remove the locator.
                    DirectoryCopy(sourceFolder, lastPart, false, true);
                    // Set the word file attributes tso that we can delete the thing
                    File.SetAttributes(pFinal.WordLocatorPath, FileAttributes.Normal);
                    File.Delete(pFinal.WordLocatorPath);
                }

                string wDftFile = Path.Combine(jobPath, isJob ? "pulldata\\wjob.dft" : "prntdata\\wmaster.dft");
                if (File.Exists(wDftFile) && restorePrinttoDefault)
                {
                    // Read-only is cleared before deleting, since File.Delete throws on read-only
                    // files.
                    File.SetAttributes(wDftFile, FileAttributes.Normal);
                    File.Delete(wDftFile);
                }
            }
            catch
            {
                result = false;
                // The exception is rethrown, so this method either returns true or throws.
                throw;
            }

            return result;
        }

        public string RenameProject(Project project, string newProjectName,
            string sPath = "",
            bool restorePrinttoDefault = false)
        {
            string result = string.Empty;
            string newFolderPath = string.Empty;

            if (String.IsNullOrEmpty(sPath))
            {
                sPath = project.Path;
            }

            try
            {
                // The new folder is a sibling of the old one, in the same parent directory.
                newFolderPath = Path.Combine(Path.GetDirectoryName(sPath), newProjectName);

                // Does folder already exist? Then we fail
                if (Directory.Exists(newFolderPath))
                {
                    result = string.Format("A folder named {0} already exists in the same Working Directory as {1} {2}.\n\nPlease delete or rename this existing folder first:\n{3}", newProjectName, project.ProjectTypeNoSpace, project.Name, newFolderPath);
                }
                else
                {
                    // Let's not do any "Exists" lookups or attempt and delete of the original.
                    Directory.Move(sPath, newFolderPath);

                    // An empty result means success. Any text is a message for the user.
                    if (!Directory.Exists(newFolderPath))
                    {
                        result = string.Format("Unable to rename {0} {1} to {2}.  Please ensure that all files in this {3} are closed, and that you have write access to the folder.", project.ProjectTypeNoSpace, project.Name, newProjectName, project.ProjectTypeNoSpace);
                    }
                }
            }
            catch (Exception ex)
            {
                result = string.Format("SpecsIntact was unable to rename {0} {1}.\n\n{2}", project.ProjectTypeNoSpace, project.Name, ex.Message);
                Console.WriteLine("Exception occurred in ProjectRepository.RenameProject while renaming project folder {0}.\n{1}", sPath, ex.ToString());
                ErrorLog.LogException(ex);
            }

            // The follow-up steps run only after a successful rename. If the Master settings fail,
            // the project object keeps its old Name and Path.
            if (result == string.Empty)
            {
                // Now that we have renamed the Job or Master (yes, even Masters keep these settings properties),
                // it is time to update /Properties/SitMru.ini App setings.
                // to verify everything is OK
                if (project.IsMaster)
                {
                    try
                    {
                        IMasterRepository masterRepo = new MasterRepository();

                        // The default Master is re-pointed to the new name before the old entry is
                        // removed.
                        if (masterRepo.IsDefaultMaster(project.Name))
                        {
                            masterRepo.SetDefault(newProjectName);
                        }

                        // Remove, then add a new one to remove current Master entry and add a new one.
                        masterRepo.Remove((Master)project);
                        masterRepo.AddNew(newProjectName, newFolderPath);
                    }
                    catch (Exception ex)
                    {
                        result = string.Format("We apologize, but SpecsIntact was unable to update its Master settings correctly after renaming the Master.  The new Master folder is {0}, but this Master may not be connected.  Please check your connected Masters, or contact SpecsIntact support.", sPath);
                        Console.WriteLine("Exception occurred in ProjectRepository.RenameProject while updating Master registy settings for {0}.\n{1}", newFolderPath, ex.ToString());
                        ErrorLog.LogException(ex);
                    }
                }

                // JOBS AND MASTERS INCLUDE THIS CODE
                // We need to "update" the project object so project.SaveProject() knows where to save it
                if (result == string.Empty)
                {
                    // Important to update the existing Project object as well so it reloads and saves to the correct folder.
                    project.Name = newProjectName;
                    // Path must match the renamed folder so later saves go there.
                    project.Path = newFolderPath;

                    if (restorePrinttoDefault)
                    {
                        // Same print-default file as in DuplicateProject: pulldata for Jobs,
                        // prntdata for Masters.
                        string wDftFile = Path.Combine(newFolderPath, project.IsJob ? "pulldata\\wjob.dft" : "prntdata\\wmaster.dft");
                        if (File.Exists(wDftFile))
                        {
                            File.SetAttributes(wDftFile, FileAttributes.Normal);
                            File.Delete(wDftFile);
                        }
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Generate pull table and subsequently the pull status for each section in a project.
        /// </summary>
        public bool GenerateProjectPullTable(string sPath, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "")
        {
            bool result = false;

            try
            {
                // iAdd4More of 0 gives false, and any other value gives true. With section titles
                // and the default -1, the INI setting decides instead. For example: (titles, -1,
                // setting 0) gives false; (no titles, -1) gives true; (titles, 0) gives false.
                bool bNoSI4Compat = (iAdd4More == 0) ? false : true;

                if (bAddSectionTitles && iAdd4More == -1)
                {
                    bNoSI4Compat = false;

                    // With no settings repository, this behaves as if FASTPULLNOSI4COMPAT were 1.
                    if (appRepo == null || appRepo.GetINISettingInt("FASTPULLNOSI4COMPAT", 1) == 1)
                    {
                        bNoSI4Compat = true;
                    }
                }

                SIPrntProcWrapper prntProc = new SIPrntProcWrapper();
                result = prntProc.GeneratePullTable(sPath, bAddSectionTitles, bNoSI4Compat, sAltFileName);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Adjust the project pull table for a particular section.
        /// </summary>
        public bool AdjustProjectPullTable(string sPath, List<Section> adjustSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "")
        {
            bool result = false;

            if (adjustSections != null && adjustSections.Count > 0)
            {
                try
                {
                    // Distinct compares the items themselves, not Name. It drops duplicates only
                    // as far as the item type's equality allows. Sorting first keeps the list in
                    // name order.
                    string nullTerminatedSectionList = adjustSections.OrderBy(o => o.Name).Distinct().ToList().ToNullTerminatedString(section => section.Name);
                    result = AdjustProjectPullTable(sPath, nullTerminatedSectionList, bAddSectionTitles, iAdd4More, sAltFileName);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Adjust the project pull table for a particular section.
        /// </summary>
        public bool AdjustProjectPullTable(string sPath, List<TreeItem> adjustSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "")
        {
            bool result = false;

            if (adjustSections != null && adjustSections.Count > 0)
            {
                try
                {
                    // Same ordering and Distinct rule as the Section overload.
                    string nullTerminatedSectionList = adjustSections.OrderBy(o => o.Name).Distinct().ToList().ToNullTerminatedString(section => section.Name);
                    result = AdjustProjectPullTable(sPath, nullTerminatedSectionList, bAddSectionTitles, iAdd4More, sAltFileName);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Adjust the project pull table for a particular section.
        /// </summary>
        public bool AdjustProjectPullTable(string sPath, string doubleNullTerminatedSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "")
        {
            bool result = false;

            try
            {
                bool bNoSI4Compat = (iAdd4More == 0) ? false : true;

                if (bAddSectionTitles && iAdd4More == -1)
                {
                    bNoSI4Compat = false;

                    if (appRepo == null || appRepo.GetINISettingInt("FASTPULLNOSI4COMPAT", 1) == 1)
                    {
                        bNoSI4Compat = true;
                    }
                }

                // Lists of four characters or fewer are never passed on, and the result stays
                // false.
                if (doubleNullTerminatedSections.Length > 4)
                {
                    SIPrntProcWrapper prntProc = new SIPrntProcWrapper();
                    result = prntProc.AdjustPullTable(sPath, doubleNullTerminatedSections, bAddSectionTitles, bNoSI4Compat, sAltFileName);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// This funciton gets the publish folder depending on the type sent in to us
        /// Type can be pdf, word or project for Published
        /// </summary>
        /// <param name="jobOrMaster"></param>
        /// <param name="sType"></param>
        /// <returns></returns>
        public string GetPublishFolder(Project jobOrMaster, string sType)
        {
            string sFolder = jobOrMaster.Path + @"\prntdata";
            // The type is matched without regard to case.
            sType=sType.ToLower();

            if (sType == "pdf" || sType == "word")
            {
                sFolder = jobOrMaster.Path + @"\prntdata\" + sType;
                string filePath = (sType == "pdf") ? jobOrMaster.PdfLocatorPath : jobOrMaster.WordLocatorPath;

                if (File.Exists(filePath))
                {
                    try
                    {
                        SIPrntProcWrapper prntProc = new SIPrntProcWrapper();
                        // On a read failure, sFolder keeps the local prntdata\<type> path set
                        // above.
                        sFolder = prntProc.GetFileLine(filePath);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception occurred in ProjectRepository.GetPublishFolder\n{0}", ex.ToString());
                        ErrorLog.LogException(ex);
                    }
                }
            }
            else
            {
                // Any other type returns the project's prntdata folder.
                Console.WriteLine("Error: Expecting either pdf or word for parameter in ProjectRepository.GetPublishFolder. Found instead: \n{0}", sType);
            }

            return sFolder;
        }

        public List<TreeItem> GetSubFolders(Project jobOrMaster, TreeItem treeItemParent, string sImageColor, bool isroot)
        {
            List<TreeItem> lstSubItems = new List<TreeItem>();
            string sFolder = string.Empty;

            bool isJob = (jobOrMaster is Job);
            string projpath = jobOrMaster.Path + (isJob ? @"\pulldata" : string.Empty);

            TreeItem treeItem = new TreeItem();
            // The Processed Files node is always added first. PDF, Word, Result and Exported Files
            // follow, each only when its condition holds.
            SetNodeProperties(ref treeItem, ref treeItemParent, "Processed Files", jobOrMaster.Name + " Processed Files",
                "Processed Files", jobOrMaster.Path + @"\prntdata", 2, "Processed", jobOrMaster.Name,
                (isJob ? "Job" : "Master"), sImageColor, projpath, isroot);
            lstSubItems.Add(treeItem);

            //now lets get the pdf files
            sFolder = GetPublishFolder(jobOrMaster, "pdf");
            if (Directory.Exists(sFolder))
            {
                TreeItem treeItemPDF = new TreeItem();
                SetNodeProperties(ref treeItemPDF, ref treeItemParent, "PDF Files", jobOrMaster.Name + " PDF Files",
                "PDF Files", sFolder, 2, "PDF", jobOrMaster.Name, (isJob ? "Job" : "Master"), sImageColor, projpath, isroot);

                // Look for sub folders
                DirectoryInfo info = new DirectoryInfo(sFolder);
                DirectoryInfo[] subdirectoryEntries = null;
                subdirectoryEntries = info.GetDirectories();
                // Only one level of PDF subfolders becomes level-3 nodes. The Word node gets no
                // children.
                if (subdirectoryEntries.Count() > 0)
                {
                    List<TreeItem> lstPdfSubDirTreeItems = new List<TreeItem>();
                    foreach (var subdirectory in subdirectoryEntries)
                    {
                        TreeItem itemPdfSubDir = new TreeItem();
                        SetNodeProperties(ref itemPdfSubDir, ref treeItemPDF, subdirectory.Name, subdirectory.Name + " PDF Files",
                        "PDF Files", sFolder + "\\" + subdirectory.Name, 3, "PDF Sub", jobOrMaster.Name, (isJob ? "Job" : "Master"), sImageColor, projpath, isroot);
                        itemPdfSubDir.IsNodeSelected = false;
                        itemPdfSubDir.IsNodeExpanded = false;
                        lstPdfSubDirTreeItems.Add(itemPdfSubDir);
                    }
                    treeItemPDF.Children = lstPdfSubDirTreeItems;
                }
                lstSubItems.Add(treeItemPDF);
            }
            //now lets get the word files
            sFolder = GetPublishFolder(jobOrMaster, "word");
            if (Directory.Exists(sFolder))
            {
                TreeItem treeItemWord = new TreeItem();
                SetNodeProperties(ref treeItemWord, ref treeItemParent, "Word Files", jobOrMaster.Name + " Word Files",
                        "Word Files", sFolder, 2, "Word", jobOrMaster.Name, (isJob ? "Job" : "Master"), sImageColor, projpath, isroot);
                lstSubItems.Add(treeItemWord);
            }

            if (treeItemParent.HasFoundFilesFolder)
            {
                TreeItem treeItemResult = new TreeItem();
                SetNodeProperties(ref treeItemResult, ref treeItemParent, "Result Files", jobOrMaster.Name + " Result Files",
                        "Result Files", treeItemParent.Path, 2, "Result", jobOrMaster.Name, (isJob ? "Job" : "Master"), sImageColor, projpath, isroot);
                lstSubItems.Add(treeItemResult);
            }

            //now lets add the output files
            DirectoryInfo DirInfoExports = new DirectoryInfo(treeItemParent.Path + @"\exports");
            // The && short-circuit means GetFiles runs only when the folder exists. Subfolders
            // alone do not count as content.
            if (Directory.Exists(treeItemParent.Path + @"\exports") && DirInfoExports.GetFiles().Length != 0)
            {
                TreeItem treeItemExport = new TreeItem();
                SetNodeProperties(ref treeItemExport, ref treeItemParent, "Exported Files", jobOrMaster.Name + " Exported Files",
                    "Exported Files", treeItemParent.Path + @"\exports", 2, "Exports", jobOrMaster.Name, (isJob ? "Job" : "Master"), sImageColor, projpath, isroot);
                lstSubItems.Add(treeItemExport);
            }

            return lstSubItems;
        }

        public TreeItem GetSearchResultsFolder(TreeItem rootTreeItem, string sImageColor)
        {
            TreeItem treeItemResult = new TreeItem();
            SetNodeProperties(ref treeItemResult, ref rootTreeItem, "Result Files", "Find Project Results", 
                "Find Project Results", rootTreeItem.Path, 0, "Result", rootTreeItem.Name, rootTreeItem.Name, sImageColor, "Search Results", false);
            
            // These overwrite the "Search Results" sections path set by SetNodeProperties, so both
            // point at the root's path.
            treeItemResult.Path = rootTreeItem.Path;
            treeItemResult.SectionsPath = rootTreeItem.Path;
            return treeItemResult;
        }

        /// <summary>
        /// ReleaseProcessing uses the SgmlLib to generate report data
        /// </summary>
        /// <param name="sPath">Project Path</param>
        /// <param name="sProjectName">Name of the project, e.g. sample04</param>
        /// <param name="includeTOC">Whether or not to generate Table of Contents data</param>
        /// <param name="includeScope">Whether or not to generate Scope Section data</param>
        /// <param name="includePull">Whether or not to generate Project Pull Table data</param>
        /// <param name="masterRef">Whether or not to generate Master Reference data</param>
        /// <param name="uOptions">Report settings passed from Custom or other style sheets to the UI</param>
        /// <returns>Failure is most likely a thrown exception, in which case false is returned.</returns>
        public bool ReleaseProcessing(string sPath, string sProjectName, bool includeTOC, bool includeScope, 
            bool includePull, bool masterRef, bool revisionRef, uint uOptions, bool isMaster, int setSubType)
        {
            bool result = false;

            try
            {
                if (appRepo == null || appRepo.GetINISettingInt("FASTPULLNOSI4COMPAT", 1) == 1)
                {
                    // Sets bit 30 of uOptions under the same rule as bNoSI4Compat: the setting is
                    // 1, or there is no repository.
                    uOptions |= 0x40000000;
                }

                SIPrntProcWrapper prntProc = new SIPrntProcWrapper();

                result = prntProc.ReleaseProcess(sPath, sProjectName, includeTOC, includeScope, includePull,
                    masterRef, revisionRef, uOptions, isMaster, setSubType);
            }
            catch
            {
                // Do Nothing
            }

            // Any exception gives false.
            return result;
        }

        public bool SetMasterFormat(string sPath)
        {
            bool result = false;

            try
            {
                SIPrntProcWrapper prntProc = new SIPrntProcWrapper();
                result = prntProc.SetMasterMF(sPath, "");
            }
            catch
            {
            }

            return result;
        }

            /// <summary>
            /// Change the project working directory. This is pretty simple. We need to copy the files from the original source working directoy to the new target one and delete
            /// the source directory. This puts the project in the new working directory.
            /// 
            /// Note that this does not change the project in SiTLaunchControl sit ini file or the SiMGR application. This function should only be called from SIT ULI
            /// to so it can change its perspective of what the working directory is.
            /// </summary>
            public string ChangeProjectWorkingDirectory(string source, string target, Project proj)
        {
            List<string> lockedFiles = new List<string>();

            string sResult = string.Empty;
            bool bCopied = false;

            DirectoryInfo sourceInfo = new DirectoryInfo(source);
            DirectoryInfo targetInfo = new DirectoryInfo(target);

            //need to remove read-only attribute temporarily from the source files, so we can move them
            List<string> allFiles = Directory.GetFiles(source, "*.*", SearchOption.AllDirectories).ToList();

            // This must run before AreFilesLocked. Opening a read-only file for ReadWrite throws,
            // and that file would then be reported as locked.
            bool hadReadOnlyFiles = RemoveReadOnlyAttribute(allFiles.ToArray());

            //Check if any file is locked and save it in a list
            lockedFiles = AreFilesLocked(allFiles.ToArray());

            //if list has anything those files are locked, cannot move, send back a message
            if (lockedFiles.Count > 0)
            {
                sResult = "These files are locked or in use by another process:\n";
                foreach (var file in lockedFiles)
                {
                    sResult += file;
                }
            }

            // Copying starts only when no file is locked.
            if (string.IsNullOrEmpty(sResult))
            {
                //Copy everything from source to target
                string sCopy = CopyAll(sourceInfo, targetInfo);
                bCopied = (sCopy == "OK");

                if (!bCopied)
                {
                    // Substring(2) removes the leading "OK" from CopyAll's result, so only the
                    // "|"-separated error messages are shown. This relies on CopyAll always
                    // starting its result with "OK".
                    sResult = "These files could not be copied to the new working directory:\n" + sCopy.Substring(2);
                }
                else
                try
                {
                    // Delete the old folder
                    if (!NativeMethods.DeleteFileOperation(source, true))
                    {
                        // The source is removed only after a complete copy. A failed copy leaves
                        // the source in place.
                        sResult = string.Format("SpecsIntact was unable to remove the original {0} folder,\n{1}\n\nOne or more files in this folder might be in use.\n\nYou may need to delete this folder manually.  Please contact SpecsIntact support for asssistance.", proj.ProjectTypeNoSpace, source);
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    sResult = ex.Message;
                }
            }

            // After a copy, the flags are restored on the target copies. Otherwise they are
            // restored on the source files.
            if (hadReadOnlyFiles)
            {
                // reset the attribute back to readonly
                RestoreReadOnlyAttribute(source, bCopied ? target : source);
            }

            return sResult;
        }

        /// <summary>
        /// Save the extended properties of the project to its Properties file.
        /// </summary>
        /// <param name="pProject">pProject is the master or job on filesystem</param>
        public bool SerializeExtendedProperties(Project pProject)
        {
            bool result = false;

            try
            {
                ProjectExtendedProperties properties = new ProjectExtendedProperties();
                
                properties.IsActiveAlternateLocale = pProject.SectionsManagedRemotely;
                properties.AlternateLocation = pProject.RemoteSectionLocation;
                properties.MessageText = properties.IsActiveAlternateLocale ? string.Format("These files are being managed remotely in the following location:\n{0}.  Do you want SpecsIntact to try to browse to this location?", pProject.RemoteSectionLocation) : string.Empty;
                // The unit-of-measure update runs before saving. The method's result is
                // Serialize's result.
                if (pProject.PrintUOM)
                {
                    result = new PrintProcessRepository().SetPrintFormatUnitsofMeasure(pProject);
                }
                
                return Serialize(pProject, properties);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Load the extended properties of the project from its Properties file, if it exists.
        /// </summary>
        /// <param name="pProject">pProject is the master or job on filesystem</param>
        public bool DeserializeExtendedProperties(Project pProject)
        {
            bool bRet = false;
            ProjectExtendedProperties details = new ProjectExtendedProperties(string.Empty, string.Empty, false);

            try
            {
                if (File.Exists(pProject.SectionsPath + "\\Properties.xml"))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(ProjectExtendedProperties));

                    TextReader reader = new StreamReader(pProject.SectionsPath + "\\Properties.xml");

                    details = (ProjectExtendedProperties)xs.Deserialize(reader);
                    reader.Close();
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            //Load everything in to the local memory
            pProject.SectionsManagedRemotely = details.IsActiveAlternateLocale;
            pProject.RemoteSectionLocation = details.AlternateLocation;

            return bRet;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// DuplicateProject uses the SgmlLib to get the light weight
        /// the editor switches. This is like doing a save from the editor
        /// without the editor.
        /// </summary>
        /// <param name="project"></param>
        /// <returns></returns>
        protected string GetSwitches(Project project, bool isSection)
        {
            //get switches for duplicate project
            string returnvalue

            = string.Empty;

            bool isJob = (project is Job);

            if (isSection)
            {
                // Worked example: a Job with Revisions on, UOM "Metric" and alphanumeric
                // paragraphs gives "/fu/e/x/u2/aa". The UOM match is case-sensitive and adds at
                // most one /u switch.
                returnvalue += "/fu";                                   // Silently Pull
                returnvalue += isJob ? "/e" : string.Empty;             // If a Job, treat section as part of a Project
                returnvalue += project.Revisions ? "/x" : string.Empty;
                returnvalue += project.UOM == "English" ? "/u1" : string.Empty;
                returnvalue += project.UOM == "Metric" ? "/u2" : string.Empty;
                returnvalue += project.UOM == "Both" ? "/u3" : string.Empty; // Both English and Metric
                // Exactly one of /aa or /mu is always appended.
                returnvalue += (project.ParagraphFormatAlphaNumeric) ? "/aa" : "/mu";
            }
            else
            {
                //will get the job editor settings whih is light weight

                try
                {
                    SgmlLibWrapper sgmlWrapper = new SgmlLibWrapper();
                    returnvalue += sgmlWrapper.GetLastPrintSettingsAsEditorViewSwitches(project.Name, project.ProjectDirectory, isJob ? ProjectType.JOB : ProjectType.MASTER);
                }
                catch
                {
                    throw;
                }

                // These switches apply only to Master or Project
                returnvalue += (project.ParagraphFormatAlphaNumeric) ? "/aa" : "/mu";
            }

            return returnvalue;
        }

        #endregion Protected Methods

        #region Private Methods

        protected bool Serialize(Project pProject, ProjectExtendedProperties details)
        {
            bool iRet = false;

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ProjectExtendedProperties));

                // Properties.xml is created or overwritten in SectionsPath, and that folder must
                // already exist.
                using (TextWriter writer = new StreamWriter(pProject.SectionsPath + "\\Properties.xml"))
                {
                    xs.Serialize(writer, details);
                    iRet = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                iRet = false;
            }

            return iRet;
        }

        private bool SetNodeProperties(ref TreeItem treeIt, ref TreeItem treeItemParent, 
            string sNodeName, string sNodeTitle, string sBaseType, string sSubPath, int iItemLevel, 
            string sItemLevelName, string sProjName, string sProjType, string sImageColor, 
            string sSecPath, bool isRootLikeNode)
        {
            treeIt.Name = sNodeName;
            treeIt.BaseType = sBaseType;
            treeIt.Path = sSubPath;
            treeIt.Title = sNodeTitle;
            treeIt.Parent = treeItemParent;
            treeIt.ProjectName = sProjName;
            treeIt.ProjectType = sProjType;
            treeIt.SectionsPath = sSecPath;
            treeIt.ImageColor = sImageColor;
            treeIt.ItemLevel = iItemLevel;
            treeIt.ItemLevelName = sItemLevelName;
            treeIt.IsRootNode = isRootLikeNode;

            // The two visibility flags are always opposite.
            if (isRootLikeNode)
            {
                treeIt.MultFolderVisible = "Visible";
                treeIt.SingleFolderVisible = "Collapsed";
            }
            else
            {
                treeIt.MultFolderVisible = "Collapsed";
                treeIt.SingleFolderVisible = "Visible";
            }

            return true;
        }

        /// <summary>
        /// This funciton moves the files from one source path to the 
        /// target path
        /// </summary>
        /// <param name="sourcepath"></param>
        /// <param name="targetLocation"></param>
        /// <param name="filepatern"></param>
        /// <returns></returns>
        private bool MoveFilesToNewLocation(string sourcepath, string targetLocation, string filepatern)
        {
            bool bResult = true;

            try
            {
                // The first failed move stops the rest and returns false. Files moved so far stay
                // moved. File.Move throws if the target name already exists.
                foreach (var file in Directory.GetFiles(sourcepath, filepatern))
                {
                    FileInfo fileInfo = new FileInfo(file);
                    string targetstring = targetLocation + "\\" + fileInfo.Name;
                    File.Move(file, targetstring);
                }

                // For word documents, we will also pick up and move files with a .doc extension

                if (filepatern == @"*.docx")
                {
                    // Only an exact "*.docx" pattern triggers this. "*.doc" also matches .docx
                    // names, but those were already moved by the first loop.
                    foreach (var file in Directory.GetFiles(sourcepath, @"*.doc"))
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        string targetstring = targetLocation + "\\" + fileInfo.Name;
                        File.Move(file, targetstring);
                    }
                }
            }
            catch (Exception ex)
            {
                // Directory does not exist? Log message and Ignore
                ErrorLog.LogException("ERROR: Could not move files from  " + sourcepath + " to  " + targetLocation + "\n" + ex.Message);
                bResult = false;
            }


            return bResult;
        }

        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs = false, bool duplicateComments = true)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            // GetDirectories already throws DirectoryNotFoundException for a missing source.
            // Either way, a missing source ends in that exception.
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so a file already present at the destination throws.
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // "Properties" is skipped at every depth, matched case-sensitively, when
                    // comments are not duplicated.
                    if (duplicateComments || !String.Equals(subdir.Name, "Properties"))
                    {
                        DirectoryCopy(subdir.FullName, temppath, copySubDirs, duplicateComments);
                    }
                }
            }
        }


        /// <summary>
        /// Returns names, each ending in "\n", of listed-type files that cannot be opened
        /// exclusively.
        /// </summary>
        private List<string> AreFilesLocked(string[] source)
        {
            List<string> lockedFiles = new List<string>();

            foreach (var item in source)
            {
                FileInfo file = new FileInfo(item);
                FileStream stream = null;

                try
                {
                    // Only these extensions are opened exclusively. Files of other types are never
                    // reported as locked.
                    if (new string[] { "sec", "tpl", "xls", "xlsx", "doc", "docx" }.Contains(file.Extension.TrimStart('.').ToLower()))
                    {
                        stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    }

                }
                catch 
                {
                    // Names starting with "~" are ignored when they cannot be opened.
                    if (!file.Name.StartsWith("~"))
                    {
                        // The trailing newline puts each name on its own line when the caller
                        // concatenates them.
                        lockedFiles.Add(file.Name + "\n");
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }

            return lockedFiles;
        }

        /// <summary>
        /// Returns true when at least one file was read-only.
        /// </summary>
        private bool RemoveReadOnlyAttribute(string[] source)
        {
            bool result = false;

            // The list is rebuilt on every call. RestoreReadOnlyAttribute must run on the same
            // instance before the next call.
            readOnlyFiles = new List<string>();

            foreach (var item in source)
            {
                FileInfo file = new FileInfo(item);

                if (file.IsReadOnly)
                {
                    readOnlyFiles.Add(file.FullName);
                    result = true;
                }

                // Every file is reset to Normal, not only the read-only ones, so hidden or archive
                // flags are cleared too. Only read-only files are recorded for later restoring.
                File.SetAttributes(file.FullName, FileAttributes.Normal);
            }

            return result;
        }

        private void RestoreReadOnlyAttribute(string source, string target)
        {
            foreach (var item in readOnlyFiles)
            {
                // The target path comes from a plain, case-sensitive string replace of every
                // occurrence of source. For example, "C:\WD1\Jobs\A\x.sec" with source
                // "C:\WD1\Jobs\A" and target "D:\WD2\Jobs\A" becomes "D:\WD2\Jobs\A\x.sec".
                // Setting ReadOnly this way also replaces any other attributes the file had.
                File.SetAttributes(new FileInfo(item.Replace(source, target)).FullName, FileAttributes.ReadOnly);
            }

            // Cleared so a second restore does nothing.
            readOnlyFiles.Clear();
        }

        /// <summary>
        /// Copies recursively, overwriting existing files. Failures are collected in the result
        /// instead of stopping the copy.
        /// </summary>
        private string CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // The result starts as "OK" and each failed file appends "message|". Callers test for
            // exactly "OK" and strip the first two characters to get the error list.
            string sReturn = "OK";

            Directory.CreateDirectory(target.FullName);
            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                try
                {
                    string targetPath = Path.Combine(target.FullName, fi.Name);

                    // If file exists, delete it
                    if (File.Exists(targetPath))
                    {
                        // The existing target file is deleted before the extension test. A target
                        // file whose extension contains "drv" is therefore removed and not
                        // replaced.
                        File.Delete(targetPath);
                    }

                    // The test is a substring match on the lower-cased extension, so any extension
                    // containing "drv" is skipped, not only an exact ".drv".
                    if (!fi.Extension.ToLower().Contains("drv"))
                    {
                        fi.CopyTo(targetPath, true);
                    }
                }
                catch (Exception ex)
                {
                    sReturn += (ex.Message + "|");
                }
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory accepts a folder that already exists.
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                // Each child call's result starts with "OK", so Substring(2) drops that prefix and
                // keeps only the child's error text. A clean child adds nothing. A child that
                // returns "OKAccess denied|" adds "Access denied|". The total therefore equals
                // "OK" only when every level copied cleanly.
                sReturn += CopyAll(diSourceSubDir, nextTargetSubDir).Substring(2);
            }

            return sReturn;
        }

        #endregion Private Methods
    }
}
