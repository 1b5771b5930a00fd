namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Lorvavex.Solveno.SIExplorer.Common;

    /// <summary>
    /// Item of an explorer tree: a header (Jobs/Masters), a job or master, a folder of
    /// processed, PDF, Word, result or exported files, a division, a section or a tailoring option
    /// </summary>
    public class TreeItem : INotifyPropertyChanged
    {

        #region Constructors

        /// <summary>
        /// Create an empty item
        /// </summary>
        public TreeItem()
        {
            // New items show a check box and count as loaded. Header items and projects that are
            // not loaded clear these flags after construction.
            this.CheckboxVisible = true;
            this.IsLoaded = true;
        }

        /// <summary>
        /// Create an item with a name and a title
        /// </summary>
        /// <param name="name">Name of the item</param>
        /// <param name="title">Title of the item</param>
        public TreeItem(string name, string title)
            : this()
        {
            // These go through the setters, but nothing can have subscribed to PropertyChanged
            // yet, so no event reaches anyone here.
            this.Name = name;
            this.Title = title;
        }

        #endregion

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        private string name;
        /// <summary>
        /// Name of the item: job or master name, folder name, division name, section number or file name
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                // Every setter raises its event only when the value really changes. Strings
                // compare by value here, so assigning an equal string raises nothing.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                    // ContextMenuName is computed from Name, so its bindings must be told each
                    // time Name changes.
                    this.RaisePropertyChanged("ContextMenuName");
                }
            }
        }

        private string title;
        /// <summary>
        /// Title of the item (job or master title, section title, folder description)
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        private string path;
        /// <summary>
        /// Full path of the job, master, folder or file behind the item
        /// </summary>
        public string Path
        {
            get { return this.path; }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    this.RaisePropertyChanged("Path");
                }
            }
        }

        private string sectionsPath;
        /// <summary>
        /// Path of the folder holding the sections of the item's job or master (pulldata for jobs)
        /// </summary>
        public string SectionsPath
        {
            get { return this.sectionsPath; }
            set
            {
                if (this.sectionsPath != value)
                {
                    this.sectionsPath = value;
                    this.RaisePropertyChanged("SectionsPath");
                }
            }
        }

        private string baseType;
        /// <summary>
        /// Kind of item: "Jobs", "Masters", "Job", "Master", "Processed Files", "PDF Files", "Word Files", "Result Files", "Exported Files", "Template", "Other"...
        /// </summary>
        public string BaseType
        {
            get { return this.baseType; }
            set
            {
                if (this.baseType != value)
                {
                    this.baseType = value;
                    this.RaisePropertyChanged("BaseType");
                }
            }
        }

        private int itemLevel;
        /// <summary>
        /// Depth of the item in the tree: 0 header (Jobs/Masters), 1 job or master, 2 and deeper sub items
        /// </summary>
        public int ItemLevel
        {
            get { return this.itemLevel; }
            set
            {
                if (this.itemLevel != value)
                {
                    this.itemLevel = value;
                    this.RaisePropertyChanged("ItemLevel");
                }
            }
        }

        private string itemLevelName;
        /// <summary>
        /// Name of the item's level: "Header", "Job", "Master", "Division", "Section", "Processed", "PDF"...
        /// </summary>
        public string ItemLevelName
        {
            get { return this.itemLevelName; }
            set
            {
                if (this.itemLevelName != value)
                {
                    this.itemLevelName = value;
                    this.RaisePropertyChanged("ItemLevelName");
                }
            }
        }

        private TreeItem parent;
        /// <summary>
        /// Item one level up in the tree, null for a header item
        /// </summary>
        public TreeItem Parent
        {
            get { return this.parent; }
            set
            {
                // TreeItem does not override equality, so this compares references. Assigning a
                // different item with the same content still counts as a change.
                if (this.parent != value)
                {
                    this.parent = value;
                    this.RaisePropertyChanged("Parent");
                }
            }
        }

        private string parentName;
        /// <summary>
        /// Name of the item one level up (for a job or master the header "Jobs"/"Masters")
        /// </summary>
        public string ParentName
        {
            get { return this.parentName; }
            set
            {
                if (this.parentName != value)
                {
                    this.parentName = value;
                    this.RaisePropertyChanged("ParentName");
                }
            }
        }

        private List<TreeItem> children;
        /// <summary>
        /// Items one level down; null when the item has none
        /// </summary>
        public List<TreeItem> Children
        {
            get { return this.children; }
            set
            {
                // Only replacing the list raises Children. Adding to or removing from the current
                // list in place raises no event. Callers that need a refresh assign a new list.
                if (this.children != value)
                {
                    this.children = value;
                    this.RaisePropertyChanged("Children");
                }
            }
        }

        private bool hasChildren;
        /// <summary>
        /// True if the item has (or can load) items one level down
        /// </summary>
        public bool HasChildren
        {
            get { return this.hasChildren; }
            set
            {
                if (this.hasChildren != value)
                {
                    this.hasChildren = value;
                    this.RaisePropertyChanged("HasChildren");
                }
            }
        }

        private bool childrenLoaded;
        /// <summary>
        /// True once the real children have been loaded in place of the dummy expander node
        /// </summary>
        public bool ChildrenLoaded
        {
            get { return this.childrenLoaded; }
            set
            {
                if (this.childrenLoaded != value)
                {
                    this.childrenLoaded = value;
                    this.RaisePropertyChanged("ChildrenLoaded");
                }
            }
        }

        private bool isRootNode;
        /// <summary>
        /// True for a header item or an item shown with the multiple folder icon
        /// </summary>
        public bool IsRootNode
        {
            get { return this.isRootNode; }
            set
            {
                if (this.isRootNode != value)
                {
                    this.isRootNode = value;
                    this.RaisePropertyChanged("IsRootNode");
                }
            }
        }

        private string projectName;
        /// <summary>
        /// Name of the job or master the item belongs to
        /// </summary>
        public string ProjectName
        {
            get { return this.projectName; }
            set
            {
                if (this.projectName != value)
                {
                    this.projectName = value;
                    this.RaisePropertyChanged("ProjectName");
                }
            }
        }

        private string projectType;
        /// <summary>
        /// "Job" or "Master": type of the project the item belongs to
        /// </summary>
        public string ProjectType
        {
            get { return this.projectType; }
            set
            {
                if (this.projectType != value)
                {
                    this.projectType = value;
                    this.RaisePropertyChanged("ProjectType");
                }
            }
        }

        private string imageColor;
        /// <summary>
        /// Colour of the item's icon
        /// </summary>
        public string ImageColor
        {
            get { return this.imageColor; }
            set
            {
                if (this.imageColor != value)
                {
                    this.imageColor = value;
                    this.RaisePropertyChanged("ImageColor");
                }
            }
        }

        private string visibility;
        /// <summary>
        /// Visibility of the item: "Visible", "Collapsed" or "Hidden"
        /// </summary>
        public string Visibility
        {
            get { return this.visibility; }
            set
            {
                if (this.visibility != value)
                {
                    this.visibility = value;
                    this.RaisePropertyChanged("Visibility");
                }
            }
        }

        private string singleFolderVisible;
        /// <summary>
        /// Visibility of the single folder icon
        /// </summary>
        public string SingleFolderVisible
        {
            get { return this.singleFolderVisible; }
            set
            {
                if (this.singleFolderVisible != value)
                {
                    this.singleFolderVisible = value;
                    this.RaisePropertyChanged("SingleFolderVisible");
                }
            }
        }

        private string multFolderVisible;
        /// <summary>
        /// Visibility of the multiple folder icon
        /// </summary>
        public string MultFolderVisible
        {
            get { return this.multFolderVisible; }
            set
            {
                if (this.multFolderVisible != value)
                {
                    this.multFolderVisible = value;
                    this.RaisePropertyChanged("MultFolderVisible");
                }
            }
        }

        private bool checkboxVisible;
        /// <summary>
        /// True if the item shows a check box
        /// </summary>
        public bool CheckboxVisible
        {
            get { return this.checkboxVisible; }
            set
            {
                if (this.checkboxVisible != value)
                {
                    this.checkboxVisible = value;
                    this.RaisePropertyChanged("CheckboxVisible");
                }
            }
        }

        private bool isCbx3State;
        /// <summary>
        /// True if the item's check box has the third (indeterminate) state
        /// </summary>
        public bool IsCbx3State
        {
            get { return this.isCbx3State; }
            set
            {
                if (this.isCbx3State != value)
                {
                    this.isCbx3State = value;
                    this.RaisePropertyChanged("IsCbx3State");
                }
            }
        }

        private bool? isChecked;
        /// <summary>
        /// Check box state: true, false or null (some of the children checked)
        /// </summary>
        public bool? IsChecked
        {
            get { return this.isChecked; }
            set
            {
                // Lifted bool? comparison: going between null and false counts as a change and
                // raises the event.
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.RaisePropertyChanged("IsChecked");
                }
            }
        }

        private bool isNodeExpanded;
        /// <summary>
        /// True if the node is expanded in the tree
        /// </summary>
        public bool IsNodeExpanded
        {
            get { return this.isNodeExpanded; }
            set
            {
                if (this.isNodeExpanded != value)
                {
                    this.isNodeExpanded = value;
                    this.RaisePropertyChanged("IsNodeExpanded");
                }
            }
        }

        private bool isNodeSelected;
        /// <summary>
        /// True if the node is selected in the tree
        /// </summary>
        public bool IsNodeSelected
        {
            get { return this.isNodeSelected; }
            set
            {
                if (this.isNodeSelected != value)
                {
                    this.isNodeSelected = value;
                    this.RaisePropertyChanged("IsNodeSelected");
                }
            }
        }

        private string toolTip;
        /// <summary>
        /// Tool tip of the item
        /// </summary>
        public string ToolTip
        {
            get { return this.toolTip; }
            set
            {
                if (this.toolTip != value)
                {
                    this.toolTip = value;
                    this.RaisePropertyChanged("ToolTip");
                }
            }
        }

        private bool tooltipLoaded;
        /// <summary>
        /// True once the tool tips of the children have been loaded
        /// </summary>
        public bool TooltipLoaded
        {
            get { return this.tooltipLoaded; }
            set
            {
                if (this.tooltipLoaded != value)
                {
                    this.tooltipLoaded = value;
                    this.RaisePropertyChanged("TooltipLoaded");
                }
            }
        }

        private bool isLoaded;
        /// <summary>
        /// True if the job or master is loaded
        /// </summary>
        public bool IsLoaded
        {
            get { return this.isLoaded; }
            set
            {
                if (this.isLoaded != value)
                {
                    this.isLoaded = value;
                    this.RaisePropertyChanged("IsLoaded");
                }
            }
        }

        private bool hasFoundFilesFolder;
        /// <summary>
        /// True if the item has a "Result Files" folder of found files
        /// </summary>
        public bool HasFoundFilesFolder
        {
            get { return this.hasFoundFilesFolder; }
            set
            {
                if (this.hasFoundFilesFolder != value)
                {
                    this.hasFoundFilesFolder = value;
                    this.RaisePropertyChanged("HasFoundFilesFolder");
                }
            }
        }

        private bool sectionsLoadedFromPullTable;
        /// <summary>
        /// True if the sections of the job or master were read from its pull table
        /// </summary>
        public bool SectionsLoadedFromPullTable
        {
            get { return this.sectionsLoadedFromPullTable; }
            set
            {
                if (this.sectionsLoadedFromPullTable != value)
                {
                    this.sectionsLoadedFromPullTable = value;
                    this.RaisePropertyChanged("SectionsLoadedFromPullTable");
                }
            }
        }

        private bool cSIFormatCurrent;
        /// <summary>
        /// True if the job or master (or the section) uses the current CSI format
        /// </summary>
        public bool CSIFormatCurrent
        {
            get { return this.cSIFormatCurrent; }
            set
            {
                if (this.cSIFormatCurrent != value)
                {
                    this.cSIFormatCurrent = value;
                    this.RaisePropertyChanged("CSIFormatCurrent");
                }
            }
        }

        private DateTime? createDate;
        /// <summary>
        /// Date the job or master was created
        /// </summary>
        public DateTime? CreateDate
        {
            get { return this.createDate; }
            set
            {
                // Lifted comparison: null to a date, or a date to null, counts as a change.
                if (this.createDate != value)
                {
                    this.createDate = value;
                    this.RaisePropertyChanged("CreateDate");
                }
            }
        }

        private string mainSpecifier;
        /// <summary>
        /// Main specifier of the job or master
        /// </summary>
        public string MainSpecifier
        {
            get { return this.mainSpecifier; }
            set
            {
                if (this.mainSpecifier != value)
                {
                    this.mainSpecifier = value;
                    this.RaisePropertyChanged("MainSpecifier");
                }
            }
        }

        private string contract;
        /// <summary>
        /// Contract of the job (version of a master)
        /// </summary>
        public string Contract
        {
            get { return this.contract; }
            set
            {
                if (this.contract != value)
                {
                    this.contract = value;
                    this.RaisePropertyChanged("Contract");
                }
            }
        }

        private string location;
        /// <summary>
        /// Location of the job
        /// </summary>
        public string Location
        {
            get { return this.location; }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    this.RaisePropertyChanged("Location");
                }
            }
        }

        private string jobStatus;
        /// <summary>
        /// Status of the job
        /// </summary>
        public string JobStatus
        {
            get { return this.jobStatus; }
            set
            {
                if (this.jobStatus != value)
                {
                    this.jobStatus = value;
                    this.RaisePropertyChanged("JobStatus");
                }
            }
        }

        private string action;
        /// <summary>
        /// Pending action on a section to add: "Add", "Add Template", "Overwrite", "Delete" or empty
        /// </summary>
        public string Action
        {
            get { return this.action; }
            set
            {
                if (this.action != value)
                {
                    this.action = value;
                    this.RaisePropertyChanged("Action");
                }
            }
        }

        private string source;
        /// <summary>
        /// Source of a section: the job or master it comes from
        /// </summary>
        public string Source
        {
            get { return this.source; }
            set
            {
                if (this.source != value)
                {
                    this.source = value;
                    this.RaisePropertyChanged("Source");
                }
            }
        }

        private string modifiedOn;
        /// <summary>
        /// Date the section or file was last modified, as shown
        /// </summary>
        public string ModifiedOn
        {
            get { return this.modifiedOn; }
            set
            {
                if (this.modifiedOn != value)
                {
                    this.modifiedOn = value;
                    this.RaisePropertyChanged("ModifiedOn");
                }
            }
        }

        private string preparingActivity;
        /// <summary>
        /// Preparing activity of the section
        /// </summary>
        public string PreparingActivity
        {
            get { return this.preparingActivity; }
            set
            {
                if (this.preparingActivity != value)
                {
                    this.preparingActivity = value;
                    this.RaisePropertyChanged("PreparingActivity");
                }
            }
        }

        private string viewModelCalledFrom;
        /// <summary>
        /// Name of the view model the tree was built for
        /// </summary>
        public string ViewModelCalledFrom
        {
            get { return this.viewModelCalledFrom; }
            set
            {
                if (this.viewModelCalledFrom != value)
                {
                    this.viewModelCalledFrom = value;
                    this.RaisePropertyChanged("ViewModelCalledFrom");
                }
            }
        }

        /// <summary>
        /// Name of the item as a menu header shows it: underscores doubled so they are not read as access keys
        /// </summary>
        public string ContextMenuName
        {
            // Doubling keeps a literal underscore in a menu header, for example "A_B" becomes
            // "A__B". A null Name stays null.
            get { return this.Name == null ? null : this.Name.Replace("_", "__"); }
        }

        /// <summary>
        /// The job or master (level one item) this item belongs to, or this item itself when it has none
        /// </summary>
        public TreeItem LevelOneAncestorOrSelf
        {
            // This never returns null. A header item, or an item with no level-one item above it,
            // returns itself.
            get { return this.LevelOneAncestorSelfOrNull ?? this; }
        }

        /// <summary>
        /// The job or master (level one item) this item belongs to, this item if it is one, otherwise null
        /// </summary>
        public TreeItem LevelOneAncestorSelfOrNull
        {
            get
            {
                TreeItem item = this;
                // This walks up Parent until it reaches ItemLevel 1 or null. The Parent chain must
                // end in null. A cycle without a level-one item would never return.
                while (item != null && item.ItemLevel != 1)
                {
                    item = item.Parent;
                }
                // This is null for a header item, because a header has level 0 and no parent.
                return item;
            }
        }

        /// <summary>
        /// The job or master this item belongs to, or null (header items)
        /// </summary>
        public TreeItem RootProject
        {
            get { return this.LevelOneAncestorSelfOrNull; }
        }

        /// <summary>
        /// Title of the job or master this item belongs to
        /// </summary>
        public string ProjectTitle
        {
            get
            {
                TreeItem project = this.LevelOneAncestorSelfOrNull;
                // This is null, not an exception, when no level-one item is found.
                return project == null ? null : project.Title;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Scope of a section of this item's job or master, to show as the section's tool tip
        /// </summary>
        /// <param name="sectionsPath">Folder holding the section</param>
        /// <param name="sectionName">Section number</param>
        /// <returns>The section's scope, or null when the section has none</returns>
        public string SectionScopeMsg(string sectionsPath, string sectionName)
        {
            string scope = null;
            try
            {
                using (SIPrntProcWrapper wrapper = new SIPrntProcWrapper())
                {
                    // The file is "<folder>\<number>.sec" after trimming both parts. For example,
                    // " C:\J1\pulldata " and "01 10 00" give "C:\J1\pulldata\01 10 00.sec". A null
                    // argument throws here, and the exception is logged below.
                    scope = wrapper.GetSectionScope(string.Format(@"{0}\{1}.sec", sectionsPath.Trim(), sectionName.Trim()));
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the method carries on with no scope, so a tool tip
                // lookup never throws.
                ErrorLog.LogException(ex);
            }
            // A blank or whitespace-only scope counts as none and gives null. Otherwise the scope
            // is returned trimmed.
            return string.IsNullOrWhiteSpace(scope) ? null : scope.Trim();
        }

        #endregion

        #region Collection Event Handling

        /// <summary>
        /// Raise the event to notify the change of a property in this object
        /// </summary>
        /// <param name="propertyName">Property that has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a handler removed between the check and
            // the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
