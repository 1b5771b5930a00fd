/*
 * Drives the dialog that backs up one Master or Job into a ZIP archive in a chosen folder. The
 * constructor stores the repositories and then calls LoadSettings, which reads the saved backup
 * folder and the running assembly's name and version. LoadTreeItems fills ProjectList with active
 * Masters or Jobs, or only selects one if the list already has items. Assigning SelectedProject
 * runs SelectProject, which looks in the project's folders to decide which file categories can be
 * backed up and ticks them. SaveArchive builds the archive name, asks the user what to do if that
 * file already exists, compresses the chosen categories, and on success stores the folder as the
 * new default.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Every property setter below returns early when the value is unchanged, so PropertyChanged is
    /// raised only on a real change.
    /// </summary>
    public class BackupMasterViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private ITreeViewRepository treeviewRepository;
        private IApplicationSettingRepository applicationSettingRepository;
        private IBackupRepository backupRepository;
        private IDialogService dialogService;

        /// <summary>
        /// Set only through Parent, whose getter is private, so only this class can read it back.
        /// </summary>
        private BackupRestoreViewModel parent;

        /// <summary>
        /// Created on first read of DestinationPathCommand and then reused.
        /// </summary>
        private RelayCommand destinationPathCommand;

        #region Constructor

        /// <summary>
        /// Builds concrete repositories and an empty project list, so the first LoadTreeItems call
        /// will fill the list from the data stores.
        /// </summary>
        public BackupMasterViewModel() : this(new TreeViewRepository(), new ApplicationSettingRepository(), new BackupRepository(), new System.Collections.ObjectModel.ObservableCollection<Project>(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// A non-empty projList makes LoadTreeItems skip loading and only pick the matching item.
        /// </summary>
        public BackupMasterViewModel(System.Collections.ObjectModel.ObservableCollection<Project> projList) : this(new TreeViewRepository(), new ApplicationSettingRepository(), new BackupRepository(), projList, ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// LoadSettings runs last because it reads from applicationSettingRepository, which has to
        /// be assigned first.
        /// </summary>
        public BackupMasterViewModel(ITreeViewRepository treeviewRepository, IApplicationSettingRepository applicationSettingRepository, IBackupRepository backupRepository,
                                     System.Collections.ObjectModel.ObservableCollection<Project> projList, IDialogService dialogService)
        {
            this.treeviewRepository = treeviewRepository;
            this.applicationSettingRepository = applicationSettingRepository;
            this.backupRepository = backupRepository;
            // The caller's collection is stored by reference, so Masters added in LoadTreeItems
            // also appear in it; the Job branch replaces it with a new collection instead.
            ProjectList = projList;
            this.dialogService = dialogService;

            LoadSettings();
        }

        #endregion Constructor

        #region Properties

        public BackupRestoreViewModel Parent
        {
            private get { return parent; }
            set
            {
                if (parent == value) { return; }
                parent = value;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<Project> ProjectList { get; set; }

        private Project selectedProject;

        /// <summary>
        /// SelectProject runs before the change notification, so the enable and check flags already
        /// describe the new project when bindings react.
        /// </summary>
        public Project SelectedProject
        {
            get { return selectedProject; }
            set
            {
                if (selectedProject == value) { return; }
                selectedProject = value;
                SelectProject();
                OnPropertyChanged("SelectedProject");
            }
        }

        private string backupText;

        public string BackupText
        {
            get { return backupText; }
            set
            {
                if (backupText == value) { return; }
                backupText = value;
                OnPropertyChanged("BackupText");
            }
        }

        private string backupPath;

        public string BackupPath
        {
            get { return backupPath; }
            set
            {
                if (backupPath == value) { return; }
                backupPath = value;
                OnPropertyChanged("BackupPath");
            }
        }

        /// <summary>
        /// Holds BackupPath as it was after LoadSettings; SaveSettings compares against it to
        /// decide whether to write the setting.
        /// </summary>
        private string originalBackupPath;
        /// <summary>
        /// Set in LoadSettings to the executing assembly's name plus ".exe" and passed to
        /// CompressFolder along with runningVersion.
        /// </summary>
        private string assemblyName;

        private string jobOrMasterTooltipText;

        public string JobOrMasterTooltipText
        {
            get { return jobOrMasterTooltipText; }
            set
            {
                if (jobOrMasterTooltipText == value) { return; }
                jobOrMasterTooltipText = value;
                OnPropertyChanged("JobOrMasterTooltipText");
            }
        }

        private Version runningVersion;

        /// <summary>
        /// Each *Checked flag is reset to its matching *IsEnabled value in SelectProject, and
        /// GetSelectedOptions reads only the *Checked flags.
        /// </summary>
        private bool processedFilesChecked;

        public bool ProcessedFilesChecked
        {
            get { return processedFilesChecked; }
            set
            {
                if (processedFilesChecked == value) { return; }
                processedFilesChecked = value;
                OnPropertyChanged("ProcessedFilesChecked");
            }
        }

        private bool pdfFilesChecked;

        public bool PdfFilesChecked
        {
            get { return pdfFilesChecked; }
            set
            {
                if (pdfFilesChecked == value) { return; }
                pdfFilesChecked = value;
                OnPropertyChanged("PdfFilesChecked");
            }
        }

        private bool wordFilesChecked;

        public bool WordFilesChecked
        {
            get { return wordFilesChecked; }
            set
            {
                if (wordFilesChecked == value) { return; }
                wordFilesChecked = value;
                OnPropertyChanged("WordFilesChecked");
            }
        }

        private bool exportFilesChecked;

        public bool ExportFilesChecked
        {
            get { return exportFilesChecked; }
            set
            {
                if (exportFilesChecked == value) { return; }
                exportFilesChecked = value;
                OnPropertyChanged("ExportFilesChecked");
            }
        }

        private bool otherFilesChecked;

        public bool OtherFilesChecked
        {
            get { return otherFilesChecked; }
            set
            {
                if (otherFilesChecked == value) { return; }
                otherFilesChecked = value;
                OnPropertyChanged("OtherFilesChecked");
            }
        }

        /// <summary>
        /// The *IsEnabled flags are computed in SelectProject from whether the project's folders
        /// hold matching files.
        /// </summary>
        private bool processedFilesIsEnabled;

        public bool ProcessedFilesIsEnabled
        {
            get { return processedFilesIsEnabled; }
            set
            {
                if (processedFilesIsEnabled == value) { return; }
                processedFilesIsEnabled = value;
                OnPropertyChanged("ProcessedFilesIsEnabled");
            }
        }

        private bool wordFilesIsEnabled;

        public bool WordFilesIsEnabled
        {
            get { return wordFilesIsEnabled; }
            set
            {
                if (wordFilesIsEnabled == value) { return; }
                wordFilesIsEnabled = value;
                OnPropertyChanged("WordFilesIsEnabled");
            }
        }

        private bool pdfFilesIsEnabled;

        /// <summary>
        /// The property name is spelled PDF here but Pdf in PdfFilesChecked, so bindings must use
        /// each spelling exactly.
        /// </summary>
        public bool PDFFilesIsEnabled
        {
            get { return pdfFilesIsEnabled; }
            set
            {
                if (pdfFilesIsEnabled == value) { return; }
                pdfFilesIsEnabled = value;
                OnPropertyChanged("PDFFilesIsEnabled");
            }
        }

        private bool exportFilesIsEnabled;

        public bool ExportFilesIsEnabled
        {
            get { return exportFilesIsEnabled; }
            set
            {
                if (exportFilesIsEnabled == value) { return; }
                exportFilesIsEnabled = value;
                OnPropertyChanged("ExportFilesIsEnabled");
            }
        }

        private bool otherFilesIsEnabled;

        public bool OtherFilesIsEnabled
        {
            get { return otherFilesIsEnabled; }
            set
            {
                if (otherFilesIsEnabled == value) { return; }
                otherFilesIsEnabled = value;
                OnPropertyChanged("OtherFilesIsEnabled");
            }
        }

        #region Relay Commands

        public RelayCommand DestinationPathCommand
        {
            get
            {
                return destinationPathCommand ?? (destinationPathCommand = new RelayCommand(() => DestinationPathSelect()));
            }
        }

        #endregion Relay Commands

        #endregion Properties

        #region Methods

        public void LoadSettings()
        {
            // An empty stored setting falls back to the user's Personal folder, so BackupPath is
            // not left empty after loading.
            BackupPath = applicationSettingRepository.GetSingleSetting("Backup Dir").ToString();
            if (string.IsNullOrEmpty(BackupPath))
            {
                BackupPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            originalBackupPath = BackupPath;
            // The version and name come from the executing assembly and are recorded with every
            // archive by CompressFolder.
            Assembly runningAssembly = Assembly.GetExecutingAssembly();
            runningVersion = runningAssembly.GetName().Version;

            assemblyName = runningAssembly.GetName().Name + ".exe";
        }

        public void DestinationPathSelect()
        {
            try
            {
                SIExtendWrapper siWrapper = new SIExtendWrapper();
                // The browser opens at the current BackupPath; an empty result or the same path
                // leaves BackupPath and its notification untouched.
                string result = siWrapper.BrowseForFolder(BackupPath, false, false);

                if (!string.IsNullOrEmpty(result) && BackupPath != result) { BackupPath = result; }
            }
            catch (Exception ex)
            {
                // Any failure while browsing is shown as an error box rather than propagated to
                // the command binding.
                dialogService.ShowMessageBox(this, ex.Message, "Error Selecting Folder", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A selectedIndex of 0 means Masters and 1 means Jobs; any other value sets the Job prompt
        /// texts but loads nothing.
        /// </summary>
        public void LoadTreeItems(string treeItemName, int selectedIndex)
        {
            UIHelper.SetBusyState();

            JobOrMasterTooltipText = selectedIndex == 0 ? "Please choose a Master to back up" : "Please choose a Job to back up";
            BackupText = selectedIndex == 0 ? "Please select a Master to back up" : "Please select a Job to back up";

            // Loading happens only when the list is empty; otherwise the existing items are reused
            // and only the selection is set.
            if (ProjectList.Count() < 1)
            {
                ProjectList.Clear();
                switch (selectedIndex)
                {
                    case 0:
                        MasterRepository masterRepository = new MasterRepository();
                        // Only active Masters are listed, ordered by name, and each is refreshed
                        // from GetMaster so specifier, create date and title are filled in.
                        foreach (Master item in masterRepository.GetAll().Where(y => y.IsActive).OrderBy(y => y.Name))
                        {
                            Master record = masterRepository.GetMaster(item.Name);

                            item.MainSpecifier = record.MainSpecifier;
                            item.CreateDate = record.CreateDate;
                            item.Title = record.Title;

                            // A match sets SelectedProject before the item is added, so
                            // SelectProject runs on it while it is not yet in ProjectList.
                            if (treeItemName != null && treeItemName == item.Name)
                            {
                                item.IsSelected = true;
                                SelectedProject = item;
                            }
                            ProjectList.Add(item);
                        }
                        break;
                    case 1:
                        BackupText = "Please select a job to back up";
                        WorkingDirectoryRepository workingDirectoryRepository = new WorkingDirectoryRepository();
                        JobRepository jobRepository = new JobRepository();
                        List<Project> jobList = new List<Project>();
                        // Jobs are collected from every active working directory; since each name
                        // match assigns SelectedProject, a name found in two directories ends up
                        // selecting the last one visited.
                        foreach (WorkingDirectory wdItem in workingDirectoryRepository.GetAll().Where(y => y.IsActive))
                        {
                            foreach (Job item in jobRepository.GetAll(wdItem.Path))
                            {
                                Job record = jobRepository.GetByNameandPath(item.Name, item.Path, true);

                                item.Title = record.Title;
                                item.MainSpecifier = record.MainSpecifier;
                                item.CreateDate = record.CreateDate;
                                item.ReviewStatusIndex = record.ReviewStatusIndex;
                                item.AmendmentLevel = record.AmendmentLevel;

                                if (treeItemName != null && treeItemName == item.Name)
                                {
                                    item.IsSelected = true;
                                    SelectedProject = item;
                                }
                                jobList.Add(item);
                            }
                        }
                        // The list is replaced rather than filled, and ProjectList has no
                        // notifying setter, so the explicit OnPropertyChanged is what makes
                        // bindings see it.
                        ProjectList = new System.Collections.ObjectModel.ObservableCollection<Project>(jobList.OrderBy(y => y.Name));
                        OnPropertyChanged("ProjectList");
                        break;

                }
            }
            else
            {
                if (!string.IsNullOrEmpty(treeItemName))
                {
                    // FirstOrDefault gives null when no name matches, which clears the selection
                    // and leaves every category disabled.
                    SelectedProject = ProjectList.FirstOrDefault(y => y.Name == treeItemName);
                }
            }
        }

        /// <summary>
        /// Writes only when the caller confirmed and the path differs from the value loaded at
        /// startup; originalBackupPath is not updated here, so later calls with the same new path
        /// write again.
        /// </summary>
        public void SaveSettings(bool isOK)
        {
            if (isOK && originalBackupPath != BackupPath)
            {
                applicationSettingRepository.SaveSingleSetting("Backup Dir", BackupPath);
            }
        }

        public string SaveArchive()
        {
            bool executeBackup = true;
            string suggestedArchiveName;
            bool isJob = SelectedProject is Job;
            // Example: a Job named "Hospital" gives "HOSPITAL_J.ZIP" and a Master with that name
            // gives "HOSPITAL_M.ZIP". Assumes SelectedProject is not null.
            string archiveName = string.Format("{0}_{1}.ZIP", SelectedProject.Name.ToUpper(), isJob ? "J" : "M");

            // When the file already exists the backup is held back until the user picks one of the
            // two command buttons.
            if (File.Exists(Path.Combine(BackupPath, archiveName)))
            {
                executeBackup = false;
                // The repository proposes a different file name in the same folder; an empty
                // result is treated as failure below.
                suggestedArchiveName = backupRepository.GetValidFilename(BackupPath, archiveName, SelectedProject.Name, isJob);

                if (!string.IsNullOrEmpty(suggestedArchiveName))
                {
                    var taskDialogOptions = new TaskDialogInterop.TaskDialogOptions
                    {
                        MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Warning,
                        AllowDialogCancellation = true,
                        CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.OKCancel,
                        CommandButtons = new string[] { string.Format("Overwrite Archive\nUse {0}.", archiveName), string.Format("Create New\nUse {0} instead.", suggestedArchiveName) },
                        Title = $"Backup {(isJob ? "Job" : "Master")}",
                        MainInstruction = "Archive File Already Exists",
                        Content = $"The backup archive {archiveName} already exists. Do you want to overwrite the file or keep the existing archive and create a new archive?"
                    };

                    // executeBackup is read right after this call, so the choice only counts if
                    // the callback has run by the time ShowTaskDialog returns. OK, Cancel or
                    // closing the dialog leaves CommandButtonResult empty and nothing is written.
                    dialogService.ShowTaskDialog(this, taskDialogOptions, tdResult =>
                    {
                        if (tdResult.CommandButtonResult.HasValue)
                        {
                            executeBackup = true;
                            // Button index 0 is "Overwrite Archive" and keeps the original name;
                            // index 1 is "Create New" and switches to the suggested name.
                            if (tdResult.CommandButtonResult.Value == 1) { archiveName = suggestedArchiveName; }
                        }
                    });
                }
                else
                {
                    dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error attempting to get a valid filename for the backup.  Please contact SpecsIntact support.",
                        "Error Creating Backup", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Nothing is written in this case, and the method returns an empty string.
                    archiveName = string.Empty;
                    executeBackup = false;
                }
            }

            if (executeBackup)
            {
                UIHelper.SetBusyState();

                // The category flags come from the check boxes, not from the enable flags, so an
                // enabled but unticked category is left out.
                BackupSelections optionsSelected = GetSelectedOptions();

                // On success the folder is saved as the new default backup location; on failure an
                // empty name is returned, so callers see an empty string for both cancel and
                // failure.
                if (backupRepository.CompressFolder(SelectedProject, archiveName, BackupPath, assemblyName, runningVersion.ToString(), optionsSelected) == ReturnValues.SI_TRUE)
                {
                    SaveSettings(true);
                }
                else
                {
                    dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error compressing the backup file, and did not create the backup successfully.  Please contact SpecsIntact support.",
                        "Error Creating Backup", MessageBoxButton.OK, MessageBoxImage.Error);
                    archiveName = string.Empty;
                }
                return archiveName;
            }
            return string.Empty;
        }

        /// <summary>
        /// All categories are disabled first so that nothing from the previous project carries
        /// over; when SelectedProject is null the *Checked flags keep their old values because the
        /// reset at the end is skipped.
        /// </summary>
        private void SelectProject()
        {
            ProcessedFilesIsEnabled = false;
            WordFilesIsEnabled = false;
            PDFFilesIsEnabled = false;
            ExportFilesIsEnabled = false;
            OtherFilesIsEnabled = false;

            if (SelectedProject != null)
            {
                bool isJob = SelectedProject is Job;

                UIHelper.SetBusyState();
                try
                {
                    // For Jobs, review status and amendment level are reloaded on every selection,
                    // while title, date, specifier, contract and location are fetched only until
                    // IsLoaded is set.
                    if (isJob)
                    {
                        Job selectedJob = (Job)SelectedProject;
                        Job loadProps = new JobRepository().GetByNameandPath(selectedJob.Name, selectedJob.Path);

                        selectedJob.ReviewStatusIndex = loadProps.ReviewStatusIndex;
                        selectedJob.AmendmentLevel = loadProps.AmendmentLevel;

                        if (!selectedProject.IsLoaded)
                        {
                            selectedJob.Title = loadProps.Title;
                            selectedProject.Title = loadProps.Title;

                            selectedJob.CreateDate = loadProps.CreateDate;
                            selectedProject.CreateDate = loadProps.CreateDate;

                            selectedJob.MainSpecifier = loadProps.MainSpecifier;
                            selectedProject.MainSpecifier = loadProps.MainSpecifier;

                            selectedJob.Contract = loadProps.Contract;
                            selectedJob.Location = loadProps.Location;

                            selectedJob.IsLoaded = true;
                            selectedProject.IsLoaded = true;
                        }
                    }

                    // Processed output counts as present if the folder holds at least one .prn,
                    // .rpt, .scp or .toc file.
                    if (Directory.Exists(SelectedProject.ProcessedFilesPath))
                    {
                        if (Directory.EnumerateFiles(SelectedProject.ProcessedFilesPath, "*.prn").Count() > 0 ||
                            Directory.EnumerateFiles(SelectedProject.ProcessedFilesPath, "*.rpt").Count() > 0 ||
                            Directory.EnumerateFiles(SelectedProject.ProcessedFilesPath, "*.scp").Count() > 0 ||
                            Directory.EnumerateFiles(SelectedProject.ProcessedFilesPath, "*.toc").Count() > 0)
                        {
                            ProcessedFilesIsEnabled = true;
                        }
                    }

                    // Passing the field by ref lets the repository replace the selected project
                    // directly, without the setter, so SelectProject is not re-entered and no
                    // notification is raised. This runs before the Word and PDF checks that read
                    // those paths.
                    backupRepository.CheckRemoteFilesPath(ref selectedProject, "pdf");
                    backupRepository.CheckRemoteFilesPath(ref selectedProject, "word");

                    // With a three-character extension such as "*.doc", Directory.EnumerateFiles
                    // also matches longer extensions that start with it, such as .docx.
                    WordFilesIsEnabled = Directory.Exists(SelectedProject.WordFilesPath) && Directory.EnumerateFiles(SelectedProject.WordFilesPath, "*.doc").Count() > 0;
                    PDFFilesIsEnabled = Directory.Exists(SelectedProject.PdfFilesPath) && Directory.EnumerateFiles(SelectedProject.PdfFilesPath, "*.pdf").Count() > 0;
                    // Exports and Other are enabled when their folder holds any file at all.
                    ExportFilesIsEnabled = Directory.Exists(SelectedProject.ExportsFilesPath) && Directory.EnumerateFiles(SelectedProject.ExportsFilesPath, "*.*").Count() > 0;
                    OtherFilesIsEnabled = Directory.Exists(SelectedProject.OtherFilesPath) && Directory.EnumerateFiles(SelectedProject.OtherFilesPath, "*.*").Count() > 0;
                }
                catch (Exception ex)
                {
                    // A failure shows a warning and keeps whatever flags were already set; the
                    // remaining checks are skipped.
                    dialogService.ShowMessageBox(this, ex.Message, "Error Accessing " + (isJob ? "Job" : "Master"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // Every category that is available starts ticked, and every category that is not
                // available starts unticked.
                ProcessedFilesChecked = ProcessedFilesIsEnabled;
                WordFilesChecked = WordFilesIsEnabled;
                PdfFilesChecked = PDFFilesIsEnabled;
                ExportFilesChecked = ExportFilesIsEnabled;
                OtherFilesChecked = OtherFilesIsEnabled;
            }
        }

        /// <summary>
        /// Builds the flag set for CompressFolder; for example, only Processed and PDF ticked gives
        /// ProcessedFiles | PdfFiles, and nothing ticked gives None.
        /// </summary>
        private BackupSelections GetSelectedOptions()
        {
            BackupSelections result = BackupSelections.None;

            if (ProcessedFilesChecked) { result |= BackupSelections.ProcessedFiles; }
            if (PdfFilesChecked) { result |= BackupSelections.PdfFiles; }
            if (WordFilesChecked) { result |= BackupSelections.WordFiles; }
            if (ExportFilesChecked) { result |= BackupSelections.ExportFiles; }
            if (OtherFilesChecked) { result |= BackupSelections.OtherFiles; }

            return result;
        }

        #endregion Methods
    }
}
