/*
 * Keeps the program's user preferences in one bindable object: folder paths, the last printer,
 * user name, file-handling and display flags, several integer options, Office version numbers,
 * icon colors and two groups of export settings. Each writable property follows the same pattern:
 * it compares the incoming value with the backing field and returns early if they are equal,
 * otherwise it stores the value and calls RaisePropertyChanged with the property's own name, so
 * bound views refresh only on real changes. Two read-only properties return fixed text and never
 * notify. The object does no loading, saving or validation itself, so whatever fills and reads it
 * decides what the values mean.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using System.Collections.Generic;
using System.ComponentModel;


namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that UI bindings or other listeners can react to each
    /// preference change; they attach through the PropertyChanged event declared below.
    /// </summary>
    public class ApplicationSettings : INotifyPropertyChanged

    {
        /// <summary>
        /// No setter checks range or format: any bool, int or string received is stored as given,
        /// and fields without an initializer start at the type default, false for bools and 0 for
        /// ints.
        /// </summary>
        private bool reopenLastJobMaster;
        private bool confirmFileOps;
        private bool noSpecsUnusedDivisions;
        private int icheckNewUFGS;
        private int icheckNewSoftware;
        private int icheckForNewUMRL;
        private int iFasterNetworkPerformance;
        private int iFasterNetworkPerformanceJobMaster;
        private int tailorSections;
        private int iProcessOnlyWarningIfPublish;
        private int excelVersion;
        private int wordVersion;
        /// <summary>
        /// The path, printer and user-name strings start as null, so readers should expect null
        /// until something assigns them.
        /// </summary>
        private string umrlFolderPath;
        private string supplementalFolderPath;
        private string iniFolderPath;
        private string backupDirPath;
        private string lastUsedPrinter;
        /// <summary>
        /// Starts as a one-character string holding the NUL character rather than null or empty, so
        /// FullSearchTerm has a value even if it is never assigned.
        /// </summary>
        private string fullSearchTerm = "\0";
        private string templatesFolderPath;
        private string userName;
        private bool hideButtonsText = false;
        private bool prnReadOnly = false;
        private bool warnReadOnlyFiles = false;
        private bool backupPromptSaveAll;
        private bool keepLastSelectedPrinter = false;
        private bool useExcel = false;
        private int saveUserName = 0;
        private bool useSuppRefForMstrGenPreserve = false;
        /// <summary>
        /// The dictionary is exposed by reference: adding or changing entries in it raises no
        /// notification, and only replacing the whole dictionary does.
        /// </summary>
        private Dictionary<string, string> iconColors;
        /// <summary>
        /// Independent of the same-named property on ExportTailorSubmittalSettings; setting one
        /// does not update the other.
        /// </summary>
        private string outputFileNameWithoutExtension;
        private string submittalFileNameWithoutExtension;
        /// <summary>
        /// Two separate ExportTailorSubmittalSettings instances, one per export; both stay null
        /// until assigned.
        /// </summary>
        private ExportTailorSubmittalSettings exportTailoringSettings;
        private ExportTailorSubmittalSettings exportSumittalSettings;

        // Properties
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Representative of every notifying property here: the early return skips the event when
        /// the value is unchanged, and the string passed to RaisePropertyChanged must match the
        /// property name exactly, or listeners that filter by name will miss the change.
        /// </summary>
        public bool ReopenLastJobMaster
        {
            get => reopenLastJobMaster;
            set
            {
                if (reopenLastJobMaster == value) return;
                reopenLastJobMaster = value;
                RaisePropertyChanged("ReopenLastJobMaster");
            }
        }

        public bool ConfirmFileOps
        {
            get => confirmFileOps;
            set
            {
                if (confirmFileOps == value) return;
                confirmFileOps = value;
                RaisePropertyChanged("ConfirmFileOps");
            }
        }

        public bool NoSpecsUnusedDivisions
        {
            get => noSpecsUnusedDivisions;
            set
            {
                if (noSpecsUnusedDivisions == value) return;
                noSpecsUnusedDivisions = value;
                RaisePropertyChanged("NoSpecsUnusedDivisions");
            }
        }

        /// <summary>
        /// The Check options and the other int settings are plain integers, not bools; nothing here
        /// limits their range, so any int is accepted and notified.
        /// </summary>
        public int CheckNewUFGS
        {
            get => icheckNewUFGS;
            set
            {
                if (icheckNewUFGS == value) return;
                icheckNewUFGS = value;
                RaisePropertyChanged("CheckNewUFGS");
            }
        }

        public int CheckNewSoftware
        {
            get => icheckNewSoftware;
            set
            {
                if (icheckNewSoftware == value) return;
                icheckNewSoftware = value;
                RaisePropertyChanged("CheckNewSoftware");
            }
        }

        public int CheckForNewUMRL
        {
            get => icheckForNewUMRL;
            set
            {
                if (icheckForNewUMRL == value) return;
                icheckForNewUMRL = value;
                RaisePropertyChanged("CheckForNewUMRL");
            }
        }

        /// <summary>
        /// The event name follows the property name, not the differently named backing field,
        /// because the property name is what binding listeners match on.
        /// </summary>
        public int FastNetworkPerformance
        {
            get => iFasterNetworkPerformance;
            set
            {
                if (iFasterNetworkPerformance == value) return;
                iFasterNetworkPerformance = value;
                RaisePropertyChanged("FastNetworkPerformance");
            }
        }


        public int FastNetworkPerformanceJobMasters
        {
            get => iFasterNetworkPerformanceJobMaster;
            set
            {
                if (iFasterNetworkPerformanceJobMaster == value) return;
                iFasterNetworkPerformanceJobMaster = value;
                RaisePropertyChanged("FastNetworkPerformanceJobMasters");
            }
        }

        public int TailorSections
        {
            get => tailorSections;
            set
            {
                if (tailorSections == value) return;
                tailorSections = value;
                RaisePropertyChanged("TailorSections");
            }
        }

        /// <summary>
        /// Despite a name that reads like a yes/no choice, this is an int like the other option
        /// values.
        /// </summary>
        public int WarnIfProcessOnlyWithPublishSelected
        {
            get => iProcessOnlyWarningIfPublish;
            set
            {
                if (iProcessOnlyWarningIfPublish == value) return;
                iProcessOnlyWarningIfPublish = value;
                RaisePropertyChanged("WarnIfProcessOnlyWithPublishSelected");
            }
        }

        /// <summary>
        /// Stored as a plain int; no mapping to any actual program version is done here.
        /// </summary>
        public int ExcelVersion
        {
            get => excelVersion;
            set
            {
                if (excelVersion == value) return;
                excelVersion = value;
                RaisePropertyChanged("ExcelVersion");
            }
        }

        public int WordVersion
        {
            get => wordVersion;
            set
            {
                if (wordVersion == value) return;
                wordVersion = value;
                RaisePropertyChanged("WordVersion");
            }
        }


        /// <summary>
        /// String equality compares contents, so assigning an equal but separate string raises
        /// nothing; the comparison is ordinal and case-sensitive, so changing only letter case does
        /// notify.
        /// </summary>
        public string UMRLFolderPath
        {
            get => umrlFolderPath;
            set
            {
                if (umrlFolderPath == value) return;
                umrlFolderPath = value;
                RaisePropertyChanged("UMRLFolderPath");
            }
        }

        public string SupplementalFolderPath
        {
            get => supplementalFolderPath;
            set
            {
                if (supplementalFolderPath == value) return;
                supplementalFolderPath = value;
                RaisePropertyChanged("SupplementalFolderPath");
            }
        }

        public string INIFolderPath
        {
            get => iniFolderPath;
            set
            {
                if (iniFolderPath == value) return;
                iniFolderPath = value;
                RaisePropertyChanged("INIFolderPath");
            }
        }

        public string TemplatesFolderPath
        {
            get => templatesFolderPath;
            set
            {
                if (templatesFolderPath == value) return;
                templatesFolderPath = value;
                RaisePropertyChanged("TemplatesFolderPath");
            }
        }

        public string UserName
        {
            get => userName;
            set
            {
                if (userName == value) return;
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string BackupDirPath
        {
            get => backupDirPath;
            set
            {
                if (backupDirPath == value) return;
                backupDirPath = value;
                RaisePropertyChanged("BackupDirPath");
            }
        }

        public string LastUsedPrinter
        {
            get => lastUsedPrinter;
            set
            {
                if (lastUsedPrinter == value) return;
                lastUsedPrinter = value;
                RaisePropertyChanged("LastUsedPrinter");
            }
        }

        /// <summary>
        /// A term that no search result or Job/Master path holds: RemoveFromAllFound keeps none of the project's former results
        /// </summary>
        public string FullSearchTerm
        {
            get => fullSearchTerm;
            set
            {
                if (fullSearchTerm == value) return;
                fullSearchTerm = value;
                RaisePropertyChanged("FullSearchTerm");
            }
        }

        /// <summary>
        /// Always the same file name; there is nothing to set.
        /// </summary>
        public string UFGSTemplateHeaderName
        {
            get
            {
                return "UFGSTemplateHeader.txt";
            }
        }

        /// <summary>
        /// Returns the same fixed header text on every read: an XML declaration naming windows-1252
        /// encoding, an opening SEC element with schema attributes, two MTA metadata elements and a
        /// trailing newline. SEC is opened but not closed here, so text written after this prologue
        /// lands inside SEC.
        /// </summary>
        public string SIXMLPrologue =>
            "<?xml version=\"1.0\" encoding=\"windows-1252\"?><SEC xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xsi:noNamespaceSchemaLocation=\"https://specs.example/sidownloads/xml/specsintactSEC.xsd\"><MTA NAME=\"SUBFORMAT\" CONTENT=\"NEW\"/><MTA NAME=\"AUTONUMBER\" CONTENT=\"TRUE\"/>\n";

        // 20190108 - hide buttons text
            public bool HideButtonsText
        {
            get => hideButtonsText;
            set
            {
                if (hideButtonsText == value) return;
                hideButtonsText = value;
                RaisePropertyChanged("HideButtonsText");
            }
        }

        // 201950124 - open prn files as Read Only
        public bool PRNReadOnly
        {
            get => prnReadOnly;
            set
            {
                if (prnReadOnly == value) return;
                prnReadOnly = value;
                RaisePropertyChanged("PRNReadOnly");
            }
        }

        // 201950126 - warning message for file(s) opened in Read Only mode
        public bool WarnReadOnlyFiles
        {
            get => warnReadOnlyFiles;
            set
            {
                if (warnReadOnlyFiles == value) return;
                warnReadOnlyFiles = value;
                RaisePropertyChanged("WarnReadOnlyFiles");
            }
        }

        // 201950311 - promp to save all, only chnaged or don't backup
        public bool BackupPromptSaveAll
        {
            get => backupPromptSaveAll;
            set
            {
                if (backupPromptSaveAll == value) return;
                backupPromptSaveAll = value;
                RaisePropertyChanged("BackupPromptSaveAll");
            }
        }

        public bool KeepLastSelectedPrinter
        {
            get => keepLastSelectedPrinter;
            set
            {
                if (keepLastSelectedPrinter == value) return;
                keepLastSelectedPrinter = value;
                RaisePropertyChanged("KeepLastSelectedPrinter");
            }
        }

        // 20190424 - Use Excel or Word to create documentation
        public bool UseExcel
        {
            get => useExcel;
            set
            {
                if (useExcel == value) return;
                useExcel = value;
                RaisePropertyChanged("UseExcel");
            }
        }

        /// <summary>
        /// Stored as an int even though the neighbouring flags are bools; 0 is its starting value.
        /// </summary>
        public int SaveUserName
        {
            get => saveUserName;
            set
            {
                if (saveUserName == value) return;
                saveUserName = value;
                RaisePropertyChanged("SaveUserName");
            }
        }

        public bool UseSuppRefForMstrGenPreserve
        {
            get => useSuppRefForMstrGenPreserve;
            set
            {
                if (useSuppRefForMstrGenPreserve == value) return;
                useSuppRefForMstrGenPreserve = value;
                RaisePropertyChanged("UseSuppRefForMstrGenPreserve");
            }
        }

        public Dictionary<string, string> IconColors
        {
            get => iconColors;
            set
            {
                // Reference comparison: a different dictionary with identical entries still counts
                // as a change and raises the event.
                if (iconColors == value) return;
                iconColors = value;
                RaisePropertyChanged("IconColors");
            }
        }

        public string OutputFileNameWithoutExtension
        {
            get => outputFileNameWithoutExtension;
            set
            {
                if (outputFileNameWithoutExtension == value) return;
                outputFileNameWithoutExtension = value;
                RaisePropertyChanged("OutputFileNameWithoutExtension");
            }
        }

        public string SubmittalFileNameWithoutExtension
        {
            get => submittalFileNameWithoutExtension;
            set
            {
                if (submittalFileNameWithoutExtension == value) return;
                submittalFileNameWithoutExtension = value;
                RaisePropertyChanged("SubmittalFileNameWithoutExtension");
            }
        }

        public ExportTailorSubmittalSettings ExportTailoringSettings
        {
            get => exportTailoringSettings;
            set
            {
                // ExportTailorSubmittalSettings does not override equality, so this compares
                // references; edits made inside the current instance raise that instance's own
                // PropertyChanged, not this one.
                if (exportTailoringSettings == value) return;
                exportTailoringSettings = value;
                RaisePropertyChanged("ExportTailoringSettings");
            }
        }

        public ExportTailorSubmittalSettings ExportSubmittalSettings
        {
            get => exportSumittalSettings;
            set
            {
                if (exportSumittalSettings == value) return;
                exportSumittalSettings = value;
                RaisePropertyChanged("ExportSubmittalSettings");
            }
        }

        // Event subscribers
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copies the delegate to a local before invoking it, so a handler removed by another
            // thread between the null check and the call cannot cause a NullReferenceException;
            // with no subscribers the null-conditional call does nothing. The method is virtual so
            // a derived class can add its own handling around each notification.
            var propertyChanged = PropertyChanged;

            propertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
