// A replacement for the TaskDialogInterop library (a WPF task dialog), which no registry serves.
// Written from its callers in SpecsIntact: only the members they use.
namespace TaskDialogInterop
{
    using System.Windows;

    /// <summary>
    /// What a task dialog shows: texts, icon, buttons and check box.
    /// </summary>
    public class TaskDialogOptions
    {
        /// <summary>
        /// A new set of options with nothing set.
        /// </summary>
        public static TaskDialogOptions Default
        {
            get { return new TaskDialogOptions(); }
        }

        /// <summary>
        /// The window that owns the dialog; null for none.
        /// </summary>
        public Window Owner { get; set; }

        /// <summary>
        /// The window title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The large text at the top of the dialog.
        /// </summary>
        public string MainInstruction { get; set; }

        /// <summary>
        /// The text below the main instruction.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Further text, shown when the user expands the details.
        /// </summary>
        public string ExpandedInfo { get; set; }

        /// <summary>
        /// The icon beside the main instruction.
        /// </summary>
        public VistaTaskDialogIcon MainIcon { get; set; }

        /// <summary>
        /// The standard buttons.
        /// </summary>
        public TaskDialogCommonButtons CommonButtons { get; set; }

        /// <summary>
        /// Command link buttons, one per text: the first line is the command, the next lines describe it.
        /// </summary>
        public string[] CommandButtons { get; set; }

        /// <summary>
        /// Push buttons with these texts.
        /// </summary>
        public string[] CustomButtons { get; set; }

        /// <summary>
        /// Radio buttons with these texts; the first one starts selected.
        /// </summary>
        public string[] RadioButtons { get; set; }

        /// <summary>
        /// Index of the command (or else custom) button that is the default button.
        /// </summary>
        public int? DefaultButtonIndex { get; set; }

        /// <summary>
        /// Text of the verification check box; no check box when empty.
        /// </summary>
        public string VerificationText { get; set; }

        /// <summary>
        /// True when Escape or the window's close box may cancel the dialog even without a Cancel or Close button.
        /// </summary>
        public bool AllowDialogCancellation { get; set; }
    }
}
