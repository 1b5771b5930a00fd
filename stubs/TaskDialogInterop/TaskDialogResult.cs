// A replacement for the TaskDialogInterop library (a WPF task dialog), which no registry serves.
// Written from its callers in SpecsIntact: only the members they use.
namespace TaskDialogInterop
{
    /// <summary>
    /// What the user chose in a task dialog.
    /// </summary>
    public class TaskDialogResult
    {
        /// <summary>
        /// The standard button that closed the dialog (None when a command or custom button did).
        /// </summary>
        public TaskDialogSimpleResult Result { get; internal set; }

        /// <summary>
        /// Index of the selected radio button; null when the dialog had none.
        /// </summary>
        public int? RadioButtonResult { get; internal set; }

        /// <summary>
        /// Index of the command button that closed the dialog; null when no command button did.
        /// </summary>
        public int? CommandButtonResult { get; internal set; }

        /// <summary>
        /// Index of the custom button that closed the dialog; null when no custom button did.
        /// </summary>
        public int? CustomButtonResult { get; internal set; }

        /// <summary>
        /// Whether the verification check box was checked; null when the dialog had none.
        /// </summary>
        public bool? VerificationChecked { get; internal set; }
    }
}
