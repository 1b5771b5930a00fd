namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Win32 show commands passed to ShellExecute.
    /// </summary>
    public enum WindowShowStyle
    {
        /// <summary>
        /// Equals the Win32 SW_SHOWNORMAL show command.
        /// </summary>
        ShowNormal = 1
    }
}
