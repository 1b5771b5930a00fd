// A replacement for the TaskDialogInterop library (a WPF task dialog), which no registry serves.
// Written from its callers in SpecsIntact: only the members they use.
namespace TaskDialogInterop
{
    /// <summary>
    /// The standard buttons shown at the bottom of a task dialog.
    /// </summary>
    public enum TaskDialogCommonButtons
    {
        /// <summary>
        /// No standard buttons.
        /// </summary>
        None = 0,

        /// <summary>
        /// An OK and a Cancel button.
        /// </summary>
        OKCancel = 1,

        /// <summary>
        /// A Close button.
        /// </summary>
        Close = 2
    }
}
