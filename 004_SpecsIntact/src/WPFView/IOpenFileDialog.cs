namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// The settings and results of an open-file dialog, as IDialogService.ShowOpenFileDialog takes them.
    /// </summary>
    public interface IOpenFileDialog
    {
        /// <summary>
        /// Whether the dialog adds the default extension to a file name typed without one.
        /// </summary>
        bool AddExtension { get; set; }

        /// <summary>
        /// Whether the dialog accepts only files that exist.
        /// </summary>
        bool CheckFileExists { get; set; }

        /// <summary>
        /// Whether the dialog accepts only paths that exist.
        /// </summary>
        bool CheckPathExists { get; set; }

        /// <summary>
        /// The default extension.
        /// </summary>
        string DefaultExt { get; set; }

        /// <summary>
        /// The chosen file (full path).
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// The chosen files (full paths), when Multiselect is on.
        /// </summary>
        string[] FileNames { get; set; }

        /// <summary>
        /// The file type filter, e.g. "Text Files (*.txt)|*.txt".
        /// </summary>
        string Filter { get; set; }

        /// <summary>
        /// The folder the dialog opens in.
        /// </summary>
        string InitialDirectory { get; set; }

        /// <summary>
        /// The dialog's title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Whether more than one file may be chosen.
        /// </summary>
        bool Multiselect { get; set; }
    }
}
