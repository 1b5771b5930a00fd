namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System;
    using System.ComponentModel;

    using Lorvavex.Solveno.SIExplorer.Common;

    /// <summary>
    /// A section or SI document of a job or master (also a job or master listed as an item)
    /// </summary>
    public class Section : INotifyPropertyChanged
    {

        #region Constructors

        /// <summary>
        /// Create an empty section
        /// </summary>
        public Section()
        {
        }

        /// <summary>
        /// Create a copy of a section
        /// </summary>
        /// <param name="section">Section to copy</param>
        public Section(Section section)
        {
            // Copies every settable property one by one, so a property added to the class must be
            // added here too or copies will lose it. PropertyChanged subscribers are not copied:
            // the new section starts with no listeners, so these assignments raise no events.
            this.Name = section.Name;
            this.Title = section.Title;
            this.Type = section.Type;
            this.Status = section.Status;
            this.Source = section.Source;
            this.Action = section.Action;
            this.IsSelected = section.IsSelected;
            this.IsReadOnly = section.IsReadOnly;
            this.ModifiedOn = section.ModifiedOn;
            this.ModifiedDateTime = section.ModifiedDateTime;
            this.SectionDate = section.SectionDate;
            this.PreparingActivity = section.PreparingActivity;
            this.Division = section.Division;
            this.DisplayStatus = section.DisplayStatus;
            this.Specifier = section.Specifier;
            this.LastEditor = section.LastEditor;
            this.Comments = section.Comments;
            this.CommentsRead = section.CommentsRead;
            this.Summary = section.Summary;
            this.Scope = section.Scope;
            this.CsiMasterFormat = section.CsiMasterFormat;
            this.SectionColor = section.SectionColor;
            this.FolderVisible = section.FolderVisible;
            this.FileVisible = section.FileVisible;
            this.FoundCount = section.FoundCount;
            this.IsFound = section.IsFound;
            this.ErrorMsg = section.ErrorMsg;
        }

        #endregion

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        private string name;
        /// <summary>
        /// Section number or file name (without the .sec extension for sections)
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                // Every setter raises its event only when the value really changes. String
                // comparison is ordinal and case-sensitive, so changing only the case of the name
                // still raises the events.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                    // PropertiesFilename is computed from Name and has no setter of its own, so
                    // its change is announced here for bindings to refresh.
                    this.RaisePropertyChanged("PropertiesFilename");
                }
            }
        }

        private string title;
        /// <summary>
        /// Title of the section or document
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

        private SectionTypes type;
        /// <summary>
        /// Type of file: section, SI document, PDF, Word, print, report, table of contents, exported file, or a job or master listed as an item
        /// </summary>
        public SectionTypes Type
        {
            get { return this.type; }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.RaisePropertyChanged("Type");
                    // SectionTypeName is computed from Type, so its change is raised together with
                    // Type.
                    this.RaisePropertyChanged("SectionTypeName");
                }
            }
        }

        private JobOtlRecordType status;
        /// <summary>
        /// Status of the section in the job outline
        /// </summary>
        public JobOtlRecordType Status
        {
            get { return this.status; }
            set
            {
                if (this.status != value)
                {
                    this.status = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }

        private string source;
        /// <summary>
        /// Source of the section: job or master it came from, or the folder of the file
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

        private string action;
        /// <summary>
        /// Pending action on the section: "Add", "Add Template", "Overwrite" or empty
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

        private bool isSelected;
        /// <summary>
        /// True if the section is selected
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        private bool isReadOnly;
        /// <summary>
        /// True if the section file is read-only
        /// </summary>
        public bool IsReadOnly
        {
            get { return this.isReadOnly; }
            set
            {
                if (this.isReadOnly != value)
                {
                    this.isReadOnly = value;
                    this.RaisePropertyChanged("IsReadOnly");
                }
            }
        }

        /// <summary>
        /// Kept apart from ModifiedDateTime. Setting either one never changes the other, so code
        /// that updates the modification date must set both.
        /// </summary>
        private string modifiedOn;
        /// <summary>
        /// Date the section was last modified, as shown (for a job listed as an item: its location)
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

        private DateTime modifiedDateTime;
        /// <summary>
        /// Date and time the section was last modified
        /// </summary>
        public DateTime ModifiedDateTime
        {
            get { return this.modifiedDateTime; }
            set
            {
                // DateTime equality compares ticks only, not Kind, so a new value that differs
                // only in Kind is treated as unchanged and raises no event.
                if (this.modifiedDateTime != value)
                {
                    this.modifiedDateTime = value;
                    this.RaisePropertyChanged("ModifiedDateTime");
                }
            }
        }

        private string sectionDate;
        /// <summary>
        /// Date of the section (for a job or master listed as an item: its creation date)
        /// </summary>
        public string SectionDate
        {
            get { return this.sectionDate; }
            set
            {
                if (this.sectionDate != value)
                {
                    this.sectionDate = value;
                    this.RaisePropertyChanged("SectionDate");
                }
            }
        }

        private string preparingActivity;
        /// <summary>
        /// Preparing activity of the section (for a job or master listed as an item: its working directory)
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

        private string division;
        /// <summary>
        /// Division of the section (for a job or master listed as an item: its contract)
        /// </summary>
        public string Division
        {
            get { return this.division; }
            set
            {
                if (this.division != value)
                {
                    this.division = value;
                    this.RaisePropertyChanged("Division");
                }
            }
        }

        private string displayStatus;
        /// <summary>
        /// Status shown for a job listed as an item
        /// </summary>
        public string DisplayStatus
        {
            get { return this.displayStatus; }
            set
            {
                if (this.displayStatus != value)
                {
                    this.displayStatus = value;
                    this.RaisePropertyChanged("DisplayStatus");
                }
            }
        }

        private string specifier;
        /// <summary>
        /// Specifier of the section
        /// </summary>
        public string Specifier
        {
            get { return this.specifier; }
            set
            {
                if (this.specifier != value)
                {
                    this.specifier = value;
                    this.RaisePropertyChanged("Specifier");
                }
            }
        }

        private string lastEditor;
        /// <summary>
        /// Last editor of the section
        /// </summary>
        public string LastEditor
        {
            get { return this.lastEditor; }
            set
            {
                if (this.lastEditor != value)
                {
                    this.lastEditor = value;
                    this.RaisePropertyChanged("LastEditor");
                }
            }
        }

        private string comments;
        /// <summary>
        /// Comments from the section properties file
        /// </summary>
        public string Comments
        {
            get { return this.comments; }
            set
            {
                if (this.comments != value)
                {
                    this.comments = value;
                    this.RaisePropertyChanged("Comments");
                }
            }
        }

        /// <summary>
        /// Comments alone cannot show whether the properties file was read, since a null or empty
        /// value fits both cases. This flag records that the read happened.
        /// </summary>
        private bool commentsRead;
        /// <summary>
        /// True if the comments were read from the section properties file
        /// </summary>
        public bool CommentsRead
        {
            get { return this.commentsRead; }
            set
            {
                if (this.commentsRead != value)
                {
                    this.commentsRead = value;
                    this.RaisePropertyChanged("CommentsRead");
                }
            }
        }

        private string summary;
        /// <summary>
        /// Summary from the section properties file
        /// </summary>
        public string Summary
        {
            get { return this.summary; }
            set
            {
                if (this.summary != value)
                {
                    this.summary = value;
                    this.RaisePropertyChanged("Summary");
                }
            }
        }

        private string scope;
        /// <summary>
        /// Scope of the section
        /// </summary>
        public string Scope
        {
            get { return this.scope; }
            set
            {
                if (this.scope != value)
                {
                    this.scope = value;
                    this.RaisePropertyChanged("Scope");
                }
            }
        }

        private bool csiMasterFormat;
        /// <summary>
        /// True if the section number is in the current CSI MasterFormat
        /// </summary>
        public bool CsiMasterFormat
        {
            get { return this.csiMasterFormat; }
            set
            {
                if (this.csiMasterFormat != value)
                {
                    this.csiMasterFormat = value;
                    this.RaisePropertyChanged("CsiMasterFormat");
                }
            }
        }

        private string sectionColor;
        /// <summary>
        /// Colour of the section's icon
        /// </summary>
        public string SectionColor
        {
            get { return this.sectionColor; }
            set
            {
                if (this.sectionColor != value)
                {
                    this.sectionColor = value;
                    this.RaisePropertyChanged("SectionColor");
                }
            }
        }

        private string folderVisible;
        /// <summary>
        /// Visibility of the folder icon ("Visible" for a job or master listed as an item)
        /// </summary>
        public string FolderVisible
        {
            get { return this.folderVisible; }
            set
            {
                if (this.folderVisible != value)
                {
                    this.folderVisible = value;
                    this.RaisePropertyChanged("FolderVisible");
                }
            }
        }

        private string fileVisible;
        /// <summary>
        /// Visibility of the file icon
        /// </summary>
        public string FileVisible
        {
            get { return this.fileVisible; }
            set
            {
                if (this.fileVisible != value)
                {
                    this.fileVisible = value;
                    this.RaisePropertyChanged("FileVisible");
                }
            }
        }

        private int foundCount;
        /// <summary>
        /// Number of times the search term was found in the section
        /// </summary>
        public int FoundCount
        {
            get { return this.foundCount; }
            set
            {
                if (this.foundCount != value)
                {
                    this.foundCount = value;
                    this.RaisePropertyChanged("FoundCount");
                }
            }
        }

        private bool isFound;
        /// <summary>
        /// True if the search term was found in the section
        /// </summary>
        public bool IsFound
        {
            get { return this.isFound; }
            set
            {
                if (this.isFound != value)
                {
                    this.isFound = value;
                    this.RaisePropertyChanged("IsFound");
                }
            }
        }

        private string errorMsg;
        /// <summary>
        /// Error met while reading the section
        /// </summary>
        public string ErrorMsg
        {
            get { return this.errorMsg; }
            set
            {
                if (this.errorMsg != value)
                {
                    this.errorMsg = value;
                    this.RaisePropertyChanged("ErrorMsg");
                }
            }
        }

        /// <summary>
        /// Name of the section's properties file in the project's Properties folder
        /// </summary>
        public string PropertiesFilename
        {
            // A null Name gives null rather than "_Properties.xml". Example: Name "09 91 23" gives
            // "09 91 23_Properties.xml". ToUpper follows the current culture, so under some
            // cultures letters in the name can map to unexpected upper-case forms.
            get { return this.Name == null ? null : this.Name.ToUpper() + "_Properties.xml"; }
        }

        /// <summary>
        /// Name of the type of file, as the icon colour menu shows it ("FOLDER" for a job or master listed as an item)
        /// </summary>
        public string SectionTypeName
        {
            get
            {
                // Types not listed here, including any value added to SectionTypes later, fall
                // through to "Section". The three exported formats htm, txt and xls share the
                // single name "Exported".
                switch (this.Type)
                {
                    case SectionTypes.ROOT:
                        return "FOLDER";
                    case SectionTypes.OtherDoc:
                        return "Other";
                    case SectionTypes.PDFDoc:
                        return "PDF";
                    case SectionTypes.PrintDoc:
                        return "Print";
                    case SectionTypes.ReportsDoc:
                        return "Report";
                    case SectionTypes.ScopeOrTOCDoc:
                        return "Table of Contents";
                    case SectionTypes.WordDoc:
                        return "Word";
                    case SectionTypes.htm:
                    case SectionTypes.txt:
                    case SectionTypes.xls:
                        return "Exported";
                    default:
                        return "Section";
                }
            }
        }

        #endregion

        #region Collection Event Handling

        /// <summary>
        /// Raise the event to notify the change of a property in this object
        /// </summary>
        /// <param name="propertyName">Property that has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // after the null check still leaves a non-null delegate to call. All setters route
            // through this method, so an override sees every change.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
