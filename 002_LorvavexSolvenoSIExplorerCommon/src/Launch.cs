/*
 * Starts outside programs and waits for or reads back their results: the SIEditor.exe editor,
 * files opened through their shell association, document printing, an SIDownload.exe downloader
 * and web addresses. The editor path is found once and kept in the shared static appPath, which
 * Editor and LaunchAndWaitEditor both use. Editor search and replace passes data through registry
 * values. A caller first stores options with a SaveSettingsFor method. EditorSearchReplace or
 * ReplaceTaggedText then sets the result value to "-1", runs the editor, waits for it and reads
 * the value back. Downloads pair StartSIDownload with CheckSIDownload, which polls for the output
 * or error file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using static Lorvavex.Solveno.SIExplorer.Common.Defaults;

namespace Lorvavex.Solveno.SIExplorer.Common
{    
    public class Launch
    {
        /// <summary>
        /// Cached full path of SIEditor.exe, shared by every call in the process. Once it holds a
        /// non-empty value it is never checked or resolved again.
        /// </summary>
        private static string appPath;

        /// <summary>
        /// Starts the editor through SIShellExecute and returns without waiting. It returns true
        /// only when SIShellExecute reports success; any exception is logged and gives false. The
        /// default hWnd of IntPtr.Zero means "use the application's main window".
        /// </summary>
        public static bool Editor(string fileName = "", string editorFlags = null, IntPtr hWnd = new IntPtr())
        {
            bool returnVal = false;
            try
            {
                // The path is resolved only on the first call, or again if a previous attempt left
                // it empty.
                if (String.IsNullOrEmpty(appPath))
                {
                    appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SIEditor.exe");
                    if (!File.Exists(appPath))
                    {
                        // Clearing the path makes the registry fallback below run instead of
                        // caching a path to a missing file.
                        appPath = string.Empty;
                    }
                }

                //We weren't able to launch from our local directory, try again
                if (String.IsNullOrEmpty(appPath))
                {
                    // The registry-based path is not checked with File.Exists, so it is cached
                    // even if the editor is not there.
                    RegistryFunctions r = new RegistryFunctions();
                    appPath = Path.Combine(r.GetAppPath(), "SIEditor.exe");
                }

                if (string.IsNullOrEmpty(editorFlags))
                {
                    editorFlags = string.Empty;
                }

                // A blank fileName gives no arguments at all, and editorFlags is dropped. For
                // example, "C:\Jobs\a.sgm" with "/q" gives "C:\Jobs\a.sgm /q". With no flags, Trim
                // removes the trailing space. The file name is not quoted here.
                string flags = string.IsNullOrWhiteSpace(fileName) ?
                                string.Empty :
                                 string.Format("{0} {1}", fileName, editorFlags).Trim();

                // The editor's working directory is the folder of the file being opened.
                string directoryName = string.IsNullOrWhiteSpace(fileName) ?
                                         string.Empty :
                                         Path.GetDirectoryName(fileName);

                // A zero handle is the default-parameter marker, and it is swapped for the main
                // window handle before the shell call.
                if (hWnd == new IntPtr())
                {
                    hWnd = Extensions.GetMainWindowHandle();
                }
                if (NativeMethods.SIShellExecute(hWnd, "open", appPath, flags, directoryName, (int)WindowShowStyle.ShowNormal))
                {
                    returnVal = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return returnVal;
        }

        /// <summary>
        /// Using our private call to shellExecute
        /// so we can have all the permissions everlasting correct
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sArguments"></param>
        /// <param name="bEnsureQuoted"></param>
        public static bool ExternalEditor(string fileName, string sArguments = "", bool bEnsureQuoted = true, IntPtr hWnd = new IntPtr())
        {
            // An empty or null fileName skips everything and returns false. Exceptions are logged
            // and also give false.
            bool returnVal = false;
            if (!String.IsNullOrEmpty(fileName))
            {
                try
                {
                    string directoryName = string.IsNullOrWhiteSpace(fileName) ?
                                            string.Empty :
                                            Path.GetDirectoryName(fileName);
                    if (hWnd == new IntPtr())
                    {
                        hWnd = Extensions.GetMainWindowHandle();
                    }

                    // With no arguments the file itself is opened, so the program registered for
                    // its extension handles it.
                    if (String.IsNullOrEmpty(sArguments))  //Just tell Windows and let it figure it out
                    {
                        if (NativeMethods.SIShellExecute(hWnd, "open", fileName, string.Empty, directoryName, (int)WindowShowStyle.ShowNormal))
                        {
                            returnVal = true;
                        }
                    }
                    else //Make it look like CreateProcess call
                    {
                        // The arguments are trimmed first so that surrounding spaces do not end up
                        // inside whatever QuoteString produces.
                        if (bEnsureQuoted)
                        {
                            sArguments = sArguments.Trim();
                            sArguments = sArguments.QuoteString();
                        }

                        if (NativeMethods.SIShellExecute(hWnd, "open", fileName, sArguments, directoryName, (int)WindowShowStyle.ShowNormal))
                        {
                            returnVal = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    ErrorLog.LogException(e);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Hands the launch to SgmlLibWrapper.LaunchAndWaitAs and returns its code unchanged. The
        /// value 2u comes back when lpFile is null, empty or whitespace, or when an exception is
        /// thrown and logged. It can also come from the wrapper itself. The default nShowCmd is 1
        /// and elevation is requested unless bRunAsElevated is false.
        /// </summary>
        public static uint LaunchAndWaitAs(string lpFile,
                                                string lpParams = "",
                                                string lpDirectory = "",
                                                bool bRunAsElevated = true,
                                                int nShowCmd = 1,
                                                IntPtr hWnd = new IntPtr())
        {
            uint returnVal = 2u;
            try
            {
                if (!String.IsNullOrWhiteSpace(lpFile))
                {
                    if (hWnd == new IntPtr())
                    {
                        hWnd = Extensions.GetMainWindowHandle();
                    }
                    SgmlLibWrapper sgmlWrapper = new SgmlLibWrapper();
                    returnVal = sgmlWrapper.LaunchAndWaitAs(
                        lpFile, lpParams, lpDirectory, bRunAsElevated, nShowCmd, hWnd);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return returnVal;
        }

        /// <summary>
        /// Runs the editor through SgmlLibWrapper.LaunchEditorAndWait and blocks until that call
        /// returns. Unlike Editor, it passes a whole command line, with the executable path as its
        /// first token. Any exception is logged and the method returns false.
        /// </summary>
        public static bool LaunchAndWaitEditor(string fileName, string editorFlags = null, SgmlLibWrapper sgmlLib = null)
        {
            bool returnVal = false;
            try
            {
                // Same lookup as in Editor, which fills the same shared appPath.
                if (String.IsNullOrEmpty(appPath))
                {
                    appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SIEditor.exe");
                    if (!File.Exists(appPath))
                    {
                        appPath = string.Empty;
                    }
                }

                //We weren't able to launch from our local directory, try again
                if (String.IsNullOrEmpty(appPath))
                {
                    RegistryFunctions r = new RegistryFunctions();
                    appPath = Path.Combine(r.GetAppPath(), "SIEditor.exe");
                }

                if (string.IsNullOrEmpty(editorFlags))
                {
                    editorFlags = string.Empty;
                }

                // For example, appPath "D:\SI\SIEditor.exe", fileName "C:\Jobs\sec.sgm" and flags
                // "/z" give "D:\SI\SIEditor.exe C:\Jobs\sec.sgm /z". None of the parts are quoted.
                string flags = string.Format("{0} {1} {2}", appPath, fileName, editorFlags).Trim();


                // The working folder is everything before the last backslash, so "C:\Jobs\sec.sgm"
                // gives "C:\Jobs". A name with no backslash makes Remove(-1) throw, and a null
                // name throws too. Both are caught and return false.
                string directoryName = fileName.Remove(fileName.LastIndexOf("\\"));

                // A wrapper passed in by the caller is reused, as EditorSearchReplace and
                // ReplaceTaggedText do after calling MakeFileWritable on it.
                if (sgmlLib == null)
                {
                    sgmlLib = new SgmlLibWrapper();
                }
                returnVal = sgmlLib.LaunchEditorAndWait(flags, directoryName, 0);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                returnVal = false;
            }
            return returnVal;
        }

        /// <summary>
        /// Get item saved to the registry by the Editor
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string GetEditorResults(string hive, string keyName)
        {
            // Has no try block, so registry errors reach the caller.
            return new RegistryFunctions().GetSingleKeyValue(hive, keyName);
        }

        /// <summary>
        /// Returns -1 if the file cannot be made writable, the editor run fails or any step throws.
        /// Otherwise it returns the number the editor stored in the registry, or 0 when that value
        /// is missing.
        /// </summary>
        public static int EditorSearchReplace(string sFileName, bool bReplaceInNotes = true)
        {
            int iResult = -1;
            try
            {
                RegistryFunctions r = new RegistryFunctions();
                SgmlLibWrapper sgmlLibWrapper = new SgmlLibWrapper();
                // Setting "-1" before the run means a value left over from an earlier search
                // cannot be read as this run's result.
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchResult, "-1");
                if (sgmlLibWrapper.MakeFileWritable(sFileName))
                {
                    // The flag set depends only on bReplaceInNotes: "/f /n /z" when it is true and
                    // "/z" when it is false.
                    if (LaunchAndWaitEditor(sFileName, bReplaceInNotes ? "/f /n /z" : "/z", sgmlLibWrapper))
                    {
                        // A stored value that is not numeric makes Convert.ToInt32 throw, which is
                        // logged, and the result stays -1.
                        iResult = Convert.ToInt32(r.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", siSearchResult, "0"));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iResult;
        }

        /// <summary>
        /// THis method invokes the editor to do a tag search of the given document path
        /// provided by the caller
        /// </summary>
        /// <param name="sFilePath">full path to file to edit</param>
        /// <returns></returns>
        public static int ReplaceTaggedText(string sFilePath)
        {
            // Follows the same registry handshake as EditorSearchReplace, using the "/q" editor
            // flag. It also checks the file's write time, so a run that did not save the file
            // reports 0.
            int iResult = -1;
            try
            {
                RegistryFunctions r = new RegistryFunctions();
                SgmlLibWrapper sgmlLibWrapper = new SgmlLibWrapper();
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchResult, "-1");

                // The start time is taken before the editor runs so that any save during the run
                // has a later timestamp.
                DateTime dtStart = System.DateTime.Now;

                if (sgmlLibWrapper.MakeFileWritable(sFilePath))
                {
                    if (LaunchAndWaitEditor(sFilePath, "/q", sgmlLibWrapper))
                    {
                        iResult = Convert.ToInt32(r.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", siSearchResult, "0"));
                        System.IO.FileInfo fi = new System.IO.FileInfo(sFilePath);
                        // If the file was last written before the launch, nothing was saved, so
                        // the result becomes 0 whatever the registry says. For example, a start at
                        // 10:00:05 and a last write at 09:58 give 0.
                        if (DateTime.Compare(fi.LastWriteTime, dtStart) < 0)
                        {
                            iResult = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iResult;
        }

        /// <summary>
        /// This method saves the settings for Tagged Text replacement
        /// </summary>
        /// <param name="sOldText"></param>
        /// <param name="sNewText"></param>
        /// <param name="sTag"></param>
        /// <param name="bWholeWord"></param>
        /// <param name="bIgnoreCase"></param>
        /// <param name="bExcludeRedlines"></param>
        /// <param name="bExcludeNotes"></param>
        /// <param name="bMarkRevisions"></param>
        /// <returns></returns>
        public static bool SaveSettingsForEditorReplaceTaggedText(string sOldText,
                                                                    string sNewText,
                                                                    string sTag,
                                                                    bool bWholeWord = false,
                                                                    bool bIgnoreCase = false,
                                                                    bool bExcludeRedlines = true,
                                                                    bool bExcludeNotes = false,
                                                                    bool bMarkRevisions = false)
        {
            // Each value is written in turn. If one write throws, the earlier values stay written,
            // the exception is logged and the method returns false. Boolean options are stored as
            // "1" or "0".
            bool bResult = false;
            try
            {
                RegistryFunctions r = new RegistryFunctions();
                r.WriteOurRegistryString("FrontEnd", "Settings", siTagTextSearch, sOldText);
                r.WriteOurRegistryString("FrontEnd", "Settings", siTagTextReplace, sNewText);
                r.WriteOurRegistryString("FrontEnd", "Settings", siTagSearch, sTag);
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchWholeWord, bWholeWord ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchIgnoreCase, bIgnoreCase ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchExRedlines, bExcludeRedlines ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchExNotes, bExcludeNotes ? "1" : "0");
                // The negative-search option is always reset to "0"; no parameter controls it.
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchNegative, "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siReplaceMarkRev, bMarkRevisions ? "1" : "0");
                bResult = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bResult;
        }

        /// <summary>
        /// THis method saves the settings for Editor Replace operation
        /// </summary>
        /// <param name="sOldText"></param>
        /// <param name="sNewText"></param>
        /// <param name="bWholeWord"></param>
        /// <param name="bIgnoreCase"></param>
        /// <param name="bExcludeRedlines"></param>
        /// <param name="bExcludeNotes"></param>
        /// <param name="bMarkRevisions"></param>
        /// <param name="bReplaceAll"></param>
        /// <returns></returns>
        public static bool SaveSettingsForEditorReplace(string sOldText,
                                                            string sNewText,
                                                            bool bWholeWord = false,
                                                            bool bIgnoreCase = false,
                                                            bool bExcludeRedlines = true,
                                                            bool bExcludeNotes = false,
                                                            bool bMarkRevisions = false,
                                                            bool bReplaceAll = true)
        {
            // Stores the search and replace text under the last-search and last-replace names
            // instead of the tag-text names. The whole-word, case, redline, notes and
            // mark-revision values share their names with the tagged-text settings, so the later
            // save of either kind wins. It returns false after logging if any write throws.
            bool bResult = false;
            try
            {
                RegistryFunctions r = new RegistryFunctions();
                r.WriteOurRegistryString("FrontEnd", "Settings", siLastSearch, sOldText);
                r.WriteOurRegistryString("FrontEnd", "Settings", siLastReplace, sNewText);
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchWholeWord, bWholeWord ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchIgnoreCase, bIgnoreCase ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchExRedlines, bExcludeRedlines ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siSearchExNotes, bExcludeNotes ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siReplaceMarkRev, bMarkRevisions ? "1" : "0");
                r.WriteOurRegistryString("FrontEnd", "Settings", siReplaceAll, bReplaceAll ? "1" : "0");
                bResult = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bResult;
        }

        /// <summary>
        /// Prints through the shell verb registered for the document's file type. It uses "print"
        /// when no printer is given and "printto" with the quoted printer name otherwise. It
        /// returns false when no such verb exists or the start throws.
        /// </summary>
        public static bool PrintDocument(string pathToDocument, string printer)
        {
            var result = false;
            var info = new ProcessStartInfo(pathToDocument);
            // The verb list and SingleOrDefault are outside the try, so a failure here, including
            // two verbs that match ignoring case, reaches the caller.
            var verb = info.Verbs.SingleOrDefault(y => y.ToLower() == (String.IsNullOrEmpty(printer) ? "print" : "printto"));
            if (!String.IsNullOrEmpty(verb))
            {
                info.Verb = verb;
                if (!string.IsNullOrEmpty(printer))
                {
                    info.Arguments = "\"" + printer + "\"";
                }
                info.CreateNoWindow = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.UseShellExecute = true;
                try
                {
                    // The result is set as soon as the start returns, so a failure while waiting
                    // or closing is logged but still reported as success.
                    using (var process = Process.Start(info))
                    {
                        result = true;
                        process.WaitForInputIdle();
                        // After the printing program becomes idle, it is asked to close its main
                        // window so it does not stay open.
                        process.CloseMainWindow();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// This function will start the download process
        /// </summary>
        /// <param name="sRemoteURL"></param>
        /// <param name="sLocalFolder"></param>
        /// <param name="sLocalFileName"></param>
        /// <param name="sLocalErrorFile"></param>
        /// <returns>1 if the download process was started, otherwise 0</returns>
        public static int StartSIDownload(string sRemoteURL, string sLocalFolder, string sLocalFileName = "", string sLocalErrorFile = "", bool bProgress = false)
        {
            // Starts SIDownload.exe and returns at once: 1 if a process object came back,
            // otherwise 0. CheckSIDownload is the call that waits for the result.
            int iResult = 0;

            if (!String.IsNullOrEmpty(sRemoteURL) && !String.IsNullOrEmpty(sLocalFolder))
            {
                sRemoteURL = sRemoteURL.Trim();
                sLocalFolder = sLocalFolder.Trim();
                // Plain concatenation, so this relies on BaseDirectory ending with a path
                // separator.
                string sDownloader = AppDomain.CurrentDomain.BaseDirectory + "SIDownload.exe";
                if (String.IsNullOrEmpty(sLocalFileName))
                {
                    Uri oUri = new Uri(sRemoteURL);
                    sLocalFileName = Path.GetFileName(oUri.AbsolutePath);
                }
                if (!String.IsNullOrEmpty(sLocalFileName))
                {
                    if (String.IsNullOrEmpty(sLocalErrorFile))
                    {
                        // For example, "data.zip" gives "data_ERR.txt". CheckSIDownload builds the
                        // same default name, so both must use the same rule.
                        sLocalErrorFile = Path.GetFileNameWithoutExtension(sLocalFileName) + "_ERR.txt";
                    }
                    // 1 second granularity to ensure no browser cacheing
                    Int64 nocache = 1000;
                    try
                    {
                        var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                        // Whole seconds since the Unix epoch, so two requests made within the same
                        // second use the same value.
                        nocache = (Int64)(DateTime.Now.ToUniversalTime() - unixEpoch).TotalSeconds;
                    }
                    catch
                    {
                        // If the time calculation fails, the value falls back to 1000 plus the
                        // system tick count.
                        nocache += Environment.TickCount;
                    }
                    try
                    {
                        ProcessStartInfo info = new ProcessStartInfo(sDownloader);
                        info.Verb = "open";
                        info.WorkingDirectory = sLocalFolder;
                        info.Arguments = string.Format("{0}URL:{1}?nocache={2} {3}/{4}",
                                                        bProgress ? "/progress " : string.Empty,
                                                        sRemoteURL,
                                                        nocache,
                                                        sLocalFileName,
                                                        sLocalErrorFile);
                        info.CreateNoWindow = true;
                        info.WindowStyle = ProcessWindowStyle.Hidden;
                        info.UseShellExecute = true;
                        var process = Process.Start(info);
                        // With UseShellExecute, Process.Start can return null, and that case is
                        // counted as not started.
                        if (process != null)
                        {
                            iResult = 1;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                    }
                }
            }

            return iResult;
        }

        /// <summary>
        /// Check to see if the file has downloaded.
        /// </summary>
        /// <param name="sLocalFolder"></param>
        /// <param name="sLocalFileName"></param>
        /// <param name="sLocalErrorFile"></param>
        /// <returns></returns>
        public static int CheckSIDownload(string sLocalFolder, string sLocalFileName, string sLocalErrorFile = "")
        {
            // Blocks the calling thread, checking about every two seconds. It returns 1 when the
            // output file is ready or the error file exists, and 0 otherwise or after a logged
            // exception. A 1 therefore does not tell a good download from one that wrote its error
            // file.
            int iResult = 0;
            if (!String.IsNullOrEmpty(sLocalFolder) && !String.IsNullOrEmpty(sLocalFileName))
            {
                sLocalFolder = sLocalFolder.Trim();
                sLocalFileName = sLocalFileName.Trim();
                try
                {
                    if (!String.IsNullOrEmpty(sLocalFileName))
                    {
                        if (String.IsNullOrEmpty(sLocalErrorFile))
                        {
                            // This must match the default name chosen in StartSIDownload, or the
                            // error file will never be found.
                            sLocalErrorFile = Path.GetFileNameWithoutExtension(sLocalFileName) + "_ERR.txt";
                        }
                        bool testFile = false;
                        bool downloading = true;
                        // stop waiting once SIDownload.exe has ended without writing either file
                        while (!testFile && downloading)
                        {
                            // Any running process named SIDownload keeps the loop going, not only
                            // the one this caller started. Because the sleep and file check come
                            // after this test, the file is checked one more time about two seconds
                            // after the process ends.
                            downloading = Process.GetProcessesByName("SIDownload").Length > 0;
                            System.Threading.Thread.Sleep(2000);
                            testFile = IsFileReady(sLocalFileName, sLocalFolder, sLocalErrorFile);
                        }
                        iResult = testFile ? 1 : 0;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }
            return iResult;
        }

        /// <summary>
        /// Returns true as soon as the error file exists. Otherwise it returns true only if the
        /// output file can be opened with no sharing and is not empty. While the downloader still
        /// holds the file, the open fails, and that failure is logged on every poll.
        /// </summary>
        private static bool IsFileReady(string filename, string foldername, string errorFilename = null)
        {
            // If the file can't be opened for exclusive access it is likely still being written to
            // or the error file we are looking for was encountered
            var fullFileName = foldername + "\\" + filename;
            // The error file is checked first, so a download that has failed stops the wait even
            // if a partial output file exists.
            if( !String.IsNullOrEmpty(errorFilename) && File.Exists(foldername + "\\" + errorFilename) ) return true;
            try
            {
                using (FileStream inputStream = File.Open(fullFileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    // If the file length is not empty, we assume it can be used
                    if (inputStream.Length > 0)
                        return true;
                    else
                        return false;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Passes the string straight to Process.Start. True means only that no exception was
        /// thrown, not that a page actually opened.
        /// </summary>
        public static bool OpenWebURL(string sURL)
        {
            bool bResult = false;
            try
            {
                Process.Start(sURL);
                bResult = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                bResult = false;
            }
            return bResult;
        }
    }
}
