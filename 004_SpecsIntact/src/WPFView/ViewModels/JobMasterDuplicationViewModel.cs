using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// A viewmodel for the Job Master Duplication window
    /// </summary>
    public class JobMasterDuplicationViewModel : DialogViewModelBase
    {
        private const string RegistrySettingHive = @"Software\SpecsIntact\FrontEnd";
        private IDialogService dialogService;
        private IHelpRepository helpRepository;

        private RelayCommand showHelpCommand;

        private WindowParameterPasser parentWindowInfo;
        private Project sourceProject;

        private string newJobName;
        private RelayCommand okButtonCommand;

        private ObservableCollection<WorkingDirectory> directoryList;

        private WorkingDirectory selectedDirectory;

        private bool connectMaster;

        private string dialogTitle;

        private bool restorePrinttoDefault;

        private bool duplicateSectionComments;

        /// <summary>
        /// Uses the service locator for the dialog service; the second constructor allows both
        /// services to be supplied directly.
        /// </summary>
        public JobMasterDuplicationViewModel() : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>()) { }
        public JobMasterDuplicationViewModel(IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            DirectoryList = new ObservableCollection<WorkingDirectory>();
            DialogTitle = "Duplicate Project";
            this.EvaluateInputData = new EvaluateInput(ValidateData);
            LoadWorkingDirectories();

            ContextHelpId = ContextHelpID.HDP_DUPLICATE_PROJECT;
        }

        /// <summary>
        /// Job Name Text Box Value
        /// </summary>
        public string NewJobName
        {
            get { return newJobName; }

            set
            {
                if (newJobName == value)
                    return;
                newJobName = value;
                // 'fire' the property change
                OnPropertyChanged("NewJobName");
                // used to set the OK button enabled state
                OnPropertyChanged("NewJobNameOK");
            }
        }

        /// <summary>
        /// A Check to determine if the new job name
        /// is valid enough to take the OK button action
        /// </summary>
        public bool NewJobNameOK
        {
            get
            {
                bool sRet = false;
                if (!string.IsNullOrWhiteSpace(newJobName))
                {
                    // The comparison is case-sensitive, so "job1" is accepted for a source named
                    // "JOB1". SourceProject must be set before this is read with a non-blank name.
                    if (newJobName != SourceProject.Name)
                    {
                        sRet = true;
                    }
                }
                return sRet;
            }
        }

        public ContextHelpID ContextHelpId { get; set; }

        /// <summary>
        /// List of working directories to choose from on save
        /// </summary>
        public ObservableCollection<WorkingDirectory> DirectoryList
        {
            get { return directoryList; }

            set
            {
                directoryList = value;
                OnPropertyChanged("DirectoryList");
                // WorkingDirectoriesIsEnabled depends on the list count, so it is re-raised
                // whenever the list is replaced.
                OnPropertyChanged("WorkingDirectoriesIsEnabled");
            }
        }

        /// <summary>
        /// Disables the combobox if only 1 working directory selection is available
        /// </summary>
        public bool WorkingDirectoriesIsEnabled
        {
            get
            {
                // The combobox is disabled for zero or one directory, since there is nothing to
                // choose between.
                return DirectoryList.Count <= 1 ? false : true;
            }
        }

        /// <summary>
        /// The Job whose name is being changed
        /// </summary>
        public Project SourceProject
        {
            get { return sourceProject; }

            set
            {
                // Assigning the same project again returns here, leaving the user's checkbox
                // choices untouched.
                if (this.sourceProject == value)
                    return;

                this.sourceProject = value;
                // Runs before the change notifications and resets ConnectMaster and
                // RestorePrinttoDefault, so assigning a different project discards any choices
                // already made in those checkboxes.
                InitializeProjectSettings();
                // 'fire' the property change
                OnPropertyChanged("SourceProject");
                // IsMaster and LabelText are derived from SourceProject and have no setters of
                // their own to raise these.
                OnPropertyChanged("IsMaster");
                OnPropertyChanged("LabelText");
            }
        }

        /// <summary>
        /// Make sure that the combo box does not save the old selection
        /// </summary>
        public WorkingDirectory SelectedDirectory
        {
            get
            {
                return selectedDirectory;
            }
            set
            {
                selectedDirectory = value;
                OnPropertyChanged("SelectedDirectory");
            }
        }

        /// <summary>
        /// Dialog Title to match the Master or Job name
        /// </summary>
        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                if (dialogTitle == value)
                    return;
                this.dialogTitle = value;
                // 'fire' the property change
                OnPropertyChanged("DialogTitle");
            }
        }

        /// <summary>
        /// determine if the new project name is a Job or Master and use that to change labels
        /// </summary>
        public string LabelText
        {
            get
            {
                return string.Format("Enter New {0} Information", ((IsMaster) ? "Master" : "Job"));
            }
        }

        /// <summary>
        /// TRUE mean create the backward-link info in the MasterLinksin.tbl file
        /// </summary>
        public bool ConnectMaster
        {
            get { return connectMaster; }
            set
            {
                connectMaster = value;
                OnPropertyChanged("ConnectMaster");
            }
        }

        /// <summary>
        /// Determine if this project is a master or a job
        /// </summary>
        public bool IsMaster
        {
            get
            {
                bool sRet = false;
                if (this.SourceProject != null)
                {
                    sRet = (this.SourceProject is Master);
                }
                return sRet;
            }
        }

        /// <summary>
        /// TRUE restores the formating (and contents) in the first part of the spec (no WordArt or Images)
        /// </summary>
        public bool RestorePrinttoDefault
        {
            get { return restorePrinttoDefault; }

            set
            {
                restorePrinttoDefault = value;
                OnPropertyChanged("RestorePrinttoDefault");
            }
        }

        public bool DuplicateSectionComments
        {
            get
            {
                return duplicateSectionComments;
            }

            set
            {
                duplicateSectionComments = value;
                OnPropertyChanged("DuplicateSectionComments");
            }
        }

        public RelayCommand OKButtonCommand
        {
            get
            {
                return okButtonCommand ?? (okButtonCommand = new RelayCommand(() =>
                {
                    OKButtonClick();
                }));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }

        /// <summary>
        /// Capture the window parameters that were passed to this window
        /// </summary>
        /// <param name="p"></param>
        public void ParameterInfo(WindowParameterPasser p)
        {
            // parentWindowInfo must be assigned before SourceProject, because the SourceProject
            // setter runs InitializeProjectSettings, which writes to parentWindowInfo.
            this.parentWindowInfo = p;
            this.SourceProject = p.SelectedProject;
        }

        /// <summary>
        /// Retrieve the list of working directories specified
        /// in the settings registry keys
        /// </summary>
        public void LoadWorkingDirectories()
        {
            var workingDirecRepo = new WorkingDirectoryRepository();
            List<WorkingDirectory> wDirList = workingDirecRepo.GetActive();
            this.DirectoryList = new ObservableCollection<WorkingDirectory>(wDirList);
            // Null when no active directory is flagged as the default.
            this.SelectedDirectory = wDirList.FirstOrDefault(y => y.IsDefaultDirectory == true);
        }

        /// <summary>
        /// This opens the help window to display the context-sensitive help
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                var hWnd = dialogService.GetWindowHandle(this);
                helpRepository.ShowHelp(hWnd, this.ContextHelpId);
            }
            catch (Exception ex)
            {
                // Help failures are reported in a message box instead of propagating out of the
                // command.
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// make adjustments to the UI and behavior based on
        /// it being a Master or a Job project
        /// </summary>
        private void InitializeProjectSettings()
        {
            if (this.SourceProject != null)
            {
                // For example, a Job named "abc" gives the title "Duplicate Job ABC".
                this.DialogTitle = string.Format("Duplicate {0} {1}", ((IsMaster) ? "Master" : "Job"), this.SourceProject.Name.ToUpper());
                // Masters default to creating the backward link; Jobs default to no link.
                this.ConnectMaster = this.IsMaster;
                this.RestorePrinttoDefault = true;
                // Clears the path handed back to the caller, so it stays empty unless a
                // duplication later succeeds and sets it.
                parentWindowInfo.JoborMasterPath = string.Empty;
            }
        }

        /// <summary>
        /// do the actual duplication
        /// </summary>
        private void OKButtonClick()
        {
            string sMsg = string.Empty; // used to build Message box content
            List<Msg> valMsgs;
            string sType = "";
            sType += IsMaster ? "Master" : "Job";

            if (ValidateData(out valMsgs))
            {
                // Check to see if the project destination exists
                string sPath = Path.Combine(SelectedDirectory.Path, IsMaster ? "Masters" : "Jobs", NewJobName);
                var forceDeleteExistingProj = false; // flag to delete the existing project folder
                if (!Directory.Exists(sPath))
                {
                    sMsg = string.Format("Duplicate {0} as {1}?", SourceProject.Name, NewJobName);
                }
                else if (IsMaster)
                {
                    // if it's a master Folder or Project already exists then we should ask to delete the folder structure
                    sMsg = string.Format("Folder {0} already exists.  Any existing files will be deleted. Do you still want to duplicate {1} as {2} in this folder?",
                        sPath, SourceProject.Name, NewJobName);
                    // The old folder is deleted only after the user answers Yes, and before
                    // DuplicateProject runs.
                    forceDeleteExistingProj = true; // set the flag to delete the old version
                }

                // Show confirmation message strings if available
                if (this.dialogService.ShowMessageBox(this, sMsg, "Duplicate Project",
                    MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    var repository = new ProjectRepository();
                    if (forceDeleteExistingProj)
                    {
                        sPath.DeleteDirectory(false);
                    }
                    if (repository.DuplicateProject(this.SourceProject, NewJobName,this.SelectedDirectory.Path ,
                                                    this.RestorePrinttoDefault, this.ConnectMaster, this.DuplicateSectionComments))
                    {
                        // Indicate successful completion
                        sMsg = string.Format("{0} {1} duplicated to {0} {2}.", sType, SourceProject.Name, NewJobName);
                        // Set only on success, so the caller sees an empty path after a cancel or
                        // a failure.
                        parentWindowInfo.JoborMasterPath = sPath; // pass back the path so the new project can be selected post-Duplicate
                        // The success message depends on ConfirmFileOps, but the failure message
                        // below is always shown.
                        if (parentWindowInfo.ApplicationSettings.ConfirmFileOps == true)
                            this.dialogService.ShowMessageBox(this, sMsg, "Duplicate Project", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        sMsg = string.Format("There was an error duplicating {0} {1} to {2}.  If this continues, please contact SpecsIntact Technical Support.", 
                                    sType, SourceProject.Name, NewJobName);
                        this.dialogService.ShowMessageBox(this, sMsg, "Duplicate Project", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                
                // The dialog closes whether the user answered Yes or No and whether the
                // duplication succeeded.
                OnRequestClose(true);
            }
            else
            {
                // When ValidateData caught an exception it has already shown that message and
                // returns an empty list, so no second box appears here.
                if (valMsgs.Count() > 0)
                {
                    // Display error/warning message box
                    sMsg = string.Empty;
                    foreach (Msg msg in valMsgs)
                    {
                        // Messages are joined with single newlines, with no trailing newline.
                        if (sMsg.Length > 0)
                        {
                            sMsg += "\n";
                        }
                        sMsg += msg.Message;
                    }
                    dialogService.ShowMessageBox(this, sMsg, "Duplicate Project", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private bool ValidateData(out List<Msg> listMsgs)
        {
            bool sRet = true;
            string sType = "";
            sType += IsMaster ? "Master" : "Job";
            listMsgs = new List<Msg>();
            try
            {
                // Check for a junk project name
                if (string.IsNullOrEmpty(NewJobName))
                {
                    listMsgs.Add(new Msg(string.Format("Please enter a new {0} name between 1 and 16 characters in length.", sType), MsgCategory.Error));
                }
                else
                if (NewJobName.Length >= 17)
                {
                    listMsgs.Add(new Msg(string.Format("Please enter a new {0} name between 1 and 16 characters in length.", sType), MsgCategory.Error));
                }
                else
                {
                    // Do not allow special characters
                    var sReason = Extensions.ValidateFileName(NewJobName);
                    if (!string.IsNullOrEmpty(sReason))
                    {
                        listMsgs.Add(new Msg(sReason, MsgCategory.Error));
                    }
                    else
                    {
                        // Check for letters, numbers, underscores, or dashes only
                        if (!Regex.IsMatch(NewJobName, @"^[a-zA-Z0-9_-]*$"))
                        {
                            listMsgs.Add(new Msg(string.Format("{0} names can use letters, numbers, underscores, and hyphens, but no spaces or other special characters.", sType), MsgCategory.Error));
                        }
                        else
                        {
                            // Check for duplicates
                            var upperName = NewJobName.ToUpper();
                            var projectRepo = new ProjectRepository();
                            foreach (Msg msg in projectRepo.CheckForDuplicateName(upperName, sType,true))
                            {
                                listMsgs.Add(msg);
                            }

                        }

                        // prevent a master from being over written in its current location
                        var sPath = Path.Combine(SelectedDirectory.Path, IsMaster ? "Masters" : "Jobs", NewJobName);
                        // An existing Master folder only counts as a conflict when it contains
                        // pull.tbl. A folder without it passes validation and is handled by the
                        // delete confirmation in OKButtonClick.
                        if (IsMaster && Directory.Exists(sPath) && File.Exists(sPath + @"\pull.tbl"))
                        {
                            listMsgs.Add(new Msg(string.Format("{0} {1} already exists in working directory {2}. Please choose a new Project Name or Working Directory.", sType, NewJobName, SelectedDirectory.Path), MsgCategory.Error));
                        }
                    }
                }

                if (listMsgs.Count() > 0)
                {
                    sRet = false;
                }
            }
            catch (Exception ex)
            {
                sRet = false;
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Duplicate Project", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return sRet;
        }
    }
}
