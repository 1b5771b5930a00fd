/*
 * Runs the reconciliation tab of the reference-processing dialog. Four option flags choose an
 * action, and a list of TreeItem reference lists supplies the list file through SelectedReference
 * and ReferencePath. Each option setter calls SelectOption, which re-arms the parent's OK button
 * and preselects a fitting list. For the generate-and-preserve option, SelectOption also hides the
 * "Supplemental Reference" entry and later restores it at its old index. ValidateVM checks that
 * the chosen list exists or offers to build it, and reports problems as FAIL Msg entries.
 * ProcessSelectedActionList then runs the action on the parent's selected project through the
 * reference-processing repository and reports its outcome in dialogs.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ReconciliationReferenceProcViewModel : ViewModelBase
    {

        private ReferenceProcessingViewModel parent;
        IApplicationSettingRepository applicationSettingRepository;
        IReferenceProcessingRepository referenceProcessingRepository;
        private IDialogService dialogService;

        /// <summary>
        /// Path of the list file chosen in ReferenceLists; SelectedReference clears it and then
        /// refills it.
        /// </summary>
        private string referencePath;
        /// <summary>
        /// The "Supplemental Reference" item removed while generate-and-preserve is selected,
        /// together with its former index, so that it can be reinserted at the same position.
        /// </summary>
        private TreeItem saveSuppRefTI;
        private int saveSuppRefNdx;

        private bool isReconcileReferences;
        private bool isRemoveAllReferences;
        private bool isGenerateNewReference;
        private bool isGeneratePreserve;
        private bool removeUnusedReferencesChecked;
        private bool isMasterSelected;
        private bool isListEnabled;

        private ObservableCollection<TreeItem> referenceLists;
        private int selectedReference;
        private string listViewToolTip;
        private string refRecListLabel;

        /// <summary>
        /// Convenience constructor for the view: it builds concrete repositories and resolves the
        /// dialog service from the ServiceLocator.
        /// </summary>
        public ReconciliationReferenceProcViewModel() : this(new ApplicationSettingRepository(), new ReferenceProcessingRepository(), ServiceLocator.Resolve<IDialogService>()) { }

        public ReconciliationReferenceProcViewModel(IApplicationSettingRepository applicationSettingRepository, IReferenceProcessingRepository referenceProcessingRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.referenceProcessingRepository = referenceProcessingRepository;
            this.dialogService = dialogService;
            saveSuppRefTI = null;
            // This initial label matches the text SelectOption sets whenever generate-and-preserve
            // is off.
            refRecListLabel = "Master/Supplemental Reference List to Use";
        }

        /// <summary>
        /// The getter is private and the setter raises no notification. SelectOption, ValidateVM
        /// and ProcessSelectedActionList all dereference Parent, so it must be set before any
        /// option changes.
        /// </summary>
        public ReferenceProcessingViewModel Parent {
            private get
            {
                return this.parent;
            }
            set
            {
                if (this.parent != value)
                {
                    this.parent = value;
                }
            }
        }

        public string ReferencePath
        {
            get
            {
                return this.referencePath;
            }
            set
            {
                if (this.referencePath != value)
                {
                    this.referencePath = value;
                    OnPropertyChanged("ReferencePath");
                }
            }
        }

        public bool IsReconcileReferences
        {
            get
            {
                return this.isReconcileReferences;
            }
            set
            {
                if (this.isReconcileReferences != value)
                {
                    this.isReconcileReferences = value;
                    // SelectOption runs before this property's notification, so bindings already
                    // see the updated list and label. When radio buttons switch, it runs once for
                    // the cleared option and once for the set one, and each run acts on all four
                    // flags as they stand at that moment.
                    SelectOption();
                    OnPropertyChanged("IsReconcileReferences");
                }
            }
        }

        public bool IsRemoveAllReferences
        {
            get
            {
                return this.isRemoveAllReferences;
            }
            set
            {
                if (this.isRemoveAllReferences != value)
                {
                    this.isRemoveAllReferences = value;
                    SelectOption();
                    OnPropertyChanged("IsRemoveAllReferences");
                }
            }
        }

        public bool IsGenerateNewReference
        {
            get
            {
                return this.isGenerateNewReference;
            }
            set
            {
                if (this.isGenerateNewReference != value)
                {
                    this.isGenerateNewReference = value;
                    SelectOption();
                    OnPropertyChanged("IsGenerateNewReference");
                }
            }
        }

        public bool IsGeneratePreserve
        {
            get
            {
                return this.isGeneratePreserve;
            }
            set
            {
                if (this.isGeneratePreserve != value)
                {
                    this.isGeneratePreserve = value;
                    SelectOption();
                    OnPropertyChanged("IsGeneratePreserve");
                }
            }
        }

        public bool RemoveUnusedReferencesChecked
        {
            get
            {
                return this.removeUnusedReferencesChecked;
            }
            set
            {
                if (this.removeUnusedReferencesChecked != value)
                {
                    this.removeUnusedReferencesChecked = value;
                    OnPropertyChanged("RemoveUnusedReferencesChecked");
                }
            }
        }

        public ObservableCollection<TreeItem> ReferenceLists
        {
            get
            {
                return referenceLists;
            }
            set
            {
                if (referenceLists != value)
                {
                    referenceLists = value;
                    OnPropertyChanged("ReferenceLists");
                    // SelectedReferenceName is derived from this collection, so it is re-raised
                    // whenever the collection is replaced.
                    OnPropertyChanged("SelectedReferenceName");
                }
            }
        }
        
        /// <summary>
        /// Index into ReferenceLists
        /// </summary>
        public int SelectedReference {
            get
            {
                return selectedReference;
            }
            set
            {
                if (selectedReference != value)
                {
                    selectedReference = value;
                    // ReferencePath is cleared first, so an index of -1 leaves it empty. A
                    // non-negative index takes the Path of that item.
                    ReferencePath = string.Empty;
                    if (value >= 0 && value <= ReferenceLists.Count)
                    ReferencePath = ReferenceLists[value].Path;
                    OnPropertyChanged("SelectedReference");
                    OnPropertyChanged("SelectedReferenceName");
                }
            }
        }
        public string SelectedReferenceName {
            get
            {
                // Returns an empty string when there is no list, when the list is empty, or when
                // nothing is selected (index -1). Otherwise it returns the selected item's name
                // passed through Denullify.
                if (referenceLists != null && referenceLists.Count > 0 && selectedReference > -1)
                return referenceLists[selectedReference].Name.Denullify(); 
                else
                return string.Empty;
            }
        }

        /// <summary>
        /// In this file the flag is read only to choose "Master" or "Job" in the completion
        /// message.
        /// </summary>
        public bool IsMasterSelected
        {
            get
            {
                return this.isMasterSelected;
            }
            set
            {
                if (this.isMasterSelected != value)
                {
                    this.isMasterSelected = value;
                    OnPropertyChanged("IsMasterSelected");
                }
            }
        }

        public bool IsListEnabled
        {
            get
            {
                return this.isListEnabled;
            }
            set
            {
                if (this.isListEnabled != value)
                {
                    this.isListEnabled = value;
                    OnPropertyChanged("IsListEnabled");
                }
            }
        }

        public string ListViewToolTip
        {
            get
            {
                return this.listViewToolTip;
            }
            set
            {
                if (this.listViewToolTip != value)
                {
                    this.listViewToolTip = value;
                    OnPropertyChanged("ListViewToolTip");
                }
            }
        }

        public string RefRecListLabel
        {
            get
            {
                return this.refRecListLabel;
            }
            set
            {
                if (this.refRecListLabel != value)
                {
                    this.refRecListLabel = value;
                    OnPropertyChanged("RefRecListLabel");
                }
            }
        }

        /// <summary>
        /// Updates the reference list selection whenever one of the processing options changes
        /// </summary>
        void SelectOption()
        {
            // Every option change re-enables the list and unchecks remove-unused before the
            // option-specific rules below adjust them.
            IsListEnabled = true;
            RemoveUnusedReferencesChecked = false;

            try
            {
                // A null Parent or selected project throws here. The catch at the end only logs
                // the exception, so the list stays enabled and no preselection happens.
                Parent.IsOKEnabled = true;
                Parent.CancelButtonText = "Cancel";
                if (IsRemoveAllReferences)
                {
                    IsListEnabled = false;
                    // For remove-all, the list is disabled and the entry named like the selected
                    // project is selected. SingleOrDefault throws when two entries share that
                    // name; that exception is caught and logged.
                    TreeItem ti = ReferenceLists.SingleOrDefault(y => y.Name == Parent.SelectedProject.Name);
                    if (ti != null)
                        SelectedReference = ReferenceLists.IndexOf(ti);
                }

                if (IsGeneratePreserve || IsGenerateNewReference)
                {
                    // Both generate options preselect the entry named "UMRL" when it is present.
                    TreeItem ti = ReferenceLists.SingleOrDefault(y => y.Name == "UMRL");
                    if (ti != null)
                        SelectedReference = ReferenceLists.IndexOf(ti);
                }

                if (IsGeneratePreserve) {
                    TreeItem ti = ReferenceLists.SingleOrDefault(y => y.Name == "Supplemental Reference");
                    if (ti != null)
                    {
                        int ndx = ReferenceLists.IndexOf(ti);
                        if (ndx > -1) {
                            saveSuppRefTI = ti;
                            saveSuppRefNdx = ndx;
                            // Removing the item shifts later indices down by one. The explicit
                            // notifications refresh the list binding and the selected name, and
                            // the label drops "Supplemental".
                            ReferenceLists.RemoveAt(ndx);
                            OnPropertyChanged("ReferenceLists");
                            OnPropertyChanged("SelectedReferenceName");
                            RefRecListLabel = "Master Reference List to Use";
                        }
                    }
                } else {
                    // The saved item is restored only if one was saved and it is not already back
                    // in the list. It is reinserted at its saved index, and the saved reference is
                    // cleared so the next restore does nothing.
                    if (saveSuppRefTI != null && ReferenceLists.IndexOf(saveSuppRefTI) == -1) {
                        ReferenceLists.Insert(saveSuppRefNdx, saveSuppRefTI);
                        saveSuppRefTI = null;
                        OnPropertyChanged("ReferenceLists");
                        OnPropertyChanged("SelectedReferenceName");
                    }
                    RefRecListLabel = "Master/Supplemental Reference List to Use";
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
        }

        /// <summary>
        /// Appends messages to listMsgs and returns true only in two cases. In the first,
        /// reconcile, generate-new or preserve is set, the chosen file exists, and under preserve
        /// it is not the supplemental list. In the second, a missing list other than the UMRL or
        /// the supplemental list is built successfully. For remove-all or no option, it returns
        /// false and adds nothing.
        /// </summary>
        public bool ValidateVM(ref List<Msg> listMsgs)
        {
            bool retVal = false;
            try
            {
                if (IsReconcileReferences || IsGenerateNewReference || IsGeneratePreserve)
                {
                    if (!string.IsNullOrEmpty(ReferencePath))
                    {
                        if (File.Exists(ReferencePath))
                        {
                            retVal = true;
                            if (IsGeneratePreserve && SelectedReferenceName.ToLower() == "supplemental reference") {
                                retVal = false;
                                dialogService.ShowMessageBox(this, "Please choose a reference list OTHER than the Supplemental Reference List.\n\nSpecsIntact will automatically use the Supplemental Reference List to identify any missing references after regenerating Section Reference Articles from a Master list or the UMRL.", "Choose Another Reference File", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                        }
                        else
                        {
                            // The folder of the missing list; it serves both as the location of
                            // the timer file and as the folder in which a replacement list is
                            // built.
                            string refPath = Path.GetDirectoryName(ReferencePath);
                            if (SelectedReferenceName.ToLower() == "umrl") {
                                if (dialogService.ShowMessageBox(this, "Your SI UMRL is missing. SpecsIntact can ask the SI Editor to download a new one, provided the UMRL is your default Editor reference list and the Editor is checking for UMRL updates automatically. These are SpecsIntact's default settings, which you can check on the Reference tab of the Editor's Options dialog, available from the Editor's Tools menu.\n\nDo you want SpecsIntact to ask the Editor to obtain a new UMRL? The Editor would do this the next time it opens, provided that you are using these SI default settings.", "Have Editor Obtain Missing UMRL?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                                    // After a Yes, the file at refPath plus
                                    // Defaults.siUMRLLocalDateFilewithBackslash is deleted when
                                    // present, and the follow-up dialog appears only in that case.
                                    // Either way the method returns false without adding a Msg, so
                                    // processing stops.
                                    string timerFile = refPath + Defaults.siUMRLLocalDateFilewithBackslash;
                                    if (File.Exists(timerFile)) {
                                        File.Delete(timerFile);
                                        dialogService.ShowMessageBox(this, "The SI Editor will offer to download a new UMRL, provided you are using the UMRL as your default Editor reference list, and you are permitting the Editor to check for updates automatically.\n\nConfigure these settings on the Reference tab of the Editor's Options dialog, available from the Editor's Tools menu.", "Run SI Editor to Generate UMRL", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    }
                                }
                                else {
                                    listMsgs.Add(new Msg("SpecsIntact was unable to find the UMRL. SpecsIntact cannot process references without it.", MsgCategory.FAIL));
                                }
                            } else if (dialogService.ShowMessageBox(this, string.Format("You have selected a reference list that does not exist:\n{0}\n\nDo you want to generate it?", ReferencePath), "Generate Reference List?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                if (SelectedReferenceName.ToLower() == "supplemental reference") {
                                    // Switches the parent to its "Supplemental References" tab and
                                    // leaves retVal false. First throws if no tab has that name,
                                    // and the catch below turns that into a FAIL message.
                                    Parent.SelectedTab = Parent.TabList.First(y => y.Name == "Supplemental References");
                                    dialogService.ShowMessageBox(this, "Select the option to generate a new Supplemental Reference List.\n\nIf you have a Master that contains local references you need, use it to generate your new Supplemental Reference List. Otherwise, you can edit the list to manually add your local references.", "Generate Supplemental Reference List", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                else if (!String.IsNullOrEmpty(refPath))
                                {
                                    // The busy cursor is set because building the list can take a
                                    // while. The list is built in the missing list's folder, and
                                    // only success makes validation pass.
                                    UIHelper.SetBusyState();
                                    SIPrntProcWrapper siPrintWrapper = new SIPrntProcWrapper();
                                    if (siPrintWrapper.BuildMasterReferenceList(refPath, string.Empty, string.Empty))
                                    {
                                        retVal = true;
                                    }
                                    else
                                    {
                                        listMsgs.Add(new Msg("SpecsIntact was unable to generate a new reference list. SpecsIntact cannot process references without it.", MsgCategory.FAIL));
                                    }
                                }
                                else
                                {
                                    listMsgs.Add(new Msg("SpecsIntact was unable to generate a new reference list. Please verify that folder for it exists and is accessible.", MsgCategory.FAIL));
                                }
                            }
                            else
                            {
                                listMsgs.Add(new Msg("SpecsIntact cannot process references without a valid reference list.", MsgCategory.FAIL));
                            }
                        }
                    }
                    else
                    {
                        listMsgs.Add(new Msg("Please select a reference list.", MsgCategory.FAIL));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception during validation is logged and turned into a single FAIL message,
                // and the method returns false.
                ErrorLog.LogException(ex);
                listMsgs.Add(new Msg("SpecsIntact encountered an error processing the reference list you specified. Please verify that it exists and that you have access to it.", MsgCategory.FAIL));
            }
            return retVal;
        }

        public bool ProcessSelectedActionList()
        {
            try
            {
                // refAction is chosen in precedence order: reconcile, then generate-new, then
                // remove-all, then preserve. For example, reconcile with remove-unused checked
                // gives 1.
                int refAction = 0;  // refAction to pass to ReconcileReferences
                if (this.IsReconcileReferences)
                {
                    refAction = this.RemoveUnusedReferencesChecked ? 1 /*DELETE*/ : 0 /*PRESERVE*/;
                }
                else if (this.IsGenerateNewReference)
                {
                    refAction = 2 /*CREATE*/;
                }
                else if (this.IsRemoveAllReferences)
                {
                    refAction = 3 /*NONE*/;
                }
                else if (this.IsGeneratePreserve)
                {
                    // 99 marks the preserve path. Because it is greater than 1, the backup prompt
                    // runs. It is never passed to ReconcileReferences, because the preserve branch
                    // passes its own actions 2 and 0.
                    refAction = 99;
                }

                // Remove-all (3) proceeds without a list file. Every other action needs
                // ReferencePath to exist, and otherwise nothing happens and no message is shown.
                if (System.IO.File.Exists(this.ReferencePath) || refAction == 3)
                {
                    bool retVal = true;
                    // Actions 2, 3 and 99 first go through the grandparent's backup prompt, and
                    // processing continues only when PromptToBackupProject returns true. Actions 0
                    // and 1 skip the prompt.
                    if (refAction > 1)
                    {
                        retVal = false;
                        string projTypeName = Parent.SelectedProject.ProjectTypeNoSpace;
                        string projName = Parent.SelectedProject.Name;
                        if (Parent.Parent.PromptToBackupProject(Parent.SelectedProject, new string[] { "Backup\nOpen Backup/Restore dialog first", string.Format("Process references in {0} {1}\nWithout first backing it up", projTypeName, projName), string.Format("Cancel\nDo not process references in {0} {1}", projTypeName, projName) }, string.Format("We recommend that you back up {0} {1} before processing references. Would you like to do this?", projTypeName, projName), string.Format("We recommend that you back up your {0} before proceeding.", projTypeName)))
                        {
                            retVal = true;
                        }
                    }
                    if (retVal == true)
                    {
                        // Monitor process activity
                        UIHelper.SetBusyState();

                        // Starts as WARNING so that, when the preserve branch makes no reconcile
                        // call, the later check against FAIL does not block the completion
                        // message.
                        SIRetVal recRefVal = SIRetVal.WARNING;
                        if (IsGeneratePreserve)
                        {
                            string mstjobLabel = Parent.SelectedProject.ProjectTypeWSpace;  // either "Master " or "Job "
                            string tmpRefListName = "tmpSIMstRef.ref";
                            // The preserve sequence runs in four steps. First a temporary list of
                            // every reference in the Sections folder is built. Then articles are
                            // regenerated from the chosen list with action 2. Next, for jobs, or
                            // for masters when UseSuppRefForMstrGenPreserve is set, the
                            // supplemental list is reconciled with action 0. Finally the remaining
                            // references are reconciled from the temporary list with action 0.
                            if (GenerateProjReferenceList(tmpRefListName))
                            { 
                                string refListFile = Path.Combine(Parent.SelectedProject.SectionsPath, tmpRefListName);
                                if (File.Exists(refListFile)) {
                                    recRefVal = referenceProcessingRepository.ReconcileReferences(Parent.SelectedProject, 2, ReferencePath, "Generating Reference Articles");
                                    if (recRefVal == SIRetVal.FAIL) {
                                        dialogService.ShowMessageBox(this, "SpecsIntact did not complete generating new Reference Articles in " + mstjobLabel + Parent.SelectedProject.Name + ".\n\nThis could be because you canceled or because SpecsIntact encountered an error.", "Could Not Generate Reference Articles", MessageBoxButton.OK, MessageBoxImage.Warning);
                                        retVal = false;
                                    }
                                    else {
                                        UIHelper.SetBusyState();
                                        if (Parent.WPP != null && Parent.WPP.ApplicationSettings != null) {
                                            if (Parent.SelectedProject.IsJob || Parent.WPP.ApplicationSettings.UseSuppRefForMstrGenPreserve) {
                                                // The supplemental list is expected at
                                                // SupplementalFolderPath plus "\supp.ref". The
                                                // result of this pass is ignored, because recRefVal
                                                // comes only from the final pass.
                                                string suppReferenceListPath = Parent.WPP.ApplicationSettings.SupplementalFolderPath + "\\supp.ref";
                                                if (!String.IsNullOrEmpty(suppReferenceListPath) && File.Exists(suppReferenceListPath)) {
                                                    referenceProcessingRepository.ReconcileReferences(Parent.SelectedProject, 0, suppReferenceListPath, "Reconciling - Supplemental References");
                                                }
                                            }
                                        }
                                        recRefVal = referenceProcessingRepository.ReconcileReferences(Parent.SelectedProject, 0, refListFile, "Reconciling - Remaining References");
                                    }
                                    // The temporary list is deleted whether regeneration succeeded
                                    // or failed.
                                    File.Delete(refListFile);
                                }
                            }
                            else {
                                dialogService.ShowMessageBox(this, "SpecsIntact needs to save a list of all references in this " + mstjobLabel + " but was unable to do so.\n\nPlease ensure that you have write access to this " + mstjobLabel + ".", "Error Saving Reference List", MessageBoxButton.OK, MessageBoxImage.Error);
                                retVal = false;
                            }
                        }
                        else {
                            // Reconcile, generate-new and remove-all pass refAction and the chosen
                            // list path straight to the repository.
                            recRefVal = referenceProcessingRepository.ReconcileReferences(Parent.SelectedProject, refAction, ReferencePath);
                        }

                        if (retVal == true && recRefVal != SIRetVal.FAIL)
                        {
                            Parent.IsOKEnabled = false;
                            Parent.CancelButtonText = "Close";
                            // An OK result adds "some Sections in". For example, OK with master
                            // "ABC" gives "Reference processing completed for some Sections in
                            // Master ABC.", and any other non-FAIL result drops that phrase.
                            string msgOut = string.Format("Reference processing completed for {0}{1} {2}.", recRefVal == SIRetVal.OK ? "some Sections in " : string.Empty, IsMasterSelected ? "Master" : "Job", Parent.SelectedProject.Name);
                            dialogService.ShowMessageBox(this, msgOut, "Reference Processing", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown with a hint about open files in the project, not
                // rethrown.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "SpecsIntact encountered an unexpected error while processing references.\n\nPlease ensure that you have no files open in " + Parent.SelectedProject.ProjectTypeWSpace + Parent.SelectedProject.Name + ".", "Error Processing References", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Returns true on every path; the outcome reaches the user only through dialogs and
            // the parent's button state.
            return true;
        }

        /// <summary>
        /// Creates a temporary reference list file in the Sections subfolder that contains
        /// every reference listed in any Section, and another .wky file that SGMLLIB creates while running.
        /// </summary>
        private bool GenerateProjReferenceList(string sRefFile = "tmpSIMstRef.ref")
        {
            // Builds the list in the project's Sections folder under the given name, with a fixed
            // working file name. The working file is deleted after a successful build. A failed
            // build or an exception shows a dialog and returns false, and the caller decides
            // whether to continue.
            bool retVal = false;
            string projTypeStr = Parent.SelectedProject.ProjectTypeNoSpace;
            try
            {
                string sWkyFile = "tmpSIMstRef.wky";
                SIPrntProcWrapper siPrintWrapper = new SIPrntProcWrapper();
                if (siPrintWrapper.BuildMasterReferenceList(Parent.SelectedProject.SectionsPath, sRefFile, sWkyFile)) {
                    retVal = true;
                    string wkyFile = Path.Combine(Parent.SelectedProject.SectionsPath, sWkyFile);
                    if (File.Exists(wkyFile)) {
                        File.Delete(wkyFile);
                    }
                }
                else
                {
                    dialogService.ShowMessageBox(this, "SpecsIntact needs to save a list of all references in this " + projTypeStr + " but was unable to do so.\n\nPlease ensure that you have write access to this " + projTypeStr + ".", "Error Saving Reference List", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "SpecsIntact encountered an unexpected error while attempting to generate a " + projTypeStr + " reference list.\n\nPlease ensure that you have write access to this " + projTypeStr + ".", "Error Saving Reference List", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return retVal;
        }
    }
}
