using System;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Shows the context help of SpecsIntact.
    /// </summary>
    public interface IHelpRepository
    {
        /// <summary>
        /// Sets the folder that holds the help file.
        /// </summary>
        void SetHelpPath(string helpPath);

        /// <summary>
        /// Shows the help topic for the window.
        /// </summary>
        void ShowHelp(IntPtr hWnd, ContextHelpID helpId);
    }
}
