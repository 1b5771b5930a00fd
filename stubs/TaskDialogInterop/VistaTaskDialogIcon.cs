// A replacement for the TaskDialogInterop library (a WPF task dialog), which no registry serves.
// Written from its callers in SpecsIntact: only the members they use.
namespace TaskDialogInterop
{
    /// <summary>
    /// The icon shown beside the main instruction of a task dialog.
    /// </summary>
    public enum VistaTaskDialogIcon
    {
        /// <summary>
        /// No icon.
        /// </summary>
        None = 0,

        /// <summary>
        /// The information icon.
        /// </summary>
        Information = 1,

        /// <summary>
        /// The warning icon.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// The error icon.
        /// </summary>
        Error = 3
    }
}
