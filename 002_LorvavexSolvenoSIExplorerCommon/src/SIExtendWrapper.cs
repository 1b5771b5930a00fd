/*
 * Wraps exports of the native SiExtend library in instance methods for a tick count, PostScript
 * conversion helpers, file and folder dialogs, URL downloads, shortcut creation, tailoring lists
 * and SIGenerateSR. Each public method turns its managed arguments into what the export expects.
 * Booleans are passed as integers, and a preallocated StringBuilder is passed wherever the native
 * side writes text back. The method then maps the native return code to a string, array or bool.
 * Calls that need an owner window get it from Extensions.GetMainWindowHandle. No method reads
 * state left by another, so the calls can be made in any order.
 */
namespace Lorvavex.Solveno.SIExplorer.Common {

    using System;
    using System.IO;
    using System.Text;
    using System.Linq;
    using System.Windows;
    using System.Runtime.InteropServices;

    public class SIExtendWrapper : IDisposable {
        private IntPtr pNativeObject = IntPtr.Zero;

        #region Common File Dialog Flags
        /// <summary>
        /// These are the Win32 common-dialog OPENFILENAME flag bits; OR them together to build the
        /// uFlags argument of SaveOrOpenFile, which tests OFN_ALLOWMULTISELECT itself.
        /// </summary>
        public const uint OFN_READONLY = 0x00000001;
        public const uint OFN_OVERWRITEPROMPT = 0x00000002;
        public const uint OFN_HIDEREADONLY = 0x00000004;
        public const uint OFN_NOCHANGEDIR = 0x00000008;
        public const uint OFN_SHOWHELP = 0x00000010;
        public const uint OFN_ENABLEHOOK = 0x00000020;
        public const uint OFN_ENABLETEMPLATE = 0x00000040;
        public const uint OFN_ENABLETEMPLATEHANDLE = 0x00000080;
        public const uint OFN_NOVALIDATE = 0x00000100;
        public const uint OFN_ALLOWMULTISELECT = 0x00000200;
        public const uint OFN_EXTENSIONDIFFERENT = 0x00000400;
        public const uint OFN_PATHMUSTEXIST = 0x00000800;
        public const uint OFN_FILEMUSTEXIST = 0x00001000;
        public const uint OFN_CREATEPROMPT = 0x00002000;
        public const uint OFN_SHAREAWARE = 0x00004000;
        public const uint OFN_NOREADONLYRETURN = 0x00008000;
        public const uint OFN_NOTESTFILECREATE = 0x00010000;
        public const uint OFN_NONETWORKBUTTON = 0x00020000;
        public const uint OFN_NOLONGNAMES = 0x00040000;     // force no long names for 4.x modules
        public const uint OFN_EXPLORER = 0x00080000;        // new look commdlg
        public const uint OFN_NODEREFERENCELINKS = 0x00100000;
        public const uint OFN_LONGNAMES = 0x00200000;       // force long names for 3.x modules
        public const uint OFN_ENABLEINCLUDENOTIFY = 0x00400000; // send include message to callback
        public const uint OFN_ENABLESIZING = 0x00800000;
        public const uint OFN_DONTADDTORECENT = 0x02000000;
        public const uint OFN_FORCESHOWHIDDEN = 0x10000000;    // Show All files including System and hidden files
        /// <summary>
        /// Preset value for uFlags, written in decimal rather than as an OR of the names above.
        /// </summary>
        public const uint SpecsIntactDefaultFlags = 2103296;   //SpecsIntact default flags
        #endregion

        #region DllImports
        /// <summary>
        /// Called by GetTickCount and returned unchanged as a signed int.
        /// </summary>
        [DllImport("SiExtend.dll")]
        private static extern int SIGetTickCount32();

        /// <summary>
        /// The StringBuilder is marshaled as an in/out ANSI buffer, and its capacity must cover
        /// uiLength characters; BestFitMapping = false with ThrowOnUnmappableChar makes the
        /// marshaler throw on a character with no ANSI equivalent instead of substituting a
        /// look-alike.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern uint CheckForPStillFonts(
            IntPtr hWnd,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedString,
            uint uiLength,
            int bTruncatePDF,
            int bForceCopy);

