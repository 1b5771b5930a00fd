/*
 * Runs the Rename Section dialog: it takes the selected project and section, offers a number mask
 * that fits the section's MasterFormat style, and performs the rename when the input is accepted.
 * ParameterInfo loads the state, and the IsSectionCurrentFormat and SelectedLevel setters switch
 * between the current-format masks with spaces and the six-character 1995 mask, reshaping
 * NewSectionNumber as they go. ValidateData, assigned to EvaluateInputData, checks the new number,
 * asks for confirmation, edits the header and SCN text through Launch, then moves the .sec file
 * and its properties file. It can also rewrite SRF references in the other sections and update the
 * pull table, and for jobs the outline. If a step after the file move throws before any reference
 * rewrite has succeeded, the moves are undone and the exception is logged and shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class RenameSectionViewModel : DialogViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        #region Global Variables

        /// <summary>
        /// Either alternative matches the whole string: one to four digits, or exactly five digits
        /// with an optional trailing letter. So "0871", "08710" and "08710A" match, but "087100"
        /// does not.
        /// </summary>
        private const string MF95REGEX = @"^\d{1,4}$|^\d{5}[a-zA-Z]?$";
        /// <summary>
        /// Unanchored, so it matches any single digit or period; this one pattern serves all three
        /// current-format levels.
        /// </summary>
        private const string CMFREGEX = @"\d|\."; //regex for any character that is a number or period
        private IDialogService dialogService;
        private IStartupRepository startupRepository;
        private IHelpRepository helpRepository;
        private ISectionRepository sectionRepository;

        private RelayCommand showHelpCommand;
        private WindowParameterPasser parentWindowInfo;

        /// <summary>
        /// Set through CurrentSection, which also fills SectionNumber and the format flag.
        /// </summary>
        private Section currentSection;
        private Project currentProject;
        private string sectionNumber;
        /// <summary>
        /// The number typed by the user; the mask setters trim or reformat it whenever the level or
        /// format changes.
        /// </summary>
        private string newSectionNumber;
        private bool isProjectCurrentFormat;
        private bool isSectionCurrentFormat;
        private bool changeNumberInHeaderChecked;
        private bool changeNumberInSCNChecked;
        private bool changeNumberReferenceChecked;
        private bool useRevisions;
        /// <summary>
        /// Its three entries are positional: index 0, 1 and 2 map to the three-, four- and
        /// five-level masks in SelectedLevel.
        /// </summary>
        private List<string> levelList;
        private string selectedLevel;
        private string checkboxChangeSectionForText;
        private string sectionMask;
        private string sectionMaskRegex;
        private string dialogTitle;
        private int maxLength;
        /// <summary>
        /// Holds the count from whichever replace step ran last; each step overwrites it.
        /// </summary>
        private int matchCount;

        #endregion

        #region Constructor

        /// <summary>
        /// Parameterless form builds concrete repositories and resolves the dialog service from
        /// ServiceLocator.
        /// </summary>
        public RenameSectionViewModel()
            : this(new HelpRepository(), ServiceLocator.Resolve<IDialogService>(), new StartupRepository(), new SectionRepository())
        {            
        }


        public RenameSectionViewModel(IHelpRepository helpRepository,
            IDialogService dialogService,
            IStartupRepository startupRepository,
            ISectionRepository sectionRepository)
        {
            this.startupRepository = startupRepository;
            this.sectionRepository = sectionRepository;
            this.dialogService = dialogService;
            this.helpRepository = helpRepository;
            EvaluateInputData = ValidateData;
            // Runs in the constructor so LevelList exists before ParameterInfo or the format
            // setters index into it.
            InitializeView();
            ContextHelpId = ContextHelpID.SectionRename;           
        }

        #endregion

        #region Public Properties

        public Project CurrentProject
        {
            get
            {
                return currentProject;
            }

            private set
            {
                if (currentProject == value) { return; }
                currentProject = value;
            }
        }

        /// <summary>
        /// Any project that is not a Master, a null CurrentProject included, reports "Job";
        /// GetSections and the job-only outline step branch on this string.
        /// </summary>
        public string ProjectType
        {
            get
            {
                return (CurrentProject is Master) ? "Master" : "Job";
            }
        }

        public string DialogTitle
        {
            get
            {
                return dialogTitle;
            }
            set
            {
                if (dialogTitle == value) { return; }
                dialogTitle = value;
                OnPropertyChanged("DialogTitle");
            }
        }

        /// <summary>
        /// Raises no change event itself; a non-null value copies Name into SectionNumber and
        /// CsiMasterFormat into IsSectionCurrentFormat, which may rebuild the mask. Setting null
        /// leaves the previous number in place.
        /// </summary>
        public Section CurrentSection
        {
            get
            {
                return currentSection;
            }
            set
            {
                if (currentSection == value) { return; }
                currentSection = value;
                if (value != null)
                {
                    SectionNumber = currentSection.Name;
                    IsSectionCurrentFormat = currentSection.CsiMasterFormat;
                }
            }
        }

        public string SectionNumber
        {
            get
            {
                return sectionNumber;
            }
            set
            {
                if (sectionNumber == value) { return; }
                sectionNumber = value;
                OnPropertyChanged("SectionNumber");
            }
        }

        public string NewSectionNumber
        {
            get
            {
                return newSectionNumber;
            }
            set
            {
                if (newSectionNumber == value) { return; }
                newSectionNumber = value;
                OnPropertyChanged("NewSectionNumber");
            }
        }

        /// <summary>
        /// ChangeSectionMasterFormat runs only when the flag actually changes, and it runs before
        /// the change notification, so the mask and NewSectionNumber are already updated when
        /// bindings refresh.
        /// </summary>
        public bool IsSectionCurrentFormat
        {
            get
            {
                return isSectionCurrentFormat;
            }
            set
            {
                if (isSectionCurrentFormat == value) { return; }
                isSectionCurrentFormat = value;
                ChangeSectionMasterFormat(isSectionCurrentFormat);                
                OnPropertyChanged("IsSectionCurrentFormat");
            }
        }

        public bool IsProjectCurrentFormat
        {
            get
            {
                return isProjectCurrentFormat;
            }
            set
            {
                if (isProjectCurrentFormat == value) { return; }
                isProjectCurrentFormat = value;
            }
        }

        public bool ChangeNumberInHeaderChecked
        {
            get
            {
                return changeNumberInHeaderChecked;
            }
            set
            {
                if (changeNumberInHeaderChecked == value) { return; }
                changeNumberInHeaderChecked = value;
                OnPropertyChanged("ChangeNumberInHeaderChecked");
            }
        }

        public bool ChangeNumberInSCNChecked
        {
            get
            {
                return changeNumberInSCNChecked;
            }
            set
            {
                if (changeNumberInSCNChecked == value) { return; }
                changeNumberInSCNChecked = value;
                OnPropertyChanged("ChangeNumberInSCNChecked");
            }
        }

        public bool ChangeNumberReferenceChecked
        {
            get
            {
                return changeNumberReferenceChecked;
            }
            set
            {
                if (changeNumberReferenceChecked == value) { return; }
                changeNumberReferenceChecked = value;
                OnPropertyChanged("ChangeNumberReferenceChecked");
            }
        }

        public bool UseRevisions
        {
            get
            {
                return useRevisions;
            }
            set
            {
                if (useRevisions == value) { return; }
                useRevisions = value;
                OnPropertyChanged("UseRevisions");
            }
        }

        /// <summary>
        /// Always raises a change event, even when the same list is assigned again.
        /// </summary>
        public List<string> LevelList
        {
            get
            {
                return levelList;
            }
            set
            {
                levelList = value;
                OnPropertyChanged("LevelList");
            }
        }

        /// <summary>
        /// The regex is reset to CMFREGEX for every level. A value not in LevelList gives index -1,
        /// so the old mask and MaxLength are kept.
        /// </summary>
        public string SelectedLevel 
        {
            get 
            { 
                return selectedLevel;
            }

            set 
            { 
                selectedLevel = value;
                int index = LevelList.FindIndex(y => y == selectedLevel);
                SectionMaskRegex = CMFREGEX;
               
                switch(index)
                { 
                    // The MaxLength values 8, 11 and 14 equal the character lengths of the masks
                    // they go with.
                    case 0:
                        SectionMask = "00 00 00";
                        MaxLength = 8;
                        break;
                    case 1:
                        SectionMask = "00 00 00.00";
                        MaxLength = 11;
                        break;
                    case 2:
                        SectionMask = "00 00 00.00 00";
                        MaxLength = 14;
                        break;
                }
                // Trims the typed number to the new limit, e.g. going from five levels to three
                // turns "08 51 13.00 20" into "08 51 13".
                NewSectionNumber = NewSectionNumber.Left(MaxLength);
                OnPropertyChanged("SelectedLevel");
            }
        }

        public string CheckboxChangeSectionForText
        {
            get
            {
                return checkboxChangeSectionForText;
            }

            set
            {
                checkboxChangeSectionForText = value;
                OnPropertyChanged("CheckboxChangeSectionForText");
            }
        }

        public string SectionMask
        {
            get 
            {
                return sectionMask;
            }
            set 
            {
                sectionMask = value;
                OnPropertyChanged("SectionMask");
            }
        }

        public string SectionMaskRegex
        {
            get
            {
                return sectionMaskRegex;
            }
            set
            {
                sectionMaskRegex = value;
                OnPropertyChanged("SectionMaskRegex");
            }
        }

        public int MaxLength
        {
            get
            {
                return maxLength;
            }
            set
            {
                maxLength = value;
                OnPropertyChanged("MaxLength");
            }
        }

        public int MatchCount
        {
            get 
            {
                return matchCount;
            }

            private set 
            {
                matchCount = value;
            }
        }

        public WindowParameterPasser ParamInfo
        {
            get 
            {
                return parentWindowInfo;
            }
            set 
            {
                if (parentWindowInfo == value) { return; }
                parentWindowInfo = value;
            }
        }

        public ContextHelpID ContextHelpId { get; set; }

        public RelayCommand ShowHelpCommand
        {
            get
            {
                return showHelpCommand ?? (showHelpCommand = new RelayCommand(() => { ShowHelp(); }));
            }
        }

        #endregion

        #region Public Methods & Functions

        /// <summary>
        /// The project block must come first, because the section block leads to ValidateData
        /// reading ProjectType and CurrentProject.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            this.parentWindowInfo = p;
            if (this.parentWindowInfo.SelectedProject != null)
            {
                CurrentProject = this.parentWindowInfo.SelectedProject;             
                // For a job named X this reads "Change Section number references throughout Job
                // X".
                CheckboxChangeSectionForText = string.Format("Change Section number references throughout {0} {1}", ProjectType, CurrentProject.Name);
                IsProjectCurrentFormat = CurrentProject.CSIFormatCurrent;
                UseRevisions = currentProject.Revisions;
            }
            if (this.parentWindowInfo.SelectedSection != null)
            {
                CurrentSection = this.parentWindowInfo.SelectedSection;
                // SectionNumber has already been filled by the CurrentSection setter above, so the
                // title shows the current number.
                DialogTitle = "Rename Section " + SectionNumber;
          
                if (IsSectionCurrentFormat)
                {
                    // The level is picked from the name's length: "08 51 13" (8) gives index 0,
                    // "08 51 13.00" (11) gives 1 and "08 51 13.00 20" (14) gives 2.
                    int index = (CurrentSection.Name.Length > 11) ? 2 : ((CurrentSection.Name.Length > 8) ? 1 : 0);
                    SelectedLevel = LevelList[index];                   
                }                
                else
                {
                    // Called directly because the IsSectionCurrentFormat setter skips unchanged
                    // values, and a 1995 section leaves the flag at its default of false, so the
                    // 1995 mask would otherwise never be applied.
                    ChangeSectionMasterFormat(false);
                }
            }
        }

        public void ShowHelp()
        {
            try
            {
                // The topic comes from ContextHelpId, which the constructor sets to the
                // section-rename topic.
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), ContextHelpId);
            }
            catch (Exception e)
            {
                dialogService.ShowMessageBox(this, e.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region Helper Methods & Functions

        /// <summary>
        /// Marks a section as holding references and records how many were replaced, for the
        /// FoundSections result list.
        /// </summary>
        private void AddSection(ObservableCollection<Section> sectionsFound, Section sec, int iCount)
        {
            sec.IsFound = true;
            sec.FoundCount = iCount;
            sectionsFound.Add(sec);
        }

        /// <summary>
        /// SelectedLevel trims NewSectionNumber before this method assigns it a fresh value from
        /// SectionNumber, so the final value comes from the current number and not from what was
        /// typed.
        /// </summary>
        private void ChangeSectionMasterFormat(bool isCMF)
        {
            if (isCMF)
            {
                int index = 0;
                if (!string.IsNullOrEmpty(SectionNumber) && SectionNumber.Length > 8)
                {
                    index = (SectionNumber.Length > 11) ? 2 : 1;
                }
                SelectedLevel = LevelList[index];
                // A number without spaces is reshaped into pairs, e.g. "08710" becomes "08 71 0";
                // this assumes at least five characters.
                NewSectionNumber = SectionNumber.Contains(" ") ? SectionNumber : string.Format("{0} {1} {2}", SectionNumber.Substring(0, 2), SectionNumber.Substring(2, 2), SectionNumber.Substring(4, 1));
            }
            else
            {
                SectionMaskRegex = MF95REGEX;
                MaxLength = 6;
                // Setting the SectionMask below will trigger the Regex watermark to reset itself, so this needs to be set prior to setting the SectionMask.
                SectionMask = @"00000A";
                // A current-format number is reduced to its first five digits, e.g. "08 51 13.00"
                // becomes "08511300" and then "08511"; a number without spaces is kept as it is.
                NewSectionNumber = SectionNumber.Contains(" ") ? SectionNumber.Replace(" ", string.Empty).Replace(".", string.Empty).Left(5) : SectionNumber;
            }
        }

        /// <summary>
        /// Clears the found marker so a section that had no successful replacement is not reported.
        /// </summary>
        private void ExcludeSection(Section sec)
        {
            sec.IsFound = false;
            sec.FoundCount = 0;
        }

        /// <summary>
        /// Loads the project's section list through the repository method for its type and stores
        /// it on CurrentProject.Sections, where the overwrite check and the reference rewrite read
        /// it.
        /// </summary>
        private void GetSections()
        {
            List<Section> LstSections = new List<Section>();          
            switch (ProjectType)
            {
                case "Master":
                    LstSections = sectionRepository.GetMasterByPath(CurrentProject.Path, null, CurrentProject.Name, true, null, 0, null);
                    break;
                case "Job":
                    LstSections = sectionRepository.GetJobByPath(CurrentProject.Path, null, CurrentProject.Name, true, true, null, 0, null);
                    break;                
                default:
                    break;
            }

            CurrentProject.Sections = LstSections;
        }

        /// <summary>
        /// Defaults: the three-level mask, all three change options on, and generic title and
        /// checkbox text until ParameterInfo supplies names.
        /// </summary>
        private void InitializeView()
        {
            LevelList = new List<string>() { "Three levels (e.g., 08 51 13)", "Four levels (e.g., 08 51 13.00)", "Five levels (e.g., 08 51 13.00 20)"};
            SelectedLevel = LevelList[0];
            CheckboxChangeSectionForText = "Change Section number references";
            MatchCount = 0;
            ChangeNumberInHeaderChecked = true;
            ChangeNumberInSCNChecked = true;
            ChangeNumberReferenceChecked = true; 
            DialogTitle = "Rename Section";
        }

        /// <summary>
        /// Returns the number of sections changed, not the number of replacements. Only sections of
        /// type Section other than the one being renamed are visited, and only when the project
        /// lists more than one section.
        /// </summary>
        private int ReplaceSectionReferences(string sOldName, string sNewName)
        {
            string sSectionsRoot = CurrentProject.SectionsPath;
            int iSectionCount = 0;
            ObservableCollection<Section> SectionsFound = new ObservableCollection<Section>();            

            // The wait cursor covers the file scans and is cleared before returning.
            Mouse.OverrideCursor = Cursors.Wait;
            if (!string.IsNullOrEmpty(sSectionsRoot))
            {
                SIPrntProcWrapper crs = new SIPrntProcWrapper();
                int nApp = 0;

                // Search for sections with reference:
                string sFind = "<SRF>" + sOldName;
  
                //Need to sync the section tags in the sections as well
                if (CurrentProject.Sections != null && CurrentProject.Sections.Count > 1)
                {
                	foreach (Section sec in CurrentProject.Sections)
                	{
                        if (sec.Type == SectionTypes.Section)
                        {
                            if (sec.Name != sOldName)
                        	{
                                string sFilePath = sSectionsRoot + "\\" + sec.Name + ".sec";
                                // A quick search for "<SRF>" plus the old number decides whether
                                // the file is rewritten at all; files without a match are never
                                // opened for replacement.
                                nApp = crs.SearchFile(sFilePath, sFind, true, false, true, false, false, true);
                                if (nApp > 0)
                                {
                                    // Uses the replace settings saved by ValidateData just before
                                    // this method runs, so the SRF old/new pair must be stored
                                    // first.
                                    nApp = Launch.ReplaceTaggedText(sFilePath);
                                    if (nApp > 0)
                                    {
                                        AddSection(SectionsFound, sec, nApp);
                                        iSectionCount++;
                                    } 
                                }
                            	// Covers both a file with no match and a file where the search hit
                            	// but the replacement changed nothing.
                            	if (nApp < 1)
                            	{
                                    ExcludeSection(sec);
                            	}
                            }
                        }
                	}
                }
            }

            //Save Search Results to ParameterInfo Passing Object
            parentWindowInfo.ResultString = sOldName;
            // The old number and the found list are stored even when no section changed, and
            // ValidateData reads FoundSections from here for the fast pull-table update.
            parentWindowInfo.FoundSections = SectionsFound;
            Mouse.OverrideCursor = null;
            return iSectionCount;
        }

        /// <summary>
        /// Returns true only when the rename went through. Early errors keep the dialog open with a
        /// message, while a declined confirmation or a thrown exception also closes it with false.
        /// </summary>
        private bool ValidateData(out List<Msg> listMsgs)
        {
            bool bValid = true; 
            bool continueValidating = true;
            string sDataErrMsg = string.Empty;           
            string sCaption = "Rename Section";
            listMsgs = new List<Msg>();

            try
            {   
                // The checks go on after an empty entry, so all applicable messages are collected
                // and shown together.
                if (string.IsNullOrEmpty(NewSectionNumber))
                {
                    listMsgs.Add(new Msg("You must enter a section number.", MsgCategory.Error));
                    continueValidating = false;
                }

                // Ordinal comparison: a value that differs only in letter case counts as a new
                // number here.
                if (NewSectionNumber == SectionNumber)
                {
                    listMsgs.Add(new Msg("You must enter a new section number that is different than the current section number.", MsgCategory.Error));
                    continueValidating = false;
                }

                string sSectionValidMsg = string.Empty;

                // The rule set follows the section's own format, not the project's; a mismatch
                // between the two is handled later by a warning.
                if (IsSectionCurrentFormat)
                {
                    if (!sectionRepository.IsValidCurrentMFSectionName(NewSectionNumber))
                    {
                        sSectionValidMsg = NewSectionNumber + " is not a valid Section number.  Valid MasterFormat Sections must begin with a valid division number, followed by either two, three, or four additional pairs of digits, separated by spaces and a period.\n\nExamples of valid MasterFormat Section numbers are \n03 01 30\n03 01 30.51\n03 01 30.51 10";
                    }
                }
                else
                {
                    if (!sectionRepository.IsValidSectionName(NewSectionNumber))
                    {
                        sSectionValidMsg = NewSectionNumber + " is not a valid Section number. Valid MasterFormat 1995 Section numbers must begin with a valid division number, and must contain exactly five digits, with an optional sixth character letter designation.";
                    }
                }

                if (!string.IsNullOrEmpty(sSectionValidMsg))
                { 
                    listMsgs.Add(new Msg(sSectionValidMsg, MsgCategory.Error));  
                    continueValidating = false;
                }

                // Everything past this point, from confirmation to file changes, needs a clean
                // entry.
                if (continueValidating && listMsgs.Count == 0)
                {
                    MessageBoxResult result = MessageBoxResult.None;
                    // Names are upper-cased with a .SEC extension, e.g. "08 51 13" becomes "08 51
                    // 13.SEC" under the project's sections folder.
                    string sOldName = SectionNumber.ToUpper() + ".SEC";
                    string sNewName = NewSectionNumber.ToUpper() + ".SEC";
                    string sOldFile = System.IO.Path.Combine(CurrentProject.SectionsPath, sOldName);
                    string sNewFile = System.IO.Path.Combine(CurrentProject.SectionsPath, sNewName);

                    string sOldPropertiesFileName = CurrentSection.PropertiesFilename;
                    // Case-sensitive replace of the upper-cased old number; if the properties file
                    // name does not contain it, the new path equals the old one.
                    string sNewPropertiesFileName = CurrentSection.PropertiesFilename.Replace(SectionNumber.ToUpper(), NewSectionNumber.ToUpper());
                    // Rename the associated properties file as well.
                    string sOldPropertiesFilePath = System.IO.Path.Combine(CurrentProject.PropertiesFilesPath, sOldPropertiesFileName);
                    string sNewPropertiesFilePath = System.IO.Path.Combine(CurrentProject.PropertiesFilesPath, sNewPropertiesFileName);
                  
                    // Answering No sets result to No, which skips the rest and falls through to
                    // the "not renamed" branch, closing the dialog. Answering Yes sets result to
                    // Yes, so the later plain confirmation is skipped.
                    if (IsProjectCurrentFormat != this.IsSectionCurrentFormat)
                    {
                        string messageStr = string.Empty;
                        // Warn the user about any conflicting master formats.
                        if (IsSectionCurrentFormat)
                        {
                            messageStr = string.Format("{0} is a valid MasterFormat Section name, but {1} {2} uses the older MasterFormat 1995. Are you sure you want to continue?", NewSectionNumber, ProjectType, CurrentProject.Name);
                        }
                        else
                        {
                            messageStr = string.Format("{0} is a valid MasterFormat 1995 Section name, but {1} {2} uses the current MasterFormat. Are you sure you want to continue?", NewSectionNumber, ProjectType, CurrentProject.Name);
                        }
                        result = dialogService.ShowMessageBox(this, messageStr, "Conflicting MasterFormat", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.No)
                        {
                            bValid = false;
                            continueValidating = false;
                        }
                    }
                    if (continueValidating)
                    {
                        // The section list is loaded only when none is cached, so a list left on
                        // the project by earlier code is reused as it is.
                        if(CurrentProject.Sections == null || CurrentProject.Sections.Count == 0)
                        {
                            GetSections();
                        }

                        // When the target file exists, result starts at No and becomes Yes only if
                        // the overwrite dialog is accepted; every other path ends in the "not
                        // renamed" branch.
                        if (System.IO.File.Exists(sNewFile))
                        {
                            result = MessageBoxResult.No;
                            string messageStr = string.Format("{0} {1} already contains a Section {2}, are you sure you want to do this?", ProjectType, CurrentProject.Name, NewSectionNumber);

                            // check to make sure we have sections before we try to get the index of our rename target
                            if (CurrentProject.Sections == null || CurrentProject.Sections.Count == 0)
                            {
                                string messageStr2 = string.Format("We apologize, but SpecsIntact seems to have lost its way while attempting to rename to Section {0}.  Please contact SpectsIntact support.", NewSectionNumber);
                                dialogService.ShowMessageBox(this, messageStr2, "Rename Section", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                // tmpSection is the section that we are renaming to
                                Section tmpSection = CurrentProject.Sections.Find(y => y.Name.StartsWith(NewSectionNumber));
                                // Matched by prefix, so the first section whose name begins with
                                // the new number is shown as the one being replaced.
                                if (tmpSection != null)
                                {
                                    TreeItem source = tmpSection.ToTreeitem();
                                    TreeItem destination = CurrentSection.ToTreeitem();
                                    destination.Name = sNewName;
                                    OverwritePromptViewModel vm = new OverwritePromptViewModel(source, destination, messageStr, true, false, "Section");
                                    dialogService.ShowDialog(this, vm);
                                    // Only an explicit true result deletes the existing target
                                    // file and its properties file; this happens before any edit
                                    // or move of the section being renamed.
                                    if (vm.WindowCloseResult != null && vm.WindowCloseResult == true)
                                    {
                                        result = MessageBoxResult.Yes;
                                        System.IO.File.Delete(sNewFile);
                                        if (System.IO.File.Exists(sNewPropertiesFilePath))
                                        {
                                            System.IO.File.Delete(sNewPropertiesFilePath);
                                        }
                                    }
                                }
                                else
                                {
                                    string errorMessage = string.Format("Section {0} was found in the {1}'s directory, but could not be found in the list of sections.  Please contact SpectsIntact support.", NewSectionNumber, ProjectType);
                                    dialogService.ShowMessageBox(this, errorMessage, "Rename Section", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the target does not exist; result is still None
                            // unless the format warning was already accepted.
                            if (result == MessageBoxResult.None)
                            {
                                string messageStr = string.Format("Are you sure you want to rename Section {0} to {1}?", SectionNumber, NewSectionNumber);
                                result = dialogService.ShowMessageBox(this, messageStr, "Rename Section", MessageBoxButton.YesNo, MessageBoxImage.Question);
                            }
                        }
                    }
                    // No, or None after a failed overwrite lookup, ends here with a warning and a
                    // false close; only Yes goes on.
                    if (result == MessageBoxResult.Yes)
                    {                        
                        UIHelper.SetBusyState();

                        // The header edit is made in the old file before it is moved, so if it
                        // fails nothing has been moved yet. A zero match count is treated as
                        // failure.
                        if (ChangeNumberInHeaderChecked)
                        {
                            Launch.SaveSettingsForEditorReplace(this.SectionNumber, this.NewSectionNumber, false, false, true, false, this.UseRevisions, false);
                            MatchCount = Launch.EditorSearchReplace(sOldFile, true);
                            if (MatchCount == 0)
                            {
                                listMsgs.Add(new Msg("Error attempting to update Section header during rename.", MsgCategory.Error));
                                bValid = false;
                            }
                        }

                        // Runs only if the header step passed; it replaces "SECTION old" with
                        // "SECTION new" inside the SCN tag of the same old file.
                        if (bValid && ChangeNumberInSCNChecked)
                        {
                            // Editor Search/Replace of <SCN> tag
                            Launch.SaveSettingsForEditorReplaceTaggedText("SECTION " + SectionNumber, "SECTION " + NewSectionNumber, "<SCN>", false, false, true, true, UseRevisions);
                            MatchCount = Launch.ReplaceTaggedText(sOldFile);
                            if (MatchCount == 0)
                            {
                                listMsgs.Add(new Msg("Error attempting to update Section number during rename.", MsgCategory.Error));
                                bValid = false;
                            }
                        }

                        // Any failure recorded above skips every file move; the collected messages
                        // are shown below and the dialog stays open.
                        if (bValid)
                        {
                            
                            bool oldNameChanged = false;
                            bool propFileChanged = false;
                            bool replaceTaggedTextSuceeded = false;

                            try
                            {
                                ProjectRepository pr = new ProjectRepository();

                                // Each flag records a completed move so the catch block undoes
                                // exactly what was done.
                                System.IO.File.Move(sOldFile, sNewFile);
                                oldNameChanged = true;
                                // Rename the associated properties file as well.  This is deliberately done after the rename operation fols, so that
                                // if any errors occur, everything up to this point can be backed out.
                                if (System.IO.File.Exists(sOldPropertiesFilePath))
                                {
                                    // There might not be a properties file for this section in this job.
                                    System.IO.File.Move(sOldPropertiesFilePath, sNewPropertiesFilePath);
                                    propFileChanged = true;
                                }
                                if (ChangeNumberReferenceChecked)
                                {
                                    // Replace references to this section in other sections
                                    Launch.SaveSettingsForEditorReplaceTaggedText(SectionNumber, NewSectionNumber, "<SRF>", false, false, false, false, UseRevisions);
                                    // The SRF replace settings must be saved before this call,
                                    // because ReplaceSectionReferences applies them file by file.
                                    MatchCount = ReplaceSectionReferences(SectionNumber, NewSectionNumber);
                                    if (MatchCount > 0)
                                    {
                                        replaceTaggedTextSuceeded = true;
                                        // With the fast network setting on, the pull table is
                                        // updated right away for the sections whose references
                                        // changed.
                                        if (parentWindowInfo.ApplicationSettings.FastNetworkPerformanceJobMasters != 0) // do fast update
                                        {
                                            List<Section> slist = new List<Section>(parentWindowInfo.FoundSections);
                                            pr.AdjustProjectPullTable(CurrentProject.SectionsPath, slist, true, -1, "");
                                        }
                                    }
                                }

                                // write the user name
                                SIPrntProcWrapper crs = new SIPrntProcWrapper();
                                // A non-zero SaveUserName setting writes the user name into the
                                // file under its new name.
                                if (parentWindowInfo.ApplicationSettings.SaveUserName != 0)
                                {
                                    crs.WriteUserNameForSec(sNewFile);
                                }

                                // The old and new numbers are packed into one null-terminated
                                // string for the pull-table rename entry.
                                string sRenameString = Extensions.ToNullTerminatedString(SectionNumber, NewSectionNumber);
                                pr.AdjustProjectPullTable(CurrentProject.SectionsPath, sRenameString, true, -1, "");

                                // Only jobs have their pull table and outline processed again
                                // after the rename.
                                if (ProjectType == "Job")
                                {
                                    JobRepository jr = new JobRepository();
                                    jr.ProcessJobPullTableAndOutline(CurrentProject);
                                }
                            }
                            catch
                            {
                                // Once any reference rewrite has succeeded, other sections already
                                // point to the new number, so the files are left renamed. Before
                                // that, the properties file is moved back first, then the section
                                // file, and the exception is rethrown to the outer handler.
                                if (!replaceTaggedTextSuceeded)
                                {
                                    if (propFileChanged)
                                    {
                                        System.IO.File.Move(sNewPropertiesFilePath, sOldPropertiesFilePath);
                                    }
                                    if (oldNameChanged)
                                    {
                                        System.IO.File.Move(sNewFile, sOldFile);
                                    }
                                }
                                throw;
                            }
                           
                        }
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, string.Format("Section {0} not renamed", SectionNumber), "Rename Section", MessageBoxButton.OK, MessageBoxImage.Warning);
                        bValid = false;
                        OnRequestClose(false);
                    }
                }

                // A newline goes between messages and not after the last one, so three errors show
                // as three lines.
                foreach (Msg m in listMsgs)
                {
                    if (sDataErrMsg.Length > 0)
                    {
                        sDataErrMsg += "\n";
                    }
                    sDataErrMsg += m.Message;
                }

                // Errors from the header or SCN steps are reported here, making the result false
                // while leaving the dialog open.
                if (!string.IsNullOrEmpty(sDataErrMsg))
                {
                    dialogService.ShowMessageBox(this, sDataErrMsg, sCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    bValid = false;          
                }  
            }
            catch (Exception ex)
            {
                // Any exception, including one rethrown after a rollback, is logged and shown, and
                // the dialog closes with false.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, ex.Message, "Error Renaming Section", MessageBoxButton.OK, MessageBoxImage.Error);
                bValid = false;
                OnRequestClose(false);
            }
            return bValid;
        }

        #endregion
    }
}
