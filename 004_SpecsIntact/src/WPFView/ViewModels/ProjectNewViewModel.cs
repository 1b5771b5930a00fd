/*
 * Drives a tabbed dialog that either creates a new job or master project or shows and edits the
 * stored properties of an existing one. The hosting window calls ParameterInfo after construction,
 * and that call reads which button opened the dialog and the project type, sets labels and
 * tooltips, decides which tabs stay in TabList, and for existing projects loads the stored job or
 * master into the general, specifiers, options, schedule, cover page and comments child view
 * models. On accept, the base dialog calls ValidateData through EvaluateInputData. ValidateData
 * has the general tab fill a fresh Job or Master, gathers the other tabs with
 * CollectFromViewModels and saves through the repositories, first moving the project folder if an
 * existing project's working directory changed. The help and print commands read the same child
 * view models, keyed by the selected tab name and the job-or-master string.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Caching;
using System.Windows;
using System.IO;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Job Properties ViewModel - This is the main class for Job properties
    /// This is also the main class used for master properties.
    /// </summary>
    public class ProjectNewViewModel : DialogViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Repositories for reads and writes: LoadExistingJob reads through the job repository, the
        /// master lookup in LoadExistingJob and all of LoadExistingMaster read through the master
        /// repository, and each SaveChanges overload writes through the one that matches its
        /// project type.
        /// </summary>
        private IJobRepository jobRepository;
        private IMasterRepository masterRepository;
        /// <summary>
        /// Used for every message box, for the window handle passed to help, and to show the print
        /// dialog; it is also exposed read-only through DialogService.
        /// </summary>
        private IDialogService dialogService;
        private IHelpRepository helpRepository;
        /// <summary>
        /// One child view model per tab. They are injected so they can be replaced, and the Load
        /// methods swap the specifiers one for a freshly built instance.
        /// </summary>
        private ProjectGeneralViewModel newJobGeneralViewModel;
        private ProjectSpecifiersViewModel newJobSpecifiersViewModel;
        private ProjectOptionsViewModel newJobOptionsViewModel;
        private ProjectCommentsViewModel newJobCommentsViewModel;
        private ProjectJobScheduleViewModel newJobScheduleViewModel;
        private ProjectJobCoverPageViewModel newJobCoverPageViewModel;
        /// <summary>
        /// Set only by ParameterInfo. ShowHelp reads BtnClicked from it, and the save paths write
        /// the saved name, path and project back into it, so ParameterInfo has to run before help
        /// or save is used.
        /// </summary>
        private WindowParameterPasser param;
        private Tab selectedTab;
        private int selectedTabIndex;
        private RelayCommand showHelpCommand;
        private RelayCommand showPrintCommand;
        private RelayCommand windowLoaded;
        /// <summary>
        /// Backing list for TabList. The ObservableCollection copies the list, but both hold the
        /// same Tab objects, so IsVisible changes made through TabList show in both while removals
        /// affect only TabList.
        /// </summary>
        private List<Tab> tabList;
        /// <summary>
        /// Compared with the exact string "Master" in ShowHelp and ShowPrint, while ValidateData
        /// upper-cases it and treats "JOB" or "JOBS" as a job.
        /// </summary>
        private string jobOrMaster;
        /// <summary>
        /// True only in the "Properties" branch of ParameterInfo. It selects the save-existing path
        /// over the create path and gates the missing cover page warning in WinLoaded.
        /// </summary>
        private bool isExisting;
        private Project selectedProject;
        /// <summary>
        /// Taken from the parameter passer. Its ConfirmFileOps flag decides whether a success
        /// message follows a working directory move.
        /// </summary>
        private ApplicationSettings appSettings;

        /// <summary>
        /// Job Properties ViewModel Empty Constructor
        /// </summary>
        public ProjectNewViewModel()
        : this(new JobRepository(), new MasterRepository(), new HelpRepository(), new ProjectGeneralViewModel(), new ProjectSpecifiersViewModel(), new ProjectOptionsViewModel(), new ProjectCommentsViewModel(), new ProjectJobScheduleViewModel(), new ProjectJobCoverPageViewModel(), ServiceLocator.Resolve<IDialogService>())
        { }

        /// <summary>
        /// Job Properties ViewModel Constructor
        /// </summary>
        public ProjectNewViewModel(IJobRepository jobRepository, IMasterRepository masterRepository, IHelpRepository helpRepository, ProjectGeneralViewModel newJobGeneralViewModel, ProjectSpecifiersViewModel newJobSpecifiersViewModel, ProjectOptionsViewModel newJobOptionsViewModel, ProjectCommentsViewModel newJobCommentsViewModel, ProjectJobScheduleViewModel newJobScheduleViewModel, ProjectJobCoverPageViewModel newJobCoverPageViewModel, IDialogService dialogService)
        {
            this.jobRepository = jobRepository;
            this.masterRepository = masterRepository;
            this.dialogService = dialogService;
            // Hooks validation and saving into the base dialog, so accepting the dialog runs
            // ValidateData, which both checks and persists the project.
            EvaluateInputData = ValidateData;
            this.helpRepository = helpRepository;
            this.newJobGeneralViewModel = newJobGeneralViewModel;
            this.newJobSpecifiersViewModel = newJobSpecifiersViewModel;
            this.newJobOptionsViewModel = newJobOptionsViewModel;
            this.newJobCommentsViewModel = newJobCommentsViewModel;
            this.newJobScheduleViewModel = newJobScheduleViewModel;
            this.newJobCoverPageViewModel = newJobCoverPageViewModel;
            // Default title only. The JobOrMaster setter, the create branches of ParameterInfo and
            // the Load methods replace it later.
            this.WinTitle = "New Project";
            // Gives the options tab a back-reference to this view model before any options are
            // loaded.
            this.newJobOptionsViewModel.ParentViewModel = this;
            // Runs last because selecting the first tab calls LoadSpecifiers on the general view
            // model, which must already be assigned.
            LoadTabs();
        }

        #region Tabs

        /// <summary>
        /// Get/Set the selected tab index
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return this.selectedTabIndex;
            }

            set
            {
                // The value is stored and announced before the side effect below, so bound views
                // see the new index first.
                this.selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
                // Force the load specifiers to be called on the navigation property
                // changed... eliminates the need for a trigger on the general window.
                if (this.SelectedTabIndex == 0)
                {
                    // Runs every time index 0 is assigned, even when it was already 0, which is
                    // how the General tab refreshes specifiers on each visit.
                    this.NewJobGeneralVM.LoadSpecifiers();
                }
            }
        }

        /// <summary>
        /// Each tab view model raises a change notification when replaced, so swapping one, as the
        /// Load methods do for specifiers, rebinds the matching tab.
        /// </summary>
        public ProjectGeneralViewModel NewJobGeneralVM
        {
            get
            {
                return this.newJobGeneralViewModel;
            }

            set
            {
                this.newJobGeneralViewModel = value;
                OnPropertyChanged("NewJobGeneralVM");
            }
        }

        /// <summary>
        /// LoadExistingJob and LoadExistingMaster replace this with a new instance built from the
        /// stored division specifiers.
        /// </summary>
        public ProjectSpecifiersViewModel NewJobSpecifiersVM
        {
            get
            {
                return this.newJobSpecifiersViewModel;
            }

            set
            {
                this.newJobSpecifiersViewModel = value;
                OnPropertyChanged("NewJobSpecifiersVM");
            }
        }

        public ProjectOptionsViewModel NewJobOptionsVM
        {
            get
            {
                return this.newJobOptionsViewModel;
            }

            set
            {
                this.newJobOptionsViewModel = value;
                OnPropertyChanged("NewJobOptionsVM");
            }
        }

        public ProjectCommentsViewModel NewJobCommentsVM
        {
            get
            {
                return this.newJobCommentsViewModel;
            }

            set
            {
                this.newJobCommentsViewModel = value;
                OnPropertyChanged("NewJobCommentsVM");
            }
        }

        public ProjectJobScheduleViewModel NewJobScheduleVM
        {
            get
            {
                return this.newJobScheduleViewModel;
            }

            set
            {
                this.newJobScheduleViewModel = value;
                OnPropertyChanged("NewJobScheduleVM");
            }
        }

        public ProjectJobCoverPageViewModel NewJobCoverPageVM
        {
            get
            {
                return this.newJobCoverPageViewModel;
            }

            set
            {
                this.newJobCoverPageViewModel = value;
                OnPropertyChanged("NewJobCoverPageVM");
            }
        }

        /// <summary>
        /// Maps the chosen tab to a fixed index by name, which also triggers the General tab's
        /// specifier load through SelectedTabIndex.
        /// </summary>
        public Tab SelectedTab
        {
            get
            {
                return this.selectedTab;
            }

            set
            {
                // Reselecting the same Tab instance does nothing, so no index change and no
                // specifier reload happen.
                if (this.selectedTab == value)
                {
                    return;
                }

                this.selectedTab = value;

                // This section is required because we want to do the action of loading specifiers when user
                // navigates the General tab.
                if (this.selectedTab.Name == "General")
                {
                    // The index comes from the tab's name, not its position in TabList. For
                    // example "Cover Page" gives 4 and "Comments" gives 5 even when earlier tabs
                    // have been removed, and any other name falls back to 0.
                    this.SelectedTabIndex = 0;
                }
                else if (this.selectedTab.Name == "Specifiers")
                {
                    this.SelectedTabIndex = 1;
                }
                else if (this.selectedTab.Name == "Options")
                {
                    this.SelectedTabIndex = 2;
                }
                else if (this.selectedTab.Name == "Schedule")
                {
                    this.SelectedTabIndex = 3;
                }
                else if (this.selectedTab.Name == "Cover Page")
                {
                    this.SelectedTabIndex = 4;
                }
                else if (this.selectedTab.Name == "Comments")
                {
                    this.SelectedTabIndex = 5;
                }
                else
                {
                    this.SelectedTabIndex = 0;
                }

                // Raised after the index update, so listeners of SelectedTab see an index that
                // already matches.
                OnPropertyChanged("SelectedTab");
            }
        }

        /// <summary>
        /// Replaced only in LoadTabs. Afterwards ParameterInfo and the Load methods change it in
        /// place by removing tabs or toggling IsVisible.
        /// </summary>
        public ObservableCollection<Tab> TabList { get; private set; }

        #endregion Tabs

        #region Properties

        /// <summary>
        /// Setting it also picks a window title, and that title is overwritten later in
        /// ParameterInfo and the Load methods.
        /// </summary>
        public string JobOrMaster
        {
            get
            {
                return this.jobOrMaster;
            }

            set
            {
                this.jobOrMaster = value;

                // Any value other than "Master", including "Properties" or null, produces the job
                // title.
                if (value == "Master")
                {
                    this.WinTitle = "Create New Master";
                }
                else
                {
                    this.WinTitle = "Create New Job";
                }
            }
        }

        /// <summary>
        /// Plain auto property, so changes to it after binding are not announced.
        /// </summary>
        public string WinTitle { get; set; }

        /// <summary>
        /// Announced so the view can switch between create and edit modes.
        /// </summary>
        public bool IsExisting
        {
            get
            {
                return this.isExisting;
            }

            set
            {
                this.isExisting = value;
                OnPropertyChanged("IsExisting");
            }
        }

        /// <summary>
        /// The project chosen in the main window. The save paths compare its Path with the edited
        /// project's path to detect a working directory change.
        /// </summary>
        public Project SelectedProject
        {
            get
            {
                return this.selectedProject;
            }

            set
            {
                this.selectedProject = value;
                OnPropertyChanged("SelectedProject");
            }
        }

        /// <summary>
        /// We need to check with Cover Page in the file
        /// system exists.  We also need to handle for new
        /// projects.  If they open a job from the files in
        /// \Spec_Dir, there's the potential for CoverPage exists
        /// but there's no cover page.
        /// </summary>
        public bool CoverPageMissing { get; set; }

        /// <summary>
        /// Read-only access to the dialog service that was injected or resolved in the constructor.
        /// </summary>
        public IDialogService DialogService
        {
            get
            {
                return this.dialogService;
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each command is created on first access and then cached in its field, so bindings reuse
        /// one instance.
        /// </summary>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                return this.showHelpCommand ?? (this.showHelpCommand = new RelayCommand(() =>
                {
                    this.ShowHelp();
                }));
            }
        }

        /// <summary>
        /// Opens the print preview built from the current, unsaved tab values.
        /// </summary>
        public RelayCommand ShowPrintCommand
        {
            get
            {
                return this.showPrintCommand ?? (this.showPrintCommand = new RelayCommand(() =>
                {
                    this.ShowPrint();
                }));
            }
        }

        /// <summary>
        /// This is to fire a routine on loaded which has to wait for the
        /// Window Handle to not be null
        /// </summary>
        public RelayCommand WindowLoaded
        {
            get
            {
                // Bound to the window's loaded event so WinLoaded runs once the window exists.
                return this.windowLoaded ?? (this.windowLoaded = new RelayCommand(() =>
                {
                    this.WinLoaded();
                }));
            }
        }

        #endregion Commands

        /// <summary>
        /// Chooses a help topic from three inputs: whether the dialog was opened through
        /// "Properties", the selected tab's name, and whether the project is a master.
        /// </summary>
        public void ShowHelp()
        {
            // Every branch below assigns a topic, so this default is never the value passed to
            // help.
            ContextHelpID topic = ContextHelpID.NULL;
            // Requires ParameterInfo to have run, since param is dereferenced here.
            if (this.param.BtnClicked == "Properties")
            {
                if (this.SelectedTab.Name == "General")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.DPROP_MASTER : ContextHelpID.DPROP_MASTER;
                }
                else if (this.SelectedTab.Name == "Specifiers")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.DPROP_DIV_SPEC : ContextHelpID.DPROP_DIV_SPEC;
                }
                else if (this.SelectedTab.Name == "Options")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.DPROP_MASTER_OPTIONS : ContextHelpID.DPROP_SPEC_OPTIONS;
                }
                else if (this.SelectedTab.Name == "Schedule")
                {
                    // Schedule and Cover Page topics do not depend on the project type.
                    topic = ContextHelpID.DPROP_JOB_SCHEDULE;
                }
                else if (this.SelectedTab.Name == "Cover Page")
                {
                    topic = ContextHelpID.DPROP_COVER_PAGE;
                }
                else if (this.SelectedTab.Name == "Comments")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.NEWMASTER_COMMENT : ContextHelpID.JOBPROPERTIES_COMMENT;
                }
                else
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.DPROP_MASTER : ContextHelpID.DPROP_UNIFIED_MASTER;
                }
            }
            else
            {
                // Create mode has no Cover Page case because both create branches of ParameterInfo
                // remove that tab, so anything unmatched uses the new-dialog topics.
                if (this.SelectedTab.Name == "General")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.MASTER_NEW_DIALOG : ContextHelpID.JOB_NEW_DIALOG;
                }
                else if (this.SelectedTab.Name == "Specifiers")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.MASTER_DIV_SPEC : ContextHelpID.JOB_SPEC;
                }
                else if (this.SelectedTab.Name == "Options")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.DPROP_MASTER_OPTIONS : ContextHelpID.MASTER_NEW_UNIFIEDFORMAT;
                }
                else if (this.SelectedTab.Name == "Schedule")
                {
                    topic = ContextHelpID.JOB_NEW_SCHEDULE;
                }
                else if (this.SelectedTab.Name == "Comments")
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.NEWMASTER_COMMENT : ContextHelpID.JOBPROPERTIES_COMMENT;
                }
                else
                {
                    topic = this.jobOrMaster == "Master" ? ContextHelpID.MASTER_NEW_DIALOG : ContextHelpID.JOB_NEW_DIALOG;
                }
            }

            // The window handle from the dialog service is passed to help as the owner, and any
            // failure is shown as an error box instead of propagating.
            try
            {
                this.helpRepository.ShowHelp(this.dialogService.GetWindowHandle(this), topic);
            }
            catch (Exception ex)
            {
                this.dialogService.ShowMessageBox(this, ex.Message, "Error Opening Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a printable snapshot of all tabs from the child view models' current values, so
        /// unsaved edits are included.
        /// </summary>
        public void ShowPrint()
        {
            try
            {
                // Holds either a MasterProperties or a JobProperties. The shared Add and Group
                // calls below work on whichever was built.
                ProjectProperties dirProps;
                string name = this.newJobGeneralViewModel.JobName;
                string createDate = this.newJobGeneralViewModel.CreateDate.ToString();
                string jobTitle = this.newJobGeneralViewModel.JobTitle;
                string source = this.newJobGeneralViewModel.JobSource;
                // Read before the type check, so both masters and jobs need a selected working
                // directory; an exception here is reported by the catch block.
                string path = this.newJobGeneralViewModel.SelectedWorkingDirectory.Path;
                string useUFGS = this.newJobGeneralViewModel.IsUFGS.ToString();

                // A master snapshot includes the version. A job snapshot includes the contract,
                // the location, the name of the primary master and the schedule values instead.
                if (this.jobOrMaster == "Master")
                {
                    string version = this.newJobGeneralViewModel.Version;
                    dirProps = new MasterProperties(name, createDate, jobTitle, source, version, path, useUFGS);
                }
                else
                {
                    string contract = this.newJobGeneralViewModel.JobContract;
                    string location = this.newJobGeneralViewModel.JobLocation;
                    string MasterStr = this.newJobGeneralViewModel.SelectedMaster.Name;
                    dirProps = new JobProperties(name, createDate, jobTitle, contract, location, source, path, MasterStr, useUFGS);

                    // now add the Job specific properties:
                    dirProps.AddScheduleProperties(
                                        this.NewJobScheduleVM.SelectedReviewStatus.Value,
                                        this.NewJobScheduleVM.NextDueDate.ToString(),
                                        this.NewJobScheduleVM.JobCycleArray);
                }

                // Specifiers are added for both project types.
                string[] Specifiers = this.newJobSpecifiersViewModel.SelectedSpecifiers;
                dirProps.AddSpecifiersProperties(Specifiers);
                foreach (var spec in Specifiers)
                {
                    System.Console.WriteLine(spec);
                }

                // Options are passed as strings, except the current and alphanumeric flags, which
                // are passed as booleans.
                string UOM = this.newJobOptionsViewModel.UOM.ToString();
                string revisions = this.newJobOptionsViewModel.Revisions.ToString();
                string sectionsRemote = this.newJobOptionsViewModel.SectionsManagedRemotely.ToString();
                string remoteSecLoc = this.newJobOptionsViewModel.RemoteSectionLocation;
                dirProps.AddOptionsProperties(UOM, revisions, this.newJobOptionsViewModel.IsCurrent, this.newJobOptionsViewModel.IsAlphanumeric, sectionsRemote, remoteSecLoc);
                dirProps.AddCommentsProperties(this.newJobCommentsViewModel.Comments);
                // Runs after every Add call so that the grouped properties read below include
                // every tab.
                dirProps.GroupAllProperties();

                // Only a master snapshot turns on the master-specific checkbox in the print view.
                bool viewMasterCheckbox;
                if (this.jobOrMaster == "Master")
                {
                    viewMasterCheckbox = true;
                }
                else
                {
                    viewMasterCheckbox = false;
                }

                // Receives the five grouped property sets, with the schedule group included for
                // both types.
                PrintPropertiesViewModel pptView = new PrintPropertiesViewModel(dirProps.GeneralProperties, dirProps.SpecifiersProperties, dirProps.OptionsProperties, dirProps.CommentsProperties, dirProps.ScheduleProperties, viewMasterCheckbox);

                // The dialog box does not return the results of the form on OK, so
                // there's no need to check the DialogResult
                this.dialogService.ShowDialog(this, pptView);
            }
            catch (Exception ex)
            {
                this.dialogService.ShowMessageBox(this, ex.Message, "Error Opening Print Dialog", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Load the Tab List
        /// </summary>
        public void LoadTabs()
        {
            // Six tabs in fixed order. Schedule and Cover Page start hidden, and ParameterInfo and
            // the Load methods either show them or remove them depending on the mode.
            this.tabList = new List<Tab>
                    {
                        new Tab { Name = "General" },
                        new Tab { Name = "Specifiers" },
                        new Tab { Name = "Options" },
                        new Tab { Name = "Schedule", IsVisible = false },
                        new Tab { Name = "Cover Page", IsVisible = false },
                        new Tab { Name = "Comments" }
                    };

            // Replacing TabList here means any earlier removals are lost if LoadTabs is called
            // again.
            this.TabList = new ObservableCollection<Tab>(this.tabList);
            // Goes through the SelectedTab setter, so index 0 is set and the General tab loads its
            // specifiers.
            this.SelectedTab = this.TabList[0];
        }

        /// <summary>
        /// Copies specifiers, options and comments into the master that the general tab has already
        /// filled, and returns that same instance.
        /// </summary>
        public Master CollectFromViewModels(Master myMaster)
        {
            // Called before SelectedSpecifiers is read so the value copied reflects the specifiers
            // tab's own save step.
            this.NewJobSpecifiersVM.SaveSpecifiers();
            myMaster.DivisionSpecifiers = this.NewJobSpecifiersVM.SelectedSpecifiers;
            myMaster.PrintUOM = this.NewJobOptionsVM.PrintUOM;
            myMaster.ParagraphFormatAlphaNumeric = this.NewJobOptionsVM.IsAlphanumeric;
            myMaster.CSIFormatCurrent = this.NewJobOptionsVM.IsCurrent;
            myMaster.UOM = this.NewJobOptionsVM.UOM.ToString();
            myMaster.Revisions = this.NewJobOptionsVM.Revisions;
            myMaster.SectionsManagedRemotely = this.NewJobOptionsVM.SectionsManagedRemotely;
            myMaster.RemoteSectionLocation = this.NewJobOptionsVM.RemoteSectionLocation;
            // A null comment is stored as an empty string.
            myMaster.Comments = this.NewJobCommentsVM.Comments != null ? this.NewJobCommentsVM.Comments : string.Empty;

            return myMaster;
        }

        /// <summary>
        /// Does the same copying as the master overload, then adds the schedule and cover page
        /// values, which only jobs carry.
        /// </summary>
        public Job CollectFromViewModels(Job myJob)
        {
            this.NewJobSpecifiersVM.SaveSpecifiers();
            myJob.DivisionSpecifiers = this.NewJobSpecifiersVM.SelectedSpecifiers;
            myJob.PrintUOM = this.NewJobOptionsVM.PrintUOM;
            myJob.ParagraphFormatAlphaNumeric = this.NewJobOptionsVM.IsAlphanumeric;
            myJob.CSIFormatCurrent = this.NewJobOptionsVM.IsCurrent;
            myJob.UOM = this.NewJobOptionsVM.UOM.ToString();
            myJob.Revisions = this.NewJobOptionsVM.Revisions;
            myJob.SectionsManagedRemotely = this.NewJobOptionsVM.SectionsManagedRemotely;
            myJob.RemoteSectionLocation = this.NewJobOptionsVM.RemoteSectionLocation;
            myJob.Comments = this.NewJobCommentsVM.Comments != null ? this.NewJobCommentsVM.Comments : string.Empty;

            myJob.NextDueDate = this.NewJobScheduleVM.NextDueDate;
            myJob.AmendmentLevel = this.NewJobScheduleVM.AmendmentLevel;
            // Stores the review status Key, whereas ShowPrint prints the Value of the same
            // selection.
            myJob.ReviewStatusIndex = this.NewJobScheduleVM.SelectedReviewStatus.Key;
            myJob.JobCycleArray = this.NewJobScheduleVM.JobCycleArray;

            // A null cover page path is stored as an empty string, next to the flag saying whether
            // a cover page exists.
            myJob.CoverPagePath = this.NewJobCoverPageVM.CoverPagePath == null ? string.Empty : this.NewJobCoverPageVM.CoverPagePath;
            myJob.HasCoverPage = this.NewJobCoverPageVM.HasCoverPage;

            return myJob;
        }

        /// <summary>
        /// Receives parameter from the main App.xaml.cs because main passes it after construction.
        /// This is done because the Job Settings window can, to the best of my knowledge, only
        /// be launched from the main window.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            // BtnClicked becomes JobOrMaster first. In the "Properties" case this gives
            // "Properties", which the branch below overwrites with "Job" or "Master".
            this.JobOrMaster = p.BtnClicked;
            this.param = p;
            this.SelectedProject = p.SelectedProject;
            this.appSettings = p.ApplicationSettings;

            // If we have data in Title for Master and we are editing titles from master title
            // then we want to enforce file operations in the backend by looking for master titles
            this.NewJobGeneralVM.ValidateTitle = this.JobOrMaster == "Job" || (this.SelectedProject != null && this.SelectedProject.ProjectTypeNoSpace == "Job");

            // The title check before this switch is enabled for new jobs or when the selected
            // project's type is "Job", and LoadExistingMaster sets it again. Only "Properties",
            // "Master" and "Job" are handled; any other button leaves the tabs as LoadTabs built
            // them.
            switch (p.BtnClicked)
            {
                case "Properties":

                    // Set before the loaders run so the save path later treats this as an update.
                    this.IsExisting = true;
                    
                    // This is an existing Job so look in the data for job
                    if (p.JoborMaster.ToUpper() == "JOBS" || p.JoborMaster.ToUpper() == "JOB")
                    {
                        // We need to force the jobOrMaster here because it comes in with the SelectedItem.ToString() from main
                        this.JobOrMaster = "Job";
                        // The project type is compared after upper-casing, so "Job" and "Jobs" in
                        // any case both load a job.
                        this.LoadExistingJob(p);
                    }

                    // This is an existing Master so we look in our pretty thin master properties file
                    if (p.JoborMaster.ToUpper() == "MASTERS" || p.JoborMaster.ToUpper() == "MASTER")
                    {
                        // Same handling for masters. If the type matches neither pair, nothing is
                        // loaded and the fields keep their defaults.
                        this.JobOrMaster = "Master";
                        this.LoadExistingMaster(p);
                    }

                    break;

                case "Master":
                    // This title, with its trailing space, replaces the one the JobOrMaster setter
                    // chose.
                    this.WinTitle = "Create New Master ";
                    this.IsExisting = false;
                    this.NewJobGeneralVM.IsHidden = true;
                    this.NewJobGeneralVM.LblTextName = "Master name:";
                    this.NewJobGeneralVM.ProjectNameToolTip = "Please enter the name (mandatory) for this Master.  The name may contain up to 16 letters and numbers with no special characters or spaces.";
                    this.NewJobGeneralVM.MasterTitleToolTip = "Please enter a title (mandatory) for this Master.";
                    this.NewJobGeneralVM.LblSourceVersion = "Version";
                    this.NewJobGeneralVM.VersionVisible = true;
                    this.NewJobGeneralVM.IsSRFHidden = true;
                    this.NewJobOptionsVM.IsExisting = false;
                    this.NewJobOptionsVM.LblTextTitle = "Master Options";
                    // Runs after IsExisting and the title are set, so options load in create mode.
                    this.NewJobOptionsVM.LoadOptions();
                    // A new master keeps four tabs: General, Specifiers, Options and Comments.
                    this.RemoveInVisibleTabs();

                    break;

                case "Job":
                    this.WinTitle = "Create New Job ";
                    this.IsExisting = false;
                    this.NewJobGeneralVM.IsHidden = false;
                    this.NewJobGeneralVM.LblSourceVersion = "Source";
                    this.NewJobGeneralVM.VersionVisible = false;
                    this.NewJobGeneralVM.LblTextName = "Job name:";
                    this.NewJobGeneralVM.ProjectNameToolTip = "Please enter a name (mandatory) for this Job.  The name may contain up to 16 letters and numbers with no special characters or spaces.";
                    this.NewJobGeneralVM.IsSRFHidden = true;
                    this.NewJobOptionsVM.IsExisting = false;
                    this.NewJobOptionsVM.LblTextTitle = "Job Options";
                    this.NewJobOptionsVM.LoadOptions();
                    // A new job shows Schedule and drops Cover Page, keeping five tabs.
                    this.TabList.First(y => y.Name == "Schedule").IsVisible = true;
                    this.TabList.Remove(this.TabList.First(y => y.Name == "Cover Page"));

                    break;
            }

            // This forces a revalidate from the UI layer
            this.NewJobOptionsVM.OriginalRemoteSectionLocation = this.NewJobOptionsVM.RemoteSectionLocation;
            // The original remote location is first copied from the current one, and the loaded
            // flag is set last, after every branch has filled the options tab.
            this.NewJobOptionsVM.IsLoaded = true;
        }

        /// <summary>
        /// Sets the job labels first, then fills every tab from the stored job when a job name was
        /// supplied.
        /// </summary>
        protected void LoadExistingJob(WindowParameterPasser p)
        {
            this.WinTitle = "Properties for Job " + p.JoborMasterName;
            this.NewJobGeneralVM.LblTextName = "Job name:";
            this.NewJobGeneralVM.LblSourceVersion = "Source";
            this.NewJobGeneralVM.VersionVisible = false;
            this.NewJobGeneralVM.IsHidden = false;
            this.NewJobGeneralVM.IsSRFHidden = false;
            this.NewJobOptionsVM.LblTextTitle = "Job Options";
            this.NewJobOptionsVM.IsExisting = true;

            // With no name, nothing is fetched and only the labels above are applied.
            if (p.JoborMasterName != null)
            {
                // Looks the job up by both its name and its path.
                Job selectedJobHold = this.jobRepository.GetByNameandPath(p.JoborMasterName, p.JoborMasterPath, true);

                // Null text fields from storage become empty strings so the bound fields never
                // hold null.
                this.NewJobGeneralVM.JobName = selectedJobHold.Name == null ? string.Empty : selectedJobHold.Name;
                this.NewJobGeneralVM.JobTitle = selectedJobHold.Title == null ? string.Empty : selectedJobHold.Title;
                this.NewJobGeneralVM.CreateDate = selectedJobHold.CreateDate == null ? DateTime.Now : selectedJobHold.CreateDate;
                this.NewJobGeneralVM.JobContract = selectedJobHold.Contract == null ? string.Empty : selectedJobHold.Contract;
                this.NewJobGeneralVM.JobLocation = selectedJobHold.Location == null ? string.Empty : selectedJobHold.Location;
                this.NewJobGeneralVM.SelectedSpecifierText = selectedJobHold.MainSpecifier == null ? string.Empty : selectedJobHold.MainSpecifier;
                this.NewJobGeneralVM.JobSource = selectedJobHold.Source == null ? string.Empty : selectedJobHold.Source;
                this.NewJobGeneralVM.JobPath = selectedJobHold;   

                // Picks the first working directory whose path is a case-insensitive prefix of the
                // job path. For example, job path "C:\WD\JOB1" matches the entry "C:\WD"; if no
                // entry matches, the selection becomes null.
                this.NewJobGeneralVM.SelectedWorkingDirectory = this.NewJobGeneralVM.WorkingDirectoryList
                                                                    .Where(y => selectedJobHold.Path.ToLower().StartsWith(y.Path.ToLower()))
                                                                    .FirstOrDefault();

                this.NewJobGeneralVM.SubType = selectedJobHold.SubType;

                // If it was selected by an existing Job that was opened from Menu->Properties
                // we want to disable some controls in the existing window.
                this.NewJobGeneralVM.IsExisting = p.BtnClicked == "Properties" ? true : false;
                this.NewJobGeneralVM.ProjectNameToolTip = this.NewJobGeneralVM.IsExisting ? "Job Name.  This is READ ONLY." : "Please enter a name (mandatory) for this new Job.  The name may contain up to 16 letters and numbers with no special characters or spaces.";

                // At most one flag is true. A stored format that matches none of the four values
                // leaves all four false.
                this.NewJobGeneralVM.IsArmy = selectedJobHold.SubmittalRegisterFormat == (int)SubmittalRegister.Army;
                this.NewJobGeneralVM.IsNavy = selectedJobHold.SubmittalRegisterFormat == (int)SubmittalRegister.Navy;
                this.NewJobGeneralVM.IsLORVAVEX = selectedJobHold.SubmittalRegisterFormat == (int)SubmittalRegister.LORVAVEX;
                this.NewJobGeneralVM.IsUFGS = selectedJobHold.SubmittalRegisterFormat == (int)SubmittalRegister.UFGS;

                // Scans the whole master list. The index is the position in the GetAll result, and
                // if several masters share the job's primary master name, the last match wins.
                List<Master> mList = this.masterRepository.GetAll();
                int iHold = 0;
                foreach (Master mast in mList)
                {
                    if (mast.Name == selectedJobHold.PrimaryMaster)
                    {
                        this.NewJobGeneralVM.SelectedMaster = mast;
                        this.NewJobGeneralVM.SelectedMasterIndex = iHold;
                    }

                    iHold++;
                }

                // We need to check with Cover Page file
                // system exists.  We also need to handle for new
                // projects.  If they open a job from the files in
                // \Spec_Dir, there's the potential for CoverPage exists
                // but there's no cover page.
                this.TabList.First(y => y.Name == "Cover Page").IsVisible = true;
                // The Cover Page tab was just made visible. The back-reference is set before the
                // stored flag, the path and the job folder are passed in.
                this.NewJobCoverPageVM.Parent = this;
                this.NewJobCoverPageVM.HasCoverPage = selectedJobHold.HasCoverPage;
                this.NewJobCoverPageVM.CoverPagePath = selectedJobHold.CoverPagePath;
                this.NewJobCoverPageVM.JobPath = p.JoborMasterPath;

                // Turn on the Schedule Tab for a Job
                this.TabList.First(y => y.Name == "Schedule").IsVisible = true;
                // The Schedule tab was just made visible, and it is filled from the stored cycle
                // array, due date, review status index and amendment level.
                this.NewJobScheduleVM.JobCycleArray = selectedJobHold.JobCycleArray;
                this.NewJobScheduleVM.NextDueDate = selectedJobHold.NextDueDate;
                this.NewJobScheduleVM.LoadReviewStatus(selectedJobHold.ReviewStatusIndex, selectedJobHold.AmendmentLevel);

                // Replaces the injected specifiers view model with one built from the stored
                // division specifiers, the general view model and the stored format flag. The
                // setter announces the swap.
                this.NewJobSpecifiersVM = new ProjectSpecifiersViewModel(selectedJobHold.DivisionSpecifiers, this.NewJobGeneralVM, selectedJobHold.CSIFormatCurrent);

                // Options Tab
                this.NewJobOptionsVM.LblTextTitle = "Job Options";
                // The stored UOM string is handed to GetUOM rather than assigned directly.
                this.NewJobOptionsVM.GetUOM(selectedJobHold.UOM);
                this.NewJobOptionsVM.PrintUOM = selectedJobHold.PrintUOM;
                this.NewJobOptionsVM.Revisions = selectedJobHold.Revisions;
                this.NewJobOptionsVM.IsCurrent = selectedJobHold.CSIFormatCurrent;
                this.NewJobOptionsVM.IsAlphanumeric = selectedJobHold.ParagraphFormatAlphaNumeric;
                this.NewJobOptionsVM.IsExisting = true;
                this.NewJobOptionsVM.SectionsManagedRemotely = selectedJobHold.SectionsManagedRemotely;
                this.NewJobOptionsVM.RemoteSectionLocation = selectedJobHold.RemoteSectionLocation;

                // Comments Tab
                this.NewJobCommentsVM.Comments = selectedJobHold.Comments;
            }
        }

        /// <summary>
        /// Loads an existing master. Title validation starts off and is turned on at the end only
        /// when the stored title is non-empty.
        /// </summary>
        protected void LoadExistingMaster(WindowParameterPasser p)
        {
            this.NewJobGeneralVM.ValidateTitle = false;

            this.WinTitle = "Properties for Master " + p.JoborMasterName;

            // This fetch feeds the general, options and comments values below. The name block
            // fetches the master again for the name, date, path and submittal fields.
            Master selectedMasterHold = this.masterRepository.GetMaster(p.JoborMasterName);

            // We don't need the schedule and cover page tabs for a master
            this.RemoveInVisibleTabs();

            // We only need name, title, source, creator,
            // createdate, path, version, date loaded
            this.NewJobGeneralVM.IsHidden = true;
            // An existing master shows the SRF controls, unlike a new master, where they stay
            // hidden.
            this.NewJobGeneralVM.IsSRFHidden = false;
            this.NewJobGeneralVM.LblTextName = "Master name:";
            this.NewJobGeneralVM.LblSourceVersion = "Version";
            this.NewJobGeneralVM.VersionVisible = true;
            // Null title and source become empty strings, which keeps the Length check at the end
            // from failing on null.
            this.NewJobGeneralVM.MasterTitle = selectedMasterHold.Title ?? string.Empty;
            this.NewJobGeneralVM.JobSource = selectedMasterHold.Source ?? string.Empty;
            this.NewJobGeneralVM.Version = selectedMasterHold.Version;
            this.NewJobGeneralVM.SelectedSpecifierText = selectedMasterHold.MainSpecifier;

            // If it was selected by an existing Master that was opened from Menu->Properties
            // we want to disable some controls in the existing window.
            this.NewJobGeneralVM.IsExisting = p.BtnClicked == "Properties" ? true : false;
            // Same read-only tooltip rule as for jobs.
            this.NewJobGeneralVM.ProjectNameToolTip = this.NewJobGeneralVM.IsExisting ? "Master name.  This is READ ONLY." : "Please enter a name (mandatory) for this Master.  The name may contain up to 16 letters and numbers with no special characters or spaces.";

            if (p.JoborMasterName != null)
            {
                // The new Master is replaced right away by the repository result.
                Master selectedJobOrMasterHold = new Master();
                selectedJobOrMasterHold = this.masterRepository.GetMaster(p.JoborMasterName);
                this.NewJobGeneralVM.JobName = selectedJobOrMasterHold.Name;
                this.NewJobGeneralVM.CreateDate = selectedJobOrMasterHold.CreateDate;
                // Same prefix match as for jobs. The first listed working directory that begins
                // the master's path is chosen, or null if none does.
                this.NewJobGeneralVM.SelectedWorkingDirectory = this.NewJobGeneralVM.WorkingDirectoryList
                                .Where(y => selectedJobOrMasterHold.Path.ToLower().StartsWith(y.Path.ToLower()))
                                .FirstOrDefault();

                // The format flag comes from the first fetch and the division specifiers from the
                // second.
                this.NewJobSpecifiersVM = new ProjectSpecifiersViewModel(selectedJobOrMasterHold.DivisionSpecifiers, this.NewJobGeneralVM, selectedMasterHold.CSIFormatCurrent);

                // Exactly one or none of these flags is set, matching the stored submittal
                // register format.
                this.NewJobGeneralVM.IsArmy = selectedJobOrMasterHold.SubmittalRegisterFormat == (int)SubmittalRegister.Army;
                this.NewJobGeneralVM.IsNavy = selectedJobOrMasterHold.SubmittalRegisterFormat == (int)SubmittalRegister.Navy;
                this.NewJobGeneralVM.IsLORVAVEX = selectedJobOrMasterHold.SubmittalRegisterFormat == (int)SubmittalRegister.LORVAVEX;
                this.NewJobGeneralVM.IsUFGS = selectedJobOrMasterHold.SubmittalRegisterFormat == (int)SubmittalRegister.UFGS;
                this.NewJobGeneralVM.SubType = selectedJobOrMasterHold.SubType;
            }

            // The options tab is filled from the first fetch in the same order as for jobs.
            this.NewJobOptionsVM.LblTextTitle = "Master Options";
            this.NewJobOptionsVM.IsExisting = true;
            this.NewJobOptionsVM.GetUOM(selectedMasterHold.UOM);
            this.NewJobOptionsVM.PrintUOM = selectedMasterHold.PrintUOM;
            this.NewJobOptionsVM.Revisions = selectedMasterHold.Revisions;
            this.NewJobOptionsVM.IsCurrent = selectedMasterHold.CSIFormatCurrent;
            this.NewJobOptionsVM.IsAlphanumeric = selectedMasterHold.ParagraphFormatAlphaNumeric;
            this.NewJobOptionsVM.SectionsManagedRemotely = selectedMasterHold.SectionsManagedRemotely;
            this.NewJobOptionsVM.RemoteSectionLocation = selectedMasterHold.RemoteSectionLocation;

            // Comments
            this.NewJobCommentsVM.Comments = selectedMasterHold.Comments;

            // For example, a stored title "Base" turns validation on and the tooltip says
            // mandatory, while an empty title keeps it off and gives the plain tooltip.
            if (this.NewJobGeneralVM.MasterTitle.Length > 0)
            {
                this.NewJobGeneralVM.ValidateTitle = true;
            } 

            this.NewJobGeneralVM.MasterTitleToolTip = this.NewJobGeneralVM.ValidateTitle ? "Please enter a title for this Master.  This is a MANDATORY FIELD" : "Please enter a title for this Master."; 
        }

        /// <summary>
        /// Runs the DataAnnotations attributes of the named property on this instance.
        /// Validator.ValidateProperty throws a ValidationException when the value fails them.
        /// </summary>
        protected override void ValidateProperty(string propertyName, object value)
        {
            var context = new ValidationContext(this, null, null);
            context.MemberName = propertyName;
            Validator.ValidateProperty(value, context);
        }

        /// <summary>
        /// This needs to be revamped for all the tabs.
        /// Ideally, we should have all the save code
        /// in the SIRepository layer, this is on the
        /// logic to do the saving.
        /// </summary>
        private bool SaveChanges(Job myJob)
        {
            // Holds repository errors and the overwrite prompt text. Any failure turns into an
            // exception that the catch below reports.
            string err = string.Empty;
            bool retVal = true;

            try
            {
                // Existing jobs may first move folders and are then saved in place. New jobs are
                // only created.
                if (this.IsExisting)
                {
                    // Check if the WD changed from the last time so we can operate on
                    // per WD basis
                    if (!String.Equals(myJob.Path, SelectedProject.Path, System.StringComparison.OrdinalIgnoreCase)
                        && this.ChangeProjectWorkingDirectoryConFirmation("Are you sure you want to change the Working Directory from " + SelectedProject.Path + " to " + myJob.Path))
                    {
                        // Reached only when the new path differs from the selected project's path,
                        // ignoring case, and the user said yes. Declining that first prompt skips
                        // the move, but SaveExistingJob still runs. The Project is built from the
                        // job, so its Path is the destination.
                        Project prevProj = myJob.ToProject();
                        var prj = new ProjectRepository();

                        // Check for folder already exists
                        if (System.IO.Directory.Exists(myJob.Path))
                        {
                            // The target folder exists, so the user must agree to files there
                            // being overwritten before the move goes on.
                            err = "The Job folder " + myJob.Name + " already exists in the Working Directory " + myJob.WorkingDirectory + "\nAny files or folders already in that folder will be overwritten.  Are you sure you wish to continue?";
                            if (!this.ChangeProjectWorkingDirectoryConFirmation(err))
                            {
                                // On No, the working directory selection goes back to the original
                                // one, and an empty-message exception aborts the save with no
                                // error box.
                                this.NewJobGeneralVM.SelectedWorkingDirectory = this.NewJobGeneralVM.WorkingDirectoryList
                                .Where(wd => wd.Path == SelectedProject.WorkingDirectory).FirstOrDefault();
                                throw new Exception(string.Empty);
                            }
                        }
                        // We call the stored procedure that will actually update the Path
                        // This should be called inside a transaction context
                        err = prj.ChangeProjectWorkingDirectory(SelectedProject.Path, myJob.Path, prevProj);
                        // A non-empty string from the move is treated as an error and thrown, so
                        // it is shown and the save returns false.
                        if (!string.IsNullOrEmpty(err))
                        {
                            throw new Exception(err);
                        }

                        // Update the cache of the job system after done
                        MemoryCache.Default.Set("cachedJob", myJob, DateTimeOffset.MaxValue);

                        // The "cachedJob" cache entry, set without expiry, already holds the moved
                        // job before this optional success message.
                        if (appSettings.ConfirmFileOps)
                        {
                            this.ConfirmFileOpsMessage(prevProj);
                        }
                    }

                    // Runs whether or not a move took place, so edits on the other tabs are still
                    // saved.
                    this.jobRepository.SaveExistingJob(myJob);
                }
                else
                {
                    // New jobs skip the directory checks entirely.
                    this.jobRepository.CreateNewJob(myJob);
                }

                // We need to update these params for the tree view on the main window
                this.param.JoborMasterName = myJob.Name;

                // One thing we have to make sure about is updating these two properties
                // Since the command tab will be launched again...we need to take the path from the properties
                this.param.JoborMasterPath = myJob.Path;
                // After the name and path written back above, the job itself and a Project made
                // from it replace the main window's selection.
                this.param.SelectedJob = myJob;
                this.param.SelectedProject = myJob.ToProject();

            }
            catch (Exception e)
            {
                // An empty message marks a cancel by the user, so the box is skipped but false is
                // still returned.
                if (!string.IsNullOrEmpty(e.Message))
                {
                    this.dialogService.ShowMessageBox(this, e.Message, "Error Saving Job", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Same move flow as the job overload, but the final save goes through CreateOrSaveMaster
        /// and reports failure as a returned string rather than an exception.
        /// </summary>
        private bool SaveChanges(Master myMaster)
        {
            string err = string.Empty;
            bool retVal = true;

            try
            {
                // Only existing masters can change working directory; new masters go straight to
                // CreateOrSaveMaster.
                if(IsExisting)
                {
                    // Check if the WD changed from the last time so we can operate on
                    // per WD basis
                    if (!String.Equals(myMaster.Path, SelectedProject.Path, System.StringComparison.OrdinalIgnoreCase)
                        && this.ChangeProjectWorkingDirectoryConFirmation("Are you sure you want to change the Working Directory from " + SelectedProject.Path + " to " + myMaster.Path))
                    {
                        // Built from the master after the user confirms, so the success message
                        // reports the new path.
                        Project prevProj = myMaster.ToProject();
                        var prj = new ProjectRepository();

                        // Check for folder already exists
                        if (System.IO.Directory.Exists(myMaster.Path))
                        {
                            // The user must agree to overwriting an existing target folder, and No
                            // restores the original selection and aborts without a message.
                            err = "The Master folder " + myMaster.Name + " already exists in the Working Directory " + myMaster.WorkingDirectory + "\nAny files or folders already in that folder will be overwritten.  Are you sure you wish to continue?";
                            if (!this.ChangeProjectWorkingDirectoryConFirmation(err))
                            {
                                this.NewJobGeneralVM.SelectedWorkingDirectory = this.NewJobGeneralVM.WorkingDirectoryList
                                .Where(wd => wd.Path == SelectedProject.WorkingDirectory).FirstOrDefault();
                                throw new Exception(string.Empty);
                            }

                        }
                        // We call the stored procedure that will actually update the Path
                        // This should be called inside a transaction context
                        err = prj.ChangeProjectWorkingDirectory(SelectedProject.Path, myMaster.Path, prevProj);
                        // A move error is thrown, then shown under the master caption, and false
                        // is returned.
                        if (!string.IsNullOrEmpty(err))
                        {
                            throw new Exception(err);
                        }

                        // Update the cache of the master after done
                        MemoryCache.Default.Set("cachedMaster", myMaster, DateTimeOffset.MaxValue);

                        // The "cachedMaster" cache entry is already updated before this optional
                        // success message.
                        if (appSettings.ConfirmFileOps)
                        {
                            this.ConfirmFileOpsMessage(prevProj);
                        }
                    }
                }

                // One call serves both create and update, chosen by IsExisting, and returns an
                // empty string on success.
                err = this.masterRepository.CreateOrSaveMaster(myMaster, this.IsExisting);

                // Only on success are the name and path written back for the main window. Unlike
                // the job path, SelectedJob and SelectedProject are left unchanged.
                if (string.IsNullOrEmpty(err))
                {
                    // We don't have a way to know if these are updated because we aren't using POCO
                    // we need to update these params for the tree view on the main window
                    this.param.JoborMasterName = myMaster.Name;

                    // One thing we have to make sure about is updating these two properties
                    // Since the command tab will be launched again...we need to take the path from the properties
                    this.param.JoborMasterPath = myMaster.Path;
                }
                else
                {
                    // A save error from the repository is shown here and the method returns false.
                    this.dialogService.ShowMessageBox(this, err, "Error Saving Master", MessageBoxButton.OK, MessageBoxImage.Error);
                    retVal = false;
                }
            }
            catch (Exception e)
            {
                if (!string.IsNullOrEmpty(e.Message))
                {
                    this.dialogService.ShowMessageBox(this, e.Message, "Error Saving Master", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Validates and saves in one pass. Errors are shown in message boxes, and listMsgs is
        /// assigned an empty list just before returning in every path.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            bool valid = true;

            // Both temporary objects are created, but only the one matching the project type is
            // filled and saved.
            Job tmpJob = new Job();
            Master tmpMaster = new Master();
            // "JOB" or "JOBS" in any case selects the job path; every other value, "Master"
            // included, goes to the master path.
            if (this.JobOrMaster.ToUpper() == "JOBS" || this.jobOrMaster.ToUpper() == "JOB")
            {
                // First validate the General Tab
                valid = this.newJobGeneralViewModel.SaveChanges(ref tmpJob);

                // The general tab filled tmpJob through ref. If it reports invalid, nothing else
                // runs and false is returned.
                if (valid)
                {
                    List<Msg> scheduleMsgs = new List<Msg>();
                    // The schedule tab is checked before any data is collected, so a bad schedule
                    // stops the save.
                    if(this.NewJobScheduleVM.ValidateData(out scheduleMsgs))
                    {
                        // Collect data from the other view models and save the job
                        tmpJob = this.CollectFromViewModels(tmpJob);
                        // The result of saving becomes the dialog's validation result, so a failed
                        // save keeps the dialog open.
                        valid = this.SaveChanges(tmpJob);
                    }
                    else
                    {
                        valid = false;
                        // Joins schedule messages with newlines. For example, messages "A" and "B"
                        // give "A\nB", with no trailing newline.
                        string errMess = string.Empty;
                        foreach(Msg msg in scheduleMsgs)
                        {
                            if (errMess.Length > 0)
                            {
                                errMess = errMess + "\n";
                            }

                            errMess = errMess + msg.Message;
                        }

                        // If the schedule fails without any message text, no box appears, but
                        // false is still returned.
                        if (!string.IsNullOrEmpty(errMess))
                        {
                            this.dialogService.ShowMessageBox(this, errMess, "Project Schedule", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
            else
            {
                // First validate the General Tab
                valid = this.newJobGeneralViewModel.SaveChanges(ref tmpMaster);

                // Masters have no schedule check. A valid general tab goes straight to collecting
                // and saving.
                if (valid)
                {
                    // Collect data from the other view models and save the master
                    tmpMaster = this.CollectFromViewModels(tmpMaster);
                    valid = this.SaveChanges(tmpMaster);
                }
            }
            listMsgs = new List<Msg>();

            return valid;
        }

        /// <summary>
        /// Only an explicit No returns false. Any other result from the Yes/No box counts as
        /// confirmation.
        /// </summary>
        private bool ChangeProjectWorkingDirectoryConFirmation(string confirmMessage)
        {
            bool ret = true;
            if (this.MsgBox(confirmMessage, "Change Project Working Directory", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.No)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// The message names the project and the path stored in it, which the callers build from
        /// the new location.
        /// </summary>
        private void ConfirmFileOpsMessage(Project myProj)
        {
            string confirmMessage = myProj.Name + " successfuly moved to new Working Directory " + myProj.Path;

            // The OK result carries no choice, so it is discarded.
            _ = MsgBox(confirmMessage, "Change Project Working Directory", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// This eliminates the need for all the redudant calls to ShowMessageBox function.
        /// </summary>
        /// <param name="msg">message to be displayed</param>
        /// <param name="caption">caption in the window.</param>
        /// <param name="buttons">the buttons to display (i.e., Yes/No)</param>
        /// <param name="icon">which type of message (i.e., question, stop)</param>
        /// <returns></returns>
        private System.Windows.MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            // Passes this view model as the owner so the box is parented to this dialog.
            return this.dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        /// <summary>
        /// Each tab must still be in TabList, because First throws when no tab has that name. The
        /// create-master and existing-master paths each call this once.
        /// </summary>
        private void RemoveInVisibleTabs()
        {
            this.TabList.Remove(this.TabList.First(y => y.Name == "Schedule"));
            this.TabList.Remove(this.TabList.First(y => y.Name == "Cover Page"));
        }

        /// <summary>
        /// Called from the WindowLoaded command once the window is shown. It only acts for existing
        /// projects whose cover page was flagged missing.
        /// </summary>
        private void WinLoaded()
        {
            // We need to check with Cover Page file
            // system exists.  We also need to handle for new
            // projects.  If they open a job from the files in
            // \Spec_Dir, there's the potential for CoverPage exists
            // but there's no cover page.
            if (this.IsExisting && this.CoverPageMissing)
            {
                // Shows the warning first, then switches to the Cover Page tab so the user can
                // pick a new file.
                string coverPageMess = "We apologize, but your selected cover page was not found in the directory.  Please choose a new cover page.";
                this.MsgBox(coverPageMess, "Cover Page Not Found", MessageBoxButton.OK, MessageBoxImage.Error);
                // Goes through the SelectedTab setter, which sets index 4 for this tab.
                this.SelectedTab = this.TabList.First(y => y.Name == "Cover Page");
            }
        }
    }
}
