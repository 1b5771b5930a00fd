using System;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Event data that carries one string.
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event data with its string.
        /// </summary>
        public StringEventArgs(string status)
        {
            this.Status = status;
        }

        /// <summary>
        /// The string the event carries.
        /// </summary>
        public string Status { get; private set; }
    }
}
