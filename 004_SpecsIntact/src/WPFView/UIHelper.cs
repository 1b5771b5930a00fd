using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Helpers for the user interface.
    /// </summary>
    public static class UIHelper
    {
        #region Members

        private static bool isBusy;

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the wait cursor until the application is idle again.
        /// </summary>
        public static void SetBusyState()
        {
            SetBusyState(true);
        }

        /// <summary>
        /// Shows the wait cursor until the application is idle again (true), or restores the normal cursor now (false).
        /// </summary>
        public static void SetBusyState(bool busy)
        {
            if (busy == isBusy)
            {
                return;
            }

            isBusy = busy;
            Mouse.OverrideCursor = busy ? Cursors.Wait : null;

            if (busy)
            {
                // Once the dispatcher has worked off everything queued now, the work is done.
                new DispatcherTimer(TimeSpan.Zero, DispatcherPriority.ApplicationIdle, DispatcherTimerTick, Dispatcher.CurrentDispatcher);
            }
        }

        #endregion

        #region Private Methods

        private static void DispatcherTimerTick(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = sender as DispatcherTimer;

            if (dispatcherTimer != null)
            {
                SetBusyState(false);
                dispatcherTimer.Stop();
            }
        }

        #endregion
    }
}
