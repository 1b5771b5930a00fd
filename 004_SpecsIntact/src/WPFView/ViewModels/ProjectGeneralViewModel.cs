/*
 * Backs a form that creates a job or a master from user entries, and checks and copies those
 * entries onto the object being saved. The constructor fills the pick lists right away through
 * LoadJob, pulling working directories, masters and specifiers from repositories and presetting
 * the submittal register choice. The view binds to the properties and sets JobOrMaster (directly
 * or through IsMaster), which decides whether title checks run. On save, one of the two
 * SaveChanges overloads runs ValidateData and copies the fields onto the Job or Master only when
 * no message was raised. Both overloads read the same backing fields, and the two dialog commands
 * reload their lists when their windows close with a true result.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.ComponentModel.DataAnnotations;


namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// View model for the general page of a job or master. Its title, name and list state live in
    /// private fields that the save and validate methods read directly.
    /// </summary>
    public class ProjectGeneralViewModel : ViewModelBase, INotifyPropertyChanged
    {
       
       
        private IJobRepository jobRepository;
        private ISpecifierRepository specifierRepository;
        private IWorkingDirectoryRepository workingDirectoryRepository;
        private IMasterRepository masterRepository;

        private IDialogService dialogService;

        private string jobName;
        private string jobTitle;
        private string jobContract;
        private string jobLocation;
        private string jobSource;
        /// <summary>
        /// Despite its name this holds a Job. LoadWorkingDirectories matches its Path against each
        /// working directory to choose the selected one.
        /// </summary>
        private Job jobPath;
        private DateTime? createDate;
        private List<Specifier> specifierList;
        private Specifier selectedSpecifier;
        private string selectedSpecifierText;
        private int selectedSpecifierIndex;
        private List<Master> masterList;
        private Master selectedMaster;
        private int selectedMasterIndex;
        private List<WorkingDirectory> workingDirectoryList;
        private WorkingDirectory selectedWorkingDirectory;
        private bool subType;
        /// <summary>
        /// Single source of truth for the four radio flags IsArmy, IsNavy, IsLORVAVEX and IsUFGS,
        /// which are all computed from it.
        /// </summary>
        private SubmittalRegister submittalRegisterFormat;
        private RelayCommand showWorkingDirectoryCommand;
        private RelayCommand showConnectMastersCommand;
        private bool isHidden;
        private bool versionVisible;
        private bool isSRFHidden;
        /// <summary>
        /// Set only through JobOrMaster. It drives the label text, the hidden flag and whether
        /// titles are validated.
        /// </summary>
        private string jobOrMaster;
        private string lblTextName;
        private string version;
        private string lblSourceVersion;
        private bool isExisting;
        private string projectNameToolTip;
        private string masterTitleToolTip;


        #region commands

        #region Constructors
        /// <summary>
        /// Parameterless form used by XAML or plain construction. It builds concrete repositories
        /// and gets the dialog service from ServiceLocator, so the locator must be set up before
        /// this runs.
        /// </summary>
        public ProjectGeneralViewModel() : this(new JobRepository(), ServiceLocator.Resolve<IDialogService>(), new SpecifierRepository(), new WorkingDirectoryRepository(), new MasterRepository())
        {
        }

        /// <summary>
        /// Starts true, so titles are checked for jobs until JobOrMaster or IsMaster turns it off.
        /// </summary>
        private bool validateTitle = true;

        public ProjectGeneralViewModel(IJobRepository jobRepository, IDialogService dialogService, ISpecifierRepository specifierRepository, IWorkingDirectoryRepository workingDirectoryRepository, IMasterRepository masterRepository)
        {
            this.dialogService = dialogService;
            this.jobRepository = jobRepository;
            this.specifierRepository = specifierRepository;
            this.workingDirectoryRepository = workingDirectoryRepository;
            this.masterRepository = masterRepository;
            // Loading happens inside the constructor, so every repository is queried as soon as
            // the view model is created.
            LoadJob();
        }
        #endregion Constructors

        #endregion commands

        #region properties

        #region PropertyChanged

        #endregion PropertyChanged

        [StringLength(16)]
        public string JobName
        {
            get { return jobName; }
            set
            {
                if (jobName == value) return;
                // The equality check uses the raw value but the stored one is upper-cased. Setting
                // "abc" over a stored "ABC" therefore runs the setter again and raises a
                // notification.
                jobName = value.ToUpper();
                NotifyPropertyChanged(() => JobName);
            }
        }

        [StringLength(65)]
        public string JobTitle
        {
            get { return jobTitle; }
            set
            {
                if (jobTitle == value) return;
                jobTitle = value;
                NotifyPropertyChanged(() => JobTitle);
            }
        }

        /// <summary>
        /// Shares the jobTitle field with JobTitle, so a master's title and a job's title are one
        /// value under two binding names. A change through one raises only its own notification.
        /// </summary>
        [StringLength(65)]
        public string MasterTitle
        {
            get { return jobTitle; }
            set
            {
                if (jobTitle == value) return;
                // The value goes to ValidateProperty only while ValidateTitle is true, which is
                // the job mode. In master mode it is stored without that call.
                if (ValidateTitle)
                    ValidateProperty("MasterTitle", value);
                jobTitle = value;
                NotifyPropertyChanged(() => MasterTitle);
            }
        }

        public string JobContract
        {
            get { return jobContract; }
            set
            {
                if (jobContract == value) return;
                jobContract = value;
                NotifyPropertyChanged(() => JobContract);
            }
        }

        public string JobLocation
        {
            get { return jobLocation; }
            set
            {
                if (jobLocation == value) return;
                jobLocation = value;
                NotifyPropertyChanged(() => JobLocation);
            }
        }

        public string JobSource
        {
            get { return jobSource; }
            set
            {
                if (jobSource == value) return;
                jobSource = value;
                NotifyPropertyChanged(() => JobSource);
            }
        }

        public Job JobPath
        {
            get { return jobPath; }
            set
            {
                if (jobPath == value) return;
                jobPath = value;
                NotifyPropertyChanged(() => JobPath);
            }
        }

        public DateTime? CreateDate
        {
            get { return createDate; }
            set
            {
                if (createDate == value) return;
                createDate = value;
                NotifyPropertyChanged(() => CreateDate);
            }
        }

        public ObservableCollection<Specifier> SpecifierList
        {
            get
            {
                // Each read returns a fresh collection built from the private list. Items added to
                // the returned collection never reach specifierList, and a null list makes the
                // read throw.
                return new ObservableCollection<Specifier>(specifierList);
            }
            set
            {
                specifierList = value.ToList();
                NotifyPropertyChanged(() => SpecifierList);
                // Also raises a notification for the index so that a bound selector re-reads its
                // position after the items change.
                NotifyPropertyChanged(() => SelectedSpecifierIndex);
            }
        }

        public Specifier SelectedSpecifier
        {
            get { return selectedSpecifier; }
            set
            {
                selectedSpecifier = value;
                // The index is set from the specifier's Id, not from its position in the list.
                // Null clears it to -1, so a selection of Id 3 gives index 3 even if that item
                // sits first.
                SelectedSpecifierIndex = SelectedSpecifier != null ? (int)SelectedSpecifier.Id : -1;
                NotifyPropertyChanged(() => SelectedSpecifier);
            }
        }

        public int SelectedSpecifierIndex
        {
            get { return selectedSpecifierIndex; }
            set
            {
                selectedSpecifierIndex = value;
                NotifyPropertyChanged(() => SelectedSpecifierIndex);
            }
        }

        public string SelectedSpecifierText
        {
            get { return selectedSpecifierText; }
            set
            {
                selectedSpecifierText = value;
                NotifyPropertyChanged(() => SelectedSpecifierText);
            }
        }

        public ObservableCollection<Master> MasterList
        {
            get
            {
                // Returns a copy, like SpecifierList. Edits made through the returned collection
                // do not touch masterList.
                return new ObservableCollection<Master>(masterList);
            }
            set
            {
                masterList = value.ToList();
                NotifyPropertyChanged(() => MasterList);
            }
        }

        public Master SelectedMaster
        {
            get { return selectedMaster; }
            set
            {
                selectedMaster = value;
                NotifyPropertyChanged(() => SelectedMaster);
            }
        }

        public int SelectedMasterIndex
        {
            get { return selectedMasterIndex; }
            set
            {
                selectedMasterIndex = value;
                NotifyPropertyChanged(() => SelectedMasterIndex);
            }
        }

        public ObservableCollection<WorkingDirectory> WorkingDirectoryList
        {
            get { return new ObservableCollection<WorkingDirectory>(workingDirectoryList); }
            set
            {
                // Compares against a newly built list, so the early return does not fire for a
                // different list object and the assignment and notification still run.
                if (workingDirectoryList == value.ToList()) return;

                workingDirectoryList = value.ToList();
                NotifyPropertyChanged(() => WorkingDirectoryList);
            }
        }

        public WorkingDirectory SelectedWorkingDirectory
        {
            get { return selectedWorkingDirectory; }
            set
            {
                selectedWorkingDirectory = value;
                NotifyPropertyChanged(() => SelectedWorkingDirectory);
            }
        }

        public bool SubType
        {
            get { return subType; }
            set
            {
                subType = value;
                NotifyPropertyChanged(() => SubType);
            }
        }

        public SubmittalRegister SubmittalRegisterFormat
        {
            get
            {
                return submittalRegisterFormat;
            }
            set
            {
                // The early return keeps the notifications below from firing when the same format
                // is set again.
                if (submittalRegisterFormat == value) return;
                submittalRegisterFormat = value;
                OnPropertyChanged("SubmittalRegisterFormat");
                // Every derived flag is announced here because each is computed from this one
                // field. Without these lines, bound radio buttons would not update when the format
                // changes.
                OnPropertyChanged("IsArmy");
                OnPropertyChanged("IsNavy");
                OnPropertyChanged("IsLORVAVEX");
                OnPropertyChanged("IsUFGS");
                OnPropertyChanged("IsNotUFGS");
                // Choosing UFGS turns SubType on. Other formats leave SubType as it was.
                if (submittalRegisterFormat == SubmittalRegister.UFGS) SubType = true;
            }
        }
   
        public bool IsArmy
        {
            get
            {
                return SubmittalRegisterFormat == SubmittalRegister.Army;
            }
            set
            {
                // Assigning false keeps the current format, so unchecking a radio button never
                // clears the choice. Only assigning true switches it, and the same rule holds for
                // the other three flags.
                SubmittalRegisterFormat = value ? SubmittalRegister.Army : SubmittalRegisterFormat;
            }
        }

        public bool IsNavy
        {
            get
            {
                return SubmittalRegisterFormat == SubmittalRegister.Navy;
            }
            set
            {
                SubmittalRegisterFormat = value ? SubmittalRegister.Navy : SubmittalRegisterFormat;
            }
        }

        public bool IsLORVAVEX
        {
            get
            {
                return SubmittalRegisterFormat == SubmittalRegister.LORVAVEX;
            }
            set
            {
                SubmittalRegisterFormat = value ? SubmittalRegister.LORVAVEX : SubmittalRegisterFormat;
            }
        }

        public bool IsUFGS
        {
            get
            {
                return SubmittalRegisterFormat == SubmittalRegister.UFGS;
            }
            set
            {
                SubmittalRegisterFormat = value ? SubmittalRegister.UFGS : SubmittalRegisterFormat;
                // Raised again here even though the format setter already announces it. This also
                // covers the case where the format was already UFGS and the setter returned early.
                OnPropertyChanged("IsNotUFGS");
            }
        }

        public bool IsNotUFGS
        {
            // Read-only inverse of IsUFGS, for bindings that need the opposite state. Only the
            // format setter and IsUFGS raise its change.
            get { return SubmittalRegisterFormat != SubmittalRegister.UFGS; }
        }

        public string JobOrMaster
        {
            get { return jobOrMaster; }
            set
            {
                jobOrMaster = value;
                // Compared in upper case, so "master", "Master" and "MASTER" all select master
                // mode. Any other text selects job mode.
                if (value.ToUpper() == "MASTER")
                {
                    IsHidden = true;
                    this.LblTextName = "Master name: ";
                    // Master mode hides the job-only fields and turns off title validation in both
                    // the MasterTitle setter and ValidateData.
                    ValidateTitle = false;
                }
                else
                {
                    IsHidden = false;
                    this.LblTextName = "Job name: ";
                    ValidateTitle = true;
                }
            }
        }

        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                NotifyPropertyChanged(() => IsHidden);
            }
        }

        public bool IsSRFHidden
        {
            get { return isSRFHidden; }
            set
            {
                isSRFHidden = value;
                NotifyPropertyChanged(() => IsSRFHidden);
            }
        }

        public String LblTextName
        {
            get { return lblTextName; }
            set
            {
                lblTextName = value;
                NotifyPropertyChanged(() => LblTextName);
            }
        }

        public string Version
        {
            get { return version; }
            set
            {
                if (version == value) { return; }
                version = value;
                NotifyPropertyChanged(() => Version);
            }
        }

        public string LblSourceVersion
        {
            get { return lblSourceVersion; }
            set
            {
                if (lblSourceVersion == value) { return; }
                lblSourceVersion = value;
                NotifyPropertyChanged(() => LblSourceVersion);
            }
        }

        public bool VersionVisible
        {
            get { return versionVisible; }
            set
            {
                if (versionVisible == value) { return; }
                versionVisible = value;
                NotifyPropertyChanged(() => VersionVisible);
            }
        }

        /// <summary>
        /// Read by the MasterTitle setter and by ValidateData. Changing it does not check the title
        /// again; the new value applies only to later edits and saves.
        /// </summary>
        public bool ValidateTitle
        {
            get { return validateTitle; }
            set
            {
                if (validateTitle == value) return;
                validateTitle = value;
                OnPropertyChanged("ValidateTitle");
            }
        }

        public bool IsExisting
        {
            get { return isExisting; }
            set
            {
                isExisting = value;
                OnPropertyChanged("IsExisting");
            }
        }

        public string ProjectNameToolTip
        {
            get { return projectNameToolTip; }
            set
            {
                projectNameToolTip = value;
                OnPropertyChanged("ProjectNameToolTip");
            }
        }

        public string MasterTitleToolTip
        {
            get { return masterTitleToolTip; }
            set
            {
                masterTitleToolTip = value;
                OnPropertyChanged("MasterTitleToolTip");
            }
        }

        #region Commands
        public RelayCommand ShowWorkingDirectoryCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command object.
                return showWorkingDirectoryCommand ?? (showWorkingDirectoryCommand = new RelayCommand(() =>
                {
                    LoadWorkingDirectoryWindow();
                }));
            }
        }

        public RelayCommand ShowConnectMastersCommand
        {
            get
            {
                return showConnectMastersCommand ?? (showConnectMastersCommand = new RelayCommand(() =>
                {
                    LoadConnectMastersWindow();
                }));
            }
        }
        #endregion Commands

        #region IDataErrorInfo Members
        /// <summary>
        /// Always empty. Error text reaches the user through the message box in ValidateData
        /// instead.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }
        #endregion
        #endregion properties

 

        #region methods

        /// <summary>
        /// Fills the list and sets the index to 0 without setting SelectedSpecifier. SaveChanges
        /// therefore falls back to SelectedSpecifierText until a specifier is actually picked.
        /// </summary>
        public void LoadSpecifiers()
        {
            specifierList = specifierRepository.GetAll();
            SpecifierList = new ObservableCollection<Specifier>(specifierList);
            SelectedSpecifierIndex = 0;
        }

        public void LoadWorkingDirectories()
        {
            // Only active directories are offered, and the field is filled before the loop below
            // reads it.
            workingDirectoryList = workingDirectoryRepository.GetActive();
            WorkingDirectoryList = new ObservableCollection<WorkingDirectory>(workingDirectoryList);
            // There is no break, so the last match in list order wins. For example, if directories
            // "D:\Work" and "D:\Work2" are both listed and JobPath is "D:\Work2\Jobs\A", both
            // contain-matches hit and the later one in the list is chosen.
            foreach (WorkingDirectory j in workingDirectoryList)
            {
                // With no job loaded, as during construction, the default directory is chosen. If
                // none is flagged as default, SelectedWorkingDirectory keeps its previous value.
                if (JobPath == null)
                {
                    if (j.IsDefaultDirectory)
                    {
                        SelectedWorkingDirectory = j;
                    }
                }
                else
                {
                    // A plain substring test on the path, so it is case-sensitive and has no check
                    // for directory boundaries.
                    if (JobPath.Path.Contains(j.Path))
                    {
                        SelectedWorkingDirectory = j;
                    }
                }

            }
        }

        public void LoadMasters()
        {
            masterList = masterRepository.GetAll();
            MasterList = new ObservableCollection<Master>(masterList);
            // i tracks the position in masterList so SelectedMasterIndex is a list position. This
            // differs from the specifier index, which comes from the Id.
            int i = 0;
            foreach (Master j in masterList)
            {
                if (j.IsDefaultMaster)
                {


                    // The last default master in list order wins. If none is flagged, the
                    // selection is not changed, and SaveChanges then reads SelectedMaster.Name
                    // from whatever was there before.
                    SelectedMaster = j;
                    SelectedMasterIndex = i;
                }
                i++;
            }
        }

        public void LoadSubmitalRegisters()
        {
            // Setting IsUFGS selects the UFGS format. The later false assignments keep the current
            // format, so the net result is UFGS with SubType on.
            IsUFGS = true;
            SubType = true;
            IsArmy = false;
            IsLORVAVEX = false;
            IsNavy = false;
        }

        /// <summary>
        /// Fills the caller's Job only when ValidateData passes, and returns that result. On false
        /// the job is left untouched and the user has already seen the error box.
        /// </summary>
        public bool SaveChanges(ref Job myJob)
        {
            List<Msg> listMsgs = new List<Msg>();

            // The job's ProjectTypeNoSpace fills the blank in the name-length message and is
            // passed as the type for the duplicate-name lookup.
            bool ret = ValidateData(myJob.ProjectTypeNoSpace, out listMsgs);

            if (ret)
            {
                myJob.CreateDate = createDate;
                // Upper-cased again even though the JobName setter already upper-cases. This also
                // covers a name written straight to the field, for example by LoadJob.
                myJob.Name = JobName.ToUpper();
                myJob.Title = JobTitle;
                // Builds the job folder under the selected directory. For example, directory
                // "D:\Work" and name "ABC" give "D:\Work\Jobs\ABC"; ValidateData has already
                // required a working directory.
                myJob.Path = String.Format("{0}\\Jobs\\{1}", SelectedWorkingDirectory.Path, myJob.Name);
                myJob.Contract = jobContract;
                myJob.Location = jobLocation;
                // A specifier picked from the list takes priority. Otherwise any free text typed
                // into the specifier box is saved.
                if (SelectedSpecifier != null)
                {
                    myJob.MainSpecifier = SelectedSpecifier.Name;
                }
                else
                {
                    myJob.MainSpecifier = SelectedSpecifierText;
                }
                myJob.Source = jobSource;
                myJob.PrimaryMaster = SelectedMaster.Name;
                myJob.SubType = SubType;

                // Maps the enum to its integer value for storage. Any format other than UFGS,
                // LORVAVEX or Navy is saved as Army.
                if (SubmittalRegisterFormat == SubmittalRegister.UFGS)
                {
                    myJob.SubmittalRegisterFormat = (int)SubmittalRegister.UFGS;
                }
                else if (SubmittalRegisterFormat == SubmittalRegister.LORVAVEX)
                {
                    myJob.SubmittalRegisterFormat = (int)SubmittalRegister.LORVAVEX;
                }
                else if (SubmittalRegisterFormat == SubmittalRegister.Navy)
                {
                    myJob.SubmittalRegisterFormat = (int)SubmittalRegister.Navy;
                }
                else
                {
                    myJob.SubmittalRegisterFormat = (int)SubmittalRegister.Army;
                }

                myJob.PrimaryMaster = SelectedMaster.Name;
                myJob.SelectedMaster = SelectedMaster;
                // Replaces any existing sections with a fresh list. Standard sections are then
                // added only for the features the selected master offers.
                myJob.Sections = new List<Section>();
                if (myJob.SelectedMaster.HasSubmittalProcedures)
                {
                    Section submittalProceduresSection = new Section();
                    // Each added section has only its number and title set here.
                    submittalProceduresSection.Name = "01 33 00";
                    submittalProceduresSection.Title = "SUBMITTAL PROCEDURES";
                    myJob.Sections.Add(submittalProceduresSection);
                }

                if (myJob.SelectedMaster.HasReferencePublications)
                {
                    Section referencePublicationsSection = new Section();
                    referencePublicationsSection.Name = "01 42 00";
                    referencePublicationsSection.Title = "SOURCES FOR REFERENCE PUBLICATIONS";
                    myJob.Sections.Add(referencePublicationsSection);
                }

                
            }
            return ret;
        }

        public bool SaveChanges(ref Master myMstr)
        {
            List<Msg> listMsgs = new List<Msg>();

            // Uses the master's ProjectTypeNoSpace for the message text and the duplicate lookup,
            // like the Job overload.
            bool ret = ValidateData(myMstr.ProjectTypeNoSpace, out listMsgs);

            if (ret)
            {
                myMstr.CreateDate = createDate;
                myMstr.Name = JobName.ToUpper();
                // MasterTitle reads the same field as JobTitle, so whatever title the form holds
                // is saved.
                myMstr.Title = MasterTitle;
                myMstr.Version = Version;
                myMstr.Source = JobSource;
                // Same layout as the job path but under a Masters folder, for example
                // "D:\Work\Masters\ABC".
                myMstr.Path = String.Format("{0}\\Masters\\{1}", SelectedWorkingDirectory.Path, myMstr.Name);
                if (SelectedSpecifier != null)
                {
                    myMstr.MainSpecifier = SelectedSpecifier.Name;
                }
                else
                {
                    myMstr.MainSpecifier = SelectedSpecifierText;
                }
                myMstr.SubType = SubType;
                // Same integer mapping as the Job overload, with Army as the fallback.
                if (SubmittalRegisterFormat == SubmittalRegister.UFGS)
                {
                    myMstr.SubmittalRegisterFormat = (int)SubmittalRegister.UFGS;
                } else if (SubmittalRegisterFormat == SubmittalRegister.LORVAVEX)
                {
                    myMstr.SubmittalRegisterFormat = (int)SubmittalRegister.LORVAVEX;
                } else if (SubmittalRegisterFormat == SubmittalRegister.Navy)
                {
                    myMstr.SubmittalRegisterFormat = (int)SubmittalRegister.Navy;
                } else
                {
                    myMstr.SubmittalRegisterFormat = (int)SubmittalRegister.Army;
                }
            }
            return ret;
        }

        public void LoadWorkingDirectoryWindow()
        {
            WorkingDirectoryViewModel wdvm = new WorkingDirectoryViewModel();
            dialogService.ShowDialog(this, wdvm);

            // The list is reloaded only when the dialog reports a true result, so cancelling keeps
            // the current selection.
            if (wdvm.WindowCloseResult == true)
            {
                LoadWorkingDirectories();
            }

        }
        public void LoadConnectMastersWindow()
        {
            ConnectMastersViewModel cmvm = new ConnectMastersViewModel();
            dialogService.ShowDialog(this, cmvm);

            // After masters are connected, LoadMasters rebuilds the list and picks the default
            // master again.
            if (cmvm.WindowCloseResult == true)
            {
                LoadMasters();
            }

        }
        /// <summary>
        /// Resets entry fields through their backing fields, so no change notifications are raised,
        /// and leaves jobTitle as it is. The empty strings let ValidateData read the lengths of
        /// contract, location and source without null checks.
        /// </summary>
        public void LoadJob()
        {
            createDate = DateTime.Now;
            jobName = string.Empty;
            jobContract = string.Empty;
            jobLocation = string.Empty;
            jobSource = string.Empty;
            // JobPath is still unset at construction, so this picks the default working directory.
            LoadWorkingDirectories();
            LoadMasters();
            LoadSpecifiers();
            LoadSubmitalRegisters();
        }

        /// <summary>
        /// Collects every problem found instead of stopping at the first one, shows them together
        /// in one error box, and returns true only when none were found. Any message from the
        /// duplicate check counts as a failure, whatever its category.
        /// </summary>
        private bool ValidateData(string baseType, out List<Msg> listMsgs)
        {
            bool bRet = false;
            listMsgs = new List<Msg>();

            // Length 17 or more fails, so names may be 1 to 16 characters long. Whitespace-only
            // names fail too.
            if (string.IsNullOrWhiteSpace(jobName) || jobName.Length >= 17)
            {
                listMsgs.Add(new Msg("Please enter a " + baseType + " name between 1 and 16 characters in length.", MsgCategory.Error));
            }
            else if (!Regex.IsMatch(jobName, "^[a-zA-Z0-9_-]*$"))
            {
                listMsgs.Add(new Msg("Job and Master names can use letters, numbers, underscores, and hyphens, but no spaces or other special characters.", MsgCategory.Error));
            }
            else if (!IsExisting)
            {
                ProjectRepository pr = new ProjectRepository();
                List<Msg> msgs = pr.CheckForDuplicateName(jobName, baseType, true);
                foreach (Msg msg in msgs)
                {
                    listMsgs.Add(msg);
                }
            }
            // Titles are checked only in job mode. In master mode an empty title passes.
            if (ValidateTitle)
            {
                if (string.IsNullOrWhiteSpace(jobTitle) || jobTitle.Length >= 66)
                {
                    listMsgs.Add(new Msg("Please enter a title between 1 and 65 characters in length.", MsgCategory.Error));
                }
            }
            // These fields are not trimmed or required; only a maximum length applies, for example
            // 16 characters for a contract, which passes while 17 fails.
            if (jobContract.Length >= 17)
            {
                listMsgs.Add(new Msg("Contracts cannot be more than 16 characters in length.", MsgCategory.Error));
            }
            if (jobLocation.Length >= 51)
            {
                listMsgs.Add(new Msg("The location cannot be more than 50 characters in length.", MsgCategory.Error));
            }
            if (jobSource.Length >= 22)
            {
                listMsgs.Add(new Msg("The source cannot be more than 21 characters in length.", MsgCategory.Error));
            }
            if (SelectedWorkingDirectory == null)
            {
                listMsgs.Add(new Msg("Please select a working directory.", MsgCategory.Error));
            }
            // Version is only shown for masters and may never be set. Null becomes empty so the
            // length check passes; unlike the other fields, the check here is greater than 10.
            if (Version == null) { Version = string.Empty; }
            if (Version.Length > 10)
            {
                listMsgs.Add(new Msg("Version cannot be more than 10 characters in length.", MsgCategory.Error));
            }

            string strMsgs = string.Empty;

            foreach (Msg m in listMsgs)
            {
                // Messages are joined with line breaks, so "A" and "B" become "A\nB" in a single
                // box.
                if (strMsgs.Length > 0) strMsgs += "\n";
                strMsgs += (m.Message);
            }

            if (!string.IsNullOrEmpty(strMsgs))
            {
                dialogService.ShowMessageBox(this, strMsgs, "SpecsIntact", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            if (listMsgs.Count == 0)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Sets the mode from the given text, then turns title validation off. It stays off even
        /// when the text selects job mode, because JobOrMaster sets it first and this line runs
        /// after.
        /// </summary>
        public void IsMaster(string isMstr)
        {
            JobOrMaster = isMstr;
            ValidateTitle = false;
        }
        #endregion methods
    }
}
