/*
 * Opens the main window's processing dialogs and runs its batch operations on Sections: printing,
 * release, references, search and replace, column headers, rename, Job/Master duplication,
 * removing CHG/HLS tags or units of measure, XML export and renumbering. Most dialog methods
 * follow the same order. They note the tree item to reload, fill a WindowParameterPasser from
 * SelectedProject, SelectedTreeItem, the section list and ApplicationSetting, and show the view
 * model modally through dialogService. Only when WindowCloseResult comes back true do they apply
 * results and call ReloadWindow. Search and rename also reset the project's stored found-section
 * results through RemoveFromAllFound and AddToAllFound, which feed the found-files folder.
 * Exceptions are logged to ErrorLog, and most handlers then show an apology message box.
 */
namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    #region ========== Using Statements ==========

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Caching;
    using System.Text;
    using System.Timers;
    using System.Windows;
    using System.Windows.Automation;

    using Lorvavex.Solveno.SIExplorer.Common;
    using Lorvavex.Solveno.SIExplorer.Data;
    using Lorvavex.Solveno.SIExplorer.WPFView;
    using TaskDialogInterop;
    using Microsoft.Win32;
    #endregion

    /// <summary>
    /// Viewmodel for the main application window.
    /// </summary>
    public partial class MainWindowViewModel : ViewModelBase
    {
        //  Methods

        #region Misc
        public List<Section> CheckSectionsforMFConflicts(List<Section> listOriginalFiles, string sToProjType, string sToProjName, string sToSecPath, bool bToProjectUsesCurrentMF)
        {
            // Filters listOriginalFiles down to what may go to the target project, asking the user
            // about each Section whose MasterFormat check fails. Items of other types pass through
            // unchecked. Example: with three Sections where only the second fails and the user
            // answers No, the first and third are returned. Had the user answered Cancel, null
            // would come back at once and the third would never be checked.
            List<Section> listfiles = null;
            try
            {
                listfiles = new List<Section>();
                // A single wrapper instance is created once and handed to every check in the loop.
                SgmlLibWrapper w = new SgmlLibWrapper();
                foreach (Section s in listOriginalFiles)
                {
                    bool bAddMe = true;
                    if (s.Type == SectionTypes.Section)
                    {
                        // Item1 is true when the Section fits the target project. The rest
                        // describe the prompt, as used below: Item3 is the message, Item2 the
                        // caption, Item4 the buttons and Item5 the icon.
                        Tuple<bool, string, string, MessageBoxButton, MessageBoxImage> checkType =
                            sectionRepository.CheckSecMasterFormatforProj(w, s.Name, sToProjName, sToProjType, sToSecPath, bToProjectUsesCurrentMF);
                        if (!checkType.Item1)
                        {
                            MessageBoxResult result = dialogService.ShowMessageBox(this, checkType.Item3, checkType.Item2, checkType.Item4, checkType.Item5);
                            // Any answer other than Yes drops the Section, including No and
                            // Cancel.
                            if (result != MessageBoxResult.Yes)
                            {
                                bAddMe = false;
                            }
                            // Cancel also stops the whole batch: the null return tells the caller
                            // to abort, and break keeps the remaining Sections from being
                            // prompted.
                            if (result == MessageBoxResult.Cancel)
                            {
                                listfiles = null;
                                break;
                            }
                        }
                    }
                    if (bAddMe)
                    {
                        listfiles.Add(s);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the method still returns listfiles as built so far, so the
                // caller gets the Sections accepted before the failure. It is null only if Cancel
                // had already cleared it.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Determining Section MasterFormat", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return listfiles;
        }
        #endregion

        #region Show Dialogs
        /// <summary>
        /// Shows the overwrite prompt and returns Key = the dialog's close result and Value =
        /// whether the answer applies to all remaining items. The default (false, false) stands
        /// whenever the dialog closes without both values set, so an undecided close counts as "do
        /// not overwrite, do not repeat".
        /// </summary>
        public KeyValuePair<bool, bool> ConfirmOverwriteWindow(string sSectionName, string sFromProjType, string sFromProjName,
            string sFromSecFullPath, string sToProjType, string sToProjName, string sToSecFullPath, bool isOverwrite, bool isMultiSelect, string sFType = "Section")
        {
            KeyValuePair<bool, bool> kvp = new KeyValuePair<bool, bool>(false, false);

            // Both tree items share the Section name but carry different project labels ("<type>
            // <name>") and paths, so the prompt can show the target copy next to the incoming one.
            TreeItem ToItem = sectionRepository.CreateSectionTreeItem(sSectionName, sToProjType + " " + sToProjName, sToSecFullPath);
            TreeItem FromItem = sectionRepository.CreateSectionTreeItem(sSectionName, sFromProjType + " " + sFromProjName, sFromSecFullPath);

            // Example: sToProjType "Job", sToProjName "ABC", sFType "Section" and a ToItem.Name of
            // "01 10 00" give "Job ABC already contains a Section 01 10 00.  Are you sure you want
            // to overwrite it?"
            string sMessage = string.Format("{0} {1} already contains a {2} {3}.  Are you sure you want to overwrite it?", sToProjType, sToProjName, sFType, ToItem.Name);
            OverwritePromptViewModel opvm = new OverwritePromptViewModel(ToItem, FromItem, sMessage, isOverwrite, isMultiSelect, sFType);
            dialogService.ShowDialog(this, opvm);
            // WindowCloseResult and AffectsAll are both nullable; if either is unset, kvp keeps
            // its (false, false) default.
            if (opvm.WindowCloseResult.HasValue)
            {
                if (opvm.AffectsAll.HasValue)
                {
                    kvp = new KeyValuePair<bool, bool>(opvm.WindowCloseResult.Value, opvm.AffectsAll.Value);
                }
            }
            return kvp;
        }

        /// <summary>
        /// Loads window for printing.
        /// </summary>
        public void LoadPrintProcessingWindow(bool reloadTree = true)
        {
            try
            {
                UIHelper.SetBusyState();
                PrintProcessingViewModel printProcessingVM = new PrintProcessingViewModel();
                WindowParameterPasser wpp = new WindowParameterPasser();
                wpp.SelectedProject = this.SelectedProject;
                wpp.SelectedTreeItem = null;
                // The print dialog needs the Job or Master node. A level 1 item is used as is. At
                // level 2 the parent is used, unless the item is the "Processed Files" node
                // itself. At level 3 the grandparent is used. Any other level leaves the value
                // null, which leads to the "unable to determine the selected project" message.
                // Example: a level 3 item under Job ABC resolves to the Job ABC node.
                switch (SelectedTreeItem.ItemLevel)
                { 
                    case 1:
                        wpp.SelectedTreeItem = SelectedTreeItem;
                        break;
                    case 2:
                        wpp.SelectedTreeItem = (SelectedTreeItem.Name == "Processed Files") ? SelectedTreeItem : SelectedTreeItem.Parent;
                        break;
                    case 3:
                        if (SelectedTreeItem.Parent != null)
                        {
                            wpp.SelectedTreeItem = SelectedTreeItem.Parent.Parent;
                        }
                        break;
                }
                if (wpp.SelectedTreeItem != null)
                {
                    wpp.ApplicationSettings = ApplicationSetting;
                    wpp.Sections = new ObservableCollection<Section>();
                    // Only the Sections the user selected are passed on. When none are selected,
                    // the fallback below passes every item of type Section, so other document
                    // types are printed only when picked explicitly.
                    foreach (Section si in this.Sections)
                    {
                        if (si.IsSelected)
                        {
                            wpp.Sections.Add(si);
                        }
                    }
                    if (wpp.Sections.Count == 0)  // None were selected
                    {
                        wpp.Sections = new ObservableCollection<Section>(Sections.Where(si => si.Type == SectionTypes.Section));
                    }
                    printProcessingVM.ParameterInfo(wpp);
                    this.dialogService.ShowDialog(this, printProcessingVM);
                    // WindowCloseResult is a nullable bool, so a dialog closed without a result
                    // (null) or with false triggers no reload.
                    if (printProcessingVM.WindowCloseResult == true)
                    {
                        TreeItem treeItemToReload = printProcessingVM.WindowParameter.SelectedTreeItem;
                        // When the dialog reports a project subfolder, the reload target moves to
                        // it. The code climbs to the level one ancestor and expands that node so
                        // its children exist. It then searches all its descendants for a node
                        // whose name matches the subfolder.
                        if (!string.IsNullOrEmpty(printProcessingVM.WindowParameter.ProjectSubFolder))
                        {
                            treeItemToReload = treeItemToReload.LevelOneAncestorOrSelf;
                            ExpandTreeItemNode(treeItemToReload, true);
                            treeItemToReload = treeItemToReload.Children.FirstOrDefaultFromMany(y => y.Children, x => x.Name == printProcessingVM.WindowParameter.ProjectSubFolder);
                        }
                        ReloadWindow(treeItemToReload, true);
                    }
                }
                else
                {
                    this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to determine the selected project.  Please contact SpecsIntact support.", "Unknown Job or Master", MessageBoxButton.OK, MessageBoxImage.Hand); 
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error.  Please contact SpecsIntact support.", "Error Printing", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Loads window for release processing.
        /// </summary>
        public void LoadReleaseProcessingWindow(bool reloadTree = true)
        {
            UIHelper.SetBusyState();
            if (this.SelectedProject != null)
            {
                // The project tree item is captured before the dialog opens. The reload below runs
                // whenever this item is not null, whatever the release dialog's close result.
                TreeItem treeItemToReload = CurrentProjectTreeItem;
                // The release dialog works from the project object, so an empty or missing
                // Sections list on it is filled from the current section list. The assignment
                // stays on SelectedProject after the dialog closes.
                if (SelectedProject.Sections == null || SelectedProject.Sections.Count == 0)
                {
                    SelectedProject.Sections = Sections.ToList();
                }
                ReleaseProcessingViewModel releaseProcessingVM = new ReleaseProcessingViewModel(this.SelectedProject);
                this.dialogService.ShowDialog(this, releaseProcessingVM);
                if (treeItemToReload != null)
                {
                    ReloadWindow(treeItemToReload, true);
                }
            }
        }

        public void LoadReferenceProcessingWindow(bool reloadTree = true)
        {
            UIHelper.SetBusyState();
            if (this.SelectedProject != null)
            {
                // Unlike the search and column dialogs, the reload target here is the project tree
                // item, not the selected node.
                TreeItem treeItemToReload = CurrentProjectTreeItem;
                ReferenceProcessingViewModel refVM = new ReferenceProcessingViewModel();
                WindowParameterPasser wppRef = new WindowParameterPasser();
                // The passer is filled only when a tree item is selected; otherwise the reference
                // dialog receives an empty passer.
                if (SelectedTreeItem != null)
                {
                    wppRef.SelectedProject = SelectedProject;
                    if (SelectedProject.Sections == null || SelectedProject.Sections.Count == 0)
                    {
                        SelectedProject.Sections = Sections.ToList();
                    }
                    // Job or Master type, name and path come from the captured project tree item,
                    // while SelectedTreeItem passes along the exact node the user selected.
                    wppRef.JoborMaster = treeItemToReload.BaseType;
                    wppRef.JoborMasterName = treeItemToReload.Name;
                    wppRef.JoborMasterPath = treeItemToReload.Path;
                    wppRef.SelectedTreeItem = SelectedTreeItem;
                    wppRef.ApplicationSettings = ApplicationSetting;
                    refVM.Parent = this;
                }
                refVM.ParameterInfo(wppRef);
                dialogService.ShowDialog(this, refVM);
                // The dialog can change the settings held by the passer, so they are copied back
                // whenever a tree item was selected, even if the dialog was cancelled.
                if (SelectedTreeItem != null && wppRef.ApplicationSettings != null)
                {
                    ApplicationSetting = wppRef.ApplicationSettings;
                }
                if (refVM.WindowCloseResult == true)
                {
                    ReloadWindow(treeItemToReload, true);
                }
            }
        }
        /// <summary>
        /// Loads window for search and replace
        /// </summary>
        public void LoadSearchReplaceWindow()
        {
            UIHelper.SetBusyState();
            // The selected node, not the project node, is the reload target, so the found-files
            // folder is created relative to it below.
            TreeItem treeItemToReload = SelectedTreeItem;
            // Searching needs a project, a non-empty section list and a selected tree node;
            // failing any of these gives the "no Sections to search" message.
            if (SelectedProject != null && Sections != null && Sections.Count > 0 && SelectedTreeItem != null)
            {
                // Only a Job or Master node (level 1) or the "Result Files" node can be searched.
                // Subfolders and other nodes get the same message as an empty project.
                if (SelectedTreeItem.ItemLevel == 1 || SelectedTreeItem.Name == "Result Files")
                {
                    try
                    {
                        TreeItem projectTreeItem = CurrentProjectTreeItem;
                        SearchAndReplaceViewModel searchVM = new SearchAndReplaceViewModel();
                        WindowParameterPasser searchWPP = new WindowParameterPasser();
                        if (SelectedTreeItem != null)
                        {
                            searchWPP.SelectedProject = this.SelectedProject;
                            searchWPP.JoborMaster = projectTreeItem.BaseType;
                            searchWPP.JoborMasterName = projectTreeItem.Name;
                            searchWPP.JoborMasterPath = projectTreeItem.Path;
                            searchWPP.SelectedTreeItem = SelectedTreeItem;
                            searchWPP.PluralSingularSectionRule = PluralSingularSectionRule;
                            searchWPP.ApplicationSettings = applicationSettings;
                            searchWPP.Sections = new ObservableCollection<Section>();
                            // With focus on the left tree, row selections are ignored: no Section
                            // is passed and the list stays empty, so the fallback below decides
                            // what is searched. With focus on the right side, the focused Section
                            // and all selected rows are passed.
                            if (this.LeftSideFocus)
                            {
                                searchWPP.SelectedSection = null;
                            }
                            else
                            {
                                searchWPP.SelectedSection = SelectedSection;
                                foreach (Section si in this.Sections)
                                {
                                    if (si.IsSelected)
                                    {
                                        searchWPP.Sections.Add(si);
                                    }
                                }
                            }
                            if (searchWPP.Sections.Count == 0)  // None were selected
                            {
                                // The fallback for the level 2 "Result Files" node searches the
                                // Sections stored from an earlier search for this project path.
                                // Every other node searches the whole section list.
                                if (SelectedTreeItem.ItemLevel == 2 && SelectedTreeItem.Name == "Result Files")  // Results search all results
                                {
                                    searchWPP.Sections = new ObservableCollection<Section>(GetFoundSections(SelectedProject.Path));
                                }
                                else  // Or search all folders if Job, Master, or subfolder selected and no Sections are currently selected.
                                {
                                    searchWPP.Sections = Sections;
                                }
                            }
                        }
                        searchVM.Parent = this;
                        searchVM.ParameterInfo(searchWPP);
                        SaveStatus();
                        this.dialogService.ShowDialog(this, searchVM);
                        // The busy state is cleared right after the dialog closes, before any
                        // result message is shown.
                        UIHelper.SetBusyState(false);
                        int foundSectionCount, occurrenceCount;
                        foundSectionCount = 0;
                        occurrenceCount = 0;
                        // Only a confirmed search replaces the stored results. The project's
                        // earlier found list is removed first, so "Result Files" shows only the
                        // latest search.
                        if (searchVM.WindowCloseResult == true)
                        {
                            RemoveFromAllFound(SelectedProject.Path);
                            string sMessage;
                            string sCaption;
                            if (searchVM.ParamInfo.FoundSections != null && searchVM.ParamInfo.FoundSections.Count > 0)
                            {
                                // occurrenceCount adds up each Section's FoundCount, while
                                // foundSectionCount is the number of Sections with hits. Example:
                                // found Sections with counts 2 and 3 give 5 occurrences in 2
                                // files.
                                foreach (Section s in searchVM.ParamInfo.FoundSections)
                                {
                                    occurrenceCount += s.FoundCount;
                                }
                                foundSectionCount = searchVM.ParamInfo.FoundSections.Count;
                                sCaption = "Occurrences Found";
                                // The plural word for the searched total and the plural word for
                                // the found total are chosen separately, so "searched 1 file" and
                                // "in 2 files" can both appear.
                                string fileSingularOrPlural = searchWPP.Sections.Count() == 1 ? "file" : "files";
                                string foundSingularOrPlural = foundSectionCount == 1 ? "file" : "files";
                                // DialogBoolean selects the "omits" wording. There the found
                                // Sections are those lacking the term, so no occurrence total is
                                // reported. Example: "SpecsIntact searched 10 files and found 1
                                // file that omits the term 'X.'"
                                if (searchVM.ParamInfo.DialogBoolean)
                                {
                                    string occurance = foundSectionCount == 1 ? "omits" : "omit";
                                    sMessage = string.Format("SpecsIntact searched {0} {1} and found {2} {3} that {4} the term '{5}.'", searchWPP.Sections.Count(), fileSingularOrPlural, foundSectionCount, foundSingularOrPlural,
                                                    occurance, searchVM.ParamInfo.ResultString);
                                }
                                else
                                {
                                    // Example: 10 Sections searched, VerbString "found", 5
                                    // occurrences in 2 files gives "SpecsIntact searched 10 files
                                    // and found the term 'X' 5 times in 2 files."
                                    string occurance = occurrenceCount == 1 ? "time" : "times";
                                    sMessage = string.Format("SpecsIntact searched {0} {1} and {2} the term '{3}' {4} {5} in {6} {7}.", searchWPP.Sections.Count(), fileSingularOrPlural, searchVM.ParamInfo.VerbString,
                                                searchVM.ParamInfo.ResultString, occurrenceCount, occurance, foundSectionCount, foundSingularOrPlural);
                                }
                            }
                            else
                            {
                                sCaption = "Not Found";
                                if (searchVM.ParamInfo.DialogBoolean)
                                {
                                    // The format arguments are out of order on purpose: {0} is the
                                    // term, while {1} and {2} are the searched count and the file
                                    // or files word.
                                    sMessage = string.Format("SpecsIntact searched {1} {2} and found none that omit the term '{0}.'", searchVM.ParamInfo.ResultString, searchWPP.Sections.Count().ToString(),
                                        searchWPP.Sections.Count() == 1 ? "file" : "files");
                                }
                                else
                                {
                                    sMessage = string.Format("SpecsIntact searched {1} {2} and found none that contain the term '{0}.'", searchVM.ParamInfo.ResultString, searchWPP.Sections.Count().ToString(),
                                        searchWPP.Sections.Count() == 1 ? "file" : "files");
                                }
                            }
                            // Sections the search could not read are appended to the summary, one
                            // name per line. "Section" gets an "s" only when more than one is
                            // listed.
                            if (searchVM.ParamInfo.ErrorSections != null && searchVM.ParamInfo.ErrorSections.Count > 0)
                            {
                                string sMissedSections = string.Format("\n\nSpecsIntact encountered an error trying to access the following Section{0}, however, and so likely missed some occurrences:\n", searchVM.ParamInfo.ErrorSections.Count == 1 ? string.Empty : "s");
                                foreach (Section s in searchVM.ParamInfo.ErrorSections)
                                {
                                    sMissedSections += s.Name + "\n";
                                }
                                sMessage += sMissedSections;
                            }
                            

                            this.dialogService.ShowMessageBox(this, sMessage, sCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);

                            // A found list is stored even when it is empty; only null is skipped.
                            // The list is stored together with the project path and the search
                            // term, and a null term is saved as an empty string.
                            if (searchVM.ParamInfo.FoundSections != null)
                            {
                                string findString = searchVM.ParamInfo.ResultString ?? string.Empty;
                                var tpl = new Tuple<string, string, ObservableCollection<Section>>(SelectedProject.Path,
                                        findString, searchVM.ParamInfo.FoundSections);
                                AddToAllFound(tpl);
                            }

                            // The found-files folder is created under the captured node and
                            // selected. The second argument is true only when the dialog reports
                            // VerbString "replaced".
                            CreateAndSelectFoundFilesFolder(treeItemToReload, searchVM.ParamInfo.VerbString == "replaced");
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                        this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error while attempting to search and replace.  Please contact SpecsIntact support if this issue recurs.", "Error Searching", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    this.dialogService.ShowMessageBox(this, "There are no Sections to search.  Before you can search, you must first select a Job, Master, or subfolder containing Sections.", "Cannot Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                this.dialogService.ShowMessageBox(this, "There are no Sections to search.  Before you can search, you must first select a Job, Master, or subfolder containing Sections.", "Cannot Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        public void LoadColumnHeadersWindow(bool reloadTree = true)
        {
            UIHelper.SetBusyState();
            // The reload target is the selected node, captured before the dialog can change
            // anything.
            TreeItem treeItemToReload = SelectedTreeItem;
            SelectColumnViewModel columnVM = new SelectColumnViewModel();
            WindowParameterPasser columnWPP = new WindowParameterPasser();
            // Without a selected tree item the column dialog gets an empty passer; a reload still
            // happens on a true close result.
            if (SelectedTreeItem != null)
            {
                columnWPP.JoborMaster = SelectedTreeItem.BaseType;
                columnWPP.JoborMasterName = SelectedTreeItem.Name;
                columnWPP.SelectedTreeItem = SelectedTreeItem;
            }
            columnVM.ParentWindowInfo = columnWPP;
            this.dialogService.ShowDialog(this, columnVM);
            if (columnVM.WindowCloseResult == true)
            {
                ReloadWindow(treeItemToReload, true);
            }
        }
        /// <summary>
        /// Loads window to rename specifications section
        /// </summary>
        public void LoadRenameSectionWindow()
        {
            // An SIDocument is sent to its own rename flow. The check below requires the type
            // Section, so at most one of the two branches runs.
            if (SelectedProject != null && SelectedSection != null && SelectedSection.Type == SectionTypes.SIDocument)
            {
                this.ShowRenameSIDocuments();
            }
            TreeItem treeItemToReload = SelectedTreeItem;
            if (SelectedProject != null && SelectedSection != null && SelectedSection.Type == SectionTypes.Section)
            {
                RenameSectionViewModel renVM = new RenameSectionViewModel();
                WindowParameterPasser renWPP = new WindowParameterPasser();
                renWPP.SelectedProject = this.SelectedProject;
                renWPP.SelectedSection = SelectedSection;
                renWPP.ApplicationSettings = ApplicationSetting;
                // The rename dialog gets the project, the Section and the settings through the
                // passer, and writes its found Sections back into its ParamInfo.
                renVM.ParameterInfo(renWPP);
                this.dialogService.ShowDialog(this, renVM);
                if (renVM.WindowCloseResult == true)
                {
                    // The summary is shown only when ConfirmFileOps is set. Example: renaming
                    // Section 01 10 00 with reference updating checked and a MatchCount of 3 adds
                    // a paragraph saying references were updated in 3 Sections and that the
                    // updated Sections will appear in 'Result Files'.
                    if (ApplicationSetting.ConfirmFileOps)
                    {
                        string sMessage = string.Format("Section {0} renamed to {1}", renVM.SectionNumber, renVM.NewSectionNumber);
                        if (renVM.ChangeNumberReferenceChecked)
                        {
                            // A MatchCount of 0 replaces the update paragraph with a note that no
                            // references to the old number were found in the project.
                            if (renVM.MatchCount == 0)
                            {
                                sMessage += string.Format("\n\nSpecsIntact found no references to Section {0} in {1} {2}", renVM.SectionNumber, renVM.ProjectType, renVM.CurrentProject.Name);
                            }
                            else
                            {
                                string s = renVM.MatchCount > 1 ? "s" : string.Empty;
                                sMessage += string.Format("\n\nSpecsIntact updated Section references in {0} Section{1} in {2} {3}.  The updated Section{4} will appear in the 'Result Files' folder.\n\nPlease note that SpecsIntact did not change any referenced Section titles.", renVM.MatchCount, s, renVM.ProjectType, renVM.CurrentProject.Name,
                                    s);
                            }
                        }
                        this.dialogService.ShowMessageBox(this, sMessage, "Section Renamed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }

                    // As in search, the project's stored found list is always cleared after a
                    // rename. A new list is stored and the found-files folder selected only when
                    // some Sections matched.
                    RemoveFromAllFound(SelectedProject.Path);
                    if (renVM.ParamInfo.FoundSections != null && renVM.ParamInfo.FoundSections.Count > 0)
                    {
                        string findString = renVM.ParamInfo.ResultString ?? string.Empty;
                        var tpl = new Tuple<string, string, ObservableCollection<Section>>(SelectedProject.Path, findString, renVM.ParamInfo.FoundSections);
                        AddToAllFound(tpl);

                        CreateAndSelectFoundFilesFolder(treeItemToReload, true);
                    }
                    // The tree reloads after every confirmed rename, whether or not references
                    // were updated.
                    ReloadWindow(treeItemToReload, true);
                }
            }
        }

        public void LoadJobMasterDuplicationWindow()
        {
            UIHelper.SetBusyState();
            if (SelectedProject != null)
            {
                JobMasterDuplicationViewModel jobMasterDupVM = new JobMasterDuplicationViewModel();
                WindowParameterPasser jmdWPP = new WindowParameterPasser();
                jmdWPP.SelectedProject = this.SelectedProject;
                jmdWPP.ApplicationSettings = applicationSettings;
                jobMasterDupVM.ParameterInfo(jmdWPP);
                this.dialogService.ShowDialog(this, jobMasterDupVM);
                if (jobMasterDupVM.WindowCloseResult == true)
                {
                    // The duplication dialog writes the new project's path back into the passer it
                    // was given. When that path is present it becomes the last used Job or Master
                    // and is loaded into the tree.
                    string newProjectPath = jmdWPP.JoborMasterPath;
                    if (!string.IsNullOrEmpty(newProjectPath))
                    {
                        this.LastUsedJobOrMaster = newProjectPath;
                        this.LoadTreeItem(newProjectPath, false, "");
                    }
                }
            }
        }
        #endregion

        #region Remove
        /// <summary>
        /// Loads window to remove color tags.
        /// </summary>
        public void LoadRemoveTagsWindow(bool bProject = true)
        {
            if (this.SelectedProject != null)
            {
                try
                {
                    UIHelper.SetBusyState();
                    StringBuilder sbProcessedFiles = new StringBuilder();
                    // bProject is passed through to choose the Sections and also picks the context
                    // help topic below. A null result skips the operation.
                    List<Section> selSections = GetSelectedOrAllSections(bProject, true, false);
                    if (selSections != null)
                    {
                        // ConfirmHits returns the user's choice and may shrink selSections through
                        // ref. ConfirmSelections.None or an emptied list means nothing is
                        // processed.
                        ConfirmSelections eConfSelections = this.ConfirmHits("Confirm Selections for Removing CHG/HLS Tags", "Are you sure you want to remove CHG/HLS tags from the Sections listed below?  SpecsIntact will remove either Change [CHG] or Highlight [HLS] tags, based on your selection below.", ref selSections, null, true, bProject ? ContextHelpID.RemoveTagsButton : ContextHelpID.SectionRemoveTagsButton, true, false, "English");
                        if (eConfSelections != ConfirmSelections.None && selSections.Count > 0)
                        {
                            SIPrntProcWrapper wrapper = new SIPrntProcWrapper();
                            string FPath = this.SelectedProject.SectionsPath;
                            // The confirmed choice maps to the tag text passed to the wrapper:
                            // ChangeTags gives "HLS", any other choice gives "CHG".
                            string sTag = eConfSelections == ConfirmSelections.ChangeTags ? "HLS" : "CHG";
                            int cnt = 0;
                            foreach (Section s in selSections)
                            {
                                // Each file path is SectionsPath + "\" + name + ".sec". Only
                                // Sections for which the call returns 1 are counted and added to
                                // the list of processed names.
                                if (wrapper.RemoveTagFromFile(FPath + "\\" + s.Name + ".sec", sTag) == 1)
                                {
                                    // A newline goes before every name except the first, so the
                                    // list has no trailing or leading blank line.
                                    if (cnt > 0)
                                    {
                                        sbProcessedFiles.Append("\n");
                                    }
                                    cnt++;
                                    sbProcessedFiles.Append(s.Name);
                                }
                            }
                            if (this.ApplicationSetting.ConfirmFileOps)
                            {
                                string sMessage = string.Empty;
                                string sFiles = sbProcessedFiles.ToString();
                                string sTitle = sTag + " Tags Removed";
                                // cnt picks the wording. Example: two changed Sections A and B
                                // give "SpecsIntact removed CHG tags from the following 2
                                // Sections:\nA\nB". Zero changed Sections also changes the window
                                // title to "No CHG Tags Removed".
                                switch (cnt)
                                {
                                    case 0:
                                        sMessage = string.Format("SpecsIntact found and removed no {0} tags.", sTag);
                                        sTitle = "No " + sTag + " Tags Removed";
                                        break;
                                    case 1:
                                        sMessage = string.Format("SpecsIntact removed {0} tags from one Section{1}", sTag, (string.IsNullOrEmpty(sFiles) ? "." : ", " + sFiles + "."));
                                        break;
                                    default:
                                        sMessage = string.Format("SpecsIntact removed {0} tags from the following {1} Sections:\n{2}", sTag, cnt, sFiles);
                                        break;
                                }
                                this.dialogService.ShowMessageBox(this, sMessage, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // In this method a failure is only logged; no message box is shown.
                    ErrorLog.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Loads window to remove metric/english units.
        /// </summary>
        public void LoadRemoveUnitsWindow(bool bProject = true)
        {
            if (this.SelectedProject != null)
            {
                try
                {
                    TreeItem treeItemToReload = SelectedTreeItem;
                    StringBuilder sbProcessedFiles = new StringBuilder();
                    // processedSections collects only the Sections actually changed, for the pull
                    // table update at the end.
                    List<Section> selSections = GetSelectedOrAllSections(bProject, true, false);
                    List<Section> processedSections = new List<Section>();
                    if (selSections != null)
                    {
                        bool bShowUnitBtns = true;
                        // The project's unit of measure is passed to ConfirmHits as its language
                        // argument, together with bShowUnitBtns so the English/Metric choice is
                        // offered.
                        string projectLanguage = this.SelectedProject.UOM.ToString();
                        string projectTypeNoSpace = this.SelectedProject.ProjectTypeNoSpace;
                        // The backup prompt comes before any confirmation. Each button text is a
                        // label and a description separated by "\n". Nothing further happens
                        // unless canContinue is true.
                        bool canContinue = PromptToBackupProject(SelectedProject, new[] { "Backup\nOpen Backup/Restore dialog first", string.Format("Remove units of measure for {0} {1}\nWithout first backing it up", projectTypeNoSpace, selectedProject.Name),
                                string.Format("Cancel\nDo not remove the units of measure {0} {1}", projectTypeNoSpace, selectedProject.Name)},
                                string.Format("We recommend that you back up {0} {1} before remove the units of measure.  Would you like to do this?", projectTypeNoSpace, selectedProject.Name),
                                string.Format("We recommend that you back up your {0} before proceeding.", projectTypeNoSpace));
                        if (canContinue)
                        {
                            ConfirmSelections eConfSelections = this.ConfirmHits("Confirm Selections for Removing Units of Measure", "Are you sure you want to remove the selected units of measure from the Sections listed below?  SpecsIntact will remove either English [ENG] or Metric [MET] units, including the tags, based on your selection below.", ref selSections, null,
                                true, bProject ? ContextHelpID.RemoveUnitsButton : ContextHelpID.SectionRemoveUnitsButton, true, bShowUnitBtns, projectLanguage);
                            if (eConfSelections != ConfirmSelections.None && selSections.Count > 0)
                            {
                                UIHelper.SetBusyState();
                                SIPrntProcWrapper wrapper = new SIPrntProcWrapper();
                                string FPath = this.SelectedProject.SectionsPath;
                                // EnglishUnits gives "ENG"; any other confirmed choice gives
                                // "MET".
                                string sTag = eConfSelections == ConfirmSelections.EnglishUnits ? "ENG" : "MET";
                                int cnt = 0;
                                foreach (Section s in selSections)
                                {
                                    // As the confirmation text states, this removes the tagged
                                    // units and their text, not only the tags. Only a return value
                                    // of 1 counts the Section as changed.
                                    if (wrapper.RemoveTagAndTextFromFile(FPath + "\\" + s.Name + ".sec", sTag) == 1)
                                    {
                                        if (cnt > 0)
                                        {
                                            sbProcessedFiles.Append("\n");
                                        }
                                        cnt++;
                                        sbProcessedFiles.Append(s.Name);
                                        processedSections.Add(s);

                                        // When SaveUserName is nonzero, the user name is written
                                        // into each changed file right after that file is
                                        // processed.
                                        if (ApplicationSetting.SaveUserName != 0)
                                        {
                                            wrapper.WriteUserNameForSec(FPath + "\\" + s.Name + ".sec");
                                        }
                                    }
                                }
                                if (this.ApplicationSetting.ConfirmFileOps)
                                {
                                    string sMessage = string.Empty;
                                    string sFiles = sbProcessedFiles.ToString();
                                    string sLanguage = eConfSelections == ConfirmSelections.EnglishUnits ? "English" : "Metric";
                                    string sTitle = sLanguage + " Removed";
                                    // Same counting rules as tag removal. Example: one changed
                                    // Section A gives "SpecsIntact removed English units of
                                    // measure from one Section, A."
                                    switch (cnt)
                                    {
                                        case 0:
                                            sMessage = string.Format("SpecsIntact found and removed no {0} units of measure.", sLanguage);
                                            sTitle = "No " + sLanguage + " Units Removed";
                                            break;
                                        case 1:
                                            sMessage = string.Format("SpecsIntact removed {0} units of measure from one Section{1}", sLanguage, (string.IsNullOrEmpty(sFiles) ? "." : ", " + sFiles + "."));
                                            break;
                                        default:
                                            sMessage = string.Format("SpecsIntact removed {0} units of measure from the following {1} Sections:\n{2}", sLanguage, cnt, sFiles);
                                            break;
                                    }
                                    this.dialogService.ShowMessageBox(this, sMessage, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }

                                // The project's pull table is adjusted for the changed Sections
                                // only when FastNetworkPerformanceJobMasters is nonzero, and the
                                // window reloads only if Col11Visibility is also true. With that
                                // setting off, this method does not reload at all.
                                if (ApplicationSetting.FastNetworkPerformanceJobMasters != 0)
                                {
                                    UIHelper.SetBusyState();
                                    ProjectRepository pRepo = new ProjectRepository();
                                    pRepo.AdjustProjectPullTable(FPath, processedSections, true, -1, "");
                                    if (Col11Visibility)
                                        ReloadWindow(treeItemToReload, true);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error while trying to remove units of measure.  If this problem recurs, please contact SpecsIntact support.", "Error Removing Units of Measure", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }
        #endregion Remove

        #region Save to XML and Renumber
        /// <summary>
        /// Saves the Sections of the selected Job or Master (bProject), or the selected Sections, in XML format.
        /// </summary>
        public void LoadSaveXML(bool bProject = true)
        {
            if (this.SelectedProject != null)
            {
                TreeItem treeItemToReload = SelectedTreeItem;
                // The ConfirmHits call passes only the help topic and keeps its other parameters
                // at their defaults. Processing then needs the exact result OK and a non-empty
                // list after the user's edits.
                List<Section> selSections = GetSelectedOrAllSections(bProject, true, false);
                if (this.ConfirmHits("Confirm Selections for Saving to XML Format", "Are you sure you want to save the Sections listed below in XML format?", ref selSections, null,
                        false, bProject ? ContextHelpID.PROJSAVEXML : ContextHelpID.SISECSAVEXML) == ConfirmSelections.OK && selSections.Count > 0)
                {
                    UIHelper.SetBusyState();
                    // Every confirmed Section is converted once through the predicate, and those
                    // returning false are collected. Example: with five Sections selected and one
                    // failing, four stay converted and the warning names only the one.
                    List<Section> failedSections = selSections.Where(s => !this.sectionRepository.ConvertSectionToXMLFormat(this.SelectedProject, s)).ToList();
                    if (failedSections.Count > 0)
                    {
                        this.dialogService.ShowMessageBox(this, "SpecsIntact was unable to save the following Sections in XML format:\n" + string.Join("\n", failedSections.Select(s => s.Name)), "Sections Not Saved", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    // The tree reloads whether or not any conversion failed, so the converted
                    // files appear.
                    ReloadWindow(treeItemToReload, true);
                }
            }
        }

        /// <summary>
        /// Renumbers the selected Sections of the selected Job or Master.
        /// </summary>
        public void LoadRenumberSections()
        {
            // Only the Sections selected in the right side list are renumbered; with none
            // selected, nothing runs and no reload happens.
            if (this.SelectedProject != null && this.rightSideSelectedSections != null && this.rightSideSelectedSections.Count > 0)
            {
                UIHelper.SetBusyState();
                TreeItem treeItemToReload = SelectedTreeItem;
                // A negative return from RenumberSections signals failure and shows the error box.
                // The tree reloads in either case, so any changes already made appear.
                if (this.sectionRepository.RenumberSections(this.SelectedProject.SectionsPath, this.SelectedProject.ProcessedFilesPath, this.rightSideSelectedSections) < 0)
                {
                    this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to renumber the selected Sections.  If this problem recurs, please contact SpecsIntact support.", "Error Renumbering Sections", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                ReloadWindow(treeItemToReload, true);
            }
        }
        #endregion Save to XML and Renumber
    }
}
