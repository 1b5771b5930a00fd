/*
 * Runs the Section Properties dialog. ParameterInfo loads the specification sections of the
 * project passed in and picks the caller's section. LoadSectionInformation copies that section's
 * title, scope, source, specifier, comments and summary into a general tab view model and a
 * comments tab view model. CheckandSaveScopeTitleCommentChanges compares those view models against
 * LastSelectedSection and writes back whatever differs. That write runs when another section is
 * loaded, before a rename, and on OK. bChangesMade records whether any write or rename succeeded,
 * and both OK and Cancel report it through OnRequestClose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// View model for the SectionProperties Dialog
    /// </summary>
    public class SectionPropertiesMainViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Reads a project's section list and section property files, and writes a section's
        /// specifier, comments and summary.
        /// </summary>
        private ISectionRepository sectionRepository;

        private ISpecifierRepository specifierRepository;

        private IDialogService dialogService;

        private IHelpRepository helpRepository;

        private IJobRepository jobRepository;

        private IMasterRepository masterRepository;

        private IDivisionRepository divisionRepository;

        /// <summary>
        /// Child view models for the two tabs. Each is set once in the constructor; after that,
        /// this class only reads from and writes to them.
        /// </summary>
        private SectionPropertiesGeneralViewModel sectionPropertiesGeneralVM;

        private SectionCommentsViewModel sectionCommentsVM;

        /// <summary>
        /// Set only by ParameterInfo. The rename, save confirmation and pull table steps read its
        /// ApplicationSettings and SelectedSection, so ParameterInfo has to run before any of them.
        /// </summary>
        private WindowParameterPasser parentWindowInfo = null;

        /// <summary>
        /// Starts false and only ever becomes true, once a rename or any property write succeeds.
        /// Cancel also passes it to OnRequestClose, so saves made earlier (while switching sections
        /// or renaming) are still reported after a cancel.
        /// </summary>
        private bool bChangesMade;

        #region Properties
        /// <summary>
        /// View model for the  general tab.
        /// </summary>
        public SectionPropertiesGeneralViewModel SectionPropertiesVM
        {
            get { return sectionPropertiesGeneralVM; }

            set
            {
                sectionPropertiesGeneralVM = value;
                OnPropertyChanged("SectionPropertiesVM");
            }
        }

        /// <summary>
        /// View model for the comments tab.
        /// </summary>
        public SectionCommentsViewModel SectionCommentsVM
        {
            get { return sectionCommentsVM; }

            set
            {
                sectionCommentsVM = value;
                OnPropertyChanged("SectionCommentsVM");
            }
        }

        /// <summary>
        /// Backing list built by LoadTabs. TabList is a separate ObservableCollection copied from
        /// it, so later changes to this list do not reach the bound collection.
        /// </summary>
        private List<Tab> tabList;

        public ObservableCollection<Tab> TabList { get; private set; }

        /// <summary>
        /// Selected tab index
        /// </summary>
        public int SelectedTabIndex
        {
            get => this.selectedTabIndex;
            set
            {
                // Stores and notifies without an equality check, so setting the same index raises
                // the event again.
                this.selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        Tab selectedTab;

        /// <summary>
        /// The tab name of the change
        /// </summary>
        public Tab SelectedTab
        {
            get => this.selectedTab;
            set
            {
                // The equality guard skips the switch when the same tab is picked twice. The first
                // assignment from LoadTabs passes the guard because the field starts null.
                if (selectedTab == value)
                    return;

                this.selectedTab = value;

                switch (selectedTab.Name)
                {
                    // The index follows the order in LoadTabs: General is 0 and Comments is 1. Any
                    // other name falls back to 0.
                    case "General":
                        SelectedTabIndex = 0;
                        break;
                    case "Comments":
                        SelectedTabIndex = 1;
                        // The Comments tab is filled lazily. Its view model takes the values
                        // cached in Comments and Summary only while its own value is null, so text
                        // already typed on that tab survives switching tabs.
                        if (SectionCommentsVM.Comments == null)
                        {
                            SectionCommentsVM.Comments = Comments;
                        }

                        if(SectionCommentsVM.Summary == null)
                        {
                            SectionCommentsVM.Summary = Summary;
                        }
                        break;
                    default:
                        this.SelectedTabIndex = 0;
                        break;
                }

                OnPropertyChanged("SelectedTab");
            }
        }

        string winTitle;

        /// <summary>
        /// Gets or sets the WinTitle for binding.
        /// </summary>
        public string WinTitle
        {
            get => this.winTitle;

            set
            {
                // Setting the same title does nothing, so no change event is raised.
                if (this.winTitle == value)
                {
                    return;
                }

                this.winTitle = value;
                OnPropertyChanged("WinTitle");
            }
        }

        int selectedTabIndex;

        Project project;

        /// <summary>
        /// Selected project variable
        /// </summary>
        public Project SelectedProject
        {
            get => this.project;

            set
            {
                if (project == value)
                {
                    return;
                }

                this.project = value;
                OnPropertyChanged("SelectedProject");
            }
        }

        Section lastSelectedSection;

        /// <summary>
        /// Last selected section
        /// </summary>
        public Section LastSelectedSection
        {
            get => this.lastSelectedSection;

            set
            {
                if (lastSelectedSection == value)
                {
                    return;
                }

                this.lastSelectedSection = value;
                OnPropertyChanged("LastSelectedSection");
            }
        }

        /// <summary>
        /// Stored as a plain list. The public property wraps it in a new ObservableCollection on
        /// every read.
        /// </summary>
        private List<Specifier> specifierList;

        /// <summary>
        /// List of Specifier
        /// </summary>
        public ObservableCollection<Specifier> SpecifierList
        {
            get
            {
                // A new collection is built on every get, so adding to the returned collection
                // leaves the stored list unchanged.
                return new ObservableCollection<Specifier>(specifierList);
            }

            set
            {
                // Copies the incoming items with ToList, so a null value throws. Later changes to
                // the caller's collection are not seen here.
                specifierList = value.ToList();
                this.NotifyPropertyChanged(() => this.SpecifierList);
                // Also notifies SelectedSpecifierIndex, so bindings re-evaluate the selection
                // against the replaced list.
                this.NotifyPropertyChanged(() => this.SelectedSpecifierIndex);
            }
        }

        Specifier selectedSpecifier;

        public Specifier SelectedSpecifier
        {
            get => this.selectedSpecifier;

            set
            {
                this.selectedSpecifier = value;
                // The index is the specifier's Id, not its position in the list. A selected
                // Specifier with Id 7 sets the index to 7, a synthetic one with Id -1 sets -1, and
                // null also gives -1.
                this.SelectedSpecifierIndex = this.SelectedSpecifier != null ? this.SelectedSpecifier.Id.Value : -1;

                this.NotifyPropertyChanged(() => this.SelectedSpecifier);
            }
        }

        int selectedSpecifierIndex;

        /// <summary>
        /// The selected specifier index
        /// </summary>
        public int SelectedSpecifierIndex
        {
            get => this.selectedSpecifierIndex;

            set
            {
                // Notifies even when the value is unchanged. The SelectedSpecifier setter relies
                // on this, since it assigns the index every time it runs.
                this.selectedSpecifierIndex = value;

                this.NotifyPropertyChanged(() => this.SelectedSpecifierIndex);
            }
        }

        string selectedSpecifierText;

        public string SelectedSpecifierText
        {
            get => this.selectedSpecifierText;

            set
            {
                this.selectedSpecifierText = value;
                this.NotifyPropertyChanged(() => this.SelectedSpecifierText);
            }
        }
        #endregion

        bool isCurrentMFSection;

        public bool IsCurrentMFSection
        {
            // Recomputed by LoadSectionInformation for each loaded section, and false until the
            // library check succeeds.
            get => isCurrentMFSection;

            set
            {
                if (this.isCurrentMFSection == value)
                    return;

                this.isCurrentMFSection = value;
                OnPropertyChanged("IsCurrentMFSection");
            }
        }

        string comments;

        public string Comments
        {
            // Cached copy of the loaded section's comments, set in LoadSectionInformation. It is
            // handed to the comments tab the first time that tab opens with null Comments.
            get => comments;

            set
            {
                comments = value;
                OnPropertyChanged("Comments");
            }
        }

        string secSummary;

        public string Summary
        {
            get => secSummary;

            set
            {
                // Unlike Comments, Summary raises a change event only when the text actually
                // differs.
                if (this.secSummary != value)
                {
                    this.secSummary = value;
                    OnPropertyChanged("Summary");
                }
            }
        }

        /// <summary>
        /// Commands and View of Commands start here  -----------------------------------------------
        /// </summary>
        private RelayCommand showHelpCommand;

        /// <summary>
        /// Each command is created on first read and kept in its field, so every binding gets the
        /// same instance.
        /// </summary>
        public RelayCommand OKButtonCommand
        {
            get
            {
                return okButtonCommand ?? (okButtonCommand = new RelayCommand(() =>
                {
                    // Saves (with a prompt) and closes as decided in OKButtonClick.
                    OKButtonClick();
                }));
            }
        }

        RelayCommand cancelCommand;
        public RelayCommand CancelButtonCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new RelayCommand(() =>
                {
                    CancelClick();
                }));
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() =>
                {
                    ShowHelp();
                }));
            }
        }

        RelayCommand okButtonCommand;
        RelayCommand renameButtonCommand;

        public RelayCommand RenameButtonCommand
        {
            get
            {
                return renameButtonCommand ?? (renameButtonCommand = new RelayCommand(() =>
                {
                    // Opens the rename dialog after offering to save pending edits.
                    LoadRenameSection();
                }));
            }
        }

        private RelayCommand submitCCRButtonCommand;

        public RelayCommand SubmitCCRButtonCommand
        {
            get
            {
                return submitCCRButtonCommand ?? (submitCCRButtonCommand = new RelayCommand(() =>
                {
                    // Opens the CCR web page for the section chosen on the general tab.
                    SubmitUFGSCCR();
                }));
            }
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SectionPropertiesDialogModel class.
        /// </summary>
        public SectionPropertiesMainViewModel() : this(new HelpRepository(), new SectionRepository(), new SpecifierRepository(), new JobRepository(), new MasterRepository(), new DivisionRepository(), new SectionPropertiesGeneralViewModel(), new SectionCommentsViewModel(),  ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the SectionPropertiesDialogModel class.
        /// </summary>
        public SectionPropertiesMainViewModel(IHelpRepository helpRepository, ISectionRepository sectionRepository, ISpecifierRepository specifierRepository, IJobRepository jobRepository, IMasterRepository masterRepository, IDivisionRepository divisionRepository, SectionPropertiesGeneralViewModel sectionPropertiesGeneralVM, SectionCommentsViewModel sectionCommentsVM, IDialogService dialogService)
        {
            // Every repository is stored as given. The parameterless constructor supplies concrete
            // repositories, new child view models, and a dialog service from ServiceLocator.
            this.helpRepository = helpRepository;
            this.sectionRepository = sectionRepository;
            this.specifierRepository = specifierRepository;
            this.jobRepository = jobRepository;
            this.masterRepository = masterRepository;
            this.divisionRepository = divisionRepository;

            this.sectionPropertiesGeneralVM = sectionPropertiesGeneralVM;
            this.sectionCommentsVM = sectionCommentsVM;

            this.dialogService = dialogService;

            // No write has happened yet. Only a successful save or rename sets this to true.
            this.bChangesMade = false;

            // Registers ValidateData as the EvaluateInputData handler. The save path calls
            // PerformInputDataEvaluation and then checks IsReadyToClose before writing anything.
            this.EvaluateInputData = this.ValidateData;

            // Gives the general tab view model a reference back to this instance.
            this.SectionPropertiesVM.Parent = this;

            this.WinTitle = "Section Properties";
            // Assigns the field directly, so no change notification is raised during construction.
            this.isCurrentMFSection = false;

            // Runs last because selecting a tab can read SectionCommentsVM, which has to be
            // assigned first.
            this.LoadTabs();
        }
        #endregion

        public void LoadTabs()
        {
            // The order of these tabs must match the SelectedTabIndex values used in the
            // SelectedTab setter: General first, Comments second.
            tabList = new List<Tab>()
            {
                new Tab
                {
                    Name = "General"
                },
                new Tab
                {
                    Name = "Comments"
                }
            };

            TabList = new ObservableCollection<Tab>(tabList);
            // Selecting through the property runs its switch, which sets SelectedTabIndex to 0 and
            // raises SelectedTab.
            SelectedTab = TabList[0];
        }

        public void ParameterInfo(WindowParameterPasser p)
        {
            // Entry point after construction. Everything that reads parentWindowInfo or
            // SelectedProject needs this call first.
            this.parentWindowInfo = p;
            this.SelectedProject = p.SelectedProject;
            // Rebuilds the section list from disk and selects the caller's section by exact Name.
            // If no name matches, no section is selected.
            this.LoadSectionList(parentWindowInfo.SelectedSection.Name);

            // Tab headers and tooltips depend only on the project type, so they are set once per
            // project.
            this.InitializeScreen();
        }

        public void CancelClick()           //dialog
        {
            // Closes without saving pending edits on either tab.
            OnRequestClose(bChangesMade);
        }

        public void OKButtonClick()         //dialog
        {
            // The save routine returns false when the user answers No, when validation passes but
            // nothing differs, or when the last write it tried failed. It returns true when
            // validation blocks saving or the last write succeeded. With the IsReadyToClose test,
            // the dialog stays open only when validation stopped the save.
            if (this.CheckandSaveScopeTitleCommentChanges(true) == false || IsReadyToClose)
            {
                OnRequestClose(bChangesMade);
            }
        }

        public void ShowHelp()
        {
            try
            {
                // The help topic depends on the selected tab, through GetHelpId.
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), this.GetHelpId());
            }
            catch (Exception ex)
            {
                // A help failure is logged and shown to the user but does not close the dialog.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// This model method instantiates the rename section window and subsequently processes the results of the rename section window
        /// </summary>
        public void LoadRenameSection()
        {
            // Offers to save pending edits for the current section first. The result is ignored,
            // so answering No still continues to the rename.
            CheckandSaveScopeTitleCommentChanges(true);

            RenameSectionViewModel rsvm = new RenameSectionViewModel();
            // The rename dialog gets the same window info, so it works on the project and section
            // the caller passed in.
            rsvm.ParameterInfo(this.parentWindowInfo);
            dialogService.ShowDialog(this, rsvm);

            // A true WindowCloseResult means the rename finished. Any other result leaves the list
            // and file path untouched.
            if (rsvm.WindowCloseResult == true)
            {
                // The summary message is shown only when the ConfirmFileOps setting is on, but the
                // reload below runs either way.
                if (this.parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                {
                    string message = string.Format("Section {0} renamed to {1}", rsvm.SectionNumber, rsvm.NewSectionNumber);
                    if (rsvm.ChangeNumberReferenceChecked)
                    {
                        if (rsvm.MatchCount == 0)
                        {
                            message += string.Format("\n\nSpecsIntact found no references to Section {0} in {1} {2}", rsvm.SectionNumber, rsvm.ProjectType, rsvm.CurrentProject.Name);
                        }
                        else
                        {
                            // Plural suffix: a MatchCount of 3 gives "3 Sections" and a MatchCount
                            // of 1 gives "1 Section".
                            string pluralsOrNot = rsvm.MatchCount > 1 ? "s" : string.Empty;
                            message += string.Format("\n\nSpecsIntact updated Section references in {0} Section{1} in {2} {3}.\n\nPlease note that SpecsIntact did not change any referenced Section titles.", rsvm.MatchCount, pluralsOrNot, rsvm.ProjectType, rsvm.CurrentProject.Name);
                        }
                    }

                    dialogService.ShowMessageBox(this, message, "Section Renamed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                // Clearing FullFilePath makes the next LoadSectionInformation skip its save step,
                // so no save is attempted against the old file name. The list is then reloaded and
                // the section picked by its new number.
                bChangesMade = true;
                SectionPropertiesVM.FullFilePath = null;
                this.LoadSectionList(rsvm.NewSectionNumber);
            }
        }

        /// <summary>
        /// Construct a CCR URL from the user-selected section name and open it
        /// in the web browser
        /// </summary>
        public void SubmitUFGSCCR()
        {
            try
            {
                // With no section selected, the main CCR page is used. Otherwise the trimmed
                // section name is appended to the section page prefix.
                string ccrUrl = Defaults.siUFGSCCRMain;
                if (this.SectionPropertiesVM.SelectedSection != null)
                {
                    ccrUrl = string.Format("{0}{1}", Defaults.siUFGSCCRSection, this.SectionPropertiesVM.SelectedSection.Name.Trim());
                }

                Launch.OpenWebURL(ccrUrl);
            }
            catch (Exception ex)
            {
                // Any failure to open the page is logged and reported, and the dialog stays open.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact was unable to access the UFGS CCR web page.\n\nIf this issue recurs, please contact SpecsIntact support.", "UFGS CCR Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private ContextHelpID GetHelpId()
        {
            // Every tab other than Comments maps to the section properties help topic.
            return this.SelectedTab.Name == "Comments" 
                ? ContextHelpID.SecComments 
                : ContextHelpID.SecProperty;
        }

        private void InitializeScreen()
        {
            // Header and tooltip texts are built from the project type. For a Master, the title
            // tooltip also notes that some Masters have no title.
            this.SectionPropertiesVM.JobMasterHeaderText = this.SelectedProject.ProjectTypeNoSpace + " Information";
            this.SectionPropertiesVM.JobMasterDateTooltip = "The date the " + this.SelectedProject.ProjectTypeNoSpace + " was created";
            this.SectionPropertiesVM.JobMasterNameTooltip = this.SelectedProject.ProjectTypeNoSpace + " name";
            this.SectionPropertiesVM.JobMasterTitleTooltip = this.SelectedProject.ProjectTypeNoSpace + " title" + (this.SelectedProject.IsMaster ? " (not all Masters will have titles)" : string.Empty);
            this.SectionPropertiesVM.DivisionSpecifierTooltip = "The " + this.SelectedProject.ProjectTypeNoSpace + "'s division specifier (if any)";
        }

        /// <summary>
        /// Sections list populates the left pane of the section properties dialog and
        /// allows the user to navigate around within the Job or Master context.  Specification
        /// files are the underlying model of the Specification.
        /// </summary>
        /// <param name="sectionName"></param>
        private void LoadSectionList(string sectionName)
        {
            // This empty list is replaced in both branches below.
            List<Section> allSectionsInProject = new List<Section>();
            // Masters and Jobs are read through different repository calls. The flag and null
            // arguments are passed on as they stand.
            if (this.SelectedProject is Master)
            {
                allSectionsInProject = this.sectionRepository.GetMasterByPath(this.SelectedProject.Path, null, this.SelectedProject.Name, true, null);
            }
            else
            {
                allSectionsInProject = this.sectionRepository.GetJobByPath(this.SelectedProject.Path, null, this.SelectedProject.Name, false, true, null);
            }

            // Only entries whose Type is SpecificationSection go into the list, so other entries
            // are left out of the navigation pane.
            this.SectionPropertiesVM.SectionList = new ObservableCollection<Section>(allSectionsInProject.Where(y => y.Type == Common.SectionTypes.SpecificationSection));
            // Exact Name match. If nothing matches, SelectedSection becomes null.
            this.SectionPropertiesVM.SelectedSection = this.SectionPropertiesVM.SectionList.FirstOrDefault(y => y.Name == sectionName);
        }

        private void LoadSpecifiers()
        {
            try
            {
                // Starts from every global specifier. The division entry, if any, is appended
                // below.
                ObservableCollection<Specifier> allSpecifiers = new ObservableCollection<Specifier>(this.specifierRepository.GetAll());

                // The Name starts unset, so the block at the check below is skipped unless the
                // division lookup fills it.
                Specifier divSpecifier = new Specifier();
                if (this.SectionPropertiesVM.SelectedSection != null && this.SectionPropertiesVM.SelectedSection.Division != null)
                {
                    int divNumber = this.divisionRepository.GetDivisionNumber(this.SectionPropertiesVM.SelectedSection.Name);
                    // Only division numbers from 0 to 49 index into DivisionSpecifiers. For
                    // example, a result of 3 reads DivisionSpecifiers[3], while -1 or 50 adds no
                    // division entry.
                    if (divNumber >= 0 && divNumber < 50) //work around for not showing TSV div specifiers in list but indicates what specifier is used based on the )0000
                    {
                        divSpecifier.Name = this.SelectedProject.DivisionSpecifiers[divNumber];
                        divSpecifier.Id = -1;

                        // The specifier text defaults to the division specifier only when the
                        // general tab has no selected specifier.
                        if (this.SectionPropertiesVM.SelectedSpecifier == null)
                        {
                            this.SectionPropertiesVM.SelectedSpecifierText = divSpecifier.Name;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(divSpecifier.Name))
                {
                    bool specifierInList = false;
                    // Names are compared exactly and case-sensitively, so "Smith" and "SMITH"
                    // count as different specifiers.
                    foreach (Specifier s in allSpecifiers)
                    {
                        if (s.Name == divSpecifier.Name)
                        {
                            specifierInList = true;
                        }
                    }

                    if (!specifierInList)
                    {
                        // The synthetic entry carries Id -1, which marks it as a division value
                        // rather than a stored global specifier.
                        allSpecifiers.Add(divSpecifier);
                    }
                }

                // The general tab stores its own copy of the list. The extra event here is raised
                // for this class's SpecifierList binding.
                this.SectionPropertiesVM.SpecifierList = allSpecifiers;
                this.OnPropertyChanged("SpecifierList");
            }
            catch (Exception ex)
            {
                // Errors are logged but not shown, and the general tab keeps whatever specifier
                // list it had.
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Compares the tabs with LastSelectedSection, which must be non-null. It may prompt, then
        /// validates and writes title, scope, specifier, and comments with summary, in that order.
        /// Each write overwrites bSuccessfulSave, so the return value reflects the last write
        /// tried.
        /// </summary>
        private bool CheckandSaveScopeTitleCommentChanges(bool bPromptToSave = false)
        {
            bool bSuccessfulSave = true;
            string sChangeList = string.Empty;

            // Turn title to uppercase
            this.SectionPropertiesVM.SectionTitle = this.SectionPropertiesVM.SectionTitle.ToUpper();

            // Check for changed properties
            bool bCommentsChanged = (this.SectionCommentsVM.Comments != this.LastSelectedSection.Comments);
            // The title was just uppercased, so a case-only edit is not a change: "Piping" against
            // a stored "PIPING" compares equal. These three flags are computed once and reused by
            // the prompt and the writes.
            bool bSummaryChanged = (this.SectionCommentsVM.Summary != this.LastSelectedSection.Summary);
            bool bSpecifierChanged = (this.SectionPropertiesVM.SelectedSpecifierText != this.LastSelectedSection.Specifier);
              
            // Ask about saving
            if (bPromptToSave)
            {
                // Create list of properties that have changed,
                // If changed, prompt
                if (this.SectionPropertiesVM.SectionTitle != this.LastSelectedSection.Title)
                {
                    // sChangeList grows as each changed item is found. Its wording is reused in
                    // the final confirmation message.
                    sChangeList = "Section title";
                }

                if (this.SectionPropertiesVM.SectionScope != this.LastSelectedSection.Scope)
                {
                    if (string.IsNullOrEmpty(sChangeList))
                    {
                        sChangeList = "Section scope";
                    }
                    else
                    {
                        // Title was found first, so both changes together read "Section title and
                        // scope".
                        sChangeList = "Section title and scope";
                    }
                }

                if (bSpecifierChanged)
                {
                    if (bCommentsChanged || bSummaryChanged)
                    {
                        if (string.IsNullOrEmpty(sChangeList))
                        {
                            // With no title or scope change, the phrase starts with specifier. For
                            // example, specifier plus both comment fields reads "Section
                            // specifier, summary and comments".
                            sChangeList = bCommentsChanged && bSummaryChanged ? "Section specifier, summary and comments" :
                                          bCommentsChanged ? "Section specifier and comments" :
                                          "Section specifier and summary";
                        }
                        else
                        {
                            // "title and" can only come from "Section title and scope", so the
                            // text is rebuilt to put specifier second. Title, scope, specifier and
                            // comments give "Section title, specifier, scope, and comments".
                            // Scope, specifier and summary give "Section scope, specifier, and
                            // summary".
                            if(sChangeList.Contains("title and"))
                            {
                                sChangeList = "Section title, specifier, scope, ";
                            } 
                            else
                            {
                                sChangeList += ", specifier, ";
                            }

                            sChangeList += bCommentsChanged && bSummaryChanged ? "summary, and comments" : 
                                           bCommentsChanged ? "and comments" : 
                                           "and summary";
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(sChangeList))
                        {
                            sChangeList = "Section specifier";
                        }
                        else
                        {
                            if (sChangeList.Contains("title and"))
                            {
                                // Title, scope and specifier give "Section title, specifier, and
                                // scope". Title and specifier alone give "Section title and
                                // specifier".
                                sChangeList = "Section title, specifier, and scope";
                            } 
                            else
                            {
                                sChangeList += " and specifier";
                            }
                        }
                    }
                }
                else if (bCommentsChanged || bSummaryChanged)
                {
                    if (string.IsNullOrEmpty(sChangeList))
                    {
                        sChangeList = bCommentsChanged && bSummaryChanged ? "Section summary and comments" : 
                                      bCommentsChanged ? "Section comments" : 
                                      "Section summary";
                    }
                    else
                    {
                        // Any "and" here comes from "Section title and scope". Title, scope and
                        // both comment fields give "Section title, scope, summary, and comments".
                        // Title plus comments gives "Section title, and comments".
                        if (sChangeList.Contains("and"))
                        {
                            sChangeList = "Section title, scope, ";
                        }
                        else
                        {
                            sChangeList += ", ";
                        }

                        sChangeList += bCommentsChanged && bSummaryChanged ? "summary, and comments" : 
                                       bCommentsChanged ? "and comments" : 
                                       "and summary";
                    }
                }

                // An empty list means no prompt. Answering No skips validation and every write,
                // and the method returns false.
                if (sChangeList != string.Empty && dialogService.ShowMessageBox(this, string.Format("You have changed the {0}.\n\nDo you want to save these changes?", sChangeList), "Save Section Changes?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    bSuccessfulSave = false;
                }
            }

            if (bSuccessfulSave)
            {
                // Validation runs only after the user agrees, or right away when no prompt was
                // requested.
                this.PerformInputDataEvaluation();

                if (this.IsReadyToClose)
                {
                    // Reset to false so that, when no field differs, nothing is written and the
                    // caller gets false.
                    bSuccessfulSave = false;
                    bool unexpectedErrorEncountered = false;
                    bool noSavesSucceeded = true;

                    // This comparison repeats the prompt check using the uppercased title. Any
                    // failure is reported but the remaining writes still go ahead.
                    if (this.SectionPropertiesVM.SectionTitle != this.LastSelectedSection.Title)
                    {
                        bSuccessfulSave = this.SectionPropertiesVM.SaveSectionTitle();
                        if (bSuccessfulSave)
                        {
                            // The baseline is updated only after a successful write, so a failed
                            // title stays marked as changed.
                            this.LastSelectedSection.Title = this.SectionPropertiesVM.SectionTitle;
                            this.bChangesMade = true;
                            noSavesSucceeded = false;
                        }
                        else
                        {
                            dialogService.ShowMessageBox(this, string.Format("SpecsIntact was unable to update the title for Section {0}.  Please close any applications that might be using this file, and if this does not work, please reboot your computer and try again.", this.SectionPropertiesVM.SelectedSection.Name), "Error Saving Section Title", MessageBoxButton.OK, MessageBoxImage.Hand);
                            unexpectedErrorEncountered = true;
                        }
                    }

                    if (this.SectionPropertiesVM.SectionScope != this.LastSelectedSection.Scope)
                    {
                        bSuccessfulSave = this.SectionPropertiesVM.SaveSectionScope();
                        if (bSuccessfulSave)
                        {
                            // Same pattern as for the title: the baseline moves only when the
                            // scope write succeeds.
                            this.LastSelectedSection.Scope = this.SectionPropertiesVM.SectionScope;
                            this.bChangesMade = true;
                            noSavesSucceeded = false;
                        }
                        else
                        {
                            dialogService.ShowMessageBox(this, string.Format("SpecsIntact was unable to update the scope for Section {0}.  Please close any applications that might be using this file, and if this does not work, please reboot your computer and try again.", this.SectionPropertiesVM.SelectedSection.Name), "Error Saving Section Scope", MessageBoxButton.OK, MessageBoxImage.Hand);
                            unexpectedErrorEncountered = true;
                        }
                    }

                    // Decides where the specifier goes: into the division setting, out of the
                    // section file, or into the section file.
                    if (bSpecifierChanged)
                    {
                        string divisionSpecifier = string.Empty;
                        bool useSecSpecifier = true;

                        // Division handling applies only to sections with a Division, and only for
                        // division numbers 0 to 49.
                        if (this.LastSelectedSection.Division != null)
                        {
                            int divNumber = this.divisionRepository.GetDivisionNumber(this.LastSelectedSection.Name);
                            if (divNumber >= 0 && divNumber < 50) //work around for not showing TSV div specifiers in list but indicates what specifier is used based on the 
                            {
                                divisionSpecifier = this.SelectedProject.DivisionSpecifiers[divNumber];
                                // Only when the division has no specifier is the user offered to
                                // store the text there. Yes writes it to the job or master and to
                                // the in-memory project, and the section file is then not written.
                                if (divisionSpecifier == string.Empty)
                                {
                                    if (dialogService.ShowMessageBox(this, string.Format("Division {0} has no division specifier set. Would you like to set {1} as the division specifier rather than the section specifier?", divNumber, this.SectionPropertiesVM.SelectedSpecifierText), "Save as division specifier?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    {
                                        bSuccessfulSave = this.SetDivisionSpecifier(this.SelectedProject, divNumber, this.SectionPropertiesVM.SelectedSpecifierText);
                                        if (bSuccessfulSave)
                                        {
                                            noSavesSucceeded = false;
                                            divisionSpecifier = this.SectionPropertiesVM.SelectedSpecifierText;
                                            this.SelectedProject.DivisionSpecifiers[divNumber] = divisionSpecifier;
                                        }
                                        else
                                        {
                                            unexpectedErrorEncountered = true;
                                        }

                                        useSecSpecifier = false;
                                        this.bChangesMade = true;
                                    }   
                                }

                                // When the text equals the division specifier (including one just
                                // set) or is empty, the section's own SectionSpecifier entry is
                                // deleted from its properties file. This is how the section falls
                                // back to the division value.
                                if (this.SectionPropertiesVM.SelectedSpecifierText == divisionSpecifier || string.IsNullOrEmpty(this.SectionPropertiesVM.SelectedSpecifierText))
                                {
                                    string fullFilePath = Path.Combine(this.SelectedProject.PropertiesFilesPath, this.LastSelectedSection.PropertiesFilename);
                                    this.sectionRepository.DeleteSectionPropertyFromPropFile(fullFilePath, "SectionSpecifier");
                                    useSecSpecifier = false;
                                    this.bChangesMade = true;
                                }
                            }
                        }

                        // Figure out if specifier exists
                        bool specifierExists = false;

                        // Get the list of specifiers
                        foreach (Specifier s in new ObservableCollection<Specifier>(this.specifierRepository.GetAll()))
                        {
                            if (this.SectionPropertiesVM.SelectedSpecifierText == s.Name)
                            {
                                specifierExists = true;
                            }
                        }

                        // If it isn't there, ask if we want to add it to the list
                        if (!specifierExists && !string.IsNullOrEmpty(this.SectionPropertiesVM.SelectedSpecifierText) && dialogService.ShowMessageBox(this, string.Format("The specifier {0} is not in your list of global specifiers.  Would you like to add it?", this.SectionPropertiesVM.SelectedSpecifierText), "Add specifier to global specifier list?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            Specifier s = new Specifier();
                            s.Name = this.SectionPropertiesVM.SelectedSpecifierText;
                            this.specifierRepository.AddNew(s);
                        }

                        // Specifier is different from global, so it can be saved to the section properties file
                        if (useSecSpecifier)
                        {
                            // Written to the section file at FullFilePath, which
                            // LoadSectionInformation set for the current section.
                            bSuccessfulSave = this.sectionRepository.SaveSectionSpecifier(this.SectionPropertiesVM.FullFilePath, this.SectionPropertiesVM.SelectedSpecifierText);
                            if (bSuccessfulSave)
                            {
                                noSavesSucceeded = false;
                                this.bChangesMade = true;
                            }
                            else
                            {
                                unexpectedErrorEncountered = true;
                            }
                        }
                        
                        // The baseline takes the new text whichever path ran above, so a later
                        // compare against this section no longer sees the specifier as changed.
                        this.LastSelectedSection.Specifier = this.SectionPropertiesVM.SelectedSpecifierText;
                    }

                    if (bCommentsChanged || bSummaryChanged)
                    {
                        // This path is used only in the error message below.
                        string fileLocator = string.Format(@"{0}\{1}", this.SelectedProject.PropertiesFilesPath, this.LastSelectedSection.PropertiesFilename);

                        // Comments and summary go out together in one call, even if only one of
                        // them changed.
                        bSuccessfulSave = this.sectionRepository.SaveCommentsSummaryForSection(this.SectionPropertiesVM.FullFilePath, this.SectionCommentsVM.Comments, this.sectionCommentsVM.Summary);
                        if (bSuccessfulSave)
                        {
                            this.lastSelectedSection.Comments = this.SectionCommentsVM.Comments;
                            this.lastSelectedSection.Summary = this.SectionCommentsVM.Summary;
                            this.bChangesMade = true;
                            noSavesSucceeded = false;
                        }
                        else
                        {
                            // Names what failed: both flags give "comments and summary", and only
                            // the comments flag gives "comments".
                            string changedItems = bCommentsChanged && bSummaryChanged ? "comments and summary" : bCommentsChanged ? "comments" : "summary";
                            dialogService.ShowMessageBox(this, string.Format("We're sorry, but SpecsIntact was unable to update the {0} in\n{1}\nfor Section {2}. Please restart your computer and try again. If it happens again, please call SpecsIntact support.", changedItems, fileLocator, this.SectionPropertiesVM.SelectedSection.Name), "Error Saving Section Properties", MessageBoxButton.OK, MessageBoxImage.Hand);
                            unexpectedErrorEncountered = true;
                        }
                    }

                    // Runs when at least one write succeeded, even if another failed. A mixed
                    // result gets the partial-success message.
                    if (!noSavesSucceeded)
                    {
                        if (this.parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                        {
                            string message;
                            //Confirmation messages for what saves worked or didn't work
                            if (unexpectedErrorEncountered)
                            {
                                message = string.Format(@"SpecsIntact updated some properties for Section {0}, but was unable to save all your changes.", this.lastSelectedSection.Name);
                            }
                            else
                            {
                                // Reuses the phrase built for the prompt, such as "Section title
                                // and scope".
                                message = string.Format(@"SpecsIntact successfully updated the {0} for Section {1}.", sChangeList, this.lastSelectedSection.Name);
                            }
                            this.dialogService.ShowMessageBox(this, message, "Section Properties Updated", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }

                        //Adjust project pull tables after successful edit of scope/title/comments
                        if (this.parentWindowInfo.ApplicationSettings.FastNetworkPerformanceJobMasters != 0)
                        {
                            ProjectRepository pdr = new ProjectRepository();
                            string sectionName = this.LastSelectedSection.Name.ToNullTerminatedString(string.Empty);
                            pdr.AdjustProjectPullTable(this.SelectedProject.SectionsPath, sectionName, true);
                        }
                    }
                }
            }

            // False also covers the case where validation passed and nothing differed.
            return bSuccessfulSave;
        }

        /// <summary>
        /// Populates the screen fields for an individual section
        /// </summary>
        public void LoadSectionInformation()
        {
            // A non-null FullFilePath means a section is already loaded, so its pending edits are
            // offered for saving before the baseline moves. The first load and the load right
            // after a rename skip this step.
            if (this.SectionPropertiesVM.FullFilePath != null)
            {
                this.CheckandSaveScopeTitleCommentChanges(true);
            }

            // The baseline is replaced before the fields are filled, so later comparisons are made
            // against the newly selected section.
            this.LastSelectedSection = this.SectionPropertiesVM.SelectedSection;
            // For a section named X, the path is SectionsPath\X.sec. The specifier and comment
            // writes use this path.
            this.SectionPropertiesVM.FullFilePath = string.Format(@"{0}\{1}.sec", this.SelectedProject.SectionsPath, this.SectionPropertiesVM.SelectedSection.Name);

            this.SectionPropertiesVM.SectionScope = this.SectionPropertiesVM.SelectedSection.Scope;
            this.SectionPropertiesVM.SectionTitle = this.SectionPropertiesVM.SelectedSection.Title;
            // Source is shown only for Jobs. Masters display "N/A".
            this.SectionPropertiesVM.SectionSource = this.SelectedProject.IsJob ? this.SectionPropertiesVM.SelectedSection.Source : "N/A";

            // The section's properties XML (SectionsPath\properties\<Name>_Properties.xml) is read
            // only while CommentsRead is false, which avoids rereading it on later visits.
            if (!this.SectionPropertiesVM.SelectedSection.CommentsRead)
            {
                this.sectionRepository.GetAllSectPropFileProperties(this.SelectedProject.SectionsPath + "\\properties\\" + this.SectionPropertiesVM.SelectedSection.Name + "_Properties.xml", this.SectionPropertiesVM.SelectedSection);
            }

            // Must run before the lookup below, because it rebuilds the SpecifierList that the
            // lookup searches.
            this.LoadSpecifiers();

            try
            {
                if (!string.IsNullOrEmpty(this.SectionPropertiesVM.SelectedSection.Specifier))
                {
                    // Matched by name. A stored specifier missing from the list becomes a
                    // synthetic entry with Id -1, so it can still be displayed and selected.
                    Specifier specifierSelected = this.SectionPropertiesVM.SpecifierList.FirstOrDefault(y => y.Name == this.SectionPropertiesVM.SelectedSection.Specifier);
                    if (specifierSelected == null)
                    {
                        specifierSelected = new Specifier();
                        specifierSelected.Name = this.SectionPropertiesVM.SelectedSection.Specifier;
                        specifierSelected.Id = -1;
                        specifierSelected.IsNew = false;
                    }

                    this.SectionPropertiesVM.SelectedSpecifier = specifierSelected;
                }
                else
                {
                    // With no section specifier, the text is cleared and the division specifier,
                    // if any, is shown as the fallback.
                    this.SectionPropertiesVM.SelectedSpecifierText = string.Empty;

                    if (this.SectionPropertiesVM.SelectedSection.Division != null)
                    {
                        int divNumber = this.divisionRepository.GetDivisionNumber(this.SectionPropertiesVM.SelectedSection.Name);
                        if (divNumber >= 0 && divNumber < 50) //work around for not showing TSV div specifiers in list but indicates what specifier is used based on the )0000
                        {
                            Specifier divSpecifier = new Specifier();
                            divSpecifier.Name = this.SelectedProject.DivisionSpecifiers[divNumber];
                            divSpecifier.Id = -1;

                            // The division value is applied only when the general tab has nothing
                            // selected yet.
                            if (this.SectionPropertiesVM.SelectedSpecifier == null)
                            {
                                this.SectionPropertiesVM.SelectedSpecifier = divSpecifier;
                                this.SectionPropertiesVM.SelectedSpecifierText = divSpecifier.Name;
                            }
                        }
                    }
                }

                // SectionSpecifier mirrors the current text once the section or division choice
                // has been made.
                this.SectionPropertiesVM.SectionSpecifier = this.SectionPropertiesVM.SelectedSpecifierText;

                // The chained assignments set the comments tab and the cached copy to the same
                // loaded value.
                this.Comments = this.SectionCommentsVM.Comments = this.SectionPropertiesVM.SelectedSection.Comments;
                this.Summary = this.SectionCommentsVM.Summary = this.SectionPropertiesVM.SelectedSection.Summary;
            }
            catch (Exception e)
            {
                ErrorLog.LogException(e);
            }

            // Reset before the check, so a thrown exception leaves the flag false.
            this.IsCurrentMFSection = false;
            try
            {
                // Update GUI as to whether this is a Current UFGS section
                SgmlLibWrapper libW = new SgmlLibWrapper();
                // The trimmed section name is tested by SgmlLibWrapper. Only a true result sets
                // the flag.
                if (libW.IsValidSICurrentMFSectionName(this.SectionPropertiesVM.SelectedSection.Name.Trim()))
                {
                    this.IsCurrentMFSection = true;
                }
            } 
            catch(Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            

            // The setter already notifies on a change. This extra event also fires when the value
            // stays the same.
            this.OnPropertyChanged("IsCurrentMFSection");
        }

        /// <summary>
        /// Setter for division specifier
        /// </summary>
        /// <param name="specifierName"></param>
        /// <returns></returns>
        private bool SetDivisionSpecifier(Project projectContainingDivision, int divNumber, string specifierName)
        {
            // Loads the owning job or master, changes one DivisionSpecifiers entry, and saves it
            // back. Returns false when the project is neither a job nor a master, or when any step
            // throws; exceptions are logged.
            bool bSuccessfulSave = false;

            try
            {
                // The job and master checks are separate ifs, and each sets success only after its
                // own save call returns.
                if (projectContainingDivision.IsJob)
                {
                    Job job = this.jobRepository.GetByPath(this.SelectedProject.Path, true);
                    job.DivisionSpecifiers[divNumber] = specifierName;
                    this.jobRepository.SaveExistingJob(job);
                    bSuccessfulSave = true;
                }

                if (projectContainingDivision.IsMaster)
                {
                    Master m = this.masterRepository.GetMaster(projectContainingDivision.Name);
                    m.DivisionSpecifiers[divNumber] = specifierName;
                    this.masterRepository.CreateOrSaveMaster(m, true);
                    bSuccessfulSave = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                bSuccessfulSave = false;
            }

            return bSuccessfulSave;
        }

        /// <summary>
        /// Checks to ensure text box input is valid before allowing save
        /// *Note that certain exceptions should be handled at model level
        /// </summary>
        /// <param name="listMsgs"> where any validation errors manifest</param>
        /// <returns></returns>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            // Only fields that differ from LastSelectedSection are checked, so unchanged stored
            // values never block a save.
            listMsgs = new List<Msg>();
            bool bValid = true;

            try
            {
                if (this.SectionPropertiesVM.SectionTitle != this.LastSelectedSection.Title)
                {
                    // Titles over 299 characters are fatal. Titles of 65 to 299 characters only
                    // warn: a 70-character title adds a Warning and stays valid.
                    if (this.SectionPropertiesVM.SectionTitle.Length > 299)
                    {
                        listMsgs.Add(new Msg(string.Format("Section titles are limited to {0} characters. Please shorten the Section title.", 299), MsgCategory.FatalError));
                        bValid = false;
                    }
                    else if (this.SectionPropertiesVM.SectionTitle.Length > 64)
                    {
                        listMsgs.Add(new Msg(string.Format("You have specified a Section title longer than {0} characters. Section titles this long may not display correctly.", 64), MsgCategory.Warning));
                    }

                    // A caret is rejected in the title, summary, scope and specifier alike.
                    if (this.SectionPropertiesVM.SectionTitle.Contains("^"))
                    {
                        listMsgs.Add(new Msg("Section title cannot contain caret symbols (^). Please remove any caret symbols from the Section title.", MsgCategory.FatalError));
                        bValid = false;
                    }
                }

                if (this.SectionCommentsVM.Summary != this.LastSelectedSection.Summary)
                {
                    // Summaries longer than 100 characters are fatal. There is no warning level
                    // for the summary.
                    if (this.SectionCommentsVM.Summary.Length > 100)
                    {
                        listMsgs.Add(new Msg(string.Format("Section summary comments are limited to {0} characters. Please shorten the Section summary.", 100), MsgCategory.FatalError));
                        bValid = false;
                    }

                    if (this.SectionCommentsVM.Summary.Contains("^"))
                    {
                        listMsgs.Add(new Msg("Section summary comments cannot contain caret symbols (^). Please remove any caret symbols from the Section summary.", MsgCategory.FatalError));
                        bValid = false;
                    }
                }

                if (this.SectionPropertiesVM.SectionScope != this.LastSelectedSection.Scope)
                {
                    if (this.SectionPropertiesVM.SectionScope.Contains("^"))
                    {
                        listMsgs.Add(new Msg("Section scope cannot contain caret symbols (^). Please remove any caret symbols from the Section scope.", MsgCategory.FatalError));
                        bValid = false;
                    }
                }

                if (this.SectionPropertiesVM.SelectedSpecifierText != this.LastSelectedSection.Specifier)
                {
                    if (this.SectionPropertiesVM.SelectedSpecifierText.Contains("^"))
                    {
                        listMsgs.Add(new Msg("Section specifier names cannot contain caret symbols (^). Please remove any caret symbols from your Section specifier.", MsgCategory.FatalError));                     
                        bValid = false;
                    }
                }
                
                // Show the first validation message created earlier in this method
                if (listMsgs.Count > 0)
                {
                    // Only the first message is shown. For example, a 320-character title
                    // containing a caret produces two fatal messages, but only the length one is
                    // displayed.
                    Msg m = listMsgs.ElementAtOrDefault(0);

                    dialogService.ShowMessageBox(this, m.Message, "Section Properties", MessageBoxButton.OK, m.CategoryOfMsg == MsgCategory.Warning ? MessageBoxImage.Warning : MessageBoxImage.Hand);           
                }
            }
            catch (Exception ex)
            {
                // Any exception while checking counts as invalid and is both logged and shown.
                bValid = false;
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Section Properties", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return bValid;
        }
    }
}
