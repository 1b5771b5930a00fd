/*
 * Backs a dialog titled for deleting software CRs from a chosen working directory. The constructor
 * fills DirectoryList from the active working directories, preselects the default one, and fixes
 * the title and help topic. Help failures are shown in an error box instead of propagating.
 * ParameterInfo only stores what the parent window passes in.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class DeleteWDCRViewModel : DialogViewModelBase
    {
        #region Private Variable Declarations

        private const string RegistrySettingHive = @"Software\SpecsIntact\FrontEnd";

        private IDialogService dialogService;
        private IHelpRepository helpRepository;
  
        private RelayCommand showHelpCommand;

        private ObservableCollection<WorkingDirectory> directoryList;

        private WindowParameterPasser parentWindowInfo;

        private WorkingDirectory selectedDirectory;

        private string dialogTitle;

        public DeleteWDCRViewModel() : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        public DeleteWDCRViewModel(IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;

            // An empty list is assigned first so DirectoryList is never null;
            // LoadWorkingDirectories then replaces it.
            DirectoryList = new ObservableCollection<WorkingDirectory>();
            this.DialogTitle = "Delete Software CRs from Working Directory";
            LoadWorkingDirectories();
         
            // Set after loading; the help command reads whatever value this holds when it is
            // invoked, so a caller may override it.
            ContextHelpId = ContextHelpID.WSDeleteSwCRs;
        }

        #endregion  //Private Variable Declaration
        #region Public Properties

        public ContextHelpID ContextHelpId { get; set; }

        /// <summary>
        /// The setter has no equality check, so every assignment raises a notification and bindings
        /// pick up the new collection.
        /// </summary>
        public ObservableCollection<WorkingDirectory> DirectoryList
        {
            get
            {
                return directoryList;
            }
            set
            {
                directoryList = value;
                OnPropertyChanged("DirectoryList");
            }
        }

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

        public string DialogTitle
        {
            get
            {
                return dialogTitle;
            }
            set
            {
                // An unchanged title raises no notification.
                if (dialogTitle == value)
                {
                    return;
                }
                dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }


        #endregion // Public Properties

        #region Commands

        public RelayCommand ShowHelpCommand
        {
            get
            {
                // The command is created on first access and cached, so bindings share one
                // instance.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }


        #endregion // Commands


        #region Methods

        public void ParameterInfo(WindowParameterPasser p)
        {
            parentWindowInfo = p;
        }

        public void LoadWorkingDirectories()
        {
            // Creates its own repository and reads only active directories; calling this again
            // rebuilds the list and resets the selection.
            List<WorkingDirectory> wds = new WorkingDirectoryRepository().GetActive();
            DirectoryList = new ObservableCollection<WorkingDirectory>(wds);
            // Picks the first directory flagged as default, or null when none is flagged, which
            // leaves nothing selected.
            this.SelectedDirectory = wds.FirstOrDefault(y => y.IsDefaultDirectory == true);
        }

        public void ShowHelp()
        {
            try
            {
                // Passes this view model's window handle so help opens for this dialog's window.
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpId);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK,
                             MessageBoxImage.Error);
            }

        }
        private void InitializeProjectSettings()
        {
        }
        #endregion //Methods
    }
}
