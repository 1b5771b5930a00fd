/*
 * Handles navigation and user actions for the main window's tree of Jobs and Masters and its
 * right-hand list of sections. Overwriting sections confirms the selection, asks the section
 * repository to overwrite each one, reports each outcome and then rebuilds the tree selection
 * through ReloadWindow, which also reloads the project and its sections. Back and forward history
 * is kept as "path|folder|subfolder|" strings on two stacks plus a current entry.
 * ProcessBackForward replays those entries through GoToFolder, which shares LastUsedJobOrMaster
 * with ReOpenLast and calls GoToSubFolder. The remaining methods save the last-used project and
 * the window size, open a double-clicked file, and apply chosen icon colours to tree nodes and
 * section rows.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
	public partial class MainWindowViewModel : ViewModelBase
	{
		#region OverWrite Section
		/// <summary>
		/// Does nothing when the right-side selection is empty or the user does not answer OK.
		/// Otherwise each confirmed section is overwritten from its source and a warning is shown
		/// for each failure. A summary follows when ConfirmFileOps is set, and the tailoring window
		/// opens when TailorSections is 1 and at least one section succeeded.
		/// </summary>
		private void OverWriteSection()
        {
            UIHelper.SetBusyState();
			string messageString = string.Empty;
			int intTotalFilesOverWritten = 0;
			if (rightSideSelectedSections != null && rightSideSelectedSections.Count > 0)
			{
                List<Section> overwrittenSections = new List<Section>();
                // Only entries of type Section are offered for overwrite, while the cache below
                // still receives every selected entry, whatever its type.
                List<Section> selectedSections = rightSideSelectedSections.Where(y => y.Type==SectionTypes.Section).ToList();
                
				    List<TreeItem> existingSections = new List<TreeItem>();
					foreach (var section in rightSideSelectedSections)
					{
						existingSections.Add(section.ToTreeitem());

					}
					
					// The whole selection, converted to tree items, is stored under
					// "addedSections" with no expiry; a later Set with the same key replaces it.
					MemoryCache.Default.Set("addedSections", existingSections, DateTimeOffset.MaxValue);

                    // The tree item is captured before the dialogs and repository calls so the
                    // window can be reloaded back to it afterwards.
                    var treeItemToReload = SelectedTreeItem;

                    
					string[] strOutput = new string[2];
                    // selectedSections is passed by ref, so the loop below works on whatever list
                    // the confirmation dialog leaves in it.
                    var confirmation = ConfirmHits("Confirm Selections", "Are you sure you want to overwrite the Sections listed below?", ref selectedSections, null, false, ContextHelpID.OverwriteSections);
					if (confirmation == ConfirmSelections.OK)
					{
						if (selectedSections.Count > 0)
						{
							foreach (var secCurrent in selectedSections)
							{
								
                                    int intPass = 0;
                                    // The repository's results are stored in order: the first is
                                    // the status word switched on below, and the second is the
                                    // source text used in the messages.
                                    foreach (var strOut in sectionRepository.OverWriteSection(SelectedProject, secCurrent))
                                    {
                                        strOutput[intPass] = strOut;
                                        intPass++;
                                    }
                                    messageString = string.Empty;

                                    // Only "Success" counts a section; "NoSourceFile", "NoSource"
                                    // and "Exception" build a warning, and any other status is
                                    // passed over with no message.
                                    switch (strOutput[0])
                                    {
                                        case "NoSourceFile":
                                            messageString = "SpecsIntact could not overwrite Section " + secCurrent.Name +
                                                            ", because it could not find the original source " +
                                                            strOutput[1] + ".";
                                            break;
                                        case "NoSource":
                                            messageString = "Unable to overwrite Section " + secCurrent.Name +
                                                            " from source " +
                                                            strOutput[1] +
                                                            "\n\nPlease use the Add Sections dialog box to locate the new Section you want to use.";
                                            break;
                                        case "Exception":
                                            messageString = "SpecsIntact was unable to overwrite Section " + secCurrent.Name +
                                                            " from source " + strOutput[1] +
                                                            "\n\nThis file may be in use, or you might not have sufficient privilege to overwrite it.  If it is open in the SI Editor, please close it before trying again.";
                                            break;
                                        case "Success":
                                            messageString = string.Empty;
                                            intTotalFilesOverWritten++;
                                            overwrittenSections.Add(secCurrent);
                                            break;
                                        default:
                                            messageString = string.Empty;
                                            break;
                                    }

								if (messageString != string.Empty)
								{
									// The button the user presses is not read, so the loop moves
									// on to the next section either way.
									dialogService.ShowMessageBox(this, messageString, "Confirm Overwrite", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
								}
							}
							// The reload runs once, after every section has been tried and before
							// the summary, so the tree and grid show the overwritten files.
							ReloadWindow(treeItemToReload);
								
							if (ApplicationSetting.ConfirmFileOps)
							{
								// For example, two successes give "2 Sections have been
								// overwritten", while exactly one names that section, or omits the
								// name if it is null.
								switch (intTotalFilesOverWritten)
								{
									case 0:
										messageString = "No Sections were overwritten";
										break;
									case 1:
										Section currentSection = overwrittenSections.FirstOrDefault();
										messageString = " Section " + ((currentSection == null || currentSection.Name == null) ? string.Empty : currentSection.Name + " ") + "has been overwritten";
										break;
									default:
										messageString = intTotalFilesOverWritten + " Sections have been overwritten";
										break;
								}
								dialogService.ShowMessageBox(this, messageString, "Confirm Overwrite", MessageBoxButton.OK,MessageBoxImage.Information);
							}

							if (ApplicationSetting.TailorSections == 1 && overwrittenSections.Count > 0)
							{
								LoadTailoringSectionsWindow("Overwrite");
							}
						}
					}
			}
		}

		/// <summary>
		/// Sets ImageColor on every descendant of ti, depth first, but not on ti itself, so callers
		/// colour the root. The recursion descends only into nodes whose Children is non-null and
		/// non-empty.
		/// </summary>
		private void RecursiveColor(TreeItem ti, string selectedColor)
		{
			//recursively step through Children
			foreach (TreeItem treeItem in ti.Children)
			{
				//update color
				treeItem.ImageColor = selectedColor;

				//make sure we've got more to go through.
				if (treeItem.Children != null && treeItem.Children.Count > 0)
				{
					RecursiveColor(treeItem, selectedColor);
				}
			}

			return;
		}

		#endregion
		#region ReloadWindow
		/// <summary>
		/// Re-selects a node after the tree may have been rebuilt, falling back to the first
		/// top-level entry. It expands the node's parent, or the node itself when it has no parent,
		/// and reloads project data unless bGetProject is false.
		/// </summary>
		private void ReloadWindow(TreeItem selectedTreeItem, bool bGetProject = true)
		{
			UIHelper.SetBusyState();
			if (selectedTreeItem != null)
			{
				TreeItem projNode = selectedTreeItem.LevelOneAncestorSelfOrNull;
				if (projNode != null)
				{
					// The ancestor is looked up again by name in the current tree; if no such
					// project exists any more, the old selection is dropped rather than selecting
					// a stale node.
					projNode = 
 					ListofJobsAndMasters.FirstOrDefaultFromMany(f => f.Children, x => x.Name == projNode.Name);
					if (projNode == null)
					{
						selectedTreeItem = null;
					}
				}

				if (selectedTreeItem != null)
				{
					selectedTreeItem.IsNodeSelected = true;				
				}

			}

			SelectedTreeItem = selectedTreeItem;
			if (SelectedTreeItem == null && ListofJobsAndMasters.Count > 0)
			{
				SelectedTreeItem = ListofJobsAndMasters.First();
			}
			
			if (SelectedTreeItem != null && SelectedTreeItem.Parent != null)
			{
				// The original item is kept because SelectedTreeItem is checked for null after
				// expanding and restored from this copy.
				var originalSelectedTreeItem = SelectedTreeItem;
				var parent = ListofJobsAndMasters.FirstOrDefaultFromMany(f => f.Children,
					x => x.Name == originalSelectedTreeItem.Parent.Name);
				if (parent != null && !parent.IsNodeExpanded)
				{
					// The parent is deselected before it is expanded, and the child is marked
					// selected again below.
					parent.IsNodeSelected = false;
					ExpandTreeItemNode(parent,true);

				}
				if (SelectedTreeItem == null)
				{
					SelectedTreeItem = originalSelectedTreeItem;
				}
				SelectedTreeItem.IsNodeSelected = true;
			}
			//We want to make sure that when we highlight the selected job/master that we keep that node expanded
			else if (SelectedTreeItem != null)
			{
				ExpandTreeItemNode(SelectedTreeItem,true);
				SelectedTreeItem.IsNodeSelected = true;
			}
			
			// Passing false lets a caller update only the tree selection. GetProject runs first
			// because GetProjectSections is given SelectedProject.
			if (bGetProject)
			{
				GetProject(false);
				GetProjectSections(false, SelectedProject);
			}
        }

        #endregion
		#region LastUsedJobOrMaster
		/// <summary>
		/// Re-open the Job/Master at the mission level stored in the User preference (user 
		/// overrides if Active Job or Master is less than that level).
		/// </summary>
		private bool ReOpenLast(bool bForceReload)
		{
			// Runs only when the ReopenLastJobMaster setting is on or bForceReload is true, and
			// only when LastUsedJobOrMaster is set. Paths are matched case-insensitively. An item
			// whose BaseType is Jobs or Masters returns true without being selected.
			bool bReLoaded = false;
			if (((ApplicationSetting != null && ApplicationSetting.ReopenLastJobMaster) || bForceReload) && !string.IsNullOrEmpty(LastUsedJobOrMaster))
			{

				TreeItem selectedItem = ListofJobsAndMasters.FirstOrDefaultFromMany(f=>f.Children, y => string.Equals(y.Path, LastUsedJobOrMaster, StringComparison.CurrentCultureIgnoreCase));

				if (selectedItem != null)
				{
					bReLoaded = true;
					string strMsg = String.Empty;
					string strPopupCaption = String.Empty;
					//Only mark this Job or Master if it actually has Sections in it.
					if (Directory.Exists(selectedItem.Path))
					{
						if (selectedItem.BaseType != "Jobs" && selectedItem.BaseType != "Masters")
						{
							// A missing sections folder counts as zero files. For example, two
							// files is too few and shows the missing-files message, while three or
							// more select the item.
							var file = Directory.Exists(selectedItem.SectionsPath) ? Directory.GetFiles(selectedItem.SectionsPath) : new string[0];
							if (file.Count() > 2)
							{
								selectedItem.IsNodeSelected = true;
								SelectedTreeItem = selectedItem;
							}
							else
							{
								strMsg = "The folder " + selectedItem.Path + " is missing some required files.  SpecsIntact will not be able to use this folder.";
								strPopupCaption = "Missing Files";
							}
						}
					}
					else
					{
						strMsg = "The folder " + selectedItem.Path + " could not be found.  SpecsIntact will not be able to access this folder.";
						strPopupCaption = "Folder Not Found";
					}

					if (!String.IsNullOrEmpty(strMsg))
					{
						dialogService.ShowMessageBox(this, strMsg, strPopupCaption, MessageBoxButton.OK, MessageBoxImage.Error);
						// Any message turns the result back to false, which makes GoToFolder
						// restore its previous LastUsedJobOrMaster.
						bReLoaded = false;
                    }
				}
			}
			return bReLoaded;
		}

		#endregion
		#region Back & Forward related

		/// <summary>
		/// The names Jobs, Masters and Result Files select the matching top-level folder. Any other
		/// sPath is reopened as a Job or Master path, and then sFolder and sSubFolder are entered
		/// in turn. Returns false as soon as a step fails.
		/// </summary>
		private bool GoToFolder(string sPath, string sFolder = "", string sSubFolder = "")
		{
			bool bGoTo = false;
			if (!string.IsNullOrWhiteSpace(sPath))
			{
				if (sPath == "Jobs" || sPath == "Masters" || sPath == "Result Files")
				{
					var currentItem = ListofJobsAndMasters.FirstOrDefaultFromMany(f => f.Children, x => x.Name == sPath);
					if (currentItem != null && currentItem.Name == sPath)
					{
						SelectedTreeItem.IsNodeSelected = false;
						currentItem.IsNodeSelected = true;
						SelectedTreeItem = currentItem;
						bGoTo = true;
					}
				}
				else
				{
					string sReOpenLast = LastUsedJobOrMaster;
					// ReOpenLast reads LastUsedJobOrMaster, so the target path is placed there
					// first; the forced reload bypasses the ReopenLastJobMaster setting.
					LastUsedJobOrMaster = sPath;
					bGoTo = ReOpenLast(true);
					if (bGoTo)
					{
						if (!string.IsNullOrWhiteSpace(sFolder))
						{
							bGoTo = GoToSubFolder(sFolder);
							if (bGoTo && !string.IsNullOrWhiteSpace(sSubFolder))
							{
								// GoToSubFolder starts from SelectedTreeItem, which the first call
								// moved to sFolder's node, so sSubFolder is looked up beneath it.
								bGoTo = GoToSubFolder(sSubFolder);
							}
						}
					}
					else
					{
						LastUsedJobOrMaster = sReOpenLast;
					}
				}
			}

			return bGoTo;
		}

		/// <summary>
		/// Reloads the children of the current selection, looks up a node named sFolder with
		/// FirstOrDefaultFromMany, and reloads the window onto that node when it is found.
		/// </summary>
		private bool GoToSubFolder(string sFolder = "")
		{
			bool bGoTo = false;

			if (!string.IsNullOrWhiteSpace(sFolder))
			{
				TreeItem current = SelectedTreeItem;
				ReloadChildren(current);
				current = current.Children.FirstOrDefaultFromMany(y => y.Children, x => x.Name == sFolder);
				
				if (current!=null && current.Name == sFolder)
				{
					bGoTo = true;
					
					ReloadWindow(current);
				}
			}
			return bGoTo;
		}

		private void ResetBackForwardSettings()
		{
			// "|||" is an entry whose path, folder and subfolder are all empty, in the same shape
			// that ParseABackForwardPath builds.
			sCurrentProjectPathFolders = "|||";
			sBackProjectPaths.Clear();
			sForwardProjPaths.Clear();
			iDoBackForwardProcessing = DoBackForwardProc.NotApplicable;
			bBackEnabled = false;
			bForwardEnabled = false;
			BackHintText = "Move back to the last Job or Master worked on";
			ForHintText = "Move forward to Job or Master active before moving backwards";
			return;
		}

		/// <summary>
		/// Pops entries from the chosen stack until one navigates successfully or the stack is
		/// empty; entries that fail are discarded. For example, with back stack [A, B] (B on top)
		/// and current C, going back pushes C onto the forward stack and makes B current.
		/// </summary>
		private void ProcessBackForward(bool bForward)
		{
			if ((bForward && sForwardProjPaths.Count() > 0) ||
				(!bForward && sBackProjectPaths.Count() > 0))
			{
				try
				{
					bool bContinue = true;
					bool bResult = false;

					while (bContinue && !bResult)
					{
						string p = (bForward) ? sForwardProjPaths.Pop() : sBackProjectPaths.Pop();
						if (!string.IsNullOrEmpty(p))
						{
							// An entry "P|F||" splits into four parts, the last one empty. For
							// "|||" the path part is empty, so GoToFolder returns false and the
							// loop pops the next entry.
							string[] strPath = p.Split('|');
							if (strPath.Length > 0)
							{
								// InUse marks that navigation is being replayed from history; the
								// flag is set back to NotApplicable once the loop ends.
								iDoBackForwardProcessing = DoBackForwardProc.InUse;
								bResult = GoToFolder(strPath[0], (strPath.Length > 1) ? strPath[1] : string.Empty, (strPath.Length > 2) ? strPath[2] : string.Empty);
								if (bResult)
								{
									if (bForward)
									{
										sBackProjectPaths.Push(sCurrentProjectPathFolders);
									}
									else
									{
										sForwardProjPaths.Push(sCurrentProjectPathFolders);
									}
									sCurrentProjectPathFolders = p;
								}
							}
						}
						bContinue = (bForward) ? sForwardProjPaths.Count() > 0 : sBackProjectPaths.Count() > 0;

					}
				}
				catch (Exception ex)
				{
					// Any exception clears the whole history, so the lines below then disable both
					// buttons.
					ErrorLog.LogException(ex);
					ResetBackForwardSettings();
					dialogService.ShowMessageBox(this, string.Format("SpecsIntact could not go {0} as requested, and needs to clear its browsing history.  We apologize for any inconvenience.",
															(bForward) ? "forward" : "back"), "Unable to Move", MessageBoxButton.OK, MessageBoxImage.Information);
				}

				iDoBackForwardProcessing = DoBackForwardProc.NotApplicable;
				// The button states are recomputed from the stack counts after every attempt,
				// including one that ended in an exception.
				BackEnabled = (sBackProjectPaths.Count() > 0) ? true : false;
				ForwardEnabled = (sForwardProjPaths.Count() > 0) ? true : false;

			}
			return;
		}

		/// <summary>
		/// For example, ["P", "F"] gives "P|F||", and an empty array gives an empty string.
		/// </summary>
		private string ParseABackForwardPath(string[] sPathArr)
		{
			string sValue = string.Empty;
			if (sPathArr.Length > 0)
			{
				sValue = string.Format("{0}|{1}|{2}|", sPathArr[0],
									   (sPathArr.Length > 1) ? sPathArr[1] : string.Empty,
									   (sPathArr.Length > 2) ? sPathArr[2] : string.Empty);
			}
			return sValue;
		}

		/// <summary>
		/// For example, "X\\J1|F||" going back gives "Go back to J1 | F (Alt+Left Arrow)". An empty
		/// entry, or one that fails, gives an empty hint with no shortcut suffix.
		/// </summary>
		private string GetHintTextFromBackForwardPath(string sBackForwardPath, bool bForward)
		{
			string sValue = string.Empty;
			
			if (!string.IsNullOrEmpty(sBackForwardPath))
			{
				try
				{
					string[] strings = sBackForwardPath.Split('|');
					if (strings.Length > 0)
					{
						// Only the Jobs and Masters folders get the "folder" wording; every other
						// path is reduced to its last segment by Path.GetFileName.
						if (strings[0] == "Jobs" || strings[0] == "Masters")
						{
							sValue = ((bForward) ? "Go forward to " : "Go back to ") + strings[0] + " folder";
						}
						else
						{
							string job = Path.GetFileName(strings[0]);
							string fol = (strings.Length > 1 && !string.IsNullOrWhiteSpace(strings[1])) ? " | " + strings[1] : string.Empty;
							string subfol = (strings.Length > 2 && !string.IsNullOrWhiteSpace(strings[2])) ? " | " + strings[2] : string.Empty;
							sValue = ((bForward) ? "Go forward to " : "Go back to ") + job + fol + subfol;
						}
					}
				}
				catch (Exception ex)
				{
					ErrorLog.LogException(ex);
				}
			}
			if (!string.IsNullOrEmpty(sValue))
			{ 
				sValue += (bForward) ? " (Alt+Right Arrow)" : " (Alt+Left Arrow)";
			}
			return sValue;
		}

		#endregion
		#region Save settings
		/// <summary>
		/// Saves the selected item's project path in upper case. Level 0 or no selection saves an
		/// empty string, level 2 saves the parent's path, level 3 saves the grandparent's path, and
		/// any other level saves the item's own path.
		/// </summary>
		private void SaveApplicationSettings()
		{
			string projPath = string.Empty;
			//Pluck out just the project in the hierarchy
			//unless they're in Jobs or Masters.
			if (SelectedTreeItem != null)
			{
				projPath = SelectedTreeItem.Path;
				switch (SelectedTreeItem.ItemLevel)
				{
					case 0:
						projPath = string.Empty;
						break;
					case 2:
						if (SelectedTreeItem.Parent != null)
						{
							projPath = SelectedTreeItem.Parent.Path;
						}
						break;
					case 3:
						if (SelectedTreeItem.Parent != null && SelectedTreeItem.Parent.Parent != null)
						{
							projPath = SelectedTreeItem.Parent.Parent.Path;
						}
						break;
				}
			}
			projPath = projPath.ToUpper();
			startupRepository.SaveStartupSetting("Last-Used Project", projPath);
		}

        /// <summary>
        /// Stores "Maximized", or "Top,Left,Height,Width" built with ToString() in the current
        /// culture, keyed by the main window's Name.
        /// </summary>
        private void SaveMainWindowSize()
        {
            string windowSize = string.Empty;

            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                windowSize = "Maximized";
            }
            else
            {
                windowSize = Application.Current.MainWindow.Top.ToString() + ","
                + Application.Current.MainWindow.Left.ToString() + ","
                + Application.Current.MainWindow.Height.ToString() + ","
                + Application.Current.MainWindow.Width.ToString();
            }

            startupRepository.SetWindowSize(Application.Current.MainWindow.Name, windowSize);
        }
        #endregion

        #region EventMethods

        #region ViewSection
        /// <summary>
        /// Builds the file path from the selected entry's type. A Section opens
        /// "&lt;SectionsPath&gt;\&lt;Name&gt;.sec" with the section editor switches, and a
        /// TablesSection opens its name with no parameters. An OtherSection selects the matching
        /// tree node instead of opening anything, and any other type opens under the tree item's
        /// Path.
        /// </summary>
        private void SectionDblClk()
        {
            string sFilewithPath = string.Empty;
            string sParameters = string.Empty;
            bool bOut = false;
            TreeItem treeItem = null;

            if (SelectedSection != null && SelectedTreeItem!=null)
            {
                SectionTypes sectionType = SelectedSection.Type;
                switch (sectionType)
                {
                    case SectionTypes.Section:
                        sFilewithPath = string.Format("{0}\\{1}.{2}", SelectedTreeItem.SectionsPath.Trim(), SelectedSection.Name.Trim(), "sec");
                        sParameters = SelectedProject.EditorSectionSwitches;
                        break;
                    case SectionTypes.TablesSection:
                        sFilewithPath = string.Format("{0}\\{1}", SelectedTreeItem.SectionsPath.Trim(), SelectedSection.Name.Trim());
                        sParameters = string.Empty;
                        break;
                    case SectionTypes.OtherSection:
                        // At level 0, outside Result Files, the matching node is one of the
                        // selected node's children; otherwise it is looked up among the selected
                        // node's siblings.
                        if (SelectedTreeItem.ItemLevel == 0 && SelectedTreeItem.Name != "Result Files")
                        {
                            treeItem = SelectedTreeItem.Children.Where(y => y.Name == SelectedSection.Name).FirstOrDefault();
                        }
                        else
                        {
                            treeItem = SelectedTreeItem.Parent.Children.Where(y => y.Name == SelectedSection.Name).FirstOrDefault();
                        }
                        treeItem.IsNodeSelected = true;
                        break;
                    default:
                        sFilewithPath = string.Format("{0}\\{1}", SelectedTreeItem.Path.Trim(), SelectedSection.Name.Trim());
                        sParameters = SelectedProject.EditorNonSectionSwitches;
                        // These types, and any file under an Exported Files folder, go to an
                        // external program instead of the SpecsIntact editor.
                        if (SelectedSection.Type == SectionTypes.EmailServletFilesExport || SelectedSection.Type == SectionTypes.TPS ||
                            SelectedTreeItem.BaseType == "Exported Files"
                            )
                        {
                            bOut = true;
                        }
                        break;
                }

                if (sectionType != SectionTypes.OtherSection)
                {

                    if (bOut)
                    {
                        // bOut first holds the external-program flag and then the launch result.
                        // ExcelFile reaches this branch only when the folder's BaseType is
                        // Exported Files.
                        if (sectionType == SectionTypes.ExcelFile && applicationSettings.UseExcel)
                        {
                            bOut = Launch.ExternalEditor("Excel.exe", sFilewithPath, true);
                        }
                        else
                        {
                            bOut = Launch.ExternalEditor(sFilewithPath, "", true);
                        }
                    }
                    else
                    {
                        bOut = Launch.Editor(sFilewithPath, sParameters);
                    }
                    if (!bOut)
                    {
                        dialogService.ShowMessageBox(this, string.Format("We apologize, but SpecsIntact encountered an error trying to open the file:\n{0}.\n\nIf this condition recurs, please contact SpecsIntact technical support.", sFilewithPath), "Error Opening File", MessageBoxButton.OK, MessageBoxImage.Error);

                    }
                }
                else
                {
                    SelectedTreeItem = treeItem;
                }
            }
        }

        #endregion

        /// <summary>
        /// Applies SelectedFolderColor to the selected node. When its BaseType starts with "job" or
        /// "master", the colour is also saved to JobFoldersRGB or MasterFoldersRGB and updated in
        /// memory. Top-level entries of the same type and all their descendants are then
        /// recoloured.
        /// </summary>
        private void SelectedFolderColorMethod()
        {
				if (SelectedTreeItem != null)
				{
					SelectedTreeItem.ImageColor = SelectedFolderColor;

						var type = SelectedTreeItem.BaseType.ToLower();
					var selectedColor = SelectedFolderColor.HashtagColor();
						if (type.ToLower().StartsWith("job"))
						{
							ColorJobs = SelectedFolderColor;
						applicationSettingRepository.SaveSingleSetting("JobFoldersRGB", selectedColor);
						ApplicationSetting.IconColors["JobFoldersRGB"] = selectedColor;
						}
						else if (type.ToLower().StartsWith("master"))
						{
							ColorMasters = SelectedFolderColor;
						applicationSettingRepository.SaveSingleSetting("MasterFoldersRGB", selectedColor);
						ApplicationSetting.IconColors["MasterFoldersRGB"] = selectedColor;
						}

						//update all jobs/masters in dropdown list
						if (ListofJobsAndMasters != null)
						{
							foreach (TreeItem item in ListofJobsAndMasters)
							{
								// The match is a prefix test against the selected node's whole
								// lowercased BaseType; only top-level entries are tested here, and
								// their descendants are coloured through RecursiveColor.
								if (item.BaseType.ToLower().StartsWith(type))
								{
									item.ImageColor = selectedColor;
									if (item.Children != null && item.Children.Count > 0)
									{
										RecursiveColor(item, selectedColor);
									}
								}
							}
						}

						//color in sections grid if application is on mainwindow
						if (SelectedTreeItem.ItemLevel == 0 && selectedTreeItem.Name != "Result Files")
						{
							if (Sections != null)
								Sections.Where(sec => sec.Type.Equals(SectionTypes.OtherSection)).ToList().ForEach(y => y.SectionColor = selectedColor);
						}
					}
        }

        private void ColorSectionFileMethod()
        {
            // ColorSectionFile colours the files of the selected file's kind; a Job or Master listed as a file takes the folder colour.
            if (SelectedSection == null || Sections == null)
            {
                return;
            }

            // Maps each SectionTypeName to its IconColors key, with FOLDER mapped to the job or
            // master key by the selected node's BaseType. A type name missing from this map makes
            // the indexer below throw KeyNotFoundException.
            var iconColorKeys = new Dictionary<string, string>
            {
                { "Section", "SectionsRGB" }, { "Other", "OtherDocsRGB" }, { "PDF", "PDFFilesRGB" }, { "Print", "PrintFilesRGB" },
                { "Report", "ReportsRGB" }, { "Table of Contents", "TableContentsRGB" }, { "Word", "WordDocsRGB" }, { "Exported", "ExportedFilesRGB" },
                { "FOLDER", SelectedTreeItem.BaseType.ToLower().StartsWith("job") ? "JobFoldersRGB" : "MasterFoldersRGB" }
            };
            string typeName = SelectedSection.SectionTypeName;
            string selectedColor = ColorSectionFile.HashtagColor();

            // Selecting a file shows its kind's colour as it is saved ("Current"): nothing to save or recolour.
            if (ApplicationSetting.IconColors[iconColorKeys[typeName]] == selectedColor)
            {
                return;
            }

            if (typeName == "FOLDER")
            {
                // Folder colours are handed to SelectedFolderColor, and nothing is saved or
                // recoloured here.
                SelectedFolderColor = ColorSectionFile;
                return;
            }

            // The in-memory IconColors are updated together with the saved setting, so the
            // equality check above sees the new colour the next time round; every row with the
            // same type name is then recoloured.
            applicationSettingRepository.SaveSingleSetting(iconColorKeys[typeName], selectedColor);
            ApplicationSetting.IconColors[iconColorKeys[typeName]] = selectedColor;
            foreach (Section sec in Sections.Where(y => y.SectionTypeName == typeName))
            {
                sec.SectionColor = selectedColor;
            }
        }

        /// <summary>
        /// p is the view's multi-selection, copied into a new list before it is iterated. Each item
        /// is cast to Section, so any other kind of item throws InvalidCastException.
        /// </summary>
        private void SelectedSectionItemsList(object p)
        {
            rightSideSelectedSections = new List<Section>();
            foreach (Section objSelectedSection in new List<object>((IEnumerable<object>)p))
            {
                objSelectedSection.IsSelected = true;
                rightSideSelectedSections.Add(objSelectedSection);
            }

            if (Sections != null)
            {
                //make sure that any sections that are not selected are marked as not selected
                foreach (var sec in Sections)
                {
                    // Rows are matched by Name, so any row sharing a selected section's name is
                    // also marked selected.
                    sec.IsSelected = rightSideSelectedSections.Any(y => y.Name == sec.Name);
                }
            }
        }
        #endregion

    }
}
