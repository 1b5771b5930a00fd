using System.ComponentModel;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// The five text fields of a window's status bar.
    /// </summary>
    public class StatusBar : INotifyPropertyChanged
    {
        #region Members

        private string textBlock1;
        private string textBlock2;
        private string textBlock3;
        private string textBlock4;
        private string textBlock5;

        #endregion

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        /// <summary>
        /// First field (the selected Job or Master).
        /// </summary>
        public string TextBlock1
        {
            get { return this.textBlock1; }
            set
            {
                if (this.textBlock1 != value)
                {
                    this.textBlock1 = value;
                    this.RaisePropertyChanged("TextBlock1");
                }
            }
        }

        /// <summary>
        /// Second field (the title or a status line).
        /// </summary>
        public string TextBlock2
        {
            get { return this.textBlock2; }
            set
            {
                if (this.textBlock2 != value)
                {
                    this.textBlock2 = value;
                    this.RaisePropertyChanged("TextBlock2");
                }
            }
        }

        /// <summary>
        /// Third field (the number of files).
        /// </summary>
        public string TextBlock3
        {
            get { return this.textBlock3; }
            set
            {
                if (this.textBlock3 != value)
                {
                    this.textBlock3 = value;
                    this.RaisePropertyChanged("TextBlock3");
                }
            }
        }

        /// <summary>
        /// Fourth field (the date).
        /// </summary>
        public string TextBlock4
        {
            get { return this.textBlock4; }
            set
            {
                if (this.textBlock4 != value)
                {
                    this.textBlock4 = value;
                    this.RaisePropertyChanged("TextBlock4");
                }
            }
        }

        /// <summary>
        /// Fifth field (the time).
        /// </summary>
        public string TextBlock5
        {
            get { return this.textBlock5; }
            set
            {
                if (this.textBlock5 != value)
                {
                    this.textBlock5 = value;
                    this.RaisePropertyChanged("TextBlock5");
                }
            }
        }

        #endregion

        #region Private Methods

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
