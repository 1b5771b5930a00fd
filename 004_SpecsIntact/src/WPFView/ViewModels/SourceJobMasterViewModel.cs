/*
 * Backs the tree view that lists jobs or masters so the user can pick and check sections.
 * LoadTreeItems replaces ListofJobsAndMasters with one root from the repository, chosen by tab.
 * Level-1 nodes load their divisions lazily the first time they are expanded (ExpandCommand) or
 * checked (CheckBoxChecked), and the shared ChildrenLoaded flag keeps that to a single load. A
 * check pushes its state down to children, then SetParentCbx recalculates the tri-state boxes of
 * the division and subdivision above it, and the move button is enabled while any node is checked.
 * Selecting a Section node enables the section button, and LaunchEditor opens that section's file.
 * Parent must be set before the masters tab is loaded or an editor error is reported.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Data;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using TaskDialogInterop;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Main data object for the treeview control.
    /// </summary>
    /// <seealso cref="SIExplorer.WPFView.ViewModels.ViewModelBase" />
    public class SourceJobMasterViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private const string RegistrySettingHive = "Software\\SpecsIntact\\FrontEnd";

        /// <summary>
        /// Owning view model, supplying ParentWindowInfo, DialogService and
        /// RaisePropertyChangedForView; it is dereferenced without a null check when loading
        /// masters and when an editor launch fails.
        /// </summary>
        private AddSectionsMainViewModel parent;
        /// <summary>
        /// Source of the root trees in LoadTreeItems; the lazy division loads below create their
        /// own TreeViewRepository instead of using this one.
        /// </summary>
        private ITreeViewRepository treeviewRepository;
        private RelayCommand<TreeItem> selectedTreeItemCommand;
        private RelayCommand<TreeItem> checkBoxCheckedCommand;
        private RelayCommand<RoutedEventArgs> expandingCommand;
        private RelayCommand launchEditorCommand;
        private TreeItem selectedTreeItem;
        private Section selectedSection;
        private string sectionText;
        private bool btnSectionEnabled = false;
        private bool btnSectionMoveEnabled = false;
        private string sectionScope;
        private string lblTitle;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceJobMasterViewModel"/> class.
        /// </summary>
        public SourceJobMasterViewModel() : this(new TreeViewRepository())
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceJobMasterViewModel"/> class.
        /// </summary>
        /// <param name="treeviewRepository">The treeview repository.</param>
        public SourceJobMasterViewModel(ITreeViewRepository treeviewRepository)
        {
            this.treeviewRepository = treeviewRepository;
            this.ListofJobsAndMasters = new ObservableCollection<TreeItem>();
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public AddSectionsMainViewModel Parent
        {
            // The getter is private, so only this class reads the parent back.
            private get { return this.parent; }
            set
            {
                if (this.parent == value)
                {
                    return;
                }

                this.parent = value;
            }
        }

        /// <summary>
        /// Gets or sets the treeview item that has been selected for use
        /// </summary>
        /// <value>
        /// The selected tree item.
        /// </value>
        public TreeItem SelectedTreeItem 
        { 
            get
            {
                return this.selectedTreeItem;
            }
            set
            {
                if (this.selectedTreeItem == value)
                {
                    return;
                }
                
                // A null value leaves the stored item, button and scope as they were, but the
                // change notification below is still raised.
                if (value != null)
                {
                    this.selectedTreeItem = value;

                    // Only nodes whose level name is exactly "Section" enable the section button;
                    // any other level disables it and also clears the displayed scope.
                    if (this.selectedTreeItem.ItemLevelName == "Section")
                    {
                        this.BtnSectionEnabled = true;
                    }
                    else
                    {
                        this.BtnSectionEnabled = false;
                        this.SectionScope = string.Empty;
                    }
                }
                
                this.OnPropertyChanged("SelectedTreeItem"); 
            }
        }

        /// <summary>
        /// Gets or sets the selected section.
        /// </summary>
        /// <value>
        /// The selected section.
        /// </value>
        public Section SelectedSection
        {
            get
            {
                return this.selectedSection;
            }
            set
            {
                if (this.selectedSection == value)
                {
                    return;
                }
                this.selectedSection = value;
                this.OnPropertyChanged("SelectedSection");
            }
        }

        /// <summary>
        /// Gets or sets the list of jobs and masters.
        /// </summary>
        /// <value>
        /// The list of jobs and masters.
        /// </value>
        public ObservableCollection<TreeItem> ListofJobsAndMasters { get; set; }

        public string SectionText
        {
            get
            {
                return this.sectionText;
            }
            private set
            {
                this.sectionText = value;
                this.OnPropertyChanged("SectionText");
            }
        }

        public bool BtnSectionEnabled
        {
            get
            {
                return this.btnSectionEnabled;
            }
            set
            {
                this.btnSectionEnabled = value;
                this.OnPropertyChanged("BtnSectionEnabled");

                // Besides its own notification, every set asks the parent to refresh its view,
                // even when the value did not change.
                if (this.Parent != null)
                {
                    this.Parent.RaisePropertyChangedForView();
                }
            }
        }

        public bool BtnSectionMoveEnabled
        {
            get
            {
                return this.btnSectionMoveEnabled;
            }
            set
            {
                this.btnSectionMoveEnabled = value;
                this.OnPropertyChanged("BtnSectionMoveEnabled");
            }
        }

        /// <summary>
        /// Passed to the repository as the second argument of every tree load in LoadTreeItems.
        /// </summary>
        public string SelectedFromMainWindow { get; set; }

        public string SectionScope
        {
            get { return this.sectionScope; }
            set
            {
                this.sectionScope = value;
                this.OnPropertyChanged("SectionScope");
            }
        }

        public string LabelTitle
        {
            get
            {
                return this.lblTitle;
            }
            private set
            {
                this.lblTitle = value;
                this.OnPropertyChanged("LabelTitle");
            }
        }

        /// <summary>
        /// Gets the select tree item command.
        /// </summary>
        /// <value>
        /// The select tree item command.
        /// </value>
        public RelayCommand<TreeItem> SelectTreeItemCommand
        {
            get
            {
                // The command is created on first access and reused afterwards; executing it just
                // routes the tree item through the SelectedTreeItem setter.
                return this.selectedTreeItemCommand ?? (this.selectedTreeItemCommand = new RelayCommand<TreeItem>(
                    (treeItem) =>
                    {
                        this.SelectedTreeItem = treeItem;
                    }));
            }
        }

        /// <summary>
        /// Gets the check box checked command.
        /// </summary>
        /// <value>
        /// The check box checked command.
        /// </value>
        public RelayCommand<TreeItem> CheckBoxCheckedCommand
        {
            get { return this.checkBoxCheckedCommand ?? (this.checkBoxCheckedCommand = new RelayCommand<TreeItem>(this.CheckBoxChecked)); }
        }

        /// <summary>
        /// Gets the expanding command.
        /// </summary>
        /// <value>
        /// The expanding command.
        /// </value>
        public RelayCommand<RoutedEventArgs> ExpandingCommand
        {
            get { return this.expandingCommand ?? (this.expandingCommand = new RelayCommand<RoutedEventArgs>(this.ExpandCommand)); }
        }

        /// <summary>
        /// Gets the launch editor command.
        /// </summary>
        /// <value>
        /// The launch editor command.
        /// </value>
        public RelayCommand LaunchEditorCommand
        {
            get { return this.launchEditorCommand ?? (this.launchEditorCommand = new RelayCommand(() => { this.LaunchEditor(); })); }
        }

        /// <summary>
        /// Gets all sections.
        /// </summary>
        /// <param name="root">The root tree item.</param>
        /// <returns>List of tree items.</returns>
        private static IEnumerable<TreeItem> AllSections(TreeItem root)
        {
            // Walks the tree depth first in pre-order and yields every node at every level, not
            // only sections; e.g. root R with children D1 (S1, S2) and D2 yields R, D1, S1, S2,
            // D2. A null root yields nothing, so an empty list gives an empty sequence.
            if (root == null)
            {
                yield break;
            }

            yield return root;

            if (root.Children == null)
            {
                yield break;
            }

            // Recursion through SelectMany visits each child's whole subtree before moving to the
            // next child.
            foreach (var c in root.Children.SelectMany(AllSections))
            {
                yield return c;
            }
        }

        /// <summary>
        /// Loads the tree items.
        /// </summary>
        /// <param name="selectedTabIndex">Index of the selected tab.</param>
        public void LoadTreeItems(int selectedTabIndex)
        {
            // Busy state is signalled before the possibly slow repository call.
            UIHelper.SetBusyState();

            if (this.ListofJobsAndMasters != null)
            { 
                // Clearing first means the list holds exactly one root after each load.
                this.ListofJobsAndMasters.Clear();
            }

            // Tab index 1 loads the jobs tree; any other index loads the masters tree.
            if (selectedTabIndex == 1)
            {
                this.ListofJobsAndMasters.Add(this.treeviewRepository.GetTreeViewOfType(TreeViewType.AllJobs, this.SelectedFromMainWindow));
                // The move button is switched off on every reload; only CheckBoxChecked turns it
                // back on.
                this.BtnSectionMoveEnabled = false;
                this.LabelTitle = "Jobs";
            }
            else
            {
                // Uses the primary master of the job selected in the parent window, or an empty
                // string when no job is selected or it has no primary master; Parent and
                // ParentWindowInfo must not be null here.
                string selectedWorkingMaster = this.Parent.ParentWindowInfo.SelectedJob != null && !string.IsNullOrEmpty(this.Parent.ParentWindowInfo.SelectedJob.PrimaryMaster) ? this.Parent.ParentWindowInfo.SelectedJob.PrimaryMaster : string.Empty;
                this.ListofJobsAndMasters.Add(this.treeviewRepository.GetTreeViewOfType(TreeViewType.AllMasters, this.SelectedFromMainWindow, null, null, null, null, selectedWorkingMaster));
                this.BtnSectionMoveEnabled = false;
                this.LabelTitle = "Masters";
            }
        }

        /// <summary>
        /// Checks the box.
        /// </summary>
        /// <param name="t">Tree Item.</param>
        private void CheckBoxChecked(TreeItem t)
        {
            // An indeterminate (null) state arriving from a click becomes false, so clicking a
            // partially checked node clears it; this also keeps the later (bool) cast from
            // failing.
            if (!t.IsChecked.HasValue) 
            { 
                t.IsChecked = false;   
            }

            // A level-1 node checked before it was ever expanded gets its divisions loaded now, so
            // the downward check below has children to reach; ChildrenLoaded stops a second load
            // in ExpandCommand.
            if (t.ItemLevel == 1 && !t.ChildrenLoaded)
            {
                TreeViewRepository projecttreeviewrepository = new TreeViewRepository();
                TreeItem projecttreeview = new TreeItem();
                projecttreeview = projecttreeviewrepository.GetTreeViewOfType(TreeViewType.AllDivisions, null, t, null, null, null);
                t.Children = projecttreeview.Children;
                t.ChildrenLoaded = true;
            }

            // check for cbx events on all children
            this.ChecktheBoxes(t.Children, t.IsChecked);

            // if you have checked on a division, a subdiv or a section
            // we need to set parent status
            if (t.ItemLevel >= 2)
            {
                // Parent boxes are only recalculated for divisions and deeper; level 1 has no
                // parent box to update.
                SetParentCbx(t, t.ItemLevel, (bool)t.IsChecked);
            }

            // Enable the Move Button.
            var SelectedItems = AllSections(ListofJobsAndMasters.FirstOrDefault()).Where(x => x.IsChecked == true);
            this.BtnSectionMoveEnabled = SelectedItems.Count() > 0;
        }

        /// <summary>
        /// Checks the box.
        /// </summary>
        /// <param name="t">Enumerated list of TreeItems.</param>
        /// <param name="chk">Nullable bool value.</param>
        /// <remarks>Checked all the nested cbxs.</remarks>
        private void ChecktheBoxes(List<TreeItem> t, bool? chk)
        {
            // Sets the state two levels down only: each item in the list and each item's immediate
            // children; grandchildren are not touched. With a null state the items become null and
            // their children false.
            if (t != null)
            {
                foreach (var item in t)
                {
                    item.IsChecked = chk;
                    if (item.Children != null)
                    {
                        foreach (var child in item.Children)
                        {
                            if (chk != null)
                            {
                                child.IsChecked = chk;
                            }
                            else
                            {
                                child.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the tree item's Expanded routed event; it does the lazy loading for expanded
        /// nodes.
        /// </summary>
        private void ExpandCommand(RoutedEventArgs rea)
        {
            if (rea != null)
            {
                UIHelper.SetBusyState();
                TreeViewItem tvi = rea.OriginalSource as TreeViewItem;

                // Only headers that are TreeItem instances are handled; other headers are ignored
                // but the event is still marked handled.
                if (tvi.HasHeader)
                {
                    if (tvi.Header is TreeItem ti)
                    {
                        // on second time, load the tooltips
                        if (ti.IsNodeExpanded && ti.ItemLevelName == "Division")
                        {
                            // Division tooltips are built once; the flag is set before the loop so
                            // later expansions skip it.
                            if (!ti.TooltipLoaded)
                            {
                                ti.TooltipLoaded = true;
                                foreach (TreeItem subti in ti.Children)
                                {
                                    // Each child's tooltip comes from the division's
                                    // SectionScopeMsg, given the division's sections path and the
                                    // child's name.
                                    subti.ToolTip = ti.SectionScopeMsg(ti.SectionsPath, subti.Name);
                                }
                            }
                        }

                        // On the first expansion of a level-1 node, its existing children are
                        // discarded and replaced with the divisions loaded for it.
                        if (ti.IsNodeExpanded && !ti.ChildrenLoaded && ti.ItemLevel == 1)
                        {
                            TreeViewRepository projecttreeviewrepository = new TreeViewRepository();
                            if (ti.Children != null)
                            {
                                ti.Children.Clear();
                            }

                            TreeItem projecttreeview = new TreeItem();
                            projecttreeview = projecttreeviewrepository.GetTreeViewOfType(TreeViewType.AllDivisions, null, ti, null, null, null);

                            ti.Children = projecttreeview.Children;
                            ti.ChildrenLoaded = true;
                            // The tooltip carries the loaded division count; e.g. 3 divisions
                            // gives "Check the box to select/deselect the 3 divisions and all
                            // their sections".
                            ti.ToolTip = string.Format("Check the box to select/deselect the {0} divisions and all their sections", ti.Children.Count);
                        }
                    }
                }

                // Marking the event handled stops the bubbling Expanded event from reaching
                // ancestor tree items and rerunning this handler for them.
                rea.Handled = true;
            }
        }

        /// <summary>
        /// Recalculates the tri-state boxes above the changed node: the subdivision (only for level
        /// 3) and then the division, both found from the matching root.
        /// </summary>
        private void SetParentCbx(TreeItem t, int iLevelChecked, bool levelIsChecked)
        {
            // reset the cbx on the parent
            TreeItem ti = new TreeItem();

            // find the matching jobs or masters list in the treeview
            foreach (TreeItem item in this.ListofJobsAndMasters)
            {
                // Picks the root whose BaseType equals the node's or the node's plus "s"; when
                // several match the last one wins, and when none does, ti stays the new empty
                // TreeItem.
                if (item.BaseType == t.BaseType || item.BaseType == (t.BaseType + "s"))
                {
                    ti = item;
                }
            }

            // get list of divisions
            List<TreeItem> listDivisions = ti.Children;

            // get matching division used to get to this point
            TreeItem Division = new TreeItem();

            if (listDivisions != null)
            {
                // The division is matched on Path, so lower nodes carry their division's path;
                // SingleOrDefault throws if more than one division shares that path.
                Division = listDivisions.SingleOrDefault(y => y.Path == t.Path);    // need to compare on path
                if (Division != null)
                {
                    // get list of subdivisions for matching division
                    if (iLevelChecked == 3)
                    {
                        // The subdivision is matched by name against the section's ParentName,
                        // within the matched division only.
                        TreeItem subDivision = Division.Children.SingleOrDefault(y => y.Name == t.ParentName);
                        if (subDivision != null)
                        {
                            // If the subdivision's state disagrees with the new child state it is
                            // set to indeterminate first; the count below then decides the final
                            // value.
                            if ((subDivision.IsChecked == true && levelIsChecked == false) || (subDivision.IsChecked == false && levelIsChecked == true))
                            {
                                subDivision.IsChecked = null;
                            }

                            var sdsectioncountchecked = subDivision.Children.Where(y => y.IsChecked == true).Count();
                            var sdsectioncounttotal = subDivision.Children.Count();

                            // E.g. a subdivision with 4 sections: 0 checked gives false, 4 checked
                            // gives true, 2 checked gives null.
                            if (sdsectioncountchecked == 0)
                            {
                                subDivision.IsChecked = false;
                            }
                            else if (sdsectioncountchecked == sdsectioncounttotal)
                            {
                                subDivision.IsChecked = true;
                            }
                            else
                            {
                                subDivision.IsChecked = null;
                            }
                        }
                    }

                    // Same provisional indeterminate step as for the subdivision, applied to the
                    // division.
                    if ((Division.IsChecked == true && levelIsChecked == false) || (Division.IsChecked == false && levelIsChecked == true))
                    {
                        Division.IsChecked = null;
                    }

                    var sectioncountchecked = Division.Children.Where(y => y.IsChecked == true).Count();
                    var sectioncountpartial = Division.Children.Where(y => y.IsChecked == null).Count();
                    var sectionscount = Division.Children.Count();

                    // The division is false only when no child is checked and none is partial. It
                    // is true only when every child is checked, and null otherwise; e.g. children
                    // A fully checked and B partial count 1 checked, 1 partial out of 2, giving
                    // null.
                    if (sectioncountchecked == 0 && sectioncountpartial == 0)
                    {
                        Division.IsChecked = false;
                    }
                    else if (sectioncountchecked == sectionscount)
                    {
                        Division.IsChecked = true;
                    }
                    else
                    {
                        Division.IsChecked = null;
                    }
                }
            }
        }

        /// <summary>
        /// Launches the editor.
        /// </summary>
        public void LaunchEditor()
        {
            // Only Section nodes can be opened; the file path is SectionsPath and Name, each
            // trimmed of whitespace, joined with a backslash plus ".sec", e.g. "C:\Job\Sections"
            // and "ABC" give "C:\Job\Sections\ABC.sec".
            if (this.SelectedTreeItem != null && this.SelectedTreeItem.ItemLevelName == "Section")
            {
                string sectionFilePath = $@"{this.selectedTreeItem.SectionsPath.Trim()}\{this.selectedTreeItem.Name.Trim()}.sec";

                // A false return from the launcher is shown as an error box through the parent's
                // dialog service, so Parent must be set here.
                if (!Lorvavex.Solveno.SIExplorer.Common.Launch.Editor(sectionFilePath))
                {
                    this.Parent.DialogService.ShowMessageBox(this.Parent, $"We apologize, but SpecsIntact encountered an error trying to open the file:\n{sectionFilePath}.\n\nIf this condition recurs, please contact SpecsIntact technical support.", "Error Opening File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
