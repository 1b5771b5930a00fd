/*
 * Holds the print-option choices for a print-processing dialog as bindable properties. Most
 * setters return early on an unchanged value, store the new one, set ResetEnabled on the parent
 * PrintProcessingViewModel and raise a change notification. IsMetric, IsBoth, IsFromPages and the
 * from/to page numbers skip the parent. Those that touch it dereference the parent field without a
 * null check, so Parent must be assigned before they are changed; only SelectedBorder tolerates a
 * null parent. Validate turns the unit selection and three externally set error flags into a list
 * of messages.
 */
#region Using Directives

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

#endregion

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    #region OptionsPrintProcessingViewModel

    public class OptionsPrintProcessingViewModel : ViewModelBase
    {
        #region Construction and Initialization
        private IApplicationSettingRepository applicationSettingRepository;
        private IDialogService dialogService;

        // Constructor
        public OptionsPrintProcessingViewModel()
            : this(new ApplicationSettingRepository(), ServiceLocator.Resolve<IDialogService>())
        {

        }

        // Constructor
        public OptionsPrintProcessingViewModel(IApplicationSettingRepository applicationSettingRepository, IDialogService dialogService)
        {
            this.applicationSettingRepository = applicationSettingRepository;
            this.dialogService = dialogService;

            // populate the border listbox and select the default
            BorderList = new List<string>() { PrintOpts.tablesUseBordersInSecs, PrintOpts.tablesNoBorders, PrintOpts.tablesthinBordersAll };
            // This assignment works in the constructor only because the SelectedBorder setter
            // checks parent for null; parent is still unset here, so assigning almost any other
            // property in this constructor would throw.
            SelectedBorder = PrintOpts.tablesUseBordersInSecs;

            // Initialize the properties
            this.startingPageNumber = 1;     // Default value
        }
        #endregion

        #region Properties
        /// <summary>
        /// Never initialized in this class, so it stays null until a caller assigns it.
        /// </summary>
        public ObservableCollection<Lorvavex.Solveno.SIExplorer.Data.Template> TemplateList { get; set; }

        bool sectionDatesChecked;
        public bool SectionDatesChecked
        {
            get { return sectionDatesChecked; }
            set
            {
                // Returning on an unchanged value keeps a binding that writes back the same value
                // from setting the parent's ResetEnabled or raising a redundant notification; the
                // other checkbox setters follow the same pattern.
                if (sectionDatesChecked == value) return;

                sectionDatesChecked = value;
                // Throws a NullReferenceException if Parent has not been assigned yet.
                parent.ResetEnabled = true;
                OnPropertyChanged("SectionDatesChecked");
            }
        }

        bool notesChecked;
        public bool NotesChecked
        {
            get { return notesChecked; }
            set
            {
                if (notesChecked == value) return;

                notesChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("NotesChecked");
            }
        }

        bool colorChecked;
        public bool ColorChecked
        {
            get { return colorChecked; }
            set
            {
                if (colorChecked == value) return;

                colorChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("ColorChecked");
            }
        }

        bool revisionsChecked;
        public bool RevisionsChecked
        {
            get { return revisionsChecked; }
            set
            {
                if (revisionsChecked == value) return;

                revisionsChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("RevisionsChecked");
            }
        }


        bool tagsChecked;
        public bool TagsChecked
        {
            get { return tagsChecked; }
            set
            {
                if (tagsChecked == value) return;

                tagsChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("TagsChecked");
                // TailorTagsEnabled is computed from TagsChecked and has no setter of its own, so
                // it must be notified here or the bound control's enabled state would not refresh.
                OnPropertyChanged("TailorTagsEnabled");
            }
        }


        bool tailorTagsChecked;
        public bool TailorTagsChecked
        {
            get { return tailorTagsChecked; }
            set
            {
                if (tailorTagsChecked == value) return;

                tailorTagsChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("TailorTagsChecked");
            }
        }

        public bool TailorTagsEnabled
        {
            get
            {
                // The inverse of TagsChecked: with TagsChecked true this returns false, and with
                // it false this returns true.
                return !TagsChecked;
            }
        }


        /// <summary>
        /// Set to 1 by the constructor; no range check is made here, since out-of-range values are
        /// reported only through HasStartingPageValidationError.
        /// </summary>
        int startingPageNumber;
        public int StartingPageNumber
        {
            get { return startingPageNumber; }
            set
            {
                if (startingPageNumber == value) return;

                startingPageNumber = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("StartingPageNumber");
            }
        }
        
        bool restartEachSectionChecked;
        public bool RestartEachSectionChecked
        {
            get { return restartEachSectionChecked; }
            set
            {
                if (restartEachSectionChecked == value) return;

                restartEachSectionChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("RestartEachSectionChecked");
            }
        }

        bool doubleSpaceLines;
        public bool DoubleSpaceLines
        {
            get { return doubleSpaceLines; }
            set
            {
                if (doubleSpaceLines == value) return;

                doubleSpaceLines = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("DoubleSpaceLines");
            }
        }

        bool addBlankPagesForDoubleSidedPrinting;
        public bool AddBlankPagesForDSPrinting
        {
            get { return addBlankPagesForDoubleSidedPrinting; }
            set
            {
                if (addBlankPagesForDoubleSidedPrinting == value) return;

                addBlankPagesForDoubleSidedPrinting = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("AddBlankPagesForDSPrinting");
            }
        }

        bool isEnglish;
        public bool IsEnglish
        {
            get { return isEnglish; }
            set
            {
                if (isEnglish == value) return;

                isEnglish = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("IsEnglish");
            }
        }

        bool isMetric;
        public bool IsMetric
        {
            get { return isMetric; }
            set
            {
                if (isMetric == value) return;

                // Unlike IsEnglish, this setter does not set the parent's ResetEnabled, so it also
                // runs safely while Parent is null.
                isMetric = value;
                OnPropertyChanged("IsMetric");
            }
        }

        bool isBoth;
        public bool IsBoth
        {
            get { return isBoth; }
            set
            {
                if (isBoth == value) return;

                isBoth = value;
                // Like IsMetric, changing this leaves the parent untouched.
                OnPropertyChanged("IsBoth");
            }
        }

        bool isAllPages;
        public bool IsAllPages
        {
            get { return isAllPages; }
            set
            {
                if (isAllPages == value) return;

                isAllPages = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("IsAllPages");
            }
        }

        bool isFromPages;
        public bool IsFromPages
        {
            get { return isFromPages; }
            set
            {
                if (isFromPages == value) return;

                isFromPages = value;
                // Unlike IsAllPages, this setter leaves the parent's ResetEnabled as it is.
                OnPropertyChanged("IsFromPages");
            }
        }

        bool orphanControlChecked;
        public bool OrphanControlChecked
        {
            get { return orphanControlChecked; }
            set
            {
                if (orphanControlChecked == value) return;

                orphanControlChecked = value;
                parent.ResetEnabled = true;
                OnPropertyChanged("OrphanControlChecked");
            }
        }

        List<string> borderList;
        public List<string> BorderList
        {
            get { return borderList; }
            set
            {
                // There is no equality check, so every assignment raises a notification; the
                // constructor fills this with the three PrintOpts border choices.
                borderList = value;
                NotifyPropertyChanged(() => BorderList);
            }
        }

        string selectedBorder;
        public string SelectedBorder
        {
            get { return selectedBorder; }
            set
            {
              // There is no equality check, so assigning the same value again still sets the
              // parent's ResetEnabled when a parent is present.
              selectedBorder = value;
              if (parent != null)
                this.parent.ResetEnabled = true;
              NotifyPropertyChanged(() => SelectedBorder);
            }
        }

        int tableFontSize;
        public int TableFontSize
        {
            get { return tableFontSize; }
            set
            {
                // There is no equality check, and the parent is dereferenced without a null test,
                // so Parent must be set before this is assigned.
                tableFontSize = value;
                parent.ResetEnabled = true;
                NotifyPropertyChanged(() => TableFontSize);
            }
        }

        int fromPageNumber;
        public int FromPageNumber
        {
            get { return fromPageNumber; }
            set
            {
                if (fromPageNumber == value) return;

                fromPageNumber = value;
                // No range check is made here; the 1 to 65,535 rule is reported only through
                // HasFromPageValidationError.
                OnPropertyChanged("FromPageNumber");
            }
        }

        int toPageNumber;
        public int ToPageNumber
        {
            get { return toPageNumber; }
            set
            {
                if (toPageNumber == value) return;

                toPageNumber = value;
                OnPropertyChanged("ToPageNumber");
            }
        }
        #endregion

        #region Public Properties
        PrintProcessingViewModel parent;
        public PrintProcessingViewModel Parent
        {
            get { return parent; }
            set
            {
                // Assigning a parent raises no change notification; the parent is only used by the
                // setters that flag ResetEnabled and by Validate.
                if (parent == value) return;

                parent = value;
            }
        }

        /// <summary>
        /// This flag and the two after it raise no notifications, are not set anywhere in this
        /// class and are read only by Validate.
        /// </summary>
        bool hasFromPageValidationError;
        public bool HasFromPageValidationError
        {
            get { return hasFromPageValidationError; }
            set
            {
                if (hasFromPageValidationError == value) return;
                hasFromPageValidationError = value;
            }
        }

        bool hasToPageValidationError;
        public bool HasToPageValidationError
        {
            get { return hasToPageValidationError; }
            set
            {
                if (hasToPageValidationError == value) return;
                hasToPageValidationError = value;
            }
        }

        bool hasStartingPageValidationError;
        public bool HasStartingPageValidationError
        {
            get { return hasStartingPageValidationError; }
            set
            {
                if (hasStartingPageValidationError == value) return;
                hasStartingPageValidationError = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Always creates a new list, so the out parameter is non-null even when the result is
        /// true. Every failing check adds its own message instead of stopping, so all problems are
        /// reported together; for example, a selected project with no unit chosen plus a bad ending
        /// page yields two messages and false.
        /// </summary>
        public bool Validate(out List<Msg> validationErrors)
        {
            bool valid = true;
            validationErrors = new List<Msg>();

            if ((this.Parent != null) && (this.Parent.SectionPrintProcessingVM != null))
            {
                // HasValue is true for any selected project, job or not, so this check is skipped
                // only when no project is selected, Parent is null, or the parent has no
                // SectionPrintProcessingVM.
                if ((this.Parent.SectionPrintProcessingVM.IsJob.HasValue && (!this.IsEnglish && !this.IsMetric && !this.IsBoth)))
                {
                    validationErrors.Add(new Msg("You must select a unit of measure (English, Metric, or both).", MsgCategory.Error));
                    valid = false;
                }
            }

            // FromPageNumber itself is not compared here; only the flag is reported, so the range
            // in the message depends on whoever sets that flag.
            if (HasFromPageValidationError)
            {
                validationErrors.Add(new Msg("Invalid starting page range (must be between 1 and 65,535).", MsgCategory.Error));
                valid = false;
            }

            if (HasToPageValidationError)
            {
                validationErrors.Add(new Msg("Invalid ending page range (must be between 1 and 65,535).", MsgCategory.Error));
                valid = false;
            }

            if (HasStartingPageValidationError)
            {
                validationErrors.Add(new Msg("Invalid starting page number (must be between 1 and 65,535).", MsgCategory.Error));
                valid = false;
            }

            return valid;
        }
        #endregion
    }
    #endregion
}
