/*
 * Drives the master reference list panel of a parent reference-processing dialog. The view sets
 * three selection flags, and one ProcessSelectedActionList call then generates, edits or prints
 * the list file for the parent's selected project. Each flag setter re-arms the parent's OK button
 * and restores its "Cancel" text. Each completed action switches the parent back to "Close" with
 * OK disabled. The list path is derived lazily from the parent's selected project, so Parent must
 * be assigned before any flag or path is used. Generate and print log exceptions and show an error
 * dialog instead of throwing.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class MasterReferenceViewModel : ViewModelBase
    {
        private IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;
        private ReferenceProcessingViewModel parent;
        /// <summary>
        /// Cached list file path; once derived or set, it stays fixed until ReflistPath is assigned
        /// again.
        /// </summary>
        private string refListPath;
        private ApplicationSettings applicationSettings;
        private bool generateListSelected;
        private bool printListSelected;
        private bool editListSelected;

        /// <summary>
        /// Convenience constructor for the view: it builds a concrete settings repository and
        /// resolves the dialog service from the ServiceLocator; the other constructor takes both
        /// for injection.
        /// </summary>
        public MasterReferenceViewModel() : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>()) { }

        public MasterReferenceViewModel(IApplicationSettingRepository applicationSettingRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;
            ReferenceProcessingRepository referenceProcessingRepository = new ReferenceProcessingRepository();
        }

        /// <summary>
        /// The getter is private, so only this class reads the parent. The setter raises no change
        /// notification. The flag setters and all three actions dereference Parent without a null
        /// check, so they throw until it is assigned.
        /// </summary>
        public ReferenceProcessingViewModel Parent
        {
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

        public System.Collections.ObjectModel.ObservableCollection<Project> ProjectList { get; set; }

        public bool GenerateListSelected
        {
            get
            {
                return this.generateListSelected;
            }
            set
            {
                if (this.generateListSelected != value)
                {
                    this.generateListSelected = value;
                    // Any change of the flag, on or off, re-enables OK and restores "Cancel". This
                    // undoes the closed state that a completed action leaves behind.
                    Parent.IsOKEnabled = true;
                    Parent.CancelButtonText = "Cancel";
                    OnPropertyChanged("GenerateListSelected");
                }
            }
        }

        public bool PrintListSelected
        {
            get
            {
                return this.printListSelected;
            }
            set
            {
                if (this.printListSelected != value)
                {
                    this.printListSelected = value;
                    Parent.IsOKEnabled = true;
                    Parent.CancelButtonText = "Cancel";
                    OnPropertyChanged("PrintListSelected");
                }
            }
        }

        public bool EditListSelected
        {
            get
            {
                return this.editListSelected;
            }
            set
            {
                if (this.editListSelected != value)
                {
                    this.editListSelected = value;
                    Parent.IsOKEnabled = true;
                    Parent.CancelButtonText = "Cancel";
                    OnPropertyChanged("EditListSelected");
                }
            }
        }

        public string ReflistPath
        {
            get
            {
                // The path is derived only while the field is null or empty, and the result is
                // cached. For example, SectionsPath "C:\M\Sections" gives
                // "C:\M\Sections\master.ref". With no Parent or no selected project, the field
                // stays unset and null or empty is returned, so the next read tries again.
                if (string.IsNullOrEmpty(this.refListPath))
                {
                    if (Parent != null && Parent.SelectedProject != null)
                    {
                        refListPath = Parent.SelectedProject.SectionsPath + "\\master.ref";
                    }
                }

                return this.refListPath;
            }
            set
            {
                if (this.refListPath != value)
                {
                    this.refListPath = value;
                    OnPropertyChanged("ReflistPath");
                }
            }
        }

        public ApplicationSettings AppSettings
        {
            get
            { return applicationSettings; }
            set
            {
                if (applicationSettings != value)
                {
                    applicationSettings = value;
                    this.NotifyPropertyChanged(() => AppSettings);
                }
            }
        }

        /// <summary>
        /// The flags are checked in a fixed priority: generate, then edit, then print. At most one
        /// action runs even if several flags are true, and nothing runs when all are false.
        /// </summary>
        public void ProcessSelectedActionList()
        {
            if (this.GenerateListSelected)
            {
                GenerateReferenceList();
                return;
            }
            if (this.EditListSelected)
            {
                EditReferenceList();
                return;
            }
            if (this.PrintListSelected)
            {
                PrintReferenceList();
            }
        }

        private void GenerateReferenceList()
        {
            // Building proceeds unless an existing list is found and the user declines to
            // overwrite it.
            bool doit = true;
            try
            {
                if (System.IO.File.Exists(this.ReflistPath))
                {
                    if (dialogService.ShowMessageBox(this, String.Format("The reference list for Master {0} already exists.  Do you want to overwrite it?", Parent.SelectedProject.Name), "Overwrite Existing Reference List?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // The old list is deleted before the build is attempted, so a failed build
                        // leaves no list file at all.
                        System.IO.File.Delete(this.ReflistPath);
                    }
                    else
                    {
                        doit = false;
                    }
                }

                if (doit)
                {
                    SIPrntProcWrapper siPrintWrapper = new SIPrntProcWrapper();
                    // The build takes the project's Path with two empty strings for the remaining
                    // arguments. On success the dialog moves to its closed state; on failure it
                    // stays open so the user can retry or pick another action.
                    if (siPrintWrapper.BuildMasterReferenceList(Parent.SelectedProject.Path, string.Empty, string.Empty))
                    {
                        dialogService.ShowMessageBox(this, String.Format("SpecsIntact created a new reference list for Master {0}.", Parent.SelectedProject.Name), "Master Reference List Created", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                        Parent.CancelButtonText = "Close";
                        Parent.IsOKEnabled = false;
                    }
                    else
                    {
                        dialogService.ShowMessageBox(this, String.Format("SpecsIntact was unable to create a new reference list for Master {0}.\n\nPlease verify that the Master contains Sections with References in them, and that you have write acess to the Master.", Parent.SelectedProject.Name), "Master Reference List Not Created", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and reported in a dialog, not rethrown, so the parent
                // dialog stays usable.
                ErrorLog.LogException(ex);
                dialogService.ShowMessageBox(this, "SpecsIntact encountered an unexpected error while attempting to generate the Master reference list.  Please contact SpecsIntact support.", "Error Generating Master Reference List", MessageBoxButton.OK, MessageBoxImage.Error);

            }
        }

        private void EditReferenceList()
        {
            string refFile = string.Empty;
            refFile = this.ReflistPath;
            if (System.IO.File.Exists(refFile))
            {
                // The parent is moved to its closed state before the editor is launched, so OK
                // stays disabled even if the editor fails to open.
                Parent.CancelButtonText = "Close";
                Parent.IsOKEnabled = false;
                if (!Launch.Editor(refFile, null))
                {
                    dialogService.ShowMessageBox(this, String.Format("We apologize, but SpecsIntact encountered an error trying to open the file:\n{0}.\n\nIf this condition recurs, please contact SpecsIntact technical support.", refFile), "Error Opening File", MessageBoxButton.OK, MessageBoxImage.Error);

                }
                // This method has no try/catch, so an exception from the file check or the editor
                // launch propagates to the caller.
                return;
            }
            else
            {
                dialogService.ShowMessageBox(this, String.Format("The reference list for Master {0} does not yet exist.  You might want to select the option to generate it first, and then edit it.", Parent.SelectedProject.Name), "Master Reference File Does Not Exist", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void PrintReferenceList()
        {
            if (System.IO.File.Exists(this.ReflistPath))
            {
                try
                {
                    SgmlLibWrapper sLW = new SgmlLibWrapper();
                    PrintProcessRepository tmpPPR = new PrintProcessRepository();
                    // The print format is read for the project's name and path, with ProjectType.M
                    // as the project type.
                    Common.PRTFORMAT prtFormat = sLW.ReadPrintFormat(Parent.SelectedProject.Name, Parent.SelectedProject.Path, ProjectType.M);

                    // The list is printed with "MasterRef.pdf" as the file name argument and
                    // "|Page {page}|" as the page pattern argument. When this call returns false,
                    // no message is shown and the parent state is left unchanged.
                    if (tmpPPR.PrintSIXMLFile(this.ReflistPath, prtFormat, true, "MasterRef.pdf", "", "", "", "|Page {page}|"))
                    {
                        // A confirmation appears only when the target is not a PDF printer; for a
                        // PDF printer the print call's own result stands alone.
                        if (!tmpPPR.IsPDFPrinter())
                        {
                            dialogService.ShowMessageBox(this, String.Format("SpecsIntact printed the reference list for Master {0}.", Parent.SelectedProject.Name), "Master Reference File Printed", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }

                        Parent.CancelButtonText = "Close";
                        Parent.IsOKEnabled = false;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    dialogService.ShowMessageBox(this, "SpecsIntact encountered an unexpected error while attempting to print the Master Reference list.  Please contact SpecsIntact support.", "Error Printing Master Reference List", MessageBoxButton.OK, MessageBoxImage.Error);

                }
            }
            else
            {
                dialogService.ShowMessageBox(this, String.Format("The reference list for Master {0} does not yet exist.  Please select the option to generate it first, and then print it.", Parent.SelectedProject.Name), "Master Reference File Does Not Exist", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }
}
