/*
 * Drives the supplemental list panel of the parent ReferenceProcessingViewModel. The user picks
 * the address list or the reference list, picks a source list, and chooses generate, edit or
 * print. ProcessSelectedActionList then runs that action against suppAddr.ref or supp.ref inside
 * SupplementalPath. Changing SelectedList reloads the candidate sources into ReferenceLists,
 * selects the leading [none] entry and makes edit the action. Several setters and every action
 * write back into Parent, turning its OK button on or off and switching its cancel caption, so
 * Parent must be assigned first. Prompts go through the dialog service, and remembered answers are
 * kept as INI settings.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// SelectedListIndex 0 means the Supplemental Address List and any other value means the
    /// Supplemental Reference List. That split decides the file name, the source lists, the texts
    /// and the generation path throughout the class.
    /// </summary>
    public class SupplementalReferenceViewModel : ViewModelBase, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;
        private RelayCommand destinationPathCommand;
        private ReferenceProcessingViewModel parent;
        /// <summary>
        /// Stays at -1 until a list is chosen. It indexes suppLists, so 0 is the address list and 1
        /// the reference list.
        /// </summary>
        private int selectedListIndex;
        private string selectedList;
        private string supplementalPath;
        private ApplicationSettings applicationSettings;
        private string referencePath;
        private bool generateListSelected;
        private bool printListSelected;
        private bool editListSelected;
        /// <summary>
        /// Set when one of the address sources is named UFGS; GenRadioText reads it to add the
        /// sentence about filtering UFGS organizations.
        /// </summary>
        private bool bHasUFGSAddSec;
        /// <summary>
        /// Candidate source entries shown to the user. Once loaded, entry 0 is the inserted [none]
        /// item, whose Path is "[none]".
        /// </summary>
        private List<TreeItem> referenceLists;
        /// <summary>
        /// Index into referenceLists, or -1 when no source is selected.
        /// </summary>
        private int selectedReference;
        private string listViewToolTip;
        private string textBlockFilePathToolTip;
        /// <summary>
        /// Order matters: position 0 must stay the address list, because every index check in the
        /// class treats 0 as the address list.
        /// </summary>
        private List<string> suppLists = new List<string> { "Supplemental Address List", "Supplemental Reference List" }; 
        
        /// <summary>
        /// The parameterless constructor builds a settings repository directly and resolves the
        /// dialog service from the service locator.
        /// </summary>
        public SupplementalReferenceViewModel() : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>()) {}

        public SupplementalReferenceViewModel(IApplicationSettingRepository applicationSettingRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;
            IReferenceProcessingRepository referenceProcessingRepository = new ReferenceProcessingRepository();
            // -1 marks that no source and no list are chosen yet. Because the selection setters
            // compare against these values, the first real choice of 0 or more always raises
            // notifications.
            selectedReference = -1;
            this.selectedListIndex = -1;
            this.bHasUFGSAddSec = false;
        }

        public ReferenceProcessingViewModel Parent
        {
            // The getter is private, so only this class reads Parent; outside code can only assign
            // it, and assigning it raises no notification.
            private get { return parent; }
            set
            {
                if(parent == value)
                    return;
                parent = value;
            }
        }

        public List<string> SupplementalLists
        {
            get { return suppLists; }
            set
            {
                if (suppLists == value)
                    return;
                suppLists = value;
                OnPropertyChanged("SupplementalLists");
            }
        }

        public int SelectedListIndex
        {
            get { return selectedListIndex; }
            set
            {
                if(selectedListIndex == value)
                    return;
                selectedListIndex = value;
                OnPropertyChanged("SelectedListIndex");
            }
        }

        public string SelectedList
        {
            get { return selectedList; }
            set
            {
                // Besides storing the name, this setter re-enables OK, restores the Cancel
                // caption, refreshes the three radio captions built from the name, and rebuilds
                // the source lists.
                if (selectedList == value)
                    return;
                selectedList = value;
                // Parent is dereferenced here without a check, so it must be set before the first
                // list selection.
                Parent.IsOKEnabled = true;
                Parent.CancelButtonText = "Cancel";
                OnPropertyChanged("SelectedList");
                OnPropertyChanged("GenRadioText");
                OnPropertyChanged("EditRadioText");
                OnPropertyChanged("PrintRadioText");
                // SetGenerateOptsForSelectedList branches on SelectedListIndex, not on this name,
                // so the index must already match the new selection when this runs.
                SetGenerateOptsForSelectedList();
            }
        }

        public string ListDropLabel
        {
            get { return "Choose the supplemental reference list or supplemental address list"; }
        }

        public string GenRadioText
        {
            get
            {
                // For index 0 the text describes generating from a local Master's 01 42 00
                // section, and it appends the UFGS filtering sentence when bHasUFGSAddSec is true.
                // For any other index it describes an empty or Master-based list. Example: with
                // SelectedList "Supplemental Reference List" and index 1, the text reads "Generate
                // a Supplemental Reference List, either empty or containing...".
                return "Generate a " + this.SelectedList +
                        (SelectedListIndex == 0 ? 
                        " from any local Master with an 01 42 00 Sources for\nReference Publications Section containing the addresses of your local reference issuing organizations." +
                            (this.bHasUFGSAddSec ? "\nSpecsIntact will also filter out any organizations already listed in your UFGS Master." : "") :
                        ", either empty or containing the reference issuing organizations from any\nMaster reference list. You will need to manually edit this list to supply the reference identifiers and titles.");
            }
        }
        public string EditRadioText
        {
            get { return "Edit " + this.SelectedList; }
        }
        public string PrintRadioText
        {
            get
            {
                return "Print " + this.SelectedList;
            }
        }

        public string ListHelpText
        {
            get
            {
                return "The Supplemental Address List contains local reference source organization addresses.\nThe Supplemental Reference List contains the local references those organizations publish.";
            }
        }

        public string ReferencePath
        {
            // Holds the Path of the chosen source entry, or "[none]". GenerateReferenceList treats
            // null, empty and "[none]" alike, as a request to generate from a template.
            get { return referencePath; }
            set
            {
                if (referencePath == value)
                    return;
                referencePath = value;
                Parent.IsOKEnabled = true;
                Parent.CancelButtonText = "Cancel";
                OnPropertyChanged("ReferencePath");
            }
        }

        public bool IsGenerateListSelected
        {
            get { return generateListSelected; }
            set
            {
                if (generateListSelected == value)
                    return;
                generateListSelected = value;
                Parent.IsOKEnabled = true;
                Parent.CancelButtonText = "Cancel";
                OnPropertyChanged("IsGenerateListSelected");
                // ReferencePath is raised as well, so views bound to the source path refresh when
                // generate is switched on or off.
                OnPropertyChanged("ReferencePath");
            }
        }

        public bool IsPrintListSelected
        {
            get { return printListSelected; }
            set
            {
                if (printListSelected == value)
                    return;
                printListSelected = value;
                Parent.IsOKEnabled = true;
                Parent.CancelButtonText = "Cancel";
                OnPropertyChanged("IsPrintListSelected");
            }
        }

        public bool IsEditListSelected
        {
            get { return editListSelected; }
            set
            {
                if (editListSelected == value)
                    return;
                editListSelected = value;
                Parent.IsOKEnabled = true;
                Parent.CancelButtonText = "Cancel";
                OnPropertyChanged("IsEditListSelected");
            }
        }

        public bool HasUFGSAddSec
        {
            get { return bHasUFGSAddSec; }
            set
            {
                if (bHasUFGSAddSec == value)
                    return;
                bHasUFGSAddSec = value;
                OnPropertyChanged("HasUFGSAddSec");
            }
        }

        public List<TreeItem> ReferenceLists
        {
            get { return this.referenceLists; }
            set
            {
                if (referenceLists == value)
                    return;
                referenceLists = value;
                OnPropertyChanged("ReferenceLists");
            }
        }

        public int SelectedReference
        {
            get { return selectedReference; }
            set
            {
                if (selectedReference == value)
                    return;
                selectedReference = value;
                // A value of 0 or more copies that entry's Path through the ReferencePath setter,
                // which also enables OK. A value of -1 leaves ReferencePath as it was.
                if (value >= 0)
                {
                    // The value must be a valid index into ReferenceLists. Right after a reload,
                    // index 0 gives "[none]".
                    ReferencePath = ReferenceLists[value].Path;
                }
                OnPropertyChanged("SelectedReference");
                // Raising ReferencePath here refreshes bindings even when the ReferencePath setter
                // returned early because the path did not change.
                OnPropertyChanged("ReferencePath");
            }
        }

        public string ListViewToolTip
        {
            get { return this.listViewToolTip; }
            set
            {
                if (listViewToolTip == value)
                    return;
                listViewToolTip = value;
                OnPropertyChanged("ListViewToolTip");
            }
        }

        public string TextBlockFilePathToolTip
        {
            get { return this.textBlockFilePathToolTip; }
            set
            {
                if (textBlockFilePathToolTip == value)
                    return;
                textBlockFilePathToolTip = value;
                OnPropertyChanged("TextBlockFilePathToolTip");
            }
        }

        public string SupplementalPath
        {
            // This folder holds suppAddr.ref and supp.ref, and every action builds its file path
            // from it. DestinationPathSelect updates it only after the settings save succeeds.
            get { return supplementalPath; }
            set
            {
                if (supplementalPath == value)
                    return;
                supplementalPath = value;
                OnPropertyChanged("SupplementalPath");
            }
        }

        public ApplicationSettings AppSettings
        {
            // Cached settings. DestinationPathSelect reloads them from the repository, and
            // GenerateReferenceList takes them from Parent.WPP before it reads the UMRL folder.
            get { return applicationSettings; }
            set
            {
                if (applicationSettings == value)
                    return;
                applicationSettings = value;
                NotifyPropertyChanged(() => AppSettings);
            }
        }

        public RelayCommand DestinationPathCommand
        {
            // The command is created on first access and reused afterwards; executing it runs
            // DestinationPathSelect.
            get { return destinationPathCommand ?? (destinationPathCommand = new RelayCommand(() => DestinationPathSelect())); }
        }

        /// <summary>
        /// Moves the supplemental folder. The user browses from the current folder, the same folder
        /// is rejected, and otherwise the new folder is saved in the application settings. It
        /// becomes SupplementalPath only if that save succeeds.
        /// </summary>
        public void DestinationPathSelect()
        {
            try
            {
                SIExtendWrapper siExtendWrapper = new SIExtendWrapper();
                string targetFolder = this.SupplementalPath;
                var selectedFolder = siExtendWrapper.BrowseForFolder(targetFolder, false, false);
                // A null or empty result means the browse was cancelled, and nothing changes.
                if (!string.IsNullOrEmpty(selectedFolder))
                {
                    // The comparison ignores case under the current culture, so a path that
                    // differs only in letter case counts as the same folder.
                    if (0 == string.Compare(selectedFolder, targetFolder, true, System.Globalization.CultureInfo.CurrentCulture))
                    {
                        dialogService.ShowMessageBox(this, "You have selected the same folder already being used.\n\nPlease select a different folder for the supplemental reference lists", "Same Folder Specified",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        // Settings are reloaded from the repository before the change, so the
                        // saved file holds the current values plus the new folder.
                        AppSettings = applicationSettingRepository.GetAll();
                        this.AppSettings.SupplementalFolderPath = selectedFolder;
                        // Parent.WPP is handed the updated settings before the result of the save
                        // is known.
                        Parent.WPP.ApplicationSettings = this.AppSettings;
                        if (applicationSettingRepository.SaveFileSettings(this.AppSettings))
                        {
                            SupplementalPath = selectedFolder;
                            Parent.CancelButtonText = "Close";
                            // A reconciliation reference path containing supp.ref in any letter
                            // case is repointed to supp.ref in the new folder; other paths are
                            // left alone. Example: choosing folder D gives D\supp.ref.
                            if (Parent.ReconciliationVM.ReferencePath.ToLower().Contains("supp.ref"))
                            {
                                Parent.ReconciliationVM.ReferencePath = Path.Combine(selectedFolder, "supp.ref");
                            }
                        }
                        else
                        {
                            // The message is built before the revert below, so it reads from the
                            // old folder (SupplementalPath, still unchanged) to the new folder
                            // (the value just put into AppSettings).
                            var result = dialogService.ShowMessageBox(this, "Error moving supplemental lists from " + this.SupplementalPath + " to " + AppSettings.SupplementalFolderPath,
                                "Supplemental Reference Lists Not Moved", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            // A failed save puts the previous folder back into the settings
                            // object.
                            this.AppSettings.SupplementalFolderPath = targetFolder;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the user sees no message.
                ErrorLog.LogException(ex.Message);
            }
        }

        /// <summary>
        /// Runs a single action. Generate takes precedence over edit and edit over print, and when
        /// no flag is set nothing happens.
        /// </summary>
        public void ProcessSelectedActionList()
        {
            if (this.IsGenerateListSelected)
            {
                this.GenerateReferenceList();
            }
            else if (this.IsEditListSelected)
            {
                this.EditReferenceList();
            }
            else if (this.IsPrintListSelected)
            {
                this.PrintReferenceList();
            }
        }

        /// <summary>
        /// Reloads the candidate sources for the current SelectedListIndex, puts a [none] entry
        /// first, selects it and makes edit the action.
        /// </summary>
        public void SetGenerateOptsForSelectedList()
        {
            if (this.SelectedListIndex == 0) // Supplemental Address List
            {
                // Address branch: sources come from the address lists, and whether any of them is
                // named UFGS decides HasUFGSAddSec.
                List<TreeItem> addressLists = Parent.ReferenceProcessingRepository.GetAllAddressLists();

                if (addressLists != null)
                {
                    // HasUFGSAddSec is updated only for a non-empty result; an empty list keeps
                    // the previous value.
                    if (addressLists.Count > 0)
                    {
                        this.HasUFGSAddSec = addressLists.FindIndex(y => y.Name == "UFGS") != -1;
                        // Raised here because GenRadioText depends on HasUFGSAddSec, whose setter
                        // raises only its own name.
                        OnPropertyChanged("GenRadioText");
                    }
                    TreeItem uiNoneChoice = new TreeItem("[none]", "Empty List");
                    uiNoneChoice.Path = "[none]";
                    // [none] goes first so that index 0 stands for an empty list. Its Path
                    // "[none]" is the value GenerateReferenceList tests for.
                    addressLists.Insert(0, uiNoneChoice);
                }
                ReferenceLists = addressLists;

                this.IsEditListSelected = true;
                // Selecting entry 0 sets ReferencePath to "[none]". If SelectedReference was
                // already 0, the setter returns early and ReferencePath keeps its previous value.
                SelectedReference = 0;
                this.ListViewToolTip = "Select a Master 'Sources for Reference Publications' Section from which to generate the new Supplemental Address List.\nYou can also select [none] to create an empty list, which you can then edit to manually add your supplemental addresses.";
                this.TextBlockFilePathToolTip = "The 01 42 00 'Sources for Reference Publications' Section containing organization addresses used to generate the Supplemental Address List";
            }
            else // Supplemental Reference List
            {
                List<TreeItem> allLists = Parent.ReferenceProcessingRepository.GetAllReferenceLists(false);
                TreeItem uiNoneChoice = new TreeItem("[none]", "Empty List");
                uiNoneChoice.Path = "[none]";
                allLists.Insert(0, uiNoneChoice);
                // Reference branch: after [none] is inserted, the entry named "Supplemental
                // Reference" is removed if present, so it is not offered as a source.
                TreeItem supplistitem = allLists.Find(x => x.Name == "Supplemental Reference");
                if (supplistitem != null)
                    allLists.RemoveAt(allLists.IndexOf(supplistitem));
                ReferenceLists = allLists;
                this.IsEditListSelected = true;
                SelectedReference = 0;
                this.ListViewToolTip = "Select a Master reference list from which to generate the new Supplemental Reference List";
                this.TextBlockFilePathToolTip = "The source reference list used to generate a new Supplemental Reference List";
            }
        }

        /// <summary>
        /// Creates suppAddr.ref or supp.ref in SupplementalPath, creating the folder first if
        /// needed. Any exception is logged and reported to the user as a folder problem.
        /// </summary>
        private void GenerateReferenceList()
        {
            bool bCreateFile = true;
            try
            {
                if (!Directory.Exists(SupplementalPath))
                {
                    Directory.CreateDirectory(SupplementalPath);
                }

                // Address list: with no source it is built from the suppA.tpl template. With a
                // source Master it is extracted from that Master's 01 42 00 section, optionally
                // dropping organizations already in the UMRL or in the UFGS address section.
                if (this.SelectedListIndex == 0) // Make supplemental address list
                {
                    string sNewAddrFilePath = Path.Combine(this.SupplementalPath, "suppAddr.ref");
                    string sAddressSecPath = string.Empty;
                    string sDupeSource = string.Empty;
                    // Name of the chosen source entry; it drives the UFGS checks, the prompts and
                    // the messages below.
                    string sSourceMaster = this.ReferenceLists[this.SelectedReference].Name;
                    string sMasterRefPath = this.ReferencePath;
                    
                    // Generating empty 01 42 00.sec
                    if (String.IsNullOrEmpty(this.ReferencePath) || this.ReferencePath == "[none]")
                    {
                        // Check to see if Supplemental Address List already exists
                        bCreateFile = this.CheckForOverwrite(sNewAddrFilePath, "Address");
                        // CheckForOverwrite returns false when the user keeps an existing list.
                        // That skips creation and leads to the not-created message.
                        if (bCreateFile)
                        {
                            SgmlLibWrapper sgmlTest = new SgmlLibWrapper();
                            // The template path is resolved from the application base directory,
                            // not from the current directory.
                            bCreateFile = sgmlTest.GenerateSupplementalfromTemplate(sNewAddrFilePath, AppDomain.CurrentDomain.BaseDirectory + "Templates\\suppA.tpl");
                        }
                        if (bCreateFile)
                        {
                            string strMsg = "SpecsIntact generated a new Supplemental Address List.\n\nYou need to edit this list to add your local reference addresses.";
                            dialogService.ShowMessageBox(this, strMsg, "Empty Supplemental Address List Created", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            Parent.CancelButtonText = "Close";
                            Parent.IsOKEnabled = false;
                        }
                        else
                        {
                            dialogService.ShowMessageBox(this, String.Format("SpecsIntact was unable to create a new Supplemental Address List.  Please contact SpecsIntact support.",
                                Parent.SelectedProject.Name), "Supplemental Address List Not Created", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    else // Generate from a reference list
                    {
                        // Picks which list supplies the duplicates to remove. The UMRL is used
                        // when no UFGS source exists or when the source is UFGS itself; otherwise
                        // it is the UFGS Master's own 01 42 00.sec.
                        TreeItem ufgsOne = ReferenceLists.FirstOrDefault(x => x.Name == "UFGS");
                        if (ufgsOne == null || sSourceMaster == "UFGS")
                        {
                            this.AppSettings = Parent.WPP.ApplicationSettings;
                            // The UMRL is used only when settings exist, the folder is set and
                            // umrl.ref exists there. In every other case both sAddressSecPath and
                            // sDupeSource stay empty, and no duplicates are removed.
                            if (null != this.AppSettings && !String.IsNullOrEmpty(this.AppSettings.UMRLFolderPath))
                            {
                                string umrlPath = Path.Combine(this.AppSettings.UMRLFolderPath.ToLower(), "umrl.ref");
                                if (File.Exists(umrlPath))
                                {
                                    sAddressSecPath = umrlPath;
                                    sDupeSource = "UMRL";
                                }
                                else
                                {
                                    sAddressSecPath = String.Empty;
                                }
                            }
                        }
                        else
                        {
                            sDupeSource = ufgsOne.Name;
                            // Example: for a UFGS entry whose Path lies in folder F, the
                            // duplicates section is F\01 42 00.sec.
                            sAddressSecPath = Path.Combine(Path.GetDirectoryName(ufgsOne.Path), "01 42 00.sec");
                        }

                        // -1 means nothing was built; only a count above zero counts as success
                        // below.
                        int iAddrCount = -1;
                        string uiMsg = null;

                        // The chosen Master's path must exist on disk. Otherwise the message says
                        // the Master lacks a 01 42 00 section.
                        if (File.Exists(sMasterRefPath))
                        {
                            // MasterHasLocalRefs may ask the user to confirm the Master. A false
                            // result skips building and ends in the generic not-created message.
                            if (MasterHasLocalRefs(sSourceMaster, sDupeSource))
                            {
                                bCreateFile = this.CheckForOverwrite(sNewAddrFilePath, "Address");
                                if (bCreateFile)
                                {
                                    // The user is asked about duplicates only when both the
                                    // duplicate source and the section path are set. If either is
                                    // empty, or the user declines, both are cleared, and the empty
                                    // sDupeSource later picks the plain success wording.
                                    if (String.IsNullOrEmpty(sDupeSource) || String.IsNullOrEmpty(sAddressSecPath) || !AskToEliminateDuplicates(sSourceMaster, sDupeSource))
                                    {
                                        sDupeSource = sAddressSecPath = String.Empty;
                                    }
                                    // An empty third argument builds the list without excluding
                                    // anything. The result is treated as the number of
                                    // organizations written.
                                    iAddrCount = new SIPrntProcWrapper().BuildLocalAddressFrom014200Section(sMasterRefPath, sNewAddrFilePath, sAddressSecPath);
                                }
                            }
                            else
                                bCreateFile = false; // User is going to change Master, OR they're going to edit their local Master and come back
                        }
                        else
                        {
                            uiMsg = String.Format("Master {0} lacks a Section 01 42 00 'Sources for Reference Publications,' " +
                                "so SpecsIntact could not create a new Supplemental Address List.\n\n" +
                                "You can select another Master and try again.", sSourceMaster);
                            bCreateFile = false;
                        }

                        if (bCreateFile && iAddrCount > 0)
                        {
                            // Example: 3 organizations from Master X with sDupeSource "UMRL" gives
                            // "...with 3 organizations from your X Master, after removing
                            // duplicate organizations already in the UMRL." With 1 the noun stays
                            // singular. With UFGS, the ending names its Address Section 01 42 00.
                            string uiMsgS = String.Format("SpecsIntact created a new Supplemental Address List with {0} organization{1} from your {2} Master{3}",
                                            iAddrCount, iAddrCount > 1 ? "s" : "", sSourceMaster,
                                            sDupeSource == string.Empty ? "." : ", after removing duplicate organizations already in the " + sDupeSource + (sDupeSource == "UMRL" ? "." : " Address Section 01 42 00."));
                            dialogService.ShowMessageBox(this, uiMsgS, "Supplemental Address List Created", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            Parent.CancelButtonText = "Close";
                            Parent.IsOKEnabled = false;
                        }
                        else
                        {
                            // uiMsg is preset only for the missing-Master case. Every other
                            // failure, including a declined prompt or a count of zero, gets this
                            // folder-permission message.
                            if (uiMsg == null)
                                uiMsg = String.Format("SpecsIntact was unable to create a new Supplemental Address List.\n\n" +
                                "You can select another Master and try again. " +
                                "If the problem persists, verify that you have permissions to create new files in your supplemental references folder:\n{0}.", this.SupplementalPath);
                            dialogService.ShowMessageBox(this, uiMsg, "Supplemental Address List Not Created", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }
                else // Make supplemental reference list
                {
                    // Reference list: the overwrite check comes first. The source then decides
                    // between the Supp.tpl template, a list built from the Master reference file,
                    // or an error when that file is missing.
                    SgmlLibWrapper sgmlLibWrapper = new SgmlLibWrapper();
                    string sNewSuppRefPath = Path.Combine(SupplementalPath, "supp.ref");
                    bCreateFile = this.CheckForOverwrite(sNewSuppRefPath, "Reference");
                    if (bCreateFile)
                    {
                        if (string.IsNullOrEmpty(this.ReferencePath) || this.ReferencePath == "[none]")
                        {
                            bCreateFile = sgmlLibWrapper.GenerateSupplementalfromTemplate(sNewSuppRefPath, AppDomain.CurrentDomain.BaseDirectory + "Templates\\Supp.tpl");
                        }
                        else if (File.Exists(this.ReferencePath))
                        {
                            bCreateFile = sgmlLibWrapper.GenerateSupplementalFromMasterReference(sNewSuppRefPath, this.ReferencePath);
                        }
                        else
                        {
                            // A missing Master file shows its own message and then also the
                            // generic not-created message below, since bCreateFile is false.
                            bCreateFile = false;
                            dialogService.ShowMessageBox(this, String.Format("The Master reference file {0} is not available. SpecsIntact cannot use it to generate a new Supplemental Reference List.  Please choose another reference list.",
                                this.ReferencePath), "Reference List Missing", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }

                    if (bCreateFile)
                    {
                        string uiMsg = "SpecsIntact generated a new Supplemental Reference List.\n\nYou need to edit this list to add your local reference information.";
                        dialogService.ShowMessageBox(this, uiMsg, "Supplemental Reference List Created", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        Parent.CancelButtonText = "Close";
                        Parent.IsOKEnabled = false;
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, String.Format("SpecsIntact was unable to create a new Supplemental Reference List.  Please contact SpecsIntact support.", Parent.SelectedProject.Name), "Supplemental Reference List Not Created", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and the message names SupplementalPath and the list type
                // taken from SelectedListIndex.
                ErrorLog.LogException(ex);
                string uiMsg = "SpecsIntact encountered an error attempting to generate the Supplemental " +
                    (SelectedListIndex == 0 ? "Address" : "Reference") + " List in folder:\n" + SupplementalPath + "\n\n" +
                    "Please verify that this folder exists and that you can create files in it.";
                dialogService.ShowMessageBox(this, uiMsg, "Error Generating Supplemental List",
                        MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns true when the file is absent or the user agrees to overwrite it. A Yes answer
        /// deletes the file at once, before any generation runs; No returns false. sFileName is
        /// only the word placed in the prompt, such as Address or Reference.
        /// </summary>
        private bool CheckForOverwrite(string sFilePath, string sFileName)
        {
            bool bCreateFile = true;

            if (File.Exists(sFilePath))
            {
                bCreateFile = false;
                if (MessageBoxResult.Yes == dialogService.ShowMessageBox(this, String.Format("The Supplemental {0} List already exists.\n\nDo you want to overwrite it?",
                         sFileName), "Overwrite Existing List?", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    File.Delete(sFilePath);
                    bCreateFile = true;
                }
            }
            return bCreateFile;
        }


        /// <summary>
        /// Opens the current list file in the editor. If the file does not exist, it only tells the
        /// user to generate it first and leaves Parent's buttons unchanged.
        /// </summary>
        private void EditReferenceList()
        {
            string sFilePath = Path.Combine(this.SupplementalPath, this.SelectedListIndex == 0 ? "suppAddr.ref" : "supp.ref");
            if (File.Exists(sFilePath))
            {
                bool bReturn = Launch.Editor(sFilePath, null, IntPtr.Zero);
                if (!bReturn)
                {
                    dialogService.ShowMessageBox(this, String.Format("We apologize, but SpecsIntact encountered an error trying to open the file:\n{0}.\n\n" +
                        "If this condition recurs, please contact SpecsIntact technical support.", sFilePath),
                        "Error Opening File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                // This runs whether or not the editor launch succeeded.
                Parent.CancelButtonText = "Close";
                Parent.IsOKEnabled = false;
            }
            else
            {
                string uiMsg = String.Format("This supplemental reference list does not yet exist. You must select the option to generate it before you can use it.", Parent.SelectedProject.Name);
                dialogService.ShowMessageBox(this, uiMsg, "Supplemental List Does Not Exist",
                        MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void PrintReferenceList()
        {
            // Prints suppAddr.ref or supp.ref with the default print format of Parent's selected
            // project, passing supplementalAddress.pdf or Supplemental.pdf as the PDF name.
            string sFilePath = Path.Combine(this.SupplementalPath, this.SelectedListIndex == 0 ? "suppAddr.ref" : "supp.ref");
            string pdfName = this.SelectedListIndex == 0 ? "supplementalAddress.pdf" : "Supplemental.pdf";
            if (File.Exists(sFilePath))
            {
                try
                {
                    SgmlLibWrapper sgmlTest = new SgmlLibWrapper();
                    PrintProcessRepository printProcessRepository = new PrintProcessRepository();
                    PRTFORMAT prtFormat = sgmlTest.DefaultPrintFormat(Parent.SelectedProject.Name, Parent.SelectedProject.Path, ProjectType.SpecsIntact, "", 
                        string.Empty, string.Empty, 0);
                    // The wait cursor covers the print call and is cleared once the call returns,
                    // whether or not it succeeded.
                    Mouse.OverrideCursor = Cursors.Wait;
                    if (printProcessRepository.PrintSIXMLFile(sFilePath, prtFormat, true, pdfName, 
                        String.Empty, String.Empty, String.Empty, "|Page {page}|"))
                    {
                        // The confirmation box appears only when the printer is not a PDF printer.
                        if (!printProcessRepository.IsPDFPrinter(null))
                        {
                            dialogService.ShowMessageBox(this, "SpecsIntact printed the selected supplemental reference file.", "Supplemental Reference File Printed",
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        // Parent switches to Close only after a successful print.
                        Parent.CancelButtonText = "Close";
                        Parent.IsOKEnabled = false;
                    }
                    Mouse.OverrideCursor = null;
                }
                catch (Exception exception)
                {
                    ErrorLog.LogException(exception);
                    dialogService.ShowMessageBox(this, "SpecsIntact encountered an unexpected error while attempting to print this supplemental list. Please contact SpecsIntact support.",
                        "Error Printing Supplemental Reference List", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                string uiMsg = String.Format("This supplemental reference list does not yet exist. Please select the option to generate it first, and then print it.", Parent.SelectedProject.Name);
                dialogService.ShowMessageBox(this, uiMsg, "Supplemental Reference File Does Not Exist", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Decides whether to go on with the chosen Master. The INI value is
        /// UFGS_OK_LOCAL_ADDRESSES for UFGS and MASTER_OK_LOCAL_ADDRESSES otherwise, defaulting to
        /// 1. 0 is a remembered cancel, 1 means ask, and any other non-zero value continues without
        /// asking. An empty Master name or an exception returns false.
        /// </summary>
        private bool MasterHasLocalRefs(string sSourceMaster, string sDupeSource)
        {
            bool bGo = false;
            bool bUFGS = sSourceMaster == "UFGS";
            uint uiOKGo;
            string siniSetting;

            if (!String.IsNullOrEmpty(sSourceMaster))
            {
                try
                {
                    siniSetting = bUFGS ? "UFGS_OK_LOCAL_ADDRESSES" : "MASTER_OK_LOCAL_ADDRESSES";
                    uiOKGo = applicationSettingRepository.GetINISettingInt(siniSetting, 1);
                    if (uiOKGo == 1)                //  If they've never chosen to save an answer, we have to ask before we can proceed
                    {
                        TaskDialogInterop.TaskDialogOptions tdTDOptions;

                        tdTDOptions = new TaskDialogInterop.TaskDialogOptions();
                        tdTDOptions.MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information;
                        // For UFGS the Cancel button (index 1) is the default; for other Masters
                        // the Continue button (index 0) is.
                        tdTDOptions.DefaultButtonIndex = bUFGS ? 1 : 0;
                        tdTDOptions.CommandButtons = new string[] { String.Format("Continue using Master {0}\nUse this Master to generate a Supplemental Address List", sSourceMaster),
                            "Cancel\nSelect another Master or add local addresses before continuing" };
                        tdTDOptions.Title = String.Format("Master {0} Needs Local Reference Addresses", sSourceMaster);
                        if (bUFGS)
                        {
                            tdTDOptions.MainInstruction = String.Format("The UFGS (as released) should not be used.\n\nUse the UFGS only if you have added " +
                                "addresses for your local reference organizations to your UFGS 01 42 00 'Sources for Reference Publications' Section.{0}",
                                (sDupeSource == string.Empty ? "" : "\nYou should also select the option to remove duplicate organizations already found in the " + sDupeSource + "."));
                        }
                        else
                        {
                            tdTDOptions.MainInstruction = String.Format("You are using Master {0}.\n\nIt should contain the addresses for " +
                                "your local reference-issuing organizations in the 01 42 00 'Sources for Reference Publications' Section.", sSourceMaster);
                        }
                        tdTDOptions.Content = String.Format("Do you want to continue with Master {0}?", sSourceMaster);
                        tdTDOptions.VerificationText = "Remember this answer and use it again next time without asking";
                        // The callback maps button 0 (Continue) to 1 and any other button to 0.
                        // With the verification box ticked it stores 2 for continue or 0 for
                        // cancel, never 1, so later runs skip the prompt. If no command button is
                        // reported, uiOKGo stays 1 and the result is to continue.
                        dialogService.ShowTaskDialog(this, tdTDOptions, (tdResult) =>
                        {
                            if (tdResult.CommandButtonResult != null)
                            {
                                uiOKGo = (uint)(tdResult.CommandButtonResult.Value == 0 ? 1 : 0);
                                if (tdResult.VerificationChecked != null)
                                {
                                    if ((bool)tdResult.VerificationChecked)
                                        applicationSettingRepository.SetINISettingInt(siniSetting, uiOKGo == 0 ? 0 : 2);
                                }
                            }
                        });
                    }
                    // Example: a stored 2 gives true without asking; a stored 0 gives false;
                    // answering Cancel sets 0 and gives false.
                    bGo = uiOKGo != 0;
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }
            return bGo;
        }

        /// <summary>
        /// Asks whether to drop organizations already in sDupeSource. It uses
        /// REMOVE_DUPS_GEN_LOCAL_ADDRLIST, where 0 means include duplicates, 1 means ask and other
        /// values mean remove. It returns true (remove) when either name is empty or when reading
        /// the setting throws.
        /// </summary>
        private bool AskToEliminateDuplicates(string sSourceMaster, string sDupeSource)
        {
            bool bGo = true;
            uint uiRemove;
            string siniSetting;

            if (!String.IsNullOrEmpty(sDupeSource) && !String.IsNullOrEmpty(sSourceMaster))
            {
                try
                {
                    siniSetting = "REMOVE_DUPS_GEN_LOCAL_ADDRLIST";
                    uiRemove = applicationSettingRepository.GetINISettingInt(siniSetting, 1);
                    if (uiRemove == 1)              //  If they've never chosen to save an answer, we have to ask before we can proceed
                    {
                        TaskDialogInterop.TaskDialogOptions tdTDOptions;

                        tdTDOptions = new TaskDialogInterop.TaskDialogOptions();
                        tdTDOptions.MainIcon = TaskDialogInterop.VistaTaskDialogIcon.Information;
                        tdTDOptions.CommandButtons = new string[] { String.Format("Remove duplicate addresses\nRemove reference addresses already in the {0}", sDupeSource),
                            "Include duplicates\nYou can manually edit out duplicates later" };
                        tdTDOptions.Title = "Remove Duplicate Addresses Already in " + sDupeSource;
                        tdTDOptions.MainInstruction = String.Format("SpecsIntact can remove organization addresses already in the {0}.\n\n" +
                            "Organization addresses in the {1} should not appear in the Supplemental Address List, " +
                            "which is for local organization addresses only.", sDupeSource, sDupeSource);
                        tdTDOptions.Content = String.Format("Do you want to remove addresses already in the {0}?", sDupeSource);
                        tdTDOptions.VerificationText = "Remember this answer and use it again next time without asking";
                        dialogService.ShowTaskDialog(this, tdTDOptions, (tdResult) =>
                        {
                            if (tdResult.CommandButtonResult != null)
                            {
                                // Button 0 (Remove) maps to 1, giving true, and Include maps to 0.
                                // A ticked verification box stores 2 or 0, so the question is not
                                // asked again.
                                uiRemove = (uint)(tdResult.CommandButtonResult.Value == 0 ? 1 : 0);
                                if (tdResult.VerificationChecked != null)
                                {
                                    if ((bool)tdResult.VerificationChecked)
                                        applicationSettingRepository.SetINISettingInt(siniSetting, uiRemove == 0 ? 0 : 2);
                                }
                            }
                        });
                    }
                    bGo = uiRemove != 0;
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }
            return bGo;
        }
    } 
}
