/*
 * Handles the main window's context-menu commands, the icon colors for folders and sections, and
 * loading the current Job or Master with the Sections shown on the right side. It also keeps
 * cached search results, drives the status line, and opens the dialog windows.
 * ContextMenuSelectedItem and ContextMenuSectionColor turn menu text into handler calls or color
 * values. GetProjectSections picks a data source from the selected tree node's BaseType, fills
 * Sections, then refreshes columns, status bar and search hint, and may offer to open remotely
 * managed Sections. The allFound collection holds (folder path, search term, Sections) tuples that
 * AddToAllFound, RemoveFromAllFound, GetFoundSections and GetLastSearchTerm share. The window
 * loaders show a dialog through dialogService and reload the tree or right side when it closes
 * with a true result.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// main page viewmodel; associated with the MainWindow.xaml view
    /// </summary>
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Contextual menu actions
        /// </summary>
        /// <param name="p"></param>
        public void ContextMenuSelectedItem(string p)
        {
            // Every menu action runs inside this one try, so an exception from any handler is
            // logged and shown to the user as a generic error box instead of leaving this method.
            try
            {
                // Every underscore is stripped before matching, as WPF menu headers use
                // underscores as access-key markers; for example a header "_Print" reaches the
                // "Print" case.
                p = p.Replace("_", string.Empty);

                // Text that matches no case falls through and nothing happens.
                switch (p)
                {
                    case "Properties...":
                        LoadProjectNewWindow("Properties");
                        break;

                    case "Add Sections...":
                        LoadAddSectionsWindow("Add Section");
                        break;

                    // Both menu labels run the same Explorer handler.
                    case "Open in Windows Explorer":     // OpenInWindowsExplorer
                    case "Windows Explorer":
                        // A selected item with no path opens the user's Documents folder
                        // (SpecialFolder.Personal); otherwise the shell opens the item's own path.
                        if (SelectedTreeItem.Path == null)
                        {
                            Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                        }
                        else
                        {
                            Process.Start(SelectedTreeItem.Path);
                        }

                        break;

                    // A null argument makes the tailoring window cover all Sections of the Job or
                    // Master, while "Tailor..." passes "Sections" to limit it to the Sections
                    // selected on the right side.
                    case "Tailor":
                        LoadTailoringSectionsWindow(null);
                        break;

                    case "Tailor...":
                        LoadTailoringSectionsWindow("Sections");
                        break;

                    // Level 0 items are handled as projects on the right side; any deeper level
                    // deletes Sections.
                    case "Delete":
                        if (SelectedTreeItem.ItemLevel == 0)
                        {
                            DeleteProjectFromRightSide();
                        }
                        else
                        {
                            DeleteSection();
                        }
                        break;

                    // The only difference between this case and the next is the flag: false here
                    // for the menu command, true when the DEL key raised it.
                    case "DeleteTreeItem":
                        DeleteTreeItem(false, null);
                        break;

                    case "DeleteTreeItemDELKey":
                        DeleteTreeItem(true, null);
                        break;

                    // Both this case and "Duplicate" open the same duplication window.
                    case "DuplicateTreeItem":
                        LoadJobMasterDuplicationWindow();
                        break;

                    case "Overwrite":
                        OverWriteSection();
                        break;

                    case "Columns":
                        LoadColumnHeadersWindow(true);
                        break;

                    case "Renumber":
                        LoadRenumberSections();
                        break;

                    case "Email":
                        EmailItems();
                        break;

                    // The flag is true for the project-wide variant of the XML save and false for
                    // the plain one.
                    case "Save to XML Format Project":
                        LoadSaveXML(true);
                        break;

                    case "Save to XML Format":
                        LoadSaveXML(false);
                        break;

                    case "Default":
                        //use default logic!
                        string baseType = SelectedTreeItem.BaseType.ToLower();
                        // BaseType is compared in lower case, so "Job" and "Jobs" both take
                        // JobFoldersRGB and every other type takes MasterFoldersRGB; First throws
                        // if the defaults lack that key, which lands in the catch below.
                        SelectedFolderColor = baseType.StartsWith("job") ? Defaults.DefaultIconColors.Where(y => y.Key == "JobFoldersRGB").First().Value : Defaults.DefaultIconColors.Where(y => y.Key == "MasterFoldersRGB").First().Value;
                        break;

                    case "Blue":
                        // The fixed palette entries are converted to hash-prefixed color strings
                        // by HashtagColor.
                        SelectedFolderColor = PictureNumbers.CadetBlueMedium.HashtagColor();
                        break;

                    case "Turquoise":
                        SelectedFolderColor = PictureNumbers.LightSeaGreen.HashtagColor();
                        break;

                    case "Green":
                        SelectedFolderColor = PictureNumbers.LightGreenDark.HashtagColor();
                        break;

                    case "Light Green":
                        SelectedFolderColor = PictureNumbers.PaleGreen.HashtagColor();
                        break;

                    case "Red":
                        SelectedFolderColor = PictureNumbers.IndianRedLight.HashtagColor();
                        break;

                    case "Magenta (Fuchsia)":
                        SelectedFolderColor = PictureNumbers.HotPink.HashtagColor();
                        break;

                    case "Purple":
                        SelectedFolderColor = PictureNumbers.MediumPurple.HashtagColor();
                        break;

                    case "Release Processing...":
                        // The true argument is passed for the menu-driven release processing.
                        LoadReleaseProcessingWindow(true);
                        break;

                    case "Specify PDF Folder":
                        // The extension argument decides which kind of output folder is being set
                        // up.
                        ChangeFolderLocationSetup(".pdf");
                        break;

                    case "Specify Word Folder":
                        ChangeFolderLocationSetup(".docx");
                        break;

                    case "Printer Setup":
                        PrinterSetup();
                        break;

                    case "Duplicate":
                        LoadJobMasterDuplicationWindow();
                        break;

                    case "Execute Revisions":
                        LoadExecuteRevisionsWindow(false);
                        break;

                    case "Execute Revisions Project":
                        // As with the remove-tags and remove-units pairs below, the "Project" menu
                        // text passes true and the plain text passes false.
                        LoadExecuteRevisionsWindow(true);
                        break;

                    case "Remove Change/Highlight Tags...":
                        LoadRemoveTagsWindow(false);
                        break;

                    case "Remove Change/Highlight Tags Project...":
                        LoadRemoveTagsWindow(true);
                        break;

                    case "Remove English/Metric Units...":
                        LoadRemoveUnitsWindow(false);
                        break;

                    case "Remove English/Metric Units Project...":
                        LoadRemoveUnitsWindow(true);
                        break;

                    case "Rename":
                        LoadRenameJobMasterWindow();
                        break;

                    case "Select All":
                        SelectAllSections();
                        break;

                    case "Unselect All":
                        UnselectAllSections();
                        break;

                    case "Rename Section":
                        LoadRenameSectionWindow();
                        break;

                    case "Delete PDF Subfolders":
                        DeletePDFSubFolders();
                        break;

                    case "Open Exported HTML":
                        OpenExportedHTML();
                        break;

                    case "Print":
                        PrintFile();
                        break;

                    case "ExportTailor":
                        LoadExportTailoringWindow();
                        break;

                    case "ExportSearch":
                        ExportSearchResults();
                        break;

                    case "Section Properties":
                        LoadSectionPropertiesWindow();
                        break;

                    case "Find Files...":
                        // The string is handed to the shell through Process.Start, as with the
                        // Explorer case above.
                        Process.Start("search: ms");
                        break;

                    case "Find Jobs...":
                        LoadFindJobsMastersWindow();
                        break;

                    case "Delete Comments Specifiers":
                        DeleteSectionPropertiesFiles();
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged before the message box is shown, so it is recorded even
                // if the dialog fails.
                ErrorLog.LogException(e);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error, and may not have completed this task." +
                                                "\n\nIf SpecsIntact failed to complete it, or if this issue recurs, please contact SpecsIntact support.", "SpecsIntact Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Contextual menu actions
        /// </summary>
        /// <param name="p"></param>
        public void ContextMenuSectionColor(string p)
        {
            // keySelector names the icon-color key for the selected Section's type; both "Default"
            // and "Current" below use it.
            string keySelector = string.Empty;

            // A null SelectedSection throws here, before any color is chosen.
            switch (SelectedSection.Type)
            {
                case SectionTypes.FDE:
                    {
                        // FDE Sections take the folder color of the selected tree item: a BaseType
                        // starting with "job" in any case takes JobFoldersRGB, and anything else
                        // takes MasterFoldersRGB.
                        keySelector = SelectedTreeItem.BaseType.ToLower().StartsWith("job") ? "JobFoldersRGB" : "MasterFoldersRGB";
                        break;
                    }
                case SectionTypes.MS_Word:
                    {
                        keySelector = "SectionsRGB";
                        break;
                    }
                case SectionTypes.Other:
                    {
                        keySelector = "OtherDocsRGB";
                        break;
                    }
                case SectionTypes.PDF:
                    {
                        keySelector = "PDFFilesRGB";
                        break;
                    }
                case SectionTypes.Printed:
                    {
                        keySelector = "PrintFilesRGB";
                        break;
                    }
                case SectionTypes.Report:
                    {
                        keySelector = "ReportsRGB";
                        break;
                    }
                case SectionTypes.TableContents:
                    {
                        keySelector = "TableContentsRGB";
                        break;
                    }
                case SectionTypes.Word:
                    {
                        keySelector = "WordDocsRGB";
                        break;
                    }
                // Excel, text and HTML exports share one color key.
                case SectionTypes.Excel:
                case SectionTypes.Text:
                case SectionTypes.HTML:
                    {
                        keySelector = "ExportedFilesRGB";
                        break;
                    }
                // Any type not listed above falls back to SectionsRGB, the same key as MS_Word.
                default:
                    {
                        keySelector = "SectionsRGB";
                        break;
                    }
            }

            // Text that matches no case leaves ColorSectionFile unchanged.
            switch (p)
            {
                case "Default":
                    {
                        //use default logic!
                        ColorSectionFile = Defaults.DefaultIconColors.Where(y => (y.Key == keySelector)).First().Value;
                        break;
                    }
                case "Blue":
                    {
                        ColorSectionFile = PictureNumbers.CadetBlueMedium.HashtagColor();
                        break;
                    }
                case "Turquoise":
                    {
                        ColorSectionFile = PictureNumbers.LightSeaGreen.HashtagColor();
                        break;
                    }
                case "Green":
                    {
                        ColorSectionFile = PictureNumbers.LightGreenDark.HashtagColor();
                        break;
                    }
                case "Light Green":
                    {
                        ColorSectionFile = PictureNumbers.PaleGreen.HashtagColor();
                        break;
                    }
                case "Red":
                    {
                        ColorSectionFile = PictureNumbers.IndianRedLight.HashtagColor();
                        break;
                    }
                case "Magenta (Fuchsia)":
                    {
                        ColorSectionFile = PictureNumbers.HotPink.HashtagColor();
                        break;
                    }
                case "Purple":
                    {
                        ColorSectionFile = PictureNumbers.MediumPurple.HashtagColor();
                        break;
                    }
                case "Current":
                    {
                        //get this from the application settings!!
                        ColorSectionFile = ApplicationSetting.IconColors.First(c => c.Key == keySelector).Value;
                        break;
                    }
            }
        }

        /// <summary>
        /// Grab either a master or a job
        /// </summary>
        /// <param name="bLoadSections"></param>
        public void GetProject(bool bLoadSections = false)
        {
            // Cleared first, so SelectedProject stays null for level-0 items and for the "Find
            // Project Results" node.
            SelectedProject = null;
            if (SelectedTreeItem.ItemLevel > 0 && SelectedTreeItem.BaseType != "Find Project Results")
            {
                TreeItem node = null;
                // Walks up to the level-1 ancestor, the Job or Master node: level 1 is used as is,
                // level 2 takes its parent and level 3 its grandparent. Only levels 1 to 3 are
                // mapped.
                switch (SelectedTreeItem.ItemLevel)
                {
                    case 1:
                        node = SelectedTreeItem;
                        break;

                    case 2:
                        node = SelectedTreeItem.Parent;
                        break;

                    case 3:
                        node = SelectedTreeItem.Parent.Parent;
                        break;
                }

                // Masters are looked up by name alone, while Jobs are looked up by name and path
                // with bLoadSections passed on. The cast gives both branches of the conditional
                // the common Project type.
                SelectedProject = node.BaseType == "Master" ? (Project)masterRepository.GetMaster(node.Name) : jobRepository.GetByNameandPath(node.Name, node.Path, bLoadSections);

                // When the loaded project's Title carries "ERROR:", that text is copied onto the
                // tree item so the tree shows the failure.
                if ((SelectedProject.Title != null) && SelectedProject.Title.Contains("ERROR:"))
                {
                    SelectedTreeItem.Title = SelectedProject.Title;
                }
            }
        }

        /// <summary>
        /// Grab either a master or a job we're on from currently loaded projects and say we're not loading the sections independently, but with the main window
        /// </summary>
        /// <param name="useExistingProjects"></param>
        /// <param name="proj"></param>
        public void GetProjectSections(bool useExistingProjects = false, Project proj = null)
        {
            // tmpSections collects repository results. find records whether they are copied into
            // Sections at the end; cases that assign Sections directly set it to false so their
            // result is not overwritten.
            List<Section> tmpSections = new List<Section>();

            bool find = true;
            // Only the "Master" and "Job" cases set addRemote, so the remote-Sections prompt at
            // the end is considered only for them.
            bool addRemote = false;

            string header = string.Empty;
            string footer = string.Empty;

            if (SelectedTreeItem != null)
            {
                // By default header and footer both start from BaseType, and footer is then cut by
                // one character through Left; the cases below override either one.
                header = SelectedTreeItem.BaseType;
                footer = SelectedTreeItem.BaseType;
                if (!string.IsNullOrEmpty(footer))
                {
                    footer = footer.Left(footer.Length - 1);
                }
                switch (SelectedTreeItem.BaseType)
                {
                    case "Master":
                        header = "Sections";
                        // The selected Master's Sections are read from its path with the user's
                        // icon colors; proj and the tree item are passed through to the
                        // repository.
                        tmpSections = sectionRepository.GetMasterByPath(SelectedTreeItem.Path, ApplicationSetting.IconColors, SelectedTreeItem.Name, true, proj, 0, SelectedTreeItem);

                        footer = "Division or Section";
                        addRemote = true;
                        break;

                    case "Job":
                        header = "Sections";
                        tmpSections = sectionRepository.GetJobByPath(SelectedTreeItem.Path, ApplicationSetting.IconColors, SelectedTreeItem.Name, true, false, proj, 0, SelectedTreeItem);

                        footer = "Division or Section";
                        addRemote = true;
                        break;

                    case "Masters":
                        // With useExistingProjects set, the rows come from Masters already loaded
                        // (false selects Masters in GetLoadedProjects); otherwise the repository
                        // is queried with a null path and name.
                        if (useExistingProjects)
                        {
                            ObservableCollection<Project> _allMasters = new ObservableCollection<Project>();
                            GetLoadedProjects(ref _allMasters, false);
                            Sections = _allMasters.ToSections();
                            find = false;
                        }
                        else
                        {
                            tmpSections = sectionRepository.GetMasterByPath(null, ApplicationSetting.IconColors, null, true, null, 0, null);
                        }
                        break;

                    case "Jobs":
                        if (useExistingProjects)
                        {
                            ObservableCollection<Project> _allJobs = new ObservableCollection<Project>();
                            // Same as the Masters case, but true asks GetLoadedProjects for Jobs.
                            GetLoadedProjects(ref _allJobs, true);
                            Sections = _allJobs.ToSections();
                            find = false;
                        }
                        else
                        {
                            tmpSections = sectionRepository.GetJobByPath(null, ApplicationSetting.IconColors, null, true, true, null, 0, null);
                        }
                        break;

                    case "PDF Files":
                        // PDF and Word folders are read by file pattern, "pdf" and "doc?", against
                        // the parent project node and its Sections path.
                        tmpSections = sectionRepository.ReadDirectory(SelectedTreeItem.Path, "pdf", SelectedTreeItem.Parent, ApplicationSetting.IconColors, SelectedTreeItem.SectionsPath);
                        break;

                    case "Word Files":
                        tmpSections = sectionRepository.ReadDirectory(SelectedTreeItem.Path, "doc?", SelectedTreeItem.Parent, ApplicationSetting.IconColors, SelectedTreeItem.SectionsPath);
                        break;

                    case "Processed Files":
                        // Under a Master parent, ".doc" is added to the processed-file extensions;
                        // under any other parent, or none, only the five print, table-of-contents
                        // and report types are read.
                        string[] specialTypes = SelectedTreeItem.Parent != null && SelectedTreeItem.Parent.BaseType == "Master" ? new string[] { ".prn", ".toc", ".rpt", ".scp", ".tpl", ".doc" } : new string[] { ".prn", ".toc", ".rpt", ".scp", ".tpl" };
                        tmpSections = sectionRepository.ReadDirectory(SelectedTreeItem.Path, "prn", SelectedTreeItem.Parent, ApplicationSetting.IconColors, SelectedTreeItem.SectionsPath, specialTypes);
                        break;

                    case "Result Files":
                        // get last search -- it will not show up here but be in the search list, not the individual job/master sections
                        Sections = GetFoundSections(SelectedTreeItem.Parent.Path);
                        find = false;
                        break;

                    case "Find Project Results":
                        // Each found project becomes one Section row. The row's Division,
                        // ModifiedOn and DisplayStatus fields carry the project's contract,
                        // location and job status so the existing columns can show them.
                        ObservableCollection<Project> tmpProjects = ProjectsFound;
                        ObservableCollection<Section> _all = new ObservableCollection<Section>();
                        foreach (Project val in tmpProjects)
                        {
                            Section s = val.ToSection();

                            if (val.IsJob)
                            {
                                s.SectionColor = colorJobs;
                                // header is overwritten on every pass, so it ends as "Jobs" or
                                // "Masters" by the last project; with no projects found it stays
                                // "Find Project Results".
                                header = "Jobs";
                            }
                            else
                            {
                                s.SectionColor = colorMasters;
                                header = "Masters";
                            }

                            s.Division = val.DisplayContract;
                            s.ModifiedOn = val.DisplayLocation;
                            s.DisplayStatus = val.DisplayJobStatus;
                            _all.Add(s);
                        }

                        Sections = _all;
                        find = false;
                        footer = "within results";
                        break;

                    case "Exported Files":
                        string[] tmpSpecialTypes = new string[] { ".xls", ".xlsx", ".txt", ".htm", ".html" };

                        // Exported files are read with the "htm" pattern plus this list of
                        // spreadsheet, text and HTML extensions.
                        tmpSections = sectionRepository.ReadDirectory(SelectedTreeItem.Path, "htm", SelectedTreeItem.Parent, ApplicationSetting.IconColors, SelectedTreeItem.SectionsPath, tmpSpecialTypes);
                        break;
                }
            }

            // With no selected tree item, find stays true and Sections becomes an empty list.
            if (find)
            {
                Sections = new ObservableCollection<Section>(tmpSections);
            }

            // Column visibility, status counts and the search-box hint are refreshed on every
            // path, after Sections holds its final value.
            SetColumnVisibility(header);

            //CR - for status count
            SetStatusBarAndOtherLabels();

            //update textbox statement!
            RaiseNewSearchTextEventUpdateHintText(footer);

            /*
             * this logic was only to see if we should force any remotely managed projects to open if they were not opened yet.
             * probably not needed; here, though to handle any anticipated job-based changes
             */
            if (addRemote && proj != null)
            {
                // The prompt is skipped when the same project name was the last one opened, so a
                // refresh of that project does not ask again; lastProjectOpenedName is updated
                // either way.
                if (lastProjectOpenedName != proj.Name && proj.SectionsManagedRemotely && !string.IsNullOrEmpty(proj.RemoteSectionLocation))
                {
                    AskToOpenRemoteProjectSections(proj);
                }
                lastProjectOpenedName = proj.Name;
            }
        }

        public void AskToOpenRemoteProjectSections(Project proj)
        {
            // The same checks are repeated here because this method is public and can be called
            // directly, not only from GetProjectSections.
            if (proj != null && proj.SectionsManagedRemotely && !string.IsNullOrWhiteSpace(proj.RemoteSectionLocation))
            {
                // ok, this is a remote project so open it
                string content = string.Format("The Sections for this {0} are being managed remotely in the following location:\n\n{1}\n\nDo you want SpecsIntact to try to open this location?", proj.ProjectTypeNoSpace, proj.RemoteSectionLocation);

                // Only a Yes answer opens the location; No ends the method with nothing saved.
                if (dialogService.ShowMessageBox(this, content, "Open Remote Location?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Launch.OpenWebURL(proj.RemoteSectionLocation);

                    // Display a message to let user know we attempted to open it
                    try
                    {
                        // The INI setting defaults to 1, so the confirmation shows until the user
                        // turns it off.
                        if (applicationSettingRepository.GetINISettingInt("ConfirmRemoteLocationOpened", 1) == 1)
                        {
                            dialogService.ShowTaskDialog(this, new TaskDialogInterop.TaskDialogOptions
                            {
                                MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                                CommandButtons = new string[] { "OK" },
                                Title = "Opened Remote Location",
                                MainInstruction = string.Format("SpecsIntact attempted to open the remote location:\n\n{0}", proj.RemoteSectionLocation),
                                Content = "If this location did not open correctly, you may need to change it.",
                                VerificationText = "Don't show me this again"
                            }, tdResult =>
                            {
                                // VerificationChecked is nullable; only an explicit true writes 0
                                // to the INI, which stops this confirmation on later opens.
                                if (tdResult.VerificationChecked.HasValue)
                                {
                                    if ((bool)tdResult.VerificationChecked)
                                    {
                                        applicationSettingRepository.SetINISettingInt("ConfirmRemoteLocationOpened", 0);
                                    }
                                }
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while showing the confirmation is only logged, since the
                        // location has already been opened.
                        ErrorLog.LogException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to the all found results master collection
        /// </summary>
        /// <param name="tNew"></param>
        public void AddToAllFound(Tuple<string, string, ObservableCollection<Section>> tNew)
        {
            try
            {
                // The collection is created on first use.
                if (allFound == null)
                {
                    allFound = new ObservableCollection<Tuple<string, string, ObservableCollection<Section>>>();
                }

                //guard against only one found!
                for (int i = 0; i < tNew.Item3.Count; i++)
                {
                    // This changes the Section objects passed in, so the caller's collection also
                    // ends up with every item unselected.
                    tNew.Item3[i].IsSelected = false;
                }

                // An entry for the same path is not replaced: GetFoundSections and
                // GetLastSearchTerm return the first match, so an older entry wins unless
                // RemoveFromAllFound ran first.
                allFound.Add(tNew);
            }
            catch (Exception e)
            {
                // A null tuple or null Sections collection throws in the loop above and is logged
                // here, and nothing is added.
                ErrorLog.LogException(e);
            }
        }

        /// <summary>
        /// removes an previous search from a single search if it is changed, or a full set if it is a full search!
        /// </summary>
        /// <param name="sPath"></param>
        public void RemoveFromAllFound(string sPath)
        {
            /*
             * remove whole search on a folder change to full search! and for the full search term always...
             */
            if (AllFound != null && AllFound.Count > 0)
            {
                // An entry is removed when its path equals sPath or its term contains the
                // full-search term; if sPath itself contains the full-search term, every entry
                // goes. ToList snapshots the matches first, because removing from the collection
                // while enumerating it would throw.
                foreach (var found in AllFound.Where(adt => adt.Item1 == sPath || adt.Item2.Contains(ApplicationSetting.FullSearchTerm) || sPath.Contains(ApplicationSetting.FullSearchTerm))
                            .ToList())
                {
                    AllFound.Remove(found);
                }
            }
        }

        /// <summary>
        /// Returns the found sections for a particular folder path in a search
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public ObservableCollection<Section> GetFoundSections(string sPath)
        {
            var tCollection = new ObservableCollection<Section>();

            if (AllFound != null && AllFound.Count > 0)
            {
                // Only the first entry for the path is used; the stored collection instance itself
                // is returned, not a copy, so later changes to it show in both places.
                var getCollection = AllFound.Where(x => x.Item1 == sPath).FirstOrDefault();
                if (getCollection != null)
                {
                    tCollection = getCollection.Item3;
                }
            }

            return tCollection;
        }

        /// <summary>
        /// Returns the last search term for a particular folder path in a search
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public string GetLastSearchTerm(string sPath)
        {
            // An empty string comes back when nothing is stored for the path or no search has run
            // yet.
            string tString = string.Empty;
            if (AllFound != null && AllFound.Count > 0)
            {
                var getCollection = AllFound.Where(x => x.Item1 == sPath).FirstOrDefault();
                if (getCollection != null)
                {
                    tString = getCollection.Item2;                                       // get the last search string used - you can keep getting partial searches for the same folder if you only do one each, at a time
                }
            }

            return tString;
        }

        /// <summary>
        /// Change out the site visit status line
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnStatusUpdate(object sender, StringEventArgs e)
        {
            // Event handler form of SetStatus: it takes the text from the event arguments.
            SetStatusLine2(e.Status);
        }

        /// <summary>
        /// Saves the current sitevisit verbiage
        /// </summary>
        public void SaveStatus()
        {
            // Only one saved value is kept, so a second SaveStatus before RestoreStatus overwrites
            // the first.
            statusSaved = GetStatusLine2();
        }

        /// <summary>
        /// Returns to the saved non-verbose site status
        /// </summary>
        public void RestoreStatus()
        {
            // Before any SaveStatus call this writes the field's current value, which may be null.
            SetStatusLine2(statusSaved);
        }

        /// <summary>
        /// Change out the site visit status line
        /// </summary>
        /// <param name="sts"></param>
        public void SetStatus(string sts)
        {
            // Sets the status line text directly, without touching the value kept by SaveStatus.
            SetStatusLine2(sts);
        }

        #region load windows

        /// <summary>
        /// Loads the About Box Window
        /// </summary>
        public void LoadAboutBoxWindow()
        {
            // SetBusyState shows the busy cursor while the window is built.
            UIHelper.SetBusyState();
            AboutBoxViewModel vm = new AboutBoxViewModel();
            dialogService.ShowDialog(this, vm);

            // here is where we trigger the UFGS download pronto
            if (vm.IsDownloadingUFGS)
            {
                bAutoUFGSDownloadOnly = true;
                CheckSoftwareAndUFGSVersion(true);
            }
        }

        public void LoadAddSectionsWindow(string p, bool bIsNewJob = false)
        {
            UIHelper.SetBusyState();
            AddSectionsMainViewModel vm = new AddSectionsMainViewModel();

            WindowParameterPasser wp = new WindowParameterPasser();
            wp.ApplicationSettings = applicationSettings;

            TreeItem child = SelectedTreeItem;
            // Any leftover list of added Sections is cleared before the dialog, so the follow-up
            // tailoring step does not see a stale list.
            MemoryCache.Default.Remove("addedSections");

            // With no selection or a level-0 item, the method returns without showing the window.
            if (child != null && child.ItemLevel > 0)
            {
                // Reduces any selected node to its level-1 Job or Master node, or null if there is
                // none; with null the dialog still opens without project details.
                child = child.LevelOneAncestorSelfOrNull;

                wp.BtnClicked = p;
                if (child != null)
                {
                    wp.JoborMaster = child.BaseType;

                    // Masters are looked up by name, while Jobs are loaded by name and path with
                    // Sections included. Both are also stored as SelectedProject.
                    if (wp.JoborMaster == "Master")
                    {
                        wp.SelectedMaster = masterRepository.GetMaster(child.Name);
                        wp.SelectedProject = wp.SelectedMaster;
                    }
                    else
                    {
                        wp.SelectedJob = jobRepository.GetByNameandPath(child.Name, child.Path, true);
                        wp.SelectedProject = wp.SelectedJob;
                    }
                    wp.JoborMasterName = child.Name;
                    wp.JoborMasterPath = child.Path;
                }

                //pass info to view model
                vm.ParameterInfo(wp);
                vm.IsNewJob = bIsNewJob;

                dialogService.ShowDialog(this, vm);
                // On a true result a Master's name and path are recorded in the repository,
                // tailoring is offered when TailorSections is 1, and the right side is reloaded
                // for the project node.
                if (vm.WindowCloseResult == true)
                {
                    if (wp.JoborMaster == "Master")
                    {
                        //store the master name and location!
                        masterRepository.AddNew(wp.JoborMasterName, wp.JoborMasterPath);
                    }

                    //offer new autotailoring window if set to on.
                    if (ApplicationSetting.TailorSections == 1)
                    {
                        LoadTailoringSectionsWindow("Add Sections");
                    }

                    ReloadWindow(child, true);
                }
            }
        }

        public void LoadConnectMastersWindow()
        {
            UIHelper.SetBusyState();
            ConnectMastersViewModel vm = new ConnectMastersViewModel();

            TreeItem child = SelectedTreeItem;
            if (child != null)
            {
                // The selected path is stored before the dialog so the connect window can use it.
                LastUsedJobOrMaster = child.Path;
            }

            dialogService.ShowDialog(this, vm);
            if (vm.WindowCloseResult == true)
            {
                // change the active node if we removed the master, so a refresh of the list is not so zealous about the child type
                if (child != null)
                {
                    // If the selected Master was disconnected in the dialog, the selection and
                    // last-used path are cleared so the reload does not target a node that is
                    // gone.
                    if (child.ProjectType == "Master")
                    {
                        if (!masterRepository.IsMasterConnected(child.Name, child.Path))
                        {
                            SelectedTreeItem = null;
                            LastUsedJobOrMaster = null;
                            child = null;
                        }
                    }
                }

                //CR - need to refresh in case someone disconnected a master!
                LoadMasterTreeItems();
                ReloadWindow(child, true);
            }
        }

        /// <summary>
        /// Loads the Backup and Restore window; on its Restore tab for a downloaded UFGS Master (restored at once)
        /// or for a Master archive already on this computer. Reloads the tree after a restore when reloadTree is set.
        /// </summary>
        public void LoadBackupRestoreWindow(bool reloadTree, bool isUFGSdownload, bool isArchiveMasterRestoreOnly)
        {
            UIHelper.SetBusyState();
            BackupRestoreViewModel vm = new BackupRestoreViewModel();
            vm.IsUFGSdownload = isUFGSdownload;
            vm.IsArchiveMasterRestoreOnly = isArchiveMasterRestoreOnly;

            TreeItem child = SelectedTreeItem;
            // The null-conditional operators leave both names null when nothing is selected in the
            // tree.
            vm.ParameterInfo(new WindowParameterPasser { JoborMaster = child?.LevelOneAncestorOrSelf.ParentName, JoborMasterName = child?.LevelOneAncestorOrSelf.Name });
            dialogService.ShowDialog(this, vm);
            // The tree is rebuilt only when reloadTree is set, the dialog returned true and it
            // ended on tab index 3.
            if (reloadTree && vm.WindowCloseResult == true && vm.SelectedTabIndex == 3)
            {
                // a restored Job or Master joins the tree
                LoadTreeItems();
                ReloadWindow(child, true);
            }
        }

        /// <summary>
        /// Loads the Tailor Sections window for the selected Job or Master: for all its Sections (p null), the selected
        /// Sections ("Sections"), or the Sections just added or overwritten ("Add Sections", "Overwrite").
        /// </summary>
        public void LoadTailoringSectionsWindow(string p)
        {
            UIHelper.SetBusyState();
            // With no current project node the method returns without opening the window.
            TreeItem child = CurrentProjectTreeItem;
            if (child != null)
            {
                // A null p clears the cached list so the window covers all Sections. "Sections"
                // caches the right-side selection as tree items with no expiry. Any other value
                // keeps whatever list is already cached.
                if (p == null)
                {
                    MemoryCache.Default.Remove("addedSections");
                }
                else if (p == "Sections")
                {
                    MemoryCache.Default.Set("addedSections", rightSideSelectedSections.Select(s => s.ToTreeitem()).ToList(), DateTimeOffset.MaxValue);
                }

                WindowParameterPasser wp = new WindowParameterPasser();
                wp.ApplicationSettings = applicationSettings;
                wp.BtnClicked = p;
                wp.JoborMaster = child.BaseType;
                wp.JoborMasterName = child.Name;
                wp.JoborMasterPath = child.Path;

                TailorSectionsViewModel vm = new TailorSectionsViewModel();
                vm.ParameterInfo(wp);
                dialogService.ShowDialog(this, vm);
                // The cached list is removed after the dialog closes, whatever its result, so a
                // later call does not pick it up.
                MemoryCache.Default.Remove("addedSections");
                if (vm.WindowCloseResult == true)
                {
                    // The project node is reloaded only when the dialog closes with a true result.
                    ReloadWindow(child, true);
                }
            }
        }
        #endregion load windows
    }
}
