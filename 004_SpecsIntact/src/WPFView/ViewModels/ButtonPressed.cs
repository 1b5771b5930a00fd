namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    /// <summary>
    /// The command buttons of a task dialog by index (TaskDialogResult.CommandButtonResult).
    /// </summary>
    public enum ButtonPressed
    {
        /// <summary>
        /// The first command button: replace.
        /// </summary>
        replace = 0
    }
}
