/*
 * Declares the printing and PDF pipeline for projects. It covers printer selection, print and
 * processing runs, and saving and loading print settings and formats. It also handles detecting
 * PDF printers, converting PostScript to PDF through several converters, and copying or moving the
 * resulting PDF files. Settings and formats are tied to a Project and can optionally be read from
 * or written to a named file instead.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using Microsoft.Win32;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface IPrintProcessRepository
    {
		string CheckReset(Project proj); 
        string PrinterSetup(bool bSetLastUsedPrinter = true);
        bool PrintProject(Project proj, PrintProcess pp);
        bool ProcessProject(Project proj, PrintProcess pp);
        bool ProcessSubmittals(Project proj, string sPath = "");

        /// <summary>
        /// Header and footer strings default to empty, except the second footer, which defaults to
        /// a fixed pattern that holds a page token.
        /// </summary>
        bool PrintSIXMLFile(string sFilePath, PRTFORMAT pFormat, bool bShowPrintDlg = true, string sDefaultFileName = "", string sHeader1 = "", string sHeader2 = "", string sFooter1 = "", string sFooter2 = "|Page {page}|");

        void SaveSettings(Project proj, PrintProcess pp);
        PrintProcess ReadSettings(Project proj, string sOptionalFileName = "");

        PRTFORMAT ReadPrintFormat(Project proj, string sOptionalFileName = "");
        bool SavePrintFormat(Project proj, PRTFORMAT pformat, string sOptionalFileName = "");

        bool SetPrintFormatUnitsofMeasure(Project proj);

        bool ResetSettings(Project proj);

		/// <summary>
		/// pformat and proj are passed by ref, so the implementation may replace the caller's
		/// objects; output goes to the printer by default, and bExist defaults to false.
		/// </summary>
		void SetPrntFormat(ref PRTFORMAT pformat, ref Project proj, PrintProcess pp, bool btoPrinter = true, bool bExist = false);

        bool SetFilesInFolderToReadOnly(string sFolder, string fileMaskToSet = "*");

        /// <summary>
        /// Each PDF-printer check can be given a printer name; it is null when omitted.
        /// </summary>
        bool IsPDFPrinter(string sOptionalPrinter = null);
        bool IsSIPDFPrinter(string sOptionalPrinter = null);
        bool IsAdobePDFPrinter(string sOptionalPrinter = null);
        string GetSIPDFPrinter();
        string GetAdobePDF();
        string GetAdobeDistiller();

        bool IsOurPDFFile(string sFileName);
        void DeletePDFFiles(string sFolder, bool bOursOnly = false);

        /// <summary>
        /// The window handle defaults to IntPtr.Zero when none is supplied.
        /// </summary>
        string CheckForPStillFonts(IntPtr hWnd = default(IntPtr), bool bForceCopy = false);
        string PStillFileExt(string sInputPSFile, string sOutPutPDFFile);
        /// <summary>
        /// The output PDF path is passed by ref, so the caller's variable may be changed.
        /// </summary>
        string PStillDefaultPSFile(ref string sOutPutPDFFile);
        string ClearWorkingPSFile();
        /// <summary>
        /// Both converter entry points share a signature and take the extension wrapper by ref;
        /// each returns a string.
        /// </summary>
        string PStillFile(ref SIExtendWrapper siExt, string sPDFWorkPath, string sInputPSFile, string sOutPutPDFFile);
        string GhostScriptFile(ref SIExtendWrapper siExt, string sPDFWorkPath, string sInputPSFile, string sOutPutPDFFile);

        int DistillFiles(string sFolder);

        bool CopyPublishCoverPage(Job job, PrintProcess printProcess);
        bool SetAdobeOutputFile(Job job, PrintProcess printProcess);

        string CopyPDFFilesToSubfolder(PDFFolderOpts pdfFldOpts);
        string MovePDFFilesToFolder(string fromFolder, string toFolder);
        string CopyPDFFilesToFolder(PDFFolderOpts pdfFldOpts);

        /// <summary>
        /// These members take the PrintProcess by ref, so changes to its selections can replace the
        /// caller's instance.
        /// </summary>
        bool AddFilesFromProcessed(string sPath, ref PrintProcess pp, Project proj, ObservableCollection<Section> secList);
        bool CheckPrintOption(string sFileName, ref PrintProcess pp);
        bool AnyReportsSelected(ref PrintProcess pp);
    }
}
