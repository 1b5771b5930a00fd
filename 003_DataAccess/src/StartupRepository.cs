/*
 * Creates and reads the per-user registry settings the front end starts from, and does related
 * file-system work: window geometry, the update-check version files, the staged master download,
 * the supp.ref file location, installed program versions and copying template archives into
 * AppData. Most public methods make their own RegistryFunctions object and work on paths under the
 * FrontEnd hive built from the constants below, so the registry is the only state they share.
 * CheckForSettings is meant to run first, since it creates the subkeys and seeds the default
 * values that the getters read. Failures in the network, file and registry paths are mostly logged
 * through ErrorLog and turned into default return values rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.IO.Compression;
using Lorvavex.Solveno.SIExplorer.Common;
using System.Runtime.InteropServices;
using System.Diagnostics;


namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Holds no fields besides constants, so instances are interchangeable; each call reads the
    /// registry again rather than caching anything.
    /// </summary>
    public class StartupRepository : IStartupRepository, IDisposable
    {
        /// <summary>
        /// Names of the three editor profile values that ResetEditorViewRevisionsPrefs sets back to
        /// 1.
        /// </summary>
        private const string TagsStr = "TAGS";
        private const string NotesStr = "NOTES";
        private const string RevsStr = "REDLINING";
        /// <summary>
        /// Registry paths are relative and end in a backslash so child names can be appended
        /// directly; which root they live under is decided inside RegistryFunctions.
        /// </summary>
        private const string SpecsIntactHive = @"Software\SpecsIntact\";
        private const string FrontEndHive = SpecsIntactHive + "FrontEnd" + @"\";
        private const string StartUpRegistryHive = FrontEndHive + "StartUpSettings";
        /// <summary>
        /// App Paths key that CheckRegistryForOfficeVersion looks up under the current-user root
        /// first and the local-machine root second.
        /// </summary>
        private const string MicrosoftOfficeRegistryHive = @"Software\Microsoft\Windows\CurrentVersion\App Paths";

        /// <summary>
        /// Passes false so that the finalizer path does not call GC.SuppressFinalize;
        /// Dispose(false) does no other work.
        /// </summary>
        ~StartupRepository()
        {
            Dispose(false);
        }

        /// <summary>
        /// Seeds the settings tree without overwriting anything: each value is written only when
        /// CheckKeyExists finds it missing, so user changes survive repeated runs. Keys are created
        /// parent first (SpecsIntact, FrontEnd, then the subkeys), and the Settings, Mail, Columns
        /// and IconColors subkeys are each filled from their matching Defaults dictionary.
        /// </summary>
        public void CheckForSettings(string appPath, string version)
        {
            RegistryFunctions rf = new RegistryFunctions();

            //First, checking for main section.
            rf.AddIfNotExists(SpecsIntactHive);
            rf.AddIfNotExists(FrontEndHive);
            string regHive = FrontEndHive + "OffLineMasters";
            rf.AddIfNotExists(regHive);

            //Second, checking the settings.
            regHive = FrontEndHive + "Settings";
            rf.AddIfNotExists(regHive);

            // Each CheckKeyExists call reads the whole Settings key again, so the cost grows with
            // the number of defaults times the number of values already stored.
            foreach (KeyValuePair<string, object> item in Defaults.UnchangableFrontEndSettings)
            {
                if (!CheckKeyExists(regHive, item.Key))
                {
                    object objValue = item.Value;
                    // appPath and version replace the stored defaults only when the value is
                    // missing; an existing "SpecsIntact Version" is left unchanged by this method.
                    if (item.Key == "AppPath")
                    {
                        objValue = appPath;
                    }
                    if (item.Key == "SpecsIntact Version")
                    {
                        objValue = version;
                    }
                    rf.AddNewKeyAndValue(regHive, item.Key, objValue, RegistryValueKind.String);
                }
            }

            // An empty default value means the path has to be built at run time from APPDATA; a
            // non-empty default is written as it is.
            foreach (KeyValuePair<string, string> item in Defaults.DefaultRegistrySettings)
            {
                if (string.IsNullOrEmpty(item.Value))
                {
                    if (!CheckKeyExists(regHive, item.Key))
                    {
                        // GetDefaultFilePaths knows only four setting names; any other name with
                        // an empty default is written as an empty string.
                        string strDefaultFilePath = GetDefaultFilePaths(item.Key);
                        rf.AddNewKeyAndValue(regHive, item.Key, strDefaultFilePath, RegistryValueKind.String);
                    }
                }
                else
                {
                    if (!CheckKeyExists(regHive, item.Key))
                    {
                        rf.AddNewKeyAndValue(regHive, item.Key, item.Value, RegistryValueKind.String);
                    }
                }
            }

            //Third, check for the Mail part of the settings.
            regHive = FrontEndHive + "Mail";
            rf.AddIfNotExists(regHive);
            foreach (KeyValuePair<string, string> item in Defaults.DefaultFrontEndMail)
            {
                if (!CheckKeyExists(regHive, item.Key))
                {
                    rf.AddNewKeyAndValue(regHive, item.Key, item.Value, RegistryValueKind.String);
                }
            }

            // Columns and IconColors follow the same create-key, add-missing-values pattern as
            // Mail.
            regHive = FrontEndHive + "Columns";
            rf.AddIfNotExists(regHive);
            foreach (KeyValuePair<string, string> item in Defaults.DefaultFrontEndColumns)
            {
                if (!CheckKeyExists(regHive, item.Key))
                {
                    rf.AddNewKeyAndValue(regHive, item.Key, item.Value, RegistryValueKind.String);
                }
            }

            regHive = FrontEndHive + "IconColors";
            rf.AddIfNotExists(regHive);
            foreach (KeyValuePair<string, string> item in Defaults.DefaultIconColors)
            {
                if (!CheckKeyExists(regHive, item.Key))
                {
                    rf.AddNewKeyAndValue(regHive, item.Key, item.Value, RegistryValueKind.String);
                }
            }
        }

        /// <summary>
        /// Matches value names exactly and case-sensitively against the dictionary that GetKey
        /// returns. An empty key gives false without running the search.
        /// </summary>
        public bool CheckKeyExists(string registryHive, string keyName)
        {
            bool KeyExists = false;

            RegistryFunctions rf = new RegistryFunctions();
            Dictionary<string, object> dict = rf.GetKey(registryHive);
            if (dict.Count >= 1)
            {
                KeyExists = dict.Any(s => s.Key == keyName);
            }

            return KeyExists;
        }

        /// <summary>
        /// appPath is used as a value name under Settings, not as a file path. The stored value is
        /// returned as a string, or an empty string when the key is empty or has no value of that
        /// name.
        /// </summary>
        public string GetAppDataPath(string appPath)
        {
            string strAppDataPath = string.Empty;

            RegistryFunctions rf = new RegistryFunctions();

            string strRegPath = FrontEndHive + "Settings";
            Dictionary<string, object> dict = rf.GetKey(strRegPath);

            if (dict.Count >= 1)
            {
                var keyValue = dict.Where(s => s.Key == appPath).Select(p => new { key = p.Key, Value = p.Value }).FirstOrDefault();

                if (keyValue != null)
                {
                    strAppDataPath = keyValue.Value.ToString();
                }
            }

            return strAppDataPath;
        }

        /// <summary>
        /// Same lookup as GetAppDataPath with the fixed name "Last-Used Project"; returns an empty
        /// string when the value is not present.
        /// </summary>
        public string GetLastUsedProject()
        {
            string strLUP = string.Empty;

            RegistryFunctions rf = new RegistryFunctions();

            string strRegPath = FrontEndHive + "Settings";
            Dictionary<string, object> dict = rf.GetKey(strRegPath);

            if (dict.Count >= 1)
            {
                var keyValue = dict.Where(s => s.Key == "Last-Used Project").Select(p => new { key = p.Key, Value = p.Value }).FirstOrDefault();

                if (keyValue != null)
                {
                    strLUP = keyValue.Value.ToString();
                }
            }

            return strLUP;
        }

        /// <summary>
        /// Returns Version 0.0 when no version value is stored, so callers can compare it against
        /// another version without a null check.
        /// </summary>
        public Version GetSoftwareVersionRegistry()
        {
            RegistryFunctions rf = new RegistryFunctions();
            Version currentSoftwareVersion = new Version();

            string sRegPath = FrontEndHive + "Settings";
            string keyValue = rf.GetSingleKeyValue(sRegPath, "SpecsIntact Version", string.Empty);
            if (!string.IsNullOrEmpty(keyValue))
            {
                // A stored string that Version cannot parse, such as "abc", makes the constructor
                // throw, and this method does not catch it.
                currentSoftwareVersion = new Version(keyValue);
            }

            return currentSoftwareVersion;
        }

        /// <summary>
        /// Downloads the version-info file into tempLocation, reads only its first line as the
        /// version, deletes the file and returns null when the download fails or that line is
        /// empty.
        /// </summary>
        public Version GetSoftwareVersionWebsite(string tempLocation)
        {
            string currentWebVersionStr = null;
            Version currentWebSoftwareVersion = null;

            string fileName = Defaults.siVersionInfoFilename;
            string url = Defaults.siVersionInfoURL;
            string path;

            int nReturn = WebConnect.DownloadFile(url, fileName, tempLocation, false);
            // WebConnect.DownloadFile reports success with a positive return; zero or a negative
            // value skips the file handling and returns null.
            if (nReturn > 0)
            {
                path = Path.Combine(tempLocation, fileName);
                // ReadLines is lazy: Count() reads the file once and First() opens it again, and
                // both are finished before the File.Delete below.
                IEnumerable<string> lines = File.ReadLines(path);
                if (lines != null && lines.Count() > 0)
                {
                    currentWebVersionStr = lines.First().ToString();
                }
                // The downloaded file is deleted even when its first line is empty.
                File.Delete(path);
                if (!string.IsNullOrEmpty(currentWebVersionStr))
                {
                    currentWebSoftwareVersion = new Version(currentWebVersionStr);
                }
            }

            return currentWebSoftwareVersion;
        }

        /// <summary>
        /// Returns the update date, download URL, size text and minimum required program version
        /// for the master download. The tuple starts as now, empty, empty and 4.5.0, and that
        /// default is returned whenever the download fails or anything throws.
        /// </summary>
        public Tuple<DateTime, string, string, Version> GetUFGSVersion(string location)
        {
            DateTime updateDate = DateTime.Now;
            string downloadLoc = string.Empty;
            string sizeOfDownload = string.Empty;
            Version MasterMinimumVersion = new Version("4.5.0");

            // Built up front so the catch block and the failed-download branch can both return it
            // unchanged.
            Tuple<DateTime, string, string, Version> dateLoc = new Tuple<DateTime, string, string, Version>(updateDate, downloadLoc, sizeOfDownload, MasterMinimumVersion);

            string altFile = "False";
            try
            {
                RegistryFunctions rf = new RegistryFunctions();
                string strRegPath = FrontEndHive + "Settings";
                altFile = rf.GetSingleKeyValue(strRegPath, Defaults.siAltFileRegistryString, "False");

                // The flag is compared with the exact string "True"; any other stored text,
                // including "true", selects the normal file name. SwitchAlternateVersionFile and
                // SetAlternateVersionFile write this flag.
                string fileName = altFile == "True" ? Defaults.siVersionInfoAltFilename : Defaults.siVersionInfoFilename;
                string url = Defaults.siVersionInfoURL;

                int nReturn = WebConnect.DownloadFile(url, fileName, location, false);
                if (nReturn > 0)
                {
                    string path = Path.Combine(location, fileName);
                    string[] lines = File.ReadAllLines(path);
                    if (lines != null && lines.Count() > 0)
                    {
                        dateLoc = ParseUFGSVersion(lines);
                    }

                    //Delete the temp Update File.
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so the caller gets the default tuple or whatever
                // ParseUFGSVersion had already produced.
                ErrorLog.LogException(ex);
            }

            return dateLoc;
        }

        public Tuple<DateTime, string, string, Version> ParseUFGSVersion(IEnumerable<string> webFileStrings)
        {
            DateTime updateDate = DateTime.Now;
            string downloadLoc = string.Empty;
            string sizeOfDownload = string.Empty;
            Version MasterMinimumVersion = new Version("4.5.0");
            Version defaultMMV = MasterMinimumVersion;

            // Fewer than three lines, or null input, returns the defaults: the current time, empty
            // URL, empty size and version 4.5.0.
            if (webFileStrings != null && webFileStrings.Count() > 2)
            {
                // Replace removes only the marker text, so any space after "UFGS:" is left for
                // DateTime.TryParse, which accepts leading whitespace.
                string strUpdateDate = webFileStrings.ElementAt(1).Replace("UFGS:", string.Empty);
                downloadLoc = webFileStrings.ElementAt(2).Replace("URL:", string.Empty);
                // A date that does not parse becomes DateTime.MinValue rather than the current
                // time, so callers can tell a bad date from a missing file.
                if (!DateTime.TryParse(strUpdateDate, out updateDate))
                {
                    updateDate = DateTime.MinValue;
                }

                // SingleOrDefault throws if two lines contain "SIZE:". The marker is removed
                // together with its trailing space, for example "SIZE: 250 MB" becomes "250 MB".
                sizeOfDownload = webFileStrings.SingleOrDefault(s => s.Contains("SIZE:")).Replace("SIZE: ", string.Empty);

                // Missing SINEEDED line leaves the minimum version at 4.5.0.
                string siNeeded = webFileStrings.SingleOrDefault(s => s.Contains("SINEEDED:"));
                if (!string.IsNullOrWhiteSpace(siNeeded))
                {
                    try
                    {
                        // For example "SINEEDED: 4.6.1" gives Version 4.6.1; text that Version
                        // cannot parse is logged and the default 4.5.0 is restored.
                        MasterMinimumVersion = new Version(siNeeded.Replace("SINEEDED: ", string.Empty));
                    }
                    catch (Exception ex)
                    {
                        MasterMinimumVersion = defaultMMV;
                        ErrorLog.LogException(ex);
                    }
                }
            }

            return new Tuple<DateTime, string, string, Version>(updateDate, downloadLoc, sizeOfDownload, MasterMinimumVersion);
        }

        /// <summary>
        /// Reads the Immutable subkey and returns whether a non-empty counter value exists (Key)
        /// together with the stored retry count (Value). An unparsable or missing count gives 0.
        /// </summary>
        public KeyValuePair<bool, int> GetUserCountValue()
        {
            RegistryFunctions rf = new RegistryFunctions();
            string strRegPath = FrontEndHive + "Immutable";
            Dictionary<string, object> dict = rf.GetKey(strRegPath);
            int counterTries = 0;
            bool counter = false;

            foreach (KeyValuePair<string, object> item in dict)
            {
                switch (item.Key)
                {
                    case "SpecsIntact Counter Tries":
                        // TryParse sets counterTries to 0 when it fails, so an unreadable value
                        // resets the count seen by callers.
                        int.TryParse(item.Value.ToString(), out counterTries);
                        break;
                    case "SpecsIntact Counter":
                        // Any non-empty text counts as set; the content of the counter value is
                        // not checked.
                        if (!string.IsNullOrEmpty(item.Value.ToString()))
                        {
                            counter = true;
                        }
                        break;
                }
            }

            return new KeyValuePair<bool, int>(counter, counterTries);
        }

        /// <summary>
        /// Looks up saved geometry for a window name in StartUpSettings, falls back to the name
        /// with "Dialog" replaced by "Default", and returns "Center,Center,600,700" when neither is
        /// found. Values are four comma-separated fields.
        /// </summary>
        public string GetWindowSize(string keyName)
        {
            string strWindowSize = string.Empty;
            RegistryFunctions rf = new RegistryFunctions();
            Dictionary<string, object> dict = rf.GetKey(StartUpRegistryHive);

            if (dict.Count >= 1)
            {
                foreach (KeyValuePair<string, object> item in dict)
                {
                    if (item.Key == keyName)
                    {
                        strWindowSize = item.Value.ToString();
                    }
                }

                // The exact name comes first, so a size the user saved under a "Dialog" name wins
                // over the seeded "Default" entry.
                if (string.IsNullOrEmpty(strWindowSize))
                {
                    //Remove Dialog from KeyName
                    keyName = keyName.Replace("Dialog", "Default");

                    //Search for Default
                    foreach (KeyValuePair<string, object> item in dict)
                    {
                        if (item.Key == keyName)
                        {
                            strWindowSize = item.Value.ToString();
                        }
                    }
                }
            }
            else
            {
                // An empty StartUpSettings key is seeded with SetDefaultSizes, and the method then
                // calls itself once with the "Default" name, which now finds an entry.
                SetDefaultSizes();
                keyName = keyName.Replace("Dialog", "Default");
                strWindowSize = GetWindowSize(keyName);
            }

            // Checked after the lookups, so for this name the fixed string always replaces
            // whatever was stored, including the seeded value with spaces after its commas. It
            // applies only when keyName ends up equal to this name, either passed in directly or
            // after the "Dialog" replacement.
            if (keyName == "FindJobsMastersDefault")
                strWindowSize = "Center,Center,350,400";

            // Reached when neither the exact nor the "Default" name exists, for example when a new
            // window has no seeded entry.
            if (string.IsNullOrEmpty(strWindowSize))
            {
                strWindowSize = "Center,Center,600,700";
            }

            return strWindowSize;
        }

        /// <summary>
        /// Deletes every value in StartUpSettings, including sizes saved by the user, and then
        /// writes the seeded "Default" entries again.
        /// </summary>
        public void ResetWindowSizesToDefault()
        {
            RegistryFunctions rf = new RegistryFunctions();

            Dictionary<string, object> dict = rf.GetKey(StartUpRegistryHive);

            if (dict.Count >= 1)
            {
                foreach (KeyValuePair<string, object> item in dict)
                {
                    rf.RemoveKey(StartUpRegistryHive, item.Key);
                }
            }

            // Runs even when the key was already empty, so after this call the default entries are
            // always present unless the registry write fails inside AddToRegistry, which only
            // logs.
            SetDefaultSizes();
        }

        /// <summary>
        /// Stores the retry count as string-kind registry data; GetUserCountValue parses it back
        /// with int.TryParse.
        /// </summary>
        public void SetFailureCountValue(int valueToSave)
        {
            RegistryFunctions rf = new RegistryFunctions();
            rf.ModifyKey(@"Software\SpecsIntact\FrontEnd\Immutable", "SpecsIntact Counter Tries",
                                 valueToSave, RegistryValueKind.String);
        }

        /// <summary>
        /// Marks success by clearing the retry count and writing the counter value, which
        /// GetUserCountValue then reports as true.
        /// </summary>
        public void SetSuccessValue(string valueToSave)
        {
            RegistryFunctions rf = new RegistryFunctions();
            //Let's kill the Counter Tries, just in case, so we can start fresh next time we have to count them.
            try
            {
                // Removal failures are ignored so the counter is still written even when no retry
                // count was stored.
                rf.RemoveKey(@"Software\SpecsIntact\FrontEnd\Immutable", "SpecsIntact Counter Tries");
            }
            catch { /* Do Nothing */ }
            AddToRegistry(@"Software\SpecsIntact\FrontEnd\Immutable", "SpecsIntact Counter", valueToSave);
        }

        /// <summary>
        /// Writes through AddToRegistry, so a failed write is logged and not reported to the
        /// caller.
        /// </summary>
        public void SetWindowSize(string keyName, string keyValue)
        {
            AddToRegistry(StartUpRegistryHive, keyName, keyValue);
        }

        /// <summary>
        /// Writes one string value under Settings; failures are logged inside AddToRegistry and not
        /// returned.
        /// </summary>
        public void SaveStartupSetting(string startupKey, string startupValue)
        {
            string startUpRegistryHive = FrontEndHive + "Settings";
            AddToRegistry(startUpRegistryHive, startupKey, startupValue);
        }

        /// <summary>
        /// Flips the alternate-file flag read by GetUFGSVersion. Any stored value other than
        /// "True", or no value at all, becomes "True".
        /// </summary>
        public void SwitchAlternateVersionFile()
        {
            try
            {
                RegistryFunctions rf = new RegistryFunctions();
                var altFileString = rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siAltFileRegistryString, "False");
                // With the "False" default passed to the read, a missing value is treated as
                // "False" and so becomes "True".
                altFileString = (altFileString == "True") ? "False" : "True";
                rf.WriteOurRegistryString("FrontEnd", "Settings", Defaults.siAltFileRegistryString, altFileString);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
        }
        /// <summary>
        /// Writes "True" or "False" directly, without reading the current flag; with no argument it
        /// turns the alternate file on.
        /// </summary>
        public void SetAlternateVersionFile(bool bUseAlt = true)
        {
            try
            {
                RegistryFunctions rf = new RegistryFunctions();
                var altFileString = bUseAlt ? "True" : "False";
                rf.WriteOurRegistryString("FrontEnd", "Settings", Defaults.siAltFileRegistryString, altFileString);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the directory for UFGS downloads: the SIDownloadDir setting, else Downloads
        /// under the default working directory, else Personal\UFGSDownload when write access is
        /// refused. On an exception it logs and returns whatever path had been chosen so far.
        /// </summary>
        public string GetDefaultDownloadLocation()
        {
            string sDefaultLocation = string.Empty;
            try
            {
                RegistryFunctions rf = new RegistryFunctions();
                sDefaultLocation = rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", "SIDownloadDir", string.Empty);
                // The working-directory fallback is not written back to the registry; only the
                // Personal-folder fallback below is stored.
                if (string.IsNullOrEmpty(sDefaultLocation))
                {
                    WorkingDirectoryRepository wdr = new WorkingDirectoryRepository();
                    sDefaultLocation = (Path.Combine(wdr.GetDefault().Path, "Downloads"));
                }
                if (!Directory.Exists(sDefaultLocation))
                    Directory.CreateDirectory(sDefaultLocation);
                // HasWriteAccessToFolder only turns UnauthorizedAccessException into false; other
                // exceptions from it reach the catch below.
                if (!HasWriteAccessToFolder(sDefaultLocation))
                {
                    sDefaultLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    sDefaultLocation = Path.Combine(sDefaultLocation, "UFGSDownload");
                    // The fallback folder is recorded in SIDownloadDir but not created here, so a
                    // caller may receive a directory that does not exist yet.
                    rf.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", "SIDownloadDir", sDefaultLocation, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return sDefaultLocation;
        }

        /// <summary>
        /// Works out the state of a staged download from registry values and files: None when no
        /// download file is recorded, DownloadStarted when it is recorded but neither file exists,
        /// DownloadComplete when the zip size matches, and DownloadFailed when the size differs,
        /// the error file exists or anything throws.
        /// </summary>
        public UFGSDownloadStatus UFGSReadyToInstall(bool bResetOnError = true)
        {
            UFGSDownloadStatus nRetValue = UFGSDownloadStatus.None;
            try
            {
                RegistryFunctions rf = new RegistryFunctions();
                string sFile = rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFile, string.Empty);
                // An empty recorded path means no download was ever started, so None is returned
                // without touching the disk.
                if (sFile != string.Empty)
                {
                    nRetValue = UFGSDownloadStatus.DownloadStarted;
                    // The stored value may be a directory or the full zip path; "UFGS_M.zip" is
                    // appended only when it is not already part of it.
                    if (!sFile.Contains("UFGS_M.zip")) sFile += "\\UFGS_M.zip";
                    if (File.Exists(sFile))
                    {
                        // Defaults to failed and is upgraded only when the size check passes.
                        nRetValue = UFGSDownloadStatus.DownloadFailed;
                        string sFileSize = rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileSize, "0");
                        FileInfo downloadedFile = new FileInfo(sFile);
                        // Sizes are compared in whole 5,000,000-byte blocks rather than exactly.
                        // For example an expected 12,000,000 and an actual 11,000,000 both divide
                        // to 2 blocks and count as complete, while an actual 9,000,000 gives 1 and
                        // counts as failed. A stored size that is not a number makes
                        // Convert.ToInt64 throw, which the catch reports as failed.
                        long blockSize = 5000000L;
                        long expectedBlocks = Convert.ToInt64(sFileSize) / blockSize;
                        long actualBlocks = downloadedFile.Length / blockSize;
                        if (expectedBlocks == actualBlocks)
                            nRetValue = UFGSDownloadStatus.DownloadComplete;
                    }
                    else
                    {
                        // The error file is only looked for when the zip does not exist; it is
                        // located the same way, by appending the file name when it is missing.
                        string sErrFile = rf.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileErr, string.Empty);
                        if (!sErrFile.Contains("UFGS_M_ERR.txt")) sErrFile += "\\UFGS_M_ERR.txt";
                        if (File.Exists(sErrFile))
                        {
                            nRetValue = UFGSDownloadStatus.DownloadFailed;
                            // By default a failed download is cleared by RemoveUFGSDownload so the
                            // next attempt starts fresh; passing false keeps the files and
                            // registry values so the failure can be examined.
                            if (bResetOnError)
                                RemoveUFGSDownload(Path.GetDirectoryName(sErrFile));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a bad stored size, is reported as a failed download
                // rather than propagated.
                ErrorLog.LogException(ex);
                nRetValue = UFGSDownloadStatus.DownloadFailed;
            }
            return nRetValue;
        }
        
        /// <summary>
        /// Deletes the staged zip and error file and clears the four download registry values. path
        /// may be the directory or either file's full path.
        /// </summary>
        public void RemoveUFGSDownload(string path)
        {
            string sFile;
            // A full file path is reduced to its directory so both file names can be appended
            // below.
            if (path.Contains("UFGS_M_ERR.txt") || path.Contains("UFGS_M.zip"))
            {
                path = Path.GetDirectoryName(path);
            }
            sFile = path + "\\UFGS_M.zip";
            if (File.Exists(sFile)) File.Delete(sFile);
            sFile = path + "\\UFGS_M_ERR.txt";
            if (File.Exists(sFile)) File.Delete(sFile);
            RegistryFunctions rf = new RegistryFunctions();
            // The file, error-file and size values are set to empty strings rather than removed,
            // which UFGSReadyToInstall reads as None; the directory value is removed outright.
            rf.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFile, string.Empty, RegistryValueKind.String);
            rf.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileErr, string.Empty, RegistryValueKind.String);
            rf.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileSize, string.Empty, RegistryValueKind.String);
            // Removing SIDownloadDir makes GetDefaultDownloadLocation fall back to its computed
            // default on its next call.
            rf.RemoveKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadDir);
        }

        public bool CheckSuppRefLocation()
        {       // Checks the supp.ref location.
                // Pre: None.
                // Post: Sets either the supp.ref in the AppData or a browsed webpath.
                // Returns: True if looking for files, otherwise false.

            bool bLookForFiles = false;
            string sPersonalDir = GetAltSuppRefPath();
            RegistryFunctions rfl = new RegistryFunctions();
            string sLegacyPath = rfl.GetSingleKeyValueOrDefault(@"Software\SpecsIntact\FrontEnd\Settings", "Supp Ref Path");
            string sLegacyPrimaryPath= rfl.GetSingleKeyValueOrDefault(@"Software\SpecsIntact\FrontEnd\Settings", "Primary Supp Ref Path");
            // The companion suppAddr.ref is expected in the same directory as each supp.ref path,
            // so its path is built from the directory of each setting.
            string sLegacyFullPath = string.IsNullOrEmpty(sLegacyPath) ? string.Empty : Path.Combine(Path.GetDirectoryName(sLegacyPath), "suppAddr.ref");
            string sLegacyFullPrimaryPath = string.IsNullOrEmpty(sLegacyPrimaryPath) ? string.Empty : Path.Combine(Path.GetDirectoryName(sLegacyPrimaryPath), "suppAddr.ref");
            string sFullPersonalDir = string.IsNullOrEmpty(sPersonalDir) ? string.Empty :  Path.Combine(Path.GetDirectoryName(sPersonalDir), "suppAddr.ref");

            // First case: no primary path recorded and the legacy file exists somewhere other than
            // the personal copy. It is copied over the personal copy (the suppAddr.ref next to it
            // too), and no registry value changes.
            if (string.IsNullOrEmpty(sLegacyPrimaryPath) && File.Exists(sLegacyPath) && !sLegacyPath.PathEqualsIgnoreCase(sPersonalDir))
            {
                File.Copy(sLegacyPath, sPersonalDir, true);
                if (File.Exists(sLegacyFullPath) && !sLegacyFullPath.PathEqualsIgnoreCase(sFullPersonalDir))
                    File.Copy(sLegacyFullPath, sFullPersonalDir, true);
                return false;
            }
            else if (string.IsNullOrEmpty(sLegacyPrimaryPath) && !File.Exists(sLegacyPath) && !string.IsNullOrEmpty(sPersonalDir) && File.Exists(sPersonalDir))
            {
                // Second case: the legacy file is gone but a personal copy exists. The old path is
                // stored as the primary path and Supp Ref Path is pointed at the personal copy, so
                // a later call can take the third case if that old file comes back.
                rfl.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", "Primary Supp Ref Path", sLegacyPath, RegistryValueKind.String);
                rfl.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", "Supp Ref Path", sPersonalDir, RegistryValueKind.String);
                return true;
            }
            else if (!string.IsNullOrEmpty(sLegacyPrimaryPath) && File.Exists(sLegacyPrimaryPath))
            {
                // Third case: a recorded primary file exists again. It becomes the Supp Ref Path,
                // the primary marker is removed, and the file (and its suppAddr.ref, if present)
                // is copied over the personal copy.
                rfl.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", "Supp Ref Path", sLegacyPrimaryPath, RegistryValueKind.String);
                rfl.RemoveKey(@"Software\SpecsIntact\FrontEnd\Settings", "Primary Supp Ref Path");
                File.Copy(sLegacyPrimaryPath, sPersonalDir, true);
                if (!string.IsNullOrEmpty(sLegacyFullPrimaryPath) && File.Exists(sLegacyFullPrimaryPath) && !string.IsNullOrEmpty(sFullPersonalDir))
                    File.Copy(sLegacyFullPrimaryPath, sFullPersonalDir, true);
                // Any other combination, such as no files at all, returns false and changes
                // nothing.
                bLookForFiles = true;
            }
            return bLookForFiles;
        }

        /// <summary>
        /// Returns the major version from the App Paths registry entry, or by starting the program
        /// through its ProgID when that gives 0. 0 means neither method found a version.
        /// </summary>
        public int GetExcelVersion()
        {
            int iExcelVersion = CheckRegistryForOfficeVersion("excel.exe");
            if (iExcelVersion == 0)
                iExcelVersion = CheckVersionByType("Excel.Application");
            return iExcelVersion;
        }

        /// <summary>
        /// Same two-step lookup as GetExcelVersion, with a different executable name and ProgID.
        /// </summary>
        public int GetWordVersion()
        {
            int iWordVersion = CheckRegistryForOfficeVersion("winword.exe");
            if (iWordVersion == 0)
                iWordVersion = CheckVersionByType("Word.Application");
            return iWordVersion;
        }

        /// <summary>
        /// Copies the *.tpl and *.bak files from the default working directory's Template\Comment
        /// Archive into the user's AppData copy, once. A MoveFiles counter in the registry limits
        /// attempts. Returns true when the AppData folder already exists or every copy succeeds.
        /// </summary>
        public bool CopyChangeRequestsToAppData()
        {
            bool bReturnValue = true;
            RegistryFunctions rf = new RegistryFunctions();
            string registryChangeRequests = @"Software\SpecsIntact\FrontEnd\Change Request";
            Dictionary<string, object> dict = new Dictionary<string, object>();
            int moveFilesNumber = 0;

            #region Verify user file doesn't exist, that the template has Comment Archives, and MAX number of Move Files

            string userTemplateAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            userTemplateAppDataPath = Path.Combine(userTemplateAppDataPath, @"SpecsIntact\Template\Comment Archive");
            // An existing AppData folder is taken as a completed earlier copy and skips all the
            // work, including the counter update.
            if (Directory.Exists(userTemplateAppDataPath))
                return true;

            dict = rf.GetKey(registryChangeRequests);
            // The counter counts calls that reach the copy step. A stored "3" becomes "4", while a
            // value of 6 or more stops the method with false before anything is created.
            if (dict.Any(s => s.Key == "MoveFiles"))
            {
                moveFilesNumber = Convert.ToInt32(dict["MoveFiles"].ToString());
                if (moveFilesNumber >= 6)
                {
                    bReturnValue = false;
                    return bReturnValue;
                }
                else moveFilesNumber++;
                // Convert.ToInt32 throws on a stored value that is not a number, and this method
                // does not catch it.
                rf.AddNewKeyAndValue(registryChangeRequests, "MoveFiles", moveFilesNumber.ToString(), RegistryValueKind.String);
            }
            else
            {
                // First attempt: the counter starts at 1.
                rf.AddNewKeyAndValue(registryChangeRequests, "MoveFiles", "1", RegistryValueKind.String);
            }

            #endregion

            //Let's create the Template\Comment Archive folder in AppData.
            Directory.CreateDirectory(userTemplateAppDataPath);

            WorkingDirectoryRepository wdr = new WorkingDirectoryRepository();
            string rootPath = Path.Combine(wdr.GetDefault().Path, @"Template\Comment Archive");
            // With no source folder it is created, and the counter is set to 6 so later calls stop
            // at the limit check. The AppData folder created just above stays in place, so later
            // calls also return true at the early check.
            if (!Directory.Exists(rootPath))
            {
                Extensions.CreateDirectory(rootPath);
                rf.ModifyKey(registryChangeRequests, "MoveFiles", "6", RegistryValueKind.String);
                return false;
            }

            //Let's get all the *.tpl and *.bak
            List<string> listOfBaseFiles = Directory.GetFiles(rootPath, "*.tpl").ToList();
            listOfBaseFiles.AddRange(Directory.GetFiles(rootPath, "*.bak").ToList());

            // A TemplateRepository is made for each file; a failed copy clears the result but the
            // loop goes on with the remaining files.
            foreach (string filePath in listOfBaseFiles)
            {
                string fileName = Path.GetFileName(filePath);
                fileName = Path.Combine(userTemplateAppDataPath, fileName);
                TemplateRepository tr = new TemplateRepository();
                if (!tr.CopyTemplate(filePath, fileName))
                    bReturnValue = false;
            }

            // Any failed copy removes the whole AppData folder so the next call, within the
            // counter limit, tries the full copy again instead of finding a partial folder.
            if (!bReturnValue)
            {
                try
                {
                    Directory.Delete(userTemplateAppDataPath, true);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex.Message);
                }
            }

            return bReturnValue;
        }

        /// <summary>
        /// Writes one string value and logs only the exception message on failure, so callers such
        /// as SetWindowSize and SaveStartupSetting cannot tell that the write failed.
        /// </summary>
        public void AddToRegistry(string hive, string settingKey, string settingValue)
        {
            RegistryFunctions rf = new RegistryFunctions();
            try
            {
                rf.AddNewKeyAndValue(hive, settingKey, settingValue, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex.Message);
            }
        }

        /// <summary>
        /// Writes 17 "Default" geometry entries to StartUpSettings, each in the four-field form
        /// GetWindowSize falls back to when no "Dialog" entry exists.
        /// </summary>
        private void SetDefaultSizes()
        {
            string defaultAddSectionsDialog = "Center,Center,660,1000";
            string defaultBackupRestoreDialog = "Center,Center,660,920";
            string defaultConnectedMastersDialog = "Center,Center,650,350";
            string defaultPrintPropertiesDialog = "Center,Center,600,700";
            string defaultProjectNewDialog = "Center,Center,500,750";
            string defaultOptionsDialog = "Center,Center,400,750";
            string defaultMainWindow = "Center,Center,600,875";
            string defaultWorkingDirectoriesDialog = "Center,Center,450,600";
            string defaultRenameSectionDialog = "Center,Center,380,550";
            string defaultSIDocumentTemplatesDialog = "Center,Center,600,830";
            string defaultSectionPropertiesDialog = "Center,Center,600,800";
            string defaultExportTailoringOptionsDialog = "Center,Center,508,720";
            string defaultExportSubmittalRegisterDialog = "Center,Center,570,720";
            string defaultJobMasterDuplicationDialog = "Center,Center,260,560";
            string defaultRenameJobMasterDialog = "Center,Center,275,600";
            string defaultSearchAndReplaceDialog = "Center,Center,520,400";
            // Unlike the others, this value has spaces after its commas; GetWindowSize never
            // returns it, because it replaces the result for this name with a fixed string.
            string defaultFindJobsMastersDialog = "Center, Center, 350, 400";

            //Set the registry with default values.
            SetWindowSize("AddSectionsDefault", defaultAddSectionsDialog);
            SetWindowSize("BackupRestoreDefault", defaultBackupRestoreDialog);
            SetWindowSize("ConnectedMastersDefault", defaultConnectedMastersDialog);
            SetWindowSize("PrintPropertiesDefault", defaultPrintPropertiesDialog);
            SetWindowSize("ProjectNewDefault", defaultProjectNewDialog);
            SetWindowSize("OptionsDefault", defaultOptionsDialog);
            SetWindowSize("WorkingDirectoriesDefault", defaultWorkingDirectoriesDialog);
            SetWindowSize("RenameSectionDefault", defaultRenameSectionDialog);
            SetWindowSize("MainWindowDefault", defaultMainWindow);
            SetWindowSize("SIDocumentTemplatesDefault", defaultSIDocumentTemplatesDialog);
            SetWindowSize("SectionPropertiesDefault", defaultSectionPropertiesDialog);
            SetWindowSize("ExportTailoringOptionsDefault", defaultExportTailoringOptionsDialog);
            SetWindowSize("ExportSubmittalRegisterDefault", defaultExportSubmittalRegisterDialog);
            SetWindowSize("JobMasterDuplicationDefault", defaultJobMasterDuplicationDialog);
            SetWindowSize("RenameJobMasterDefault", defaultRenameJobMasterDialog);
            SetWindowSize("SearchAndReplaceDefault", defaultSearchAndReplaceDialog);
            SetWindowSize("FindJobsMastersDefault", defaultFindJobsMastersDialog);
        }

        /// <summary>
        /// Builds the default path under the APPDATA environment variable for the four known
        /// setting names; any other name returns an empty string.
        /// </summary>
        private string GetDefaultFilePaths(string settingName)
        {
            string filePath = string.Empty;

            string appDataPath = string.Empty;
            try
            {
                appDataPath = Environment.GetEnvironmentVariable("APPDATA");
            }
            catch
            {
                throw;
            }


            // UMRL and supp.ref settings point at files, while the INI and PDF settings point at
            // directories.
            switch (settingName)
            {
                case "UMRL Path":
                    filePath = string.Format("{0}\\SpecsIntact\\UMRL\\UMRL.REF", appDataPath);
                    break;
                case "Supp Ref Path":
                    filePath = string.Format("{0}\\SpecsIntact\\Supp_Ref\\supp.ref", appDataPath);
                    break;
                case "Ini Files Path":
                    filePath = string.Format("{0}\\SpecsIntact\\INI_Files", appDataPath);
                    break;
                case "PDF Work Path":
                    filePath = string.Format("{0}\\SpecsIntact\\PDF", appDataPath);
                    break;
            }

            return filePath;
        }

        /// <summary>
        /// Treats a successful read of the folder's access-control list as write access. Only
        /// UnauthorizedAccessException gives false; other errors, such as a missing folder,
        /// propagate to the caller.
        /// </summary>
        private bool HasWriteAccessToFolder(string folderPath)
        {
            try
            {
                // Attempt to get a list of security permissions from the folder. 
                // This will raise an exception if the path is read only or do not have access to view the permissions. 
                System.IO.Directory.GetAccessControl(folderPath);
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the full path of the personal supp.ref copy, from the "Alt Supp Ref Path"
        /// setting or AppData\SpecsIntact\Cache, creates its folder and stores the result back in
        /// the setting. Returns an empty string if the folder cannot be created.
        /// </summary>
        private string GetAltSuppRefPath()
        {
            RegistryFunctions rfl = new RegistryFunctions();
            string sPersonDir = rfl.GetSingleKeyValueOrDefault(@"Software\SpecsIntact\FrontEnd\Settings", "Alt Supp Ref Path");
            if (string.IsNullOrEmpty(sPersonDir))
            {
                // The default has no file name, unlike a stored value, so it skips the trimming
                // done in the else branch.
                sPersonDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).ToString();
                sPersonDir += "\\SpecsIntact\\Cache";
            }
            else // have a path with a file name, don't need file name, it's always supp.ref
                sPersonDir = sPersonDir.Substring(0, sPersonDir.LastIndexOf("\\"));
            try
            {
                // For example a stored "C:\Data\supp.ref" is trimmed to "C:\Data", created if
                // missing, and becomes "C:\Data\supp.ref" again below.
                if (!Directory.Exists(sPersonDir))
                        Directory.CreateDirectory(sPersonDir);
            }
            catch (Exception eCreateUserDir)
            {
                ErrorLog.LogException(eCreateUserDir);
                // An empty result tells CheckSuppRefLocation there is no personal copy; the
                // setting is not updated on this path.
                sPersonDir = string.Empty;
                return sPersonDir;
            }
            // The setting is rewritten on every successful call, even when it is unchanged.
            sPersonDir += "\\supp.ref";
            rfl.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", "Alt Supp Ref Path", sPersonDir, RegistryValueKind.String);
            return sPersonDir;
        }

        /// <summary>
        /// Reads the default value of the App Paths entry for executableName, which holds the
        /// program's full path, and returns that file's major version. Returns 0 when no entry,
        /// path or file is found.
        /// </summary>
        private int CheckRegistryForOfficeVersion(string executableName)
        {
            int regiOfficeVersion = 0;
            string programPath = string.Empty;
            RegistryKey regk = Registry.CurrentUser;
            string regKeyPath = MicrosoftOfficeRegistryHive + "\\" + executableName;

            try
            {
                // A current-user entry takes priority; the local-machine root is consulted only
                // when no current-user key exists, not when that key has an empty path.
                regk = regk.OpenSubKey(regKeyPath, false);
                if (regk != null)
                {
                    programPath = (string)regk.GetValue(string.Empty);
                    if (!string.IsNullOrEmpty(programPath))
                    {
                        regiOfficeVersion = this.GetMajorVersion(programPath);
                    }
                }
                else
                {
                    // regk is reassigned so the single Close call below releases whichever key was
                    // opened last.
                    regk = Registry.LocalMachine.OpenSubKey(regKeyPath, false);
                    if (regk != null)
                    {
                        programPath = (string)regk.GetValue(string.Empty);
                        if (!string.IsNullOrEmpty(programPath))
                        {
                            regiOfficeVersion = this.GetMajorVersion(programPath);
                        }
                    }
                }
            }
            catch (Exception eFindRegiRegiKey)
            {
                ErrorLog.LogException(eFindRegiRegiKey);
            }
            // If neither OpenSubKey call finds a key, regk is null and nothing is closed.
            if (regk != null) regk.Close();
            return regiOfficeVersion;
        }

        /// <summary>
        /// Starts the program registered under progID through COM to read its Version property.
        /// Returns 0 when the ProgID is unregistered, the object cannot be created or the version
        /// is empty.
        /// </summary>
        private int CheckVersionByType(string progID)
        {
            int iOfficeVersion = 0;
            Type typeMSOffice = Type.GetTypeFromProgID(progID);
            if (typeMSOffice != null)
            {
                try
                {
                    dynamic objOffice = Activator.CreateInstance(typeMSOffice);
                    if (objOffice != null)
                    {
                        String sVersion = objOffice.Version;
                        if (!String.IsNullOrEmpty(sVersion))
                        {
                            // The version text is converted through double, so "16.0" becomes 16;
                            // the conversion uses the current culture.
                            iOfficeVersion = Convert.ToInt32(Convert.ToDouble(sVersion));
                        }
                        // Releases the COM reference so the started process is not held alive by
                        // this object.
                        Marshal.FinalReleaseComObject(objOffice);
                    }
                }
                catch (Exception officeVersionTry)
                {
                    ErrorLog.LogException(officeVersionTry);
                }
            }
            return iOfficeVersion;
        }

        /// <summary>
        /// Returns 0 when the file does not exist, the file's major version part when it can be
        /// read, and 5 when reading the version information throws.
        /// </summary>
        private int GetMajorVersion(String path)
        {
            int iVersion = 0;
            if (File.Exists(path))
            {
                try
                {
                    FileVersionInfo getFileVersion = FileVersionInfo.GetVersionInfo(path);
                    iVersion = getFileVersion.FileMajorPart;
                }
                catch (Exception eGetProgInfo)
                {
                    ErrorLog.LogException(eGetProgInfo);
                    // The exception is logged and the fixed value 5 is returned instead of 0.
                    iVersion = 5;
                }
            }
            return iVersion;
        }
        
        /// <summary>
        /// Calls SetAnyProfileInt with each of the three names, the value 1, "section.ini" and
        /// "DESKTOP". Every call is attempted even after one fails, and the result is true only if
        /// all succeed and nothing throws.
        /// </summary>
        public bool ResetEditorViewRevisionsPrefs()
        {
            bool bRetCode = true;
            try
            {
                SgmlLibWrapper sglib = new SgmlLibWrapper();
                if (!sglib.SetAnyProfileInt(TagsStr, 1, "section.ini", "DESKTOP") )
                        bRetCode = false;
                if (!sglib.SetAnyProfileInt(NotesStr, 1, "section.ini", "DESKTOP"))
                        bRetCode = false;
                if (!sglib.SetAnyProfileInt(RevsStr, 1, "section.ini", "DESKTOP"))
                        bRetCode = false;
            }
            catch (Exception eResetEditViewRevPrefs)
            {
                ErrorLog.LogException(eResetEditViewRevPrefs);
                bRetCode = false;
            }
            return bRetCode;
        }

        #region IDisposable Support

        /// <summary>
        /// Disposing only suppresses the finalizer, since the class holds no resources of its own.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path does any work; the finalizer's call with false is a no-op.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
