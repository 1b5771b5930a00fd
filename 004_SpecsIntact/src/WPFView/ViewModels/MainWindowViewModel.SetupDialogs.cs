/*
 * Runs the main window's dialog-driven workflows: most public methods show a modal dialog through
 * dialogService, act only when its WindowCloseResult is true, and then rebuild or reselect part of
 * the jobs/masters tree. That tree lives in ListofJobsAndMasters under two level-zero roots named
 * "Jobs" and "Masters". LoadTreeItems rebuilds both roots, LoadMasterTreeItems replaces only the
 * Masters root, and LoadTreeItem removes and reinserts one project under a root while setting
 * SelectedProject and SelectedTreeItem. iDoBackForwardProcessing is switched to DoIt around some
 * selection changes and back to DontDoIt afterwards. The startup helpers cover the EULA, first-run
 * working directory and master download, desktop shortcuts, user counting and PDF printer setup,
 * and several of them log exceptions with ErrorLog and show a message box instead of letting them
 * propagate.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Windows;
using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// p picks the mode. "Job" and "Master" create a new project and "Properties" edits the
        /// selected one. Every mode hands its data to ProjectNewViewModel through one
        /// WindowParameterPasser. After OK, the Job and Master branch selects the new path and
        /// opens the Add Section dialog. Any other value instead copies paths from cached Job or
        /// Master objects onto the tree item that was selected on entry, then reloads that project.
        /// </summary>
        public void LoadProjectNewWindow(string p)
        {
            UIHelper.SetBusyState();

            // The original selection is kept here because the Properties branch replaces
            // SelectedTreeItem with its level-one item, and the cache copy at the end must update
            // the item the user actually had selected.
            var savedTreeitem = this.SelectedTreeItem;
            WindowParameterPasser result = new WindowParameterPasser();
            ProjectNewViewModel vm = new ProjectNewViewModel();
            result.BtnClicked = p; //either job or master            
            result.ApplicationSettings = this.applicationSettings;

            if (p == "Properties") // view properties
            {
                // With nothing selected, Properties returns before any dialog is shown.
                if (this.SelectedTreeItem == null)
                {
                    return;
                }

                if (this.SelectedTreeItem.BaseType == "Job")
                {
                    var selectedJob = jobRepository.GetByNameandPath(this.SelectedTreeItem.Name,
                        this.SelectedTreeItem.Path, true);

                    result.SelectedJob = selectedJob;

                    // If the above primary master isn't in the list of masters below 
                    //  then the user should update the primary master choice.
                    var primaryMasterItem = this.ListofJobsAndMasters.FirstOrDefaultFromMany(
                        y => y.Children,
                        x => x.Name == selectedJob.PrimaryMaster && x.BaseType == "Master");

                    // The message is informational only: the Properties dialog still opens
                    // afterwards, so the user can pick another primary master there.
                    if (primaryMasterItem == null)
                    {
                        string strMessage = "The primary master for this job is set to \"" +
                            selectedJob.PrimaryMaster +
                            "\" which is not currently connected. Either connect " +
                            "this master to make it available using the Connect Master dialog box, " +
                            "or select a different primary master";

                        dialogService.ShowMessageBox(this, strMessage, "SpecsIntact",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Information);
                    }
                }
                // make sure we are dealing w/ top node level
                if (this.SelectedTreeItem != null)
                {
                    // This assignment changes the window's selection as well, and the result
                    // fields below then describe the LevelOneAncestorOrSelf item rather than the
                    // clicked child.
                    this.SelectedTreeItem = this.SelectedTreeItem.LevelOneAncestorOrSelf;

                    result.JoborMaster = SelectedTreeItem.ParentName;
                    result.JoborMasterName = SelectedTreeItem.Name;
                    result.JoborMasterPath = SelectedTreeItem.Path;
                    // SelectedProject travels along only in Properties mode; for Job and Master
                    // the passer carries just BtnClicked and ApplicationSettings.
                    result.SelectedProject = SelectedProject;
                }
            }

            // The same result object is read again after the dialog closes, so JoborMasterPath at
            // 76 is whatever the passer holds at that point. For Job and Master it is empty unless
            // the view model filled it.
            vm.ParameterInfo(result);
            dialogService.ShowDialog(this, vm);

            // Cancel leaves the tree, selection and cache untouched.
            if (vm.WindowCloseResult == true)
            {
                string Path = result.JoborMasterPath;

                if (result.BtnClicked == "Job" || result.BtnClicked == "Master")
                {
                    // An empty path skips the reselection, but the Add Section dialog below still
                    // opens for the current selection.
                    if (!string.IsNullOrEmpty(Path))
                    {
                        // then set datacontext to Last Opened
                        this.LastUsedJobOrMaster = Path;

                        // then we need to highlight the requested item            
                        this.LoadTreeItem(Path);
                    }

                    // Only the literal "Job" counts as a new job. "Master" yields false, and that
                    // flag is passed on to the Add Section dialog.
                    bool bIsNewJob = result.BtnClicked == "Job";

                    // This runs on SelectedTreeItem as LoadTreeItem left it, which is normally the
                    // freshly loaded project rather than savedTreeitem.
                    ReadPrintSwitchesSaveDefaults(this.SelectedTreeItem);
                    this.LoadAddSectionsWindow("Add Section", bIsNewJob);
                }
                else
                {
                    // there are two objects cached here,
                    // one if user clicks on properties

                    if (MemoryCache.Default != null && MemoryCache.Default.Contains("cachedJob") &&
                                    MemoryCache.Default.Get("cachedJob") != null)
                    {
                        // Each cached object is copied onto savedTreeitem and then removed, so a
                        // later dialog does not reapply stale paths. The two checks are
                        // independent: if both keys were present, the master values would win
                        // because they are copied second.
                        Job item = MemoryCache.Default["cachedJob"] as Job;
                        savedTreeitem.Path = item.Path;
                        savedTreeitem.SectionsPath = item.SectionsPath;
                        MemoryCache.Default.Remove("cachedJob");
                    }

                    // and other if user clicks command button
                    if (MemoryCache.Default != null && MemoryCache.Default.Contains("cachedMaster") &&
                                    MemoryCache.Default.Get("cachedMaster") != null)
                    {
                        Master item = MemoryCache.Default["cachedMaster"] as Master;
                        savedTreeitem.Path = item.Path;
                        savedTreeitem.SectionsPath = item.SectionsPath;
                        MemoryCache.Default.Remove("cachedMaster");
                    }

                    // Path came from the level-one item before the dialog opened, so the project
                    // is reloaded at its old path key; LoadTreeItem does nothing when it is empty.
                    this.LoadTreeItem(Path);
                }
            }
        }

        /// <summary>
        /// Builds print settings for a tree item. Any ProjectType other than "Job" is treated as a
        /// master: it gets an empty JOB_HDR_RECORD, ProjectType.Master and the default master name.
        /// A "Job" item gets a Job filled with its path, name and creation date, header info read
        /// from the repository, and the default project name.
        /// </summary>
        public VIEWPREFS ReadPrintSwitchesSaveDefaults(TreeItem savedTreeitem)
        {
            Job myJob = new Job();

            if (savedTreeitem.ProjectType == "Job")
            {
                myJob.Path = savedTreeitem.Path;
                myJob.Name = savedTreeitem.Name;
                // The creation date is taken from the project's folder path before the header
                // fill, so it is already on myJob when FillJobHeaderInfo receives it by ref.
                myJob.CreateDate = Extensions.GetCreationDate(savedTreeitem.Path);

                // This is fairly expensive, so limit it to getting Job info
                // this modifies the myJob object with header info
            }

                // For a master, myJob stays an empty Job and is never sent to the repository.
                var JobOrMasterHdrRecord =
                    savedTreeitem.ProjectType == "Job" ? jobRepository.FillJobHeaderInfo(ref myJob) : new JOB_HDR_RECORD();

                return new SgmlLibWrapper().ReadPrintSettings(savedTreeitem.Name,
                    savedTreeitem.Path, JobOrMasterHdrRecord,
                    savedTreeitem.ProjectType == "Job" ? ProjectType.Job : ProjectType.Master,
                    savedTreeitem.ProjectType == "Job" ? SgmlLibWrapper.GetDftProjName() :
                    SgmlLibWrapper.GetDftMstrName());
        }

        /// <summary>
        /// The selection and current project path are captured before the reset dialog because the
        /// reloads afterwards replace tree nodes. After OK, settings are re-read, the selected item
        /// is recoloured, and the code picks the narrowest reload. If a current path is known and
        /// neither masters nor working directories were reset, only that project is reloaded.
        /// Otherwise, masters are checked and either the Masters root (working directories
        /// untouched) or the whole tree is rebuilt.
        /// </summary>
        public void LoadResetSettings()
        {
            UIHelper.SetBusyState();

            var sSelTreeItem = this.SelectedTreeItem;
            var CurTreeItem = this.CurrentProjectTreeItem;
            // An empty string here forces the broader reload branch below even if the dialog
            // changed nothing.
            string curPath = CurTreeItem == null ? string.Empty : CurTreeItem.Path;

            ResetSettingsViewModel vm = new ResetSettingsViewModel();
            dialogService.ShowDialog(this, vm);

            if (vm.WindowCloseResult == true)
            {
                this.CheckRegistrySettings();
                this.LoadApplicationSettings(); //need color choices for further tree reloads                                
                // The colour is chosen after LoadApplicationSettings so the new choices apply.
                // Example: BaseType "Jobs" lowercases to "jobs", starts with "job", and gets
                // ColorJobs; "Master" gets ColorMasters.
                sSelTreeItem.ImageColor = sSelTreeItem.BaseType.ToLower().StartsWith("job") ?
                this.ColorJobs : this.ColorMasters;

                this.SetMainWindowSize();
                this.CheckWorkingDirectory(); // small chance user could not have Working Dir if the didnt change settings

                // if the user didn't make any changes just reload the treeview                    
                // then set datacontext to Last Opened, reload w/o select first treeview item

                if (!string.IsNullOrEmpty(curPath) && vm.AvailableMasters == false
                            && vm.WorkingDirectories == false)
                {
                    // Example: AvailableMasters and WorkingDirectories both false with curPath
                    // "c:\wd\jobs\abc" takes this branch; AvailableMasters true falls to the else
                    // and rebuilds only the Masters root.
                    this.LoadTreeItem(curPath);

                    // LoadTreeItem swaps the project node for a new one, so the earlier reference
                    // would point at a node no longer in the tree.
                    sSelTreeItem = this.SelectedTreeItem;
                }
                else 
                {
                    // check for masters are in appropriate orders                         
                    List<Master> newMasters = CheckForMasters(0);

                    if (vm.WorkingDirectories == false)
                    {
                        this.LoadMasterTreeItems(); //select Masters child in treeview jobs/master
                    }
                    else
                    {
                        // The masters list from CheckForMasters is handed to LoadTreeItems, which
                        // passes it to the Masters root it builds.
                        this.LoadTreeItems(newMasters);
                    }
                }
                // ReloadWindow gets the refreshed node on the narrow path and the originally
                // captured node otherwise.
                this.ReloadWindow(sSelTreeItem);
            }
        }

        /// <summary>
        /// The current project path is captured before the options dialog. After OK, that project
        /// is reloaded and the settings are re-read, in that order. Any exception from the dialog
        /// or the reload is logged and reported instead of reaching the caller.
        /// </summary>
        public void LoadSetupOptionsWindow()
        {
            UIHelper.SetBusyState();

            try
            {
                var CurTreeItem = this.CurrentProjectTreeItem;
                // With no current project, the empty path makes the LoadTreeItem call below a
                // no-op while settings are still reloaded.
                string path = CurTreeItem == null ? string.Empty : CurTreeItem.Path;

                SetupOptionsViewModel vm = new SetupOptionsViewModel();
                dialogService.ShowDialog(this, vm);

                if (vm.WindowCloseResult == true)
                {
                    this.LoadTreeItem(path);
                    this.LoadApplicationSettings();
                }
            }
            catch (Exception exception)
            {
                ErrorLog.LogException(exception);
                dialogService.ShowMessageBox(this,
                    "We apologize, but SpecsIntact encountered an unexpected error trying to " +
                    "configure application options.  If this problem recurs, please " +
                    "contact SpecsIntact support.",
                    "Error Setting Options", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// If the printer is already present, the user first chooses between reinstalling and
        /// keeping it. The installer options dialog then decides whether SIPDFInstall.exe from the
        /// application folder runs elevated. Success needs both a zero return and the printer
        /// appearing in the installed list afterwards.
        /// </summary>
        public void InstallSIPDFPrinter()
        {
            UIHelper.SetBusyState();

            try
            {
                bool bNoOperationNecessary = false;
                // This first check is kept so the success message can tell a reinstall from a
                // fresh install.
                bool bPrinterInstalled = IsPrinterInstalled("SpecsIntact PDF");

                if (bPrinterInstalled == true)
                {
                    MessageBoxResult eResult = dialogService.ShowMessageBox(this,
                        "You already have the SpecsIntact PDF printer installed, but if you are having trouble with it, you can try to reinstall it. Do you want to reinstall it?" +
                        "\n\nChoose 'Yes' to remove the current SpecsIntact PDF printer and reinstall it, or 'No' to keep your existing SpecsIntact printer.",
                        "Reinstall SpecsIntact PDF Printer?", MessageBoxButton.YesNo,
                        MessageBoxImage.Question);

                    // No stops here; Yes falls through to the same path as a fresh install.
                    bNoOperationNecessary = eResult == MessageBoxResult.No;
                }

                if (bNoOperationNecessary == false)
                {
                    string sPath = Path.Combine(this.applicationPath, "SIPDFInstall.exe");
                    // Elevation is the default and is turned off only when the options dialog
                    // reports RunNormally.
                    bool bRunAndWaitElevated = true;
                    InstallSIPDFViewModel vm = new InstallSIPDFViewModel();
                    dialogService.ShowDialog(this, vm);

                    if (vm.WindowCloseResult == true)
                    {
                        if (vm.RunNormally == true)
                        {
                            bRunAndWaitElevated = false;
                        }

                        // LaunchAndWaitAs will return (GetLastError or 0 if no error)
                        uint iReturn = Common.Launch.LaunchAndWaitAs(sPath,
                            string.Empty, string.Empty,
                            //wait for process
                            bRunAndWaitElevated, 0, IntPtr.Zero);

                        // Did it execute with no error?
                        if (iReturn == 0 && IsPrinterInstalled("SpecsIntact PDF") == true)
                        {
                            // Example: a reinstall that returns 0 and lists the printer shows the
                            // verify-it message, and a fresh install shows the shorter one. A zero
                            // return without the printer listed falls to the failure branch.
                            string strSuccess = bPrinterInstalled ?
                                "The SpecsIntact PDF printer is now installed on your computer." +
                                "\n\nPlease use it to verify that it is working correctly." :
                                "SpecsIntact successfully installed the SI PDF printer.";

                            dialogService.ShowMessageBox(this, strSuccess,
                                "SpecsIntact PDF Printer Installed", MessageBoxButton.OK,
                                MessageBoxImage.Information);
                        }
                        else if (iReturn != 1223) // user declined elevation
                        {
                            // An elevated failure gets a plain apology, while a non-elevated one
                            // suggests retrying elevated. A return of 1223 skips this message
                            // entirely.
                            string message = "We're sorry. SpecsIntact could not install the SI " +
                                "PDF printer" +
                                (bRunAndWaitElevated == true ? "." : " without elevated privileges, but might " +
                                "succeed if you try again with elevated privileges.");

                            dialogService.ShowMessageBox(this, message, "SpecsIntact PDF Not Installed",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorLog.LogException(exception);
                dialogService.ShowMessageBox(this,
                    "We apologize, but SpecsIntact encountered an unexpected error trying to install the SI PDF printer.  If this problem recurs, please " +
                    "contact SpecsIntact support.",
                    "Error Installing SI PDF Printer", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Scans the installed printer names and stops at the first one equal to sPrinter under the
        /// ignore-case comparison. Example: "specsintact pdf" matches an installed "SpecsIntact
        /// PDF". With no printers installed it returns false.
        /// </summary>
        public bool IsPrinterInstalled(string sPrinter)
        {
            bool isModPrinterInstalled = false;

            foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
            {
                if (string.Compare(sPrinter, printerName, true /*ignorecase*/ ) == 0)
                {
                    isModPrinterInstalled = true;
                    break;
                }
            }
            return isModPrinterInstalled;
        }

        /// <summary>
        /// Clears and rebuilds both root nodes, gives each the default working directory path, and
        /// optionally adds a search results child to each. lstMst reaches only the Masters root.
        /// Selection is then reset to the Jobs root, with back/forward processing enabled only for
        /// that one assignment and only when reopening the last project is configured or
        /// bForceReload is set. ReOpenLast runs last.
        /// </summary>
        public void LoadTreeItems(List<Master> lstMst = null, bool bForceReload = false)
        {
            UIHelper.SetBusyState();

            // remove previously saved state from viewmodel
            this.ListofJobsAndMasters.Clear();

            TreeItem RootJobTreeItem = this.treeviewRepository.GetTreeViewOfType(TreeViewType.Jobs, null,
                null, this.ColorJobs, this.ColorMasters);

            // Both Path and SectionsPath of each root point at the default working directory, and
            // the masters root below gets the same values.
            RootJobTreeItem.Path = this.workingDirectoryRepository.GetDefaultPath();
            RootJobTreeItem.SectionsPath = this.workingDirectoryRepository.GetDefaultPath();

            // gets os, re asks which folders when file missing
            TreeItem RootMasterTreeItem = this.treeviewRepository.GetTreeViewOfType(TreeViewType.Masters,
                null,
                null, this.ColorJobs, this.ColorMasters, lstMst);

            RootMasterTreeItem.Path = this.workingDirectoryRepository.GetDefaultPath();
            RootMasterTreeItem.SectionsPath = this.workingDirectoryRepository.GetDefaultPath();

            // The search results folder is appended after the project children, and each root is
            // checked separately, so either root can get one without the other.
            if (this.hasFoundFilesFolder != null)
            {
                if (this.hasFoundFilesFolder.Contains("Jobs"))
                {
                    RootJobTreeItem.HasFoundFilesFolder = true;

                    JobRepository repo = new JobRepository();
                    RootJobTreeItem.Children.Add(
                        repo.GetSearchResultsFolder(RootJobTreeItem, this.colorJobs));
                }

                if (this.hasFoundFilesFolder.Contains("Masters"))
                {
                    RootMasterTreeItem.HasFoundFilesFolder = true;

                    MasterRepository repom = new MasterRepository();
                    RootMasterTreeItem.Children.Add(
                        repom.GetSearchResultsFolder(RootMasterTreeItem, this.colorMasters));
                }
            }

            // Jobs is added first, so First() below selects the Jobs root.
            this.ListofJobsAndMasters.Add(RootJobTreeItem);
            this.ListofJobsAndMasters.Add(RootMasterTreeItem);

            // Next, determine which project is currently selected and set ProjectViewModel bindings.
            foreach (var top in this.ListofJobsAndMasters)
            {
                // All roots are deselected before the new selection so no stale IsNodeSelected
                // flag survives the rebuild.
                top.IsNodeSelected = false;
            }

            // When ApplicationSetting is null, only bForceReload can turn the processing on.
            if ((this.ApplicationSetting != null && this.ApplicationSetting.ReopenLastJobMaster) || bForceReload)
            {
                this.iDoBackForwardProcessing = DoBackForwardProc.DoIt;
            }

            if (this.ListofJobsAndMasters.Count > 0)
            {
                this.SelectedTreeItem = this.ListofJobsAndMasters.First();
            }

            // The flag is reset before ReOpenLast, so only the root selection above runs with
            // DoIt.
            this.iDoBackForwardProcessing = DoBackForwardProc.DontDoIt;
            this.ReOpenLast(bForceReload);
        }

        /// <summary>
        /// Replaces only the Masters root, leaving the Jobs root and the selection object alone.
        /// Back/forward processing is turned on while the replacement happens when nothing is
        /// selected or the selection's root project is a master, and it is turned off again at the
        /// end of the try. The new root is appended, so with the usual two roots the order stays
        /// Jobs then Masters.
        /// </summary>
        public void LoadMasterTreeItems()
        {
            UIHelper.SetBusyState();

            try
            {
                // RootProject is read only when something is selected, so an empty selection
                // counts like a master selection.
                TreeItem t = this.SelectedTreeItem == null ? null : this.SelectedTreeItem.RootProject;

                if (t == null || t.ProjectType == "Master")
                {
                    this.iDoBackForwardProcessing = DoBackForwardProc.DoIt;
                }

                // The match needs level 0 and the exact name "Masters", so a project called
                // Masters below the root is not replaced.
                TreeItem treeToReplace = this.ListofJobsAndMasters.FirstOrDefault(x => x.ItemLevel == 0 && x.Name == "Masters");

                if (treeToReplace != null)
                {
                    if (treeToReplace.Children.Count >= 0)
                    {
                        treeToReplace.Children.Clear();
                    }
                    this.ListofJobsAndMasters.Remove(treeToReplace);
                }
                // No masters list is passed here, unlike the LoadTreeItems call used after a
                // working-directory reset.
                this.ListofJobsAndMasters.Add(treeviewRepository.GetTreeViewOfType(TreeViewType.Masters,
                                                          null, null, ColorJobs, ColorMasters));

                this.iDoBackForwardProcessing = DoBackForwardProc.DontDoIt;
            }
            catch (Exception exception)
            {
                ErrorLog.LogException(exception);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error.  If this problem recurs, please contact SpecsIntact support.",
                                                    "Unexpected Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
    
        }

        /// <summary>
        /// Removes the project whose path equals sPath from its root, then either leaves it removed
        /// (bRemoveOnly) or loads sNewPath under the same root and selects it. A distinct sNewPath
        /// lets a renamed or moved project replace its old node in one call. The root is chosen by
        /// path text alone. Example: "C:\Work\Jobs\ABC" lowercases to "c:\work\jobs\abc", contains
        /// "\jobs" and goes to the Jobs root, while "C:\Masters\UFGS" goes to Masters.
        /// </summary>
        public void LoadTreeItem(string sPath, bool bRemoveOnly = false, string sNewPath = "")
        {
            UIHelper.SetBusyState();

            try
            {
                if (!string.IsNullOrEmpty(sPath))
                {
                    // Lowercasing here pairs with the lowercased child paths compared below. An
                    // explicit sNewPath keeps its case, which is fine because the later comparison
                    // ignores case.
                    sPath = sPath.ToLower();
                    if (string.IsNullOrEmpty(sNewPath))
                        sNewPath = sPath;

                    TreeItem t = sPath.Contains("\\jobs") ? this.ListofJobsAndMasters.FirstOrDefault(x => x.ItemLevel == 0 && x.Name == "Jobs") :
                        this.ListofJobsAndMasters.FirstOrDefault(x => x.ItemLevel == 0 && x.Name == "Masters");

                    // A root that does not exist yet makes the whole call a no-op, selection
                    // included.
                    if (t == null)
                        return; // tree not loaded yet?

                    if (t.Children.Count >= 0)
                    {
                        //  determine if this project is in list of searches
                        TreeItem projectItem = t.Children.FirstOrDefault(x => x.Path.ToLower() == sPath);

                        if (projectItem != null)
                        {
                            // The old node is removed even when it is about to be reloaded, so the
                            // same path never appears twice under the root.
                            t.Children.Remove(projectItem);

                            if (bRemoveOnly)
                            {
                                // Result Files is taken out so the name sort cannot move it.
                                // Example: [Zeta, Result Files, Alpha] becomes [Alpha, Zeta] and
                                // then [Alpha, Zeta, Result Files].
                                TreeItem resultFilesItem = t.Children.FirstOrDefault(x => x.ItemLevel == 0 && x.Name == "Result Files");

                                if (resultFilesItem != null)
                                {
                                    t.Children.Remove(resultFilesItem);
                                }

                                // Children is assigned a new list rather than sorted in place, and
                                // it is replaced once more after Result Files is appended.
                                t.Children = (t.Children.OrderBy(x => x.Name)).ToList();

                                if (resultFilesItem != null)
                                {
                                    t.Children.Add(resultFilesItem);
                                    t.Children = new List<TreeItem>(t.Children);
                                }
                            }
                        }
                    }

                    if (bRemoveOnly)
                    {
                        // After a removal the root itself is selected and no project stays
                        // current.
                        this.SelectedTreeItem = t;
                        this.SelectedProject = null;
                    }
                    else
                    {
                        // The repository returns the project and its tree node as a pair; each
                        // half is assigned only when non-null, so a failed load keeps the previous
                        // SelectedProject or SelectedTreeItem.
                        var result = this.treeviewRepository.GetSingleProjectTreeItem(t, sNewPath);

                        if (result != null)
                        {
                            if (result.Item1 != null)
                            {
                                this.SelectedProject = result.Item1;
                            }

                            if (result.Item2 != null)
                            {
                                this.SelectedTreeItem = result.Item2;
                            }
                        }

                        // Only children whose path matches sNewPath stay highlighted, and every
                        // other child is explicitly cleared.
                        foreach (TreeItem ti in t.Children)
                        {
                            if (string.Equals(ti.Path, sNewPath, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ti.IsNodeSelected = true;
                            }
                            else
                            {
                                ti.IsNodeSelected = false;
                            }

                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorLog.LogException(exception);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error.  If this problem recurs, please contact SpecsIntact support.",
                                                    "Unexpected Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs first-run setup and returns the masters obtained. When
        /// CheckDocumentsFolderForOneDrive reports true, only a welcome message is shown and null
        /// comes back. Otherwise, after OK, file confirmations are silenced, a default working
        /// directory is created, and the UFGS master is downloaded. A non-empty result leads to the
        /// user count and shortcut creation.
        /// </summary>
        public List<Master> LoadNewUserDialog()
        {
            List<Master> newMasters = null;

            UIHelper.SetBusyState();

            // This stays 0 and fills the slot that LoadUserCountDialog fills with its fail count.
            int iPreviouslyCounted = 0; // Not counted = 0,  Counted New Install = 1,  Counted Upgrade = 2

            NewUserViewModel vm = new NewUserViewModel();

            // Pass to user won't allow a Working Directory on Desktop if OneDrive already there
            if (vm.CheckDocumentsFolderForOneDrive() == false)
            {
                dialogService.ShowDialog(this, vm);

                if (vm.WindowCloseResult == true)
                {
                    try
                    {
                        // false here = do it silently so that user sees only a single message
                        this.ApplicationSetting.ConfirmFileOps = false;

                        // this will create directory on desktop if it doesn't exist
                        if (workingDirectoryRepository.CreateNewDefaultWorkingDirectory())
                        {
                            // newMasters is left null only if directory creation fails or the
                            // dialog is cancelled; otherwise it holds whatever the download
                            // returned, possibly an empty list.
                            newMasters = DownloadUFGSSynch();

                            if (newMasters != null && newMasters.Count() > 0)
                            {
                                // Counting and shortcuts happen only when at least one master
                                // arrived; a null or empty list goes to the warning instead.
                                DoUserCount(string.Empty, vm.SelectedType, vm.PreviouslyCounted, iPreviouslyCounted);

                                // Passing true skips the yes/no prompt, and ConfirmFileOps being
                                // false here also suppresses the success message inside
                                // CreateDesktopShortcuts.
                                CreateDesktopShortcuts(true);
                            }
                            else // must be here is we couldn't download UFGS master or connect to local
                            {
                                dialogService.ShowMessageBox(this, "SpecsIntact was unable" +
                                    " to download the UFGS master, but will instead offer other options for" +
                                    " connecting a Master.", "Could Not Obtain UFGS Master",
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else // couldn't create working directory
                        {
                            dialogService.ShowMessageBox(this,
                                "SpecsIntact was unable to create a Working Directory for you" +
                                " in your Documents folder, but may be able to create one in another" +
                                " location.", "Could Not Create Working Directory",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                        // turn back on if we did silent File Ops
                        this.ApplicationSetting.ConfirmFileOps = true;
                    }
                    catch (Exception exception)
                    {
                        ErrorLog.LogException(exception);
                        dialogService.ShowMessageBox(this,
                            "We apologize, but SpecsIntact encountered an unexpected error. " +
                            "Please contact SpecsIntact support.",
                            "SpecsIntact Error",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                dialogService.ShowMessageBox(this,
                    "Welcome! SpecsIntact needs to take care of a few details " +
                    "before continuing." + "\n\n" +
                    "We will first ask you to create or connect to an existing a Working Directory " +
                    "for storing the projects that you create. You will also need to download or " +
                    "connect a Master as the source for the specifications that you use.  " +
                    "SpecsIntact will then ask whether to create application shortcuts on your " +
                    "desktop, and whether we can count you as one of our users." + "\n\n" +
                    "In the next screen, please choose a Working Directory for storing your " +
                    "SpecsIntact Jobs and Masters.",
                    "Welcome to SpecsIntact - Working Directory Required",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Callers get null whenever setup did not reach the download.
            return newMasters;
        }

        /// <summary>
        /// True means startup may continue. That is the case when the EULA file is absent from the
        /// application folder, when the EULA dialog closes with true, or when an exception occurs.
        /// False comes back only when the file exists and the dialog closes any other way.
        /// </summary>
        public bool LoadShowEULADialog()
        {
            bool result = false;

            UIHelper.SetBusyState();

            try
            {
                // find EULA documents given our current application path
                if (File.Exists(Path.Combine(this.applicationPath, "SiEULA.rtf")))
                {
                    ShowEULAViewModel vm = new ShowEULAViewModel();
                    dialogService.ShowDialog(this, vm);

                    if (vm.WindowCloseResult == true)
                    {
                        result = true;
                    }
                }
                else
                {
                    // the file missing means we don't need to require acceptance
                    result = true;
                }
            }
            catch (Exception exception)
            {
                ErrorLog.LogException(exception);

                dialogService.ShowMessageBox(this,
                    "We apologize, but SpecsIntact encountered an unexpected error. " +
                    "Please contact SpecsIntact support.",
                    "SpecsIntact Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // An error is reported but still treated as acceptance.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Creates Explorer and Editor shortcuts on the desktop. bDoIt false asks the user first,
        /// and true skips that question. Existing shortcuts trigger an overwrite prompt whose
        /// wording depends on how many exist, and No cancels both. Returns true only when both
        /// shortcuts were created.
        /// </summary>
        public bool CreateDesktopShortcuts(bool bDoIt = true)
        {
            bool result = false;

            try
            {
                //boolean to bypass this prompt
                if (!bDoIt)
                {
                    MessageBoxResult eDialogResult = dialogService.ShowMessageBox(this,
                        "Would you like SpecsIntact to create shortcuts on your desktop for" +
                        " the SpecsIntact Explorer and Editor?",
                        "Create SpecsIntact Desktop Shortcuts?",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (eDialogResult == MessageBoxResult.Yes)
                    {
                        bDoIt = true;
                    }
                }

                if (bDoIt == true)
                {
                    // The desktop folder comes from Environment, so it follows the current user's
                    // profile.
                    string desktopLoc = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

                    string strSIExplorerPath = desktopLoc + "\\SpecsIntact.lnk";
                    string strSIEditorPath = desktopLoc + "\\SIEditor.lnk";

                    bool bExplorerExists = File.Exists(strSIExplorerPath);
                    bool bEditorExists = File.Exists(strSIEditorPath);

                    if ((bExplorerExists) || (bEditorExists))
                    {
                        string message = null;
                        string strOverwrite =
                            " but might be for an older SpecsIntact version. If you plan to use only a single SpecsIntact version, we recommend overwriting the existing shortcuts.\n\n";
                        string caption = null;

                        // Example: only SIEditor.lnk present gives "The shortcut for the
                        // SpecsIntact Editor already exists..." with the singular caption; both
                        // present give the plural wording.
                        if ((bExplorerExists) && (bEditorExists))
                        {
                            message = "Shortcuts for the SpecsIntact Explorer and Editor already exist" +
                                " on your desktop," + strOverwrite + "Do you want to overwrite them?";
                            caption = "Overwrite Existing Shortcuts?";
                        }
                        else
                        {
                            message = "The shortcut for the SpecsIntact " + (bExplorerExists ? "Explorer" : "Editor") +
                                " already exists on your desktop," + strOverwrite + "Do you want to" +
                                " overwrite it?";
                            caption = "Overwrite Existing Shortcut?";
                        }

                        MessageBoxResult eDialogResult = dialogService.ShowMessageBox(this, message,
                            caption,
                            MessageBoxButton.YesNo, MessageBoxImage.Question);

                        if (eDialogResult == MessageBoxResult.No)
                        {
                            bDoIt = false;
                        }
                    }

                    if (bDoIt == true)
                    {
                        string strEditorTarget = Path.Combine(this.applicationPath, "SIEditor.exe");

                        SIExtendWrapper siExtendWrapper = new SIExtendWrapper();
                        // The && short-circuits, so the Editor shortcut is not attempted when the
                        // Explorer one fails, and result then stays false with no message.
                        if (siExtendWrapper.SICreateShortcut(strSIExplorerPath, this.applicationExeFullPath,
                            string.Empty, "SpecsIntact Explorer")
                            && siExtendWrapper.SICreateShortcut(strSIEditorPath, strEditorTarget, string.Empty, "SpecsIntact Editor"))
                        {
                            result = true;

                            // don't need to know on new users
                            if (this.ApplicationSetting.ConfirmFileOps)
                            {
                                dialogService.ShowMessageBox(this,
                                    "SpecsIntact successfully created shortcuts" +
                                    " on your desktop for the SI Explorer and Editor.", "SpecsIntact Shortcuts Created",
                                    MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorLog.LogException(exception);
                dialogService.ShowMessageBox(this,
                    "We apologize, but SpecsIntact encountered an unexpected error, and" +
                    " may not have created the shortcuts correctly.", "SpecsIntact Shortcut Creation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return result;
        }

        /// <summary>
        /// currentFailCount is the number of count prompts declined so far. Below 5 the dialog is
        /// shown; OK performs the count, and cancel increments and stores the count. The fifth
        /// decline, or any call with 5 or more, stores the running version through SetSuccessValue
        /// instead. Example: 4 and cancel gives 5, so the success value is stored rather than a
        /// count of 5.
        /// </summary>
        public void LoadUserCountDialog(int currentFailCount)
        {
            UIHelper.SetBusyState();

            if (currentFailCount < 5) // we only prompt 5 times in a row
            {
                UserCounterViewModel vm = new UserCounterViewModel();

                dialogService.ShowDialog(this, vm);

                if (vm.WindowCloseResult == true)
                {
                    // The fail count goes through unchanged on success, in the slot where
                    // LoadNewUserDialog passes 0.
                    DoUserCount(vm.OverrideText, vm.SelectedType, vm.PreviouslyCounted, currentFailCount);
                }
                else // increment fail count and set into registry and continue
                {
                    currentFailCount++;

                    if (currentFailCount < 5) // well they keep clicking not counted, we will stop asking!
                    {
                        startupRepository.SetFailureCountValue(currentFailCount);
                    }
                    else
                    {
                        startupRepository.SetSuccessValue(this.runningVersion.ToString().Trim());
                    }
                }
            }
            else
            {
                startupRepository.SetSuccessValue(this.runningVersion.ToString().Trim());
            }
        }

        public void LoadWorkingDirectoryWindow()
        {
            UIHelper.SetBusyState();

            // default workingdirectory location is set here
            WorkingDirectoryViewModel vm = new WorkingDirectoryViewModel();

            // sometimes the selectedtreeitem gets changed during first load to default and 
            // if corresponding project doesnt exist any more this allows user to keep current focus
            TreeItem t = this.SelectedTreeItem;
            // LastUsedJobOrMaster is set before the dialog so the current project path survives a
            // tree rebuild that would otherwise reset the selection to the first root.
            if (t != null) { this.LastUsedJobOrMaster = t.Path; }

            // Cancel leaves the tree as is, with LastUsedJobOrMaster already updated.
            dialogService.ShowDialog(this, vm);

            // always default to finding new masters when choosing or creating a new working directory

            if (vm.WindowCloseResult == true)
            {
                // this will rescan wd and also add c:\Masters to startup
                this.LoadTreeItems();

                // t may be null when nothing was selected, and ReloadWindow receives it either
                // way.
                this.ReloadWindow(t);
            }
        }

    }
}
