namespace Lorvavex.Solveno.SIExplorer.Data
{

    /// <summary>
    /// A SpecsIntact master
    /// </summary>
    public class Master : Project
    {

        #region Public Properties and Fields

        /// <summary>
        /// Version and Source are read from wmaster.hdr and trimmed there. When written back they
        /// are padded to fixed widths of 10 and 22 characters.
        /// </summary>
        private string version;
        /// <summary>
        /// Version of the master
        /// </summary>
        public string Version
        {
            get { return this.version; }
            set
            {
                // Notification fires only on a real change, so assigning the same value leaves
                // bound views alone. Strings compare by value and case-sensitively.
                if (this.version != value)
                {
                    this.version = value;
                    this.RaisePropertyChanged("Version");
                }
            }
        }

        private string source;
        /// <summary>
        /// Source of the master
        /// </summary>
        public string Source
        {
            get { return this.source; }
            set
            {
                if (this.source != value)
                {
                    this.source = value;
                    this.RaisePropertyChanged("Source");
                }
            }
        }

        /// <summary>
        /// The repository sets this true for masters listed in the registry and false for masters
        /// found only on disk.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// True if the master is connected and active
        /// </summary>
        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    this.RaisePropertyChanged("IsActive");
                }
            }
        }

        private bool isDefaultMaster;
        /// <summary>
        /// True if this is the default master
        /// </summary>
        public bool IsDefaultMaster
        {
            get { return this.isDefaultMaster; }
            set
            {
                if (this.isDefaultMaster != value)
                {
                    this.isDefaultMaster = value;
                    this.RaisePropertyChanged("IsDefaultMaster");
                }
            }
        }

        /// <summary>
        /// A disk scan sets this true for a master that has no matching registry entry.
        /// </summary>
        private bool isDeleted;
        /// <summary>
        /// True if the master was disconnected
        /// </summary>
        public bool IsDeleted
        {
            get { return this.isDeleted; }
            set
            {
                if (this.isDeleted != value)
                {
                    this.isDeleted = value;
                    this.RaisePropertyChanged("IsDeleted");
                }
            }
        }

        private bool isReadOnlyDevice;
        /// <summary>
        /// True if the master is on a read only device
        /// </summary>
        public bool IsReadOnlyDevice
        {
            get { return this.isReadOnlyDevice; }
            set
            {
                if (this.isReadOnlyDevice != value)
                {
                    this.isReadOnlyDevice = value;
                    this.RaisePropertyChanged("IsReadOnlyDevice");
                }
            }
        }

        /// <summary>
        /// This is the second field of the master's registry value, and only a lowercase "y" reads
        /// as true. Reference publications and read-only device use the third and fourth fields.
        /// </summary>
        private bool hasSubmittalProcedures;
        /// <summary>
        /// True if new jobs get the section 01 33 00 SUBMITTAL PROCEDURES
        /// </summary>
        public bool HasSubmittalProcedures
        {
            get { return this.hasSubmittalProcedures; }
            set
            {
                if (this.hasSubmittalProcedures != value)
                {
                    this.hasSubmittalProcedures = value;
                    this.RaisePropertyChanged("HasSubmittalProcedures");
                }
            }
        }

        private bool hasReferencePublications;
        /// <summary>
        /// True if new jobs get the section 01 42 00 SOURCES FOR REFERENCE PUBLICATIONS
        /// </summary>
        public bool HasReferencePublications
        {
            get { return this.hasReferencePublications; }
            set
            {
                if (this.hasReferencePublications != value)
                {
                    this.hasReferencePublications = value;
                    this.RaisePropertyChanged("HasReferencePublications");
                }
            }
        }

        #endregion
    }
}
