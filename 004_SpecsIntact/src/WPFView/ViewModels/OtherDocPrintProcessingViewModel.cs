/*
 * Prepares the other-documents part of print processing: whether a job's cover page RTF and its SI
 * document templates can be printed, and which documents start selected. Callers set Parent and
 * SelectedProject, then LoadSIDocuments fills SectionList with the job's Template sections.
 * InitializeSettings enables SI document printing from SectionList.Count and checks the cover page
 * file on disk, so calling it before LoadSIDocuments leaves that option disabled.
 * SelectSIDocuments then marks documents whose names match the parent's window parameter sections.
 * The checkbox setters flag ResetEnabled on the parent and need Parent set; the Enabled setters
 * and text properties do not.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

#endregion

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    #region OtherDocPrintProcessingViewModel

    public class OtherDocPrintProcessingViewModel : ViewModelBase
    {
        #region Construction and Initialization
        private IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;
        private PrintProcessingViewModel parent;
        private Project selectedProject;
        private bool printRTFChecked;
        private bool printRTFEnabled;
        private bool printSIDocumentsChecked;
        private bool printSIDocumentsEnabled;
        private bool omitHeaderFooterChecked;
        private string coverPageText;
        private string coverPageToolTip;
        /// <summary>
        /// Used only by LoadSIDocuments to read a job's sections.
        /// </summary>
        private ISectionRepository sectionRepository;

        // Constructor
        public OtherDocPrintProcessingViewModel()
            : this(new ApplicationSettingRepository(), new SectionRepository(), ServiceLocator.Resolve<IDialogService>())
        {

        }

        // Constructor
        public OtherDocPrintProcessingViewModel(IApplicationSettingRepository applicationSettingRepository,
                                                ISectionRepository sectionRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;

            // create the observable collection for the SIDocument objects
            SectionList = new ObservableCollection<Section>();
            this.sectionRepository = sectionRepository;
        }
        #endregion

        #region Properties

        public bool PrintRTFChecked
        {
            get { return printRTFChecked; }
            set
            {
                if (printRTFChecked == value) return;

                printRTFChecked = value;
                // Throws a NullReferenceException if Parent is unset, as do the other checkbox
                // setters.
                parent.ResetEnabled = true;
                OnPropertyChanged("PrintRTFChecked");
            }
        }

        public bool PrintRTFEnabled
        {
            get { return printRTFEnabled; }
            set
            {
                if (printRTFEnabled == value) return;

                printRTFEnabled = value;
                OnPropertyChanged("PrintRTFEnabled");
            }
        }

        public bool PrintSIDocumentsChecked
        {
            get { return printSIDocumentsChecked; }
            set
            {
                if (printSIDocumentsChecked == value) return;

                printSIDocumentsChecked = value;
                this.Parent.ResetEnabled = true;
                OnPropertyChanged("PrintSIDocumentsChecked");
            }
        }

        public bool PrintSIDocumentsEnabled
        {
            get { return printSIDocumentsEnabled; }
            set
            {
                if (printSIDocumentsEnabled == value) return;

                printSIDocumentsEnabled = value;
                OnPropertyChanged("PrintSIDocumentsEnabled");
            }
        }

        public bool OmitHeaderFooterChecked
        {
            get { return omitHeaderFooterChecked; }
            set
            {
                if (omitHeaderFooterChecked == value) return;

                omitHeaderFooterChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("OmitHeaderFooterChecked");
            }
        }

        public Project SelectedProject
        {
            get { return selectedProject; }
            set
            {
                if (selectedProject == value) return;
                selectedProject = value;
                OnPropertyChanged("SelectedProject");
            }
        }


        public string CoverPageText
        {
            get { return this.coverPageText.Denullify(); }
            set
            {
                if (this.coverPageText == value) return;
                this.coverPageText = value;
                this.OnPropertyChanged("CoverPageText");
            }
        }

        public string CoverPageToolTip
        {
            get { return this.coverPageToolTip; }
            set
            {
                if (this.coverPageToolTip == value) return;
                this.coverPageToolTip = value;
                this.OnPropertyChanged("CoverPageToolTip");
            }
        }
        #endregion

        #region Public Properties

        public PrintProcessingViewModel Parent
        {
            get { return parent; }
            set
            {
                if (parent == value) return;

                parent = value;
            }
        }

        /// <summary>
        /// A three-state value: null when no project is selected, true when it is a Job, and false
        /// for any other project type.
        /// </summary>
        public Boolean? IsJob
        {
            get
            {
                Boolean? returnValue = null;

                if (SelectedProject != null)
                {
                    returnValue = SelectedProject is Job;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// The setter raises no notification, so LoadSIDocuments notifies explicitly whenever it
        /// replaces the collection.
        /// </summary>
        public ObservableCollection<Section> SectionList { get; set; }
        public string SelectedSection { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Does nothing when no project is selected, which leaves the previous text and enabled
        /// states in place.
        /// </summary>
        public void InitializeSettings()
        {
            if (this.SelectedProject != null)
            {
                // The text and tooltip are reset on each call before any path is appended, so
                // repeated calls do not keep adding the path.
                CoverPageText = "Print cover page";
                CoverPageToolTip = "Check to print the cover page";

                if (IsJob == true)
                {
                    // Only a HasCoverPage value of exactly 1 enables the cover page option; any
                    // other value disables it.
                    Job selectedJob = (Job)SelectedProject;

                    // is there a cover page for this project?
                    PrintRTFEnabled = (selectedJob.HasCoverPage == 1);

                    // any SI Documents for this project?
                    PrintSIDocumentsEnabled = (SectionList.Count > 0);

                    // cover page RTF is plausible for this project; make sure we actually have one
                    if (PrintRTFEnabled)
                    {
                        // With a SectionsPath of Sections and a CoverPagePath of cover.rtf, the
                        // check is against Sections\cover.rtf, and the label becomes "Print cover
                        // page cover.rtf". If CoverPagePath is rooted, Path.Combine returns it
                        // alone.
                        if (File.Exists(Path.Combine(selectedJob.SectionsPath, selectedJob.CoverPagePath)))
                        {
                            // yep, file is there.
                            CoverPageText += " " + selectedJob.CoverPagePath;
                            CoverPageToolTip += " " + selectedJob.CoverPagePath;
                        }
                        else
                        {
                            // nope; the file isn't there, so we can't print it
                            PrintRTFEnabled = false;
                        }
                    }
                }
                else
                {
                    // not a job, so having a cover page is irrelevant
                    PrintRTFEnabled = false;
                    // Only the enabled states are cleared; any existing checked values are left as
                    // they are.
                    PrintSIDocumentsEnabled = false;
                }
            }
        }

        public void LoadSIDocuments()
        {
            UIHelper.SetBusyState();

            // The old collection is emptied before it is replaced, so anything still bound to the
            // old instance sees it empty.
            SectionList.Clear();

            List<Section> sectionList = new List<Section>();

            // A null or non-job project leaves the list empty, so SectionList becomes an empty
            // collection.
            if ((SelectedProject != null) && (SelectedProject is Job))
            {
                // select only the SI Documents
                List<Section> templateList = this.sectionRepository.GetJobByPath(this.SelectedProject.Path, null, this.SelectedProject.Name, true, true, null, 0, null);
                List<Section> docsList = new List<Section>();
                foreach (Section t in templateList)
                {
                    // Only Template-type sections count as SI documents; all other section types
                    // returned for the job are dropped.
                    if (t.Type == SectionTypes.Template)
                        docsList.Add(t);
                }
                sectionList.AddRange(docsList);
            }

            // A new collection is assigned instead of refilling the old one, so the explicit
            // notification is what makes bindings pick it up.
            SectionList = new ObservableCollection<Section>(sectionList);
            OnPropertyChanged("SectionList");
        }

        public void SelectSIDocuments()
        {
            // Parent and its WindowParameter are dereferenced without null checks, so both must be
            // set before this is called.
            var currentSectionsList = Parent.WindowParameter.Sections;
            // When the window parameter has no Template sections, nothing changes: the checkbox
            // and each section's IsSelected keep their current values.
            if (currentSectionsList.Count(p => p.Type == SectionTypes.Template) > 0)
            {
                // select the documents that are already selected
                this.PrintSIDocumentsChecked = true;
                foreach (Section sec in this.SectionList)
                {
                    // Matching is by Name only. If the current sections are A and B and
                    // SectionList holds A and C, then A becomes selected and C is explicitly
                    // deselected.
                    sec.IsSelected = null != currentSectionsList.FirstOrDefault(doc => doc.Name == sec.Name);
                }
                // Raised again because the setter returns without notifying when
                // PrintSIDocumentsChecked was already true.
                OnPropertyChanged("PrintSIDocumentsChecked");
            }
        }
        #endregion
    }
    #endregion
}
