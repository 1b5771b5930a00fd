/*
 * Reads and writes the front end's settings from two stores: integer keys in an INI profile
 * reached through SgmlLibWrapper, and values under several registry keys reached through
 * RegistryFunctions. GetAll builds one ApplicationSettings object from both stores, merges stored
 * icon colors over Defaults.DefaultIconColors and fills two export option groups. The save methods
 * write that object back key by key. Each registry write first takes a snapshot of the key's
 * values with GetApplicationSettings, so SetRegistrySetting can tell whether a value exists and
 * how it is stored. Saving file paths moves or copies files found at the old paths before the new
 * paths are stored, and it reports template copies in a message box.
 */
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    ///     Retreives and updates settings stored in registry and sgml.ini files for SpecsIntact Front End Only
    /// </summary>
    /// <example>
    ///     var repository = new ApplicationSettingRepository();
    ///     var settings = repository.GetApplicationSettings();
    ///     settings.ShowBlankAsDummyTextInSpecPro = true;
    ///     settings.ReopenLastJobMaster = true;
    ///     repository.SaveAllSettings(settings);
    /// </example>
    public class ApplicationSettingRepository : IApplicationSettingRepository
    {
        /// <summary>
        /// Shared by every instance and created by the first constructor call. SaveFileSettings
        /// uses it to find the default working directory and to count active ones when no templates
        /// path was stored yet.
        /// </summary>
        private static IWorkingDirectoryRepository wdRepo = null;
        /// <summary>
        /// Shared by every instance and filled once from NativeMethods.GetWindowsUserName. It is
        /// returned for the UserName setting and copied into ApplicationSettings.UserName by
        /// GetAll.
        /// </summary>
        private static string winUserName = string.Empty;
        /// <summary>
        /// Full key path used when SaveSingleSetting writes a single RGB value.
        /// </summary>
        private const string IconColorsSettingsHive = @"Software\SpecsIntact\FrontEnd\IconColors";
        /// <summary>
        /// Ends in a backslash, so callers append a subkey name such as Settings directly after it.
        /// </summary>
        private const string FrontEndHive = @"Software\SpecsIntact\FrontEnd\";
        private const string SpecsIntactHive = @"Software\SpecsIntact\";
        /// <summary>
        /// The same export value names exist under this key and the next one. GetSingleSetting and
        /// SaveSingleSetting pick between the two from the calling type, and the other methods take
        /// the key as an argument.
        /// </summary>
        private const string ExportTailoringOptions = @"Software\SpecsIntact\FrontEnd\Export Tailoring Options";
        private const string ExportSubmitalOptions = @"Software\SpecsIntact\FrontEnd\Export Submittal Register";
        
        /// <summary>
        /// Sets each static field only while it is still unset, so later instances reuse the first
        /// repository and the cached user name.
        /// </summary>
        public ApplicationSettingRepository()
        {
            if (wdRepo == null)
            {
                wdRepo = new WorkingDirectoryRepository();
            }
            // An empty result from GetWindowsUserName leaves the field empty, so the next
            // constructor call asks again.
            if (String.IsNullOrEmpty(winUserName))
            {
                winUserName = NativeMethods.GetWindowsUserName();
            }

        }

        /// <summary>
        ///     Gets SpecsIntact Front End application settings to do things like reopen last Master or Exclude when submitting job
        /// </summary>
        /// <returns></returns>
        public ApplicationSettings GetAll()
        {
            // Reads the Settings key once into a list of (name, value, kind) tuples and looks up
            // each registry value in that list. INI values are read one call at a time. Icon
            // colors and both export groups are filled even when the Settings read gives null. In
            // that case the general fields keep the defaults of a new ApplicationSettings.
            // SaveFileSettings also calls this method to learn the currently stored paths.
            var settings = new ApplicationSettings();
            // A null list skips every INI read, every general registry value and UserName below.
            var registryApplicationSettings = GetApplicationSettings($@"{FrontEndHive}Settings");
            if (registryApplicationSettings != null)
            {
                // GetINISettingInt returns uint and the cast makes it an int. The second argument
                // is passed as the default for a missing key. This key uses 0 here, while
                // GetSingleSetting uses 1 for it.
                settings.SaveUserName = (int)GetINISettingInt(@"SAVELASTSECEDITOR", 0);
                settings.CheckForNewUMRL = (int)GetINISettingInt(@"CHECKFORNEWUMRL", 1);
                // Only a stored value of exactly 1 gives true, so 2 reads as false.
                settings.UseSuppRefForMstrGenPreserve = GetINISettingInt(@"USESUPPREFMSTREFKEEP", 1) == 1;
                settings.FastNetworkPerformance = (int)GetINISettingInt(@"FASTNETWORKLOAD", 1);
                settings.FastNetworkPerformanceJobMasters = (int)GetINISettingInt(@"FASTPULLNOSI4COMPAT", 1);
                settings.TailorSections = (int)GetINISettingInt("SHOWTAILORDIALOGONEDIT", 1);

                // Each lookup returns the default when the name is missing. A bool default sends
                // the stored text through TryParse, so "True", "false", "1" and "0" all work. The
                // casts rely on GetRegistrySetting returning the same type as the default it was
                // given.
                settings.ReopenLastJobMaster = (bool)GetRegistrySetting(registryApplicationSettings, "Re-Open Last", true);
                settings.ConfirmFileOps = (bool)GetRegistrySetting(registryApplicationSettings, "ConfirmFileOps", true);
                // The stored flag is inverted: a stored True makes NoSpecsUnusedDivisions false.
                // SaveGeneralSettings inverts it again when writing, so the two methods must
                // change together.
                settings.NoSpecsUnusedDivisions = !((bool)GetRegistrySetting(registryApplicationSettings, "NoSpecsForUnusedDivs", true));
                settings.HideButtonsText = (bool)GetRegistrySetting(registryApplicationSettings, "HideButtonsText", false);
                settings.PRNReadOnly = (bool)GetRegistrySetting(registryApplicationSettings, "ProcessedFilesReadOnly", true);
                settings.WarnReadOnlyFiles = (bool)GetRegistrySetting(registryApplicationSettings, "WarnReadOnlyFiles", true);
                settings.BackupPromptSaveAll = (bool)GetRegistrySetting(registryApplicationSettings, "Backup Prompt SaveAll", true);
                // With an int default, GetRegistrySetting uses int.TryParse. Stored text that is
                // not a number therefore gives 0, not the default 1.
                settings.CheckNewUFGS = (int)GetRegistrySetting(registryApplicationSettings, "Check For New UFGS", 1);
                settings.CheckNewSoftware = (int)GetRegistrySetting(registryApplicationSettings, "Check For New Software", 1);

                settings.UMRLFolderPath = GetRegistrySetting(registryApplicationSettings, "UMRL Path", string.Empty).ToString().Replace("UMRL.REF", String.Empty).Replace("\\umrl.ref", String.Empty);
                settings.UseExcel = (bool)GetRegistrySetting(registryApplicationSettings, "UseExcelApp", true);
                // Lower-cases the whole path before the Replace call, so this folder always comes
                // back in lower case. For example, "C:\Ref\Supp.ref" becomes "c:\ref".
                settings.SupplementalFolderPath = GetRegistrySetting(registryApplicationSettings, "Supp Ref Path", string.Empty).ToString().ToLower().Replace("\\supp.ref", String.Empty);
                settings.INIFolderPath = GetRegistrySetting(registryApplicationSettings, "Ini Files Path", string.Empty).ToString();
                settings.KeepLastSelectedPrinter = (bool)GetRegistrySetting(registryApplicationSettings, "KeepLastSelectedPrinter", true);
                settings.LastUsedPrinter = GetRegistrySetting(registryApplicationSettings, "Last Used Printer", string.Empty).ToString();
                settings.WarnIfProcessOnlyWithPublishSelected = (int)GetRegistrySetting(registryApplicationSettings, "WarnIfProcessOnlyWithPublishSelected", 1);
                // Read as plain text directly from the tailoring export key, not from the Settings
                // snapshot. A missing value gives an empty string, the default of
                // GetSingleRegistrySetting.
                settings.OutputFileNameWithoutExtension = GetSingleRegistrySetting("Output File Name Without Extension", ExportTailoringOptions);
                settings.TemplatesFolderPath = GetRegistrySetting(registryApplicationSettings, "Templates Path", string.Empty).ToString();


                settings.UserName = winUserName;
            }
            // special case for Icon Colors
            var iconColorsSettings = GetApplicationSettings($@"{FrontEndHive}\IconColors");
            // Keeps only values whose names contain "RGB". Other values under the key are ignored.
            var iconColorRegistrySettings = iconColorsSettings.Where(y => y.Item1.Contains(@"RGB"));
            // Left outer join: each entry of Defaults.DefaultIconColors appears once, taking the
            // stored text when a registry value has the same name and keeping the default
            // otherwise. Stored names that are not among the defaults are dropped. For example,
            // with defaults A and B where only A is stored, A gets the registry text and B keeps
            // its default.
            var query = from d in Defaults.DefaultIconColors
                        join s in iconColorRegistrySettings on d.Key equals s.Item1 into ds
                        from s in ds.DefaultIfEmpty()
                        select new { d.Key, Value = s?.Item1 == null ? d.Value : s.Item2.ToString() };
            // A new dictionary on every call, so two results from GetAll never share one color
            // map.
            settings.IconColors = new Dictionary<string, string>();
            foreach (var kvp in query)
            {
                settings.IconColors.Add(kvp.Key, kvp.Value);
            }

            //export tailoring
            settings.ExportTailoringSettings = GetExportSettings("Tailoring");
            // export Submittal Register
            settings.ExportSubmittalSettings = GetExportSettings("Submittal");
            return settings;
        }

        /// <summary>
        /// Message format for names that match no case in GetSingleSetting or SaveSingleSetting;
        /// {0} receives the requested name.
        /// </summary>
        public const string SettingNotFound = "Setting '{0}' not found";
        /// <summary>
        ///     Gets a single registry setting give a key string
        /// </summary>
        /// <returns></returns>
        public object GetSingleSetting(string settingName)
        {
            // The returned object's type depends on the name: uint for the plain INI keys, bool
            // for USESUPPREFMSTREFKEEP and the flag names, int for the check and warn names, and
            // string for paths, the printer, export options and UserName. Names must match
            // exactly, including case, and any other name throws. Callers must cast to the
            // matching type; a uint result cannot be unboxed as int.
            object retSetting = null;
            switch (settingName)
            {
                case "CHECKFORNEWUMRL":
                case "SHOWTAILORDIALOGONEDIT":
                case "SAVELASTSECEDITOR":
                case "FASTNETWORKLOAD":
                case "FASTPULLNOSI4COMPAT":
                case "SHOWDISCLAIMER":
                    // All six keys use 1 when absent, including SAVELASTSECEDITOR, for which
                    // GetAll passes 0.
                    retSetting = GetINISettingInt(settingName, 1);
                    break;
                case "USESUPPREFMSTREFKEEP":
                    retSetting = GetINISettingInt(@"USESUPPREFMSTREFKEEP", 1) == 1;
                    break;
                case "Re-Open Last":
                case "ConfirmFileOps":
                case "NoSpecsForUnusedDivs":
                case "ProcessedFilesReadOnly":
                case "WarnReadOnlyFiles":
                case "Backup Prompt SaveAll":
                case "KeepLastSelectedPrinter":
                    // Reads the registry text with "true" as the fallback, then parses it. Numeric
                    // text equal to 1 gives true and other numeric text gives false. Text that
                    // Boolean.TryParse rejects gives true.
                    retSetting = TryParse(GetSingleRegistrySetting(settingName, sDefault: "true"), true);
                    break;
                case "UseExcelApp":
                case "HideButtonsText":
                    // Same parsing as above, but a missing value or text that cannot be parsed
                    // gives false.
                    retSetting = TryParse(GetSingleRegistrySetting(settingName, sDefault: "false"), false);
                    break;
                case "Check For New UFGS":
                case "Check For New Software":
                case "WarnIfProcessOnlyWithPublishSelected":
                case "WarnIfOfficeVersionNotSupported":
                    // Numeric text becomes an int, and anything else gives 1.
                    retSetting = TryParse(GetSingleRegistrySetting(settingName, sDefault: "1"), 1);
                    break;
                case "UMRL Path":
                case "Supp Ref Path":
                case "Templates Path":
                case "Ini Files Path":
                case "Backup Dir":
                    retSetting = GetSingleRegistrySetting(settingName).ToLower().Replace("\\umrl.ref", String.Empty).Replace("\\supp.ref", String.Empty);
                    break;
                case "Last Used Printer":
                    retSetting = GetSingleRegistrySetting(settingName);
                    break;
                case "Color Every Other Row For Excel":
                case "Color Every Other Row For Web":
                case "Color Rows by Section Number For Excel":
                case "Color Rows by Section Number For Web":
                case "Create Comma Delimited File":
                case "Create Excel File":
                case "Create Web File":
                case "Do Not Color Rows For Excel":
                case "Do Not Color Rows For Web":
                case "Insert Bold Lines Between Sections":
                case "Number Of rows Per Color For Excel":
                case "Number Of rows Per Color For Web":
                case "Output File Name Without Extension":
                case "Use Color For Excel":
                case "Use Color For Web":
                    // These names exist under both export keys. The tailoring key is read unless
                    // the type that declares the direct caller, found from the stack frame one
                    // level up, is named ExportSubmittalRegisterViewModel. A call from that view
                    // model through any helper method therefore reads the tailoring key. Missing
                    // values come back as an empty string.
                    string hive = ExportTailoringOptions;
                    if (new StackFrame(1).GetMethod().DeclaringType.Name == "ExportSubmittalRegisterViewModel")
                    {
                        hive = ExportSubmitalOptions;
                    }
                    retSetting = GetSingleRegistrySetting(settingName, hive, string.Empty);
                    break;
                case "UserName":
                    retSetting = winUserName;
                    break;
                default:
                    // Unknown names throw a plain Exception carrying the SettingNotFound text, not
                    // a more specific exception type.
                    throw new Exception(string.Format(SettingNotFound, settingName));
            }

            return retSetting;
        }


        /// <summary>
        ///     Gets a supplemental data folder for use in network performance
        /// </summary>
        /// <returns></returns>
        public string GetSuppRefFolder()
        {
            // Goes through GetSingleSetting, which has already lower-cased the path and removed
            // the file name, so repeating that here leaves the value as it is. Any exception is
            // logged and an empty string is returned, so an empty result can mean either failure
            // or an unset path.
            var path = string.Empty;
            try
            {
                var suppRefPath = GetSingleSetting("Supp Ref Path");
                if (suppRefPath != null)
                {
                    path = suppRefPath.ToString().ToLower().Replace("\\supp.ref", String.Empty);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
            }
            return path;
        }


        /// <summary>
        ///     Saves entire application settings
        /// </summary>
        /// <param name="applicationSetting"></param>
        public void SaveAllSettings(ApplicationSettings applicationSetting)
        {
            // Runs the saves in a fixed order: INI values and general registry flags, then file
            // paths (which may move files and show a message box), then the tailoring and
            // submittal export groups. A failure logs the exception, rethrows it and stops the
            // remaining steps, while earlier writes stay in place. A null argument writes nothing.
            var registryApplicationSettings = GetApplicationSettings($@"{FrontEndHive}Settings");

            if (applicationSetting != null)
            {
                try
                {
                    SaveGeneralSettings(applicationSetting);
                    SaveFileSettings(applicationSetting);

                    //export stuff
                    SaveExportSettings(applicationSetting.ExportTailoringSettings, ExportTailoringOptions);

                    //export submittal Register stuff
                    SaveExportSettings(applicationSetting.ExportSubmittalSettings, ExportSubmitalOptions);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// Saves general settings.
        /// </summary>
        /// <param name="applicationSetting">The application setting.</param>
        public void SaveGeneralSettings(ApplicationSettings applicationSetting)
        {

            // Takes one snapshot of the Settings key before writing. Each SetRegistrySetting call
            // then uses that snapshot to decide whether the value already exists and which text
            // form suits its stored kind. INI keys are written first, so an exception during the
            // registry writes leaves the new INI values in place.
            var registryApplicationSettings = GetApplicationSettings($@"{FrontEndHive}Settings");

            if (applicationSetting != null)
            {
                try
                {
                    // USESUPPREFMSTREFKEEP and SHOWDISCLAIMER are not written by this method, even
                    // though GetAll or GetSingleSetting read them.
                    SetINISettingInt("CHECKFORNEWUMRL", applicationSetting.CheckForNewUMRL);
                    SetINISettingInt("SHOWTAILORDIALOGONEDIT", applicationSetting.TailorSections);
                    SetINISettingInt("SAVELASTSECEDITOR", applicationSetting.SaveUserName);
                    SetINISettingInt("FASTNETWORKLOAD", applicationSetting.FastNetworkPerformance);
                    SetINISettingInt("FASTPULLNOSI4COMPAT", applicationSetting.FastNetworkPerformanceJobMasters );
                    SetRegistrySetting("WarnIfProcessOnlyWithPublishSelected", applicationSetting.WarnIfProcessOnlyWithPublishSelected, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("Re-Open Last", applicationSetting.ReopenLastJobMaster, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("ConfirmFileOps", applicationSetting.ConfirmFileOps, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    // Inverted on write, matching the inversion in GetAll, so the stored flag is
                    // the opposite of the property.
                    SetRegistrySetting("NoSpecsForUnusedDivs", !applicationSetting.NoSpecsUnusedDivisions, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("Check For New UFGS", applicationSetting.CheckNewUFGS, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("Check For New Software", applicationSetting.CheckNewSoftware, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("HideButtonsText", applicationSetting.HideButtonsText, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("ProcessedFilesReadOnly", applicationSetting.PRNReadOnly, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("WarnReadOnlyFiles", applicationSetting.WarnReadOnlyFiles, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("Backup Prompt SaveAll", applicationSetting.BackupPromptSaveAll, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("KeepLastSelectedPrinter", applicationSetting.KeepLastSelectedPrinter, registryApplicationSettings, $@"{FrontEndHive}Settings");
                    SetRegistrySetting("UseExcelApp", applicationSetting.UseExcel, registryApplicationSettings, $@"{FrontEndHive}Settings");
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// Saves the file settings.
        /// </summary>
        /// <param name="applicationSetting">The application setting.</param>
        public bool SaveFileSettings(ApplicationSettings applicationSetting)
        {
            // Compares the stored paths, read fresh through GetAll, with the requested ones. For
            // each path that differs, the method moves or copies the related files first and then
            // stores the new path. The umrl and supp paths are written only when their move
            // reported success, so a failed move keeps the old path stored. The INI and templates
            // paths are written whenever they differ. Returns the supp move flag described at the
            // end.
            var regSetting = GetAll();
            var oldPath = string.Empty;
            var newPath = string.Empty;
            bool umrlMoved = false;
            bool suppFileMoved = false;
            bool iniFileMoved = false;
            bool templatePathChanged = false;

            // GetAll removed the file name from the stored value, so it is appended again here to
            // compare full file paths.
            oldPath = regSetting.UMRLFolderPath + "\\umrl.ref";
            newPath = applicationSetting.UMRLFolderPath;
            if (!newPath.EndsWith(".ref"))
            {
                newPath += "\\umrl.ref";
            }
            // Compared without regard to case. When the paths are equal, no move is made and
            // umrlMoved stays false, so UMRL Path is not rewritten.
            if (newPath.ToLower() != oldPath.ToLower())
            {
                // MoveFile also returns true when the old file does not exist, so a changed path
                // is still stored when there is nothing to move.
                umrlMoved = MoveFile(oldPath, newPath);
            }
            if (umrlMoved)
            {
                // Works out both folders again to move the companion files stored next to
                // umrl.ref. Each companion is moved only if it exists in the old folder, and its
                // move result does not affect umrlMoved.
                oldPath = regSetting.UMRLFolderPath;
                if (oldPath.EndsWith(@"\umrl.ref", StringComparison.CurrentCultureIgnoreCase))
                {
                    oldPath = oldPath.Left(oldPath.IndexOf(@"\umrl.ref", StringComparison.CurrentCultureIgnoreCase));
                }
                newPath = applicationSetting.UMRLFolderPath;
                if (newPath.EndsWith(@"\umrl.ref", StringComparison.CurrentCultureIgnoreCase))
                {
                    newPath = newPath.Left(newPath.IndexOf(@"\umrl.ref", StringComparison.CurrentCultureIgnoreCase));
                }
                if (File.Exists(oldPath + "\\umsl.lst"))
                {
                    MoveFile(oldPath + "\\umsl.lst", newPath + "\\umsl.lst");
                }
                // The constant is appended directly after the folder on both sides, so the same
                // file name is used for the old and new locations.
                if (File.Exists(oldPath + Defaults.siUMRLLocalDateFilewithBackslash))
                {
                    MoveFile(oldPath + Defaults.siUMRLLocalDateFilewithBackslash, newPath + Defaults.siUMRLLocalDateFilewithBackslash);
                }
                if (File.Exists(oldPath + "\\uSubDefs.ini"))
                {
                    MoveFile(oldPath + "\\uSubDefs.ini", newPath + "\\uSubDefs.ini");
                }
            }

            //supp file
            oldPath = regSetting.SupplementalFolderPath + "\\supp.ref";
            // Same folder-or-file handling as for the umrl path, but with "\supp.ref" as the file
            // name.
            newPath = applicationSetting.SupplementalFolderPath;
            if (!newPath.EndsWith(".ref"))
            {
                newPath += "\\supp.ref";
            }
            if (newPath.ToLower() != oldPath.ToLower())
            {
                suppFileMoved = MoveFile(oldPath, newPath);
            }

            // move the supp address ref file
            oldPath = Path.Combine(regSetting.SupplementalFolderPath, @"suppAddr.ref");
            // The target folder comes from the final supp.ref path, so suppAddr.ref ends up next
            // to it. For example, "D:\New\supp.ref" gives "D:\New\suppAddr.ref". When these paths
            // differ, this move's result replaces the supp.ref result in suppFileMoved.
            newPath = Path.Combine(Path.GetDirectoryName(newPath), @"suppAddr.ref");
            if (newPath.ToLower() != oldPath.ToLower())
            {
                suppFileMoved = MoveFile(oldPath, newPath);
            }

            // INI files
            oldPath = regSetting.INIFolderPath;
            newPath = applicationSetting.INIFolderPath;

            if (oldPath != newPath)
            {
                iniFileMoved = true;
                // A missing old folder gives no files to move, but the new folder path is still
                // stored.
                string[] files = Directory.Exists(oldPath) ? Directory.GetFiles(oldPath, "*.ini") : new string[0];
                for (int index = 0; index <= (files.Length - 1); ++index)
                {
                    // Each file is passed with the new folder as the target. MoveFileOperation
                    // decides where the file ends up, and the return values are not checked.
                    MoveFile(files[index], newPath);
                }
            }

            // Templates Path
            bool assumedDefault = false;
            // Counts returned by CopyAllFiles. A negative count means at least one copy failed,
            // and its absolute value is the number of files that were copied.
            int woSectionCount = 0;
            int woFormatCount = 0;
            // An empty requested templates path skips the whole template step and leaves
            // templatePathChanged false.
            if (!String.IsNullOrEmpty(applicationSetting.TemplatesFolderPath))
            {
                // adding the wd templates path for the first time for this version
                if (String.IsNullOrWhiteSpace(regSetting.TemplatesFolderPath))
                {
                    // With no stored templates path, the old templates are taken to be in the
                    // Template folder of the default working directory. assumedDefault later
                    // changes the wording of the message and makes the code count the active
                    // working directories.
                    assumedDefault = true;
                    if (wdRepo != null)
                    {
                        regSetting.TemplatesFolderPath = Path.Combine(wdRepo.GetDefaultPath(), "Template");
                    }
                }

                // Compared without regard to case, so a change only in case neither copies files
                // nor rewrites the path.
                if (regSetting.TemplatesFolderPath.ToLower() != applicationSetting.TemplatesFolderPath.ToLower())
                {

                    // Copies rather than moves: *.tpl files in the wSection and wFormat subfolders
                    // are copied with overwrite, and the originals stay where they were.
                    if (!String.IsNullOrWhiteSpace(regSetting.TemplatesFolderPath))
                    {
                        oldPath = Path.Combine(regSetting.TemplatesFolderPath, "wSection");
                        newPath = Path.Combine(applicationSetting.TemplatesFolderPath, "wSection");
                        woSectionCount = CopyAllFiles(oldPath, newPath, "*.tpl");
                        oldPath = Path.Combine(regSetting.TemplatesFolderPath, "wFormat");
                        newPath = Path.Combine(applicationSetting.TemplatesFolderPath, "wFormat");
                        woFormatCount = CopyAllFiles(oldPath, newPath, "*.tpl");
                    }

                    // Set even when nothing was copied, so the new path is stored and the message
                    // box is shown.
                    templatePathChanged = true;
                }
            }
            // A fresh snapshot taken after the file work, used by the writes below. These writes
            // go to the default Settings key.
            var registryApplicationSettings = GetApplicationSettings($@"{FrontEndHive}Settings");

            if (applicationSetting != null)
            {
                try
                {
                    if (umrlMoved)
                    {
                        SetRegistrySetting("UMRL Path", (applicationSetting.UMRLFolderPath + "\\umrl.ref").ToLower(), registryApplicationSettings);
                    }
                    if (suppFileMoved)
                    {
                        // Not lower-cased here; GetAll lower-cases this path when reading it.
                        SetRegistrySetting("Supp Ref Path", applicationSetting.SupplementalFolderPath + "\\supp.ref", registryApplicationSettings);
                    }
                    if (iniFileMoved)
                    {
                        SetRegistrySetting("Ini Files Path", applicationSetting.INIFolderPath, registryApplicationSettings);
                    }
                    if (templatePathChanged)
                    {
                        SetRegistrySetting("Templates Path", applicationSetting.TemplatesFolderPath, registryApplicationSettings);
                        
                        // With an assumed default, counts the active working directories, and any
                        // count above 1 adds a note that only the default directory's templates
                        // were copied. Otherwise 1 is used, so that note never appears.
                        int wdCount = assumedDefault ? wdRepo.CountActive() : 1;
                        string message = string.Empty;
                        // The copy summary appears only when either count is nonzero. For example,
                        // woFormatCount -2 with woSectionCount 5 gives the summary with the
                        // "unable to copy" ending, the manual-copy advice and a warning icon.
                        if (woFormatCount != 0 || woSectionCount != 0)
                        {
                            string copyMessage =  (woFormatCount < 0 || woSectionCount < 0) ? ",\nbut was unable to copy all the templates." : ".";
                            string source = (assumedDefault ? "default Working Directory" : "old template folder");
                            message = string.Format("SpecsIntact copied templates from your {0} ({1}) to your new templates folder:\n{2}{3}", source, regSetting.TemplatesFolderPath, applicationSetting.TemplatesFolderPath, copyMessage);
                        }
                        if (wdCount > 1)
                        {
                            message = message + "\n\nSpecsIntact did not copy templates from your other Working Directories.";
                        }
                        // Adds manual-copy advice pointing to the new wSection folder when other
                        // working directories exist or any copy failed.
                        if (wdCount > 1 || woFormatCount < 0 || woSectionCount < 0)
                        {
                            string copyMessage = String.Format("\n\nCopy any additional templates that you need manually, placing Section templates in the new wSection folder:\n{0}", Path.Combine(applicationSetting.TemplatesFolderPath, "wSection"));
                            message += copyMessage;
                        }
                        // Shown for every template path change. When both counts are 0 and wdCount
                        // is 1, no text was built and the box appears with an empty message.
                        System.Windows.MessageBox.Show(message, "Template Folder Changed", System.Windows.MessageBoxButton.OK, (woFormatCount < 0 || woSectionCount < 0 ? System.Windows.MessageBoxImage.Warning : System.Windows.MessageBoxImage.Information));

                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    throw;
                }
            }
            // True only when the last supp-related move ran and succeeded. False when neither supp
            // path changed.
            return suppFileMoved;

        }


        /// <summary>
        /// Saves a single setting for SpecsIntact front-end only
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="value">The value.</param>
        public void SaveSingleSetting(string settingName, object value)
        {

            // A null name or a null value writes nothing. The value must already have the type its
            // case casts to: int for the INI names and the check and warn names, and bool for the
            // flags. A boxed uint, as returned by GetSingleSetting, fails the int cast; the
            // InvalidCastException is logged and rethrown.
            var registryApplicationSettings = GetApplicationSettings($@"{FrontEndHive}Settings");
            if (settingName != null && value != null)
            {
                try
                {
                    switch (settingName)
                    {
                        case "CHECKFORNEWUMRL":
                        case "SHOWTAILORDIALOGONEDIT":
                        case "SAVELASTSECEDITOR":
                        case "USEXMLFORMAT":
                        case "CONVERTHEX14FORXML":
                        case "CONVERTBLSPACES":
                        case "FASTNETWORKLOAD":
                        case "FASTPULLNOSI4COMPAT":
                        case "SHOWDISCLAIMER":
                            // Also accepts three INI names that GetSingleSetting does not read:
                            // USEXMLFORMAT, CONVERTHEX14FORXML and CONVERTBLSPACES.
                            SetINISettingInt(settingName, (int)value);
                            break;
                        case "Re-Open Last":
                        case "ConfirmFileOps":
                        case "NoSpecsForUnusedDivs":
                        case "ProcessedFilesReadOnly":
                        case "WarnReadOnlyFiles":
                        case "HideButtonsText":
                        case "Backup Prompt SaveAll":
                        case "UseExcelApp":
                        case "KeepLastSelectedPrinter":
                            // Bools are written as text in the form of the kind already stored;
                            // see SetRegistrySetting. NoSpecsForUnusedDivs is written as given,
                            // without the inversion that SaveGeneralSettings applies, so callers
                            // pass the stored meaning.
                            SetRegistrySetting(settingName, (bool)value, registryApplicationSettings, $@"{FrontEndHive}Settings");
                            break;
                        case "Check For New UFGS":
                        case "Check For New Software":
                        case "WarnIfProcessOnlyWithPublishSelected":
                        case "WarnIfOfficeVersionNotSupported":
                            SetRegistrySetting(settingName, (int)value, registryApplicationSettings, $@"{FrontEndHive}Settings");
                            break;
                        case "UMRL Path":
                            SetRegistrySetting(settingName, value.ToString().ToLower() + "\\umrl.ref", registryApplicationSettings, $@"{FrontEndHive}Settings");
                            break;
                        case "Supp Ref Path":
                            // Appends "\supp.ref" without lower-casing; GetAll and
                            // GetSingleSetting lower-case the path when reading.
                            SetRegistrySetting(settingName, value.ToString() + "\\supp.ref", registryApplicationSettings, $@"{FrontEndHive}Settings");
                            break;
                        case "Ini Files Path":
                        case "Templates Path":
                        case "Backup Dir":
                        case "Last Used Printer":
                            // this including tempaltes path
                            SetRegistrySetting(settingName, value.ToString(), registryApplicationSettings, $@"{FrontEndHive}Settings");
                            break;
                        case "JobFoldersRGB":
                        case "MasterFoldersRGB":
                        case "SectionsRGB":
                        case "OtherDocsRGB":
                        case "PDFFilesRGB":
                        case "PrintFilesRGB":
                        case "ReportsRGB":
                        case "TableContentsRGB":
                        case "WordDocsRGB":
                        case "ExportedFilesRGB":
                            // Replaces the snapshot with the IconColors values, so existence and
                            // kind are judged against the key that is actually written.
                            registryApplicationSettings = GetApplicationSettings($@"{FrontEndHive}\IconColors").Where(y => y.Item1.Contains("RGB")).ToList();
                            SetRegistrySetting(settingName, value.ToString(), registryApplicationSettings, IconColorsSettingsHive);
                            break;
                        // settings for ExportTailoring
                        case "Color Every Other Row For Excel":
                        case "Color Every Other Row For Web":
                        case "Color Rows by Section Number For Excel":
                        case "Color Rows by Section Number For Web":
                        case "Create Comma Delimited File":
                        case "Create Excel File":
                        case "Create Web File":
                        case "Do Not Color Rows For Excel":
                        case "Do Not Color Rows For Web":
                        case "Insert Bold Lines Between Sections":
                        case "Number Of rows Per Color For Excel":
                        case "Number Of rows Per Color For Web":
                        case "Output File Name Without Extension":
                        case "Use Color For Excel":
                        case "Use Color For Web":
                            string hive = ExportTailoringOptions;
                            // Uses the same caller test as GetSingleSetting: the declaring type of
                            // the direct caller selects the submittal key, and otherwise the
                            // tailoring key is written. The snapshot is then taken from the chosen
                            // key.
                            if (new StackFrame(1).GetMethod().DeclaringType.Name == "ExportSubmittalRegisterViewModel")
                            {
                                hive = ExportSubmitalOptions;
                            }
                            registryApplicationSettings = GetApplicationSettings(hive);
                            SetRegistrySetting(settingName, value.ToString(), registryApplicationSettings, hive);
                            break;
                        //end export stuff
                        case "UserName":
                            // Accepted but not stored; reads of UserName always return the cached
                            // Windows user name.
                            break;
                        default:
                            // Thrown inside the try block, so unknown names are logged before they
                            // reach the caller.
                            throw new Exception(String.Format(SettingNotFound, settingName));
                    }

                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes all fifteen export values under the given key, using one snapshot of that key.
        /// Bool properties follow the kind rule in SetRegistrySetting, and the other values are
        /// written as their ToString text. A null settings object writes nothing, and a failure is
        /// logged and rethrown after any earlier values in the list were written.
        /// </summary>
        public void SaveExportSettings(ExportTailorSubmittalSettings applicationSetting, string hive)
        {
            var registryApplicationSettings = GetApplicationSettings(hive);

            if (applicationSetting != null)
            {
                try
                {
                    SetRegistrySetting("Color Every Other Row For Excel", applicationSetting.ColorEveryOtherRowForExcel, registryApplicationSettings, hive);
                    SetRegistrySetting("Color Every Other Row For Web", applicationSetting.ColorEveryOtherRowForWeb, registryApplicationSettings, hive);
                    SetRegistrySetting("Color Rows by Section Number For Excel", applicationSetting.ColorRowsbySectionNumberForExcel, registryApplicationSettings, hive);
                    SetRegistrySetting("Color Rows by Section Number For Web", applicationSetting.ColorRowsbySectionNumberForWeb, registryApplicationSettings, hive);
                    SetRegistrySetting("Create Comma Delimited File", applicationSetting.CreateCommaDelimitedFile, registryApplicationSettings, hive);
                    SetRegistrySetting("Create Excel File", applicationSetting.CreateExcelFile, registryApplicationSettings, hive);
                    SetRegistrySetting("Create Web File", applicationSetting.CreateWebFile, registryApplicationSettings, hive);
                    SetRegistrySetting("Do Not Color Rows For Excel", applicationSetting.DoNotColorRowsForExcel, registryApplicationSettings, hive);
                    SetRegistrySetting("Do Not Color Rows For Web", applicationSetting.DoNotColorRowsForWeb, registryApplicationSettings, hive);
                    SetRegistrySetting("Insert Bold Lines Between Sections", applicationSetting.InsertBoldLinesBetweenSections, registryApplicationSettings, hive);
                    SetRegistrySetting("Number Of rows Per Color For Excel", applicationSetting.NumberOfrowsPerColorForExcel, registryApplicationSettings, hive);
                    SetRegistrySetting("Number Of rows Per Color For Web", applicationSetting.NumberOfrowsPerColorForWeb, registryApplicationSettings, hive);
                    SetRegistrySetting("Output File Name Without Extension", applicationSetting.OutputFileNameWithoutExtension, registryApplicationSettings, hive);
                    SetRegistrySetting("Use Color For Excel", applicationSetting.UseColorForExcel, registryApplicationSettings, hive);
                    SetRegistrySetting("Use Color For Web", applicationSetting.UseColorForWeb, registryApplicationSettings, hive);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    throw;
                }
            }
        }


        /// <summary>
        ///     Gets a string from the specs intact ini
        /// </summary>
        /// <example>
        /// CSTLogWithTime=False
        /// EstimatingMode=True
        /// FASTNETWORKLOAD=1
        /// FASTPULLNOSI4COMPAT=1
        /// USEXMLFORMAT=False
        /// Templates Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Template
        /// Ini Files Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Archive
        /// Log Files Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Archive
        /// Settings File Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings
        /// BackWP8301Path=
        /// UseExcelApp=False
        /// KeepLastSelectedPrinter=False
        /// Last Used Printer=
        /// ConfirmFileOps=True
        /// CleanUnusedMasterWorkFiles=False
        /// ExOutlineMode=False
        /// </example>
        /// <param name="keyName">Key <see cref="keyName"/></param>
        /// <param name="defaultValue">Default Value</param>
        /// <returns></returns>
        public uint GetINISettingInt(string keyName, int defaultValue)
        {
            // Creates a new SgmlLibWrapper for each call and returns its GetProfileInt result.
            // Exceptions are logged and rethrown, so GetAll stops at the first INI error.
            uint value = 0;
            try
            {
                var sgmlLibWrapper = new SgmlLibWrapper();
                value = sgmlLibWrapper.GetProfileInt(keyName, defaultValue);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                throw;
            }

            return value;
        }

        /// <summary>
        ///     Sets an integer setting in the sgml.ini
        /// <remarks>
        ///     Any setting set in the ini is loaded by SpecPRO everytime its open
        /// </remarks>
        /// </summary>
        /// <example>
        /// CSTLogWithTime=False
        /// EstimatingMode=True
        /// FASTNETWORKLOAD=1
        /// FASTPULLNOSI4COMPAT=1
        /// USEXMLFORMAT=False
        /// Templates Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Template
        /// Ini Files Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Archive
        /// Log Files Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Archive
        /// Settings File Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings
        /// BackWP8301Path=
        /// UseExcelApp=False
        /// KeepLastSelectedPrinter=False
        /// Last Used Printer=
        /// ConfirmFileOps=True
        /// CleanUnusedMasterWorkFiles=False
        /// ExOutlineMode=False
        /// </example>
        /// <param name="keyName"><see cref="keyName"/></param>
        /// <param name="value"></param>
        public void SetINISettingInt(string keyName, int value)
        {
            // Uses the same new-wrapper-per-call pattern and passes the int to SetProfileInt
            // unchanged. Errors are logged and rethrown.
            try
            {
                var sgmlLibWrapper = new SgmlLibWrapper();
                sgmlLibWrapper.SetProfileInt(keyName, value);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                throw;
            }
        }

        /// <summary>
        ///     Gets a single registry setting
        /// </summary>
        /// <param name="settingName">The setting name.</param>
        /// <param name="registryHive">The hive path</param>
        /// <param name="sDefault">The sdefault</param>
        /// <remarks>
        ///     User may not have these set correctly 
        /// </remarks>
        /// <example>
        ///     BackupPromptSaveAll=True
        ///     Cfg Dir=
        ///     Check For New Software=1
        ///     Check For New UFGS=1
        ///     ConfigDir=
        ///     Font Family=Segoe UI
        ///     Font Size=12
        ///     Font Style=Regular
        ///     GridRowHeight=48
        ///     HMTL Images Path=C:\Devl\Src\UFGS\html
        ///     HideButtonsText=False
        ///     Last Used Printer=
        ///     LineSpacingHeight=16
        ///     NoSpecsForUnusedDivs=True
        ///     Output File Name Without Extension=test
        ///     ProcessedFilesReadOnly=False
        ///     Re-Open Last=System.Byte[]
        ///     Templates Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Template
        ///     UseExcelApp=False
        ///     WarnIfProcessOnlyWithPublishSelected=1
        ///     WarnReadOnlyFiles=True
        /// HKCU\Software\Specsintact\FrontEnd\Settings
        /// HKCU\Software\Specsintact\FrontEnd\IconColors
        /// HKCU\Software\Specsintact\FrontEnd\Export Tailoring Options
        /// HKCU\Software\Specsintact\FrontEnd\Export Submittal Options
        /// </example>
        public string GetSingleRegistrySetting(string settingName, string registryHive = FrontEndHive + "Settings", string sDefault = "")
        {
            // Creates a new RegistryFunctions for each call. The default key is FrontEndHive plus
            // Settings, and sDefault is passed to GetSingleKeyValue as the fallback.
            return (new RegistryFunctions().GetSingleKeyValue(registryHive, settingName, sDefault));
        }
        #region registry application settings

        /// <summary>
        ///     Get Full list of Application Settings for Front-End Only
        /// </summary>
        /// <param name="registryHive"></param>
        /// <returns></returns>
        /// <example>
        ///     BackupPromptSaveAll=True
        ///     Cfg Dir=
        ///     Check For New Software=1
        ///     Check For New UFGS=1
        ///     ConfigDir=
        ///     Font Family=Segoe UI
        ///     Font Size=12
        ///     Font Style=Regular
        ///     GridRowHeight=48
        ///     HMTL Images Path=C:\Devl\Src\UFGS\html
        ///     HideButtonsText=False
        ///     Last Used Printer=
        ///     LineSpacingHeight=16
        ///     NoSpecsForUnusedDivs=True
        ///     Output File Name Without Extension=test
        ///     ProcessedFilesReadOnly=False
        ///     Re-Open Last=System.Byte[]
        ///     Templates Path=C:\devl\src\se\auth\specspro-src\SpecsIntact\bin\x86\Debug\Settings\Template
        ///     UseExcelApp=False
        ///     WarnIfProcessOnlyWithPublishSelected=1
        ///     WarnReadOnlyFiles=True
        /// HKCU\Software\Specsintact\FrontEnd\Settings
        /// HKCU\Software\Specsintact\FrontEnd\IconColors
        /// HKCU\Software\Specsintact\FrontEnd\Export Tailoring Options
        /// HKCU\Software\Specsintact\FrontEnd\Export Submittal Options
        /// </example>
        private List<Tuple<string, object, RegistryValueKind>> GetApplicationSettings(string registryHive = FrontEndHive + "Settings")
        {
            // Returns the key's values as (name, value, kind) tuples. Callers keep this list as a
            // snapshot and search it by exact name. GetAll treats a null result as no general
            // settings.
            return new RegistryFunctions().GetKeyKind(registryHive);
        }

        /// <summary>
        ///     Gets the registry setting.
        /// </summary>
        /// <param name="registryApplicationSettings">The specs pro settings.</param>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        private Object GetRegistrySetting(List<Tuple<string, object, RegistryValueKind>> registryApplicationSettings, string key, Object defaultValue)
        {
            // First exact, case-sensitive name match. Registry value names are not case-sensitive,
            // so a name stored with different casing counts as missing here and gives the default.
            var specsProSetting = registryApplicationSettings.FirstOrDefault(y => y.Item1 == key);

            return GetRegistrySetting(specsProSetting, defaultValue);
        }

         /// <summary>
         /// Converts text to the type of defaultValue. With a bool default, text that is not
         /// numeric goes through Boolean.TryParse, which ignores case, and numeric text gives true
         /// only when it equals 1, so "2" gives false. With any other default, numeric text becomes
         /// an int and other text gives the default. Null text gives the default.
         /// </summary>
         private Object TryParse(string sSetting, Object defaultValue)
        {
            if (sSetting != null)
            {
                int iValue;
                if (defaultValue is bool)
                {
                    if (!sSetting.IsNumeric())
                    {
                        bool parsed;
                        return Boolean.TryParse(sSetting, out parsed) ? parsed : defaultValue;
                    }
                    // If int.TryParse rejects text that IsNumeric accepted, iValue stays 0 and the
                    // result is false.
                    int.TryParse(sSetting, out iValue);
                    return iValue == 1;
                }
                if (sSetting.IsNumeric())
                {
                    int.TryParse(sSetting, out iValue);
                    return iValue;
                }
            }
            return defaultValue;
        }

        /// <summary>
        ///     Gets the registry setting.
        /// </summary>
        /// <param name="registryApplicationSetting">The specs pro setting.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns></returns>
        private Object GetRegistrySetting(Tuple<string, object, RegistryValueKind> registryApplicationSetting, Object defaultValue)
        {
            // The type of the default is checked before the stored kind. A bool default goes
            // through TryParse. A DWord kind or an int default goes through int.TryParse, which
            // gives 0 on failure. Anything else returns the stored object, or the default if that
            // object is null. A missing entry returns the default unchanged.
            if (registryApplicationSetting != null)
            {
                int value;

                if (defaultValue is bool)
                {
                    return TryParse(registryApplicationSetting.Item2.ToString(), defaultValue);
                }
                // A DWord value returns an int even when the default is a string; for example,
                // DWord 1 with default string.Empty gives int 1. The ToString calls in GetAll then
                // turn it into "1".
                if (registryApplicationSetting.Item3 == RegistryValueKind.DWord || defaultValue is int)
                {
                    int.TryParse(registryApplicationSetting.Item2.ToString(), out value);
                    return value;
                }
                    return (registryApplicationSetting.Item2 ?? defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        ///     Sets the registry setting
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="registryApplicationSettings">The specs pro settings.</param>
        /// <param name="registryHive"></param>
        /// <example>
        ///     var settings = GetApplicationSettings() will get all SpecsPro Front End Registry Settings
        ///     Generally speaking anytime this gets used so will the above call to get all
        /// </example>
        private void SetRegistrySetting(string key, Object value, List<Tuple<string, object, RegistryValueKind>> registryApplicationSettings, string registryHive = FrontEndHive + "Settings")
        {
            // Looks the key up in the caller's snapshot to learn whether it exists and how it is
            // stored, turns a bool into text in that style, then adds or modifies the value. Both
            // branches write with RegistryValueKind.String. The snapshot must come from the same
            // key as registryHive, or the add-or-modify choice is made against the wrong values.
            var regFunctions = new RegistryFunctions();
            var registryApplicationSetting = registryApplicationSettings?.FirstOrDefault(y => y.Item1 == key);

            // A missing entry counts as String, so a new bool is stored as "True" or "False".
            RegistryValueKind kind = RegistryValueKind.String;
            if (registryApplicationSetting != null)
            {
                kind = registryApplicationSetting.Item3;
            }
            var setting = value.ToString();
            if (value is bool)
            {
                // A DWord entry gets "1" or "0". Other stored kinds, such as Binary, keep
                // value.ToString(), which for a bool is also "True" or "False".
                if (kind == RegistryValueKind.DWord && !setting.IsNumeric())
                {
                    setting = ((bool)value) ? "1" : "0";
                }
                if (kind == RegistryValueKind.String)
                {
                    setting = ((bool)value) ? bool.TrueString : bool.FalseString;
                }
            }

            // The choice between adding and modifying is made only from the snapshot, not from the
            // live key.
            if (registryApplicationSetting == null)
            {
                regFunctions.AddNewKeyAndValue(registryHive, key, setting, RegistryValueKind.String);
            }
            else
            {
                regFunctions.ModifyKey(registryHive, key, setting, RegistryValueKind.String);
            }
        }

        #endregion

        /// <summary>
        ///     Gets a key from the sgml.ini file.  Mostly used internally by SpecPro?
        /// </summary>
        /// <param name="keyName">Name of the key .</param>
        /// <param name="defaultValue">The default value if no setting is found</param>
        /// <returns>
        ///     <para>The setting value</para>
        /// </returns>
        private string GetINISettingString(string keyName, string defaultValue)
        {
            // String version of GetINISettingInt: a new wrapper for each call, with exceptions
            // logged and rethrown.
            var value = string.Empty;
            try
            {
                var sgmlLibWrapper = new SgmlLibWrapper();
                value = sgmlLibWrapper.GetProfileString(keyName, defaultValue);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                throw;
            }

            return value;
        }
        /// <summary>
        /// If the location of the umrl is changed by the user, move it as well as the umsl file
        /// </summary>
        /// <param name="sourceLocation"></param>
        /// <param name="targetLocation"></param>
        private bool MoveFile(string sourceLocation, string targetLocation)
        {
            // Returns true without doing anything when the two paths are the same text (compared
            // case-sensitively) or when the source file does not exist. Otherwise it returns the
            // result of MoveFileOperation, or false if that throws. SaveFileSettings depends on
            // the true result for a missing source to store a changed path.
            bool retVal = true;
            if (sourceLocation != targetLocation && File.Exists(sourceLocation))
            {
                try
                {
                    retVal = Common.NativeMethods.MoveFileOperation(sourceLocation, targetLocation);
                }
                catch (Exception ex)
                {
                    var error = ex.Message;
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Copies the files in sourceFolder that match sPattern, top level only, into destFolder.
        /// It creates destFolder if needed and overwrites files with the same name. Returns the
        /// number copied, made negative if any copy or folder step failed. For example, 4 copied
        /// and 1 failed gives -4, and all failing gives 0, the same as a missing source or an empty
        /// folder.
        /// </summary>
        private int CopyAllFiles(string sourceFolder, string destFolder, string sPattern = "*.*")
        {
            int retVal = 0;
            bool error = false;
           if (Directory.Exists(sourceFolder))
            {
                try
                {
                    if (!Directory.Exists(destFolder))
                    {
                        Directory.CreateDirectory(destFolder);
                    }
                    // Checked again, so if the folder is still missing after creation, nothing is
                    // copied and 0 is returned.
                    if (Directory.Exists(destFolder))
                    {
                        String[] files = Directory.GetFiles(sourceFolder, sPattern);
                        foreach (var f in files)
                        {
                            try
                            {
                                // A failure on one file is logged, marks the result negative and
                                // lets the loop go on to the next file.
                                File.Copy(f, Path.Combine(destFolder, Path.GetFileName(f)), true);
                                retVal += 1;
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.LogException(ex);
                                error = true;
                            }
                            
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    error = true;
                }
            }
            if (error) { retVal *= -1; }
            return retVal;
        }

        /// <summary>
        /// Gets Export Settings regarding style settings for exported reports
        /// </summary>
        /// <param name="tailorSubmittal"> Indicates if this is for Tailoring or for Submittal report settings</param>
        /// <returns></returns>
        private ExportTailorSubmittalSettings GetExportSettings(string tailorSubmittal)
        {
            // Any argument other than "Submittal" selects the tailoring key. Each stored value is
            // converted according to its name. Names not listed are ignored, and properties for
            // names that are absent keep their values from the new ExportTailorSubmittalSettings.
            var applicationSettings = new ExportTailorSubmittalSettings();

            var exportSettings = tailorSubmittal == "Submittal" ? GetApplicationSettings(ExportSubmitalOptions) : GetApplicationSettings(ExportTailoringOptions);

            foreach (var item in exportSettings)
            {
                switch (item.Item1)
                {
                    case "Color Every Other Row For Excel":
                        // Only the exact text "True" counts here, so "true" or "1" read as false.
                        // Insert Bold Lines and the two Use Color values also accept "1".
                        applicationSettings.ColorEveryOtherRowForExcel = item.Item2.ToString().Equals("True");
                        break;
                    case "Color Every Other Row For Web":
                        applicationSettings.ColorEveryOtherRowForWeb = item.Item2.ToString().Equals("True");
                        break;
                    case "Color Rows by Section Number For Excel":
                        applicationSettings.ColorRowsbySectionNumberForExcel = item.Item2.ToString().Equals("True");
                        break;
                    case "Color Rows by Section Number For Web":
                        applicationSettings.ColorRowsbySectionNumberForWeb = item.Item2.ToString().Equals("True");
                        break;
                    case "Create Comma Delimited File":
                        // Parsed as an int, with 0 on failure, so a stored "True" becomes 0.
                        applicationSettings.CreateCommaDelimitedFile = TryParseObjectAsInt(item.Item2);
                        break;
                    case "Create Excel File":
                        applicationSettings.CreateExcelFile = TryParseObjectAsInt(item.Item2);
                        break;
                    case "Create Web File":
                        applicationSettings.CreateWebFile = TryParseObjectAsInt(item.Item2);
                        break;
                    case "Do Not Color Rows For Excel":
                        applicationSettings.DoNotColorRowsForExcel = item.Item2.ToString().Equals("True");
                        break;
                    case "Do Not Color Rows For Web":
                        applicationSettings.DoNotColorRowsForWeb = item.Item2.ToString().Equals("True");
                        break;
                    case "Insert Bold Lines Between Sections":
                        applicationSettings.InsertBoldLinesBetweenSections = item.Item2.ToString().Equals("1") || item.Item2.ToString().Equals("True");
                        break;
                    case "Number Of rows Per Color For Excel":
                        // The stored text goes to ParseInt with 1 as the fallback argument.
                        applicationSettings.NumberOfrowsPerColorForExcel = item.Item2.ToString().ParseInt(1);
                        break;
                    case "Number Of rows Per Color For Web":
                        applicationSettings.NumberOfrowsPerColorForWeb = item.Item2.ToString().ParseInt(1);
                        break;
                    case "Output File Name Without Extension":
                        applicationSettings.OutputFileNameWithoutExtension = item.Item2.ToString();
                        break;
                    case "Use Color For Excel":
                        applicationSettings.UseColorForExcel = item.Item2.ToString().Equals("1") || item.Item2.ToString().Equals("True");
                        break;
                    case "Use Color For Web":
                        applicationSettings.UseColorForWeb = item.Item2.ToString().Equals("1") || item.Item2.ToString().Equals("True");
                        break;
                }
            }
            return applicationSettings;
        }

        /// <summary>
        /// Parses the value's text as an int. For example, "2" gives 2, and "True" or an empty
        /// string gives 0. A null obj throws on the ToString call.
        /// </summary>
        private int TryParseObjectAsInt(object obj)
        {
            int retVal = 0;
            if (!int.TryParse(obj.ToString(), out retVal))
            {
                retVal = 0;
            }
            return retVal;
        }
    }
}
