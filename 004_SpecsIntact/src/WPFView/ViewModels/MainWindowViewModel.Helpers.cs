/*
 * Helper routines for the main window view model. They find and cache a project's Word output
 * folder, run the confirm-selections dialog and map how it was closed, and pick sections from the
 * left list or the right-side selection, as new copies or as the live objects. They also load a
 * tree node's children when it expands and turn a comma-separated registry string into column
 * widths, visibility flags and headers. The rest load application settings and printer info and
 * pull the main window back onto the virtual screen. Several methods share view-model state
 * (Sections, rightSideSelectedSections, ColorJobs, ColorMasters, hasFoundFilesFolder,
 * ApplicationSetting), so LoadApplicationSettings must have filled ApplicationSetting before
 * ReadPrintInfo reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// This View Model provides the properties and commands required by the view.
    /// </summary>
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// gets the path of the Word Output Folder
        /// </summary>
        /// <param name="proj">Project</param>
        /// <returns></returns>
        private string GetWordFilesPath(Project proj)
        {
            // The folder is looked up only while the project has no WordFilesPath; once found it
            // is kept on the project, so later calls skip the repository entirely.
            if (string.IsNullOrEmpty(proj.WordFilesPath))
            {
                // Any exception from the lookup is caught and ignored, leaving WordFilesPath as it
                // was (null or empty), so callers must handle an empty result.
                try
                {
                    var loProjRepos = new ProjectRepository();
                    proj.WordFilesPath = loProjRepos.GetPublishFolder(proj, "word");
                }
                catch (Exception)
                {
                }
            }

            return proj.WordFilesPath;
        }

        /// <summary>
        /// Shows the Confirm Selections Dialog ,
        /// removes the sections the user has unchecked,
        /// and returns the button used by the user to close the dialog.
        /// </summary>
        /// <param name="sTitle">dialog title</param>
        /// <param name="sText">text to display at top of dialog</param>
        /// <param name="listSecInit">A list of Sections</param>
        /// <param name="noteText">Optional, another line of text for the dialog</param>
        /// <param name="bShowChangeHighlightBtns">Optional, whether or not to display the tag buttons</param>
        /// <param name="cHelpId">Optional: the help topic for this dialog</param>
        /// <param name="bSelectAll">should all be selected or None</param>
        /// <param name="bShowUnitBtns">Optional, whether or not to display the Remove Tag Radiobuttons</param>
        /// <param name="sUOM">Metric, English or Both is highlighted</param>
        /// <returns>A ConfirmSelections enum value indicating the action taken</returns>
        private ConfirmSelections ConfirmHits(
            string sTitle,
            string sText,
            ref List<Section> listSecInit,
            string noteText = null,
            bool bShowChangeHighlightBtns = false,
            ContextHelpID cHelpId = ContextHelpID.ChangeOrTagDialog,
            bool bSelectAll = true,
            bool bShowUnitBtns = false,
            string sUOM = "English")
        {
            // Cancel is returned both when the list is empty, in which case no dialog is shown,
            // and when the user closes the dialog without confirming.
            var ret = ConfirmSelections.Cancel;

            if (listSecInit.Count > 0)
            {
                // The note-text constructor is chosen only when a note is given, so a null or
                // empty note produces the same dialog as passing none.
                var csvm = string.IsNullOrEmpty(noteText)
                                  ? new ConfirmSelectionsViewModel(sTitle, sText, listSecInit, cHelpId, bSelectAll)
                                  : new ConfirmSelectionsViewModel(sTitle, sText, noteText, listSecInit, cHelpId, bSelectAll);

                if (bShowChangeHighlightBtns)
                {
                    // Setting IsRemoveTagDialog to 1 switches the dialog into its removal mode;
                    // the value read back after closing decides how the result is mapped below.
                    csvm.IsRemoveTagDialog = 1;
                    // Units are offered only when bShowUnitBtns is set: sUOM "Both" or "Metric"
                    // select those, and any other text falls to English. Without unit buttons the
                    // units are None.
                    csvm.RemoveMeasureUnits = bShowUnitBtns ?
                        sUOM.Equals("Both") ? ConfirmSelectionsUnits.Both : sUOM.Equals("Metric") ?
                            ConfirmSelectionsUnits.Metric : ConfirmSelectionsUnits.English : ConfirmSelectionsUnits.None;
                    // The first option starts selected when sUOM is "Metric" or when no unit
                    // buttons are shown. For example, sUOM "English" with unit buttons starts it
                    // cleared, so an untouched OK returns EnglishTag.
                    csvm.RemoveFirstChangeOrEnglish = sUOM == "Metric" || bShowUnitBtns == false ? true : false;
                }

                // The dialog is shown modally; WindowCloseResult is checked only after it closes.
                dialogService.ShowDialog(this, csvm);
                if (csvm.WindowCloseResult == true)
                {
                    // A normal dialog (IsRemoveTagDialog 0) gives OK. With unit buttons, the
                    // first-option flag picks MetricTag or EnglishTag. Otherwise the same flag
                    // picks RemoveFirstChange or RemoveNextChange.
                    ret = csvm.IsRemoveTagDialog == 0 ?
                                ConfirmSelections.OK :
                              bShowUnitBtns ? (csvm.RemoveFirstChangeOrEnglish
                                    ? ConfirmSelections.MetricTag
                                    : ConfirmSelections.EnglishTag) :
                              csvm.RemoveFirstChangeOrEnglish ? ConfirmSelections.RemoveFirstChange : ConfirmSelections.RemoveNextChange;

                    // The caller's list is replaced with only the sections still checked in the
                    // dialog. Unchecking every item therefore leaves an empty list while the
                    // chosen action is still returned.
                    listSecInit =
                        csvm.SectionsList.Where(y => y.IsSelected).ToList();
                }
            }

            return ret;
        }

        /// <summary>
        /// It returns all, or the ones selected.
        /// </summary>
        private List<Section> GetSelectedOrAllSections(bool bAll = false, bool bCopy = true, bool bSiDocsToo = false)
        {
            var retSections = new List<Section>();
            var ret = new List<Section>();

            // With bAll false, the checked sections are taken first; bSiDocsToo widens the pick
            // from SectionTypes.SECTION to every type.
            if ((!bAll) && (Sections != null))
            {
                if (bSiDocsToo)
                {
                    retSections = Sections.Where(y => y.IsSelected).ToList();
                }
                else
                {
                    retSections = Sections.Where(y => y.IsSelected && y.Type == SectionTypes.SECTION).ToList();
                }
            }

            // The fallback to all sections serves both bAll and an empty checked pick. For
            // example, with two checked non-SECTION items and bSiDocsToo false the pick is empty,
            // so every SECTION item is returned instead.
            if (retSections.Count == 0 && Sections != null)
            {
                if (bSiDocsToo)
                {
                    retSections = Sections.ToList();
                }
                else
                {
                    retSections = Sections.Where(y => y.Type == SectionTypes.SECTION).ToList();
                }
            }

            // With bCopy each result is a new Section built from the original by its copy
            // constructor; with bCopy false the objects held in Sections are returned as they are.
            if (bCopy && retSections.Count > 0)
            {
                foreach (var s in retSections)
                {
                    var sectionTrans = new Section(s);
                    ret.Add(sectionTrans);
                }
            }

            // If Sections is null the result is an empty list in either mode.
            return bCopy ? ret : retSections;
        }

        /// <summary>
        /// Gets a list of the selected Sections (for the right side of SI).
        /// </summary>
        /// <param name="bAllTypes">
        /// If True, retrieves all types, if false retrieves only those of the current format.
        /// </param>
        /// <param name="bCopy">Should be a copy of the selected sections</param>
        /// <param name="secType">search for specific type of section</param>
        /// <returns>A list of sections selected on the right side, otherwise an empty list</returns>
        private List<Section> GetSelectedSections(bool bAllTypes = true, bool bCopy = true,
            SectionTypes secType = SectionTypes.SECTION)
        {
            var retSections = new List<Section>();
            var ret = new List<Section>();

            // The right-side selection is read only while Sections is not null; a null Sections
            // gives an empty list even when items are selected on the right.
            if (Sections != null)
            {
                if (bAllTypes)
                {
                    // With bAllTypes true and bCopy false, the returned list is
                    // rightSideSelectedSections itself, so changing it changes the shared
                    // selection.
                    retSections = rightSideSelectedSections;
                }
                else
                {
                    // secType filters only when bAllTypes is false; its default keeps regular
                    // sections.
                    retSections = rightSideSelectedSections.Where(y => y.Type == secType).ToList();
                }

                if (bCopy && retSections.Count > 0)
                {
                    foreach (var s in retSections)
                    {
                        var sectionTrans = new Section(s);
                        ret.Add(sectionTrans);
                    }
                }
            }

            // A copy request on an empty selection returns the fresh empty list.
            return bCopy ? ret : retSections;
        }

        /// <summary>
        /// Reads and returns the default change request folder path.
        /// </summary>
        /// <returns>A string containing the path to the change request folder.</returns>
        private string GetDefaultChangeRequestFolder()
        {
            var changeRequestFolderPath = string.Empty;
            try
            {
                // Any failure is logged and reported to the user, and an empty string is returned
                // in place of a path, as the message tells the user they may need to browse.
                IChangeRequestRepository data = new ChangeRequestRepository();
                changeRequestFolderPath = data.GetDefaultChangeRequestFolder();
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(
                    this,
                    "SpecsIntact encountered an error determining the default Change Request folder.  You may need to browse for these files.",
                    "Change Request Folder",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return string.Empty;
            }

            return changeRequestFolderPath;
        }

        /// <summary>
        /// Handles the Expanded event by loading a new set of children.
        /// </summary>
        /// <param name="rea">The RoutedEventArgs which has the OriginalSource to expand</param>
        private void ExpandCommand(RoutedEventArgs rea)
        {
            if (rea != null)
            {
                // The busy state is set before the node's children are loaded.
                UIHelper.SetBusyState();
                var tvi = rea.OriginalSource as TreeViewItem;
                // Only headers that hold a TreeItem are expanded. They are passed with
                // bForceExpand false, so a node whose children are already loaded is not reloaded.
                if (tvi.HasHeader)
                {
                    var ti = tvi.Header as TreeItem;
                    if (ti != null)
                    {
                        ExpandTreeItemNode(ti, false);
                    }
                }

                // Marking the event handled stops the routed Expanded event from bubbling to
                // ancestor TreeViewItems.
                rea.Handled = true;
            }
        }

        /// <summary>
        /// Expands a node on the lefthand side of SpecsIntact
        /// </summary>
        /// <param name="ti">node to expand</param>
        /// <param name="bForceExpand">should all the children of the node be expanded recursivly?</param>
        private void ExpandTreeItemNode(TreeItem ti, bool bForceExpand = true)
        {
            if (ti != null)
            {
                // Forcing marks the node expanded and clears ChildrenLoaded, so the load below
                // runs even for a node that was loaded before.
                if (bForceExpand)
                {
                    ti.IsNodeExpanded = true;
                    ti.ChildrenLoaded = false;
                }

                // Without forcing, children load only the first time an expanded node is seen;
                // later expansions reuse them.
                if (ti.IsNodeExpanded && (!ti.ChildrenLoaded))
                {
                    // Only nodes at ItemLevel 0 or 1 are filled here; deeper nodes keep whatever
                    // children they already have.
                    if (ti.ItemLevel == 1 || ti.ItemLevel == 0)
                    {
                        TreeItem tini = null;
                        var treeRepos = new TreeViewRepository();

                        // Old children are cleared before the repository result replaces them.
                        if (ti.Children != null)
                        {
                            ti.Children.Clear();
                        }

                        // HasFoundFilesFolder is refreshed by matching the node's name in
                        // hasFoundFilesFolder, and only when that collection exists.
                        if (hasFoundFilesFolder != null)
                        {
                            ti.HasFoundFilesFolder = hasFoundFilesFolder.Contains(ti.Name);
                        }

                        // BaseType picks the tree kind: "Jobs" and "Find Project Results" load as
                        // jobs, "Masters" as masters, and anything else as a results document. The
                        // node itself is passed to the repository, and only the children of the
                        // returned item are kept.
                        if (ti.BaseType == "Jobs" || ti.BaseType == "Find Project Results")
                        {
                            tini = treeRepos.GetTreeViewOfType(TreeViewType.Jobs, null, ti, ColorJobs, ColorMasters);
                            ti.Children = tini.Children;
                        }
                        else if (ti.BaseType == "Masters")
                        {
                            tini = treeRepos.GetTreeViewOfType(TreeViewType.Masters, null, ti, ColorJobs, ColorMasters);
                            ti.Children = tini.Children;
                        }
                        else
                        {
                            tini = treeRepos.GetTreeViewOfType(TreeViewType.ResultsDoc, null, ti, ColorJobs, ColorMasters);
                            ti.Children = tini.Children;
                        }

                        // ChildrenLoaded is set even when the repository returns no children, so
                        // an empty node is not queried again unless forced.
                        ti.ChildrenLoaded = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the column visibility
        /// </summary>
        /// <param name="key">key type </param>
        private void SetColumnVisibility(string key)
        {
            // The registry value is a comma-separated list of column names, each followed by its
            // width. For example, "Name,150,Title,300," gives column 1 a width of 150 and Title a
            // width of 300.
            string strSettings = string.Empty;
            var sgValue = new RegistryFunctions().GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Columns", key, "");
            if (!string.IsNullOrEmpty(sgValue))
            {
                // For Jobs and Masters, a stored value with fewer than four entries that still
                // contains "Name" is discarded and replaced by the matching default from
                // Defaults.DefaultFrontEndColumns. For example, "Name,150" has two entries and is
                // reset.
                if (key == "Jobs" || key == "Masters")
                {
                    try
                    {
                        string[] colList = sgValue.Split(',');
                        if (colList.Length < 4 && colList.Contains("Name"))
                        {
                            sgValue = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                        sgValue = string.Empty;
                    }

                    // If no default matches the key, sgValue stays empty, and the layout below
                    // falls back to the Title and Date Modified columns.
                    if (string.IsNullOrEmpty(sgValue))
                    {
                        var defaultFrontEndColumns = Defaults.DefaultFrontEndColumns;
                        foreach (var column in defaultFrontEndColumns)
                        {
                            if (column.Key == key)
                            {
                                sgValue = column.Value;
                                break;
                            }
                        }
                    }
                }

                strSettings = sgValue;
            }

            // A trailing comma is removed so that Split does not yield an empty last entry.
            if (strSettings.EndsWith(","))
            {
                strSettings = strSettings.Substring(0, strSettings.Length - 1);
            }

            // Column 1's width is the second entry. An empty setting splits into a single entry,
            // so the index throws and the catch sets 150; 50 is the fallback passed to ParseInt.
            var strTemp = strSettings.Split(',');
            try
            {
                Column1Width = Extensions.ParseInt(strTemp[1], 50);
            }
            catch
            {
                Column1Width = 150;
            }

            var index = 0;

            // Every optional column starts hidden, so only columns found in this key's settings
            // are turned back on below.
            Col2Visibility = false;
            Col3Visibility = false;
            Col4Visibility = false;
            Col5Visibility = false;
            Col6Visibility = false;
            Col7Visibility = false;
            Col8Visibility = false;
            Col9Visibility = false;
            Col10Visibility = false;
            Col11Visibility = false;
            Col12Visibility = false;

            if (strSettings != string.Empty)
            {
                // Each case finds a column by exact name among the split entries and parses the
                // entry after it as the width. Visibility comes from a substring search of the
                // whole settings text, which must find the name after position 0.
                switch (key)
                {
                    // "Sections" and "Result Files" share one layout. Occurrences fills column 9
                    // without setting a header.
                    case "Sections":
                    case "Result Files":
                        index = Array.FindIndex(strTemp, w => w == "Title");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Title") > 0;
                        Column2Header = strSettings.IndexOf("Title") > 0 ? "Title" : string.Empty;

                        index = Array.FindIndex(strTemp, w => w == "Date Modified");
                        Column3Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col3Visibility = strSettings.IndexOf("Date Modified") > 0;
                        Column3Header = "Date Modified";

                        index = Array.FindIndex(strTemp, w => w == "Section Date");
                        Column4Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col4Visibility = strSettings.IndexOf("Section Date") > 0;
                        Column4Header = "Section Date";

                        index = Array.FindIndex(strTemp, w => w == "Preparing Activity");
                        Column5Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col5Visibility = strSettings.IndexOf("Preparing Activity") > 0;
                        Column5Header = "Preparing Activity";

                        index = Array.FindIndex(strTemp, w => w == "Specifier");
                        Column6Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col6Visibility = strSettings.IndexOf("Specifier") > 0;
                        Column6Header = "Specifier";

                        index = Array.FindIndex(strTemp, w => w == "Type");
                        Column7Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col7Visibility = strSettings.IndexOf("Type") > 0;
                        Column7Header = "Type";

                        index = Array.FindIndex(strTemp, w => w == "Division");
                        Column8Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col8Visibility = strSettings.IndexOf("Division") > 0;
                        Column8Header = "Division";

                        index = Array.FindIndex(strTemp, w => w == "Occurrences");
                        Column9Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col9Visibility = strSettings.IndexOf("Occurrences") > 0;

                        index = Array.FindIndex(strTemp, w => w == "Last Edited By");
                        Column11Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col11Visibility = strSettings.IndexOf("Last Edited By") > 0;
                        Column11Header = "Last Edited By";

                        index = Array.FindIndex(strTemp, w => w == "Summary");
                        Column12Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col12Visibility = strSettings.IndexOf("Summary") > 0;
                        Column12Header = "Summary";
                        break;

                    // Masters uses columns 2, 4, 5, 6 and 8, and shows "Path to Project" under the
                    // header "Working Directory".
                    case "Masters":
                        index = Array.FindIndex(strTemp, w => w == "Master Title");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Master Title") > 0;
                        Column2Header = "Master Title";

                        index = Array.FindIndex(strTemp, w => w == "Date Created");
                        Column4Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col4Visibility = strSettings.IndexOf("Date Created") > 0;
                        Column4Header = "Date Created";

                        index = Array.FindIndex(strTemp, w => w == "Path to Project");
                        Column5Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col5Visibility = strSettings.IndexOf("Path to Project") > 0;
                        Column5Header = "Working Directory";

                        index = Array.FindIndex(strTemp, w => w == "Specifier");
                        Column6Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col6Visibility = strSettings.IndexOf("Specifier") > 0;
                        Column6Header = "Specifier";

                        index = Array.FindIndex(strTemp, w => w == "Version");
                        Column8Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col8Visibility = strSettings.IndexOf("Version") > 0;
                        Column8Header = "Version";
                        break;

                    // Unlike the other columns, Job Title counts as visible wherever it occurs,
                    // including at the very start. Project Status fills column 10 without setting
                    // a header.
                    case "Jobs":
                        index = Array.FindIndex(strTemp, w => w == "Job Title");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Job Title") < 0 ? false : true;
                        Column2Header = "Job Title";

                        index = Array.FindIndex(strTemp, w => w == "Location");
                        Column3Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col3Visibility = strSettings.IndexOf("Location") > 0;
                        Column3Header = "Location";

                        index = Array.FindIndex(strTemp, w => w == "Date Created");
                        Column4Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col4Visibility = strSettings.IndexOf("Date Created") > 0;
                        Column4Header = "Date Created";

                        index = Array.FindIndex(strTemp, w => w == "Path to Project");
                        Column5Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col5Visibility = strSettings.IndexOf("Path to Project") > 0;
                        Column5Header = "Working Directory";

                        index = Array.FindIndex(strTemp, w => w == "Lead Specifier");
                        Column6Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col6Visibility = strSettings.IndexOf("Lead Specifier") > 0;
                        Column6Header = "Lead Specifier";

                        index = Array.FindIndex(strTemp, w => w == "Contract");
                        Column8Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col8Visibility = strSettings.IndexOf("Contract") > 0;
                        Column8Header = "Contract";

                        index = Array.FindIndex(strTemp, w => w == "Project Status");
                        Column10Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col10Visibility = strSettings.IndexOf("Project Status") > 0;
                        break;

                    // PDF Files and Word Files share the Title, Date Modified and Type columns;
                    // Processed Files uses only Title and Date Modified.
                    case "PDF Files":
                        index = Array.FindIndex(strTemp, w => w == "Title");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Title") > 0;
                        Column2Header = "Title";

                        index = Array.FindIndex(strTemp, w => w == "Date Modified");
                        Column3Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col3Visibility = strSettings.IndexOf("Date Modified") > 0;
                        Column3Header = "Date Modified";

                        index = Array.FindIndex(strTemp, w => w == "Type");
                        Column7Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col7Visibility = strSettings.IndexOf("Type") > 0;
                        Column7Header = "Type";

                        break;

                    case "Processed Files":
                        index = Array.FindIndex(strTemp, w => w == "Title");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Title") > 0;
                        Column2Header = "Title";

                        index = Array.FindIndex(strTemp, w => w == "Date Modified");
                        Column3Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col3Visibility = strSettings.IndexOf("Date Modified") > 0;
                        Column3Header = "Date Modified";
                        break;

                    case "Word Files":
                        index = Array.FindIndex(strTemp, w => w == "Title");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Title") > 0;
                        Column2Header = "Title";

                        index = Array.FindIndex(strTemp, w => w == "Date Modified");
                        Column3Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col3Visibility = strSettings.IndexOf("Date Modified") > 0;
                        Column3Header = "Date Modified";

                        index = Array.FindIndex(strTemp, w => w == "Type");
                        Column7Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col7Visibility = strSettings.IndexOf("Type") > 0;
                        Column7Header = "Type";

                        break;

                    case "Exported Files":
                        // Exported Files sets column 1 to 150 whatever width was stored, and puts
                        // Type in column 2.
                        Column1Width = 150;
                        index = Array.FindIndex(strTemp, w => w == "Type");
                        Column2Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col2Visibility = strSettings.IndexOf("Type") > 0;
                        Column2Header = "Type";

                        index = Array.FindIndex(strTemp, w => w == "Date Modified");
                        Column3Width = Extensions.ParseInt(strTemp[index + 1], 50);
                        Col3Visibility = strSettings.IndexOf("Date Modified") > 0;
                        Column3Header = "Date Modified";
                        break;

                    // Any other key that has settings shows columns 2 to 8 and leaves their widths
                    // and headers unchanged.
                    default:
                        Col2Visibility = true;
                        Col3Visibility = true;
                        Col4Visibility = true;
                        Col5Visibility = true;
                        Col6Visibility = true;
                        Col7Visibility = true;
                        Col8Visibility = true;
                        break;
                }
            }
            else
            {
                // With no settings at all, only Title and Date Modified are shown.
                Col2Visibility = true;
                Column2Header = "Title";
                Col3Visibility = true;
                Column3Header = "Date Modified";
            }

            // The settings text is passed to the window's SetColumnOrder after all widths, flags
            // and headers have been set.
            MainWindow.GetInstance().SetColumnOrder(key, strSettings);
        }

        /// <summary>
        /// Loads the application settings.
        /// </summary>
        private void LoadApplicationSettings()
        {
            // The repository's settings replace any loaded before, and the toolbar-text flag and
            // last used project are refreshed from them.
            ApplicationSetting = this.applicationSettingRepository.GetAll();
            this.IsToolbarTextHidden = ApplicationSetting.HideButtonsText;
            LastUsedJobOrMaster = this.startupRepository.GetLastUsedProject();

            // First() throws if IconColors has no "JobFoldersRGB" or no "MasterFoldersRGB" entry,
            // so both keys must exist. These two colours are passed to each tree load in
            // ExpandTreeItemNode.
            ColorJobs = (from y in ApplicationSetting.IconColors where y.Key == "JobFoldersRGB" select y.Value)
                .First();
            ColorMasters = (from y in ApplicationSetting.IconColors where y.Key == "MasterFoldersRGB" select y.Value)
                .First();
            ColorSectionFile = null; // no colour picked: only a colour menu sets one, for the selected file's kind

            // The Excel and Word versions are read from the startup repository on each load and
            // stored on the settings object.
            ApplicationSetting.ExcelVersion = this.startupRepository.GetExcelVersion();
            ApplicationSetting.WordVersion = this.startupRepository.GetWordVersion();
        }

        /// <summary>
        /// Reads the saved print information into the Defaults.printInfo
        /// </summary>
        private void ReadPrintInfo()
        {
            // The default printer info is read first. When KeepLastSelectedPrinter is on and a
            // last printer name is stored, that printer is applied over the defaults in
            // Defaults.printInfo.
            var pjw = new SIPrintJobWrapper("Printjob32.dll");
            Defaults.printInfo = pjw.GetDefaultPrinterInfo();
            if (ApplicationSetting.KeepLastSelectedPrinter)
            {
                var lastUsedPrinter = this.applicationSettingRepository.GetSingleSetting("Last Used Printer").ToString();
                if (!string.IsNullOrEmpty(lastUsedPrinter))
                {
                    pjw.SetPrintInfo(lastUsedPrinter, ref Defaults.printInfo);
                }
            }
        }

        /// <summary>
        /// Removes any information that is saved in Printinfo
        /// </summary>
        private void ClearPrintInfo()
        {
            // The shared Defaults.printInfo is cleared by reference, so later printing sees the
            // cleared info until ReadPrintInfo runs again.
            var pjw = new SIPrintJobWrapper("Printjob32.dll");
            pjw.ClearPrintInfo(ref Defaults.printInfo);
        }

        /// <summary>
        /// Ensures that the main window is visible on the desktop.
        /// </summary>
        private void MoveIntoView()
        {
            // If the window's vertical middle lies below the virtual screen height, the bottom
            // edge is aligned with that height. For example, with Top 2000, Height 800 and a
            // screen height of 1800, 2000+400 > 1800, so Top becomes 1000.
            if (((System.Windows.Application.Current.MainWindow.Top + (System.Windows.Application.Current.MainWindow.Height / 2)) > SystemParameters.VirtualScreenHeight))
            {
                System.Windows.Application.Current.MainWindow.Top = SystemParameters.VirtualScreenHeight - System.Windows.Application.Current.MainWindow.Height;
            }

            // This test halves the sum of Left and Width before comparing it with the virtual
            // screen width, and then aligns the right edge with that width.
            if ((((System.Windows.Application.Current.MainWindow.Left + System.Windows.Application.Current.MainWindow.Width) / 2) > SystemParameters.VirtualScreenWidth))
            {
                System.Windows.Application.Current.MainWindow.Left = SystemParameters.VirtualScreenWidth - System.Windows.Application.Current.MainWindow.Width;
            }

            // A window whose left edge lies beyond the screen width is pulled back so its right
            // edge meets that width.
            if (Application.Current.MainWindow.Left > SystemParameters.VirtualScreenWidth)
            {
                Application.Current.MainWindow.Left = SystemParameters.VirtualScreenWidth - Application.Current.MainWindow.Width;
            }

            // The top and left clamps run last, so they win when the window is taller or wider
            // than the virtual screen, keeping its top-left corner on screen.
            if (Application.Current.MainWindow.Top < SystemParameters.VirtualScreenTop)
            {
                System.Windows.Application.Current.MainWindow.Top = SystemParameters.VirtualScreenTop;
            }

            if (Application.Current.MainWindow.Left < SystemParameters.VirtualScreenLeft)
            {
                System.Windows.Application.Current.MainWindow.Left = SystemParameters.VirtualScreenLeft;
            }
        }
    }
}
