/*
 * Builds the About dialog's display values and runs the user-triggered version checks for the
 * SpecsIntact software and the UFGS Master. The constructor stores its repositories and dialog
 * service, then calls SetStartupValues. That method reads the running assembly's version, install
 * folder and install-type marker files into backing fields that the bound properties format for
 * display. Each command property lazily wraps one private action: closing the dialog, showing the
 * disclaimer, checking the SI version, or checking the UFGS status. The UFGS path runs through
 * CheckUFGSVersion, CheckForNewUFGS and WarnAndDownload, and it compares the web release with the
 * local Ufgs_Last.sib date and with runningVersion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Windows;

using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    #region AboutBoxViewModel
    /// <summary>
    /// This Class implements the AboutBox ViewModel.
    /// </summary>
    public class AboutBoxViewModel : DialogViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Command backing fields, each created on the first read of its public property and then
        /// reused, so every binding shares one instance.
        /// </summary>
        private RelayCommand okButtonCommand;
        private RelayCommand checkSIVersionCommand;
        private RelayCommand checkUFGSCommand;
        private RelayCommand showSIDisclaimerCommand;

        /// <summary>
        /// Injected dependencies; none of them is checked for null, and SetStartupValues uses none
        /// of them.
        /// </summary>
        private IDialogService dialogService;
        private IApplicationSettingRepository applicationSettingRepository;
        private IMasterRepository masterRepository;
        private IStartupRepository startupRepository;
        private IWorkingDirectoryRepository workingDirectoryRepository;
        /// <summary>
        /// Raw values behind the display properties; installMethod is written straight to the field
        /// in SetStartupValues, which skips the InstallationType notification.
        /// </summary>
        private string installLocation;
        private string installMethod;
        private string siVersion;
        /// <summary>
        /// The executing assembly's version, set once in SetStartupValues; both CheckSIVersion and
        /// CheckForNewUFGS compare against it, so it must be assigned before either command runs.
        /// </summary>
        private Version runningVersion;

        /// <summary>
        /// Set to true only after the user accepts a UFGS download in WarnAndDownload.
        /// </summary>
        private bool isDownloadingUFGS;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
		public AboutBoxViewModel() : this (
            new MasterRepository(),
            new StartupRepository(), 
            ServiceLocator.Resolve<IDialogService>(),
            new ApplicationSettingRepository(),
            new WorkingDirectoryRepository())
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AboutBoxViewModel(
            IMasterRepository masterRepository,
            IStartupRepository startupRepository, 
            IDialogService dialogService,
            IApplicationSettingRepository applicationSettingRepository,
            IWorkingDirectoryRepository workingDirectoryRepository)
        {
            // Dependencies are stored before SetStartupValues runs, so this ordering is
            // independent of that call.
            this.applicationSettingRepository = applicationSettingRepository;
            this.masterRepository = masterRepository;
            this.startupRepository = startupRepository;
            this.workingDirectoryRepository = workingDirectoryRepository;
            this.dialogService = dialogService;  
            
            // Fills the version, path and install-type values once, at construction; nothing shown
            // here refreshes them later.
            this.SetStartupValues();
        }
        #endregion Constructors

        #region Public Properties
        public string InstallLocation
        {
            get
            {
                // Adds a display prefix on read, so a set followed by a get does not return the
                // same string.
                return "Install Path: " + installLocation;
            }
            set
            {
                installLocation = value;
                OnPropertyChanged("InstallLocation");
                // Also raises InstallationType so that a view showing both values refreshes them
                // together.
                OnPropertyChanged("InstallationType");
            }
        }

        /// <summary>
        /// Returns an empty string when none of the install marker files was found.
        /// </summary>
        public string InstallationType
        {
            get
            {
                return installMethod;
            }
            set
            {
                installMethod = value;
                OnPropertyChanged("InstallationType");
            }
        }

        /// <summary>
        /// Unprefixed form of the version, read-only, with no change notification of its own;
        /// SIVersion's setter is the only thing that changes it.
        /// </summary>
        public string Version
        {
            get
            {
                return siVersion;
            }
        }

        /// <summary>
        /// Displays the same siVersion value as Version, but with a "Version: " prefix.
        /// </summary>
        public string SIVersion
        {
            get
            {
                return "Version: " + siVersion;
            }
            set
            {
                siVersion = value;
                // Notifies through the expression-based helper rather than a string name, so a
                // rename of the property keeps the notification in step.
                this.NotifyPropertyChanged(() => this.SIVersion);
            }
        }

        /// <summary>
        /// Plain property with no change notification; a bound view sees only the value it read
        /// when it bound.
        /// </summary>
        public bool IsDownloadingUFGS
        {
            get { return this.isDownloadingUFGS; }
            set { this.isDownloadingUFGS = value; }
        }

        /// <summary>
        /// Gets the copyright properties to display for the assembly.
        /// </summary>
        /// <returns>String containing the copyright attributes.</returns>
        public string CopyRight
        {
            get
            {

                // Fallback text, used only when the assembly carries no
                // AssemblyCopyrightAttribute.
                string ret = @"Property of the United States Government as represented by the Example Facilities Office." +
                    " No copyright is claimed in the United States under Title 17, U.S. Code. All other rights reserved.";
                // Inherited attributes are included; if several are found, only the first one is
                // used.
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
                if (attributes.Length > 0)
                {
                    ret = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
                }

                return ret;
            }
        }

        /// <summary>
        /// Gets the OK button command
        /// </summary>
        /// <returns>The OK button command</returns>
        public RelayCommand OKButtonCommand
        {
            get
            {
                // The lambda only forwards to the private method, so the command has no CanExecute
                // condition and is always enabled.
                return okButtonCommand ?? (okButtonCommand = new RelayCommand(() =>
                {
                    this.OKButtonClick();
                }));
            }
        }

        /// <summary>
        /// Gets the CheckUFGSVersion command.
        /// </summary>
        public RelayCommand CheckUFGSVersionCommand
        {
            get
            {
                return checkUFGSCommand ?? (checkUFGSCommand = new RelayCommand(() =>
                {
                    this.CheckUFGSVersion();
                }));
            }
        }

        /// <summary>
        /// Gets the CheckSIVersion command.
        /// </summary>
        public RelayCommand CheckSIVersionCommand
        {
            get
            {
                return checkSIVersionCommand ?? (checkSIVersionCommand = new RelayCommand(() =>
                {
                    this.CheckSIVersion();
                }));
            }
        }

        /// <summary>
        /// Gets the ShowDisclaimer command.
        /// </summary>
        public RelayCommand ShowSIDisclaimerCommand
        {
            get
            {
                return showSIDisclaimerCommand ?? (showSIDisclaimerCommand = new RelayCommand(() =>
                {
                    this.ShowDisclaimer();
                }));
            }
        }
        #endregion Public Properties

        #region Private Methods
        /// <summary>
        /// This method validates the data in the dialog.
        /// </summary>
        /// <param name="listMsgs">The list of messages for the validation - used to see if we have an error in our process</param>
        /// <returns>True if valid, otherwise false</returns>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            // The list is always empty, so this always returns true and validation never blocks
            // closing the dialog.
            listMsgs = new List<Msg>();

            return listMsgs.Count <= 0;
        }

        /// <summary>
        /// Method that occurs when OK button was clicked.
        /// </summary>
        private void OKButtonClick()
        {
            // close the parent window - causes a dialog result of true
            this.OnRequestClose(true);
        }

        /// <summary>
        /// Shows the disclaimer on request and saves the state of its "show at startup" checkbox.
        /// </summary>
        private void ShowDisclaimer()
        {
            // One custom command button at index 0 and a verification checkbox; DefaultButtonIndex
            // 0 points at that single button.
            TaskDialogInterop.TaskDialogOptions disclaimerMessageOptions = new TaskDialogInterop.TaskDialogOptions()
            {
                MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                CommandButtons = new string[] { "OK\nAgree and continue using SpecsIntact" },
                Title = "SpecsIntact Disclaimer",
                VerificationText = "Show this disclaimer when the SpecsIntact Explorer starts",
                DefaultButtonIndex = 0,
                Content = "This software is the property of the United States Government as represented by the Example Facilities Office for use in the development of standardized facility construction specifications." +
                    " This program is furnished by the Government and is accepted and used by the recipient with the express understanding that the United States Government makes no warranties, expressed or implied, concerning the accuracy, completeness, reliability, usability, or suitability for any particular purpose of the software and information and data contained in this program or furnished in connection therewith, and the United States shall be under no liability whatsoever to any person by reason of any use made thereof." +
                    " The program belongs to the Government; the program is not intended for commercial or private use." +
                    " Therefore, the recipient further agrees not to assert any proprietary rights therein or to represent this program to anyone as other than a Government program." +
                    " See the SpecsIntact User Agreement for further details.",
            };

            // The callback runs with the dialog result, and only the checkbox state is acted on;
            // which button was pressed is ignored.
            this.dialogService.ShowTaskDialog(this, disclaimerMessageOptions,
                (tdResult) =>
                {
                    // When the checkbox state is reported, it is stored as 1 (checked) or 0
                    // (unchecked) under SHOWDISCLAIMER; no value means no write.
                    if (tdResult.VerificationChecked.HasValue)
                    {
                        applicationSettingRepository.SaveSingleSetting("SHOWDISCLAIMER", tdResult.VerificationChecked.Value ? 1 : 0);
                    }
                }
            );
        }

        /// <summary>
        /// Routes the UFGS check by the repository's current download status, so a check is never
        /// started on top of a download that is already running or finished.
        /// </summary>
        private void CheckUFGSVersion()
        {
            // The status decides the branch below; only NotDownloading and NotReady lead on to a
            // web check.
            UFGSDownloadStatus downloadStatus = startupRepository.UFGSReadyToInstall(false);
            switch (downloadStatus)
            {
                // A finished download only produces a notice here; installing it is left to other
                // code.
                case UFGSDownloadStatus.Ready:
                    // Inform the user that a new UFGS is installed.
                    this.dialogService.ShowMessageBox(this,
                        "SpecsIntact has obtained a new UFGS Master, and will begin installing it shortly.",
                        "New UFGS Available Soon",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                // These two statuses fall through to the same web lookup.
                case UFGSDownloadStatus.NotDownloading:   // nothing downloaded in the past
                case UFGSDownloadStatus.NotReady:         // in process but not complete
                    this.CheckForNewUFGS();    // check for newer version
                    break;
                case UFGSDownloadStatus.Downloading:
                    // inform the user that a new UFGS is being downloaded.
                    this.dialogService.ShowMessageBox(this,
                        "SpecsIntact is currently obtaining the latest UFGS Master, and will notify you when this is complete.",
                        "UFGS Download in Progress",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
                // Any other status value returns quietly, with no dialog.
                default:
                    // break out of the method.
                    return;
            }
        }

        /// <summary>
        /// Looks up the web UFGS release, compares it with the local UFGS Master's Ufgs_Last.sib
        /// date, and shows one of several dialogs or offers a download.
        /// </summary>
        private void CheckForNewUFGS()
        {
            // Look for a new UFGS in the website.
            string defaultDownloadLocation = startupRepository.GetDefaultDownloadLocation();
            // These placeholders are overwritten at once from the tuple returned below.
            string ufgsURL = string.Empty;
            string sExpectedSize = string.Empty;

            // The tuple holds the web release date (Item1), the download URL (Item2), the expected
            // size as text (Item3) and the minimum SI version it needs (Item4).
            var ufgsVersion = startupRepository.GetUFGSVersion(Path.GetTempPath());
            DateTime ufgsDateTime = ufgsVersion.Item1; ufgsURL = ufgsVersion.Item2;
            sExpectedSize = ufgsVersion.Item3;
            Version compVersion = ufgsVersion.Item4;
            // An empty URL is treated as a failed lookup and leads to the connection-error dialog
            // at the end.
            if (!string.IsNullOrEmpty(ufgsURL))
            {
                // Look for the existing UFGS master file in the Working Directory
                Master ufgsMaster = masterRepository.GetAll().Find((y => y.Name.ToUpper() == "UFGS"));
                // The Master is matched by name "UFGS" without regard to case, because both sides
                // go through ToUpper; with no match the user is offered a first download.
                if (ufgsMaster != null)
                {
                    // Starts at MinValue; TryParse replaces it and also reports whether the date
                    // text parsed.
                    DateTime ufgsFileDateTime = DateTime.MinValue; // latest UFGS Master datetime
                    string lastUFGSFile = Path.Combine(ufgsMaster.Path, @"Ufgs_Last.sib");
                    // If the Master exists but this file is missing, has no Date element, or holds
                    // an unparseable date, the method ends without showing any dialog.
                    if (File.Exists(lastUFGSFile))
                    {
                        // Loads the .sib file and takes its Date element, whose text is the local
                        // Master's release date.
                        XElement xDate = Lorvavex.Solveno.SIExplorer.Common.Extensions.GetElement(Lorvavex.Solveno.SIExplorer.Common.Extensions.LoadSIBDocument(lastUFGSFile), "Date");
                        if (xDate != null)
                        {
                            // TryParse uses the current culture, so the stored date text must
                            // match that culture's date format.
                            if(DateTime.TryParse(xDate.Value, out ufgsFileDateTime))
                            {
                                // Compare the dates and prompt the user for the type of update they want.
                                int diffUFGSDateTime = DateTime.Compare(ufgsFileDateTime, ufgsDateTime);
                                // Zero means the dates are equal and the text says "most current";
                                // a positive value means the local copy is newer. For example,
                                // local 03/01 against web 02/01 gives a value above 0.
                                if (diffUFGSDateTime >= 0)
                                {
                                    // inform the user that they have a newest version of the UFGS.
                                    TaskDialogInterop.TaskDialogOptions similiarVersionOfUFGSOptions = new TaskDialogInterop.TaskDialogOptions()
                                    {
                                        MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                                        Title = "Current UFGS Version",
                                        CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.Close,
                                        MainInstruction = "Your version of the UFGS is " + ((diffUFGSDateTime == 0) ? "the most current available." : "newer than the current web release."),
                                        Content = ((diffUFGSDateTime == 0) ? "You have the most current version of the UFGS." : "You have a newer version of the UFGS."),
                                    };

                                    this.dialogService.ShowTaskDialog(this, similiarVersionOfUFGSOptions);
                                }
                                else
                                {
                                    int diffVersionComparison = this.runningVersion.CompareTo(compVersion);
                                    string mainInstruction = null, content = null;
                                    // A too-old SI build gets a warning naming the required
                                    // version, rather than the date comparison text.
                                    if(diffVersionComparison < 0)
                                    {
                                        mainInstruction = String.Format("A new UFGS requires SI version {0}.", compVersion);
                                        content = String.Format("A newer UFGS dated {0:MM/dd/yyyy} is available, but it requires SpecsIntact version {1} or higher.\n\nYou should NOT download it until you install newer SpecsIntact software.", ufgsDateTime, compVersion);
                                    }
                                    else
                                    {
                                        // prompt the user to download an newer version of UFGS.
                                        mainInstruction = "A newer UFGS version is available.";
                                        content = String.Format("Your UFGS dated {0:MM/dd/yyyy} is older than the current version dated {1:MM/dd/yyyy}.", ufgsFileDateTime, ufgsDateTime);
                                    }
                                    // The last argument flips the button order and meaning inside
                                    // WarnAndDownload, so Ignore becomes the first button when the
                                    // SI build is too old.
                                    this.WarnAndDownload(mainInstruction, content, ufgsURL, defaultDownloadLocation, sExpectedSize, (diffVersionComparison < 0));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // warn them that they will not have a UFGS Master connected to their project, and prompt them to download it.
                    string mainInstruction = "You don't have a UFGS Master.";
                    // The web date alone is shown, because there is no local Master to compare it
                    // with; the required SI version is not checked on this path.
                    string content = String.Format("There is a UFGS dated {0:MM/dd/yyyy} on the website.", ufgsDateTime);
                    this.WarnAndDownload(mainInstruction, content, ufgsURL, defaultDownloadLocation, sExpectedSize);
                }
            }
            else
            {
                // inform the user that something bad happened trying to determine the requested version.
                TaskDialogInterop.TaskDialogOptions errorConnectingToWebOptions = new TaskDialogInterop.TaskDialogOptions()
                {
                    MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Warning,
                    Title = "Current UFGS Version",
                    CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.Close,
                    MainInstruction = "Could not connect to SpecsIntact Website.  Please check your connection and try again.",
                    Content = "Either your internet connection is down or the SpecsIntact website is down.  Please try again later.",
                };

                // Shown only when the lookup returned an empty URL.
                this.dialogService.ShowTaskDialog(this, errorConnectingToWebOptions);
            }
        }

        /// <summary>
        /// Compares the running build with the version published on the website and offers to open
        /// the download page when they differ.
        /// </summary>
        private void CheckSIVersion()
        {
            // Stays 0 when the website version cannot be read, so a failed lookup reaches the same
            // else branch as a matching version; the null check there tells the two apart.
            int diffVersionComparison = 0;

            // Get the Default Working Directory
            WorkingDirectory defaultWorkingDirectory = this.workingDirectoryRepository.GetDefault();

            // Pull SIVersion from the web and compare to SIExplorer version
            Version websiteVersion = startupRepository.GetSoftwareVersionWebsite(Path.Combine(defaultWorkingDirectory.Path, @"Downloads"));
            // These are the base options; the branches below add buttons, text and sometimes a
            // different icon.
            TaskDialogInterop.TaskDialogOptions siVersionOptions = new TaskDialogInterop.TaskDialogOptions()
            {
                MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                Title = "Current SpecsIntact Version",
            };
            if (websiteVersion != null)
            {
                diffVersionComparison = this.runningVersion.CompareTo(websiteVersion);
            }

            // The two command buttons are the same for older and newer builds; only the default
            // button and the text change.
            if (diffVersionComparison != 0)
            {
                // change the button text to reflect the current options available
                siVersionOptions.CommandButtons = new string[]
                    {
                        "Open SpecsIntact Website\nTo download the current version.",
                        "Ignore\nWithout downloading current version.",
                    };

                // Older build: the website button (index 0) is the default.
                if (diffVersionComparison < 0)       // older version
                {
                    siVersionOptions.DefaultButtonIndex = 0;  // download is the default
                    // Send a message stating that they are out of date and should take defaults.
                    siVersionOptions.MainInstruction = "You have an older version of SpecsIntact";
                    siVersionOptions.Content = String.Format("Your SI version {0} is older than the current version {1}.", this.runningVersion, websiteVersion);
                }
                else       // newer than website
                {
                    // Newer build: Ignore (index 1) is the default, so pressing Enter does not
                    // open the site.
                    siVersionOptions.DefaultButtonIndex = 1;  // ignore is the default
                    // Send a message stating that they are running a newer version and that their version may or may not be compatible with the file as it may not have been 
                    // tested with the current working directory.                    
                    siVersionOptions.MainInstruction = "You have a newer version of SpecsIntact";
                    siVersionOptions.Content = String.Format("Your SI version {0} is newer than the current version {1}.", this.runningVersion, websiteVersion);
                }

                // The callback runs after the dialog closes and only reacts to a command-button
                // choice.
                this.dialogService.ShowTaskDialog(this, siVersionOptions,
                    (tdResult) =>
                    {
                        if (tdResult.CommandButtonResult.HasValue)
                        {
                            // Index 0 is always "Open SpecsIntact Website", in both the older and
                            // the newer branch.
                            if (tdResult.CommandButtonResult.Value == 0)
                            {
                                // Launch the following URL to download SIExplorer.
                                Launch.ExternalEditor(Defaults.siDownloadURL, @"",true);
                            }
                        }
                    });
            }
            else
            {
                // websiteVersion is non-null here only when the two versions are equal.
                if (websiteVersion != null)
                {
                    siVersionOptions.MainInstruction = "Your SI Version is current";
                }
                else
                {
                    siVersionOptions.MainInstruction = "Could not contact the SpecsIntact Website.  Please check your internet connection and try again";
                    siVersionOptions.Content = "Either your internet connection is down or the SpecsIntact website is down.  Please try again later.";
                    siVersionOptions.MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Warning;
                }

                // The "current" and "unreachable" cases get a plain Close button instead of
                // command buttons.
                siVersionOptions.CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.Close;
                this.dialogService.ShowTaskDialog(this, siVersionOptions);
            }
        }

        /// <summary>
        /// Method to set the values that appear in the AboutBox.
        /// </summary>
        private void SetStartupValues()
        {
            // Connects this class's ValidateData to the base dialog's validation hook.
            EvaluateInputData = new EvaluateInput(this.ValidateData);

            this.IsDownloadingUFGS = false;

            // All version and path values are read from the executing assembly, not from the
            // process's main module.
            Assembly siAssembly = Assembly.GetExecutingAssembly();

            // Set the version information of the software.
            this.runningVersion = siAssembly.GetName().Version;
            // Going through the setter makes the "Version: " form notify its bindings.
            this.SIVersion = this.runningVersion.ToString();

            string exeName = siAssembly.GetName().Name + ".exe";
            // Removes the executable file name from the full path, leaving the folder with its
            // trailing separator. For example, "C:\Prog\App.exe" with the name "App.exe" becomes
            // "C:\Prog\".
            string path = siAssembly.Location.Replace(exeName, string.Empty);
            this.InstallLocation = path;

            // The marker checks run in order and a later match overwrites an earlier one, so if
            // several marker files exist, SILite.txt wins over SIExeInstall.txt, which wins over
            // MSIInstall.txt.
            this.installMethod = string.Empty;
            if (File.Exists(Path.Combine(path, @"MSIInstall.txt")))
            {
                this.installMethod = "Installed with SpecsIntact MSI installation";
            }
            if (File.Exists(Path.Combine(path, @"SIExeInstall.txt")))
            {
                this.installMethod = "Installed with SpecsIntact executable installation";
            }
            if (File.Exists(Path.Combine(path, @"SILite.txt")))
            {
                this.installMethod = "Using SpecsIntact Lite";
            }
        }        
        #endregion

        #region Private Methods
        /// <summary>
        /// Shows a download offer and, if the user accepts, starts the UFGS download and stores its
        /// bookkeeping values in the registry.
        /// </summary>
        private void WarnAndDownload(string mainInstruction, 
            string content, 
            string ufgsURL, 
            string downloadDirectory, 
            string sExpectedSize,
            bool bNotRecommended = false)
        {
            // inform the user that a newer UFGS version is available.
            TaskDialogInterop.TaskDialogOptions newerUfgsOnSiteOptions = new TaskDialogInterop.TaskDialogOptions()
            {
                MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
            };
            // With bNotRecommended set, Ignore comes first (index 0) and Download second (index
            // 1); otherwise Download is index 0.
            if (bNotRecommended)
            {
                newerUfgsOnSiteOptions.CommandButtons = new string[]
                        {
                            "Ignore (recommended)\nWithout downloading the unsupported UFGS.",
                            "Download the new UFGS (not recommended)\nYour SpecsIntact software does not support this UFGS version",
                        };
            }
            else
            {
                newerUfgsOnSiteOptions.CommandButtons = new string[]
                    {
                        "Download the latest UFGS\nTo your default Working Directory downloads folder",
                        "Ignore\nWithout downloading current version.",
                    };
            }
            // Title, instruction and content are the same for both button layouts; the caller's
            // text alone explains the situation.
            newerUfgsOnSiteOptions.Title = "Current UFGS Version";
            // Send a message stating that they are out of date and should take the update.
            newerUfgsOnSiteOptions.MainInstruction = mainInstruction;
            newerUfgsOnSiteOptions.Content = content;

            // Every download step below runs only inside this callback, after the user has chosen.
            this.dialogService.ShowTaskDialog(this, newerUfgsOnSiteOptions,
                (tdResult) =>
                {
                    if (tdResult.CommandButtonResult.HasValue)
                    {
                        // Matches the Download button's index in whichever layout was chosen, so
                        // the download starts only on that button and never on Ignore or on
                        // closing the dialog.
                        if (tdResult.CommandButtonResult.Value == (bNotRecommended ? 1 : 0))
                        {
                            // Launch the following URL to download UFGS.
                            Launch.StartSIDownload(ufgsURL, downloadDirectory);

                            // Store the path and file names in the registry
                            RegistryFunctions registry = new RegistryFunctions();
                            // These writes record the expected zip path, the error file path and
                            // the expected size under FrontEnd\Settings. They follow the
                            // StartSIDownload call in the same callback.
                            registry.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFile, downloadDirectory + @"\UFGS_M.zip", Microsoft.Win32.RegistryValueKind.String);
                            registry.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileErr, downloadDirectory + @"\UFGS_M_ERR.txt", Microsoft.Win32.RegistryValueKind.String);
                            registry.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileSize, sExpectedSize, Microsoft.Win32.RegistryValueKind.String);

                            // Set before the notice below so that, if the notice throws, the flag
                            // already reflects that the download was started.
                            this.IsDownloadingUFGS = true;

                            string ufgsContent = "SpecsIntact is now attempting to download the most current UFGS Master from the internet.  This may take several minutes, depending on your internet connection speed.\n\n";
                            ufgsContent += "You may continue to work while SpecsIntact obtains the new UFGS Master.  Please do not turn off your computer until SpecsIntact notifies you that it has successfully downloaded a new file, or this update may fail.\n";
                            ufgsContent += "Please close the About Box so that SpecsIntact can notify you of the completion of the download\n";

                            // This notice asks the user to close the About box so that the
                            // completion message can appear.
                            this.dialogService.ShowMessageBox(this,
                                ufgsContent,
                                "Install UFGS",
                                MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                });
        }
        #endregion
    }
    #endregion
}
