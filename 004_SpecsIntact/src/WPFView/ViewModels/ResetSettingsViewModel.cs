using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    #region ResetSettingsViewModel

    /// <summary>
    /// This implements the functionality needed to reset selected user settings to their default values.
    /// It inherits the base dialog functionality from the DialogViewModelBase class.
    /// </summary>
    public class ResetSettingsViewModel : DialogViewModelBase
    {
        #region Constants & Private Members
        private const string RegistrySettingHive = @"Software\SpecsIntact\FrontEnd";
        private const string FrontEndSettingsHive = @"Software\SpecsIntact\FrontEnd\Settings";

        private RelayCommand showHelpCommand;
        private IDialogService dialogService;
        private IStartupRepository startupRepository;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ResetSettingsViewModel() : this(
            ServiceLocator.Resolve<IDialogService>(),
            new StartupRepository())
        {
        }

        public ResetSettingsViewModel(IDialogService dialogService, IStartupRepository startupRepository)
        {
            this.startupRepository = startupRepository;
            this.dialogService = dialogService;

            // The reset itself runs inside ValidateData. Anything that invokes EvaluateInputData
            // therefore changes the registry and files, not just checks the input.
            this.EvaluateInputData = new EvaluateInput(this.ValidateData);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Indicates if the AvailableMasters should be removed from the registry
        /// </summary>
        public bool AvailableMasters { get; set; }

        /// <summary>
        /// Indicates if the FileLocations should be removed from the registry
        /// </summary>
        public bool FileLocations { get; set; }

        /// <summary>
        /// Indicates if the IconColors should be removed from the registry
        /// </summary>
        public bool IconColors { get; set; }

        /// <summary>
        /// Indicates if the Specifiers should be removed from the registry
        /// </summary>
        public bool Specifiers { get; set; }

        /// <summary>
        /// Indicates if the CRCategories section should be removed from the registry
        /// </summary>
        public bool PersonalChangeRequestData { get; set; }

        /// <summary>
        /// Indicates if the WorkingDirectories section should be removed from the registry
        /// </summary>
        public bool WorkingDirectories { get; set; }

        /// <summary>
        /// Indicates if the all other settings section should be removed from the registry
        /// </summary>
        public bool OtherSettings { get; set; }

        /// <summary>
        /// Indicates if the window sizes section should be removed from the registry
        /// </summary>
        public bool WindowSizes { get; set; }

        /// <summary>
        /// Indicates if the INI Files should be removed from the registry
        /// </summary>
        public bool INIFiles { get; set; }

        /// <summary>
        /// Show Help Command.  This is the command returned to the binding on the reset settings dialog
        /// </summary>
        /// <returns>Command to show Help</returns>
        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Created once and reused, so the binding always sees the same command instance.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    this.ShowHelp();
                }));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This method validates the data in the dialog.
        /// </summary>
        /// <param name="listMsgs">The list of messages for the validation - used to see if we have an error in our process</param>
        /// <returns>True if valid, otherwise false</returns>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            bool ret = false;
            listMsgs = new List<Msg>();
            string recommendation = string.Empty;
            List<string> sections = new List<string>();

            if (this.PersonalChangeRequestData)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Personal change request data (removed)";
                sections.Add("Change Request");
            }
            if (this.AvailableMasters)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Available Masters (connections removed, but files retained)";
                sections.Add("Masters");
            }
            if (this.WorkingDirectories)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Working Directories (connections removed, but files retained)";
                sections.Add("Working Directories");
            }
            if (this.Specifiers)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Specifier names (removed globally, but not from Jobs or Masters)";
                sections.Add("Specifiers");
            }
            if (this.FileLocations)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Locations for templates, UMRL, Supp. Reference, and .ini files";
            }
            if (this.IconColors)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Icon colors (reset to default values)";
                sections.Add("IconColors");
            }
            if (this.WindowSizes)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Window sizes (reset to default values)";
                sections.Add("Window Sizes");
            }
            if (this.OtherSettings)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Other settings (reset to default values)";
                sections.Add("Add Sections");
                sections.Add("Columns");
                sections.Add("Settings");
                sections.Add("Mail"); // added manually because some are set to No (or 0) when the system is queried and it doesn't remove them.
            }
            if (this.INIFiles)
            {
                recommendation += (recommendation.Length > 0 ? "\n" : string.Empty) + "- Initialization (ini) files (reset to default values)";
                sections.Add("Initialization (ini) files");
            }

            // FileLocations adds nothing to sections, so it is checked on its own. Without it,
            // choosing only file locations would show the "select at least one item" error.
            if ((this.FileLocations) || (sections.Count > 0))
            {
                string message = string.Format("You are about to remove all settings or revert to default values for:\n{0}\n\nAre you sure you want to continue?", recommendation);
                MessageBoxResult result = this.dialogService.ShowMessageBox(this, message, "Confirm Reset", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    // Window sizes use the startup repository
                    if (this.WindowSizes)
                    {
                        this.startupRepository.ResetWindowSizesToDefault();
                        // Window sizes are reset through the startup repository. The entry is
                        // removed here so RemoveSubKey is not also given "Window Sizes".
                        sections.Remove("Window Sizes");
                    }

                    try
                    {
                        // This action uses the Registry.
                        RegistryFunctions registry = new RegistryFunctions();

                        // Retrieve and store old file locations so they can be deleted if the user selected the destination.
                        string oldTemplateLocation = registry.ReadOurRegistryString("FrontEnd", "Settings", "Templates Path");
                        string oldIniLocation = registry.ReadOurRegistryString("FrontEnd", "Settings", "Ini Files Path");
                        string oldUmrlLocation = registry.ReadOurRegistryString("FrontEnd", "Settings", "UMRL Path");
                        string oldSuppRefLocation = registry.ReadOurRegistryString("FrontEnd", "Settings", "Supp Ref Path");

                        // Remove SpecsIntact sections based on user selection.
                        if (sections.Count >= 1)
                        {
                            // Each name is a subkey under RegistrySettingHive. "Settings" among
                            // them removes FrontEnd\Settings.
                            registry.RemoveSubKey(RegistrySettingHive, sections.ToArray());
                        }

                        // File location settings require special handling to also modify the file locations.
                        if (this.FileLocations)
                        {
                            // Remove the template location key from the registry.
                            registry.RemoveKey(FrontEndSettingsHive, "Templates Path");
                            string sAppConfigDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                            // Set the INI file location and move the files.
                            string iniFilesLocation = Path.Combine(sAppConfigDir, @"SpecsIntact\INI_Files");
                            registry.WriteOurRegistryString("FrontEnd", "Settings", "Ini Files Path", iniFilesLocation);

                            // Set the UMRL file location and move the files.
                            string umrlLocation = Path.Combine(sAppConfigDir, @"SpecsIntact\UMRL\umrl.ref");
                            registry.WriteOurRegistryString("FrontEnd", "Settings", "UMRL Path", umrlLocation);

                            // Set the Supp Ref file location and move the files.
                            string suppRefLocation = Path.Combine(sAppConfigDir, @"SpecsIntact\Supp_Ref\supp.ref");
                            registry.WriteOurRegistryString("FrontEnd", "Settings", "Supp Ref Path", suppRefLocation);

                            this.CopyFiles(oldIniLocation, iniFilesLocation);

                            oldUmrlLocation = oldUmrlLocation.ToLower().Replace(@"\umrl.ref", string.Empty);
                            umrlLocation = umrlLocation.ToLower().Replace(@"\umrl.ref", string.Empty);
                            this.CopyFiles(oldUmrlLocation, umrlLocation);

                            oldSuppRefLocation = oldSuppRefLocation.ToLower().Replace(@"\supp.ref", string.Empty);
                            suppRefLocation = suppRefLocation.ToLower().Replace(@"\supp.ref", string.Empty);
                            this.CopyFiles(oldSuppRefLocation, suppRefLocation);

                            // Copy the External Template wSection subfolder.
                            if (!string.IsNullOrWhiteSpace(oldTemplateLocation))
                            {
                                string defaultWorkingDirectory =
                                    registry.ReadOurRegistryString("FrontEnd", "Working Directories", "Default Directory");
                                if (!string.IsNullOrEmpty(defaultWorkingDirectory))
                                {
                                    // This is the same Template\wSection folder under a working
                                    // directory that a "T" restore extracts into.
                                    string templateDestination = Path.Combine(defaultWorkingDirectory, @"Template\wSection");
                                    string templateOriginal = Path.Combine(oldTemplateLocation, "wSection");
                                    this.CopyFiles(templateOriginal, templateDestination);
                                }
                            }
                        }

                        // Restore the default value of the INI Files, which are always stored in the local app data.
                        if (this.INIFiles)
                        {
                            // Get the current location of the files and store them for later comparison.
                            string sLocalAppDataPath = registry.ReadOurRegistryString("FrontEnd", "Settings", "Ini Files Path");

                            // Save the local drive where the SIExplorer executable was launched from so we can store those INI files.
                            string installationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            string sTemplateIniFilesPath = Path.Combine(installationPath, "IniFiles");

                            // Make sure the path in the registry is not null or empty before copying files.
                            if (!string.IsNullOrEmpty(sLocalAppDataPath))
                            {
                                string alternateWebUrl = Path.Combine(sLocalAppDataPath, "alternateWebURL.ini");
                                string uSubDefs = Path.Combine(sLocalAppDataPath, "uSubDefs.ini");
                                string specsGML = Path.Combine(sLocalAppDataPath, "specsgml.ini");

                                // Delete the existing files if they exist to avoid getting two copies of them.
                                File.Delete(alternateWebUrl);
                                File.Delete(uSubDefs);
                                File.Delete(specsGML);

                                // Copy the INI Files
                                this.CopyFiles(sTemplateIniFilesPath, sLocalAppDataPath);
                            }
                        }

                        ret = true;
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                        ret = false;
                    }

                    // The completion message appears only when nothing threw. Copy errors are
                    // reported inside CopyFiles and do not change ret.
                    if (ret)
                    {
                        message = string.Format("SpecsIntact removed/reverted to default values for the following settings:\n{0}", recommendation);
                        this.dialogService.ShowMessageBox(this, message, "Settings Reset", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            else
            {
                listMsgs.Add(new Msg("You must select at least one item to reset", MsgCategory.Error));
                this.dialogService.ShowMessageBox(this, listMsgs.First().Message, "Reset Settings", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // True only after a confirmed reset completes. Answering No, an exception, or an empty
            // selection all return false.
            return ret;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Method to open help with the settings reset context
        /// Called in response to Help Command - CommandManager doesn't work quite right here.
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                HelpRepository helpRepository = new HelpRepository();
                helpRepository.ShowHelp(this.dialogService.GetWindowHandle(this), ContextHelpID.SettingsReset);
            }
            catch (Exception ex)
            {
                this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error displaying help:\n\n" + ex.Message,
                    "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
                ErrorLog.LogException(ex);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Method that copies all files from a source to a destination directory.
        /// </summary>
        /// <param name="sSource">The source directory</param>
        /// <param name="sDest">The destination directory</param>
        /// <returns>True if the copy was successful, otherwise false.</returns>
        private bool CopyFiles(string sSource, string sDest)
        {
            bool ret = false;

            // Make sure the destination directory exists.
            try
            {
                if (!string.IsNullOrWhiteSpace(sDest))
                {
                    // The destination is created even when there is nothing to copy, so the
                    // default folders exist after a reset.
                    if (!Directory.Exists(sDest))
                    {
                        Directory.CreateDirectory(sDest);
                    }
                }

                if (!string.IsNullOrWhiteSpace(sSource) && !string.IsNullOrWhiteSpace(sDest))
                {
                    // Identical paths, compared without case, are skipped so a file is never
                    // copied onto itself.
                    if (!string.Equals(sSource, sDest, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Get the files in the source directory
                        if (Directory.Exists(sSource))
                        {
                            foreach (string file in Directory.GetFiles(sSource))
                            {
                                File.Copy(file, file.Replace(sSource, sDest), true);
                                ret = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error copying files to the folder:\n\n" + sDest + "\n\n" + ex.Message,
                    "Error Copying Files", MessageBoxButton.OK, MessageBoxImage.Error);
                ErrorLog.LogException(ex);
                ret = false;
            }

            return ret;
        }
        #endregion
    }
    #endregion
}
