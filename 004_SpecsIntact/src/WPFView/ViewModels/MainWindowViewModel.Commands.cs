/*
 * Holds the main window view model's state fields and exposes its user actions as RelayCommand
 * properties for binding. Each property creates its command the first time it is read, keeps it in
 * a private field, and from then on returns that same object. Running a command forwards to an
 * instance method such as LoadSetupOptionsWindow, F5Refresh or PasteFiles, sometimes with fixed
 * arguments or with the binding's command parameter. Many commands are also built with a
 * KeyGesture. ShowHelp is the one method with its body here: it turns a topic string into a
 * ContextHelpID and opens help through helpRepository, using the window handle from dialogService.
 */
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Lorvavex.Solveno.SIExplorer.WPFView.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.XPath;
using Color = System.Windows.Media.Color;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// This is the main window where we load the database information, show the different specs, etc. 
    /// </summary>
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Relative registry subkey path with no hive root in it; the @ prefix makes each backslash
        /// a literal path separator rather than an escape.
        /// </summary>
        private const string RegistrySettingHive = @"Software\SpecsIntact\FrontEnd";

        #region Data Fields
        /// <summary>
        /// Static, so each of these two worker slots is shared by every MainWindowViewModel
        /// instance rather than held per window; both start null until assigned.
        /// </summary>
        private static BackgroundWorker backgroundWorkerUFGSSoftwareCheck = null;
        private static BackgroundWorker backgroundworkerReleaseContextMenu = null;
        /// <summary>
        /// Starts true, unlike every other bool field declared here, which keeps the default false
        /// until something sets it.
        /// </summary>
        private bool moveExtingFiles = true;
        /// <summary>
        /// The string fields in this group are initialized to string.Empty rather than null, so
        /// reading one before any assignment gives a non-null string; hasFoundFilesFolder has no
        /// list and starts null.
        /// </summary>
        private string statusSaved = string.Empty;
        private List<string> hasFoundFilesFolder = null;
        private string dropProjectType = string.Empty;
        private string dropProjectName = string.Empty;
        private string dropProjectPath = string.Empty;
        private string lastProjectOpenedName = string.Empty;

        #region Services and Payload

        /// <summary>
        /// None of these service fields has an initializer, so each is null until assigned, and a
        /// command that calls through one before then throws NullReferenceException.
        /// </summary>
        private IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;
        private IHelpRepository helpRepository;
        private IJobRepository jobRepository;
        private IMasterRepository masterRepository;
        private ISectionRepository sectionRepository;
        private IStartupRepository startupRepository;
        private ITreeViewRepository treeviewRepository;
        private IWorkingDirectoryRepository workingDirectoryRepository;

        #endregion Services and Payload

        #region Commands

        /// <summary>
        /// Backing fields for the command properties; each stays null until its property is first
        /// read. Some names differ from their property: showAddSetionsCommand backs
        /// ShowAddSectionsCommand, selectedTreeItemCommand backs SelectTreeItemCommand,
        /// ufgsChangesHomePageCommand backs UFGSMainChangesPageCommand, and
        /// copyFilestoClipboardCommand backs CopyToClipBoardCommand.
        /// </summary>
        private RelayCommand checkUFGSVersionCommand;
        private RelayCommand loadTreeItemCommand;
        private RelayCommand sectionDblClkCommand;
        private RelayCommand showAboutBoxCommand;
        private RelayCommand showBackupDialogCommand;
        private RelayCommand showWorkingDirectoryCommand;
        private RelayCommand showConnectMastersCommand; 
        private RelayCommand showResetSettingsCommand;
        private RelayCommand showSetupOptionsCommand;
        private RelayCommand installSIPDFCommand;
        private RelayCommand showPrintProcessingDialogCommand;
        private RelayCommand showReferenceProcessingDialogCommand;
        private RelayCommand showReleaseProcessingDialogCommand;
        private RelayCommand showSearchReplaceDialogCommand;
        private RelayCommand windowLoaded;
        private RelayCommand windowClosing; 
        /// <summary>
        /// The generic RelayCommand fields receive a typed parameter from the binding; the plain
        /// RelayCommand fields take no parameter.
        /// </summary>
        private RelayCommand<TreeItem> selectedTreeItemCommand;
        private RelayCommand<RoutedEventArgs> expandingCommand;
        private RelayCommand<object> selectedItemsList;
        private RelayCommand<string> showHelpCommand;
        private RelayCommand<string> contextMenuCommand;
        private RelayCommand<string> showAddSetionsCommand;
        private RelayCommand<string> showMessageCommand;
        private RelayCommand<string> contextMenuSectionColorCommand;
        private RelayCommand<string> showProjectNewCommand;
        private RelayCommand showNewJobCommand;
        private RelayCommand showNewMasterCommand;
        private RelayCommand f5RefreshCommand;
        private RelayCommand showColumnHeadersDialogCommand;
        private RelayCommand showRenameSectionDialogCommand;
        private RelayCommand showJobMasterDuplicationDialogCommand;
        private RelayCommand appExitCommand;
        private RelayCommand showJobMasterDeletionScreenCommand;
        private RelayCommand showRenameJobMasterDialogCommand;
        private RelayCommand showExportSubmittalRegisterCommand;
        private RelayCommand pasteFilesCommand;
        private RelayCommand runSIEditorCommand;
        private RelayCommand<string> homeandEnd;
        private RelayCommand showSIDocumentTemplatesCommand;
        private RelayCommand showSectionTemplatesCommand;
        private RelayCommand convertAutomaticNumberingCommand;
        private RelayCommand convertManualListsToOLIsCommand;
        private RelayCommand convertFontModifierCenterTagsToNewOnes;
        private RelayCommand showChangeRequestCommand;
        private RelayCommand deleteChangeRequestCommand;
        private RelayCommand printChangeRequestCommand;
        private RelayCommand ufgsCriteriaChangeRequestCommand;
        private RelayCommand ufgsPageCommand;
        private RelayCommand ufgsChangesPageCommand;
        private RelayCommand ufgsChangesHomePageCommand;
        private RelayCommand siWebSiteCommand;
        private RelayCommand siWebSHelpCenterCommand;
        private RelayCommand sendLogCommand;
        private RelayCommand goBackCommand;
        private RelayCommand goForwardCommand;
        private RelayCommand copyFilestoClipboardCommand;

        #endregion Commands

        /// <summary>
        /// Every flag in this group has no initializer and so starts false.
        /// </summary>
        private bool isToolbarTextHidden;
        private bool isNewVersion;
        private bool bSaveAppSettingsOnExit;
        private bool isJobSelected;
        private bool isPDFSelected;
        private bool isWordSelected;
        private bool isFoundFilesExists;
        private bool bAutoUFGSDownloadOnly;
        private bool bWaitingAsynchForUFGSDownload;

        private bool btnPropertyEnabled;
        private bool bttnSectionEnabled;
        private bool btnSectionPropertyEnabled;

        private bool currentMFSectionSelected;

        private string applicationPath;
        private string applicationExeFullPath;
        private string lastUsedJobOrMaster;
        private string projectPrintProcessText;
        private string sectionText;
        private string sectionPrintProcessText;
        private string editTooltipText;
        private string editHTMLTooltipText;
        private string editHTMLCommandName;
        private string submitCCRTooltipText;
        private string submitCCRCommandName;
        private string ufgsChangesCommandName;

        private ApplicationSettings applicationSettings;

        private Project selectedProject;

        private Section selectedSection;
        private TreeItem selectedTreeItem;
        private Version runningVersion;

        private ObservableCollection<Section> sections;

        private ObservableCollection<Tuple<string, string, ObservableCollection<Section>>> allFound;
        private ObservableCollection<Project> projectsFound;
        private string sectionColorName;
        private string selectedFolderColor;
        private string colorSectionFile;
        private string colorJobs;
        private string colorMasters;

        private bool viewStatusBar;
        private bool viewToolBar;
        private bool renameEnabled;
        private bool leftSideFocus;
        private bool col2Visibility;
        private bool col3Visibility;
        private bool col4Visibility;
        private bool col5Visibility;
        private bool col6Visibility;
        private bool col7Visibility;
        private bool col8Visibility;
        private bool col9Visibility;
        private bool col10Visibility;
        private bool col11Visibility;
        private bool col12Visibility;
        private bool emailVisibility;

        private bool isExcelAvailable;
        private bool isHTMLExportedFile;

        /// <summary>
        /// Header fields begin at column 2, while the width and display-index fields run from
        /// column 1 to column 12, so column 1 has a width and an index but no header field.
        /// </summary>
        private string column2Header, column3Header, column4Header, column5Header, column6Header;
        private string column7Header, column8Header, column9Header, column10Header, column11Header;

        private string column12Header;

        private int column1Width, column2Width, column3Width, column4Width;
        private int column5Width, column6Width, column7Width, column8Width;
        private int column9Width, column10Width, column11Width, column12Width;

        private int displayIndex1, displayIndex2, displayIndex3, displayIndex4;
        private int displayIndex5, displayIndex6, displayIndex7, displayIndex8;
        private int displayIndex9, displayIndex10, displayIndex11, displayIndex12;
        /// <summary>
        /// Declared beside the twelve displayIndex fields but not created here, so it is null until
        /// an array is assigned.
        /// </summary>
        private int[] displayIndex;
        private List<Section> rightSideSelectedSections;

        private string pdfContextMenuHeader;

        private string searchReplaceContextMenuHeader;

        private bool searchReplaceContextMenuEnabled;

        private DoBackForwardProc iDoBackForwardProcessing;

        /// <summary>
        /// Stack&lt;string&gt; is last-in-first-out: the path pushed most recently is the first one
        /// Pop returns. Both stacks are null until constructed.
        /// </summary>
        private Stack<string> sBackProjectPaths;

        private Stack<string> sForwardProjPaths;

        private string sCurrentProjectPathFolders;

        private string sSearchBoxHintText;

        private string sBackHintText;
        private string sForHintText;

        /// <summary>
        /// Both start false until set.
        /// </summary>
        private bool bBackEnabled;
        private bool bForwardEnabled;

        #endregion Data Fields




        #region CommandMethods

        /// <summary>
        /// The ?? operator returns the stored command when there is one. Otherwise the assignment
        /// creates the command, stores it in the field and yields it, so every read after the first
        /// returns the same instance and all bindings share one command object. Every other command
        /// property follows this pattern.
        /// </summary>
        public RelayCommand CheckUFGSVersionCommand
        {
            get
            {
                return this.checkUFGSVersionCommand ?? (this.checkUFGSVersionCommand = new RelayCommand(() =>
                {
                    this.CheckUFGSStatus();
                }));
            }
        }

        public RelayCommand LoadTreeItemCommand
        {
            get
            {
                // Calls LoadTreeItems with the fixed arguments null and false on every run; the
                // command takes no parameter, so nothing from the binding reaches it.
                return this.loadTreeItemCommand ?? (this.loadTreeItemCommand = new RelayCommand(() =>
                {
                    this.LoadTreeItems(null, false);
                }));
            }
        }

        public RelayCommand SectionDblClkCommand
        {
            get
            {
                // Also built with a Ctrl+E KeyGesture; the gesture is only passed to the
                // RelayCommand constructor.
                return this.sectionDblClkCommand ?? (this.sectionDblClkCommand = new RelayCommand(() =>
                {
                    this.SectionDblClk();
                },
                new KeyGesture(Key.E, ModifierKeys.Control)));
            }
        }    

        public RelayCommand ShowAboutBoxCommand
        {
            get
            {
                return this.showAboutBoxCommand ?? (this.showAboutBoxCommand = new RelayCommand(() =>
                {
                    this.LoadAboutBoxWindow();
                }));
            }
        }

        public RelayCommand SendLogCommand
        {
            get
            {
                // Takes no parameter and forwards straight to SendLogFile.
                return this.sendLogCommand ?? (this.sendLogCommand = new RelayCommand(() =>
                {
                    this.SendLogFile();
                }));
            }
        }

        public RelayCommand ShowBackupDialogCommand
        {
            get
            {
                // Always calls LoadBackupRestoreWindow with the fixed flags true, false, false;
                // other callers of that method can pass different flags.
                return this.showBackupDialogCommand ?? (this.showBackupDialogCommand = new RelayCommand(() =>
                {
                    this.LoadBackupRestoreWindow(true, false, false);
                }));
            }
        }

        public RelayCommand ShowConnectMastersCommand
        {
            get
            {
                // Ctrl+N is given to the connect-masters window, not to creating a job or master;
                // those use Ctrl+J and Ctrl+M below.
                return this.showConnectMastersCommand ?? (this.showConnectMastersCommand = new RelayCommand(() =>
                {
                    this.LoadConnectMastersWindow();
                },
                new KeyGesture(Key.N, ModifierKeys.Control)));
            }
        }
               

        public RelayCommand ShowResetSettingsCommand
        {
            get
            {
                return this.showResetSettingsCommand ?? (this.showResetSettingsCommand = new RelayCommand(() =>
                {
                    this.LoadResetSettings();
                }));
            }
        }

        public RelayCommand ShowSetupOptionsCommand
        {
            get
            {
                // F2 with no modifier key.
                return this.showSetupOptionsCommand ?? (this.showSetupOptionsCommand = new RelayCommand(() =>
                {
                    this.LoadSetupOptionsWindow();
                },
                new KeyGesture(Key.F2)));
            }
        }

        public RelayCommand InstallSIPDFCommand
        {
            get
            {
                // Takes no parameter and forwards to InstallSIPDFPrinter.
                return this.installSIPDFCommand ?? (this.installSIPDFCommand = new RelayCommand(() =>
                {
                    this.InstallSIPDFPrinter();
                }));
            }
        }

        public RelayCommand ShowWorkingDirectoryCommand
        {
            get
            {
                return this.showWorkingDirectoryCommand ?? (this.showWorkingDirectoryCommand = new RelayCommand(() =>
                {
                    this.LoadWorkingDirectoryWindow();
                }));
            }
        }

        public RelayCommand ShowReferenceProcessingDialogCommand
        {
            get
            {
                // Passes true to LoadReferenceProcessingWindow, in the same way as the release,
                // print, column-header and replace-tag commands do for their own windows.
                return this.showReferenceProcessingDialogCommand ?? (this.showReferenceProcessingDialogCommand = new RelayCommand(() =>
                {
                    this.LoadReferenceProcessingWindow(true);
                }));
            }
        }

        public RelayCommand ShowReleaseProcessingDialogCommand
        {
            get
            {
                return this.showReleaseProcessingDialogCommand ?? (this.showReleaseProcessingDialogCommand = new RelayCommand(() =>
                {
                    this.LoadReleaseProcessingWindow(true);
                }));
            }
        }

        public RelayCommand ShowJobMasterDuplicationDialogCommand
        {
            get
            {
                return this.showJobMasterDuplicationDialogCommand ?? (this.showJobMasterDuplicationDialogCommand = new RelayCommand(() =>
                {
                    this.LoadJobMasterDuplicationWindow();
                }));
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                // The lambda has no parameter, so no window event arguments reach WinLoaded; the
                // same holds for WinClosing below.
                return this.windowLoaded ?? (this.windowLoaded = new RelayCommand(() =>
                {
                    this.WinLoaded();
                }));
            }
        }

        public RelayCommand WindowClosing
        {
            get
            {
                return this.windowClosing ?? (this.windowClosing = new RelayCommand(() =>
                {
                    this.WinClosing();
                }));
            }
        }

        public RelayCommand<string> ShowAddSectionsCommand
        {
            get
            {
                // Forwards the binding's string parameter p unchanged, together with a fixed
                // false; Ctrl+A is its gesture.
                return this.showAddSetionsCommand ?? (this.showAddSetionsCommand = new RelayCommand<string>((p) =>
                {
                    this.LoadAddSectionsWindow(p, false);
                },
                 new KeyGesture(Key.A, ModifierKeys.Control)));
            }
        }

        public RelayCommand<string> ContextMenuCommand
        {
            get
            {
                // The string parameter goes to ContextMenuSelectedItem as is, so a binding with no
                // CommandParameter passes null.
                return this.contextMenuCommand ?? (this.contextMenuCommand = new RelayCommand<string>((p) =>
                {
                    this.ContextMenuSelectedItem(p);
                }));
            }
        }

        public RelayCommand<string> ShowMessageCommand
        {
            get
            {
                // The command parameter itself is the message text; it is neither checked nor
                // formatted before it reaches the dialog service. Calling this needs dialogService
                // to be assigned.
                return this.showMessageCommand ?? (this.showMessageCommand = new RelayCommand<string>(msg =>
                {
                    this.dialogService.ShowMessageBox(this, msg, "Show Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }));
            }
        }

        public RelayCommand<string> ShowProjectNewCommand
        {
            get
            {
                // Forwards the binding's parameter to LoadProjectNewWindow, while
                // ShowNewJobCommand and ShowNewMasterCommand call the same method with the fixed
                // strings "Job" and "Master".
                return this.showProjectNewCommand ?? (this.showProjectNewCommand = new RelayCommand<string>((p) =>
                {
                    this.LoadProjectNewWindow(p);
                }));
            }
        }

        public RelayCommand ShowNewJobCommand
        {
            get
            {
                // Ctrl+J; the project kind is hard-coded as "Job" instead of coming from the
                // binding.
                return this.showNewJobCommand ?? (this.showNewJobCommand = new RelayCommand(() =>
                {
                    this.LoadProjectNewWindow("Job");
                },
                new KeyGesture(Key.J, ModifierKeys.Control)));
            }
        }

        public RelayCommand ShowNewMasterCommand
        {
            get
            {
                // Ctrl+M; the project kind is hard-coded as "Master".
                return this.showNewMasterCommand ?? (this.showNewMasterCommand = new RelayCommand(() =>
                {
                    this.LoadProjectNewWindow("Master");
                },
                new KeyGesture(Key.M, ModifierKeys.Control)));
            }
        }

        public RelayCommand<RoutedEventArgs> ExpandingCommand
        {
            get
            {
                // Uses a method group rather than a lambda, so the RoutedEventArgs from the
                // binding is handed directly to ExpandCommand.
                return this.expandingCommand ?? (this.expandingCommand = new RelayCommand<RoutedEventArgs>(this.ExpandCommand));
            }
        }

        public RelayCommand<TreeItem> SelectTreeItemCommand
        {
            get
            {
                // Assigns through the SelectedTreeItem property rather than the selectedTreeItem
                // field, so that setter's code runs on each selection.
                return this.selectedTreeItemCommand ?? (this.selectedTreeItemCommand = new RelayCommand<TreeItem>((TreeItem treeItem) =>
                {
                    this.SelectedTreeItem = treeItem;
                }));
            }
        }
        
        public RelayCommand<string> ShowHelpCommand
        {
            get
            {
                // F1; the topic string goes to ShowHelp, which falls back to HELPIDMAIN when the
                // string does not parse as a ContextHelpID.
                return this.showHelpCommand ?? (this.showHelpCommand = new RelayCommand<string>((msg) =>
                {
                    this.ShowHelp(msg);
                },
                 new KeyGesture(Key.F1)));
            }
        }

        public RelayCommand<string> ContextMenuSectionColorCommand
        {
            get
            {
                // Forwards the string parameter unchanged to ContextMenuSectionColor.
                return this.contextMenuSectionColorCommand ?? (this.contextMenuSectionColorCommand = new RelayCommand<string>((p) =>
                {
                    this.ContextMenuSectionColor(p);
                }));
            }
        }

        public RelayCommand<object> SelectedItemsList
        {
            get
            {
                // The parameter is forwarded as object with no cast; any conversion is done inside
                // SelectedSectionItemsList.
                return this.selectedItemsList ?? (this.selectedItemsList = new RelayCommand<object>((p) =>
                {
                    this.SelectedSectionItemsList(p);
                }));
            }
        }

        public RelayCommand ShowPrintProcessingDialogCommand
        {
            get
            {
                // Ctrl+P opens print processing with true passed to LoadPrintProcessingWindow.
                return this.showPrintProcessingDialogCommand ?? (this.showPrintProcessingDialogCommand = new RelayCommand(() =>
                {
                    this.LoadPrintProcessingWindow(true);
                },
                new KeyGesture(Key.P, ModifierKeys.Control)));
            }
        }

        public RelayCommand F5RefreshCommand
        {
            get
            {
                // F5 with no modifier runs F5Refresh.
                return this.f5RefreshCommand ?? (this.f5RefreshCommand = new RelayCommand(() =>
                {
                    this.F5Refresh();
                },
                new KeyGesture(Key.F5)));
            }
        }

        public RelayCommand ShowSearchReplaceDialogCommand
        {
            get
            {
                // Ctrl+F opens the search and replace window.
                return this.showSearchReplaceDialogCommand ?? (this.showSearchReplaceDialogCommand = new RelayCommand(() =>
                {
                    this.LoadSearchReplaceWindow();
                },
                new KeyGesture(Key.F, ModifierKeys.Control)));
            }
        }

        public RelayCommand ShowColumnHeadersDialogCommand
        {
            get
            {
                // Passes true to LoadColumnHeadersWindow.
                return this.showColumnHeadersDialogCommand ?? (this.showColumnHeadersDialogCommand = new RelayCommand(() =>
                {
                    this.LoadColumnHeadersWindow(true);
                }));
            }
        }

        public RelayCommand ShowRenameSectionDialogCommand
        {
            get
            {
                return this.showRenameSectionDialogCommand ?? (this.showRenameSectionDialogCommand = new RelayCommand(() =>
                {
                    // Takes no parameter and forwards to LoadRenameSectionWindow.
                    this.LoadRenameSectionWindow();
                }));
            }
        }

        public RelayCommand AppExitCommand
        {
            get
            {
                // Calls AppExit with false on every run of this command.
                return this.appExitCommand ?? (this.appExitCommand = new RelayCommand(() =>
                {
                    this.AppExit(false);
                }));
            }
        }

        public RelayCommand ShowJobMasterDeletionScreenCommand
        {
            get
            {
                // Calls DeleteTreeItem with the fixed arguments false and null instead of opening
                // a separate window method.
                return this.showJobMasterDeletionScreenCommand ?? (this.showJobMasterDeletionScreenCommand = new RelayCommand(() =>
                {
                    this.DeleteTreeItem(false, null);
                }));
            }
        }

        public RelayCommand ShowRenameJobMasterDialogCommand
        {
            get
            {
                return this.showRenameJobMasterDialogCommand ?? (this.showRenameJobMasterDialogCommand = new RelayCommand(() =>
                {
                    // Takes no parameter and forwards to LoadRenameJobMasterWindow.
                    this.LoadRenameJobMasterWindow();
                }));
            }
        }

        public RelayCommand ShowExportSubmittalRegisterCommand
        {
            get
            {
                return this.showExportSubmittalRegisterCommand ?? (this.showExportSubmittalRegisterCommand = new RelayCommand(() =>
                {
                    // Takes no parameter and forwards to LoadExportSubmittalRegisterWindow.
                    this.LoadExportSubmittalRegisterWindow();
                }));
            }
        }

        public RelayCommand PasteFilesCommand
        {
            get
            {
                // Ctrl+V; it pairs with CopyToClipBoardCommand further down, which uses Ctrl+C.
                return this.pasteFilesCommand ?? (this.pasteFilesCommand = new RelayCommand(() =>
                {
                    this.PasteFiles();
                },
                new KeyGesture(Key.V, ModifierKeys.Control)));
            }
        }

        public RelayCommand RunSIEditorCommand
        {
            get
            {
                return this.runSIEditorCommand ?? (this.runSIEditorCommand = new RelayCommand(() =>
                {
                    // Takes no parameter and forwards to RunEditor.
                    this.RunEditor();
                }));
            }
        }

        public RelayCommand<string> HomeandEnd
        {
            // The same lazy-creation pattern written on one line; the string parameter goes
            // unchanged to HomeEndKey.
            get { return this.homeandEnd ?? (this.homeandEnd = new RelayCommand<string>((p) => { this.HomeEndKey(p); })); }
        }

        public RelayCommand ShowSIDocumentTemplatesCommand
        {
            get
            {
                // Ctrl+D opens the document templates window.
                return this.showSIDocumentTemplatesCommand ?? (this.showSIDocumentTemplatesCommand = new RelayCommand(() =>
                {
                    this.LoadSIDocumentTemplatesWindow();
                },
                new KeyGesture(Key.D, ModifierKeys.Control)));
            }
        }

        public RelayCommand ShowSectionTemplatesCommand
        {
            get
            {
                // Ctrl+T opens the section templates window.
                return this.showSectionTemplatesCommand ?? (this.showSectionTemplatesCommand = new RelayCommand(() =>
                {
                    this.LoadSectionTemplatesWindow();
                },
                new KeyGesture(Key.T, ModifierKeys.Control)));
            }
        }

        public RelayCommand ConvertAutomaticNumberingCommand
        {
            get
            {
                // Takes no parameter and forwards to ConvertAutomaticNumbering.
                return this.convertAutomaticNumberingCommand ?? (this.convertAutomaticNumberingCommand = new RelayCommand(() =>
                {
                    this.ConvertAutomaticNumbering();
                }));
            }
        }

        public RelayCommand ConvertManualListsToOLIsCommand
        {
            get
            {
                // F4 with no modifier runs ConvertManuallyOrderedListsToOLIs.
                return this.convertManualListsToOLIsCommand ?? (this.convertManualListsToOLIsCommand = new RelayCommand(() =>
                {
                    this.ConvertManuallyOrderedListsToOLIs();
                },
                new KeyGesture(Key.F4)));
            }
        }

        /// <summary>
        /// Unlike the other command properties, this name has no Command suffix, so bindings must
        /// use ConvertFontModifierCenterTagsToNewOnes as it stands. Running it calls
        /// LoadReplaceHLTagsWindow with true.
        /// </summary>
        public RelayCommand ConvertFontModifierCenterTagsToNewOnes
        {
            get
            {
                return this.convertFontModifierCenterTagsToNewOnes ?? (this.convertFontModifierCenterTagsToNewOnes = new RelayCommand(() =>
                {
                    this.LoadReplaceHLTagsWindow(true);
                }));
            }
        }

        public RelayCommand ShowChangeRequestCommand
        {
            get
            {
                return this.showChangeRequestCommand ?? (this.showChangeRequestCommand = new RelayCommand(() =>
                {
                    this.LoadChangeRequestWindow();
                }));
            }
        }

        public RelayCommand DeleteChangeRequestCommand
        {
            get
            {
                return this.deleteChangeRequestCommand ?? (this.deleteChangeRequestCommand = new RelayCommand(() =>
                {
                    // Passes two empty strings as fixed arguments to
                    // LoadDeleteChangeRequestWindow; no value from the binding is forwarded.
                    this.LoadDeleteChangeRequestWindow("", "");
                }));
            }
        }

        public RelayCommand PrintChangeRequestCommand
        {
            get
            {
                return this.printChangeRequestCommand ?? (this.printChangeRequestCommand = new RelayCommand(() =>
                {
                    // Takes no parameter and forwards to LoadPrintChangeRequestWindow.
                    this.LoadPrintChangeRequestWindow();
                }));
            }
        }

        public RelayCommand UFGSCriteriaChangeRequestCommand
        {
            get
            {
                return this.ufgsCriteriaChangeRequestCommand ?? (this.ufgsCriteriaChangeRequestCommand = new RelayCommand(() =>
                {
                    // This command and the three that follow each wrap a separate parameterless
                    // Show method; none of them takes a binding parameter.
                    this.ShowUFGSCCRPage();
                }));
            }
        }

        public RelayCommand UFGSPageCommand
        {
            get
            {
                return this.ufgsPageCommand ?? (this.ufgsPageCommand = new RelayCommand(() =>
                {
                    this.ShowUFGSPage();
                }));
            }
        }

        public RelayCommand UFGSChangesPageCommand
        {
            get
            {
                return this.ufgsChangesPageCommand ?? (this.ufgsChangesPageCommand = new RelayCommand(() =>
                {
                    this.ShowUFGSChangesPage();
                }));
            }
        }

        public RelayCommand UFGSMainChangesPageCommand
        {
            get
            {
                return this.ufgsChangesHomePageCommand ?? (this.ufgsChangesHomePageCommand = new RelayCommand(() =>
                {
                    // Backed by the field ufgsChangesHomePageCommand, and calls
                    // ShowUFGSChangesHomePage even though the property is named
                    // UFGSMainChangesPageCommand.
                    this.ShowUFGSChangesHomePage();
                }));
            }
        }

        public RelayCommand SIWebSiteCommand
        {
            get
            {
                return this.siWebSiteCommand ?? (this.siWebSiteCommand = new RelayCommand(() =>
                {
                    // This command and SIWebSHelpCenterCommand share ShowSIWebSite and differ only
                    // in which Defaults value they pass.
                    this.ShowSIWebSite(Defaults.siWebSiteMain);
                }));
            }
        }

        public RelayCommand SIWebSHelpCenterCommand
        {
            get
            {
                return this.siWebSHelpCenterCommand ?? (this.siWebSHelpCenterCommand = new RelayCommand(() =>
                {
                    this.ShowSIWebSite(Defaults.siHelpCenter);
                }));
            }
        }

        public RelayCommand GoBackCommand
        {
            get
            {
                return this.goBackCommand ?? (this.goBackCommand = new RelayCommand(() =>
                {
                    // Alt+Left; the call has no this. prefix but still runs the instance method
                    // GoBackFolder.
                    GoBackFolder();
                }
                , new KeyGesture(Key.Left, ModifierKeys.Alt)));
            }
        }

        public RelayCommand GoForwardCommand
        {
            get
            {
                return this.goForwardCommand ?? (this.goForwardCommand = new RelayCommand(() =>
                {
                    // Alt+Right, the forward counterpart of GoBackCommand.
                    GoForwardFolder();
                }
                , new KeyGesture(Key.Right, ModifierKeys.Alt)));
            }
        }

        public RelayCommand CopyToClipBoardCommand
        {
            get
            {
                return this.copyFilestoClipboardCommand ?? (this.copyFilestoClipboardCommand = new RelayCommand(() =>
                {
                    // Ctrl+C, backed by the field copyFilestoClipboardCommand.
                    CopyFilesToClipBoard();
                }
                , new KeyGesture(Key.C, ModifierKeys.Control)));
            }
        }

        /// <summary>
        /// Shows the help topic the command names (a ContextHelpID name or number); the main help topic otherwise.
        /// </summary>
        public void ShowHelp(string helpTopic)
        {
            ContextHelpID helpId;
            // Enum.TryParse accepts a member name or a numeric string and is case-sensitive here
            // because no ignoreCase argument is passed. "HELPIDMAIN" parses by name. A digit
            // string such as "42" parses to that numeric value even if no member has it. Null,
            // empty, or a name written in the wrong case returns false.
            if (!Enum.TryParse(helpTopic, out helpId))
            {
                // Fallback topic used whenever the string could not be parsed, including when the
                // command is run with no parameter.
                helpId = ContextHelpID.HELPIDMAIN;
            }

            // Both GetWindowHandle and ShowHelp run inside the try, so an exception from either
            // one is reported rather than propagated. Nothing is rethrown, so the F1 command never
            // fails outward.
            try
            {
                this.helpRepository.ShowHelp(this.dialogService.GetWindowHandle(this), helpId);
            }
            catch (Exception ex)
            {
                // Only ex.Message is shown; the exception type and stack trace are dropped. This
                // call also goes through dialogService, so it depends on that field being
                // assigned.
                this.dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion CommandMethods
    }
}
