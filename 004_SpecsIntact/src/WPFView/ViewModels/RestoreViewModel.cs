/*
 * Lets the user browse to a folder of backup ZIP archives, read one archive's embedded backup
 * information, and restore it as a job, a master, section template files or a supplemental
 * reference file into a working directory. Control starts at the WindowLoaded command, which calls
 * LoadSettings to pick the source folder, fill the working-directory and archive lists and, for
 * UFGS downloads, preselect the UFGS archive. Setting SelectedArchive runs
 * ExistingArchiveSelected, which fills the Meta* properties; RestoreType derives from MetaType and
 * then sets ProjectName or calls SpecialRestoreSelected. Setting ProjectName re-scans the working
 * directories for an existing copy and may lock the directory choice. RestoreProject reads this
 * shared state to extract the archive, register masters and save the source folder. Parent must be
 * assigned before WindowLoaded fires, because LoadSettings and SaveSettings read it.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using TaskDialogInterop;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Each setter returns early when the value is unchanged, so the side effects of
    /// SelectedArchive and ProjectName run only on a real change. Assigning the current archive
    /// again does not re-read it or re-scan the directories.
    /// </summary>
    public class RestoreViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private IApplicationSettingRepository applicationSettingRepository;
        private IBackupRepository backupRepository;
        private IDialogService dialogService;
        private IJobRepository jobRepository;
        private IMasterRepository masterRepository;
        private ISectionRepository sectionRepository;
        private IWorkingDirectoryRepository workingDirectoryRepository;

        #region " Constructors "

        /// <summary>
        /// Parameterless form for the view: it builds concrete repositories directly and takes the
        /// dialog service from ServiceLocator, so that service must be registered before this view
        /// model is created.
        /// </summary>
        public RestoreViewModel() : this(new ApplicationSettingRepository(), new BackupRepository(), new JobRepository(),
                                         new MasterRepository(), new SectionRepository(), new WorkingDirectoryRepository(),
                                         ServiceLocator.Resolve<IDialogService>())
        {
        }

        public RestoreViewModel(IApplicationSettingRepository applicationSettingRepository, IBackupRepository backupRepository, IJobRepository jobRepository,
                                IMasterRepository masterRepository, ISectionRepository sectionRepository, IWorkingDirectoryRepository workingDirectoryRepository,
                                IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.backupRepository = backupRepository;
            this.dialogService = dialogService;
            this.jobRepository = jobRepository;
            this.masterRepository = masterRepository;
            this.sectionRepository = sectionRepository;
            this.workingDirectoryRepository = workingDirectoryRepository;

            // Stays false until LoadSettings preselects the UFGS archive for a download or a
            // master-only restore.
            WasWinLoaded = false;
        }

        #endregion " Constructors "

        #region " Properties "

        /// <summary>
        /// GetWorkingDirectores replaces this collection, and ProjectNameChanged and
        /// SpecialRestoreSelected add or clear entries in place. Because it is an auto-property,
        /// those methods raise its change notification themselves.
        /// </summary>
        public ObservableCollection<WorkingDirectory> WorkingDirectoryList { get; set; }
        public WorkingDirectory SelectedWorkingDirectory
        {
            get { return this.selectedWorkingDirectory; }
            set
            {
                if (this.selectedWorkingDirectory == value)
                {
                    return;
                }
                this.selectedWorkingDirectory = value;
                OnPropertyChanged("SelectedWorkingDirectory");
            }
        }

        /// <summary>
        /// Holds bare file names. Callers combine them with SourcePath to get the archive path, so
        /// SourcePath must still name the folder the list was built from.
        /// </summary>
        public ObservableCollection<string> ArchiveList { get; set; }

        public string SelectedArchive
        {
            get { return this.selectedArchive; }
            set
            {
                if (this.selectedArchive == value)
                {
                    return;
                }
                this.selectedArchive = value;
                // The archive is read before the notification is raised, so listeners see the
                // metadata, project name and working directory already updated for the new
                // archive.
                ExistingArchiveSelected();
                OnPropertyChanged("SelectedArchive");
            }
        }

        public BackupRestoreViewModel Parent
        {
            // Only this class can read Parent. LoadSettings uses its IsUFGSdownload and
            // IsArchiveMasterRestoreOnly flags, and SaveSettings uses IsUFGSdownload.
            private get { return parent; }
            set
            {
                if (this.parent == value)
                {
                    return;
                }
                parent = value;
            }
        }

        public Brush ProjectForegroundColor
        {
            get { return this.projectForegroundColor; }
            set
            {
                if (this.projectForegroundColor == value)
                {
                    return;
                }
                this.projectForegroundColor = value;
                OnPropertyChanged("ProjectForegroundColor");
            }
        }

        public bool IsMerge
        {
            get { return this.isMerge; }
            set
            {
                if (this.isMerge == value)
                {
                    return;
                }
                this.isMerge = value;
                NotifyPropertyChanged(() => IsMerge);
            }
        }

        public bool IsOverwriteEnabled
        {
            get { return this.isOverwriteEnabled; }
            set
            {
                if (this.isOverwriteEnabled == value)
                {
                    return;
                }
                this.isOverwriteEnabled = value;
                OnPropertyChanged("IsOverwriteEnabled");
            }
        }

        public string ProjectName
        {
            get { return this.projectName; }
            set
            {
                if (this.projectName == value)
                {
                    return;
                }
                this.projectName = value;
                // Runs the directory scan before notifying, so colour, tool tips and the selected
                // directory are consistent when the view refreshes the name.
                ProjectNameChanged();
                OnPropertyChanged("ProjectName");
            }
        }

        public string ProjectNameToolTip
        {
            get { return this.projectNameToolTip; }
            set
            {
                if (this.projectNameToolTip == value)
                {
                    return;
                }

                this.projectNameToolTip = value;
                OnPropertyChanged("ProjectNameToolTip");
            }
        }

        public string ProjectTitleToolTip
        {
            get { return this.projectTitleToolTip; }
            set
            {
                if (this.projectTitleToolTip == value)
                {
                    return;
                }

                this.projectTitleToolTip = value;
                OnPropertyChanged("ProjectTitleToolTip");
            }
        }

        public string SourcePath
        {
            get { return this.sourcePath; }
            set
            {
                if (this.sourcePath == value)
                {
                    return;
                }
                this.sourcePath = value;
                OnPropertyChanged("SourcePath");
            }
        }

        public bool WorkingDirectoriesIsEnabled
        {
            get { return this.workingDirectoriesIsEnabled; }
            set
            {
                if (this.workingDirectoriesIsEnabled == value)
                {
                    return;
                }
                this.workingDirectoriesIsEnabled = value;
                OnPropertyChanged("WorkingDirectoriesIsEnabled");
            }
        }

        /// <summary>
        /// Computed from ProjectName with no notification of its own. ExistingArchiveSelected
        /// raises it explicitly once the project name has settled.
        /// </summary>
        public bool ProjectNameIsEnabled
        {
            get
            {
                return !(string.IsNullOrEmpty(ProjectName));
            }
        }

        /// <summary>
        /// Reverses the word mapping in ProcessBackupInformation by taking the first letter. For
        /// example, MetaType "Job" gives "J", "Master" gives "M", "Supplemental" gives "S" and
        /// "Templates" gives "T". An empty MetaType, which is the state after
        /// ClearBackupInformation or after an unrecognised type code, gives an empty string that
        /// matches no restore case.
        /// </summary>
        public string RestoreType
        {
            get
            {
                if (!string.IsNullOrEmpty(this.MetaType))
                {
                    return this.MetaType.Substring(0, 1).ToUpper();
                }
                return string.Empty;
            }
        }

        public bool IsUFGSdownload { get; set; }

        public bool WasWinLoaded { get; set; }

        #region " Metadata Properties "

        public string MetaName
        {
            get { return this.metaName; }
            set
            {
                if (this.metaName == value)
                {
                    return;
                }

                this.metaName = value;
                OnPropertyChanged("MetaName");
            }
        }

        public string MetaTitle
        {
            get { return this.metaTitle; }
            set
            {
                if (this.metaTitle == value)
                {
                    return;
                }

                this.metaTitle = value;
                OnPropertyChanged("MetaTitle");
            }
        }

        public string MetaType
        {
            get { return this.metaType; }
            set
            {
                if (this.metaType == value)
                {
                    return;
                }

                this.metaType = value;
                OnPropertyChanged("MetaType");
            }
        }

        public string MetaStatus
        {
            get { return this.metaStatus; }
            set
            {
                if (this.metaStatus == value)
                {
                    return;
                }

                this.metaStatus = value;
                OnPropertyChanged("MetaStatus");
            }
        }

        public string MetaDate
        {
            get { return this.metaDate; }
            set
            {
                if (this.metaDate == value)
                {
                    return;
                }

                this.metaDate = value;
                OnPropertyChanged("MetaDate");
            }
        }

        public string MetaTime
        {
            get { return this.metaTime; }
            set
            {
                if (this.metaTime == value)
                {
                    return;
                }

                this.metaTime = value;
                OnPropertyChanged("MetaTime");
            }
        }

        public string MetaVersion
        {
            get { return this.metaVersion; }
            set
            {
                if (this.metaVersion == value)
                {
                    return;
                }

                this.metaVersion = value;
                OnPropertyChanged("MetaVersion");
            }
        }

        public string MetaFormat
        {
            get { return this.metaFormat; }
            set
            {
                if (this.metaFormat == value)
                {
                    return;
                }

                this.metaFormat = value;
                OnPropertyChanged("MetaFormat");
            }
        }

        public string MetaSize
        {
            get { return this.metaSize; }
            set
            {
                if (this.metaSize == value)
                {
                    return;
                }

                this.metaSize = value;
                OnPropertyChanged("MetaSize");
            }
        }

        public string MetaMasterFormat
        {
            get { return this.metaMasterFormat; }
            set
            {
                if (this.metaMasterFormat == value)
                {
                    return;
                }

                this.metaMasterFormat = value;
                OnPropertyChanged("MetaMasterFormat");
            }
        }

        #endregion " Metadata Properties "

        #endregion " Properties "

        #region " Commands "

        public RelayCommand SourcePathCommand
        {
            get
            {
                return this.sourcePathCommand ?? (this.sourcePathCommand = new RelayCommand(() =>
                {
                    SourcePathSelect();
                }));
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                return this.windowLoaded ?? (this.windowLoaded = new RelayCommand(() =>
                {
                    WinLoaded();
                }));
            }
        }

        #endregion " Commands "

        #region " Functions "

        /// <summary>
        /// Resets every derived value before reading the new archive, so nothing from a previously
        /// selected archive survives. The order matters: clearing the metadata empties RestoreType,
        /// so the empty ProjectName assignment takes no special path. The real name is set only
        /// after ProcessBackupInformation has filled MetaType. If either SourcePath or
        /// SelectedArchive is null, the view is just left cleared.
        /// </summary>
        public void ExistingArchiveSelected()
        {
            ClearBackupInformation();
            // Reloads the working directories because ProjectNameChanged or SpecialRestoreSelected
            // may have added, removed or locked entries for the previous archive.
            GetWorkingDirectores();
            SelectedWorkingDirectory = WorkingDirectoryList.FirstOrDefault(y => y.IsDefaultDirectory) ?? WorkingDirectoryList.FirstOrDefault();
            ProjectName = string.Empty;
            IsOverwriteEnabled = false;
            if ((SourcePath != null) && (SelectedArchive != null))
            {
                string file = Path.Combine(SourcePath, SelectedArchive);
                XDocument doc = backupRepository.ReadSIBFromArchive(file);
                if (doc != null)
                {
                    // The archive file name decides whether MasterFormat data is read. For
                    // example, "ABC_J.zip" or "ABC_M.zip" enables it, while a name without "_J" or
                    // "_M" leaves MetaMasterFormat empty.
                    bool checkVersion = SelectedArchive.Contains("_J") || SelectedArchive.Contains("_M");
                    ProcessBackupInformation(doc, checkVersion);
                    switch (RestoreType)
                    {
                        case "J":
                        case "M":
                            // Strips the type suffix from the stored name. For example, a MetaName
                            // of "ABC_J" with RestoreType "J" becomes project name "ABC". The
                            // assignment also triggers ProjectNameChanged, which checks whether
                            // that project already exists.
                            ProjectName = MetaName.Replace("_" + RestoreType, string.Empty);
                            IsOverwriteEnabled = true;
                            IsMerge = false;
                            break;

                        case "T":
                        case "S":
                            SpecialRestoreSelected(RestoreType);
                            break;
                    }
                }
                else
                {
                    // A null document means the backup information could not be read. The metadata
                    // stays cleared, so RestoreType is empty and no restore path is set up.
                    dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error attempting to read the Backup Information File.  Please contact SpecsIntact support.", "Error Creating Backup", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            // The project name may have changed to empty and back within this method, so the
            // computed enable state is refreshed once at the end.
            this.OnPropertyChanged("ProjectNameIsEnabled");
        }

        /// <summary>
        /// The folder browser is seeded with the current SourcePath. The archive list is rebuilt
        /// only when a non-empty, different folder is chosen, so cancelling or re-picking the same
        /// folder keeps the current list and selection. Any exception is logged and shown to the
        /// user instead of propagating.
        /// </summary>
        public void SourcePathSelect()
        {
            try
            {
                string result = (new SIExtendWrapper()).BrowseForFolder(this.SourcePath, true, false);
                if (!string.IsNullOrEmpty(result))
                {
                    UIHelper.SetBusyState();
                    if (this.SourcePath != result)
                    {
                        this.SourcePath = result;
                        GetValidArchives();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                this.dialogService.ShowMessageBox(this, ex.Message, "Error Selecting Folder", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Chooses the source folder in one of two ways. For UFGS downloads it uses the registry
        /// download location, reduced to its folder if it names the UFGS_M.zip file itself.
        /// Otherwise it uses the saved "Backup Dir" setting, falling back to the user's documents
        /// folder when that setting is empty or missing on disk. It then fills both lists.
        /// </summary>
        public void LoadSettings()
        {
            IsMerge = false;
            if (Parent.IsUFGSdownload)
            {
                RegistryFunctions reg = new RegistryFunctions();
                SourcePath = reg.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings", Lorvavex.Solveno.SIExplorer.Common.Defaults.siDownloadFile, string.Empty);
                if (SourcePath.Contains("UFGS_M.zip"))
                {
                    SourcePath = Path.GetDirectoryName(SourcePath);
                }
            }
            else
            {
                // originalRestorePath is recorded only on this branch. SaveSettings compares
                // against it, and that comparison is skipped for UFGS downloads anyway.
                SourcePath = applicationSettingRepository.GetSingleSetting("Backup Dir").ToString();
                if (string.IsNullOrEmpty(SourcePath) || !Directory.Exists(SourcePath))
                {
                    SourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                originalRestorePath = SourcePath;
                ProjectName = string.Empty;
            }
            GetWorkingDirectores();
            GetValidArchives();
            // SingleOrDefault yields null when the folder holds no valid UFGS_M.zip, which leaves
            // no archive selected. Otherwise the selection runs ExistingArchiveSelected at once.
            if (Parent.IsUFGSdownload || Parent.IsArchiveMasterRestoreOnly)
            {
                SelectedArchive = ArchiveList.SingleOrDefault(a => a == "UFGS_M.zip");
                WasWinLoaded = true;
            }
        }

        /// <summary>
        /// Performs the restore for the selected archive and returns the name shown to the user,
        /// the upper-cased project folder, and the outcome. Job and master restores go to a folder
        /// under the chosen working directory, either by merging or by clearing and overwriting.
        /// Template and supplemental archives are extracted directly by the backup repository.
        /// Failures show a message box here. A NotSet result, for example when the user declines a
        /// prompt, returns without any message.
        /// </summary>
        public Tuple<string, string, ReturnValues> RestoreProject()
        {
            ReturnValues actionRtn = ReturnValues.NotSet;
            int overwriteValue;
            string failedAction = string.Empty;
            string restoredName = string.Empty;
            string failedLocation = string.Empty;
            // Requires a selected working directory and archive; both are set by
            // ExistingArchiveSelected and LoadSettings.
            string restorePath = SelectedWorkingDirectory.Path;
            string projectPath = string.Empty;
            string archiveFile = Path.Combine(SourcePath, SelectedArchive);
            bool executeRestore = true;

            string typeProjectFolder = string.Empty;
            bool isJob = false;
            bool isProjectRestore = false;
            // Case-insensitive, so "ufgs" and "UFGS" both mark the UFGS master for the extract
            // calls.
            bool isUFGS = ProjectName.ToUpper() == "UFGS";

            switch (RestoreType)
            {
                case "J":
                    typeProjectFolder = string.Format("Jobs\\{0}", ProjectName);
                    isJob = true;
                    isProjectRestore = true;
                    break;

                case "M":
                    typeProjectFolder = string.Format("Masters\\{0}", ProjectName);
                    isProjectRestore = true;
                    break;

                case "S":
                    // Supplemental archives extract straight into restorePath. For an "S" archive,
                    // SpecialRestoreSelected has set that to the folder of the registered
                    // supplemental reference file.
                    actionRtn = backupRepository.UncompressSupplementalReference(archiveFile, restorePath);
                    if (actionRtn != ReturnValues.Failed)
                    {
                        restoredName = "the Supplemental Reference file";
                    }
                    break;

                case "T":
                    // Templates go to a fixed subfolder. For example, working directory D:\Work
                    // gives D:\Work\Template\wSection.
                    typeProjectFolder = "Template\\wSection";
                    projectPath = Path.Combine(restorePath, typeProjectFolder);
                    actionRtn = backupRepository.UncompressTemplateFiles(archiveFile, projectPath);
                    if (actionRtn != ReturnValues.Failed)
                    {
                        restoredName = "Section Template Files";
                    }
                    break;
            }

            // Only jobs and masters reach this block. For example, working directory D:\Work and
            // job ABC give D:\Work\Jobs\ABC.
            if (isProjectRestore)
            {
                projectPath = Path.Combine(restorePath, typeProjectFolder);

                if (IsMerge)
                {
                    // Defaults to overwrite-all. That is what runs when the archive overlaps no
                    // existing files, because no prompt is shown in that case.
                    overwriteValue = 2;
                    if (!Directory.Exists(projectPath))
                    {
                        projectPath.CreateDirectory();
                    }

                    // Lists archive entries that already exist under projectPath. A null result
                    // means the check itself failed and is handled as an error below.
                    List<ZipArchiveEntry> mergeFileList = backupRepository.ReportExistingFilesInArchive(archiveFile, projectPath);

                    if (mergeFileList != null)
                    {
                        if (mergeFileList.Count > 0)
                        {
                            // The restore is held back until the user picks a command button.
                            // Closing or cancelling the dialog leaves executeRestore false, so
                            // nothing is extracted and the result stays NotSet.
                            executeRestore = false;
                            TaskDialogOptions tdOptions = new TaskDialogOptions();
                            tdOptions.MainIcon = VistaTaskDialogIcon.Warning;
                            tdOptions.AllowDialogCancellation = true;
                            tdOptions.CommonButtons = TaskDialogCommonButtons.Close;
                            tdOptions.CommandButtons = new string[] {
                        "Don't Overwrite Any Files" + "\n" + "Only extract files that don't exist in the " + this.MetaType + "  ",
                        "Overwrite Some Files" + "\n" + "Prompt to overwrite each file being replaced with one in the archived version  ",
                        "Overwrite All Files" + "\n" + "Overwrite all files that exist in the backup that already exist in the " + this.MetaType + "   "
                    };
                            tdOptions.Title = "Merge Restore " + MetaType;
                            tdOptions.MainInstruction = "Existing Archive Files";
                            tdOptions.Content = string.Format("The archive includes {0} files that already exist in the {1}.  How do you want to handle these files?", mergeFileList.Count, MetaType);

                            // The callback records the chosen button index. The switch below
                            // treats 0, 1 and 2 as the three command buttons in the order listed.
                            dialogService.ShowTaskDialog(this, tdOptions,
                            (tdResult) =>
                            {
                                if (tdResult.CommandButtonResult != null)
                                {
                                    executeRestore = true;
                                    overwriteValue = tdResult.CommandButtonResult.Value;
                                }
                            });
                        }

                        if (executeRestore)
                        {
                            UIHelper.SetBusyState();
                            List<Section> sectionList = new List<Section>();
                            // Case 0 extracts without overwriting, case 2 overwrites every clash,
                            // and case 1 asks about each clashing file and passes only the
                            // approved entries.
                            switch (overwriteValue)
                            {
                                case 0:
                                    sectionList = backupRepository.UncompressFolderMerge(archiveFile, projectPath, isUFGS, isJob, false);
                                    break;

                                case 1:
                                    // Receives the working-directory root, not projectPath.
                                    // MergeWithSomeOverwrite rebuilds the Jobs or Masters
                                    // subfolder itself from RestoreType and ProjectName.
                                    List<ZipArchiveEntry> overwriteList = MergeWithSomeOverwrite(mergeFileList, archiveFile, restorePath);
                                    sectionList = backupRepository.UncompressFolderMerge(archiveFile, projectPath, isUFGS, isJob, overwriteList);
                                    break;

                                case 2:
                                    sectionList = backupRepository.UncompressFolderMerge(archiveFile, projectPath, isUFGS, isJob, true);
                                    break;
                            }

                            // A non-null but empty section list leaves actionRtn NotSet. No
                            // outline or pull-table update happens and no success is reported,
                            // although the name and location are still returned.
                            if (sectionList != null)
                            {
                                if (sectionList.Count > 0)
                                {
                                    if (isJob)
                                    {
                                        List<Section> restoredFiles = sectionList.Where(y => y.Type == SectionTypes.Section).ToList();
                                        string workingPath = Path.Combine(restorePath, "Jobs", ProjectName, "pulldata");
                                        // Only entries of type Section are added to the job
                                        // outline. They are written through the job's pulldata
                                        // folder, for example D:\Work\Jobs\ABC\pulldata.
                                        jobRepository.AddSectionstoJobOutline(restoredFiles, workingPath);
                                        actionRtn = ReturnValues.CompletedWithNoErrors;
                                    }
                                    else
                                    {
                                        //this is masters
                                        string workingPath = Path.Combine(restorePath, "Masters", ProjectName);
                                        // Masters get their pull table regenerated from the merged
                                        // folder instead of an outline update.
                                        masterRepository.GenerateProjectPullTable(workingPath, true, -1, string.Empty);
                                        actionRtn = ReturnValues.CompletedWithNoErrors;
                                    }
                                }
                            }
                            else
                            {
                                actionRtn = ReturnValues.Failed;
                            }
                        }
                    }
                    else
                    {
                        // This message replaces the generic failure text shown at the end of the
                        // method.
                        actionRtn = ReturnValues.Failed;
                        failedAction = "We apologize, but SpecsIntact encountered an error attempting to read the list of existing files.  Please contact SpecsIntact support.";
                    }
                }
                else
                {
                    // When the working-directory selector is disabled, because an existing copy or
                    // a connected master was found or because only one directory exists,
                    // ConfirmDelete runs. It asks before clearing the folder, or creates it if
                    // absent. Only a CompletedWithNoErrors answer lets the overwrite extraction
                    // run.
                    actionRtn = WorkingDirectoriesIsEnabled ? ReturnValues.CompletedWithNoErrors : ConfirmDelete(projectPath);
                    if (actionRtn == ReturnValues.CompletedWithNoErrors)
                    {
                        actionRtn = backupRepository.UncompressFolderOverwrite(archiveFile, projectPath, isUFGS);
                    }
                }

                if (actionRtn != ReturnValues.Failed)
                {
                    restoredName = ProjectName;
                    failedLocation = projectPath.ToUpper();

                    // Successful master restores, including merges, register the master with an
                    // upper-cased path under Masters. Jobs are not registered here.
                    if (actionRtn == ReturnValues.CompletedWithNoErrors && !isJob)
                    {
                        Master master = new Master();
                        master.Name = ProjectName;
                        master.Path = Path.Combine(restorePath, "Masters", ProjectName).ToUpper();
                        masterRepository.AddNew(master);
                    }
                }
            }

            // Only a clean result stores the source folder for next time; template and
            // supplemental successes also qualify.
            if (actionRtn == ReturnValues.CompletedWithNoErrors)
            {
                SaveSettings(true);
            }
            else
            {
                // Results other than Failed and CompletedWithNoErrors end silently here.
                if (actionRtn == ReturnValues.Failed)
                {
                    if (string.IsNullOrEmpty(failedAction))
                    {
                        failedAction = "We apologize, but SpecsIntact encountered an error attempting to restore the backup.  Please contact SpecsIntact support.";
                    }
                    dialogService.ShowMessageBox(this, failedAction, "Error Restoring Backup", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            // Item1 is a display name such as the project name or "Section Templates Files", Item2
            // is the upper-cased project folder (set only for job and master restores), and Item3
            // is the outcome.
            return new Tuple<string, string, ReturnValues>(restoredName, failedLocation, actionRtn);
        }

        /// <summary>
        /// Writes "Backup Dir" only when the caller reports success, the folder differs from the
        /// one loaded at start-up, and this is not a UFGS download.
        /// </summary>
        public void SaveSettings(bool isOK)
        {
            if (isOK && (originalRestorePath != SourcePath) && !(this.Parent.IsUFGSdownload))
            {
                applicationSettingRepository.SaveSingleSetting("Backup Dir", SourcePath);
            }
        }

        #endregion " Functions "

        #region " Private Methods "

        /// <summary>
        /// Setting every field to empty, not null, keeps RestoreType on its empty-string branch and
        /// raises a change notification for each field that held a value.
        /// </summary>
        private void ClearBackupInformation()
        {
            MetaName = string.Empty;
            MetaTitle = string.Empty;
            MetaType = string.Empty;
            MetaStatus = string.Empty;
            MetaDate = string.Empty;
            MetaTime = string.Empty;
            MetaVersion = string.Empty;
            MetaFormat = string.Empty;
            MetaSize = string.Empty;
            MetaMasterFormat = string.Empty;
        }

        /// <summary>
        /// Prepares the target folder for an overwrite restore. It returns CompletedWithNoErrors
        /// once the user agrees and the contents are removed, or once a missing folder has been
        /// created. It returns NotSet when the user answers No or a guard rejects the path, and
        /// Failed when any exception is raised during deletion.
        /// </summary>
        private ReturnValues ConfirmDelete(string fullRestorePath)
        {
            ReturnValues rv = ReturnValues.NotSet;
            try
            {
                // Refuses to clear the working-directory root itself. The project path is normally
                // the root plus Jobs\Name or Masters\Name.
                if (fullRestorePath != SelectedWorkingDirectory.Path)
                {
                    DirectoryInfo projectFolderPath = new DirectoryInfo(fullRestorePath);
                    // The parent folder name must contain JOBS or MASTERS, compared in upper case.
                    // For example, D:\Work\Jobs\ABC passes because its parent is D:\Work\Jobs.
                    if (projectFolderPath.Parent.FullName.ToUpper().Contains("JOBS") || projectFolderPath.Parent.FullName.ToUpper().Contains("MASTERS"))
                    {
                        if (projectFolderPath.Exists)
                        {
                            string message = string.Format("The {0} {1} already exists in directory {2}.  If you proceed, the existing {0} will be overwritten with the contents of backup {3}.\n\nDo you wish to continue?", RestoreType == "J" ? "Job" : "Master", ProjectName, fullRestorePath, SelectedArchive);
                            string caption = RestoreType == "J" ? "Overwrite Job?" : "Overwrite Master?";
                            if (dialogService.ShowMessageBox(this, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                            {
                                // Subfolders are ordered by separator count, deepest first, and
                                // each has its read-only flags cleared before deletion. Nested
                                // folders are removed before their parents, and read-only files do
                                // not block Delete.
                                foreach (var childDir in projectFolderPath.GetDirectories("*", System.IO.SearchOption.AllDirectories).OrderByDescending(p => p.FullName.Count(x => x == Path.DirectorySeparatorChar || x == Path.AltDirectorySeparatorChar)))
                                {
                                    RemoveReadOnlyDirectoryFiles(childDir);
                                    childDir.Delete(true);
                                }
                                // Only top-level files are left after the folder loop. The project
                                // folder itself is kept, so the extraction writes into the same
                                // path.
                                foreach (var childFile in projectFolderPath.GetFiles())
                                {
                                    childFile.FullName.SetFileReadOnly(false);
                                    childFile.Delete();
                                }
                                rv = ReturnValues.CompletedWithNoErrors;
                            }
                        }
                        else
                        {
                            rv = ReturnValues.CompletedWithNoErrors;
                            // A folder that does not exist yet needs no confirmation; it is
                            // created so the extraction has a target.
                            projectFolderPath.Create();
                        }
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, "The folder that is being deleted is not within the correct subdirectory.  The restore has been terminated.  Please contact SpecsIntact Support.", "Error During Restore", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                else
                {
                    dialogService.ShowMessageBox(this, "The folder that is being deleted is the same as the working directory.  The restore has been terminated.  Please contact SpecsIntact Support.", "Error During Restore", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // A partial deletion is possible at this point. Callers see only Failed, and the
                // exception goes to the error log.
                rv = ReturnValues.Failed;
                ErrorLog.LogException(ex);
            }
            return rv;
        }

        /// <summary>
        /// Asks whether one archived file may replace the existing one, showing both versions side
        /// by side. Title lookups apply to .SEC, .PRN, .RPT and .TPL entries, and only .SEC and
        /// .PRN get a "Restore of" source label. It returns true only when the prompt closes with a
        /// true result; a null result counts as refusal.
        /// </summary>
        private bool ConfirmOverwriteWindow(ZipArchiveEntry entry, string archiveName, string sFromProjType, string sFromProjName, string sToSecFullPath, string sToSecSource)
        {
            bool isOverwriteOkay = false;
            string typeDesc = "File";

            string fileExt = Path.GetExtension(entry.Name).ToUpper();
            TreeItem tiToSec = sectionRepository.CreateSectionTreeItem(entry.Name, sToSecSource, sToSecFullPath);
            TreeItem tiFromSec = sectionRepository.CreateSectionTreeItem(entry);
            // Extensions are compared in upper case, so "abc.sec" and "ABC.SEC" are treated alike.
            if ((fileExt == ".SEC") || (fileExt == ".PRN") || (fileExt == ".RPT") || (fileExt == ".TPL"))
            {
                if ((fileExt == ".SEC") || (fileExt == ".PRN"))
                {
                    tiFromSec.Source = string.Format("Restore of {0} {1}", sFromProjType, sFromProjName);
                }
                tiFromSec.Title = backupRepository.GetArchiveSectionTitle(archiveName, entry.Name, fileExt);
            }

            string message = string.Format(@"{0} {1} already contains a {2} {3}.  Are you sure you want to overwrite it?",
                                         sFromProjType,
                                         sFromProjName,
                                         typeDesc,
                                         entry.Name);
            OverwritePromptViewModel viewModel = new OverwritePromptViewModel(tiToSec, tiFromSec, message, true, false, typeDesc);

            dialogService.ShowDialog(this, viewModel);
            // The dialog fills WindowCloseResult; when it stays null, for example when the window
            // is closed without choosing, the answer defaults to false.
            if (viewModel.WindowCloseResult != null)
            {
                isOverwriteOkay = (bool)viewModel.WindowCloseResult;
            }
            return isOverwriteOkay;
        }

        /// <summary>
        /// Prompts for each clashing archive entry and returns those the user approves, for the
        /// selective merge. Each entry's on-disk path is the project folder joined with the entry's
        /// full name inside the archive. An IOException stops the loop and returns the entries
        /// approved so far.
        /// </summary>
        private List<ZipArchiveEntry> MergeWithSomeOverwrite(List<ZipArchiveEntry> originalList, string archiveName, string restorePath)
        {
            List<ZipArchiveEntry> listToOverwrite = new List<ZipArchiveEntry>();

            string tablePath = string.Empty;

            try
            {
                switch (RestoreType)
                {
                    case "J":
                        tablePath = string.Format("Jobs\\{0}", ProjectName);
                        break;

                    case "M":
                        tablePath = string.Format("Masters\\{0}", ProjectName);
                        break;
                }

                string projectFullpath = Path.Combine(restorePath, tablePath);
                // Loads the existing project's sections once, so each prompt can show where an
                // existing .SEC or .PRN file came from.
                List<Section> existingSectionList = GetProjectSections(projectFullpath);

                foreach (ZipArchiveEntry mergeFile in originalList)
                {
                    string existingFullPath = Path.Combine(projectFullpath, mergeFile.FullName);
                    // Directory entries, whose full names end in a separator, have an empty file
                    // name and are skipped without a prompt.
                    if (!string.IsNullOrEmpty(Path.GetFileName(mergeFile.FullName)))
                    {
                        string existingSource = string.Empty;
                        string existingEntrySection = Path.GetFileNameWithoutExtension(mergeFile.Name);
                        string fileExtension = Path.GetExtension(mergeFile.Name).ToUpper();
                        if (fileExtension == ".SEC" || fileExtension == ".PRN")
                        {
                            // Matching uses the name without extension. For example, entry "01 10
                            // 00.SEC" looks up an existing section named "01 10 00".
                            Section existingSec = existingSectionList.FirstOrDefault(y => y.Type == SectionTypes.Section && y.Name == existingEntrySection);
                            if (existingSec != null)
                            {
                                existingSource = existingSec.Source;
                            }
                        }
                        bool confirmOverwrite = ConfirmOverwriteWindow(mergeFile, archiveName, MetaType, ProjectName, existingFullPath, existingSource);
                        if (confirmOverwrite)
                        {
                            listToOverwrite.Add(mergeFile);
                        }
                    }

                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught here, and it is logged without telling the user.
                ErrorLog.LogException(ex);
            }

            // An empty list means the user approved no overwrites. The merge then extracts only
            // files that do not already exist.
            return listToOverwrite;
        }

        /// <summary>
        /// Rebuilds the directory list from the active working directories and selects the default
        /// one, or the first when none is marked default. The selector is enabled only when more
        /// than one directory exists; ProjectNameChanged can disable it again afterwards.
        /// </summary>
        private void GetWorkingDirectores()
        {
            List<WorkingDirectory> workingDirectories = workingDirectoryRepository.GetActive();
            WorkingDirectoryList = new ObservableCollection<WorkingDirectory>(workingDirectories);
            WorkingDirectory selectedWorkingDirectory = workingDirectories.FirstOrDefault(y => y.IsDefaultDirectory);
            if (selectedWorkingDirectory == null)
            {
                selectedWorkingDirectory = workingDirectories[0];
            }
            SelectedWorkingDirectory = selectedWorkingDirectory;
            // WorkingDirectoryList is an auto-property, so the new collection must be announced by
            // hand before the view can rebind.
            OnPropertyChanged("WorkingDirectoryList");
            WorkingDirectoriesIsEnabled = WorkingDirectoryList.Count > 1;
        }

        /// <summary>
        /// Rebuilds the archive list from the .zip files in SourcePath, keeping only those for
        /// which HasSIBInArchive returns true. Subfolders are not searched. Any error, such as a
        /// folder that cannot be read, is shown to the user and leaves the list as it was after
        /// clearing.
        /// </summary>
        private void GetValidArchives()
        {
            try
            {
                List<string> archivesList = new List<string>();
                if (ArchiveList != null)
                {
                    // The old collection is cleared before being replaced, so any view still bound
                    // to it also sees it emptied.
                    ArchiveList.Clear();
                }
                if (!string.IsNullOrEmpty(SourcePath))
                {
                    foreach (string file in Directory.GetFiles(SourcePath, "*.zip"))
                    {
                        if (backupRepository.HasSIBInArchive(file))
                        {
                            archivesList.Add(Path.GetFileName(file));
                        }
                    }
                }
                ArchiveList = new ObservableCollection<string>(archivesList);
                OnPropertyChanged("ArchiveList");
            }
            catch (Exception ex)
            {
                // Unlike SourcePathSelect, this error is shown but not written to the error log.
                dialogService.ShowMessageBox(this, ex.Message, "Error Opening Backup Archive", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Maps every descendant element by name onto the Meta* properties, at any depth below the
        /// root. If an element name appears more than once, its last occurrence wins, and unknown
        /// names are ignored.
        /// </summary>
        private void ProcessBackupInformation(XDocument doc, bool isJobOrMaster)
        {
            foreach (XElement result in doc.Root.Descendants())
            {
                string elementName = result.Name.ToString();
                switch (elementName)
                {
                    case "Name":
                        this.MetaName = result.Value;
                        break;

                    case "Title":
                        this.MetaTitle = result.Value;
                        break;

                    case "Type":
                        // The one-letter type code becomes a word for display. RestoreType later
                        // takes that word's first letter back. An unknown code leaves MetaType
                        // empty.
                        switch (result.Value)
                        {
                            case "J":
                                this.MetaType = "Job";
                                break;

                            case "M":
                                this.MetaType = "Master";
                                break;

                            case "S":
                                this.MetaType = "Supplemental";
                                break;

                            case "T":
                                this.MetaType = "Templates";
                                break;
                        }
                        break;

                    case "Status":
                        this.MetaStatus = result.Value;
                        break;

                    case "Date":
                        this.MetaDate = result.Value;
                        break;

                    case "Time":
                        this.MetaTime = result.Value;
                        break;

                    case "Version":
                        this.MetaVersion = result.Value;
                        break;

                    case "Format":
                        this.MetaFormat = result.Value;
                        break;

                    case "Size":
                        this.MetaSize = result.Value;
                        break;

                    // Either element name sets the same field. "Yes" shows as "Current" and any
                    // other value as "MasterFormat 1995", but only for job or master archives as
                    // judged from the file name.
                    case "MasterFormat_2004":
                    case "MasterFormat_2010":
                        if (isJobOrMaster)
                        {
                            this.MetaMasterFormat = result.Value == "Yes" ? "Current" : "MasterFormat 1995";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the existing job or master sections at the given folder, using RestoreType to
        /// choose the query. Any other type yields an empty list, and an exception is logged and
        /// yields null.
        /// </summary>
        private List<Section> GetProjectSections(string restorePath)
        {
            List<Section> sectionsList = new List<Section>();
            // This method creates its own SectionRepository instead of using the injected
            // sectionRepository field.
            SectionRepository sectionRepo = new SectionRepository();
            try
            {
                switch (RestoreType)
                {
                    case "J":
                        sectionsList = sectionRepo.GetJobByPath(restorePath, null, ProjectName, true, false, null, 0, null);
                        break;

                    case "M":
                        sectionsList = sectionRepo.GetMasterByPath(restorePath, null, ProjectName, false, null, 0, null);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                sectionsList = null;
            }
            return sectionsList;
        }

        /// <summary>
        /// Resets the colour, tool tips and directory choice, then looks for an existing copy of
        /// the project. Each working directory's JOBS or MASTERS folder is searched for a subfolder
        /// named ProjectName, and the first directory that has one ends the search. That copy
        /// counts only when pull.tbl exists somewhere beneath it, and for masters only when the
        /// master list also registers it in that same directory. A counted copy turns the name red,
        /// selects that directory and locks the selector.
        /// </summary>
        private void ProjectNameChanged()
        {
            ProjectForegroundColor = SystemColors.WindowTextBrush;
            ProjectNameToolTip = "No project selected";
            ProjectTitleToolTip = "The Project's title (if any)";
            GetWorkingDirectores();
            // GetWorkingDirectores has already picked default-or-first; this repeats the same
            // choice on the fresh list.
            SelectedWorkingDirectory = WorkingDirectoryList.FirstOrDefault(y => y.IsDefaultDirectory) ?? WorkingDirectoryList.FirstOrDefault();
            bool isMatchFound = false;
            bool isMaster = RestoreType == "M";
            if (!string.IsNullOrEmpty(ProjectName))
            {
                ProjectNameToolTip = "Selected project name";
                List<Master> mstrList = new List<Master>();
                // The master list is read only for master archives, where it is needed for both
                // the match and the connected-master checks.
                if (isMaster)
                {
                    mstrList = masterRepository.GetAll();
                }
                foreach (WorkingDirectory wd in WorkingDirectoryList)
                {
                    //est. Directories in the JOBS or MASTERS folder
                    IEnumerable<string> projectFullPath = Directory.Exists(Path.Combine(wd.Path, isMaster ? "MASTERS" : "JOBS"))
                        ? Directory.EnumerateDirectories(Path.Combine(wd.Path, isMaster ? "MASTERS" : "JOBS"), ProjectName, SearchOption.TopDirectoryOnly)
                        : Enumerable.Empty<string>();
                    // A folder with the same name is only a candidate; the pull.tbl and
                    // registration checks below decide the match.
                    if (projectFullPath.Count() > 0)
                    {
                        isMatchFound = true;
                        if (isMaster)
                        {
                            // The working-directory comparison ignores case. A folder whose master
                            // is registered only under another directory does not count as a match
                            // here.
                            isMatchFound = mstrList.FirstOrDefault(y => y.Name == ProjectName && y.WorkingDirectory.ToUpper() == wd.Path.ToUpper()) != null ? true : false;
                            if (isMatchFound)
                            {
                                // The search covers all subfolders. For example, a pull.tbl in any
                                // nested folder of the candidate is enough.
                                if (Directory.GetFiles(projectFullPath.ElementAt(0), "pull.tbl", SearchOption.AllDirectories).Count() == 0)
                                {
                                    isMatchFound = false;
                                }
                            }
                        }
                        else
                        {
                            if (Directory.GetFiles(projectFullPath.ElementAt(0), "pull.tbl", SearchOption.AllDirectories).Count() == 0)
                            {
                                isMatchFound = false;
                            }
                        }
                        // On a match the restore is steered into the existing location. With the
                        // selector disabled, RestoreProject later asks before clearing that
                        // folder.
                        if (isMatchFound)
                        {
                            this.ProjectForegroundColor = Brushes.Red;
                            ProjectNameToolTip = "This project already exists in the directory listed below.";
                            SelectedWorkingDirectory = wd;
                            WorkingDirectoriesIsEnabled = false;
                        }
                        // Only the first working directory that has a same-named folder is
                        // examined, even when its checks fail and later directories might match.
                        break;
                    }
                }
                // A master registered by name elsewhere, but not found on disk as a valid copy,
                // still redirects the restore. Its registered directory is added to the list and
                // the selector is locked.
                if (isMaster && isMatchFound == false)
                {
                    Master connectMaster = mstrList.FirstOrDefault(y => y.Name == ProjectName);
                    if (connectMaster != null)
                    {
                        ProjectForegroundColor = Brushes.Red;
                        ProjectNameToolTip = "This master is already connected in the directory listed below.";
                        WorkingDirectory connectMasterWD = new WorkingDirectory();
                        connectMasterWD.Path = connectMaster.WorkingDirectory;
                        WorkingDirectoryList.Add(connectMasterWD);
                        OnPropertyChanged("WorkingDirectoryList");
                        // The added entry is selected only if its folder exists; otherwise the
                        // previous selection stays.
                        if (Directory.Exists(connectMasterWD.Path))
                        {
                            SelectedWorkingDirectory = connectMasterWD;
                        }
                        WorkingDirectoriesIsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tool tips for template and supplemental archives, which have no project name.
        /// Templates keep the normal working-directory choice. Supplemental archives replace the
        /// list with one entry, the folder of the registered supplemental reference file, and lock
        /// the selector so the restore writes there.
        /// </summary>
        private void SpecialRestoreSelected(string type)
        {
            ProjectForegroundColor = SystemColors.WindowTextBrush;
            ProjectNameToolTip = "No Project Selected";
            ProjectTitleToolTip = "The Project's Title (if any)";
            if (type == "T")
            {
                ProjectNameToolTip = "Section templates selected";
                ProjectTitleToolTip = "Restoring Section templates";
            }
            else if (type == "S")
            {
                ProjectNameToolTip = "Supplemental Reference File selected";
                ProjectTitleToolTip = "Restoring the Supplemental Reference File";

                // Reads the supplemental reference file location from the registry with an empty
                // default; the list entry uses that file's directory.
                string suppRefFile = applicationSettingRepository.GetSingleRegistrySetting("Supp Ref Path", "Software\\SpecsIntact\\FrontEnd\\Settings", "");
                WorkingDirectoryList.Clear();
                WorkingDirectory specialDir = new WorkingDirectory();
                specialDir.Path = Path.GetDirectoryName(suppRefFile);
                WorkingDirectoryList.Add(specialDir);
                OnPropertyChanged("WorkingDirectoryList");
                // The entry is selected only if its folder exists; otherwise the earlier selection
                // is kept even though it is no longer in the list.
                if (Directory.Exists(specialDir.Path))
                {
                    SelectedWorkingDirectory = specialDir;
                }
                WorkingDirectoriesIsEnabled = false;
            }
        }

        /// <summary>
        /// Runs through the WindowLoaded command, so settings load once the view signals that it
        /// has loaded.
        /// </summary>
        private void WinLoaded()
        {
            LoadSettings();
        }

        /// <summary>
        /// Clears the read-only flag on a folder, its files and, recursively, every subfolder, so
        /// that a recursive Delete can remove them.
        /// </summary>
        private void RemoveReadOnlyDirectoryFiles(DirectoryInfo dir)
        {
            dir.Attributes &= ~FileAttributes.ReadOnly;
            foreach (FileInfo childFile in dir.GetFiles())
            {
                childFile.FullName.SetFileReadOnly(false);
            }
            foreach (DirectoryInfo childADir in dir.GetDirectories())
            {
                RemoveReadOnlyDirectoryFiles(childADir);
            }
        }

        #endregion " Private Methods "

        #region " Variables "

        private BackupRestoreViewModel parent;

        private RelayCommand sourcePathCommand;
        private RelayCommand windowLoaded;

        private Brush projectForegroundColor;

        private WorkingDirectory selectedWorkingDirectory = null;

        private string selectedArchive;

        private bool isMerge;

        private string projectName;
        private string sourcePath;
        /// <summary>
        /// The source folder recorded at load time; SaveSettings compares against it to decide
        /// whether "Backup Dir" needs saving.
        /// </summary>
        private string originalRestorePath;

        private string projectNameToolTip;
        private string projectTitleToolTip;

        private bool isOverwriteEnabled;

        private bool workingDirectoriesIsEnabled;

        private string metaName;
        private string metaTitle;
        private string metaType;
        private string metaStatus;
        private string metaFormat;
        private string metaDate;
        private string metaTime;
        private string metaVersion;
        private string metaSize;
        private string metaMasterFormat;

        #endregion " Variables "
    }
}
