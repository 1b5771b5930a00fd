/*
 * Runs the main window's startup and update checks and the background upkeep of job and master
 * files. CheckNewUFGS and CheckNewVersion compare local data against what the website reports and
 * show task dialogs. A chosen UFGS download goes through DownloadUFGS, which records the pending
 * zip in the registry; WaitForUFGSDownload then leads to UFGSInstall, which reads that registry
 * value back. GenPullTableBackground rebuilds a pull table off the UI thread, swaps it in only
 * under strict conditions, and may offer a project reload. CheckRegistrySettings sets
 * runningVersion, which the version checks and the user count read, so it has to run before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using TaskDialogInterop;

using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels {
	public partial class MainWindowViewModel {
		/// <summary>
		/// Runs only when the CheckNewUFGS setting is 1 or respondAll is set; the non-short-circuit
		/// | evaluates both, which is harmless here. The tuple holds the available date, download
		/// URL, size and required SpecsIntact version, in that order. respondAll also reports the
		/// up-to-date case. bWarnIfNoconnect controls the dialog shown when the website gives no
		/// URL.
		/// </summary>
		private void CheckNewUFGS(bool respondAll = false, bool bWarnIfNoconnect = true, Tuple<DateTime, string, string, Version> ufgsCurrentVersion = null) {
			if (ApplicationSetting.CheckNewUFGS == 1 | respondAll) {
				// Searches the nested tree for the first item named exactly "UFGS". When there is
				// none, the method shows nothing.
				TreeItem ufgsLevel = ListofJobsAndMasters.FirstOrDefaultFromMany((TreeItem y) => y.Children, s => s.Name == "UFGS");
				if (ufgsLevel != null) {
					DateTime dateofUFGSCurrent = DateTime.MinValue;
					DateTime dateofUFGSAvailable = DateTime.Now;
					string raUFGSURL = string.Empty;
					string ufgsSize = string.Empty;
					Version requiredSIv = new Version("4.5.0");
					string content = string.Empty;
					string instruction = string.Empty;

					string verificationText = "Don't check for a new UFGS when SpecsIntact starts";
					VistaTaskDialogIcon icon = VistaTaskDialogIcon.Warning;
					// dateCompare stays 0 unless a URL was obtained. The up-to-date report below
					// also requires a URL, so this default never produces a false "most current"
					// message.
					int dateCompare = 0;
					string downloadDirectory = startupRepository.GetDefaultDownloadLocation();
					// A supplied tuple is reused only when URL, size and required version are all
					// present; its date is not checked. Otherwise the values are queried again.
					if (ufgsCurrentVersion != null 
						&& (!string.IsNullOrEmpty(ufgsCurrentVersion.Item2) && !string.IsNullOrEmpty(ufgsCurrentVersion.Item3) && ufgsCurrentVersion.Item4 != null)) {
						// use what we are given
					} else {
						// otherwise query for it
						ufgsCurrentVersion = startupRepository.GetUFGSVersion(downloadDirectory);
					}
					dateofUFGSAvailable = ufgsCurrentVersion.Item1;                                             // Available date
					raUFGSURL = ufgsCurrentVersion.Item2;                                                      // URL for current UFGS download on webserver
					ufgsSize = ufgsCurrentVersion.Item3;                                                       // Size of current UFGS on webserver
					requiredSIv = ufgsCurrentVersion.Item4;										               // Required SI version for next UFGS
						
					// The local master's date comes from the Date element of Ufgs_Last.sib. A
					// missing file, a missing element or an unparseable date each lead to the same
					// "could not determine its date" dialog.
					string nextModifyAndArchivedDateXMLPath = Path.Combine(ufgsLevel.Path, "Ufgs_Last.sib");
					if (File.Exists(nextModifyAndArchivedDateXMLPath)) {
						XElement nextModifyAndArchivedDate = Lorvavex.Solveno.SIExplorer.Common.Extensions.LoadSIBDocument(nextModifyAndArchivedDateXMLPath).GetElement("Date");
						if (nextModifyAndArchivedDate != null) {
							if (DateTime.TryParse(nextModifyAndArchivedDate.Value, out dateofUFGSCurrent)) {
								// An empty URL is treated as a failure to reach the website.
								if (!string.IsNullOrEmpty(raUFGSURL)) {
									// Example: local 01/15 against available 03/01 gives a
									// negative result, so a download is offered. Equal or later
									// local dates offer nothing and are reported only when
									// respondAll is set.
									dateCompare = DateTime.Compare(dateofUFGSCurrent, dateofUFGSAvailable);
									if (dateCompare < 0)   // Local copy older than Available copy
									{
										// Example: running 4.4.2 against required 4.5.0 compares
										// below zero, so the dialog explains that the newer UFGS
										// is unsupported.
										bool bSIVersionCurrent = runningVersion.CompareTo(requiredSIv) >= 0 ;
										if (bSIVersionCurrent) {
											instruction = "A newer UFGS version is available.";
											content = string.Format("Your UFGS dated {0:MM/dd/yyyy} is older than the current version dated {1:MM/dd/yyyy}.", dateofUFGSCurrent, dateofUFGSAvailable);
										} else {
											instruction = string.Format("A new UFGS requires SI version {0}.", requiredSIv);
											content = string.Format("A newer UFGS dated {0:MM/dd/yyyy} is available, but it requires SpecsIntact version {1} or higher.\n\nYou should NOT download it until you install newer SpecsIntact software.", dateofUFGSAvailable, requiredSIv);
										}
										icon = VistaTaskDialogIcon.Information;
										// Passing !bSIVersionCurrent switches TaskDialogUFGS to
										// the layout where Ignore is the first button and Download
										// is the second.
										TaskDialogUFGS(instruction, content, verificationText, downloadDirectory, raUFGSURL, ufgsSize, icon, false, !bSIVersionCurrent);
									}
								}   // Could not connect
								else if (bWarnIfNoconnect) {
									instruction = "Could not check for a new UFGS."; // caption                    
									content = "SpecsIntact could not connect to the SpecsIntact website.  Your internet connection or the SpecsIntact website might be unavailable.  We will try again the next time you start up SpecsIntact.";
									// The dialog has only a Close button but keeps the
									// verification checkbox, so the user can still turn off future
									// checks.
									TaskDialogUFGS(instruction, content, verificationText, downloadDirectory, raUFGSURL, ufgsSize, icon,true);
								}
								// Only a manual check reports a current or newer copy: 0 means the
								// same date, and a positive value means the local copy is newer.
								// Clearing verificationText hides the "don't check" checkbox for
								// this report.
								if (respondAll && !string.IsNullOrEmpty(raUFGSURL) && (dateCompare >= 0)) {
									instruction = "Your version of the UFGS is " + (dateCompare == 0 ? "the most current available." : "newer than the current web release.");
									content = dateCompare == 0 ? "You have the most current version of the UFGS." : "You have a newer version of the UFGS.";
									verificationText = string.Empty;
									icon = VistaTaskDialogIcon.Information;
									TaskDialogUFGS(instruction, content, verificationText, downloadDirectory, raUFGSURL, ufgsSize, icon,true);
									return;
								}
							} else {
								//may be null 
								instruction = "SpecsIntact could not determine the date of your UFGS Master";
								content = "You have a UFGS Master, but SpecsIntact could not determine its date.";
								TaskDialogUFGS(instruction, content, verificationText, downloadDirectory, raUFGSURL, ufgsSize, icon);
								return;
							}
						} else {
							//may be null 
							instruction = "SpecsIntact could not determine the date of your UFGS Master";
							content = "You have a UFGS Master, but SpecsIntact could not determine its date.";
							TaskDialogUFGS(instruction, content, verificationText, downloadDirectory, raUFGSURL, ufgsSize, icon);
							return;
						}
					} else {
						//could not get to my xml doc
						instruction = "SpecsIntact could not determine the date of your UFGS Master";
						content = "You have a UFGS Master, but SpecsIntact could not determine its date.";
						TaskDialogUFGS(instruction, content, verificationText, downloadDirectory, raUFGSURL, ufgsSize, icon);
					}
				}
			}
		}
		/// <summary>
		/// Shows one UFGS dialog. The title and buttons depend on useCloseButton and
		/// bNotRecommended. A download choice first shows PromptDownloadUFGS, then starts
		/// DownloadUFGS with bWait set so the install prompt follows. A checked verification box
		/// stores "Check For New UFGS" as 0.
		/// </summary>
		private void TaskDialogUFGS(string mainInstruction, string content, 
			string verificationText, string downloadDirectory, string ufgsURL, string ufgsSize, 
			VistaTaskDialogIcon icon, bool useCloseButton = false, bool bNotRecommended = false) {
			bool usingVerify = false;
			var optionsN = new TaskDialogOptions {
				MainIcon = icon,
				Title = useCloseButton? "Current UFGS Version" : "New UFGS Version",
				MainInstruction = mainInstruction,
				Content = content
			};
			if (!string.IsNullOrEmpty(verificationText)) {
				optionsN.VerificationText = verificationText;
				usingVerify = true;
			}
			if (useCloseButton) {
				optionsN.CommonButtons = TaskDialogCommonButtons.Close;
			} else if (bNotRecommended == true) {
				optionsN.CommandButtons = new[] { 
					"Ignore (recommended)\nWithout downloading the unsupported UFGS.",
					"Download the new UFGS (not recommended)\nYour SpecsIntact software does not support this UFGS version"
				};
			} else {
				optionsN.CommandButtons = new[] { 
					"Download the latest UFGS\nTo your default Working Directory downloads folder",
					"Ignore\nWithout downloading current version."
				};
			}
			 dialogService.ShowTaskDialog(this, optionsN, result => {
				if (!(useCloseButton)) {
					if (result.CommandButtonResult.HasValue) {
						// Download is button 0 in the normal layout and button 1 in the
						// not-recommended layout, matching the arrays above.
						if (result.CommandButtonResult.Value == (bNotRecommended? 1 : 0)) {
							PromptDownloadUFGS();
							DownloadUFGS(ufgsURL, downloadDirectory, ufgsSize, true);
						}
					}
				}
				// Applies whichever button was pressed, including Close.
				if (usingVerify) {
					if (result.VerificationChecked.HasValue) {
						if (result.VerificationChecked.Value) {
							// save verification as true
							this.applicationSettingRepository.SaveSingleSetting("Check For New UFGS", 0);
						}
					}
				}
			});
		}
		/// <summary>
		/// Starts a UFGS download with no dialogs and without waiting, so no install prompt follows
		/// from here. It needs a tuple with both a URL and a size; otherwise it does nothing.
		/// </summary>
		private void DownloadUfgsWithoutPrompt(Tuple<DateTime, string, string, Version> ufgsCurrentVersion = null) {
			if (ufgsCurrentVersion != null) {
				string ufgsURL = ufgsCurrentVersion.Item2;
				string ufgsSize = ufgsCurrentVersion.Item3;

				if (!string.IsNullOrEmpty(ufgsURL) && !string.IsNullOrEmpty(ufgsSize)) {
					string downloadDirectory = startupRepository.GetDefaultDownloadLocation();
					DownloadUFGS(ufgsURL, downloadDirectory, ufgsSize);
				}
			}
		}
		/// <summary>
		/// Runs only when the CheckNewSoftware setting is 1. Without a supplied version, it queries
		/// the website into the Downloads folder of the default working directory. A failed query
		/// leaves comparisonReleased at 0, so only the warning is shown. Any difference, older or
		/// newer, shows the second dialog.
		/// </summary>
		private void CheckNewVersion(Version releasedVersion = null) {
			if (ApplicationSetting.CheckNewSoftware == 1) {
				int comparisonReleased = 0;
				if (releasedVersion == null) {
					WorkingDirectory workingDir = workingDirectoryRepository.GetDefault();
					releasedVersion = startupRepository.GetSoftwareVersionWebsite(Path.Combine(workingDir.Path, "Downloads"));
				}

				if (releasedVersion != null) {
					// Example: running 4.5.0 against released 4.6.0 gives -1, so the "older
					// version" text is shown and the website button is the default.
					comparisonReleased = runningVersion.CompareTo(releasedVersion);
				} else {
					var optionsT = new TaskDialogOptions {
						MainIcon = VistaTaskDialogIcon.Warning,
						Title = "Current SpecsIntact Version",
						CommonButtons = TaskDialogCommonButtons.Close
					};
					optionsT.MainInstruction = ("Could not check for new software.");
					optionsT.Content = ("We could not connect to the SpecsIntact website this time, but will try again the next time you start SpecsIntact.");
					optionsT.VerificationText = ("Don't check for new software.");
					 dialogService.ShowTaskDialog(this, optionsT, result => {
						if (result.VerificationChecked.HasValue) {
							if (result.VerificationChecked.Value) {
								this.applicationSettingRepository.SaveSingleSetting("Check For New Software", 0);
							}
						}
					});
				}
				if (comparisonReleased != 0) {
					var optionsW = new TaskDialogOptions {
						MainIcon = VistaTaskDialogIcon.Information,
						CommandButtons = new[] {
							"Open SpecsIntact Website\nTo download the current version.",
							"Ignore\nWithout downloading current version."
						},
						Title = "Current SpecsIntact Version",
						VerificationText = "Don't warn me about this again."
					};
					if (comparisonReleased < 0) {
						optionsW.DefaultButtonIndex = 0;
						optionsW.MainInstruction = "You have an older version of SpecsIntact";
						optionsW.Content = string.Format("Your SpecsIntact version {0} is older than the current version {1}.", runningVersion, releasedVersion);
					} else {
						// When the running copy is newer, Ignore becomes the default button.
						optionsW.DefaultButtonIndex = 1;
						optionsW.MainInstruction = "You have a newer version of SpecsIntact";
						optionsW.Content = string.Format("Your SpecsIntact version {0} is newer than the current version {1}.", runningVersion, releasedVersion);
					}
					 dialogService.ShowTaskDialog(this, optionsW, result => {
						if (result.CommandButtonResult.HasValue) {
							if (result.CommandButtonResult.Value == 0) {
								// Button 0 opens the download site through Launch.ExternalEditor.
								Launch.ExternalEditor(Defaults.siDownloadURL);
							}
						}
						if (result.VerificationChecked.HasValue) {
							if (result.VerificationChecked.Value) {
								this.applicationSettingRepository.SaveSingleSetting("Check For New Software", 0);                            
							}
						}
					});                    
				}
			}
		}
		/// <summary>
		/// Reads the zip path that DownloadUFGS stored under siDownloadFile. Yes opens the
		/// backup/restore window and then passes the path to UFGSReset. Cancel removes the
		/// download. No leaves the file and the registry value untouched.
		/// </summary>
		private void UFGSInstall(bool bSkipPrompt = false) {
			RegistryFunctions regFunc = new RegistryFunctions();
			string sPath;

			sPath = regFunc.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings", Defaults.siDownloadFile, string.Empty);
			// bSkipPrompt behaves as if the user answered Yes.
			MessageBoxResult result = bSkipPrompt? MessageBoxResult.Yes: PrompttoInstallUFGS();
			switch (result) {
				case MessageBoxResult.Yes:
					 LoadBackupRestoreWindow(true, true, false);
					 UFGSReset(sPath);
					break;
				case MessageBoxResult.Cancel:
					startupRepository.RemoveUFGSDownload(sPath);
					break;
			}
		}
		/// <summary>
		/// An informational message that TaskDialogUFGS shows just before it starts a download.
		/// </summary>
		private void PromptDownloadUFGS() {
			string s = "SpecsIntact is now attempting to download the most current UFGS Master from the internet.  This may take several minutes, depending on your internet connection speed." + "\n\n";
			s = s + "You may continue to work while SpecsIntact obtains the new UFGS Master.  Please do not turn off your computer until SpecsIntact notifies you that it has successfully downloaded a new file, or this update may fail." + "\n";
			dialogService.ShowMessageBox(this, s, "Install UFGS", MessageBoxButton.OK, MessageBoxImage.Information);
		}
		/// <summary>
		/// The Yes/No/Cancel answer is returned to UFGSInstall, which acts on it.
		/// </summary>
		private MessageBoxResult PrompttoInstallUFGS() {
			string s = "SpecsIntact successfully downloaded the latest UFGS Master.  Do you want to install and connect this master now?" + "\n\n";
			s = s + "Select 'Yes' to install and connect the UFGS Master now." + "\n\n";
			s = s + "If you select 'No' you will be prompted to install and connect this UFGS Master the next time you use SpecsIntact." + "\n\n";
			s = s + "Select 'Cancel' to delete the downloaded Master without using it." + "\n";
		   return dialogService.ShowMessageBox(this, s, "Install UFGS", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);            
		}
		/// <summary>
		/// Starts the download, then records the zip path, the error-file path and the expected
		/// size in the registry for the later install steps. Exceptions are logged, not rethrown.
		/// WaitForUFGSDownload is async void, so this method returns before the download completes
		/// even when bWait is set.
		/// </summary>
		private void DownloadUFGS(string ufgsURL, string downloadDirectory, string sExpectedSize, bool bWait = false, bool bProgress = false) {
			// start the download of the .zip file
			try {
				Launch.StartSIDownload(ufgsURL, downloadDirectory, string.Empty, string.Empty, bProgress);

				// prepare the registry with filepath and bool to indicate asynch download has occurred but not completed/installed yet
				RegistryFunctions regFunc = new RegistryFunctions();
				// The file names are appended after a backslash, so for a directory D the stored
				// zip path is D\UFGS_M.zip.
				regFunc.ModifyKey("Software\\SpecsIntact\\FrontEnd\\Settings", Defaults.siDownloadFile, downloadDirectory + "\\UFGS_M.zip", RegistryValueKind.String);
				regFunc.ModifyKey("Software\\SpecsIntact\\FrontEnd\\Settings", Defaults.siDownloadFileErr, downloadDirectory + "\\UFGS_M_ERR.txt", RegistryValueKind.String);
				regFunc.ModifyKey("Software\\SpecsIntact\\FrontEnd\\Settings", Defaults.siDownloadFileSize, sExpectedSize, RegistryValueKind.String);
				// wait for the download to finish and check result accordingly
				if (bWait) {
					WaitForUFGSDownload(downloadDirectory);
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
		}
		/// <summary>
		/// async void: the flag marks the wait in progress. Because the catch swallows exceptions,
		/// the flag is reset afterwards on both success and failure. An empty directory falls back
		/// to the default download location.
		/// </summary>
		private async void WaitForUFGSDownload(string downloadDirectory = "") {
			bWaitingAsynchForUFGSDownload = true;
			try {
				RegistryFunctions regFunc = new RegistryFunctions();
				if (string.IsNullOrEmpty(downloadDirectory)) {
					downloadDirectory = startupRepository.GetDefaultDownloadLocation();
				}
				if (!string.IsNullOrEmpty(downloadDirectory)) {
					// The blocking check runs on a thread-pool thread, so the UI stays responsive.
					// The await resumes on the caller's context before the install prompts appear.
					await Task.Run(() => { Launch.CheckSIDownload(downloadDirectory, "UFGS_M.zip"); });
					// Available leads to the install prompt, and UnsupportedSIVersion leads to the
					// mirror offer. Any other status does nothing.
					UFGSDownloadStatus ufgsStatus = startupRepository.UFGSReadyToInstall(true);
					if (ufgsStatus == UFGSDownloadStatus.Available) {
						UFGSInstall();
					} else if (ufgsStatus == UFGSDownloadStatus.UnsupportedSIVersion) {
						OfferMirrorUFGSDownload(true);
					}
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
			bWaitingAsynchForUFGSDownload = false;
		}
		/// <summary>
		/// Regenerates pull.tbl into pulltbl.tmp in the background. It replaces pull.tbl only if
		/// the new table is complete and different, pull.tbl's CRC is unchanged since the start,
		/// and no pulltbl.out exists. The old table is kept as pulltbl.bck. Exceptions are logged.
		/// </summary>
		private async void GenPullTableBackground(string sType, string sName, string sPath, bool bAddTitles = true) {
			if (!string.IsNullOrEmpty(sPath)) {
				string sPathTemp = sPath + "\\pulltbl.tmp";
				string sPathPullAdjustOut = sPath + "\\pulltbl.out";
				int iFasterPullTable = ApplicationSetting.FastNetworkPerformanceJobMasters;
				try {
					// delete old temp or .out
					if (File.Exists(sPathTemp)) {
						File.Delete(sPathTemp);
					}
					if (File.Exists(sPathPullAdjustOut)) {
						File.Delete(sPathPullAdjustOut);
					}
					bool bPullTableSwap = false;
					if (!(File.Exists(sPathTemp)) && !(File.Exists(sPathPullAdjustOut))) {
						await Task.Run(() => {
							string sPathPullTable = sPath + "\\pull.tbl";
							string sPathPullTableBackup = sPath + "\\pulltbl.bck";
							ProjectRepository projectRepository = new ProjectRepository();
							SgmlLibWrapper SGML_LIB = new SgmlLibWrapper();
							// The CRC is taken before generation so that edits made to pull.tbl
							// during generation can be detected.
							uint pullTableCRC = SGML_LIB.GetFileCRC(sPathPullTable);
							projectRepository.GenerateProjectPullTable(sPath, true, iFasterPullTable, "pulltbl.tmp");
							if (File.Exists(sPathTemp)) {
								// conditionally update the Pull Table
								if (File.Exists(sPathPullTable) && CheckandComparePullTables(sPathPullTable, sPathTemp) < 1) {
									// either no change or an incomplete proposed table
									File.Delete(sPathTemp);
									return;
								}
								bPullTableSwap = true;
								if (File.Exists(sPathPullTable)) {
									// A pulltbl.out that appeared during generation also blocks
									// the swap.
									if (File.Exists(sPathPullAdjustOut) || SGML_LIB.GetFileCRC(sPathPullTable) != pullTableCRC) {
										// cannot backup CRC has changed, user may have made changes while program was running
										File.Delete(sPathTemp);
										bPullTableSwap = false;
									} else {
										// The old backup is deleted first because File.Move throws
										// when the destination already exists.
										File.Delete(sPathPullTableBackup);
										File.Move(sPathPullTable, sPathPullTableBackup);
									}
								}
								if (bPullTableSwap) {
									File.Move(sPathTemp, sPathPullTable);
								}
							}
						});
						// ask to reload a project for user if pull table has changed
						if (bPullTableSwap && SelectedTreeItem != null && SelectedTreeItem.ItemLevel > 0) {
							AskToReloadModifiedProject(sPath);
						}
					}
				}
				catch (Exception ex) {
					ErrorLog.LogException(ex);
				}
			}
		}
		/// <summary>
		/// Acts only when the selected item's level-one ancestor loaded its sections from a pull
		/// table at sPath, compared case-insensitively. ASK_RELOAD_PROJECTS defaults to 1, meaning
		/// ask; 2 reloads without asking and 0 never reloads. A remembered "Reload" is stored as 2
		/// and a remembered "Ignore" as 0.
		/// </summary>
		private void AskToReloadModifiedProject(string sPath) {
			try {
				uint uiReload;
				string siniSetting;
				if (!string.IsNullOrEmpty(sPath) && SelectedTreeItem != null && SelectedTreeItem.ItemLevel > 0) {
					// check levelone of current node for changed project
					TreeItem levelOneNode = SelectedTreeItem.LevelOneAncestorOrSelf;
					if (levelOneNode != null && levelOneNode.SectionsLoadedFromPullTable && string.Equals(levelOneNode.SectionsPath, sPath, StringComparison.CurrentCultureIgnoreCase)) {
						siniSetting = "ASK_RELOAD_PROJECTS";
						uiReload = this.applicationSettingRepository.GetINISettingInt(siniSetting, 1);
						if (uiReload == 1) { // Ask
							uiReload = 1;
							var optionsN = new TaskDialogOptions {
								MainIcon = VistaTaskDialogIcon.Information,
								CommandButtons = new[] {
									"Reload it",
									"Ignore for now\nIt will be current the next time your load it"
								},
								Title = "Project Changed",
								MainInstruction = $"{levelOneNode.ProjectType} {levelOneNode.Name} has changed, and may not be current.\nIt will be current the next time you load it, but you can reload it now to ensure it is current.",
								Content = "Do you want to reload it now?",
								VerificationText = "Remember this answer and use it again next time without asking"
							};
							dialogService.ShowTaskDialog(this, optionsN, result => {
								if (result.CommandButtonResult.HasValue) {
									// Button 0 (Reload) maps to 1 and anything else to 0. With no
									// button result, uiReload stays 1, so the project is reloaded
									// below.
									uiReload = (uint)(result.CommandButtonResult.Value == 0 ? 1 : 0);
									if (result.VerificationChecked.HasValue) {
										if (result.VerificationChecked.Value) {
											// save verification
											this.applicationSettingRepository.SetINISettingInt(siniSetting, uiReload == 0 ? 0 : 2);
										}
									}
								}
							});
						}
						if (uiReload > 0) {
							ReloadWindow(levelOneNode, true);
						}
					}
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
		}
		/// <summary>
		/// Compares the two files byte by byte after reading each fully into memory. It returns
		/// false when either file is missing, the lengths differ, or a read fails; failures are
		/// logged.
		/// </summary>
		private bool FileEquals(string path1, string path2) {
			// Read in all the bytes and compare them.
			bool ret = false;
			try {
				if (File.Exists(path1) && File.Exists(path2)) {
					byte[] file1 = File.ReadAllBytes(path1);
					byte[] file2 = File.ReadAllBytes(path2);

					if (file1.Length == file2.Length) {
						ret = true;
						for (int i = 0; i < file1.Length; i++) {
							if (file1[i] != file2[i]) {
								ret = false;
								break;
							}
						}
					}
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
			return ret;
		}
		/// <summary>
		/// Returns 1 when the proposed table differs, 0 when it is identical, and -1 when its last
		/// line is not exactly "*****". It also returns 0 when either file is missing or the
		/// proposed file cannot be read. Example: matching lines ending in "*****" give 0; the same
		/// text with one changed line gives 1.
		/// </summary>
		private int CheckandComparePullTables(string pathCurrent, string pathProposed) {
			// returns -1 if proposed .tmp file is incomplete
			int ret = 0;
			try {
				if (File.Exists(pathCurrent) && File.Exists(pathProposed)) {
					string[] linesNew = File.ReadAllLines(pathProposed);
					ret = -1;
					int iLinesNew = linesNew.Length;
					if (iLinesNew > 0 && linesNew[iLinesNew - 1] == "*****") {
						string[] linesOld = File.ReadAllLines(pathCurrent);
						ret = StringArraysEqual(linesOld, linesNew) ? 0 : 1;
					}
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
			return ret;
		}
		/// <summary>
		/// Ordinal, order-sensitive comparison. Different lengths return false, and a null array
		/// raises an exception that is logged before false is returned.
		/// </summary>
		private bool StringArraysEqual(string[] arr1, string[] arr2) {
			bool ret = false;
			try {
				if (arr1.Length == arr2.Length) {
					ret = true;
					for (int i = 0; i < arr1.Length; i++) {
						if (arr1[i] != arr2[i]) {
							ret = false;
							break;
						}
					}
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
			return ret;
		}
		/// <summary>
		/// Sets runningVersion, the application directory and the exe path, which later checks
		/// depend on. isNewVersion is true on a first run, when the "SpecsIntact Version" value is
		/// missing, or when the running version is above the saved one. The key test happens before
		/// CheckForSettings, so it reflects the registry as it was before that call.
		/// </summary>
		private void CheckRegistrySettings() {
			Assembly assy = Assembly.GetExecutingAssembly();
			runningVersion = assy.GetName().Version;
			string assyName = assy.GetName().Name + ".exe";

			// Removes the exe name from the full location and keeps the trailing separator, so
			// Path.Combine below rebuilds the exe path.
			applicationPath = assy.Location.Replace(assyName, string.Empty);
			applicationExeFullPath = Path.Combine(applicationPath, assyName);
			helpRepository.SetHelpPath(applicationPath);

			string sRegID = "Software\\SpecsIntact\\FrontEnd\\Settings";
			isNewVersion = !startupRepository.CheckKeyExists(sRegID, "SpecsIntact Version");

			int iCheckSoftware = 0;
			// check and update missing standard values
			startupRepository.CheckForSettings(applicationPath, runningVersion.ToString());

			//get registry version
			Version savedVersion = startupRepository.GetSoftwareVersionRegistry();
			if (savedVersion != null) {
				// current version is > registry version
				iCheckSoftware = runningVersion.CompareTo(savedVersion);
			}
			// Only the first-run flag is passed on, because the policy value 1 applies to first
			// runs alone.
			if (isNewVersion || iCheckSoftware > 0) {
				CheckDisableNewSoftwareCheck(isNewVersion);
			}
			isNewVersion = isNewVersion || iCheckSoftware > 0;
			// save values for first instance
			if (isNewVersion) {
				// we have a new release,  save home directory path to registry
				try {
					RegistryFunctions regFunc = new RegistryFunctions();
					string installationLoc = Path.GetDirectoryName(assy.Location);
					// AppPath is stored as a directory without a trailing separator, unlike
					// applicationPath.
					regFunc.WriteOurRegistryString("FrontEnd", "Settings", "AppPath", installationLoc);
				}
				catch (Exception ex) {
					ErrorLog.LogException(ex);
				}
			}
		}
		/// <summary>
		/// Reads the machine policy DisableSoftwareUpdateChecks, which defaults to "0". "2" always
		/// turns off the user's software check, "1" does so only on a first run, and any other
		/// value changes nothing. Errors are logged.
		/// </summary>
		private void CheckDisableNewSoftwareCheck(bool bFirstEver) {
			// use machine policy
			string sDefault = "0";
			try {
				RegistryFunctions regFunc = new RegistryFunctions();
				sDefault = regFunc.GetHKLMSingleKeyValue(@"Software\SpecsIntact\Settings","DisableSoftwareUpdateChecks",sDefault);
				if ((sDefault == "1" & bFirstEver) || sDefault == "2") {
					// turn off check for new software permanently for this user
					// or during first new instance on upgrade
					// based on machine policy to update announcements (value 1) or updates (value 2) only
					regFunc.WriteOurRegistryString("FrontEnd","Settings","Check For New Software","0");
				}
			}
			catch (Exception ex) {
				ErrorLog.LogException(ex);
			}
        }
		/// <summary>
		/// Both repository checks receive the registry list by ref and may change it, as may the
		/// lost-directories message. Changes are saved whenever either returned list is non-null,
		/// even if it is empty. The possibly updated registry list is returned.
		/// </summary>
		private List<WorkingDirectory> GetAllWDs() {
			// retrieve the most current values for the wds from both places
			List<WorkingDirectory> registryDirectories = workingDirectoryRepository.GetAll();
			// get the WDs that are unavailable and have user accessible value saved to db
			List<WorkingDirectory> dbLostWDs = workingDirectoryRepository.CheckforUnavailableDirectories(ref registryDirectories);
			// get the WDs that are available and have user accessible value false in db
			List<WorkingDirectory> dbFoundWDs = workingDirectoryRepository.CheckforAvailableDirectories(ref registryDirectories);
			if (dbLostWDs != null || dbFoundWDs != null) {
				if (dbLostWDs != null && dbLostWDs.Count > 0) {
					DisplayLostWorkingDirectoriesMessage(ref dbLostWDs, ref registryDirectories);
				}
				if (dbFoundWDs != null && dbFoundWDs.Count > 0) {
					DisplayFoundWorkingDirectoriesMessage(ref dbFoundWDs);
				}
				workingDirectoryRepository.SaveChanges(registryDirectories);
			}
			return registryDirectories;
		}
		/// <summary>
		/// A false Key means the user has not been counted. Its Value is passed on to the count
		/// dialog.
		/// </summary>
		private void CheckUserCount() {
			KeyValuePair<bool, int> retVal = startupRepository.GetUserCountValue();
			if (!retVal.Key) {
				// user has not been counted yet
				LoadUserCountDialog(retVal.Value);
			}
		}
        /// <summary>
        /// A non-empty override text skips sending and records success directly. Otherwise the
        /// count URL is formatted with the selected type, and "&amp;duplicate=1" is added for a
        /// previously counted user. Success stores the running version; failure stores the
        /// incremented count, so 2 becomes 3. The result is always shown in a message box.
        /// </summary>
        private void DoUserCount(string sOverrideText, string sSelectedType, bool bPrevCount, int iFailCount = 0) {
			string sMsg = string.Empty;
			string sCaption = "SpecsIntact";
			MessageBoxImage imgbox = MessageBoxImage.Information;
            if (string.IsNullOrEmpty(sOverrideText)) {
                // send the user count
                string sURL = string.Format(Defaults.siCountURL, sSelectedType);
                if (bPrevCount) {
                    sURL += "&duplicate=1";
                }
                if (WebConnect.SendUserCount(sURL)) {
					startupRepository.SetSuccessValue(runningVersion.ToString().Trim());
					sMsg = "Thank you for allowing us to count you!";
				} else {
					startupRepository.SetFailureCountValue(++iFailCount);
					sMsg = "SpecsIntact was unable to count you this time, but will attempt to do so again the next time you start this program.";
					sCaption = "Not Counted";
					imgbox = MessageBoxImage.Warning;
				}
            } else {
				startupRepository.SetSuccessValue(runningVersion.ToString().Trim());
				sMsg = "Thank you!";
			}
			dialogService.ShowMessageBox(this, sMsg, sCaption, MessageBoxButton.OK, imgbox);
		}
    }
}
