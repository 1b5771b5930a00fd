/*
 * Drives the dialog that renames a job or master. ParameterInfo must be called first. It sets
 * SourceProject, which fills in the title and instructions, and seeds NewJobName with the current
 * name so NewNameOK starts false. The OK command runs ValidateData, which checks length, allowed
 * characters and duplicates and then asks the user to confirm; only then does the project
 * repository perform the rename. A failed check or a repository error sets SpecifyNewJobName so
 * the view can show name entry again.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class RenameJobMasterViewModel : DialogViewModelBase
    {
        private const string RegistrySettingHive = "Software\\SpecsIntact\\FrontEnd"; //registry key containing SpecsIntact users information setting values

        private IDialogService dialogService;
        private IHelpRepository helpRepository;
        private IProjectRepository projectRepository;
        private RelayCommand okButtonCommand;
        private RelayCommand showHelpCommand;
        private WindowParameterPasser parentWindowInfo;
        private Project sourceProject;
        private string newJobName;
        private bool specifyNewJobName;
        private bool restorePrinttoDefault;
        private string dialogTitle;
        private string renameJobMasterInfo;

        public RenameJobMasterViewModel() : this(new HelpRepository(), new ProjectRepository(),
            ServiceLocator.Resolve<IDialogService>()){}

        public RenameJobMasterViewModel(IHelpRepository helpRepository,
            IProjectRepository projRepo, IDialogService dialogService)
        {
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            this.projectRepository = projRepo;
            RestorePrinttoDefault = false;
            EvaluateInputData = ValidateData;
            ContextHelpId = ContextHelpID.WindowIDRenameProject;
        }

        #region DataBind properties
        //User provide job name
        public string NewJobName
        {
            get { return newJobName; }
            set
            {
                if (newJobName == value)
                    return;
                newJobName = value;
                OnPropertyChanged(nameof(NewJobName));
                // NewNameOK depends on this value, so its change is raised here too.
                OnPropertyChanged(nameof(NewNameOK));
            }
        }

        public bool SpecifyNewJobName
        {
            get { return specifyNewJobName; }
            set
            {
                if (specifyNewJobName == value)
                    return;
                specifyNewJobName = value;
                OnPropertyChanged(nameof(SpecifyNewJobName));
            }
        }

        public bool NewNameOK
        {
            get {
                // The comparison with the current name is case-sensitive. For source "ABC", "ABC"
                // gives false, while "abc" or "ABD" gives true.
                return sourceProject != null && sourceProject.Name != NewJobName && !string.IsNullOrEmpty(NewJobName);
            }
        }

        public bool RestorePrinttoDefault
        {
            get { return restorePrinttoDefault; }
            set
            {
                // Raises a notification on every assignment, even when the value is unchanged.
                restorePrinttoDefault = value;
                OnPropertyChanged(nameof(RestorePrinttoDefault));
            }
        }

        /// <summary>
        /// Set to the rename help topic in the constructor and used by ShowHelp.
        /// </summary>
        public ContextHelpID ContextHelpId { get; set; }

        public Project SourceProject
        {
            get { return sourceProject; }
            set
            {
                if (sourceProject == value)
                    return;
                sourceProject = value;
                // Title and instruction text are refreshed before the notifications. IsMaster,
                // LabelText and NewNameOK are computed from SourceProject, so they are raised here
                // as well.
                InitializeProjectSettings();
                OnPropertyChanged(nameof(SourceProject));
                OnPropertyChanged(nameof(IsMaster));
                OnPropertyChanged(nameof(LabelText));
                OnPropertyChanged(nameof(NewNameOK));
            }
        }

        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                if (dialogTitle == value)
                    return;
                dialogTitle = value;
                OnPropertyChanged(nameof(DialogTitle));
            }
        }

        public string HeaderText
        {
            get
            {
                return string.Format("Enter New {0} name", IsMaster ? "Master" : "Job");
            }
        }

        public string LabelText
        {
            get
            {
                return string.Format("New {0} name:", IsMaster ? "Master" : "Job");
            }
        }

        public bool IsMaster
        {
            // True only for a Master instance, and false when no project is set.
            get { return SourceProject != null && SourceProject is Master; }
        }

        public string RenameJobMasterInfo
        {
            get { return renameJobMasterInfo; }
            set
            {
                if (renameJobMasterInfo == value)
                    return;
                renameJobMasterInfo = value;
                OnPropertyChanged(nameof(RenameJobMasterInfo));
            }
        }
        #endregion
        #region Command properties
        public RelayCommand OKButtonCommand
        {
            get {
                return okButtonCommand ?? (okButtonCommand = new RelayCommand(() =>
                {
                    OKButtonClick();
                }));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get {
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }
        #endregion
        public void ParameterInfo(WindowParameterPasser p)
        {
            // Kept so that OKButtonClick can read the ConfirmFileOps setting after a successful
            // rename.
            parentWindowInfo = p;
            this.SourceProject = p.SelectedProject;
            // p.SelectedProject must be non-null. Starting with the current name keeps NewNameOK
            // false until the user types a different one.
            this.NewJobName = SourceProject.Name;
            this.SpecifyNewJobName = false;
        }
        
        private void OKButtonClick()
        {
            // Name entry is hidden while validating and shown again on any failure below.
            SpecifyNewJobName = false;
            List<Msg> messages;
            var result = ValidateData( out messages);
            if(result)
            {
                // Captured before the rename so that the success notice can report the previous
                // name.
                string oldName = this.SourceProject.Name;
                // An empty returned string means success; anything else is the error text to show.
                string message = projectRepository.RenameProject(this.SourceProject, this.NewJobName, 
                    this.SourceProject.Path, this.restorePrinttoDefault);
                if(string.IsNullOrEmpty(message))
                {
                    // The success notice appears only when file-operation confirmation is turned
                    // on in the settings.
                    if (parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                    {
                        string message2 = string.Format("{0} {1} renamed to {2}.", this.SourceProject.ProjectTypeNoSpace, oldName, this.NewJobName);
                        dialogService.ShowMessageBox(this, message2, "Rename Project", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    OnRequestClose(true);
                }
                else
                {
                    dialogService.ShowMessageBox(this, message, "Rename Project", MessageBoxButton.OK, MessageBoxImage.Error);
                    SpecifyNewJobName = true;//show specify name options and let user try again
                }
            }
            else
            {
                SpecifyNewJobName = true;
            }
        }

        public void ShowHelp()
        {
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpId);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void InitializeProjectSettings()
        {
            if (this.SourceProject != null)
            {
                // The name is upper-cased for display only; the project's stored name is
                // unchanged.
                this.DialogTitle = string.Format("Rename {0} {1}", IsMaster ? "Master" : "Job", this.SourceProject.Name.ToUpper());
                this.RenameJobMasterInfo = string.Format("Please specify a new name for the {0} {1}.  Valid names may contain up to sixteen letters and numbers, with no spaces or special characters.",
                       IsMaster ? "Master" : "Job", this.SourceProject.Name.ToUpper());                        
            }
        }

        private bool ValidateData(out List<Msg> listMsgs)
        {
            bool result = true;
            string message = string.Empty;
            string projectType = IsMaster ? "Master" : "Job";
            listMsgs = new List<Msg>();

            try
            {
                // Accepts 1 to 16 characters. For example, a 17-character name is rejected here
                // before the character check runs.
                if (String.IsNullOrEmpty(NewJobName) || NewJobName.Length >= 17)
                {
                    listMsgs.Add(new Msg(string.Format("Please enter a {0} name between 1 and 16 characters", projectType), MsgCategory.Error));
                }
                else
                {
                    // Allows letters, digits, underscore and hyphen. The empty string would match,
                    // but it was excluded above.
                    Regex regEx1 = new Regex("^[a-zA-Z0-9_-]*$");
                    if (!regEx1.IsMatch(NewJobName))
                    {
                        listMsgs.Add(new Msg(string.Format("{0} names can use letters, numbers, underscores, and hyphens, but no spaces or other special characters.", projectType), MsgCategory.Error));
                    }
                    else
                    {
                        // The duplicate check receives the upper-cased name and the project type,
                        // and its messages are added as returned.
                        List<Msg> tmpMessages = projectRepository.CheckForDuplicateName(this.NewJobName.ToUpper(), projectType, true);
                        foreach (Msg msg in tmpMessages)
                        {
                            listMsgs.Add(msg);
                        }
                    }
                }

                message = string.Empty;
                foreach (Msg msg in listMsgs)
                {
                    if (message.Length > 0) message += "\n";
                    message += msg.Message;
                }

                // Even with no errors the user must confirm; answering No returns false, so
                // OKButtonClick shows name entry again without renaming.
                if (string.IsNullOrEmpty(message))
                {
                    message = string.Format("Rename {0} {1} to {2}?", this.SourceProject.ProjectTypeNoSpace, this.SourceProject.Name, this.NewJobName);
                    if (dialogService.ShowMessageBox(this, message, this.DialogTitle, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                        result = false;
                }
                else
                {
                    dialogService.ShowMessageBox(this, message, this.DialogTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    result = false;
                }
            }
            catch(Exception ex)
            {
                // Any exception is logged and shown, and it blocks the rename.
                result = false;
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, this.DialogTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return result;
        }
    }
}
