/*
 * Backs up SI documents into a zip archive in a user-chosen folder. Depending on IsSupplemental,
 * the archive holds either the templates selected from every active working directory, or the
 * single supplemental reference file named in the registry. The constructor loads the backup
 * folder and supplemental settings. LoadSectionTemplates fills TemplateList when the parent dialog
 * selects this tab. SaveArchive gathers the selection, asks how to handle an existing archive,
 * compresses, and saves the backup folder setting on success. It returns the archive name, or an
 * empty string when nothing was written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// This class defines the BackupSIDocViewModel class
    /// </summary>
    public class BackupSIDocViewModel : ViewModelBase
    {
        #region Member Variables

        /// <summary>
        /// Set by the parent dialog when this tab is selected; it has a private getter and raises
        /// no property change.
        /// </summary>
        private BackupRestoreViewModel parent;
        private IApplicationSettingRepository applicationSettingRepository;
        private IBackupRepository backupRepository;
        private IDialogService dialogService;
        private RelayCommand destinationPathCommand;
        private string backupPath;
        /// <summary>
        /// Backup folder as loaded; SaveSettings compares against it so the setting is written only
        /// when the folder changed.
        /// </summary>
        private string originalBackupPath;
        /// <summary>
        /// Executable name and version of the running assembly, passed along to the compression
        /// step.
        /// </summary>
        private string assemblyName;
        private Version runningVersion;
        private bool supplementalRefFileIsChecked;
        private bool supplementalRefFileIsEnabled;
        private ITemplateRepository templateRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the BackupSIDocViewModel class.
        /// </summary>
        public BackupSIDocViewModel()
            : this(new ApplicationSettingRepository(), new TemplateRepository(), new BackupRepository(), ServiceLocator.Resolve<IDialogService>()) { }


        /// <summary>
        /// Initializes a new instance of the BackupSIDocViewModel class.
        /// </summary>
        /// <param name="applicationSettingRepository">Application setting repository</param>
        /// <param name="templateRepository">Template repository</param>
        /// <param name="backupRepository">Backup repository</param>
        /// <param name="dialogService">Dialog/Messagebox service</param>
        public BackupSIDocViewModel(IApplicationSettingRepository applicationSettingRepository, ITemplateRepository templateRepository, IBackupRepository backupRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.backupRepository = backupRepository;
            this.dialogService = dialogService;
            this.templateRepository = templateRepository;

            this.TemplateList = new ObservableCollection<Template>();

            this.LoadSettings();
            // The checked flag starts false, so this turns supplemental mode on only when a
            // supplemental reference file exists. Otherwise the setter returns early and no
            // templates are loaded here.
            this.IsSupplemental = this.SupplementalRefFileIsEnabled;
        }
        #endregion
        
        #region Accessor Properties

        /// <summary>
        /// Property to contain the parent of this UserControl
        /// </summary>
        public BackupRestoreViewModel Parent
        {
            private get { return this.parent; }
            set
            {
                if (this.parent == value)
                {
                    return;
                }

                this.parent = value;
            }
        }

        public ObservableCollection<Template> TemplateList { get; set; }

        /// <summary>
        /// Getter and setter for BackupPath property
        /// </summary>
        public string BackupPath
        {
            get { return this.backupPath; }
            set
            {
                if (this.backupPath == value)
                {
                    return;
                }

                this.backupPath = value;
                this.OnPropertyChanged("BackupPath");
            }
        }

        /// <summary>
        /// Getter and setter for IsSupplemental property
        /// </summary>
        public bool IsSupplemental
        {
            get { return this.supplementalRefFileIsChecked; }
            set
            {
                if (this.supplementalRefFileIsChecked == value)
                {
                    return;
                }

                this.supplementalRefFileIsChecked = value;

                // Unchecking rebuilds the template list. Checking leaves it as is, since
                // SaveArchive ignores it in supplemental mode.
                if (!this.supplementalRefFileIsChecked) // rebuild the list view with the section templates.
                {
                    this.LoadSectionTemplates();
                }

                this.OnPropertyChanged("IsSupplemental");
            }
        }

        /// <summary>
        /// Getter for the Supplemental Reference File is Enable property.
        /// </summary>
        public bool SupplementalRefFileIsEnabled
        {
            get
            {
                return this.supplementalRefFileIsEnabled;
            }

            set
            {
                if (this.supplementalRefFileIsEnabled == value)
                {
                    return;
                }

                this.supplementalRefFileIsEnabled = value;
                this.OnPropertyChanged("SupplementalRefFileIsEnabled");
            }
        }
        #endregion

        #region Command Properties

        /// <summary>
        /// Gets the DestinationPathCommand command.
        /// </summary>
        public RelayCommand DestinationPathCommand
        {
            get
            {
                return this.destinationPathCommand ?? (this.destinationPathCommand = new RelayCommand(() => this.DestinationPathSelect()));
            }

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A method to load the saved settings for all the parameters.
        /// </summary>
        public void LoadSettings()
        {
            // Falls back to the user's Personal (My Documents) folder when no backup folder is
            // saved.
            this.BackupPath = this.applicationSettingRepository.GetSingleSetting("Backup Dir").ToString();
            if (string.IsNullOrEmpty(this.BackupPath))
            {                
                this.BackupPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            this.originalBackupPath = this.BackupPath;

            Assembly running = Assembly.GetExecutingAssembly();
            this.runningVersion = running.GetName().Version;
            this.assemblyName = running.GetName().Name + ".exe";

            string registryValue = this.applicationSettingRepository.GetSingleRegistrySetting("Supp Ref Path", @"Software\SpecsIntact\FrontEnd\Settings", string.Empty);
            // The supplemental option is enabled only when the registry path points to an existing
            // file.
            this.SupplementalRefFileIsEnabled = System.IO.File.Exists(registryValue);
        }

        /// <summary>
        /// Actions to select a destination save path for files to be stored.
        /// </summary>
        public void DestinationPathSelect()
        {
            try
            {
                // The folder browser opens at the current backup path. An empty result, meaning
                // cancelled, or the same path leaves BackupPath unchanged.
                string path = new SIExtendWrapper().BrowseForFolder(this.BackupPath, false, false);

                if (!string.IsNullOrEmpty(path) && this.BackupPath != path)
                {
                    this.BackupPath = path;
                }
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Selecting Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
            }            
        }

        /// <summary>
        /// A method to load the Section Template list which are the templates to be stored in the backup zip.
        /// </summary>
        public void LoadSectionTemplates()
        {
            UIHelper.SetBusyState();

            // Clears the old collection first, so a view still bound to it empties, then builds a
            // new list.
            this.TemplateList.Clear();

            List<Template> lstTplts = new List<Template>();
            // Collects SI documents from each active working directory in order. Duplicates across
            // directories stay in this list and are removed by name when archiving.
            List<WorkingDirectory> lstWkdir = new WorkingDirectoryRepository().GetAll().Where(y => y.IsActive).ToList();
            foreach (WorkingDirectory wd in lstWkdir)
            {
                lstTplts.AddRange(this.templateRepository.GetSIDocuments(wd.Path, true));
            }

            this.TemplateList = new ObservableCollection<Template>(lstTplts);

            // TemplateList is a plain auto-property, so the change is raised here for bindings to
            // pick up the new collection.
            this.OnPropertyChanged("TemplateList");
        }
       
        /// <summary>
        /// A method to save or re-save application settings and properties. 
        /// </summary>
        public void SaveSettings(bool isOK)
        {
            // Writes the backup folder only when isOK is true and the folder differs from the one
            // loaded, so a cancel never saves it.
            if (isOK && this.originalBackupPath != this.BackupPath)
            {
                this.applicationSettingRepository.SaveSingleSetting("Backup Dir", this.BackupPath);
            }
        }

        /// <summary>
        /// A method to actually save the list of selected Templates into a compressed archive
        /// </summary>
        public string SaveArchive()
        {
            // Supplemental mode writes "SUPP_S.ZIP" holding the one registry file, and nothing if
            // that file no longer exists. Otherwise it writes "SECTION_T.ZIP" holding the selected
            // templates.
            bool executeBackup = true;
            string archiveName = "SECTION_T.ZIP";
            List<Template> tmpLstTplts = new List<Template>();
            if (this.IsSupplemental)
            {
                archiveName = "SUPP_S.ZIP";

                // This should be a file so get it from the registry setting.
                string registryValue = this.applicationSettingRepository.GetSingleRegistrySetting("Supp Ref Path", @"Software\SpecsIntact\FrontEnd\Settings", string.Empty);
                if (System.IO.File.Exists(registryValue))
                {
                    Template tempTemplate = new Template();
                    tempTemplate.Path = registryValue;
                    tempTemplate.Name = System.IO.Path.GetFileNameWithoutExtension(registryValue);
                    tmpLstTplts.Add(tempTemplate);
                }
            }
            else
            {
                foreach (Template item in this.TemplateList)
                {
                    if (item.IsSelected)
                    {
                        // Keeps only the first selected template with a given name. For example,
                        // two selected "A" templates from different directories produce one entry.
                        int index = tmpLstTplts.FindIndex(y => y.Name == item.Name);
                        if (index < 0)
                        {
                            tmpLstTplts.Add(item);
                        }
                    }
                }
            }

            // When the archive already exists, the backup waits for the user's choice. It asks for
            // an alternative name and offers overwrite or create new; the third argument passes
            // !IsSupplemental through.
            if (System.IO.File.Exists(System.IO.Path.Combine(this.BackupPath, archiveName)))
            {
                executeBackup = false;
                string filename = this.backupRepository.GetValidFilename(this.BackupPath, archiveName, !this.IsSupplemental);
                if (!string.IsNullOrEmpty(filename))
                {
                    var options = new TaskDialogInterop.TaskDialogOptions()
                    {
                        MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Warning,
                        AllowDialogCancellation = true,
                        CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.Close,
                        CommandButtons = new string[] { string.Format("Overwrite Archive\nUse {0}", archiveName), string.Format("Create New\nUse {0} instead.", filename) },
                        Title = "Backup SI Documents",
                        MainInstruction = "Archive File Already Exists",
                        Content = string.Format("The backup archive {0} already exists. Do you want to overwrite the file or keep the existing archive and create a new archive?", archiveName)
                    };

                    // executeBackup is read right after this call, so the choice made in the
                    // callback counts only if it runs before ShowTaskDialog returns. Button 0
                    // overwrites the existing name and button 1 switches to the suggested name.
                    // Closing without a button leaves executeBackup false.
                    this.dialogService.ShowTaskDialog(this, options, (tdResult) =>
                    {
                        if (tdResult.CommandButtonResult.HasValue)
                        {
                            executeBackup = true;
                            if (tdResult.CommandButtonResult.Value == 1) // create new
                            {
                                archiveName = filename;
                            }
                        }
                    });
                }
                else
                {
                    executeBackup = false;
                    this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error trying to determine a valid filename.  Please contact SpecsIntact support.", "Error Creating Backup", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // With no valid alternative name, nothing is written and an empty string is
                    // returned.
                    archiveName = string.Empty;
                }
            }

            if (executeBackup)
            {
                UIHelper.SetBusyState();

                ReturnValues rtn = this.backupRepository.CompressTemplateList(tmpLstTplts, archiveName, this.BackupPath, this.assemblyName, this.runningVersion.ToString());
                if (rtn == ReturnValues.OK)
                {
                    // The backup folder is saved only after a successful compression.
                    this.SaveSettings(true);
                }
                else
                {
                    this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error compressing the template backup file, and did not create the backup successfully.  Please contact SpecsIntact support.", "Error Creating Backup", MessageBoxButton.OK, MessageBoxImage.Hand);
                    archiveName = string.Empty;
                }
            }
            else
            {
                // A declined or closed overwrite prompt returns an empty string, which the parent
                // dialog treats as a failed backup.
                return string.Empty;
            }

            return archiveName;
        }

        #endregion
    }
}
