/*
 * Runs the dialog that searches the jobs in active working directories, or the masters, for a
 * typed string and hands the matching projects back to the calling window. The constructor
 * restores the last search string and checkbox states from the registry, and each change to the
 * string or to the name, title or other-properties boxes recomputes whether OK is enabled. The
 * caller must pass a WindowParameterPasser through ParameterInfo before OK is pressed, because
 * DoSearch reads FoundProjects from it and writes the results, search string and verb back into
 * it. After a search, the settings are written back to the registry and the dialog closes with
 * true; Cancel closes it with false.
 */
#region usings

using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using Extensions = Lorvavex.Solveno.SIExplorer.Common.Extensions;

#endregion usings

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Bindable state for the find dialog. Every setter returns early when the value is unchanged,
    /// so a PropertyChanged event is raised only on a real change.
    /// </summary>
    public class FindJobsMastersViewModel : DialogViewModelBase, INotifyPropertyChanged
    {
        #region Member Variables

        string winTitle;
        readonly IHelpRepository helpRepository;
        readonly IWorkingDirectoryRepository workingDirectoryRepository;
        readonly IDialogService dialogService;
        bool searchJobsChecked;
        bool searchMastersChecked;
        bool searchNamesChecked;
        bool searchTitlesChecked;
        bool searchOtherPropertiesChecked;
        bool ignoreCaseChecked;
        bool searchWholeWordChecked;
        bool okButtonEnabled;
        string findStr;
        string searchBoxTooltip;
        string okButtonTooltip;
        RelayCommand showHelpCommand;
        RelayCommand cancelButtonCommand;
        RelayCommand okButtonCommand;
        RelayCommand windowLoaded;
        /// <summary>
        /// Shared with the calling window in both directions. DoSearch reads FoundProjects only to
        /// decide whether to search, then overwrites it with the matches, and SaveSettings fills in
        /// ResultString and VerbString.
        /// </summary>
        WindowParameterPasser parentWindowInfo;
        MainWindowViewModel parent;
        #endregion //Member Variables

        #region Construction

        /// <summary>
        /// Parameterless form: it uses a new HelpRepository and whatever IDialogService the
        /// ServiceLocator resolves, then runs the same setup as the two-argument constructor.
        /// </summary>
        public FindJobsMastersViewModel()
            : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        public FindJobsMastersViewModel(IHelpRepository helpRepository, IDialogService dialogService)
        {
            this.helpRepository = helpRepository;
            this.dialogService = dialogService;
            this.workingDirectoryRepository = new WorkingDirectoryRepository();
            // findStr must hold a string before LoadLastSearchData runs. The flag setters called
            // there reach EnableOKButton, which reads findStr.Length, and the FindStr setter
            // returns early without assigning when the stored value equals the current one.
            findStr = string.Empty;
            // This is only a starting title. LoadLastSearchData sets the jobs and masters flags
            // next, and either one being restored as true replaces the title.
            WinTitle = "Find Project";
            // Restoring runs through the property setters, so the OK button state and the window
            // title follow the saved checkboxes as soon as construction ends.
            LoadLastSearchData();
        }

        #endregion construction

        #region Public Properties

        public bool SearchJobsChecked
        {
            get
            {
                return searchJobsChecked;
            }
            set
            {
                if (searchJobsChecked == value)
                {
                    return;
                }
                searchJobsChecked = value;
                OnPropertyChanged("SearchJobsChecked");

                // The title changes only when the box is turned on. Turning it off leaves the
                // title as it was, and nothing here clears SearchMastersChecked.
                if (value)
                {
                    WinTitle = "Find Jobs";
                    OnPropertyChanged("WinTitle");
                }
            }
        }

        public bool SearchMastersChecked
        {
            get
            {
                return searchMastersChecked;
            }
            set
            {
                if (searchMastersChecked == value)
                {
                    return;
                }
                searchMastersChecked = value;
                OnPropertyChanged("SearchMastersChecked");

                if (value)
                {
                    WinTitle = "Find Masters";
                    OnPropertyChanged("WinTitle");
                }
            }
        }

        public bool SearchNamesChecked
        {
            get
            {
                return searchNamesChecked;
            }
            set
            {
                if (searchNamesChecked == value)
                {
                    return;
                }
                searchNamesChecked = value;
                // The OK state is recomputed before the change is announced. This keeps the button
                // in step with the field set at the top of this group: enabled only with a
                // non-empty string and at least one field checked.
                EnableOKButton();
                OnPropertyChanged("SearchNamesChecked");
            }
        }

        public bool SearchTitlesChecked
        {
            get
            {
                return searchTitlesChecked;
            }
            set
            {
                if (searchTitlesChecked == value)
                {
                    return;
                }
                searchTitlesChecked = value;
                EnableOKButton();
                OnPropertyChanged("SearchTitlesChecked");
            }
        }

        public bool SearchOtherPropertiesChecked
        {
            get
            {
                return searchOtherPropertiesChecked;
            }
            set
            {
                if (searchOtherPropertiesChecked == value)
                {
                    return;
                }
                searchOtherPropertiesChecked = value;
                EnableOKButton();
                OnPropertyChanged("SearchOtherPropertiesChecked");
            }
        }

        public bool IgnoreCaseChecked
        {
            get
            {
                return ignoreCaseChecked;
            }
            set
            {
                if (ignoreCaseChecked == value)
                {
                    return;
                }
                ignoreCaseChecked = value;
                OnPropertyChanged("IgnoreCaseChecked");
            }
        }

        public bool SearchWholeWordChecked
        {
            get
            {
                return searchWholeWordChecked;
            }
            set
            {
                if (searchWholeWordChecked == value)
                {
                    return;
                }
                searchWholeWordChecked = value;
                OnPropertyChanged("SearchWholeWordChecked");
            }
        }

        public string WinTitle
        {
            get
            {
                // The field starts out unassigned until the constructor sets a title, so the
                // getter passes it through Extensions.Denullify before returning it.
                return Extensions.Denullify(winTitle);
            }
            set
            {
                if (winTitle == value)
                {
                    return;
                }
                winTitle = value;
                OnPropertyChanged("WinTitle");
            }
        }

        public bool OKButtonEnabled
        {
            get
            {
                return okButtonEnabled;
            }
            set
            {
                if (okButtonEnabled == value)
                {
                    return;
                }
                okButtonEnabled = value;
                OnPropertyChanged("OKButtonEnabled");
            }
        }

        public string FindStr
        {
            get
            {
                return findStr;
            }
            set
            {
                if (findStr == value)
                {
                    return;
                }
                findStr = value;
                // Typing into the search box updates OK at once. For example, clearing the text
                // disables OK even while Names is checked.
                EnableOKButton();
                OnPropertyChanged("FindStr");
            }
        }

        /// <summary>
        /// The setter raises ParamInfo change notification. ParameterInfo assigns the same field
        /// directly, so no notification is raised on that path.
        /// </summary>
        public WindowParameterPasser ParamInfo
        {
            get
            {
                return parentWindowInfo;
            }
            set
            {
                if (parentWindowInfo == value)
                {
                    return;
                }
                parentWindowInfo = value;
                OnPropertyChanged("ParamInfo");
            }
        }

        public MainWindowViewModel Parent
        {
            private get { return parent; }
            set
            {
                if (parent == value)
                {
                    return;
                }
                parent = value;
            }
        }

        public string SearchBoxTooltip
        {
            get
            {
                return searchBoxTooltip;
            }
            set
            {
                if (searchBoxTooltip == value)
                {
                    return;
                }
                searchBoxTooltip = value;
                OnPropertyChanged("SearchBoxTooltip");
            }
        }

        public string OKButtonTooltip
        {
            get
            {
                return okButtonTooltip;
            }
            set
            {
                if (okButtonTooltip == value)
                {
                    return;
                }
                okButtonTooltip = value;
                OnPropertyChanged("OKButtonTooltip");
            }
        }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                // Each command is created on first access and the same instance is returned after
                // that, so bindings share one RelayCommand.
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(
                    () =>
                    {
                        ShowHelp();
                    }
                ));
            }
        }

        public RelayCommand CancelButtonCommand
        {
            get
            {
                return cancelButtonCommand ?? (cancelButtonCommand = new RelayCommand(
                    () =>
                    {
                        CancelButtonClick();
                    }
                ));
            }
        }

        public RelayCommand OKButtonCommand
        {
            get
            {
                return okButtonCommand ?? (okButtonCommand = new RelayCommand(
                    () =>
                    {
                        DoSearch();
                    }
                ));
            }
        }

        public RelayCommand WindowLoaded
        {
            get
            {
                return windowLoaded ?? (windowLoaded = new RelayCommand(
                    () =>
                    {
                        WinLoaded();
                    }
                ));
            }
        }

        #endregion Public propepties

        #region Methods

        void WinLoaded()
        {
        }


        // Copy over the needed parameters
        // and set the Tooltips accordingly
        public void ParameterInfo(WindowParameterPasser p)
        {
            // Stores the caller's parameter object. DoSearch and SaveSettings both dereference it,
            // so this call has to come before OK is used.
            this.parentWindowInfo = p;
            SearchBoxTooltip = "Enter the name or title to search for";
            OKButtonTooltip = "Search for a project with the name or title entered in the Search area";
        }

        public void ShowHelp()
        {
            try
            {
                // The dialog's own window handle is passed so that help for the find dialog's
                // context ID can open against this window.
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpID.P_FindDlg);
            }
            catch (Exception ex)
            {
                // A failure to show help is reported to the user in a message box and is not
                // rethrown, so the dialog stays open.
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        void CancelButtonClick()
        {
            // Closing with false tells the caller that no results were produced and FoundProjects
            // was not touched.
            OnRequestClose(false);    // set false to indicate no further action needed
        }

        /// <summary>
        /// Matches the search string against jobs when SearchJobsChecked is set, or otherwise
        /// against masters. It collects matching Projects, hands them back through
        /// parentWindowInfo, saves the settings and closes the dialog with true. The whole scan,
        /// the hand-back and the close run inside Task.Run.
        /// </summary>
        async void DoSearch()
        {
            // matches is the collection of Projects that are found to match the search argument
            ObservableCollection<Project> matches = new ObservableCollection<Project>();

            // The typed text is kept so it can be put back after the search. With Ignore Case on,
            // the search below works on a lowercased copy.
            string savedFindString = FindStr;

            // With Ignore Case on, typing "Roof" makes FindStr "roof". Each field is then tested
            // as it is and also lowercased, so "Roof Repair" fails the first Contains and passes
            // through "roof repair".
            if (IgnoreCaseChecked)
                FindStr = FindStr.ToLower();

            await Task.Run(() =>
            {
                // A null FoundProjects skips the search completely, but the empty matches
                // collection is still assigned further down and the dialog still closes with true.
                if (parentWindowInfo.FoundProjects != null)
                {
                    // whole word search uses the search string as a regex, surrounded by
                    // regex word boundaries (\b at each end); this disallows parts of words, requiring
                    // the whole word only when the respective search boxes are checked.
                    string wholeWordStr = @"\b" + Regex.Escape(findStr) + @"\b";

                    // Only the jobs flag picks the branch. Any other state, including neither box
                    // checked, searches the masters.
                    if (SearchJobsChecked)
                    {
                        JobRepository jobRepository = new JobRepository();

                        // Jobs are collected from each active working directory in turn, so a job
                        // in several active directories is tested, and can be added, once per
                        // directory.
                        foreach (WorkingDirectory dir in workingDirectoryRepository.GetActive())
                        {
                            foreach (Job ajob in jobRepository.GetAll(dir.Path))
                            {
                                Job current = ajob; // another copy (shouldn't be needed, but just being safe)

                                // loaded just has basic info, so to be really thorough, it'd be better to be
                                // sure we've got all the data just in case we are getting information from any fields
                                // not filled in if we don't load the full job 
                                if (!current.IsLoaded)
                                    current = jobRepository.GetByNameandPath(current.Name, current.Path, false);

                                // The Project is built once per job, from the fully loaded job
                                // when a reload took place, and it is what gets added if any field
                                // matches.
                                Project project = current.ToProject();
                                project.IsJob = true;
                                project.IsMaster = false;

                                // Whole-word mode runs the escaped pattern as a regex. Plain mode
                                // uses substring Contains with the same order of fields.
                                if (SearchWholeWordChecked)
                                {
                                    if (SearchNamesChecked)
                                    {
                                        // With findStr "roof", the pattern is \broof\b. It matches
                                        // "old roof repair" but not "roofing", because the letter
                                        // after "roof" leaves no word boundary. The second test
                                        // lowercases the name and adds IgnoreCase.
                                        if (Regex.Match(current.Name, wholeWordStr).Success ||
                                            IgnoreCaseChecked &&
                                            Regex.Match(current.Name.ToLower(), wholeWordStr,
                                                RegexOptions.IgnoreCase).Success)
                                        {
                                            matches.Add(project);
                                            // Continuing to the next job ensures a job is added at
                                            // most once, even when both its name and title match.
                                            continue; // found it, add to list move on, saving non-needed searching
                                        }
                                    }

                                    if (SearchTitlesChecked) //note that if neither is checked, search will find
                                    //nothing, so already covered.
                                    {
                                        if (Regex.Match(current.Title, wholeWordStr).Success ||
                                            IgnoreCaseChecked &&
                                            Regex.Match(current.Title.ToLower(), wholeWordStr,
                                                RegexOptions.IgnoreCase).Success)
                                        {
                                            matches.Add(project);
                                            continue; // found it, add to list move on, saving non-needed searching
                                        }
                                    }

                                    //search in other propertiers that don't appear in Project at all
                                    //this means we don't have to add to Match Criteria for this for Project tho
                                    if (SearchOtherPropertiesChecked)
                                    {
                                        // The other fields form an else-if chain, so only the
                                        // first of Location, Contract, MainSpecifier and JobStatus
                                        // that matches adds the project, and it is added at most
                                        // once.
                                        if (Regex.Match(current.Location, wholeWordStr).Success ||
                                            IgnoreCaseChecked &&
                                            Regex.Match(current.Location.ToLower(), wholeWordStr,
                                                RegexOptions.IgnoreCase).Success)
                                        {
                                            matches.Add(project);
                                        }
                                        else if (Regex.Match(current.Contract, wholeWordStr).Success ||
                                                 IgnoreCaseChecked &&
                                                 Regex.Match(current.Contract.ToLower(), wholeWordStr,
                                                     RegexOptions.IgnoreCase).Success)
                                        {
                                            matches.Add(project);
                                        }
                                        else if (Regex.Match(current.MainSpecifier, wholeWordStr).Success ||
                                                 IgnoreCaseChecked &&
                                                 Regex.Match(current.MainSpecifier.ToLower(), wholeWordStr,
                                                     RegexOptions.IgnoreCase).Success)
                                        {
                                            matches.Add(project);
                                        }
                                        else if (Regex.Match(current.JobStatus, wholeWordStr).Success ||
                                                 IgnoreCaseChecked &&
                                                 Regex.Match(current.JobStatus.ToLower(), wholeWordStr,
                                                     RegexOptions.IgnoreCase).Success)
                                        {
                                            matches.Add(project);
                                        }
                                    }
                                } // this is end of whole word checked code
                                else
                                {
                                    if (SearchNamesChecked)
                                    {
                                        // String.Contains is ordinal and case-sensitive. Without
                                        // Ignore Case, "Roof" does not match "roof repair"; with
                                        // it, the lowercased field is compared with the lowercased
                                        // FindStr.
                                        if (current.Name.Contains(FindStr) ||
                                            (IgnoreCaseChecked && current.Name.ToLower().Contains(FindStr)))
                                        {
                                            matches.Add(project);
                                            continue; // found it, add to list move on
                                        }
                                    }

                                    if (SearchTitlesChecked)
                                    {
                                        if (current.Title.Contains(FindStr) ||
                                            (IgnoreCaseChecked && current.Title.ToLower().Contains(FindStr)))
                                        {
                                            matches.Add(project);
                                            continue; // found it, add to list move on
                                        }
                                    }

                                    if (SearchOtherPropertiesChecked)
                                    {
                                        if (current.Location.Contains(FindStr) ||
                                            (IgnoreCaseChecked && current.Location.ToLower().Contains(FindStr)))
                                        {
                                            matches.Add(project);
                                        }
                                        else if (current.Contract.Contains(FindStr) ||
                                                 (IgnoreCaseChecked && current.Contract.ToLower().Contains(FindStr)))
                                        {
                                            matches.Add(project);
                                        }
                                        else if (current.MainSpecifier.Contains(FindStr) ||
                                                 (IgnoreCaseChecked &&
                                                  current.MainSpecifier.ToLower().Contains(FindStr)))
                                        {
                                            matches.Add(project);
                                        }
                                        else if (current.JobStatus.Contains(FindStr) ||
                                                 (IgnoreCaseChecked && current.JobStatus.ToLower().Contains(FindStr)))
                                        {
                                            matches.Add(project);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // The masters branch mirrors the jobs branch, with the repository
                        // returning all masters directly rather than per working directory.
                        MasterRepository masterRepository = new MasterRepository();

                        foreach (Master master in masterRepository.GetAll())
                        {
                            // Masters need no reload step, so the Project comes straight from the
                            // enumerated master and is flagged as a master rather than a job.
                            Project project = master.ToProject();
                            project.IsJob = false;
                            project.IsMaster = true;

                            if (SearchWholeWordChecked)
                            {
                                if (SearchNamesChecked)
                                {
                                    if (Regex.Match(master.Name, wholeWordStr).Success ||
                                        IgnoreCaseChecked &&
                                        Regex.Match(master.Name.ToLower(), wholeWordStr,
                                            RegexOptions.IgnoreCase).Success)
                                    {
                                        matches.Add(project);
                                        continue; // found it, add to list move on
                                    }
                                }

                                if (SearchTitlesChecked)
                                {
                                    if (Regex.Match(master.Title, wholeWordStr).Success
                                        || IgnoreCaseChecked
                                        && Regex.Match(master.Title.ToLower(), wholeWordStr,
                                            RegexOptions.IgnoreCase).Success)
                                    {
                                        matches.Add(project);
                                        continue; // found it, add to list move on
                                    }
                                }

                                if (SearchOtherPropertiesChecked)
                                {
                                    // For masters the "other properties" are Version, Source and
                                    // MainSpecifier, tested in that order, and only the first
                                    // match adds the project.
                                    if (Regex.Match(master.Version, wholeWordStr).Success ||
                                        IgnoreCaseChecked &&
                                        Regex.Match(master.Version.ToLower(), wholeWordStr,
                                            RegexOptions.IgnoreCase).Success)
                                    {
                                        matches.Add(project);
                                    }
                                    else if (Regex.Match(master.Source, wholeWordStr).Success ||
                                             IgnoreCaseChecked &&
                                             Regex.Match(master.Source.ToLower(), wholeWordStr,
                                                 RegexOptions.IgnoreCase).Success)
                                    {
                                        matches.Add(project);
                                    }
                                    else if (Regex.Match(master.MainSpecifier, wholeWordStr).Success ||
                                             IgnoreCaseChecked &&
                                             Regex.Match(master.MainSpecifier.ToLower(), wholeWordStr,
                                                 RegexOptions.IgnoreCase).Success)
                                    {
                                        matches.Add(project);
                                    }
                                }
                            }
                            else
                            {
                                if (SearchNamesChecked)
                                {
                                    // Same plain-substring test as for jobs, and the continue
                                    // keeps each master to a single entry in matches.
                                    if (master.Name.Contains(FindStr) ||
                                        (IgnoreCaseChecked && master.Name.ToLower().Contains(FindStr)))
                                    {
                                        matches.Add(project);
                                        continue; // found it, add to list move on
                                    }
                                }

                                if (SearchTitlesChecked)
                                {
                                    if (master.Title.Contains(FindStr) ||
                                        (IgnoreCaseChecked && master.Title.ToLower().Contains(FindStr)))
                                    {
                                        matches.Add(project);
                                        continue; // found it, add to list move on
                                    }
                                }

                                if (SearchOtherPropertiesChecked)
                                {
                                    if (master.Version.Contains(FindStr) ||
                                        (IgnoreCaseChecked && master.Version.ToLower().Contains(FindStr)))
                                    {
                                        matches.Add(project);
                                    }
                                    else if (master.Source.Contains(FindStr) ||
                                             (IgnoreCaseChecked && master.Source.ToLower().Contains(FindStr)))
                                    {
                                        matches.Add(project);
                                    }
                                    else if (master.MainSpecifier.Contains(FindStr) ||
                                             (IgnoreCaseChecked && master.MainSpecifier.ToLower().Contains(FindStr)))
                                    {
                                        matches.Add(project);
                                    }
                                }
                            }
                        }
                    }
                }

                // set the calling parameters return results to the search results
                parentWindowInfo.FoundProjects = matches;

                // The text the user typed is put back before SaveSettings, so the registry and
                // ResultString get the original casing and not the lowercased search copy.
                FindStr = savedFindString;

                SaveSettings();
                // Closing with true tells the caller to read FoundProjects, ResultString and
                // VerbString.
                OnRequestClose(true);   // set true to indicate search completed successfully
            });
        }


        /// <summary>
        /// Passes the search string and the searched kind back to the caller, then stores the
        /// string and each checkbox under the FindJobsOrMasters registry section for the next time
        /// the dialog is built.
        /// </summary>
        void SaveSettings()
        {
            parentWindowInfo.ResultString = FindStr;
            // The verb follows the same rule as DoSearch: "Jobs" only when the jobs flag is set,
            // and "Masters" otherwise.
            if (SearchJobsChecked)
                parentWindowInfo.VerbString = "Jobs";
            else
                parentWindowInfo.VerbString = "Masters";

            try
            {
                RegistryFunctions rFunctions = new RegistryFunctions();
                // Flags are stored as "1" or "0" so that LoadLastSearchData can turn them back
                // into booleans by comparing with "1".
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "LastFindProject", FindStr);
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "SearchJobs", SearchJobsChecked ? "1" : "0");
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "SearchMasters", SearchMastersChecked ? "1" : "0");
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "SearchNames", SearchNamesChecked ? "1" : "0");
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "SearchTitles", SearchTitlesChecked ? "1" : "0");
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "SearchOtherProperties", SearchOtherPropertiesChecked ? "1" : "0");
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "IgnoreCase", IgnoreCaseChecked ? "1" : "0");
                rFunctions.WriteOurRegistryString("FrontEnd", "FindJobsOrMasters",
                    "SearchWholeWord", SearchWholeWordChecked ? "1" : "0");
            }
            catch (Exception ex)
            {
                // A registry write failure is only logged. The caller's parameters are already set
                // above, so the search result is still delivered.
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Restores the previous search. Each flag is true only when its stored value is exactly
        /// "1", so a missing value, which comes back as the empty default, leaves the box
        /// unchecked.
        /// </summary>
        void LoadLastSearchData()
        {
            try
            {
                RegistryFunctions rFunctions = new RegistryFunctions();
                // FindStr is restored first, so that each checkbox restored after it recomputes OK
                // against the saved string.
                FindStr = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "LastFindProject", string.Empty);

                // The jobs and masters flags are restored independently. If both were saved as
                // "1", the masters title, set second, wins.
                SearchJobsChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "SearchJobs", string.Empty) == "1";

                SearchMastersChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "SearchMasters", string.Empty) == "1";

                SearchNamesChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "SearchNames", string.Empty) == "1";

                SearchTitlesChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "SearchTitles", string.Empty) == "1";

                SearchOtherPropertiesChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "SearchOtherProperties", string.Empty) == "1";

                IgnoreCaseChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "IgnoreCase", string.Empty) == "1";

                SearchWholeWordChecked = rFunctions.GetSingleKeyValue("Software\\SpecsIntact\\FrontEnd\\FindJobsOrMasters",
                    "SearchWholeWord", string.Empty) == "1";
            }
            catch (Exception ex)
            {
                // Any failure while reading is logged and the constructor goes on. Values restored
                // before the failure stay set, and the rest keep their defaults.
                ErrorLog.LogException(ex);
            }
        }

        // enable the OK Button only if searching is enabled
        void EnableOKButton()
        {
            // OK needs both a non-empty string and at least one field to search. An empty string,
            // or text with Names, Titles and Other Properties all unchecked, leaves it disabled.
            if (findStr.Length > 0)
            {
                if (SearchNamesChecked || SearchTitlesChecked || SearchOtherPropertiesChecked)
                    OKButtonEnabled = true;
                else
                    OKButtonEnabled = false;
            }
            else
            {
                OKButtonEnabled = false;
            }
        }

        #endregion Methods
    }
}
