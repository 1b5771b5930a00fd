namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System.ComponentModel;

    /// <summary>
    /// A section or SI document template
    /// </summary>
    public class Template : INotifyPropertyChanged
    {

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        /// <summary>
        /// Holds display and file data for one template file. Each setter raises PropertyChanged
        /// only when the value really changes.
        /// </summary>
        private string name;
        /// <summary>
        /// Template name, the file name without extension
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                // String comparison is ordinal and case-sensitive, so changing only the letter
                // case still raises the event.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        private string title;
        /// <summary>
        /// Title of the template
        /// </summary>
        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Filled by the repository with the full file name, including the .tpl extension.
        /// </summary>
        private string path;
        /// <summary>
        /// Full file name of the template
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

        /// <summary>
        /// Despite its name, the repository fills this with the template's folder, not the file
        /// name.
        /// </summary>
        private string fullPath;
        /// <summary>
        /// Folder of the template
        /// </summary>
        public string FullPath
        {
            get { return this.fullPath; }
            set
            {
                if (this.fullPath != value)
                {
                    this.fullPath = value;
                    this.RaisePropertyChanged("FullPath");
                }
            }
        }

        /// <summary>
        /// Kept as preformatted text ("M/d/yy HH:mm" when listed), so sorting on it sorts text, not
        /// time.
        /// </summary>
        private string modifiedOn;
        /// <summary>
        /// Date and time of modification
        /// </summary>
        public string ModifiedOn
        {
            get { return this.modifiedOn; }
            set
            {
                if (this.modifiedOn != value)
                {
                    this.modifiedOn = value;
                    this.RaisePropertyChanged("ModifiedOn");
                }
            }
        }

        /// <summary>
        /// Templates are listed with this already true.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// True if it is selected
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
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
            // The handler is copied so a concurrent unsubscribe cannot null it between the check
            // and the call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
