namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System.ComponentModel;

    /// <summary>
    /// A specifier
    /// </summary>
    public class Specifier : INotifyPropertyChanged
    {

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        private System.Nullable<int> id;
        /// <summary>
        /// Number of the specifier
        /// </summary>
        public System.Nullable<int> Id
        {
            get { return this.id; }
            set
            {
                // Assigning an equal value, null over null included, raises no event, so listeners
                // see only real changes.
                if (this.id != value)
                {
                    this.id = value;
                    // The name must match the property exactly or bound listeners will not
                    // refresh.
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        private string name;
        /// <summary>
        /// Name of the specifier
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                // Strings compare by content, so equal text in another instance raises no event.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        private bool isNew;
        /// <summary>
        /// True if the specifier was added and not yet saved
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

        #endregion

        #region Collection Event Handling

        /// <summary>
        /// Raise the event to notify the change of a property in this object
        /// </summary>
        /// <param name="propertyName">Property that has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copy the delegate first so a handler removed on another thread between the null
            // check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
