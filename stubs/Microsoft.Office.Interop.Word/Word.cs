// Stand-in for Microsoft Word's COM interop (Microsoft.Office.Interop.Word), a host program that is
// not part of these sources. It holds only the types and members WordPublishRepository uses; on
// Windows with Office installed, the real interop assembly takes its place.
namespace Microsoft.Office.Interop.Word
{
    using System.Collections;

    /// <summary>
    /// Word itself, as created from the "Word.Application" ProgID.
    /// </summary>
    public interface Application : _Application
    {
    }

    /// <summary>
    /// The members of Word's application object.
    /// </summary>
    public interface _Application
    {
        /// <summary>
        /// Word's version number ("16.0" for example).
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Whether Word's window shows.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// The file converters Word has.
        /// </summary>
        FileConverters FileConverters { get; }

        /// <summary>
        /// The open documents.
        /// </summary>
        Documents Documents { get; }

        /// <summary>
        /// Closes Word; SaveChanges 0 leaves changed documents unsaved.
        /// </summary>
        void Quit(object SaveChanges);
    }

    /// <summary>
    /// The file converters Word has, enumerated as FileConverter.
    /// </summary>
    public interface FileConverters : IEnumerable
    {
    }

    /// <summary>
    /// A file converter of Word.
    /// </summary>
    public interface FileConverter
    {
        /// <summary>
        /// Whether the converter can open files.
        /// </summary>
        bool CanOpen { get; }

        /// <summary>
        /// The file name extensions of the converter ("pdf" for example).
        /// </summary>
        string Extensions { get; }

        /// <summary>
        /// The format number to open a file with this converter.
        /// </summary>
        int OpenFormat { get; }
    }

    /// <summary>
    /// The open documents of Word.
    /// </summary>
    public interface Documents
    {
        /// <summary>
        /// Opens a file as a document, without the repair dialog.
        /// </summary>
        _Document OpenNoRepairDialog(object FileName, object Format = null, object Encoding = null);
    }

    /// <summary>
    /// A document open in Word.
    /// </summary>
    public interface _Document
    {
        /// <summary>
        /// Saves the document to the file in the format.
        /// </summary>
        void SaveAs(object FileName = null, object FileFormat = null);

        /// <summary>
        /// Closes the document.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Formats Word saves documents in.
    /// </summary>
    public enum WdSaveFormat
    {
        /// <summary>
        /// Word document (.docx).
        /// </summary>
        wdFormatXMLDocument = 12
    }
}
