/*
 * Reads and writes the user's working directories as string values under one registry key. Each
 * value's name prefix (Active, Inactive or Unavailable, plus a number) encodes its state, and two
 * marker values, "Default Directory" and "DefaultUnavailable", hold the path of the default and of
 * a default that went missing. GetAll and GetActive turn those values into WorkingDirectory
 * objects. The Checkfor methods probe the disk and flip flags in place, and the Get...Msg methods
 * turn the lists they return into user text. SaveChanges writes an edited list back by deleting
 * the listed values, re-adding them renumbered and rewriting the markers, while the path checks
 * and CreateNewWorkingDirectory validate and build a folder before it is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data.Models;


namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class WorkingDirectoryRepository : IWorkingDirectoryRepository
    {
        /// <summary>
        /// Registry subkey path passed to every RegistryFunctions call; all value names read or
        /// written here live under it.
        /// </summary>
        private const string WorkingDirectoryHive = @"Software\SpecsIntact\FrontEnd\Working Directories";

        #region Dispose

        /// <summary>
        /// Disposes of the repository, suppressing finalization.
        /// </summary>
        public void Dispose()
        {
            // Nothing is held that needs releasing; Dispose(bool) is the hook a derived class can
            // override.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the repository.
        /// </summary>
        /// <param name="disposing">Whether or not the repository is being disposed.</param>
        protected virtual void Dispose(bool disposing)
        {

        }

        #endregion

        /// <summary>
        /// Builds one entry per registry value other than the two marker values, taking its state
        /// from the value name: a name beginning with "act" in any case is active and one beginning
        /// with "unavailable" is unavailable, so "Inactive3" is neither. The result is an empty
        /// list, never null, when the key lookup yields null.
        /// </summary>
        public List<WorkingDirectory> GetAll()
        {
            var returnWorkingDirectories = new List<WorkingDirectory>();
            string defaultWorkingDirectory = string.Empty;
            string defaultUnavailable = string.Empty;

            var workingDirectories = GetWorkingDirectories();
            if (workingDirectories != null)
            {
                foreach (var workingDirectory in workingDirectories)
                {
                    if (workingDirectory.Key != "Default Directory" && workingDirectory.Key != "DefaultUnavailable")
                    {
                        var wd = new WorkingDirectory();
                        wd.Name = workingDirectory.Key;
                        wd.Path = workingDirectory.Value.ToString();
                        wd.IsNew = false;
                        wd.IsDeleted = false;
                        wd.IsActive = workingDirectory.Key.ToLower().StartsWith("act", StringComparison.CurrentCultureIgnoreCase);
                        wd.IsDefaultDirectory = false;
                        wd.IsUnavailable = workingDirectory.Key.StartsWith("unavailable", StringComparison.CurrentCultureIgnoreCase);
                        returnWorkingDirectories.Add(wd);
                    }
                    else if (workingDirectory.Key == "Default Directory")
                    {
                        // Marker values are only remembered here and applied after the loop,
                        // because the entry they point to may come later in the dictionary.
                        defaultWorkingDirectory = workingDirectory.Value.ToString();
                    }
                    else
                        defaultUnavailable = workingDirectory.Value.ToString();
                }
                if (!string.IsNullOrEmpty(defaultWorkingDirectory))
                {
                    // Matching uses ordinal, case-sensitive equality, unlike GetActive; if no
                    // entry has exactly that path, no entry is flagged.
                    var workingDirectory = returnWorkingDirectories.FirstOrDefault(y => y.Path == defaultWorkingDirectory);
                    if (workingDirectory != null)
                    {
                        workingDirectory.IsDefaultDirectory = true;
                    }
                }
                // Same lookup for the missing default, setting IsDefaultUnavailable instead of
                // IsDefaultDirectory.
                if (!string.IsNullOrEmpty(defaultUnavailable))
                {
                    var workingDirectory = returnWorkingDirectories.FirstOrDefault(y => y.Path == defaultUnavailable);
                    if (workingDirectory != null)
                    {
                        workingDirectory.IsDefaultUnavailable = true;
                    }
                }
            }

            return returnWorkingDirectories;
        }

        /// <summary>
        /// Probes the disk for each active entry. A missing folder is demoted to unavailable (a
        /// lost default swaps IsDefaultDirectory for IsDefaultUnavailable) and collected, while an
        /// existing one has IsUnavailable cleared. Entries are changed in place in the caller's
        /// list.
        /// </summary>
        public List<WorkingDirectory> CheckforUnavailableDirectories(ref List<WorkingDirectory> wdList)
        {
            List<WorkingDirectory> lostDirectories = null;
            foreach (var wd in wdList)
            {
                if (wd.IsActive)
                {
                    if (Directory.Exists(wd.Path) == false)
                    {
                        // The result list is created only on the first missing folder, so the
                        // method returns null rather than an empty list when nothing is lost, and
                        // callers must null-check it.
                        if (lostDirectories == null)
                            lostDirectories = new List<WorkingDirectory>();
                        wd.IsActive = false;
                        wd.IsUnavailable = true;

                        if (wd.IsDefaultDirectory)
                        {
                            wd.IsDefaultDirectory = false;
                            wd.IsDefaultUnavailable = true;
                        }
                        lostDirectories.Add(wd);
                    }
                    else
                    {
                        wd.IsUnavailable = false;
                    }
                }
            }
            return lostDirectories;
        }

        /// <summary>
        /// Reverse of the check above: each unavailable entry whose folder exists again is
        /// reactivated in place and collected, and null is returned when none reappear.
        /// </summary>
        public List<WorkingDirectory> CheckforAvailableDirectories(ref List<WorkingDirectory> wdList)
        {
            List<WorkingDirectory> foundDirectories = null;
            foreach (var wd in wdList)
            {
                if (wd.IsUnavailable && Directory.Exists(wd.Path))
                {
                    if (foundDirectories == null)
                        foundDirectories = new List<WorkingDirectory>();
                    wd.IsActive = true;
                    wd.IsUnavailable = false;
                    // If the returning folder was the lost default, it takes the default back; the
                    // current default, if any, is cleared first so only one entry holds the flag.
                    if (wd.IsDefaultUnavailable)
                    {
                        var defaultDirectory = wdList.FirstOrDefault(y => y.IsDefaultDirectory == true);
                        if (defaultDirectory != null)
                            defaultDirectory.IsDefaultDirectory = false;
                        wd.IsDefaultDirectory = true;
                        wd.IsDefaultUnavailable = false;
                    }
                    foundDirectories.Add(wd);
                }
            }
            return foundDirectories;
        }

        /// <summary>
        /// Builds the text shown for CheckforUnavailableDirectories' result, so wdLostList must be
        /// non-null. The wording switches to plural when more than one folder is listed; for
        /// example, two lost folders give "Directories are" and "these missing Working
        /// Directories".
        /// </summary>
        public string GetUnavailableDirectoriesMsg(ref List<WorkingDirectory> wdLostList, ref List<WorkingDirectory> wdAllList, bool bMentionDefault=true)
        {
            string strMsg = string.Empty;
            bool bHasLostDefault = false;
            string sDirectory = (wdLostList.Count > 1 ? "Directories are" : "Directory is");
            strMsg = $"The following Working {sDirectory} currently unavailable:\n";
            foreach (var wd in wdLostList)
            {
                strMsg += wd.Path + "\n";
                // Passing bMentionDefault as false suppresses the default paragraph even when the
                // lost default is in the list.
                if (wd.IsDefaultUnavailable && bMentionDefault) bHasLostDefault = true;
            }
            if (bHasLostDefault)
            {
                // The named replacement is the first active entry of the full list; this method
                // only reads it and sets no flags.
                var newDefaultWd = wdAllList.FirstOrDefault(y => y.IsActive == true);
                if (newDefaultWd != null && !string.IsNullOrEmpty(newDefaultWd.Path))
                {
                    strMsg += "\nBecause the default Working Directory is unavailable, SpecsIntact has selected a new default Working Directory:\n";
                    strMsg += newDefaultWd.Path + "\n";
                }
                else
                {
                    strMsg += "\nBecause no Working Directory is available, you will need to select a new default Working Directory\n";
                }
            }
            if (wdLostList.Count > 1)
            {
                strMsg += "\nSpecsIntact will check for these missing Working Directories the next time it starts, and will reactivate them if they become available.";
            }
            else
            {
                strMsg += "\nSpecsIntact will check for this missing Working Directory the next time it starts, and will reactivate it if it becomes available.";
            }

            return strMsg;
        }

        /// <summary>
        /// Builds the text for CheckforAvailableDirectories' result, and null or empty input yields
        /// an empty string. When a returned folder regained the default, a single folder gets "This
        /// will be your new default", while several name the default's path. If several carry the
        /// flag, the last one listed is named.
        /// </summary>
        public string GetNowAvailableDirectoriesMsg(ref List<WorkingDirectory> wdFoundList)
        {
            string strMsg = string.Empty;
            if (wdFoundList != null && wdFoundList.Count > 0)
            {
                string strWD = string.Empty;

                string sDirectory = (wdFoundList.Count > 1 ? "Directories are" : "Directory is");
                strMsg = $"The following formerly unavailable Working {sDirectory} available again, and ready for use:\n";
                foreach (var wd in wdFoundList)
                {
                    strMsg += wd.Path + "\n";
                    if (wd.IsDefaultDirectory)
                    {
                        strWD = wd.Path;
                    }
                }
                if (strWD != string.Empty)
                {
                    if (wdFoundList.Count > 1)
                        strMsg += "\nYour new default Working Directory is: " + strWD + ".\n";
                    else
                        strMsg += "\nThis will be your new default Working Directory.\n";
                }
                strMsg += "\nYou may view or change Working Directories by accessing the Working Directory dialog, available from the Setup menu or from the toolbar.";
            }
            return strMsg;
        }

        /// <summary>
        /// Like GetAll, but keeps only values whose name begins with "act" in any case, so inactive
        /// and unavailable entries are dropped, and IsUnavailable and IsDefaultUnavailable are not
        /// assigned. The default marker is matched case-insensitively under the current culture.
        /// </summary>
        public List<WorkingDirectory> GetActive()
        {
            var returnWorkingDirectories = new List<WorkingDirectory>();
            string defaultWorkingDirectory = string.Empty;

            var workingDirectories = GetWorkingDirectories();
            if (workingDirectories != null)
            {
                foreach (var workingDirectory in workingDirectories)
                {
                    // The DefaultUnavailable marker needs no separate branch here, because its
                    // name does not begin with "act" and is skipped.
                    if (workingDirectory.Key != "Default Directory")
                    {
                        if (workingDirectory.Key.ToLower().StartsWith("act", StringComparison.CurrentCultureIgnoreCase))
                        {
                            var wd = new WorkingDirectory();
                            wd.Name = workingDirectory.Key;
                            wd.Path = workingDirectory.Value.ToString();
                            wd.IsNew = false;
                            wd.IsDeleted = false;
                            wd.IsActive = workingDirectory.Key.ToLower().StartsWith("act", StringComparison.CurrentCultureIgnoreCase);
                            wd.IsDefaultDirectory = false;
                            returnWorkingDirectories.Add(wd);
                        }
                    }
                    else
                    {
                        defaultWorkingDirectory = workingDirectory.Value.ToString();
                    }
                }

                if (!string.IsNullOrEmpty(defaultWorkingDirectory))
                {
                    var workingDirectory = returnWorkingDirectories.FirstOrDefault(y => y.Path.Equals(defaultWorkingDirectory, StringComparison.CurrentCultureIgnoreCase));
                    if (workingDirectory != null)
                    {
                        workingDirectory.IsDefaultDirectory = true;
                    }
                }
            }

            return returnWorkingDirectories;
        }

        /// <summary>
        /// Starts from a fresh WorkingDirectory, but FirstOrDefault replaces it with null when no
        /// active entry is marked default, so callers can receive null.
        /// </summary>
        public WorkingDirectory GetDefault()
        {
            WorkingDirectory retVal = new WorkingDirectory();
            var active = GetActive();
            if (active != null)
            {
                retVal = active.FirstOrDefault(y => y.IsDefaultDirectory == true);
            }
            return retVal;
        }

        /// <summary>
        /// Returns an empty string when GetDefault finds no default.
        /// </summary>
        public string GetDefaultPath()
        {
            string dfltPath = string.Empty;
            var wd = GetDefault();
            if (wd != null)
                dfltPath = wd.Path;
            return dfltPath;
        }

        /// <summary>
        /// Counts the same active values GetActive would return without building objects. Any
        /// exception is logged and the count reached so far is returned, which is 0 if the read
        /// itself failed.
        /// </summary>
        public int CountActive()
        {
            int count = 0;
            try
            {
                var workingDirectories = GetWorkingDirectories();
                if (workingDirectories != null)
                {
                    foreach (var workingDirectory in workingDirectories)
                    {
                        if (workingDirectory.Key != "Default Directory")
                        {
                            if (workingDirectory.Key.ToLower().StartsWith("act", StringComparison.CurrentCultureIgnoreCase))
                                count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return count;
        }

        /// <summary>
        /// Writes the path as a new string value named by its state prefix plus the next free
        /// number. With Active0 and Active2 present the new name is Active3; with none present,
        /// highestNumberUsed stays -1 and the name is Active0. Unavailable takes precedence over
        /// isActive, and the entry's own Name is neither used nor updated.
        /// </summary>
        public void AddNew(WorkingDirectory workingDirectory, bool isActive = true, bool unavailable = false)
        {
            var registryFunctions = new RegistryFunctions();
            string keyName = string.Empty;
            string startsWithValue = unavailable ? "Unavailable" : isActive ? "Active" : "Inactive";

            var key = registryFunctions.GetKey(WorkingDirectoryHive);
            int highestNumberUsed = -1;
            // StartsWith here is culture-sensitive and case-sensitive, so "Inactive1" is not
            // counted under the "Active" prefix. Convert.ToInt32 throws if a matching name's
            // remainder is not a number.
            foreach (var existingKey in key.Where(y => y.Key.StartsWith(startsWithValue)))
            {
                int keyNumber = Convert.ToInt32(existingKey.Key.Replace(startsWithValue, string.Empty));
                if (keyNumber > highestNumberUsed)
                {
                    highestNumberUsed = keyNumber;
                }
            }
            keyName = string.Format("{0}{1}", startsWithValue, ++highestNumberUsed);

            registryFunctions.AddNewKeyAndValue(WorkingDirectoryHive, keyName, workingDirectory.Path, RegistryValueKind.String);
        }

        /// <summary>
        /// Deletes the registry value whose name equals the entry's Name exactly; an entry with no
        /// matching value is ignored.
        /// </summary>
        public void Remove(WorkingDirectory workingDirectory)
        {
            var registryFunctions = new RegistryFunctions();

            var registryKeyValue = registryFunctions.GetKey(WorkingDirectoryHive);
            var registryKVPair = registryKeyValue.FirstOrDefault(y => y.Key == workingDirectory.Name);
            // FirstOrDefault returns the default pair (null key, null value) when nothing matches,
            // so comparing against it detects the miss.
            if (!registryKVPair.Equals(default(KeyValuePair<string, object>)))
            {
                registryFunctions.RemoveKey(WorkingDirectoryHive, registryKVPair.Key);
            }
        }

        /// <summary>
        /// Rewrites the whole key from the given list. Values named by the list are deleted,
        /// non-deleted entries are re-added grouped as active, inactive and unavailable (renumbered
        /// from 0 per prefix), and then both marker values are rewritten. Any exception is logged
        /// and swallowed, so a failure can leave the key partly rewritten.
        /// </summary>
        public void SaveChanges(List<WorkingDirectory> workingDirectoryList)
        {
            try
            {
                // These queries are deferred and run when enumerated. They read the in-memory
                // list, which RemoveAll leaves unchanged. Sorting the default first makes it
                // Active0 with the rest following by path, and the unavailable group likewise puts
                // the lost default first.
                var activeWDs = workingDirectoryList.Where(y => y.IsDeleted == false).Where(y => y.IsActive == true).OrderByDescending(y => y.IsDefaultDirectory).ThenBy(y => y.Path);
                // An entry that is both inactive and unavailable lands only in the unavailable
                // group.
                var inactiveWDs = workingDirectoryList.Where(y => y.IsDeleted == false).Where(y => y.IsActive == false && y.IsUnavailable == false).OrderBy(y => y.Path);
                var unavailableWDs = workingDirectoryList.Where(y => y.IsDeleted == false).Where(y => y.IsUnavailable == true).OrderByDescending(y => y.IsDefaultUnavailable).ThenBy(y => y.Path);

                RemoveAll(workingDirectoryList); 

                foreach (var wd in activeWDs)
                {
                    AddNew(wd, isActive: true, unavailable: false);
                }

                foreach (var wd in inactiveWDs)
                {
                    AddNew(wd, isActive: false, unavailable: false);
                }

                foreach (var wd in unavailableWDs)
                {
                    AddNew(wd, false, true);
                }

                // If no active entry is flagged default, the first in sort order (lowest path) is
                // promoted, and the flag is also set on the caller's object.
                var defaultWorkingDirectory = activeWDs.FirstOrDefault(y => y.IsDefaultDirectory == true);
                if (defaultWorkingDirectory == null)
                {
                    defaultWorkingDirectory = activeWDs.FirstOrDefault();
                    if (defaultWorkingDirectory != null)
                    {
                        defaultWorkingDirectory.IsDefaultDirectory = true;
                    }
                }
                if (defaultWorkingDirectory != null)
                    SetDefault(defaultWorkingDirectory);

                // Rewrites or clears the DefaultUnavailable marker; it is removed when no
                // unavailable entry carries IsDefaultUnavailable.
                defaultWorkingDirectory = unavailableWDs.Any() ? unavailableWDs.FirstOrDefault(y => y.IsDefaultUnavailable == true) : null;
                SetDefaultUnavailable(defaultWorkingDirectory);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Overwrites the "Default Directory" marker with the entry's path; this does not add the
        /// entry as a numbered working directory value.
        /// </summary>
        public void SetDefault(WorkingDirectory workingDirectory)
        {
            var registryFunctions = new RegistryFunctions();

            registryFunctions.AddNewKeyAndValue(WorkingDirectoryHive, "Default Directory", workingDirectory.Path, RegistryValueKind.String);
        }

        /// <summary>
        /// Passing null deletes the DefaultUnavailable marker; otherwise the marker is set to the
        /// entry's path.
        /// </summary>
        public void SetDefaultUnavailable(WorkingDirectory workingDirectory = null)
        {
            var registryFunctions = new RegistryFunctions();
            if (workingDirectory == null)
            {
                registryFunctions.RemoveKey(WorkingDirectoryHive, "DefaultUnavailable");
            }
            else
            {
                registryFunctions.AddNewKeyAndValue(WorkingDirectoryHive, "DefaultUnavailable", workingDirectory.Path, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Creates the SpecsIntactWD folder under the user's Documents folder with its subfolders,
        /// registers it as a new Active value and points the default marker at it. Returns true
        /// unless an exception was thrown along the way, which is logged.
        /// </summary>
        public bool CreateNewDefaultWorkingDirectory()
        {
            bool bRetVal = false;
            try
            {
                var UserDocs = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString();
                string workingDir = UserDocs + "\\" + "SpecsIntactWD";

                CreateNewWorkingDirectory(workingDir);

                WorkingDirectory wd = new WorkingDirectory();
                wd.Path = workingDir;
                wd.IsActive = true;
                wd.IsDefaultDirectory = true;

                this.AddNew(wd);
                this.SetDefault(wd);

                bRetVal = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return bRetVal;
        }

        /// <summary>
        /// Creates the folder and its Jobs, Masters, Template, Template\wSection and
        /// Template\wFormat subfolders, skipping any that already exist, so it can be rerun on a
        /// partly built directory. Any exception makes it return false and leaves folders created
        /// before the failure in place.
        /// </summary>
        public bool CreateNewWorkingDirectory(string path)
        {
            bool retval = true;
            string folderpath = string.Empty;
            try
            {
                // make new folders in the new working directory
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                folderpath = path + "\\" + "Jobs";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                folderpath = path + "\\" + "Masters";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                folderpath = path + "\\" + "Template";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                folderpath = path + "\\" + "Template" + "\\" + "wSection";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
                folderpath = path + "\\" + "Template" + "\\" + "wFormat";
                if (!Directory.Exists(folderpath))
                {
                    Directory.CreateDirectory(folderpath);
                }
            }
            catch
            {
                retval = false;
            }
            return retval;
        }

        /// <summary>
        /// Returns the first validation message, or an empty string when the folder may be used.
        /// The drive-root test gets the raw path, so a trailing backslash counts toward its length.
        /// The nesting test gets the path with trailing backslashes removed and lowercased.
        /// </summary>
        public string CheckIfNestedOrRoot(string workingDir)
        {
            string strError = string.Empty;

            string wdPathToTest = workingDir.TrimEnd(
                new char[] { '\\' }).ToLower();

            if (string.IsNullOrEmpty(strError))
            {
                // root of drive
                strError = CheckIfDriveRoot(workingDir);
                if (!string.IsNullOrEmpty(strError))
                    return strError;
            }

            if (string.IsNullOrEmpty(strError))

            {
                strError = CheckIfNestedInOrAroundWorkingDirectory(wdPathToTest);
            }
            return strError;
        }

        /// <summary>
        /// Rejects any path containing "onedrive" anywhere in any case; for example,
        /// D:\Work\OneDriveBackup also matches. Returns an empty string otherwise.
        /// </summary>
        public string CheckForOneDrive(string workingDir)
        {
            string sMessage = string.Empty;
            if (workingDir.TrimEnd(new char[] { '\\' }).ToLower().Contains("onedrive"))
            {
                sMessage = "Due to conflicts between SpecsIntact and Microsoft OneDrive, you cannot add a Working Directory to a folder under Microsoft OneDrive.\n\nPlease select a folder outside of OneDrive.";
            }
            return sMessage;
        }

        /// <summary>
        /// Single read point for the registry key; returns whatever RegistryFunctions.GetKey
        /// yields, which the callers here null-check before use.
        /// </summary>
        private Dictionary<string, object> GetWorkingDirectories()
        {
            var registryFunctions = new RegistryFunctions();
            return registryFunctions.GetKey(WorkingDirectoryHive);
        }

        /// <summary>
        /// Deletes the registry values named by the given entries (all current entries when null is
        /// passed) and the DefaultUnavailable marker; the "Default Directory" marker is not deleted
        /// here.
        /// </summary>
        private void RemoveAll(List<WorkingDirectory> workingDirectories = null)
        {
            if (workingDirectories == null)
                workingDirectories = this.GetAll();
            foreach (var workingDirectory in workingDirectories)
            {
                this.Remove(workingDirectory);
            }
            SetDefaultUnavailable();
        }

        /// <summary>
        /// Treats any path of three characters or fewer as a drive root, such as "C:\" (3) or "C:"
        /// (2), while "C:\a" (4) passes.
        /// </summary>
        private string CheckIfDriveRoot(string wdPathToTest) // is it root of drive?
        {
            string strError = string.Empty;
            if (wdPathToTest.Length <= 3)
            {
                strError = "You cannot add a Working Directory at the root of a drive";
            }
            return strError;
        }

        /// <summary>
        /// Compares against every registered entry, including inactive and unavailable ones, and
        /// stops at the first conflict. A conflict is an exact match, the new path inside an
        /// existing one, or an existing one inside the new path.
        /// </summary>
        private string CheckIfNestedInOrAroundWorkingDirectory(string wdPathToTest)
        {
            string strError = string.Empty;
            wdPathToTest = wdPathToTest.ToLower();

            foreach (var wd in this.GetAll())
            {
                if (wdPathToTest.Equals(wd.Path.ToLower()))
                {
                    // The activation hint is added only when the existing entry is not active.
                    string sActive = (wd.IsActive) ? string.Empty : "\n\nYou can activate it by checking the box next to it.";
                    strError = string.Format("SpecsIntact is already using this folder as a Working Directory:\n{0}{1}", wdPathToTest, sActive);
                    break;
                }
                else if (wdPathToTest.StartsWith(wd.Path.ToLower().TrimEnd('\\') + Path.DirectorySeparatorChar))
                {
                    strError = string.Format("SpecsIntact cannot create Working Directory:\n{0}\n\nIt is nested inside an existing SpecsIntact Working Directory:\n{1}", wdPathToTest, wd.Path.ToLower());
                    break;
                }
                else if (wd.Path.ToLower().StartsWith(wdPathToTest + Path.DirectorySeparatorChar))
                {
                    strError = string.Format("SpecsIntact cannot create Working Directory:\n{0}\n\nNested inside it is an existing SpecsIntact Working Directory:\n{1}", wdPathToTest, wd.Path.ToLower());
                    break;
                }
            }
            return strError;
        }
    }
}
