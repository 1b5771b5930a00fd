/*
 * Holds the option settings for a new or existing project: unit of measure, printing of units,
 * revisions, format, paragraph numbering, and remote storage of Section files. The three unit
 * radio buttons bind to IsEnglish, IsMetric and IsBoth, which are read from and written through
 * the single UOM value. LoadOptions fills in defaults only when IsExisting is false. It also sets
 * IsLoaded to false, so the RemoteSectionLocation setter does not prompt while the defaults are
 * being set. Once IsLoaded is true, a changed remote location prompts through the parent view
 * model's dialog service and may offer to open that location.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.WPFView.Helpers;
using System.Windows;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ProjectOptionsViewModel : ViewModelBase
    {
        #region Enumerations
        public enum UnitsOfMeasure
        {
            English,
            Metric,
            Both
        };
        #endregion

        #region Constructors
        public ProjectOptionsViewModel()
        {
            LoadOptions();
        }
        #endregion

        #region Properties

        ProjectOptionsViewModel.UnitsOfMeasure uom;
        public ProjectOptionsViewModel.UnitsOfMeasure UOM
        {
            get { return uom; }
            set
            {
                if (uom == value) return;
                uom = value;
                // IsEnglish, IsMetric and IsBoth are computed from UOM, so all three are notified
                // here as well. Without this, the radio buttons would not refresh.
                OnPropertyChanged("UOM"); OnPropertyChanged("IsEnglish"); OnPropertyChanged("IsMetric"); OnPropertyChanged("IsBoth");
            }
        }

        public bool IsEnglish
        {
            get { return UOM == ProjectOptionsViewModel.UnitsOfMeasure.English; }
            set
            {
                // Only a true value switches the unit. A false value reassigns the current UOM,
                // which the equality check ignores. This lets a radio button being cleared leave
                // the selection alone.
                UOM = value ? ProjectOptionsViewModel.UnitsOfMeasure.English : UOM;
            }
        }

        public bool IsMetric
        {
            get { return UOM == ProjectOptionsViewModel.UnitsOfMeasure.Metric; }
            set
            {
                UOM = value ? ProjectOptionsViewModel.UnitsOfMeasure.Metric : UOM;
            }
        }

        public bool IsBoth
        {
            get { return UOM == ProjectOptionsViewModel.UnitsOfMeasure.Both; }
            set
            {
                UOM = value ? ProjectOptionsViewModel.UnitsOfMeasure.Both : UOM;
            }
        }

        bool printUOM;
        public bool PrintUOM
        {
            get { return printUOM; }
            set
            {
                if (printUOM == value) return;
                printUOM = value;
                OnPropertyChanged("PrintUOM");
            }
        }

        bool revisions;
        public bool Revisions
        {
            get { return revisions; }
            set
            {
                if (revisions == value) return;
                revisions = value;
                OnPropertyChanged("Revisions");
            }
        }

        bool isCurrentFormat;
        public bool IsCurrent
        {
            get { return isCurrentFormat; }
            set
            {
                // The warning is set before the equality check, so it is refreshed on every
                // assignment. Setting true clears it, and setting false shows the MasterFormat 95
                // notice.
                WarningMessage = value ? string.Empty : "CSI MasterFormat 95 is for backward compatibility only.  Do NOT Use for new Jobs or Masters.";
                if (isCurrentFormat == value) return;
                isCurrentFormat = value;
                OnPropertyChanged("IsCurrent");
            }
        }

        bool paragraphFormatAlphanumeric;
        public bool IsAlphanumeric
        {
            get { return paragraphFormatAlphanumeric; }
            set
            {
                if (paragraphFormatAlphanumeric == value) return;
                paragraphFormatAlphanumeric = value;
                OnPropertyChanged("IsAlphanumeric");
            }
        }

        string lblTextTitle;
        public string LblTextTitle
        {
            get
            {
                return lblTextTitle;
            }
            set
            {
                lblTextTitle = value;
                OnPropertyChanged("LblTextTitle");
            }
        }
        bool isExisting;
        public bool IsExisting
        {
            get { return isExisting; }
            set
            {
                isExisting = value;
                OnPropertyChanged("IsExisting");
            }
        }


        bool sectionsManagedRemotely;
        public bool SectionsManagedRemotely
        {
            get { return sectionsManagedRemotely; }
            set
            {
                if (sectionsManagedRemotely == value) return;
                sectionsManagedRemotely = value;
                OnPropertyChanged(nameof(SectionsManagedRemotely));
            }
        }

        bool isLoaded;
        public bool IsLoaded
        {
            get { return isLoaded; }
            set
            {
                if (isLoaded == value) return;
                isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }

        string remoteSectionLocation;
        public string RemoteSectionLocation
        {
            get { return remoteSectionLocation; }
            set
            {
                if (remoteSectionLocation == value) return;
                remoteSectionLocation = value;
                // A prompt appears only after IsLoaded is true and the new value differs from the
                // last stored one. For example, if the original is "a" and the user enters "b"
                // while loaded, CheckLocation runs.
                if (IsLoaded && remoteSectionLocation != OriginalRemoteSectionLocation)
                {
                    CheckLocation();
                }
                // The original value is overwritten with the new one on every change. The next
                // comparison is therefore against the most recently assigned location.
                OriginalRemoteSectionLocation = value;
                OnPropertyChanged(nameof(RemoteSectionLocation));
            }
        }

        string originalRemoteSectionLocation;
        public string OriginalRemoteSectionLocation
        {
            get { return originalRemoteSectionLocation; }
            set
            {
                if (originalRemoteSectionLocation == value) return;
                originalRemoteSectionLocation = value;
                OnPropertyChanged(nameof(OriginalRemoteSectionLocation));
            }
        }
        ProjectNewViewModel parentVM;
        public ProjectNewViewModel ParentViewModel
        {
            get { return parentVM; }
            set
            {
                if (parentVM == value) return;
                parentVM = value;
                OnPropertyChanged("ParentViewModel");
            }
        }

        string warningMessage;
        public string WarningMessage
        {
            get { return warningMessage; }
            set
            {
                warningMessage = value;
                OnPropertyChanged(nameof(WarningMessage));
                OnPropertyChanged(nameof(WarningMessageVisible));
            }
        }

        /// <summary>
        /// Derived from WarningMessage, so it is notified from that property's setter rather than
        /// having its own field.
        /// </summary>
        public bool WarningMessageVisible
        {
            get { return !string.IsNullOrEmpty(WarningMessage); }
        }

        #endregion

        #region Methods

        public void LoadOptions()
        {
            // The constructor calls this while IsExisting is still false and before
            // ParentViewModel can be set, so defaults are applied and the unit falls back to
            // English.
            if (!IsExisting)
            {
                // The field is written directly, so no change notification is raised here. A null
                // parent or a "Job" parent gives English. Any other value of JobOrMaster gives
                // Both.
                uom = ParentViewModel == null || ParentViewModel.JobOrMaster == "Job" ? ProjectOptionsViewModel.UnitsOfMeasure.English : ProjectOptionsViewModel.UnitsOfMeasure.Both;
                PrintUOM = true;
                Revisions = true;
                IsCurrent = true;
                IsAlphanumeric = false;
                SectionsManagedRemotely = false;
                // The backing field starts as null, so assigning an empty string counts as a
                // change. Because IsLoaded is still false at this point, CheckLocation is not
                // called.
                RemoteSectionLocation = string.Empty;
                OriginalRemoteSectionLocation = string.Empty;
                IsLoaded = false;
            }
        }


        public void GetUOM(string u)
        {
            if (u != null)
            {
                // Parsing ignores case, so "metric" or "METRIC" both set Metric. A null value
                // leaves UOM unchanged. A string that names no member makes Enum.Parse throw.
                UOM = (ProjectOptionsViewModel.UnitsOfMeasure)ProjectOptionsViewModel.UnitsOfMeasure.Parse(typeof(ProjectOptionsViewModel.UnitsOfMeasure), u, true);
            }
        }

        /// <summary>
        /// Nothing is done when ParentViewModel is null. With an empty or whitespace location, only
        /// a warning is shown. Otherwise the user is asked whether to test the new location, and a
        /// Yes answer opens it.
        /// </summary>
        public bool CheckLocation()
        {
            var canSave = false;
            if (ParentViewModel != null)
            { 
                if (string.IsNullOrWhiteSpace(RemoteSectionLocation))
                {
                    ParentViewModel.DialogService.ShowMessageBox(this, "You have not specified a remote location for your Section files.  Consider unchecking the option indicating that Section files are stored remotely.", "Remote Location Not Specified", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return canSave;
                }

                var message = string.Format("You have specified a new remote location for your Section files:\n\n{0}\n\nWould you like SpecsIntact to try to open this location to ensure that it is correct?", RemoteSectionLocation);
                if (ParentViewModel.DialogService.ShowMessageBox(this, message, "Test Remote Location?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    OpenRemoteLocation();
                }
            }

            // The method returns canSave, which starts as false and is not changed in this method.
            return canSave;
        }

        public void OpenRemoteLocation()
        {
            // ParentViewModel is used without a null check, so it must be set before this is
            // called. CheckLocation only calls it when a parent exists.
            if (!string.IsNullOrWhiteSpace(RemoteSectionLocation))
            {
                Launch.OpenWebURL(RemoteSectionLocation);
                var message = string.Format("SpecsIntact attempted to open the remote location:\n\n{0}\n\nIf this location did not open correctly, you may need to change it.", RemoteSectionLocation);
                ParentViewModel.DialogService.ShowMessageBox(this, message, "Remote Location", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion
    }
}
