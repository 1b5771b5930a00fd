/*
 * Runs a search-and-replace dialog over the sections of a job or master. The parent window first
 * calls ParameterInfo with a parameter package (the passer). That call sets the title and tooltips
 * and reloads the last search term and option flags from the registry. The Find and Replace
 * commands check the input and write the settings to the passer and the registry. They then start
 * a background loop that checks each section with SearchFile (for replace, also
 * Launch.EditorSearchReplace), marks it found or not, returns the result collections through the
 * passer and asks to close with true. Cancel closes with false. Help, settings and the search all
 * read the passer, so ParameterInfo must run before any command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Extensions = Lorvavex.Solveno.SIExplorer.Common.Extensions;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels {
    /// <summary>
    /// Each option is a bindable property whose setter raises a change notification only when the
    /// value actually changes, so assigning the same value again raises nothing.
    /// </summary>
    public class SearchAndReplaceViewModel : DialogViewModelBase, INotifyPropertyChanged {

        private string winTitle;
        private string findStatus;
        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private bool ignoreCaseChecked;
        private bool searchWholeWordChecked;
        private bool markRevisionsChecked;
        /// <summary>
        /// When set, the search keeps sections with no hits instead of sections with hits, and the
        /// replace path is blocked.
        /// </summary>
        private bool negativeSearchChecked;
        private bool excludeRedlinesChecked;
        private bool excludeNotesChecked;
        private string findStr;
        private string replaceStr;
        private string searchBoxTooltip;
        private string searchButtonTooltip;

        #region Commands
        private RelayCommand showHelpCommand;
        private RelayCommand cancelButtonCommand;
        private RelayCommand backupButtonCommand;
        private RelayCommand findButtonCommand;
        private RelayCommand replaceButtonCommand;
        private RelayCommand windowLoaded;
        #endregion

        //Parameter passer
        private WindowParameterPasser parentWindowInfo;
        /// <summary>
        /// Read only by the backup command, so it must be assigned before that command runs.
        /// </summary>
        private MainWindowViewModel parent;

        /// <summary>
        /// Lets the view model be created without arguments by building its own help repository and
        /// resolving the dialog service from the service locator.
        /// </summary>
        public SearchAndReplaceViewModel()
            : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>()) { }

        public SearchAndReplaceViewModel(IHelpRepository helpRepository, IDialogService dialogService) {
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            // Installs the validation hook used by the dialog base; ValidateData accepts every
            // input.
            this.EvaluateInputData = new EvaluateInput(this.ValidateData);
            // Starting both terms as empty strings means the empty check and the FindStr ==
            // ReplaceStr comparison have non-null values even before the registry values are
            // loaded.
            this.findStr = string.Empty;
            this.replaceStr = string.Empty;
        }


        #region Properties
        public bool IgnoreCaseChecked {
            get { return this.ignoreCaseChecked; }
            set {
                if (this.ignoreCaseChecked == value) return;
                this.ignoreCaseChecked = value;
                this.OnPropertyChanged("IgnoreCaseChecked");
            }
        }

        public bool SearchWholeWordChecked {
            get { return this.searchWholeWordChecked; }
            set {
                if (this.searchWholeWordChecked == value) return;
                this.searchWholeWordChecked = value;
                this.OnPropertyChanged("SearchWholeWordChecked");
            }
        }

        public bool MarkRevisionsChecked {
            get { return this.markRevisionsChecked; }
            set {
                if (this.markRevisionsChecked == value) return;
                this.markRevisionsChecked = value;
                this.OnPropertyChanged("MarkRevisionsChecked");
            }
        }

        public bool NegativeSearchChecked {
            get { return this.negativeSearchChecked; }
            set {
                if (this.negativeSearchChecked == value) return;
                this.negativeSearchChecked = value;
                this.OnPropertyChanged("NegativeSearchChecked");
                // ReplaceEnabled is computed from this flag, so its notification must be raised
                // here too, or a bound Replace button would keep its old enabled state.
                this.OnPropertyChanged("ReplaceEnabled");
            }
        }

        public bool ExcludeRedlinesChecked {
            get { return this.excludeRedlinesChecked; }
            set {
                if (this.excludeRedlinesChecked == value) return;
                this.excludeRedlinesChecked = value;
                this.OnPropertyChanged("ExcludeRedlinesChecked");
            }
        }
        public bool ExcludeNotesChecked {
            get { return this.excludeNotesChecked; }
            set {
                if (this.excludeNotesChecked == value) return;
                this.excludeNotesChecked = value;
                this.OnPropertyChanged("ExcludeNotesChecked");
            }
        }

        /// <summary>
        /// Derived only from NegativeSearchChecked; it has no backing field and no setter.
        /// </summary>
        public bool ReplaceEnabled {
            get {
                return !NegativeSearchChecked;
            }
        }

        public string WinTitle {
            get { return winTitle.Denullify(); }
            set {
                if (this.winTitle == value) return;
                this.winTitle = value;
                this.OnPropertyChanged("WinTitle");
            }
        }

        public string FindStr {
            get { return this.findStr; }
            set {
                if (this.findStr == value) return;
                this.findStr = value;
                this.OnPropertyChanged("FindStr");
            }
        }

        public string ReplaceStr {
            get { return this.replaceStr; }
            set {
                if (this.replaceStr == value) return;
                this.replaceStr = value;
                this.OnPropertyChanged("ReplaceStr");
            }
        }

        public WindowParameterPasser ParamInfo {
            get { return this.parentWindowInfo; }
            set {
                if (this.parentWindowInfo == value) return;
                this.parentWindowInfo = value;
                this.OnPropertyChanged("ParamInfo");
            }
        }

        public string FindStatus {
            get { return this.findStatus; }
            set {
                if (this.findStatus == value) return;
                this.findStatus = value;
                this.OnPropertyChanged("FindStatus");
            }
        }

        public MainWindowViewModel Parent {
            // The getter is private so only this class reads the parent, and the setter raises no
            // change notification because nothing binds to it.
            private get { return this.parent; }
            set {
                if (this.parent == value) return;
                this.parent = value;
            }
        }


        public string SearchBoxTooltip {
            get { return this.searchBoxTooltip; }
            set {
                if (this.searchBoxTooltip == value) return;
                this.searchBoxTooltip = value;
                this.OnPropertyChanged("SearchBoxTooltip");
            }
        }

        public string SearchButtonTooltip {
            get { return this.searchButtonTooltip; }
            set {
                if (this.searchButtonTooltip == value) return;
                this.searchButtonTooltip = value;
                this.OnPropertyChanged("SearchButtonTooltip");
            }
        }

        #endregion

        #region Commands
        public RelayCommand ShowHelpCommand {
            get {
                // Each command is created on first access and cached, so every binding gets the
                // same instance.
                return this.showHelpCommand ?? (this.showHelpCommand = new RelayCommand(() => {
                    this.ShowHelp();
                }));
            }
        }

        public RelayCommand CancelButtonCommand {
            get {
                return this.cancelButtonCommand ?? (this.cancelButtonCommand = new RelayCommand(() => {
                    this.CancelButtonClick();
                }));
            }
        }

        public RelayCommand BackupButtonCommand {
            get {
                return this.backupButtonCommand ?? (this.backupButtonCommand = new RelayCommand(() => {
                    this.BackupButtonClick();
                }));
            }
        }

        public RelayCommand FindButtonCommand {
            get {
                return this.findButtonCommand ?? (this.findButtonCommand = new RelayCommand(() => {
                    this.FindButtonClick();
                }));
            }
        }

        public RelayCommand ReplaceButtonCommand {
            get {
                return this.replaceButtonCommand ?? (this.replaceButtonCommand = new RelayCommand(() => {
                    this.ReplaceButtonClick();
                }));
            }
        }

        public RelayCommand WindowLoaded {
            get {
                return this.windowLoaded ?? (this.windowLoaded = new RelayCommand(() => {
                    this.WinLoaded();
                }));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Get parameter list from passed in object in parameter package.
        /// </summary>
        /// <param name="p">Package containing parameters</param>
        public void ParameterInfo(WindowParameterPasser p) {
            this.parentWindowInfo = new WindowParameterPasser();
            this.parentWindowInfo = p;

            // Section wording is used only when a selected section exists and is marked selected;
            // otherwise the text names the whole job or master. For example, a rule value of
            // "Sections" gives the plural title, and any other value puts the selected section's
            // name in the title.
            if (this.parentWindowInfo.SelectedSection != null && this.parentWindowInfo.SelectedSection.IsSelected) {
                if (this.parentWindowInfo.PluralSingularSectionRule == "Sections") {
                    this.WinTitle = "Search and Replace in Sections";
                } else {
                    this.WinTitle = "Search and Replace in Section " + this.parentWindowInfo.SelectedSection.Name;
                }
                this.SearchBoxTooltip = "Enter the text or tag to search for in the selected Sections";
                this.SearchButtonTooltip = "Search selected Sections for the text or tag entered in the Search area";
            } else {
                this.WinTitle = "Search and Replace in " + this.parentWindowInfo.JoborMasterName;
                this.SearchBoxTooltip = "Enter the text or tag to search for in the " + this.parentWindowInfo.JoborMaster +
                    " " + this.parentWindowInfo.JoborMasterName;
                this.SearchButtonTooltip = "Search the entire contents of " + 
                    this.parentWindowInfo.JoborMaster + " " + this.parentWindowInfo.JoborMasterName +
                    " for the text or tag entered in the search area";
            }

            // Runs after the title is set; the loaded values go through the property setters, so
            // the bound checkboxes and text boxes refresh.
            this.LoadLastSearchData();
        }

        /// <summary>
        /// The list is created empty and nothing is added, so this always returns true with an
        /// empty message list.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs) {
            listMsgs = new List<Msg>();
            return listMsgs.Count == 0;
        }

        /// <summary>
        /// Show the Help Window handled by WPFHelp control.
        /// </summary>
        public void ShowHelp() {
            try {
                // The dialog's window handle is passed as the owner, and any failure is shown to
                // the user as an error message box instead of being thrown.
                this.helpRepository.ShowHelp(this.dialogService.GetWindowHandle(this), this.GetHelpId());
            } catch (Exception ex) {
                this.dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private ContextHelpID GetHelpId() {
            ContextHelpID contextHelpID = ContextHelpID.SearchReplaceWindow;

            // Unlike the title logic in ParameterInfo, only a non-null SelectedSection is required
            // here. A section that is present but not marked selected still picks the sections
            // help topic.
            if (this.parentWindowInfo.SelectedSection != null) {
                contextHelpID = ContextHelpID.SearchReplaceSectionsWindow;
            } else {
                contextHelpID = ContextHelpID.SearchReplaceWindow;
            }

            return contextHelpID;
        }

        private void CancelButtonClick() {
            // Closes with a false result without saving settings or touching the passer.
            this.OnRequestClose(false);
        }

        private void BackupButtonClick() {
            this.Parent.LoadBackupRestoreWindow(true, false, false);
        }

        private void FindButtonClick() {
            // Rejects null or empty terms only; a term of spaces still goes on to the search.
            if (string.IsNullOrEmpty(this.FindStr)) {
                this.dialogService.ShowMessageBox(this, "You have not yet specified a search term.  " +
                            "You must do this before you can search.",
                            "No Search Term",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Information);
                return;
            }

            UIHelper.SetBusyState();

            // Stores the term, the verb "found" and the negative flag in the passer before the
            // search starts, so the parent can read them once the dialog closes.
            this.SaveSettings("found");

            // DoSearch is async void, so control returns here at its first await and SetFindKeys
            // runs while the section loop is still going on a background thread.
            this.DoSearch();

            this.SetFindKeys();
        }

        private void ReplaceButtonClick() {
            if (string.IsNullOrEmpty(this.FindStr)) {
                this.dialogService.ShowMessageBox(this, "You have not yet specified a search term.  " +
                         "You must do this before you can search or replace.",
                         "No Search Term",
                         System.Windows.MessageBoxButton.OK,
                         System.Windows.MessageBoxImage.Information);
                return;
            }

            // Repeats the ReplaceEnabled rule, so the command refuses a negative-search replace
            // even when it is invoked directly.
            if (NegativeSearchChecked) {
                this.dialogService.ShowMessageBox(this, "You cannot replace a term that is not found.  " +
                        "You must uncheck 'Find files without search term' to perform a replacement.",
                        "Cannot Replace Search Term If Not Found",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                return;
            }

            // Uses ordinal, case-sensitive equality, so "Foo" and "foo" count as different terms
            // even when Ignore Case is checked.
            if (FindStr == ReplaceStr) {
                this.dialogService.ShowMessageBox(this, "You have specified identical search and replace terms.  " +
                            "Please choose different search or replacement text.",
                            "Identical Search and Replace Terms",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Information);
                return;
            }

            // Short-circuits: the redline warning is shown only when redlines are not already
            // excluded, and the replace goes ahead when OKNoRedlineReplace returns true.
            if (this.ExcludeRedlinesChecked || this.OKNoRedlineReplace()) {
                UIHelper.SetBusyState();

                this.SaveSettings("replaced");

                this.DoReplace();
            }
        }

        /// <summary>
        /// Search the sections for the string specified in the dialog.
        /// </summary>
        private async void DoSearch() {
            // An empty sections path returns without setting FoundSections and without closing the
            // dialog.
            string sFolder = this.parentWindowInfo.SelectedProject.SectionsPath;

            if (string.IsNullOrEmpty(sFolder)) {
                return;
            }

            SIPrntProcWrapper pProc = new SIPrntProcWrapper();
            int iCount = 0;
            int iRet = 0;
            ObservableCollection<Section> sectionsFound = new ObservableCollection<Section>();
            string sSeachTerm = this.FindStr;

            await Task.Run(() => {
                if (this.parentWindowInfo.Sections != null) {
                    foreach (Section sec in this.parentWindowInfo.Sections) {
                        this.FindStatus = "Searching Section: " + sec.Name;

                        // Builds the file path from the folder and section name, adding ".sec"
                        // only for component sections. For example, folder C:\Job and component
                        // section "A" give "C:\Job\A.sec", while other section types use the bare
                        // name. The final argument is false here and true in DoReplace.
                        iRet = pProc.SearchFile(sFolder + "\\" +
                            sec.Name + (SectionTypes.Component == sec.Type ? ".sec" : string.Empty),
                            sSeachTerm, true, this.IgnoreCaseChecked, this.ExcludeRedlinesChecked,
                            this.ExcludeNotesChecked, this.SearchWholeWordChecked, false);

                        // In a normal search, any positive count marks the section found, with
                        // that count stored. In a negative search, only a result of exactly 0
                        // does, so such a section is found with FoundCount 0. A negative result is
                        // excluded in both modes.
                        if ((this.NegativeSearchChecked && iRet == 0) || (!this.NegativeSearchChecked && iRet > 0)) {
                            AddSection(sectionsFound, sec, iRet);
                            ++iCount;
                        } else {
                            ExcludeSection(sec);
                        }
                    }
                }

                // Set even when Sections is null, in which case the parent receives an empty
                // collection.
                this.parentWindowInfo.FoundSections = sectionsFound;

                // Requested from inside Task.Run, so the close request is raised on a thread-pool
                // thread.
                OnRequestClose(true);

                return;
            });
        }

        /// <summary>
        /// Replace the string specified in the dialog in the sections that contain it.
        /// </summary>
        private async void DoReplace() {
            string sFolder = this.parentWindowInfo.SelectedProject.SectionsPath;
            if (string.IsNullOrEmpty(sFolder)) {
                return;
            }

            SIPrntProcWrapper pProc = new SIPrntProcWrapper();
            int iCount = 0;
            int iRet = 0;
            ObservableCollection<Section> sectionsFound = new ObservableCollection<Section>();
            ObservableCollection<Section> sectionsError = new ObservableCollection<Section>();
            string sSeachTerm = this.FindStr;

            await Task.Run(() => {
                if (this.parentWindowInfo.Sections != null) {
                    // One try wraps the whole loop, so an exception stops the remaining sections
                    // but is logged, and the pull-table update and close still happen.
                    try {
                        foreach (Section sec in this.parentWindowInfo.Sections) {
                            this.FindStatus = "Searching Section: " + sec.Name;
                            string sPath = sFolder + "\\" + sec.Name + (
                                SectionTypes.Component == sec.Type ? ".sec" : string.Empty);
                            iRet = pProc.SearchFile(sPath,
                                sSeachTerm, true, this.IgnoreCaseChecked, this.ExcludeRedlinesChecked,
                                this.ExcludeNotesChecked, this.SearchWholeWordChecked, true);
                            // iRet is reused: after the editor runs it holds the editor's result.
                            // Trace: search 0 gives excluded; search 2 then editor 2 gives found
                            // with count 2; editor 0 gives excluded; editor -1 gives excluded,
                            // then added to the error list.
                            if (iRet > 0) {
                                iRet = Launch.EditorSearchReplace(sPath, !this.ExcludeNotesChecked);
                                if (iRet > 0) {
                                    AddSection(sectionsFound, sec, iRet);
                                    ++iCount;
                                }
                            }
                            if (iRet < 1) {
                                ExcludeSection(sec);
                            }
                            // Runs after ExcludeSection, and AddSection sets IsFound back to true.
                            // An error section therefore ends up with IsFound true and a negative
                            // FoundCount. A negative search result reaches this branch without the
                            // editor being called.
                            if (iRet < 0) {
                                AddSection(sectionsError, sec, iRet);
                            }
                        }
                    } catch (System.Exception ex) {
                        ErrorLog.LogException(ex);
                    }
                }

                // Only sections that were actually replaced are passed, and only when this setting
                // is non-zero. This also runs after a logged exception in the loop.
                if (this.parentWindowInfo.ApplicationSettings.FastNetworkPerformanceJobMasters != 0) {
                    ProjectRepository prj = new ProjectRepository();
                    List<Section> sects = new List<Section>(sectionsFound);
                    prj.AdjustProjectPullTable(sFolder, sects, true, -1, string.Empty);
                }

                this.parentWindowInfo.FoundSections = sectionsFound;
                // Both collections are handed back even if empty, so the parent can report
                // replaced and failed sections separately.
                this.parentWindowInfo.ErrorSections = sectionsError;

                OnRequestClose(true);

                return;
            });
        }

        /// <summary>
        /// Shared by the found and error lists; the count passed in, which may be negative for
        /// errors, becomes FoundCount.
        /// </summary>
        private void AddSection(ObservableCollection<Section> sectionsFound, Section sec, int iCount) {
            sec.IsFound = true;
            sec.FoundCount = iCount;
            sectionsFound.Add(sec);
        }

        /// <summary>
        /// Resets both fields, so a section left over from an earlier run does not keep its old
        /// result.
        /// </summary>
        private void ExcludeSection(Section sec) {
            sec.IsFound = false;
            sec.FoundCount = 0;
        }

        private void WinLoaded() {

        }

        /// <summary>
        /// Returns true unless the user picks a command other than replace. The warning is shown
        /// only while the registry flag reads 1 (default "1"). A non-numeric value makes
        /// Convert.ToInt32 throw; the exception is logged and true is returned.
        /// </summary>
        private bool OKNoRedlineReplace() {

            bool bRet = true;

            try {
                RegistryFunctions rf = new RegistryFunctions();
                if (Convert.ToInt32(rf.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings", "WarnIfReplacingWithRedlinesIncluded", "1")) == 1) {
                    TaskDialogInterop.TaskDialogOptions tdOptions = new TaskDialogInterop.TaskDialogOptions() {
                        MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information,
                        CommandButtons = new[] { "Replace anyway    \nPerform replacement excluding redlines    ",
                                             "Cancel\nDon't replace anything    " },
                        Title = "Redlined Occurrences Not Replaced",
                        MainInstruction = "SpecsIntact will not replace any redlined occurrences.       ",
                        Content = "You can still perform the replacement without changing any redlined text.  Do you want to do this?       ",
                        VerificationText = "Don't ask me about this again",
                    };

                    // bRet is captured by the callback, which is the only place it can become
                    // false.
                    dialogService.ShowTaskDialog(this, tdOptions, (tdResult) => {

                        // A null command result leaves bRet true, the same as choosing replace.
                        if (tdResult.CommandButtonResult != null) {
                            if (tdResult.CommandButtonResult.Value != (int)ButtonPressed.replace) {
                                bRet = false;
                            }
                        }

                        if (tdResult.VerificationChecked != null) {
                            // Ticking the verification box writes "0", so later replaces skip this
                            // dialog.
                            if ((bool)tdResult.VerificationChecked) {
                                rf.WriteOurRegistryString("FrontEnd", "Settings",
                                    "WarnIfReplacingWithRedlinesIncluded", "0");
                            }
                        }
                    });
                }
            } catch (Exception ex) {
                ErrorLog.LogException(ex);
            }

            return bRet;
        }

        /// <summary>
        /// The passer fields are set before the registry block, so the parent still gets the term,
        /// verb and negative flag if a registry write fails.
        /// </summary>
        private void SaveSettings(string sVerb = "found") {
            this.parentWindowInfo.ResultString = this.FindStr;
            this.parentWindowInfo.VerbString = sVerb;
            this.parentWindowInfo.DialogBoolean = this.NegativeSearchChecked;

            try {
                RegistryFunctions rF = new RegistryFunctions();
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siLastSearch, this.FindStr);
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siLastReplace, this.ReplaceStr);
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siSearchWholeWord, this.SearchWholeWordChecked ? "1" : "0");
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siSearchIgnoreCase, this.IgnoreCaseChecked ? "1" : "0");
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siSearchExRedlines, this.ExcludeRedlinesChecked ? "1" : "0");
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siSearchExNotes, this.ExcludeNotesChecked ? "1" : "0");
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siSearchNegative, this.NegativeSearchChecked ? "1" : "0");
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siReplaceMarkRev, this.MarkRevisionsChecked ? "1" : "0");
                // Written as "1" on every save, whatever the dialog state.
                rF.WriteOurRegistryString("FrontEnd", "Settings",
                    Defaults.siReplaceAll, "1"); // we always want Replace All to be true

            } catch (Exception ex) {
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Each value starts empty and only the exact string "1" turns a flag on. If a read throws,
        /// that value and every later one stay empty and their flags come out false.
        /// </summary>
        private void LoadLastSearchData() {
            string sLSearch = string.Empty;
            string sLReplace = string.Empty;
            string sSearchWholeWord = string.Empty;
            string sSearchIgnoreCase = string.Empty;
            string sSearchExRedlines = string.Empty;
            string sSearchExNotes = string.Empty;
            string sSearchNegative = string.Empty;
            string sReplaceMarkRev = string.Empty;

            try {
                RegistryFunctions rF = new RegistryFunctions();
                sLSearch = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siLastSearch, string.Empty);
                sLReplace = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siLastReplace, string.Empty);
                sSearchWholeWord = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siSearchWholeWord, string.Empty);
                sSearchIgnoreCase = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siSearchIgnoreCase, string.Empty);
                sSearchExRedlines = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siSearchExRedlines, string.Empty);
                sSearchExNotes = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siSearchExNotes, string.Empty);
                sSearchNegative = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siSearchNegative, string.Empty);
                sReplaceMarkRev = rF.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\Settings",
                    Defaults.siReplaceMarkRev, string.Empty);

                // Strips tabs, line feeds and carriage returns from the saved terms, so a
                // single-line text box gets a single-line value.
                sLSearch = Regex.Replace(sLSearch, @"\t|\n|\r", string.Empty);
                sLReplace = Regex.Replace(sLReplace, @"\t|\n|\r", string.Empty);
            } catch (Exception ex) {
                ErrorLog.LogException(ex);
            }

            // Assigned through the properties so bindings refresh. This runs even after a registry
            // failure, clearing the terms to empty strings.
            this.FindStr = sLSearch;
            this.ReplaceStr = sLReplace;
            this.SearchWholeWordChecked = sSearchWholeWord == "1" ? true : false;
            this.IgnoreCaseChecked = sSearchIgnoreCase == "1" ? true : false;
            this.ExcludeRedlinesChecked = sSearchExRedlines == "1" ? true : false;
            this.ExcludeNotesChecked = sSearchExNotes == "1" ? true : false;
            this.NegativeSearchChecked = sSearchNegative == "1" ? true : false;
            this.MarkRevisionsChecked = sReplaceMarkRev == "1" ? true : false;
        }

        /// <summary>
        /// Search/Replace keys need updated in specsgml.ini for Word 
        /// </summary>
        private void SetFindKeys() {
            SearchReplaceRepository srRepository = new SearchReplaceRepository();
            // The ini file path is built from the INIFolderPath in the passer's application
            // settings.
            string iniFullPath = this.parentWindowInfo.ApplicationSettings.INIFolderPath + "\\specsgml.ini";

            // Reads the backing field directly; the value is the same as FindStr.
            srRepository.SetSearchKeys(iniFullPath, this.findStr, "FIND",
                "FIND9");
        }

        #endregion
    }
}
