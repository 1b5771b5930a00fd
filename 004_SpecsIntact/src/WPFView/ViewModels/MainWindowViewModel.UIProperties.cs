/*
 * Supplies the bindable state behind the main window: selection flags, menu and tooltip labels
 * built from the selected project, section or tree item, and the grid's column headers, widths,
 * visibility and display order. Setters store into backing fields and raise OnPropertyChanged.
 * Some skip the event when the value is unchanged, while others always raise it. Get-only labels
 * are recomputed from SelectedProject, SelectedSection, SelectedTreeItem or CurrentProjectTreeItem
 * on every read, so bound controls update only when one of their change events is raised. Two
 * static helpers write and read appSettings in the executable's configuration file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region UI/Control data members
        /// <summary>
        /// The setter has no equality check, so assigning the same value still raises a change
        /// event and makes bindings re-read it.
        /// </summary>
        public bool IsFoundFilesExists//also show the Find Result files secion or not
        {
            get { return isFoundFilesExists; }
            set { isFoundFilesExists = value; OnPropertyChanged("IsFoundFilesExists"); }
        }

        /// <summary>
        /// The equality guard drops redundant assignments, so bound controls get no change event
        /// when the flag is set to the value it already has.
        /// </summary>
        public bool IsHTMLExportedFile
        {
            get { return isHTMLExportedFile; }
            set
            {
                if (isHTMLExportedFile == value)
                    return;
                isHTMLExportedFile = value;
                OnPropertyChanged("IsHTMLExportedFile");
            }
        }

        /// <summary>
        /// Raises events for two derived names as well as its own, because those getters read the
        /// same isJobSelected field and expose no setters that could announce a change.
        /// </summary>
        public bool IsJobSelected
        {
            get { return isJobSelected; }
            set
            {
                isJobSelected = value;
                OnPropertyChanged("IsJobSelected");
                OnPropertyChanged("MasterSectionSelected");
                OnPropertyChanged("JobSectionSelected");
            }
        }

        //section selection. Need to trigger Edit in context menu and CommandBar
        public bool JobSectionSelected  //used only for context menu
        {
            // Get-only, so it is refreshed only through the event IsJobSelected raises for it. It
            // is true only when a job is selected and BtnSectionPropertyEnabled is also true; if
            // BtnSectionPropertyEnabled changes on its own, this value goes stale until
            // IsJobSelected is assigned again.
            get { return isJobSelected && BtnSectionPropertyEnabled; }
        }
        public bool IsPDFSelected
        {
            get { return isPDFSelected; }
            set
            {
                isPDFSelected = value;
                OnPropertyChanged("IsPDFSelected");
                // IsPDForWordFileSelected is derived from this flag and IsWordSelected, so each of
                // the two setters announces it too.
                OnPropertyChanged("IsPDForWordFileSelected");
            }
        }
        public bool IsProjectSelected
        {
            // Derived on each read from whether CurrentProjectTreeItem is non-null; no setter in
            // this class part raises a change event for it.
            get { return null != CurrentProjectTreeItem; }
        }
        public bool IsToolbarTextHidden
        {
            get { return isToolbarTextHidden; }
            set
            {
                isToolbarTextHidden = value;
                OnPropertyChanged("IsToolbarTextHidden");
            }
        }
        /// <summary>
        /// Mirrors IsPDFSelected. The two flags are independent, so both can be true at once.
        /// </summary>
        public bool IsWordSelected
        {
            get { return isWordSelected; }
            set
            {
                isWordSelected = value;
                OnPropertyChanged("IsWordSelected");
                OnPropertyChanged("IsPDForWordFileSelected");
            }
        }
        public bool IsPDForWordFileSelected
        {
            // Logical OR of the two flags: PDF false with Word true gives true, and only both
            // false gives false.
            get { return IsPDFSelected || IsWordSelected; }
        }
        public bool RenameEnabled
        {
            get { return renameEnabled; }
            set
            {
                if (renameEnabled == value)
                    return;
                renameEnabled = value;
                OnPropertyChanged("RenameEnabled");
            }
        }
        public bool FindJobsMastersEnabled
        {
            // Enabled only when a tree item is selected, its ItemLevel is 0 or 1, and it is not
            // the node named exactly "Result Files". For example, a level-1 "Result Files" node
            // gives false, and any level-2 item gives false whatever its name.
            get { return null != SelectedTreeItem && (SelectedTreeItem.ItemLevel < 2 && SelectedTreeItem.Name != "Result Files"); }
        }
        public bool IsTreeExploringJobs
        {
            // Prefers CurrentProjectTreeItem and falls back to SelectedTreeItem only when the
            // current project is null. The BaseType test is lower-cased before the prefix check,
            // so "Jobs", "Job" and "JOBS" all match while "Masters" does not.
            get { var item = CurrentProjectTreeItem ?? SelectedTreeItem; return null != item  && item.BaseType.ToLower().StartsWith("job"); }
        }
        public string ColorSectionFile
        {
            get { return colorSectionFile; }
            // ColorSectionFileMethod runs before the change event is raised, and only for a
            // non-null value. Assigning null stores null and notifies without calling the method.
            set
            {
                if (colorSectionFile == value)
                    return;
                colorSectionFile = value;
                if (null != value)
                    ColorSectionFileMethod();
                OnPropertyChanged("ColorSectionFile");
            }
        }
        //fill context menu name for section files.Save the result in sectionColorName.
        public string SectionColorName
        {
            get
            {
                // Rebuilds the label on every read and caches it in sectionColorName. There are
                // three cases: no section or an empty type name gives "Icon Color for"; a "FOLDER"
                // section gives "Jobs Icon Color" when the tree item's BaseType starts with "job"
                // in any case, and otherwise "Masters Icon Color"; any other type, such as "PDF",
                // gives "Icon Color for PDF Files".
                if (null == SelectedSection || string.IsNullOrEmpty(SelectedSection.SectionTypeName))
                    sectionColorName = "Icon Color for";
                else
                    if (SelectedSection.SectionTypeName == "FOLDER")
                        sectionColorName = string.Format("{0} Icon Color", SelectedTreeItem.BaseType.ToLower().StartsWith("job") ? "Jobs" : "Masters");
                    else
                        sectionColorName = string.Format("Icon Color for {0} Files", SelectedSection.SectionTypeName);
                return sectionColorName;
            }
        }
        //all projects colors
        public string ColorJobs
        {
            get
            {
                return colorJobs;
            }
            set
            {
                // Guarded like the other colour setters, so re-applying the current colour raises
                // no event.
                if (colorJobs == value)
                    return;
                colorJobs = value;
                OnPropertyChanged("ColorJobs");
            }
        }
        public string ColorMasters
        {
            get
            {
                return colorMasters;
            }
            set
            {
                if (colorMasters == value)
                    return;
                colorMasters = value;
                OnPropertyChanged("ColorMasters");
            }
        }
        //context menu Find Jobs/Master.  Also for main menu Jobs and Masters
        public string FindJobsOrMastersContextString
        {
            get
            {
                //inital atttemp will be Find Jobs first
                if (null != SelectedTreeItem)
                {
                    // The comparison is exact and case-sensitive, so only "Masters" or "Master"
                    // switch the label. Any other base type, or no selected item, falls through to
                    // the jobs wording.
                    if (SelectedTreeItem.BaseType == "Masters" || SelectedTreeItem.BaseType == "Master")
                        return "Find Masters...";
                }
                return "Find Jobs...";
            }
        }
        public string TreeViewIconColorText//tool tip for treeview icon color
        {
            get
            {
                // Both the item and its ParentName must be non-null to build the specific text. A
                // parent named "Jobs", for example, gives "Jobs Icon Color"; otherwise the plain
                // "Icon Color" is returned.
                return null != SelectedTreeItem && null != SelectedTreeItem.ParentName ? string.Format("{0} Icon Color", SelectedTreeItem.ParentName) : "Icon Color";
            }
        }

        public bool TreeViewIconColorEnabled
        {
            // Uses the same test as FindJobsMastersEnabled: a selected item at level 0 or 1 that
            // is not the "Result Files" node.
            get { return null != SelectedTreeItem && SelectedTreeItem.ItemLevel < 2 && SelectedTreeItem.Name != "Result Files"; }  //need to handle job/master tree levels only
        }
        public string LastUsedJobOrMaster
        {
            get
            {
                return lastUsedJobOrMaster;
            }
            // The setter is private, so only this class can change the last-used job or master. It
            // notifies even when the value is unchanged.
            private set
            {
                lastUsedJobOrMaster = value;
                OnPropertyChanged("LastUsedJobOrMaster");
            }
        }
        //convert to automaticpara# context menu name
        public string PluralSingularSectionRule
        {
            get
            {
                // Counts the selected entries in Sections on every read by enumerating the whole
                // collection. Exactly one selected entry gives "Section"; zero or two or more give
                // "Sections".
                return Sections.Count(y => y.IsSelected) != 1 ? "Sections" : "Section";
            }
        }

        //pdf cotext menu name(for pdf viewer control)
        public string PDFContextMenuHeader
        {
            get
            {
                return pdfContextMenuHeader;
            }
            set
            {
                pdfContextMenuHeader = value;
                OnPropertyChanged("PDFContextMenuHeader");
            }
        }

        //context menu name for project
        public string ProjectContextMenuItemName
        {
            get
            {
                // Returns an empty string instead of null when no project is current, so bound
                // headers show nothing rather than failing on null.
                var contextMenuName = string.Empty;
                if (null != CurrentProjectTreeItem)
                    contextMenuName = CurrentProjectTreeItem.ContextMenuName;
                return contextMenuName;
            }
        }
        public string ProjectName
        {
            get
            {
                string projectName = string.Empty;
                // Reads CurrentProjectTreeItem once into a local, so the null check and the Name
                // access use the same item.
                var treeItem = CurrentProjectTreeItem;
                if (null != treeItem)
                    projectName = treeItem.Name;
                return projectName;
            }
        }
        public string DeleteProjectCommandName
        {
            get
            {
                // The underscore marks the WPF access key. The label is ProjectTypeWSpace followed
                // directly by the project name, with no separator added here. With no project, or
                // a project whose name is empty, the bare "_Delete..." label is used.
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "_Delete...";
                return "_Delete " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string DuplicateProjectCommandName
        {
            get
            {
                // Follows the same fallback rule as the delete label; only the verb and the
                // position of the access-key underscore differ.
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "D_uplicate...";
                return "D_uplicate " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string RenameProjectCommandName
        {
            get
            {
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "_Rename...";
                return "_Rename " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string TailorProjectCommandName
        {
            get
            {
                // The access key stays on the same letter in both forms, so the shortcut does not
                // move when a project is selected.
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "_Tailor...";
                return "_Tailor " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string ExportTailoringCommandName
        {
            get
            {
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "Exp_ort Tailoring...";
                // Inserts "for" between the verb and the project text, which the Delete,
                // Duplicate, Rename and Tailor labels do not do.
                return "Exp_ort Tailoring for " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string ReferenceProcCommandName
        {
            get
            {
                // Follows the same pattern as the export-tailoring label, with "for" before the
                // project type and name.
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "_Reference Processing...";
                return "_Reference Processing for " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string ReleaseProcCommandName
        {
            get
            {
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "Release _Processing...";
                return "Release _Processing for " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name + "...";
            }
        }
        public string ConvertAutoCommandName
        {
            get
            {
                // Constant text that does not depend on the selection; PluralSingularSectionRule
                // supplies the singular or plural wording separately.
                return "_Convert to Automatic Paragraph Numbering...";
            }
        }
        public string ExportSubRegCommandName
        {
            get
            {
                // The fallback keeps the trailing "..." but the per-project form built below ends
                // at the project name.
                if (null == SelectedProject || string.IsNullOrEmpty(SelectedProject.Name))
                    return "_Export Submittal Register...";
                return "_Export Submittal Register for " + SelectedProject.ProjectTypeWSpace + SelectedProject.Name;
            }
        }
        //project/section txt under the left bottom corner
        public string ProjectPrintProcessText
        {
            get
            {
                return projectPrintProcessText;
            }
            set
            {
                // Always notifies, so re-setting the same status text still makes the status area
                // re-read it.
                projectPrintProcessText = value;
                OnPropertyChanged("ProjectPrintProcessText");
            }
        }
        //context menu name for paste file from search/replace window
        public string SearchReplaceContextMenuHeader
        {
            get
            {
                return searchReplaceContextMenuHeader;
            }
            set
            {
                // Always notifies, so the header text refreshes even when the same value is set
                // again.
                searchReplaceContextMenuHeader = value;
                OnPropertyChanged("SearchReplaceContextMenuHeader");
            }
        }
        //search/replace window paste="copy to clipboard".
        public bool SearchReplaceContextMenuEnabled
        {
            get { return searchReplaceContextMenuEnabled; }
            set
            {
                // No equality guard, so the enabled state is re-announced on every assignment.
                searchReplaceContextMenuEnabled = value;
                OnPropertyChanged("SearchReplaceContextMenuEnabled");
            }
        }
        public string SectionText//how many sections are selected ( 1 of 2)
        {
            get
            {
                return sectionText;
            }
            // The private setter means the count text such as "1 of 2" is produced only inside
            // this class.
            private set
            {
                sectionText = value;
                OnPropertyChanged("SectionText");
            }
        }
        public string SectionPrintProcessText//how many additional sections will be printed (-1 section)
        {
            get
            {
                return sectionPrintProcessText;
            }
            // The private setter means only this class writes the extra-sections print text.
            private set
            {
                sectionPrintProcessText = value;
                OnPropertyChanged("SectionPrintProcessText");
            }
        }
        //"Edit"-naming in context menu and status bar       
        public string EditCommandName
        {
            get
            {
                // Returns "Edit" plus the section name when a section with a non-empty name is
                // selected, and plain "Edit" otherwise. It is get-only, so menus refresh only when
                // its change event is raised.
                return null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) ?
                    "Edit " + SelectedSection.Name : "Edit";
            }
        }
        public string RenameFileCommandName
        {
            get
            {
                // Adds "..." to the per-section form and to the fallback alike, unlike
                // EditCommandName, which has no ellipsis.
                return null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) ?
                    "Rename " + SelectedSection.Name + "..." : "Rename...";
            }
        }
        public string EditTooltipText//Edit overlay button in the toolbar will show the secion name.
        {
            get
            {
                return editTooltipText;
            }
            // Only this class can change the toolbar edit tooltip, and every assignment raises the
            // event.
            private set
            {
                editTooltipText = value;
                OnPropertyChanged("EditTooltipText");
            }
        }
        //edt html file context menu string
        public string EditHTMLTooltipText//edit overlay button in the toolbar will show the secion name.
        {
            get
            {
                return editHTMLTooltipText;
            }
            private set
            {
                editHTMLTooltipText = value;
                OnPropertyChanged("EditHTMLTooltipText");
            }
        }
        public string EditHTMLCommandName
        {
            get
            {
                // A section-specific label is built only for a named HTML section. The viewer is
                // "Web Browser" when ApplicationSetting is null, when UseExcel is true, or when
                // ExcelVersion is below 5, and "Microsoft Excel" otherwise. For example, UseExcel
                // false with ExcelVersion 12 on section "Budget" gives "Open Budget in Microsoft
                // Excel".
                if (null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) &&
                   selectedSection.Type == SectionTypes.HTML)
                {
                    var exporter = null == ApplicationSetting || (ApplicationSetting.UseExcel || ApplicationSetting.ExcelVersion < 5)
                                   ? "Web Browser" : "Microsoft Excel";
                    return string.Format("Open {0} in {1}", SelectedSection.Name, exporter);
                }
                else if (string.IsNullOrEmpty(editHTMLCommandName))
                {
                    // Fills the backing field with the default only when it is null or empty, so a
                    // value stored there earlier is returned unchanged for non-HTML selections.
                    editHTMLCommandName = "Open HTML file";
                }
                return editHTMLCommandName;
            }
        }
        //submit ufgs ccr
        public string SubmitUFGSCCRCommandName
        {
            get
            {
                // Uses the same shape as EditHTMLCommandName, keyed on SectionTypes.UFGS. A named
                // UFGS section gets its own label; otherwise the cached field is returned, seeded
                // with the default on first use.
                if (null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) &&
                   selectedSection.Type == SectionTypes.UFGS)
                {
                    return string.Format("Submit UFGS CCR for {0}...", SelectedSection.Name);
                }
                else if (string.IsNullOrEmpty(submitCCRCommandName))
                {
                    submitCCRCommandName = "Submit a UFGS CCR...";
                }
                return submitCCRCommandName;

            }
        }
        public string SubmitUFGSCCRHintText
        {
            get
            {
                // The selected case inserts the word "Section" before the name, for example
                // "Submit UFGS CCR for Section X", while the command name omits it.
                if (null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) &&
                   selectedSection.Type == SectionTypes.UFGS)
                {
                    return string.Format("Submit UFGS CCR for Section {0}", SelectedSection.Name);
                }
                else if (string.IsNullOrEmpty(submitCCRTooltipText))
                {
                    submitCCRTooltipText = "Submit a UFGS CCR";
                }
                return submitCCRTooltipText;

            }
        }
        //ufgs changes/revision
        public string UFGSChangesCommandName
        {
            get
            {
                // Follows the UFGS command-name pattern: a named UFGS section gets a specific
                // label, and any other selection gets the lazily defaulted ufgsChangesCommandName.
                if (null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) &&
                   selectedSection.Type == SectionTypes.UFGS)
                {
                    return string.Format("Change/Revision History for {0}...", SelectedSection.Name);
                }
                else if (string.IsNullOrEmpty(ufgsChangesCommandName))
                {
                    ufgsChangesCommandName = "Change/Revision History...";
                }
                return ufgsChangesCommandName;

            }
        }
        public string UFGSChangesHintText
        {
            get
            {
                // Unlike the neighbouring hint and command getters, the fallback here is a literal
                // and is not cached in a field.
                if (null != SelectedSection && !string.IsNullOrEmpty(SelectedSection.Name) &&
                    selectedSection.Type == SectionTypes.UFGS)
                {
                    return string.Format("Change and revision history for Section {0}", SelectedSection.Name);
                }
                return "Change and revision history for Section";

            }
        }
        public string SelectedFolderColor
        {
            get { return selectedFolderColor; }
            set
            {
                // Works like ColorSectionFile: it returns early on an unchanged value, runs
                // SelectedFolderColorMethod only for a non-null value, and raises the event after
                // that method.
                if (selectedFolderColor == value)
                    return;
                selectedFolderColor = value;
                if (null != value)
                    SelectedFolderColorMethod();
                OnPropertyChanged("SelectedFolderColor");
            }
        }

        #endregion

        #region ColumeHeader    
        /// <summary>
        /// Each column-visibility flag from 2 to 12 is guarded, so toggling a column to its current
        /// state raises nothing. Column 1 has no flag in this set.
        /// </summary>
        public bool Col2Visibility
        {
            get { return col2Visibility; }
            set
            {
                if (col2Visibility == value)
                    return;
                col2Visibility = value;
                OnPropertyChanged("Col2Visibility");
            }
        }
        public bool Col3Visibility
        {
            get { return col3Visibility; }
            set
            {
                if (col3Visibility == value)
                    return;
                col3Visibility = value;
                OnPropertyChanged("Col3Visibility");
            }
        }
        public bool Col4Visibility
        {
            get { return col4Visibility; }
            set
            {
                if (col4Visibility == value)
                    return;
                col4Visibility = value;
                OnPropertyChanged("Col4Visibility");
            }
        }
        public bool Col5Visibility
        {
            get { return col5Visibility; }
            set
            {
                if (col5Visibility == value)
                    return;
                col5Visibility = value;
                OnPropertyChanged("Col5Visibility");
            }
        }
        public bool Col6Visibility
        {
            get { return col6Visibility; }
            set
            {
                if (col6Visibility == value)
                    return;
                col6Visibility = value;
                OnPropertyChanged("Col6Visibility");
            }
        }
        public bool Col7Visibility
        {
            get { return col7Visibility; }
            set
            {
                if (col7Visibility == value)
                    return;
                col7Visibility = value;
                OnPropertyChanged("Col7Visibility");
            }
        }
        public bool Col8Visibility
        {
            get { return col8Visibility; }
            set
            {
                if (col8Visibility == value)
                    return;
                col8Visibility = value;
                OnPropertyChanged("Col8Visibility");
            }
        }
        public bool Col9Visibility
        {
            get { return col9Visibility; }
            set
            {
                if (col9Visibility == value)
                    return;
                col9Visibility = value;
                OnPropertyChanged("Col9Visibility");
            }
        }
        public bool Col10Visibility
        {
            get { return col10Visibility; }
            set
            {
                if (col10Visibility == value)
                    return;
                col10Visibility = value;
                OnPropertyChanged("Col10Visibility");
            }
        }
        public bool Col11Visibility
        {
            get { return col11Visibility; }
            set
            {
                if (col11Visibility == value)
                    return;
                col11Visibility = value;
                OnPropertyChanged("Col11Visibility");
            }
        }
        public bool Col12Visibility
        {
            get { return col12Visibility; }
            set
            {
                if (col12Visibility == value)
                    return;
                col12Visibility = value;
                OnPropertyChanged("Col12Visibility");
            }
        }
        public string Column2Header
        {
            get { return column2Header; }
            // Header setters are private and always notify, so only this class relabels grid
            // columns, even with an unchanged header.
            private set { column2Header = value; OnPropertyChanged("Column2Header"); }
        }
        public string Column3Header
        {
            get { return column3Header; }
            private set { column3Header = value; OnPropertyChanged("Column3Header"); }
        }
        public string Column4Header
        {
            get { return column4Header; }
            private set { column4Header = value; OnPropertyChanged("Column4Header"); }
        }
        public string Column5Header
        {
            get { return column5Header; }
            private set { column5Header = value; OnPropertyChanged("Column5Header"); }
        }
        public string Column6Header
        {
            get { return column6Header; }
            private set { column6Header = value; OnPropertyChanged("Column6Header"); }
        }
        public string Column7Header
        {
            get { return column7Header; }
            private set { column7Header = value; OnPropertyChanged("Column7Header"); }
        }
        public string Column8Header
        {
            get { return column8Header; }
            private set { column8Header = value; OnPropertyChanged("Column8Header"); }
        }
        public string Column9Header
        {
            get { return column9Header; }
            private set { column9Header = value; OnPropertyChanged("Column9Header"); }
        }
        public string Column10Header
        {
            get { return column10Header; }
            private set { column10Header = value; OnPropertyChanged("Column10Header"); }
        }
        public string Column11Header
        {
            get { return column11Header; }
            private set { column11Header = value; OnPropertyChanged("Column11Header"); }
        }
        public string Column12Header
        {
            get { return column12Header; }
            private set { column12Header = value; OnPropertyChanged("Column12Header"); }
        }
        //DataGrid Size
        private int[] columnWidths;
        /// <summary>
        /// The event fires only when a new array is assigned. Changing an element in place, such as
        /// ColumnWidths[2] = 80, raises no change event, so bindings keep the old width.
        /// </summary>
        public int[] ColumnWidths
        {
            get { return columnWidths; }
            set { columnWidths = value; OnPropertyChanged("ColumnWidths"); }
        }
        public int Column1Width
        {
            get { return column1Width; }
            // Per-column widths have private setters, so the view can read them but only this
            // class changes them; every assignment notifies.
            private set { column1Width = value; OnPropertyChanged("Column1Width"); }
        }
        public int Column2Width
        {
            get { return column2Width; }
            private set { column2Width = value; OnPropertyChanged("Column2Width"); }
        }

        public int Column3Width
        {
            get { return column3Width; }
            private set { column3Width = value; OnPropertyChanged("Column3Width"); }
        }
        public int Column4Width
        {
            get { return column4Width; }
            private set { column4Width = value; OnPropertyChanged("Column4Width"); }
        }
        public int Column5Width
        {
            get { return column5Width; }
            private set { column5Width = value; OnPropertyChanged("Column5Width"); }
        }
        public int Column6Width
        {
            get { return column6Width; }
            private set { column6Width = value; OnPropertyChanged("Column6Width"); }
        }
        public int Column7Width
        {
            get { return column7Width; }
            private set { column7Width = value; OnPropertyChanged("Column7Width"); }
        }
        public int Column8Width
        {
            get { return column8Width; }
            private set { column8Width = value; OnPropertyChanged("Column8Width"); }
        }
        public int Column9Width
        {
            get { return column9Width; }
            private set { column9Width = value; OnPropertyChanged("Column9Width"); }
        }
        public int Column10Width
        {
            get { return column10Width; }
            private set { column10Width = value; OnPropertyChanged("Column10Width"); }
        }
        public int Column11Width
        {
            get { return column11Width; }
            private set { column11Width = value; OnPropertyChanged("Column11Width"); }
        }
        public int Column12Width
        {
            get { return column12Width; }
            private set { column12Width = value; OnPropertyChanged("Column12Width"); }
        }
        /// <summary>
        /// Like ColumnWidths, only replacing the whole array raises the event; writing to an
        /// element does not.
        /// </summary>
        public int[] DisplayIndex
        {
            get { return displayIndex; }
            set
            {
                displayIndex = value;
                OnPropertyChanged("DisplayIndex");
            }
        }
        /// <summary>
        /// The per-column display indexes from 1 to 12 are guarded setters, so reassigning a
        /// column's current position raises no event.
        /// </summary>
        public int DisplayIndex1
        {
            get { return displayIndex1; }
            set
            {
                if (displayIndex1 == value)
                    return;
                displayIndex1 = value;
                OnPropertyChanged("DisplayIndex1");
            }
        }
        public int DisplayIndex2
        {
            get { return displayIndex2; }
            set
            {
                if (displayIndex2 == value)
                    return;
                displayIndex2 = value;
                OnPropertyChanged("DisplayIndex2");
            }
        }
        public int DisplayIndex3
        {
            get { return displayIndex3; }
            set
            {
                if (displayIndex3 == value)
                    return;
                displayIndex3 = value;
                OnPropertyChanged("DisplayIndex3");
            }
        }
        public int DisplayIndex4
        {
            get { return displayIndex4; }
            set
            {
                if (displayIndex4 == value)
                    return;
                displayIndex4 = value;
                OnPropertyChanged("DisplayIndex4");
            }
        }
        public int DisplayIndex5
        {
            get { return displayIndex5; }
            set
            {
                if (displayIndex5 == value)
                    return;
                displayIndex5 = value;
                OnPropertyChanged("DisplayIndex5");
            }
        }
        public int DisplayIndex6
        {
            get { return displayIndex6; }
            set
            {
                if (displayIndex6 == value)
                    return;
                displayIndex6 = value;
                OnPropertyChanged("DisplayIndex6");
            }
        }
        public int DisplayIndex7
        {
            get { return displayIndex7; }
            set
            {
                if (displayIndex7 == value)
                    return;
                displayIndex7 = value;
                OnPropertyChanged("DisplayIndex7");
            }
        }
        public int DisplayIndex8
        {
            get { return displayIndex8; }
            set
            {
                if (displayIndex8 == value)
                    return;
                displayIndex8 = value;
                OnPropertyChanged("DisplayIndex8");
            }
        }
        public int DisplayIndex9
        {
            get { return displayIndex9; }
            set
            {
                if (displayIndex9 == value)
                    return;
                displayIndex9 = value;
                OnPropertyChanged("DisplayIndex9");
            }
        }
        public int DisplayIndex10
        {
            get { return displayIndex10; }
            set
            {
                if (displayIndex10 == value)
                    return;
                displayIndex10 = value;
                OnPropertyChanged("DisplayIndex10");
            }
        }
        public int DisplayIndex11
        {
            get { return displayIndex11; }
            set
            {
                if (displayIndex11 == value)
                    return;
                displayIndex11 = value;
                OnPropertyChanged("DisplayIndex11");
            }
        }
        public int DisplayIndex12
        {
            get { return displayIndex12; }
            set
            {
                if (displayIndex12 == value)
                    return;
                displayIndex12 = value;
                OnPropertyChanged("DisplayIndex12");
            }
        }
        #endregion
        public bool ViewStatusBar
        {
            // The status-bar flag notifies on every assignment, including an unchanged value.
            get { return viewStatusBar; }
            set
            {
                viewStatusBar = value;
                OnPropertyChanged("ViewStatusBar");
            }
        }
        public bool ViewToolBar
        {
            get { return viewToolBar; }
            set
            {
                viewToolBar = value;
                OnPropertyChanged("ViewToolBar");
            }
        }
        //back front buttons view for change tools
        public bool BackEnabled
        {
            // The setter refreshes BackHintText before raising its own event. The text comes from
            // the top entry of sBackProjectPaths, read with Peek, which leaves the entry in place.
            // The count check keeps Peek from being called on an empty collection, and false or
            // empty both clear the hint.
            get
            {
                return bBackEnabled;

            }
            set
            {
                bBackEnabled = value;
                if (bBackEnabled && sBackProjectPaths.Count() > 0)
                    BackHintText = GetHintTextFromBackForwardPath(sBackProjectPaths.Peek(), false);
                else
                {
                    BackHintText = string.Empty;
                }
                OnPropertyChanged("BackEnabled");
            }
        }
        public bool ForwardEnabled
        {
            get
            {
                return bForwardEnabled;

            }
            set
            {
                // Mirrors BackEnabled using sForwardProjPaths. It passes true to
                // GetHintTextFromBackForwardPath where the back button passes false, so the helper
                // can word the two directions differently.
                bForwardEnabled = value;
                if (bForwardEnabled && sForwardProjPaths.Count() > 0)
                    ForHintText = GetHintTextFromBackForwardPath(sForwardProjPaths.Peek(), true);
                else
                {
                    ForHintText = string.Empty;
                }
                OnPropertyChanged("ForwardEnabled");
            }
        }
        public string BackHintText
        {
            get { return sBackHintText; }
            // Private, so the hint changes only as a side effect of assigning BackEnabled.
            private set
            {
                sBackHintText = value;
                OnPropertyChanged("BackHintText");
            }
        }
        public string ForHintText
        {
            get { return sForHintText; }
            // Private, so the hint changes only as a side effect of assigning ForwardEnabled.
            private set
            {
                sForHintText = value;
                OnPropertyChanged("ForHintText");
            }
        }
        public string SearchBoxHintText
        {
            get { return sSearchBoxHintText; }
            // Only this class can change the search-box placeholder text, and every assignment
            // notifies.
            private set
            {
                sSearchBoxHintText = value;
                OnPropertyChanged("SearchBoxHintText");
            }
        }
        public bool LeftSideFocus
        {
            get { return leftSideFocus; }
            set
            {
                // The guard stops repeated focus assignments from raising events that would make
                // bound controls react again to an unchanged focus side.
                if (leftSideFocus == value)
                    return;
                leftSideFocus = value;
                OnPropertyChanged("LeftSideFocus");
            }
        }
        public string CopyCommandName
        {
            // A fixed label with no selection-dependent form, unlike the Edit and Rename command
            // names.
            get { return "Copy"; }
        }
        public string CopyTooltipText
        {
            get { return "Copy the selected file(s) to paste in another application."; }
        }
        /// <summary>
        /// Opens the application-level configuration file; ConfigurationUserLevel.None means it is
        /// not a per-user file. It removes any existing entry for the key before adding the new
        /// one, so calling twice with the same key replaces the value instead of adding a
        /// duplicate. It returns true once the save completes, and any failure reaches the caller
        /// as an exception rather than as false.
        /// </summary>
        internal static bool SetSetting(string key, string value)
        {
            var result = false;
            try
            {
                var configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                configFile.AppSettings.Settings.Remove(key);
                var kvElem = new KeyValueConfigurationElement(key, value);
                configFile.AppSettings.Settings.Add(kvElem);

                // Modified mode writes only the changed settings back to disk.
                configFile.Save(ConfigurationSaveMode.Modified);
                // ConfigurationManager caches appSettings, so without this refresh a GetSetting
                // call later in the same process would still return the value that was there
                // before the save.
                ConfigurationManager.RefreshSection("appSettings");
                result = true;
            }
            catch
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Returns the value stored under the key in the cached appSettings section, or null when
        /// the key is not present. It sees values written by SetSetting because that method
        /// refreshes the section after saving.
        /// </summary>
        internal static string GetSetting(string key)
        {
            string result = null;
            try
            {
                result = ConfigurationManager.AppSettings[key];
            }
            catch
            {
                throw;
            }
            return result;
        }
    }
}
