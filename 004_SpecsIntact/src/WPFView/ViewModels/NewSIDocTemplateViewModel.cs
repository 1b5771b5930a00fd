/*
 * Drives the dialog that creates a new template file for either a section or an SI document,
 * depending on what the caller passes in. ParameterInfo must run first. It stores the caller's
 * WindowParameterPasser and settings, which WinLoaded then reads to set the title, the folder
 * label, the folder list and the selection. The OK command runs ValidateData and then CreateFile.
 * CreateFile builds the .tpl path from the templates folder or from the selected working
 * directory, and it never overwrites an existing file. The dialog closes only when both steps
 * succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class NewSIDocTemplateViewModel : DialogViewModelBase
    {
        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private string winTitle;
        private RelayCommand okButtonCommand;
        private RelayCommand showHelpCommand;
        private RelayCommand windowLoaded;
        private RelayCommand folderPathDblClkCommand;
        /// <summary>
        /// Set by ParameterInfo and read by WinLoaded, so WinLoaded depends on ParameterInfo having
        /// been called first.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        private List<WorkingDirectory> workingDirectoryList;
        private WorkingDirectory selectedWorkingDirectory;
        private string templateName;
        private string templateTitle;
        /// <summary>
        /// True only when no templates folder is configured, so the user chooses among working
        /// directories; otherwise the single template folder entry is fixed.
        /// </summary>
        private bool bWorkDirsEnabled;
        private ApplicationSettings applicationSettings;
        /// <summary>
        /// Label text shown beside the folder list; WinLoaded switches it between "Folder:" and
        /// "Working Directory:".
        /// </summary>
        private string strFolder;

        #region Constructor
        public NewSIDocTemplateViewModel() : this(
            new HelpRepository(), 
            ServiceLocator.Resolve<IDialogService>()) {}

        public NewSIDocTemplateViewModel(IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            // Default label for the working-directory case; WinLoaded may replace it.
            this.strFolder = "Working Directory:";
        }
        #endregion

        #region DataBind Properties
        public string WinTitle
        {
            get { return winTitle; }
            set
            {
                if (winTitle == value)
                    return;
                winTitle = value;
                OnPropertyChanged(nameof(WinTitle));
            }
        }        
       
        public List<WorkingDirectory> WorkingDirectoryList
        {
            get { return workingDirectoryList; }
            set
            {
                // Compares by reference, so assigning the same list instance again raises no
                // notification, while a new list with equal contents does.
                if (ReferenceEquals(workingDirectoryList, value))
                    return;
                workingDirectoryList = value;
                OnPropertyChanged(nameof(WorkingDirectoryList));
            }
        }
        public WorkingDirectory SelectedWorkingDirectory
        {
            get { return selectedWorkingDirectory; }
            set
            {
                // Raises a notification on every assignment, even when the value is unchanged.
                selectedWorkingDirectory = value;
                OnPropertyChanged(nameof(SelectedWorkingDirectory));
            }
        }
        public bool WorkingDirsEnabled
        {
            get { return bWorkDirsEnabled; }
            set
            {
                if (bWorkDirsEnabled == value)
                    return;
                bWorkDirsEnabled = value;
                OnPropertyChanged(nameof(WorkingDirsEnabled));
            }
        }
        public string TemplateName
        {
            get { return templateName; }
            set
            {
                if (templateName == value)
                    return;
                templateName = value;
                OnPropertyChanged(nameof(TemplateName));
                // NameSpecified has no backing field, so its change is raised here whenever the
                // name changes.
                OnPropertyChanged(nameof(NameSpecified));
            }
        }
        public bool NameSpecified
        {
            get
            {
                // Whitespace-only names count as not specified; for example "  " gives false.
                return !string.IsNullOrWhiteSpace(TemplateName);
            }
        }
        public string TemplateTitle
        {
            get { return templateTitle; }
            set
            {
                if (templateTitle == value)
                    return;
                templateTitle = value;
                OnPropertyChanged(nameof(TemplateTitle));
            }
        }

        public ApplicationSettings ApplicationSettings
        {
            get { return applicationSettings; }
            set 
            { 
                applicationSettings = value;
                OnPropertyChanged(nameof(ApplicationSettings));
            }
        }

        public string StrFolder
        {
            get { return strFolder; }
            set
            {
                if (strFolder == value)
                    return;
                strFolder = value;
                OnPropertyChanged(nameof(StrFolder));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings always receive
                // the same instance; the other command properties follow the same pattern.
                return showHelpCommand ??
                    (showHelpCommand = new RelayCommand(() =>
                    {
                        ShowHelp();
                    }));
            }
        }
        public RelayCommand OKButtonCommand
        {
            get
            {
                return okButtonCommand ??
                    (okButtonCommand = new RelayCommand(() =>
                    {
                        OkButtonClick();
                    }));
            }
        }
        public RelayCommand WindowLoaded
        {
            get
            {
                return windowLoaded ??
                    (windowLoaded = new RelayCommand(() =>
                    {
                        WinLoaded();
                    }));
            }
        }
        public RelayCommand FolderPathDblClkCommand
        {
            get
            {
                return folderPathDblClkCommand ??
                    (folderPathDblClkCommand = new RelayCommand(() =>
                    {
                        OpenFolderPath();
                    }));
            }
        }
        #endregion

        public void ParameterInfo(WindowParameterPasser p)
        {
            this.parentWindowInfo = new WindowParameterPasser();
            parentWindowInfo = p;
            // p must carry non-null ApplicationSettings, because its TemplatesFolderPath is read
            // on the next line.
            this.ApplicationSettings = p.ApplicationSettings;
            // For example, an empty TemplatesFolderPath gives true and lets the user pick a
            // working directory.
            WorkingDirsEnabled = string.IsNullOrEmpty(this.ApplicationSettings.TemplatesFolderPath);
        }

        private void WinLoaded()
        {
            // Any value other than "Section" gets the SI document title.
            if (this.parentWindowInfo.SectionorSIDoc == "Section")
            {
                this.WinTitle = "New Section Template";
            }
            else
            {
                this.WinTitle = "New SI Document Template";
            }

            //set the foldername to templates folder and the list contains only its content
            if (this.parentWindowInfo.SectionorSIDoc == "SIDoc"
                && !string.IsNullOrEmpty(ApplicationSettings.TemplatesFolderPath) )
            {
                this.StrFolder = "Folder:";
                // Replaces whatever list was bound with one entry. With TemplatesFolderPath "C:\T"
                // its path is "C:\T\wFormat", the same folder CreateFile writes to.
                WorkingDirectory wDir = new WorkingDirectory();
                wDir.Name = "Template Folder";
                wDir.Path = Path.Combine(ApplicationSettings.TemplatesFolderPath, "wFormat");
                this.WorkingDirectoryList = new List<WorkingDirectory> { wDir };
                this.SelectedWorkingDirectory = wDir;
                return;
            }
            else
            {
                this.StrFolder = "Working Directory:";
                // Expects WorkingDirectoryList to be populated already, since it is not built
                // here. The first default directory wins and stops the loop. A directory whose
                // path is contained in the selected project's path is selected, but the loop keeps
                // going, so a later match or a later default replaces it. For example, [A
                // containing the project path, B default] ends with B selected.
                foreach (WorkingDirectory workingDirectory in WorkingDirectoryList)
                {
                    if (workingDirectory.IsDefaultDirectory)
                    {
                        this.SelectedWorkingDirectory = workingDirectory;
                        break;
                    }
                    else if (parentWindowInfo.SelectedProject != null
                        && parentWindowInfo.SelectedProject.Path != null
                        && parentWindowInfo.SelectedProject.Path.Contains(workingDirectory.Path))
                    {
                        SelectedWorkingDirectory = workingDirectory;
                    }
                }
            }
        }

        /// <summary>
        /// Passes this view model as the owner of the message box.
        /// </summary>
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        private void OkButtonClick()
        {
            List<Msg> msgs;
            // ValidateData fills the message list and has already shown it, so only the boolean is
            // used here.
            var result = ValidateData(out msgs);
            if (result)
            {
                result = CreateFile();
                {
                    if (result)
                    {
                        // Passing true reports a successful finish to the base class; on any
                        // failure the dialog stays open for another try.
                        OnRequestClose(true);
                    }
                }
            }  
        }

        private void ShowHelp()
        {
            try
            {
                // Errors while opening help are reported in a message box instead of escaping the
                // command.
                new HelpRepository().ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.WindowIDNewSiDocTemplate);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OpenFolderPath()
        {
            // Hands the directory path to the shell to open, which requires a selected working
            // directory.
            System.Diagnostics.Process.Start(SelectedWorkingDirectory.Path);
        }

        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();

            string strMsg = string.Empty;

            // A non-empty result is treated as the error text for an unacceptable name.
            strMsg = TemplateName.ValidateFileName();
            if (!String.IsNullOrEmpty(strMsg))
            {
                listMsgs.Add(new Msg(strMsg, MsgCategory.Error));
            }
            // In the templates-folder case WinLoaded preselects the single entry, so this mainly
            // applies to the working-directory list.
            if (SelectedWorkingDirectory == null)
            {
                listMsgs.Add(new Msg("Please select a working directory.", MsgCategory.Error));
            }
            
            string messages = string.Empty;
            // All errors are joined into one message box rather than shown one at a time.
            foreach (Msg msg in listMsgs)
            {
                messages += msg.Message;
                if (messages.Length > 0) messages += "\n";
            }

            if (!String.IsNullOrEmpty(messages))
            {
                dialogService.ShowMessageBox(this, messages, "New SI Document Template", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // True only when no error was collected.
            return listMsgs.Count <= 0;
        }


        private bool CreateFile()
        {
            bool bSuccess = true;
            string fullFileName = string.Empty;
            string fileName = TemplateName + ".tpl";

            // without a templates folder, the template is placed in the working directory's Template\wFormat subfolder
            //, else it is placed in the templates folder's wFormat subfolder
            if (string.IsNullOrEmpty(ApplicationSettings.TemplatesFolderPath))
            {
                // For example, working directory "D:\Jobs" and name "Spec1" give
                // "D:\Jobs\Template\wFormat\Spec1.tpl".
                string subFolder = "Template" + "\\" + "wFormat" + "\\" + fileName;
                fullFileName = Path.Combine(SelectedWorkingDirectory.Path, subFolder);
            }
            else
            {
                // For example, templates folder "C:\T" and name "Spec1" give
                // "C:\T\wFormat\Spec1.tpl".
                fullFileName = Path.Combine(Path.Combine(ApplicationSettings.TemplatesFolderPath, "wFormat"), fileName);
            }

            // if does not exist then create it
            if (!CheckFileExists(fullFileName))
            {
                // create the file
                var repository = new TemplateRepository();
                // The repository's result becomes the return value; the name and title are passed
                // through as entered.
                bSuccess = repository.CreateNewSiDocument(fullFileName, TemplateName, TemplateTitle);
            }
            else
            {
                // An existing file is never overwritten. CheckFileExists has already told the
                // user, and returning false keeps the dialog open.
                bSuccess = false;
            }
            return bSuccess;
        }
        
        private bool CheckFileExists(string fullPath)
        {
            bool bExists = false;

            // Shows the error itself before returning true, so CreateFile does not need to report
            // the conflict.
            if (File.Exists(fullPath))
            {
                bExists = true;
                string message = "A template named " + this.TemplateName + " already exists in the destination Working Directory " + this.SelectedWorkingDirectory.Path;
                message += "\n\nPlease enter a different template name or choose a different Working Directory.";
                dialogService.ShowMessageBox(this , message,
                            "New SI Document Template", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return bExists;
        }
    }
}
