using System;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Shows the context help of SpecsIntact from the help file in the application folder.
    /// </summary>
    public class HelpRepository : IHelpRepository
    {
        #region Members

        private const string HelpFileName = "SpecsIntact.chm";

        // The program sets it once at start; every HelpRepository uses it.
        private static string helpPath = string.Empty;

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the folder that holds the help file.
        /// </summary>
        /// <param name="helpPath">The folder, the application folder.</param>
        public void SetHelpPath(string helpPath)
        {
            HelpRepository.helpPath = helpPath;
        }

        /// <summary>
        /// Shows the help topic for the window.
        /// </summary>
        /// <param name="hWnd">Handle of the window asking for help.</param>
        /// <param name="helpId">The help topic.</param>
        public void ShowHelp(IntPtr hWnd, ContextHelpID helpId)
        {
            try
            {
                // An unset folder falls back to the application path from the registry. That path
                // is kept in the static field for all later calls.
                if (string.IsNullOrEmpty(HelpRepository.helpPath))
                {
                    HelpRepository.helpPath = new RegistryFunctions().GetAppPath();
                }

                // The wrapper is made and disposed on each call; it is given the folder and the
                // file name separately.
                using (SIHtmHlpWrapper helpWrapper = new SIHtmHlpWrapper(HelpRepository.helpPath, HelpFileName))
                {
                    helpWrapper.CallRoboHelp(hWnd, (uint)helpId);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                // Logged, then rethrown to the caller.
                throw;
            }
        }

        #endregion
    }
}
