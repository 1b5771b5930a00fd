/*
 * Holds part of the main window's view model: the context-menu actions (printing published files,
 * emailing, renaming, deleting and keyboard range selection in the right-hand section grid), the
 * startup dialogs, the constructors and the selection properties. The constructors take
 * repositories and a dialog service, then set the button, colour and navigation state before the
 * window binds to it. Setting SelectedSection or SelectedTreeItem recomputes the enable flags and
 * tooltip texts, then raises change notifications so that bound ribbon and menu items refresh. The
 * actions read the current selection, chiefly SelectedSection, SelectedProject, SelectedTreeItem
 * and rightSideSelectedSections, so they assume those were set first.
 */
#region Using Statements

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using FrameworkR = System.Windows.FrameworkElement;
using System.Reflection;
using System.Runtime.Caching;
using System.Windows.Threading;

#endregion

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        #region Events

        /// <summary>
        /// Subscribers receive their string payload through StringEventArgs.
        /// </summary>
        public event EventHandler<StringEventArgs> SelectSectionEvent;

        public event EventHandler<StringEventArgs> UpdateSearchTextEvent;

        #endregion

        #region Public Method

        #region Context Menu Methods
        /// <summary>
        /// Runs only when the focused section is a published PDF or Word file and at least one
        /// section is selected on the right side. The printer dialog fills Defaults.printInfo by
        /// reference, and the chosen device name is saved as the new last-used printer only when it
        /// differs from the stored one. Any exception, including a null selected section or
        /// project, is logged and no message is shown.
        /// </summary>
        private void PrintFile()
        {
            try
            {
                UIHelper.SetBusyState();
                string filetype = "";
                string sourcePath = "";
                if (SelectedSection.Type == SectionTypes.PUBLISHED_PDF || SelectedSection.Type == SectionTypes.PUBLISHED_WORD)
                {
                    if (rightSideSelectedSections != null && rightSideSelectedSections.Count > 0)
                    {
                        SIPrintJobWrapper siPrn = new SIPrintJobWrapper("Printjob32.dll");

                        PrintProcessRepository printProcesses = new PrintProcessRepository();

                        ProjectRepository pRepository = new ProjectRepository();

                        string sLastPrinter = applicationSettingRepository.GetSingleSetting("Last Used Printer").ToString();

                        string sFirstPartofMsg = string.Empty;
                        string sFolder = string.Empty;
                        // A false result means the dialog was dismissed, so nothing prints and no
                        // setting changes.
                        if (siPrn.SIPrinterSelect(ref Defaults.printInfo) == true) // User Pressed OK, so Print
                        {
                            if (Defaults.printInfo.Device != sLastPrinter)
                            {
                                applicationSettingRepository.SaveSingleSetting("Last Used Printer", Defaults.printInfo.Device);
                            }
                            // Files go to the printer only when IsPDFPrinter(null) reports false;
                            // otherwise the user gets a refusal message naming the file type.
                            if (printProcesses.IsPDFPrinter(null) == false)
                            {
                                if (SelectedSection.Type == SectionTypes.PUBLISHED_PDF)
                                {
                                    filetype = "PDF";
                                    sFolder = SelectedProject.PdfFilesPath;
                                    // An empty configured path falls back to the repository's
                                    // publish folder, with the type name lowercased to "pdf" or
                                    // "word".
                                    if (string.IsNullOrEmpty(SelectedProject.PdfFilesPath))
                                    {
                                        sFolder = pRepository.GetPublishFolder(SelectedProject, filetype.ToLower());
                                    }
                                }
                                else
                                {
                                    filetype = "Word";
                                    sFolder = SelectedProject.WordFilesPath;
                                    if (string.IsNullOrEmpty(SelectedProject.WordFilesPath))
                                    {
                                        sFolder = pRepository.GetPublishFolder(SelectedProject, filetype.ToLower());
                                    }
                                }

                                // Failures do not stop the loop; each one adds a line, and a
                                // single dialog lists them all afterwards. With three selected
                                // files where only the second fails, the box shows one line,
                                // "Unable to print" followed by that file's name.
                                string errorMessages = string.Empty;
                                foreach (Section section in rightSideSelectedSections)
                                {
                                    // Every file path is the chosen folder joined with the
                                    // section's Name, so Name must be the file name inside that
                                    // folder.
                                    if (!Launch.PrintDocument(Path.Combine(sFolder, section.Name), Defaults.printInfo.Device))
                                    {
                                        errorMessages += $"Unable to print {section.Name}" + Environment.NewLine;
                                    }
                                }
                                if (errorMessages != "")
                                {
                                    this.dialogService.ShowMessageBox(this, errorMessages, "Unsuccessful Printing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                }
                            }
                            else
                            {
                                filetype = SelectedSection.Type == SectionTypes.PUBLISHED_PDF ? "PDF" : "Word";
                                this.dialogService.ShowMessageBox(this,
                                    string.Format("You cannot print a {0} document to a PDF type printer.", filetype),
                                    "Printing Files",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
            }
        }

        private void CheckExcelAvailability()
        {
            // A registered COM ProgID resolves to a non-null Type without starting the
            // application, so this only checks registration. SelectedSection later reads the flag
            // for exported HTML files.
            IsExcelAvailable = Type.GetTypeFromProgID("Excel.Application") != null;
        }
        /// <summary>
        /// Keeps one backup of the UFGS master's SIB file, resets the editor view revision
        /// preferences, and removes the downloaded UFGS content from downloadDirectory. The last
        /// two steps run even when the backup fails, because the catch only logs and reports.
        /// </summary>
        private void UFGSReset(string downloadDirectory)
        {
            //back up and delete all mastersect files requested
            Master ufgsMaster = new Master();
            // The Master created on the previous line is replaced at once by the repository
            // result, so the path always comes from the stored UFGS master.
            ufgsMaster = this.masterRepository.GetMaster("UFGS");
            string sCurrentSIB = ufgsMaster.Path + @"\UFGS_M.SIB";
            if (File.Exists(sCurrentSIB))
            {
                string sLastSIB = ufgsMaster.Path + @"\Ufgs_Last.SIB";
                try
                {
                    // File.Move throws when the target exists, so the old backup is cleared first;
                    // its read-only flag is removed beforehand because File.Delete refuses
                    // read-only files.
                    if (File.Exists(sLastSIB))
                    {
                        sLastSIB.SetFileReadOnly(false);
                        File.Delete(sLastSIB);
                    }
                    File.Move(sCurrentSIB, sLastSIB);
                }
                catch (Exception e)
                {
                    ErrorLog.LogException(e);
                    // Replaces the leading "The process" in the system message with the
                    // application name before showing it, for example when the SIB file is locked
                    // by another process.
                    string sMess = e.Message.Replace("The process", "SpecsIntact");
                    MsgBox(sMess, "SpecsIntact", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            //reset editor view revisions
            startupRepository.ResetEditorViewRevisionsPrefs();
            // delete downloaded ufgs
            startupRepository.RemoveUFGSDownload(downloadDirectory);
        }

        /// <summary>
        /// Warns only while the setting equals exactly 1. A version of 0 or less is never flagged,
        /// so only detected versions from 1 through 11 count. For example, ExcelVersion 11 and
        /// WordVersion 12 give a message with only the spreadsheet line, followed by the upgrade
        /// text.
        /// </summary>
        private void WarnOfficeVersion()
        {
            if (Convert.ToInt32(applicationSettingRepository.GetSingleSetting("WarnIfOfficeVersionNotSupported")) == 1)
            {
                string msg = string.Empty;
                if (ApplicationSetting.ExcelVersion > 0 && ApplicationSetting.ExcelVersion <= 11)
                {
                    msg = "Your version of Microsoft Excel is not supported.\n\n";
                }
                if (ApplicationSetting.WordVersion > 0 && ApplicationSetting.WordVersion <= 11)
                {
                    msg += "Your version of Microsoft Word is not supported.\n\n";
                }

                if (!string.IsNullOrEmpty(msg))
                {
                    TaskDialogInterop.TaskDialogOptions tdOptions = new TaskDialogInterop.TaskDialogOptions();
                    tdOptions.MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Warning;
                    tdOptions.CommonButtons = TaskDialogInterop.TaskDialogCommonButtons.OKCancel;
                    tdOptions.MainInstruction = "Office Version Not Supported";
                    tdOptions.VerificationText = "Don't warn me about this again.";
                    tdOptions.Content = msg + "Please upgrade your version to at least Office 2007.";

                    // The setting is turned off only when the user presses OK with the
                    // verification box ticked. Cancel leaves it at 1 even when the box is ticked,
                    // so the warning returns at the next start.
                    this.dialogService.ShowTaskDialog(this, tdOptions, tdResult =>
                    {
                        if (tdResult.Result == TaskDialogInterop.TaskDialogSimpleResult.Ok)
                        {
                            if (tdResult.VerificationChecked != null)
                            {
                                if (tdResult.VerificationChecked.Value)
                                {
                                    this.applicationSettingRepository.SaveSingleSetting("WarnIfOfficeVersionNotSupported", 0);
                                }
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Shows the disclaimer while the setting is above zero. Unlike the Office warning, the
        /// callback ignores which button closed the dialog: a ticked verification box alone stores
        /// 0 and stops it appearing again.
        /// </summary>
        private void ShowDisclaimer()
        {
            if (Convert.ToInt32(applicationSettingRepository.GetSingleSetting("SHOWDISCLAIMER")) > 0)
            {
                TaskDialogInterop.TaskDialogOptions tdOptions = new TaskDialogInterop.TaskDialogOptions();
                tdOptions.MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information;
                tdOptions.CommandButtons = new string[] { "OK\nAgree and continue using SpecsIntact" };
                tdOptions.Title = "SpecsIntact Disclaimer";
                tdOptions.VerificationText = "Don't show this again";
                tdOptions.DefaultButtonIndex = 0;
                // The notice text is shown verbatim as the dialog content, and the single command
                // button carries its own caption after the newline.
                tdOptions.Content = @"This software is the property of the United States Government as represented by the U.S. Army Corps of Engineers for use in the development of standardized facility construction specifications. This program is furnished by the Government and is accepted and used by the recipient with the express understanding that the United States Government makes no warranties, expressed or implied, concerning the accuracy, completeness, reliability, usability, or suitability for any particular purpose of the software and information and data contained in this program or furnished in connection therewith, and the United States shall be under no liability whatsoever to any person by reason of any use made thereof. The program belongs to the Government; the program is not intended for commercial or private use. Therefore, the recipient further agrees not to assert any proprietary rights therein or to represent this program to anyone as other than a Government program. See the SpecsIntact User Agreement for further details.";
                this.dialogService.ShowTaskDialog(this, tdOptions, tdResult =>
                {
                    if (tdResult.VerificationChecked != null)
                    {
                        if (tdResult.VerificationChecked == true)
                        {
                            applicationSettingRepository.SaveSingleSetting("SHOWDISCLAIMER", 0);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Acts only when the selected tree item is at level 0. Each selected right-side section is
        /// matched by Name against the children of the top-level tree items, and the match is
        /// passed to DeleteTreeItem, which receives null when nothing matches.
        /// </summary>
        private void DeleteProjectFromRightSide()
        {
            // The selection is captured before the loop so that ReloadWindow gets the item that
            // was selected when the delete started, whatever DeleteTreeItem does to
            // SelectedTreeItem.
            TreeItem listProjects = SelectedTreeItem;
            // make sure a Project or Transmittal has been selected
            if (SelectedTreeItem.ItemLevel == 0)
            {
                // we're working with the right side and deleted what was selected
                foreach (Section section in rightSideSelectedSections)
                {
                    //now find the object in the tree
                    TreeItem t = ListofJobsAndMasters.FirstOrDefaultFromMany(
                    y => y.Children, x => x.Name == section.Name);

                    DeleteTreeItem(true, t);
                }
                // in case we've deleted something currently open
                ReloadWindow(listProjects, true);
                // The window is reloaded first with the captured item, then refreshed as a whole,
                // so a deleted item that was open is no longer shown.
                F5Refresh();
            }
        }

        /// <summary>
        /// Moves the right-side selection for the key names "Home", "End", "ShiftHome" and
        /// "ShiftEnd". Plain Home and End select a single row but do not touch the grid's
        /// SelectedItems. Any other value, or Home or End on an empty list, does nothing.
        /// </summary>
        private void HomeEndKey(string p)
        {
            MainWindow mw = MainWindow.GetInstance();
            if (p == "Home" && Sections.Count > 0)
            {
                Sections.First().IsSelected = true;
                SelectedSection = Sections.First();
                this.rightSideSelectedSections.Clear();
                rightSideSelectedSections.Add(Sections.First());
                return;
            }
            else if (p == "End" && Sections.Count > 0)
            {
                Sections.Last().IsSelected = true;
                SelectedSection = Sections.Last();
                this.rightSideSelectedSections.Clear();
                rightSideSelectedSections.Add(Sections.Last());
                return;
            }
            else if (p == "ShiftEnd")
            {
                try
                {
                    // Single finds the position of the focused section by Name. It throws when
                    // there is no match or more than one, and a null SelectedSection also throws;
                    // the empty catch swallows all of these and leaves the selection unchanged.
                    var index = Sections.Select((Value, Index) => new { Value, Index })
                            .Single(s => s.Value.Name == this.SelectedSection.Name);
                    UnselectAllSections();
                    mw.dataGridRightSide.SelectedItems.Clear();
                    Sections[index.Index].IsSelected = true;
                    // Extends from the focused row through the last row. With five sections and
                    // the focus at index 2, rows 2, 3 and 4 are selected in both the view model
                    // list and the grid.
                    for (int i = index.Index; i < Sections.Count; i++)
                    {
                        if (!rightSideSelectedSections.Contains(Sections[i]))
                        {
                            Sections[i].IsSelected = true;
                            rightSideSelectedSections.Add(Sections[i]);
                            mw.dataGridRightSide.SelectedItems.Add(Sections[i]);
                        }
                    }
                    return;
                }
                catch { }
            }
            else if (p == "ShiftHome")
            {
                try
                {
                    var index = Sections.Select((Value, Index) => new { Value, Index })
                            .Single(s => s.Value.Name == this.SelectedSection.Name);
                    UnselectAllSections();
                    mw.dataGridRightSide.SelectedItems.Clear();
                    Sections[index.Index].IsSelected = true;
                    // The bound is inclusive, so the focused row is kept. With the focus at index
                    // 2, rows 0, 1 and 2 are selected.
                    for (int i = 0; i <= index.Index; i++)
                    {
                        if (!rightSideSelectedSections.Contains(Sections[i]))
                        {
                            Sections[i].IsSelected = true;
                            rightSideSelectedSections.Add(Sections[i]);
                            mw.dataGridRightSide.SelectedItems.Add(Sections[i]);
                        }
                    }
                    return;
                }
                catch { }
            }
        }

        /// <summary>
        /// Emails the selected sections through MAPI from the folder that holds them. For "Result
        /// Files" and "Job" tree items that folder is SectionsPath instead of Path.
        /// </summary>
        private void EmailItems()
        {
            backgroundworkerReleaseContextMenu = new BackgroundWorker();
            backgroundworkerReleaseContextMenu.DoWork += new DoWorkEventHandler(BackgroundworkerReleaseContextMenu_DoWork);
            UIHelper.SetBusyState();

            string spath = SelectedTreeItem.Path;
            if (SelectedTreeItem.BaseType == "Result Files" || SelectedTreeItem.BaseType == "Job")
            {
                spath = SelectedTreeItem.SectionsPath;
            }
            List<Section> slist = new List<Section>();
            // This assigns the same list instance, not a copy, so slist reflects later changes to
            // rightSideSelectedSections.
            slist = rightSideSelectedSections;
            backgroundworkerReleaseContextMenu.RunWorkerAsync();

            // The mail helper's return value is compared with the number of selected sections, and
            // any shortfall raises a single warning without naming the files that were not sent.
            if (Email.MAPImail(spath, slist) < slist.Count)
            {
                //Some files were not found to email
                this.dialogService.ShowMessageBox(
                            this,
                            "SpecsIntact was unable to send all Section files.  One or more files may be missing.",
                            "Some Sections Not Sent",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
            }
        }

        private void BackgroundworkerReleaseContextMenu_DoWork(object sender, DoWorkEventArgs e)
        {
            int i = 0;
            for (int j = 0; j < 50; j++)
            {
                i++;
            }
        }

        #region Views

        /// <summary>
        /// Opens the rename dialog for an SI document in the selected project and renames the
        /// template in the project's SectionsPath when the dialog closes with a true result.
        /// </summary>
        private void ShowRenameSIDocuments()
        {
            RenameSIDocViewModel vm = new RenameSIDocViewModel();
            var parameter = new WindowParameterPasser();
            parameter.SelectedProject = SelectedProject;
            parameter.SectionorSIDoc = "SIDoc";
            vm.ParameterInfo(parameter);
            //default name to current
            vm.TemplateName = SelectedSection.Name.Substring(0, SelectedSection.Name.Length - 4);
            this.dialogService.ShowDialog(this, vm);
            if (vm.WindowCloseResult == true)
            {
                TemplateRepository templateRepository = new TemplateRepository();
                string oldname = Path.GetFileNameWithoutExtension(SelectedSection.Name);
                var renamed = templateRepository.RenameTemplate(SelectedProject.SectionsPath, SelectedSection.Name, vm.TemplateName);
                // The tree reloads before the result is reported, and it does so whether or not
                // the rename succeeded.
                ReloadWindow(SelectedTreeItem, true);
                // The confirmation or error box appears only when ConfirmFileOps is on; otherwise
                // a failed rename shows nothing.
                if (applicationSettings.ConfirmFileOps)
                {
                    var smsg = renamed ?
                        "Document " + oldname + " renamed to " + vm.TemplateName + "." :
                        "We apologize, but SpecsIntact encountered an error, and was not able to rename the document.";

                    this.dialogService.ShowMessageBox(this, smsg,
                        renamed ? "Document Renamed" : "Error Renaming Document",
                        MessageBoxButton.OK,
                        renamed ? MessageBoxImage.Information : MessageBoxImage.Error);
                }
            }
        }

        #endregion

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor used by XAML. It builds the concrete repositories and resolves the
        /// dialog service from ServiceLocator, then defers to the injectable constructor.
        /// </summary>
        public MainWindowViewModel()
            : this(new JobRepository(), new MasterRepository(), new SectionRepository(), new WorkingDirectoryRepository(), new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), new TreeViewRepository(), new StartupRepository(), new ApplicationSettingRepository())
        {
        }
        /// <summary>
        /// The dependencies are stored before any other step, because CheckRegistrySettings,
        /// CheckExcelAvailability and later actions read them. All button flags start disabled
        /// until a selection sets them.
        /// </summary>
        public MainWindowViewModel(
            IJobRepository jobRepository,
            IMasterRepository masterRepository,
            ISectionRepository sectionRepository,
            IWorkingDirectoryRepository workingDirectoryRepository,
            IHelpRepository helpRepository,
            IDialogService dialogService,
            ITreeViewRepository treeviewRepository,
            IStartupRepository startupRepository,
            IApplicationSettingRepository applicationSettingRepository
            )
        {
            this.jobRepository = jobRepository;
            this.masterRepository = masterRepository;
            this.sectionRepository = sectionRepository;
            this.workingDirectoryRepository = workingDirectoryRepository;
            this.treeviewRepository = treeviewRepository;
            this.startupRepository = startupRepository;
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            this.applicationSettingRepository = applicationSettingRepository;

            //Tree View
            ListofJobsAndMasters = new ObservableCollection<TreeItem>();

            //View
            StatusBar = new StatusBar();
            // The status bar date and time are taken once, when the view model is constructed,
            // using a numeric month/day/four-digit-year pattern and a 12-hour clock with an AM/PM
            // designator.
            StatusBar.TextBlock4 = DateTime.Now.ToString("M/d/yyyy");
            StatusBar.TextBlock5 = DateTime.Now.ToString("h:mm tt");

            //ribbon multibutton button stuff
            BtnPropertyEnabled = false;
            BtnSectionEnabled = false;                  //Job and Master Properties button
            btnSectionPropertyEnabled = false;          //Section Properties button for right hand pane
            currentMFSectionSelected = false;           //determines whether the current MFSection is selected


            //Program Update
            isNewVersion = false;

            colorJobs = "MediumSeaGreen";
            colorMasters = "CornFlowerBlue";
            sectionColorName = "Icon Color for"; //icon color for project name

            RenameEnabled = false;

            // Application settings are saved on exit by default. The flag is set before
            // CheckRegistrySettings runs, so that call sees the default.
            bSaveAppSettingsOnExit = true;
            CheckRegistrySettings();

            // The Email command is shown only when the configured email type is exactly "MAPI".
            if (Email.GetEmailType() == "MAPI")
            {
                EmailVisibility = true;
            }
            else
            {
                EmailVisibility = false;
            }

            CheckExcelAvailability();

            //ufgs defaults
            bAutoUFGSDownloadOnly = false; 
            bWaitingAsynchForUFGSDownload = false;
            //end of ufgs defaults

            DisplayIndex1 = 0;

            // Both navigation stacks are created before ResetBackForwardSettings is called.
            sBackProjectPaths = new Stack<string>();
            sForwardProjPaths = new Stack<string>();
            ResetBackForwardSettings();

            HighConstrastWhite.Instance.ApplyCurrentTheme();
            // Corrects high contrast themes for ribbon
            try
            {
                // When the system reports right-aligned menu drops, reflection overwrites the
                // private cached static field so WPF treats menus as left-aligned for the whole
                // process. If the field is not found, SetValue throws and the exception is only
                // logged.
                if (SystemParameters.MenuDropAlignment == true)
                {
                    Type t = typeof(SystemParameters);
                    FieldInfo field = t.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                    field.SetValue(null, false);
                }
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter also notifies EditHTMLCommandName so that bindings re-read that command name
        /// whenever the settings object is replaced.
        /// </summary>
        public ApplicationSettings ApplicationSetting
        {
            get
            {
                return this.applicationSettings;
            }
            set
            {
                this.applicationSettings = value;
                OnPropertyChanged("ApplicationSetting");
                OnPropertyChanged("EditHTMLCommandName");
            }
        }

        /// <summary>
        /// Replacing the project notifies every project-dependent command name so the menu captions
        /// refresh. Assigning the same instance raises nothing.
        /// </summary>
        public Project SelectedProject
        {
            get
            {
                return this.selectedProject;
            }
            set
            {
                if (this.selectedProject != value)
                {
                    this.selectedProject = value;
                    OnPropertyChanged("SelectedProject");
                    OnPropertyChanged("DeleteProjectCommandName");
                    OnPropertyChanged("DuplicateProjectCommandName");
                    OnPropertyChanged("RenameProjectCommandName");
                    OnPropertyChanged("TailorProjectCommandName");
                    OnPropertyChanged("ExportTailoringCommandName");
                    OnPropertyChanged("ReferenceProcCommandName");
                    OnPropertyChanged("ReleaseProcCommandName");
                    OnPropertyChanged("ConvertAutoCommandName");
                    OnPropertyChanged("ExportSubRegCommandName");
                }
            }
        }

        /// <summary>
        /// The setter first resets every section-dependent flag and then turns flags back on by
        /// section type. EditTooltipText and SectionPrintProcessText are not reset, so SIDOC_MASTER
        /// and MASTER_SECT keep the texts from the previously selected section.
        /// </summary>
        public Section SelectedSection
        {
            get
            {
                return this.selectedSection;
            }
            set
            {
                if (this.selectedSection != value)
                {
                    this.selectedSection = value;
                    BtnSectionEnabled = false;
                    OnPropertyChanged("BtnSectionEnabled");
                    BtnSectionPropertyEnabled = false;
                    // Assigning false to BtnSectionPropertyEnabled has already cleared this
                    // through that property's setter; this line also clears it when the flag was
                    // already false.
                    CurrentMFSectionSelected = false;
                    RenameEnabled = false;
                    IsHTMLExportedFile = false;
                    EditHTMLTooltipText = String.Empty;

                    if (this.selectedSection != null)
                    {
                        ContextMenuSectionColor("Current");

                        BtnSectionEnabled = true;
                        OnPropertyChanged("BtnSectionEnabled");
                        OnPropertyChanged("SectionColorName");

                        switch (selectedSection.Type)
                        {
                            case SectionTypes.SIDOC_MASTER: //Master
                                break;
                            case SectionTypes.MASTER_SECT: //Master
                                BtnSectionPropertyEnabled = true;
                                RenameEnabled = true;
                                // For master sections, CurrentMFSectionSelected is true only when
                                // the repository accepts the name as a current MF section name.
                                CurrentMFSectionSelected = sectionRepository.IsValidCurrentMFSectionName(selectedSection.Name);
                                OnPropertyChanged("BtnSectionPropertyEnabled");
                                break;
                            case SectionTypes.EDITOR_PROCESSSED:
                                EditTooltipText = "Edit the Processed File in the SpecsIntact Editor";
                                SectionPrintProcessText = "Print or Publish...";
                                break;
                            case SectionTypes.EDITOR_SCOPE: //Processed, Scope/TOC and report can all start the editor
                                EditTooltipText = "Edit the Scope/TOC File in the SpecsIntact Editor";
                                SectionPrintProcessText = "Print or Publish...";
                                break;
                            case SectionTypes.EDITOR_REPORT:
                                EditTooltipText = "Edit the Report File in the SpecsIntact Editor";
                                SectionPrintProcessText = "Print or Publish...";
                                break;
                            case SectionTypes.PUBLISHED_PDF:
                                EditTooltipText = "Edit the PDF Document in a PDF Editor";
                                SectionPrintProcessText = "Print...";
                                break;
                            case SectionTypes.PUBLISHED_WORD:
                                EditTooltipText = "Edit the Word Document in Microsoft Word";
                                SectionPrintProcessText = "Print...";
                                break;
                            case SectionTypes.EDITOR_SI_DOC:
                                EditTooltipText = "Edit the SI Document in the SpecsIntact Editor";
                                SectionPrintProcessText = "Print or Publish...";
                                // A template can be renamed only when its name ends in "tpl", in
                                // any letter case, and the selected tree item is a Job.
                                if (this.selectedSection.Name.ToLower().EndsWith("tpl") && SelectedTreeItem.BaseType == "Job")
                                    RenameEnabled = true;
                                break;
                            case SectionTypes.EXPORTED_HTML:
                                EditTooltipText = "Edit the htm file in your default browser";
                                SectionPrintProcessText = "Print...";
                                // The secondary HTML edit command appears only when the
                                // spreadsheet ProgID was found at construction and the tree item
                                // is "Exported Files". The two tooltips swap with UseExcel so that
                                // the secondary command always offers the other program.
                                if (this.IsExcelAvailable)
                                {
                                    IsHTMLExportedFile = (this.SelectedTreeItem.BaseType == "Exported Files");
                                    EditTooltipText = ApplicationSetting.UseExcel ? "Edit the html file in Microsoft Excel" : "Edit the html file in your default web browser";
                                    EditHTMLTooltipText = ApplicationSetting.UseExcel ? "Edit the html file in your default web browser" : "Edit the html file in Microsoft Excel";
                                }

                                break;
                            case SectionTypes.EDIT_TXT:
                                EditTooltipText = "Edit the text file in your default text editor";
                                SectionPrintProcessText = "Print...";
                                break;
                            case SectionTypes.EXPORTED_XLS:
                                EditTooltipText = "Edit the Spreadsheet File in Microsoft Excel";
                                SectionPrintProcessText = "Print...";
                                break;
                        }
                    }

                    // These notifications are raised whether the new value is null or not, so
                    // bound controls also refresh when the selection is cleared.
                    OnPropertyChanged("BtnSectionPropertyEnabled");
                    OnPropertyChanged("EditCommandName");
                    OnPropertyChanged("EditTooltipText");
                    OnPropertyChanged("RenameFileCommandName");
                    OnPropertyChanged("CurrentMFSectionSelected");
                    OnPropertyChanged("SelectedSection");

                    OnPropertyChanged("EditHTMLCommandName");
                    OnPropertyChanged("SubmitUFGSCCRCommandName");
                    OnPropertyChanged("SubmitUFGSCCRHintText");
                    OnPropertyChanged("UFGSChangesCommandName");
                    OnPropertyChanged("UFGSChangesHintText");
                    OnPropertyChanged("SectionColorName");
                }
            }
        }

        public StatusBar StatusBar { get; private set; }

        /// <summary>
        /// Returns the level-one ancestor of the selected tree item, or null when nothing is
        /// selected or the item is at level 0. Reading it also updates IsJobSelected as a side
        /// effect, which MasterSectionSelected depends on.
        /// </summary>
        public TreeItem CurrentProjectTreeItem
        {
            get
            {
                TreeItem ti = null;

                if (this.SelectedTreeItem != null)
                {
                    var sti = SelectedTreeItem;
                    IsJobSelected = sti.BaseType == "Job";

                    if (sti != null && sti.ItemLevel > 0)
                    {
                        ti = sti.LevelOneAncestorSelfOrNull;
                    }
                }
                return ti;
            }
        }

        public TreeItem SelectedTreeItem
        {
            get
            {
                return this.selectedTreeItem;
            }
            set
            {
                // SelectedTreeItemMethod runs only for a new, non-null item. The three dependent
                // flags are re-announced on every change, including a change to null.
                if (this.selectedTreeItem != value)
                {
                    this.selectedTreeItem = value;
                    if (value != null)
                    {
                        SelectedTreeItemMethod();
                    }
                    OnPropertyChanged("FileNotProjectSelected");
                    OnPropertyChanged("TreeViewIconColorEnabled");
                    OnPropertyChanged("FindJobsMastersEnabled");
                }
            }
        }

        public ObservableCollection<Section> Sections
        {
            get
            {
                return this.sections;
            }
            set
            {
                if (this.sections != value)
                {
                    this.sections = value;
                    OnPropertyChanged("Sections");
                }
            }
        }

        public ObservableCollection<Tuple<string, string, ObservableCollection<Section>>> AllFound
        {
            get
            {
                return this.allFound;
            }
            set
            {
                if (this.allFound != value)
                {
                    this.allFound = value;
                    OnPropertyChanged("AllFound");
                }
            }
        }

        public ObservableCollection<Project> ProjectsFound
        {
            get
            {
                return this.projectsFound;
            }
            set
            {
                if (this.projectsFound != value)
                {
                    this.projectsFound = value;
                    OnPropertyChanged("ProjectsFound");
                }
            }
        }

        public ObservableCollection<TreeItem> ListofJobsAndMasters { get; set; }

        public bool BtnPropertyEnabled
        {
            get
            {
                return this.btnPropertyEnabled;
            }
            set
            {
                this.btnPropertyEnabled = value;
                OnPropertyChanged("BtnPropertyEnabled");
            }
        }

        public bool BtnSectionEnabled
        {
            get
            {
                return this.bttnSectionEnabled;
            }
            set
            {
                this.bttnSectionEnabled = value;
                OnPropertyChanged("BtnSectionEnabled");
                OnPropertyChanged("FileNotProjectSelected");
            }
        }

        /// <summary>
        /// True only when a section is selected and the tree selection lies below level 0, meaning
        /// a file inside a project rather than a top-level item.
        /// </summary>
        public bool FileNotProjectSelected => (BtnSectionEnabled && this.SelectedTreeItem != null && SelectedTreeItem.ItemLevel > 0);

        public bool BtnSectionPropertyEnabled
        {
            get
            {
                return this.btnSectionPropertyEnabled;
            }
            // Turning this flag off also clears CurrentMFSectionSelected. Every change
            // re-announces MasterSectionSelected and JobSectionSelected because both are computed
            // from it.
            set
            {
                if (this.btnSectionPropertyEnabled != value)
                {
                    this.btnSectionPropertyEnabled = value;
                    if (!this.btnSectionPropertyEnabled)
                    {
                        this.CurrentMFSectionSelected = false;
                    }

                    OnPropertyChanged("BtnSectionPropertyEnabled");
                    OnPropertyChanged("MasterSectionSelected");
                    OnPropertyChanged("JobSectionSelected");
                }
            }
        }

        public bool CurrentMFSectionSelected
        {
            get
            {
                return this.currentMFSectionSelected;
            }
            set
            {
                if (this.currentMFSectionSelected != value)
                {
                    this.currentMFSectionSelected = value;
                    OnPropertyChanged("CurrentMFSectionSelected");
                }
            }
        }
        /// <summary>
        /// Relies on IsJobSelected, which is refreshed only when CurrentProjectTreeItem is read, so
        /// the value can lag behind a new tree selection until that getter runs.
        /// </summary>
        public bool MasterSectionSelected => (BtnSectionPropertyEnabled && !IsJobSelected);

        public bool EmailVisibility
        {
            get
            {
                return emailVisibility;
            }
            set
            {
                if (emailVisibility != value)
                {
                    emailVisibility = value;
                    OnPropertyChanged("EmailVisibility");
                }
            }
        }

        /// <summary>
        /// Set once at construction by CheckExcelAvailability, and read by the SelectedSection
        /// setter for exported HTML files.
        /// </summary>
        public bool IsExcelAvailable
        {
            get { return isExcelAvailable; }
            set
            {
                if (isExcelAvailable != value)
                {
                    isExcelAvailable = value;
                    OnPropertyChanged("IsExcelAvailable");
                }
            }
        }
        #endregion
    }
}
