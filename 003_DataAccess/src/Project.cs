/*
 * Models a job or master project for data binding: each settable property keeps its value in a
 * backing field and raises PropertyChanged through RaisePropertyChanged only when the value
 * actually differs. Folder locations are not stored but derived on every read from Path and Name:
 * WorkingDirectory cuts the type folder off Path, and the sections, print, PDF, Word, export,
 * other-files and properties paths format that root with "Jobs" or "Masters", chosen by whether
 * the instance is a Job. The PDF, Word and editor switch strings are computed lazily and cached in
 * their fields until a setter replaces them. ViewPrefs packs UOM and four display flags into one
 * VIEWPREFS bit set and unpacks it back through the individual setters, which in turn announce a
 * ViewPrefs change. Path and Name must be set before any derived path is read, or the results come
 * back empty or without a root.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{
    
    using System.Collections.Generic;
    using System.ComponentModel;
    
    using Lorvavex.Solveno.SIExplorer.Common;
    using System.IO;

    /// <summary>
    /// Base class for Jobs and Masters
    /// </summary>
    public class Project : INotifyPropertyChanged
    {

        #region Members

        /// <summary>
        /// Templates filled by string.Format where {0} is the working directory, {1} the type
        /// folder "Jobs" or "Masters" and {2} the project name; for example C:\Data, Jobs and ABC
        /// give C:\Data\Jobs\ABC\prntdata.
        /// </summary>
        private const string PrintDirectoryFmt = @"{0}\{1}\{2}\prntdata";
        /// <summary>
        /// Sections are placed differently by type: jobs keep them in a pulldata subfolder, masters
        /// directly in the project folder; here {0} is the root and {1} the name, because the type
        /// folder is written into the template.
        /// </summary>
        private const string JobSectionsDirectoryFmt = @"{0}\Jobs\{1}\pulldata";
        private const string MasterSectionsDirectoryFmt = @"{0}\Masters\{1}";
        private const string PDFDirectoryFmt = @"{0}\{1}\{2}\prntdata\pdf";
        private const string WordDirectoryFmt = @"{0}\{1}\{2}\prntdata\word";
        private const string ExportDirectoryFmt = @"{0}\{1}\{2}\Exports";
        private const string OtherFilesDirectoryFmt = @"{0}\{1}\{2}\OtherFiles";
        /// <summary>
        /// {0} here is SectionsPath, not the working directory, so properties sit beneath the
        /// sections folder.
        /// </summary>
        private const string PropertiesDirectoryFmt = @"{0}\Properties";

        #endregion

        public Project()
        {
            // The field starts false, so this goes through the setter and stores true; no handler
            // can be attached yet, so the notification reaches no one.
            this.IsLoaded = true;
        }

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        /// <summary>
        /// Compared by reference, so adding to or removing from the current list raises nothing;
        /// only assigning a different list instance notifies.
        /// </summary>
        private List<Section> sections;
        /// <summary>
        /// Get/Set section collection
        /// </summary>
        public List<Section> Sections
        {
            get { return this.sections; }
            set
            {
                if (this.sections != value)
                {
                    this.sections = value;
                    this.RaisePropertyChanged("Sections");
                }
            }
        }

        /// <summary>
        /// Starts true for every instance because the constructor sets it; only later assignments
        /// of false change it.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// True if it is loaded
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

        /// <summary>
        /// A plain stored string; unlike EditorNonSectionSwitches it is never built on read.
        /// </summary>
        private string editorSectionSwitches;
        /// <summary>
        /// Gets/Sets Editor View Switches
        /// </summary>
        public string EditorSectionSwitches
        {
            get { return this.editorSectionSwitches; }
            set
            {
                if (this.editorSectionSwitches != value)
                {
                    this.editorSectionSwitches = value;
                    this.RaisePropertyChanged("EditorSectionSwitches");
                }
            }
        }

        private string editorNonSectionSwitches;
        /// <summary>
        /// Gets/Sets Editor View Switches
        /// </summary>
        public string EditorNonSectionSwitches
        {
            get
            {
                // Null or empty means not yet computed. The built string is cached in the field
                // without raising PropertyChanged, so a later change to
                // ParagraphFormatAlphaNumeric is not reflected until the setter clears or replaces
                // the value.
                if (string.IsNullOrEmpty(this.editorNonSectionSwitches))
                {
                    try
                    {
                        // Asks the wrapper for the last print settings of this project, passing
                        // the name, ProjectDirectory and the Job or Master type, and appends the
                        // result to the empty field.
                        SgmlLibWrapper wrapper = new SgmlLibWrapper();
                        this.editorNonSectionSwitches += wrapper.GetLastPrintSettingsAsEditorViewSwitches(this.Name, this.ProjectDirectory, this is Job ? ProjectType.Job : ProjectType.Master);
                    }
                    catch (System.Exception ex)
                    {
                        // If the call throws, the += assignment never completes, the field stays
                        // empty and null is returned, so the next read tries again.
                        ErrorLog.LogException(ex);
                        return null;
                    }
                    // The paragraph format switch goes after the print settings: /aa when
                    // alphanumeric, /mu otherwise.
                    this.editorNonSectionSwitches += this.ParagraphFormatAlphaNumeric ? "/aa" : "/mu";
                }
                return this.editorNonSectionSwitches;
            }
            set
            {
                if (this.editorNonSectionSwitches != value)
                {
                    this.editorNonSectionSwitches = value;
                    this.RaisePropertyChanged("EditorNonSectionSwitches");
                }
            }
        }

        private bool isSelected;
        /// <summary>
        /// True if it is selected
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
        /// <summary>
        /// No space if job or master
        /// </summary>
        public string ProjectTypeNoSpace
        {
            // Decided by runtime type, so any instance that is not a Job, a plain Project
            // included, reports "Master".
            get { return this is Job ? "Job" : "Master"; }
        }

        /// <summary>
        /// With space if job. Master without
        /// </summary>
        public string ProjectTypeWSpace
        {
            // The trailing space lets callers put a name straight after it, for example "Job " +
            // "ABC" gives "Job ABC".
            get { return this is Job ? "Job " : "Master "; }
        }


        private string projectIconColor;
        /// <summary>
        /// Gets/Sets the Project Icon Color
        /// </summary>
        public string ProjectIconColor
        {
            get { return this.projectIconColor; }
            set
            {
                if (this.projectIconColor != value)
                {
                    this.projectIconColor = value;
                    this.RaisePropertyChanged("ProjectIconColor");
                }
            }
        }

        private bool isJob;
        /// <summary>
        /// True if it is a job
        /// </summary>
        public bool IsJob
        {
            // The stored flag is ORed with the runtime type, so a Job instance reads true even
            // after IsJob is set to false; the setter only changes the result for non-Job
            // instances. IsJob and IsMaster are kept separately and can both read true.
            get { return this.isJob || this is Job; }
            set
            {
                if (this.isJob != value)
                {
                    this.isJob = value;
                    this.RaisePropertyChanged("IsJob");
                }
            }
        }

        private bool isMaster;
        /// <summary>
        /// True if it is a master
        /// </summary>
        public bool IsMaster
        {
            // Same rule as IsJob: a Master instance always reads true, whatever the stored flag
            // says.
            get { return this.isMaster || this is Master; }
            set
            {
                if (this.isMaster != value)
                {
                    this.isMaster = value;
                    this.RaisePropertyChanged("IsMaster");
                }
            }
        }

        private bool hasFoundFilesFolder;
        /// <summary>
        /// True if project has just located the files folder
        /// </summary>
        public bool HasFoundFilesFolder
        {
            get { return hasFoundFilesFolder; }
            set
            {
                if (this.hasFoundFilesFolder != value)
                {
                    this.hasFoundFilesFolder = value;
                    this.RaisePropertyChanged("HasFoundFilesFolder");
                }
            }
        }

        private string name;
        /// <summary>
        /// Project name
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        private string title;
        /// <summary>
        /// Project title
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
        /// Project path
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

        /// <summary>
        /// Joins WorkingDirectory, the type folder and Name with backslashes: root C:\Data and a
        /// Job named ABC give C:\Data\Jobs\ABC. With an empty root the result starts with a
        /// backslash, as in \Jobs\ABC.
        /// </summary>
        public string ProjectDirectory
        {
            get
            {
                string directory = string.Empty;
                string shortProjectType = this is Job ? "Jobs" : "Masters";

                string shortProjectPath = @"\" + shortProjectType + @"\" + this.Name;
                directory = this.WorkingDirectory + shortProjectPath;
                return directory;
            }

        }
        /// <summary>
        /// Return the sections path
        /// </summary>
        public string SectionsPath
        {
            get
            {
                // The local path shadows the field of the same name; it holds the root first, then
                // the formatted result.
                string path = this.WorkingDirectory;
                if (!string.IsNullOrEmpty(path))
                {
                    // An empty root passes through unchanged, so callers get an empty string
                    // rather than a rootless fragment. Job ABC under C:\Data gives
                    // C:\Data\Jobs\ABC\pulldata; master XYZ gives C:\Data\Masters\XYZ.
                    path = this is Job ? string.Format(JobSectionsDirectoryFmt, path, this.Name) : string.Format(MasterSectionsDirectoryFmt, path, this.Name);
                }
                return path;

            }
        }

        /// <summary>
        /// Get the working directory
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                string directory = string.Empty;
                // does it have any knowledge about the path?
                if (!string.IsNullOrEmpty(this.Path) && !string.IsNullOrEmpty(this.Name))
                {
                    directory = Path;
                    // The search lowers Path first, so it ignores case, and looks for the first
                    // \jobs or \masters matching the runtime type; for C:\Data\Jobs\ABC the
                    // lowered text c:\data\jobs\abc has \jobs at index 7, which is then passed to
                    // Left.
                    int projectDirectoryIndex = Path.ToLower().IndexOf(this is Job ? @"\jobs" : @"\masters");
                    // what kind of directory are we looking at?
                    if (projectDirectoryIndex > -1)
                    {
                        // With no match, Path itself is kept as the root.
                        directory = Path.Left(projectDirectoryIndex);
                    }
                    // A single trailing backslash is dropped, because every template adds its own
                    // separator after {0}.
                    if (directory.Right(1) == @"\")
                    {
                        directory = directory.Left(directory.Length - 1);
                    }
                }
                return directory;
            }
        }

        /// <summary>
        /// Get the print directory
        /// </summary>
        public string ProcessedFilesPath
        {
            get
            {
                string shortJobType = this is Job ? "Jobs" : "Masters";
                // Unlike SectionsPath there is no empty-root check here, so with an empty root the
                // result is \Jobs\ABC\prntdata.
                return string.Format(PrintDirectoryFmt, this.WorkingDirectory, shortJobType, this.Name);
            }
        }

        /// <summary>
        /// Return the PDF path locator
        /// </summary>
        public string PdfLocatorPath
        {
            // Locator files sit in the sections folder; whether they exist decides if PdfFilesPath
            // and WordFilesPath fall back to their default folders.
            get { return this.SectionsPath + @"\SiPDFDir.hdr"; }
        }

        /// <summary>
        /// Return the WSP path locator
        /// </summary>
        public string WordLocatorPath
        {
            get { return this.SectionsPath + @"\SiWSPDir.hdr"; }
        }
        private string sPDFFilesPath;
        /// <summary>
        /// Gets/Sets the job PDF directory
        /// </summary>
        public string PdfFilesPath
        {
            get
            {
                // While the locator file exists the getter leaves the field empty, returns an
                // empty string and checks the file again on each read, so the real folder has to
                // come through the setter. Without the locator it caches the default folder, such
                // as C:\Data\Jobs\ABC\prntdata\pdf, and raises no PropertyChanged while doing so.
                if (string.IsNullOrEmpty(this.sPDFFilesPath))
                {
                    this.sPDFFilesPath = string.Empty;
                    if (!File.Exists(this.PdfLocatorPath))
                    {
                        string shortJobType = this is Job ? "Jobs" : "Masters";
                        this.sPDFFilesPath = string.Format(PDFDirectoryFmt, this.WorkingDirectory, shortJobType, this.Name);
                    }
                }
                return this.sPDFFilesPath;
            }
            set
            {
                if (this.sPDFFilesPath != value)
                {
                    this.sPDFFilesPath = value;
                    this.RaisePropertyChanged("PdfFilesPath");
                }
            }
        }

        /// <summary>
        /// Always the default folder, regardless of the locator or the cached value. It picks the
        /// type folder through IsJob rather than the runtime type, so a non-Job whose isJob flag is
        /// set maps to Jobs.
        /// </summary>
        internal string DefaultPDFFilesPath
        {
            get
            {
                string shortJobType = this.IsJob ? "Jobs" : "Masters";
                return string.Format(PDFDirectoryFmt, this.WorkingDirectory, shortJobType, this.Name);
            }
        }

        private string sWordFilesPath;
        /// <summary>
        /// Gets/Sets the job Word directory
        /// </summary>
        public string WordFilesPath
        {
            get
            {
                // Same lazy scheme as PdfFilesPath, with the SiWSPDir.hdr locator and the
                // prntdata\word default.
                if (string.IsNullOrEmpty(this.sWordFilesPath))
                {
                    this.sWordFilesPath = string.Empty;

                    // if wsp locator not found in project dir then set it to def path
                    if (!File.Exists(this.WordLocatorPath))
                    {
                        string shortJobType = this is Job ? "Jobs" : "Masters";
                        this.sWordFilesPath = string.Format(WordDirectoryFmt, this.WorkingDirectory, shortJobType, this.Name);
                    }
                }
                return this.sWordFilesPath;
            }
            set
            {
                if (this.sWordFilesPath != value)
                {
                    this.sWordFilesPath = value;
                    this.RaisePropertyChanged("WordFilesPath");
                }
            }
        }
        /// <summary>
        /// Counterpart of DefaultPDFFilesPath for the word folder, also keyed on IsJob rather than
        /// the runtime type.
        /// </summary>
        internal string DefaultWordFilesPath
        {
            get
            {
                string shortJobType = this.IsJob ? "Jobs" : "Masters";
                return string.Format(WordDirectoryFmt, this.WorkingDirectory, shortJobType, this.Name);
            }
        }

        /// <summary>
        /// Return the export path
        /// </summary>
        public string ExportsFilesPath
        {
            get
            {
                string shortProjectType = this is Job ? "Jobs" : "Masters";
                // A sibling of prntdata under the project folder: C:\Data\Jobs\ABC\Exports.
                return string.Format(ExportDirectoryFmt, this.WorkingDirectory, shortProjectType, this.Name);
            }
        }

        /// <summary>
        /// Return the other files path
        /// </summary>
        public string OtherFilesPath
        {
            get
            {
                string shortProjectType = this is Job ? "Jobs" : "Masters";
                return string.Format(OtherFilesDirectoryFmt, this.WorkingDirectory, shortProjectType, this.Name);
            }
        }

        /// <summary>
        /// Return this projects properties files path
        /// </summary>
        public string PropertiesFilesPath
        {
            // Built on SectionsPath, so for a job it lands inside pulldata
            // (C:\Data\Jobs\ABC\pulldata\Properties), and with an empty root it is just
            // \Properties.
            get { return string.Format(PropertiesDirectoryFmt, this.SectionsPath); }
        }

        private int submittalRegisterFormat;
        /// <summary>
        /// What numeric format?
        /// </summary>
        public int SubmittalRegisterFormat
        {
            get { return this.submittalRegisterFormat; }
            set
            {
                if (this.submittalRegisterFormat != value)
                {
                    this.submittalRegisterFormat = value;
                    this.RaisePropertyChanged("SubmittalRegisterFormat");
                }
            }
        }

        private System.Nullable<System.DateTime> createDate;
        /// <summary>
        /// Date the job was created
        /// </summary>
        public System.Nullable<System.DateTime> CreateDate
        {
            get { return this.createDate; }
            set
            {
                // Lifted nullable comparison: null and a date differ, while two nulls are equal,
                // so clearing a date that is already empty raises nothing.
                if (this.createDate != value)
                {
                    this.createDate = value;
                    this.RaisePropertyChanged("CreateDate");
                }
            }
        }
        
        private string mainSpecifier;
        /// <summary>
        /// Division designated as the main specifier division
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
        
        private bool subType;
        /// <summary>
        /// True if this is a subtype (child) master
        /// </summary>
        public bool SubType
        {
            get { return this.subType; }
            set
            {
                if (this.subType != value)
                {
                    this.subType = value;
                    this.RaisePropertyChanged("SubType");
                }
            }
        }

        private string[] divisionSpecifiers;
        /// <summary>
        /// Specifier for each division
        /// </summary>
        public string[] DivisionSpecifiers
        {
            get { return this.divisionSpecifiers; }
            set
            {
                // Reference comparison, so editing elements of the current array raises nothing;
                // only a new array notifies.
                if (this.divisionSpecifiers != value)
                {
                    this.divisionSpecifiers = value;
                    this.RaisePropertyChanged("DivisionSpecifiers");
                }
            }
        }
        
        private string uom;
        /// <summary>
        /// Unit of measurement
        /// </summary>
        public string UOM
        {
            get { return this.uom; }
            set
            {
                if (this.uom != value)
                {
                    this.uom = value;
                    // ViewPrefs is computed from this value, so it is announced too; PrintUOM,
                    // Revisions, CSIFormatCurrent and ParagraphFormatAlphaNumeric do the same.
                    this.RaisePropertyChanged("UOM");
                    this.RaisePropertyChanged("ViewPrefs");
                }
            }
        }
        
        private bool printUom;
        /// <summary>
        /// True if UOM should be printed
        /// </summary>
        public bool PrintUOM
        {
            get { return this.printUom; }
            set
            {
                if (this.printUom != value)
                {
                    this.printUom = value;
                    this.RaisePropertyChanged("PrintUOM");
                    this.RaisePropertyChanged("ViewPrefs");
                }
            }
        }
        
        private bool revisions;
        /// <summary>
        /// True if revisions should be used
        /// </summary>
        public bool Revisions
        {
            get { return revisions; }
            set
            {
                if (this.revisions != value)
                {
                    this.revisions = value;
                    this.RaisePropertyChanged("Revisions");
                    this.RaisePropertyChanged("ViewPrefs");
                }
            }
        }

        private bool csiFormatCurrent;
        /// <summary>
        ///  True if CSI Format of Current year should be used for paragraph numbers
        ///  otherwise 1995
        /// </summary>
        public bool CSIFormatCurrent
        {
            get { return this.csiFormatCurrent; }
            set
            {
                if (this.csiFormatCurrent != value)
                {
                    this.csiFormatCurrent = value;
                    this.RaisePropertyChanged("CSIFormatCurrent");
                    this.RaisePropertyChanged("ViewPrefs");
                }
            }
        }
        
        private bool paragraphFormatAlphanumeric;
        /// <summary>
        /// True if alphanumeric format should be used in sections
        /// </summary>
        public bool ParagraphFormatAlphaNumeric
        {
            get { return paragraphFormatAlphanumeric; }
            set
            {
                if (this.paragraphFormatAlphanumeric != value)
                {
                    this.paragraphFormatAlphanumeric = value;
                    this.RaisePropertyChanged("ParagraphFormatAlphaNumeric");
                    // The cached EditorNonSectionSwitches, which ends in /aa or /mu from this
                    // flag, is not reset here.
                    this.RaisePropertyChanged("ViewPrefs");

                }
            }
        }
        
        private bool sectionsManagedRemotely;
        /// <summary>
        /// True if sections are managed remotely
        /// </summary>
        public bool SectionsManagedRemotely
        {
            get { return this.sectionsManagedRemotely; }
            set
            {
                if (this.sectionsManagedRemotely != value)
                {
                    this.sectionsManagedRemotely = value;
                    this.RaisePropertyChanged("SectionsManagedRemotely");
                }
            }
        }
        
        private string remoteSectionLocation;
        /// <summary>
        /// Remote location of sections
        /// </summary>
        public string RemoteSectionLocation
        {
            get { return this.remoteSectionLocation; }
            set
            {
                if (this.remoteSectionLocation != value)
                {
                    this.remoteSectionLocation = value;
                    this.RaisePropertyChanged("RemoteSectionLocation");
                }
            }
        }
        
        /// <summary>
        /// Build/set view properties based on above settings
        /// </summary>
        public uint ViewPrefs
        {
            get
            {
                // Starts from zero and ORs in one flag per setting. UOM is matched exactly and
                // with case: "Both", null or any other text sets neither unit flag.
                VIEWPREFS parms = 0;
                if (this.UOM == "English")
                {
                    parms |= VIEWPREFS.VP_ENGLISH;
                }
                if (this.UOM == "Metric")
                {
                    parms |= VIEWPREFS.VP_METRIC;
                }
                if (this.PrintUOM)
                {
                    parms |= VIEWPREFS.VP_PRINT_UOM;
                }
                if (this.Revisions)
                {
                    parms |= VIEWPREFS.VP_REVISIONS;
                }
                if (this.ParagraphFormatAlphaNumeric)
                {
                    parms |= VIEWPREFS.VP_ALPHANUM;
                }
                if (this.CSIFormatCurrent)
                {
                    parms |= VIEWPREFS.VP_CSI_CURRENT;
                }
                return (uint)parms;
            }
            set
            {
                // Unpacks through the public setters, so each setting that changes raises its own
                // event plus ViewPrefs. English wins when both unit flags are set, and neither
                // flag gives "Both"; a value read from the getter with UOM "Both" therefore maps
                // back to "Both".
                VIEWPREFS prefs = (VIEWPREFS)value;
                if ((prefs & VIEWPREFS.VP_ENGLISH) == VIEWPREFS.VP_ENGLISH)
                {
                    this.UOM = "English";
                }
                else if ((prefs & VIEWPREFS.VP_METRIC) == VIEWPREFS.VP_METRIC)
                {
                    this.UOM = "Metric";
                }
                else
                {
                    this.UOM = "Both";
                }
                // Each remaining flag is tested on its own, so a cleared bit sets its property to
                // false rather than leaving it as it was.
                this.PrintUOM = (prefs & VIEWPREFS.VP_PRINT_UOM) == VIEWPREFS.VP_PRINT_UOM;
                this.Revisions = (prefs & VIEWPREFS.VP_REVISIONS) == VIEWPREFS.VP_REVISIONS;
                this.ParagraphFormatAlphaNumeric = (prefs & VIEWPREFS.VP_ALPHANUM) == VIEWPREFS.VP_ALPHANUM;
                this.CSIFormatCurrent = (prefs & VIEWPREFS.VP_CSI_CURRENT) == VIEWPREFS.VP_CSI_CURRENT;
            }
        }
        
        private string comments;
        /// <summary>
        /// Comments from project propertes file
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

        private string displayContract;
        public string DisplayContract
        {
            get { return displayContract; }
            set
            {
                if (displayContract != value)
                {
                    displayContract = value;
                    this.RaisePropertyChanged("DisplayContract");
                }
            }
        }
        private string displayLocation;
        public string DisplayLocation
        {
            get { return displayLocation; }
            set
            {
                if (displayLocation != value)
                {
                    displayLocation = value;
                    this.RaisePropertyChanged("DisplayLocation");
                }
            }
        }
        private string displayJobStatus;
        public string DisplayJobStatus
        {
            get { return displayJobStatus; }
            set
            {
                if (displayJobStatus != value)
                {
                    displayJobStatus = value;
                    this.RaisePropertyChanged("DisplayJobStatus");
                }
            }
        }

        public override string ToString()
        {
            // Returns the runtime type name, for example "Job", not the project name or title.
            return this.GetType().Name;
        }

        #endregion

        #region Collection Event Handling

        /// <summary>
        /// Raise the event to notify the change of a property in this object
        /// </summary>
        /// <param name="propertyName">Property that has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot cause a NullReferenceException; being virtual, it lets a derived class
            // intercept every notification.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
