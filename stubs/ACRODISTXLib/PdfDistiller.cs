// Stand-in for Acrobat Distiller's COM interop (ACRODISTXLib), a host program that is not
// part of these sources. It holds only the members AcroDistill calls; on Windows with Acrobat
// installed, the real interop assembly takes its place.
namespace ACRODISTXLib
{
    /// <summary>
    /// Acrobat Distiller: turns a PostScript file into a PDF file.
    /// </summary>
    public interface PdfDistiller
    {
        /// <summary>
        /// 1 shows Distiller's progress window, 0 hides it.
        /// </summary>
        int bShowWindow { get; set; }

        /// <summary>
        /// Distills the PostScript file into the PDF file with the given job options.
        /// </summary>
        short FileToPDF(string strInputPostScript, string strOutputPDF, string strJobOptions);
    }
}
