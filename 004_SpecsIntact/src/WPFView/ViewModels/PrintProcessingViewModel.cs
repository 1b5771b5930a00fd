/*
 * Drives the print, process and publish dialog. It gathers the settings of seven child tab view
 * models into a PrintProcess, validates them, and runs processing, printing and PDF and Word
 * publishing through the print-process repository. WindowLoaded reads the WindowParameter that
 * ParameterInfo must already have supplied, removes tabs that do not apply, links every child view
 * model, and loads saved settings last. Process and ProcessAndPrint run on the UI thread.
 * PostScript-to-PDF conversion and Word publishing run on two static BackgroundWorker instances,
 * whose completion handlers chain PDF into Word and close the dialog. The Canceled flag is shared
 * by the synchronous stages and the workers, and the current printer lives in the shared
 * Defaults.printInfo.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Input;
using TaskDialogInterop;
using TreeItem = Lorvavex.Solveno.SIExplorer.Data.TreeItem;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Change notifications pass literal property names to OnPropertyChanged, so renaming a
    /// property also means updating its string.
    /// </summary>
    public class PrintProcessingViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        private const string ShowWarningsHive = @"Software\SpecsIntact\FrontEnd\Show Warnings";

        #region Fields
        /// <summary>
        /// Static, so one PDF worker is shared by every instance of this view model.
        /// StartBackgroundWorkerPDFPub replaces it on each run, and CancelButtonClick and the
        /// DoWork handler read this field rather than the event sender.
        /// </summary>
        private static BackgroundWorker backgroundWorkerPDFPublish = null;
        /// <summary>
        /// Static Word worker, replaced by StartBackgroundWorkerWordPub on each run and read by
        /// CancelButtonClick and the Word DoWork handler.
        /// </summary>
        private static BackgroundWorker backgroundWorkerWordPublish = null;
        //Services and repositories
        private IApplicationSettingRepository applicationSettingRepository;
        private IPrintProcessRepository printProcessRepository;
        /// <summary>
        /// Stays null until the Word DoWork handler creates a WordPublishRepository; both that
        /// handler and the Word completion handler call ExitWord on it.
        /// </summary>
        private IWordPublishRepository wordPublishRepository;

        //View Private
        private Tab selectedTab;
        /// <summary>
        /// Fixed number of the selected tab in the full seven-tab order of LoadTabs, from 0 for
        /// Sections to 6 for Word Publish. It keeps that numbering even after WinLoaded removes
        /// tabs, and GetHelpId maps it to a help topic.
        /// </summary>
        private int selectedTabIndex;

        /// <summary>
        /// Holds all seven tabs in LoadTabs order. TabList is built as a separate collection from
        /// it, so removals in WinLoaded leave this list whole.
        /// </summary>
        private List<Tab> tabList;
        /// <summary>
        /// Keep references to the tabs that WinLoaded takes out of TabList for processed files or
        /// masters.
        /// </summary>
        private Tab hiddenSectionsTab, hiddenReportsTab, hiddenOtherDocumentsTab;
        private string winTitle;

        private ObservableCollection<String> printers;
        /// <summary>
        /// Name of the device the dialog prints to. Its setter pushes a changed name into
        /// Defaults.printInfo through SetPrinter.
        /// </summary>
        private String defaultPrinter;

        private IHelpRepository helpRepository;

        //ViewModels
        private SectionPrintProcessingViewModel sectionPrintProcessingVM;
        private ReportsPrintProcessingViewModel reportsPrintProcessingVM;
        private OtherDocPrintProcessingViewModel otherDocPrintProcessingVM;
        private OptionsPrintProcessingViewModel optionsPrintProcessingVM;
        private HeaderFooterPrintProcessingViewModel headerFooterPrintProcessingVM;
        private PdfPubPrintProcessingViewModel pdfPubPrintProcessingVM;
        private WordPrintProcessingViewModel wordPrintProcessingVM;

        //Interfaces
        private IDialogService dialogService;

        private string buttonText;
        private string processPrintToolTip;
        private string processOnlyToolTip;
        /// <summary>
        /// Set through ParameterInfo or WindowParameter. WinLoaded and the process, print and
        /// publish paths read the selected project and tree item from it, and write BtnClicked and
        /// ProjectSubFolder back for the caller.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        private bool resetEnabled;
        private bool printerSelectEnabled;
        private bool processOnlyEnabled;
        private bool saveSettingsEnabled;
        private bool printAndProcessEnabled;
        private bool cancelEnabled;
        /// <summary>
        /// Backs Canceled. It is set once Cancel is pressed and read by the synchronous stages,
        /// which then skip further work, and by StartBackgroundWorkerPDFPub.
        /// </summary>
        private bool cancelCalled;
        /// <summary>
        /// Backs Processing. While it is true, Cancel asks running workers to stop instead of
        /// closing the dialog.
        /// </summary>
        private bool processingCalled;
        private bool buttonFocus;
        /// <summary>
        /// Limits the PDF-to-Word information dialog to the first time the Word Publish tab is
        /// chosen in this dialog instance.
        /// </summary>
        private bool wordConversionMessageShown;
        #endregion
        #region Ctor
        /// <summary>
        /// Builds concrete repositories and child view models, resolves the dialog service from the
        /// ServiceLocator, and then hands everything to the injecting constructor.
        /// </summary>
        public PrintProcessingViewModel() : this(
            new ApplicationSettingRepository(),
            new PrintProcessRepository(),
            new SectionPrintProcessingViewModel(),
            new ReportsPrintProcessingViewModel(),
            new OtherDocPrintProcessingViewModel(),
            new OptionsPrintProcessingViewModel(),
            new HeaderFooterPrintProcessingViewModel(),
            new PdfPubPrintProcessingViewModel(),
            new WordPrintProcessingViewModel(),
            new HelpRepository(),
            ServiceLocator.Resolve<IDialogService>())
        { }
        /// <summary>
        /// Stores every dependency before LoadTabs runs, because LoadTabs selects the first tab
        /// through the SelectedTab setter, which reads sectionPrintProcessingVM.
        /// </summary>
        public PrintProcessingViewModel(IApplicationSettingRepository applicationSettingRepository,
                                        IPrintProcessRepository printProcessRepository,
                                        SectionPrintProcessingViewModel sectionPrintProcessingVM,
                                        ReportsPrintProcessingViewModel reportsPrintProcessingVM,
                                        OtherDocPrintProcessingViewModel otherDocPrintProcessingVM,
                                        OptionsPrintProcessingViewModel optionsPrintProcessingVM,
                                        HeaderFooterPrintProcessingViewModel headerFooterPrintProcessingVM,
                                        PdfPubPrintProcessingViewModel pdfPubPrintProcessingVM,
                                        WordPrintProcessingViewModel wordPrintProcessingVM,
                                        IHelpRepository helpRepository,
                                        IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.printProcessRepository = printProcessRepository;
            this.sectionPrintProcessingVM = sectionPrintProcessingVM;
            this.reportsPrintProcessingVM = reportsPrintProcessingVM;
            this.otherDocPrintProcessingVM = otherDocPrintProcessingVM;
            this.optionsPrintProcessingVM = optionsPrintProcessingVM;
            this.headerFooterPrintProcessingVM = headerFooterPrintProcessingVM;
            this.pdfPubPrintProcessingVM = pdfPubPrintProcessingVM;
            this.wordPrintProcessingVM = wordPrintProcessingVM;
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;

            // Hooks ValidateData into the base dialog's input evaluation.
            EvaluateInputData = new EvaluateInput(ValidateData);
            // Printer selection and Cancel start enabled. Reset, Process and Print, Process Only
            // and Save keep their default false until WinLoaded turns them on.
            this.PrinterSelectEnabled = true;
            cancelEnabled = true;
            cancelCalled = false;
            processingCalled = false;

            LoadTabs();

            // No Word repository exists until a Word publishing run creates one on the worker
            // thread.
            this.wordPublishRepository = null;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Static accessor for the shared PDF worker; the PDF DoWork handler reports progress
        /// through it.
        /// </summary>
        public static BackgroundWorker PDFPublishBackgroundWorker
        {
            get { return PrintProcessingViewModel.backgroundWorkerPDFPublish; }
            set
            {
                if (PrintProcessingViewModel.backgroundWorkerPDFPublish == value)
                    return;
                PrintProcessingViewModel.backgroundWorkerPDFPublish = value;
            }
        }
        /// <summary>
        /// Child view model for the Sections tab. Each of the seven child view model setters raises
        /// a change notification on every set, even when the same instance is assigned again.
        /// </summary>
        public SectionPrintProcessingViewModel SectionPrintProcessingVM
        {
            get { return sectionPrintProcessingVM; }
            set
            {
                sectionPrintProcessingVM = value;
                OnPropertyChanged("SectionPrintProcessingVM");
            }
        }
        public ReportsPrintProcessingViewModel ReportsPrintProcessingVM
        {
            get { return reportsPrintProcessingVM; }
            set
            {
                reportsPrintProcessingVM = value;
                OnPropertyChanged("ReportsPrintProcessingVM");
            }
        }
        public OtherDocPrintProcessingViewModel OtherDocPrintProcessingVM
        {
            get { return otherDocPrintProcessingVM; }
            set
            {
                otherDocPrintProcessingVM = value;
                OnPropertyChanged("OtherDocPrintProcessingVM");
            }
        }
        public OptionsPrintProcessingViewModel OptionsPrintProcessingVM
        {
            get { return optionsPrintProcessingVM; }
            set
            {
                optionsPrintProcessingVM = value;
                OnPropertyChanged("OptionsPrintProcessingVM");
            }
        }
        public HeaderFooterPrintProcessingViewModel HeaderFooterPrintProcessingVM
        {
            get { return headerFooterPrintProcessingVM; }
            set
            {
                headerFooterPrintProcessingVM = value;
                OnPropertyChanged("HeaderFooterPrintProcessingVM");
            }
        }
        public PdfPubPrintProcessingViewModel PdfPubPrintProcessingVM
        {
            get { return pdfPubPrintProcessingVM; }
            set
            {
                pdfPubPrintProcessingVM = value;
                OnPropertyChanged("PdfPubPrintProcessingVM");
            }
        }
        public WordPrintProcessingViewModel WordPrintProcessingVM
        {
            get { return wordPrintProcessingVM; }
            set
            {
                wordPrintProcessingVM = value;
                OnPropertyChanged("WordPrintProcessingVM");
            }
        }
        /// <summary>
        /// The bound list of visible tabs. WinLoaded removes entries from it, so a tab's position
        /// here can differ from SelectedTabIndex.
        /// </summary>
        public ObservableCollection<Tab> TabList { get; private set; }
        /// <summary>
        /// The setter raises a notification on every assignment, including one that repeats the
        /// current value.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return selectedTabIndex; }
            set
            {
                selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }
        public Tab SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value)
                    return;

                // When printing from processed files, the Sections, Reports and Other Documents
                // settings come from the earlier processing run. Choosing one of these tabs
                // therefore beeps and explains, and the method returns with the selection and
                // notifications unchanged.
                if (IsFromProcessed)
                {
                    if (value.Name == "Sections" || value.Name == "Reports" || value.Name == "Other Documents")
                    {
                        SystemSounds.Beep.Play();

                        dialogService.ShowMessageBox(this, "The settings on this tab cannot be changed.  When printing or publishing processed files, SpecsIntact uses the settings chosen when processing this " + SectionPrintProcessingVM.SelectedProject.ProjectTypeNoSpace + ", with adjustments for any missing or unselected files.\n\nTo change these settings, select the Sections folder before invoking this dialog, and then reprocess this " + SectionPrintProcessingVM.SelectedProject.ProjectTypeNoSpace + ".",
                                                                     "Tab Cannot be Changed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                        return;
                    }
                }

                selectedTab = value;

                // Maps the tab name to its fixed number in LoadTabs order. An unknown name falls
                // back to 0, the number of Sections.
                switch (selectedTab.Name)
                {
                    case "Sections":
                        SelectedTabIndex = 0;
                        break;
                    case "Reports":
                        SelectedTabIndex = 1;
                        break;
                    case "Other Documents":
                        SelectedTabIndex = 2;
                        break;
                    case "Options":
                        SelectedTabIndex = 3;
                        break;
                    case "Header/Footer":
                        SelectedTabIndex = 4;
                        break;
                    case "PDF Publish":
                        SelectedTabIndex = 5;
                        break;
                    case "Word Publish":
                        SelectedTabIndex = 6;

                        // The conversion notice appears only while the registry value
                        // ShowPDFtoWordConversionDialog reads "True" (the default when the value
                        // is absent) and only if it has not yet appeared in this dialog. Ticking
                        // the verification box writes "False", so later dialogs skip it.
                        RegistryFunctions rf = new RegistryFunctions();
                        if (rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", "ShowPDFtoWordConversionDialog", "True") == "True" && !wordConversionMessageShown)
                        {
                            TaskDialogOptions tdOptions = new TaskDialogOptions
                            {
                                MainIcon = VistaTaskDialogIcon.Information,
                                CommandButtons = new string[] { "OK   " },
                                Title = "PDF to Word Publishing",
                                MainInstruction = "PDF to Word Conversion      ",
                                Content = @"SpecsIntact will first publish Sections to PDF format, and then convert these PDF files to Word format. If you have selected the option to include Section table of contents, then your published Word Sections will include them.  Any current PDF files will be saved and then restored after Word publishing completes.        ",
                                VerificationText = "Don't show this again   "
                            };

                            dialogService.ShowTaskDialog(this, tdOptions,
                                tdResult =>
                                {
                                    if (tdResult.VerificationChecked != null)
                                    {
                                        if ((bool)tdResult.VerificationChecked)
                                        {
                                            rf.WriteOurRegistryString("FrontEnd", "Settings", "ShowPDFtoWordConversionDialog", "False");
                                        }
                                    }
                                });
                            // Set whatever the user chose, so switching away from the Word tab and
                            // back does not show the notice again.
                            wordConversionMessageShown = true;
                        }
                        break;
                    default:
                        SelectedTabIndex = 0;
                        break;
                }
                // The title names the project only once a project with a non-empty name is known.
                // Otherwise the existing title stays.
                if (sectionPrintProcessingVM.SelectedProject != null && !string.IsNullOrEmpty(sectionPrintProcessingVM.SelectedProject.Name))
                {
                    WinTitle = "Print Processing for " + sectionPrintProcessingVM.SelectedProject.ProjectTypeWSpace + sectionPrintProcessingVM.SelectedProject.Name;
                }

                OnPropertyChanged("SelectedTab");
            }
        }
        /// <summary>
        /// The getter passes the stored title through Denullify, and the setter stores the
        /// Denullify result of the new value.
        /// </summary>
        public String WinTitle
        {
            get { return winTitle.Denullify(); }
            set
            {
                if (winTitle == value)
                    return;
                winTitle = value.Denullify();
                OnPropertyChanged("WinTitle");
            }
        }
        //Services and repositories
        public IPrintProcessRepository PrintProcessRepository
        {
            get { return printProcessRepository; }
        }
        /// <summary>
        /// True when the dialog was opened on the Processed Files tree item. In that case settings
        /// come from the processed run, and the main button only prints.
        /// </summary>
        public bool IsFromProcessed { get; private set; }
        /// <summary>
        /// True when the selected project's type is Master. Masters get no Other Documents tab and
        /// no PDF subfolder.
        /// </summary>
        public bool IsMaster { get; private set; }
        public ObservableCollection<String> Printers
        {
            get { return printers; }
            set
            {
                if (printers == value)
                    return;

                printers = value;
                OnPropertyChanged("Printers");
            }
        }
        public String DefaultPrinter
        {
            get { return defaultPrinter; }
            set
            {
                if (defaultPrinter == value)
                    return;

                // A new printer is first applied to Defaults.printInfo by SetPrinter. The PDF tab
                // then checks for a non-PDF printer, and the Reports tab rechecks its
                // dependencies, all before the change is announced.
                defaultPrinter = value;
                SetPrinter(value);

                if (PdfPubPrintProcessingVM != null)
                {
                    PdfPubPrintProcessingVM.CheckForNonPDFPrinterSelected(value);
                }

                ReportsPrintProcessingVM.Check_STOC_And_Sections_Dependencies();
                OnPropertyChanged("DefaultPrinter");
            }
        }
        public string ButtonText
        {
            // For example, a stored "Print" is shown as "_Print", so WPF makes P the access key.
            // The stored text has no underscore, so the setter compares unprefixed values.
            get { return "_" + buttonText; }   //Add underline for shortcut key
            set
            {
                if (buttonText == value)
                    return;
                buttonText = value;
                OnPropertyChanged("ButtonText");
            }
        }
        public string ProcessPrintToolTip
        {
            get { return processPrintToolTip; }
            set
            {
                if (processPrintToolTip == value)
                    return;
                processPrintToolTip = value;
                OnPropertyChanged("ProcessPrintToolTip");
            }
        }
        public string ProcessOnlyToolTip
        {
            get { return processOnlyToolTip; }
            set
            {
                if (processOnlyToolTip == value)
                    return;
                processOnlyToolTip = value;
                OnPropertyChanged("ProcessOnlyToolTip");
            }
        }
        #region WindowButtonsProperties
        public bool ResetEnabled
        {
            get { return resetEnabled; }
            set
            {
                if (resetEnabled == value)
                    return;

                resetEnabled = value;
                OnPropertyChanged("ResetEnabled");
            }
        }
        /// <summary>
        /// Turned off by ProcessProject while publishing is selected, so the printer cannot change
        /// mid-run.
        /// </summary>
        public bool PrinterSelectEnabled
        {
            get { return printerSelectEnabled; }
            set
            {
                if (printerSelectEnabled == value)
                    return;

                printerSelectEnabled = value;
                OnPropertyChanged("PrinterSelectEnabled");
            }
        }
        /// <summary>
        /// Setting this raises no change notification; the value is read when the window loads.
        /// </summary>
        public WindowParameterPasser WindowParameter
        {
            get { return parentWindowInfo; }
            set
            {
                if (parentWindowInfo == value)
                    return;

                parentWindowInfo = value;
            }
        }
        public bool ProcessOnlyEnabled
        {
            get { return processOnlyEnabled; }
            set
            {
                if (processOnlyEnabled == value)
                    return;

                processOnlyEnabled = value;
                OnPropertyChanged("ProcessOnlyEnabled");
            }
        }
        public bool SaveSettingsEnabled
        {
            get { return saveSettingsEnabled; }
            set
            {
                if (saveSettingsEnabled == value)
                    return;
                saveSettingsEnabled = value;
                OnPropertyChanged("SaveSettingsEnabled");
            }
        }
        public bool PrintAndProcessEnabled
        {
            get { return printAndProcessEnabled; }
            set
            {
                if (printAndProcessEnabled == value)
                    return;
                printAndProcessEnabled = value;
                OnPropertyChanged("PrintAndProcessEnabled");
            }
        }
        /// <summary>
        /// Cancel disables itself on first use. The combined Word path clears the backing field
        /// directly, which raises no notification.
        /// </summary>
        public bool CancelEnabled
        {
            get { return cancelEnabled; }
            set
            {
                if (cancelEnabled == value)
                    return;
                cancelEnabled = value;
                OnPropertyChanged("CancelEnabled");
            }
        }
        /// <summary>
        /// Canceled and Processing wrap cancelCalled and processingCalled. Some methods read the
        /// fields directly, which gives the same value without going through the property.
        /// </summary>
        public bool Canceled
        {
            get { return cancelCalled; }
            set
            {
                if (cancelCalled == value)
                    return;
                cancelCalled = value;
                OnPropertyChanged("Canceled");
            }
        }
        public bool Processing
        {
            get { return processingCalled; }
            set
            {
                if (processingCalled == value)
                    return;
                processingCalled = value;
                OnPropertyChanged("Processing");
            }
        }
        public bool ButtonFocus
        {
            get { return buttonFocus; }
            set
            {
                if (buttonFocus == value)
                    return;
                buttonFocus = value;
                OnPropertyChanged("ButtonFocus");
            }
        }
        #endregion
        #endregion
        #region Commands
        /// <summary>
        /// Each command is created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        private RelayCommand showHelpCommand;
        private RelayCommand cancelButtonCommand;
        private RelayCommand saveButtonCommand;
        private RelayCommand setupButtonCommand;
        private RelayCommand resetButtonCommand;
        private RelayCommand processButtonCommand;
        private RelayCommand processandPrintButtonCommand;
        private RelayCommand windowLoaded;
        private RelayCommand pdfExternalFldrPathDblClkCommand;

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
        public RelayCommand CancelButtonCommand
        {
            get
            {
                return cancelButtonCommand ?? (cancelButtonCommand = new RelayCommand(() =>
                {
                    CancelButtonClick();
                }));
            }
        }
        public RelayCommand SaveButtonCommand
        {
            get
            {
                return saveButtonCommand ?? (saveButtonCommand = new RelayCommand(() =>
                {
                    SaveButtonClick();
                }));
            }
        }
        public RelayCommand SetupButtonCommand
        {
            get
            {
                return setupButtonCommand ?? (setupButtonCommand = new RelayCommand(() =>
                {
                    SetupButtonClick();
                }));
            }
        }
        public RelayCommand ProcessButtonCommand
        {
            get
            {
                return processButtonCommand ?? (processButtonCommand = new RelayCommand(() =>
                {
                    Process();
                }));
            }
        }
        public RelayCommand ProcessandPrintButtonCommand
        {
            get
            {
                return processandPrintButtonCommand ?? (processandPrintButtonCommand = new RelayCommand(() =>
                {
                    ProcessAndPrint();
                }));
            }
        }
        public RelayCommand ResetButtonCommand
        {
            get
            {
                return resetButtonCommand ?? (resetButtonCommand = new RelayCommand(() =>
                {
                    ResetButtonClick();
                }));
            }
        }
        public RelayCommand PDFExternalFldrPathDblClkCommand
        {
            get
            {
                return pdfExternalFldrPathDblClkCommand ?? (pdfExternalFldrPathDblClkCommand = new RelayCommand(() =>
                {
                    OpenPDFCopyFolderPath();
                }));
            }
        }
        public RelayCommand WindowLoaded
        {
            // Runs WinLoaded, which must see a WindowParameter already supplied through
            // ParameterInfo.
            get { return windowLoaded ?? (windowLoaded = new RelayCommand(() => WinLoaded())); }
        }
        #endregion Commands
        /// <summary>
        /// This order fixes each tab's number used by the SelectedTab setter and by GetHelpId, so
        /// inserting or reordering tabs means updating both switches. The first tab is selected
        /// through the setter, which sets SelectedTabIndex to 0.
        /// </summary>
        public void LoadTabs()
        {
            tabList = new List<Tab> { new Tab("Sections"),
                                      new Tab("Reports"),
                                      new Tab("Other Documents"),
                                      new Tab("Options"),
                                      new Tab("Header/Footer"),
                                      new Tab("PDF Publish"),
                                      new Tab("Word Publish") };
            TabList = new ObservableCollection<Tab>(tabList);
            SelectedTab = TabList[0];
        }
        /// <summary>
        /// Must run before the WindowLoaded command, since WinLoaded dereferences WindowParameter
        /// without a null check.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            WindowParameter = p;
        }
        /// <summary>
        /// With the default NoHelp argument, the topic is taken from the current tab. Any failure
        /// to open help is shown in a message box rather than thrown.
        /// </summary>
        public void ShowHelp(ContextHelpID helpID = ContextHelpID.NoHelp)
        {
            try
            {
                if (helpID == ContextHelpID.NoHelp)
                {
                    helpID = GetHelpId();
                }
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), helpID);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Opens the printer selection of the Printjob32.dll wrapper, which updates the shared
        /// Defaults.printInfo by reference.
        /// </summary>
        public void SetupButtonClick()
        {
            SIPrintJobWrapper prtJob = new SIPrintJobWrapper("Printjob32.dll");

            prtJob.SIPrinterSelect(ref Defaults.printInfo);
            // Because Defaults.printInfo already holds the new device, SetPrinter, called from the
            // DefaultPrinter setter, finds no difference and skips SetPrintInfo and its own save.
            // The last used printer is therefore saved here, without the KeepLastSelectedPrinter
            // check.
            if (Defaults.printInfo.Device != DefaultPrinter)
            {
                DefaultPrinter = Defaults.printInfo.Device;
                applicationSettingRepository.SaveSingleSetting("Last Used Printer", DefaultPrinter);
            }
        }
        /// <summary>
        /// Loads stored settings for the selected project into every tab. For processed files the
        /// file name "lastprnt.dft" is passed, otherwise an empty name. For jobs, the PDF subfolder
        /// is then replaced from the job status before the tabs are filled. Any failure is logged
        /// and shown, and the tabs keep their previous values.
        /// </summary>
        public void ReadProjectSettings()
        {
            try
            {
                PrintProcess pp = printProcessRepository.ReadSettings(sectionPrintProcessingVM.SelectedProject, (IsFromProcessed ? "lastprnt.dft" : String.Empty));
                if (!IsMaster)
                {
                    Job job = SectionPrintProcessingVM.SelectedProject as Job;
                    ReadJobProperties(pp, job);
                }
                SetDialogDataFromModel(pp);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Establishing Print Settings", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Hands the PostScript-to-PDF conversion and the subfolder and external copies to the
        /// background PDF worker, then returns at once. The worker's completion handler continues
        /// the flow and closes the dialog.
        /// </summary>
        public bool PStillDocuments(PrintProcess pp, String strPDFDir)
        {
            bool bRet = false;

            PDFFolderOpts pdfOpts = new PDFFolderOpts(strPDFDir, pp.PdfSubFolderToSaveTo, pp.ExternalPDFFolderToSaveTo, pp.SaveToPDFSubFolder, pp.RetainExistingPDFFiles, pp.UseGhostScript, pp.SaveToExternalPDFFolder);
            StartBackgroundWorkerPDFPub(pdfOpts);
            return bRet;
        }
        /// <summary>
        /// Runs the repository distill step on the PDF folder while the caller waits. A non-zero
        /// result code counts as failure: it is shown as a warning and makes this return false.
        /// </summary>
        public bool DistillDocuments(PrintProcess pp, String strPDFDir)
        {
            bool bRet = true;
            if (printProcessRepository.DistillFiles(strPDFDir) != 0)
            {
                dialogService.ShowMessageBox(this, "Adobe Acrobat encountered a problem publishing documents to PDF format.  Not all documents published.", "Error Publishing PDF Documents", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                bRet = false;
            }
            return bRet;
        }
        /// <summary>
        /// Deletes existing PDF files first unless Retain is selected. With a PDF printer, the
        /// IsSIPDFPrinter route converts in the background worker. Any other PDF printer is
        /// distilled here, the copies are made in place, and the dialog closes. If Cancel was
        /// pressed or the printer is not a PDF printer, nothing more happens here.
        /// </summary>
        public void PublishToPDF(Project proj, PrintProcess pp)
        {
            try
            {
                if (!pp.RetainExistingPDFFiles && pp.PublishToPDF)
                {
                    printProcessRepository.DeletePDFFiles(proj.PdfFilesPath, true);
                }

                //Print or distill
                if (!Canceled && printProcessRepository.IsPDFPrinter(null))
                {
                    // This route returns before conversion ends, so the dialog is closed later by
                    // the PDF worker's completion handler, not here.
                    if (printProcessRepository.IsSIPDFPrinter())
                    {
                        PStillDocuments(pp, proj.PdfFilesPath);
                    }
                    else
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        bool bDistilled = DistillDocuments(pp, proj.PdfFilesPath);
                        if (bDistilled)
                        {
                            // pdfOpts is built only when a copy is wanted. Each copy call below is
                            // guarded by the same flag that made pdfOpts non-null.
                            PDFFolderOpts pdfOpts = null;

                            if (pp.SaveToPDFSubFolder || pp.SaveToExternalPDFFolder)
                            {
                                pdfOpts = new PDFFolderOpts(proj.PdfFilesPath, pp.PdfSubFolderToSaveTo, pp.ExternalPDFFolderToSaveTo, pp.SaveToPDFSubFolder, pp.RetainExistingPDFFiles, pp.UseGhostScript, pp.SaveToExternalPDFFolder);
                            }

                            if (pp.SaveToPDFSubFolder)
                            {
                                PrintProcessRepository.CopyPDFFilesToSubfolder(pdfOpts);
                            }

                            if (pp.SaveToExternalPDFFolder && !String.IsNullOrEmpty(pp.ExternalPDFFolderToSaveTo))
                            {
                                PrintProcessRepository.CopyPDFFilesToFolder(pdfOpts);
                            }
                        }
                        Mouse.OverrideCursor = null;
                        // Closes with success whether or not distilling succeeded; only the copies
                        // depend on that result.
                        OnRequestClose(true);
                    }
                }
            }
            catch (Exception)
            {
                // Clears the wait cursor before rethrowing, so a failure does not leave it set.
                // PublishProjectToPDF catches the rethrown exception.
                Mouse.OverrideCursor = null;
                throw;
            }
        }
        #region Private
        /// <summary>
        /// Uses the fixed tab number, not the position in TabList, so help matches the tab even
        /// after tabs were removed. Any number outside 0 to 6 gets the general print-processing
        /// topic.
        /// </summary>
        private ContextHelpID GetHelpId()
        {
            ContextHelpID retHelp = ContextHelpID.NoHelpPrint;

            switch (SelectedTabIndex)
            {
                case 0:     //"Sections"
                    retHelp = ContextHelpID.HelpPrintSection;
                    break;
                case 1:     //"Reports"
                    retHelp = ContextHelpID.HelpPrintReport;
                    break;
                case 2:     //"Other Documents"
                    retHelp = ContextHelpID.HelpPrintOtherDoc;
                    break;
                case 3:     //"Options"
                    retHelp = ContextHelpID.HelpPrintOption;
                    break;
                case 4:     //"Header/Footer"
                    retHelp = ContextHelpID.HelpPrintHeader;
                    break;
                case 5:     // "PDF Publish" )
                    retHelp = ContextHelpID.HelpPrintPdf;
                    break;
                case 6:     //"Word Publish" )
                    retHelp = ContextHelpID.HelpPrintWord;
                    break;
                default:
                    retHelp = ContextHelpID.HelpPrintProcess;
                    break;
            }
            return retHelp;
        }
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            string sMsg = string.Empty;

            foreach (Msg m in listMsgs)
            {
                if (sMsg.Length > 0)
                    sMsg += "\n";
                sMsg += m.Message;
            }

            return listMsgs.Count <= 0;
        }
        /// <summary>
        /// Cancel first marks Canceled and disables itself. During processing it only asks busy
        /// workers to stop and leaves closing to the running flow. Otherwise it closes the dialog
        /// with false.
        /// </summary>
        private void CancelButtonClick()
        {
            Canceled = true;
            CancelEnabled = false;
            if (Processing)
            {
                if (backgroundWorkerPDFPublish != null && backgroundWorkerPDFPublish.IsBusy)
                {
                    backgroundWorkerPDFPublish.CancelAsync();
                }
                if (backgroundWorkerWordPublish != null && backgroundWorkerWordPublish.IsBusy)
                {
                    backgroundWorkerWordPublish.CancelAsync();
                }
            }
            else
                OnRequestClose(false);
        }
        /// <summary>
        /// Saves only after validation passes. For jobs publishing to a PDF subfolder whose name
        /// changed since loading, the user may first update the job status. Reset is enabled again
        /// so the saved settings can be reset.
        /// </summary>
        private void SaveButtonClick()
        {
            string tabErrors = ValidateTabs();
            if (String.IsNullOrEmpty(tabErrors))
            {
                PrintProcess pp = GetPrintData();
                if (pp != null)
                {
                    Project proj = WindowParameter.SelectedProject;
                    if (!IsMaster)
                    {
                        if (pp.PublishToPDF && pp.SaveToPDFSubFolder)
                        {
                            if (PdfPubPrintProcessingVM.OriginalPDFSubFolder != PdfPubPrintProcessingVM.PDFSubFolder)
                            {
                                PromptAndUpdateJobStatus(proj);
                            }
                        }
                    }
                    printProcessRepository.SaveSettings(proj, pp);
                    dialogService.ShowMessageBox(this, "The current print screen selections are now saved as your default options.", "Print Settings Saved", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    ResetEnabled = true;
                }
            }
            else
            {
                dialogService.ShowMessageBox(this, tabErrors, "Print Settings", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                HeaderFooterPrintProcessingVM.SetFocusElement();
            }
        }
        /// <summary>
        /// Checks Header/Footer first and Options only if Header/Footer passes, so at most one
        /// tab's messages are returned, and that tab is selected. One message gives the heading
        /// "contains an invalid value:", and three give "contains invalid values:", each message on
        /// its own line. An empty string means both tabs passed.
        /// </summary>
        private String ValidateTabs()
        {
            string returnErrors = String.Empty;

            List<Msg> msgList = new List<Msg>();
            if (!HeaderFooterPrintProcessingVM.Validate(out msgList))
            {
                returnErrors = string.Format("The Header/Footer tab contains {0}invalid value{1}:", (msgList.Count == 1 ? "an " : String.Empty), (msgList.Count == 1 ? String.Empty : "s"));
                foreach (Msg m in msgList)
                {
                    returnErrors += "\n" + m.Message;
                }
                // WinLoaded never removes Header/Footer or Options from TabList, so Single finds
                // exactly one match.
                SelectedTab = TabList.Single(y => y.Name == "Header/Footer");
            }
            else if (!OptionsPrintProcessingVM.Validate(out msgList))
            {
                returnErrors = string.Format("The Options tab contains {0}invalid value{1}:", (msgList.Count == 1 ? "an " : String.Empty), (msgList.Count == 1 ? String.Empty : "s"));
                foreach (Msg m in msgList)
                {
                    returnErrors += "\n" + m.Message;
                }
                SelectedTab = TabList.Single(y => y.Name == "Options");
            }
            return returnErrors;
        }

        /// <summary>
        /// Reads every tab into a new PrintProcess. For processed files, the sections come from the
        /// processed folder, and the Reports and Other Documents values stay as
        /// AddFilesFromProcessed or the PrintProcess constructor left them. Any exception is logged
        /// and shown, and null is returned.
        /// </summary>
        private PrintProcess GetPrintData()
        {
            PrintProcess pp;

            try
            {
                pp = new PrintProcess();

                //Sections
                pp.SelectedSections = new List<TreeItem>();
                pp.SelectedOtherDocs = new List<Section>();
                if (IsFromProcessed)
                {
                    AddFilesFromProcessed(ref pp, SectionPrintProcessingVM.SelectedProject, WindowParameter.Sections);
                }
                else if (SectionPrintProcessingVM.ProjectSections != null && SectionPrintProcessingVM.ProjectSections.Count > 0 && SectionPrintProcessingVM.ProjectSections.First() != null)
                {
                    // The tree has three levels: the first root holds divisions, and their
                    // children are sections. Only sections whose nullable IsChecked is true are
                    // taken, so false and null are both skipped.
                    foreach (var div in SectionPrintProcessingVM.ProjectSections.First().Children)
                    {
                        if (div.Children != null)
                        {
                            foreach (var sec in div.Children)
                            {
                                if (sec.IsChecked != null && (bool)sec.IsChecked == true)
                                {
                                    pp.SelectedSections.Add(sec);
                                }
                            }
                        }
                    }
                }
                // The section processing flags are copied in both modes, including for processed
                // files.
                pp.PrintProcessSections = SectionPrintProcessingVM.PrintProcessSectionsChecked;
                pp.RenumberParagraphs = SectionPrintProcessingVM.RenumberParagraphsChecked;
                pp.ReconcileAddresses = SectionPrintProcessingVM.AddressesChecked;
                pp.ReconcileReferences = SectionPrintProcessingVM.ReferencesChecked;
                pp.ReconcileSubmitals = SectionPrintProcessingVM.SubmittalsChecked;

                //Reports
                if (!IsFromProcessed)
                {
                    // Report and table-of-contents choices are read only when the dialog is not
                    // printing processed files.
                    pp.ReportsAddressVerification = ReportsPrintProcessingVM.AddressVerificationChecked;
                    pp.ReportsReferenceVerification = ReportsPrintProcessingVM.ReferenceVerificationChecked;
                    pp.ReportsSubmitalVerification = ReportsPrintProcessingVM.SubmittalVerificationChecked;
                    pp.ReportsBracketVerification = ReportsPrintProcessingVM.BracketVerificationChecked;
                    pp.ReportsSectionVerification = ReportsPrintProcessingVM.SectionVerificationChecked;
                    pp.ReportsReferenceLocationList = ReportsPrintProcessingVM.ReferenceLocationListChecked;
                    pp.ReportsSubmitalList = ReportsPrintProcessingVM.SubmittalListChecked;
                    pp.ReportsSubmitalRegister = ReportsPrintProcessingVM.SubmittalRegisterChecked;
                    pp.ReportsTestRequirmentsList = ReportsPrintProcessingVM.TestRequirementListChecked;
                    pp.ProjectTOC_IncludewithScope = ReportsPrintProcessingVM.ProjectWithScopeChecked;
                    pp.ProjectTOC_IncludewithoutScope = ReportsPrintProcessingVM.ProjectWithoutScopeChecked;
                    pp.ProjectTOC_IncludeDivision00 = ReportsPrintProcessingVM.IncludeDivision00Checked;
                    pp.ProjectTOC_ListUnusedDivisions = ReportsPrintProcessingVM.ListUnusedDivisionsChecked;
                    pp.SectionTOC_IncludewithScope = ReportsPrintProcessingVM.SectionWithScopeChecked;
                    pp.SectionTOC_IncludewithoutScope = ReportsPrintProcessingVM.SectionWithoutScopeChecked;
                    pp.SectionTOC_CombineSections = ReportsPrintProcessingVM.CombineSectionsChecked;
                    pp.ReportsAttachmentList = ReportsPrintProcessingVM.AttachmentListChecked;
                }

                //Other
                pp.Print_OmitHeaderFooterOtherDocs = OtherDocPrintProcessingVM.OmitHeaderFooterChecked;
                pp.Print_RTFCoverPage = OtherDocPrintProcessingVM.PrintRTFChecked;
                if (!IsFromProcessed)
                {
                    pp.Print_SiDocs = OtherDocPrintProcessingVM.PrintSIDocumentsChecked;
                    // Other documents are collected only for jobs, and only the selected entries
                    // of the tab's SectionList are taken.
                    if (otherDocPrintProcessingVM.SelectedProject is Job)
                    {
                        if (otherDocPrintProcessingVM.SectionList != null && otherDocPrintProcessingVM.SectionList.Count > 0)
                        {
                            foreach (Section s in otherDocPrintProcessingVM.SectionList)
                            {
                                if (s.IsSelected)
                                {
                                    pp.SelectedOtherDocs.Add(s);
                                }
                            }
                            //Chop off the extension for each Other doc only if it exists
                            foreach (Section s in pp.SelectedOtherDocs)
                            {
                                // Section must be a reference type for this assignment to compile
                                // inside foreach. The trimmed names therefore also change on the
                                // objects in the Other Documents tab's SectionList; for example,
                                // "Cover.rtf" becomes "Cover".
                                s.Name = Path.GetFileNameWithoutExtension(s.Name);
                            }
                        }
                    }
                }

                //Options
                pp.ShowSectionDates = OptionsPrintProcessingVM.SectionDatesChecked;
                pp.ShowNotes = OptionsPrintProcessingVM.NotesChecked;
                pp.ShowColor = OptionsPrintProcessingVM.ColorChecked;
                pp.ShowRevisions = OptionsPrintProcessingVM.RevisionsChecked;
                pp.ShowTags = OptionsPrintProcessingVM.TagsChecked;
                pp.ShowTailorTags = OptionsPrintProcessingVM.TailorTagsChecked;
                // "Both" wins over "English", and "Metric" is the fallback when neither of those
                // radios is set.
                pp.UOM = OptionsPrintProcessingVM.IsBoth ? "Both" : (OptionsPrintProcessingVM.IsEnglish ? "English" : "Metric");
                pp.PrintRangeAllPages = OptionsPrintProcessingVM.IsAllPages;
                pp.PrintRangeFrom = OptionsPrintProcessingVM.FromPageNumber;
                pp.PrintRangeTo = OptionsPrintProcessingVM.ToPageNumber;
                pp.PrintRangeRestart = OptionsPrintProcessingVM.RestartEachSectionChecked;
                pp.DoubleSpace = OptionsPrintProcessingVM.DoubleSpaceLines;
                pp.PrintBlankPagesForDSPrinting = OptionsPrintProcessingVM.AddBlankPagesForDSPrinting;
                pp.PrintStartPageNumber = OptionsPrintProcessingVM.StartingPageNumber;
                pp.PrintRangeOrphanControl = OptionsPrintProcessingVM.OrphanControlChecked;
                pp.TableBorders = OptionsPrintProcessingVM.SelectedBorder;
                pp.TableFontSize = OptionsPrintProcessingVM.TableFontSize;

                //Header/footer
                pp.HeaderLine1 = HeaderFooterPrintProcessingVM.FirstHeaderLine;
                pp.HeaderLine2 = HeaderFooterPrintProcessingVM.SecondHeaderLine;
                pp.HeaderStartLine = HeaderFooterPrintProcessingVM.HeaderStartLineNumber;
                pp.FooterLine1 = HeaderFooterPrintProcessingVM.FirstFooterLine;
                pp.FooterLine2 = HeaderFooterPrintProcessingVM.SecondFooterLine;
                pp.FooterStartLine = HeaderFooterPrintProcessingVM.FooterStartLineNumber;
                pp.UseHeadersFooterForReportsTOCs = HeaderFooterPrintProcessingVM.UseforReportsTOCs;
                pp.UseSIFirstFooterReportsTOCs = HeaderFooterPrintProcessingVM.UseSIFirstFooterReportsTOCs;

                //PDF pub
                pp.PublishToPDF = PdfPubPrintProcessingVM.PublishToPDFChecked;
                pp.SaveToPDFSubFolder = PdfPubPrintProcessingVM.SavePDFChecked;
                pp.PdfSubFolderToSaveTo = PdfPubPrintProcessingVM.PDFSubFolder;
                pp.SaveToExternalPDFFolder = PdfPubPrintProcessingVM.CopyPDFToFolderChecked;
                pp.ExternalPDFFolderToSaveTo = PdfPubPrintProcessingVM.PDFExternalCopyFolder;
                pp.RetainExistingPDFFiles = PdfPubPrintProcessingVM.RetainPDFChecked;
                pp.BookmarkSections = PdfPubPrintProcessingVM.BookmarkSectionsChecked;
                pp.BookmarkAddSectionNumberToSectionBookMark = PdfPubPrintProcessingVM.NumberToBookmarkChecked;
                pp.BookmarkAddSectionNumberToSectionTOC = PdfPubPrintProcessingVM.NumberToTableChecked;
                pp.CombineToOnePDF = PdfPubPrintProcessingVM.CombineSectionsChecked;
                pp.CombineToOnePDFIncludeProjectTOC = PdfPubPrintProcessingVM.IsIncludeProject;
                pp.CombineToOnePDFCreateSepatateTOC = PdfPubPrintProcessingVM.IsSeparatePDF;
                pp.UseGhostScript = PdfPubPrintProcessingVM.GhostScriptChecked;

                //Word pub
                pp.PublishToWord = WordPrintProcessingVM.PublishToWordChecked;
                pp.CombineToOneDoc = WordPrintProcessingVM.CombineAllConvertedChecked;
                pp.IncludeTOCinWordDoc = WordPrintProcessingVM.IncludeTOCWordChecked;
                // The Word document selection starts empty. Word publishing later takes its
                // sections from SelectedSections.
                pp.SelectedWordDocs = new List<TreeItem>();

                return pp;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Establishing Print Settings", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return null;
            }
        }
        /// <summary>
        /// The repository fills pp from the selected project's processed files folder, limited to
        /// secList from the window parameters. A false result is reported, but GetPrintData still
        /// returns pp.
        /// </summary>
        private void AddFilesFromProcessed(ref PrintProcess pp, Project proj, ObservableCollection<Section> secList)
        {
            bool ret = printProcessRepository.AddFilesFromProcessed(sectionPrintProcessingVM.SelectedProject.ProcessedFilesPath, ref pp, proj, secList);

            if (ret == false)
            {
                dialogService.ShowMessageBox(this, string.Format("SpecsIntact encountered an error attempting to read existing print files."), "Error Printing " + "Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Copies a PrintProcess back into the tabs, the reverse of GetPrintData, so both methods
        /// must change together when a setting is added.
        /// </summary>
        private void SetDialogDataFromModel(PrintProcess pp)
        {
            // Sections
            SectionPrintProcessingVM.PrintProcessSectionsChecked = pp.PrintProcessSections;
            SectionPrintProcessingVM.RenumberParagraphsChecked = pp.RenumberParagraphs;
            SectionPrintProcessingVM.AddressesChecked = pp.ReconcileAddresses;
            SectionPrintProcessingVM.ReferencesChecked = pp.ReconcileReferences;
            SectionPrintProcessingVM.SubmittalsChecked = pp.ReconcileSubmitals;

            //Reports
            ReportsPrintProcessingVM.AddressVerificationChecked = pp.ReportsAddressVerification;
            ReportsPrintProcessingVM.ReferenceVerificationChecked = pp.ReportsReferenceVerification;
            ReportsPrintProcessingVM.SubmittalVerificationChecked = pp.ReportsSubmitalVerification;
            ReportsPrintProcessingVM.BracketVerificationChecked = pp.ReportsBracketVerification;
            ReportsPrintProcessingVM.SectionVerificationChecked = pp.ReportsSectionVerification;
            ReportsPrintProcessingVM.ReferenceLocationListChecked = pp.ReportsReferenceLocationList;
            ReportsPrintProcessingVM.SubmittalListChecked = pp.ReportsSubmitalList;
            ReportsPrintProcessingVM.SubmittalRegisterChecked = pp.ReportsSubmitalRegister;
            ReportsPrintProcessingVM.TestRequirementListChecked = pp.ReportsTestRequirmentsList;
            ReportsPrintProcessingVM.ProjectWithScopeChecked = pp.ProjectTOC_IncludewithScope;
            ReportsPrintProcessingVM.ProjectWithoutScopeChecked = pp.ProjectTOC_IncludewithoutScope;
            ReportsPrintProcessingVM.IncludeDivision00Checked = pp.ProjectTOC_IncludeDivision00;
            ReportsPrintProcessingVM.ListUnusedDivisionsChecked = pp.ProjectTOC_ListUnusedDivisions;
            ReportsPrintProcessingVM.SectionWithScopeChecked = pp.SectionTOC_IncludewithScope;
            ReportsPrintProcessingVM.SectionWithoutScopeChecked = pp.SectionTOC_IncludewithoutScope;
            ReportsPrintProcessingVM.CombineSectionsChecked = pp.SectionTOC_CombineSections;
            ReportsPrintProcessingVM.AttachmentListChecked = pp.ReportsAttachmentList;

            //Other Docs
            OtherDocPrintProcessingVM.PrintRTFChecked = pp.Print_RTFCoverPage;
            OtherDocPrintProcessingVM.PrintSIDocumentsChecked = pp.Print_SiDocs;
            OtherDocPrintProcessingVM.OmitHeaderFooterChecked = pp.Print_OmitHeaderFooterOtherDocs;
            OtherDocPrintProcessingVM.SelectSIDocuments();

            //Options
            OptionsPrintProcessingVM.SectionDatesChecked = pp.ShowSectionDates;
            OptionsPrintProcessingVM.NotesChecked = pp.ShowNotes;
            OptionsPrintProcessingVM.ColorChecked = pp.ShowColor;
            OptionsPrintProcessingVM.RevisionsChecked = pp.ShowRevisions;
            OptionsPrintProcessingVM.TagsChecked = pp.ShowTags;
            OptionsPrintProcessingVM.TailorTagsChecked = pp.ShowTailorTags;
            // A known UOM sets exactly one of the three unit radios; any other value clears all
            // three.
            OptionsPrintProcessingVM.IsBoth = pp.UOM == "Both";
            OptionsPrintProcessingVM.IsEnglish = pp.UOM == "English";
            OptionsPrintProcessingVM.IsMetric = pp.UOM == "Metric";
            OptionsPrintProcessingVM.IsAllPages = pp.PrintRangeAllPages;
            OptionsPrintProcessingVM.IsFromPages = !pp.PrintRangeAllPages;
            OptionsPrintProcessingVM.FromPageNumber = pp.PrintRangeFrom;
            OptionsPrintProcessingVM.ToPageNumber = pp.PrintRangeTo;
            OptionsPrintProcessingVM.RestartEachSectionChecked = pp.PrintRangeRestart;
            OptionsPrintProcessingVM.StartingPageNumber = pp.PrintStartPageNumber;
            OptionsPrintProcessingVM.OrphanControlChecked = pp.PrintRangeOrphanControl;
            OptionsPrintProcessingVM.DoubleSpaceLines = pp.DoubleSpace;
            OptionsPrintProcessingVM.AddBlankPagesForDSPrinting = pp.PrintBlankPagesForDSPrinting;
            OptionsPrintProcessingVM.SelectedBorder = pp.TableBorders;
            OptionsPrintProcessingVM.TableFontSize = pp.TableFontSize;

            //Header/Footer
            HeaderFooterPrintProcessingVM.FirstHeaderLine = String.IsNullOrEmpty(pp.HeaderLine1) ? String.Empty : pp.HeaderLine1;
            HeaderFooterPrintProcessingVM.SecondHeaderLine = String.IsNullOrEmpty(pp.HeaderLine2) ? String.Empty : pp.HeaderLine2;
            HeaderFooterPrintProcessingVM.HeaderStartLineNumber = pp.HeaderStartLine;
            HeaderFooterPrintProcessingVM.FirstFooterLine = String.IsNullOrEmpty(pp.FooterLine1) ? String.Empty : pp.FooterLine1;
            HeaderFooterPrintProcessingVM.SecondFooterLine = String.IsNullOrEmpty(pp.FooterLine2) ? String.Empty : pp.FooterLine2;
            HeaderFooterPrintProcessingVM.FooterStartLineNumber = pp.FooterStartLine;

            // Masters get {mstrname} and jobs get the job fields. The date, time, page and section
            // placeholders are common to both lists.
            List<String> strMasterVariables = new List<String> { "{mstrname}", "{mm/dd/yy}", "{mmm dd, yyyy}", "{month dd, yyyy}", "{day month dd, yyyy}", "{hh:mm}", "{hh:mm:ss}", "{page}", "{section}" };
            List<String> strJobVariables = new List<String> { "{jobname}", "{jobtitle}", "{source}", "{contract}", "{status}", "{mm/dd/yy}", "{mmm dd, yyyy}", "{month dd, yyyy}", "{day month dd, yyyy}", "{hh:mm}", "{hh:mm:ss}", "{page}", "{section}" };
            HeaderFooterPrintProcessingVM.VariableList = (IsMaster ? strMasterVariables : strJobVariables);

            //add option for using headers/footers on reports/TOCs
            HeaderFooterPrintProcessingVM.UseforReportsTOCs = pp.UseHeadersFooterForReportsTOCs;
            HeaderFooterPrintProcessingVM.UseSIFirstFooterReportsTOCs = pp.UseSIFirstFooterReportsTOCs;

            //PDF Pub
            pdfPubPrintProcessingVM.PublishToPDFChecked = pp.PublishToPDF || PrintProcessRepository.IsPDFPrinter(null);

            PdfPubPrintProcessingVM.SavePDFTooltip = (IsMaster ? "Masters cannot save to a PDF Subfolder" : "PDF subfolder - Maximum 64 Characters.");
            // Masters keep whatever PDF subfolder the tab already has. For jobs, the loaded
            // subfolder is also stored as OriginalPDFSubFolder, so a later difference means the
            // user edited it, which triggers PromptAndUpdateJobStatus.
            if (!IsMaster)
            {
                PdfPubPrintProcessingVM.PDFSubFolder = pp.PdfSubFolderToSaveTo;
                PdfPubPrintProcessingVM.OriginalPDFSubFolder = pp.PdfSubFolderToSaveTo;
            }
            PdfPubPrintProcessingVM.SavePDFChecked = pp.SaveToPDFSubFolder;
            PdfPubPrintProcessingVM.RetainPDFChecked = pp.RetainExistingPDFFiles;
            PdfPubPrintProcessingVM.BookmarkSectionsChecked = pp.BookmarkSections;
            PdfPubPrintProcessingVM.NumberToBookmarkChecked = pp.BookmarkAddSectionNumberToSectionBookMark;
            PdfPubPrintProcessingVM.NumberToTableChecked = pp.BookmarkAddSectionNumberToSectionTOC;
            PdfPubPrintProcessingVM.CombineSectionsChecked = pp.CombineToOnePDF;
            PdfPubPrintProcessingVM.IsIncludeProject = pp.CombineToOnePDFIncludeProjectTOC;
            PdfPubPrintProcessingVM.IsSeparatePDF = pp.CombineToOnePDFCreateSepatateTOC;
            PdfPubPrintProcessingVM.GhostScriptChecked = pp.UseGhostScript;

            //Word Pub
            wordPrintProcessingVM.PublishToWordChecked = pp.PublishToWord;
        }
        /// <summary>
        /// Lists the installed printers, then selects the current device as DefaultPrinter, which
        /// runs that setter's side effects. SetPrinter finds the same device there and changes
        /// nothing.
        /// </summary>
        private ObservableCollection<String> LoadPrinters()
        {
            ObservableCollection<String> tmpPrinters = new ObservableCollection<String>();

            foreach (String printer in PrinterSettings.InstalledPrinters)
            {
                tmpPrinters.Add(printer);
            }

            // When no device is known yet, the shared print info is replaced with the default
            // printer info from the Printjob32.dll wrapper.
            if (String.IsNullOrEmpty(Defaults.printInfo.Device))
            {
                SIPrintJobWrapper prtJob = new SIPrintJobWrapper("Printjob32.dll");
                Defaults.printInfo = prtJob.GetDefaultPrinterInfo();
            }
            DefaultPrinter = Defaults.printInfo.Device;
            return tmpPrinters;
        }
        /// <summary>
        /// Runs once the window loads, in a fixed order. Flags taken from WindowParameter decide
        /// the button texts and which tabs remain. Then each child view model is linked and loaded,
        /// and the saved settings are read last so they land on the built section tree.
        /// </summary>
        private void WinLoaded()
        {
            WinTitle = "Print Processing";

            // Both flags are set before anything else reads them, including the SelectedTab setter
            // and the tooltips below.
            IsFromProcessed = WindowParameter.SelectedTreeItem != null && WindowParameter.SelectedTreeItem.Name == "Processed Files";
            IsMaster = WindowParameter.SelectedProject != null && WindowParameter.SelectedProject.ProjectTypeNoSpace == "Master";
            ButtonText = IsFromProcessed ? "Print" : "Process & Print";
            ProcessPrintToolTip = IsFromProcessed ? "Sends a copy to the selected printer" :
                                                    "Applies the choices and sends a copy to the selected printer";
            // Reads SelectedProject.Name in both branches, so a selected project is required here.
            ProcessOnlyToolTip = IsMaster ? "Applies the choices and sends the results to the Processed Files folder under the Master " + WindowParameter.SelectedProject.Name :
                                            "Applies the choices and sends the results to the Processed Files folder under the Job " + WindowParameter.SelectedProject.Name;
            // Copies the loaded list into a new collection for binding.
            Printers = new ObservableCollection<String>(LoadPrinters());

            SaveSettingsEnabled = true;

            // Options is selected before the other tabs are removed, so the selection never rests
            // on a removed tab.
            if (IsFromProcessed)  //Built from a processed file, so read only
            {
                SelectedTab = TabList.Single(y => y.Name == "Options");
                SaveSettingsEnabled = false;
                hiddenSectionsTab = TabList.Single(y => y.Name == "Sections");
                hiddenReportsTab = TabList.Single(y => y.Name == "Reports");
                hiddenOtherDocumentsTab = TabList.Single(y => y.Name == "Other Documents");
                // Removal runs from the highest index down so that earlier indexes do not shift.
                // Removing 2, then 1, then 0 takes exactly Other Documents, Reports and Sections.
                TabList.RemoveAt(2);    //Removes "Other Documents"
                TabList.RemoveAt(1);    //Removes "Reports"
                TabList.RemoveAt(0);    //Removes "Sections"
            }
            else if (IsMaster)    //Other Docs not For Masters
            {
                hiddenOtherDocumentsTab = TabList.Single(y => y.Name == "Other Documents");
                TabList.RemoveAt(2);    //Removes "Other Documents"
            }

            //Prepare and load viewmodels
            SectionPrintProcessingVM.Parent = this;
            SectionPrintProcessingVM.SelectedProject = WindowParameter.SelectedProject;
            SectionPrintProcessingVM.SelectedTreeItem = WindowParameter.SelectedTreeItem;
            SectionPrintProcessingVM.LoadSections();

            ReportsPrintProcessingVM.Parent = this;
            ReportsPrintProcessingVM.Check_Reports_Group_Dependencies();
            ReportsPrintProcessingVM.Check_STOC_And_Sections_Dependencies();

            OtherDocPrintProcessingVM.Parent = this;
            OtherDocPrintProcessingVM.SelectedProject = WindowParameter.SelectedProject;
            OtherDocPrintProcessingVM.LoadSIDocuments();
            OtherDocPrintProcessingVM.InitializeSettings();

            OptionsPrintProcessingVM.Parent = this;

            HeaderFooterPrintProcessingVM.Parent = this;
            HeaderFooterPrintProcessingVM.SelectedProject = WindowParameter.SelectedProject;

            PdfPubPrintProcessingVM.Parent = this;
            PdfPubPrintProcessingVM.SelectedProject = WindowParameter.SelectedProject;
            PdfPubPrintProcessingVM.InitializeSettings();

            WordPrintProcessingVM.Parent = this;
            WordPrintProcessingVM.EnableWordPublish();

            if (sectionPrintProcessingVM.SelectedProject != null && !string.IsNullOrEmpty(sectionPrintProcessingVM.SelectedProject.Name))
            {
                WinTitle = "Print Processing for " + sectionPrintProcessingVM.SelectedProject.ProjectTypeWSpace + sectionPrintProcessingVM.SelectedProject.Name;
            }

            // The action buttons, disabled since construction, become usable only now.
            ResetEnabled = true;
            ProcessOnlyEnabled = true;
            PrintAndProcessEnabled = true;

            //Settings must read after treeView is built
            ReadProjectSettings();
        }
        /// <summary>
        /// After a successful reset, the tabs are reloaded from storage. In both outcomes Reset is
        /// disabled until the next save.
        /// </summary>
        private void ResetButtonClick()
        {
            if (printProcessRepository.ResetSettings(WindowParameter.SelectedProject))
            {
                ReadProjectSettings();
                dialogService.ShowMessageBox(this, "The current print screen selections have been reset to the  default options.", "Print Settings Saved", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                ResetEnabled = false;
            }
            else
            {
                dialogService.ShowMessageBox(this, "The current print screen selections could not be reset to the default options.", "Print Settings Saved", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                ResetEnabled = false;
            }
        }
        /// <summary>
        /// Handles only a non-blank folder path. An existing folder is handed to the shell through
        /// Process.Start; a missing one produces a warning.
        /// </summary>
        private void OpenPDFCopyFolderPath()
        {
            if (PdfPubPrintProcessingVM != null && !string.IsNullOrWhiteSpace(PdfPubPrintProcessingVM.PDFExternalCopyFolder))
            {
                if (Directory.Exists(PdfPubPrintProcessingVM.PDFExternalCopyFolder))
                {
                    System.Diagnostics.Process.Start(PdfPubPrintProcessingVM.PDFExternalCopyFolder);
                }
                else
                {
                    dialogService.ShowMessageBox(this, string.Format("The folder specified, {0} does not exist.  Please choose a different folder.", PdfPubPrintProcessingVM.PDFExternalCopyFolder),
                                                     "Folder Not Found", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
        }
        /// <summary>
        /// Processes without printing. Settings are gathered before validation. If nothing is
        /// selected or a tab is invalid, Processing is reset and the dialog stays open. Otherwise,
        /// after optional confirmation, the project is processed and the dialog closes with true.
        /// </summary>
        private void Process()
        {
            Processing = true;
            PrintProcess pp = GetPrintData();
            Project proj = WindowParameter.SelectedProject;
            string tabErrors = ValidateTabs();
            if (String.IsNullOrEmpty(tabErrors))
            {
                // A selected report counts as a selection even when no sections are checked.
                // AnyReportsSelected receives pp by reference.
                if (pp.SelectedSections.Any() || printProcessRepository.AnyReportsSelected(ref pp))
                {
                    //Warn if process with publishing, might be accidental mouse clicks.
                    bool processConfirmed = ConfirmProcessOnlyIfPublishSelected(pp);
                    if (!processConfirmed)
                    {
                        // A refusal in the confirmation dialog has already cleared Processing in
                        // its callback.
                        return;
                    }

                    //Processing is serial , not async, so no need to wait
                    if (!cancelCalled)
                    {
                        ProcessProject(proj, pp);
                    }
                    // BtnClicked tells the caller that processing ran; it is not set if Cancel was
                    // pressed.
                    if (!cancelCalled)
                    {
                        WindowParameter.BtnClicked = "Process";
                    }

                    //This is just a kludge to make "Pulbish to PDF" context menus enabled/disabled appropriately
                    //The "Processed Files" sub folder is actually set in ProcessProject
                    WindowParameter.ProjectSubFolder = "Processed Files";
                    // Closes with true even after a cancel or a failed ProcessProject, whose
                    // errors were shown as message boxes.
                    OnRequestClose(true);
                }
                else
                {
                    dialogService.ShowMessageBox(this, "You have not selected anything to process.  Please select at least one Section or report to process.", "Processing Sections", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    Processing = false;
                }
            }
            else
            {
                dialogService.ShowMessageBox(this, tabErrors, "Print Settings", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                HeaderFooterPrintProcessingVM.SetFocusElement();
                Processing = false;
            }
        }
        /// <summary>
        /// Asks before processing only when PDF or Word publishing is selected and the
        /// WarnIfProcessOnlyWithPublishSelected setting is 1. The first command button continues;
        /// any other button sets the result false and clears Processing. "PDF" is named when both
        /// kinds of publishing are selected. Errors reading the setting are logged, and processing
        /// continues.
        /// </summary>
        private bool ConfirmProcessOnlyIfPublishSelected(PrintProcess pp)
        {
            bool bRet = true;  //Keep processing, or not
            if (pp.PublishToPDF || pp.PublishToWord)
            {
                try
                {
                    if (Convert.ToInt32(applicationSettingRepository.GetSingleSetting("WarnIfProcessOnlyWithPublishSelected")) == 1)    // Puslish | Convert to PDF with Publish pressed
                    {
                        string type = pp.PublishToPDF ? "PDF" : "Word";
                        TaskDialogOptions tdOptions = new TaskDialogOptions
                        {
                            MainIcon = VistaTaskDialogIcon.Information,
                            CommandButtons = new string[] { String.Format("Process Only    \nContinue processing without creating {0} files    ", type), "Cancel\nDon't process   " },
                            Title = String.Format("Will Not Create {0} Files", type),
                            MainInstruction = String.Format("Selecting this option will not create {0} files.", type),
                            Content = String.Format("SpecsIntact will not create {0} files because you have chosen to process only.  To create {1} files, select 'Cancel,' and then click the 'Process and Publish' button.           \n\nAre you sure that you want to continue?      ", type, type),
                            VerificationText = "Don't ask me about this again"
                        };

                        dialogService.ShowTaskDialog(this, tdOptions,
                            tdResult =>
                            {
                                if (tdResult.CommandButtonResult != null)
                                {
                                    if (tdResult.CommandButtonResult != 0)
                                    {
                                        bRet = false;
                                        Processing = false;
                                    }
                                }
                                if (tdResult.VerificationChecked != null)
                                {
                                    if ((bool)tdResult.VerificationChecked)
                                    {
                                        // Ticking the box stores 0, so the setting check above
                                        // stops asking.
                                        applicationSettingRepository.SaveSingleSetting("WarnIfProcessOnlyWithPublishSelected", 0);
                                    }
                                }
                            });
                    }
                }
                catch (Exception e1)
                {
                    ErrorLog.LogException(e1);
                }
            }
            return bRet;
        }
        /// <summary>
        /// Full run: validate, process unless printing processed files, print, then publish. When
        /// publishing follows, this method returns without closing and the background workers close
        /// the dialog. Otherwise the dialog closes with the combined success.
        /// </summary>
        private void ProcessAndPrint()
        {
            //Validate tabs
            string tabErrors = ValidateTabs();
            if (String.IsNullOrEmpty(tabErrors))
            {
                if (wordPrintProcessingVM.PublishToWordChecked)
                {
                    // A running WINWORD process stops a Word publishing run before Processing is
                    // set, so nothing needs resetting.
                    if (System.Diagnostics.Process.GetProcessesByName("WINWORD").Length != 0)
                    {
                        tabErrors = "SpecsIntact has detected that Microsoft Word is running on your system.\nPlease close Microsoft Word to continue.";
                        SystemSounds.Exclamation.Play();
                        dialogService.ShowMessageBox(this, tabErrors, "SpecsIntact", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        return;
                    }
                }

                // Processing is set before any stage, so Cancel from here on stops workers instead
                // of closing.
                Processing = true;
                //State
                bool isPDFPr = false;
                bool bProcessRet = true;

                PrintProcess pp = GetPrintData();

                //check for print and publish items incase the project is empty
                if (!pp.SelectedSections.Any() && !printProcessRepository.AnyReportsSelected(ref pp))
                {
                    string thing = (pp.PublishToPDF || pp.PublishToWord) ? "publish" : "print";
                    string msg = string.Format("You have not selected anything to {0}.  You must {1} at least one Section or report.", thing ,thing);
                    dialogService.ShowMessageBox(this, msg, "Processing Sections", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    Processing = false;
                    return;
                }


                Project proj = WindowParameter.SelectedProject;
                bool bPrintInProcess = true;

                // PDF handling applies only when PDF publishing is selected and the current
                // printer is a PDF printer.
                isPDFPr = pp.PublishToPDF && printProcessRepository.IsPDFPrinter(null);

                if (!IsMaster && isPDFPr && pp.SaveToPDFSubFolder)
                {
                    if (PdfPubPrintProcessingVM.OriginalPDFSubFolder != PdfPubPrintProcessingVM.PDFSubFolder)
                    {
                        PromptAndUpdateJobStatus(proj);
                    }
                }

                // Processed files are printed as they are, without processing them again.
                if (!IsFromProcessed && bPrintInProcess && !cancelCalled)
                {

                    bProcessRet = ProcessProject(proj, pp);
                }

                if (bProcessRet && !cancelCalled)
                {
                    // Printing runs only after processing succeeded and Cancel was not pressed.
                    // Its result decides whether publishing follows.
                    bProcessRet = PrintProject(proj, pp);

                    //Set existing PDF files aside while publishing only to Word
                    string tempPath = Path.Combine(proj.PdfFilesPath, "tempPDFforWord");
                    // The PDF step below also runs for Word-only publishing. Existing PDFs are
                    // moved to tempPDFforWord first, and the Word completion handler moves them
                    // back.
                    if (!PdfPubPrintProcessingVM.PublishToPDFChecked && pp.PublishToWord)
                    {
                        PrintProcessRepository.MovePDFFilesToFolder(proj.PdfFilesPath, tempPath);
                    }

                    if (bProcessRet && !cancelCalled && (isPDFPr || pp.PublishToWord))
                    {
                        // ProjectSubFolder tells the caller which folder to show. Publishing
                        // continues in the background, so this method returns without closing.
                        WindowParameter.ProjectSubFolder = "PDF Files";
                        PublishProjectToPDF(proj, pp);
                        return;
                    }

                    // Closes with success only when printing succeeded and Cancel was not pressed.
                    OnRequestClose(bProcessRet && !cancelCalled);
                    return;
                }

                // Reached when processing failed or Cancel was pressed before printing.
                OnRequestClose(false);
            }
            else
            {
                dialogService.ShowMessageBox(this, tabErrors, "Print Settings", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                HeaderFooterPrintProcessingVM.SetFocusElement();
            }
        }
        /// <summary>
        /// Returns true only when the repository processes the project and then reports changing
        /// the *.prn files in the processed folder to read only. While publishing is selected, the
        /// action buttons and printer choice are locked first. The wait cursor is always cleared in
        /// the finally block.
        /// </summary>
        private bool ProcessProject(Project proj, PrintProcess printProcess)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            bool bRet = false;

            //Lock for deactivation
            if ((WordPrintProcessingVM != null && WordPrintProcessingVM.PublishToWordChecked) ||
                (PdfPubPrintProcessingVM != null && PdfPubPrintProcessingVM.PublishToPDFChecked))
            {
                PrintAndProcessEnabled = false;
                ProcessOnlyEnabled = false;
                SaveSettingsEnabled = false;
                ResetEnabled = false;
                PrinterSelectEnabled = false;
            }
            //Do It
            try
            {

                // A false result shows an error naming the project type and name, and bRet stays
                // false.
                if (printProcessRepository.ProcessProject(proj, printProcess) == false)
                {
                    dialogService.ShowMessageBox(this, String.Format("SpecsIntact encountered an error processing {0}{1}.\nPlease close any open processed files (or reboot your computer), and try again.", proj.ProjectTypeWSpace, proj.Name), "Error Processing Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                else
                {
                    //Set all processed files to read only.
                    Boolean bChanged = printProcessRepository.SetFilesInFolderToReadOnly(proj.ProcessedFilesPath, @"*.prn");
                    if (bChanged)
                    {
                        bRet = true;
                    }
                }

            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                dialogService.ShowMessageBox(this, String.Format("SpecsIntact encountered an error processing this project.  Error information:  {0}", e.Message), "Error Processing Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            return bRet;
        }
        /// <summary>
        /// For jobs that select an RTF cover page and have a CoverPagePath, the cover page is
        /// handled first. The project is then printed through the repository even if the cover page
        /// failed, and that print's result is returned.
        /// </summary>
        private bool PrintProject(Project proj, PrintProcess printProcess)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            bool bRet = false;

            try
            {
                //Print cover page first if selected.
                if ((printProcess.Print_RTFCoverPage == true) && (proj is Job))
                {
                    Job job = (Job)proj;
                    bool filesPathReady = true;
                    if (!string.IsNullOrEmpty(job.CoverPagePath))
                    {
                        if (printProcess.PublishToPDF)
                        {
                            // Publishing to PDF needs the PDF folder. If it cannot be created, the
                            // cover page is skipped with an error box.
                            filesPathReady = CheckPDFFilesPath(ref proj);
                        }
                        if (filesPathReady)
                        {
                            // When CopyPublishCoverPage returns false, the output is prepared for
                            // the PDF printer in use, and the cover file is then printed directly
                            // to DefaultPrinter. A non-empty error text from ClearWorkingPSFile
                            // stops that print.
                            bool bRetPubCover = printProcessRepository.CopyPublishCoverPage(job, printProcess);
                            if (bRetPubCover == false)
                            {
                                string strErrDesc = string.Empty;
                                if (printProcess.PublishToPDF)
                                {
                                    if (printProcessRepository.IsAdobePDFPrinter())
                                    {
                                        printProcessRepository.SetAdobeOutputFile(job, printProcess);
                                    }
                                    else if (printProcessRepository.IsSIPDFPrinter())
                                    {
                                        strErrDesc = printProcessRepository.ClearWorkingPSFile();
                                    }
                                }
                                if (String.IsNullOrEmpty(strErrDesc))
                                {
                                    // The cover file path is taken relative to the job's Sections
                                    // folder.
                                    string file = Path.Combine(job.SectionsPath, job.CoverPagePath);
                                    Launch.PrintDocument(file, DefaultPrinter);
                                }
                                else
                                {
                                    dialogService.ShowMessageBox(this, string.Format("SpecsIntact encountered an error printing this project:  {0}", strErrDesc), "Print Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                }
                            }
                        }
                        else
                        {
                            string error = string.Format("The PDF folder {0} does not exist and cannot be created.  Please choose a different location for your PDF Files", proj.PdfFilesPath);
                            dialogService.ShowMessageBox(this, error, "Word Folder", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                }
                bRet = printProcessRepository.PrintProject(proj, printProcess);
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                dialogService.ShowMessageBox(this, String.Format("SpecsIntact encountered an error printing this project.  Error information:  {0}", e.Message), "Print Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            return bRet;
        }
        /// <summary>
        /// Acts only when the name differs from Defaults.printInfo.Device. SetPrintInfo then
        /// updates the shared print info by reference, and the name is stored as Last Used Printer
        /// when KeepLastSelectedPrinter is set.
        /// </summary>
        private void SetPrinter(String printerName)
        {
            ApplicationSettingRepository appSettingRepository = new ApplicationSettingRepository();
            SIPrintJobWrapper prtJob = new SIPrintJobWrapper("Printjob32.dll");

            if (printerName != Defaults.printInfo.Device)
            {
                //changing printer, so let PrintJob handle settings
                prtJob.SetPrintInfo(printerName, ref Defaults.printInfo);
                if ((bool)(appSettingRepository.GetSingleSetting("KeepLastSelectedPrinter")))
                {
                    appSettingRepository.SaveSingleSetting("Last Used Printer", printerName);
                }
            }
        }
        /// <summary>
        /// Shows the PDF Publish tab, makes sure a PDF folder exists, publishes a job's cover page
        /// if there is one, warns about long combined output, and then publishes. Any exception
        /// here, including those rethrown by PublishToPDF, is logged and shown and closes the
        /// dialog with false.
        /// </summary>
        private void PublishProjectToPDF(Project proj, PrintProcess printProcess)
        {
            try
            {
                SelectedTab = TabList.Single(y => y.Name == "PDF Publish");
                if (CheckPDFFilesPath(ref proj))
                {
                    if ((printProcess.Print_RTFCoverPage == true) && (proj is Job) && (!string.IsNullOrEmpty(((Job)proj).CoverPagePath)))
                    {
                        PublishCoverFileToPDF(proj);
                    }

                    CheckForSIPrinterAndCombinedPDF(printProcess);

                    PublishToPDF(proj, printProcess);
                }
                else
                {
                    string error = string.Format("The PDF folder {0} does not exist and cannot be created.  Please choose a different location for your PDF Files", proj.PdfFilesPath);
                    dialogService.ShowMessageBox(this, error, "Word Folder", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
                Mouse.OverrideCursor = null;
                dialogService.ShowMessageBox(this, String.Format("SpecsIntact encountered an error publishing this project to PDF.  Error information:  {0}", e.Message), "Print Project", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                OnRequestClose(false);
            }
        }
        /// <summary>
        /// Acts only for jobs on the IsSIPDFPrinter route. The cover page's PDF goes into the PDF
        /// folder under the cover file's base name; for example, CoverPagePath "cover.rtf" gives
        /// PdfFilesPath\cover.pdf. Any non-empty error text from the repository is shown.
        /// </summary>
        private void PublishCoverFileToPDF(Project proj)
        {
            try
            {
                if (proj is Job)
                {
                    Job job = (Job)proj;
                    if (printProcessRepository.IsSIPDFPrinter())
                    {
                        String fileName = Path.Combine(proj.PdfFilesPath, Path.GetFileNameWithoutExtension(job.CoverPagePath)) + ".pdf";
                        // fileName is passed by reference, so the repository may change the name
                        // it received.
                        String strError = printProcessRepository.PStillDefaultPSFile(ref fileName);
                        if (strError != string.Empty)
                        {
                            dialogService.ShowMessageBox(this, string.Format("SpecsIntact was unable to publish cover page {0} to PDF format.\n\n{1}", job.CoverPagePath, strError),
                                                            "Unable to Publish Cover Page",
                                                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Warns only when there are more than three sections (four or more), PDF publishing with
        /// combining is selected, and the current device equals the name returned by
        /// GetSIPDFPrinter. The dialog only informs, and publishing continues. Its verification box
        /// writes "False" to the registry. Failures are only logged.
        /// </summary>
        private void CheckForSIPrinterAndCombinedPDF(PrintProcess pp)
        {
            if (pp.SelectedSections.Count > 3)
            {
                if (pp.PublishToPDF && pp.CombineToOnePDF)
                {
                    if (Defaults.printInfo.Device == printProcessRepository.GetSIPDFPrinter())
                    {
                        try
                        {
                            RegistryFunctions rf = new RegistryFunctions();
                            if (rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", "WarnAboutCombinedPDFWithSIPrinter", "True") == "True")
                            {
                                TaskDialogOptions tdOptions = new TaskDialogOptions
                                {
                                    MainIcon = VistaTaskDialogIcon.Information,
                                    CommandButtons = new string[] { "OK    \nContinue publishing   " },
                                    Title = "Combining Multiple Sections into One PDF File",
                                    MainInstruction = "SpecsIntact may appear to be unresponsive.      ",
                                    Content = "SpecsIntact is about to combine multiple Sections into a single PDF file, which can take several minutes or more.  During this time the progress bar will not move, and SpecsIntact may appear to be unresponsive.        ",
                                    VerificationText = "Don't warn me about this again   "
                                };

                                dialogService.ShowTaskDialog(this, tdOptions,
                                    tdResult =>
                                    {
                                        if (tdResult.VerificationChecked != null)
                                        {
                                            if ((bool)tdResult.VerificationChecked)
                                            {
                                                rf.WriteOurRegistryString("FrontEnd", "Settings", "WarnAboutCombinedPDFWithSIPrinter", "False");
                                            }
                                        }
                                    });
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorLog.LogException(ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rechecks the same condition its callers test. Choosing the first button updates the job
        /// status from the new subfolder name; "Don't Update" or dismissing the dialog leaves the
        /// status alone.
        /// </summary>
        private void PromptAndUpdateJobStatus(Project proj)
        {
            Job job = null;
            if (!IsMaster && PdfPubPrintProcessingVM.OriginalPDFSubFolder != PdfPubPrintProcessingVM.PDFSubFolder)
            {
                job = proj as Job;

                TaskDialogOptions tdOptions = new TaskDialogOptions
                {
                    MainIcon = VistaTaskDialogIcon.Warning,
                    AllowDialogCancellation = true,
                    CommandButtons = new string[]{ String.Format("Update Job Status\nUse {0}.", PdfPubPrintProcessingVM.PDFSubFolder), 
                                                   "Don't Update" },
                    Title = "PDF SubFolder Change",
                    MainInstruction = "PDF Sub Folder has Changed",
                    Content = String.Format("The PDF Subfolder has changed to {0}. Do you want to change the Job Status to this new value?", PdfPubPrintProcessingVM.PDFSubFolder)
                };
                dialogService.ShowTaskDialog(this, tdOptions,
                    tdResult =>
                    {
                        if (tdResult.CommandButtonResult != null)
                        {
                            if (tdResult.CommandButtonResult == 0)
                            {
                                UpdateJobStatus(job);
                            }
                        }
                    });
            }
        }
        /// <summary>
        /// Fills only an empty PdfFilesPath, taking it from the project repository's "pdf" publish
        /// folder and creating that folder when missing. A path that is already set returns true
        /// without an existence check. Any exception makes this return false.
        /// </summary>
        private Boolean CheckPDFFilesPath(ref Project proj)
        {
            Boolean bRet = true;

            if (String.IsNullOrEmpty(proj.PdfFilesPath))
            {
                try
                {
                    ProjectRepository pr = new ProjectRepository();
                    proj.PdfFilesPath = pr.GetPublishFolder(proj, "pdf");
                    if (!System.IO.Directory.Exists(proj.PdfFilesPath))
                    {
                        System.IO.Directory.CreateDirectory(proj.PdfFilesPath);
                    }
                }
                catch (Exception)
                {
                    bRet = false;
                }
            }

            return bRet;
        }
        /// <summary>
        /// Same rule as CheckPDFFilesPath, applied to WordFilesPath with the "word" publish folder.
        /// </summary>
        private Boolean CheckWordFilesPath(ref Project proj)
        {
            Boolean bRet = true;
            if (String.IsNullOrEmpty(proj.WordFilesPath))
            {
                try
                {
                    ProjectRepository pr = new ProjectRepository();
                    proj.WordFilesPath = pr.GetPublishFolder(proj, "word");
                    if (!System.IO.Directory.Exists(proj.WordFilesPath))
                    {
                        System.IO.Directory.CreateDirectory(proj.WordFilesPath);
                    }
                }
                catch (Exception)
                {
                    bRet = false;
                }
            }
            return bRet;
        }
        /// <summary>
        /// An empty job status maps to "none", which UpdateJobStatus turns back into status index
        /// 0.
        /// </summary>
        private void ReadJobProperties(PrintProcess pp, Job job)
        {
            pp.PdfSubFolderToSaveTo = String.IsNullOrEmpty(job.JobStatus) ? "none" : job.JobStatus;
        }
        /// <summary>
        /// The known stages NONE, 30%, 60%, 90%, FINAL and BID map to indexes 0 to 5 with no
        /// amendment level. Case does not matter, because the name is uppercased first. Anything
        /// else keeps index 6 with the uppercased name; for example, "amd 2" gives index 6 and
        /// level "AMD 2". The job is then saved through JobRepository.
        /// </summary>
        private void UpdateJobStatus(Job job)
        {
            job.ReviewStatusIndex = 6;
            job.AmendmentLevel = PdfPubPrintProcessingVM.PDFSubFolder.ToUpper();
            switch (job.AmendmentLevel)
            {
                case "NONE":
                    job.ReviewStatusIndex = 0;
                    job.AmendmentLevel = String.Empty;
                    break;
                case "30%":
                    job.ReviewStatusIndex = 1;
                    job.AmendmentLevel = String.Empty;
                    break;
                case "60%":
                    job.ReviewStatusIndex = 2;
                    job.AmendmentLevel = String.Empty;
                    break;
                case "90%":
                    job.ReviewStatusIndex = 3;
                    job.AmendmentLevel = String.Empty;
                    break;
                case "FINAL":
                    job.ReviewStatusIndex = 4;
                    job.AmendmentLevel = String.Empty;
                    break;
                case "BID":
                    job.ReviewStatusIndex = 5;
                    job.AmendmentLevel = String.Empty;
                    break;
                default:
                    //Just leave the others as is if the value does not match one of these.
                    break;
            }
            new JobRepository().UpdateJobStatus(job);
        }
        /// <summary>
        /// Shown while the WordSpec ShowDialog registry value converts to 1, with "1" as the
        /// default. OK is custom button 0, and any other button makes the result false. The
        /// verification box writes 0 as a string value. Errors are logged, and the result stays
        /// true.
        /// </summary>
        private bool ShowWordSecurityWarning()
        {
            bool bRet = true;
            try
            {
                RegistryFunctions rf = new RegistryFunctions();
                if (Convert.ToInt32(rf.GetSingleKeyValue(@"Software\SpecsIntact\WordSpec", "ShowDialog", "1")) == 1)
                {
                    TaskDialogOptions tdOptions = new TaskDialogOptions
                    {
                        CustomButtons = new string[] { "OK", "Cancel" },
                        MainIcon = VistaTaskDialogIcon.Information,
                        Title = "Security Warning",
                        MainInstruction = "Microsoft Word settings may prevent Word publishing",
                        Content = "Your Trust Center settings for macros in Microsoft Word's Options dialog may adversely affect SpecsIntact's ability to publish Sections to Word.\n\nPlease check these settings if you are unable to publish to Word.",
                        VerificationText = "Don't show this warning again"
                    };
                    dialogService.ShowTaskDialog(this, tdOptions,
                        tdResult =>
                        {
                            if (tdResult.CustomButtonResult != null)
                            {
                                if (tdResult.CustomButtonResult != 0)
                                {
                                    bRet = false;
                                }
                            }
                            if (tdResult.VerificationChecked != null)
                            {
                                if ((bool)tdResult.VerificationChecked)
                                {
                                    rf.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "ShowDialog", 0, Microsoft.Win32.RegistryValueKind.String);
                                }
                            }
                        });
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }
        #endregion
        /// <summary>
        /// Creates a fresh static worker for each run, with progress reporting and cancellation
        /// enabled, and passes the folder options to DoWork.
        /// </summary>
        public void StartBackgroundWorkerPDFPub(PDFFolderOpts pdfFldOpts)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            backgroundWorkerPDFPublish = new BackgroundWorker();
            backgroundWorkerPDFPublish.DoWork +=
                new DoWorkEventHandler(BackgroundWorkerPDFPub_DoWork);
            backgroundWorkerPDFPublish.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(BackgroundWorkerPDFPub_RunWorkerCompleted);
            backgroundWorkerPDFPublish.WorkerReportsProgress = false;

            //Report percentage complete
            backgroundWorkerPDFPublish.ProgressChanged +=
                new ProgressChangedEventHandler(BackgroundWorkerPDFPub_ProgressChanged);
            backgroundWorkerPDFPublish.WorkerReportsProgress = true;

            backgroundWorkerPDFPublish.WorkerSupportsCancellation = true;

            // Kick off the worker thread to Publish to PDF path
            backgroundWorkerPDFPublish.RunWorkerAsync(pdfFldOpts);

            // If Cancel was pressed before the worker existed, cancellation is requested right
            // after start, so DoWork stops at its first check.
            if (Canceled == true)
                backgroundWorkerPDFPublish.CancelAsync();

        }
        /// <summary>
        /// Runs on the worker thread. e.Result starts as a generic error text, so early exits carry
        /// it, and the completion handler shows any non-empty result as an error.
        /// </summary>
        private void BackgroundWorkerPDFPub_DoWork(object sender,
            DoWorkEventArgs e)
        {
            PDFFolderOpts bkgPDFFolderOpts = (PDFFolderOpts)e.Argument;
            string result = "Error publishing to pdf.";

            //Set Result text as above for cancel, error, etc
            e.Result = result;

            // An empty fonts value leads to the not-available message instead of any conversion.
            string fonts = PrintProcessRepository.CheckForPStillFonts(IntPtr.Zero, false);
            if (!String.IsNullOrEmpty(fonts))
            {
                if (backgroundWorkerPDFPublish.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                int iFile = 0;

                try
                {
                    string[] files = Directory.GetFiles(bkgPDFFolderOpts.PdfFilesPath, "*.ps");
                    // strPDFFiles runs parallel to files: entry i is the output for input i, built
                    // by the Left call from files[i] minus its last two characters, then suffixed
                    // with "pdf".
                    String[] strPDFFiles = new String[files.Length];
                    foreach (string file in files)
                    {
                        strPDFFiles[iFile] = files[iFile].Left(files[iFile].Length - 2) + "pdf";
                        iFile++;
                    }

                    // With no .ps files, nothing is converted or copied, and the preset result
                    // text is returned.
                    if (files.Length > 0)
                    {
                        SIExtendWrapper psConvert = new SIExtendWrapper();

                        int percentComplete = 0;
                        PDFPublishBackgroundWorker.ReportProgress(percentComplete);

                        iFile = 0;
                        // CancellationPending is checked before each file, so a cancel takes
                        // effect after the file in progress.
                        while ((iFile < files.Length) && (!backgroundWorkerPDFPublish.CancellationPending))
                        {
                            if (bkgPDFFolderOpts.UseGhostScript) //use GhostScript if selected.
                            {
                                // Each conversion overwrites result, so only the last file's text
                                // remains, and the copy results are appended to it.
                                result = PrintProcessRepository.GhostScriptFile(ref psConvert, fonts, files[iFile], strPDFFiles[iFile]);
                            }
                            else //Use the PStill .exe instead.
                            {
                                result = PrintProcessRepository.PStillFile(ref psConvert, fonts, files[iFile], strPDFFiles[iFile]);
                            }

                            // Progress is reported before the current file is counted. With 4
                            // files the values are 0, 25, 50 and 75, then 100 after the loop. With
                            // 3 files, integer division gives 0, 33, 66, then 100.
                            percentComplete = ((iFile * 100) / (files.Length));
                            PDFPublishBackgroundWorker.ReportProgress(percentComplete);
                            iFile++;
                        }

                        percentComplete = 100;
                        PDFPublishBackgroundWorker.ReportProgress(percentComplete);

                        // A cancel between stages sets e.Cancel, so the completion handler reports
                        // a cancellation instead of the result text.
                        if (backgroundWorkerPDFPublish.CancellationPending)
                        {
                            e.Cancel = true;
                            return;
                        }
                        else
                        {
                            // Copying needs the flag, a subfolder name and the PDF folder path,
                            // and the copy's returned text is appended to result.
                            if ((bkgPDFFolderOpts.CopyToPDFSubFolder) && (!String.IsNullOrEmpty(bkgPDFFolderOpts.PdfSubFolder)) && (!String.IsNullOrEmpty(bkgPDFFolderOpts.PdfFilesPath)))
                            {
                                result += printProcessRepository.CopyPDFFilesToSubfolder(bkgPDFFolderOpts);
                            }

                            if (backgroundWorkerPDFPublish.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }
                            else
                            {
                                if ((bkgPDFFolderOpts.CopyToExternalFolder) && (!String.IsNullOrEmpty(bkgPDFFolderOpts.ExternalPdfFolder)) && (!String.IsNullOrEmpty(bkgPDFFolderOpts.PdfFilesPath)))
                                {
                                    result += printProcessRepository.CopyPDFFilesToFolder(bkgPDFFolderOpts);
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    // A failure clears ProjectSubFolder and keeps whatever result had been
                    // reached.
                    WindowParameter.ProjectSubFolder = string.Empty;
                }
            }
            else
            {
                result = "SpecsIntact PDF publishing is not available.\n\nYou might need to reinstall SpecsIntact and select the option to include the SpecsIntact PDF publishing capability.  If this does not help, please contact SpecsIntact support.";
            }

            e.Result = result;
            return;
        }
        // Report progress as a percentage of the total task.
        private void BackgroundWorkerPDFPub_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The handler sets the PDF tab's progress value from the reported percentage.
            pdfPubPrintProcessingVM.PublishingProgress = e.ProgressPercentage;
            return;
        }
        // Worker thread completed.
        private void BackgroundWorkerPDFPub_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancellation makes the closing result false. An error shows a generic message, and
            // otherwise any non-empty result text is shown as an error. Settings are then read
            // again from the tabs, and Word publishing, if selected, starts next instead of
            // closing.
            bool retVal = true;
            if (e.Cancelled)
            {
                dialogService.ShowMessageBox(this, "PDF publishing canceled.", "PDF Publishing Canceled", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                retVal = false;
            }
            else if (e.Error != null)
            {
                dialogService.ShowMessageBox(this, "Error publishing to PDF.", "Error Publishing to PDF", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            else if (e.Result != null)
            {
                string result = (string)e.Result;
                if (!string.IsNullOrEmpty(result))
                {
                    dialogService.ShowMessageBox(this, result, "Error Publishing to PDF", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }

            // Called again in the completion handler, so the Word decision uses the tabs' state at
            // that time.
            PrintProcess pp = GetPrintData();
            if (pp.PublishToWord)
            {
                Project proj = WindowParameter.SelectedProject;

                // PRTFORMAT is passed as its default value; DoWork reads only the project and the
                // settings from the tuple.
                PRTFORMAT prtFormat = default(PRTFORMAT);

                List<Section> sections = pp.SelectedSections.ToSections();

                // Separate documents list each section. A combined document shows a single
                // "PUBLISH" row, the same name the Word worker publishes for the combined output.
                if (!pp.CombineToOneDoc)
                {
                    WordPrintProcessingVM.SectionsList = new ObservableCollection<Section>(sections);
                }
                else
                {
                    //A single entry stands for the combined document
                    Section sect = new Section();
                    sect.Name = "PUBLISH";
                    WordPrintProcessingVM.SectionsList = new ObservableCollection<Section> { sect };
                }
                WordPrintProcessingVM.RefreshSectionList(0);

                var wordPublishArgs = new System.Tuple<Project, PrintProcess, PRTFORMAT, List<Section>>(proj, pp, prtFormat, sections);
                StartBackgroundWorkerWordPub(wordPublishArgs);

                // The Word tab is shown while the Word worker runs, and the dialog stays open
                // until its completion handler closes it.
                SelectedTab = TabList.Single(y => y.Name == "Word Publish");
            }
            else
            {
                Mouse.OverrideCursor = null;
                OnRequestClose(retVal);
            }
        }
        /// <summary>
        /// Same setup as the PDF worker. The project, settings, a default PRTFORMAT and the section
        /// list are packed into a Tuple for DoWork.
        /// </summary>
        public void StartBackgroundWorkerWordPub(System.Tuple<Project, PrintProcess, PRTFORMAT, List<Section>> wordPublishArgs)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

            backgroundWorkerWordPublish = new BackgroundWorker();
            backgroundWorkerWordPublish.DoWork +=
                new DoWorkEventHandler(BackgroundWorkerWordPub_DoWork);
            backgroundWorkerWordPublish.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(BackgroundWorkerWordPub_RunWorkerCompleted);

            //Report percentage complete
            backgroundWorkerWordPublish.ProgressChanged +=
                new ProgressChangedEventHandler(BackgroundWorkerWordPub_ProgressChanged);
            backgroundWorkerWordPublish.WorkerReportsProgress = true;

            backgroundWorkerWordPublish.WorkerSupportsCancellation = true;

            // Kick off the worker thread to Publish to Word path
            backgroundWorkerWordPublish.RunWorkerAsync(wordPublishArgs);
        }
        /// <summary>
        /// Runs on the worker thread. ProgressPercentage serves as a section index, not a
        /// percentage, and UserState tells whether a section ends (true) or begins (false). For
        /// three sections the reports are (-1,true), (0,false), (0,true), (1,false), (1,true),
        /// (2,false), (2,true).
        /// </summary>
        private void BackgroundWorkerWordPub_DoWork(object sender,
            DoWorkEventArgs e)
        {
            //Get the passed parameters
            System.Tuple<Project, PrintProcess, PRTFORMAT, List<Section>> passedParameters = (System.Tuple<Project, PrintProcess, PRTFORMAT, List<Section>>)e.Argument;
            Project proj = passedParameters.Item1;
            PrintProcess pp = passedParameters.Item2;

            if (backgroundWorkerWordPublish.CancellationPending == true)
            {
                e.Cancel = true;
            }
            else if (pp.PublishToWord)
            {
                // Created on the worker thread for each run and kept in the field, so the
                // completion handler can exit Word.
                wordPublishRepository = new WordPublishRepository();

                //Indicate Generating Word Files state
                WindowParameter.ProjectSubFolder = "Word Files";
                if (pp.CombineToOneDoc == false)
                {
                    int percentComplete = -1;
                    backgroundWorkerWordPublish.ReportProgress(percentComplete, true);
                    foreach (TreeItem t in pp.SelectedSections)
                    {
                        // A cancel ends the loop before the next section, without setting
                        // e.Cancel.
                        if (backgroundWorkerWordPublish.CancellationPending == true)
                        {
                            break;
                        }

                        percentComplete++;
                        // The Word tab's SelectedSection is assigned from the worker thread before
                        // each section is published.
                        Section sec = t.ToSection();
                        WordPrintProcessingVM.SelectedSection = sec;
                        backgroundWorkerWordPublish.ReportProgress(percentComplete, false);
                        wordPublishRepository.PublishToWord(proj, t.Name);
                        backgroundWorkerWordPublish.ReportProgress(percentComplete, true);
                    }
                }
                else if (backgroundWorkerWordPublish.CancellationPending == true)
                {
                    e.Cancel = true;
                }
                else
                {
                    // No cancellation check follows in the combined path, so Cancel is disabled
                    // through the field, which raises no change notification.
                    cancelEnabled = false;
                    wordPublishRepository.PublishToWord(proj, "PUBLISH");
                    //Embed a Proj TOC?
                    if (pp.CombineToOnePDFCreateSepatateTOC)
                    {
                        // With CombineToOnePDFCreateSepatateTOC set, a "PROJSCP" document is
                        // published after "PUBLISH".
                        wordPublishRepository.PublishToWord(proj, "PROJSCP");
                    }
                }
            }
            // Word is exited here on the worker thread whenever a repository exists, and again in
            // the completion handler.
            if (wordPublishRepository != null)
            {
                wordPublishRepository.ExitWord();
            }
        }
        // Report progress as a percentage of the total task.
        private void BackgroundWorkerWordPub_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int percentComplete = e.ProgressPercentage;
            // UserState carries the end flag that DoWork passes to ReportProgress: true ends a
            // section, false begins one.
            if ((bool)e.UserState)
            {
                WordPrintProcessingVM.PublishSectionEnd(percentComplete);
            }
            else
            {
                WordPrintProcessingVM.PublishSectionBegin(percentComplete);
            }
        }
        /// <summary>
        /// Exits Word, clears the wait cursor, restores PDFs set aside for Word-only publishing,
        /// and reports any error or cancellation. It then closes the dialog with false in those
        /// cases and true otherwise.
        /// </summary>
        private void BackgroundWorkerWordPub_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string result = string.Empty;
            bool wasCancelled = e.Cancelled;
            bool wasError = (e.Error != null);
            // e.Result is read only after a normal finish; reading it after an error or a cancel
            // would throw.
            if (!wasCancelled && !wasError)
            {
                result = (string)e.Result;
            }

            bool bRet = true;

            wordPublishRepository.ExitWord();

            Mouse.OverrideCursor = null;

            // For Word-only runs, the PDFs made for conversion are deleted, the originals are
            // moved back from tempPDFforWord, and that folder is removed. Failures here are only
            // logged.
            if (!(this.pdfPubPrintProcessingVM.PublishToPDFChecked))
            {
                try
                {
                    Project proj = this.WindowParameter.SelectedProject;
                    string tempPath = Path.Combine(proj.PdfFilesPath, "tempPDFforWord");
                    printProcessRepository.DeletePDFFiles(proj.PdfFilesPath, false);
                    printProcessRepository.MovePDFFilesToFolder(tempPath, proj.PdfFilesPath);
                    Directory.Delete(tempPath);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            // The non-short-circuit | evaluates all three terms. An error message replaces the
            // result text, a cancellation uses its own text and icon, and any other non-empty
            // result is shown as it was returned.
            if (!String.IsNullOrEmpty(result) | wasError | wasCancelled)
            {
                string title = "Error Publishing to Word";
                System.Windows.MessageBoxImage img = System.Windows.MessageBoxImage.Error;
                WindowParameter.ProjectSubFolder = string.Empty;

                if (wasError)
                {
                    ErrorLog.LogException(e.Error);
                    result = String.Format("An error occurred during the Word Publishing Process: \n{0}.\n\nIf this problem continues, please contact SpecsIntact support.", e.Error.Message);
                }
                else if (wasCancelled)
                {
                    result = "Word publishing canceled";
                    title = "Word Publishing Canceled";
                    img = System.Windows.MessageBoxImage.Asterisk;
                }
                dialogService.ShowMessageBox(this, result, title, System.Windows.MessageBoxButton.OK, img);
                bRet = false;
            }

            // Closes the dialog in every outcome, with true only when no result text, error or
            // cancellation was reported.
            OnRequestClose(bRet);
        }
    }
}
