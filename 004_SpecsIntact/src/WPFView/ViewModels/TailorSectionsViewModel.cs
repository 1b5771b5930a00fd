/*
 * Lists the XML specification sections of one Job or Master, with the tailoring tags each one
 * contains, and lets the user check or uncheck those tags. It then tailors the sections through an
 * external editor. ParameterInfo must run first: it stores the caller's WindowParameterPasser and
 * calls LoadContentsOf, which fills Sections and sets SelectedJob or SelectedMaster, SgmlSections,
 * isJob and the count message that later methods read. WinLoaded then sets the title and warns
 * about sections that are not XML. The OK command writes the deselected tags to a tailorRemove.tag
 * file beside the sections, runs the editor on each section that has an unchecked tag and reports
 * the results. The print and export commands reuse the same Sections tree, and export reports
 * completion to the caller through DialogBoolean.
 */
namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Runtime.Caching;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Windows;
    using System.Windows.Forms;
    using Lorvavex.Solveno.SIExplorer.Common;
    using Lorvavex.Solveno.SIExplorer.Data;
    using MessageBox = System.Windows.MessageBox;
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxImage = System.Windows.MessageBoxImage;
    using MessageBoxResult = System.Windows.MessageBoxResult;
    using PrintDocument = System.Drawing.Printing.PrintDocument;
    using PrintPageEventArgs = System.Drawing.Printing.PrintPageEventArgs;

    public class TailorSectionsViewModel : DialogViewModelBase
    {
        #region Fields

        // Variables for REG values (TailorApplyChecks)
        private const string RegFrontEnd = "FrontEnd";
        private const string Settings = "Settings";
        /// <summary>
        /// Registry value name read in LoadContentsOf and written back by OKButtonClick as "1" or
        /// "0", so the auto-apply choice carries over to the next time the dialog opens.
        /// </summary>
        private const string ApplyChecks = "TailorApplyChecks";

        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private string tailorCountMsg;
        private string winTitle;
        private WindowParameterPasser parentWindowInfo;
        private ObservableCollection<TreeItem> sections;
        private Job selectedJob;
        private Master selectedMaster;
        private bool autoApplyChecks;
        private RelayCommand<string> markAllCommand;
        private RelayCommand<TreeItem> checkBoxCheckedCommand;
        private RelayCommand windowLoaded;
        private RelayCommand showPrintCommand;
        private RelayCommand showExportTailoringOptionsCommand;
        private RelayCommand okButtonCommand;
        private RelayCommand showHelpCommand;
        /// <summary>
        /// Names of sections whose file exists but whose first line is not an XML declaration; they
        /// are filled during loading, never added to Sections, and listed in the warning shown by
        /// WinLoaded.
        /// </summary>
        private List<string> sgmlSections;
        /// <summary>
        /// Set by ShowPrint and read by Pd_PrintPage on every page event.
        /// </summary>
        private Font printFont;
        /// <summary>
        /// Shared reader whose position carries from one PrintPage call to the next, so each page
        /// continues where the previous one stopped.
        /// </summary>
        private StreamReader streamToPrint;
        /// <summary>
        /// Passed to the editor as the extra "/x" switch in OKButtonClick.
        /// </summary>
        private bool useRevisions;
        /// <summary>
        /// Reset at the start of each OK run and raised once for each section whose editor result
        /// is a success value.
        /// </summary>
        private int numberTailored;
        private bool isJob;
        /// <summary>
        /// Set by any checkbox click and cleared by WinLoaded; when true, export first asks the
        /// user to confirm.
        /// </summary>
        private bool userHasMadeChanges;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Parameterless route used when the view creates the model itself: it builds a new
        /// HelpRepository and resolves the dialog service from ServiceLocator.
        /// </summary>
        public TailorSectionsViewModel()
            : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        public TailorSectionsViewModel(IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;

            // Hooks this model's validation into the base dialog's input check.
            EvaluateInputData = ValidateData;

            WinTitle = "Tailor Sections";

            // Starting value only; LoadContentsOf replaces it with the stored registry setting.
            AutoApplyChecks = true;
        }

        #endregion Constructors

        #region Public Properties

        public string WinTitle
        {
            get => winTitle;

            set
            {
                if (winTitle == value)
                {
                    return;
                }

                winTitle = value;

                OnPropertyChanged(nameof(WinTitle));
            }
        }

        /// <summary>
        /// Set by whichever loading method builds the list; the private setter keeps outside code
        /// from changing the summary.
        /// </summary>
        public string TailorCountMsg
        {
            get => tailorCountMsg;
            private set
            {
                tailorCountMsg = value;
                OnPropertyChanged(nameof(TailorCountMsg));
            }
        }

        public List<string> SgmlSections
        {
            get => sgmlSections;

            private set
            {
                sgmlSections = value;

                OnPropertyChanged(nameof(SgmlSections));
            }
        }

        /// <summary>
        /// Two-level tree: top items are sections (ItemLevel 1) and their Children are tailoring
        /// tags. Check handling, marking, printing, export and tailoring all walk this shape.
        /// </summary>
        public ObservableCollection<TreeItem> Sections
        {
            get => sections;

            set
            {
                if (sections == value)
                {
                    return;
                }

                sections = value;

                OnPropertyChanged(nameof(Sections));
            }
        }

        public Job SelectedJob
        {
            get => selectedJob;

            set
            {
                if (selectedJob == value)
                {
                    return;
                }

                selectedJob = value;

                OnPropertyChanged(nameof(SelectedJob));
            }
        }

        public Master SelectedMaster
        {
            get => selectedMaster;

            set
            {
                if (selectedMaster == value)
                {
                    return;
                }

                selectedMaster = value;

                OnPropertyChanged(nameof(SelectedMaster));
            }
        }

        /// <summary>
        /// When true, toggling a tag in one section mirrors it to the same-named tag in every
        /// section, and OKButtonClick writes one merged tag file. When false, the tag file is
        /// backed up, rewritten for each section, and restored afterwards.
        /// </summary>
        public bool AutoApplyChecks
        {
            get => autoApplyChecks;

            set
            {
                autoApplyChecks = value;

                OnPropertyChanged(nameof(AutoApplyChecks));
            }
        }

        public string TodayDate { get; private set; }

        public bool UseRevisions
        {
            get => useRevisions;

            set
            {
                useRevisions = value;

                OnPropertyChanged(nameof(UseRevisions));
            }
        }

        public WindowParameterPasser ParentWindowInfo
        {
            get => parentWindowInfo;

            set
            {
                if (parentWindowInfo != value)
                {
                    this.parentWindowInfo = value;

                    OnPropertyChanged(nameof(WindowParameterPasser));
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and cached, so bindings always receive the same
        /// instance.
        /// </summary>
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

        public RelayCommand<TreeItem> CheckBoxCheckedCommand
        {
            get
            {
                return checkBoxCheckedCommand ?? (checkBoxCheckedCommand = new RelayCommand<TreeItem>(CheckBoxChecked));
            }
        }

        public RelayCommand<string> MarkAllCommand
        {
            get
            {
                return markAllCommand ?? (markAllCommand = new RelayCommand<string>(MarkAll));
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                return windowLoaded ?? (windowLoaded = new RelayCommand(() =>
                {
                    WinLoaded();
                }));
            }
        }

        public RelayCommand ShowPrintCommand
        {
            get
            {
                return showPrintCommand ?? (showPrintCommand = new RelayCommand(() =>
                {
                    ShowPrint();
                }));
            }
        }

        public RelayCommand ShowExportTailoringOptionsCommand
        {
            get
            {
                return showExportTailoringOptionsCommand ?? (showExportTailoringOptionsCommand = new RelayCommand(() =>
                {
                    ShowExportTailoringOptions();
                }));
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Entry point the caller uses to hand in the Job or Master to tailor; it must run before
        /// the window loads, because WinLoaded reads parentWindowInfo and the loaded lists.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            this.parentWindowInfo = p;

            // Starts out false so the caller sees true only after a completed export, which is the
            // only place it is set to true.
            parentWindowInfo.DialogBoolean = false;

            LoadContentsOf();
        }

        /// <summary>
        /// Populates window with SpecsIntact data based on the parentWindowInfo's data
        /// </summary>
        public void LoadContentsOf()
        {
            // Default for when no section is listed; otherwise it is replaced below by the
            // Revisions flag of the selected record.
            UseRevisions = true;

            try
            {
                var sgmlLib = new Common.SgmlLibWrapper();

                string applyChecksSetting = sgmlLib.ReadOurRegistryString(RegFrontEnd, Settings, ApplyChecks);

                // Any stored value other than exactly "0" turns auto-apply on, including an empty
                // or missing value: "0" gives false, while "1" or "" give true.
                AutoApplyChecks = (applyChecksSetting == "0" ? 0 : 1) != 0;

                if (parentWindowInfo != null)
                {
                    TreeItem root = new TreeItem
                    {
                        Name = "root"
                    };

                    // Case-insensitive test: a JoborMaster of "Master" takes the master branch,
                    // and any value without "master" in it is treated as a Job.
                    if (parentWindowInfo.JoborMaster.ToLower().Contains("master"))
                    {
                        Sections = new ObservableCollection<TreeItem>(LoadContentsOfMaster());
                        isJob = false;
                    }
                    else
                    {
                        Sections = new ObservableCollection<TreeItem>(LoadContentsOfJob());
                        isJob = true;
                    }
                }

                if (Sections.Count > 0)
                {
                    // Sorting by section name replaces the collection, which raises a change
                    // notification so the view rebinds to the sorted list.
                    Sections = new ObservableCollection<TreeItem>(Sections.OrderBy(i => i.Name));

                    // Every item from one load shares a base type, so the first item decides
                    // whether the Master's or the Job's Revisions flag is used.
                    UseRevisions = Sections[0].BaseType == "Master" ? SelectedMaster.Revisions : SelectedJob.Revisions;
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);

                dialogService.ShowMessageBox(this, "We're sorry, but SpecsIntact encountered an error showing Tailoring Options:\n\n" + e.Message, "Error Showing Tailoring Options", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Builds the tree for a Master from its section records, or from the cached added-sections
        /// list when one is present. Only sections with at least one tailoring tag are returned.
        /// </summary>
        public List<TreeItem> LoadContentsOfMaster()
        {
            List<TreeItem> treeItems = new List<TreeItem>();

            MasterRepository masterRepo = new MasterRepository();

            SgmlSections = new List<string>();

            // Must be set before the cached branch runs, because LoadContentsOfAddSections builds
            // the section paths from SelectedMaster.Path.
            SelectedMaster = masterRepo.GetMaster(parentWindowInfo.JoborMasterName);

            SectionRepository sectionRepo = new SectionRepository();

            int numberOfSections = 0;

            // When the default MemoryCache holds an "addedSections" entry, that list replaces the
            // repository's section list, and the cached branch writes its own count message.
            if (MemoryCache.Default.Contains("addedSections"))
            {
                treeItems = LoadContentsOfAddSections("Master");
            }
            else
            {
                foreach (Section section in sectionRepo.GetMasterByPath(SelectedMaster.Path, null, SelectedMaster.Name, true))
                {
                    // Names containing ".doc", in any case, are skipped completely: they are not
                    // listed, not reported as SGML and not counted.
                    if (section.Name.ToLower().IndexOf(".doc") < 0)
                    {
                        string path = SelectedMaster.Path + "\\" + section.Name + ".sec";

                        if (string.IsNullOrEmpty(section.PreparingActivity))
                        {
                            // Fills the preparing activity from the section file when the
                            // repository record has none.
                            section.PreparingActivity = sectionRepo.GetSectionPreparingActivity(path);
                        }

                        string readLine = string.Empty;

                        if (File.Exists(path))
                        {
                            readLine = ReadLine(path);

                            // A file counts as XML only when its first line starts with "<?xml";
                            // any other existing file is reported as SGML instead of being listed.
                            if (readLine.StartsWith("<?xml"))
                            {
                                TreeItem item = new TreeItem
                                {
                                    Name = section.Name,
                                    Title = section.Title,
                                    Path = SelectedMaster.Path,
                                    ItemLevelName = "Section",
                                    ItemLevel = 1,
                                    IsChecked = true,
                                    BaseType = "Master",
                                    HasChildren = false,
                                    Action = string.Empty,
                                    Source = string.Empty,
                                    ModifiedOn = section.ModifiedOn,
                                    CSIFormatCurrent = section.CsiMasterFormat,
                                    Children = sectionRepo.GetTailorTags(path, section.Name),
                                    IsNodeExpanded = true,
                                    IsCbx3State = true,
                                    ChildrenLoaded = true,
                                    ToolTip = $"Section {section.Name}",
                                    PreparingActivity = section.PreparingActivity,
                                    IsLoaded = true
                                };

                                // Counts only XML sections, so the first number in the Master
                                // message is the number of XML sections found, not the total
                                // number of Master sections.
                                numberOfSections++;

                                // Sections without tailoring tags are counted but left out of the
                                // list, since there is nothing in them to tailor.
                                if (item.Children.Count() > 0)
                                {
                                    treeItems.Add(item);
                                }
                            }
                            else
                            {
                                SgmlSections.Add(section.Name);
                            }
                        }
                    }
                }

                // Example: 7 XML sections, 4 of them with tags, give "Of the 7 Sections selected.
                // 4 Sections with Tailoring Options are listed."
                TailorCountMsg = "Of the " + numberOfSections + " Sections selected.  " + treeItems.Count() + " Sections with Tailoring Options are listed.";
            }

            return treeItems;
        }

        /// <summary>
        /// Job counterpart of LoadContentsOfMaster; it reads each section file from the Job's
        /// pulldata subfolder and uses the section's Source.
        /// </summary>
        public List<TreeItem> LoadContentsOfJob()
        {
            SgmlSections = new List<string>();

            List<TreeItem> treeItems = new List<TreeItem>();

            JobRepository jobRepo = new JobRepository();

            SectionRepository sectionRepo = new SectionRepository();

            SelectedJob = jobRepo.GetByNameandPath(parentWindowInfo.JoborMasterName, parentWindowInfo.JoborMasterPath, true);

            if (MemoryCache.Default.Contains("addedSections"))
            {
                treeItems = LoadContentsOfAddSections("Job");
            }
            else
            {
                foreach (Section section in SelectedJob.Sections)
                {
                    string path = SelectedJob.Path + "\\pulldata\\" + section.Name + ".sec";

                    string readLine = string.Empty;

                    if (string.IsNullOrEmpty(section.PreparingActivity))
                    {
                        section.PreparingActivity = sectionRepo.GetSectionPreparingActivity(path);
                    }

                    // A section whose file is missing is skipped without notice, but it is still
                    // counted in the message below, which uses the Job's full section count.
                    if (File.Exists(path))
                    {
                        readLine = ReadLine(path);

                        if (readLine.StartsWith("<?xml"))
                        {
                            TreeItem item = new TreeItem
                            {
                                Name = section.Name,
                                Title = section.Title,
                                Path = SelectedJob.Path,
                                ItemLevelName = "Section",
                                ItemLevel = 1,
                                IsChecked = true,
                                BaseType = "Job",
                                HasChildren = false,
                                Action = string.Empty,
                                Source = section.Source,
                                ModifiedOn = section.ModifiedOn,
                                Children = sectionRepo.GetTailorTags(path, section.Name),
                                IsNodeExpanded = true,
                                IsCbx3State = true,
                                ChildrenLoaded = true,
                                ToolTip = $"Section {section.Name}",
                                PreparingActivity = section.PreparingActivity,
                                IsLoaded = true
                            };

                            if (item.Children.Count() > 0)
                            {
                                treeItems.Add(item);
                            }
                        }
                        else
                        {
                            SgmlSections.Add(section.Name);
                        }
                    }
                }

                // Example: 10 Job sections, of which 3 files are missing, 2 are SGML and 5 are XML
                // with 4 having tags, give "Of the 10 Sections selected.  4 Sections with
                // Tailoring Options are listed."
                TailorCountMsg = "Of the " + SelectedJob.Sections.Count().ToString() + " Sections selected.  " + treeItems.Count() + " Sections with Tailoring Options are listed.";
            }

            return treeItems;
        }

        /// <summary>
        /// Rebuilds the tree from the TreeItems cached under "addedSections". A baseType of
        /// "Master" reads from the Master folder, and any other value reads from the Job's pulldata
        /// folder.
        /// </summary>
        public List<TreeItem> LoadContentsOfAddSections(string baseType)
        {
            SgmlSections = new List<string>();

            List<TreeItem> treeItems = new List<TreeItem>();

            // The as-cast yields null when the entry is gone or is not a List<TreeItem>; the
            // method then returns an empty list and leaves TailorCountMsg unchanged.
            List<TreeItem> sections = MemoryCache.Default["addedSections"] as List<TreeItem>;

            string path = string.Empty;

            if (sections == null)
            {
                return treeItems;
            }

            foreach (TreeItem tItem in sections)
            {
                // Converts the cached item to a Section so the same name, title, source and date
                // fields are available as in the repository-based loaders.
                Section section = tItem.ToSection();

                SectionRepository sectionRepo = new SectionRepository();

                if (baseType == "Master")
                {
                    path = SelectedMaster.Path + "\\" + section.Name + ".sec";
                }
                else
                {
                    path = SelectedJob.Path + "\\pulldata\\" + section.Name + ".sec";
                }

                string readLine = string.Empty;

                if (File.Exists(path))
                {
                    readLine = ReadLine(path);

                    if (readLine.StartsWith("<?xml"))
                    {
                        TreeItem item = new TreeItem
                        {
                            Name = section.Name,
                            Title = section.Title,
                            Path = baseType == "Job" ? SelectedJob.Path : SelectedMaster.Path,
                            ItemLevelName = "Section",
                            ItemLevel = 1,
                            IsChecked = true,
                            BaseType = baseType,
                            HasChildren = false,
                            Action = string.Empty,
                            Source = baseType == "Job" ? section.Source : string.Empty,
                            ModifiedOn = section.ModifiedOn,
                            Children = sectionRepo.GetTailorTags(path, section.Name),
                            IsNodeExpanded = true,
                            IsCbx3State = true,
                            ChildrenLoaded = true,
                            IsLoaded = true,
                            ToolTip = $"Section {section.Name}"
                        };

                        if (item.Children.Count() > 0)
                        {
                            treeItems.Add(item);
                        }
                    }
                    else
                    {
                        SgmlSections.Add(section.Name);
                    }
                }
            }

            // The first number counts every cached item, including those whose file is missing or
            // in SGML format.
            TailorCountMsg = "Of the " + sections.Count() + " Sections selected.  " + treeItems.Count() + " Sections with Tailoring Options are listed.";

            return treeItems;
        }

        /// <summary>
        /// Opens the context help page for this dialog, owned by this dialog's window handle;
        /// failures are logged and shown, not rethrown.
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                this.helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.SpecsIntact_5_Main_Help_Tailor_Specification_Sections_Page);
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);

                this.dialogService.ShowMessageBox(this, "We're sorry, but SpecsIntact encountered an error trying to show help:\n\n" + e.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void ShowPrint()
        {
            UIHelper.SetBusyState();

            try
            {
                // Uses the Job's folder when a Job with a path is selected, otherwise the Master's
                // folder.
                string tempPath = SelectedJob?.Path == null ? SelectedMaster.Path : SelectedJob.Path;

                var utcDateTime = DateTime.UtcNow.Date;

                // The PrintDialog uses a temp file to write data to before printing.
                // Check for writeability, and then check for write access, and if neither, then write to My Documents.
                if (FileSystemExplorerService.HasWriteAccessToFolder(tempPath))
                {
                    tempPath = tempPath + "\\tailorsections.txt";
                }
                else
                {
                    // First fallback is a SpecsIntactWD folder under the user's Personal folder.
                    tempPath = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\SpecsIntactWD";

                    if (FileSystemExplorerService.HasWriteAccessToFolder(tempPath))
                    {
                        tempPath = tempPath + "\\tailorsections.txt";
                    }
                    else
                    {
                        // Last fallback is the application path from RegistryFunctions, which is
                        // used without a further write check.
                        RegistryFunctions registryFunctions = new RegistryFunctions();

                        tempPath = registryFunctions.GetAppPath();

                        tempPath = tempPath + "\\tailorsections.txt";
                    }
                }

                using (StreamWriter outfile = new StreamWriter(tempPath))
                {
                    // For a Master the header is just the Master name; for a Job it is the Job
                    // name followed by " as of " and today's UTC date in MM/dd/yyyy form.
                    string headerTitle = SelectedJob?.Name == null ? SelectedMaster.Name : SelectedJob.Name + " as of " + utcDateTime.ToString("MM/dd/yyyy");

                    headerTitle = "Tailor Sections " + headerTitle;

                    // Centres the header in an 80-column line: a 40-character header gives k = 20,
                    // padded with 20 spaces on each side, and a 41-character header gives k = (80
                    // - 41) / 2 = 19 because the division rounds down.
                    int k = (80 - headerTitle.Length) / 2;

                    string addblanks = new String(' ', k);

                    headerTitle = addblanks + headerTitle + addblanks;

                    outfile.WriteLine(headerTitle);

                    outfile.WriteLine();

                    // Each section is written as "name title", its tags follow on lines indented
                    // five spaces, and a blank line separates sections.
                    foreach (TreeItem section in Sections)
                    {
                        outfile.WriteLine(section.Name + " " + section.Title);

                        foreach (var child in section.Children)
                        {
                            outfile.WriteLine("     " + child.Name + " " + child.Title);
                        }

                        outfile.WriteLine();
                    }

                    outfile.Close();

                    outfile.Dispose();
                }

                // Stays open while PrintDocument raises PrintPage, because Pd_PrintPage reads from
                // this field; it is closed in the finally block.
                streamToPrint = new StreamReader(tempPath);

                try
                {
                    printFont = new Font("Arial", 10);

                    PrintDocument pd = new PrintDocument();

                    // PrintDocument calls Pd_PrintPage once per page until the handler sets
                    // HasMorePages to false.
                    pd.PrintPage += new PrintPageEventHandler(Pd_PrintPage);

                    PrintDialog printDialog = new PrintDialog();

                    printDialog.Document = pd;

                    // Enables the page-range choice in the print dialog.
                    printDialog.AllowSomePages = true;

                    if (printDialog.ShowDialog() == DialogResult.OK)
                    {
                        pd.PrinterSettings = printDialog.PrinterSettings;

                        // Prints only on OK; on cancel nothing is printed, but the finally block
                        // still closes the reader and deletes the temporary file.
                        pd.Print();
                    }
                }
                finally
                {
                    // Must come before File.Delete, which fails on a file that still has an open
                    // handle.
                    streamToPrint.Close();

                    // Delete the temporary file
                    File.Delete(tempPath);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);

                dialogService.ShowMessageBox(this, "We're sorry, but SpecsIntact encountered an error printing Tailoring Options:\n\n" + e.Message, "Error Printing Tailoring Options", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Hands the current tree to the export dialog and closes this dialog when export reports
        /// success.
        /// </summary>
        public void ShowExportTailoringOptions()
        {
            MessageBoxResult continueAnswer = MessageBoxResult.None;

            // Prompts only when a checkbox was clicked after the window loaded; otherwise
            // continueAnswer stays None, which is not No, so export goes ahead.
            if (userHasMadeChanges)
            {
                string baseType = isJob ? "Job" : "Master";

                string msg = "You have modified Tailoring Options for this " + baseType;

                msg += ", but have not tailored any Sections yet.  \nIf you export Tailoring Options now, SpecsIntact will not retain your settings, and you will need to reenter them. \n\nAre you sure you want to continue?“";

                string caption = "Tailor Sections";

                MessageBoxButton buttons = MessageBoxButton.YesNo;

                MessageBoxImage icon = MessageBoxImage.Asterisk;

                continueAnswer = MsgBox(msg, caption, buttons, icon);
            }

            // Only an explicit No cancels the export.
            if (continueAnswer == MessageBoxResult.No)
            {
                return;
            }

            try
            {
                if (Sections.Count > 0)
                {
                    var exportTailoringOptionsViewModel = new ExportTailoringOptionsViewModel();

                    // The passer carries the live Sections tree, so the export sees the current
                    // checkbox states even though nothing has been tailored yet.
                    WindowParameterPasser tailorOptions = new WindowParameterPasser
                    {
                        SectionsTree = Sections,

                        JoborMasterPath = SelectedJob != null ? SelectedJob.Path : SelectedMaster.Path,

                        SelectedJob = SelectedJob,

                        SelectedMaster = SelectedMaster,

                        JoborMaster = isJob ? "Job" : "Master",

                        ApplicationSettings = parentWindowInfo.ApplicationSettings,

                        JoborMasterName = parentWindowInfo.JoborMasterName
                    };

                    exportTailoringOptionsViewModel.ParameterInfo(tailorOptions);

                    // Modal; control returns here only after the export dialog closes.
                    this.dialogService.ShowDialog(this, exportTailoringOptionsViewModel);

                    var finished = exportTailoringOptionsViewModel.WindowCloseResult;

                    // Anything other than true leaves this dialog open, so the user can keep
                    // working after a cancelled export.
                    if (finished == true)
                    {
                        // Tells the caller an export completed, then closes this dialog.
                        parentWindowInfo.DialogBoolean = true;

                        this.OnRequestClose(true);
                    }
                }
                else
                {
                    string msg = "There are no Tailoring Options to export";

                    string caption = "Tailor Sections";

                    MessageBoxButton buttons = MessageBoxButton.OK;

                    MessageBoxImage icon = MessageBoxImage.Asterisk;

                    MsgBox(msg, caption, buttons, icon);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);

                this.dialogService.ShowMessageBox(this, "We're sorry, but SpecsIntact encountered an error exporting Tailoring Options:\n\n" + e.Message, "Error Exporting Tailoring Options", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion Public Methods

        #region Methods

        /// <summary>
        /// The message list is created empty and nothing adds to it, so no message is produced and
        /// the result is always true.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();

            // Generate our output message by combining all registered Msgs in the ViewModel
            string finalMsg = string.Empty;

            foreach (Msg m in listMsgs)
            {
                if (finalMsg.Length > 0)
                {
                    finalMsg += "\n";
                }

                finalMsg += m.Message;
            }

            return (listMsgs.Count <= 0) ? true : false;
        }

        private void WinLoaded()
        {
            // Starts each window session with no recorded changes, so the export prompt reflects
            // only clicks made after loading.
            userHasMadeChanges = false;

            // Example: "Tailor Sections in Job: " followed by the Job or Master name from the
            // passer.
            WinTitle = $"Tailor Sections in {(isJob ? "Job" : "Master")}: {parentWindowInfo.JoborMasterName}";

            // Informational only; the listed sections are already excluded from Sections and
            // cannot be tailored here.
            if (SgmlSections != null && SgmlSections.Count() > 0)
            {
                string msg = "The following sections are in SGML format and need to be converted to XML format prior to tailoring\n";

                foreach (string section in SgmlSections)
                {
                    msg += section + "\n";
                }

                string caption = "WARNING";

                MessageBoxButton buttons = MessageBoxButton.OK;

                MessageBoxImage icon = MessageBoxImage.Exclamation;

                MsgBox(msg, caption, buttons, icon);
            }
        }

        /// <summary>
        /// Routes every message box through the dialog service with this model as owner.
        /// </summary>
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return this.dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        /// <summary>
        /// Applies the checked and unchecked tags to the section files, reports the outcome and
        /// always closes the dialog at the end.
        /// </summary>
        private void OKButtonClick()
        {
            UIHelper.SetBusyState();

            numberTailored = 0;

            try
            {
                // With nothing listed, the dialog closes without touching the tag file or the
                // registry.
                if (Sections.Count == 0)
                {
                    OnRequestClose(true);

                    return;
                }

                List<TreeItem> sectionsToPullAgain = new List<TreeItem>();

                SectionRepository secRepo = new SectionRepository();

                // Always ends in a backslash: the Master folder, or the Job's pulldata folder.
                string rootPath = GetRootPath();

                string tailoringPath = rootPath + "tailorRemove.tag";

                string tailorRemoveFileMsg = string.Empty;

                string xmlNotTailoredMsg = string.Empty;

                string errorMsg = string.Empty;

                // The backup name is the tag file name with "temp" appended, so "tailorRemove.tag"
                // becomes "tailorRemove.tagtemp".
                string tailoringTagsBackupPath = tailoringPath + "temp";

                // With auto-apply off, the tag file is rewritten for each section below, so any
                // existing file is saved first and restored afterwards.
                if (!AutoApplyChecks && File.Exists(tailoringPath))
                {
                    File.Copy(tailoringPath, tailoringTagsBackupPath, true);
                }

                // original settings
                List<string> allRemovedTags = GetListOfRemovedTags(tailoringPath);

                // Update the tailoring path without removing all the checked tags for each section.
                secRepo.SetListOfDeSelectedTailoringTags(tailoringPath, allRemovedTags);

                // UpdTailorFile                (sets and adds/removes)
                foreach (TreeItem section in Sections)
                {
                    // Section file inside the root folder, for example "<root>NAME.sec".
                    string sectionPath = rootPath + section.Name + ".sec";

                    if (!AutoApplyChecks)
                    {
                        // Rewrites the tag file with only this section's unchecked tags before the
                        // editor runs. GetSingleSectionRemovedTags clears and refills the
                        // allRemovedTags list object itself, so the merged list no longer holds
                        // its earlier contents after this call.
                        secRepo.SetListOfDeSelectedTailoringTags(tailoringPath, GetSingleSectionRemovedTags(section, allRemovedTags));
                    }

                    // The editor runs only for sections with at least one unchecked tag; fully
                    // checked sections are skipped and not counted.
                    if (section.Children.Find(s => s.IsChecked == false) != null)
                    {
                        // "/o" is always passed, and "/x" is appended when revisions are on,
                        // giving "/o/x".
                        string parms = "/o";

                        if (UseRevisions)
                        {
                            parms += "/x";
                        }

                        // Waits for the editor to exit, so the registry result read next belongs
                        // to this section.
                        Launch.LaunchAndWaitEditor(sectionPath, parms);

                        string tailoredSuccessfulMsg = string.Empty;
                        RegistryFunctions rf = new RegistryFunctions();
                        // The editor reports its outcome through the TailoredSuccessfully registry
                        // value.
                        var result = Launch.GetEditorResults(@"Software\SpecsIntact\FrontEnd\Settings", "TailoredSuccessfully");

                        switch (result)
                        {
                            // "-1" or an empty value adds the section to the not-tailored list;
                            // the first entry also adds the heading.
                            case "-1":
                            case "":
                                // There was an error while tailoring.
                                if (string.IsNullOrEmpty(tailorRemoveFileMsg))
                                {
                                    tailorRemoveFileMsg = "The Sections below were not tailored. These files might be in use by another application, or might be missing Tailoring tags:\n";
                                }

                                tailorRemoveFileMsg = tailorRemoveFileMsg + section.Name + "\n";

                                break;

                            // "0" adds the section to the unknown-error list, which gets its own
                            // heading on first use.
                            case "0":
                                if (string.IsNullOrEmpty(xmlNotTailoredMsg))
                                {
                                    xmlNotTailoredMsg = "\nAn unknown error occurred while attempting to tailor the Sections listed below\n";
                                }

                                xmlNotTailoredMsg = xmlNotTailoredMsg + section.Name + "\n";

                                break;

                            // Any other value counts as success.
                            default:
                                // Everything went OK, so count this section as being pulled again
                                sectionsToPullAgain.Add(section);

                                this.numberTailored++;

                                break;
                        }
                    }
                }

                // Update FastNetworkPerformance JobMaster pull tables
                if (this.numberTailored > 0 && ParentWindowInfo.ApplicationSettings.FastNetworkPerformanceJobMasters != 0)
                {
                    // The pull table is adjusted only when at least one section succeeded and the
                    // setting is nonzero, and only the successful sections are passed.
                    new ProjectRepository().AdjustProjectPullTable(rootPath, sectionsToPullAgain, true, -1, "");
                }

                if (!AutoApplyChecks)
                {
                    // Restore original settings
                    try
                    {
                        // Removes the per-section file. When there was no original file there is
                        // no backup either, so none remains.
                        File.Delete(tailoringPath);

                        if (File.Exists(tailoringTagsBackupPath))
                        {
                            File.Copy(tailoringTagsBackupPath, tailoringPath, true);

                            File.Delete(tailoringTagsBackupPath);
                        }
                    }
                    catch (Exception e)
                    {
                        // Restore failures are only logged; the tailoring results are still
                        // reported below.
                        ErrorLog.LogException(e);
                    }
                }

                // Write out the FrontEnd/Settings/ApplyChecks registry key
                var sgmlLib = new Common.SgmlLibWrapper();

                // Saves the auto-apply choice so the next LoadContentsOf starts with it.
                sgmlLib.WriteOurRegistryString(RegFrontEnd, Settings, ApplyChecks, AutoApplyChecks ? "1" : "0");

                // Both failure lists are joined, and any failure text replaces the success message
                // entirely.
                errorMsg = tailorRemoveFileMsg + xmlNotTailoredMsg;

                var buttons = MessageBoxButton.OK;
                var icon = MessageBoxImage.Asterisk;

                if (!string.IsNullOrEmpty(errorMsg))
                {
                    var caption = "Tailor Sections";
                    MsgBox(errorMsg, caption, buttons, icon);
                }
                else
                {
                    var caption = "Tailor Sections";
                    // Example: 1 gives "tailored 1 Section.", while 0 or 3 give "Sections".
                    var tailoringMessage = $"SpecsIntact tailored {this.numberTailored} Section{(this.numberTailored == 1 ? string.Empty : "s")}.";
                    MsgBox(tailoringMessage, caption, buttons, icon);
                }
            }
            catch (Exception e)
            {
                // Shown before logging; the close below still runs after this catch.
                string msg = "We apologize, but SpecsIntact encountered an error while attempting to tailor Sections.\n\nIf this continues, please contact SpecsIntact technical support.";

                dialogService.ShowMessageBox(this, msg, "Error Tailoring Sections", MessageBoxButton.OK, MessageBoxImage.Hand);

                ErrorLog.LogException(e);
            }

            // Reached after success or after a caught error, so the dialog closes either way.
            OnRequestClose(true);
        }

        /// <summary>
        /// Runs on each checkbox click and keeps section and tag checkboxes consistent.
        /// </summary>
        private void CheckBoxChecked(TreeItem t)
        {
            // So far, this probably isn't needed, since the checkbox is a true/false at the moment.
            if (t.IsChecked == null)
            {
                // Gives later checks such as IsChecked == false a definite value to compare.
                t.IsChecked = false;
            }

            // A section click sets every one of its tags to the section's new state.
            if (t.ItemLevel == 1)
            {
                // If it's a Section, make sure all the Tailor Options match the parent checkbox.
                foreach (TreeItem childTailorOption in t.Children)
                {
                    childTailorOption.IsChecked = t.IsChecked;
                }
            }
            else
            {
                // With auto-apply on, a tag click sets the first same-named tag in every listed
                // section, the clicked one included, so unchecking "X" in one section unchecks "X"
                // everywhere.
                if (AutoApplyChecks)
                {
                    foreach (TreeItem itemSection in Sections)
                    {
                        TreeItem tailorItem = itemSection.Children.FirstOrDefault(s => s.Name == t.Name);

                        if (tailorItem != null)
                        {
                            tailorItem.IsChecked = t.IsChecked;
                        }
                    }
                }
            }

            // Any click counts as a change, even one that restores an earlier state.
            userHasMadeChanges = true;
        }

        /// <summary>
        /// "Mark" checks every section and tag, and any other argument unchecks them all; states
        /// are set directly without going through CheckBoxChecked.
        /// </summary>
        private void MarkAll(string mark)
        {
            bool value = false;

            if (mark == "Mark")
            {
                value = true;
            }

            foreach (TreeItem section in Sections)
            {
                section.IsChecked = value;

                foreach (TreeItem tailor in section.Children)
                {
                    tailor.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// PrintPage handler that draws as many lines from the shared reader as fit between the
        /// margins.
        /// </summary>
        private void Pd_PrintPage(object sender, PrintPageEventArgs ev)
        {
            float linesPerPage = 0;
            float yPos = 0;

            // The loop tests count before calling ReadLine, so when a page fills, no line is read
            // and dropped, and the next call resumes at the following line.
            int count = 0;

            // Lines start at the printable area's top-left corner.
            float leftMargin = ev.MarginBounds.Left;

            float topMargin = ev.MarginBounds.Top;

            string line = null;

            int pageNum = 1;

            // Calculate the number of lines per page.
            linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);

            // Print each line of the file.
            while (count < linesPerPage && ((line = streamToPrint.ReadLine()) != null))
            {
                // Lines stack one font height apart below the top margin: with a 20-unit height, a
                // 1000-unit margin height holds 50 lines, and the line at count 3 sits at top +
                // 60.
                yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));

                ev.Graphics.DrawString(line, printFont, Brushes.Black, leftMargin, yPos, new StringFormat());

                count++;
            }

            // If more lines exist, print another page.
            if (line != null)
            {
                // A non-null last line means the loop stopped because the page was full, so
                // another page is requested.
                ev.HasMorePages = true;

                pageNum = pageNum + 1;
            }
            else
            {
                // The reader reached the end of the file, which ends the print job.
                ev.HasMorePages = false;
            }
        }

        /// <summary>
        /// Uses the first section's BaseType, so Sections must not be empty; callers check this
        /// first. The result ends in a backslash.
        /// </summary>
        private string GetRootPath()
        {
            string rootPath = string.Empty;

            if (Sections[0].BaseType == "Master")
            {
                rootPath = SelectedMaster.Path + "\\";
            }
            else
            {
                rootPath = SelectedJob.Path + "\\pulldata\\";
            }

            return rootPath;
        }

        /// <summary>
        /// Same rule as LoadContentsOf uses: the first section's base type picks whose Revisions
        /// flag applies.
        /// </summary>
        private bool GetRevisions()
        {
            bool revisionsOn = false;

            if (Sections[0].BaseType == "Master")
            {
                revisionsOn = SelectedMaster.Revisions;
            }
            else
            {
                revisionsOn = SelectedJob.Revisions;
            }

            return revisionsOn;
        }

        /// <summary>
        /// Merges the tags already listed in the tag file with the tree's current states. Unchecked
        /// names are added once, and a name checked in any section is removed. Example: file lists
        /// A and B, C is unchecked somewhere, and B is checked in some section, giving the sorted
        /// list [A, C].
        /// </summary>
        private List<string> GetListOfRemovedTags(string path)
        {
            List<string> allRemovedTags = new SectionRepository().GetListOfDeSelectedTailoringTags(path);

            HashSet<string> tailorChecked = new HashSet<string>();

            // For each section get all the tags
            foreach (TreeItem section in Sections)
            {
                // for each tailoring tag
                foreach (TreeItem tailoringOption in section.Children)
                {
                    if (tailoringOption.IsChecked == false)
                    {
                        // Prevents duplicates when the same tag is unchecked in several sections.
                        if (!allRemovedTags.Contains(tailoringOption.Name))
                        {
                            allRemovedTags.Add(tailoringOption.Name);
                        }
                    }
                    else
                    {
                        // A tag checked in any section wins over the same tag unchecked elsewhere,
                        // because of the RemoveAll that follows.
                        tailorChecked.Add(tailoringOption.Name);
                    }
                }
            }

            // purge tags that were previously excluded but are now included
            allRemovedTags.RemoveAll(x => tailorChecked.Contains(x));

            allRemovedTags.Sort();

            return allRemovedTags;
        }

        /// <summary>
        /// Clears the list it is given and refills it with this section's unchecked tag names,
        /// sorted, then returns that same list object.
        /// </summary>
        private List<string> GetSingleSectionRemovedTags(TreeItem s, List<string> tailorRemoved)
        {
            tailorRemoved.Clear();

            foreach (TreeItem tailor in s.Children)
            {
                if (tailor.IsChecked == false && !tailorRemoved.Contains(tailor.Name))
                {
                    tailorRemoved.Add(tailor.Name);
                }
            }

            tailorRemoved.Sort();

            return tailorRemoved;
        }

        /// <summary>
        /// Returns only the first line of the file, or null for an empty file. FileShare.ReadWrite
        /// lets it open a file another process has open for writing.
        /// </summary>
        private string ReadLine(string path)
        {
            string readLine = string.Empty;

            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    readLine = sr.ReadLine();
                }
            }

            return readLine;
        }

        #endregion Methods
    }
}
