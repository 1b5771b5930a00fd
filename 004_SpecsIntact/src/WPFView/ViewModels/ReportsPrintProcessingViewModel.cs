using Lorvavex.Solveno.SIExplorer.Data;
using System.ComponentModel;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// View model for the Print Processing Reports group.
    /// </summary>
    public class ReportsPrintProcessingViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Each option has a Checked field, and some also have an Enabled field. Every setter
        /// returns early when the value does not change, so assigning the current value raises no
        /// notification and leaves Parent.ResetEnabled untouched.
        /// </summary>
        private IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;
        private bool addressVerificationChecked;
        private bool addressVerificationEnabled;
        private bool referenceVerificationChecked;
        private bool referenceVerificationEnabled;
        private bool submittalVerificationChecked;
        private bool submittalVerificationEnabled;
        private bool bracketVerificationChecked;
        private bool sectionVerificationChecked;
        private bool attachmentListChecked;
        private bool referenceLocationListChecked;
        private bool submittalListChecked;
        private bool submittalListEnabled;
        private bool submittalRegisterChecked;
        private bool testRequirementListChecked;
        private bool projectWithScopeChecked;
        private bool projectWithoutScopeChecked;
        private bool includeDivision00Checked;
        private bool includeDivision00Enabled;
        private bool listUnusedDivisionsChecked;
        private bool listUnusedDivisionsEnabled;
        private bool sectionWithScopeChecked;
        private bool sectionWithScopeEnabled;
        private bool sectionWithoutScopeChecked;
        private bool sectionWithoutScopeEnabled;
        private bool combineSectionsChecked;
        private bool combineSectionsEnabled;

        // Command backers
        private RelayCommand selectAllReportOtionsCommand;
        private RelayCommand unSelectAllReportOtionsCommand;

        /// <summary>
        /// Set after construction. Several dependency checks and Validate do nothing while it is
        /// null, and the PTOC label falls back to the project wording.
        /// </summary>
        private PrintProcessingViewModel parent;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsPrintProcessingViewModel"/> class.
        /// </summary>
        public ReportsPrintProcessingViewModel()
            : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportsPrintProcessingViewModel"/> class.
        /// </summary>
        /// <param name="applicationSettingRepository">Repository or service dependency.</param>
        /// <param name="dialogService">Repository or service dependency.</param>
        public ReportsPrintProcessingViewModel(IApplicationSettingRepository applicationSettingRepository, IDialogService dialogService)
        {
            // Fields are assigned directly here, bypassing the setters, so construction never
            // flags a reset on Parent and never runs the dependency checks.
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;
            // These five options start enabled; every other Enabled flag starts false until a
            // dependency check turns it on.
            referenceVerificationEnabled = true;
            submittalVerificationEnabled = true;
            sectionWithScopeEnabled = true;
            sectionWithoutScopeEnabled = true;
            submittalListEnabled = true;
            // All ten report options start unchecked, so the first bindings read SelectAllEnabled
            // as true and UnSelectAllEnabled as false.
            OnPropertyChanged("SelectAllEnabled");
            OnPropertyChanged("UnSelectAllEnabled");
        }

        /// <summary>
        /// Gets the label for the groupbox for the Project Table of Content group.
        /// </summary>
        public string PTOCGroupLabel
        {
            get
            {
                string label = "Project Table of Contents";
                // The label reads through Parent, which is why the Parent setter raises a change
                // for this property.
                if (this.Parent != null && this.Parent.SectionPrintProcessingVM.SelectedProject.IsMaster)
                {
                    label = "Master Table of Contents";
                }

                return label;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Address Verification Checkbox.
        /// </summary>
        public bool AddressVerificationChecked
        {
            get 
            { 
                return addressVerificationChecked; 
            }

            set
            {
                // The equality guard matters for Select All: an option that is already checked
                // raises nothing and does not flag a reset.
                if (addressVerificationChecked == value)
                {
                    return;
                }

                addressVerificationChecked = value;
                if (this.Parent != null)
                {
                    // A real change to a report option makes the parent's reset action available.
                    this.Parent.ResetEnabled = true;
                }

                OnPropertyChanged("AddressVerificationChecked");
                // SelectAllEnabled and UnSelectAllEnabled are computed from the ten report
                // options, so each of those setters raises both names or the buttons would show
                // stale state.
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Address Verification Checkbox.
        /// </summary>
        public bool AddressVerificationEnabled
        {
            get
            {
                return addressVerificationEnabled;
            }

            set
            {
                if (addressVerificationEnabled == value)
                {
                    return;
                }

                addressVerificationEnabled = value;
                OnPropertyChanged("AddressVerificationEnabled");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the reference verification checkbox.
        /// </summary>
        public bool ReferenceVerificationChecked
        {
            get
            {
                return referenceVerificationChecked;
            }

            set
            {
                if (referenceVerificationChecked == value)
                {
                    return;
                }

                referenceVerificationChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                OnPropertyChanged("ReferenceVerificationChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the reference verification checkbox.
        /// </summary>
        public bool ReferenceVerificationEnabled
        {
            get
            {
                return referenceVerificationEnabled;
            }

            set
            {
                if (referenceVerificationEnabled == value)
                {
                    return;
                }

                referenceVerificationEnabled = value;
                OnPropertyChanged("ReferenceVerificationEnabled");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether set the Submittal Verification checkbox.
        /// </summary>
        public bool SubmittalVerificationChecked
        {
            get 
            { 
                return submittalVerificationChecked; 
            }

            set
            {
                if (submittalVerificationChecked == value)
                {
                    return;
                }

                submittalVerificationChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                OnPropertyChanged("SubmittalVerificationChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Submittal Verification checkbox.
        /// </summary>
        public bool SubmittalVerificationEnabled
        {
            get
            {
                return true;
            }

            set
            {
                if (submittalVerificationEnabled == value)
                {
                    return;
                }

                submittalVerificationEnabled = value;
                OnPropertyChanged("SubmittalVerificationEnabled");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Bracket Verification Checkbox.
        /// </summary>
        public bool BracketVerificationChecked
        {
            get
            {
                return bracketVerificationChecked;
            }

            set
            {
                if (bracketVerificationChecked == value)
                {
                    return;
                }

                bracketVerificationChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                OnPropertyChanged("BracketVerificationChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Section Verification checkbox.
        /// </summary>
        public bool SectionVerificationChecked
        {
            get 
            { 
                return sectionVerificationChecked; 
            }

            set
            {
                if (sectionVerificationChecked == value)
                {
                    return;
                }

                sectionVerificationChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                OnPropertyChanged("SectionVerificationChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Attachment List checkbox.
        /// </summary>
        public bool AttachmentListChecked
        {
            get
            {
                return attachmentListChecked;
            }

            set
            {
                if (attachmentListChecked == value)
                {
                    return;
                }

                attachmentListChecked = value;
                OnPropertyChanged("AttachmentListChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Reference List checkbox.
        /// </summary>
        public bool ReferenceLocationListChecked
        {
            get 
            { 
                return referenceLocationListChecked; 
            }

            set
            {
                if (referenceLocationListChecked == value)
                {
                    return;
                }

                referenceLocationListChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                // Runs before this property's own notification, so Reference Verification already
                // shows its forced state when this box updates.
                Check_ReferenceLocationList_Dependencies(value);
                OnPropertyChanged("ReferenceLocationListChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Submittal List checkbox.
        /// </summary>
        public bool SubmittalListChecked
        {
            get 
            { 
                return submittalListChecked; 
            }

            set
            {
                if (submittalListChecked == value)
                {
                    return;
                }

                submittalListChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                OnPropertyChanged("SubmittalListChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Submittal List checkbox.
        /// </summary>
        public bool SubmittalListEnabled
        {
            get
            {
                return submittalListEnabled;
            }

            set
            {
                if (submittalListEnabled == value)
                {
                    return;
                }

                submittalListEnabled = value;
                OnPropertyChanged("SubmittalListEnabled");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Submittal Register checkbox.
        /// </summary>
        public bool SubmittalRegisterChecked
        {
            get 
            { 
                return submittalRegisterChecked; 
            }

            set
            {
                if (submittalRegisterChecked == value)
                {
                    return;
                }

                submittalRegisterChecked = value;
                if (this.Parent != null)
                {
                    this.Parent.ResetEnabled = true;
                }

                Check_SubmittalRegister_Dependencies(value);
                OnPropertyChanged("SubmittalRegisterChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Test Verification checkbox.
        /// </summary>
        public bool TestRequirementListChecked
        {
            get 
            { 
                return testRequirementListChecked; 
            }

            set
            {
                if (testRequirementListChecked == value)
                {
                    return;
                }

                testRequirementListChecked = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("TestRequirementListChecked");
                OnPropertyChanged("SelectAllEnabled");
                OnPropertyChanged("UnSelectAllEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Project Table of Contents With Scope checkbox.
        /// </summary>
        public bool ProjectWithScopeChecked
        {
            get 
            {
                return projectWithScopeChecked; 
            }

            set
            {
                if (projectWithScopeChecked == value)
                {
                    return;
                }

                projectWithScopeChecked = value;
                this.Parent.ResetEnabled = true;
                // Passes the sibling checkbox's current value, so the group reacts to the pair and
                // not only to the box just changed.
                Check_ProjectTableOfContents_Group_Dependencies(value, this.ProjectWithoutScopeChecked);
                // The table of contents options are not among the ten report options, so the
                // Select All pair is not raised here.
                OnPropertyChanged("ProjectWithScopeChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Project Table of Contents Without the Scope checkbox.
        /// </summary>
        public bool ProjectWithoutScopeChecked
        {
            get 
            { 
                return projectWithoutScopeChecked; 
            }

            set
            {
                if (projectWithoutScopeChecked == value)
                {
                    return;
                }

                projectWithoutScopeChecked = value;
                this.Parent.ResetEnabled = true;
                Check_ProjectTableOfContents_Group_Dependencies(this.ProjectWithScopeChecked, value);
                OnPropertyChanged("ProjectWithoutScopeChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Include Division 0 Table of Contents With Scope checkbox.
        /// </summary>
        public bool IncludeDivision00Checked
        {
            get 
            { 
                return includeDivision00Checked; 
            }

            set
            {
                if (includeDivision00Checked == value)
                {
                    return;
                }

                includeDivision00Checked = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("IncludeDivision00Checked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Include Division 0 checkbox.
        /// </summary>
        public bool IncludeDivision00Enabled
        {
            get
            {
                return includeDivision00Enabled;
            }

            set
            {
                if (includeDivision00Enabled == value)
                {
                    return;
                }

                includeDivision00Enabled = value;
                OnPropertyChanged("IncludeDivision00Enabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the List Unused Divisions With Scope checkbox.
        /// </summary>
        public bool ListUnusedDivisionsChecked
        {
            get 
            { 
                return listUnusedDivisionsChecked; 
            }

            set
            {
                if (listUnusedDivisionsChecked == value)
                {
                    return;
                }

                listUnusedDivisionsChecked = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("ListUnusedDivisionsChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the List Unused Divisions checkbox.
        /// </summary>
        public bool ListUnusedDivisionsEnabled
        {
            get
            {
                return listUnusedDivisionsEnabled;
            }

            set
            {
                if (listUnusedDivisionsEnabled == value)
                {
                    return;
                }

                listUnusedDivisionsEnabled = value;
                OnPropertyChanged("ListUnusedDivisionsEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Section Table of Contents With Scope checkbox.
        /// </summary>
        public bool SectionWithScopeChecked
        {
            get 
            { 
                return sectionWithScopeChecked;
            }

            set
            {
                if (sectionWithScopeChecked == value)
                {
                    return;
                }

                sectionWithScopeChecked = value;
                this.Parent.ResetEnabled = true;
                // The sibling's current value is read so both variants together decide the
                // outcome.
                Check_SectionTableOfContents_Group_Dependencies(value, this.SectionWithoutScopeChecked);
                // Runs after the group check so its result wins. For example, with sections
                // printed and Publish to PDF checked, the group check enables Combine Sections,
                // then this call checks it and locks it.
                Check_STOC_And_Sections_Dependencies(); 
                OnPropertyChanged("SectionWithScopeChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the section with scope checkbox.
        /// </summary>
        public bool SectionWithScopeEnabled
        {
            get
            {
                return sectionWithScopeEnabled;
            }

            set
            {
                if (sectionWithScopeEnabled == value)
                {
                    return;
                }

                sectionWithScopeEnabled = value;
                OnPropertyChanged("SectionWithScopeEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether set the Section Table of Contents Without Scope checkbox.
        /// </summary>
        public bool SectionWithoutScopeChecked
        {
            get
            {
                return sectionWithoutScopeChecked;
            }

            set
            {
                if (sectionWithoutScopeChecked == value)
                {
                    return;
                }

                sectionWithoutScopeChecked = value;
                this.Parent.ResetEnabled = true;
                Check_SectionTableOfContents_Group_Dependencies(this.SectionWithScopeChecked, value);
                Check_STOC_And_Sections_Dependencies();
                OnPropertyChanged("SectionWithoutScopeChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the section without scope is enbled.
        /// </summary>
        public bool SectionWithoutScopeEnabled
        {
            get
            {
                return sectionWithoutScopeEnabled;
            }

            set
            {
                if (sectionWithoutScopeEnabled == value)
                {
                    return;
                }

                sectionWithoutScopeEnabled = value;
                OnPropertyChanged("SectionWithoutScopeEnabled");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to combine sections.
        /// </summary>
        public bool CombineSectionsChecked
        {
            get 
            { 
                return combineSectionsChecked;
            }
            
            set
            {
                if (combineSectionsChecked == value)
                {
                    return;
                }

                combineSectionsChecked = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("CombineSectionsChecked");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to combine sections is enabled.
        /// </summary>
        public bool CombineSectionsEnabled
        {
            get
            {
                return combineSectionsEnabled;
            }

            set
            {
                if (combineSectionsEnabled == value)
                {
                    return;
                }

                combineSectionsEnabled = value;
                OnPropertyChanged("CombineSectionsEnabled");
            }
        }

        /// <summary>
        /// Gets if SelectAll button is enabled.
        /// </summary>
        public bool SelectAllEnabled
        {
            get 
            {
                // True while at least one of the ten report options is unchecked; with nine
                // checked and one clear it is still true. Only the options listed here count.
                return !AddressVerificationChecked ||
                       !ReferenceVerificationChecked ||
                       !SubmittalVerificationChecked || 
                       !BracketVerificationChecked || 
                       !SectionVerificationChecked ||
                       !AttachmentListChecked ||
                       !ReferenceLocationListChecked || 
                       !SubmittalListChecked || 
                       !SubmittalRegisterChecked ||
                       !TestRequirementListChecked;
            }
        }

        /// <summary>
        /// Gets if UnselectAll button is enabled.
        /// </summary>
        public bool UnSelectAllEnabled
        {
            get
            {
                // True while at least one of the ten is checked; it is false only when all ten are
                // clear.
                return AddressVerificationChecked ||
                       ReferenceVerificationChecked ||
                       SubmittalVerificationChecked ||
                       BracketVerificationChecked ||
                       SectionVerificationChecked ||
                       AttachmentListChecked ||
                       ReferenceLocationListChecked ||
                       SubmittalListChecked ||
                       SubmittalRegisterChecked ||
                       TestRequirementListChecked;
            }
        }

        /// <summary>
        /// Gets or sets an instance of the PrintProcessingViewModel.
        /// </summary>
        public PrintProcessingViewModel Parent
        {
            get
            {
                return parent;
            }

            set
            {
                // Reference comparison; assigning the same parent again raises nothing.
                if (parent == value)
                {
                    return;
                }

                parent = value;
                OnPropertyChanged("PTOCGroupLabel"); // update the PTOC group box label on the UI.
            }
        }

        /// <summary>
        /// Gets an instance of the SelectAllReportOtionsCommand.
        /// </summary>
        public RelayCommand SelectAllReportOtionsCommand
        {
            get
            {
                // Created on first read and cached, so every binding receives the same command
                // instance.
                return selectAllReportOtionsCommand ?? (selectAllReportOtionsCommand = new RelayCommand(this.SelectAllReportOtions));
            }
        }

        /// <summary>
        /// Gets an instance of the UnSelectAllReportOtionsCommand.
        /// </summary>
        public RelayCommand UnSelectAllReportOtionsCommand
        {
            get
            {
                return unSelectAllReportOtionsCommand ?? (unSelectAllReportOtionsCommand = new RelayCommand(this.UnSelectAllReportOtions));
            }
        }

        /// <summary>
        /// Marks all report options for checked.
        /// </summary>
        private void SelectAllReportOtions()
        {
            // Each assignment goes through its setter, so dependencies run and notifications fire
            // per option; options already checked are skipped by the setters' equality guard.
            this.AddressVerificationChecked = true;
            this.ReferenceVerificationChecked = true;
            this.SubmittalVerificationChecked = true;
            this.BracketVerificationChecked = true;
            this.SectionVerificationChecked = true;
            this.AttachmentListChecked = true;
            // Checking this option would also force Reference Verification on and lock it, which
            // is already on by this point.
            this.ReferenceLocationListChecked = true;
            this.SubmittalListChecked = true;
            this.SubmittalRegisterChecked = true;
            this.TestRequirementListChecked = true;
        }

        /// <summary>
        /// Marks all report options for unchecked.
        /// </summary>
        private void UnSelectAllReportOtions()
        {
            this.AddressVerificationChecked = false;
            // Cleared through its setter even while disabled. The Reference Location List change
            // below re-enables it, so both end unchecked and enabled.
            this.ReferenceVerificationChecked = false;
            this.SubmittalVerificationChecked = false;
            this.BracketVerificationChecked = false;
            this.SectionVerificationChecked = false;
            this.AttachmentListChecked = false;
            this.ReferenceLocationListChecked = false;
            this.SubmittalListChecked = false;
            this.SubmittalRegisterChecked = false;
            this.TestRequirementListChecked = false;
        }

        /// <summary>
        /// Enables/disables document detail options, like addresses, submittals etc.
        /// </summary>
        public void Check_Reports_Group_Dependencies()
        {
            // Needs the section view model to learn what the selected document contains; without
            // it nothing changes.
            if (this.Parent != null && this.Parent.SectionPrintProcessingVM != null)
            {
                // Enable/disable depending on addresses 
                this.AddressVerificationEnabled = this.Parent.SectionPrintProcessingVM.HasAddressesesSection;

                // Disable/uncheck if there are no submittals.
                if (!this.Parent.SectionPrintProcessingVM.HasSubmittalsSection)
                {
                    // Unchecked before it is disabled so a disabled Submittal List is never left
                    // checked. This branch only turns the option off; when a submittals section
                    // exists its current state is left as it is.
                    this.SubmittalListChecked = false;
                    this.SubmittalListEnabled = false; 
                }
            }
        }

        /// <summary>
        /// Checks the reference location list dependencies.
        /// </summary>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        private void Check_ReferenceLocationList_Dependencies(bool isChecked)
        {
            // Checking the location list forces Reference Verification on and locks it. Unchecking
            // only unlocks it; Reference Verification stays checked until cleared separately.
            if (isChecked)
            {
                this.ReferenceVerificationChecked = true;

                // (Verification/List interdependency.)
                this.ReferenceVerificationEnabled = false;
            }
            else
            {
                this.ReferenceVerificationEnabled = true;
            }
        }

        /// <summary>
        /// Checks the submittal register dependencies.
        /// </summary>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        private void Check_SubmittalRegister_Dependencies(bool isChecked)
        {
        }

        /// <summary>
        /// Checks the ptoc group dependencies.
        /// </summary>
        /// <param name="withScope">if set to <c>true</c> [with scope].</param>
        /// <param name="withoutScope">if set to <c>true</c> [without scope].</param>
        private void Check_ProjectTableOfContents_Group_Dependencies(bool withScope, bool withoutScope)
        {
            // Either table of contents variant is enough to turn on the division options here and
            // the related options on the PDF and Word view models.
            if (withScope || withoutScope)
            {
                this.ListUnusedDivisionsEnabled = true;
                this.IncludeDivision00Enabled = true;
                this.Parent.PdfPubPrintProcessingVM.IsIncludeProjectEnabled = true;
                this.Parent.WordPrintProcessingVM.IncludeTOCWordEnabled = true;
            }
            else if (!withScope && !withoutScope)
            {
                // Checked values are cleared before their options are disabled so no hidden option
                // stays selected; these setters also flag Parent.ResetEnabled.
                this.IncludeDivision00Checked = false;
                this.ListUnusedDivisionsChecked = false;
                this.ListUnusedDivisionsEnabled = false;
                this.IncludeDivision00Enabled = false;
                this.parent.PdfPubPrintProcessingVM.IsIncludeProjectEnabled = false;
                this.Parent.WordPrintProcessingVM.IncludeTOCWordEnabled = false;
            }
        }

        /// <summary>
        /// Checks the report group dependencies.
        /// </summary>
        /// <param name="withScope">if set to <c>true</c> [with scope].</param>
        /// <param name="withoutScope">if set to <c>true</c> [without scope].</param>
        private void Check_SectionTableOfContents_Group_Dependencies(bool withScope, bool withoutScope)
        {
            if (this.Parent != null)
            {
                if (withScope || withoutScope)
                {
                    // Either section table of contents variant allows numbering to the table on
                    // the PDF side.
                    this.Parent.PdfPubPrintProcessingVM.NumberToTableEnabled = true;

                    // Enable section tables
                    if (this.Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked)
                    {
                        // Combining is offered only when the sections themselves are printed;
                        // otherwise CombineSectionsEnabled keeps its current value.
                        this.CombineSectionsEnabled = true;
                    }
                }
                else
                {
                    this.Parent.PdfPubPrintProcessingVM.NumberToTableEnabled = false;
                    // Cleared before disabling, in the same way as the project group.
                    this.CombineSectionsChecked = false;
                    this.CombineSectionsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Checks the STOC and sections dependencies.
        /// </summary>
        public void Check_STOC_And_Sections_Dependencies()
        {
            if (this.Parent != null)
            {
                // With no selected tree item, or with neither section table of contents variant
                // checked, there is nothing to combine.
                if ((this.Parent.SectionPrintProcessingVM.SelectedTreeItem == null) || 
                    (!this.SectionWithScopeChecked && !this.SectionWithoutScopeChecked))
                {
                    // Nothing to combine
                    this.CombineSectionsChecked = false;
                    this.CombineSectionsEnabled = false;
                }
                else if (this.SectionWithScopeChecked || this.SectionWithoutScopeChecked)
                {
                    // When sections are not printed this method leaves Combine Sections as it is.
                    if (this.Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked)
                    {
                        // If Publish to PDF or PDF  printer is checked, check combine sections.
                        if (this.Parent.PdfPubPrintProcessingVM.PublishToPDFChecked || this.Parent.PrintProcessRepository.IsPDFPrinter(null))
                        {
                            // PDF output forces combining, so the option is checked and locked.
                            this.CombineSectionsChecked = true;
                            this.CombineSectionsEnabled = false;
                        }
                        else
                        {
                            // Other output lets the user choose, and the current checked value is
                            // kept.
                            this.CombineSectionsEnabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Starts true and can only turn false. A null Parent or section view model, or an
            // IsJob with no value, therefore passes.
            bool allIsOk = true;

            if (Parent != null && Parent.SectionPrintProcessingVM != null)
            {
                // The rules apply only once IsJob holds a value, whether true or false.
                if (Parent.SectionPrintProcessingVM.IsJob.HasValue)
                {
                    // A checked Submittal List fails when submittals are not enabled on the
                    // section side.
                    if (this.SubmittalListChecked && !Parent.SectionPrintProcessingVM.SubmittalsEnabled)
                    {
                        allIsOk = false;
                    }

                    // Submittal Register requires Submittal Verification; for example, register
                    // checked with verification clear returns false.
                    if (this.SubmittalRegisterChecked && !this.SubmittalVerificationChecked)
                    {
                        allIsOk = false;
                    }

                    // When addresses are selected on the section side, Address Verification must
                    // also be checked.
                    if (Parent.SectionPrintProcessingVM.AddressesChecked && !this.AddressVerificationChecked)
                    {
                        allIsOk = false;
                    }
                }
            }

            // Every rule is evaluated, and any single failure gives false. No message is shown
            // from here.
            return allIsOk;
        }
    }
}
