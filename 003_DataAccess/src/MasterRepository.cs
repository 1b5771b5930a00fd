/*
 * Keeps the current user's list of masters in the registry and reads each master's details from
 * its directory. Entries in the Masters hive are comma-separated strings: the path, then y/n flags
 * for submittal procedures, reference publications and read-only device. A value named "Default
 * Master" holds the default master's name. Entries whose directory is gone are moved to the
 * OffLineMasters hive, and GetAll moves them back first whenever the directory exists again.
 * Header details come from a fixed-width binary wmaster.hdr file in each master folder, and an
 * mf2004.hdr marker file sets or clears the VP_CSI_CURRENT view bit. The scan methods find
 * unregistered masters by looking for pull.tbl in child folders of any folder named Masters,
 * collecting them in one shared list.
 */
using Microsoft.Win32;
using Microsoft.VisualBasic;
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Adds master-specific registry, header-file and folder-scan logic on top of
    /// ProjectRepository. Pull tables, sections and extended properties are handled through
    /// inherited or separate repositories.
    /// </summary>
    public class MasterRepository : ProjectRepository, IMasterRepository
    {
        private const char VBSPACE = ' ';
        /// <summary>
        /// HKCU subkey mapping each master name to "path,flag,flag,flag". It also holds the
        /// "Default Master" value, whose data is a master name rather than a path.
        /// </summary>
        private const string MasterHive = @"Software\SpecsIntact\FrontEnd\Masters";
        /// <summary>
        /// HKCU subkey holding entries moved out of MasterHive because their directory was missing.
        /// It uses the same value format, so entries can be copied back unchanged.
        /// </summary>
        private const string OffLineMasterHive = @"Software\SpecsIntact\FrontEnd\OffLineMasters";
        /// <summary>
        /// Marker file in a master folder. Its presence, not the stored header, decides the
        /// VP_CSI_CURRENT view preference bit on read, and it is created or deleted to match that
        /// bit on write.
        /// </summary>
        private const string MF2004File = @"mf2004.hdr";
        /// <summary>
        /// Accumulator shared by SearchPath and the recursive SearchSubDir. SearchPath clears it
        /// and returns this same instance, so a list returned by one scan is emptied and refilled
        /// by the next scan.
        /// </summary>
        private List<Master> scanForMastersList = new List<Master>();

        /// <summary>Retrieve the Active Masters listed in the registry</summary>
        /// <returns>List of Masters listed in the registry</returns>
        public List<Master> GetAll()
        {
            List<Master> mastersList = new List<Master>();
            try
            {
                // Must run before the hive is read, so masters whose folders came back appear in
                // this call's result instead of the next one.
                ReconnectOffLineMasters();
                string defaultMaster = string.Empty;
                string regValue = string.Empty;
                RegistryFunctions regfcn = new RegistryFunctions();
                // A missing Masters hive leaves subkey null, and the method then returns an empty
                // list.
                RegistryKey subkey = Registry.CurrentUser.OpenSubKey(MasterHive);
                if (subkey != null)
                {
                    string[] subkeyvalues = subkey.GetValueNames();
                    foreach (string subkeyvalue in subkeyvalues)
                    {
                        // The "Default Master" value names a master instead of describing one. It
                        // is remembered here and matched after all masters are built.
                        if (subkeyvalue != "Default Master")
                        {
                            Master m = new Master
                            {
                                Name = subkeyvalue, Path = string.Empty, HasSubmittalProcedures = false, 
                                HasReferencePublications = false, IsReadOnlyDevice = false
                            };

                            regValue = regfcn.GetSingleKeyValue(MasterHive, subkeyvalue, string.Empty);
                            if (!string.IsNullOrEmpty(regValue))
                            {
                                // Example: "C:\sisgml\working\Masters\UFGS,y,n,n" gives that Path,
                                // HasSubmittalProcedures true, HasReferencePublications false and
                                // IsReadOnlyDevice false. A value with fewer than four fields
                                // throws, and the outer catch then returns the masters collected
                                // so far.
                                string[] values = regValue.Split(',');
                                m.Path = values[0];
                                m.HasSubmittalProcedures = values[1] == "y" ? true : false;
                                m.HasReferencePublications = values[2] == "y" ? true : false;
                                m.IsReadOnlyDevice = values[3] == "y" ? true : false;
                            }

                            m.IsDefaultMaster = false;
                            m.IsActive = true;
                            // Get additional properties here so they only have to be retrieved once
                            if (!string.IsNullOrEmpty(m.Path) && !Directory.Exists(m.Path))
                            {
                                DisconnectOfflineMaster(m.Name, regValue);
                            }
                            else
                            {
                                // Without a path, CreateDate stays at whatever the new Master
                                // held.
                                m.CreateDate = string.IsNullOrEmpty(m.Path) ? m.CreateDate : Directory.GetCreationTime(m.Path);
                                // Reads title, version, view preferences and similar details from
                                // wmaster.hdr once, so callers of GetAll don't reopen the header.
                                FillMasterHeaderInfo(ref m);
                                mastersList.Add(m);
                            }
                        }
                        else
                        {   // there is a default master so we can set it here
                            object val = subkey.GetValue(subkeyvalue);
                            defaultMaster = val.ToString();
                        }
                    }

                    // Runs after every entry is handled, because the default may have been
                    // disconnected in this same loop. A default naming no listed master is itself
                    // moved offline, stored as "Default Master" with the master's name as its
                    // data. ReconnectOffLineMasters restores it later.
                    if (!string.IsNullOrEmpty(defaultMaster))
                    {
                        var master = mastersList.FirstOrDefault(y => y.Name == defaultMaster);
                        if (master != null) {
                            master.IsDefaultMaster = true;
                        }
                        else
                        {
                            DisconnectOfflineMaster("Default Master", defaultMaster);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the partial list gathered so far is still sorted and
                // returned.
                ErrorLog.LogException(ex);
            }

            return mastersList.OrderBy(o => o.Name).ToList();
        }
    
        /// <summary> Retrieve masters that are in the Default Working directory but not active </summary>
        public List<Master> GetInActive()
        {
            List<Master> inActiveMasters = new List<Master>();
            try
            {
                // The active working directories are scanned, plus the fixed default folder
                // C:\sisgml\working. That folder is added only when no active directory has
                // exactly the same path string.
                WorkingDirectoryRepository repo = new WorkingDirectoryRepository();
                WorkingDirectory def = new WorkingDirectory();
                def.Name = "Default";
                def.Path = @"C:\sisgml\working";
                List<WorkingDirectory> wkDirs = repo.GetActive();

                if (!wkDirs.Any(w => w.Path == def.Path))
                {
                    wkDirs.Add(def);
                }

                foreach (WorkingDirectory wkdir in wkDirs)
                {
                    if (Directory.Exists(wkdir.Path))
                    {
                    // The trailing backslash lets the Replace below leave only the folder name.
                    // For example, "C:\sisgml\working\Masters\" with directory
                    // "C:\sisgml\working\Masters\Army" gives Name "ARMY" and an upper-cased Path.
                    string masterPath = wkdir.Path + @"\Masters\";
                        if (Directory.Exists(masterPath))
                        {
                            foreach (string directory in Directory.EnumerateDirectories(masterPath))
                            {
                                Master master = new Master();
                                master.Name = directory.Replace(masterPath, string.Empty).ToUpper();
                                master.Path = directory.ToUpper();
                                master.IsActive = false;
                                master.IsDefaultMaster = false;
                                // Only folders holding pull.tbl count as masters. A folder reached
                                // twice through duplicate working directories is added once,
                                // because name and path are compared exactly.
                                if (File.Exists(master.Path + @"\pull.tbl") && !inActiveMasters.Any(cm => cm.Name == master.Name && cm.Path == master.Path))
                                {
                                    inActiveMasters.Add(master);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return inActiveMasters;
        }

        /// <summary>Searches the path given for Masters</summary>
        /// <param name="path">directory where search should start</param>
        /// <returns>List of masters found in the given directoy</returns>
        public List<Master> SearchPath(string path)
        {
            // Each scan starts from an empty shared list, because SearchSubDir appends to the same
            // field.
            scanForMastersList.Clear();
            try
            {
                DirectoryInfo rootDir = new DirectoryInfo(path);
                FileInfo[] files = null;
                DirectoryInfo[] subDirs = null;

                if (Directory.Exists(path))
                {
                    try
                    {
                        // Failure to list children is logged and leaves subDirs null, which skips
                        // the recursive branch below.
                        subDirs = rootDir.GetDirectories();
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                    }
                    // First case: the given folder is itself a master, sitting directly inside a
                    // folder named Masters in any letter case.
                    if (rootDir.Parent != null && rootDir.Parent.Name.ToUpper() == "MASTERS")
                    {
                        files = rootDir.GetFiles("pull.tbl");

                        if (files.Count() > 0)
                        {
                            string sMasterPath = string.Empty;
                            // cut is used to strip "\NAME" from the master path. Example: for
                            // C:\WORK\MASTERS\UFGS, cut = 5; the path length is 20, so cut becomes
                            // 15 and Substring(0, 15) gives "C:\WORK\MASTERS".
                            int cut = rootDir.Name.Length + 1;

                            // GetFiles with an exact name matches at most one file per folder. The
                            // loop simply takes that file's folder, upper-cased.
                            foreach (FileInfo file in files)
                            {
                                sMasterPath = file.DirectoryName.ToString().ToUpper();
                            }
                        
                            Master master = NewMaster(rootDir, sMasterPath);

                            // The candidate is compared with registered masters by full folder
                            // path, ignoring case, before the path is trimmed. GetAll runs again
                            // for each candidate, with its registry reconnect and disconnect side
                            // effects.
                            if (!GetAll().Any(cm => string.Equals(cm.Name, master.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(cm.Path, master.Path, StringComparison.OrdinalIgnoreCase)))
                            {
                                // Found masters are flagged inactive and deleted. Their Path is
                                // replaced by the containing Masters folder, so callers receive
                                // the parent rather than the master folder.
                                master.IsDefaultMaster = false;
                                master.IsActive = false;
                                master.IsDeleted = true;
                                cut = sMasterPath.Length - cut;
                                sMasterPath = sMasterPath.Substring(0, cut);
                                master.Path = sMasterPath;
                                scanForMastersList.Add(master);
                            }
                        }
                    }
                
                    // Second case: the given folder is a Masters folder, so each child holding
                    // pull.tbl is a candidate.
                    if (rootDir.Name.ToUpper() == "MASTERS")
                    {
                        foreach (DirectoryInfo dir in subDirs)
                        {
                            try
                            {
                                // A child that can't be read is skipped. Other exceptions reach
                                // the outer catch and end the whole scan.
                                files = dir.GetFiles("pull.tbl");
                            }
                            catch (UnauthorizedAccessException)
                            {
                                // do nothing, not valid master
                                continue;
                            }
                            if (files.Count() > 0)
                            {
                                string sMasterPath = string.Empty;
                                int cut = dir.Name.Length + 1;

                                foreach (FileInfo file in files)
                                {
                                    sMasterPath = file.DirectoryName.ToString().ToUpper();
                                }

                                Master master = NewMaster(dir, sMasterPath);

                                if (!GetAll().Any(cm => string.Equals(cm.Name, master.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(cm.Path, master.Path, StringComparison.OrdinalIgnoreCase)))
                                {
                                    master.IsDefaultMaster = false;
                                    master.IsActive = false;
                                    master.IsDeleted = true;
                                    cut = sMasterPath.Length - cut;
                                    sMasterPath = sMasterPath.Substring(0, cut);
                                    master.Path = sMasterPath;
                                    scanForMastersList.Add(master);
                                }
                            }
                        }
                    }
                    else if (subDirs != null)
                    {
                        foreach (DirectoryInfo subDir in subDirs)
                        {
                            try
                            {
                                SearchSubDir(subDir);
                            }
                            catch (Exception ex)
                            {
                                ErrorLog.LogException(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return scanForMastersList;
        }

        /// <summary>
        /// Descends until it reaches a folder named Masters in any case, then tests that folder's
        /// children for pull.tbl and goes no deeper there. Exceptions are not caught here, so a
        /// failure aborts the rest of the branch up to SearchPath's per-child catch.
        /// </summary>
        private void SearchSubDir(DirectoryInfo di)
        {
            FileInfo[] files = null;
            DirectoryInfo[] subDirs = di.GetDirectories();

            if (di != null)
            {
               if (di.Name.ToUpper() == "MASTERS")
                {
                    foreach (DirectoryInfo dir in subDirs)
                    {
                        try
                        {
                            files = dir.GetFiles("pull.tbl");
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // do nothing, not valid master
                            continue;
                        }
                        if (files.Count() > 0)
                        {
                            string sMasterPath = string.Empty;
                            int cut = dir.Name.Length + 1;

                            foreach (FileInfo file in files)
                            {
                                sMasterPath = file.DirectoryName.ToString().ToUpper();
                            }

                            Master master = NewMaster(dir, sMasterPath);

                            // If it is already in the list, don't worry about adding it
                            if (!GetAll().Any(cm => string.Equals(cm.Name, master.Name, StringComparison.OrdinalIgnoreCase) && string.Equals(cm.Path, master.Path, StringComparison.OrdinalIgnoreCase)))
                            {
                                // Same trimming as in SearchPath: for example, "C:\A\MASTERS\ARMY"
                                // with cut 5 becomes "C:\A\MASTERS".
                                cut = sMasterPath.Length - cut;
                                sMasterPath = sMasterPath.Substring(0, cut);
                                master.Path = sMasterPath;
                                master.IsDefaultMaster = false;
                                master.IsActive = false;
                                master.IsDeleted = true;

                                scanForMastersList.Add(master);
                            }
                        }
                    }
                }
                else
                {
                    foreach (DirectoryInfo subDir in subDirs)
                    {
                        SearchSubDir(subDir);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an inactive, non-default master named after the folder in upper case, keeping the
        /// path exactly as passed.
        /// </summary>
        private Master NewMaster(DirectoryInfo root, string path)
        {
            return new Master()
            {
                Name = root.Name.ToUpper(),
                Path = path,
                IsActive = false,
                IsDefaultMaster = false
            };
        }

        public Master GetMaster(string name)
        {
            Master master = new Master();
            RegistryFunctions regfcns = new RegistryFunctions();
            master.Name = name;
            string regValue = regfcns.GetSingleKeyValue(MasterHive, name, "");
            var masterHdr = new MASTER_HDR_RECORD();

            // A name with no registry entry yields an inactive, read-only placeholder with an
            // empty path and the current time as creation date.
            if (string.IsNullOrEmpty(regValue))
            {
                master.Path = string.Empty;
                master.HasSubmittalProcedures = false;
                master.HasReferencePublications = false;
                master.IsReadOnlyDevice = true;
                master.IsDefaultMaster = false;
                master.IsActive = false;
                master.CreateDate = DateTime.Now;
                master.Title = string.Empty;
            }
            else
            {
                // The default is compared by exact, case-sensitive string equality with the
                // requested name.
                string defaultMaster = regfcns.GetSingleKeyValue(MasterHive, "Default Master", "");
                string[] values = regValue.Split(',');
                master.Path = values[0];
                master.HasSubmittalProcedures = values[1] == "y" ? true : false;
                master.HasReferencePublications = values[2] == "y" ? true : false;
                master.IsReadOnlyDevice = values[3] == "y" ? true : false;
                master.IsDefaultMaster = !string.IsNullOrEmpty(defaultMaster) && name.Equals(defaultMaster) ? true : false;
                master.IsActive = true;
                master.CreateDate = master.Path.GetCreationDate();
            }

            // Fills the header fields on the master and returns the raw record, whose specifier
            // fields are still needed below.
            masterHdr = FillMasterHeaderInfo(ref master);

            // Division specifiers are split across two header fields, each written with a trailing
            // '|'. Joining them restores one list. For example, "A|B|" + "C|" gives
            // ["A","B","C",""], with an empty last element.
            string specifiers = masterHdr.specifier + masterHdr.specifiers1749;
            master.DivisionSpecifiers = specifiers.Split('|');
            master.EditorSectionSwitches = GetSwitches(master, true);

            return master;
        }

        /// <summary>Retrieve a Master by the name of its directory</summary>
        /// <param name="sPath">path to master directory</param>
        public Master GetMasterByPath(string sPath)
        {
            sPath = sPath.Trim().TrimEnd('\\');
            string name = Path.GetFileName(sPath).ToUpper();
            return GetMaster(name);
        }

        /// <summary>Checks to see if the given master is connected to the registry</summary> 
        public bool IsMasterConnected(string name, string sPath = "")
        {
            bool bIsMasterConnected = false;

            try
            {
                Master master = new Master();
                RegistryFunctions regFcns = new RegistryFunctions();
                master.Name = name;
                string regValue = regFcns.GetSingleKeyValue(MasterHive, name, "");

                // Any registry value for the name counts as connected. When sPath is given, the
                // registered path must also match it, ignoring case, so a trailing backslash on
                // either side makes the result false.
                if (!string.IsNullOrEmpty(regValue))
                {
                    bIsMasterConnected = true;
                    if (!string.IsNullOrEmpty(sPath))
                    {
                        string[] values = regValue.Split(',');

                        if (!string.Equals(sPath, values[0], StringComparison.CurrentCultureIgnoreCase))
                        {
                            bIsMasterConnected = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return bIsMasterConnected;
        }

        /// <summary>Retrieve a disconnected Master given a name and path</summary>
        /// <param name="name">name of master</param>
        /// <param name="path">path to master directory</param>
        /// <returns>returns disconnected master</returns>
        public Master GetUnconnectedMaster(string name, string path)
        {
            // Builds a master from the given name and path without reading the registry. The
            // registry flags and the default and active flags are left at their Master defaults.
            Master master = new Master();
            var masterHdr = new MASTER_HDR_RECORD();
            master.Name = name;
            master.Path = path;
            master.CreateDate = master.Path.GetCreationDate();

            masterHdr = FillMasterHeaderInfo(ref master);

            string specifiers = masterHdr.specifier + masterHdr.specifiers1749;
            master.DivisionSpecifiers = specifiers.Split('|');
            master.EditorSectionSwitches = GetSwitches(master, true);

            return master;
        }

        /// <summary>
        /// Sets the properties on the master retrieved from the wmaster.hdr file in the masters 
        /// directory based on the master name & path given.  
        /// Properties retrieved: SubType, Title, version, source, SubRegFmt
        /// </summary>
        /// <param name="master">Master whose properties need to be set</param>
        /// <param name="name">Master name may have already been set, so this is optional</param>
        /// <param name="path">Master path may have already been set, so this is optional</param>
        /// <returns>Master property with filled properties</returns>
        public MASTER_HDR_RECORD FillMasterHeaderInfo(ref Master master, string name = null, string path = null)
        {
            // The name and path arguments only fill in values the master does not already have.
            MASTER_HDR_RECORD masterHdr = new MASTER_HDR_RECORD();

            if (string.IsNullOrEmpty(master.Name))
            {
                master.Name = name;
            }

            if (string.IsNullOrEmpty(master.Path))
            {
                master.Path = path;
            }

            // Without both a name and a path, the header is not read and the returned record keeps
            // its defaults. Extended properties are still deserialized below.
            if (!string.IsNullOrEmpty(master.Name) && !string.IsNullOrEmpty(master.Path))
            {
                // The name argument is used only in error titles; when it is null, GetMasterHeader
                // uses the folder name from the path instead.
                masterHdr = GetMasterHeader(name, master.Path);
                // A nonzero SubType short becomes true.
                master.SubType = Convert.ToBoolean(masterHdr.SubType);
                master.Title = masterHdr.Title;
                master.SubmittalRegisterFormat = Convert.ToInt16(masterHdr.SubRegFmt);
                master.Version = masterHdr.Version;
                master.Source = masterHdr.Source;
                master.MainSpecifier = masterHdr.pSpecifier;
                master.Comments = masterHdr.Comments;
                master.ViewPrefs = (uint)masterHdr.ViewPrefs;
                
                // The marker file overrides the stored bit: a master with mf2004.hdr always gets
                // VP_CSI_CURRENT set, and one without it always has the bit cleared.
                const uint mf2004 = (uint)VIEWPREFS.VP_CSI_CURRENT;

                if (File.Exists(master.Path + @"\mf2004.hdr"))
                {
                    master.ViewPrefs |= mf2004;
                }
                else
                {
                    master.ViewPrefs &= ~mf2004;
                }
            }

            // Runs on every call, even when the header was skipped.
            DeserializeExtendedProperties(master);

            return masterHdr;
        }

        #region IniFile

        /// <summary>
        /// Retrieve masters that are in the ini files directory
        /// </summary>
        public Dictionary<string, string> GetMastersFromIni()
        {
            ApplicationSettingRepository appSettingRepo = new ApplicationSettingRepository();
            // The ini folder comes from the "Ini Files Path" setting, and specsgml.ini inside it
            // is read.
            string iniFilesPath = appSettingRepo.GetSingleRegistrySetting("Ini Files Path", @"Software\SpecsIntact\FrontEnd\Settings", string.Empty);
            Dictionary<string, string> mastersFromIni = new Dictionary<string, string>();
            var repo = new IniRepository(iniFilesPath + @"\specsgml.ini");
            IEnumerable<string> keys = repo.GetKeys("Masters");

            foreach (string key in keys)
            {
                string masterValue = repo.GetValue(key, "Masters");
                // Dictionary.Add throws when the same key appears twice.
                mastersFromIni.Add(key, masterValue);
            }

            string masterName = repo.GetValue("DEFMSTR", "MSTRINFO");
            // The default master from DEFMSTR in the MSTRINFO section is stored under "Default
            // Master". This throws if the Masters section already contained that key.
            mastersFromIni.Add("Default Master", masterName);
            return mastersFromIni;
        }

        #endregion IniFile

        /// <summary>Add the Master to the registry</summary>
        /// <param name="master">master to add</param>
        public void AddNew(Master master)
        {
            // The helper writes the registry entry and returns its flags with a leading comma. For
            // example, ",y,n,n" becomes "y,n,n", which is split into the three flags.
            string values = CheckForSubProcandRefAddSections(master.Name, master.Path).Substring(1);
            string[] split = values.Split(',');
            master.HasSubmittalProcedures = split[0] == "y" ? true : false;
            master.HasReferencePublications = split[1] == "y" ? true : false;
            master.IsReadOnlyDevice = split[2] == "y" ? true : false;
            // The path is normalized with the same FixPath used for the registry value, so the
            // master object matches what was stored.
            master.Path = FixPath(master.Path, master.Name);
        }

        /// <summary>Add the Master to the registry</summary>
        /// <param name="name">name of master</param>
        /// <param name="path">path to the master</param>
        public void AddNew(string name, string path)
        {
            // The returned flags are discarded; only the registry write matters here.
            CheckForSubProcandRefAddSections(name, path);
        }

        /// <summary>Create a new Master based on the input master provided</summary>
        /// <param name="master">Master that needs created</param>
        public string CreateOrSaveMaster(Master master, bool bExisting)
        {
            string result = string.Empty;

            // A new master proceeds only when its folder does not exist yet. Saving an existing
            // master always proceeds.
            if (bExisting || !Directory.Exists(master.ProjectDirectory))
            {
                try
                {
                    // The folders must exist before the header is written and before AddNew probes
                    // the path for write access.
                    master.ProjectDirectory.CreateDirectory();
                    master.ProcessedFilesPath.CreateDirectory();
                    CreateWmasterHdrFile(master);
                    if (!bExisting)
                    {
                        // Only a new master gets a fresh pull table. Saving an existing master
                        // keeps its current one.
                        GenerateProjectPullTable(master.ProjectDirectory, true);
                    }
                    AddNew(master);
                    // Uses master.Path, which AddNew has just normalized through FixPath.
                    CreateMiscellaneousFiles(master.Path);
                    SerializeExtendedProperties(master);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    // An empty result means success. Any failure in the steps above, including the
                    // rethrow from CreateWmasterHdrFile, becomes a message for the user.
                    result = string.Format("We apologize, but SpecsIntact encountered an unexpected error, {0}, while attempting to create a new Master in the folder\n{1}", ex.Message, master.ProjectDirectory.Denullify());
                }
            }
            else
            {
                result = "Master path " + master.ProjectDirectory + " already exists. \n Try using a different name or reconnecting this Master instead";
            }

            return result;
        }
        
        /// <summary>
        /// Remove this Master from the registry
        /// Does not delete the master directory
        /// </summary>
        /// <param name="master"></param>
        public void Remove(Master master)
        {
            RegistryFunctions regfcns = new RegistryFunctions();
            var keys = regfcns.GetKey(MasterHive);
            var first = keys.FirstOrDefault(y => y.Key == master.Name);

            // A default KeyValuePair means no entry has that name. The StartsWith test, which is
            // case-sensitive, keeps an entry whose registered path is elsewhere from being
            // removed.
            if (!first.Equals(default(KeyValuePair<string, object>)) && first.Value.ToString().StartsWith(master.Path))
            {
                regfcns.RemoveKey(MasterHive, first.Key);
            }
        }

        /// <summary>Sets default master in the registry</summary>
        /// <param name="masterName">Name of master to make default</param>
        public void SetDefault(string name)
        {
            RegistryFunctions regfcns = new RegistryFunctions();
            var keys = regfcns.GetKey(MasterHive);
            // Writes the name as given; it is not checked against the registered masters.
            regfcns.ModifyKey(MasterHive, "Default Master", name, RegistryValueKind.String);
        }

        /// <summary>Utility for checking if the Master is the default Master</summary>
        /// <param name="master">Master to check</param>
        /// <returns>Returns true if the Master is default, false if not</returns>
        public bool IsDefaultMaster(Master master)
        {
            RegistryFunctions registry = new RegistryFunctions();
            string regValue = registry.GetSingleKeyValueOrDefault(MasterHive, "Default Master");
            // Case-sensitive comparison. A missing default gives false, because Equals with null
            // returns false.
            return master.Name.Equals(regValue);
        }

        /// <summary>Utility for checking if the Master name is the default Master</summary>
        /// <param name="master">Master to check</param>
        /// <returns>Returns true if the Master is default, false if not</returns>
        public bool IsDefaultMaster(string sMaster)
        {
            RegistryFunctions registry = new RegistryFunctions();
            string regValue = registry.GetSingleKeyValueOrDefault(MasterHive, "Default Master");
            // Same case-sensitive test as the Master overload, done on a bare name.
            return sMaster.Equals(regValue);
        }

        /// <summary>Return the Default Masters name from the registry</summary>
        /// <returns>Default Master's name</returns>
        public string GetDefaultMasterName()
        {
            string masterName = string.Empty;

            try
            {
                RegistryFunctions registry = new RegistryFunctions();
                masterName = registry.GetSingleKeyValueOrDefault(MasterHive, "Default Master");
            }
            catch (Exception ex)
            {
                // Registry errors are logged, and an empty name is returned.
                ErrorLog.LogException(ex);
            }
            return masterName;
        }
        /// <summary>
        /// Returns null when no default is set. A default that is not registered yields GetMaster's
        /// read-only placeholder rather than null.
        /// </summary>
        public Master GetDefaultMaster()
        {
            Master master = null;
            string name = GetDefaultMasterName();

            if (!string.IsNullOrEmpty(name))
            {
                master = GetMaster(name);
            }

            return master;
        }

        /// <summary>Delete the selected sections but do not delete the files</summary>
        /// <param name="master">Master that owns the sections</param>
        /// <param name="selectedSections">sections selected for deletion</param>
        public void DeleteSections(Master master, List<Section> selectedSections)
        {
            // Only the pull table in the master's sections folder is changed; the section files
            // stay on disk.
            AdjustProjectPullTable(master.SectionsPath, selectedSections, true);
        }

        #region JobOutlines

        public JOB_OTL_RECORD[] ReadJobOutline(string path)
        {
            List<JOB_OTL_RECORD> jobOutlines = new List<JOB_OTL_RECORD>() { default(JOB_OTL_RECORD) };
            return jobOutlines.ToArray();
        }

        #endregion JobOutlines

        /// <summary> Bulk add of sections or work sections </summary>
        public List<TreeItem> AddSections(List<TreeItem> sections, string path, string basetype)
        {
            // Handles Add, then Overwrite, then Add Template items, and ignores any other Action.
            // The pull table is updated with all of them, whatever errors the section repository
            // reports.
            List<TreeItem> templates = sections.Where(x => x.Action == "Add Template").ToList();
            List<TreeItem> newSections = sections.Where(x => x.Action == "Add").ToList();
            newSections.AddRange(sections.Where(x => x.Action == "Overwrite").ToList());
            newSections.AddRange(templates);
            SectionRepository repo = new SectionRepository();
            List<TreeItem> addTemplateErrors = repo.AddSections(newSections, path, basetype);
            AdjustProjectPullTable(path, newSections, true);
            return addTemplateErrors;
        }

        /// <summary> Bulk add of sections or SIDOCS from another master, working file or section from job outline </summary>
        public int AddSections(List<Section> sections, string sFromProjType, string sFromProjName, 
        string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath)
        {
            int nAdded = 0;

            try {
                // Only Add and Overwrite items are copied, and the pull table is touched only when
                // at least one section was added.
                List<Section> newSections = sections.Where(x => x.Action == "Add").ToList();
                newSections.AddRange(sections.Where(x => x.Action == "Overwrite").ToList());
                SectionRepository repo = new SectionRepository();

                nAdded = repo.AddSectionsOrSIDocs(newSections, sFromProjType, sFromProjName, sFromSecPath, sToProjType, 
                    sToProjName, sToSecPath);

                if (nAdded > 0) {
                    AdjustProjectPullTable(sToSecPath, newSections, true);
                }
            }
            catch (Exception ex) {
                // Errors are logged, and whatever count was reached before the failure is
                // returned.
                ErrorLog.LogException(ex);
            }

            return nAdded;
        }

        #region OffLineMasters

        public void AddOffLineMaster(Master master)
        {
            RegistryFunctions regfcns = new RegistryFunctions();
            regfcns.GetKey(OffLineMasterHive);
        
            master.Path = FixPath(master.Path, master.Name);
            // An offline entry is stored with fixed flags, y for both section flags and n for
            // read-only, after the path is normalized by FixPath.
            regfcns.AddNewKeyAndValue(OffLineMasterHive, master.Name, master.Path + ",y,y,n", RegistryValueKind.String);
        }

        /// <summary>
        /// Only Name and Path are filled. A "Default Master" entry is also returned, as a Master
        /// whose Path is actually a master name.
        /// </summary>
        public List<Master> GetAllOffLine()
        {
            List<Master> offlineMasters = new List<Master>();
            RegistryKey subkey = Registry.CurrentUser.OpenSubKey(OffLineMasterHive);
            if (subkey != null)
            {
                string[] subkeyvalues = subkey.GetValueNames();
                foreach (string value in subkeyvalues)
                {
                    Master m = new Master();
                    object val = subkey.GetValue(value);
                    m.Name = value;
                    string[] values = val.ToString().Split(',');
                    m.Path = values[0];
                    offlineMasters.Add(m);
                }
            }

            return offlineMasters;
        }

        private void ReconnectOffLineMasters()
        {
            RegistryFunctions regfcns = new RegistryFunctions();
            RegistryKey subkey = Registry.CurrentUser.OpenSubKey(OffLineMasterHive);
            string defMaster = string.Empty;

            if (subkey != null)
            {
                string[] subkeyvalues = subkey.GetValueNames();
                foreach (string value in subkeyvalues)
                {
                    Master m = new Master();
                    object val = subkey.GetValue(value);
                    m.Name = value;
                    string[] values = val.ToString().Split(',');
                    // For the "Default Master" entry, the first field is a master name rather than
                    // a path.
                    m.Path = values[0];

                    if (m.Name == "Default Master")
                    {
                        defMaster = m.Path;
                    }

                    // Moves the entry back only when its folder exists, copying the value string
                    // unchanged and then deleting it from the offline hive.
                    if (Directory.Exists(m.Path))
                    {
                        regfcns.AddNewKeyAndValue(MasterHive, m.Name, val, RegistryValueKind.String);
                        regfcns.RemoveKey(OffLineMasterHive, m.Name);
                    }
                }

                // Example: GetAll parked the default as "Default Master" = "UFGS". Once a master
                // named UFGS is registered again, the default value is restored in MasterHive and
                // removed from the offline hive.
                if (!string.IsNullOrEmpty(defMaster))
                {
                    //Set any default off line masters back to default if they were connected
                    RegistryKey masters = Registry.CurrentUser.OpenSubKey(MasterHive);
                    if (masters != null)
                    {
                        string[] mastervalues = masters.GetValueNames();
                        foreach (string value in mastervalues)
                        {
                            if (value == defMaster)
                            {
                                regfcns.AddNewKeyAndValue(MasterHive, "Default Master", defMaster, RegistryValueKind.String);
                                regfcns.RemoveKey(OffLineMasterHive, "Default Master");
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void DisconnectOfflineMaster(string name, object val)
        {
            RegistryFunctions regfcns = new RegistryFunctions();
            // The entry is copied to the offline hive before it is deleted from MasterHive.
            regfcns.AddNewKeyAndValue(OffLineMasterHive, name, val, RegistryValueKind.String);
            regfcns.RemoveKey(MasterHive, name);
        }

        #endregion OffLineMasters

        private string CheckForSubProcandRefAddSections(string name, string path)
        {
            RegistryFunctions regfcns = new RegistryFunctions();
            SgmlLibWrapper sectionLib = new SgmlLibWrapper();
            path = FixPath(path, name);
            // Builds the flag part, such as ",y,n,n". The third flag is read-only, so it is "y"
            // when the folder cannot be written.
            string registryValue = sectionLib.HasSubmittalProceduresSection(name, path) ? ",y" : ",n";
            registryValue += sectionLib.HasReferenceAddressSection(name, path) ? ",y" : ",n";
            registryValue += IsWritable(path) ? ",n" : ",y";
            // Registry value stored as "path,flag,flag,flag", using the FixPath-normalized path.
            regfcns.AddNewKeyAndValue(MasterHive, name, path + registryValue, RegistryValueKind.String);

            return registryValue;
        }

        #region Helpers

        /**
         * Returns true if the path can be written to by the user
         * Only used on paths to masters right now, but could expand to other items depending on need
         */
        public bool IsWritable(string sPath)
        {
            bool isWritable = false;
            try
            {
                // Probes by creating and then deleting a small file in the folder. Any exception,
                // such as access denied or a missing folder, counts as not writable.
                string tempPath = sPath + @"\temp.567890.txt";
                File.WriteAllText(tempPath, "test");
                if (File.Exists(tempPath)) {
                    isWritable = true;
                    File.Delete(tempPath);
                }
            }
            catch 
            {
                isWritable = false;
            }
            return isWritable;
        }

        public bool DeleteMaster(Master master)
        {
            bool bSuccess = false;
            if (Directory.Exists(master.Path))
            {
                try
                {
                    // The outcome of NativeMethods.DeleteFileOperation is returned as given;
                    // exceptions are logged and reported as false.
                    bSuccess = NativeMethods.DeleteFileOperation(master.Path, true);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    bSuccess = false;
                }
            }
            else
            {  // Directory Doesn't Exist so return true so we can still delete the master
                bSuccess = true;
            }
            return bSuccess;
        }
        private string FixPath(string path, string name)
        {
            // Examples for name "UFGS": "C:\W\Masters" becomes "C:\W\Masters\UFGS", and "C:\W"
            // becomes "C:\W\Masters\UFGS". "C:\W\UFGS" becomes "c:\w\Masters\UFGS", with the
            // prefix lower-cased by the Replace. The name test is a case-insensitive substring
            // match on the whole path.
            if (path.ToLower().Contains("\\masters"))
            {
                if (!path.ToLower().Contains(name.ToLower()))
                {
                    path = path + "\\" + name;
                }
            }
            else
            {
                if (!path.ToLower().Contains(name.ToLower()))
                {
                    path = path + "\\Masters\\" + name;
                }
                else
                {
                    path = path.ToLower().Replace(name.ToLower(), string.Empty);
                    path = path + "Masters\\" + name;
                }
            }

            return path;
        }

        private void CreateWmasterHdrFile(Master master)
        {
            // Fields are padded to the fixed widths GetMasterHeader reads back: Title 70, Version
            // 10, Source 22, main specifier 50, specifier 510, Comments 1024 and specifiers1749
            // 990. tDate is eight null characters.
            var masterHdr = new MASTER_HDR_RECORD
            {
                SubType = master.SubType ? (short)1 : (short)0,
                Title = master.Title != null ? (master.Title).PadRight(70) : new String(' ', 70),
                tDate = new String('\0', 8),
            };

            // An out-of-range submittal register format is reset to UFGS on the caller's master as
            // well as in the header.
            if (master.SubmittalRegisterFormat < (int)SubmittalRegister.Army || master.SubmittalRegisterFormat > (int)SubmittalRegister.UFGS)
            {
                master.SubmittalRegisterFormat = (int)SubmittalRegister.UFGS;
            }

            // Two characters, for example format 4 becomes "4 ", matching the 2-byte read.
            masterHdr.SubRegFmt = String.Format("{0} ", master.SubmittalRegisterFormat);
            masterHdr.Version = master.Version != null ? (master.Version).PadRight(10) : new String(' ', 10);
            masterHdr.Source = master.Source != null ? (master.Source).PadRight(22) : new String(' ', 22);
            masterHdr.pSpecifier = master.MainSpecifier != null ? (master.MainSpecifier).PadRight(50) : new String(' ', 50);
            // The first 17 division specifiers go here, and the rest go in specifiers1749. For
            // example, 20 specifiers give 17 here and 3 in the second field, each list ending with
            // '|'.
            masterHdr.specifier = string.Join("|", master.DivisionSpecifiers.Take(17)) + "|";
            masterHdr.specifier = masterHdr.specifier.PadRight(510);
            masterHdr.Comments = master.Comments != null ? (master.Comments).PadRight(1024) : new String(' ', 1024);
            masterHdr.ViewPrefs = (int)master.ViewPrefs;
            masterHdr.specifiers1749 = string.Join("|", master.DivisionSpecifiers.Skip(17)) + "|";
            masterHdr.specifiers1749 = masterHdr.specifiers1749.PadRight(990);

            try
            {
                string path = String.Format(@"{0}\wmaster.hdr", master.Path);
                // Uses Visual Basic file number 2. Record number -1 writes the record at the
                // current position of the newly opened file.
                FileSystem.FileOpen(2, path, OpenMode.Binary, OpenAccess.Write, OpenShare.Default);
                FileSystem.FilePut(2, masterHdr, -1);

                path = String.Format(@"{0}\{1}", master.Path, MF2004File);
                const int mf2004 = (int)VIEWPREFS.VP_CSI_CURRENT;

                // The marker file is kept in step with the bit. File.Delete does not fail when the
                // marker is absent.
                if ((masterHdr.ViewPrefs & mf2004) > 0)
                {
                    File.WriteAllText(path, "Current MasterFormat\n");
                }
                else
                {
                    File.Delete(path);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // File number 2 is always closed. The bare rethrow passes errors on to
                // CreateOrSaveMaster, which logs them.
                FileSystem.FileClose(2);
            }
        }

        private MASTER_HDR_RECORD GetMasterHeader(string name, string path)
        {
            MASTER_HDR_RECORD masterHdr = new MASTER_HDR_RECORD();
            FileStream file = null;

            // A missing folder returns the default record without touching the disk.
            if (Directory.Exists(path))
            {
                try
                {
                    file = new FileStream(path + @"\wmaster.hdr", FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
                    // An empty header file leaves every field at its default.
                    if (file.Length > 0)
                    {
                        using (var reader = new BinaryReader(file))
                        {
                            // The reader now owns the stream and disposes it, so clearing file
                            // stops the finally block from disposing it a second time.
                            file = null;
                            // The layout matches CreateWmasterHdrFile: 2+70+8+2+10+22+50+510+1024
                            // = 1698 bytes. These are followed by an optional 4-byte ViewPrefs and
                            // a 990-byte specifiers1749; a file ending early reads ViewPrefs as 0
                            // and specifiers1749 as empty.
                            masterHdr.SubType = reader.ReadInt16();
                            // Stripping nulls and trimming undoes the padding added on write.
                            masterHdr.Title = Encoding.ASCII.GetString(reader.ReadBytes(70)).Replace("\0", string.Empty).Trim();
                            masterHdr.tDate = Encoding.ASCII.GetString(reader.ReadBytes(8)).Replace("\0", string.Empty).Trim();
                            masterHdr.SubRegFmt = Encoding.ASCII.GetString(reader.ReadBytes(2)).Replace("\0", string.Empty).Trim();
                            masterHdr.Version = Encoding.ASCII.GetString(reader.ReadBytes(10)).Replace("\0", string.Empty).Trim();
                            masterHdr.Source = Encoding.ASCII.GetString(reader.ReadBytes(22)).Replace("\0", string.Empty).Trim();
                            masterHdr.pSpecifier = Encoding.ASCII.GetString(reader.ReadBytes(50)).Replace("\0", string.Empty).Trim();
                            masterHdr.specifier = Encoding.ASCII.GetString(reader.ReadBytes(510)).Replace("\0", string.Empty).Trim();
                            masterHdr.Comments = Encoding.ASCII.GetString(reader.ReadBytes(1024)).Replace("\0", string.Empty).Trim();
                            masterHdr.ViewPrefs = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadInt32() : 0;
                            masterHdr.specifiers1749 = reader.BaseStream.Position < reader.BaseStream.Length 
                                ? Encoding.ASCII.GetString(reader.ReadBytes(990)).Replace("\0", string.Empty).Trim() : string.Empty;

                            const int mf2004 = (int)VIEWPREFS.VP_CSI_CURRENT;

                            // As in FillMasterHeaderInfo, the marker file decides this bit.
                            if (File.Exists(path + @"\" + MF2004File))
                            {
                                masterHdr.ViewPrefs |= mf2004;
                            }
                            else
                            {
                                masterHdr.ViewPrefs &= ~mf2004;
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    ErrorLog.LogException(ex);
                    // A read failure returns fallback values with an error title naming the
                    // master, instead of throwing to the caller.
                    masterHdr = GetDefaultUFGSMasterHeaderValues();
                    masterHdr.Title = "ERROR: You Do Not Have Windows Permissions to Read Master " + (name == null ? Path.GetFileName(path) : name);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    masterHdr = GetDefaultUFGSMasterHeaderValues();
                    masterHdr.Title = "ERROR: Unable to Read Master " + (name == null ? Path.GetFileName(path) : name);
                }
                finally
                {
                    if (file != null) {
                        file.Dispose();
                    }
                }
            }

            return masterHdr;
        }

        /// <summary>
        /// Fallback record used when a header cannot be read: empty specifier slots separated by
        /// '|', SubRegFmt "4" and an error title.
        /// </summary>
        private MASTER_HDR_RECORD GetDefaultUFGSMasterHeaderValues()
        {
            return new MASTER_HDR_RECORD()
            {
                ViewPrefs = 1879048194,
                SubRegFmt = "4",
                SubType = 1,
                Version = string.Empty,
                Source = string.Empty,
                pSpecifier = string.Empty,
                specifier = "|||||||||||||||||",
                specifiers1749 = "||||||||||||||||||||||||||||||||||",
                Title = "ERROR READING TITLE: Could not read Master title",
                Comments = string.Empty
            };
        }

        // For Backwards compatibility with Specs.exe
        private void CreateMiscellaneousFiles(string p)
        {
            string pathNewSubFM = p + @"\newsubfm.hdr";
            string contentNewSubFM = "Using unified submital formatting - " + DateTime.Now; ;

            // The file is written only when absent, so an existing file and its timestamp line are
            // kept.
            if (!File.Exists(pathNewSubFM))
            {                
                // Closing the writer flushes the single line containing the current time.
                StreamWriter sw2 = new StreamWriter(pathNewSubFM);
                sw2.WriteLine(contentNewSubFM);
                sw2.Close();
                sw2.Dispose();
            }
        }

        #endregion Helpers
    }
}
