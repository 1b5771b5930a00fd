/*
 * Runs the main window's startup and shutdown work and the checks for new software and UFGS master
 * updates. WinLoaded drives startup: it applies any alternate update URLs, handles the SILite
 * license, loads masters, copies startup files and then calls CheckSoftwareAndUFGSVersion, which
 * downloads a version info file on a BackgroundWorker. The completion handler reads that file's
 * lines, stores the advertised download size, compares the software version and branches on the
 * UFGS download status to install, download or wait. The bAutoUFGSDownloadOnly flag is set by
 * OfferMirrorUFGSDownload and cleared by the completion handler. While it is set, the next check
 * skips the software comparison and downloads the UFGS without prompting.
 */
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using TaskDialogInterop;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region "Backup Prompt"

        /// <summary>
        /// Shows a task dialog only when the SaveAll backup prompt setting is on and every argument
        /// is usable; otherwise it returns true at once. Choosing the button at index 0 opens the
        /// backup/restore window. bRet is written only inside the dialog callback and becomes false
        /// only when that callback sees the cancel button chosen.
        /// </summary>
        public bool PromptToBackupProject(Project proj, string[] buttons, string mainInstruct, string prompt)
        {
            // returns false if user hits cancel
            bool bRet = true;

            // if prompt is enabled & args are good
            if (ApplicationSetting.BackupPromptSaveAll && proj != null && buttons != null &&
                !string.IsNullOrEmpty(mainInstruct) && prompt != null)
            {
                string sType = proj.ProjectTypeNoSpace;
                TaskDialogInterop.TaskDialogOptions taskDialogOptions = new TaskDialogOptions
                {
                    MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                    CommandButtons = buttons,
                    Title = "Backup Project",
                    MainInstruction = mainInstruct,
                    Content = prompt,
                    VerificationText = "Don't ask me about this again"
                };
                this.dialogService.ShowTaskDialog(this, taskDialogOptions, (tdResult) =>
                {
                    if (tdResult.CommandButtonResult.HasValue)
                    {
                        if (tdResult.CommandButtonResult.Value == 0)
                        {
                            LoadBackupRestoreWindow(false, false, false);
                        }
                    }
                    // The last button counts as cancel only when there are at least three buttons.
                    // With three, index 2 cancels and bRet becomes false. With two, index 1 is an
                    // ordinary choice and the method still returns true.
                    int iCancelBtn = buttons.Count() - 1;
                    if (iCancelBtn > 1)
                    {
                        if (tdResult.CommandButtonResult.HasValue)
                        {
                            if (tdResult.CommandButtonResult.Value == iCancelBtn)
                            {
                                bRet = false;
                            }
                        }
                    }
                    // Ticking the verification box saves false under "Backup Prompt SaveAll" and
                    // also updates the in-memory setting, so the guard at the top skips the dialog
                    // for the rest of this session too.
                    if (tdResult.VerificationChecked.HasValue)
                    {
                        if (tdResult.VerificationChecked.Value)
                        {
                            applicationSettingRepository.SaveSingleSetting("Backup Prompt SaveAll", false);
                            ApplicationSetting.BackupPromptSaveAll = false;
                        }
                    }
                    return;
                });
            }
            return bRet;
        }

        /// <summary>
        /// Subscribers get the raw file type first, and the hint text is then built from it. For
        /// "Exported File" the steps give "Find a Exported file", then "Find an exported file",
        /// then "Find an exported file in the current display". sFileType must not be null, since
        /// Replace is called on it.
        /// </summary>
        public void RaiseNewSearchTextEventUpdateHintText(string sFileType)
        {
            UpdateSearchTextEvent?.Invoke(this, new StringEventArgs(sFileType));
            string sNewHintText;

            sNewHintText = "Find a " + sFileType.Replace("File", "file");
            sNewHintText = sNewHintText.Replace("a Exported", "an exported");
            sNewHintText = sNewHintText.Replace("Processed", "processed");
            SearchBoxHintText = sNewHintText + " in the current display";
        }

        /// <summary>
        /// Steps back through the project path history. ProcessBackForward(false) does the work,
        /// and it is reached only when the back command is enabled and the back list has entries.
        /// </summary>
        void GoBackFolder()
        {
            // if back enabled and we have a back list
            if (BackEnabled && sBackProjectPaths.Count() > 0)
            {
                ProcessBackForward(false);
            }
        }

        /// <summary>
        /// Mirror of GoBackFolder, using the forward list and ProcessBackForward(true).
        /// </summary>
        void GoForwardFolder()
        {
            // if forward enabled and we have a forward list
            if (ForwardEnabled && sForwardProjPaths.Count() > 0)
            {
                ProcessBackForward(true);
            }
        }

        #endregion // Backup Prompt

        /// <summary>
        /// Window size, status bar, toolbar and application settings are applied before the try
        /// block. Every later step sits inside one try, so any exception is logged and shown as a
        /// generic error instead of propagating to the caller.
        /// </summary>
        void WinLoaded()
        {
            this.SetMainWindowSize();
            ViewStatusBar = true;
            ViewToolBar = true;
            LoadApplicationSettings();

            // without this Document Editor search doesnt work right when base file selected in Explorer view
            Lorvavex.Solveno.SIExplorer.Common.Extensions.GetMainWindowHandle();

            try
            {
                // Runs before any download so that Defaults already holds the alternate URLs and
                // file names when CheckSoftwareAndUFGSVersion starts its download further down.
                bool bCheckForAltSIURLs = CheckForAlternateSIURLs();

                bool okToContinue = true;
                bool bSILitePDFMissing = false;
                List<Master> newMasters = null;

                // check first if file exists, only SILite has this file present
                if (File.Exists(Path.Combine(applicationPath, "SILite.txt")))
                {
                    // we are running SILite - look for registry and get out if user hasn't accepted license
                    bSILitePDFMissing = true;
                    // A declined license calls AppExit and leaves okToContinue false. That skips
                    // master loading, the update checks and the PDF printer offer below.
                    okToContinue = SILiteLicenseOK();
                }
                if (okToContinue)
                {
                    bool bNewUserMastersLoaded = false;
                    // process new user tasks
                    if (isNewVersion && IsNewUser())
                    {
                        // Masters chosen in the new-user dialog replace the usual master check.
                        // bNewUserMastersLoaded then also suppresses desktop shortcut creation
                        // further down.
                        newMasters = LoadNewUserDialog();
                        if (newMasters != null && newMasters.Count() > 0)
                        {
                            bNewUserMastersLoaded = true;
                        }
                    }

                    // Nothing below runs unless CheckWorkingDirectory succeeds and at least one
                    // master is found. Update checks, file copying and the disclaimer all depend
                    // on that.
                    if (CheckWorkingDirectory())
                    {
                        ReadPrintInfo();
                        if (newMasters == null || newMasters.Count() == 0)
                        {
                            // Reached when the new-user path gave no masters, either because it
                            // did not run or because it returned an empty or null list.
                            newMasters = CheckForMasters(0, null);
                        }

                        if (newMasters != null && newMasters.Count() > 0)
                        {
                            LoadTreeItems(newMasters, false);

                            CheckUserCount();

                            // On the first run of a new version, SHOWDISCLAIMER is set to 1.
                            // Desktop shortcuts are created unless the new-user path already
                            // loaded masters.
                            if (isNewVersion)
                            {
                                applicationSettingRepository.SaveSingleSetting("SHOWDISCLAIMER", 1);
                                if (!bNewUserMastersLoaded)
                                {
                                    CreateDesktopShortcuts(false);
                                }
                            }
                            // Copies startup files for each of the four folder types in turn,
                            // passing isNewVersion to each call.
                            CopyFilesToFolders(StartupFolderType.AppData, isNewVersion);
                            CopyFilesToFolders(StartupFolderType.Documents, isNewVersion);
                            CopyFilesToFolders(StartupFolderType.ProgramData, isNewVersion);
                            CopyFilesToFolders(StartupFolderType.Common, isNewVersion);

                            ShowDisclaimer();

                            CheckSoftwareAndUFGSVersion(false);
                            if (isNewVersion)
                            {
                                // After an upgrade the stored version is updated and the revisions
                                // preferences are reset. The UFGS and UMRL checks are switched
                                // back on both in memory and in the stored settings.
                                startupRepository.SaveStartupSetting("SpecsIntact Version", runningVersion.ToString());
                                startupRepository.ResetEditorViewRevisionsPrefs();
                                applicationSettings.CheckNewUFGS = 1;
                                // reset UFGS check up if new version - this is so if old version of SILite Ctrl alt 01 changes the flag
                                // it will at least be overridden
                                startupRepository.SaveStartupSetting("Check For New UFGS", "1");
                                applicationSettings.CheckForNewUMRL = 1;
                                applicationSettingRepository.SaveSingleSetting("CHECKFORNEWUMRL", 1);
                            }
                            // The supplemental reference folder is read into ApplicationSetting
                            // only when CheckSuppRefLocation returns true.
                            if (startupRepository.CheckSuppRefLocation())
                            {
                                ApplicationSetting.SupplementalFolderPath = applicationSettingRepository.GetSuppRefFolder();
                            }
                            WarnOfficeVersion();
                            startupRepository.CopyChangeRequestsToAppData();
                        }
                    }
                }
                // Only SILite installs reach this, and only on the first run of a new version
                // after the license check passed.
                if (okToContinue && bSILitePDFMissing && isNewVersion)
                {
                    // offer to install SILite printer in lieu of Adobe, etc.
                    OfferSIPDFPrinter();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error. Please contact SpecsIntact support.", "SpecsIntact Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #region "New User"

        /// <summary>
        /// Only a registry with neither the Masters nor the Working Directories hive counts as a
        /// new user. If either hive exists the result is false. It is also false when the registry
        /// check throws, after the error is logged and shown.
        /// </summary>
        bool IsNewUser()
        {
            // a new user has neither of these hives in the registry

            bool bNewUser = false;

            string sMastersHive = @"Software\SpecsIntact\FrontEnd\Masters";
            string sProjectsHive = @"Software\SpecsIntact\FrontEnd\Working Directories";

            try
            {
                RegistryFunctions registryFunctions = new RegistryFunctions();

                if (!registryFunctions.CheckIfHiveExists(sMastersHive) &&
                    !registryFunctions.CheckIfHiveExists(sProjectsHive))
                {
                    bNewUser = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error. Please contact SpecsIntact support if this problem recurs.", "SpecsIntact Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return bNewUser;
        }

        #endregion // New User

        #region "SILite"

        /// <summary>
        /// Acceptance is recorded by the presence of the SILiteVersion value under the Immutable
        /// key; when it is absent the EULA dialog is shown. Accepting writes that value, so later
        /// starts skip the dialog.
        /// </summary>
        bool SILiteLicenseOK()
        {
            bool bSILiteLicenseOK = true;
            if (!SILiteUserAcceptedLicense())
            {
                // exit if not accepted, otherwise
                if (LoadShowEULADialog())
                {
                    AcceptUserLicense();
                }
                else
                {
                    dialogService.ShowMessageBox(this, "SpecsIntact cannot continue if you do not accept the terms of the SpecsIntact usage agreement", "Usage Agreement Required", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    // Clearing bSaveAppSettingsOnExit makes WinClosing skip
                    // SaveApplicationSettings when the application exits after the refusal.
                    bSaveAppSettingsOnExit = false;
                    bSILiteLicenseOK = false;
                    AppExit(false);
                }
            }
            return bSILiteLicenseOK;
        }

        /// <summary>
        /// Only the value's existence is checked here, not which version it holds.
        /// </summary>
        bool SILiteUserAcceptedLicense()
        {
            return startupRepository.CheckKeyExists(@"Software\SpecsIntact\FrontEnd\Immutable", "SILiteVersion");
        }

        void AcceptUserLicense()
        {
            startupRepository.AddToRegistry(@"Software\SpecsIntact\FrontEnd\Immutable", "SILiteVersion", runningVersion.ToString());
        }

        /// <summary>
        /// Does nothing when the SpecsIntact PDF printer is already present. Otherwise the wording
        /// depends on whether Adobe PDF is installed, and InstallSIPDFPrinter runs only on a Yes
        /// answer.
        /// </summary>
        void OfferSIPDFPrinter()
        {
            // SILite - if there is no SI printer then check if there is Adobe - if both N then offer SI printer
            if (!IsPrinterInstalled("SpecsIntact PDF"))
            {
                string sMessage = null;

                // if Adobe Printer is installed, set message
                if (IsPrinterInstalled("Adobe PDF"))
                {
                    sMessage = "SpecsIntact can publish to PDF format using Adobe PDF, which you already have, but also offers native PDF publishing using the SI PDF printer.  Installing the SpecsIntact PDF printer may require elevated privileges.\n\nWould you like to see the options for installing the SpecsIntact PDF printer?";
                }
                else
                {
                    sMessage = "SpecsIntact can publish to PDF format using the SI PDF printer, which may require elevated privileges to install.\n\nWould you like to see the options for installing the SpecsIntact PDF printer?";
                }

                if (dialogService.ShowMessageBox(this, sMessage, "Show SI PDF Printer Options?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    InstallSIPDFPrinter();
                }
            }
        }

        #endregion // SILite

        /// <summary>
        /// Saves the window size every time, saves application settings only while
        /// bSaveAppSettingsOnExit is true, and clears print info last.
        /// </summary>
        void WinClosing()
        {
            SaveMainWindowSize();

            if (bSaveAppSettingsOnExit)
            {
                SaveApplicationSettings();
            }
            ClearPrintInfo();
        }

        #region "UFGSMaster and new version checking"

        /// <summary>
        /// Creates a fresh BackgroundWorker on each call and stores it in
        /// backgroundWorkerUFGSSoftwareCheck, so a second call replaces the reference to the first.
        /// The DownloadFile object carries the URL and target path into DoWork, and DownloadIt's
        /// return value reaches the completion handler through e.Result.
        /// </summary>
        void StartBackgroundWorkerDownloadSoftwareUFGSDate(string sUrl, string sFolder, string sFile)
        {
            backgroundWorkerUFGSSoftwareCheck = new BackgroundWorker();
            backgroundWorkerUFGSSoftwareCheck.DoWork += BackgroundWorkerUFGSSoftwareCheck_DoWork;
            backgroundWorkerUFGSSoftwareCheck.RunWorkerCompleted += BackgroundWorkerUFGSSoftwareCheck_RunWorkerCompleted;
            backgroundWorkerUFGSSoftwareCheck.WorkerReportsProgress = false;

            DownloadFile downloadFile = new DownloadFile
            {
                DownloadUrl = sUrl,
                LocalFolder = sFolder,
                LocalFile = sFile
            };
            backgroundWorkerUFGSSoftwareCheck.RunWorkerAsync(downloadFile);
        }

        void BackgroundWorkerUFGSSoftwareCheck_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The completion handler casts e.Result to a sequence of
            // text lines.
            DownloadFile downloadFile = (DownloadFile)e.Argument;
            e.Result = downloadFile.DownloadIt();
        }

        /// <summary>
        /// The line containing "SIZE:" must be present and unique. With none, the user is told the
        /// check failed; with more than one, SingleOrDefault throws. For a line "SIZE: 5242880" the
        /// registry receives the string "5242880".
        /// </summary>
        private void BackgroundWorkerUFGSSoftwareCheck_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null && e.Result != null)
            {
                IEnumerable<string> sLines = (IEnumerable<string>)e.Result;
                string sSizeLine = sLines.SingleOrDefault(s => s.Contains("SIZE:"));

                if (!string.IsNullOrEmpty(sSizeLine))
                {
                    sSizeLine = sSizeLine.Replace("SIZE: ", string.Empty);
                    RegistryFunctions regFunctions = new RegistryFunctions();
                    regFunctions.ModifyKey(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siDownloadFileSize, sSizeLine, RegistryValueKind.String);
                    // The flag is copied and then cleared before use, so it affects only this one
                    // completion. When it was set, the software version comparison is skipped and
                    // a needed UFGS download starts without a prompt.
                    bool bAutoDownloadOnly = bAutoUFGSDownloadOnly;
                    // so this is always reset - need flag for async UFGS Download only if not enough disk space - don't want to error when switching projects
                    bAutoUFGSDownloadOnly = false;

                    if (sLines != null && sLines.Any())
                    {
                        if (!bAutoDownloadOnly)
                        {
                            // The first line must parse as a Version, such as "4.5.1"; a malformed
                            // first line makes the Version constructor throw.
                            Version softwareWebVersion = new Version(sLines.First());
                            CheckNewVersion(softwareWebVersion);
                        }

                        // Branches on the local UFGS state. NewVersionAvail_ReadyToInstall
                        // installs. DownloadDir_NotHere and No_UFGS_No_URL both parse the UFGS
                        // version from the same lines and then download it or offer it.
                        // NewUFGSDownloading_Wait starts a wait. Any other status does nothing.
                        switch (startupRepository.UFGSReadyToInstall(true))
                        {
                            case UFGSDownloadStatus.NewVersionAvail_ReadyToInstall:
                                UFGSInstall(false);
                                break;

                            case UFGSDownloadStatus.DownloadDir_NotHere: // check for new UFGS
                            case UFGSDownloadStatus.No_UFGS_No_URL: // check for new UFGS

                                var webUFGSInfo = startupRepository.ParseUFGSVersion(sLines);
                                if (bAutoDownloadOnly)
                                {
                                    DownloadUfgsWithoutPrompt(webUFGSInfo);
                                }
                                else
                                {
                                    CheckNewUFGS(false, false, webUFGSInfo);
                                }
                                break;

                            case UFGSDownloadStatus.NewUFGSDownloading_Wait:
                                if (bWaitingAsynchForUFGSDownload) break; // just quit here if waiting -it'll call this again after download complete
                                WaitForUFGSDownload("");
                                break;
                        }
                    }
                }
                else
                {
                    // Reached when the lines hold no SIZE line. A null result shows the same
                    // message in the outer else.
                    dialogService.ShowMessageBox(this, "SpecsIntact was unable to check for updates to the SI software or UFGS, but will check again each time it starts.\n\nYou can change how SpecsIntact checks for updates in the Options dialog, available from the Setup menu.", "Could Not Obtain Version Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                dialogService.ShowMessageBox(this, "SpecsIntact was unable to check for updates to the SI software or UFGS, but will check again each time it starts.\n\nYou can change how SpecsIntact checks for updates in the Options dialog, available from the Setup menu.", "Could Not Obtain Version Information", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        #region "status"

        /// <summary>
        /// Plain accessors for the second status bar text block.
        /// </summary>
        string GetStatusLine2()
        {
            return StatusBar.TextBlock2;
        }

        void SetStatusLine2(string sText)
        {
            StatusBar.TextBlock2 = sText;
        }

        #endregion

        #region "UFGSDownloadIt"

        /// <summary>
        /// Looks up the URL and zip name recorded for downloadDirectory and passes them to
        /// DownloadUFGS. It then checks the UFGS_M.zip file in that directory through
        /// Launch.CheckSIDownload. The status is read fresh afterwards, so the caller sees the
        /// state after the download.
        /// </summary>
        UFGSDownloadStatus GetUFGSURLAndDownloadSynchronously(string downloadDirectory)
        {
            // this is used to when switch to a project, notificaion when switch to wait for download when app exits
            var webInfo = new Tuple<DateTime, string, string, Version>(DateTime.Now, string.Empty, string.Empty, new Version(4, 5, 0));
            var currentDownloadInfo = startupRepository.GetUFGSVersion(downloadDirectory);
            var url = currentDownloadInfo.Item2;
            var sZipName = currentDownloadInfo.Item3;

            DownloadUFGS(url, downloadDirectory, sZipName, false, true);
            Launch.CheckSIDownload(downloadDirectory, "UFGS_M.zip", string.Empty);
            return startupRepository.UFGSReadyToInstall(true);
        }

        #endregion // get ufgs url

        // used by switch master, workdir
        void CheckForMissingMasters(List<Master> offLineMastersBefore, List<Master> offLineMastersAfter, string newDefaultMaster)
        {
            // Check for missing or restored Masters, also include a notification of a new Default Master and if the current default master 
            // was found on disk and restored.

            // Masters only in the second list are missing, Masters only in the first list have been restored
            var listOfMissingMasters = offLineMastersAfter.Where(m1 => !offLineMastersBefore.Any(m2 => m2.Name == m1.Name)).ToList();

            // Both lists hold offline masters and are compared by Name only. With before {A, B}
            // and after {B, C}, C is reported missing and A is reported restored; B is unchanged
            // and not reported.
            var listOfRestoredMasters = offLineMastersBefore.Where(m1 => !offLineMastersAfter.Any(m2 => m2.Name == m1.Name)).ToList();

            // The Default Master gets its own sentence, so it is removed from the missing list.
            // When it is not missing, a new Master with Path "Unknown" is used instead, and that
            // path appears in the new-default sentence.
            Master defaultMasterMissing = listOfMissingMasters.FirstOrDefault(y => y.Name == "Default Master");
            if (defaultMasterMissing != null)
            {
                listOfMissingMasters.Remove(defaultMasterMissing);
            }
            else
            {
                defaultMasterMissing = new Master();
                defaultMasterMissing.Path = "Unknown"; // this default master could be a very old one we don't have at all keep whatever it was as a flag
            }
            // A restored Default Master is likewise taken out of its list, and its path is kept
            // for the found sentence.
            Master defaultMasterRestored = listOfRestoredMasters.FirstOrDefault(y => y.Name == "Default Master");
            string defaultMasterFoundDir = string.Empty; //   user gets a message that his master dir was found - restored
            if (defaultMasterRestored != null)
            {
                defaultMasterFoundDir = defaultMasterRestored.Path;
                listOfRestoredMasters.Remove(defaultMasterRestored);
            }

            // Missing First
            string sMissingMastersMessage = string.Empty;
            if (listOfMissingMasters.Count > 0)
            {
                // Names are listed from the last entry back to the first, each followed by its
                // path in parentheses. A single master gets the singular wording.
                sMissingMastersMessage = "The following Master" + (listOfMissingMasters.Count == 1 ? " was" : "s were") + " not found, and will not be available for use:\n";

                for (int i = listOfMissingMasters.Count() - 1; i >= 0; i--)
                {
                    sMissingMastersMessage += listOfMissingMasters[i].Name + "  (" + listOfMissingMasters[i].Path + ")\n";
                }
            }

            // The new-default sentence is added whenever a new default master name is given, even
            // when no other master is missing. A blank line separates it from any list above it.
            if (!string.IsNullOrEmpty(newDefaultMaster))
            {
                sMissingMastersMessage += (!string.IsNullOrEmpty(sMissingMastersMessage) ? "\n" : string.Empty)
                    + "Your default master (" + defaultMasterMissing.Path
                    + ") was not found in the list of available masters.  Your new default master is " + newDefaultMaster + ".\n";
            }

            if (!string.IsNullOrEmpty(sMissingMastersMessage))
            {
                dialogService.ShowMessageBox(this, sMissingMastersMessage, "Missing Masters", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Restored Masters
            sMissingMastersMessage = string.Empty;
            // The restored report reuses the same string, built the same way, and is shown in a
            // separate box after the missing one.
            if (listOfRestoredMasters.Count > 0)
            {
                sMissingMastersMessage = "The following Master" + (listOfRestoredMasters.Count == 1 ? " has been" : "s have been") + " found, and will be available for use:\n";

                for (int i = listOfRestoredMasters.Count() - 1; i >= 0; i--)
                {
                    sMissingMastersMessage += listOfRestoredMasters[i].Name + "  (" + listOfRestoredMasters[i].Path + ")\n";
                }
            }

            if (!string.IsNullOrEmpty(defaultMasterFoundDir))
            {
                sMissingMastersMessage += (!string.IsNullOrEmpty(sMissingMastersMessage) ? "\n" : string.Empty)
                    + "Your default master (" + defaultMasterFoundDir
                    + ") was found in the list of available masters, and has been restored as your default master.\n";
            }

            if (!string.IsNullOrEmpty(sMissingMastersMessage))
            {
                dialogService.ShowMessageBox(this, sMissingMastersMessage, "Found Masters", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Used for update notifications
        /// </summary>
        /// <param name="respondAll"></param>
        #region "check version and UFGS"
        void CheckSoftwareAndUFGSVersion(bool respondAll = false)
        {
            // The whole check is skipped unless some child named "UFGS" exists in
            // ListofJobsAndMasters. When either automatic check is enabled, or respondAll is set,
            // the version info file is downloaded asynchronously. Otherwise only a download that
            // is already ready gets installed.
            if (ListofJobsAndMasters.FirstOrDefaultFromMany(y => y.Children, s => s.Name == "UFGS") != null) // there's an UFGS Master present
            {
                // we do a version download if new updates present/automatic, or we're coming from a close app where we discovered a newfile and this
                // cleans up the app exit
                if ((ApplicationSetting.CheckNewUFGS == 1 || ApplicationSetting.CheckNewSoftware == 1) || respondAll)
                {
                    string downloadDirectory = startupRepository.GetDefaultDownloadLocation();

                    try
                    {
                        RegistryFunctions registryFunctions = new RegistryFunctions();
                        // The registry value "True" picks the alternate version info file name,
                        // and any other value picks the normal one. Exceptions here are only
                        // logged.
                        var altURL = registryFunctions.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siAltFileRegistryString, "False");
                        // downloads now run asynch
                        StartBackgroundWorkerDownloadSoftwareUFGSDate(Defaults.siVersionInfoURL, downloadDirectory, altURL == "True" ? Defaults.siVersionInfoAltFilename : Defaults.siVersionInfoFilename);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.LogException(ex);
                    }
                }
                else
                {
                    switch (startupRepository.UFGSReadyToInstall(true))
                    {
                        case UFGSDownloadStatus.NewVersionAvail_ReadyToInstall:
                            UFGSInstall(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads SIVersionInfoURL from the alternate URL profile. A well-formed https value
        /// replaces the version info URL and enables the other overrides. The two file names are
        /// taken without the URL check, while each remaining entry must be https. An invalid main
        /// URL is erased from the profile and nothing else is read. Exceptions are logged.
        /// </summary>
        bool CheckForAlternateSIURLs()
        {
            bool bAlternateURLs = false;

            try
            {
                SgmlLibWrapper sgmlDll = new SgmlLibWrapper();
                string alternateURLs = "SIVersionInfoURL";
                string sAlteredURL = sgmlDll.GetProfileStringAlternateURLs(alternateURLs, string.Empty);
                if (!string.IsNullOrEmpty(sAlteredURL))
                {
                    if (IsWellFormedHttpsURL(sAlteredURL))
                    {
                        Defaults.siVersionInfoURL = sAlteredURL;
                        bAlternateURLs = true;
                        Defaults.siVersionInfoFilename = ReadWriteAlternateURLValue(ref sgmlDll, "SIVersionInfoFileName", Defaults.siVersionInfoFilename, false);
                        Defaults.siVersionInfoAltFilename = ReadWriteAlternateURLValue(ref sgmlDll, "SIVersionInfoAltFileName", Defaults.siVersionInfoAltFilename, false);
                        Defaults.siCountURL = ReadWriteAlternateURLValue(ref sgmlDll, "SIUserCountURL", Defaults.siCountURL);
                        Defaults.siDownloadURL = ReadWriteAlternateURLValue(ref sgmlDll, "SIDownloadURL", Defaults.siDownloadURL);
                        Defaults.siWebSiteMain = ReadWriteAlternateURLValue(ref sgmlDll, "SIWebSiteMain", Defaults.siWebSiteMain);
                        Defaults.siHelpCenter = ReadWriteAlternateURLValue(ref sgmlDll, "SIHelpCenter", Defaults.siHelpCenter);
                        Defaults.siUFGSCCRMain = ReadWriteAlternateURLValue(ref sgmlDll, "SIUFGSCCRMain", Defaults.siUFGSCCRMain);
                        Defaults.siUFGSChangesMain = ReadWriteAlternateURLValue(ref sgmlDll, "SIUFGSChangesMain", Defaults.siUFGSChangesMain);
                        Defaults.siUFGSCCRSection = ReadWriteAlternateURLValue(ref sgmlDll, "SIUFGSCCRSection", Defaults.siUFGSCCRSection);
                        Defaults.siUFGSChangesSection = ReadWriteAlternateURLValue(ref sgmlDll, "SIUFGSChangesSection", Defaults.siUFGSChangesSection);
                    }
                    else
                    {
                        // wipe it out
                        sgmlDll.SetProfileStringAlternateURLs(alternateURLs, string.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bAlternateURLs;
        }

        bool IsWellFormedHttpsURL(string sCheck)
        {
            Uri uriResult;
            return Uri.TryCreate(sCheck, UriKind.Absolute, out uriResult)
                && uriResult.Scheme == Uri.UriSchemeHttps;
        }

        /// <summary>
        /// Returns sDefault unless the profile holds a non-empty value for sCheck that passes the
        /// https check, or bCheckWellFormed is false. A non-empty value that fails the check is
        /// erased from the profile, and the default is kept.
        /// </summary>
        string ReadWriteAlternateURLValue(ref SgmlLibWrapper sgmlDll, string sCheck, string sDefault, bool bCheckWellFormed = true)
        {
            string sNewValue = sDefault;
            string sAlteredURL = sgmlDll.GetProfileStringAlternateURLs(sCheck, string.Empty);
            if (!string.IsNullOrEmpty(sAlteredURL))
            {
                if (!bCheckWellFormed || IsWellFormedHttpsURL(sAlteredURL))
                {
                    sNewValue = sAlteredURL;
                }
                else
                {
                    sgmlDll.SetProfileStringAlternateURLs(sCheck, string.Empty);
                }
            }
            return sNewValue;
        }

        /// <summary>
        /// The site named in the question follows the current alternate flag. A Yes answer switches
        /// the version file source and sets bAutoUFGSDownloadOnly. With bStartUFGSDownload, the
        /// check starts at once with respondAll true, so it runs even when automatic checks are
        /// off; otherwise the caller must start it. Returns true on Yes, even when no check was
        /// started.
        /// </summary>
        bool OfferMirrorUFGSDownload(bool bStartUFGSDownload = true)
        {
            // offers to download the UFGS from the alternate location when the current one presents a problem
            bool bDownloading = false;
            string sWebsite = "SpecsIntact";
            try
            {
                RegistryFunctions registryFunctions = new RegistryFunctions();
                var altURL = registryFunctions.GetSingleKeyValue(@"Software\SpecsIntact\FrontEnd\Settings", Defaults.siAltFileRegistryString, "False");
                if (altURL == "True")
                {
                    sWebsite = "Whole Building Design Guide";
                }

                string msg = String.Format("SpecsIntact encountered a problem while obtaining the UFGS Master, but can try again from an alternate location.  Would you like to try again from the {0} website?\n\nIf you select 'No,' you will not have the latest UFGS master.\n", sWebsite);

                if (dialogService.ShowMessageBox(this, msg, "Unable to Download UFGS", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    startupRepository.SwitchAlternateVersionFile();  // Switch back or to alternate UFGSm source
                    bAutoUFGSDownloadOnly = true;            // Check for new UFGS only

                    if (bStartUFGSDownload)
                    {
                        CheckSoftwareAndUFGSVersion(true);    // UFGS download
                    }
                    bDownloading = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bDownloading;
        }

        /// <summary>
        /// Uses the same status branching as the completion handler, but without fresh version
        /// lines. DownloadDir_NotHere calls CheckNewUFGS with no web info, and No_UFGS_No_URL
        /// offers the mirror download. A download in progress always shows the notice.
        /// </summary>
        void CheckUFGSStatus()
        {
            switch (startupRepository.UFGSReadyToInstall(true))
            {
                case UFGSDownloadStatus.NewVersionAvail_ReadyToInstall: // install UFGS
                    UFGSInstall(false);
                    break;
                case UFGSDownloadStatus.DownloadDir_NotHere: // check for new UFGS
                    CheckNewUFGS(true, true, null);
                    break;
                case UFGSDownloadStatus.No_UFGS_No_URL: // offer the alternate UFGS download
                    OfferMirrorUFGSDownload();
                    break;
                case UFGSDownloadStatus.NewUFGSDownloading_Wait:
                    if (!bWaitingAsynchForUFGSDownload) // if we're syncing ufgs at close - don't overwrite bWaiting flag
                    {
                        WaitForUFGSDownload("");
                    }
                    dialogService.ShowMessageBox(this, "SpecsIntact is currently obtaining the latest UFGS Master, and will notify you when this is complete.", "UFGS Download in Progress", MessageBoxButton.OK, MessageBoxImage.Information);
                    break;
            }
        }
        #endregion // check version and UFGS

        #endregion // UFGSMaster and new version checking
    }
}
