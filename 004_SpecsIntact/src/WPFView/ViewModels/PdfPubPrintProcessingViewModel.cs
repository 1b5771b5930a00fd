/*
 * Holds the PDF publishing options of a print-processing dialog and keeps their checked and
 * enabled states consistent with each other, with the selected project and with the available
 * printers. Most options are a Checked/Enabled property pair. Checked setters usually set
 * Parent.ResetEnabled, and several Enabled setters override the requested value using other state.
 * Parent links this model to the printer list, the print-process repository and the sibling
 * section, reports and Word view models, and most setters read it without a null check, so it
 * needs to be assigned first. InitializeSettings runs the dependency checks in order, and turning
 * publishing on or off cascades through CheckDependencies and EnablePDFOptions into every Enabled
 * setter.
 */
using Microsoft.Win32;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// Setters return early when the value is unchanged, which stops cross-model updates (for
    /// example with the Word view model) from re-entering endlessly.
    /// </summary>
    public class PdfPubPrintProcessingViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region Private Fields

        private IApplicationSettingRepository applicationSettingRepository;
        /// <summary>
        /// Shows every message box raised by this model, passing this model as the owner.
        /// </summary>
        private IDialogService dialogService;

        private bool publishToPDFChecked;
        private bool publishToPDFEnabled;
        private bool savePDFChecked;
        private bool savePDFEnabled;
        private string pdfSubFolder;
        private string pdfExternalCopyFolder;
        private string originalPDFSubFolder;
        private bool retainPDFChecked;
        private bool retainPDFEnabled;
        private bool copyPDFToFolderChecked;
        private bool copyPDFToFolderEnabled;
        private bool bookmarkSectionsChecked;
        private bool bookmarkSectionsEnabled;
        private bool numberToBookmarkChecked;
        private bool numberToBookmarkEnabled;
        private bool numberToTableChecked;
        private bool numberToTableEnabled;
        private bool combineSectionsChecked;
        private bool combineSectionsEnabled;
        private bool isIncludeProject;
        private bool isIncludeProjectEnabled;
        private bool isSeparatePDF;
        private bool ghostScriptChecked;
        private bool ghostScriptEnabled;
        private int publishingProgress;
        private string savePDFToolTip;

        private RelayCommand browseForExternalFolder;

        /// <summary>
        /// Owning print-processing model, reached through Parent; it supplies Printers,
        /// DefaultPrinter, PrintProcessRepository, ResetEnabled and the sibling view models.
        /// </summary>
        private PrintProcessingViewModel parent;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// Builds a new settings repository and resolves the dialog service from ServiceLocator.
        /// </summary>
        public PdfPubPrintProcessingViewModel() : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>()) { }

        public PdfPubPrintProcessingViewModel(IApplicationSettingRepository applicationSettingRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;

            // Goes through the property, so a PublishingProgress change notification is raised
            // during construction.
            PublishingProgress = 0;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// The getter is private, so only this class reads Parent; assigning it raises no change
        /// notification.
        /// </summary>
        public PrintProcessingViewModel Parent
        {
            private get { return parent; }
            set
            {
                if (parent == value)
                    return;
                parent = value;
            }
        }

        Project selectedProject;
        public Project SelectedProject
        {
            get { return selectedProject; }
            set
            {
                if (selectedProject == value)
                    return;
                selectedProject = value;

                OnPropertyChanged("SelectedProject");
            }
        }

        /// <summary>
        /// Three-state: null when no project is selected, true when SelectedProject is a Job, false
        /// for any other project type.
        /// </summary>
        public bool? IsJob
        {
            get
            {
                bool? ret = null;
                if (SelectedProject != null)
                    ret = SelectedProject is Job;
                return ret;
            }
        }

        public ObservableCollection<Template> TemplateList { get; set; }

        /// <summary>
        /// When Parent is null the whole setter is skipped, including the change notification.
        /// </summary>
        public bool PublishToPDFChecked
        {
            get { return publishToPDFChecked; }
            set
            {
                if (Parent != null)
                {
                    if (publishToPDFChecked == value)
                        return;

                    // Called with null, the repository query decides whether the current printer
                    // is a PDF printer. When publishing is requested and it is not, the default
                    // printer is switched to the first PDF printer present in Parent.Printers,
                    // tried in the fixed order of the three repository getters.
                    if (value == true && !Parent.PrintProcessRepository.IsPDFPrinter(null))
                    {
                        if (Parent.Printers.Contains(Parent.PrintProcessRepository.GetSIPDFPrinter()))
                            Parent.DefaultPrinter = Parent.PrintProcessRepository.GetSIPDFPrinter();
                        else if (Parent.Printers.Contains(Parent.PrintProcessRepository.GetAdobePDF()))
                            Parent.DefaultPrinter = Parent.PrintProcessRepository.GetAdobePDF();
                        else if (Parent.Printers.Contains(Parent.PrintProcessRepository.GetAdobeDistiller()))
                            Parent.DefaultPrinter = Parent.PrintProcessRepository.GetAdobeDistiller();
                    }

                    // True is stored only if the repository reports a PDF printer after the switch
                    // attempt. Example: with no PDF printer installed, a request for true leaves
                    // the field false, and the notification below makes the bound checkbox read
                    // false again.
                    if (value == false || Parent.PrintProcessRepository.IsPDFPrinter(null))
                        publishToPDFChecked = value;

                    // Refreshes the action button label first, then enables or disables the
                    // dependent options to match the new state.
                    ButtonText_Change();

                    CheckDependencies();

                    Parent.ResetEnabled = true;

                    OnPropertyChanged("PublishToPDFChecked");
                }
            }
        }

        public bool PublishToPDFEnabled
        {
            get { return publishToPDFEnabled; }
            set
            {
                if (publishToPDFEnabled == value)
                    return;

                publishToPDFEnabled = value;

                OnPropertyChanged("PublishToPDFEnabled");
            }
        }

        public bool SavePDFChecked
        {
            get { return savePDFChecked; }
            set
            {
                if (savePDFChecked == value)
                    return;

                // Only a Job project can have saving checked; any other project type, or no
                // project, stores false whatever was requested.
                if (SelectedProject != null && IsJob == true)
                    savePDFChecked = value;
                else
                    savePDFChecked = false;

                Parent.ResetEnabled = true;

                OnPropertyChanged("SavePDFChecked");
            }
        }

        public bool SavePDFEnabled
        {
            get { return savePDFEnabled; }
            set
            {
                if (savePDFEnabled == value)
                    return;

                // With no project selected the stored value is left as it is, but the notification
                // below is still raised.
                if (SelectedProject != null)
                {
                    if (IsJob == true)
                        savePDFEnabled = value;
                    else
                        savePDFEnabled = false;
                }

                OnPropertyChanged("SavePDFEnabled");
            }
        }

        public bool RetainPDFChecked
        {
            get { return retainPDFChecked; }
            set
            {
                if (retainPDFChecked == value)
                    return;

                retainPDFChecked = value;

                Parent.ResetEnabled = true;

                OnPropertyChanged("RetainPDFChecked");
            }
        }

        public bool RetainPDFEnabled
        {
            get { return retainPDFEnabled; }
            set
            {
                if (retainPDFEnabled == value)
                    return;

                retainPDFEnabled = value;

                OnPropertyChanged("RetainPDFEnabled");
            }
        }

        public bool CopyPDFToFolderChecked
        {
            get { return copyPDFToFolderChecked; }
            set
            {
                if (copyPDFToFolderChecked == value)
                    return;

                copyPDFToFolderChecked = value;

                Parent.ResetEnabled = true;

                OnPropertyChanged("CopyPDFToFolderChecked");
            }
        }

        public bool CopyPDFToFolderEnabled
        {
            get { return copyPDFToFolderEnabled; }
            set
            {
                if (copyPDFToFolderEnabled == value)
                    return;

                copyPDFToFolderEnabled = value;

                OnPropertyChanged("CopyPDFToFolderEnabled");
            }
        }

        public bool BookmarkSectionsChecked
        {
            get { return bookmarkSectionsChecked; }
            set
            {
                if (bookmarkSectionsChecked == value)
                    return;

                bookmarkSectionsChecked = value;

                CheckBookmarkSectionsDependencies();

                Parent.ResetEnabled = true;

                OnPropertyChanged("BookmarkSectionsChecked");
            }
        }

        public bool BookmarkSectionsEnabled
        {
            get { return bookmarkSectionsEnabled; }
            set
            {
                if (bookmarkSectionsEnabled == value)
                    return;

                bookmarkSectionsEnabled = value;

                OnPropertyChanged("BookmarkSectionsEnabled");
            }
        }

        public bool NumberToBookmarkChecked
        {
            get { return numberToBookmarkChecked; }
            set
            {
                if (numberToBookmarkChecked == value)
                    return;

                numberToBookmarkChecked = value;

                Parent.ResetEnabled = true;

                OnPropertyChanged("NumberToBookmarkChecked");
            }
        }

        public bool NumberToBookmarkEnabled
        {
            get { return numberToBookmarkEnabled; }
            set
            {
                if (numberToBookmarkEnabled == value)
                    return;

                // Can become true only while BookmarkSectionsChecked is set, so
                // EnablePDFOptions(true) still leaves numbering disabled when bookmarks are off.
                if (value == true && BookmarkSectionsChecked)
                    numberToBookmarkEnabled = true;
                else
                    numberToBookmarkEnabled = false;

                OnPropertyChanged("NumberToBookmarkEnabled");
            }
        }

        public bool NumberToTableChecked
        {
            get { return numberToTableChecked; }
            set
            {
                if (numberToTableChecked == value)
                    return;

                numberToTableChecked = value;

                Parent.ResetEnabled = true;

                OnPropertyChanged("NumberToTableChecked");
            }
        }

        public bool NumberToTableEnabled
        {
            get { return numberToTableEnabled; }
            set
            {
                if (numberToTableEnabled == value)
                    return;

                // Needs all three conditions: the requested value is true, bookmarks are checked,
                // and at least one of the three section or combine choices is checked on the
                // reports view model. Otherwise it is forced to false.
                if (value == true && BookmarkSectionsChecked && (Parent.ReportsPrintProcessingVM.SectionWithScopeChecked || Parent.ReportsPrintProcessingVM.SectionWithoutScopeChecked || Parent.ReportsPrintProcessingVM.CombineSectionsChecked))
                    numberToTableEnabled = true;
                else
                    numberToTableEnabled = false;

                OnPropertyChanged("NumberToTableEnabled");
            }
        }

        public bool CombineSectionsChecked
        {
            get { return combineSectionsChecked; }
            set
            {
                if (combineSectionsChecked == value)
                    return;

                combineSectionsChecked = value;

                // Updates IsIncludeProjectEnabled and may force section printing on before
                // ResetEnabled and the notification.
                CheckCombineSectionsDependencies();

                Parent.ResetEnabled = true;
                OnPropertyChanged("CombineSectionsChecked");

                // Mirrors this choice onto the Word view model's combine option, but only while
                // that option is enabled there.
                if (Parent != null && Parent.WordPrintProcessingVM != null && Parent.WordPrintProcessingVM.CombineAllConvertedEnabled)
                {
                    if (CombineSectionsChecked)
                        Parent.WordPrintProcessingVM.CombineAllConvertedChecked = true;
                    else
                        Parent.WordPrintProcessingVM.CombineAllConvertedChecked = false;
                }
            }
        }

        public bool CombineSectionsEnabled
        {
            get { return combineSectionsEnabled; }
            set
            {
                if (combineSectionsEnabled == value)
                    return;

                // Before the enabled flag is stored, the checked state is pulled from the Word
                // view model. That assignment can run CheckCombineSectionsDependencies and show
                // its message box.
                if (Parent != null && Parent.WordPrintProcessingVM != null)
                    CombineSectionsChecked = Parent.WordPrintProcessingVM.CombineAllConvertedChecked;

                combineSectionsEnabled = value;

                OnPropertyChanged("CombineSectionsEnabled");
            }
        }

        public bool IsIncludeProject
        {
            get { return isIncludeProject; }
            set
            {
                if (isIncludeProject == value)
                    return;

                isIncludeProject = value;

                // Only while the option is enabled is the value pushed to the Word
                // table-of-contents option. The inequality test means a value the Word model
                // echoes back finds the two already equal and is not pushed again.
                if (IsIncludeProjectEnabled && Parent != null)
                {
                    if (Parent.WordPrintProcessingVM != null && Parent.WordPrintProcessingVM.IncludeTOCWordEnabled && IsIncludeProject != Parent.WordPrintProcessingVM.IncludeTOCWordChecked)
                        Parent.WordPrintProcessingVM.IncludeTOCWordChecked = value;

                    Parent.ResetEnabled = true;
                }

                OnPropertyChanged("IsIncludeProject");
            }
        }

        public bool IsIncludeProjectEnabled
        {
            get { return isIncludeProjectEnabled; }
            set
            {
                if (isIncludeProjectEnabled == value)
                    return;

                // Enabled only when requested, when sections are combined, and when a
                // project-level choice (with or without scope) is checked on the reports view
                // model.
                if (value == true && CombineSectionsChecked && (Parent.ReportsPrintProcessingVM.ProjectWithScopeChecked || Parent.ReportsPrintProcessingVM.ProjectWithoutScopeChecked))
                    isIncludeProjectEnabled = true;
                else
                    isIncludeProjectEnabled = false;

                OnPropertyChanged("IsIncludeProjectEnabled");
            }
        }

        public bool IsSeparatePDF
        {
            get { return isSeparatePDF; }
            set
            {
                if (isSeparatePDF == value)
                    return;

                isSeparatePDF = value;

                // This is the only Checked setter here that tests Parent before setting
                // ResetEnabled.
                if (Parent != null)
                    Parent.ResetEnabled = true;

                OnPropertyChanged("IsSeparatePDF");
            }
        }

        public bool GhostScriptChecked
        {
            get { return ghostScriptChecked; }
            set
            {
                if (ghostScriptChecked == value)
                    return;

                // Turning this on needs the repository's own PDF printer in the printer list. If
                // it is there, it becomes the default printer. If not, a message is shown and the
                // request is turned into false.
                if(value == true && Parent!=null && Parent.Printers!=null)
                {
                    if (Parent.Printers.Contains(Parent.PrintProcessRepository.GetSIPDFPrinter()))
                        Parent.DefaultPrinter = Parent.PrintProcessRepository.GetSIPDFPrinter();
                    else
                    {
                        dialogService.ShowMessageBox(this, "SpecsIntact cannot use Ghostscript without the SpecsIntact PDF printer.  You may need to reinstall SpecsIntact and select the option to install SpecsIntact PDF printing.", "SpecsIntact PDF Required", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        value = false;
                    }
                }

                // The early-return test above compared the requested value. A true request forced
                // to false still stores false and notifies, so the checkbox shows unchecked again.
                ghostScriptChecked = value;

                Parent.ResetEnabled = true;

                OnPropertyChanged("GhostScriptChecked");
            }
        }

        public bool GhostScriptEnabled
        {
            get { return ghostScriptEnabled; }
            set
            {
                if (ghostScriptEnabled == value)
                    return;

                ghostScriptEnabled = value;

                OnPropertyChanged("GhostScriptEnabled");
            }
        }

        /// <summary>
        /// Has no equality check, so every assignment raises a notification, even the same value.
        /// </summary>
        public int PublishingProgress
        {
            get { return publishingProgress; }
            set
            {
                publishingProgress = value;

                OnPropertyChanged("PublishingProgress");
            }
        }

        public string PDFSubFolder
        {
            get { return pdfSubFolder; }
            set
            {
                // Accepted when the project is a Job or no project is selected (IsJob null), and
                // ignored for other project types. The notification is raised either way.
                if (IsJob != false)
                    pdfSubFolder = value;
                NotifyPropertyChanged(() => PDFSubFolder);
            }
        }

        public string OriginalPDFSubFolder
        {
            get { return originalPDFSubFolder; }
            // Plain storage with no change notification.
            set { originalPDFSubFolder = value; }
        }

        public string PDFExternalCopyFolder
        {
            get { return pdfExternalCopyFolder; }
            set
            {
                if (pdfExternalCopyFolder != value)
                {
                    pdfExternalCopyFolder = value;

                    OnPropertyChanged("PDFExternalCopyFolder");
                }
            }
        }

        public string SavePDFTooltip
        {
            get { return savePDFToolTip; }
            set
            {
                if (savePDFToolTip == value)
                    return;

                savePDFToolTip = value;

                NotifyPropertyChanged(() => SavePDFTooltip);
            }
        }

        public RelayCommand BrowseForExternalFolder
        {
            get
            {
                // Created on first read and cached for later reads.
                return browseForExternalFolder
                    ?? (browseForExternalFolder = new RelayCommand(() => ShowFolderBrowser()));
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Order matters. Publishing is enabled first. For a non-Job project, saving is then
        /// cleared and disabled. The bookmark and combine checks follow and may force section
        /// printing on. CheckDependencies runs last and settles the printer-dependent enabled
        /// states.
        /// </summary>
        public void InitializeSettings()
        {
            PublishToPDFEnabled = true;

            CheckPDFSubfolderDependencies();
            CheckBookmarkSectionsDependencies();
            CheckCombineSectionsDependencies();
            CheckDependencies();
        }

        /// <summary>
        /// Picks one of four labels. IsFromProcessed chooses between the plain form and the
        /// "Process &amp; ..." form, and "Publish" is used when either PDF or Word publishing is
        /// checked, otherwise "Print".
        /// </summary>
        public void ButtonText_Change()
        {
            if (Parent != null)
            {
                if (Parent.IsFromProcessed)
                    Parent.ButtonText = ((PublishToPDFChecked == true || (parent.WordPrintProcessingVM!=null && parent.WordPrintProcessingVM.PublishToWordChecked == true)) ? "Publish" : "Print");
                else
                    Parent.ButtonText = ((PublishToPDFChecked == true || (parent.WordPrintProcessingVM!=null && parent.WordPrintProcessingVM.PublishToWordChecked == true)) ? "Process & Publish" : "Process & Print");
            }
        }

        /// <summary>
        /// defaultprinter must not be null, because IsThisPrinterPDF calls Equals on it.
        /// </summary>
        public void CheckForNonPDFPrinterSelected(string defaultprinter)
        {
            bool isPDFPrinter = IsThisPrinterPDF(defaultprinter);
            bool isSIPDFPrinter = false;

            // The repository query with null decides whether the current printer is the
            // repository's own PDF printer, the only printer the GhostScript option accepts.
            if (Parent != null && Parent.PrintProcessRepository.IsSIPDFPrinter(null))
                isSIPDFPrinter = true;

            if (!isSIPDFPrinter)
                GhostScriptChecked = false;

            // Setting publishing true can also switch the default printer. EnablePDFOptions then
            // applies the same flag to every dependent option and rechecks GhostScript.
            PublishToPDFChecked = isPDFPrinter;
            EnablePDFOptions(isPDFPrinter);
        }

        public void ShowFolderBrowser()
        {
            try
            {
                // The browser opens at the current copy folder, or at an empty path when none is
                // set. A null or empty result, or the same folder again, is treated as no change.
                string folder = new SIExtendWrapper().BrowseForFolder(String.IsNullOrWhiteSpace(PDFExternalCopyFolder)?String.Empty:PDFExternalCopyFolder,true,false);
                if (!string.IsNullOrEmpty(folder) && PDFExternalCopyFolder != folder)
                {
                    if (Directory.Exists(folder))
                    {
                        if (folder.IsFolderWriteable())
                        {
                            bool chooseFolder = true;
                            // A folder that is not empty is taken only if the user answers Yes;
                            // answering No keeps the previous folder.
                            if(!folder.IsFolderEmpty() && dialogService.ShowMessageBox(this, "This folder is not empty.  Do you still wish to copy PDF files to it?", "Folder Not Empty", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                chooseFolder = false;

                            if(chooseFolder)
                                PDFExternalCopyFolder = folder;
                        }
                        else
                        {
                            dialogService.ShowMessageBox(this,"You do not have permission to write to this folder.  SpecsIntact will not be able to copy files to it.", "Cannot Write to Folder", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, "The folder does not exist.  SpecsIntact will not be able to copy files to it.", "Folder Not Found", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                // Runs after every browse, including a cancelled one, so the copy option is
                // checked exactly when a copy folder is set.
                CopyPDFToFolderChecked = String.IsNullOrEmpty(PDFExternalCopyFolder) ? false : true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Every rule is checked before returning rather than stopping at the first failure, and
        /// any single failure gives false.
        /// </summary>
        public bool Validate()
        {
            bool retValue = true;

            // With no project selected this rule is skipped. For a non-Job project, having saving
            // checked or enabled (the field is read directly) fails validation.
            if (IsJob != null)
            { 
                if(IsJob == false)
                {
                    if (SavePDFChecked || savePDFEnabled)
                        retValue = false;
                }
            }

            // Fails when none of the installed printers has one of the recognized PDF names.
            if (!CheckForPDFPrinters())
                retValue = false;

            // Bookmarking and combining both depend on section files being printed.
            if (BookmarkSectionsChecked && !Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked)
                retValue = false;

            if (CombineSectionsChecked && !Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked)
                retValue = false;

            return retValue;
        }

        #endregion Public Methods

        #region Private Methods
        private void CheckBookmarkSectionsDependencies()
        {
            // Turning bookmarks on asks both numbering options to enable, and each still applies
            // its own gate. Turning them off disables both.
            if (BookmarkSectionsChecked)
            {
                NumberToBookmarkEnabled = true;
                NumberToTableEnabled = true;

                // The message appears only when section printing had to be switched on here.
                if (Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked != true)
                {
                    Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked = true;
                    dialogService.ShowMessageBox(this, "Section files must be printed when bookmarking Sections.  Printing of Sections Selected.", "SpecsIntact", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                NumberToBookmarkEnabled = false;
                NumberToTableEnabled = false;
            }
        }

        private void CheckCombineSectionsDependencies()
        {
            if (CombineSectionsChecked)
            {
                // IsIncludeProjectEnabled still applies its own gate on the reports view model's
                // project choices.
                IsIncludeProjectEnabled = true;

                if (Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked != true)
                {
                    Parent.SectionPrintProcessingVM.PrintProcessSectionsChecked = true;
                    dialogService.ShowMessageBox(this, "Section files must be printed when combining processed files into one document.  Printing of Sections Selected.", "SpecsIntact", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            else
            {
                IsIncludeProjectEnabled = false;
            }
        }

        private void CheckDependencies()
        {
            // With no recognized PDF printer installed, publishing and every dependent option are
            // disabled.
            if (!CheckForPDFPrinters())
            {
                PublishToPDFEnabled = false;
                EnablePDFOptions(false);
            }

            // This branch runs after the printer check above, so the dependent options end up
            // enabled or disabled according to PublishToPDFChecked.
            if (PublishToPDFChecked)
            {
                EnablePDFOptions(true);

                //check to see that a pdf printer is selected -- if not select one
                //Check SpecsIntact then Adobe for PDF printer
                if (Parent != null && !Parent.PrintProcessRepository.IsPDFPrinter(Parent.DefaultPrinter) && Parent.Printers != null)
                {
                    ObservableCollection<string> printers = Parent.Printers;
                    string pdfprinter = string.Empty;
                    int foundpdf = 0;
                    foreach (string prt in printers)
                    {
                        if (prt.Equals("SpecsIntact PDF", StringComparison.OrdinalIgnoreCase))
                        {
                            pdfprinter = "SpecsIntact PDF";
                            foundpdf = 1;
                        }
                        else if (foundpdf != 1 && prt.Equals("Adobe PDF", StringComparison.OrdinalIgnoreCase))
                        {
                            pdfprinter = "Adobe PDF";
                            foundpdf = 2;
                        }
                        else if (foundpdf != 1 && foundpdf != 2 && prt.Equals("Acrobat Distiller", StringComparison.OrdinalIgnoreCase))
                        {
                            pdfprinter = "Acrobat Distiller";
                            foundpdf = 3;
                        }
                    }

                    // The default printer changes only when a recognized name was found.
                    if (pdfprinter != null && pdfprinter != string.Empty)
                        Parent.DefaultPrinter = pdfprinter;
                }
            }
            else
            {
                EnablePDFOptions(false);
            }

            // Always ends by having the reports view model recheck its table-of-contents and
            // section dependencies.
            Parent.ReportsPrintProcessingVM.Check_STOC_And_Sections_Dependencies();
        }

        /// <summary>
        /// False when Parent or its printer list is null or the list is empty. Otherwise true if
        /// any entry has one of the recognized PDF names.
        /// </summary>
        private bool CheckForPDFPrinters()
        {
            bool pdfprinter = false;
            if (Parent != null && Parent.Printers!=null)
            {
                foreach (string prt in Parent.Printers)
                {
                    if (IsThisPrinterPDF(prt))
                        pdfprinter = true;
                }
            }
            return pdfprinter;
        }

        /// <summary>
        /// The option is cleared first, and only while publishing is checked does the wrapper's
        /// check decide whether it becomes enabled again.
        /// </summary>
        private void CheckGhostScript()
        {
            SgmlLibWrapper gswrapper = new SgmlLibWrapper();
            GhostScriptEnabled = false;
            if (PublishToPDFChecked)
            {
                GhostScriptEnabled = gswrapper.CheckForGhostscript();
            }
        }

        /// <summary>
        /// Acts only for a non-Job project. For a Job project, or when no project is selected, the
        /// save options are left unchanged.
        /// </summary>
        private void CheckPDFSubfolderDependencies()
        {
            if (SelectedProject != null && IsJob == false)
            {
                SavePDFChecked = false;
                SavePDFEnabled = false;
            }
        }

        /// <summary>
        /// Matches the whole name without regard to case and with no trimming. Example: "adobe pdf"
        /// matches, but " Adobe PDF" with a leading space does not.
        /// </summary>
        private bool IsThisPrinterPDF(string prtname)
        {
            if (prtname.Equals("SpecsIntact PDF", StringComparison.OrdinalIgnoreCase) ||
                prtname.Equals("Adobe PDF", StringComparison.OrdinalIgnoreCase) ||
                prtname.Equals("Acrobat Distiller", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends one value through every Enabled setter, and each setter applies its own gate, so
        /// true does not enable every option. CombineSectionsEnabled runs before
        /// IsIncludeProjectEnabled, so the include gate sees the combine state just synced from the
        /// Word view model.
        /// </summary>
        private void EnablePDFOptions(bool value)
        {
            SavePDFEnabled = value;
            RetainPDFEnabled = value;
            CopyPDFToFolderEnabled = value;
            BookmarkSectionsEnabled = value;
            NumberToBookmarkEnabled = value;
            NumberToTableEnabled = value;
            CombineSectionsEnabled = value;
            IsIncludeProjectEnabled = value;
            CheckGhostScript();
        }

        #endregion Private Methods
    }
}
