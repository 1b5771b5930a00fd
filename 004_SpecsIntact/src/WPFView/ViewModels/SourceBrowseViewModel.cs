/*
 * Drives a file browser made of a tree, rooted at a single "My Computer" node, and a list of the
 * selected node's children. Selecting a tree node, directly or through SelectedItemChangedCommand,
 * calls RefreshCurrentItems, which replaces CurrentItems with DirInfo wrappers from
 * FileSystemExplorerService.GetChildFiles. Choosing a list entry enables the two section buttons
 * only for ".sec file" entries. SortBrowseCommand reorders the list by the DirInfo property named
 * in the command parameter, flipping the direction on repeated use of the same column. Parent must
 * be set before LaunchEditor can report a failure, and before BtnSectionEnabled can refresh the
 * parent view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using System.Reflection;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class SourceBrowseViewModel : ViewModelBase
    {
        /// <summary>
        /// Owning view model, used to show message boxes and to refresh its view; it can be set
        /// from outside but only read here, because its getter is private.
        /// </summary>
        private AddSectionsMainViewModel parent;

        private DirInfo currentTreeItem;
        private DirInfo currentDirectoryItem;
        private ObservableCollection<DirInfo> currentItems;
        private ObservableCollection<DirInfo> sysDirSource;

        private RelayCommand<DirInfo> selectedItemChangedCommand;
        private RelayCommand<object> sortBrowseCommand;

        private bool btnSectionMoveEnabled;
        private bool btnSectionEnabled;

        private string sortCol;
        private bool orderAsc;

        public SourceBrowseViewModel()
        {
            InitView();
        }

        public AddSectionsMainViewModel Parent
        {
            private get { return this.parent; }
            set
            {
                if (this.parent == value)
                    return;

                this.parent = value;
            }
        }

        public DirInfo CurrentTreeItem 
        { 
            get
            {
                return this.currentTreeItem;
            }
            set
            {
                UIHelper.SetBusyState();

                this.currentTreeItem = value;
                // There is no equality check, so setting the same node again still reloads the
                // list.
                RefreshCurrentItems(value);
                OnPropertyChanged("CurrentTreeItem");
            }
        }

        public DirInfo CurrentDirectoryItem 
        { 
            get
            {
                return this.currentDirectoryItem;
            }
            set
            {
                UIHelper.SetBusyState();

                // The extension text is compared in lower case; a null selection or any other
                // entry disables both section buttons.
                if (value != null && value.Ext.ToLower() == ".sec file")
                {
                    this.BtnSectionMoveEnabled = true;
                    this.BtnSectionEnabled = true;
                }
                else
                {
                    this.BtnSectionMoveEnabled = false;
                    this.BtnSectionEnabled = false;
                }

                this.currentDirectoryItem = value;
                OnPropertyChanged("CurrentDirectoryItem");
            }
        }

        public ObservableCollection<DirInfo> CurrentItems
        {
            get
            {
                if (currentItems == null)
                {
                    currentItems = new ObservableCollection<DirInfo>();
                }   
                return currentItems;
            }
            set
            {
                UIHelper.SetBusyState();
                // Any new list clears the move button but leaves BtnSectionEnabled unchanged, and
                // the selected entry is not reset here.
                this.BtnSectionMoveEnabled = false;
                this.currentItems = value;
                OnPropertyChanged("CurrentItems");
            }
        }

        public ObservableCollection<DirInfo> SystemDirectorySource 
        {
            get { return sysDirSource; }
            set { sysDirSource = value; OnPropertyChanged("SystemDirectorySource"); } 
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
                OnPropertyChanged("BtnSectionMoveEnabled");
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
                OnPropertyChanged("BtnSectionEnabled");

                // Forwards the change so the parent view can re-read its state; this is skipped
                // while Parent is unset.
                if (this.Parent != null)
                {
                    this.Parent.RaisePropertyChangedForView();
                }
            }
        }

        public RelayCommand<DirInfo> SelectedItemChangedCommand
        {
            get
            {
                if (selectedItemChangedCommand == null)
                {
                    selectedItemChangedCommand = new RelayCommand<DirInfo>(
                        dirInfo =>
                        {
                            this.CurrentTreeItem = dirInfo;
                        });
                }
                return selectedItemChangedCommand;
            }
        }

        public RelayCommand<object> SortBrowseCommand
        {
            get
            {
                if(sortBrowseCommand==null)
                {
                    sortBrowseCommand = new RelayCommand<object>(param =>
                        {
                            this.SortBrowse(param);
                        });
                }
                return sortBrowseCommand;
            }
        }

        public void LaunchEditor()
        {
            // Does nothing when no entry is selected, and a false return from Launch.Editor counts
            // as failure; Parent is dereferenced only on that failure path.
            if (this.CurrentDirectoryItem != null && !Launch.Editor(this.CurrentDirectoryItem.Path))
            {
               Parent.DialogService.ShowMessageBox(Parent, String.Format("We apologize, but SpecsIntact encountered an error trying to open the file:" +
                                                    "\n{0}." +
                                                    "\n\nIf this condition recurs, please contact SpecsIntact technical support.", this.CurrentDirectoryItem.Path),
                                                    "Error Opening File", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /*
         * Refreshing the child elements of the currently selected tree to display them as
         * the current view items.
         */
        protected void RefreshCurrentItems(DirInfo dirInfo)
        {
            UIHelper.SetBusyState();
            IList<DirInfo> dirInfoList = new List<DirInfo>();
            
            // only continue to get children files if dirInfo is not My Computer
            if (!dirInfo.Name.Equals("My Computer"))
            { 
                // Each object from GetChildFiles is wrapped in a new DirInfo; the root node, whose
                // Path is only "My Computer", skips this lookup and yields an empty list.
                dirInfoList = FileSystemExplorerService.GetChildFiles(dirInfo.Path).Select(fobj => { return new DirInfo(fobj); }).ToList();
            }

            // Assigning through the setter also disables the move button and notifies the view.
            CurrentItems = new ObservableCollection<DirInfo>(dirInfoList);
        }

        private void InitView()
        {
            UIHelper.SetBusyState();
            DirInfo myComputer = new DirInfo("My Computer");

            // The root is a synthetic node whose Path equals its name; RefreshCurrentItems
            // recognizes it by Name.
            myComputer.Path = "My Computer";
            myComputer.IsSelected = true;
            // Starting at Name with orderAsc false means the first sort on Name is descending,
            // while the first sort on any other column is ascending.
            sortCol = "Name";
            orderAsc = false;
            // Assigning through the property loads the root's empty list before the tree source is
            // built.
            CurrentTreeItem = myComputer;  // initialize to My Computer
            SystemDirectorySource = new ObservableCollection<DirInfo>() { myComputer };
        }

        private void SortBrowse(object column)
        {
            UIHelper.SetBusyState();
            List<DirInfo> dirInfoList = new List<DirInfo>();
            string columnName = column as string;

            // Switching columns restarts at ascending, while repeating a column keeps the stored
            // direction, which flips after every sort; for example, Size, Size, Date sorts Size
            // ascending, then Size descending, then Date ascending.
            if (columnName != this.sortCol)
            {
                this.sortCol = columnName;
                this.orderAsc = true;
            }

            if (this.orderAsc)
            {
                // The sort key is read by reflection from the DirInfo property whose name matches
                // the column, so the parameter must be an exact property name.
                dirInfoList = this.CurrentItems.OrderBy(x => x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
            }
            else
            {
                dirInfoList = this.CurrentItems.OrderByDescending(x => x.GetType().GetProperty(columnName).GetValue(x, null)).ToList();
            }
            // Rebuilding through the setter raises the change notification and disables the move
            // button, as with any new list.
            this.CurrentItems = new ObservableCollection<DirInfo>(dirInfoList);
            this.orderAsc = !this.orderAsc;
        }
    }
}
