/*
 * Runs the main window view model's startup checks, making sure at least one active working
 * directory and at least one connected master exist before work starts. When either is missing, it
 * asks the user through task dialogs and shuts the application down if the user declines or still
 * has none. CheckWorkingDirectory also upper-cases stored working-directory paths and removes
 * duplicates that share a path, and CheckForMasters can fall back to DownloadUFGSSynch or call
 * itself again after the connect window. CopyFilesToFolders seeds per-user folders from folders
 * under applicationPath. The rest deletes selected sections or files, reloads the tree and reports
 * counts through the shared dialogService.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Application = System.Windows.Application;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region Main Window

        /// <summary>
        /// Determine if the project has one or more working directories.
        /// </summary>
        /// <returns>
        /// True if SpecsIntact maintains one or
        /// more active working directories.
        /// </returns>
        private bool CheckWorkingDirectory()
        {
            // Starts true and is cleared only when the user chooses to exit or still has no active
            // directory. The dialog lambda below captures this local, so the returned value shows
            // what the callback set only if dialogService runs it before this method returns.
            bool bRet = true; //flag to see if the current folder is still here..

            // One snapshot serves both the active-directory test and the duplicate cleanup further
            // down.
            List<WorkingDirectory> allWorkingDirectories = this.GetAllWDs();

            WorkingDirectory firstDirectory = null;
            // FirstOrDefault picks the first entry flagged IsActive. On an empty list or one with
            // no active entry, firstDirectory stays null and the setup prompts run.
            if (allWorkingDirectories.Any() && allWorkingDirectories.Count > 0)
            {
                //get the first active only
                firstDirectory = allWorkingDirectories.FirstOrDefault(y => y.IsActive);
            }

            // An inactive-only list counts the same as an empty one here, so connected but
            // inactive directories still trigger setup.
            if (firstDirectory == null)
            {
                // The Personal folder path is lowered before the substring test, so the match
                // ignores case. When it does not match, the user gets three choices, including a
                // default directory in Documents. When it matches, the working-directory window
                // opens directly with no choice offered.
                if (!Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToLower().Contains("onedrive"))
                {
                    //there is no default WD selected.. ask the user to configure one.
                    var options = new TaskDialogInterop.TaskDialogOptions
                    {
                        MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Warning,
                        CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.OKCancel,
                        RadioButtons = new[]
                        {
                         "Have SpecsIntact create a default Working Directory         \n automatically in your Documents folder",
                         "Connect Working Directories manually",
                         "Exit SpecsIntact"
                        },
                        DefaultButtonIndex = 0,
                        Title = "Working Directory Required",
                        MainInstruction = "You have not set up any Working Directories, which you must do before using SpecsIntact.  Please set up a working directory now."
                    };

                    // OK with radio 0 creates a default directory, OK with 1 opens the window and
                    // exits if nothing is active afterwards, and OK with 2 exits. Cancel exits.
                    // Any other result leaves bRet true and skips every branch.
                    dialogService.ShowTaskDialog(this, options, tdResult =>
                    {
                        if (tdResult.Result == TaskDialogInterop.TaskDialogSimpleResult.Ok)
                        {
                            switch (tdResult.RadioButtonResult)
                            {
                                case 0:
                                    //create the default working directory
                                    workingDirectoryRepository.CreateNewDefaultWorkingDirectory();
                                    break;
                                case 1:
                                    LoadWorkingDirectoryWindow();
                                    // The repository is queried again instead of reusing
                                    // allWorkingDirectories, because the user may have connected
                                    // directories in the window that just closed.
                                    if (workingDirectoryRepository.GetActive().Count == 0)
                                    {
                                        bRet = false;
                                        // AppExit(true) shows the missing-working-directory error
                                        // first and then calls Shutdown.
                                        AppExit(true);
                                    }
                                    break;
                                case 2:
                                    bRet = false;
                                    AppExit(true);
                                    break;
                            }
                        }

                        if (tdResult.Result == TaskDialogInterop.TaskDialogSimpleResult.Cancel)
                        {
                            bRet = false;
                            AppExit(true);
                        }
                    });
                }
                else
                {
                    // This is the same active-directory recheck as the dialog path, reached
                    // without asking the user first.
                    LoadWorkingDirectoryWindow();
                    if (workingDirectoryRepository.GetActive().Count == 0)
                    {
                        bRet = false;
                        AppExit(true);
                    }
                }
            }

            //ensure that all paths in the wd table are in uppercase 
            foreach (WorkingDirectory wd in allWorkingDirectories)
            {
                // Upper-casing before grouping makes paths that differ only in case count as
                // duplicates; for example "c:\wd" and "C:\WD" both become "C:\WD". This changes
                // the objects in the list, not the repository directly.
                wd.Path = wd.Path.ToUpper();
            }


            //Select Working Directories that have matching paths. This means that the working directories appear twice
            IEnumerable<string> alldupWDs = from p in allWorkingDirectories
                                            group p.Path by p.Path into g
                                            where g.Count() > 1
                                            select g.Key;
            //the above code finds any WD's that are in the database twice....

            //Keep the first one by name, delete the rest
            List<WorkingDirectory> toDeleteWDs = new List<WorkingDirectory>();
            // The duplicate query is deferred, so it runs here against the upper-cased paths. Each
            // key is a path held by more than one entry.
            foreach (string wdPath in alldupWDs)
            {
                List<WorkingDirectory> samePathWDs = (from p in allWorkingDirectories
                                                 where p.Path == wdPath
                                                 select p).ToList();
                // Sorting by Name decides which entry survives. Entries named "B", "A" and "C" at
                // the same path keep "A" and mark "B" and "C" for removal.
                List<WorkingDirectory> dup_List = samePathWDs.OrderBy(p => p.Name).ToList();
                toDeleteWDs.AddRange(dup_List.Skip(1));
            }

            if (toDeleteWDs != null)
            {
                if (toDeleteWDs.Count > 0)
                {
                    foreach (WorkingDirectory wd1 in toDeleteWDs)
                    {
                        // Removal goes through the repository only; allWorkingDirectories still
                        // holds the removed entries.
                        workingDirectoryRepository.Remove(wd1);
                    }
                }
            }

            // A true result means no exit path was taken, even if no directory was created, for
            // example after an unrecognised dialog result.
            return bRet;
        }


        /// <summary>
        /// Display the user dialogs requesting input about connected masters.
        /// </summary>
        /// <param name="iCount">
        /// the number of times this has been called in the current instance of SpecsIntact.
        /// </param>
        /// <param name="connectedMasters">
        /// The list of currently connected masters.
        /// </param>
        /// <returns>
        /// The list of currently connected masters.
        /// </returns>
        private List<Master> CheckForMasters(int iCount = 0, List<Master> connectedMasters = null)
        {
            //Get all masters based on the users preference for having the showing in the same order.
            List<Master> originalList = masterRepository.GetAllOffLine();
            // With no list passed in, as on the first call or the recursive call, every master is
            // read from the repository. originalList was read before any default change, for the
            // comparison below.
            List<Master> listOfMasters = (connectedMasters == null) ? masterRepository.GetAll() : connectedMasters;
            // When some master is already flagged default, this empty-named placeholder is never
            // replaced, so an empty name goes to CheckForMissingMasters in that case.
            Master defaultMaster = new Master { Name = string.Empty };

            //set a default master if none is marked as default
            if (!listOfMasters.Any(y => y.IsDefaultMaster))
            {
                // No master is flagged default, so the first one in the list is promoted, both on
                // the object and in the repository.
                defaultMaster = listOfMasters.FirstOrDefault();

                if (defaultMaster != null)
                {
                    defaultMaster.IsDefaultMaster = true;
                    //updated this here to make sure it is really resetting it..
                    masterRepository.SetDefault(defaultMaster.Name);
                }
                else
                {
                    // An empty list leaves no master to promote, so an empty-named master keeps
                    // defaultMaster.Name non-null for the call below.
                    defaultMaster = new Master();
                    defaultMaster.Name = string.Empty;
                }
            }

            // The offline list is read a second time after SetDefault, so CheckForMissingMasters
            // gets the before and after snapshots.
            List<Master> newOriginalList = masterRepository.GetAllOffLine();
            CheckForMissingMasters(originalList, newOriginalList, defaultMaster.Name);

            //No Masters have been connected yet, prompt the user for a required action
            //(if a master is already connected in another instance of SpecsIntact, we don't need
            //to prompt the user for masters-related actions)
            if (listOfMasters == null || listOfMasters.Count < 1)
            {
                // Both startup check settings are set to zero whenever no master is connected,
                // before the user picks how to get one.
                ApplicationSetting.CheckNewUFGS = 0; // indicate that a ufgs download is not required since we have no masters from another instance.
                ApplicationSetting.CheckNewSoftware = 0;
                var options = new TaskDialogInterop.TaskDialogOptions
                {
                    MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                    CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.OKCancel,
                    RadioButtons = new[]
                    {
                        "Have SpecsIntact obtain the Unified Facilities Guide Specifications (UFGS) Master (internet connection required).",
                        "Restore a SpecsIntact Master that is already on this computer in SpecsIntact backup format (e.g. UFGS_M.zip)",
                        "Connect a SpecsIntact Master that is already accessible to this computer on a local or mapped network drive"
                    },
                    DefaultButtonIndex = 0,
                    Title = "Connected Master Required",
                    MainInstruction =
                        "You have no connected Masters, but at least one is required.  You must complete one of the following in order to use SpecsIntact"
                };

                // Each branch replaces listOfMasters, and the null-or-empty check after the dialog
                // then decides whether the application must stop.
                dialogService.ShowTaskDialog(this, options, tdResult =>
                {
                    if (tdResult.Result == TaskDialogInterop.TaskDialogSimpleResult.Ok)
                    {
                        switch (tdResult.RadioButtonResult)
                        {
                            case 0:
                                //Download Masters
                                listOfMasters = DownloadUFGSSynch();
                                // DownloadUFGSSynch returns null unless the download succeeds, and
                                // the later check treats null the same as an empty list.
                                break;
                            case 1:
                                LoadBackupRestoreWindow(true, false, true);
                                // The list is read again after the restore window, so anything it
                                // restored is picked up, and its first entry becomes the default.
                                listOfMasters = masterRepository.GetAll();

                                if (listOfMasters.Count() > 0)
                                {
                                    //get the first master from the results
                                    string defMasterName = listOfMasters.First().Name;
                                    //updated this here to make sure it is really resetting it..
                                    masterRepository.SetDefault(defMasterName);
                                }
                                break;
                            case 2:
                                // iCount limits how often the connect window opens through
                                // recursion. The calls with iCount 0, 1 and 2 open it, and at 3
                                // this case does nothing, so listOfMasters keeps its earlier
                                // value.
                                if (iCount < 3) //set this to not loop forever.. checking for masters
                                {
                                    LoadConnectMastersWindow();
                                    listOfMasters = masterRepository.GetAll();
                                    if (listOfMasters.Count() > 0)
                                    {
                                        //get the first master from the results
                                        string defMasterName = listOfMasters.First().Name;
                                        //updated this here to make sure it is really resetting it..
                                        masterRepository.SetDefault(defMasterName);
                                    }
                                    //masters are connected now, check them again
                                    if (listOfMasters.Count() > 0)
                                    {
                                        // The recursive call passes no list, so it rereads the
                                        // repository and repeats the default and missing-master
                                        // checks. Its return value is discarded, and this call
                                        // keeps the list it just read.
                                        CheckForMasters(iCount + 1);
                                    }
                                }
                                break;
                        }
                    }
                });
            }

            //one last time..  masters may be set now or exit SI..  
            if (listOfMasters == null || listOfMasters.Count < 1)
            {
                var options = new TaskDialogInterop.TaskDialogOptions
                {
                    MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Error,
                    Title = "SpecsIntact Master Required",
                    MainInstruction = "SpecsIntact cannot continue without a connected Master.          "
                };

                // Shutdown runs only from the dialog callback. The direct Close call below closes
                // the main window even if that dialog is left open behind another window.
                dialogService.ShowTaskDialog(this, options, tdResult2 => Application.Current.Shutdown());

                //this may not be needed because of the dialog above.. but going to make sure the main window 
                //closes,,, which it may not do/did not if the dialog above is simply moved out of the way by another window.
                Application.Current.MainWindow.Close();
            }

            // The return can be null or empty after the shutdown path, so callers must not assume
            // a usable master.
            return listOfMasters;
        }

        /// <summary>
        /// Download Master.ufgs (The current UFGS) with a synchronous call
        /// </summary>
        /// <returns>List of Masters</returns>
        private List<Master> DownloadUFGSSynch()
        {
            List<Master> masters = null;
            // The download location comes from startupRepository and is created if missing, so the
            // download has a folder to write into.
            string savePath = startupRepository.GetDefaultDownloadLocation();
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            // Only ConnectionError leads to the mirror offer. Any other non-success status skips
            // straight to returning null.
            UFGSDownloadStatus ufgsDownload = GetUFGSURLAndDownloadSynchronously(savePath);
            //the download server is sometimes unavailable..  so try again. 
            if (ufgsDownload == UFGSDownloadStatus.ConnectionError)
            {
                // The retry happens only if OfferMirrorUFGSDownload(false) returns true. If it
                // returns false, the first ConnectionError stands and no message is shown here.
                if (OfferMirrorUFGSDownload(false))
                {
                    ufgsDownload = GetUFGSURLAndDownloadSynchronously(savePath);
                    if (ufgsDownload == UFGSDownloadStatus.ConnectionError)
                    {
                        // This message appears only when the retry also fails to connect.
                        dialogService.ShowMessageBox(this, "SpecsIntact encountered a problem while obtaining the UFGS Master", "Unable to Download UFGS", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            // Installing and reading masters happens only after a successful download; on every
            // other status masters stays null.
            if (ufgsDownload == UFGSDownloadStatus.Success)
            {
                //install the new masters
                UFGSInstall(true);
                //After downloading the UFGS Masters all masters will be connected
                masters = masterRepository.GetAll();
                // The first master from the repository becomes the default, matching the restore
                // and connect choices in CheckForMasters.
                if (masters.Count() > 0)
                {
                    //get the first master from the results
                    string defMasterName = masters.First().Name;
                    //updated this here to make sure it is really resetting it..
                    masterRepository.SetDefault(defMasterName);
                }
            }
            // Null on any non-successful download, which CheckForMasters treats as having no
            // masters.
            return masters;
        }

        /// <summary>
        /// Exit SpecsIntact while displaying a dialog about missing working directories.
        /// </summary>
        /// <param name="showWdError">
        /// Flag to enable or disable the dialog on exiting application.
        /// </param>
        private void AppExit(bool showWdError = false)
        {
            // With the flag false, Shutdown runs with no dialog at all.
            if (showWdError)
            {
                var options = new TaskDialogInterop.TaskDialogOptions
                {
                    MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Error,
                    Title = "SpecsIntact Working Directory Required",
                    MainInstruction = "SpecsIntact cannot continue without a Working Directory.          "
                };

                // The error dialog is shown with no callback, before Shutdown is called.
                dialogService.ShowTaskDialog(this, options);
            }

            // This shuts down the whole application, not just the main window.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Display a dialog of the lost Working Directories.
        /// </summary>
        /// <param name="wdLostList">
        /// List of working directories previously assigned in the database.
        /// </param>
        /// <param name="wdAllList">
        /// List of unassigned working directories in the database.
        /// </param>
        private void DisplayLostWorkingDirectoriesMessage(ref List<WorkingDirectory> wdLostList, ref List<WorkingDirectory> wdAllList)
        {
            // Nothing is shown for a null or empty list. The repository builds the message text
            // and receives both lists by reference, so it may replace either one.
            if (wdLostList != null && wdLostList.Count > 0)
            {
                string sLostWdMsg = workingDirectoryRepository.GetUnavailableDirectoriesMsg(ref wdLostList, ref wdAllList);
                dialogService.ShowMessageBox(this, sLostWdMsg, "Missing Working Directories", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Display a dialog of newly connected Working Directories.
        /// </summary>
        /// <param name="wdFoundList">
        /// List of newly connected Working Directories.
        /// </param>
        private void DisplayFoundWorkingDirectoriesMessage(ref List<WorkingDirectory> wdFoundList)
        {
            // Nothing is shown for a null or empty list. The message text is built by the
            // repository, which receives the list by reference.
            if (wdFoundList != null && wdFoundList.Count > 0)
            {
                string sFoundWdMsg = workingDirectoryRepository.GetNowAvailableDirectoriesMsg(ref wdFoundList);
                dialogService.ShowMessageBox(this, sFoundWdMsg, "Working Directories Available", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Opens the column selection dialog. When a tree item is selected, its BaseType and the
        /// item itself are passed along so the dialog knows whether a job or a master is in view.
        /// </summary>
        private void ColumnHeaders()
        {
            UIHelper.SetBusyState();

            WindowParameterPasser passer = new WindowParameterPasser();
            SelectColumnViewModel tcv = new SelectColumnViewModel();

            var treeItem = SelectedTreeItem;
            // With no tree item selected, the passer keeps its defaults and the dialog still
            // opens.
            if (SelectedTreeItem != null)
            {
                passer.JoborMaster = treeItem.BaseType;
                passer.SelectedTreeItem = SelectedTreeItem;
            }

            tcv.ParentWindowInfo = passer;
            dialogService.ShowDialog(this, tcv);
        }
        #endregion

        #region Application Startup

        /// <summary>
        /// Copy files from the Application Data folder to a user's special folders.  This function is used in
        /// conjunction with new application feature(s).
        /// </summary>
        /// <param name="appDataFolderType">
        /// The type of special folder into which we will copy application files.
        /// </param>
        /// <param name="isNewSoftware">
        /// The operation will be terminated early if True, and there are no new software files.  If False, copy all application files in the given folder type.
        /// </param>
        private void CopyFilesToFolders(StartupFolderType appDataFolderType, bool isNewSoftware)
        {
            // Both exists flags start true, so a folder type with no case below leaves sourcePath
            // empty and the empty-path check skips copying.
            RegistryFunctions registryFunctions = new RegistryFunctions();
            string sourcePath = string.Empty;
            string savePath = string.Empty;
            List<string> excludedFiles = new List<string>();
            bool sourcePathExists = true;
            bool savePathExists = true;

            try
            {
                // Each case sets a source folder under applicationPath and a per-user destination,
                // and records whether each exists.
                switch (appDataFolderType)
                {
                    case StartupFolderType.PDF:
                        //Where we're pulling the files from...
                        sourcePath = Path.Combine(applicationPath, @"PDF");
                        sourcePathExists = Directory.Exists(sourcePath);
                        //Where we're saving them to...
                        savePath = startupRepository.GetAppDataPath("PDF Work Path");
                        savePathExists = Directory.Exists(savePath);

                        break;
                    case StartupFolderType.IniFile:
                        sourcePath = Path.Combine(applicationPath, @"IniFiles");
                        sourcePathExists = Directory.Exists(sourcePath);
                        savePath = startupRepository.GetAppDataPath("Ini Files Path");
                        savePathExists = Directory.Exists(savePath);
                        break;
                    case StartupFolderType.UMRL:
                        sourcePath = Path.Combine(applicationPath, @"UMRL");
                        sourcePathExists = Directory.Exists(sourcePath);
                        savePath = startupRepository.GetAppDataPath("UMRL Path").ToLower().Replace(@"umrl.ref", string.Empty);
                        savePathExists = Directory.Exists(savePath);
                        if (isNewSoftware)
                        {
                            // When FileDateComparison of the shipped umrl.ref against the saved
                            // copy returns a positive value, the new-software refresh is
                            // cancelled. A missing destination folder is still filled by the check
                            // below.
                            if (Extensions.FileDateComparison(Path.Combine(sourcePath, "umrl.ref"), Path.Combine(savePath, "umrl.ref")) > 0)
                            {
                                isNewSoftware = false;
                            }
                        }
                        break;
                    case StartupFolderType.Supp:
                        sourcePath = Path.Combine(applicationPath, @"Templates");
                        sourcePathExists = Directory.Exists(sourcePath);

                        // Supp.tpl is never copied, and the exclusion test below ignores case.
                        excludedFiles.Add("Supp.tpl");

                        //Check if templates folder in options is empty and if not us that.
                        if (string.IsNullOrEmpty(ApplicationSetting.TemplatesFolderPath))
                        {
                            // With no templates folder set in the options, the destination is
                            // Template\wSection under the default working directory's path.
                            savePath = Path.Combine(workingDirectoryRepository.GetDefault().Path, @"Template\wSection");
                        }
                        else
                        {
                            savePath = Path.Combine(ApplicationSetting.TemplatesFolderPath, "wSection");
                        }

                        savePathExists = Directory.Exists(savePath);
                        break;
                } //End switch

                // Files are copied only when the destination is missing or new software asks for a
                // refresh; an existing destination is otherwise left alone.
                if (!savePathExists || isNewSoftware)
                {
                    if (sourcePathExists && !string.IsNullOrEmpty(sourcePath) && !string.IsNullOrEmpty(savePath))
                    {
                        if (!savePathExists)
                        {
                            Directory.CreateDirectory(savePath);
                        }
                        
                        // Directory.GetFiles with no search option lists only top-level files, so
                        // subfolders of the source are not copied. Existing files are overwritten.
                        foreach (string fileName in Directory.GetFiles(sourcePath))
                        {
                            if (!excludedFiles.Any(s => s.Equals(Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase)))
                            {
                                // The target path swaps the source folder text in the full file
                                // name for savePath. For example, applicationPath\PDF\a.pdf
                                // becomes savePath\a.pdf.
                                File.Copy(fileName, fileName.Replace(sourcePath, savePath), true);
                            }
                        }
                    }
                }
            }
            catch (Exception logError)
            {
                // Any exception is logged and swallowed, so one failed copy stops the remaining
                // files for this folder type without failing startup.
                ErrorLog.LogException(logError);
            }
        }

        #endregion

        #region Modify Sections

        private void DeleteSection()
        {
            // Does nothing when no section is selected. Project sections are deleted through
            // sectionRepository here, and every other type goes to DeleteSelectedFiles.
            if (this.SelectedSection != null)
            {
                string caption = @"Are you sure you want to delete the Sections listed below?";
                string title = "Confirm Selections to Delete";
                bool bAllDeleted = true;

                if (this.SelectedSection.Type == SectionTypes.ProjectSection)
                {
                    TreeItem seeecteditem = this.SelectedTreeItem;
                    List<Section> sections = GetSelectedSections(true, true, SectionTypes.ProjectSection);

                    string note = @"Note:  Clicking on a Section to unhighlight it will leave the Section in your project unchanged.";
                    // The permanent-deletion warning is added only when the current tree item is
                    // Result Files.
                    if (this.SelectedTreeItem.BaseType == "Result Files")
                    {
                        note += "\n\nWARNING: Deleting files from the Result Files folder will delete them permanently from your project.\n";
                    }

                    // ConfirmHits takes the list by reference and may shrink it when the user
                    // unhighlights entries, so the count is checked again inside.
                    if (sections != null && sections.Count > 0 &&
                        ConfirmHits(title, caption, ref sections, note, false, ContextHelpID.SelectDeleteProjSection) == ConfirmSelections.OK)
                    {
                        if (sections.Count > 0)
                        {
                            UIHelper.SetBusyState();

                            // The found-sections snapshot is taken before deletion so it can be
                            // pruned and stored back for Result Files afterwards.
                            ObservableCollection<Section> FoundSections = new ObservableCollection<Section>(this.GetFoundSections(this.SelectedProject.Path));

                            // If the project's section list was never loaded, it is filled from
                            // the view's Sections so deleted names can be removed from it.
                            if (this.SelectedProject.Sections == null)
                            {
                                this.SelectedProject.Sections = this.Sections.ToList();
                            }

                            // The search term is captured before deletion and reused when the
                            // found entry is replaced below.
                            string searchTerm = ProjectSearchTerms(SelectedProject.Path);

                            Tuple<List<string>, List<string>> lst = new Tuple<List<string>, List<string>>(null, null);
                            // As used below, Item1 holds the names that were deleted and Item2 the
                            // names that could not be deleted.
                            lst = sectionRepository.DeleteSections(this.SelectedProject, sections);

                            if (lst.Item2.Count > 0)
                            {
                                bAllDeleted = false;
                            }

                            foreach (string secName in lst.Item1)
                            {
                                Section removesection = this.SelectedProject.Sections.SingleOrDefault(x => x.Name == secName);
                                if (removesection != null)
                                    this.SelectedProject.Sections.Remove(removesection);
                                
                                // The found snapshot is pruned only while it holds more than one
                                // entry.
                                if (FoundSections != null && FoundSections.Count > 1)
                                    FoundSections.Remove(FoundSections.Where(i => i.Name == secName).SingleOrDefault());
                            }

                            // For Result Files, the project's stored found entry is replaced with
                            // the pruned snapshot under the earlier search term.
                            if (this.SelectedTreeItem.BaseType == "Result Files")
                            {
                                RemoveFromAllFound(this.SelectedProject.Path);
                                var foundItem = new Tuple<string, string, ObservableCollection<Section>>(SelectedProject.Path, searchTerm, FoundSections);
                                AddToAllFound(foundItem);
                            }

                            // When the selected tree item is a Master, it is passed back to
                            // masterRepository.AddNew before the reload.
                            if (seeecteditem.BaseType == "Master")
                            {
                                masterRepository.AddNew(seeecteditem.ToMaster());
                            }
                            ReloadWindow(seeecteditem, true);

                            // A summary appears when ConfirmFileOps is on, and always when a
                            // deletion failed.
                            if (ApplicationSetting.ConfirmFileOps || !bAllDeleted)
                            {
                                // For example, 5 selected with 2 failures gives "Deleted 3
                                // Sections." under the title "Sections Not Deleted", followed by
                                // the two failed names.
                                int iSectionsDeleted = sections.Count - lst.Item2.Count;
                                caption = $@"Deleted {iSectionsDeleted} Section{(iSectionsDeleted == 1 ? string.Empty : "s")}.";
                                string sInform = string.Format("Section{0} Deleted", iSectionsDeleted == 1 ? string.Empty : "s");
                                MessageBoxImage icon = MessageBoxImage.Information;

                                if (lst.Item2.Count > 0)
                                {
                                    icon = MessageBoxImage.Error;
                                    sInform = string.Format("Section{0} Not Deleted", lst.Item2.Count == 1 ? string.Empty : "s");
                                    string sdisplayMessage = string.Empty;
                                    sdisplayMessage = string.Format("\n\nSpecsIntact was unable to delete the following Section{0}:", lst.Item2.Count == 1 ? string.Empty : "s");
                                    foreach (string sec in lst.Item2)
                                    {
                                        sdisplayMessage += '\n' + sec;
                                    }
                                    caption += sdisplayMessage;
                                }
                                dialogService.ShowMessageBox(this, caption, sInform, MessageBoxButton.OK, icon);
                            }

                        }
                    }
                }
                else
                {
                    DeleteSelectedFiles();
                }
            }
        }

        #endregion

        #region Delete Selected Files

        /// <summary>
        /// Returns how many files DeleteFile reported as deleted, and 0 when no project or tree
        /// item is selected or the user cancels.
        /// </summary>
        private int DeleteSelectedFiles()
        {
            int iDeleteCount = 0;

            if (this.SelectedProject != null && this.SelectedTreeItem != null)
            {
                TreeItem seeecteditem = this.SelectedTreeItem;
                List<Section> sections = null;
                try
                {
                    UIHelper.SetBusyState();
                    if (this.SelectedTreeItem.ItemLevel == 1 || this.SelectedTreeItem.BaseType == "Result Files")
                    {
                        sections = GetSelectedSections(true, true, SectionTypes.ProjectSection);
                    }
                    else
                    {
                        sections = GetSelectedSections(true, true, SectionTypes.ProjectSection);
                    }

                    if (sections != null && sections.Count > 0)
                    {
                        string caption = @"Are you sure you want to delete the files below?";
                        string title = "Confirm Selections to Delete";
                        string note = @"Note:  Clicking on a file to unhighlight it will leave it in your project unchanged.";

                        // Deletion goes ahead only on OK and only if the confirmed list is still
                        // non-empty after the user unhighlights entries.
                        if (ConfirmHits(title, caption, ref sections, note, false, ContextHelpID.SelectDeleteResultFile) == ConfirmSelections.OK && sections.Count > 0)
                        {
                            string secpath = string.Empty;
                            // The folder to delete from depends on the tree item's BaseType. A
                            // BaseType not listed here leaves secpath empty, and that empty path
                            // is still passed to DeleteFile.
                            switch (this.SelectedTreeItem.BaseType)
                            {
                                case "Processed Files":
                                    secpath = this.SelectedProject.ProcessedFilesPath;
                                    break;
                                case "PDF Files":
                                    secpath = GetPDFFilesPath(this.SelectedProject);
                                    // A level-3 item under PDF Files adds its own name as a
                                    // subfolder of the project's PDF path.
                                    if (this.SelectedTreeItem.ItemLevel == 3)
                                    {
                                        secpath = Path.Combine(secpath, this.SelectedTreeItem.Name);
                                    }
                                    break;
                                case "Word Files":
                                    secpath = GetWordFilesPath(this.SelectedProject);
                                    break;
                                case "Exported Files":
                                    secpath = this.SelectedProject.ExportsFilesPath;
                                    break;
                                case "Job":
                                case "Master":
                                    // For Job and Master, SectionsPath is used only when some
                                    // selected entry is not a project section; otherwise secpath
                                    // stays empty.
                                    if (sections.Any(y => y.Type != SectionTypes.ProjectSection))
                                    {
                                        secpath = this.SelectedProject.SectionsPath;
                                    }
                                    break;
                            }

                            foreach (Section selectedsection in sections)
                            {
                                // Only files that DeleteFile reports as deleted are counted, so a
                                // partial failure shows up as a count lower than the number
                                // selected.
                                if (sectionRepository.DeleteFile(secpath, selectedsection.Name))
                                    iDeleteCount++;
                            }
                        }
                        else
                        {
                            // A cancelled or emptied confirmation sets sections to null, so the
                            // no-files message below then depends only on ConfirmFileOps.
                            sections = null;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception stops the loop, but the count so far is kept and the reporting
                    // below still runs.
                    dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error attempting to delete a file. Please contact SpecsIntact support if this problem recurs.", "Error Deleting File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                if (iDeleteCount > 0)
                {
                    // Reports when ConfirmFileOps is on, or when fewer files were deleted than
                    // were confirmed.
                    if (ApplicationSetting.ConfirmFileOps || (sections != null && sections.Count != iDeleteCount))
                    {
                        // The file type is the BaseType up to its first space, through Left; "PDF
                        // Files" gives "PDF", and a BaseType with no space such as "Job" gives "SI
                        // Document".
                        string fileType = this.SelectedTreeItem.BaseType.Contains(" ") ? this.SelectedTreeItem.BaseType.Left(this.SelectedTreeItem.BaseType.IndexOf(' ')) : "SI Document";
                        string msg = string.Format("SpecsIntact deleted {0} {1} file{2} from {3} {4}", iDeleteCount, fileType, iDeleteCount == 1 ? string.Empty : "s", this.SelectedProject.ProjectTypeNoSpace, this.SelectedProject.Name);
                        dialogService.ShowMessageBox(this, msg, iDeleteCount == 1 ? "File Deleted" : "Files Deleted", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    // The window reloads from the saved tree item only when at least one file was
                    // deleted.
                    ReloadWindow(seeecteditem, true);
                }
                else
                {
                    // With nothing deleted, the message appears when ConfirmFileOps is on or more
                    // than one file was confirmed.
                    if (ApplicationSetting.ConfirmFileOps || (sections != null && sections.Count > 1))
                    {
                        dialogService.ShowMessageBox(this, "No files deleted", "No Files Deleted", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            
            return iDeleteCount;
        }
        #endregion

        #region Publish

        /// <summary>
        /// Returns the Path that contains Pdf Documents.
        /// </summary>
        private string GetPDFFilesPath(Project proj)
        {
            // The PDF path is looked up through ProjectRepository only when the project has none,
            // and the result is stored on the project so later calls reuse it. Exceptions are
            // swallowed, leaving the path null or empty.
            if (string.IsNullOrEmpty(proj.PdfFilesPath))
            {
                try
                {
                    ProjectRepository projectrepo = new ProjectRepository();
                    proj.PdfFilesPath = projectrepo.GetPublishFolder(proj, "pdf");
                }
                catch (Exception)
                {
                }
            }
            // Callers such as DeleteSelectedFiles may receive a null or empty path when the lookup
            // failed.
            return proj.PdfFilesPath;
        }
        #endregion
    }
}
