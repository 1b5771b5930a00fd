// A replacement for the TaskDialogInterop library (a WPF task dialog), which no registry serves.
// Written from its callers in SpecsIntact: only the members they use.
namespace TaskDialogInterop
{
    /// <summary>
    /// Which standard button closed a task dialog.
    /// </summary>
    public enum TaskDialogSimpleResult
    {
        /// <summary>
        /// No standard button: a command or custom button closed the dialog.
        /// </summary>
        None = 0,

        /// <summary>
        /// The OK button.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// The Cancel button, or the dialog was cancelled (Escape or the window's close box).
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// The Close button.
        /// </summary>
        Close = 3
    }
}
