/*
 * Wraps the native Printjob32 exports used for printing. These read the default printer into a
 * PRINTINFO, let the user pick a printer or set one by name, and print job sections or a disk file
 * with a PRTFORMAT. A PRINTINFO filled by GetDefaultPrinterInfo, SIPrinterSelect or SetPrintInfo
 * is what PrintJobRet and PrintSIFile take. ClearPrintInfo hands it to the export that clears
 * device settings. The constructor loads a library from the given location, and Dispose frees it.
 */
namespace Lorvavex.Solveno.SIExplorer.Common {

    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;

    public class SIPrintJobWrapper : IDisposable {
        /// <summary>
        /// Capacity and declared length of the GetProfileString buffer in SetPrintInfo.
        /// </summary>
        private const int MAXBUFFERSIZE = 256;
        /// <summary>
        /// Module handle from the constructor; it stays nonzero until Dispose frees it.
        /// </summary>
        private IntPtr pNativeObject = IntPtr.Zero;

        #region DllImports For Printing
        /// <summary>
        /// Every export here uses StdCall and ANSI strings; PRINTINFO and PRTFORMAT go by ref so
        /// the native side can fill in or update them.
        /// </summary>
        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "SIGetDefaultPrinter", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern void GetDefaultPrinter(
                IntPtr hWnd,
                ref PRINTINFO info);

        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "ClearDeviceFreeSettings", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern void ClearPrintDevice(
                ref PRINTINFO info);

        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int SetSIPrinter(
                IntPtr hWnd,
                ref PRINTINFO info);

        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern void SetDevice(
                IntPtr hWnd,
                ref PRINTINFO info);

        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "PrintJobRet", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallPrintJobRet(
                IntPtr hWnd,
                ref PRINTINFO info,
                ref PRTFORMAT fmt,
                [MarshalAs(UnmanagedType.LPStr)]string secList,
                [MarshalAs(UnmanagedType.LPStr)]string tplList,
                int isJob,
                [MarshalAs(UnmanagedType.LPStr)]string wrkDir);

        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "PrintDiskFile", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallPrintDiskFile(
                IntPtr hWnd,
                ref PRINTINFO info,
                ref PRTFORMAT fmt,
                [MarshalAs(UnmanagedType.LPStr)]string wrkDir);

        [DllImport("Printjob32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "FillInHeaderFooter", BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern int CallFillInHeaderFooter(
                ref PRTFORMAT fmt,
                int bSkipHdrFtr,
                int iPage,
                [MarshalAs(UnmanagedType.LPStr)]string lpSection);
        #endregion

        /// <summary>
        /// The handle from LoadLibrary is kept for FreeLibrary in Dispose; if it is IntPtr.Zero,
        /// Dispose skips the free.
        /// </summary>
        public SIPrintJobWrapper(string libraryLocation) { pNativeObject = NativeMethods.LoadLibrary(libraryLocation); }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose(true) suppresses finalization.
        /// </summary>
        ~SIPrintJobWrapper() { Dispose(false); }

        // Implement IDisposable.
        public void Dispose() {
            Dispose(true);
        }

        public PRINTINFO GetDefaultPrinterInfo() {
            try {
                PRINTINFO printInfo = new PRINTINFO();
                // Settings starts as IntPtr.Zero before the export fills the structure.
                printInfo.Settings = IntPtr.Zero;
                GetDefaultPrinter(Extensions.GetMainWindowHandle(), ref printInfo);
                return printInfo;
            } catch {
                throw;
            }
        }

        public void ClearPrintInfo(ref PRINTINFO pInfo) {
            ClearPrintDevice(ref pInfo);
        }

        /// <summary>
        /// Returns true only for a positive export result; any exception is swallowed and reported
        /// as false.
        /// </summary>
        public bool SIPrinterSelect(ref PRINTINFO pInfo) {
            bool bNext = false;
            try {
                bNext = SetSIPrinter(Extensions.GetMainWindowHandle(), ref pInfo) > 0 ? true : false;
            } catch (Exception) { }
            return bNext;
        }

        /// <summary>
        /// Looks up sPrinter in the "devices" section of the Windows profile, whose value has the
        /// form driver,port; a missing entry makes GetProfileString return 0, and the method then
        /// returns false without touching pInfo.
        /// </summary>
        public bool SetPrintInfo(string sPrinter, ref PRINTINFO pInfo) {
            bool bRetVal = false;
            string devdrv = null;
            string devport = null;

            StringBuilder buffer = new StringBuilder(MAXBUFFERSIZE);

            if (NativeMethods.GetProfileString(
                 "devices",
                 sPrinter,
                 string.Empty,
                 buffer,
                 MAXBUFFERSIZE) > 0) { 
                // Embedded null characters are removed before splitting.
                string sBuf = buffer.ToString().Replace("\0",string.Empty);

                string[] sBufs = sBuf.Split(new char[] { ',' });  // split device string with
                // "winspool,Ne01:" gives driver "winspool" and port "Ne01:", and any fields after
                // the second are ignored; a value with no comma becomes the driver, and the port
                // falls back to "LPT1:".
                if (sBufs.GetLength(0) > 1) {
                    devdrv = sBufs[0];
                    devport = sBufs[1];
                } else {
                    devdrv = sBuf;
                    devport = "LPT1:";
                }

                bRetVal = true;
                pInfo.Device = sPrinter;
                pInfo.Driver = devdrv;
                pInfo.Port = devport;

                // The export receives the device only after Device, Driver and Port are all set.
                SetDevice(Extensions.GetMainWindowHandle(), ref pInfo);
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns true for any nonzero export result; exceptions are caught and turned into false,
        /// unlike PrintSIFile, which lets them propagate.
        /// </summary>
        public bool PrintJobRet(
                IntPtr hWindow,
                PRINTINFO pi,
                PRTFORMAT pf,
                string sectionList,
                string tplList,
                bool isJob,
                string workDir
        ) {
            bool value = false;
            try {
                value = (CallPrintJobRet(hWindow, ref pi, ref pf, sectionList, tplList, isJob == true ? 1 : 0, workDir) != 0) ? true : false;
            } catch (Exception) {
                value = false;
            }
            return value;
        }

        public bool PrintSIFile(
                IntPtr hWindow,
                PRINTINFO pi,
                PRTFORMAT pf,
                string workDir
        ) {
            bool bRet = false;
            try {
                // Any nonzero export result counts as success.
                if (CallPrintDiskFile(hWindow, ref pi, ref pf, workDir) != 0) {
                    bRet = true;
                }
            } catch {
                throw;
            }
            return bRet;
        }

        /// <summary>
        /// bSkipHdrFtr and iPage are passed through as the caller's integers, with no conversion.
        /// </summary>
        public void FillInHeaderFooter(ref PRTFORMAT pFormat, int bSkipHdrFtr, int iPage, string lpSection) {
            try {
                CallFillInHeaderFooter(ref pFormat, bSkipHdrFtr, iPage, lpSection);
            } catch {
                throw;
            }
        }

        #region Dispose Implementation

        /// <summary>
        /// /// Dispose implementation
        /// </summary>
        protected virtual void Dispose(bool bDisposing) {
            // Free all shared resources
            if (pNativeObject != IntPtr.Zero) {
                // The handle is zeroed right after the free, so a later Dispose or the finalizer
                // does nothing.
                NativeMethods.FreeLibrary(pNativeObject);
                pNativeObject = IntPtr.Zero;
            }

            // Only explicit disposal suppresses the finalizer; the finalizer calls Dispose with
            // false.
            if (bDisposing == true) {
                // Suppress finalization of this object (just once)
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }

}
