/*
 * Drives a dialog that exports a project's submittal register to a comma-delimited text file, a
 * web page and/or a spreadsheet, and can optionally email the results. ParameterInfo must run
 * first to store the window parameters, the project and the application settings. The
 * window-loaded command then fills the folder, file name and option flags from saved settings. The
 * OK command saves the file name, validates it, asks about overwriting existing files, hands every
 * option to the export repository and calls its creation methods, then saves the options back and
 * closes the dialog only if the export went ahead. Checkbox setters keep the color options linked
 * and raise change notifications for the derived selection properties the view binds to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// ViewModel for Export Submital Register Dialog Box
    /// </summary>
    public class ExportSubmittalRegisterViewModel : DialogViewModelBase
    {
        #region Private Members

        private string winTitle;
        /// <summary>
        /// Export backend. CreateFile gives it every option through its ParameterInfo call before
        /// any of its Create methods run.
        /// </summary>
        private IExportSubmitalRegisterRepository exportRepository;
        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private RelayCommand showHelpCommand;
        private RelayCommand okButtonCommand;
        private RelayCommand windowLoaded;
        private RelayCommand folderPathDblClkCommand;
        private RelayCommand destinationPathCommand;
        /// <summary>
        /// Kept from ParameterInfo and passed unchanged to the export repository in CreateFile.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        /// <summary>
        /// Project taken from the passed parameters. WinLoaded reads its Path, so ParameterInfo
        /// must run before the window-loaded command.
        /// </summary>
        private Project selectedProject;
        private bool createWebFileChecked;
        private bool useColorNone;
        private bool useColorChecked;
        private bool useColor;
        private bool isDoNotColorRows;
        private bool isBySectionNumber;
        private bool isEveryNumRow;
        private bool commaDelimitedFileChecked;
        private bool spreadsheetFileChecked;
        private bool emailFileChecked;
        private bool boldLines;
        private string submittalData;
        private string folderPath;
        private int rowNumber;
        /// <summary>
        /// Answer to the overwrite question. CheckFileExistence writes it and CreateFile reads it
        /// right after; Cancel means no file is produced.
        /// </summary>
        private MessageBoxResult overwrite;
        private bool specifyFileName;
        private bool emailVisibility;
        /// <summary>
        /// Set once the user picks a different folder; it only changes the wording of the success
        /// message.
        /// </summary>
        private bool folderChanged;
        /// <summary>
        /// Loaded in ParameterInfo. SetDialogOptions and the ConfirmFileOps check in CreateFile
        /// both read it, so both need ParameterInfo to have run.
        /// </summary>
        private ApplicationSettings appSettings;
        /// <summary>
        /// Holds the string "Visible" or "Hidden" as set in WinLoaded, alongside the bool
        /// EmailVisibility driven by the same test.
        /// </summary>
        private string emailGroupBoxVisibility;
        /// <summary>
        /// Only used as the owner of the email warning box in CreateFile.
        /// </summary>
        private MainWindowViewModel parent;

        #endregion               
        #region Calls

        /// <summary>
        /// default constructor
        /// </summary>
        public ExportSubmittalRegisterViewModel()
            : this(new ExportSubmitalRegisterRepository(),
                   new HelpRepository(),
                   ServiceLocator.Resolve<IDialogService>())
        { }

        /// <summary>
        /// Initializes a new instance of Export Submital Register
        /// </summary>
        /// <param name="exportRepository">mock repository</param>
        /// <param name="helpRepository">mock repository</param>
        /// <param name="dialogService">mock dialog</param>
        public ExportSubmittalRegisterViewModel(IExportSubmitalRegisterRepository exportRepository,
                                                IHelpRepository helpRepository,
                                                IDialogService dialogService)
        {
            // Stores the injected services; the parameterless constructor passes concrete
            // repositories and the dialog service resolved from the service locator.
            this.exportRepository = exportRepository;
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            // Hands ValidateData to the base class delegate, so any caller of EvaluateInputData
            // runs the same checks and error box as the OK button.
            EvaluateInputData = ValidateData;
        }
                
        #endregion
        #region Props

        /// <summary>
        /// Gets or sets winTitle
        /// </summary>
        public string WinTitle
        {
            get { return winTitle; }
            set
            {
                // Setters in this class return early on an equal value, so a change notification
                // fires only on a real change.
                if (winTitle == value)
                {
                    return;
                }

                winTitle = value;
                OnPropertyChanged(() => WinTitle);
            }
        }
        
        /// <summary>
        /// Gets or sets ParentWindow MainWindow
        /// </summary>
        public MainWindowViewModel Parent
        {
            // The getter is private, so outside code can only assign the main window view model;
            // the setter raises no notification.
            private get
            {
                return parent;
            }

            set
            {
                if (parent == value)
                {
                    return;
                }

                parent = value;
            }
        }
        
        /// <summary>
        /// Gets or sets create web file checked
        /// </summary>
        public bool CreateWebFileChecked
        {
            get { return createWebFileChecked; }
            set
            {
                if (createWebFileChecked == value)
                {
                    return;
                }

                createWebFileChecked = value;
                OnPropertyChanged(() => CreateWebFileChecked);
                // Both derived selection properties depend on this flag, so the view is told to
                // read them again.
                this.NotifyPropertyChanged(() => IsWebOrCVSSelected);
                this.NotifyPropertyChanged(() => IsWebOrExcelSelected);
            }
        }

        /// <summary>
        /// Gets or sets create spreadsheet file checked
        /// </summary>
        public bool CreateSpreadsheetFileChecked
        {
            get { return spreadsheetFileChecked; }
            set
            {
                if (spreadsheetFileChecked == value)
                {
                    return;
                }

                spreadsheetFileChecked = value;
                OnPropertyChanged(() => CreateSpreadsheetFileChecked);
                // The spreadsheet flag feeds both derived properties, the same as the web flag.
                this.NotifyPropertyChanged(() => IsWebOrCVSSelected);
                this.NotifyPropertyChanged(() => IsWebOrExcelSelected);
            }
        }
               
        /// <summary>
        /// Gets or sets use color None
        /// </summary>
        public bool UseColorNone
        {
            get { return useColorNone; }
            set
            {
                if (useColorNone == value)
                {
                    return;
                }

                // Choosing "no color" clears UseColorChecked. Clearing this flag does not set
                // UseColorChecked back.
                if (value)
                {
                    UseColorChecked = false;
                }

                useColorNone = value;
                OnPropertyChanged(() => UseColorNone);
            }
        }

        /// <summary>
        /// Gets or sets use color checked
        /// </summary>
        public bool UseColorChecked
        {
            get { return useColorChecked; }
            set
            {
                if (useColorChecked == value)
                {
                    return;
                }

                // This is the flag that CreateFile and SaveSettings use for coloring.
                // UseColorNone, UseColor, IsBySectionNumber and IsEveryNumRow only push it on or
                // off.
                useColorChecked = value;
                OnPropertyChanged(() => UseColorChecked);
            }
        }

        /// <summary>
        /// Gets or sets use color 
        /// </summary>
        public bool UseColor
        {
            get { return useColor; }
            set
            {
                if (useColor == value)
                {
                    return;
                }

                // Turning UseColor on forces UseColorChecked on; turning it off leaves
                // UseColorChecked unchanged.
                if (value)
                {
                    UseColorChecked = true;
                }

                useColor = value;
                OnPropertyChanged(() => UseColor);
            }
        }

        /// <summary>
        /// Gets or sets comma delimited file checked
        /// </summary>
        public bool CommaDelimitedFileChecked
        {
            get { return commaDelimitedFileChecked; }
            set
            {
                if (commaDelimitedFileChecked == value)
                {
                    return;
                }

                commaDelimitedFileChecked = value;
                OnPropertyChanged(() => CommaDelimitedFileChecked);
                // Only IsWebOrCVSSelected depends on the comma-delimited flag, so
                // IsWebOrExcelSelected is not notified again.
                this.NotifyPropertyChanged(() => IsWebOrCVSSelected);
            }
        }

        /// <summary>
        /// Gets or sets row number
        /// </summary>
        public int RowNumber
        {
            get { return rowNumber; }
            set
            {
                if (rowNumber == value)
                {
                    return;
                }

                // The equality check runs before clamping. With a stored 1, setting 0 or -3 passes
                // the guard, stores Math.Max(1, value) = 1 again and still raises a notification.
                rowNumber = Math.Max(1, value);
                OnPropertyChanged(() => RowNumber);
            }
        }

        /// <summary>
        /// get
        /// </summary>
        public bool IsWebOrCVSSelected
        {
            // True when any of the three output types is chosen. It is read-only and refreshed by
            // the output checkbox setters.
            get { return CreateWebFileChecked || CommaDelimitedFileChecked || CreateSpreadsheetFileChecked; }
        }

        /// <summary>
        /// get
        /// </summary>
        public bool IsWebOrExcelSelected
        {
            // True only for the web or spreadsheet outputs, not for the comma-delimited one.
            get { return CreateWebFileChecked || CreateSpreadsheetFileChecked; }
        }

        /// <summary>
        /// get or set
        /// </summary>
        public bool SpecifyFileName
        {
            get { return specifyFileName; }
            set
            {
                if (specifyFileName == value)
                {
                    return;
                }

                // OKButtonClick clears this and sets it again only when validation fails, so bound
                // views see a change on every failed attempt.
                specifyFileName = value;
                OnPropertyChanged(() => SpecifyFileName);
            }
        }
        /// <summary>
        /// get or sets
        /// </summary>
        public bool EmailVisibility
        {
            get { return emailVisibility; }
            set
            {
                if (emailVisibility == value)
                {
                    return;
                }
                // WinLoaded sets this from whether the reported email type is "MAPI".
                emailVisibility = value;
                this.NotifyPropertyChanged(() => EmailVisibility);
            }
        }

        /// <summary>
        /// get or sets
        /// </summary>
        public bool EmailFileChecked
        {
            get { return emailFileChecked; }
            set
            {
                if (emailFileChecked == value)
                {
                    return;
                }

                emailFileChecked = value;
                OnPropertyChanged(() => EmailFileChecked);
            }
        }
        /// <summary>
        /// get or set
        /// </summary>
        public bool IsDoNotColorRows
        {
            get { return isDoNotColorRows; }
            set
            {
                if (isDoNotColorRows == value)
                {
                    return;
                }
                // CreateFile assigns the use-color flag to this property just before passing both
                // to the export repository.
                isDoNotColorRows = value;
                OnPropertyChanged(() => IsDoNotColorRows);
            }
        }

        /// <summary>
        /// get or set
        /// </summary>
        public bool IsBySectionNumber
        {
            get { return isBySectionNumber; }
            set {
                if (isBySectionNumber == value)
                {
                    return;
                }

                // Selecting section-based coloring also turns UseColorChecked on; unselecting it
                // does not turn it off.
                if (value)
                {
                    UseColorChecked = true;
                }

                isBySectionNumber = value;
                OnPropertyChanged(() => IsBySectionNumber);
            }
        }

        /// <summary>
        /// get or set
        /// </summary>
        public bool IsEveryNumRow
        {
            get { return isEveryNumRow; }
            set {
                if (isEveryNumRow == value)
                {
                    return;
                }

                if (value)
                {
                    // This has the same link as IsBySectionNumber: choosing alternate-row coloring
                    // forces UseColorChecked on.
                    UseColorChecked = true;
                }

                isEveryNumRow = value;
                OnPropertyChanged(() => IsEveryNumRow);
            }
        }

        /// <summary>
        /// get or set
        /// </summary>
        public bool BoldLines
        {
            get { return boldLines; }
            set
            {
                if (boldLines == value)
                {
                    return;
                }

                boldLines = value;
                OnPropertyChanged(() => BoldLines);
            }
        }

        /// <summary>
        /// Gets or sets the name of the output file without extension
        /// </summary>
        public string SubmittalData
        {
            get { return submittalData; }
            set
            {
                if (submittalData == value)
                {
                    return;
                }

                // Base name for all three outputs; for example, "UFGS4288" gives UFGS4288.txt,
                // UFGS4288.htm and UFGS4288.xlsx in FolderPath.
                submittalData = value;
                OnPropertyChanged(() => SubmittalData);
            }
        }

        /// <summary>
        /// Gets or sets the exported files folder path
        /// </summary>
        public string FolderPath
        {
            get { return folderPath; }
            set
            {
                if (folderPath == value)
                {
                    return;
                }

                // Kept ending in a backslash by WinLoaded and DestinationPathSelect, because
                // CreateFile and CheckFileExistence build file paths by plain concatenation with
                // the file name.
                folderPath = value;
                OnPropertyChanged(() => FolderPath);
            }
        }

        /// <summary>
        /// Gets or sets the email groupbox visibility value
        /// </summary>
        public string EmailGroupBoxVisibility
        {
            get
            {
                return emailGroupBoxVisibility;
            }

            set
            {
                if (emailGroupBoxVisibility == value)
                {
                    return;
                }

                emailGroupBoxVisibility = value;
                OnPropertyChanged(() => EmailGroupBoxVisibility);
            }
        }
        #endregion
        #region Commands

        /// <summary>
        /// Gets Show help command
        /// </summary>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Each command is created on first read and then reused from its field.
                return showHelpCommand ??
                    (showHelpCommand = new RelayCommand(() =>
                    {
                        ShowHelp();
                    }));
            }
        }

        /// <summary>
        /// Gets OK Command
        /// </summary>
        public RelayCommand OKButtonCommand
        {
            get
            {
                return okButtonCommand ??
                    (okButtonCommand = new RelayCommand(() =>
                    {
                        OKButtonClick();
                    }));
            }
        }

        /// <summary>
        /// Gets Window Loaded
        /// </summary>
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

        /// <summary>
        /// Gets Folder Path double click command
        /// </summary>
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

        /// <summary>
        /// Gets Destination Path Command
        /// </summary>
        public RelayCommand DestinationPathCommand
        {
            get
            {
                return destinationPathCommand ??
                    (destinationPathCommand = new RelayCommand(() =>
                    {
                        DestinationPathSelect();
                    }));
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Parameter Information
        /// </summary>
        /// <param name="p">parameters being passed in</param>
        public void ParameterInfo(WindowParameterPasser p)
        {
            // Must be called before the window-loaded command, because it stores the project and
            // settings that WinLoaded and SetDialogOptions read.
            parentWindowInfo = p;
            selectedProject = p.SelectedProject;
            // The title joins the project's ProjectTypeWSpace and Name with no separator added
            // here.
            WinTitle = "Export Submital Register for " + selectedProject.ProjectTypeWSpace + selectedProject.Name;
            ApplicationSettingRepository repo = new ApplicationSettingRepository();
            // Settings are read once here; later saves in SaveSettings do not refresh this copy.
            appSettings = repo.GetAll();
            // RowNumber starts at 1, so the alternate-row count is valid even before saved
            // settings are applied.
            RowNumber = 1;
        }

        /// <summary>
        /// Show Help
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                // Opens the fixed topic from GetHelpId with this dialog's window handle as owner.
                // Any exception is shown in an error box instead of leaving the command.
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), GetHelpId());
            }
            catch (Exception e)
            {
                dialogService.ShowMessageBox(
                    this,
                    e.Message,
                    "Error Showing Help",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Folder Path Select - initially set to proper path
        /// </summary>
        public void DestinationPathSelect()
        {
            // The user must confirm leaving the default exports folder; answering No ends here
            // without opening the folder browser.
            if (ChangeFolderWarning() == MessageBoxResult.No)
            {
                return;
            }

            try
            {
                SIExtendWrapper siExtendWrapper = new SIExtendWrapper();
                // Browsing starts at the current FolderPath. An empty result or the same path
                // leaves the folder and folderChanged as they are.
                string folder = siExtendWrapper.BrowseForFolder(FolderPath, false, false);
                if (!string.IsNullOrEmpty(folder) && FolderPath != folder)
                {
                    // The added backslash keeps FolderPath usable for the concatenated file paths.
                    FolderPath = folder + "\\";
                    folderChanged = true;
                }
            }
            catch (Exception e)
            {
                // A failure while browsing is shown in an error box and leaves the folder
                // unchanged.
                dialogService.ShowMessageBox(this, e.Message, "Error Selecting Folder", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        /// <summary>
        /// Help Id
        /// </summary>
        /// <returns></returns>
        private ContextHelpID GetHelpId()
        {
            // Always the ExportTailoring help topic.
            return ContextHelpID.ExportTailoring;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// OK Button Click
        /// </summary>
        private void OKButtonClick()
        {
            // Cleared first, so setting it again on failure raises a change.
            SpecifyFileName = false;
            List<Msg> listMsgs = new List<Msg>();         
            // The file name setting is stored before validation, so it is saved even when the name
            // is then rejected.
            FileNameChanged();

            // ValidateData shows its own error box. On success, CreateFile may still stop at the
            // overwrite question.
            if (ValidateData(out listMsgs))
            {
                bool filesCreated = CreateFile();
                // Options are saved whether or not files were created, but the dialog closes only
                // when CreateFile reports success.
                SaveSettings();
                if (filesCreated)
                {
                    OnRequestClose(true);
                }
            }
            else
            {
                SpecifyFileName = true;
            }
        }

        /// <summary>
        /// Validate Data
        /// </summary>
        /// <param name="listMsgs">Messages</param>
        /// <returns>true if the data is valid</returns>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            listMsgs = new List<Msg>();
            string fileNameError = string.Empty;
            // An empty result from CheckFileName means the name passed.
            fileNameError = CheckFileName(SubmittalData);
            if (!string.IsNullOrEmpty(fileNameError))
            {
                listMsgs.Add(new Msg(fileNameError, MsgCategory.Error));
            }

            // Guards the alternate-row count; RowNumber's setter normally keeps it at 1 or more.
            if (IsEveryNumRow && RowNumber < 1)
            {
                listMsgs.Add(new Msg("SpecsIntact cannot alternate color every 0 rows.  Please specify a positive number of rows.", MsgCategory.Error));
            }

            string message = string.Empty;

            // Joins the messages with a newline after each one; two errors "A" and "B" give
            // "A\nB\n".
            foreach (Msg msg in listMsgs)
            {
                message += msg.Message;
                if (message.Length > 0)
                {
                    message += "\n";
                }
            }

            if (!string.IsNullOrEmpty(message))
            {
                dialogService.ShowMessageBox(this, message, "Export Tailoring Options", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The data is valid only when no message was collected.
            return listMsgs.Count <= 0;
        }
        
        /// <summary>
        /// Window Loaded
        /// </summary>
        private void WinLoaded()
        {
            // The default output folder is the Exports subfolder of the project path, and a
            // trailing backslash is added for concatenation.
            FolderPath = Path.Combine(selectedProject.Path, "Exports");
            FolderPath += "\\";
            // Called on the path string before any export writes into that folder.
            FolderPath.CreateDirectory();
            // Color and row defaults are set first; SetDialogOptions below then replaces them from
            // saved settings.
            UseColorNone = true;
            RowNumber = 1;
            var xmlRepo = new ApplicationSettingRepository();
            var fileName = xmlRepo.GetSingleSetting("Output File Name Without Extension").ToString();
            // Falls back to "UFGS4288" when no file name has been saved yet.
            SubmittalData = string.IsNullOrEmpty(fileName) ? "UFGS4288" : fileName;
            // Email is offered only when the reported email type is "MAPI"; the same test drives
            // the string visibility below.
            if (Email.GetEmailType() == "MAPI")
            {
                EmailVisibility = true;
            }
            else
            {
                EmailVisibility = false;
            }

            // Reads appSettings, which ParameterInfo must already have loaded.
            SetDialogOptions();
            if (Email.GetEmailType() == "MAPI")
            {
                EmailGroupBoxVisibility = "Visible";
            }
            else
            {
                EmailGroupBoxVisibility = "Hidden";
            } 
        }

        /// <summary>
        /// Double Click on Folder Path
        /// </summary>
        private void OpenFolderPath()
        {
            // Hands the folder path to the operating system shell to open.
            System.Diagnostics.Process.Start(FolderPath);
        }

        /// <summary>
        /// Returns a string with any file name errors
        /// </summary>
        /// <param name="testName">file name</param>
        /// <returns>error message</returns> 
        private string CheckFileName(string testName)
        {
            string fileMessage = string.Empty;
            string invalidChars = string.Empty;
            // Empty names and names with a dot after the first character get the no-extension
            // message; for example, "report.txt" is rejected here.
            if (string.IsNullOrEmpty(testName) || testName.IndexOf('.') > 0)
            {
                fileMessage = "You must enter a File Name with no extension.";
                return fileMessage;
            }

            char[] invalidFileChars = Path.GetInvalidFileNameChars();

            // The check inside the loop returns as soon as one invalid character is found, so the
            // message names only that character; "a?b" gives the invalid-characters line followed
            // by "?".
            foreach (char c in invalidFileChars)
            {
                if (testName.IndexOf(c) >= 0)
                {
                    fileMessage = "There are invalid characters in your file name.\n";
                    invalidChars = string.IsNullOrEmpty(invalidChars) ? c.ToString() : invalidChars + ", " + c.ToString();
                }

                if (invalidChars.Length > 0)
                {
                    fileMessage += invalidChars;
                    return fileMessage;
                }
            }

            // Empty when the name passed every check.
            return fileMessage;
        }

        /// <summary>
        /// Creates the Exported Files
        /// </summary>
        /// <returns>indicates if the files were created</returns>
        private bool CreateFile()
        {
            bool filesCreated = true;
            IsDoNotColorRows = useColorChecked;
            string msg = string.Empty;
            string caption = "SpecsIntact";
            MessageBoxButton msgButtons = MessageBoxButton.OKCancel;
            MessageBoxImage msgIcon = MessageBoxImage.Question;
            // Sets the busy state before the export work starts.
            UIHelper.SetBusyState();
            // All options go to the repository before any Create call, because the Create methods
            // take no arguments.
            exportRepository.ParameterInfo(
                parentWindowInfo,
                CommaDelimitedFileChecked,
                FolderPath,
                SubmittalData,
                UseColorChecked,
                IsDoNotColorRows,
                IsBySectionNumber,
                IsEveryNumRow,
                rowNumber,
                BoldLines,
                selectedProject);

            bool csvReady = false;
            bool whtmlReady = false;
            bool excelReady = false;
            // May ask the overwrite question and delete existing outputs. Its outcome is left in
            // the overwrite field.
            CheckFileExistence();
            if (overwrite != MessageBoxResult.Cancel)
            {
                // Collects only the files actually produced; these are the ones emailed later.
                List<string> files = new List<string>();
                if (CommaDelimitedFileChecked)
                {
                    try
                    {
                        csvReady = exportRepository.CreateCSVFile();
                        if (csvReady)
                        {
                            files.Add(SubmittalData + ".txt");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rewrites system messages that start with "The process"; for example,
                        // "The process cannot access the file..." becomes "SpecsIntact cannot
                        // access the file...". A failure here stops the export and returns false,
                        // so the dialog stays open.
                        msg = ex.Message.Replace("The process", "SpecsIntact");
                        msgButtons = MessageBoxButton.OK;
                        msgIcon = MessageBoxImage.Error;
                        MsgBox(msg, caption, msgButtons, msgIcon);
                        return false;
                    }
                }

                if (CreateWebFileChecked)
                {
                    try
                    {
                        whtmlReady = exportRepository.CreateWebFile();
                        if (whtmlReady)
                        {
                            files.Add(SubmittalData + ".htm");
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = ex.Message.Replace("The process", "SpecsIntact");
                        msgButtons = MessageBoxButton.OK;
                        msgIcon = MessageBoxImage.Error;
                        MsgBox(msg, caption, msgButtons, msgIcon);
                        return false;
                    }
                }

                if (CreateSpreadsheetFileChecked)
                {
                    try
                    {
                        // The spreadsheet is built from the CSV, so it needs the .txt in the
                        // output folder even when no comma-delimited file was requested.
                        string tempPath = folderPath + SubmittalData + ".txt";
                        // If the CSV was not made above, any leftover .txt of that name is made
                        // writable and deleted before a fresh one is created.
                        if (!csvReady)
                        {
                            if (File.Exists(tempPath))
                            {
                                File.SetAttributes(tempPath, FileAttributes.Normal);
                                File.Delete(tempPath);
                            }
                            
                            csvReady = exportRepository.CreateCSVFile();
                        }
                        
                        if (csvReady)
                        {
                            excelReady = exportRepository.CreateExcelFromCSV();
                            if (excelReady)
                            {
                                files.Add(SubmittalData + ".xlsx");
                            }
                        }

                        // The intermediate .txt is removed again when the user did not ask for the
                        // comma-delimited file.
                        if (csvReady && (!CommaDelimitedFileChecked) && File.Exists(tempPath))
                        {
                            File.SetAttributes(tempPath, FileAttributes.Normal);
                            File.Delete(tempPath);
                        }
                    }
                    catch (Exception ex)
                    {
                        msg = ex.Message.Replace("The process", "SpecsIntact");
                        msgButtons = MessageBoxButton.OK;
                        msgIcon = MessageBoxImage.Error;
                        MsgBox(msg, caption, msgButtons, msgIcon);
                        return false;
                    }
                }

                // The summary box appears only when the ConfirmFileOps setting is on.
                if (appSettings.ConfirmFileOps)
                {
                    FilesCreatedmsg(csvReady, whtmlReady, excelReady);
                }

                // The count returned by MAPImail is compared with the list length. A smaller count
                // means some files were not sent, which is reported in a warning owned by Parent.
                if (EmailFileChecked && Email.MAPImail(FolderPath, files) < files.Count)
                {
                    dialogService.ShowMessageBox(Parent, "SpecsIntact was unable to send all files.  One or more files may be missing.", "Some Files Not Sent", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            else
            {
                // Reached when the user cancelled the overwrite question or deleting an old file
                // failed.
                filesCreated = false;
            }

            return filesCreated;
        }

        /// <summary>
        /// Message box to check if file being written over 
        /// </summary>
        private void CheckFileExistence()
        {
            string existingFilesMessage = string.Empty;
            // Reset to OK on each call, so an earlier Cancel does not carry over.
            overwrite = MessageBoxResult.OK;
            int existingFileCount = 0;
            string txtFile = FolderPath + SubmittalData + ".txt";
            string htmlFile = FolderPath + SubmittalData + ".htm";
            string excelFile = FolderPath + SubmittalData + ".xlsx";
            // Only the requested output types are checked. Each existing file adds a line and
            // raises the count by one.
            if (CommaDelimitedFileChecked)
            {
                if (File.Exists(txtFile))
                {
                    existingFilesMessage = existingFilesMessage + SubmittalData + ".txt already exists.\n";
                    existingFileCount++;
                }
            }

            if (CreateWebFileChecked)
            {
                if (File.Exists(htmlFile))
                {
                    existingFilesMessage = existingFilesMessage + SubmittalData + ".htm already exists.\n";
                    existingFileCount++;
                }
            }

            if (CreateSpreadsheetFileChecked)
            {
                if (File.Exists(excelFile))
                {
                    existingFilesMessage = existingFilesMessage + SubmittalData + ".xlsx already exists.\n";
                    existingFileCount++;
                }
            }

            if (!string.IsNullOrEmpty(existingFilesMessage))
            {
                // The count picks the wording: one existing file says "this file", while two or
                // three say "these files".
                existingFilesMessage += string.Format("\nPress OK to continue and overwrite {0} or Cancel to change the file name.", existingFileCount == 1 ? "this file" : "these files");
                string msg = existingFilesMessage;
                string caption = "SpecsIntact";
                MessageBoxButton msgButtons = MessageBoxButton.OKCancel;
                MessageBoxImage msgIcon = MessageBoxImage.Question;
                overwrite = MsgBox(msg, caption, msgButtons, msgIcon);
                if (overwrite == MessageBoxResult.Cancel)
                {
                    return;
                }

                try
                {
                    // After OK, the existing outputs are deleted up front so the repository writes
                    // fresh files.
                    if (CommaDelimitedFileChecked)
                    {
                        File.Delete(txtFile);
                    }

                    if (CreateWebFileChecked)
                    {
                        File.Delete(htmlFile);
                    }

                    if (CreateSpreadsheetFileChecked)
                    {
                        File.Delete(excelFile);
                    }
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and turns the answer into Cancel, so CreateFile
                    // produces nothing. It is reported with the same "The process" rewording.
                    ErrorLog.LogException(ex.Message);
                    overwrite = MessageBoxResult.Cancel;
                    msg = ex.Message.Replace("The process", "SpecsIntact");
                    caption = "SpecsIntact";
                    msgButtons = MessageBoxButton.OK;
                    msgIcon = MessageBoxImage.Error;
                    MsgBox(msg, caption, msgButtons, msgIcon);
                }
            }
        }

        /// <summary>
        /// Message whether or not its successful
        /// </summary>
        private void FilesCreatedmsg(bool csvCreated, bool htmlCreated, bool xlsCreated)
        {
            string fileMessage = string.Empty;
            // Adds a part for each requested output type, reporting success with the folder or a
            // NOT CREATED notice. folderChanged picks "the folder" over "the exported files
            // folder".
            if (CommaDelimitedFileChecked)
            {
                // The comma-delimited part ends with a space before its status, while the web and
                // spreadsheet parts put the status on a new line.
                fileMessage = fileMessage + "Comma Delimited file " + SubmittalData + ".txt ";
                if (csvCreated)
                {
                    fileMessage += string.Format("successfully created in {0} {1}.\n\n", folderChanged ? "the folder" : "the exported files folder", FolderPath);
                }
                else
                {
                    fileMessage += "NOT CREATED!  Please try again, and if this condition persists, please contact SpecsIntact Technical Support.\n\n";
                }
            }

            if (CreateWebFileChecked)
            {
                fileMessage = fileMessage + "Web file " + SubmittalData + ".htm\n";
                if (htmlCreated)
                {
                    fileMessage += string.Format("successfully created in {0} {1}.\n\n", folderChanged ? "the folder" : "the exported files folder", FolderPath);
                }
                else
                {
                    fileMessage += "NOT CREATED!  Please try again, and if this condition persists, please contact SpecsIntact Technical Support.\n\n";
                }
            }

            if (CreateSpreadsheetFileChecked)
            {
                fileMessage = fileMessage + "Spreadsheet file " + SubmittalData + ".xlsx\n";
                if (xlsCreated)
                {
                    fileMessage += string.Format("successfully created in {0} {1}.\n\n", folderChanged ? "the folder" : "the exported files folder", FolderPath);
                }
                else
                {
                    fileMessage += "NOT CREATED!  Please try again, and if this condition persists, please contact SpecsIntact Technical Support.\n\n";
                }
            }

            string caption = "SpecsIntact";
            MessageBoxButton msgButtons = MessageBoxButton.OK;
            MessageBoxImage msgIcon = MessageBoxImage.Asterisk;
            MsgBox(fileMessage, caption, msgButtons, msgIcon);
        }

        /// <summary>
        /// Message Box function
        /// </summary>
        /// <param name="msg">message to display</param>
        /// <param name="caption">title</param>
        /// <param name="buttons">how many buttons</param>
        /// <param name="icon">icons to display</param>
        /// <returns>messageboxresult</returns>
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            // Shows the box through the dialog service with this view model as owner and returns
            // the button the user chose.
            return dialogService.ShowMessageBox(
                this,
                msg,
                caption,
                buttons,
                icon);
        }

        /// <summary>
        /// Output file saved as xml - looked at in order to fill text box when window opened
        /// </summary>
        private void FileNameChanged()
        {
            var xmlRepo = new ApplicationSettingRepository();
            // Stores the current name under the same key that WinLoaded reads, so the next opening
            // of the dialog shows it.
            xmlRepo.SaveSingleSetting("Output File Name Without Extension", SubmittalData);
        }

        /// <summary>
        /// Save any changes to settings
        /// </summary>
        private void SaveSettings()
        {
            var xmlRepo = new ApplicationSettingRepository();
            ExportTailorSubmittalSettings exportSettings = new ExportTailorSubmittalSettings();
           
            // The dialog has one control per option, so each value is written to both its Excel
            // and its Web field.
            exportSettings.ColorEveryOtherRowForExcel = IsEveryNumRow;
            exportSettings.ColorEveryOtherRowForWeb = IsEveryNumRow;
            exportSettings.ColorRowsbySectionNumberForExcel = IsBySectionNumber;
            exportSettings.ColorRowsbySectionNumberForWeb = IsBySectionNumber;
            // Output choices are stored as 1 or 0, which SetDialogOptions compares with 1 when
            // reading them back.
            exportSettings.CreateCommaDelimitedFile = CommaDelimitedFileChecked ? 1 : 0;
            exportSettings.CreateExcelFile = CreateSpreadsheetFileChecked ? 1 : 0;
            exportSettings.CreateWebFile = CreateWebFileChecked ? 1 : 0;
            // DoNotColor is stored as the inverse of UseColorChecked.
            exportSettings.DoNotColorRowsForExcel = !UseColorChecked;
            exportSettings.DoNotColorRowsForWeb = !UseColorChecked;
            exportSettings.InsertBoldLinesBetweenSections = BoldLines;
            exportSettings.NumberOfrowsPerColorForExcel = RowNumber;
            exportSettings.NumberOfrowsPerColorForWeb = RowNumber;
            exportSettings.OutputFileNameWithoutExtension = SubmittalData;
            exportSettings.UseColorForExcel = UseColorChecked;
            exportSettings.UseColorForWeb = UseColorChecked;
            // Written under the given settings path; the appSettings copy loaded in ParameterInfo
            // is not refreshed.
            xmlRepo.SaveExportSettings(exportSettings, "Software\\SpecsIntact\\FrontEnd\\Export Submittal Register");
        }

        /// <summary>
        /// Verifies if check boxes should be selected or not
        /// </summary>
        private void SetDialogOptions()
        {
            // Order matters here. These two setters and the later IsEveryNumRow and
            // IsBySectionNumber setters all touch UseColorChecked, and a true for either of the
            // latter turns it on even when DoNotColorRowsForWeb is set.
            UseColorNone = appSettings.ExportSubmittalSettings.DoNotColorRowsForWeb;
            UseColor = !appSettings.ExportSubmittalSettings.DoNotColorRowsForWeb;
            // The Excel and Web copies are combined with OR, so either one saved as true selects
            // the option.
            IsEveryNumRow = appSettings.ExportSubmittalSettings.ColorEveryOtherRowForExcel || appSettings.ExportSubmittalSettings.ColorEveryOtherRowForWeb;
            IsBySectionNumber = appSettings.ExportSubmittalSettings.ColorRowsbySectionNumberForExcel || appSettings.ExportSubmittalSettings.ColorRowsbySectionNumberForWeb;
            CommaDelimitedFileChecked = appSettings.ExportSubmittalSettings.CreateCommaDelimitedFile == 1;
            CreateSpreadsheetFileChecked = appSettings.ExportSubmittalSettings.CreateExcelFile == 1;
            CreateWebFileChecked = appSettings.ExportSubmittalSettings.CreateWebFile == 1;
            // The row count comes from the Excel copy only; the RowNumber setter raises a stored
            // value below 1 to 1.
            RowNumber = appSettings.ExportSubmittalSettings.NumberOfrowsPerColorForExcel;
            BoldLines = appSettings.ExportSubmittalSettings.InsertBoldLinesBetweenSections;
        }

        /// <summary>
        /// Shows a Yes/No box warning that a custom folder lies outside the default exports folder;
        /// DestinationPathSelect stops when the answer is No.
        /// </summary>
        private MessageBoxResult ChangeFolderWarning()
        {
            string caption = "Export Submital Register";
            string msg = "If you change the folder your exported files will not appear in the SI Exported Files folder.\nYou may open the folder, however, by double clicking the folder path in the Export Submital Register dialog.\n\nAre you sure you want to continue?";
            MessageBoxButton msgButtons = MessageBoxButton.YesNo;
            MessageBoxImage msgIcon = MessageBoxImage.Warning;
            return MsgBox(msg, caption, msgButtons, msgIcon);
        }

        #endregion
    }
}
