using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using MessageBox = System.Windows.MessageBox;
using TreeView = System.Windows.Controls.TreeView;
using UserControl = System.Windows.Controls.UserControl;
using Window = System.Windows.Window;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {



        #region Context Menus :: ChangeLocationForPDForWordFiles


        /// <summary>
        /// Changes the PDF or Word folder for a Job or Master
        /// </summary>
        /// <param name="sFileExtension"></param>
        private void ChangeFolderLocationSetup(string sFileExtension)
        {
            bool bChanged = true;
            string MessageDisplay = string.Empty;
            // Any extension other than ".pdf" is treated as Word.
            string sPDForWord = sFileExtension == ".pdf" ? "PDF" : "Word";
            string msgTitle = "Folder Not Empty";

            MessageBoxResult result = MessageBoxResult.None;
            System.Windows.MessageBoxButton button = System.Windows.MessageBoxButton.OK;

            ProjectRepository repo = new ProjectRepository();
            //we need to store that lastused prior to changing the path
            LastUsedJobOrMaster = SelectedProject.Path;

            string sCurrentFolderLocation = sPDForWord == "PDF" ? SelectedProject.PdfFilesPath : SelectedProject.WordFilesPath;
            if (string.IsNullOrEmpty(sCurrentFolderLocation))
            {
                // A blank path is filled from the repository's publish folder and written back to
                // the project below. CheckTheTargetLocation calls ToUpper on this project path
                // outside its try block, so a null path there would throw.
                sCurrentFolderLocation = repo.GetPublishFolder(SelectedProject, sPDForWord.ToLower());
            }
            //set the in memory project paths (which could have been blank)
            if (sPDForWord == "PDF")
                SelectedProject.PdfFilesPath = sCurrentFolderLocation;
            else
                SelectedProject.WordFilesPath = sCurrentFolderLocation;

            // OpenFolderBrowser returns the "Cancel" marker when the browser returns no folder.
            string sTargetLocation = OpenFolderBrowser(sCurrentFolderLocation); //the default folder to begin browsing within

            if (sTargetLocation == "Cancel")
            {
                return;
            }

            //get current/selected ProjectType and name
            string sProjectType = SelectedTreeItem.ItemLevel == 1
                ? SelectedTreeItem.BaseType //Job or Master
                : SelectedTreeItem.ItemLevel == 2
                    ? SelectedTreeItem.Parent.BaseType //Job or Master
                    : SelectedTreeItem.Parent.Parent.BaseType; //Job or Master

            // Level 1 is the project node itself and level 2 is its child. Any deeper level uses
            // the grandparent, so this assumes nodes sit no deeper than level 3.
            string sProjectName = SelectedTreeItem.ItemLevel == 1
                ? SelectedTreeItem.Name
                : SelectedTreeItem.ItemLevel == 2
                    ? SelectedTreeItem.Parent.Name
                    : SelectedTreeItem.Parent.Parent.Name;

            string sGoodLocationMsg = "Folder for " + sPDForWord + " files changed to " + sTargetLocation;

            string sResult = CheckTheTargetLocation(sTargetLocation, sFileExtension);

            //check the folder location and set appropriate message
            switch (sResult)
            {
                case "Good Target":
                    bChanged = ChangeFolderLocation(sTargetLocation, sFileExtension, sProjectName, sProjectType);
                    break;

                // This case always ends without changing anything, whichever button is pressed.
                case "Current Location":
                    MessageDisplay = "Folder " + sTargetLocation + " is already the " + sPDForWord + " folder for " +
                                     sProjectType +
                                     " " + sProjectName;
                    msgTitle = sPDForWord + " Folder Unchanged";
                    button = System.Windows.MessageBoxButton.OK;
                    break;

                // Pressing OK on this warning still changes the folder, further below. Cancel
                // abandons the change.
                case "Section Path":
                    MessageDisplay = "Using the folder " + sTargetLocation +
                                     " may cause conflicts with other SpecsIntact files";
                    msgTitle = "Conflicting " + sPDForWord + " Folder";
                    button = System.Windows.MessageBoxButton.OKCancel;
                    break;

                // With OKCancel, OK reopens the folder browser (see the recursive call below) and
                // Cancel abandons the change.
                case "Contains SubFolders":
                    MessageDisplay = "SpecsIntact " + sPDForWord +
                                     " folders cannot contain existing subfolders.  Please select another folder";
                    button = System.Windows.MessageBoxButton.OKCancel;
                    break;

                case "Root Drive":
                    MessageDisplay = "SpecsIntact " + sPDForWord +
                                     " folders cannot be a root drive.  Please select a folder on the drive.";
                    button = System.Windows.MessageBoxButton.OKCancel;
                    break;

                // The error dialog and log entry were already produced inside
                // CheckTheTargetLocation.
                case "ERROR":
                    return;
            }


            //we are good to re-assign folders, but is it proper?
            if (sResult != "Good Target")
                result = dialogService.ShowMessageBox(this, MessageDisplay, msgTitle, button, System.Windows.MessageBoxImage.Exclamation);

            //they do not want to go ahead with the change or this is the current folder
            if (result == MessageBoxResult.Cancel || sResult == "Current Location")
            {
                return;
            }

            //call it again if conflicting file so they can select new location
            if ((sResult == "Contains SubFolders" || sResult == "Root Drive") && result != MessageBoxResult.Cancel)
            {
                // The user pressed OK on a rejected folder, so the browser is opened again through
                // recursion. Each further rejected pick adds one level. The return stops this call
                // from also reporting success for the rejected folder.
                ChangeFolderLocationSetup(sFileExtension);
                return;
            }


            if (sResult == "Section Path" && result != MessageBoxResult.Cancel)
            {
                bChanged = ChangeFolderLocation(sTargetLocation, sFileExtension, sProjectName,
                    sProjectType);
            }

            // Only "Good Target" and "Section Path" reach this point. Both assign bChanged from
            // ChangeFolderLocation, so success is reported only when the repository change
            // succeeded.
            if (bChanged)
            {
                button = System.Windows.MessageBoxButton.OK;
                msgTitle = "New File Location";
                result = dialogService.ShowMessageBox(this, sGoodLocationMsg, msgTitle, button, System.Windows.MessageBoxImage.Asterisk);

                //reload Project's Children
                LoadTreeItem(SelectedProject.Path, false);
            }
        }


        /// <summary>
        /// /changes Job or Master's PDF or Word folder
        /// </summary>
        /// <param name="targetLocation"></param>
        /// <param name="fileType"></param>
        /// <param name="projectName"></param>
        /// <param name="projectType"></param>
        /// <returns></returns>
        private bool ChangeFolderLocation(string targetLocation, string fileType, string projectName, string projectType)
        {
            // This is a field and is reset on every call, so a Yes from an earlier move prompt
            // does not carry over to this change.
            moveExtingFiles = false;
            bool changed;
            bool bHasFiles = false;
            // For example, ".pdf" gives the pattern "*.pdf".
            string extensionString = "*" + fileType;
            string sCurrFolderLoc = fileType == ".pdf" ? SelectedProject.PdfFilesPath : SelectedProject.WordFilesPath;

            //should validate that current folder has current type of files (doc or docx etc) or not
            if (Directory.Exists(sCurrFolderLoc))
            {
                ArrayList myFiles = new ArrayList();
                //add all to myFiles that match extensionString (e.g.,  *.doc, *.docx, *.pdf)
                myFiles.AddRange(Directory.GetFiles(sCurrFolderLoc, extensionString));

                //need to add doc files in there
                if (fileType != ".pdf")
                {
                    // A Word folder is searched for both .doc and .docx whatever fileType was
                    // passed. A file may be counted more than once, which is harmless because only
                    // whether any file exists is used.
                    myFiles.AddRange(Directory.GetFiles(sCurrFolderLoc, "*.doc"));
                    myFiles.AddRange(Directory.GetFiles(sCurrFolderLoc, "*.docx"));
                }

                if (myFiles != null && myFiles.Count >= 1)
                {
                    bHasFiles = true;
                    string problemType = fileType == ".pdf" ? "PDF" : "Word";

                    string question = "We strongly recommend that you move the existing " + problemType +
                                      " files to the new folder.  Failure to do this will make the files unavailable to SpecsIntact.  Do you want to move  these files";

                    if (dialogService.ShowMessageBox(this, question, "Move Existing Files",System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                    { moveExtingFiles = true; }
                }
            }

            //resets the folder locations

            changed = projectType == "Job"
                ? jobRepository.ChangeFolderLocation(SelectedProject, targetLocation, fileType, moveExtingFiles)
                : masterRepository.ChangeFolderLocation(SelectedProject, targetLocation, fileType, moveExtingFiles);

            //we need alert 
            if (changed && !moveExtingFiles && bHasFiles)
            {
                // The warning appears only if the change succeeded, matching files existed, and
                // the user declined to move them.
                string problemType = fileType == ".pdf" ? "PDF" : "Word";
                problemType = problemType + " files for " + projectType + " " + projectName +
                              " will be unavailable to SpecsIntact.";
                dialogService.ShowMessageBox(this, problemType, "Unavailable Files", System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Asterisk);
            }

            return changed;
        }

        /// <summary>
        /// Reruns validation checks to make sure a valid location on the file system is selected.
        /// This is performed as part of the changelocation process.
        /// </summary>
        /// <param name="targetLocation"></param>
        /// <param name="fileExtention">file type specification .pdf or .doc</param>
        /// <returns>validation type</returns>
        private string CheckTheTargetLocation(string targetLocation, string fileExtention)
        {
            // The checks run in order and the first match wins: current folder, then sections
            // folder, then root, then subfolders. All path comparisons ignore case.
            string result = "Good Target";
            string fileLocation = fileExtention == ".pdf" ? SelectedProject.PdfFilesPath : SelectedProject.WordFilesPath;

            //make sure that the selected location is not the SAME as where file system already exists
            if (targetLocation.ToUpper() == fileLocation.ToUpper())
            {
                result = "Current Location";
                return result;
            }

            //we need to ensure that they do not select a folder for pdf or word that already exists in section folder path
            if (targetLocation.ToUpper() == SelectedProject.SectionsPath.ToUpper())
            {
                //aaking them if they are they sure they want to select this location as a conflict exists
                result = "Section Path";
                return result;
            }

            // Anything of three characters or fewer counts as a root. For example "C:\" has length
            // 3 and is rejected, while "C:\A" has length 4 and passes this check.
            if (targetLocation.Length <= 3) //we don't want them to store files in root, e.g., c:\
            {
                result = "Root Drive";
                return result;
            }

            // EnumerateDirectories throws when the folder is missing or cannot be read. The error
            // is shown and logged here, so the caller treats "ERROR" as already reported and just
            // returns.
            try
            {
                // Only subfolders block the target. Files already in the folder do not.
                if (Directory.EnumerateDirectories(targetLocation).Any())
                {
                    result = "Contains SubFolders";
                    return result;
                }
            }
            catch (Exception ex)
            {
                var sMsg =
                    string.Format(
                        "We apologize, but SpecsIntact encountered an error while attempting to specify a new {0} folder.  Please try again.\n" +
                        "If this continues, please contact SpecsIntact technical support.",
                        fileExtention == ".pdf" ? "PDF" : "Word");
                dialogService.ShowMessageBox(this, sMsg, "Error Specifying Folder",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                ErrorLog.LogException(ex);
                result = "ERROR";
            }

            return result;
        }

        /// <summary>
        /// Opens a Windows Folder Browser dialog
        /// </summary>
        /// <param name="projectPath"></param>
        /// <returns></returns>
        private string OpenFolderBrowser(string projectPath)
        {
            string sResult = string.Empty;
            try
            {
                // The starting folder is created so the browser can open in it. Any failure,
                // including this creation, is logged and leaves the result as string.Empty rather
                // than "Cancel".
                if (!Directory.Exists(projectPath))
                {
                    //exceptions will be caught if problem creating directory
                    Directory.CreateDirectory(projectPath);
                }

                SIExtendWrapper siMethods = new SIExtendWrapper();
                sResult = siMethods.BrowseForFolder(projectPath, false, false);

                // An empty result from the browser means it was dismissed. It is turned into the
                // "Cancel" marker that the caller checks for.
                if (string.IsNullOrEmpty(sResult)) { sResult = "Cancel";}
            }
            catch(Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            
            return sResult;
        }


        #endregion


        #region Context Menus :: Printer Settings

        /// <summary>
        /// Wraps the printer dialog
        /// </summary>
        private void PrinterSetup()
        {
            IPrintProcessRepository printProcessRepository = new PrintProcessRepository(); 
            // The argument true selects vertical printing.
            printProcessRepository.PrinterSetup(true); //true - verticalPrintChecked        
            
            // The setting is read back after the dialog so the in-memory value reflects the
            // printer just chosen.
            applicationSettings.LastUsedPrinter = applicationSettingRepository.GetSingleSetting("Last Used Printer").ToString();
        }

        #endregion


        #region Context Menu :: Delete Project

        /// <summary>
        /// Deletes Selected project after confirmation dialog of delete ops
        /// </summary>
        private void DeleteTreeItem(bool bFromDelKey = false, TreeItem rightSideSelection = null)
        {
            TreeItem ti = SelectedTreeItem;
            Project project = SelectedProject;
            var bProjectSelected = IsProjectSelected;

            //look for right-side selection for from MainWindow delete whether it came from pressing the Delete Key or right-click context menu
            if (rightSideSelection != null)
            {
                // A right-side selection replaces the tree selection. Any BaseType other than
                // "Job" is treated as a Master.
                ti = rightSideSelection;

                if (rightSideSelection.BaseType == "Job")
                {
                    project = rightSideSelection.ToJob();
                }
                else
                {
                    project = rightSideSelection.ToMaster();
                }

                bProjectSelected = true;
            }

            bool bIsJob = (project != null && project is Job);
            // A Delete key press on a non-project node never deletes a project. Levels 1–2 only
            // beep, and at level 3 or deeper only "PDF Files" nodes do anything.
            if (bFromDelKey && ti.ItemLevel != 1) //do not need project selected
            {
                if (ti.ItemLevel < 3) //only allow delete key for 3rd level
                {
                    SystemSounds.Exclamation.Play();
                    return;
                }
                else //3rd level delete - but only PDF Files OK for now.  But delete needs to trap it separately.
                {
                    if (ti.BaseType == "PDF Files")
                    {
                        DeletePDFSubFolders();
                    }
                }

                return;
            }
            else if (bProjectSelected)
            {
                if (!bIsJob)
                {
                    //we need to see whether we are deleting the last master - this is prevented since users must have one such master
                    var lastMasters = ListofJobsAndMasters.Skip(1).First().Children; //we don't need to check UIHelper busy usage on this var WILL BE LOCKED
                    string sMsg = string.Empty;
                    // The only-master message takes priority over the default-master message,
                    // because the latter is set only while sMsg is still empty.
                    if (lastMasters.Count == 1)
                    {
                        sMsg = "You cannot delete the only available Master.  Please create or connect a new Master first.";
                    }

                    var master1 = (Master)project;
                    masterRepository.IsDefaultMaster(master1);
                    if (master1.IsDefaultMaster && string.IsNullOrEmpty(sMsg))
                    {
                        sMsg = "You cannot delete the Default Master.  Please choose another Master as the default if you want to delete this Master.";
                    }

                    if (!string.IsNullOrEmpty(sMsg))
                    {
                        dialogService.ShowMessageBox(this, sMsg, "Delete",
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                        return;
                    }
                }
                
                bool bMyResult = false;
                
                
                string strProjectT = project.ProjectTypeNoSpace;
                Project pjct = project;
                ProjectRepository pr = new ProjectRepository();
                // Blank PDF and Word paths are filled before the deletion steps. The checks for
                // folders outside the project call ToUpper on both paths, so a null path would
                // throw there and the delete would end in the error branch.
                if (string.IsNullOrEmpty(pjct.PdfFilesPath))
                {
                    pjct.PdfFilesPath = pr.GetPublishFolder(pjct, "pdf");
                }

                if (string.IsNullOrEmpty(pjct.WordFilesPath))
                {
                    pjct.WordFilesPath = pr.GetPublishFolder(pjct, "word");
                }

                //strProjectType - can be 'project'
                if (PromptToBackupProject(project, new string[]
                {
                    "Backup\nOpen Backup/Restore dialog first",
                    string.Format("Delete {0} {1}\nWithout first backing it up", strProjectT,
                        project.Name),
                    string.Format("Cancel\nDo not delete {0} {1}", strProjectT, project.Name)
                }, string.Format("We recommend that you back up {0} {1} before deleting it.  Would you like to do this?",
                    strProjectT, project.Name),
                    string.Format("We recommend that you back up your {0} before proceeding.", strProjectT)))
                {
                    string sQuestion = string.Format("Are you sure you want to delete the {0} {1}?", strProjectT,
                        pjct.Name.ToUpper());
                    MessageBoxResult dltPj;
                    dltPj = dialogService.ShowMessageBox(this, sQuestion, "Confirm Deletion", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                    if (dltPj == MessageBoxResult.Yes)
                    {
                        try
                        {
                            bMyResult = true; //sos they can call again
                            //we need to store the PdfFilesPath while the job is still alive
                            if (!pjct.PdfFilesPath.ToUpper().StartsWith(pjct.Path.ToUpper()) && Directory.Exists(pjct.PdfFilesPath))
                            {
                                sQuestion = string.Format(
                                    "The PDF folder for {0} {1} is {2}, which is not contained in the working directory for this {0}.  Do you wish to delete this folder?",
                                    strProjectT, pjct.Name.ToUpper(), pjct.PdfFilesPath);
                                dltPj = dialogService.ShowMessageBox(this, sQuestion, "Confirm PDF Folder Deletion",
                                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                                if (dltPj == MessageBoxResult.Yes)
                                {
                                    //delete that path first (not necessary for local paths, but necessary for remote paths)
                                    if (!pjct.PdfFilesPath.DeleteDirectory(true))
                                    {
                                        dialogService.ShowMessageBox(this,
                                            "SpecsIntact was unable to delete the remote PDF folder:\n\n" +
                                            pjct.PdfFilesPath, "Error Deleting PDF Files", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    }
                                }
                            }

                            //we need to store the WordFilesPath while the job is still alive
                            if (bMyResult && !pjct.WordFilesPath.ToUpper().StartsWith(pjct.Path.ToUpper()) &&
                                Directory.Exists(pjct.WordFilesPath))
                            {
                                sQuestion = string.Format(
                                    "The Word folder for {0} {1} is {2}, which is not contained in the working directory for this {0}.  Do you wish to delete this folder?",
                                    strProjectT, pjct.Name.ToUpper(), pjct.WordFilesPath);
                                dltPj = dialogService.ShowMessageBox(this, sQuestion, "Confirm Word Folder Deletion",
                                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                                if (dltPj == MessageBoxResult.Yes)
                                {
                                    //delete that path first (not necessary for local paths, but necessary for remote paths)
                                    if (!pjct.WordFilesPath.DeleteDirectory(true))
                                    {
                                        dialogService.ShowMessageBox(this,
                                            "SpecsIntact was unable to delete the remote Word folder:\n\n" +
                                            pjct.WordFilesPath, "Error Deleting Word Files", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    }
                                }
                            }

                            //continue with delete
                            if (bMyResult)
                            {
                                //if last used project matches project that was deleted, the clear the setting - do this first
                                if (LastUsedJobOrMaster != null && LastUsedJobOrMaster.ToUpper() == pjct.Path.ToUpper())
                                {
                                    LastUsedJobOrMaster = string.Empty;
                                    startupRepository.SaveStartupSetting("Last-Used Project", string.Empty);
                                }

                                UIHelper.SetBusyState();

                                if (bIsJob)
                                {
                                    //delete the selected job
                                    Job j = (Job) pjct;
                                    bMyResult = jobRepository.DeleteJob(j);
                                }
                                else //delete selected master
                                {
                                    //delete the selected master
                                    Master m = (Master) pjct;
                                    bMyResult = masterRepository.DeleteMaster(m);
                                    // The master is also dropped from the repository's in-memory
                                    // list, but only after its delete succeeded.
                                    if (bMyResult)
                                    {
                                        //don't allow restoring from backup by keeping in memory active
                                        masterRepository.Remove(m);
                                    }
                                }

                                //remove from search results if project was in memory before delete
                                RemoveFromFoundProjects(pjct.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception marks the delete as failed. The user then sees this
                            // error and also the "unable to delete" message below.
                            ErrorLog.LogException(ex);
                            dialogService.ShowMessageBox(this, ex.Message, "Error Deleting Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            bMyResult = false;
                        }


                        var strResult = string.Format("{0} {1} {2}Deleted", strProjectT, pjct.Name.ToUpper(),
                            bMyResult ? string.Empty : "Not ");

                        if (!bMyResult)
                        {
                            sQuestion = string.Format(
                                "SpecsIntact was unable to delete the {0} {1}.  One or more files in the Job may be open or in use, or you may not have write access to this {2}.\n\nIf any files are in use, please close them and try again.",
                                strProjectT, pjct.Name.ToUpper(), strProjectT);
                            dialogService.ShowMessageBox(this, sQuestion, strResult, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                        else
                        {
                            // Success is confirmed only when ConfirmFileOps is on, while failure
                            // is always reported.
                            if (ApplicationSetting.ConfirmFileOps)
                            {
                                sQuestion = string.Format("{0} {1} successfully deleted", strProjectT,
                                    pjct.Name.ToUpper());
                                dialogService.ShowMessageBox(this, sQuestion, strResult, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                        }

                        //from TreeView delete and the project was deleted successfully
                        if (bMyResult && rightSideSelection == null)
                        {
                            //reload Project's Children
                            LoadTreeItem(pjct.Path, true);

                            //BX - existing selection
                            if (BackEnabled && sBackProjectPaths.Count() > 0)
                            {
                                // The top history entry is the deleted project's path. It is
                                // removed so Back cannot return to it.
                                sBackProjectPaths.Pop(); //removes the deleted project's Path item 
                            }

                            //revert to BackFolder path since it's there
                            if (sBackProjectPaths.Count() > 0)
                            {
                                // With history left, navigation goes back to the previous path.
                                // Otherwise the current tree item is reloaded.
                                GoBackFolder();
                            }
                            else
                            {
                                ReloadWindow(SelectedTreeItem, true);
                            }
                        }
                    }
                }
            }
        }


        #endregion


        #region Context Menu :: Select / Unselect All Sections

        /// <summary>
        /// Selects all sectiosn
        /// </summary>
        private void SelectAllSections()
        {
            //SelectAllSections() provides an event handler for right-clicks from the Tree.  but removing from Combo21Controls still required to allow
            //Shift key multiple select from actual list to work.  Also, clean up functions require multiple selections.
            //This section of code controls the tree view's right-click operation
            RaiseSelectSectionEvent("select");


            //the rest of the code selects the individual list items on the right
            if (IsProjectSelected)
            {
                if (rightSideSelectedSections == null)
                {
                    rightSideSelectedSections = new List<Section>();
                }
                rightSideSelectedSections.Clear(); //reset the list

                // ToArray forces the lazy Select to run so that every IsSelected flag is set.
                // Without it the projection never executes and nothing is selected.
                Sections.ToList().Select(y => y.IsSelected = true).ToArray();
                rightSideSelectedSections.AddRange(Sections);
            }
        }


        /// <summary>
        /// Unselects all sections
        /// </summary>
        private void UnselectAllSections()
        {
            RaiseSelectSectionEvent("unselect");

            if (IsProjectSelected)
            {
                if (rightSideSelectedSections != null)
                {
                    rightSideSelectedSections.Clear();
                    Sections.ToList().Select(y => y.IsSelected = false).ToArray();
                }
            }
        }

        #endregion

        #region NonContext
        
        /// <summary>
        /// Removes a project from the search results project filter
        /// </summary>
        /// <param name="ProjectToRemove"></param>
        /// <returns></returns>
        private bool RemoveFromFoundProjects(string ProjectToRemove)
        {
            bool bResult = false;
            if (hasFoundFilesFolder != null)
            {
                // Search results are trimmed only when the found-files folder names Jobs or
                // Masters.
                if (hasFoundFilesFolder.Contains("Jobs") || hasFoundFilesFolder.Contains("Masters"))
                {
                    foreach (Project pj in ProjectsFound)
                    {
                        if (pj.Name == ProjectToRemove)
                        {
                            // The break right after Remove is required: continuing the foreach
                            // over ProjectsFound after changing it throws
                            // InvalidOperationException. It also means only the first project with
                            // a matching name is removed.
                            ProjectsFound.Remove(pj);
                            bResult = true;
                            break;
                        }
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// We need a public method to allow those controls that do not bind to wrap too, e.g., menus 
        /// </summary>
        /// <param name="sStatus"></param>
        public void RaiseSelectSectionEvent(string sStatus)
        {
            // With no subscribers this does nothing.
            SelectSectionEvent?.Invoke(this, new StringEventArgs(sStatus));
        }

        #endregion

        #region Section Files and Search Results
        
        /// <summary>
        /// Deletes the specifier and comments files.  Must be contained in active project.
        /// </summary>
        private void DeleteSectionPropertiesFiles()
        {
            

            if (SelectedProject != null)
            {
                Project pj = SelectedProject;
                // Only Sections whose properties file exists in PropertiesFilesPath are offered
                // for deletion.
                List<Section> selSect = GetSelectedSections(false, true, SectionTypes.Comments); //comments can be done independent of specifiers similar to specifiers
            
                List<Section> secs = new List<Section>();
                string CommentsFilesLocation = pj.PropertiesFilesPath;


                foreach (Section sectionFile in selSect)
                {
                    if (System.IO.File.Exists(Path.Combine(CommentsFilesLocation, sectionFile.PropertiesFilename)))
                    {
                        secs.Add(sectionFile);
                    }
                }

                if (secs.Count == 0)
                {
                    dialogService.ShowMessageBox(this, "There are no Section comments to delete.",
                        "No Section Comments", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    return;
                }

                string sQuestion = "The following " + (secs.Count == 1 ? "Section" : "Sections") +
                                   " contain comments.  Are you sure you want to delete these Section comments?";
                string sTitle = "Confirm Section Comments to Delete";
                string sExplanatoryNote =
                    "Note:  Clicking on a Section to unhighlight it will leave the Section comments unchanged.";
                // ConfirmHits takes secs by ref and may shrink it when the user unhighlights
                // Sections. The count check and the success count both use the reduced list.
                if (ConfirmHits(sTitle, sQuestion, ref secs, sExplanatoryNote, false, ContextHelpID.ParagraphLibraryForWordWPF, true) ==
                    ConfirmSelections.Delete)
                {
                    if (secs.Count > 0)
                    {
                        try
                        {
                            //this is needed to exclude sections from delete
                            foreach (Section section in secs)
                            {
                                string fileName = Path.Combine(CommentsFilesLocation, section.PropertiesFilename);
                                // Existence is checked again because the file may have gone away
                                // between listing and confirmation.
                                if (System.IO.File.Exists(fileName))
                                {
                                    NativeMethods.DeleteFileOperation(fileName, false);
                                }
                            }

                            if (applicationSettings.ConfirmFileOps)
                            {
                                sQuestion = secs.Count == 1
                                    ? "SpecsIntact successfully deleted one Section comment file."
                                    : string.Format("SpecsIntact successfully deleted {0} Section comment files.",
                                        secs.Count);
                                dialogService.ShowMessageBox(this, sQuestion, "Section Comments Deleted",
                                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                            }
                        }
                        catch (Exception exc)
                        {
                            ErrorLog.LogException(exc);
                            dialogService.ShowMessageBox(this,
                                "We apologize, but SpecsIntact encountered an error deleting comment files.  If this issue continues, please contact SpecsIntact Tech Support.",
                                "Delete Section Comments",
                                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                }

            }
            else
            {
                dialogService.ShowMessageBox(this,
                    "You must select a Job or Master before deleting Section comments and specifiers.  Please select a Job or Master and try again.",
                    "Delete Comments and Specifiers",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Deletes the PDF, and the container Folder when location is Job
        /// </summary>
        private void DeletePDFSubFolders()
        {
            TreeItem tt = new TreeItem();
            string strConfirm = "Are you sure you want to delete ";
            bool bDeletingAll = false;

            // When the parent is the Job, the selected node is the PDF Files folder itself and all
            // of its subfolders are deleted. Otherwise a single subfolder is deleted and its
            // parent is reloaded afterwards.
            if (SelectedTreeItem.Parent != null && SelectedTreeItem.Parent.BaseType == "Job")
            {
                tt = SelectedTreeItem;
                strConfirm += "all PDF subfolders";
                bDeletingAll = true;
            }
            else
            {
                tt = SelectedTreeItem.Parent;
                strConfirm += "the PDF subfolder " +
                              SelectedTreeItem.ContextMenuName.Replace("File", "Folder");
            }


            bool bDeleted = true;
            strConfirm += " from " + SelectedTreeItem.ProjectType + " " + SelectedTreeItem.ProjectName + "?";
            if (dialogService.ShowMessageBox(this, strConfirm, "Delete PDF Subfolders", 
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question).ToString() == "Yes")
            {
                try
                {
                    if (SelectedTreeItem.Parent.BaseType == "Job")
                    {
                        // Only subfolders are removed. Files lying directly in the PDF folder
                        // stay.
                        string[] sFolders = Directory.GetDirectories(SelectedTreeItem.Path);
                        foreach (string folder in sFolders)
                        {
                            // Deletion continues after a failure. Any single failure marks the
                            // whole operation as not done.
                            if (!NativeMethods.DeleteFileOperation(folder, true))
                            {
                                bDeleted = false;
                            }
                        }
                    }
                    else
                    {
                        bDeleted = NativeMethods.DeleteFileOperation(SelectedTreeItem.Path, true);
                    }
                }
                catch (Exception ex)
                {
                    bDeleted = false;
                    ErrorLog.LogException(ex);
                }

                if (!bDeleted)
                {
                    strConfirm = string.Format("SpecsIntact could not delete {0}.\nPlease make sure that {1} are not open or in use.",
                        bDeletingAll ? "one or more PDF subfolders" : "the PDF subfolder",
                       bDeletingAll ? "the folders and the files in them" : "the folder and the files in it");
                    dialogService.ShowMessageBox(this, strConfirm, bDeletingAll ? "Could Not Delete PDF Subfolders" : "Could Not Delete PDF Subfolder", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }

                // The tree is refreshed and reloaded whether or not the delete succeeded.
                F5Refresh();
                ReloadWindow(tt,true);
            }
        }

        /// <summary>
        /// The search terms from a list <Path, SearchTerms, ObservableCollection<Sections>>
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string ProjectSearchTerms(string path)
        {
            string sResult = string.Empty;

            if (AllFound != null)
            {
                // The path must match exactly, including case. When nothing matches, or AllFound
                // is null, the result is string.Empty.
                Tuple<string, string, ObservableCollection<Section>> tupJob = AllFound.Where(x => x.Item1 == path)
                    .FirstOrDefault();
                if (tupJob != null)
                {
                    sResult = tupJob.Item2;
                }
            }

            return sResult;
        }

        /// <summary>
        /// Converts search results to an HTML file and allows use to save it to the default Search Results folder
        /// if wants (which automatically added the file in the form of Exports) - no UI to change export folder here
        /// - it's by design to only view search results within SpecsIntact
        /// </summary>
        private void ExportSearchResults()
        {
            string title = "Export Search Results";
            MessageBoxImage image = MessageBoxImage.Asterisk;
            MessageBoxButton button = MessageBoxButton.OK;
            string strMessage = string.Empty;

            //SelectedItem ALWAYS the right-side parent that kicked off the search in the first place, e.g., Job/Master/+1
            //we can use LevelOneAncestorORSelf as a shortcut in this context bcs search results can only be done in a composite on this projec type folder/children
            Lorvavex.Solveno.SIExplorer.Data.TreeItem searchTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;

            //start by trying to save in default search results folder
            string searchResultsFolder = searchTreeItem.Path + "\\Exports"; //Hardcoded folder
            // This is only the proposed name. The save dialog may return a different path.
            string outputFile = searchTreeItem.Path + "\\Exports\\SearchResults.htm"; //Hardcoded file
            bool bThisSucceeded = true;
            try
            {
                if (!Directory.Exists(searchResultsFolder))
                {
                    Directory.CreateDirectory(searchResultsFolder);
                }

                var siMethods = new SIExtendWrapper();


                string[] result = siMethods.SaveOrOpenFile(outputFile, true,
                    "Specify File Name for Search Results", "HTML Documents (.htm)|*.htm|", "", 0u);

                //result is two fields - file name and the extension
                if (result == null || result.Length == 0 || string.IsNullOrEmpty(result[0]))
                {
                    bThisSucceeded = false; // cancel was pressed, just exit
                }
                else
                {
                    outputFile = result[0];
                    // A name not ending in .htm, in any case, gets ".htm" appended. For example
                    // "results" becomes "results.htm", "results.html" becomes "results.html.htm",
                    // and "R.HTM" is kept as is.
                    if (!string.Equals(Path.GetExtension(outputFile), ".htm", StringComparison.CurrentCultureIgnoreCase)) { outputFile = outputFile + ".htm";}

                    if (File.Exists(outputFile)) //replace an existing file of the same name
                    {
                        try
                        {
                            // An existing file is deleted before export. If that delete fails, the
                            // export is skipped and the "not exported" message is shown.
                            File.Delete(outputFile);
                        }
                        catch (Exception exc)
                        {
                            ErrorLog.LogException(exc.Message);
                            bThisSucceeded = false;
                        }
                    }
                }

                //we have a valid save path
                if (bThisSucceeded)
                {
                    // Found Sections and the last search term are keyed by SelectedTreeItem.Path,
                    // which can differ from searchTreeItem.Path.
                    ObservableCollection<Section> found = GetFoundSections(SelectedTreeItem.Path); //<- search results
                    string lastSearchTerm = GetLastSearchTerm(SelectedTreeItem.Path);

                    if (new SearchReplaceRepository().ExportSearch(found, searchTreeItem, lastSearchTerm, outputFile))
                    {
                        // The children are reloaded so a new file under Exports appears under
                        // "Exported Files". FirstOrDefault may find no such node.
                        ReloadChildren(searchTreeItem); //any case we need to reload parent's children if we don't know the exported is decendent

                        TreeItem ti = searchTreeItem.Children.FirstOrDefault(x => x.Name == "Exported Files");
                        ReloadWindow(ti, true);

                        if (ti != null)
                        {
                            SelectedTreeItem = ti;
                            SelectedTreeItem.IsNodeSelected = true;
                        }

                        // The message is shown when ConfirmFileOps is on or when the file was
                        // saved outside the default Exports folder. The folder comparison ignores
                        // case.
                        if (ApplicationSetting.ConfirmFileOps || !string.Equals(searchResultsFolder, Path.GetDirectoryName(outputFile), StringComparison.CurrentCultureIgnoreCase))
                        {
                            strMessage = "SpecsIntact exported the search results as file " + outputFile;
                            if (!string.Equals(searchResultsFolder, Path.GetDirectoryName(outputFile), StringComparison.CurrentCultureIgnoreCase))
                            {
                                strMessage = strMessage +
                                             string.Format("\n\nBecause you specified a custom folder location, these search results will not appear in the {0} {1} Exported Files folder.",
                                                 searchTreeItem.BaseType, searchTreeItem.Name);
                            }
                        }
                    }
                    else
                    {
                        strMessage = "We apologize, but SpecsIntact encountered an error while trying to save the search results as file: " + outputFile;
                        image = MessageBoxImage.Error;
                    }
                }
                else
                {
                    strMessage = "Search results not exported.";
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
                strMessage = "We apologize, but SpecsIntact encountered an error while trying to save the search results as file: " + outputFile;
                image = MessageBoxImage.Error;
            }

            // Nothing is shown only after a successful export into the default folder with
            // ConfirmFileOps off.
            if (strMessage != string.Empty)
            {
                MsgBox(strMessage, title, button,image);
            }
        }
        #endregion
    }
}
