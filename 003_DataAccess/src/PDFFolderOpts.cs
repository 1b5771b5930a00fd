namespace Lorvavex.Solveno.SIExplorer.Data
{

    /// <summary>
    /// Where published PDF files go after they are made
    /// </summary>
    public class PDFFolderOpts
    {

        /// <summary>
        /// Create the options
        /// </summary>
        /// <param name="pdfFilesPath">Folder the PDF files are made in</param>
        /// <param name="pdfSubFolder">Sub folder of the PDF folder to copy them to</param>
        /// <param name="externalPdfFolder">Other folder to copy them to</param>
        /// <param name="copyToPDFSubFolder">True to copy them to the sub folder</param>
        /// <param name="retainExistingPDFFiles">True to keep the files already in the sub folder</param>
        /// <param name="useGhostScript">True to make them with GhostScript</param>
        /// <param name="copyToExternalFolder">True to copy them to the other folder</param>
        public PDFFolderOpts(string pdfFilesPath, string pdfSubFolder, string externalPdfFolder, bool copyToPDFSubFolder, bool retainExistingPDFFiles, bool useGhostScript, bool copyToExternalFolder)
        {
            // No checks are made here. The copy methods skip their copy when a needed path is null
            // or empty.
            this.PdfFilesPath = pdfFilesPath;
            // Joined to PdfFilesPath with Path.Combine, so a rooted value replaces PdfFilesPath.
            this.PdfSubFolder = pdfSubFolder;
            this.ExternalPdfFolder = externalPdfFolder;
            this.CopyToPDFSubFolder = copyToPDFSubFolder;
            // When false, CopyPDFFilesToSubfolder first deletes every PDF in the sub folder, not
            // only those it copies.
            this.RetainExistingPDFFiles = retainExistingPDFFiles;
            this.UseGhostScript = useGhostScript;
            this.CopyToExternalFolder = copyToExternalFolder;
        }

        #region Public Properties

        /// <summary>
        /// Folder the PDF files are made in
        /// </summary>
        public string PdfFilesPath { get; private set; }

        /// <summary>
        /// Sub folder of the PDF folder to copy the files to
        /// </summary>
        public string PdfSubFolder { get; private set; }

        /// <summary>
        /// Other folder to copy the files to
        /// </summary>
        public string ExternalPdfFolder { get; private set; }

        /// <summary>
        /// True to copy the files to the sub folder
        /// </summary>
        public bool CopyToPDFSubFolder { get; private set; }

        /// <summary>
        /// True to keep the files already in the sub folder
        /// </summary>
        public bool RetainExistingPDFFiles { get; private set; }

        /// <summary>
        /// True to make the PDF files with GhostScript
        /// </summary>
        public bool UseGhostScript { get; private set; }

        /// <summary>
        /// True to copy the files to the other folder
        /// </summary>
        public bool CopyToExternalFolder { get; private set; }

        #endregion
    }
}
