/*
 * Menu handlers for the main window view model. They convert a project's sections to automatic
 * paragraph numbering or automatic list items through a native print-process wrapper, delete and
 * print change request files, mail the error log, open UFGS web pages, and copy selected section
 * files to the clipboard. Both conversions share one path: move the tree selection up to its
 * level-one ancestor, gather sections, offer a backup, confirm the list, and call the wrapper with
 * name and error strings passed by ref. They then report counts and errors, and record the
 * converted sections as a found set shown in a found-files folder. SelectedProject,
 * SelectedTreeItem and the all-found collection are the shared state. Most handlers catch
 * exceptions, log them through ErrorLog and show a message box.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MessageBoxButton = System.Windows.MessageBoxButton;

using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

#endregion

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public partial class MainWindowViewModel: ViewModelBase
	{
		#region Convert menu item methods
		
		/// <summary>
		/// Gets the number of converted sections back from the wrapper and compares it with the
		/// number confirmed. For example, with 5 sections confirmed and a result of 3, the title
		/// becomes "Some Sections Converted", the message says 2 could not be converted, and the
		/// user is offered the log file.
		/// </summary>
		public void ConvertAutomaticNumbering()
		{
			try
			{
				SIPrntProcWrapper siPrntProcWrapper = new SIPrntProcWrapper();

				var tempProject = SelectedProject;
				string strProjectType = SelectedProject.ProjectTypeNoSpace;
				int numSection = 0;
				int result;

				// Keeps the tree item the user started from, because SelectedTreeItem may be moved
				// up to its ancestor below and CreateAndSelectFoundFilesFolder is later given this
				// original item.
				TreeItem tiOld = SelectedTreeItem;

				// Items deeper than level one, other than those under "Result Files", are replaced
				// by their level-one ancestor before sections are gathered.
				if (SelectedTreeItem != null && SelectedTreeItem.ItemLevel > 1 &&
					SelectedTreeItem.BaseType != "Result Files")
					SelectedTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;

				#region Initialize variables...
                // Convert selected / all sections
                // Selected:
                List<Section> selections = GetSelectedOrAllSections(false, true, false);
                #endregion

				// The string array supplies three button captions (back up, continue without
				// backup, cancel), each using "\n" to split the caption from its subtext, followed
				// by two prompt texts. Conversion goes ahead only when this returns true.
				if (PromptToBackupProject(tempProject, new string[] { 
					"Backup\nOpen Backup/Restore dialog first", 
					string.Format("Convert {0} to automatic paragraph numbering\nwithout first backing up {1} {2}", 
					(selections.Count == 1 ? "Section" : "Sections"), 
					strProjectType, tempProject.Name), 
					string.Format("Cancel\nDo not convert to automatic paragraph numbering") },
					string.Format("We recommend that you back up {0} {1} before converting {2} to automatic paragraph numbering.  Would you like to do this?", 
						strProjectType, tempProject.Name,
						(selections.Count == 1 ? "this Section" : "Sections")),
					string.Format("We recommend that you back up your {0} before proceeding.", strProjectType)))
				{
					// The same singular/plural choice is based on selections.Count before
					// confirmation, because ConfirmHits can still shrink the list.
					string strAskConvertMessage = "Are you sure you want to convert the " + (selections.Count == 1 ? "Section" : "Sections")
						+ " listed below?\nUpdated Sections will use automatic paragraph numbering.\n";

					// selections is passed by ref, so the user can narrow it here; numSection is
					// read only after this call, so it counts the confirmed sections.
					if (ConfirmHits("Confirm Selections", strAskConvertMessage,
						ref selections, null, false, 0, true, false, "English") == ConfirmSelections.cnfYes)
					{
						string errMsg = string.Empty;
						string convertedSections = selections.ToNullTerminatedString(y => y.Name);
						numSection = selections.Count;
						UIHelper.SetBusyState();
						// convertedSections goes in holding the confirmed names and comes back
						// holding the converted ones, which are split on '|' further down. errMsg
						// comes back holding '|'-separated error entries, and the log file is
						// written under ProcessedFilesPath.
						result = siPrntProcWrapper.ConvertToAutomaticNumberingEx(SelectedProject.ProcessedFilesPath,
							SelectedProject.SectionsPath, ref convertedSections, numSection, ref errMsg);

						// A report is shown when the ConfirmFileOps setting is on or when any
						// section was not converted; a complete success with the setting off
						// produces no message.
						if (ApplicationSetting.ConfirmFileOps || result < numSection)
						{
							string msg = string.Empty;
							string title = string.Empty;
							MessageBoxImage icon = MessageBoxImage.Asterisk;
							if (result > 0)
							{
								msg = string.Format("{0} {1} converted to use automatic paragraph numbering.", result, (result == 1 ? "Section" : "Sections"));
								title = "Sections Converted";
								if (result < numSection)
								{
									title = "Some Sections Converted";
									int nNotConverted = numSection - result;
									msg += string.Format("\n\n{0} {1} could not be converted to automatic paragraph numbering, possibly because {2} it.\n",
										nNotConverted,
										(nNotConverted == 1 ? "Section" : "Sections"),
										(nNotConverted == 1 ? "it already uses" : "they already use"));
								}
								
							}
							else
							{
								icon = MessageBoxImage.Question;
								msg = "No Sections converted to automatic paragraph numbering.\n";
								title = "Sections Not Converted";
							}

							// Only an error string longer than 8 characters adds the error block,
							// and a length above 16 switches the wording to plural; the text
							// itself is shown as returned.
							if (errMsg.Length > 8)
							{
								icon = MessageBoxImage.Hand;
								title = "Section Conversion Issues";
								// Each '|' separator becomes a line break so each entry shows on
								// its own line in the message box.
								errMsg = errMsg.Replace('|', '\n');
								string strFile = errMsg.Length > 16 ? "Sections" : "Section";
								string strFiles = errMsg.Length > 16 ? "these files" : "this file";
								msg += string.Format("\nSpecsIntact encountered errors converting the following {0} ({1} may be in use):\n{2}",
									strFile, strFiles, errMsg);
							}

							// The log is offered only on partial or total failure; answering Yes
							// opens it in the external editor.
							if (result < numSection)
							{
								string sLogPath = string.Format(@"{0}\SIAutoConvertLog.txt", tempProject.ProcessedFilesPath);
								msg += string.Format("\nPlease see {0} for more information.\n\nDo you want SpecsIntact to open this file for you?", sLogPath);
								if (dialogService.ShowMessageBox(this, msg, title, MessageBoxButton.YesNo, icon) == MessageBoxResult.Yes)
									Launch.ExternalEditor(sLogPath, "", true, IntPtr.Zero);
							}
							else
								dialogService.ShowMessageBox(this, msg, title, MessageBoxButton.OK, icon);
						}
						// The project's earlier found entry is cleared whatever the result, so a
						// failed run leaves no stale found set.
						RemoveFromAllFound(SelectedProject.Path);
						if ((result > 0) && (convertedSections.Length > 0))
						{
							// Empty pieces from the split, such as one after a trailing '|', are
							// skipped by the IsNullOrEmpty check below.
							List<string> arrConvertedSections = (from n in convertedSections.Split('|') select n).ToList();
							ObservableCollection<Section> temp = new ObservableCollection<Section>();
							foreach (string secName in arrConvertedSections)
							{
								if (!string.IsNullOrEmpty(secName))
								{
									// Names returned by the wrapper are matched back to the
									// confirmed Section objects by Name; First() throws if no
									// match exists, and the outer catch then reports the
									// exception.
									Section tempSection = (from x in selections where (x.Name == secName) select x).First();
									if (tempSection != null)
									{
										tempSection.FoundCount = 1; // needed to record that some was found
										temp.Add(tempSection);
									}
								}
							}

							if (temp.Count > 0)
							{
								// Only when the FastNetworkPerformanceJobMasters setting is
								// nonzero is the project pull table adjusted for the converted
								// sections.
								if (ApplicationSetting.FastNetworkPerformanceJobMasters != 0)
								{
									ProjectRepository pr = new ProjectRepository();
									List<Section> secs = new List<Section>(temp);
									pr.AdjustProjectPullTable(SelectedProject.SectionsPath, secs, true, -1, "");
								}

								{
									string msg = "Traditional numbering";
									// The found entry is keyed by project path and carries a label
									// and the converted sections, and AddToAllFound stores it.
									// CreateAndSelectFoundFilesFolder then builds the folder from
									// the original tree item.
									var theFound = new Tuple<string, string, ObservableCollection<Section>>(
										SelectedProject.Path, msg, temp);
									AddToAllFound(theFound);
									CreateAndSelectFoundFilesFolder(tiOld, true);
								}
							}
						}
					}
				}
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, excep.Message, "Error Converting Project", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Follows the same flow as ConvertAutomaticNumbering with three differences: an options
		/// dialog must close with true first, the wrapper writes a count per section into arrFound,
		/// and a negative wrapper result means some lists inside converted sections were left
		/// unconverted.
		/// </summary>
		public void ConvertManuallyOrderedListsToOLIs()
		{
			try
			{
				SIPrntProcWrapper siPrntProcWrapper = new SIPrntProcWrapper();

				var tempProject = SelectedProject;
				string strProjectType = SelectedProject.ProjectTypeNoSpace;
				int numSection = 0;
				int result;
				bool bAnyLstItmNotConverted = false;
				TreeItem tiOld = SelectedTreeItem;
				string errMsg = string.Empty;

				// As in the numbering conversion, a deep tree selection is moved up to its
				// level-one ancestor before sections are gathered.
				if (SelectedTreeItem != null && SelectedTreeItem.ItemLevel > 1 &&
					SelectedTreeItem.BaseType != "Result Files")
					SelectedTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;
				string sFileLocation;

				#region Initialize variables...
				// Convert selected / all sections
				// Selected:
				List<Section> selections = GetSelectedOrAllSections(false, true, false);
				#endregion

				if (PromptToBackupProject(tempProject, new string[] { 
					"Backup\nOpen Backup/Restore dialog first", 
					string.Format("Convert manually ordered lists\nwithout first backing up {0} {1}", 
					strProjectType, tempProject.Name), 
					string.Format("Cancel\nDo not convert manually ordered lists") },
					string.Format("We recommend that you back up {0} {1} before converting manually ordered lists.\nWould you like to do this?", 
						strProjectType, tempProject.Name),
					string.Format("We recommend that you back up your {0} before proceeding.", strProjectType)))
				{
					// Only WindowCloseResult is read from this dialog here; any other result
					// leaves the method without converting.
					ConvertLstsItmsViewModel convertLstsItmsViewModel = new ConvertLstsItmsViewModel();
					dialogService.ShowDialog(this, convertLstsItmsViewModel);
					if ( convertLstsItmsViewModel.WindowCloseResult == true)
					{
						string strAskConvertMessage = "Are you sure you want to convert lists in the " + (selections.Count == 1 ? "Section" : "Sections")
							+ " below?\n\nSpecsIntact can convert some lists, but attempts only those that strictly follow UFC 1-300-02 guidelines for ordered LST/ITM tags.\n";
						if (ConfirmHits("Confirm Selections", strAskConvertMessage,
							ref selections, null, false, ContextHelpID.AutoNumberManualLists, true, false, "English") == ConfirmSelections.cnfYes)
						{
							// get list of selections..
							string activeFiles = selections.ToNullTerminatedString(y => y.Name);
							// The existing comment describes arrFound; note that it has one slot
							// more than the confirmed count and is indexed by each section's
							// position in selections.
							numSection = selections.Count;
							// Array pointing to the number of lists converted for each section in the Project.. 
							// used as a SectionData.FoundCount for Found Fles display after converting
							// this way we don't have to parse the later converted sections to count tags
							int[] arrFound = new int[selections.Count+1];
							// The wrapper call runs while the busy state is shown.
							UIHelper.SetBusyState();
							#region
							// --create cp Folder if it does not yet exist
							try
							{
								// Creating the exports folder is best-effort: a failure is only
								// logged, and the next step falls back to the processed files
								// folder.
								SelectedProject.ExportsFilesPath.CreateDirectory();
							}
							catch (Exception exx)
							{ ErrorLog.LogException(exx); }
							#endregion
							// sFileLocation is passed to the wrapper and is also where the
							// list-conversion log file is expected.
							sFileLocation = Directory.Exists(SelectedProject.ExportsFilesPath) ? SelectedProject.ExportsFilesPath : SelectedProject.ProcessedFilesPath;
							result = siPrntProcWrapper.ConvertManuallyOrderedListsToOLIs( sFileLocation, SelectedProject.SectionsPath, 
								ref activeFiles, numSection, arrFound, ref errMsg);
							// The sign carries the "some lists skipped" flag and the magnitude is
							// the section count. For example, -3 with 5 sections sets the flag,
							// makes result 3 and numNotConverted 2.
							if (result < 0)
							{
								bAnyLstItmNotConverted = true;
								result = Math.Abs(result);
							}
							int numNotConverted = numSection - result;
							string msg = string.Empty;
							string title = string.Empty;
							MessageBoxImage icon = MessageBoxImage.Asterisk;
							if (result > 0)
							{
								msg = string.Format("SpecsIntact converted manually ordered lists in {0} {1} to automatic numbering/lettering.",
									result, (result == 1 ? "Section" : "Sections"));
								title = "Section Lists Converted";
								if (numNotConverted > 0)
								{
									msg += string.Format("\n\nSpecsIntact did not change {0} {1}, possibly because {2} no manually ordered lists.",
										numNotConverted,
										(numNotConverted == 1 ? "Section" : "Sections"),
										(numNotConverted == 1 ? "it has" : "they have"));
								}
								if (bAnyLstItmNotConverted)
								{
									msg += string.Format("\n\nSome lists were NOT converted, possibly because they contained tags that started in the list but ended outside it, or vice versa.");
								}
							}
							else
							{
								icon = MessageBoxImage.Question;
								msg = "No manual lists converted.\n";
								title = "Manual Lists Not Converted";
							}

							// The error block uses the same length thresholds and '|'-to-newline
							// formatting as the numbering conversion.
							if (errMsg.Length > 8)
							{
								icon = MessageBoxImage.Hand;
								title = "Section List Conversion Issues";
								errMsg = errMsg.Replace('|', '\n');
								string strFile = errMsg.Length > 16 ? "Sections" : "Section";
								string strFiles = errMsg.Length > 16 ? "these files" : "this file";
								msg += string.Format("\nSpecsIntact encountered errors converting the following {0} ({1} may be in use):\n{2}",
									strFile, strFiles, errMsg);
							}

							// Unlike the numbering conversion, this report is always shown,
							// whatever ConfirmFileOps is set to, and always offers to open the
							// log.
							string sLogPath = string.Format(@"{0}\SIListConvertLog.txt", sFileLocation);
							msg += string.Format("\n\nFor more information, please see:\n{0}\n\nDo you want SpecsIntact to open this file for you?", sLogPath);
							if (dialogService.ShowMessageBox(this, msg, title, MessageBoxButton.YesNo, icon) == MessageBoxResult.Yes)
								Launch.ExternalEditor(sLogPath, "", true, IntPtr.Zero);

							#region process updated sections..
							if ((result > 0) && (activeFiles.Length > 0))
							{
								List<string> arrConvertedSections = (from n in activeFiles.Split('|') select n).ToList();
								ObservableCollection<Section> temp = new ObservableCollection<Section>();
								foreach (string secName in arrConvertedSections)
								{
									if (!string.IsNullOrEmpty(secName))
									{
										Section tempSection = (from x in selections where (x.Name == secName) select x).First();
										if (tempSection != null)
										{
											int found;
											// The matched section's position in the confirmed list
											// selects its entry in arrFound.
											found = selections.IndexOf(tempSection);
											if (found > -1)
											{
												// A negative entry is reduced to its last three
												// digits and made positive. For example, -1004 %
												// 1000 is -4 in C#, because the remainder takes the
												// dividend's sign, so FoundCount becomes 4. A
												// non-negative entry is used as is.
												if (arrFound[found] < 0)
													tempSection.FoundCount = ((arrFound[found] % 1000) * -1);
												else
													tempSection.FoundCount = arrFound[found];
											}
											else
												tempSection.FoundCount = 0;
											temp.Add(tempSection);
										}
									}
								}

								if (temp.Count > 0)
								{
									if (ApplicationSetting.FastNetworkPerformanceJobMasters != 0)
									{
										ProjectRepository pr = new ProjectRepository();
										var secs = new List<Section>(temp);
										pr.AdjustProjectPullTable(SelectedProject.SectionsPath, secs, true, -1, "");
									}

									// Here the old found entry is cleared only when at least one
									// converted section was matched, unlike the numbering
									// conversion, which always clears it.
									RemoveFromAllFound(SelectedProject.Path);

									// The level-one item is reloaded so newly written files
									// appear, and its "Exported Files" child is refreshed if
									// present. The found set is recorded only when a tree item is
									// selected.
									if (SelectedTreeItem != null)
									{
										if (SelectedTreeItem.ItemLevel > 1)
											SelectedTreeItem = SelectedTreeItem.LevelOneAncestorOrSelf;
										ReloadChildren(SelectedTreeItem);

										if (SelectedTreeItem.Children != null)
										{
											TreeItem ti = (from x in SelectedTreeItem.Children where (x.Name == "Exported Files") select x).FirstOrDefault();
											if (ti != null)
												ReloadWindow(ti, true);
										}
										string msgList = "manually ordered lists";
										var theFound = new Tuple<string, string, ObservableCollection<Section>>(
											SelectedProject.Path, msgList, temp);
										AddToAllFound(theFound);
										CreateAndSelectFoundFilesFolder(tiOld, true);
									}
								}
							}
							#endregion
						}
					}
				}
			}
			catch (Exception exception)
			{
				ErrorLog.LogException(exception);
				dialogService.ShowMessageBox(this, exception.Message, "Error Converting Project", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		#endregion

		/// <summary>
		/// The dialog view model receives the default working directory's path and the application
		/// settings through a WindowParameterPasser before it is shown. There is no catch here, so
		/// exceptions from the repository or the dialog reach the caller.
		/// </summary>
		public void LoadChangeRequestWindow()
		{
			UIHelper.SetBusyState();
			WindowParameterPasser wpp = new WindowParameterPasser();
			WorkingDirectory wd = this.workingDirectoryRepository.GetDefault();
			wpp.DefaultDirectory = wd.Path;
			wpp.ApplicationSettings = ApplicationSetting;
			SoftwareChangeRequestViewModel softwareChangeRequestViewModel = new SoftwareChangeRequestViewModel();
			softwareChangeRequestViewModel.ParameterInfo(wpp);
			dialogService.ShowDialog(this, softwareChangeRequestViewModel);
		}

		/// <summary>
		/// An empty sForcePath or sForceCaption means the default change request folder or the
		/// default prompt is used. An empty folder listing only shows a notice.
		/// </summary>
		public void LoadDeleteChangeRequestWindow(string sForcePath = "", string sForceCaption = "")
		{
			UIHelper.SetBusyState();

			try
			{
				string strPath = string.IsNullOrEmpty(sForcePath) ? GetDefaultChangeRequestFolder() : sForcePath;
				string strMessage = string.IsNullOrEmpty(sForceCaption)? "Please select below the Change Requests that you want to delete:" : sForceCaption;
				List<Section> lstItems = sectionRepository.GetChangeRequests(strPath);
				if (lstItems.Count < 1)
				{
					string strWarning = "You have no Change Requests to delete. You must create and save a Change Request before printing or deleting Change Requests.";
					dialogService.ShowMessageBox(this, strWarning, "No Change Requests", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				else
				{
					// lstItems is narrowed by ref to the items the user confirmed, and only those
					// are deleted.
					if (ConfirmHits("Delete Change Requests", strMessage, ref lstItems, "Clicking on a Change Request will select it for deletion.", false, ContextHelpID.DeleteCRs, false, false, "English") == ConfirmSelections.cnfYes)
					{
						int nDelCnt = 0;
						TemplateRepository tr = new TemplateRepository();
						// nDelCnt counts each deleted form and is compared with the confirmed
						// count to decide whether the report shows full or partial success.
						foreach (Section sec in lstItems)
						{
							string strFileToDelete = Path.Combine(sec.Source, sec.Name);
							if (tr.DeleteTemplate(strFileToDelete))
								nDelCnt++;
							// Delete related .bak files if any
							strFileToDelete = strFileToDelete.ToLower().Replace("tpl", "bak");
							if (File.Exists(strFileToDelete))
							{
								// A failed .bak deletion lowers nDelCnt even when the form itself
								// was deleted. With 2 forms deleted and one .bak failing, nDelCnt
								// is 1, which is not 2, so the report says a Change Request was
								// deleted but not all.
								if (!tr.DeleteTemplate(strFileToDelete))
									nDelCnt--;
							}
						}

						MessageBoxImage icon = MessageBoxImage.Asterisk;
						// The result is reported when ConfirmFileOps is on or when the count falls
						// short.
						if (ApplicationSetting.ConfirmFileOps || nDelCnt != lstItems.Count)
						{
							string strTitle = "Change Request Deleted";
							string strResults = "SpecsIntact deleted the selected Change Request.";
							if (nDelCnt > 1)
							{
								strTitle = "Change Requests Deleted";
								strResults = "SpecsIntact deleted the selected Change Requests.";
							}
							if (nDelCnt != lstItems.Count)
							{
								if (nDelCnt > 0)
									strResults = "SpecsIntact deleted " + (nDelCnt == 1 ? "a Change Request" : "some Change Requests") + ", but";
								else
									strResults = "SpecsIntact";
								strResults += " could not delete all Change Request forms successfully.";
								strTitle = "Not All Change Requests Deleted";
								icon = MessageBoxImage.Exclamation;
							}
							dialogService.ShowMessageBox(this, strResults, strTitle, MessageBoxButton.OK, icon);
						}
					}
				}
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an error deleting your Change Requests.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"SpecsIntact Change Request Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			return;
		}

		/// <summary>
		/// IsSelected is cleared on every confirmed item and then reused as a "printed" flag.
		/// Printing stops at the first failed print. A missing file is skipped without being
		/// counted, keeps IsSelected false, and is listed as not printed.
		/// </summary>
		public void LoadPrintChangeRequestWindow()
		{
			UIHelper.SetBusyState();
			try
			{
				string strPath = GetDefaultChangeRequestFolder();
				List<Section> lstItems = sectionRepository.GetChangeRequests(strPath);
				if (lstItems.Count < 1)
				{
					string strWarning = "You have no Change Requests to print. You must create and save a Change Request before printing Change Requests.";
					dialogService.ShowMessageBox(this, strWarning, "No Change Requests", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				else
				{
					if (ConfirmHits("Print Change Requests", 
						"Please select below the Change Requests that you want to print.  You will next select the printer to use.\n", 
						ref lstItems, "Clicking on a Change Request will select it for printing.", false, ContextHelpID.PrintCRs, false, false, "English") == ConfirmSelections.cnfYes)
					{
						int nPrtCnt = 0;
						IPrintProcessRepository prepo = new PrintProcessRepository();
						// One default PRTFORMAT is shared by every print call in the loop.
						Lorvavex.Solveno.SIExplorer.Common.PRTFORMAT outputFormat;
						outputFormat = new PRTFORMAT();

						for (int i = 0; i < lstItems.Count; ++i)
							lstItems[i].IsSelected = false;
						for (int i = 0; i < lstItems.Count; ++i)
						{
							string strFileToPrint = Path.Combine(strPath, lstItems[i].Name);
							string sPDFName = Path.GetFileNameWithoutExtension(lstItems[i].Name) + ".pdf";
							if (File.Exists(strFileToPrint))
							{
								// The third argument is true only for the first item in the list;
								// each file gets a PDF name taken from its own name with a .pdf
								// extension.
								if (prepo.PrintSIXMLFile(strFileToPrint, outputFormat, (i == 0), sPDFName, "", "", "", "|Page {page}|"))
								{
									lstItems[i].IsSelected = true;
									nPrtCnt++;
								}
								else
									break;
							}
						}
						if (nPrtCnt != lstItems.Count || ApplicationSetting.ConfirmFileOps)
						{
							if (nPrtCnt != lstItems.Count)
							{
								int nNotPrtCnt = lstItems.Count - nPrtCnt;
								// For example, with 3 items and 1 printed, the message starts
								// "SpecsIntact printed one Change Request, but was unable to print
								// the following:" and then lists the two names whose IsSelected is
								// still false.
								string strError = (nPrtCnt > 0) ? string.Format("SpecsIntact printed {0}, but was unable to print the following:\n", (nPrtCnt == 1 ? "one Change Request" : "some Change Requests"))
									: string.Format("SpecsIntact was unable to print the following Change Request{0}:\n", (nNotPrtCnt == 1 ? string.Empty : "s"));
								foreach (Section sec in lstItems)
								{
									if (!sec.IsSelected)
										strError += sec.Name + "\n";
								}
								dialogService.ShowMessageBox(this, strError, (nNotPrtCnt == 1 ? "Change Request Not Printed" : "Change Requests Not Printed"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
							}
							else
							{
								if (nPrtCnt == 1)
									dialogService.ShowMessageBox(this, "SpecsIntact printed the selected Change Request.", "Change Request Printed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
								else
									dialogService.ShowMessageBox(this, "SpecsIntact printed the selected Change Requests.", "Change Requests Printed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
							}
						}
					}
				}
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to print your Change Requests.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"SpecsIntact Printing Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			return;
		}

		/// <summary>
		/// The log file is mailed through MAPI only if it exists; otherwise the user is shown the
		/// path that was checked.
		/// </summary>
		public void SendLogFile()
		{
			if (File.Exists(ErrorLog.ErrLogPath))
				Email.MAPImailLog(ErrorLog.ErrLogPath);
			else
				dialogService.ShowMessageBox(this, 
					String.Format("SpecsIntact could not find an error log file to send. The file\n{0}\ndoes not exist.  This might be because no errors have occurred.", ErrorLog.ErrLogPath),
					"No Error Log File", MessageBoxButton.OK, MessageBoxImage.Exclamation);
		}

		#region Show WEB Pages
		
		/// <summary>
		/// Opens the main CCR page unless the selected section is of UFGS type, in which case the
		/// section's trimmed name is appended to the section URL prefix.
		/// </summary>
		public void ShowUFGSCCRPage()
		{
			try
			{
				string strUrl = Defaults.siUFGSCCRMain;
				if ((SelectedSection != null) && (SelectedSection.Type == SectionTypes.UFGS))
				{
					strUrl = String.Format("{0}{1}", Defaults.siUFGSCCRSection, SelectedSection.Name.Trim());
				}
				Launch.OpenWebURL(strUrl);
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to access the UFGS CCR web page.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"UFGS CCR Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Opens the same main CCR URL as ShowUFGSCCRPage, without looking at the selected section.
		/// </summary>
		public void ShowUFGSPage()
		{
			try
			{
				Launch.OpenWebURL(Defaults.siUFGSCCRMain);
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to access the UFGS web page.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"UFGS CCR Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Uses the same selection rule as ShowUFGSCCRPage, but with the changes-page URLs.
		/// </summary>
		public void ShowUFGSChangesPage()
		{
			try
			{
				string strUrl = Defaults.siUFGSChangesMain;
				if ((SelectedSection != null) && (SelectedSection.Type == SectionTypes.UFGS))
				{
					strUrl = String.Format("{0}{1}", Defaults.siUFGSChangesSection, SelectedSection.Name.Trim());
				}
				Launch.OpenWebURL(strUrl);
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to access the UFGS changes web page.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"UFGS CCR Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Always opens the main changes page, whatever section is selected.
		/// </summary>
		public void ShowUFGSChangesHomePage()
		{
			try
			{
				Launch.OpenWebURL(Defaults.siUFGSChangesMain);
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to access the UFGS changes web page.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"UFGS CCR Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// The URL comes from the caller and is passed through unchanged; a failure is logged and
		/// reported.
		/// </summary>
		public void ShowSIWebSite(string sURL)
		{
			try
			{
				Launch.OpenWebURL(sURL);
			}
			catch (Exception excep)
			{
				ErrorLog.LogException(excep);
				dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to access the SpecsIntact website.\n\nIf this issue recurs, please contact SpecsIntact support.",
					"UFGS CCR Error", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
        #endregion

        /// <summary>
        /// Runs only with a project selected and a tree item below the root. Exceptions are logged
        /// only, with no message to the user.
        /// </summary>
        public void CopyFilesToClipBoard()
        {
            if (this.SelectedProject != null && this.SelectedTreeItem != null && this.SelectedTreeItem.ItemLevel > 0)
            {
                TreeItem ti = this.SelectedTreeItem;
                try
                {
                    // Level-one items and "Result Files" items take their files from SectionsPath;
                    // any other item uses its own Path.
                    string strPath = ti.ItemLevel == 1 || ti.Name == "Result Files" ? ti.SectionsPath : ti.Path;
                    UIHelper.SetBusyState();
                    string strPathName;
                    List<Section> lstSecs = this.GetSelectedSections(true, true, SectionTypes.UFGS);
                    if ((lstSecs != null) && (lstSecs.Count > 0))
                    {
                        StringCollection strCol = new StringCollection();
                        foreach (Section sec in lstSecs)
                        {
                            // UFGS sections get ".sec" appended and other types use Name as is.
                            // For example, a UFGS section "03 30 00" under "C:\Job\Sections"
                            // becomes "C:\Job\Sections\03 30 00.sec".
                            strPathName = Path.Combine(strPath, sec.Name + (sec.Type == SectionTypes.UFGS ? ".sec" : String.Empty));
                            strCol.Add(strPathName);
                        }
                        // The clipboard receives the paths as a file drop list, so they paste as
                        // files; the clipboard is left untouched when no sections are selected.
                        System.Windows.Forms.Clipboard.SetFileDropList(strCol);
                    }
                }
                catch (Exception excep)
                {
                    ErrorLog.LogException(excep);
                }
            }
        }
    }
}
