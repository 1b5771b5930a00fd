/*
 * Drives a four-tab backup and restore dialog: backing up Masters, backing up Jobs, backing up SI
 * documents, and restoring an archive. Each tab hands its work to a child view model. Selecting a
 * tab maps its name to an index from 0 to 3. The dialog's validation, help lookup and cancel logic
 * all switch on that index, so the tab order in LoadTabs and those index switches must stay in
 * step. When OK is pressed, ValidateData checks the active tab's inputs, runs its backup or
 * restore, and reports any failures in one message box. When the window is opened for a UFGS
 * download, WinLoaded jumps to the Restore tab and queues the OK command to run automatically.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// This class defines the BackupViewModel class
    /// Note:  This view model follows the MVVM (Model-View-View Model) design pattern.
    /// Implements INotifyPropertyChanged via DialogViewModelBase class.
    /// </summary>
    public class BackupRestoreViewModel : DialogViewModelBase
    {
        /// <summary>
        /// This delegate defines a matching signature a method that takes no arguments and returns nothing (void).
        /// </summary>
        public delegate void NoArgDelegate();

        #region Member Variables
        /// <summary>
        /// Currently selected tab; SelectedTab compares against it so that reselecting the same tab
        /// does not reload its child view model.
        /// </summary>
        private Tab selectedTab;
        /// <summary>
        /// Position of the active tab: 0 Backup Masters, 1 Backup Jobs, 2 Backup SI Documents, 3
        /// Restore.
        /// </summary>
        private int selectedTabIndex;
        private bool buttonsAreEnabled;

        /// <summary>
        /// Working list built by LoadTabs; TabList is created as an observable collection from it.
        /// </summary>
        private List<Tab> tabList;
        private IHelpRepository helpRepository;

        /// <summary>
        /// The Masters and Jobs tabs both use BackupMasterViewModel instances; the tab index passed
        /// to LoadTreeItems tells them apart.
        /// </summary>
        private BackupMasterViewModel backupMasterVM;
        private BackupMasterViewModel backupJobVM;
        private BackupSIDocViewModel backupSIDocVM;
        private RestoreViewModel restoreVM;

        /// <summary>
        /// Set only by ParameterInfo; while it is null, SelectedTab falls back to the cached tree
        /// item for the job or master name.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        private IDialogService dialogService;

        private RelayCommand showHelpCommand;
        private RelayCommand cancelButtonCommand;
        private RelayCommand windowLoaded;

        private string archiveFileName;
        private string restoreProjectName;
        private string restoreProjectPath;
        /// <summary>
        /// Holds a Visibility name ("Visible" or "Collapsed") as a string for binding the UFGS
        /// prompt.
        /// </summary>
        private string ufgsPromptVisibility;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BackupViewModel class.
        /// </summary>
        public BackupRestoreViewModel()
            : this(new BackupMasterViewModel(), new BackupMasterViewModel(), new BackupSIDocViewModel(), new RestoreViewModel(), new HelpRepository(), ServiceLocator.Resolve<IDialogService>()) { }

        /// <summary>
        /// Constructs a new instance of the BackupViewModel class
        /// </summary>
        /// <param name="lstJobs">Observable Collection of Jobs to backup</param>
        /// <param name="lstMasters">Observable Collection of Masters to backup</param>
        public BackupRestoreViewModel(ObservableCollection<Project> lstJobs, ObservableCollection<Project> lstMasters)
            : this(new BackupMasterViewModel(lstJobs), new BackupMasterViewModel(lstMasters), new BackupSIDocViewModel(), new RestoreViewModel(), new HelpRepository(), ServiceLocator.Resolve<IDialogService>()) { }

        /// <summary>
        /// Initializes a new instance of the BackupViewModel class.
        /// </summary>
        /// <param name="backupJobVM">ViewModel for the Backup/Restore of Jobs.</param>
        /// <param name="backupMasterVM">ViewModel for the Backup/Restore of Masters.</param>
        /// <param name="backupSIDocVM">ViewModel for the Backup of SI Documents.</param>
        /// <param name="restoreVM">ViewModel for the Restore.</param>
        /// <param name="helpRepository">Help file repository</param>
        /// <param name="dialogService">Dialog/Messagebox service</param>
        public BackupRestoreViewModel(BackupMasterViewModel backupJobVM, BackupMasterViewModel backupMasterVM, BackupSIDocViewModel backupSIDocVM, RestoreViewModel restoreVM, IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.backupJobVM = backupJobVM;
            this.backupMasterVM = backupMasterVM;
            this.backupSIDocVM = backupSIDocVM;
            this.restoreVM = restoreVM;
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;

            // Registers ValidateData as the dialog's input evaluation, so OK succeeds only when
            // the active tab's backup or restore actually completed.
            this.EvaluateInputData = this.ValidateData;

            this.IsUFGSdownload = false;
            this.IsArchiveMasterRestoreOnly = false;
            this.SelectedTabIndex = 0;
            this.UFGSPromptVisibility = "Collapsed";

            // TabList must exist before the tab lookup below; First throws if no tab has the
            // requested name.
            this.LoadTabs();

            // Both flags were just set to false, so this always selects "Backup Masters" here. The
            // SelectedTab setter runs with no parent window info yet, so it loads the master tree
            // using the name cached under "cachedJobMaster", if any.
            this.SelectedTab = TabList.First(y => y.Name == (IsUFGSdownload || IsArchiveMasterRestoreOnly ? "Restore" : "Backup Masters"));

            this.ButtonsAreEnabled = true;
        }
        #endregion

        #region Accessor Properties

        /// <summary>
        /// Gets or sets the Job BackupMasterVM.
        /// </summary>
        public BackupMasterViewModel BackupJobVM
        {
            get { return this.backupJobVM; }
            set
            {
                this.backupJobVM = value;
                this.OnPropertyChanged("BackupJobVM");
            }
        }

        /// <summary>
        /// Gets or sets the Master BackupMasterVM.
        /// </summary>
        public BackupMasterViewModel BackupMasterVM
        {
            get { return this.backupMasterVM; }
            set
            {
                this.backupMasterVM = value;
                this.OnPropertyChanged("BackupMasterVM");
            }
        }

        /// <summary>
        /// Gets or sets the BackupSIDoc ViewModel.
        /// </summary>
        public BackupSIDocViewModel BackupSIDocVM
        {
            get { return this.backupSIDocVM; }
            set
            {
                this.backupSIDocVM = value;
                this.OnPropertyChanged("BackupSIDocVM");
            }
        }

        /// <summary>
        /// Gets or sets the restore ViewModel.
        /// </summary>
        public RestoreViewModel RestoreVM
        {
            get { return this.restoreVM; }
            set
            {
                this.restoreVM = value;
                this.OnPropertyChanged("RestoreVM");
            }
        }

        /// <summary>
        /// Gets the list of tabs
        /// </summary>
        public ObservableCollection<Tab> TabList { get; private set; }

        /// <summary>
        /// Index of the active tab; the SelectedTab setter writes it, and ValidateData, GetHelpId
        /// and CancelButtonClick read it.
        /// </summary>
        public int SelectedTabIndex
        {
            get
            {
                return this.selectedTabIndex;
            }

            set
            {
                this.selectedTabIndex = value;
                this.OnPropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// Gets or sets the selected tab and fire the OnPropertyChanged Event
        /// </summary>
        public Tab SelectedTab
        {
            get
            {
                return this.selectedTab;
            }

            set
            {
                // Assigning the tab that is already selected does nothing, so its tree is not
                // reloaded and no change is raised.
                if (this.selectedTab == value)
                {
                    return;
                }

                this.selectedTab = value;
                // The job or master name starts empty. It is taken from the parent window
                // parameters when ParameterInfo has run, otherwise from a TreeItem cached in
                // MemoryCache.Default; if neither is present it stays empty.
                var jobMaster = string.Empty;
                if (this.parentWindowInfo != null)
                {
                    jobMaster = this.parentWindowInfo.JoborMasterName;
                }
                else
                {
                    var tree = System.Runtime.Caching.MemoryCache.Default["cachedJobMaster"] as TreeItem;
                    if (tree != null && tree.Name != null)
                    {
                        jobMaster = tree.Name;
                    }
                }

                // Maps the tab name to its index and gives the matching child view model this
                // instance as Parent before loading its data. Restore loads nothing here; its data
                // is prepared by RestoreViewModel itself.
                switch (this.selectedTab.Name)
                {
                    case "Backup Masters":
                        this.SelectedTabIndex = 0;
                        this.BackupMasterVM.Parent = this;
                        this.BackupMasterVM.LoadTreeItems(jobMaster, this.SelectedTabIndex);
                        break;
                    case "Backup Jobs":
                        this.SelectedTabIndex = 1;
                        this.BackupJobVM.Parent = this;
                        this.BackupJobVM.LoadTreeItems(jobMaster, this.SelectedTabIndex);
                        break;
                    case "Backup SI Documents":
                        this.SelectedTabIndex = 2;
                        this.BackupSIDocVM.Parent = this;
                        this.BackupSIDocVM.LoadSectionTemplates();
                        break;
                    case "Restore":
                        this.SelectedTabIndex = 3;
                        this.RestoreVM.Parent = this;
                        break;
                    default:
                        // An unknown tab name falls back to index 0 and loads the master tree with
                        // no preselected name, without setting Parent.
                        this.SelectedTabIndex = 0;
                        this.BackupMasterVM.LoadTreeItems(String.Empty, this.SelectedTabIndex);
                        break;
                }

                this.OnPropertyChanged("SelectedTab");
            }
        }

        public string ArchiveFileName
        {
            get
            {
                return this.archiveFileName;
            }

            set
            {
                if (this.archiveFileName == value)
                {
                    return;
                }

                this.archiveFileName = value;
                this.OnPropertyChanged("ArchiveFileName");
            }
        }

        public string RestoreProjectName
        {
            get
            {
                return this.restoreProjectName;
            }

            set
            {
                if (this.restoreProjectName == value)
                {
                    return;
                }

                this.restoreProjectName = value;
                this.OnPropertyChanged("RestoreProjectName");
            }
        }

        public string RestoreProjectPath
        {
            get
            {
                return this.restoreProjectPath;
            }

            set
            {
                if (this.restoreProjectPath == value)
                {
                    return;
                }

                this.restoreProjectPath = value;
                this.OnPropertyChanged("RestoreProjectPath");
            }
        }

        /// <summary>
        /// True when the dialog was opened to restore a UFGS download; WinLoaded reads it to switch
        /// to Restore and run OK automatically.
        /// </summary>
        public bool IsUFGSdownload { get; set; }

        public bool ButtonsAreEnabled
        {
            get
            {
                return this.buttonsAreEnabled;
            }

            set
            {
                this.buttonsAreEnabled = value;
                this.OnPropertyChanged("ButtonsAreEnabled");
            }
        }

        public string UFGSPromptVisibility
        {
            get
            {
                return this.ufgsPromptVisibility;
            }

            set
            {
                if (this.ufgsPromptVisibility == value)
                {
                    return;
                }

                this.ufgsPromptVisibility = value;
                this.OnPropertyChanged("UFGSPromptVisibility");
            }
        }

        /// <summary>
        /// When true, WinLoaded opens on the Restore tab but does not run OK automatically.
        /// </summary>
        public bool IsArchiveMasterRestoreOnly { get; set; }

        #endregion

        #region Command Properties
        /// <summary>
        /// Gets the ShowHelpCommand which shows the help file located on disk
        /// </summary>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Each command is created on first access and then reused for later bindings.
                return this.showHelpCommand ?? (this.showHelpCommand = new RelayCommand(() => this.ShowHelp()));
            }

        }

        public RelayCommand CancelButtonCommand
        {
            get
            {
                return this.cancelButtonCommand ?? (this.cancelButtonCommand = new RelayCommand(() => this.CancelButtonClick()));                
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                return this.windowLoaded ?? (this.windowLoaded = new RelayCommand(() => this.WinLoaded()));
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// A method to set the job and master flags for the view and hide the tabs appropriately.
        /// </summary>
        /// <param name="p">Parameter passing class</param>
        public void ParameterInfo(WindowParameterPasser p)
        {
            // Stored before the tab is changed, so the SelectedTab setter reads JoborMasterName
            // from these parameters instead of the cache.
            this.parentWindowInfo = p;
            // "Jobs" opens the Backup Jobs tab; "Masters" and any other value open Backup Masters.
            // When Backup Masters is already selected, the setter's equality check skips reloading
            // its tree.
            switch (this.parentWindowInfo.JoborMaster)
            {
                case "Masters":
                    this.SelectedTab = TabList.First(y => y.Name == "Backup Masters");
                    break;
                case "Jobs":
                    this.SelectedTab = TabList.First(y => y.Name == "Backup Jobs");
                    break;
                default:
                    this.SelectedTab = TabList.First(y => y.Name == "Backup Masters");
                    break;
            }
        }
        #endregion

        #region Private Instance Methods

        /// <summary>
        /// Works in two phases. It first collects error messages for the active tab's inputs. Only
        /// if there are none does it run that tab's backup or restore. Every message is then joined
        /// with newlines and shown in one box, for example "You must select a Master to back up."
        /// followed by the missing-path line. Returns true only when an archive name came back or
        /// the restore returned OK.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            bool isValid = false;
            listMsgs = new List<Msg>();
            string returnStatusText = "Backup and Restore";
            string capturedErrors = string.Empty;

            // Index 2, Backup SI Documents, has no pre-checks; its problems are reported inside
            // its own SaveArchive.
            switch (this.SelectedTabIndex)
            {
                case 0:
                    if (this.BackupMasterVM.SelectedProject == null)
                    {
                        listMsgs.Add(new Msg("You must select a Master to back up.", MsgCategory.Error));
                    }

                    if (!System.IO.Directory.Exists(this.BackupMasterVM.BackupPath))
                    {
                        listMsgs.Add(new Msg(string.Format("The backup path {0} does not exist.  Please choose a valid path.", this.BackupMasterVM.BackupPath), MsgCategory.Error));
                    }

                    break;
                case 1:
                    if (this.BackupJobVM.SelectedProject == null)
                    {
                        listMsgs.Add(new Msg("You must select a Job to back up.", MsgCategory.Error));
                    }

                    if (!System.IO.Directory.Exists(this.BackupJobVM.BackupPath))
                    {
                        listMsgs.Add(new Msg(string.Format("The backup path {0} does not exist.  Please choose a valid path.", this.BackupJobVM.BackupPath), MsgCategory.Error));
                    }

                    break;
                case 3:
                    if (this.RestoreVM.SelectedArchive == null)
                    {
                        listMsgs.Add(new Msg("You must select an archive to restore.", MsgCategory.Error));
                    }

                    // The pattern allows only letters, digits, underscore and hyphen. Because of
                    // the * it also matches an empty name.
                    if (!Regex.IsMatch(this.RestoreVM.ProjectName, "^[a-zA-Z0-9_-]*$"))
                    {
                        // The message says "Job" when RestoreType is "J" and "Master" for any
                        // other type.
                        listMsgs.Add(new Msg(string.Format("{0} names can use letters, numbers, underscores, and hyphens, but no spaces or other special characters.", this.RestoreVM.RestoreType == "J" ? "Job" : "Master"), MsgCategory.Error));
                    }

                    if (!System.IO.Directory.Exists(this.RestoreVM.SourcePath))
                    {
                        listMsgs.Add(new Msg(string.Format("The source backup path {0} does not exist.  Please choose a valid path.", this.RestoreVM.SourcePath), MsgCategory.Error));
                    }

                    break;
            }

            if (listMsgs.Count == 0)
            {
                switch (this.SelectedTabIndex)
                {
                    case 0:
                        // SaveArchive returns an empty string when the user declines or the backup
                        // fails, so an empty name means the backup did not happen.
                        this.ArchiveFileName = this.BackupMasterVM.SaveArchive();
                        isValid = !string.IsNullOrEmpty(this.ArchiveFileName);
                        break;
                    case 1:
                        this.ArchiveFileName = this.BackupJobVM.SaveArchive();
                        isValid = !string.IsNullOrEmpty(this.ArchiveFileName);
                        break;
                    case 2:
                        this.ArchiveFileName = this.BackupSIDocVM.SaveArchive();
                        isValid = !string.IsNullOrEmpty(this.ArchiveFileName);
                        break;
                    case 3:                        
                        UIHelper.SetBusyState();
                        // The restore result is a tuple of project name, project path and status;
                        // the name and path are published even when the restore failed.
                        var restoreReturn = this.RestoreVM.RestoreProject();
                        this.RestoreProjectName = restoreReturn.Item1;
                        this.RestoreProjectPath = restoreReturn.Item2;
                        isValid = restoreReturn.Item3 == ReturnValues.OK;
                        // A failure message is added only for ERROR with a known project name. Any
                        // other non-OK status still makes isValid false, but shows no message
                        // here.
                        if (restoreReturn.Item3 == ReturnValues.ERROR && !string.IsNullOrEmpty(this.RestoreProjectName))
                        {
                            listMsgs.Add(new Msg(string.Format("The restore of {0} did not complete properly.  Please try to restore again.", this.RestoreProjectName), MsgCategory.Error));
                            // Changes the message box caption from the default "Backup and
                            // Restore".
                            returnStatusText = "Restore Failed";
                        }
                        
                        break;
                }
            }

            foreach (Msg m in listMsgs)
            {
                // Adds a newline between messages but not before the first, so the text never
                // starts with a blank line.
                if (capturedErrors.Length > 0)
                {
                    capturedErrors += "\n";
                }

                capturedErrors += m.Message;
            }

            if (!string.IsNullOrEmpty(capturedErrors))
            {
                this.dialogService.ShowMessageBox(this, capturedErrors, returnStatusText, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return isValid;
        }

        /// <summary>
        /// A method to load all the tabs onto the BackupRestore dialog
        /// </summary>
        public void LoadTabs()
        {
            this.tabList = new List<Tab>();

            this.tabList.Add(new Tab() { Name = "Backup Masters" });
            this.tabList.Add(new Tab() { Name = "Backup Jobs" });
            this.tabList.Add(new Tab() { Name = "Backup SI Documents" });
            this.tabList.Add(new Tab() { Name = "Restore" });

            // Create TabList out of the static list
            this.TabList = new ObservableCollection<Tab>(this.tabList);
        }

        /// <summary>
        /// A method to show help.
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), this.GetHelpId());
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// Picks the context help topic for the active tab; an index outside 0 to 3 gets the
        /// general Backup/Restore topic.
        /// </summary>
        private ContextHelpID GetHelpId()
        {
            ContextHelpID helpId = ContextHelpID.BACKUP_RESTORE; // default is Backup/Restore
            switch (this.SelectedTabIndex)
            {
                case 0:
                    helpId = ContextHelpID.BACKUP_RESTORE_MASTERS;
                    break;
                case 1:
                    helpId = ContextHelpID.BACKUP_RESTORE_JOBS;
                    break;
                case 2:
                    helpId = ContextHelpID.BACKUP_RESTORE_SI_DOCS;
                    break;
                case 3:
                    helpId = ContextHelpID.BACKUP_RESTORE_RESTORE;
                    break;
                default:
                    helpId = ContextHelpID.BACKUP_RESTORE;
                    break;
            }

            return helpId;
        }

        /// <summary>
        /// Calls the active tab's SaveSettings with false before closing the dialog with a false
        /// result. For the SI document tab, false means no setting is written.
        /// </summary>
        private void CancelButtonClick()
        {
            switch (this.SelectedTabIndex)
            {
                case 0:
                    this.BackupMasterVM.SaveSettings(false);
                    break;
                case 1:
                    this.BackupJobVM.SaveSettings(false);
                    break;
                case 2:
                    this.BackupSIDocVM.SaveSettings(false);
                    break;
                case 3:
                    this.RestoreVM.SaveSettings(false);
                    break;
            }

            this.OnRequestClose(false);
        }

        /// <summary>
        /// Runs OK only if it can currently execute; this is queued by WinLoaded for UFGS
        /// downloads.
        /// </summary>
        private void ExecuteOKForUFGSDownload()
        {
            if (this.IsUFGSdownload && this.OKCommand.CanExecute(null))
            {
                this.OKCommand.Execute(null);
            }
        }

        private void WinLoaded()
        {
            // We need to set the parent of RestoreVM in RestoreControl's Loaded command.  If we set in BackupRestoreViewModel's constructor, for some reason RestoreControl's Loaded event fires after RestoreViewModel's constructor.
            this.RestoreVM.Parent = this;
            // The prompt is shown only for a UFGS download, and is hidden again below once the
            // automatic restore is queued.
            this.UFGSPromptVisibility = this.IsUFGSdownload ? "Visible" : "Collapsed";

            if (this.IsUFGSdownload || this.IsArchiveMasterRestoreOnly)
            {
                this.SelectedTab = TabList.First(y => y.Name == "Restore");

                // If from UFGS, go ahead and Restore.
                // Dynamically execute the Restore button (to execute OKCommand I don't need to fire any events)
                if (this.IsUFGSdownload)
                {
                    Dispatcher dispatcher = Dispatcher.CurrentDispatcher; // This should be the UI dispatcher.
                    NoArgDelegate del = this.ExecuteOKForUFGSDownload;
                    if (del != null)
                    {
                        // Buttons are disabled so the user cannot act while the queued OK runs.
                        this.ButtonsAreEnabled = false;
                        this.UFGSPromptVisibility = "Collapsed";
                        // ContextIdle priority delays the OK until the dispatcher has finished its
                        // pending higher-priority work, such as loading and rendering the Restore
                        // tab.
                        dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, del);
                    }
                }
            }
        }
        #endregion
    }
}
