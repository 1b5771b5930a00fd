namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System.ComponentModel;

    /// <summary>
    /// A working directory holding jobs and masters
    /// </summary>
    public class WorkingDirectory : INotifyPropertyChanged
    {

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        private string name;
        /// <summary>
        /// Registry name of the working directory
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                // Raise PropertyChanged only when the value really changes, so assigning the same
                // value stays silent and bindings do no extra work. Every setter below follows
                // this rule.
                if (this.name != value)
                {
                    this.name = value;
                    // The string must match the property name exactly, because bindings look the
                    // property up by that name. Renaming the property without changing this string
                    // stops its updates.
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        private string path;
        /// <summary>
        /// Path of the working directory
        /// </summary>
        public string Path
        {
            get { return this.path; }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    this.RaisePropertyChanged("Path");
                }
            }
        }

        private bool isNew;
        /// <summary>
        /// True if the directory was added and not yet saved
        /// </summary>
        public bool IsNew
        {
            get { return this.isNew; }
            set
            {
                if (this.isNew != value)
                {
                    this.isNew = value;
                    this.RaisePropertyChanged("IsNew");
                }
            }
        }

        private bool isDeleted;
        /// <summary>
        /// True if the directory was removed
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

        private bool isActive;
        /// <summary>
        /// True if the directory is active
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

        private bool isDefaultDirectory;
        /// <summary>
        /// True if this is the default working directory
        /// </summary>
        public bool IsDefaultDirectory
        {
            get { return this.isDefaultDirectory; }
            set
            {
                if (this.isDefaultDirectory != value)
                {
                    this.isDefaultDirectory = value;
                    this.RaisePropertyChanged("IsDefaultDirectory");
                }
            }
        }

        private bool isUnavailable;
        /// <summary>
        /// True if the directory cannot be reached
        /// </summary>
        public bool IsUnavailable
        {
            get { return this.isUnavailable; }
            set
            {
                if (this.isUnavailable != value)
                {
                    this.isUnavailable = value;
                    this.RaisePropertyChanged("IsUnavailable");
                }
            }
        }

        /// <summary>
        /// The repository moves the default flag here when the default directory goes missing, and
        /// moves it back when it returns. After CheckforUnavailableDirectories, this flag and
        /// IsDefaultDirectory are not both set on one entry.
        /// </summary>
        private bool isDefaultUnavailable;
        /// <summary>
        /// True if this is the default working directory and it cannot be reached
        /// </summary>
        public bool IsDefaultUnavailable
        {
            get { return this.isDefaultUnavailable; }
            set
            {
                if (this.isDefaultUnavailable != value)
                {
                    this.isDefaultUnavailable = value;
                    this.RaisePropertyChanged("IsDefaultUnavailable");
                }
            }
        }

        #endregion

        #region Collection Event Handling

        /// <summary>
        /// Raise the event to notify the change of a property in this object
        /// </summary>
        /// <param name="propertyName">Property that has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copy the handler to a local first, so a subscriber removed on another thread between
            // the null check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
