/*
 * Holds one review cycle of a job schedule and tells listeners, such as data bindings, when any
 * value changes. The cycle has an operator, a percentage and hours, all kept as text, and three
 * optional dates. Each setter compares the new value with the stored one. Only when they differ
 * does it store the value and call RaisePropertyChanged with the public property's name, so
 * assigning an equal value raises nothing. Percentage and Hours are never parsed here, so any
 * text, including null, is accepted.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{

    using System.ComponentModel;

    /// <summary>
    /// One review cycle of a job schedule
    /// </summary>
    public class JobCycle : INotifyPropertyChanged
    {

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties and Fields

        /// <summary>
        /// The event names the public property (Operator), not this field, because listeners match
        /// that name.
        /// </summary>
        private string operatorName;
        /// <summary>
        /// Operator of the cycle
        /// </summary>
        public string Operator
        {
            get { return this.operatorName; }
            set
            {
                // String != compares content, so an equal string from another source raises no
                // event; null to empty string does raise one.
                if (this.operatorName != value)
                {
                    this.operatorName = value;
                    this.RaisePropertyChanged("Operator");
                }
            }
        }

        private string percentage;
        /// <summary>
        /// Percentage complete
        /// </summary>
        public string Percentage
        {
            get { return this.percentage; }
            set
            {
                if (this.percentage != value)
                {
                    this.percentage = value;
                    this.RaisePropertyChanged("Percentage");
                }
            }
        }

        private System.Nullable<System.DateTime> dateReceived;
        /// <summary>
        /// Date received
        /// </summary>
        public System.Nullable<System.DateTime> DateReceived
        {
            get { return this.dateReceived; }
            set
            {
                // Lifted nullable comparison: null to a date, or a date back to null, counts as a
                // change. Two dates compare by ticks only, ignoring DateTimeKind.
                if (this.dateReceived != value)
                {
                    this.dateReceived = value;
                    this.RaisePropertyChanged("DateReceived");
                }
            }
        }

        private System.Nullable<System.DateTime> dateDue;
        /// <summary>
        /// Date due
        /// </summary>
        public System.Nullable<System.DateTime> DateDue
        {
            get { return this.dateDue; }
            set
            {
                if (this.dateDue != value)
                {
                    this.dateDue = value;
                    this.RaisePropertyChanged("DateDue");
                }
            }
        }

        private System.Nullable<System.DateTime> dateDelivered;
        /// <summary>
        /// Date delivered
        /// </summary>
        public System.Nullable<System.DateTime> DateDelivered
        {
            get { return this.dateDelivered; }
            set
            {
                if (this.dateDelivered != value)
                {
                    this.dateDelivered = value;
                    this.RaisePropertyChanged("DateDelivered");
                }
            }
        }

        private string hours;
        /// <summary>
        /// Hours spent
        /// </summary>
        public string Hours
        {
            get { return this.hours; }
            set
            {
                if (this.hours != value)
                {
                    this.hours = value;
                    this.RaisePropertyChanged("Hours");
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
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot make the call hit null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                // The sender is this cycle and the argument carries the name given. A misspelt
                // name compiles, but no binding updates.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
