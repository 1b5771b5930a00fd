namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System.ComponentModel;

    /// <summary>
    /// A tab of a dialog
    /// </summary>
    public class Tab : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a visible tab
        /// </summary>
        public Tab()
        {
            // New tabs start visible. No handler can be attached yet inside the constructor, so
            // this assignment raises no event anyone sees.
            this.IsVisible = true;
        }

        /// <summary>
        /// Create a visible tab with a name
        /// </summary>
        /// <param name="name">Name of the tab</param>
        public Tab(string name)
            : this()
        {
            // Chaining to this() sets visibility before the name, so every tab built by name is
            // visible too.
            this.Name = name;
        }

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        private string name;
        /// <summary>
        /// Name of the tab
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                // Assigning the current value raises nothing, so repeated writes do not refresh
                // bindings.
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        private bool isVisible;
        /// <summary>
        /// True if the tab is shown
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set
            {
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.RaisePropertyChanged("IsVisible");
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
            // The handler is copied first so that a subscriber removing itself between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
