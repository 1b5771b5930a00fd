using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    public class SIHtmHlpWrapper : IDisposable
    {
        const uint HELPCONTEXT = 0xF;
        private IntPtr pNativeObject;
        private string helpFilePath;
        private string helpFileName;
        
        /// <summary>
        /// SiCallRoboHelp Function
        /// This function calls the RoboHelp help system and determines the context ID
        /// of the Help topic connected to the active window.
        /// Requires that the calling GUI section have Edit/Context help turned off
        /// so that the cursor is the standard pointer; also, the file used for the call
        /// must be the .chm.
        /// </summary>
        /// <param name="hwndCaller">handle to the application's window</param>
        /// <param name="pszFile">File name to be used for the call; include
        /// path of files not in the application's directory. Must be .chm</param>
        /// <param name="uCommand">Help command</param>
        /// <param name="dwData">HTML Help topic ID</param>
        [DllImport("SiHtmHlp.dll", EntryPoint = "SiCallRoboHelp", CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int CallRoboHelp(
            IntPtr hwndCaller,
            [MarshalAs(UnmanagedType.LPStr)] string pszFile,
            UInt32 uCommand,
            UInt32 dwData,
            bool bUseIECOM);


        #region Contructor/Destructor

        /// <summary>
        /// Path and name are kept apart and joined on each call with Path.Combine, so a rooted
        /// helpFileName replaces helpFilePath.
        /// </summary>
        public SIHtmHlpWrapper(string helpFilePath, string helpFileName)
        {
            this.helpFileName = helpFileName;
            this.helpFilePath = helpFilePath;
        }

        ~SIHtmHlpWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion //Contructor/Destructor

        /// <summary>
        /// Any exception from the call, such as a missing SiHtmHlp.dll, is swallowed, and the
        /// native return value is not checked. Callers get no sign of failure.
        /// </summary>
        public void CallRoboHelp(IntPtr hWindow, UInt32 helpID)
        {
            string helpFileFullName = Path.Combine(helpFilePath, helpFileName);

            try
            {
                // HELPCONTEXT is the command and helpID the topic ID. bUseIECOM is always true
                // here, and bool reaches the library as a 4-byte BOOL.
                CallRoboHelp(hWindow, helpFileFullName, HELPCONTEXT, helpID, true);
            }
            catch (Exception)
            {

            }
        }



        protected virtual void Dispose(bool bDisposing)
        {

            if (pNativeObject != IntPtr.Zero)
            {
                pNativeObject = IntPtr.Zero;
            }

            //Managed Resources 
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }
    }
}
