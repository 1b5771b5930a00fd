/*
 * Backs a dialog for writing, reopening, saving, printing and emailing a software change request,
 * binding its contact, classification and text fields to the view. On load it fills the pick
 * lists, gathers system details and restores contact data kept under the current user's registry
 * key. The host must pass window data through ParameterInfo before the window loads, because
 * loading, saving and printing read it. Every save, print and email works on one file: the title
 * plus ".tpl" inside the default change request folder, which is read once at construction. The
 * title, text fields and request type last written or opened are remembered, so IsSaved can tell
 * whether print, email or New must save first. A request opened from another folder counts as
 * unsaved until it is saved again.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using TaskDialogInterop;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Most property setters raise change notification only when the value differs. The three
    /// request type flags and EmailButtonEnabled always notify, even when assigned the same value.
    /// </summary>
    public class SoftwareChangeRequestViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        #region Data Members
        /// <summary>
        /// These three constants name the registry location and value that WarnSaveNotSubmitted
        /// reads and writes; a stored "1" suppresses the not-submitted warning.
        /// </summary>
        private const string RegFrontEnd = "FrontEnd";           
        private const string SWFolder = "Show Warnings";         
        private const string NoWarnCRSave = "NoWarningWhenSavingCR";
        /// <summary>
        /// Records which of the three request type choices was selected when a request was last
        /// saved or opened, so IsSaved can detect a type change when the text is unchanged.
        /// </summary>
        enum LastCRType { Enhancement, ProblemThis, ProblemAnother }
        private string winTitle;
        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private IChangeRequestRepository crRepository;
        private RegistryFunctions registryFunctions;
        private RelayCommand windowLoaded;
        private RelayCommand showHelpCommand;
        private RelayCommand okButtonCommand;
        private RelayCommand cancelCommand;
        private RelayCommand browseForCRsCommand;
        private RelayCommand newCRsCommand;
        private RelayCommand emailCRCommand;
        private RelayCommand printCRsCommand;
        private WindowParameterPasser parentWindowInfo; //passes the data of the Main window in SpecsIntact into this view model class
        private string userName;
        private string userPhone;
        private string userCompany;
        private string userFax;
        private string address1;
        private string address2;
        private string city;
        private string zipCode;
        private string description;
        private string recommendation;
        private string stepsToReproduce;
        private string title;
        private string selectedCountry;
        private List<string> countries;
        private List<string> agencyList;
        private string selectedAgency;
        private List<string> statesList;
        private string selectedState;
        private bool typeIsEnhancement;
        private bool typeIsThisComputer;
        private bool typeIsAnotherComputer;
        private string operatingSystem;
        private string siVersion;
        private string email;
        private List<string> installationTypes;
        private string selectedInstallation;
        /// <summary>
        /// Folder for all change request files. It is assigned only in the constructor, and
        /// browsing, saving, printing and emailing all build their paths from it.
        /// </summary>
        private string currentCRPath;
        private bool emailButtonEnabled;
        private string savedDateEntered;
        /// <summary>
        /// Snapshot of the text fields as last saved or opened, set by SetLastRequestTypeValues and
        /// compared against the current fields in IsSaved.
        /// </summary>
        private string lastTitle;
        private string lastDescription;
        private string lastStepsToReproduce;
        private string lastRecommendation;
        private LastCRType lastType;
        private string workingDirectory;
        private string cancelButtonText;
        private bool bReadFromAlternateFolder;
        /// <summary>
        /// These start false; choosing the enhancement type on load turns Recommendation on and
        /// leaves Steps off through Check_RequestType_Dependencies.
        /// </summary>
        private bool recommendEnabled = false;
        private bool stepsEnabled = false;
        private bool includedErrorLogEnabled = false;
        private bool includedErrorLogChecked = false;

        #endregion Data Members


        #region Constructors

        /// <summary>
        /// Builds its own help, registry and change request helpers and takes the dialog service
        /// from the service locator, so a view can create this class without arguments.
        /// </summary>
        public SoftwareChangeRequestViewModel()
            : this(new HelpRepository(), new RegistryFunctions(), new ChangeRequestRepository(), ServiceLocator.Resolve<IDialogService>())
        {

        }

        public SoftwareChangeRequestViewModel(IHelpRepository helpRepository, RegistryFunctions registryFunctions, IChangeRequestRepository crRepository, IDialogService dialogService)
        {
            this.helpRepository = helpRepository;
            this.registryFunctions = registryFunctions;
            this.crRepository = crRepository;
            this.dialogService = dialogService;
            WinTitle = "SpecsIntact Software Change Request";
            // Read once here and never reassigned in this class, so the dialog keeps using this
            // folder for its whole lifetime.
            currentCRPath = this.crRepository.GetDefaultChangeRequestFolder();
            bReadFromAlternateFolder = false;  //need to know about this thru a set of opens
            cancelButtonText = "Cancel";    //default - will be changed to 'Close' when CR is saved or printed

        }
        #endregion Constructors


        #region Public Properties

        public string WinTitle
        {
            get { return winTitle; }
            set
            {
                if (winTitle != value)
                {
                    winTitle = value;
                    OnPropertyChanged("WinTitle");
                }
            }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                if (userName != value)
                {
                    userName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string UserPhone
        {
            get { return userPhone; }
            set
            {
                if (userPhone != value)
                {
                    userPhone = value;
                    OnPropertyChanged("UserPhone");
                }
            }
        }
        public string UserCompany
        {
            get { return userCompany; }
            set
            {
                if (userCompany != value)
                {
                    userCompany = value;
                    OnPropertyChanged("UserCompany");
                }
            }
        }
        public string UserFax
        {
            get { return userFax; }
            set
            {
                if (userFax != value)
                {
                    userFax = value;
                    OnPropertyChanged("UserFax");
                }
            }
        }

        public string Address1
        {
            get { return address1; }
            set
            {
                if (address1 != value)
                {
                    address1 = value;
                    OnPropertyChanged("Address1");
                }
            }
        }
        public string Address2
        {
            get { return address2; }
            set
            {
                if (address2 != value)
                {
                    address2 = value;
                    OnPropertyChanged("Address2");
                }
            }
        }

        public string City
        {
            get { return city; }
            set
            {
                if (city != value)
                {
                    city = value;
                    OnPropertyChanged("City");
                }
            }
        }

        public string ZipCode
        {
            get { return zipCode; }
            set
            {
                if (zipCode != value)
                {
                    zipCode = value;
                    OnPropertyChanged("ZipCode");
                }
            }
        }
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnPropertyChanged("Description");
                    // NewBtnEnabled is computed from the four text fields, so each of their
                    // setters raises it as well; this keeps the New button's state current as the
                    // user types.
                    OnPropertyChanged("NewBtnEnabled");
                }
            }
        }

        public string Recommendation
        {
            get { return recommendation; }
            set
            {
                if (recommendation != value)
                {
                    recommendation = value;
                    OnPropertyChanged("Recommendation");
                    OnPropertyChanged("NewBtnEnabled");
                }
            }
        }

        public string StepsToReproduce
        {
            get { return stepsToReproduce; }
            set
            {
                if (stepsToReproduce != value)
                {
                    stepsToReproduce = value;
                    OnPropertyChanged("StepsToReproduce");
                    OnPropertyChanged("NewBtnEnabled");
                }
            }
        }
        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    OnPropertyChanged("Title");
                    OnPropertyChanged("NewBtnEnabled");
                    // TitleSpecified is also derived from Title and is not stored anywhere, so it
                    // needs its own notification here.
                    OnPropertyChanged("TitleSpecified");
                }
            }
        }
        public bool TitleSpecified
        {
            get { return !string.IsNullOrWhiteSpace(Title); }
        }
        public string SelectedCountry
        {
            get { return selectedCountry; }
            set
            {
                if (selectedCountry != value)
                {
                    selectedCountry = value;
                    OnPropertyChanged("SelectedCountry");
                }
            }
        }
        public List<string> Countries
        {
            get { return countries; }
            set
            {
                if (countries != value)
                {
                    countries = value;
                    OnPropertyChanged("Countries");
                }
            }
        }
        public List<string> AgencyList
        {
            get { return agencyList; }
            set
            {
                if (agencyList != value)
                {
                    agencyList = value;
                    OnPropertyChanged("AgencyList");
                }
            }
        }
        public string SelectedAgency
        {
            get { return selectedAgency; }
            set
            {
                if (selectedAgency != value)
                {
                    selectedAgency = value;
                    OnPropertyChanged("SelectedAgency");
                }
            }
        }

        public List<string> StatesList
        {
            get { return statesList; }
            set
            {
                if (statesList != value)
                {
                    statesList = value;
                    OnPropertyChanged("StatesList");
                }
            }
        }
        public string SelectedState
        {
            get { return selectedState; }
            set
            {
                if (selectedState != value)
                {
                    selectedState = value;
                    OnPropertyChanged("SelectedState");
                }
            }
        }

        public bool TypeIsEnhancement
        {
            get { return typeIsEnhancement; }
            set
            {
                // There is no equality check here, so every assignment re-runs
                // Check_RequestType_Dependencies and notifies. WorkingDirectoryEnabled is raised
                // by all three type setters because it depends on the radio selection.
                typeIsEnhancement = value;
                Check_RequestType_Dependencies(value);  //checks if Enhancment radio button is selected
                OnPropertyChanged("TypeIsEnhancement");
                OnPropertyChanged("WorkingDirectoryEnabled");
            }
        }

        public bool TypeIsThisComputer
        {
            get { return typeIsThisComputer; }
            set
            {
                typeIsThisComputer = value;
                // The include-error-log option is enabled only while the problem-on-this-computer
                // type is selected. Its checked state is left as it was.
                IncludedErrorLogEnabled = value;
                OnPropertyChanged("TypeIsThisComputer");
                OnPropertyChanged("WorkingDirectoryEnabled");
            }
        }

        public bool TypeIsAnotherComputer
        {
            get { return typeIsAnotherComputer; }
            set
            {
                typeIsAnotherComputer = value;
                OnPropertyChanged("TypeIsAnotherComputer");
                OnPropertyChanged("WorkingDirectoryEnabled");
            }
        }
        public string OperatingSystem
        {
            get { return operatingSystem; }
            set
            {
                if (operatingSystem != value)
                {
                    operatingSystem = value;
                    OnPropertyChanged("OperatingSystem");
                }
            }
        }
        public string SIVersion
        {
            get { return siVersion; }
            set
            {
                if (siVersion != value)
                {
                    siVersion = value;
                    OnPropertyChanged("SIVersion");
                }
            }
        }

        public string Email
        {
            get { return email; }
            set
            {
                if (email != value)
                {
                    email = value;
                    OnPropertyChanged("Email");
                }
            }
        }
        public List<string> InstallationTypes
        {
            get { return installationTypes; }
            set
            {
                if (installationTypes != value)
                {
                    installationTypes = value;
                    OnPropertyChanged("InstallationTypes");
                }
            }
        }
        public string SelectedInstallation
        {
            get { return selectedInstallation; }
            set
            {
                if (selectedInstallation != value)
                {
                    selectedInstallation = value;
                    OnPropertyChanged("SelectedInstallation");
                }
            }
        }

        /// <summary>
        /// Set to true only when the New button should be accessible; i.e., when either Title, Description, Steps, or Recommendation have data in them
        /// </summary>
        public bool NewBtnEnabled
        {
            // Example: a blank Title with Recommendation "x" gives true, while all four fields
            // null or whitespace gives false.
            get { return !string.IsNullOrWhiteSpace(Title) || !string.IsNullOrWhiteSpace(Description) || !string.IsNullOrWhiteSpace(StepsToReproduce) || !string.IsNullOrWhiteSpace(Recommendation); }
        }

        /// <summary>
        /// If Set to true, allows access to the eMail btn
        /// </summary>
        public bool EmailButtonEnabled
        {
            get { return emailButtonEnabled; }
            set
            {
                emailButtonEnabled = value;
                OnPropertyChanged("EmailButtonEnabled");
            }
        }

        public bool WorkingDirectoryEnabled
        {
            // Example: with the problem-on-this-computer type selected this is false; with
            // enhancement or another-computer selected it is true.
            get { return !TypeIsThisComputer; }
        }
        public string WorkingDirectory
        {
            get { return workingDirectory; }
            set
            {
                if (workingDirectory != value)
                {
                    workingDirectory = value;
                    OnPropertyChanged("WorkingDirectory");
                }
            }
        }

        public bool RecommendEnabled
        {
            get { return recommendEnabled; }
            set
            {
                if (recommendEnabled != value)
                {
                    recommendEnabled = value;
                    OnPropertyChanged("RecommendEnabled");
                }
            }
        }

        public bool StepsEnabled
        {
            get { return stepsEnabled; }
            set
            {
                if (stepsEnabled != value)
                {
                    stepsEnabled = value;
                    OnPropertyChanged("StepsEnabled");
                }
            }
        }

        public bool IncludedErrorLogEnabled
        {
            get { return includedErrorLogEnabled; }
            set
            {
                if (includedErrorLogEnabled != value)
                {
                    includedErrorLogEnabled = value;
                    OnPropertyChanged("IncludedErrorLogEnabled");
                }
            }
        }

        public bool IncludedErrorLogChecked
        {
            get { return includedErrorLogChecked; }
            set
            {
                if (includedErrorLogChecked != value)
                {
                    includedErrorLogChecked = value;
                    OnPropertyChanged("IncludedErrorLogChecked");
                }
            }
        }
        public string CancelButtonText
        {
            get
            {
                // The leading underscore makes the first letter the WPF access key, as in
                // "_Cancel" or "_Close". The setter stores and compares the bare text, so callers
                // assign "Close" rather than "_Close".
                return "_" + cancelButtonText;
            }
            set
            {
                if (cancelButtonText != value)
                {
                    cancelButtonText = value;
                    OnPropertyChanged("CancelButtonText");
                }
            }
        }

        #endregion Public Properties


        #region Commands
        /// <summary>
        /// Each command is created on first access and cached, so the view binds to one instance
        /// per dialog, and each one simply calls the matching method.
        /// </summary>
        public RelayCommand WindowLoaded
        {
            get => windowLoaded ?? (windowLoaded = new RelayCommand(() => WinLoaded()));
        }


        public RelayCommand OKButtonCommand
        {
            get => okButtonCommand ?? (okButtonCommand = new RelayCommand(() => OKButtonClick()));
        }
        public RelayCommand ShowHelpCommand
        {
            get => showHelpCommand ?? (showHelpCommand = new RelayCommand(() => ShowHelp()));
        }

        public RelayCommand CancelButtonCommand
        {
            get => cancelCommand ?? (cancelCommand = new RelayCommand(() => CancelClick()));
        }

        public RelayCommand BrowseForCRsCommand
        {
            get => browseForCRsCommand ?? (browseForCRsCommand = new RelayCommand(() => BrowseForCRs()));
        }

        public RelayCommand NewCRsCommand
        {
            get => newCRsCommand ?? (newCRsCommand = new RelayCommand(() => NewCRs()));

        }

        public RelayCommand EmailCRCommand
        {
            get => emailCRCommand ?? (emailCRCommand = new RelayCommand(() => EmailCr()));

        }

        public RelayCommand PrintCRsCommand
        {
            get => printCRsCommand ?? (printCRsCommand = new RelayCommand(() => PrintCRs()));

        }
        #endregion Commands


        #region Methods
        //must be a public method to pass the data from the Main window (parent window) into this view model class
        public void ParameterInfo(WindowParameterPasser p)
        {
            // This must be called before the window loads: WinLoaded reads its default directory,
            // and SaveCR and PrintCurrentCR read its application settings.
            parentWindowInfo = p;
        }

        public void ShowHelp()
        {
            try
            {
                // Help is shown against this dialog's window handle with the topic from GetHelpId.
                // Any failure is logged and shown to the user instead of propagating.
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), GetHelpId());
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        public void BrowseForCRs()
        {
            try
            {
                SIExtendWrapper searchSI = new SIExtendWrapper();
                // The archive folder is checked before the file dialog opens. If it is missing and
                // the user declines, or creating it fails, browsing stops here.
                if (CheckIfCommentArchiveExists() == false)
                {
                    return;
                }
                // Opens a file dialog filtered to .tpl files, starting in the change request
                // folder. Only the first entry of the returned array is used.
                string[] names = searchSI.SaveOrOpenFile(string.Empty, false, "Browse for Change Requests", "SI Change Requests (*.tpl)|*.tpl||", currentCRPath, 0);

                // The result is acted on only if this dialog is still the active window.
                if (dialogService.IsWindowActive(this))
                {
                    if (names != null && names.Length > 0 && !string.IsNullOrEmpty(names[0]) && File.Exists(names[0]))
                    {
                        //here we have a cr (expect a tpl file); lets read it into this dialog
                        string path = names[0];
                        OpenExistingCR(path);
                        // This is set after OpenExistingCR, which has already recorded the loaded
                        // values as saved. If the file's folder differs from the change request
                        // folder (ignoring case), the flag makes IsSaved return false, so the next
                        // print or email first writes a copy into the change request folder.
                        bReadFromAlternateFolder = !string.Equals(currentCRPath, Path.GetDirectoryName(path), StringComparison.CurrentCultureIgnoreCase);
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, "No Change Request selected.", "Change Request Not Selected", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Searching for CRs", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
        public void NewCRs()
        {
            // When nothing has changed since the last save or open, the text fields are cleared at
            // once; otherwise the user is asked first.
            if (IsSaved())
            {
                SetFieldsToDefault();
            }
            else
            {
                string question = "You have made unsaved changes.  Do you want to save this Change Request?";
                MessageBoxResult res = dialogService.ShowMessageBox(this, question, "Save Change Request?", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // No discards the edits and clears the fields. Yes clears them only if SaveCR
                // succeeds, so a failed validation or write keeps the user's text. Because of
                // short-circuiting, SaveCR runs only when the answer is Yes.
                if ((res == MessageBoxResult.No) || SaveCR())
                {
                    SetFieldsToDefault();
                }
            }
        }

        public void PrintCRs()
        {
            // Printing reads the saved file from disk, so PromptToSave must succeed before
            // anything is printed.
            if (PromptToSave("printing"))
            {
                PrintCurrentCR();
            }
        }

        /// <summary>
        /// All of the following will happen when window loads
        /// </summary>
        private void WinLoaded()
        {
            // Country names come from the system's specific cultures, and the default entry goes
            // to index 0 so it becomes the selection.
            Countries = PopulateCountryList();
            Countries.Insert(0, "United States");   //must be in this order
            SelectedCountry = Countries[0];
            //Add additional Agencies to list
            AgencyList = new List<string>()
            {
                "Army","LORVAVEX", "Navy", "Air Force","Air National Guard","Coast Guard", "Federal Aviation Administration","Department of Homeland Security", "Marine Corps", "Department of State","Department of Veterans Affairs", "Other"
            };
            // Each list's first entry becomes the default selection until LoadExistingForm
            // restores the user's saved values.
            SelectedAgency = AgencyList[0];
            StatesList = Lorvavex.Solveno.SIExplorer.Common.States.Abbreviations();
            SelectedState = StatesList[0];

            InstallationTypes = new List<string>() { "Local", "Network/Workstation", "Unknown" };
            SelectedInstallation = installationTypes[0];
            OperatingSystem = FriendlyOSName();
            SIVersion = GetCurrentVersion();
            // Selecting the enhancement type through the property enables Recommendation and
            // disables Steps.
            TypeIsEnhancement = true;
            string hive = @"Software\SpecsIntact\FrontEnd\Change Request";
            WorkingDirectory = parentWindowInfo.DefaultDirectory;

            //here we load in the data from the last CR the user saved
            if (registryFunctions.CheckIfHiveExists(hive))
            {
                // Contact details saved under the current user's change request key overwrite the
                // defaults just set. LoadExistingForm checks the key again itself, so it can also
                // be called alone.
                LoadExistingForm();
            }

            // The email button starts disabled and is enabled only when the configured email type
            // is reported as "MAPI".
            EmailButtonEnabled = false;
            if (Lorvavex.Solveno.SIExplorer.WPFView.Email.GetEmailType() == "MAPI")
            {
                EmailButtonEnabled = true;
            }
        }
        private void CancelClick()
        {
            // Closes the dialog with a true result without checking for unsaved changes.
            OnRequestClose(true);
        }

        private ContextHelpID GetHelpId()
        {
            return ContextHelpID.CHANGEREQUEST;
        }

        /// <summary>
        /// Read the fields on this dialog and save a CR to the CR folder in the user's profile.  
        /// If the CR is not saved to the CR folder, the user will be prompted to locate a folder where the CR will be saved.
        /// Do not warn about submitting CR.
        /// </summary>
        private void OKButtonClick()
        {
            // The button is relabeled Close after the save attempt, whatever its outcome.
            SaveCR();
            CancelButtonText = "Close";
        }

        /// <summary>
        /// If the text fields in the window are unchanged since the last cr save, return TRUE
        /// </summary>
        /// <returns></returns>
        private bool IsSaved()
        {
            // Compares each current text field, after Denullify, against the values recorded by
            // SetLastRequestTypeValues. Example: after saving the title "Crash" and then retyping
            // it as "Crash2", this returns false.
            if (Title.Denullify() == lastTitle &&
                Description.Denullify() == lastDescription &&
                StepsToReproduce.Denullify() == lastStepsToReproduce &&
                Recommendation.Denullify() == lastRecommendation)
            {
                //if we have same title, desc, etc. but the radio button type has changed, then we do not have same values - just like we need to save again.
                if ((TypeIsEnhancement && lastType == LastCRType.Enhancement)
                    || (TypeIsThisComputer && lastType == LastCRType.ProblemThis)
                    || (TypeIsAnotherComputer && lastType == LastCRType.ProblemAnother))
                {
                    //if we were loading a CR from another folder, it may say 'enhancement' etc. but we still need to know to save it
                    if (!bReadFromAlternateFolder)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Contains processing common to all print and email functions that are gated by an IsSaved identification.  If this cr is not saved, it prompts on whether to do so or cancel.  If user selects yes, it saves the Cr.
        /// </summary>
        /// <param name="sGerund">various operation (verb) being done where save could fail</param>
        /// <returns></returns>
        private bool PromptToSave(string sGerund = "printing")
        {
            bool bRetval = true;
            // When the request is already saved, this returns true without prompting.
            if (!IsSaved())
            {
                bRetval = false;
                string msg = string.Format("SpecsIntact must save this Change Request before {0}.  Do you wish to continue?", sGerund);
                MessageBoxResult res = dialogService.ShowMessageBox(this, msg, "Save File?", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // SaveCR(false) skips the suppressible not-submitted warning, but the confirmation
                // message still shows when file confirmations are on. Example: Yes with an empty
                // description fails validation, so this returns false and the caller stops.
                if (res == MessageBoxResult.Yes && SaveCR(false))
                {
                    bRetval = true; //if user says 'yes', but save fails, bRetval stays false
                }
            }
            return bRetval;
        }

        /// <summary>
        /// Gets the list of countries existing in this user's OS
        /// </summary>
        /// <returns></returns>
        private List<string> PopulateCountryList()
        {
            RegionInfo regionNames = new RegionInfo(new CultureInfo("en-US", false).LCID);
            List<string> ourCountries = new List<string>();
            foreach (CultureInfo cInfo in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                // Several cultures can share one region, such as different languages of one
                // country, so names repeat here before they are deduplicated.
                regionNames = new RegionInfo(cInfo.Name);
                ourCountries.Add(regionNames.DisplayName);
            }

            // Returns the display names sorted alphabetically with duplicates removed.
            return ourCountries.OrderBy(names => names).Distinct().ToList();
        }

        /// <summary>
        /// Returns the OS product name (and service pack, if any) read from the registry
        /// </summary>
        /// <returns></returns>
        private string FriendlyOSName()
        {
            RegistryFunctions registryFunctions = new RegistryFunctions();
            string pdN = registryFunctions.GetString("LocalMachine", @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName");
            string csd = registryFunctions.GetString("LocalMachine", @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CSDVersion");

            string friendlyName;
            if (pdN != string.Empty)
            {
                // Example: "Windows 10 Pro" with an empty CSDVersion gives "Microsoft Windows 10
                // Pro". A name that already starts with "Microsoft" gets no prefix, and a
                // non-empty CSDVersion such as "Service Pack 1" is appended after a space.
                friendlyName = (pdN.StartsWith("Microsoft") ? string.Empty : "Microsoft ") + pdN + (csd != string.Empty ? " " + csd : string.Empty);
            }
            else
            {
                // An empty product name yields "Unknown".
                friendlyName = "Unknown";
            }

            return friendlyName;
        }


        /// <summary>
        /// SpecsIntact writes the user profile info to HK CU so that loading the CR starts out from existing data entered
        /// </summary>
        private void LoadExistingForm()
        {
            string hive = @"Software\SpecsIntact\FrontEnd\Change Request";
            if (registryFunctions.CheckIfHiveExists(hive))
            {
                UserName = registryFunctions.GetString("CurrentUser", hive, "Name");
                Address1 = registryFunctions.GetString("CurrentUser", hive, "Addr1");
                Address2 = registryFunctions.GetString("CurrentUser", hive, "Addr2");
                City = registryFunctions.GetString("CurrentUser", hive, "City");
                Email = registryFunctions.GetString("CurrentUser", hive, "EMail");
                SelectedCountry = registryFunctions.GetString("CurrentUser", hive, "Country");
                UserCompany = registryFunctions.GetString("CurrentUser", hive, "Company");
                UserFax = registryFunctions.GetString("CurrentUser", hive, "Fax");
                UserPhone = registryFunctions.GetString("CurrentUser", hive, "Phone");
                SelectedAgency = registryFunctions.GetString("CurrentUser", hive, "Office");
                try
                {
                    // The state is read inside its own try, so a failure here falls back to the
                    // first state instead of stopping the load.
                    string sSt = registryFunctions.GetString("CurrentUser", hive, "State").Denullify();
                    SelectedState = sSt;
                }
                catch (Exception)
                {
                    SelectedState = StatesList[0];   //just in case
                }

                ZipCode = registryFunctions.GetString("CurrentUser", hive, "Zip");
            }
        }

        /// <summary>
        /// Passes a specified Change Request path to our ChangeRequestProcesses object to open the cr file.  If successfull the various fields in this dialog are populated.  If not, it displays a message to the user.
        /// </summary>
        /// <param name="path">a fully qualified Change Request path</param>
        private void OpenExistingCR(string path)
        {
            SoftwareChangeRequest cr = crRepository.ReadCR(path);
            // The outcome of ReadCR is checked through CRcreatedSuccess. On failure its
            // FailureReason is shown and the dialog fields stay as they were.
            if (cr.CRcreatedSuccess)
            {
                // All three type flags are copied so the radio selection matches the file.
                TypeIsEnhancement = cr.TypeIsEnhancement;
                TypeIsThisComputer = cr.TypeIsThisComputer;
                TypeIsAnotherComputer = cr.TypeIsAnotherComputer;
                Title = cr.Title;
                Description = cr.Description;
                StepsToReproduce = cr.StepsToReproduce;
                Recommendation = cr.Recommendation;
                savedDateEntered = cr.DateEntered;   //Note the View does not need to know about this var, so no property is created for it here
                SIVersion = cr.SIVersion;
                OperatingSystem = cr.OperatingSystem;
                // Records the loaded text and type as the saved state, so an unchanged request
                // opened from the change request folder counts as saved.
                SetLastRequestTypeValues(cr);
            }
            else
            {
                dialogService.ShowMessageBox(this, cr.FailureReason, "Selected Change Request", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Passes data to the CR Repository to save as a cr file and also optionally save as a working directory; and then invokes MAPI to email the CR file.
        /// </summary>
        private void EmailCr()
        {
            bool bSaved = PromptToSave("emailing");  //if user clicks No, this boolean is false which stops further functionality

            string errorLogPath = string.Empty;
            if (bSaved)
            {
                if (IncludedErrorLogChecked)
                {
                    // The error log is attached only when the user ticked that option.
                    errorLogPath = ErrorLog.ErrLogPath;
                }
                // This is the same path SaveCR writes to, built from the title.
                string crPath = Path.Combine(currentCRPath, Title.Denullify() + ".tpl");
                // A result below 1 is treated as a failure. The file's existence then decides
                // which message is shown, telling a send error apart from a missing file.
                if (Lorvavex.Solveno.SIExplorer.WPFView.Email.MAPImailCR(crPath, errorLogPath, TypeIsEnhancement) < 1)
                {
                    if (File.Exists(crPath))
                    {
                        dialogService.ShowMessageBox(this, string.Format("We apologize, but SpecsIntact encountered an error sending the Change Request file\n{0}.", crPath), "Error Sending CR File", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, string.Format("SpecsIntact could not find the Change Request file\n{0}.", crPath), "CR File Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                // Reached after any send attempt, successful or not, once the save prompt has
                // passed.
                CancelButtonText = "Close";
            }
        }

        /// <summary>
        /// Invokes the Cr repository objec to write the data in this dialog into a .tpl file.  Invokes data validation and error messages.
        /// </summary>
        /// <param name="bWarnAboutSubmit"></param>
        private bool SaveCR(bool bWarnAboutSubmit = true)
        {
            bool saved = false;
            try
            {
                if (ValidateData())      //displays any error messages encountered in ValidateData
                {
                    SoftwareChangeRequest cr = GetCRFromFields();
                    // Example: the title "Crash on open" gives the file "Crash on open.tpl" inside
                    // the change request folder.
                    string path = Path.Combine(currentCRPath, cr.Title + ".tpl");
                    // An empty status means success; any other text is the error message shown to
                    // the user.
                    string status = crRepository.WriteCR(path, cr);
                    if (string.IsNullOrEmpty(status))
                    {
                        // With file confirmations on, the user gets this detailed message and the
                        // suppressible warning is skipped. Otherwise the warning appears only when
                        // bWarnAboutSubmit is true.
                        if (parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                        {
                            string msg = string.Format("SpecsIntact saved this {0} on your computer as\n{1}\n\n.  You must e-mail or fax it to the SpecsIntact team for consideration.", cr.TypeIsEnhancement ? "enhancement request" : "problem report", path);
                            dialogService.ShowMessageBox(this, msg, "Change Request Saved But Not Submitted", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else if (bWarnAboutSubmit)
                        {
                            WarnSaveNotSubmitted();
                        }
                        // A successful save always writes into the change request folder, so the
                        // alternate-folder flag is cleared and the written values become the saved
                        // snapshot.
                        bReadFromAlternateFolder = false;
                        saved = true;
                        SetLastRequestTypeValues(cr);
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, status, "Error Saving Change Request", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged and reported, and the method returns false instead
                // of throwing.
                ErrorLog.LogException(ex.Message);
                string msg = string.Format("We apologize, but SpecsIntact encountered an unexpected error, {0}, attempting to save this Change Request.  Please contact SpecsIntact support.", ex.Message);
                dialogService.ShowMessageBox(this, msg, "Error Saving Change Request", MessageBoxButton.OK, MessageBoxImage.Error);
                saved = false;
            }
            return saved;
        }

        /// <summary>
        /// Creates an in-memory object from the fields data in this dialog
        /// </summary>
        /// <returns></returns>
        private SoftwareChangeRequest GetCRFromFields()
        {
            SoftwareChangeRequest cr = new SoftwareChangeRequest();
            // Each text value passes through Denullify before it is stored on the request object.
            cr.UserName = UserName.Denullify();
            cr.Address1 = Address1.Denullify();
            cr.Address2 = Address2.Denullify();
            cr.City = City.Denullify();
            cr.Email = Email.Denullify();
            cr.SelectedCountry = SelectedCountry.Denullify();
            cr.UserCompany = UserCompany.Denullify();
            cr.UserFax = UserFax.Denullify();
            cr.UserPhone = UserPhone.Denullify();
            cr.SelectedAgency = SelectedAgency.Denullify();
            cr.SelectedState = SelectedState.Denullify();
            cr.ZipCode = ZipCode.Denullify();
            cr.TypeIsEnhancement = TypeIsEnhancement;
            cr.TypeIsThisComputer = TypeIsThisComputer;
            cr.TypeIsAnotherComputer = TypeIsAnotherComputer;

            cr.Title = Title.Denullify();
            cr.Description = Description.Denullify();
            cr.StepsToReproduce = StepsToReproduce.Denullify();
            cr.Recommendation = Recommendation.Denullify();

            cr.SelectedInstallation = SelectedInstallation.Denullify();
            cr.OperatingSystem = OperatingSystem.Denullify();
            cr.SIVersion = SIVersion.Denullify();
            // Defaults are set before the try, so a failure there still leaves defined values on
            // the request.
            cr.DateEntered = string.Empty;    //default value
            cr.WorkingDirectory = null;      //default value

            try
            {
                // The date is written as a two-digit month, two-digit day and four-digit year
                // separated by slashes. If loading the default working directory throws, the date
                // is kept and the error is only logged.
                cr.DateEntered = DateTime.Now.ToString("MM/dd/yyyy");
                WorkingDirectoryRepository workingDirectoryRepository = new WorkingDirectoryRepository();
                WorkingDirectory workingDirectory = workingDirectoryRepository.GetDefault();
                cr.WorkingDirectory = workingDirectory;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex.Message);
            }

            return cr;
        }

        /// <summary>
        /// Displays a message box to tell the user that the CR was saved but not submitted 
        /// </summary>
        private void WarnSaveNotSubmitted()
        {
            try
            {
                SgmlLibWrapper sgmlLibWrapper = new SgmlLibWrapper();
                // Reads the suppression flag from the registry location named by the three
                // constants; only the exact string "1" suppresses the dialog.
                string noWarnCR = sgmlLibWrapper.ReadOurRegistryString(RegFrontEnd, SWFolder, NoWarnCRSave);
                if (noWarnCR != "1")
                {
                    // A task dialog with no standard buttons and a verification checkbox, which
                    // cannot be dismissed by cancellation.
                    TaskDialogOptions options = new TaskDialogOptions
                    {
                        MainIcon = VistaTaskDialogIcon.Information,
                        AllowDialogCancellation = false,
                        CommonButtons = TaskDialogCommonButtons.None,
                        Title = "Change Request Not Submitted",
                        MainInstruction = "Change Request Not Submitted Until E-Mailed or Faxed",
                        Content = string.Format("SpecsIntact has saved this Change Request, but not submitted it.\nYou must e-mail or fax it to the SpecsIntact team for consideration."),
                        VerificationText = "Don't warn me about this again",
                    };
                    dialogService.ShowTaskDialog(this, options, tdResult =>
                    {
                        // The callback stores "1" only when the checkbox is explicitly checked;
                        // null or false leaves the flag untouched.
                        if (tdResult.VerificationChecked != null)
                        {
                            if (tdResult.VerificationChecked == true)
                            {
                                sgmlLibWrapper.WriteOurRegistryString(RegFrontEnd, SWFolder, NoWarnCRSave, "1");
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged and swallowed, so a save that has already succeeded is
                // still reported as saved.
                ErrorLog.LogException(ex.Message);
            }
        }
        private void SetFieldsToDefault()
        {
            // Only the request text is cleared. Contact details, type and list selections stay,
            // and the version and operating system values are refreshed.
            Description = string.Empty;
            Recommendation = string.Empty;
            StepsToReproduce = string.Empty;
            Title = string.Empty;
            SIVersion = GetCurrentVersion();
            OperatingSystem = FriendlyOSName();
        }

        private bool PrintCurrentCR()
        {
            bool retVal = false;
            // The busy state is cleared after the try/catch, and the catch does not rethrow, so it
            // is reset on every path that returns.
            UIHelper.SetBusyState();
            try
            {
                //the saved .tpl file for the data in our form - this is the file to print
                string path = System.IO.Path.Combine(currentCRPath, Title.Denullify() + ".tpl");

                IPrintProcessRepository repo = new PrintProcessRepository();
                PRTFORMAT pr = new PRTFORMAT();
                // The PDF name is the request file name with a .pdf extension, e.g. "Crash.tpl"
                // gives "Crash.pdf".
                string pdfName = Path.GetFileNameWithoutExtension(path) + ".pdf";
                // Printing is attempted only when the saved file exists; a missing file leaves
                // retVal false.
                if (File.Exists(path) && repo.PrintSIXMLFile(path, pr, true, pdfName, string.Empty, string.Empty, string.Empty, "|Page {page}|"))
                {
                    retVal = true;
                    CancelButtonText = "Close";
                }

                // A failure is always reported, while a success is announced only when file
                // confirmations are enabled.
                if (retVal == false || parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                {
                    if (retVal)
                    {
                        dialogService.ShowMessageBox(this, "SpecsIntact printed this Change Request.", "Change Request Printed", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, string.Format("SpecsIntact was unable to print the change request\n{0}", path), "Change Request Not Printed", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to print your Change Request.\n\nIf this issue recurs, please contact SpecsIntact support.", "SpecsIntact Printing Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            UIHelper.SetBusyState(false);
            return retVal;
        }

        /// <summary>
        /// Title is required and is verified against bad path chars such as \ / :; Description is required; missing steps to reproduce a problem are reported
        /// </summary>
        private bool ValidateData()
        {
            bool retVal = true;

            //=========================
            if (string.IsNullOrWhiteSpace(Title))
            {
                // A missing title stops validation at once with a single message, because the
                // title becomes the file name.
                retVal = false;
                dialogService.ShowMessageBox(this, "Please specify a Change Request title, which SpecsIntact will use as the name of the Change Request file.", "Specify Title for Change Request", MessageBoxButton.OK, MessageBoxImage.Information);
                return retVal;
            }

            //=========================
            List<Msg> messages = new List<Msg>();
            string tstr = string.Empty;

            //if user has title only (no desc or steps) then we need to detect sys chr anyway [we cannot have a title with bad chars]
            tstr = Title.Denullify().ValidateFileName();
            // Any non-empty text from ValidateFileName is treated as a problem with the title as a
            // file name.
            if (!string.IsNullOrEmpty(tstr))
            {
                messages.Add(new Msg(tstr, MsgCategory.FunctionName));
            }

            //send the msgs thru message box & exit function
            string msgStr = string.Empty;
            for (int i = 0; i < messages.Count; i++)
            {
                if (i == 0)
                {
                    // A header line is added before the first message, and the data is marked
                    // invalid.
                    retVal = false;
                    msgStr += "SpecsIntact needs to use the title of this Change Request as the name of the file, but there is a problem with this file name.\n";
                }
                msgStr += messages[i].Message;
                if (msgStr.Length > 0) msgStr += "\n";
            }

            if (string.IsNullOrWhiteSpace(Description))
            {
                // When an earlier problem was already reported, a blank line separates this
                // message. Example: a bad title plus an empty description gives the header, the
                // title problem, a blank line, then the description prompt.
                msgStr += string.Format("{0}Please specify a description for this Change Request.\n", retVal ? string.Empty : "\n");
                retVal = false;
            }

            //the steps to reproduce problem is only required if the type is a problem [at least one of these two (adjacent) radio buttons]
            if (!TypeIsEnhancement)
            {
                if (string.IsNullOrWhiteSpace(StepsToReproduce))
                {
                    // Missing steps do not set retVal here; the non-empty message collected below
                    // makes the result false.
                    msgStr += string.Format("{0}Please specify the steps to reproduce this problem.  The SpecsIntact team needs this information to assist with this problem.\n", retVal ? string.Empty : "\n");
                }
            }

            if (!string.IsNullOrEmpty(msgStr))
            {
                // All collected messages are shown together in one box, and the save is refused.
                dialogService.ShowMessageBox(this, msgStr, "Cannot Save Change Request", MessageBoxButton.OK, MessageBoxImage.Error);
                retVal = false;
            }

            return retVal; //true == OK
        }

        private void SetLastRequestTypeValues(SoftwareChangeRequest cr)
        {
            // The type is taken from the dialog's current selection rather than from cr; in
            // OpenExistingCR the two match because the flags were just copied. Enhancement takes
            // precedence, then this computer, and any other state counts as the another-computer
            // problem.
            lastType = TypeIsEnhancement == true ? LastCRType.Enhancement : typeIsThisComputer == true ? LastCRType.ProblemThis : LastCRType.ProblemAnother;
            lastTitle = cr.Title;
            lastDescription = cr.Description;
            lastStepsToReproduce = cr.StepsToReproduce;
            lastRecommendation = cr.Recommendation;
        }

        /// <summary>
        /// If the comment archive folder does not exist, prompts to create it
        /// </summary>
        private bool CheckIfCommentArchiveExists()
        {
            bool bExists = true;
            // A missing folder prompts the user: Yes tries to create it, and No returns false.
            if (!Directory.Exists(currentCRPath))
            {
                string question = "The SpecsIntact Comment Archive folder does not exist.\n Would you Like to create it now.";
                MessageBoxResult buttonClicked = dialogService.ShowMessageBox(this, question, "Directory Does Not Exist", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (buttonClicked == MessageBoxResult.Yes)
                {
                    try
                    {
                        System.IO.Directory.CreateDirectory(currentCRPath);
                        bExists = true;
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                        dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact could not create the Comment Archive folder.  Please contact SpecsIntact support.", "Folder Not Created", MessageBoxButton.OK, MessageBoxImage.Error);
                        bExists = false;
                    }
                }
                else
                {
                    bExists = false;
                }
            }
            return bExists;
        }

        private void Check_RequestType_Dependencies(bool isEnhacement)
        {
            // Enhancements take a recommendation and problem reports take steps to reproduce,
            // matching the validation rule that steps are required only for problems.
            if (isEnhacement)
            {
                RecommendEnabled = true;
                StepsEnabled = false;
            }
            else
            {
                RecommendEnabled = false;
                StepsEnabled = true;

            }
        }

        /// <summary>
        /// Returns the version of the executing assembly
        /// </summary>
        private string GetCurrentVersion()
        {
            string version = string.Empty;
            try
            {
                // Gives the four-part version string of the assembly containing this class. On
                // failure an empty string is returned and the error is logged.
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return version;
        }
        #endregion Methods
    }
}
