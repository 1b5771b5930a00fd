/*
 * Holds the options for one tailoring or submittal export as a bindable object. These cover which
 * outputs to create (comma-delimited, Excel, web) as integers, how rows are colored for Excel and
 * for web, the number of rows per color band, bold lines between sections and the output file
 * name. Setters store the value and raise PropertyChanged only on change, and the two row-count
 * setters also clamp to at least 1.
 */
using System;
using System.ComponentModel;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Nothing here relates the flags to one another: setting DoNotColorRows, UseColor,
    /// ColorEveryOtherRow or ColorRowsbySectionNumber for a target leaves the others as they were,
    /// so any mutual exclusion has to come from whoever sets them.
    /// </summary>
    public class ExportTailorSubmittalSettings : INotifyPropertyChanged
    {
        private bool colorEveryOtherRowForExcel;
        private bool colorEveryOtherRowForWeb;
        private bool colorRowsbySectionNumberForExcel;
        private bool colorRowsbySectionNumberForWeb;
        /// <summary>
        /// The Create options are ints, not bools, and accept any value.
        /// </summary>
        private int createCommaDelimitedFile;
        private int createExcelFile;
        private int createWebFile;
        private bool doNotColorRowsForExcel;
        private bool doNotColorRowsForWeb;
        private bool insertBoldLinesBetweenSections;
        /// <summary>
        /// Both row counts start at 0, below the setter's floor of 1, until something assigns them.
        /// </summary>
        private int numberOfrowsPerColorForExcel;
        private int numberOfrowsPerColorForWeb;
        private string outputFileNameWithoutExtension;
        private bool useColorForExcel;
        private bool useColorForWeb;

        // Properties
        public event PropertyChangedEventHandler PropertyChanged;

        public bool ColorEveryOtherRowForExcel
        {
            get => colorEveryOtherRowForExcel;
            set
            {
                if (colorEveryOtherRowForExcel == value) return;
                colorEveryOtherRowForExcel = value;
                RaisePropertyChanged("ColorEveryOtherRowForExcel");
            }
        }

        public bool ColorEveryOtherRowForWeb
        {
            get => colorEveryOtherRowForWeb;
            set
            {
                if (colorEveryOtherRowForWeb == value) return;
                colorEveryOtherRowForWeb = value;
                RaisePropertyChanged("ColorEveryOtherRowForWeb");
            }
        }

        public bool ColorRowsbySectionNumberForExcel
        {
            get => colorRowsbySectionNumberForExcel;
            set
            {
                if (colorRowsbySectionNumberForExcel == value) return;
                colorRowsbySectionNumberForExcel = value;
                RaisePropertyChanged("ColorRowsbySectionNumberForExcel");
            }
        }

        public bool ColorRowsbySectionNumberForWeb
        {
            get => colorRowsbySectionNumberForWeb;
            set
            {
                if (colorRowsbySectionNumberForWeb == value) return;
                colorRowsbySectionNumberForWeb = value;
                RaisePropertyChanged("ColorRowsbySectionNumberForWeb");
            }
        }

        public int CreateCommaDelimitedFile
        {
            get => createCommaDelimitedFile;
            set
            {
                if (createCommaDelimitedFile == value) return;
                createCommaDelimitedFile = value;
                RaisePropertyChanged("CreateCommaDelimitedFile");
            }
        }

        public int CreateExcelFile
        {
            get => createExcelFile;
            set
            {
                if (createExcelFile == value) return;
                createExcelFile = value;
                RaisePropertyChanged("CreateExcelFile");
            }
        }

        public int CreateWebFile
        {
            get => createWebFile;
            set
            {
                if (createWebFile == value) return;
                createWebFile = value;
                RaisePropertyChanged("CreateWebFile");
            }
        }

        public bool DoNotColorRowsForExcel
        {
            get => doNotColorRowsForExcel;
            set
            {
                if (doNotColorRowsForExcel == value) return;
                doNotColorRowsForExcel = value;
                RaisePropertyChanged("DoNotColorRowsForExcel");
            }
        }

        public bool DoNotColorRowsForWeb
        {
            get => doNotColorRowsForWeb;
            set
            {
                if (doNotColorRowsForWeb == value) return;
                doNotColorRowsForWeb = value;
                RaisePropertyChanged("DoNotColorRowsForWeb");
            }
        }
    
        /// <summary>
        /// Applies to both outputs; unlike the coloring options, there is no separate Excel and web
        /// version.
        /// </summary>
        public bool InsertBoldLinesBetweenSections
        {
            get => insertBoldLinesBetweenSections;
            set
            {
                if (insertBoldLinesBetweenSections == value) return;
                insertBoldLinesBetweenSections = value;
                RaisePropertyChanged("InsertBoldLinesBetweenSections");
            }
        }

        public int NumberOfrowsPerColorForExcel
        {
            get => numberOfrowsPerColorForExcel;
            set
            {
                if (numberOfrowsPerColorForExcel == value) return;
                // The equality check uses the raw value, before clamping. A stored 1 set to 0
                // passes the check, is clamped back to 1 and still raises PropertyChanged though
                // nothing changed; -5 or 0 on a fresh instance both store 1.
                numberOfrowsPerColorForExcel = Math.Max(1, value);
                RaisePropertyChanged("NumberOfrowsPerColorForExcel");
            }
        }

        public int NumberOfrowsPerColorForWeb
        {
            get => numberOfrowsPerColorForWeb;
            set
            {
                if (numberOfrowsPerColorForWeb == value) return;
                // Same clamp as the Excel count, applied independently to the web setting.
                numberOfrowsPerColorForWeb = Math.Max(1, value);
                RaisePropertyChanged("NumberOfrowsPerColorForWeb");
            }
        }

        public string OutputFileNameWithoutExtension
        {
            get => outputFileNameWithoutExtension;
            set
            {
                // String comparison is by content and case-sensitive, so an equal name assigned
                // again is ignored.
                if (outputFileNameWithoutExtension == value) return;
                outputFileNameWithoutExtension = value;
                RaisePropertyChanged("OutputFileNameWithoutExtension");
            }
        }

        public bool UseColorForExcel
        {
            get => useColorForExcel;
            set
            {
                if (useColorForExcel == value) return;
                useColorForExcel = value;
                RaisePropertyChanged("UseColorForExcel");
            }
        }

        public bool UseColorForWeb
        {
            get => useColorForWeb;
            set
            {
                if (useColorForWeb == value) return;
                useColorForWeb = value;
                RaisePropertyChanged("UseColorForWeb");
            }
        }

        // Methods
        public override string ToString()
        {
            // Returns the class name rather than any setting value.
            return GetType().Name;
        }

        // Event subscribers
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Reads the event into a local once, so a handler detached between the null check and
            // the call cannot cause a NullReferenceException; with no subscribers nothing is
            // invoked.
            var propertyChanged = PropertyChanged;

            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
