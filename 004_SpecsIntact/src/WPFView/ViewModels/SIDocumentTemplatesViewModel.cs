/*
 * Backs a dialog that lists Section or SI Document templates and lets the user create, copy, edit,
 * rename and delete them, or add them to the selected project. ParameterInfo must run first: it
 * stores the caller's WindowParameterPasser, whose mode string and selected project drive the
 * title, the repository queries and which child dialog opens. WindowLoaded then fills TemplateList
 * through LoadTemplateList, and the view sends its multi-selection through SelectedItemsList into
 * the selectedTemplates field, which the delete and add paths read. Actions that change files
 * reload the list and switch CancelText to Close, and OpenAddSectionsorAddTemplate closes the
 * dialog, setting AddSectionTemplateSelected in Section mode.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Each bindable setter raises OnPropertyChanged only when the value differs, and also raises
    /// the computed properties that read the changed value.
    /// </summary>
    public class SIDocumentTemplatesViewModel : DialogViewModelBase
    {
        #region --FIELDS--
        /// <summary>
        /// Injected services; the parameterless constructor supplies concrete repositories and the
        /// dialog service registered with ServiceLocator.
        /// </summary>
        private IHelpRepository helpRepository;
        private IDialogService dialogService;
        private ITemplateRepository templateRepository;
        private List<Template> templateList;
        /// <summary>
        /// Caller context stored by ParameterInfo; WinLoaded, ShowHelp and the add, copy, delete
        /// and rename paths dereference it without a null check, so ParameterInfo has to run before
        /// the window loads.
        /// </summary>
        private WindowParameterPasser parentWindowInfo;
        private RelayCommand windowLoaded;
        private RelayCommand showHelpCommand;
        private RelayCommand showNewSIDocumentTemplatesCommand;
        private RelayCommand showCopySIDocumentTemplatesCommand;
        private RelayCommand addTemplateToJobCommand;
        private RelayCommand editTemplateCommand;
        private RelayCommand deleteTemplatesCommand;
        private RelayCommand<object> selectedItemsList;
        private RelayCommand<string> contextMenuCommand;
        private RelayCommand sectionDblClkCommand;
        /// <summary>
        /// Mode string compared exactly against "Section"; any other value, such as "SIDoc", is
        /// handled as the SI Document mode.
        /// </summary>
        private string sectionOrSIDoc;
        /// <summary>
        /// Copied from the caller's parameters; it is a plain field, so CopyEnabled cannot observe
        /// it changing on its own.
        /// </summary>
        private ApplicationSettings appSettings;
        private Template selectedTemplate;
        private string winTitle;
        private string cancelText;
        private bool addSectionTemplateSelected;
        /// <summary>
        /// The view's current multi-selection, replaced as a whole by SelectedTemplateItemsList and
        /// still null until that command has run once.
        /// </summary>
        private List<Template> selectedTemplates;
        /// <summary>
        /// Holds the text form of the system highlight brush, set in WinLoaded.
        /// </summary>
        private string brush1; 
        #endregion
        #region --CONSTRUCTORS--
        /// <summary>
        /// Delegates to the injecting constructor, resolving the dialog service through
        /// ServiceLocator at construction time.
        /// </summary>
        public SIDocumentTemplatesViewModel() : this(new HelpRepository(), new TemplateRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        public SIDocumentTemplatesViewModel(IHelpRepository helpRepository, ITemplateRepository templateRepository,
            IDialogService dialogService)
        {
            this.helpRepository = helpRepository;
            this.templateRepository = templateRepository;
            this.dialogService = dialogService;
        } 
        #endregion
        #region --PROPERTIES--
        public string WinTitle
        {
            get { return winTitle; }
            set
            {
                if (winTitle != value)
                {
                    winTitle = value;
                    OnPropertyChanged("WinTitle");
                }
            }
        }
        /// <summary>
        /// AddButtonToolTip is raised too because its wording switches on this mode.
        /// </summary>
        public string SectionOrSIDoc
        {
            get { return sectionOrSIDoc; }
            set
            {
                if (sectionOrSIDoc != value)
                {
                    sectionOrSIDoc = value;
                    OnPropertyChanged("SectionOrSIDoc");
                    OnPropertyChanged("AddButtonToolTip");
                }
            }
        }
        public List<Template> TemplateList
        {
            get { return templateList; }
            set
            {
                if (templateList != value)
                {
                    templateList = value;
                    OnPropertyChanged("TemplateList");
                }
            }
        }

        /// <summary>
        /// Changing the selection also raises the four computed properties that depend on it, so
        /// bound buttons and the tooltip re-evaluate.
        /// </summary>
        public Template SelectedTemplate
        {
            get { return selectedTemplate; }
            set
            {
                if (selectedTemplate != value)
                {
                    selectedTemplate = value;
                    OnPropertyChanged("SelectedTemplate");
                    OnPropertyChanged("TemplatedIsSelected");
                    OnPropertyChanged("CopyEnabled");
                    OnPropertyChanged("CanAddTemplateToProject");
                    OnPropertyChanged("AddButtonToolTip");
                }
            }
        }
        public bool TemplatedIsSelected=> SelectedTemplate !=null ? true : false;
        /// <summary>
        /// True only with a selection and either no settings or an empty TemplatesFolderPath;
        /// &amp;&amp; binds tighter than ?:, so the whole condition picks true or false.
        /// </summary>
        public bool CopyEnabled => TemplatedIsSelected && (appSettings == null || string.IsNullOrEmpty(appSettings.TemplatesFolderPath)) ? true : false;

        /// <summary>
        /// Needs a selected project in every case; in Section mode that alone is enough, while SI
        /// Document mode also needs a selected template and a project whose IsMaster is false.
        /// Example: SIDoc mode, template selected, master project selected gives false.
        /// </summary>
        public bool CanAddTemplateToProject => (parentWindowInfo != null && parentWindowInfo.SelectedProject != null) 
            && (SectionOrSIDoc == "Section" || (SectionOrSIDoc == "SIDoc" && TemplatedIsSelected && !parentWindowInfo.SelectedProject.IsMaster))
                ? true 
                : false;
        /// <summary>
        /// Outside Section mode the text is built from the selection and project, e.g. a template
        /// named Plan and no project give "Add SI Document Plan to " then a newline and the
        /// Jobs-not-Masters note; ProjectTypeWSpace is joined straight onto the project name.
        /// </summary>
        public string AddButtonToolTip => SectionOrSIDoc != "Section" ? $"Add {"SI Document"}{(SelectedTemplate == null ? string.Empty : $" {SelectedTemplate.Name}")}"
                + $" to {(parentWindowInfo != null && parentWindowInfo.SelectedProject != null ? parentWindowInfo.SelectedProject.ProjectTypeWSpace + parentWindowInfo.SelectedProject.Name : string.Empty)}\n"
                + "You can add SI Document templates to Jobs, but not to Masters." :
        "This will close this dialog and then open the 'Add Sections' Dialog into the 'Templates' tab.";

        /// <summary>
        /// Worded from the mode at the moment it is read.
        /// </summary>
        public string NewButtonToolTip => $"This will open a dialog to create a new {(SectionOrSIDoc == "Section" ? "Section" : "SI document")} template";
        /// <summary>
        /// The getter prefixes an underscore so WPF treats the first letter as the button's access
        /// key; the field keeps the plain word.
        /// </summary>
        public string CancelText
        {
            get { return "_" + cancelText; }
            set
            {
                if (cancelText != value)
                {
                    cancelText = value;
                    OnPropertyChanged("CancelText");
                }
            }
        }
        /// <summary>
        /// Set only by OpenAddSectionsorAddTemplate in Section mode and raises no change
        /// notification.
        /// </summary>
        public bool AddSectionTemplateSelected
        {
            get { return addSectionTemplateSelected; }
            set { addSectionTemplateSelected = value; }
        }
        public string Brush1
        {
            get { return brush1; }
            set
            {
                if (brush1 != value)
                {
                    brush1 = value;
                    OnPropertyChanged("Brush1");
                }
            }
        } 
        #endregion
        #region --COMMANDS--
        /// <summary>
        /// Each command is created on first access and cached, so every binding gets the same
        /// instance.
        /// </summary>
        public RelayCommand ShowHelpCommand { get { return showHelpCommand ?? (showHelpCommand = new RelayCommand(() => ShowHelp())); } }
        public RelayCommand WindowLoaded { get { return windowLoaded ?? (windowLoaded = new RelayCommand(() => WinLoaded())); } }
        public RelayCommand ShowNewSIDocumentTemplatesCommand
        { get { return showNewSIDocumentTemplatesCommand ?? (showNewSIDocumentTemplatesCommand = new RelayCommand(() => ShowNewSIDocumentTemplates())); } }
        public RelayCommand AddTemplateToJobCommand { get { return addTemplateToJobCommand ?? (addTemplateToJobCommand = new RelayCommand(() => OpenAddSectionsorAddTemplate())); } }        
        public RelayCommand EditTemplateCommand { get { return editTemplateCommand ?? (editTemplateCommand = new RelayCommand(() => EditTemplate())); } }
        public RelayCommand ShowCopySIDocumentTemplatesCommand
        { get { return showCopySIDocumentTemplatesCommand ?? (showCopySIDocumentTemplatesCommand = new RelayCommand(() => ShowCopySIDocumentTemplates())); } }
        public RelayCommand DeleteTemplatesCommand { get { return deleteTemplatesCommand ?? (deleteTemplatesCommand = new RelayCommand(() => DeleteTemplates())); } }        
        /// <summary>
        /// Receives the view's selected-items collection as an untyped parameter.
        /// </summary>
        public RelayCommand<object> SelectedItemsList { get { return selectedItemsList ?? (selectedItemsList = new RelayCommand<object>((p) => SelectedTemplateItemsList(p))); } }
        /// <summary>
        /// Receives the clicked menu item's header text, access-key underscores included.
        /// </summary>
        public RelayCommand<string> ContextMenuCommand { get { return contextMenuCommand ?? (contextMenuCommand = new RelayCommand<string>((p) => ContextMenuSelectedItem(p))); } }
        public RelayCommand SectionDblClkCommand
        { get { return sectionDblClkCommand ?? (sectionDblClkCommand = new RelayCommand(() => SectionDblClk())); } } 
        #endregion
        #region --METHODS--
        /// <summary>
        /// Copies mode and settings from the caller; CopyEnabled is raised by hand because
        /// appSettings is a plain field. When BtnClicked is "Properties", JoborMaster compared in
        /// upper case as "SECTION" or "SIDOC" overrides the mode just set.
        /// </summary>
        public void ParameterInfo(WindowParameterPasser p)
        {
            parentWindowInfo = p;
            SectionOrSIDoc = p.SectionorSIDoc;
            appSettings = p.ApplicationSettings;
            OnPropertyChanged("CopyEnabled");
            //If the button clicked was properties
            if (p.BtnClicked == "Properties")
            {
                if (p.JoborMaster.ToUpper() == "SECTION")
                {
                    SectionOrSIDoc = "Section";
                }
                if (p.JoborMaster.ToUpper() == "SIDOC")
                {
                    SectionOrSIDoc = "SIDoc";
                }
            }
        }
        /// <summary>
        /// Picks the help topic from the caller's original SectionorSIDoc rather than the possibly
        /// overridden property, and turns any exception from the help call into an error message
        /// box.
        /// </summary>
        public void ShowHelp()
        {
            ContextHelpID contextID = ContextHelpID.NULL;
            if (parentWindowInfo.SectionorSIDoc != "Section") { contextID = ContextHelpID.Dialog_Templates_SIDocument; } else { contextID = ContextHelpID.Dialog_Templates_Section; }
            try
            {
                helpRepository.ShowHelp(dialogService.GetWindowHandle(this), contextID);
            }
            catch (Exception ex)
            {
                dialogService.ShowMessageBox(this, ex.Message, "Error Showing Help", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Opens the new-template dialog for the current mode with the active working directories;
        /// only a true close result refreshes the list and turns Cancel into Close.
        /// </summary>
        public void ShowNewSIDocumentTemplates()
        {
            WorkingDirectoryRepository workingRepo = new WorkingDirectoryRepository();
            if (SectionOrSIDoc == "Section")
            {
                NewSectionTemplateViewModel vm = new NewSectionTemplateViewModel();
                vm.ParameterInfo(parentWindowInfo);
                vm.WorkingDirectoryList = workingRepo.GetActive();
                dialogService.ShowDialog(this, vm);
                if (vm.WindowCloseResult == true)
                {
                    CancelText = "Close";
                    // The Section refresh filters by the selected project, whereas the SI Document
                    // refresh below passes null for the project.
                    TemplateList = templateRepository.GetAll(parentWindowInfo.SectionorSIDoc, true, parentWindowInfo.SelectedProject);
                }
            }
            else
            {
                NewSIDocTemplateViewModel vm = new NewSIDocTemplateViewModel();
                vm.ParameterInfo(parentWindowInfo);
                vm.WorkingDirectoryList = workingRepo.GetActive();
                dialogService.ShowDialog(this, vm);
                if (vm.WindowCloseResult == true)
                {
                    TemplateList = templateRepository.GetAll(parentWindowInfo.SectionorSIDoc, true, null);
                    CancelText = "Close";
                }
            }
        }
        /// <summary>
        /// In Section mode only the flag is set, while other modes add the selected templates here;
        /// both paths close the dialog with a true result, even when nothing was added.
        /// </summary>
        public void OpenAddSectionsorAddTemplate()
        {
            if (SectionOrSIDoc == "Section")
            {
                {
                    AddSectionTemplateSelected = true;
                }
            }
            else
            {
                AddTemplateToJob();
            }
            OnRequestClose(true);
        }
        /// <summary>
        /// Adds the selected templates to the selected project after ConfirmList drops declined
        /// overwrites; allAdded turns false on the first failing add and never back.
        /// </summary>
        public void AddTemplateToJob()
        {
            bool retCode = true;
            bool allAdded = true;
            List<Template> sectionsToAdd = new List<Template>();
            JobRepository jobRepo = new JobRepository();
            // Reads the list from SelectedItemsList; an empty list adds nothing and skips the
            // overwrite prompts.
            if (selectedTemplates.Count > 0)
            {
                sectionsToAdd = ConfirmList(selectedTemplates);
                // Go through list of checked templates and add to the job sections directory
                foreach (Template template in sectionsToAdd)
                {
                    retCode = jobRepo.AddTemplateToJob(template, parentWindowInfo.SelectedProject);
                    if (!retCode)
                    {
                        allAdded = retCode;
                    }
                }
            }
            // A failure always shows the summary; success shows it only when ConfirmFileOps is on.
            if (!allAdded || parentWindowInfo.ApplicationSettings.ConfirmFileOps)
            {
                string msg = string.Empty;
                string caption = string.Empty;
                MessageBoxImage msgIcon = allAdded ? MessageBoxImage.Asterisk : MessageBoxImage.Hand;
                // With one template left, retCode is that template's own result, e.g. "Template
                // Spec1 successfully added".
                if (sectionsToAdd.Count == 1) // If user selected one section
                {
                    msg = $"Template {sectionsToAdd.FirstOrDefault().Name}" + (retCode ? " successfully" : " not") + " added";
                    caption = allAdded ? "Template Added" : "Template Not Added";
                }
                else // If user selected zero or more than 1 section 
                {
                    // Zero templates also land here: with ConfirmFileOps on, an empty selection
                    // reports "0 Templates successfully copied".
                    msg = allAdded ? $"{sectionsToAdd.Count} Templates successfully copied" : "Not all Templates were copied successfully";
                    caption = allAdded ? "Templates Added" : "Not All Templates Added";
                }
                dialogService.ShowMessageBox(this, msg, caption, MessageBoxButton.OK, msgIcon);
            }
        }
        /// <summary>
        /// Opens the selected template's file in the external editor with no arguments and no owner
        /// window; with no selection nothing happens.
        /// </summary>
        public void EditTemplate()
        {
            if(SelectedTemplate != null)
            {
                string templatePath = SelectedTemplate.Path;
                string arguments = string.Empty; ;
                // Set before launching, so even a failed launch leaves the button reading Close.
                CancelText = "Close";
                if (!Launch.Editor(templatePath, arguments, IntPtr.Zero))
                {
                    dialogService.ShowMessageBox(this, $"We apologize, but SpecsIntact encountered an error trying to open the file:\n{templatePath}.\n\n" +
                          "If this condition recurs, please contact SpecsIntact " + "technical support.",
                          "Error Opening File", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Runs only when the selection has a name and path; the copy dialog gets a fresh parameter
        /// object that carries the template's name and path in the JoborMasterName and
        /// JoborMasterPath slots.
        /// </summary>
        public void ShowCopySIDocumentTemplates()
        {
            if (SelectedTemplate != null && !string.IsNullOrEmpty(SelectedTemplate.Name) && !string.IsNullOrEmpty(SelectedTemplate.Path))
            {
                CopyTemplateViewModel vm = new CopyTemplateViewModel();
                WindowParameterPasser winPP = new WindowParameterPasser();
                winPP.SelectedProject = parentWindowInfo.SelectedProject;
                winPP.JoborMasterName = SelectedTemplate.Name;
                winPP.JoborMasterPath = SelectedTemplate.Path;
                winPP.ApplicationSettings = appSettings;
                if (parentWindowInfo.SectionorSIDoc == "Section") { winPP.SectionorSIDoc = "Section"; } else { winPP.SectionorSIDoc = "SIDoc"; }
                vm.ParameterInfo(winPP);
                WorkingDirectoryRepository workingRepo = new WorkingDirectoryRepository();
                vm.WorkingDirectoryList = workingRepo.GetActive();
                dialogService.ShowDialog(this, vm);
                if (vm.WindowCloseResult == true)
                {
                    TemplateList = templateRepository.GetAll(parentWindowInfo.SectionorSIDoc, true, parentWindowInfo.SelectedProject);
                    CancelText = "Close";
                }
            }
        }
        public void DeleteTemplates()
        {
            // fileList refers to the same list object as selectedTemplates, not a copy.
            List<Template> fileList = selectedTemplates;//Part of what the user has selected
            List<Section> allHitsSel = new List<Section>();//Pass the selected files to this
            bool retCode = true;
            string msg = string.Empty;
            ConfirmSelections dlgResults = ConfirmSelections.NULL;
            // Keeps the button's prior wording unless a delete is confirmed below.
            string lastBtnClicked = CancelText == "Close" ? "Close" : "Cancel";

            //Make the data right:
            if (fileList != null)
            {
                foreach (var item in fileList)
                {
                    // The confirmation dialog works on Section items, so each selected template is
                    // converted with ToSection.
                    allHitsSel.Add(item.ToSection());
                }
            }

            if (fileList != null && fileList.Count > 0)
            {
                string initText = "Are you sure you want to delete the files below?";
                string sTitle = "Confirm Selections to Delete";

                //Confirm Dialog
                string noteText = "Note:  Clicking on a file to unhighlight it will keep it from being deleted.";
                // ConfirmHits may shrink allHitsSel to the items the user left highlighted, and
                // returns OK only on a true close.
                dlgResults = ConfirmHits(sTitle, initText, ref allHitsSel, noteText, parentWindowInfo.SectionorSIDoc == "Section" ? ContextHelpID.Dialog_Templates_Section_Delete : ContextHelpID.Dialog_Templates_SIDocument_Delete);

                if (dlgResults == ConfirmSelections.OK)
                {
                    //Convert to right type for file deletion
                    fileList.Clear();
                    // Because fileList is selectedTemplates, the Clear above also empties the
                    // stored selection; this loop refills it with TemplateList entries whose Path
                    // equals each kept item's Source.
                    foreach (var item in allHitsSel)
                    {
                        fileList.AddRange(TemplateList.Where(t => t.Path == item.Source));
                    }
                    if (fileList != null && fileList.Count > 0)
                    {
                        // Iterates a snapshot; any failed delete marks the whole operation as not
                        // fully successful.
                        foreach (var item in fileList.ToList())
                        {
                            if(!templateRepository.DeleteTemplate(item.Path))
                            {
                                retCode = false;
                            };
                        }
                    }
                    else
                    {
                        // When no kept item matched a listed template, nothing was deleted and the
                        // result counts as a failure.
                        retCode = false;
                    }
                    if (parentWindowInfo.ApplicationSettings.ConfirmFileOps)
                    {
                        msg = String.Empty;
                        if (retCode)
                        {
                            msg = "One Template ";
                            // Example: three successful deletes give "3 Templates successfuly
                            // deleted"; one gives "One Template successfuly deleted".
                            if (fileList.Count > 1)
                            {
                                msg = $"{fileList.Count.ToString()} Templates ";
                            }
                            msg += "successfuly deleted";
                        }
                        else
                        {
                            msg = "Not all Templates were deleted successfuly";
                        }
                        dialogService.ShowMessageBox(this, msg, "Confirm File Operations", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    // After a confirmed delete the button reads Close whatever the outcome.
                    lastBtnClicked = "Close";
                }
            }

            // Reloading also clears every IsSelected flag; a cancelled or empty delete leaves the
            // list untouched.
            if (dlgResults == ConfirmSelections.OK)
            {
                LoadTemplateList();
            }
            CancelText = lastBtnClicked;
        }
        public void ContextMenuSelectedItem(string p)
        {
            try
            {
                // Handle Context Menu command
                p = p.Replace("_", string.Empty);// Delete the underscore to find the correct string to compare with
                // Header strings other than the two cases fall through and do nothing.
                switch (p)
                {
                    case "Rename Template":
                        LoadRenameSIDocumentTemplates();
                        break;
                    case "Open in Windows Explorer":
                        // Starts a process on the folder holding the template file; a missing
                        // selection or any other exception is caught below, logged and reported
                        // with a generic message.
                        Process.Start(System.IO.Path.GetDirectoryName(SelectedTemplate.Path));
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "We apologize, but SpecsIntact encountered an unexpected error, and may not have completed this task.\n\n"
                    + "If SpecsIntact failed to complete it, or if this issue recurs, " + "please contact SpecsIntact support.", "SpecsIntact Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// A double-click on a row behaves exactly like the edit command.
        /// </summary>
        public void SectionDblClk()
        {
            EditTemplate();
        }
        /// <summary>
        /// Rebuilds selectedTemplates from the view's selection and marks each item IsSelected.
        /// </summary>
        public void SelectedTemplateItemsList(object p)
        {
            selectedTemplates = new List<Template>();
            var t = new List<object>(p as IEnumerable<object>);


            // The foreach casts each element to Template, so a non-Template item throws
            // InvalidCastException.
            foreach (Template v in t)
            {
                v.IsSelected = true;
                selectedTemplates.Add(v);
            }
        }       
        #endregion
        #region --PRIVATE-METHODS--

        /// <summary>
        /// Builds the title from mode and project, e.g. Section mode with job A1 gives "Section
        /// Templates for Job A1", then loads the list and resets selection and button text.
        /// </summary>
        private void WinLoaded()
        {
            if (parentWindowInfo.SectionorSIDoc == "Section") { this.WinTitle = "Section Templates"; } else { WinTitle = "SI Document Templates"; }
            if (parentWindowInfo.SelectedProject != null) { WinTitle += parentWindowInfo.SelectedProject.IsJob ? $" for Job {parentWindowInfo.SelectedProject.Name}" : $" for Master {parentWindowInfo.SelectedProject.Name}"; }
            LoadTemplateList();
            // Cleared after loading, which also re-raises the selection-dependent properties.
            SelectedTemplate = null;
            Brush1 = SystemColors.HighlightBrush.ToString();
            CancelText = "Cancel";
        }
        /// <summary>
        /// Thin wrapper that returns the button the user pressed.
        /// </summary>
        private MessageBoxResult MsgBox(string msg, string caption, MessageBoxButton buttons, MessageBoxImage icon)
        {
            return dialogService.ShowMessageBox(this, msg, caption, buttons, icon);
        }

        // Check to see if user has sections selected that are already in the job or master, and confirms the replacements if requested
        private List<Template> ConfirmList(List<Template> selectedTemplates)
        {
            // Starts with every selected template and removes declined ones. For each template
            // whose .tpl already exists in the project's sections folder, the prompt returns
            // (dialog result, applies-to-all).
            bool overwriteAllChecked = false;
            bool isMultiSelect = selectedTemplates.Count > 1;
            List<Template> sectionsToAdd = new List<Template>();

            if (parentWindowInfo.SelectedProject != null)
            {
                // Starts from a full copy so declined conflicts can be removed individually.
                foreach (Template checkboxItem in selectedTemplates) { sectionsToAdd.Add(checkboxItem); }

                foreach (var section in selectedTemplates)
                {
                    // A conflict means a file named after the template with .tpl exists directly
                    // in SectionsPath.
                    if (System.IO.File.Exists(parentWindowInfo.SelectedProject.SectionsPath + "\\" + section.Name + ".tpl"))
                    {
                        var checkBoxItem = section.ToTreeitem();
                        // If the dialog returns no result or no applies-to-all value, the pair is
                        // (false, false) and that template is removed like a decline.
                        KeyValuePair<bool, bool> confirmResults = ConfirmOverwriteWindow(checkBoxItem, checkBoxItem, true, isMultiSelect);
                        overwriteAllChecked = confirmResults.Key;
                        if (!confirmResults.Value)
                        {
                            if (!overwriteAllChecked)
                            {
                                sectionsToAdd.Remove(section);
                            }
                        }
                        else
                        {
                            if (!overwriteAllChecked)
                            {
                                // Declining for all removes this template and every later selected
                                // one whose file exists. Example: selected [A, B, C], with A and C
                                // existing; "no to all" on A leaves only B.
                                sectionsToAdd.RemoveAll(t => selectedTemplates.IndexOf(t) >= selectedTemplates.IndexOf(section)
                                    && System.IO.File.Exists(parentWindowInfo.SelectedProject.SectionsPath + "\\" + t.Name + ".tpl"));
                            }
                            // Once applies-to-all is chosen no further prompts appear; after a
                            // "yes to all" the remaining conflicts stay in the list.
                            break;
                        }
                    }
                }
            }
            return sectionsToAdd;
        }
        /// <summary>
        /// Shows the overwrite prompt, naming the caller's job-or-master label and name, and packs
        /// the dialog result as Key and the applies-to-all choice as Value.
        /// </summary>
        private KeyValuePair<bool, bool> ConfirmOverwriteWindow(TreeItem originalSection, TreeItem newSection, bool isOverwrite, bool isMultiSelect)
        {
            KeyValuePair<bool, bool> retKvPair = new KeyValuePair<bool, bool>(false, false);
            string msg = $"{parentWindowInfo.JoborMaster} {parentWindowInfo.JoborMasterName} already contains a Template {originalSection.Name}, are you sure you want to do this?";
            OverwritePromptViewModel vm = new OverwritePromptViewModel(originalSection, newSection, msg, isOverwrite, isMultiSelect, "Template");
            dialogService.ShowDialog(this, vm);
            if (vm.WindowCloseResult.HasValue)
            {
                if (vm.AffectsAll.HasValue)
                {
                    retKvPair = new KeyValuePair<bool, bool>(vm.WindowCloseResult.Value, vm.AffectsAll.Value);
                }
            }
            return retKvPair;
        }
        /// <summary>
        /// With an empty list no dialog is shown and NULL is returned; on a true close the list
        /// passed by reference is replaced with only the items still selected.
        /// </summary>
        private ConfirmSelections ConfirmHits(string sTitle, string sText, ref List<Section> listSecInit, string noteText, ContextHelpID cHelpId = ContextHelpID.Dialog_Remove_Individual_Files)
        {
            ConfirmSelections dlgResult = ConfirmSelections.NULL;

            if (listSecInit.Count > 0)
            {
                ConfirmSelectionsViewModel vm = new ConfirmSelectionsViewModel(sTitle, sText, noteText, listSecInit, cHelpId, true);
                dialogService.ShowDialog(this, vm);
                if (vm.WindowCloseResult == true)
                {
                    dlgResult = ConfirmSelections.OK;
                    listSecInit = vm.SectionsList.Where(y => y.IsSelected).ToList();
                }
            }
            return dlgResult;
        }
        /// <summary>
        /// Asks for a new name, then renames through a freshly created TemplateRepository rather
        /// than the injected templateRepository.
        /// </summary>
        private void LoadRenameSIDocumentTemplates()
        {
            RenameSIDocViewModel vm = new RenameSIDocViewModel();
            WindowParameterPasser winPP = new WindowParameterPasser();
            ITemplateRepository templateRepo = new TemplateRepository();
            winPP.SelectedProject = parentWindowInfo.SelectedProject;
            winPP.SectionorSIDoc = parentWindowInfo.SectionorSIDoc;
            vm.ParameterInfo(winPP);
            vm.TemplateName = SelectedTemplate.Name;
            vm.WinTitle = parentWindowInfo.SectionorSIDoc == "Section" ? "Rename Section Template" : "Rename SI Document Template";
            dialogService.ShowDialog(this, vm);
            if (vm.WindowCloseResult == true)
            {
                bool renameResult = templateRepo.RenameTemplate(SelectedTemplate.Path, SelectedTemplate.Name, vm.TemplateName);
                if (renameResult)
                {
                    // The list is emptied and reloaded only after a successful rename.
                    TemplateList.Clear();
                    LoadTemplateList();
                }
                if (parentWindowInfo.ApplicationSettings.ConfirmFileOps || !renameResult)//Also show this if it fails so the failure isn't hidden.
                {
                    string msg = renameResult ? "Template successfully renamed."
                        : $"We apologize, but SpecsIntact encountered an error, and was unable to rename the template.  If this recurs, please contact SpecsIntact technical support.";
                    dialogService.ShowMessageBox(this, msg, renameResult ? "Template Renamed" : "Unable to Rename Template",
                        MessageBoxButton.OK, renameResult ? MessageBoxImage.Asterisk : MessageBoxImage.Hand);
                }
            }
        }
        /// <summary>
        /// Fetches templates for the caller's mode and project, then sets the property a second
        /// time with copies of the same items.
        /// </summary>
        private void LoadTemplateList()
        {
            TemplateList = templateRepository.GetAll(parentWindowInfo.SectionorSIDoc, true, parentWindowInfo.SelectedProject);
            // Select runs its side effect lazily, so ToList forces IsSelected to false on each
            // item before the list is assigned.
            TemplateList = TemplateList.Select(c => { c.IsSelected = false; return c; }).ToList();
        } 
        #endregion
    }
}
