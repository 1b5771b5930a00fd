/*
 * Handles what happens when the user selects a node in the project tree, plus window sizing,
 * status text and the "Result Files" found-files folder. Tree levels are read from Parent chains:
 * level 0 is a top node such as Jobs or Masters, level 1 a project, and levels 2 and 3 are
 * subfolders beneath it. SelectedTreeItemMethod keeps the project cached under "cachedJobMaster",
 * builds its pull table when needed, sets button flags and menu labels, reloads the grid, and then
 * calls HandleClicksBackForward to record history. The methods share SelectedTreeItem, Sections,
 * hasFoundFilesFolder, the back and forward stacks, and sCurrentProjectPathFolders. F5Refresh and
 * RefreshProject rebuild the tree or grid and then re-sync the found-files views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region Methods

        /// <summary>
        /// Runs after SelectedTreeItem changes. For a non-null item it updates the cache, flags,
        /// context-menu text and grid, and then records navigation history. For a null item it
        /// clears the cache. In both cases it disables the section buttons and raises change
        /// notifications for the bound properties.
        /// </summary>
        private void SelectedTreeItemMethod()
        {
            // Set only when the item's BaseType is "Processed Files"; it is used just once, to
            // choose the print menu caption.
            bool bProcessedSelected = false;

            if (SelectedTreeItem != null)
            {
                SelectedFolderColor = SelectedTreeItem.ImageColor;

                //Show the busy state so the user can see that a long-running process like Reload Masters is still going
                UIHelper.SetBusyState();

                // Only levels 0 to 3 are handled; any other level leaves the cache unchanged.
                switch (SelectedTreeItem.ItemLevel)
                {
                    case 0:
                        break;

                    case 1:
                        try
                        {
                            // The cache returns an object, so this is a reference comparison with
                            // the TreeItem. Selecting the project that is already cached skips
                            // rebuilding its pull table.
                            if (MemoryCache.Default.Get("cachedJobMaster") != SelectedTreeItem)
                            {
                                // On a remote drive that already has a pull.tbl, the table is
                                // rebuilt in the background. Otherwise ProjectRepository rebuilds
                                // it synchronously before the UI continues.
                                if (NativeMethods.GetDriveTypeFromPath(SelectedTreeItem.SectionsPath) == SI_GLOBALS.DRIVE_REMOTE && File.Exists(SelectedTreeItem.SectionsPath + "\\pull.tbl"))
                                {
                                    GenPullTableBackground(SelectedTreeItem.BaseType, SelectedTreeItem.Name, SelectedTreeItem.SectionsPath, true);
                                }
                                else
                                {
                                    new ProjectRepository().GenerateProjectPullTable(SelectedTreeItem.SectionsPath, true);
                                }
                                // DateTimeOffset.MaxValue means the entry never expires on its
                                // own; it stays until it is replaced or removed. Set runs only
                                // after generation succeeds, so a failed project is retried the
                                // next time it is selected.
                                MemoryCache.Default.Set("cachedJobMaster", SelectedTreeItem, DateTimeOffset.MaxValue);
                            }
                        }
                        catch (Exception e)
                        {
                            ErrorLog.LogException(e);
                            // The failure is logged and shown to the user, but the method carries
                            // on and still updates flags and loads the grid for the item.
                            dialogService.ShowMessageBox(this, $"SpecsIntact encountered an error attempting to display {SelectedTreeItem.BaseType} {SelectedTreeItem.Name}.\n\nPlease refresh this {SelectedTreeItem.BaseType} using the F5 key.  If the problem recurs, please contact SpecsIntact support.", "Error Loading Project", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        break;

                    case 2:

                        // A subfolder stores its project, not itself. Going from a project's
                        // subfolder back to that project therefore finds the same reference at the
                        // check above and does not regenerate the pull table.
                        MemoryCache.Default.Set("cachedJobMaster", SelectedTreeItem.Parent, DateTimeOffset.MaxValue);
                        break;

                    case 3:
                        // A level-3 item's grandparent is the project, for the same reason as
                        // level 2.
                        MemoryCache.Default.Set("cachedJobMaster", SelectedTreeItem.Parent.Parent, DateTimeOffset.MaxValue);
                        break;
                }

                BtnPropertyEnabled = (SelectedTreeItem.BaseType == "Master" || SelectedTreeItem.BaseType == "Job");

                IsPDFSelected = (SelectedTreeItem.BaseType == "PDF Files");

                IsWordSelected = (SelectedTreeItem.BaseType == "Word Files");

                bProcessedSelected = (SelectedTreeItem.BaseType == "Processed Files");

                try
                {
                    // AllFound holds tuples whose Item1 is a project path. If the lookup throws,
                    // for example because AllFound is null and Any rejects a null source, the item
                    // is treated as having no found files.
                    IsFoundFilesExists = AllFound.Any(x => x.Item1 == SelectedTreeItem.Path); //Check to see if the current project has a Found Files records....
                }
                catch (Exception)
                {
                    IsFoundFilesExists = false;
                }

                // && binds tighter than ?:, so the short caption appears only below project level
                // when a PDF, Word or processed folder is selected. For example, a level-2 "PDF
                // Files" item gets "_Print or Publish...", while any level-1 project gets
                // "_Process and Print/Publish...".
                ProjectPrintProcessText = (SelectedTreeItem.ItemLevel > 1) && (IsPDForWordFileSelected || bProcessedSelected) ? "_Print or Publish..." : "_Process and Print/Publish...";
                SectionPrintProcessText = "Process and Print/Publish...";

                // Default header, kept unless a Job's PDF folder matches one of the cases below.
                PDFContextMenuHeader = "Delete PDF Subfolders...";

                if ((SelectedTreeItem.ProjectType == "Job") && (SelectedTreeItem.BaseType == "PDF Files"))
                {
                    // A PDF folder whose parent is also "PDF Files" is a single subfolder. A top
                    // PDF folder that has children offers to delete them all; if ContextMenuName
                    // were "PDF Files", the header would read "Delete All PDF Subfolders...".
                    if (SelectedTreeItem.Parent.BaseType == "PDF Files")
                    {
                        PDFContextMenuHeader = "Delete PDF Subfolder " + SelectedTreeItem.ContextMenuName.Replace("File", "Folder") + "...";
                    }
                    else if (SelectedTreeItem.Children != null)
                    {
                        PDFContextMenuHeader = "Delete All " + SelectedTreeItem.ContextMenuName.Replace("File", "Subfolder") + "...";
                    }
                }

                //Search and Replace Context Menu Menu Item

                SearchReplaceContextMenuHeader = string.Empty;
                // Reset on every selection, so only the two cases below enable the Search and
                // Replace item.
                SearchReplaceContextMenuEnabled = false;

                if (SelectedTreeItem.BaseType == "Result Files")
                {
                    SearchReplaceContextMenuHeader = "Again...";
                    SearchReplaceContextMenuEnabled = true;
                }

                // Runs after the Result Files check, so on a level-1 item the project name
                // replaces the "Again..." header.
                if (SelectedTreeItem.ItemLevel == 1)
                {
                    SearchReplaceContextMenuHeader = SelectedTreeItem.Name;
                    SearchReplaceContextMenuEnabled = true;
                }

                //Reload the data grid
                GetProject(false);

                // Fills the grid for SelectedProject; the title check below reads the same
                // SelectedProject.
                GetProjectSections(true, SelectedProject);

                // This exact placeholder title marks a project whose properties were filled in
                // automatically. The warning reappears on each selection until the title is
                // changed.
                if (SelectedProject != null && SelectedProject.Title == "SpecsIntact-Generated Title – Please Review All Project Settings.")
                {
                    string strMsg = "Some properties for Job " + SelectedTreeItem.Name + " may be missing.\n" +
                                    "\n" +
                                    "Please review the Job properties for accuracy and completeness, and then click 'OK' to eliminate this message.";
                    MsgBox(strMsg, "Missing Job Properties", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                // History is recorded only for a non-null selection and after the grid has loaded.
                HandleClicksBackForward();
            }
            else
            {
                // Dropping the cache entry means the next project selected is always treated as
                // new and has its pull table generated.
                MemoryCache.Default.Remove("cachedJobMaster");
                BtnPropertyEnabled = false;
            }

            // Section buttons are disabled on every tree change, including a null selection,
            // because no grid row is selected yet.
            BtnSectionEnabled = false;

            BtnSectionPropertyEnabled = false;

            // Raised in both branches so the bindings refresh even when the selection was cleared.
            OnPropertyChanged("SelectedTreeItem");
            OnPropertyChanged("BtnPropertyEnabled");
            OnPropertyChanged("Sections");
            OnPropertyChanged("BtnSectionEnabled");
            OnPropertyChanged("CurrentProjectTreeItem");
            OnPropertyChanged("IsProjectSelected");
            OnPropertyChanged("ProjectContextMenuItemName");
            OnPropertyChanged("TreeViewIconColorText");
            OnPropertyChanged("FindJobsOrMastersContextString");
        }

        /// <summary>
        /// Keeps tree navigation history as strings of the form
        /// "projectPath|subfolder|childOfSubfolder|". The entry for the previous selection is
        /// pushed onto the back stack, and the forward stack is cleared.
        /// </summary>
        private void HandleClicksBackForward()
        {
            // When iDoBackForwardProcessing is ProcessForwardBack, nothing is recorded and both
            // stacks stay as they are.
            if (iDoBackForwardProcessing != DoBackForwardProc.ProcessForwardBack)
            {
                try
                {
                    TreeItem projectNode = null;
                    TreeItem subFolderNode = null;
                    TreeItem childOfSubfolderNode = null;

                    // "|||" is the empty entry. It is never pushed onto the back stack.
                    string sNewProjectNodePathSubFolders = "|||";

                    switch (SelectedTreeItem.ItemLevel)
                    {
                        case 0:
                            // Level 0 uses the node Name rather than a path, for example
                            // "Jobs|||".
                            sNewProjectNodePathSubFolders = SelectedTreeItem.Name + "|" + string.Empty + "|" + string.Empty + "|";
                            break;

                        case 1:
                            projectNode = SelectedTreeItem;
                            break;

                        case 2:
                            if (SelectedTreeItem.Parent != null)
                            {
                                projectNode = SelectedTreeItem.Parent;
                                subFolderNode = SelectedTreeItem;
                            }
                            break;

                        case 3:
                            if (SelectedTreeItem.Parent != null && SelectedTreeItem.Parent.Parent != null)
                            {
                                projectNode = SelectedTreeItem.Parent.Parent;
                                subFolderNode = SelectedTreeItem.Parent;
                                childOfSubfolderNode = SelectedTreeItem;
                            }
                            break;
                    }

                    // A level 1 to 3 item without the expected Parent chain, or any level above 3,
                    // leaves projectNode null and resets the history. A level 0 item keeps the
                    // entry built above.
                    if (projectNode == null && SelectedTreeItem.ItemLevel != 0)
                    {
                        ResetBackForwardSettings();
                    }
                    else
                    {
                        if (projectNode != null)
                        {
                            sNewProjectNodePathSubFolders = projectNode.Path + "|" + (subFolderNode == null ? string.Empty : subFolderNode.Name) + "|" + (childOfSubfolderNode == null ? string.Empty : childOfSubfolderNode.Name) + "|";
                        }

                        // Only a different, non-empty previous entry is pushed. For example, going
                        // from "C:\P|PDF Files||" to "C:\P|||" pushes the first string, while
                        // clicking the same node again pushes nothing.
                        if ((sNewProjectNodePathSubFolders != sCurrentProjectPathFolders) && sCurrentProjectPathFolders != "|||")
                        {
                            sBackProjectPaths.Push(sCurrentProjectPathFolders);
                        }
                        BackEnabled = sBackProjectPaths.Count() > 0;

                        // Any new selection discards the forward history.
                        sForwardProjPaths.Clear();
                        ForwardEnabled = false;

                        sCurrentProjectPathFolders = sNewProjectNodePathSubFolders;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while building the entry resets the history rather than leaving
                    // the stacks partly updated.
                    ErrorLog.LogException(e);
                    ResetBackForwardSettings();
                }
            }
        }

        /// <summary>
        /// Reads the saved window layout for the main window as a comma-separated string. The first
        /// field is "Maximized", "Center", or the top coordinate. For "Center" and for explicit
        /// coordinates, the string must have at least four fields.
        /// </summary>
        private void SetMainWindowSize()
        {
            var sSplit = startupRepository.GetWindowSize(Application.Current.MainWindow.Name).Split(new char[] { ',' });

            if (sSplit[0] == "Maximized")
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
            else if (sSplit[0] == "Center")
            {
                // In the "Center" form, fields 2 and 3 are height and width; field 1 is not read.
                // int.Parse requires whole numbers here.
                Application.Current.MainWindow.Height = int.Parse(sSplit[2]);
                Application.Current.MainWindow.Width = int.Parse(sSplit[3]);

                var iActivePrimaryMonitorWidth = (int)SystemParameters.PrimaryScreenWidth;
                var iActivePrimaryMonitorHeight = (int)SystemParameters.PrimaryScreenHeight;
                var iAppWidth = (int)Application.Current.MainWindow.Width;
                var iAppHeight = (int)Application.Current.MainWindow.Height;

                // Centres the window on the primary screen. For a 1920x1080 screen and a 1000x700
                // window, Left is 960 - 500 = 460 and Top is 540 - 350 = 190.
                Application.Current.MainWindow.Left = iActivePrimaryMonitorWidth / 2 - iAppWidth / 2;
                Application.Current.MainWindow.Top = iActivePrimaryMonitorHeight / 2 - iAppHeight / 2;
            }
            else
            {
                // Fields are top, left, height and width, parsed as doubles and truncated to whole
                // pixels.
                Application.Current.MainWindow.Top = (int)Convert.ToDouble(sSplit[0]);
                Application.Current.MainWindow.Left = (int)Convert.ToDouble(sSplit[1]);
                Application.Current.MainWindow.Height = (int)Convert.ToDouble(sSplit[2]);
                Application.Current.MainWindow.Width = (int)Convert.ToDouble(sSplit[3]);

                // The window is first moved into view and then clamped to the screen size, so a
                // layout saved on a larger or missing monitor still fits.
                MoveIntoView();

                SizeToFit();
            }
        }

        /// <summary>
        /// Fills the status bar and the grid caption from SelectedTreeItem, which must be non-null.
        /// The file count comes from the current Sections, so the grid should already be loaded.
        /// </summary>
        private void SetStatusBarAndOtherLabels()
        {
            StatusBar.TextBlock1 = SelectedTreeItem.ProjectName;
            StatusBar.TextBlock2 = SelectedTreeItem.ProjectTitle;
            StatusBar.TextBlock3 = Sections.Count.ToString() + " Files";

            new DispatcherTimer(DispatcherPriority.Render);

            SectionText = "Contents of '" + SelectedTreeItem.Name;
            // The Jobs and Masters nodes are compared case-insensitively and show only their name.
            // Other nodes add their Title after the name.
            if (SelectedTreeItem.Name.ToUpper() != "JOBS" && SelectedTreeItem.Name.ToUpper() != "MASTERS")
            {
                SectionText = "Contents of '" + SelectedTreeItem.Name + "' - " + SelectedTreeItem.Title;
            }

            // For found-files, PDF, Word and processed folders, the caption names the project
            // instead of the node title.
            if (SelectedTreeItem.BaseType == "Result Files" || SelectedTreeItem.BaseType == "PDF Files" || SelectedTreeItem.BaseType == "Word Files" || SelectedTreeItem.BaseType == "Processed Files")
            {
                if (SelectedTreeItem.ItemLevel == 2)
                {
                    // For example, project "ABC" with its level-2 "PDF Files" folder shows
                    // "Contents of 'ABC: PDF Files'".
                    SectionText = "Contents of '" + SelectedTreeItem.ProjectName + ": " + SelectedTreeItem.Name + "'";

                    if (SelectedTreeItem.BaseType == "Result Files")
                    {
                        // The last search term is looked up by the project's path, which is the
                        // parent of a level-2 folder.
                        SectionText = SectionText + " (last search term was '" + GetLastSearchTerm(SelectedTreeItem.Parent.Path) + "')";
                    }
                }
                else
                {
                    // Any other level, such as a level-3 PDF subfolder, is labelled as a PDF
                    // subfolder of the project.
                    SectionText = "Contents of '" + SelectedTreeItem.ProjectName + ": PDF Subfolder " + SelectedTreeItem.Name + "'";
                }
            }
        }

        /// <summary>
        /// Refreshes the entries in a project's "Result Files" list with current Section objects
        /// from the project, while keeping each entry's FoundCount and IsFound. It does nothing at
        /// level 0, or when the project has no found-files folder.
        /// </summary>
        private void UpdateSectionsInFoundFilesFolder(bool reloadSectionsRequested = true)
        {
            if (SelectedTreeItem.ItemLevel > 0)
            {
                TreeItem projectTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;

                if (projectTreeItem.HasFoundFilesFolder)
                {
                    ObservableCollection<Section> sections = null;
                    List<Section> oSections = null;

                    //Complete tree was clicked (not uploaded) sections from the grid
                    if (SelectedTreeItem.ItemLevel == 1)
                    {
                        // At project level the grid already holds the project's sections, so they
                        // are reused instead of being read again.
                        sections = Sections;
                    }
                    else
                    {
                        if (projectTreeItem.BaseType == "Master")
                        {
                            // Below project level the sections are read from the repository, using
                            // the Master or Job loader. Col11Visibility is passed as 1 or 0.
                            oSections = sectionRepository.GetMasterByPath(projectTreeItem.Path, ApplicationSetting.IconColors, projectTreeItem.Name, reloadSectionsRequested, null, Col11Visibility ? 1 : 0);
                        }
                        else
                        {
                            oSections = sectionRepository.GetJobByPath(projectTreeItem.Path, ApplicationSetting.IconColors, projectTreeItem.Name, false, reloadSectionsRequested, null, Col11Visibility ? 1 : 0);
                        }

                        if (oSections != null)
                        {
                            sections = new ObservableCollection<Section>(oSections);
                        }
                    }

                    if (sections != null && sections.Count > 0)
                    {
                        // Found entries are refreshed only when the project node has a "Result
                        // Files" child.
                        if (projectTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files") != null)
                        {
                            ObservableCollection<Section> results = GetFoundSections(projectTreeItem.Path);

                            Section newSection = null;

                            if (results != null && results.Count > 0)
                            {
                                for (var i = 0; i < results.Count; i++)
                                {
                                    // Entries are matched by Name. An entry with no matching
                                    // section keeps its old Section object.
                                    newSection = sections.FirstOrDefault(x => x.Name == results[i].Name);

                                    if (newSection != null)
                                    {
                                        var iFoundCount = results[i].FoundCount;
                                        var bIsFound = results[i].IsFound;
                                        // The found-count and found flag are saved before the
                                        // entry is replaced, then copied onto the new section,
                                        // because the fresh section does not carry search results.
                                        results[i] = newSection;
                                        results[i].FoundCount = iFoundCount;
                                        results[i].IsFound = bIsFound;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the found Jobs and Masters in the grid when a top-level folder has a found-files
        /// folder. SelectedTreeItem.Parent is dereferenced, so it must be non-null.
        /// </summary>
        private void UpdateProjectsInFoundFilesFolder(bool reloadProjectsRequested = true)
        {
            TreeItem baseTreeItem = SelectedTreeItem.Parent;

            if (SelectedTreeItem.Parent.HasFoundFilesFolder && ProjectsFound.Count > 0)
            {
                ObservableCollection<Project> projects = new ObservableCollection<Project>();

                if (baseTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files") != null)
                {
                    projects = ProjectsFound;
                    if (projects.Count > 0)
                    {
                        // The grid is cleared only when there are found projects to show;
                        // otherwise it keeps its contents.
                        Sections.Clear();

                        foreach (Project project in projects)
                        {
                            // Each project is shown as a Section row. The Division column shows
                            // the contract, ModifiedOn shows the location, and DisplayStatus shows
                            // the job status. Rows are coloured by Job or Master.
                            var section = project.ToSection();
                            section.SectionColor = project.IsJob ? ColorJobs : ColorMasters;
                            section.Division = project.DisplayContract;
                            section.ModifiedOn = project.DisplayLocation;
                            section.DisplayStatus = project.DisplayJobStatus;
                            Sections.Add(section);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the "Result Files" column layout exists in the registry and records which
        /// tree folders have a found-files folder. It then selects the "Result Files" node for
        /// savedTreeItem and refreshes its list.
        /// </summary>
        private void CreateAndSelectFoundFilesFolder(TreeItem savedTreeItem, bool reloadSectionsRequested = true)
        {
            if (!startupRepository.CheckKeyExists(@"Software\SpecsIntact\FrontEnd\Columns", "Result Files"))
            {
                RegistryFunctions RegFnct = new RegistryFunctions();
                // The default layout is column name and width pairs: Name 149, Title 350, Date
                // Modified 100, Occurrences 75.
                RegFnct.ModifyKey(@"Software\SpecsIntact\FrontEnd\Columns", "Result Files", "Name,149,Title,350,Date Modified,100,Occurrences,75", RegistryValueKind.String);
            }

            if (hasFoundFilesFolder != null)
            {
                if (savedTreeItem != null)
                {
                    if (!hasFoundFilesFolder.Contains(savedTreeItem.Name))
                    {
                        hasFoundFilesFolder.Add(savedTreeItem.Name);
                    }

                    savedTreeItem.HasFoundFilesFolder = true;
                }
                else
                {
                    // With an existing list and no saved item, "Jobs" is recorded and the method
                    // returns without selecting anything.
                    hasFoundFilesFolder.Add("Jobs");
                    return;
                }
            }
            else
            {
                // When the list is created here, savedTreeItem is dereferenced, so it must be
                // non-null on this path.
                hasFoundFilesFolder = new List<string>();
                hasFoundFilesFolder.Add(savedTreeItem.Name);
            }

            // Jobs and Masters never both stay in the list: recording one removes the other.
            if (savedTreeItem.Name == "Jobs" && hasFoundFilesFolder.Contains("Masters"))
            {
                hasFoundFilesFolder.Remove("Masters");
            }

            if (savedTreeItem.Name == "Masters" && hasFoundFilesFolder.Contains("Jobs"))
            {
                hasFoundFilesFolder.Remove("Jobs");
            }

            SelectedTreeItem = savedTreeItem;

            // At levels 0 and 1 the node is expanded and its "Result Files" child is selected. At
            // level 2 the sibling "Result Files" under the same parent is selected. Any other
            // level keeps savedTreeItem selected.
            switch (savedTreeItem.ItemLevel)
            {
                case 0:
                    SelectedTreeItem.IsNodeExpanded = true;
                    SelectedTreeItem = SelectedTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                    if (SelectedTreeItem == null)
                    {
                        // If the child is not found, perhaps because the children were loaded
                        // before the folder existed, clearing ChildrenLoaded forces a reload
                        // before a second search.
                        savedTreeItem.ChildrenLoaded = false;
                        ExpandTreeItemNode(savedTreeItem, true);
                        SelectedTreeItem = savedTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                    }
                    if (SelectedTreeItem != null)
                    {
                        SelectedTreeItem.IsNodeSelected = true;
                    }
                    break;

                case 1:

                    SelectedTreeItem.IsNodeExpanded = true;
                    SelectedTreeItem = SelectedTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                    if (SelectedTreeItem == null)
                    {
                        savedTreeItem.ChildrenLoaded = false;
                        ExpandTreeItemNode(savedTreeItem, true);
                        SelectedTreeItem = savedTreeItem.Children.FirstOrDefault(x => x.Name == "Result Files");
                    }
                    if (SelectedTreeItem != null)
                    {
                        SelectedTreeItem.IsNodeSelected = true;
                    }

                    break;

                case 2:
                    SelectedTreeItem.Parent.IsNodeExpanded = true;
                    SelectedTreeItem = SelectedTreeItem.Parent.Children.FirstOrDefault(x => x.Name == "Result Files");
                    if (SelectedTreeItem != null)
                    {
                        // A level-2 start also reloads the window for the new selection; levels 0
                        // and 1 rely only on IsNodeSelected.
                        ReloadWindow(SelectedTreeItem);
                    }

                    break;
            }

            if (SelectedTreeItem != null)
            {
                // The level of the final selection decides the refresh: level 0 shows projects,
                // and any deeper level refreshes sections.
                if (SelectedTreeItem.ItemLevel == 0)
                {
                    UpdateProjectsInFoundFilesFolder();
                }
                else
                {
                    UpdateSectionsInFoundFilesFolder(reloadSectionsRequested);
                }
            }

            // Invalidates the main window so it repaints with the new selection and grid.
            NativeMethods.InvalidateWindow(Extensions.GetMainWindowHandle());
        }

        /// <summary>
        /// Clamps the window height and width to the primary screen; the position is left
        /// unchanged.
        /// </summary>
        private void SizeToFit()
        {
            if (Application.Current.MainWindow.Height > SystemParameters.PrimaryScreenHeight)
            {
                Application.Current.MainWindow.Height = SystemParameters.PrimaryScreenHeight;
            }

            if (Application.Current.MainWindow.Width > SystemParameters.PrimaryScreenWidth)
            {
                Application.Current.MainWindow.Width = SystemParameters.PrimaryScreenWidth;
            }
        }

        /// <summary>
        /// Adds the children of the first top node (Jobs) or the second (Masters) to ocollProj,
        /// converted to Job or Master projects. A null collection adds nothing.
        /// </summary>
        private void GetLoadedProjects(ref ObservableCollection<Project> ocollProj, bool bJobs = true)
        {
            if (ocollProj != null)
            {
                // Masters need at least two top nodes and Jobs at least one, so First and
                // Skip(1).First never run on too short a list.
                if (ListofJobsAndMasters.Count > (bJobs ? 0 : 1) && ocollProj != null)
                {
                    foreach (var item in bJobs ? ListofJobsAndMasters.First().Children : ListofJobsAndMasters.Skip(1).First().Children)
                    {
                        Project project = (bJobs ? (Project)item.ToJob() : item.ToMaster());

                        project.DisplayContract = item.Contract;

                        if (bJobs)
                        {
                            // Location and job status are set only for jobs; masters get only the
                            // contract.
                            project.DisplayLocation = item.Location;
                            project.DisplayJobStatus = item.JobStatus;
                        }

                        project.ProjectIconColor = bJobs ? ColorJobs : ColorMasters;

                        // The "Result Files" child sits among the projects in the tree but is not
                        // a project, so it is left out.
                        if (project.Name != "Result Files")
                        {
                            ocollProj.Add(project);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the selected project's data and the whole tree, then selects the same project
        /// or subfolder again. Below project level it remembers the subfolder name and level, and
        /// moves the selection to the project first.
        /// </summary>
        private void F5Refresh()
        {
            string savedProjectSubFolderName = string.Empty;
            int savedProjectSubFolderLevel = 0;

            ProjectRepository projectRepository = new ProjectRepository();

            if (SelectedTreeItem.ItemLevel > 1)
            {
                savedProjectSubFolderName = SelectedTreeItem.Name;
                savedProjectSubFolderLevel = SelectedTreeItem.ItemLevel;
                SelectedTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;
            }

            LastUsedJobOrMaster = SelectedTreeItem.Path;

            if (SelectedTreeItem.BaseType == "Master")
            {
                // A selected master is registered again through AddNew before its pull table is
                // rebuilt.
                masterRepository.AddNew(SelectedTreeItem.ToMaster());
            }

            // Unlike selection, the pull table is always rebuilt synchronously here, even on a
            // remote drive.
            projectRepository.GenerateProjectPullTable(SelectedTreeItem.SectionsPath, true);

            if (SelectedTreeItem.BaseType == "Job")
            {
                // A job also gets its pull table and outline processed.
                jobRepository.ProcessJobPullTableAndOutline(SelectedTreeItem.ToJob());
            }

            List<Master> offLineMasters = masterRepository.GetAllOffLine();
            List<Master> onLineMasters = masterRepository.GetAll();
            List<Master> newOffLineMasters = masterRepository.GetAllOffLine();
            // Starts with an empty name so that, when a default master already exists, an empty
            // string is passed below.
            Master defaultMaster = new Master();
            defaultMaster.Name = string.Empty;

            // If no online master is the default, the first online master becomes the default and
            // is saved. With no online masters, defaultMaster is null and an empty name is passed.
            if (!onLineMasters.Any((Master y) => y.IsDefaultMaster))
            {
                defaultMaster = onLineMasters.FirstOrDefault();
                if (defaultMaster != null)
                {
                    defaultMaster.IsDefaultMaster = true;
                    masterRepository.SetDefault(defaultMaster.Name);
                }
            }

            CheckForMissingMasters(offLineMasters, newOffLineMasters, defaultMaster == null ? string.Empty : defaultMaster.Name);
            // The tree is rebuilt; the search below starts from SelectedTreeItem as it stands
            // afterwards.
            LoadTreeItems();
            TreeItem foundTreeItem = SelectedTreeItem;

            if (!string.IsNullOrEmpty(savedProjectSubFolderName))
            {
                // The project's children are reloaded so the remembered subfolder can be found in
                // the fresh tree.
                ReloadChildren(SelectedTreeItem);
                if (savedProjectSubFolderLevel == 3)
                {
                    // Level-3 items are searched for under a "PDF Files" folder first, then by the
                    // saved name. If either search fails, null is passed to ReloadWindow.
                    foundTreeItem = foundTreeItem.Children.FirstOrDefaultFromMany(y => y.Children, x => x.Name == "PDF Files");
                }
                if (foundTreeItem != null)
                {
                    foundTreeItem = foundTreeItem.Children.FirstOrDefaultFromMany(y => y.Children, x => x.Name == savedProjectSubFolderName);
                }
            }
            ReloadWindow(foundTreeItem);
        }

        /// <summary>
        /// Reloads the grid for the current selection and then re-syncs the found-files sections
        /// and projects. The projects step dereferences SelectedTreeItem.Parent, so it must be
        /// non-null.
        /// </summary>
        private void RefreshProject()
        {
            //Force grid reload
            ReloadWindow(SelectedTreeItem);

            UpdateSectionsInFoundFilesFolder();

            UpdateProjectsInFoundFilesFolder();
        }

        /// <summary>
        /// Clearing ChildrenLoaded before expanding makes ExpandTreeItemNode load the children
        /// again instead of reusing the loaded ones. A null node is ignored.
        /// </summary>
        private void ReloadChildren(TreeItem tNode)
        {
            if (tNode != null)
            {
                tNode.ChildrenLoaded = false;
                ExpandTreeItemNode(tNode, true);
            }
        }

        #endregion Methods
    }
}
