using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;

namespace Lorvavex.Solveno.SIExplorer
{
    /// <summary>
    /// The main window of SpecsIntact Explorer: the tree of jobs and masters and their sections.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Members

        private static MainWindow instance;

        #endregion

        /// <summary>
        /// Creates the main window.
        /// </summary>
        public MainWindow()
        {
            instance = this;

            this.InitializeComponent();

            MainWindowViewModel viewModel = new MainWindowViewModel();
            viewModel.SelectSectionEvent += this.ViewModel_SelectSectionEvent;
            viewModel.UpdateSearchTextEvent += (sender, e) => this.findBox.Clear();
            this.DataContext = viewModel;
        }

        #region Public Methods

        /// <summary>
        /// Returns the main window.
        /// </summary>
        public static MainWindow GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Puts the columns of the section list in the order that the column settings name them
        /// ("Name,130,Job Title,350,..."; the defaults of the list kind key when there are none).
        /// A column is known by its header ("Path to Project" is the Working Directory column); columns the settings do not name follow the others.
        /// </summary>
        public void SetColumnOrder(string key, string columnSettings)
        {
            if (string.IsNullOrEmpty(columnSettings))
            {
                Defaults.DefaultFrontEndColumns.TryGetValue(key, out columnSettings);
            }

            List<string> names = (columnSettings ?? string.Empty).Split(',').Where((item, index) => index % 2 == 0).Select(name => name == "Path to Project" ? "Working Directory" : name).ToList();
            List<DataGridColumn> ordered = this.dataGridRightSide.Columns
                .OrderBy(column => names.Contains(column.Header as string) ? names.IndexOf(column.Header as string) : int.MaxValue)
                .ToList();

            for (int i = 0; i < ordered.Count; i++)
            {
                ordered[i].DisplayIndex = i;
            }
        }

        /// <summary>
        /// Adds files dropped or pasted from outside SpecsIntact to a Job or Master: their Sections (.sec) and
        /// SI Documents are checked for MasterFormat conflicts, an existing file is overwritten only when the
        /// user agrees, the files are copied into the project's Sections folder, and the project is shown again.
        /// </summary>
        /// <param name="files">Full paths of the files.</param>
        /// <param name="projType">"Job" or "Master".</param>
        /// <param name="projName">Name of the Job or Master.</param>
        /// <param name="sectPath">Sections folder of the Job or Master.</param>
        /// <param name="dropTarget">Tree item the files were dropped on; null: the selected tree item.</param>
        public void AddFilesFromExternalDrop(string[] files, string projType, string projName, string sectPath, TreeItem dropTarget)
        {
            MainWindowViewModel viewModel = (MainWindowViewModel)this.DataContext;
            SectionRepository sectionRepository = new SectionRepository();
            bool usesCurrentMF = viewModel.SelectedProject == null || viewModel.SelectedProject.CSIFormatCurrent;
            bool? overwriteAll = null;

            foreach (IGrouping<string, string> folder in files.GroupBy(Path.GetDirectoryName))
            {
                List<Section> sections = folder
                    .Select(file => Path.GetExtension(file).ToLower() == ".sec"
                        ? new Section { Name = Path.GetFileNameWithoutExtension(file), Type = SectionTypes.SECTION_FILE }
                        : new Section { Name = Path.GetFileName(file), Type = SectionTypes.OTHER_FILE_TYPE })
                    .Where(section => sectionRepository.IsValidSectionNameOrPossibleSIDocument(section.Name))
                    .ToList();

                sections = viewModel.CheckSectionsforMFConflicts(sections, projType, projName, sectPath, usesCurrentMF);
                if (sections == null)
                {
                    return;
                }

                foreach (Section section in sections)
                {
                    string fileName = section.Name + (section.Type == SectionTypes.SECTION_FILE ? ".sec" : string.Empty);
                    string toPath = sectionRepository.FixPath(sectPath, fileName, projType);
                    section.Action = "Add";
                    if (File.Exists(toPath))
                    {
                        bool overwrite = overwriteAll ?? false;
                        if (!overwriteAll.HasValue)
                        {
                            KeyValuePair<bool, bool> answer = viewModel.ConfirmOverwriteWindow(section.Name, "Folder", folder.Key, Path.Combine(folder.Key, fileName),
                                projType, projName, toPath, true, sections.Count > 1, section.Type == SectionTypes.SECTION_FILE ? "Section" : "SI Document");
                            overwrite = answer.Key;
                            overwriteAll = answer.Value ? (bool?)overwrite : null;
                        }

                        section.Action = overwrite ? "Overwrite" : string.Empty;
                    }
                }

                if (projType == "Master")
                {
                    new MasterRepository().AddSections(sections, "Folder", folder.Key, folder.Key, projType, projName, sectPath);
                }
                else
                {
                    new JobRepository().AddSections(sections, "Folder", folder.Key, folder.Key, projType, projName, sectPath);
                }
            }

            TreeItem project = (dropTarget ?? viewModel.SelectedTreeItem)?.LevelOneAncestorOrSelf;
            if (project != null)
            {
                viewModel.LoadTreeItem(project.Path);
            }
        }

        #endregion

        #region Event Handlers

        // The view model's commands that serve events of the window, the tree and the section list, which XAML
        // cannot bind to a command (no behaviours library): each handler only runs its command.

        private void TreeViewLeftSide_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeItem treeItem = e.NewValue as TreeItem;
            if (treeItem != null)
            {
                ((MainWindowViewModel)this.DataContext).SelectTreeItemCommand.Execute(treeItem);
            }
        }

        private void DataGridRightSide_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((MainWindowViewModel)this.DataContext).SelectedItemsList.Execute(this.dataGridRightSide.SelectedItems);
        }

        // Select All / Unselect All of the view model: the section list selects or unselects all its rows.
        private void ViewModel_SelectSectionEvent(object sender, StringEventArgs e)
        {
            if (e.Status == "select")
            {
                this.dataGridRightSide.SelectAll();
            }
            else if (e.Status == "unselect")
            {
                this.dataGridRightSide.UnselectAll();
            }
        }

        // The side that has the focus or opens its menu (the find box is the list's): a Search from the tree searches the whole Job or Master,
        // from the list its selection.
        private void Side_GotFocus(object sender, RoutedEventArgs e)
        {
            ((MainWindowViewModel)this.DataContext).LeftSideFocus = sender == this.treeViewLeftSide;
        }

        // The find box selects the first row of the list whose name starts with its text.
        private void FindBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            Section section = ((MainWindowViewModel)this.DataContext).Sections?.FirstOrDefault(s => s.Name.StartsWith(this.findBox.Text, StringComparison.OrdinalIgnoreCase));
            if (this.findBox.Text.Length > 0 && section != null)
            {
                this.dataGridRightSide.SelectedItem = section;
                this.dataGridRightSide.ScrollIntoView(section);
            }
        }

        #endregion
    }
}
