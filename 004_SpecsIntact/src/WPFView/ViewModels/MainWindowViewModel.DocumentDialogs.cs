/*
 * Opens modal dialogs for the selected job or master, then brings the tree and the found-results
 * state in line with what each dialog did. Most methods fill a WindowParameterPasser from the
 * current selection and settings, pass it to a dialog view model through ParameterInfo, and show
 * it with dialogService. They act afterwards only when WindowCloseResult is true. The two
 * tag-processing methods instead confirm a list of sections, run a per-file operation through
 * SIPrntProcWrapper, count the files it changed, and publish those sections as a found-results
 * folder. All of them share the selection properties, the settings object and the found-results
 * store, and several reassign SelectedTreeItem as part of their work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;
using Lorvavex.Solveno.SIExplorer.WPFView.Views;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels {
    public partial class MainWindowViewModel : ViewModelBase {

        #region Methods

        /// <summary>
        /// Runs the revision-execution operation on each confirmed section file of the selected
        /// project and records the changed sections as found results. bProject picks which sections
        /// are offered and which help topic the confirmation dialog shows. Nothing happens when no
        /// project is selected. Any exception is logged and reported in a message box rather than
        /// rethrown.
        /// </summary>
        public void LoadExecuteRevisionsWindow(bool bProject = true) {
            if (SelectedProject != null) {
                try {
                    // The node is captured before any dialog opens. The found-results folder is
                    // then created under the node that was selected when the command started.
                    var treeItemToReload = SelectedTreeItem;

                    var sectionsToDisplay = GetSelectedOrAllSections(bProject, true, false);

                    var sectionsWithHits = new ObservableCollection<Section>();
                    if (sectionsToDisplay != null) {
                        const string caption = "Confirm Selections for Executing Revisions";

                        // sectionsToDisplay is passed by ref, so the confirmation call may hand
                        // back a different list. The Count check below reads whatever list comes
                        // back.
                        var dialogResult = ConfirmHits(caption, "Are you sure you want to execute Revisions on the Sections listed below?  This will make additions and deletions permanent by removing all deletions and ADD tags.",
                            ref sectionsToDisplay, null, false, bProject ? ContextHelpID.ProjectCleanupandConversion : ContextHelpID.JobMasterCleanupandConversion, true, false, "English");

                        // Work proceeds only when the user made a choice other than None and at
                        // least one section is left. A cancelled or emptied confirmation therefore
                        // changes no files.
                        if (dialogResult != ConfirmSelections.None && sectionsToDisplay.Count > 0) {
                            UIHelper.SetBusyState();
                            var siProc = new SIPrntProcWrapper();
                            var sectPath = SelectedProject.SectionsPath;
                            var sectionsCount = 0;

                            foreach (var section in sectionsToDisplay) {
                                // The file path is built as SectionsPath + "\" + section name +
                                // ".sec". Only a positive return counts as a hit; zero means the
                                // file was not changed. For example, returns of 3, 0 and 5 across
                                // three sections leave two sections in sectionsWithHits, with
                                // FoundCount set to 3 and 5.
                                var hitCount = siProc.ExecuteRevisionsInFile(sectPath + @"\" + section.Name + ".sec");
                                if (hitCount > 0) {
                                    sectionsWithHits.Add(section);
                                    section.FoundCount = hitCount;
                                    sectionsCount++;
                                }
                            }
                            // The summary appears only when the ConfirmFileOps setting is on. The
                            // switch picks the wording by count: 0 gives "no Sections", 1 gives
                            // "one Section", and for example 4 gives "4 Sections".
                            if (ApplicationSetting.ConfirmFileOps) {
                                var results = string.Empty;
                                switch (sectionsCount) {
                                    case 0:
                                        results = string.Format("SpecsIntact executed Revisions on no Sections.", Array.Empty<object>());
                                        dialogService.ShowMessageBox(this, results, "No Sections Updated", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        break;
                                    case 1:
                                        results = string.Format("SpecsIntact executed Revisions on one Section.", Array.Empty<object>());
                                        dialogService.ShowMessageBox(this, results, "Revisions Executed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        break;
                                    default:
                                        results = string.Format("SpecsIntact executed Revisions on {0} Sections.", sectionsCount);
                                        dialogService.ShowMessageBox(this, results, "Revisions Executed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                        break;
                                }
                            }
                            UIHelper.SetBusyState();
                            // Found entries for this project path are removed before any new ones
                            // are added. A run with no hits therefore leaves no earlier results
                            // listed for the project.
                            RemoveFromAllFound(SelectedProject.Path);
                            if (sectionsWithHits.Count > 0) //anything found?
                            {
                                // The pull table is adjusted only when
                                // FastNetworkPerformanceJobMasters is non-zero. It receives a
                                // separate List copy of the hit sections rather than the
                                // observable collection.
                                if (ApplicationSetting.FastNetworkPerformanceJobMasters != 0)
                                {
                                    var pr = new ProjectRepository();
                                    List<Section> pullTableItems = new List<Section>(sectionsWithHits);
                                    pr.AdjustProjectPullTable(sectPath, pullTableItems, true, -1, "");
                                }
                                string titleHit1 = "ADD tags and deletions";
                                // The found entry is a tuple of project path, the label shown for
                                // the results, and the sections that had hits.
                                // CreateAndSelectFoundFilesFolder then builds the folder from that
                                // entry under the captured node.
                                Tuple<string, string, ObservableCollection<Section>> showAll = new Tuple<string,
                                          string, ObservableCollection<Section>>(SelectedProject.Path, titleHit1, sectionsWithHits);
                                AddToAllFound(showAll);
                                CreateAndSelectFoundFilesFolder(treeItemToReload, true);
                            }
                        }
                    }
                }

                catch (Exception ex) {
                    ErrorLog.LogException(ex);
                    dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error while trying to execute revisions.  If this problem recurs, please contact SpecsIntact support.", "Error Removing Units of Measure", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Opens the rename dialog for the selected project and reloads the tree at the renamed
        /// item when the dialog succeeds. The busy state is set even when no project is selected.
        /// </summary>
        public void LoadRenameJobMasterWindow() {
            UIHelper.SetBusyState();
            if (SelectedProject != null) {
                // The name and path are read before the dialog opens because the dialog receives
                // the same SelectedProject object. After it closes, SelectedProject.Path is read
                // again, so LoadTreeItem gets both the old path and the current one.
                var oldName = SelectedProject.Name;

                var rename = new RenameJobMasterViewModel();
                var windowParameters = new WindowParameterPasser();
                var selectedPath = SelectedProject.Path;
                windowParameters.SelectedProject = SelectedProject;
                windowParameters.ApplicationSettings = applicationSettings;
                rename.ParameterInfo(windowParameters);

                dialogService.ShowDialog(this, rename);
                if (rename.WindowCloseResult == true) {
                    LastUsedJobOrMaster = SelectedProject.Path;
                    LoadTreeItem(selectedPath, false, SelectedProject.Path);
                    // Found-project entries are removed under the old name, since that is the name
                    // they were stored under.
                    RemoveFromFoundProjects(oldName);
                }
            }
        }

        /// <summary>
        /// Converts the old HL tags to the newer font attribute and center tags in the selected
        /// sections. It follows the same confirm, process, count and publish sequence as the
        /// revision method, but first asks the user about a backup. Exceptions are logged and shown
        /// instead of propagating.
        /// </summary>
        public void LoadReplaceHLTagsWindow(bool bProject = true) {
            if (SelectedProject != null) {
                try {
                    var treeItemToReload = SelectedTreeItem;

                    var sectionsToDisplay = GetSelectedOrAllSections(bProject, true, false);

                    var sectionsWithHits = new ObservableCollection<Section>();
                    if (sectionsToDisplay != null) {
                        //prompt for a backup before tag update
                        var projectType = SelectedProject.ProjectTypeNoSpace;
                        var msg = string.Format("We recommend that you back up {0} {1} before converting font attribute and center tags to the new UND, ITA, BLD, and CTR tags.\nWould you like to do this?", projectType, selectedProject.Name);
                        var title = string.Format("We recommend that you back up your {0} before proceeding.", projectType);
                        string[] buttonText = new string[]
                        { "Backup\nOpen Backup/Restore dialog first",
                            string.Format("Convert tags in {0} {1}\nwithout first backing it up", projectType, selectedProject.Name),
                            string.Format("Cancel\nDo not convert tags for {0} {1}", projectType, selectedProject.Name)};
                        
                        // A false result from the backup prompt ends the command before the
                        // confirmation dialog. No files are touched in that case.
                        if (PromptToBackupProject(SelectedProject, buttonText, msg, title)) {

                            const string caption = "Confirm Selections for Updating Tags";
                            const string info = "Are you sure you want to update font attribute and center tags for the Sections listed below? UND, ITA, BLD, and CTR tags will replace any existing HL1, HL2, HL3, and HL4 tags.";
                            

                            var dialogResult = ConfirmHits(caption, info,
                                ref sectionsToDisplay, null, false, bProject ? ContextHelpID.ProjectCleanupandConversion : ContextHelpID.JobMasterCleanupandConversion, true, false, "English");

                            if (dialogResult != ConfirmSelections.None && sectionsToDisplay.Count > 0) {
                                UIHelper.SetBusyState();
                                var siProc = new SIPrntProcWrapper();
                                var sectPath = SelectedProject.SectionsPath;
                                var sectionsCount = 0;

                                foreach (var section in sectionsToDisplay) {
                                    // Each file is found the same way as in the revision method,
                                    // and only a positive hit count marks a section as changed.
                                    var hitCount = siProc.ReplaceHLTagsInFile(sectPath + @"\" + section.Name + ".sec");
                                    if (hitCount > 0) {
                                        sectionsWithHits.Add(section);
                                        section.FoundCount = hitCount;
                                        sectionsCount++;
                                    }
                                }
                                if (ApplicationSetting.ConfirmFileOps) {
                                    var results = string.Empty;
                                    var resultTitle = "Font Attribute and Center Tags Updated";
                                    if (sectionsCount == 0) {
                                        results = "SpecsIntact updated no Sections.";
                                        resultTitle = "No Sections Updated";
                                    }
                                    else {
                                        // The plural suffix comes from the count. With 1 the text
                                        // reads "1 Section", and with 2 it reads "2 Sections". A
                                        // count of 0 takes the separate branch above, which also
                                        // changes the title.
                                        results = string.Format("SpecsIntact updated {0} Section{1} to use the new font attribute and center tags (UND, ITA, BLD, and CTR).", sectionsCount, (sectionsCount == 1) ? "" : "s");
                                    }
                                    dialogService.ShowMessageBox(this, results, resultTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                UIHelper.SetBusyState();
                                // Earlier found entries for this project are cleared on every
                                // completed run, including runs that found nothing.
                                RemoveFromAllFound(SelectedProject.Path);
                                if (sectionsWithHits.Count > 0) //anything found?
                                {
                                    string titleHit1 = "HL1, HL2, HL3, and HL4 tags";
                                    Tuple<string, string, ObservableCollection<Section>> showAll = new Tuple<string,
                                              string, ObservableCollection<Section>>(SelectedProject.Path, titleHit1,
                                                                   sectionsWithHits);

                                    AddToAllFound(showAll);
                                    CreateAndSelectFoundFilesFolder(treeItemToReload, true);
                                }
                            }
                        }
                   }
                }
                catch (Exception ex) {
                    ErrorLog.LogException(ex);
                    dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error while trying to execute revisions.  If this problem recurs, please contact SpecsIntact support.", "Error Removing Units of Measure", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Open the selected HTM file in Excel
        /// </summary>
        void OpenExportedHTML() {
            // The method does nothing unless IsExcelAvailable is true and the selected node's
            // BaseType is "Exported Files". The path joins the node path and the selected
            // section's name, each trimmed. For example, "Out " and " Reg.htm" become
            // "Out\Reg.htm".
            if (IsExcelAvailable && SelectedTreeItem.BaseType == "Exported Files") {
                var htmlToOpen = string.Empty;
                //Name is file name.  Get parent for location
                htmlToOpen = string.Format(@"{0}\{1}", SelectedTreeItem.Path.Trim(), SelectedSection.Name.Trim());
                // With UseExcel set, only the file path is passed to the launcher. Otherwise
                // "Excel.exe" is named explicitly as the program to run.
                if (ApplicationSetting.UseExcel) {
                    Launch.ExternalEditor(htmlToOpen);
                }
                else {
                    Launch.ExternalEditor("Excel.exe", htmlToOpen);
                }
            }
        }

        /// <summary>
        /// Shows the export-submittal-register dialog for the current selection. On success it
        /// refreshes the project node and selects its Exported Files child, or the project node
        /// itself when that child is missing.
        /// </summary>
        public void LoadExportSubmittalRegisterWindow() {
            UIHelper.SetBusyState();

            TreeItem selectedTreeItem = SelectedTreeItem;

            ExportSubmittalRegisterViewModel registerViewModel = new ExportSubmittalRegisterViewModel();

            WindowParameterPasser windowParameters = new WindowParameterPasser();
            windowParameters.SelectedProject = SelectedProject;
            windowParameters.SelectedTreeItem = SelectedTreeItem;
            windowParameters.ApplicationSettings = ApplicationSetting;
            registerViewModel.ParameterInfo(windowParameters);
            registerViewModel.Parent = this;

            // The busy state is turned off before the modal dialog opens, and stays off while the
            // dialog is up.
            UIHelper.SetBusyState(false);

            //Show the Register Window Dialog
            dialogService.ShowDialog(this, registerViewModel);

            if (registerViewModel.WindowCloseResult == true) {
                // The tree is refreshed from the level-one ancestor, which is the job or master
                // node, because exported files sit under it and not under whatever deeper node was
                // selected.
                selectedTreeItem = selectedTreeItem.LevelOneAncestorOrSelf;
                //Refresh treeview    
                ReloadChildren(selectedTreeItem);
                // Refresh Exported Files Node
                TreeItem exportedFilesTreeItem = selectedTreeItem.Children.FirstOrDefault(x => x.Name == "Exported Files");
                if (exportedFilesTreeItem != null)
                    selectedTreeItem = exportedFilesTreeItem;
                ReloadWindow(selectedTreeItem, true);
                // The selection is set only after ReloadWindow, so the reloaded node is the one
                // marked selected.
                SelectedTreeItem = selectedTreeItem;
                SelectedTreeItem.IsNodeSelected = true;
            }
        }

        /// <summary>
        /// Loads the tailoring sections of the job or master that holds the current node. If there
        /// are any, it opens the export options dialog with them; otherwise it shows a message.
        /// </summary>
        void LoadExportTailoringWindow() {
            UIHelper.SetBusyState();

            TreeItem selectedTreeItem = SelectedTreeItem;
            selectedTreeItem = selectedTreeItem.LevelOneAncestorOrSelf;

            // The level-one ancestor's path is stored as the last-used job or master before any
            // dialog is shown.
            LastUsedJobOrMaster = selectedTreeItem.Path;

            TailorSectionsViewModel tailorSectionsViewModel = new TailorSectionsViewModel();
            WindowParameterPasser windowParameters = new WindowParameterPasser();
            // The parameters come from TailorSectionsMainParameters. The same object is later
            // extended with SectionsTree and JoborMaster for the options dialog, so both view
            // models see the same job or master data.
            windowParameters = TailorSectionsMainParameters();

            tailorSectionsViewModel.ParameterInfo(windowParameters);
            tailorSectionsViewModel.LoadContentsOf();


            UIHelper.SetBusyState(false);
            // The export options dialog opens only when LoadContentsOf produced at least one
            // section. An empty result leads to the information message instead.
            if (tailorSectionsViewModel.Sections.Count > 0) {
                UIHelper.SetBusyState();

                ExportTailoringOptionsViewModel etailorOpsViewModel = new ExportTailoringOptionsViewModel();
                windowParameters.SectionsTree = tailorSectionsViewModel.Sections;
                windowParameters.JoborMaster = selectedTreeItem.BaseType;
                etailorOpsViewModel.ParameterInfo(windowParameters);
                etailorOpsViewModel.Parent = this;

                UIHelper.SetBusyState(false);

                dialogService.ShowDialog(this, etailorOpsViewModel);

                if (etailorOpsViewModel.WindowCloseResult == true) {
                    //Refresh treeview    
                    ReloadChildren(selectedTreeItem);
                    // Refresh Exported Files Node
                    TreeItem exportedFilesTreeItem = selectedTreeItem.Children.FirstOrDefault(x => x.Name == "Exported Files");
                    // Unlike the register export, ReloadWindow runs here only when the Exported
                    // Files child exists. When it is missing, the job or master node is selected
                    // without a window reload.
                    if (exportedFilesTreeItem != null) {
                        selectedTreeItem = exportedFilesTreeItem;
                        ReloadWindow(exportedFilesTreeItem, true);
                    }
                    SelectedTreeItem = selectedTreeItem;
                    SelectedTreeItem.IsNodeSelected = true;

                }

            }
            else {
                NoTailoringOptionsToDisplay("There are no Tailoring Options to export");
            }
        }

        /// <summary>
        /// Builds dialog parameters for the job or master above the current node. When nothing is
        /// selected, or the selection is at level 0, it returns an empty passer with no job,
        /// master, name or path set.
        /// </summary>
        WindowParameterPasser TailorSectionsMainParameters() {
            WindowParameterPasser windowParameters = new WindowParameterPasser();
            TreeItem selectedTreeItem = SelectedTreeItem;
            if (selectedTreeItem != null && selectedTreeItem.ItemLevel > 0) {
                selectedTreeItem = selectedTreeItem.LevelOneAncestorSelfOrNull;

                windowParameters.JoborMaster = selectedTreeItem.BaseType;

                windowParameters.ApplicationSettings = applicationSettings;

                // Only a BaseType of exactly "Master" loads through MasterRepository by name. Any
                // other value is treated as a job and looked up by both name and path.
                if (windowParameters.JoborMaster == "Master") {
                    var masterRepository = new MasterRepository();
                    windowParameters.SelectedMaster = masterRepository.GetMaster(selectedTreeItem.Name);
                }
                else {
                    var jobRepository = new JobRepository();
                    windowParameters.SelectedJob = jobRepository.GetByNameandPath(selectedTreeItem.Name, selectedTreeItem.Path, true);
                }
                windowParameters.JoborMasterName = selectedTreeItem.Name;
                windowParameters.JoborMasterPath = selectedTreeItem.Path;
            }
            return windowParameters;
        }


        void NoTailoringOptionsToDisplay(string msg) {
            var title = "Tailor Sections";
            var buttons = MessageBoxButton.OK;
            var icon = MessageBoxImage.Asterisk;
            MsgBox(msg, title, buttons, icon);
        }

        /// <summary>
        /// Shows a message box owned by this view model and returns the button the user pressed, so
        /// callers can branch on it when they use more than OK.
        /// </summary>
        MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon) {
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }


        /// <summary>
        /// Opens the properties dialog for the selected section, and refreshes the node that was
        /// selected beforehand when the dialog succeeds. A section and a project must both be
        /// selected. Otherwise an error message is shown and no dialog opens.
        /// </summary>
        void LoadSectionPropertiesWindow() {
            try {
                TreeItem selectedTreeItem = SelectedTreeItem;
                if (SelectedSection != null && SelectedProject != null) {
                    WindowParameterPasser windowParameters = new WindowParameterPasser();
                    SectionPropertiesMainViewModel sectionProperties = new SectionPropertiesMainViewModel();
                    windowParameters.ApplicationSettings = applicationSettings;
                    windowParameters.SelectedProject = SelectedProject;
                    windowParameters.SelectedSection = SelectedSection;
                    sectionProperties.ParameterInfo(windowParameters);

                    dialogService.ShowDialog(this, sectionProperties);

                    if (sectionProperties.WindowCloseResult == true) {
                        //Refresh treeview    
                        ReloadWindow(selectedTreeItem, true);
                    }
                }
                else {
                    MsgBox("You must first select a Section before viewing Section Properties.", "Section Properties", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex) {
                ErrorLog.LogException(ex);
                MsgBox("SpecsIntact encountered an error while attemtping to display Section Properties.", "Section Properties", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens the find dialog in jobs or masters mode, depending on which tree is being
        /// explored. Matches are shown as a Result Files folder under the matching root. A
        /// successful search with no matches gets a "No ... found" message; a cancelled dialog does
        /// nothing.
        /// </summary>
        void LoadFindJobsMastersWindow() {
            try {
                var selectedTreeItem = SelectedTreeItem;

                WindowParameterPasser windowParameters = new WindowParameterPasser();
                // An empty FoundProjects collection is supplied up front. The dialog reports its
                // matches through the same ParamInfo, which is read back after it closes.
                windowParameters.FoundProjects = new ObservableCollection<Project>();
                windowParameters.ApplicationSettings = applicationSettings;
                var isJob = IsTreeExploringJobs;

                windowParameters.JoborMaster = isJob ? "Jobs" : "Masters";

                var findJobsMasters = new FindJobsMastersViewModel();
                findJobsMasters.ParameterInfo(windowParameters);
                findJobsMasters.Parent = this;

                // The two search checkboxes start mutually exclusive, matching the tree mode. The
                // user may change them in the dialog, and the branches below read the values the
                // dialog closes with.
                if (isJob) {
                    findJobsMasters.SearchJobsChecked = true;
                    findJobsMasters.SearchMastersChecked = false;
                }
                else {
                    findJobsMasters.SearchMastersChecked = true;
                    findJobsMasters.SearchJobsChecked = false;
                }

                dialogService.ShowDialog(this, findJobsMasters);

                if (findJobsMasters.WindowCloseResult == true && findJobsMasters.ParamInfo.FoundProjects != null) {
                    if (findJobsMasters.ParamInfo.FoundProjects.Count > 0) {
                        ProjectsFound = findJobsMasters.ParamInfo.FoundProjects;
                        // Both branches are plain if statements. If both boxes are checked, the
                        // Masters branch runs second and its Result Files folder ends up selected.
                        if (findJobsMasters.SearchJobsChecked) {
                            SelectedTreeItem = ListofJobsAndMasters.FirstOrDefault(x => x.BaseType == "Jobs");
                            selectedTreeItem = SelectedTreeItem;
                            CreateAndSelectFoundFilesFolder(selectedTreeItem, false);

                            // Any Result Files folder under the other root is removed, so results
                            // appear under one root only. That root's remaining children are then
                            // re-sorted by name into a new list.
                            TreeItem mastersTreeItem = ListofJobsAndMasters.FirstOrDefault(x => x.BaseType == "Masters");
                            if (mastersTreeItem != null) {
                                TreeItem resultFilesTreeItem = mastersTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                                if (resultFilesTreeItem != null) {
                                    mastersTreeItem.Children.Remove(resultFilesTreeItem);
                                    mastersTreeItem.Children = mastersTreeItem.Children.OrderBy(x => x.Name).ToList();
                                }
                            }
                            SelectedTreeItem = selectedTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                            ReloadWindow(SelectedTreeItem, false);
                        }
                        if (findJobsMasters.SearchMastersChecked) {
                            SelectedTreeItem = ListofJobsAndMasters.FirstOrDefault(x => x.BaseType == "Masters");
                            selectedTreeItem = SelectedTreeItem;
                            CreateAndSelectFoundFilesFolder(selectedTreeItem, false);
                            TreeItem jobsTreeItem = ListofJobsAndMasters.FirstOrDefault(x => x.BaseType == "Jobs");
                            if (jobsTreeItem != null) {
                                TreeItem resultFilesTreeItem = jobsTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                                if (resultFilesTreeItem != null) {
                                    jobsTreeItem.Children.Remove(resultFilesTreeItem);
                                    jobsTreeItem.Children = jobsTreeItem.Children.OrderBy(x => x.Name).ToList();
                                }
                            }
                            SelectedTreeItem = selectedTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                            ReloadWindow(SelectedTreeItem, false);
                        }
                    }
                    else {
                        // The message reuses JoborMaster, so a jobs search with no matches reads
                        // "No Jobs found matching the specified search terms."
                        dialogService.ShowMessageBox(this, "No " + windowParameters.JoborMaster + " found matching the specified search terms.",
                                      "No Matches Found", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex) {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error while attempting to find a job or master.  If this condition recurs, please contact SpecsIntact technical support.", "Error Finding Job or Master",
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds files from a file-drop list on the clipboard to the sections of the job or master
        /// that holds the current node. Any other clipboard content is ignored.
        /// </summary>
        void PasteFiles() {
            if (Clipboard.ContainsFileDropList()) {
                var mainWindow = MainWindow.GetInstance();

                var copyClipboardFiles = Clipboard.GetFileDropList().Cast<string>().ToArray();
                if (SelectedTreeItem != null && SelectedTreeItem.ItemLevel > 0) {
                    // SelectedTreeItem is moved to the level-one ancestor before the list length
                    // is checked. The selection therefore changes even when the drop list turns
                    // out to be empty.
                    SelectedTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;
                    var sectPath = SelectedTreeItem.SectionsPath;
                    var projName = SelectedTreeItem.Name;
                    var projType = SelectedTreeItem.BaseType;

                    if (copyClipboardFiles != null && copyClipboardFiles.Length > 0) {
                        // The last argument is passed as null. The files go to the ancestor's
                        // SectionsPath together with its name and base type.
                        mainWindow.AddFilesFromExternalDrop(copyClipboardFiles, projType, projName, sectPath, null);
                    }
                }
            }
        }

        /// <summary>
        /// Launch.Editor reports failure by returning false, and that return value is the only
        /// thing that triggers the error message.
        /// </summary>
        void RunEditor() {
            if (!Launch.Editor()) {
                MsgBox("We apologize, but SpecsIntact encountered an error trying to run the SI Editor.  If this condition recurs, please contact SpecsIntact technical support.", "Error Running Editor", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Methods

        /// <summary>
        /// Opens the template dialog in "SIDoc" mode. When the dialog closes with success, the
        /// project is refreshed.
        /// </summary>
        public void LoadSIDocumentTemplatesWindow() {
            UIHelper.SetBusyState();
            var siDocWindow = new SIDocumentTemplatesViewModel();
            var windowParameters = new WindowParameterPasser();
            windowParameters.SelectedProject = this.SelectedProject;
            windowParameters.SectionorSIDoc = "SIDoc";
            windowParameters.ApplicationSettings = this.applicationSettings;
            siDocWindow.ParameterInfo(windowParameters);

            dialogService.ShowDialog(this, siDocWindow);
            if (siDocWindow.WindowCloseResult == true) {
                RefreshProject();   
            }
        }

        /// <summary>
        /// Opens the same template view model in "Section" mode, and also passes ApplicationPath.
        /// The project is not refreshed here. If the user chose to add a section template, the
        /// add-sections window opens next with "Add Template".
        /// </summary>
        public void LoadSectionTemplatesWindow() {
            UIHelper.SetBusyState();
            var sectionWindow = new SIDocumentTemplatesViewModel();
            var windowParameters = new WindowParameterPasser();
            windowParameters.SelectedProject = this.SelectedProject;
            windowParameters.SectionorSIDoc = "Section";
            windowParameters.ApplicationSettings = this.ApplicationSetting;
            windowParameters.ApplicationPath = this.applicationPath;
            sectionWindow.ParameterInfo(windowParameters);

            dialogService.ShowDialog(this, sectionWindow);
            if (sectionWindow.WindowCloseResult == true) {
                if (sectionWindow.AddSectionTemplateSelected) {
                    LoadAddSectionsWindow("Add Template", false);                   
                }
            }
        }
    }
}