        /// <summary>
        /// The SIGetPSCvtOpts wrapper treats a return of 0 as success, unlike most exports here,
        /// where nonzero or exactly 1 means success.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int SIGetPSCvtOpts(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPDFWorkFolder,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPathPDFFile,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPathPSFile,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpOutBuffer,
            uint uiLength);

        /// <summary>
        /// Both buffers are in/out; PStillFile sizes inbuf to the input length plus one for the
        /// terminating null.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int SIExtcall_pstill_conv(
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder inbuf,
            Int32 iInLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder outbuf,
            Int32 iOutlen);

        /// <summary>
        /// bAddPDF and bAddFileName are int flags; GetPStillWorkingPostScriptFile passes 1 for
        /// both.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int SIGetSIAllUsersAppDataFolder(
            IntPtr hWnd,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpPathBuf,
            int iLen,
            int bAddPDF,
            int bAddFileName);

        /// <summary>
        /// EntryPoint binds the export SaveOpenFile to the managed name CallSaveOpenFile, leaving
        /// the public wrapper free to use its own name; lpPathBuf carries the default name in and
        /// the selected text out.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint="SaveOpenFile", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallSaveOpenFile(
            IntPtr hWnd,
            [In, Out,MarshalAs(UnmanagedType.LPStr)] StringBuilder lpPathBuf,
            Int32 iLen,
            Int32 bSaveFile,
            [MarshalAs(UnmanagedType.LPStr)] string szCaption,
            [MarshalAs(UnmanagedType.LPStr)] string szInFilter,
            [MarshalAs(UnmanagedType.LPStr)] string lpcDefPath,
            UInt32 dwFlags);

        /// <summary>
        /// Same buffer pattern as SaveOpenFile: lpPathBuf holds the starting folder on entry and
        /// the chosen folder on return.
        /// </summary>
        [DllImport("SIExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "BrowseForFolderName", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallBrowseForFolder(
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpPathBuf,
            UInt32 uiLen,
            Int32 iMustExist,
            Int32 iReadOnlyOK);

        /// <summary>
        /// The two download exports take identical arguments; DownloadURLToLocalFile chooses
        /// between them by bShowProgress.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "DownloadURLToFile", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallDownloadURLToFile(
            [MarshalAs(UnmanagedType.LPStr)] string szURL,
            [MarshalAs(UnmanagedType.LPStr)] string szLocalFile);

        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "DownloadURLToFileDialog", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallDownloadURLToFileDialog(
            [MarshalAs(UnmanagedType.LPStr)] string szURL,
            [MarshalAs(UnmanagedType.LPStr)] string szLocalFile);

        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "GhostPSDocument", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int GhostPSDocument(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPathPSFile,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPathPDFFile,
            int bDisplay);

        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "CreateTailoringList", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int CreateTailoringOptsList(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPStr)] string secFolder);

        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "CreateLink", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int CreateShortcut(
            [MarshalAs(UnmanagedType.LPStr)] string lpszPathLink,
            [MarshalAs(UnmanagedType.LPStr)] string lpszPathObj,
            [MarshalAs(UnmanagedType.LPStr)] string lpszOptionalArguments,
            [MarshalAs(UnmanagedType.LPStr)] string lpszOptionalDescription);

        /// <summary>
        /// The trailing bool uses default marshaling as a 4-byte Win32 BOOL, while the other flags
        /// in this class are passed as explicit ints.
        /// </summary>
        [DllImport("SiExtend.dll", SetLastError = true, CharSet = CharSet.Ansi, EntryPoint = "SIGenerateSR", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int GenerateSR(
            [MarshalAs(UnmanagedType.LPStr)] string inputFile,
            [MarshalAs(UnmanagedType.LPStr)] string inputFileLocation,
            [MarshalAs(UnmanagedType.LPStr)] string documentTitle,
            [MarshalAs(UnmanagedType.LPStr)] string documentJobName,
            [MarshalAs(UnmanagedType.LPStr)] string documentLocation,
            [MarshalAs(UnmanagedType.LPStr)] string documentContractNo,
            [MarshalAs(UnmanagedType.LPStr)] string documentContractor,
            int colorPattern,
            int alternateRowNumber,
            bool divider);
        #endregion

        #region Constructors
        public SIExtendWrapper() { }  // for languages that cannot handle non-default constructors

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose(true) suppresses finalization.
        /// </summary>
        ~SIExtendWrapper() { Dispose(false); }
        #endregion

        #region IDisposable
        // Implement IDisposable.
        public void Dispose() {
            Dispose(true);
        }
        #endregion

        public int GetTickCount() {
            return SIGetTickCount32();        
        }

        /// <summary>
        /// Returns whether the export reported success, and only then overwrites lpPathBuf with the
        /// text it wrote; on failure lpPathBuf keeps the caller's value.
        /// </summary>
        public bool CheckForPStillFonts(
            IntPtr hWnd,
            ref string lpPathBuf,
            bool bTruncatePDF,
            bool bForceCopy) {
            try {
                const Int32 MAX_PATH = 260;
                // MAX_PATH (260) serves as both the buffer capacity and the length told to the
                // export, so the two cannot disagree.
                StringBuilder returnedString = new StringBuilder(MAX_PATH);

                // True goes over as -1 and false as 0 here, whereas the other wrappers pass 1 for
                // true; any nonzero result counts as success.
                bool bRetVal = CheckForPStillFonts(
                    hWnd,
                    returnedString,
                    MAX_PATH,
                    bTruncatePDF == true ? -1 : 0,
                    bForceCopy == true ? -1 : 0) != 0;

                if (bRetVal == true)
                {
                    lpPathBuf = returnedString.ToString();
                }
                return bRetVal;

            } catch {
                // Exceptions, including marshaling errors for unmappable characters, propagate
                // unchanged.
                throw;
            }
        }


        /// <summary>
        /// Returns the option text the export writes, or null when the export returns anything
        /// other than 0.
        /// </summary>
        public string SIGetPSCvtOpts(string lpcPDFWorkFolder, string lpcPathPDFFile, string lpcPathPSFile)
        {
            // 2 * 8191 = 16382 characters, used as both the capacity and the declared length.
            const int MAX_BUF = 2 * 8191;
            
            try
            {
                string sCvtOpts = null;
                StringBuilder outBuffer = new StringBuilder(MAX_BUF);

                if (SIGetPSCvtOpts(lpcPDFWorkFolder, lpcPathPDFFile, lpcPathPSFile, outBuffer, MAX_BUF) == 0)
                {

                    sCvtOpts = outBuffer.ToString();

                }
                return sCvtOpts;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// sOutput is set to empty first, so a failing call leaves it empty instead of holding the
        /// caller's value; returns true only when the export returns 0.
        /// </summary>
        public bool PStillFile(string sInput, ref string sOutput) {
            bool bReturn = false; 
            const int MAX_BUF = 2 * 8191;
            sOutput = string.Empty;

            // Capacity is sInput.Length + 1 to leave room for the terminating null; for "abc" the
            // capacity is 4 and iInLen is 3. A null sInput throws NullReferenceException here,
            // before any native call.
            StringBuilder inBuf = new StringBuilder(sInput, sInput.Length + 1);
            StringBuilder outBuf = new StringBuilder(MAX_BUF);

            if (SIExtcall_pstill_conv(inBuf, sInput.Length, outBuf, MAX_BUF) == 0) {
                sOutput = outBuf.ToString();
                bReturn = true;
            }


            return bReturn;
        }

        /// <summary>
        /// Returns true only for a native result of exactly 1; bDisplay is sent as 1 or 0.
        /// </summary>
        public bool GhostScriptFile(string sInput, string sOutput, bool bDisplay = false) {
            return (GhostPSDocument(Extensions.GetMainWindowHandle(), sInput, sOutput, bDisplay == true ? 1 : 0) == 1);
        }

        /// <summary>
        /// Asks for the all-users application data folder with both add flags set to 1; returns an
        /// empty string when the export returns 0.
        /// </summary>
        public string GetPStillWorkingPostScriptFile() {
            string sPath = string.Empty;
            // 290 characters, used as both the capacity and the declared length.
            const Int32 iLen = 290;
            StringBuilder outBuffer = new StringBuilder(iLen);

            if (SIGetSIAllUsersAppDataFolder(Extensions.GetMainWindowHandle(), outBuffer, iLen, 1, 1) != 0) {
                sPath = outBuffer.ToString();
            }
            return sPath;
        }


        /// <param name="uFlags">
        ///         OFN_READONLY, OFN_OVERWRITEPROMPT, OFN_HIDEREADONLY, OFN_NOCHANGEDIR, OFN_SHOWHELP,
        ///         OFN_ENABLEHOOK, OFN_ENABLETEMPLATE, OFN_ENABLETEMPLATEHANDLE, OFN_NOVALIDATE, OFN_ALLOWMULTISELECT,
        ///         OFN_EXTENSIONDIFFERENT, OFN_PATHMUSTEXIST, OFN_FILEMUSTEXIST, OFN_CREATEPROMPT, OFN_SHAREAWARE,
        ///         OFN_NOREADONLYRETURN, OFN_NOTESTFILECREATE, OFN_NONETWORKBUTTON, OFN_NOLONGNAMES, OFN_EXPLORER,
        ///         OFN_NODEREFERENCELINKS, OFN_LONGNAMES, OFN_ENABLEINCLUDENOTIFY, OFN_ENABLESIZING, OFN_DONTADDTORECENT,
        ///         OFN_FORCESHOWHIDDEN
        /// </param>
        public string[] SaveOrOpenFile(
            string sDefaultName = "",
            bool bSave = true,
            string sCaption = "",
            string sFilter = "",
            string sDefPath = "",
            uint uFlags = 0) {
            // Stays null when the export returns 0; on success Split yields at least one element,
            // so callers must test for null rather than for an empty array.
            string[] sArray = null;
            // 290 characters is the single-selection size; a multi-select request grows the buffer
            // to 20260 below to hold many names.
            Int32 iLen = 290;
            // OFN_EXPLORER is forced on whenever multi-select is requested: uFlags = 0x200 becomes
            // 0x80200 and iLen becomes 20260. The uFlags > 0 test only skips the bit check when
            // uFlags is zero.
            if (uFlags > 0 && CheckBit(uFlags, OFN_ALLOWMULTISELECT)) {
                uFlags = uFlags | OFN_EXPLORER;
                iLen = 20260;
            }
            StringBuilder outBuffer = new StringBuilder(iLen);
            // The default name becomes the buffer's initial contents, so the export receives it on
            // entry; a null sDefaultName appends nothing.
            outBuffer.Append(sDefaultName);

            if (CallSaveOpenFile(
                Extensions.GetMainWindowHandle(),
                outBuffer,
                iLen,
                bSave == true ? 1 : 0,
                sCaption,
                sFilter,
                sDefPath,
                uFlags) != 0) {
                    // The returned text is split on '|': "a.txt|b.txt" gives two elements, and
                    // text without '|' gives a one-element array.
                    sArray = outBuffer.ToString().Split(new[] { '|' }); ;
            }
            return sArray;
        }

        /// <summary>
        /// Returns the chosen folder, or an empty string when the export returns 0; sDefaultPath
        /// seeds the buffer, and a null value appends nothing.
        /// </summary>
        public string BrowseForFolder(string sDefaultPath, bool bFolderMustExist = false, bool bReadOnlyOK = false) {
            string sFolder = string.Empty;
            const Int32 iLen = 290;
            StringBuilder outBuffer = new StringBuilder(iLen);
            outBuffer.Append(sDefaultPath);

            if (CallBrowseForFolder(outBuffer, iLen, bFolderMustExist == true ? 1 : 0, bReadOnlyOK == true ? 1 : 0) != 0) {
                sFolder = outBuffer.ToString();
            }
            return sFolder;
        }

        /// <summary>
        /// Returns 0 without calling native code when either string is null or empty; otherwise it
        /// returns the raw export result unchanged.
        /// </summary>
        public int DownloadURLToLocalFile(string sURL, string sLocalFile, bool bShowProgress = false) {
            Int32 iRet = 0;
            if (string.IsNullOrEmpty(sURL) == false && string.IsNullOrEmpty(sLocalFile) == false) {
                if (bShowProgress) {
                    iRet = CallDownloadURLToFileDialog(sURL, sLocalFile);
                } else {
                    iRet = CallDownloadURLToFile(sURL, sLocalFile);
                }
            }
            return iRet;
        }

        /// <summary>
        /// Returns false for a null or empty folder without calling the export; otherwise it
        /// returns true only when the export returns exactly 1.
        /// </summary>
        public bool SICreateTailoringOpts(string secFolder) {
            bool bRet = false;
            if (string.IsNullOrEmpty(secFolder) == false) {
                bRet = CreateTailoringOptsList(Extensions.GetMainWindowHandle(), secFolder) == 1;
            }
            return bRet;
        }

        /// <summary>
        /// Returns false without calling the export unless both paths are non-empty; success means
        /// a native result of exactly 1, and the optional strings are passed as given.
        /// </summary>
        public bool SICreateShortcut(
            string sShortcutPath,
            string sApplicationPath,
            string sOptionalArgs = "",
            string sOptionalDescription = "") {
            bool bRet = false;
            if (string.IsNullOrEmpty(sShortcutPath) == false && string.IsNullOrEmpty(sApplicationPath) == false) {
                bRet = CreateShortcut(
                    sShortcutPath,
                    sApplicationPath,
                    sOptionalArgs,
                    sOptionalDescription) == 1;
            }
            return bRet;
        }

        /// <summary>
        /// Only inputFile is checked; the other strings go to the export as given, even null or
        /// empty, and success means a native result of exactly 1.
        /// </summary>
        public bool SIGenerateSR(
              string inputFile
            , string inputFileLocation
            , string documentTitle
            , string documentJobName
            , string documentLocation
            , string documentContractNo
            , string documentContractor
            , int colorPattern
            , int alternateRowNumber
            , bool divider) {
            bool bRet = false;
            if (string.IsNullOrEmpty(inputFile) == false) {
                bRet = GenerateSR(
                    inputFile
                    , inputFileLocation
                    , documentTitle
                    , documentJobName
                    , documentLocation
                    , documentContractNo
                    , documentContractor
                    , colorPattern
                    , alternateRowNumber
                    , divider
                ) == 1;
            }
            return bRet;
        }


        #region Dispose Implementation

        /// <summary>
        /// /// Dispose implementation
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            // Free all shared resources
            if (pNativeObject != IntPtr.Zero) {
                // Resetting the field means a second Dispose finds nothing to clear.
                pNativeObject = IntPtr.Zero;
            }

            // Only the explicit Dispose path passes true; the finalizer passes false, because by
            // then finalization is already running.
            if (bDisposing == true) {
                // Suppress finalization of this object (just once)
                GC.SuppressFinalize(this);
            }

        }

        /// <summary>
        /// Returns true when any bit of uiMask is set in uinVal: 0x280 &amp; 0x200 = 0x200 gives
        /// true, and 0x80 &amp; 0x200 = 0 gives false.
        /// </summary>
        protected bool CheckBit(uint uinVal, uint uiMask) {

            return (uinVal & uiMask) == 0 ? false : true;
        }
        #endregion   // Dispose Implementation

    }
}
