/*
 * Calls the native SiGrid.dll export SaveTablesToXMLSpreadSheet to save tables as an XML
 * spreadsheet, with the application's main window as owner and a PRTFORMAT passed by reference.
 * SaveTablesToSpreadsheet logs any exception and returns 0. The Dispose pattern only clears the
 * pointer field.
 */
using System;
using System.Runtime.InteropServices;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    public class SIGridWrapper : IDisposable
    {
        private IntPtr pNativeObject;

        #region DLL_IMPORT
        /// <summary>
        /// The C# name differs in case from the exported name, so EntryPoint is needed. With ANSI
        /// marshalling and ThrowOnUnmappableChar, a string that cannot be mapped to the ANSI code
        /// page throws instead of being best-fit mapped, and the caller turns that into 0.
        /// </summary>
        [DllImport("SiGrid.dll", EntryPoint = "SaveTablesToXMLSpreadSheet",
            CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern UInt32 SaveTablesToXMLSpreadsheet(IntPtr hWnd,
                [MarshalAs(UnmanagedType.LPStr)] string lpcFileOnly,
                [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
                [MarshalAs(UnmanagedType.LPStr)] string lpcFolder,
                ref PRTFORMAT fmt);
        #endregion
        public SIGridWrapper()
        {

        }

        ~SIGridWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public uint SaveTablesToSpreadsheet(string strFileOnly, string strPath, string strFolder, PRTFORMAT pFormat)
        {
            uint uiResult = 0;
            try
            {
                uiResult = SaveTablesToXMLSpreadsheet(
                    Extensions.GetMainWindowHandle(), strFileOnly, strPath, strFolder, ref pFormat);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return uiResult;
        }

        protected virtual void Dispose(bool bDisposing)
        {

            if (pNativeObject != IntPtr.Zero)
            {
                pNativeObject = IntPtr.Zero;
            }

            if (bDisposing)
            {
                // Called only from Dispose(), so after explicit disposal the finalizer does not
                // run again.
                GC.SuppressFinalize(this);
            }
        }
    }
}
