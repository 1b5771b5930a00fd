/*
 * Wraps the native SgmlLib.dll exports behind instance methods that read and write INI profile
 * values and registry strings, check section names, load and save print settings, read files and
 * launch processes. Each public method builds the buffers or structures its native call needs. It
 * then turns the integer result into a bool, a string or a struct, and either logs failures
 * through ErrorLog, rethrows them, or just reports false. The INI methods default to the SIEditor
 * section of specsgml.ini unless a section and file are passed. Print settings flow from
 * ReadPrintFormat into ReadPrintSettings, which casts the format flags to VIEWPREFS for
 * GetLastPrintSettingsAsEditorViewSwitches. No public method reads instance state, so the calls
 * can be made in any order.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Each public method passes its own section, file, path or buffer to the native call, so one
    /// instance can serve any mix of calls.
    /// </summary>
    public class SgmlLibWrapper : IDisposable
    {
        #region CONSTANTS

        private const string ApplicationName = "SIEditor";              // Application key used for retrieving SIEditor default INI values
        private const string INIFileName = "specsgml.ini";              // Filename with path of the SIEditor INI

        /// <summary>
        /// Default section for SetAnyProfileInt, paired with SectionIniFileName as its default
        /// file.
        /// </summary>
        private const string DesktopIniSection = "DESKTOP";              // Application key used for retrieving SIWebsite default INI values
        private const string SectionIniFileName = "section.ini";              // Filename with path of the SIWebsite INI

        /// <summary>
        /// Used by GetProfileStringAlternateURLs and SetProfileStringAlternateURLs, which pair it
        /// with AlternateUrlIniFileName.
        /// </summary>
        private const string AlternateUrlIniSection = "SIWebsite";          // Application key for retrieving Alternative URLs values from INI, etc.
        private const string AlternateUrlIniFileName = "alternateWebURL.ini";  // Filename with path of the alternate URLs INI file.

        /// <summary>
        /// GetProfileStringFile uses this both as the StringBuilder capacity and as the nSize
        /// argument, so the native side is told the same size the marshalled buffer holds.
        /// </summary>
        private const int MAXBUFFERSIZE = 256;                          // Maximum size of the buffer.
        /// <summary>
        /// ALLOPTS is the flag argument both ReadPrintFormat overloads pass to ReadPrntCnfg.
        /// </summary>
        private const short ALLOPTS     = 1;                            // Print all options
        private const short SECOPTS     = 2;                            // Print section options
        private const short REPOPTS     = 3;                            // Print repeat options
        private const short FMTOPTS     = 4;                            // Print format options
        private const short RECOPTS     = 5;                            // Print record options
        /// <summary>
        /// These codes are compared with the result of IsValidSectionName: IsValidMF1995SectionName
        /// accepts only SIFORMAT, while IsValidSISectionName accepts any non-zero code.
        /// </summary>
        const int NOTVALID              = 0;                            // Invalid section code
        const int SIFORMAT              = 1;                            // SI section code
        const int UNIFORMAT             = 2;                            // UNIFORMAT section code
        const int SIFORMAT2004          = 3;                            // 2004 SIFormat section code
        const int UNIFORMAT2004         = 4;                            // 2004 UniFormat section code

        #endregion

        #region Private Fields
        /// <summary>
        /// Dispose(bool) resets this to IntPtr.Zero when it is non-zero.
        /// </summary>
        IntPtr pNativeObject;
        #endregion

        #region Native Methods

        /// <summary>
        /// BestFitMapping = false with ThrowOnUnmappableChar = true makes the marshaller throw when
        /// an LPStr argument holds a character with no exact ANSI equivalent, instead of
        /// substituting a lookalike. SetLastError = true lets the wrappers read the native error
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint GetOurProfileInt(
            [MarshalAs(UnmanagedType.LPStr)] string lpAppName,
            [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
            Int32 nDefault,
            [MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        /// <summary>
        /// The native side fills lpReturnedString; GetProfileStringFile passes MAXBUFFERSIZE as
        /// both the buffer capacity and nSize.
        /// </summary>
        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern uint GetOurProfileString(
            [MarshalAs(UnmanagedType.LPStr)] string lpAppName,
            [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
            [MarshalAs(UnmanagedType.LPStr)] string lpDefault,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedString,
            uint nSize,
            [MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint WriteOurProfileInt(
            [MarshalAs(UnmanagedType.LPStr)] string lpAppName,
            [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
            Int32 nValue,
            [MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint WriteOurProfileString(
            [MarshalAs(UnmanagedType.LPStr)] string lpAppName,
            [MarshalAs(UnmanagedType.LPStr)] string lpKeyName,
            [MarshalAs(UnmanagedType.LPStr)] string lpString,
            [MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        /// <summary>
        /// Like most imports below, this uses EntryPoint, so the C# method name differs from the
        /// exported name it binds to.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "WriteRegistryString", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint WriteSIRegistryString(
            [MarshalAs(UnmanagedType.LPStr)] string lpAppName,                                  // ALWAYS SIEditor (not used)
            [MarshalAs(UnmanagedType.LPStr)] string lpFolder,                                   // Subkeys relative to root SI
            [MarshalAs(UnmanagedType.LPStr)] string lpName,                                     // Name of key to write or delete
            [MarshalAs(UnmanagedType.LPStr)] string lpData);                                    // Data to write or NULL if want to delete key

        [DllImport("SgmlLib.dll", EntryPoint = "ReadRegistryString", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint ReadSIRegistryString(
            [MarshalAs(UnmanagedType.LPStr)] string lpAppName,                                  // ALWAYS SIEditor (not used)
            [MarshalAs(UnmanagedType.LPStr)] string lpFolder,                                   // Subkeys relative to root SI
            [MarshalAs(UnmanagedType.LPStr)] string lpName,                                     // Name of key to read
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedData,                      // Pointer to text value returned
            uint nSize);                                                                        // Maximum size of the buffer.

        // Names need to be slightly different to avoid "name decoration" problem
        [DllImport("SgmlLib.dll", EntryPoint = "WriteAnyUserRegistryString", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint CallWriteAnyUserRegistryString(
            [MarshalAs(UnmanagedType.LPStr)] string lpFolder,                                   // Subkeys relative to root SI
            [MarshalAs(UnmanagedType.LPStr)] string lpName,                                     // Name of key to write or delete
            [MarshalAs(UnmanagedType.LPStr)] string lpData);                                    // Data to write or NULL if want to delete key

        /// <summary>
        /// dataLen goes in as the buffer size; ReadAnyRegString passes 1024 by reference and does
        /// not read back the value written to it.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "ReadAnyUserRegString", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint CallReadAnyUserRegString(
            [MarshalAs(UnmanagedType.LPStr)] string lpFolder,                                   // Subkeys relative to root SI
            [MarshalAs(UnmanagedType.LPStr)] string lpName,                                     // Name of key to read
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedData,                      // Pointer to text value returned
            ref uint dataLen);                                                                  // In, size of buffer; Out, length of string actually read; 

        [DllImport("SgmlLib.dll", EntryPoint = "ReadAnyUserRegValue", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint CallReadAnyUserRegValue(
            [MarshalAs(UnmanagedType.LPStr)] string lpFolder,                                   // Subkeys relative to root SI
            [MarshalAs(UnmanagedType.LPStr)] string lpName,                                     // Name of key to read
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpReturnedData,                      // Pointer to text value returned
            ref uint dataLen,                                                                   // In, size of buffer; Out, length of string actually read; 
            ref uint dataType);                                                                 // REG_SZ=1, REG_DWORD=4

        /// <summary>
        /// The wrappers treat a zero result as invalid, and IsValidMF1995SectionName further
        /// requires the SIFORMAT code.
        /// </summary>
        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint IsValidSectionName(
            [MarshalAs(UnmanagedType.LPStr)] string secStr);

        [DllImport("SgmlLib.dll", EntryPoint = "IsValid2004SectionName", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint IsValidCurrentMFSectionName(
            [MarshalAs(UnmanagedType.LPStr)] string secStr);

        [DllImport("SgmlLib.dll", EntryPoint = "IsSubSec", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint IsSubmittalSection(
            [MarshalAs(UnmanagedType.LPStr)] string secStr);

        [DllImport("SgmlLib.dll", EntryPoint = "IsAddSec", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint IsAddressSection(
            [MarshalAs(UnmanagedType.LPStr)] string secStr);

        /// <summary>
        /// The StringBuilder receives the matching section name; the wrappers size it to 100
        /// characters.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "HasSubSec", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint HasSubmittalSection(
            [MarshalAs(UnmanagedType.LPStr)] string projectName,
            [MarshalAs(UnmanagedType.LPStr)] string sectionsPath,
            StringBuilder sSectionName);

        [DllImport("SgmlLib.dll", EntryPoint = "HasAddSec", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint HasAddressSection(
            [MarshalAs(UnmanagedType.LPStr)] string projectName,
            [MarshalAs(UnmanagedType.LPStr)] string sectionsPath,
            StringBuilder sSectionName);
        //
        //  Print specification platform file functions
        //
        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern void ReadPrntCnfg(
            [MarshalAs(UnmanagedType.I2)] short type, [MarshalAs(UnmanagedType.I2)] short flag,
            [MarshalAs(UnmanagedType.LPStr)] string projname, [MarshalAs(UnmanagedType.LPStr)] string projpath, [MarshalAs(UnmanagedType.LPStr)] string wrkpath,
            ref PRTFORMAT pformat, ref PRINTINFO info, ref JOB_HDR_RECORD jobdata,
            [MarshalAs(UnmanagedType.LPStr)] string savFile, [MarshalAs(UnmanagedType.LPStr)] string jobStatus);

        /// <summary>
        /// Returns nothing, so SavePrintFormat decides success from the output file's existence and
        /// last write time.
        /// </summary>
        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern void SavePrntCnfg(
            [MarshalAs(UnmanagedType.LPStr)] string projname, [MarshalAs(UnmanagedType.LPStr)] string wrkpath,
            ref PRTFORMAT pformat, [MarshalAs(UnmanagedType.LPStr)] string savFile);

        [DllImport("SgmlLib.dll", EntryPoint = "DefaultHeader", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern void GetDefaultHeader(
             [MarshalAs(UnmanagedType.I2)] short type, [MarshalAs(UnmanagedType.LPStr)] string projname, [MarshalAs(UnmanagedType.LPStr)] string projpath,
            ref PRTFORMAT pformat, ref PRINTINFO info, ref JOB_HDR_RECORD jobdata, uint uOptions);

        /// <summary>
        /// WriteJobHeader treats only a positive return as success.
        /// </summary>
        [DllImport("SgmlLib.dll", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern int WriteJobHeaderFile(
            [MarshalAs(UnmanagedType.LPStr)] string path,
            ref JOB_HDR_RECORD jobdata);

        [DllImport("SgmlLib.dll", EntryPoint = "LaunchAndWait", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern int LaunchAndWaitEditor(
            [MarshalAs(UnmanagedType.LPStr)] string lpCommand,
            [MarshalAs(UnmanagedType.LPStr)] string lpPath,
            Int16 sShow);

        /// <summary>
        /// nRunAs receives 0 or 1 from bRunAsElevated, and LaunchAndWaitAs passes the uint result
        /// back to its caller unchanged.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "LaunchAndWaitAs", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint LaunchAndWaitAsElev(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPStr)] string lpFile,
            [MarshalAs(UnmanagedType.LPStr)] string lpParams,
            [MarshalAs(UnmanagedType.LPStr)] string lpDirectory,
            Int32 nRunAs,
            Int32 nShow);

        /// <summary>
        /// bRemoveCR is a 0/1 flag: GetEntireFile sets it from bRemoveCRLF, and GetSIFile always
        /// passes 0.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "SIGetFile", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallGetFile(
            [MarshalAs(UnmanagedType.LPStr)] string filePath,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder sBuf,
            Int32 lBufLen,
            Int32 bRemoveCR);

        [DllImport("SgmlLib.dll", EntryPoint = "SIFileLength", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallGetFileLength(
            [MarshalAs(UnmanagedType.LPStr)] string filePath);

        /// <summary>
        /// chkSubDirs is a 0/1 flag that GetSIDirectorySize sets from includeSubDirs.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "SIDirSize", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 GetDirectorySize(
            [MarshalAs(UnmanagedType.LPStr)] string dirPath,
            Int32 chkSubDirs);

        [DllImport("SgmlLib.dll", EntryPoint = "GenSuppFromMstr", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallGenSuppFromMstr(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPStr)] string supPath,
            [MarshalAs(UnmanagedType.LPStr)] string refPath);

        [DllImport("SgmlLib.dll", EntryPoint = "GenSuppNoMstr", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallGenSuppNoMstr(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPStr)] string supPath,
            [MarshalAs(UnmanagedType.LPStr)] string supTpl);

        /// <summary>
        /// RenameInSection passes a printf-style pattern for fmt and a fixed bufLen of 10000; it
        /// treats a return of -1 as failure.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "RenameInSec", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallRenameInSec(
            [MarshalAs(UnmanagedType.LPStr)] string fmt,
            [MarshalAs(UnmanagedType.LPStr)] string dirPath,
            [MarshalAs(UnmanagedType.LPStr)] string oldNum,
            [MarshalAs(UnmanagedType.LPStr)] string newNum,
            Int32 bufLen,
            Int32 bChgHdr,
            Int32 bChgScn);

        /// <summary>
        /// CheckForGhostscript supplies a 512-character buffer and uses only the sign of the
        /// result.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "CheckForGhostScript", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallCheckForGhostScript(
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder sBuf,
            Int32 lBufLen);

        [DllImport("SgmlLib.dll", EntryPoint = "MakeReadWrite", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallMakeReadWrite(
            [MarshalAs(UnmanagedType.LPStr)] string sPath);

        [DllImport("SgmlLib.dll", EntryPoint = "FileSwapFirst", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallFileSwapFirst(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcOld,
            [MarshalAs(UnmanagedType.LPStr)] string lpcNew,
            Int32 iOptLen);

        [DllImport("SgmlLib.dll", EntryPoint = "AreCoordinatesVisible", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern Int32 CallAreCoordinatesVisible(
            Int32 iXCoord,
            Int32 iYCoord);

        /// <summary>
        /// Returns a RECT by value; MonitorRectangleFromCoordinates falls back to a default RECT if
        /// the call throws.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "MonitorRectFromCoordinates", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.Struct)]
        static extern RECT CallMonitorRectFromCoordinates(
            Int32 iXCoord,
            Int32 iYCoord);

        /// <summary>
        /// GetFileCRC calls this only after File.Exists has confirmed the path.
        /// </summary>
        [DllImport("SgmlLib.dll", EntryPoint = "GetCRC32File", SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        static extern uint CallGetCRC32File(
            [MarshalAs(UnmanagedType.LPStr)] string fileName);


#endregion //Native Methods

        #region Class Methods

        public SgmlLibWrapper()
        {
            // nothing for now
        }
        /// <summary>
        /// The finalizer passes false, so GC.SuppressFinalize is not called during finalization.
        /// </summary>
        ~SgmlLibWrapper()
        {
            Dispose(false);
        }

        /// <summary>
        /// Calls Dispose(true), which also suppresses finalization, so a disposed instance does not
        /// run its finalizer later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Public Methods for Default INI file section for Microsoft Word Plugin

        /// <summary>
        /// Reads an integer key from the SIEditor section of specsgml.ini and returns the native
        /// result as is; unlike the string reader, it checks no error code and logs nothing.
        /// </summary>
        public uint GetProfileInt(string keyName, int defaultValue)
        {
            return GetOurProfileInt(
                ApplicationName,        // application
                keyName,                // keyName
                defaultValue,           // default
                INIFileName);           // alias INI
        }

        /// <summary>
        /// Leaves section and file empty, so GetProfileStringFile substitutes the SIEditor section
        /// and specsgml.ini.
        /// </summary>
        public string GetProfileString(string keyName, string defaultValue)
        {
            return GetProfileStringFile(keyName, defaultValue);
        }

        /// <summary>
        /// Gets an alternate URLs.  Should not use defaults to prevent modifying the INI file.
        /// </summary>
        /// <param name="keyName">String: KeyName for retrieving string from same numbered section.</param>
        /// <param name="defaultValue">String should normally be an empty string</param>
        /// <returns>String: composed of fully valid string or an empty string</returns>
        public string GetProfileStringAlternateURLs(string keyName, string defaultValue)
        {
            // Uses the SIWebsite section of alternateWebURL.ini, so the same zero-return and
            // logging rules as GetProfileStringFile apply.
            return GetProfileStringFile(keyName, defaultValue, AlternateUrlIniSection, AlternateUrlIniFileName);
        }

        /// <summary>
        /// Goes through the four-argument SetProfileString overload, so a failed write is logged
        /// and reported as false.
        /// </summary>
        public bool SetProfileStringAlternateURLs(string keyName, string newValue)
        {
            return SetProfileString(AlternateUrlIniSection, keyName, newValue, AlternateUrlIniFileName);
        }

        /// <summary>
        /// Get the section string from an INI file.  By default returns ApplicationName (SIEditor)
        /// INI section.  It can be changed to another section.  
        /// </summary>
        /// <param name="keyName">String: KeyName for retrieving string in that section.</param>
        /// <param name="defaultValue">String: catch for when there is no value in the INI and may be set.</param>
        /// <param name="sSection">String: section name. Defaults to ApplicationName if missing.</param>
        /// <param name="sFile">String: ini file. Defaults to INIFileName if missing.</param>
        /// <returns>String: valid string (with but no guarantees) or an empty string</returns>
        public string GetProfileStringFile(string keyName, string defaultValue, string sSection = "", string sFile = "")
        {
            // Set defaults since the C++ code will only use the defaults for blank strings not empty strings. So prevent null values crash.
            if (string.IsNullOrEmpty(sSection))
            {
                sSection = ApplicationName;
            }
            if (string.IsNullOrEmpty(sFile))
            {
                sFile = INIFileName;
            }

            // The capacity and the nSize argument both come from MAXBUFFERSIZE, so the native call
            // is never told a larger size than the managed buffer.
            StringBuilder lpReturnString = new StringBuilder(MAXBUFFERSIZE);
            // A zero return does not fail the method: the buffer is returned either way, and zero
            // only triggers the error-code check below.
            if (GetOurProfileString(
                sSection,               // application
                keyName,                // keyName
                defaultValue,           // default
                lpReturnString,         // returnString
                MAXBUFFERSIZE,          // Maximum size of the buffer
                sFile) == 0)            // alias INI
            {
                // The error code is checked only when a non-empty default was given. With an empty
                // default, a zero return is passed back as an empty string without a check; for
                // example, GetProfileStringAlternateURLs("url1", "") logs nothing whatever the
                // error code.
                if (!String.IsNullOrEmpty(defaultValue))
                {
                    // Read right after the native call, as SetLastError = true allows, before any
                    // other call can overwrite it.
                    int nErrorCode = Marshal.GetLastWin32Error();
                    // Codes 0 and 2 pass silently, so a missing INI file returns the buffer
                    // content with no log entry. Any other code, for example 5, is logged, but the
                    // method still returns normally.
                    switch (nErrorCode)
                    {
                        // 0 = ERROR_SUCCESS;  2 = ERROR_FILE_NOT_FOUND
                        case 0:
                        case 2:
                            break;
                        default:
                            ErrorLog.LogException(
                                String.Format(
                                    "Zero returned from marshall call to GetOurProfileString. Error code: {0}\n",
                                    nErrorCode));
                            break;
                    }
                }
            }

            // Returns whatever the native call left in the buffer: the INI value, the default, or
            // an empty string.
            return lpReturnString.ToString();
        }

        /// <summary>
        /// Writes to the SIEditor section of specsgml.ini. A zero return is the only failure
        /// signal, and it becomes false plus a log entry carrying the Win32 error code.
        /// </summary>
        public bool SetProfileInt(string keyName, int value)
        {
            bool bSuccess = true;
            uint uSuccess = WriteOurProfileInt(ApplicationName, keyName, value, INIFileName);

            // Failed, get the reason and inform user.
            if (uSuccess == 0)
            {
                bSuccess = false;
                int nErrorCode = Marshal.GetLastWin32Error();
                ErrorLog.LogException(String.Format("{0} not changed in call to WriteOurProfileInt.  Error code:{1}", keyName, nErrorCode));
            }

            return bSuccess;
        }

        /// <summary>
        /// Same as SetProfileInt, but defaults to the DESKTOP section of section.ini. The file
        /// parameter comes before the section parameter here.
        /// </summary>
        public bool SetAnyProfileInt(string keyName, int value, string iniFileName = SectionIniFileName, string applicationName = DesktopIniSection)
        {
            bool bSuccess = true;
            uint uSuccess = WriteOurProfileInt(applicationName, keyName, value, iniFileName);

            // Failed, get the reason and inform user.
            if (uSuccess == 0)
            {
                bSuccess = false;
                int nErrorCode = Marshal.GetLastWin32Error();
                ErrorLog.LogException(String.Format("{0} not changed in call to WriteOurProfileInt.  Error code:{1}", keyName, nErrorCode));
            }

            return bSuccess;
        }

        /// <summary>
        /// Three-argument overload fixed to the SIEditor section of specsgml.ini; failure is logged
        /// with the key name and the error code.
        /// </summary>
        public bool SetProfileString(string keyName, string value)
        {
            bool bSuccess = true;
            uint uSuccess = WriteOurProfileString(ApplicationName, keyName, value, INIFileName);

            // Failed, get the reason and inform user.
            if (uSuccess == 0)
            {
                bSuccess = false;
                int nErrorCode = Marshal.GetLastWin32Error();
                ErrorLog.LogException(String.Format("{0} not changed in call to WriteOurProfileString.  Error code:{1}", keyName, nErrorCode));
            }

            return bSuccess;
        }

        /// <summary>
        /// Four-argument overload that takes the section first and the file last, the opposite
        /// order from SetAnyProfileInt.
        /// </summary>
        public bool SetProfileString(string applicationName, string keyName, string value, string iNIFileName)
        {
            bool bSuccess = true;
            uint uSuccess = WriteOurProfileString(applicationName, keyName, value, iNIFileName);

            // Failed, get the reason and inform user.
            if (uSuccess == 0)
            {
                bSuccess = false;
                int nErrorCode = Marshal.GetLastWin32Error();
                ErrorLog.LogException(String.Format("{0} not changed in call to WriteOurProfileString.  Error code:{1}", keyName, nErrorCode));
            }

            return bSuccess;
        }

        #endregion Public Methods for Default INI file

        #region Public Methods for Registry File

        /// <summary>
        /// sMainFolder is passed as the native lpAppName argument. Failure is reported only as
        /// false, with no error code read and nothing logged.
        /// </summary>
        public bool WriteOurRegistryString(string sMainFolder, string subFolder, string keyName, string value)
        {
            bool success = false;
            if (WriteSIRegistryString(sMainFolder, subFolder, keyName, value) != 0)
            {
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Uses a fixed 512-character buffer. A zero native return gives an empty string, so a
        /// failed read and an empty value look the same to the caller.
        /// </summary>
        public string ReadOurRegistryString(string sMainFolder, string subFolder, string keyName)
        {
            string sReturnedData = string.Empty;

            StringBuilder sb = new StringBuilder(512);
            if (ReadSIRegistryString(sMainFolder, subFolder, keyName, sb, 512) != 0)
            {
                sReturnedData = sb.ToString();
            }

            return sReturnedData;
        }

        /// <summary>
        /// Returns sDefault on a zero native return or on any exception, such as a marshalling
        /// error from an unmappable character in sFolders; on success the buffer text replaces it.
        /// </summary>
        public string ReadAnyRegString(string sFolders, string keyName, string sDefault = "")
        {
            string sReturnedData = sDefault;

            // Serves both as the StringBuilder capacity and as the in/out length passed by
            // reference.
            uint uBufferSize = 1024;
            try
            {
                //Marshal the buffer for C++ Dll call for any registry
                StringBuilder sb = new StringBuilder((int)(uBufferSize));

                if (CallReadAnyUserRegString(sFolders, keyName, sb, ref uBufferSize) != 0)
                {
                    sReturnedData = sb.ToString();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                sReturnedData = sDefault;
            }

            return sReturnedData;
        }

        /// <summary>
        /// Like WriteOurRegistryString, reports failure only as false and logs nothing.
        /// </summary>
        public bool WriteAnyUserRegistryString(string sFolder, string keyName, string value)
        {
            bool success = false;
            if (CallWriteAnyUserRegistryString(sFolder, keyName, value) != 0)
            {
                success = true;
            }
            return success;
        }
        #endregion Public Methods for Registry File

        #region Public Methods for Native DLL Functions

        /// <summary>
        /// Any non-zero code from IsValidSectionName counts as valid, so SIFORMAT, UNIFORMAT and
        /// the 2004 codes all pass.
        /// </summary>
        public bool IsValidSISectionName(string secStr)
        {
            bool valid = false;
            if (IsValidSectionName(secStr) != 0)
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Binds to the IsValid2004SectionName export; any non-zero result counts as valid.
        /// </summary>
        public bool IsValidSICurrentMFSectionName(string secStr)
        {
            bool valid = false;
            if (IsValidCurrentMFSectionName(secStr) != 0)
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Stricter than IsValidSISectionName: only SIFORMAT (1) passes, so a result of UNIFORMAT
        /// (2) returns false here but true there.
        /// </summary>
        public bool IsValidMF1995SectionName(string secStr)
        {
            bool valid = false;
            if (IsValidSectionName(secStr) == SIFORMAT)
            {
                valid = true;
            }
            return valid;
        }

        /// <summary>
        /// Any non-zero result from the IsSubSec export means true.
        /// </summary>
        public bool IsSubmittalProceduresSection(string secStr)
        {
            bool bret = false;
            if (IsSubmittalSection(secStr) != 0)
            {
                bret = true;
            }
            return bret;
        }

        /// <summary>
        /// Any non-zero result from the IsAddSec export means true.
        /// </summary>
        public bool IsReferenceAddressSection(string secStr)
        {
            bool ret = false;
            if (IsAddressSection(secStr) != 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// sSecName is written only when the native call returns non-zero, so on failure the
        /// caller's value is left unchanged. The name is read from a 100-character buffer.
        /// </summary>
        public bool HasSubmittalProceduresSection(string sName, string sPath, ref string sSecName)
        {
            bool ret = false;
            StringBuilder sb = new StringBuilder(100);
            if (HasSubmittalSection(sName, sPath, sb) != 0)
            {
                ret = true;
                sSecName = sb.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Same contract as the submittal version: sSecName changes only on a non-zero return, and
        /// is read from a 100-character buffer.
        /// </summary>
        public bool HasReferenceAddressSection(string sName, string sPath, ref string sSecName)
        {
            bool ret = false;
            StringBuilder sb = new StringBuilder(100);
            if (HasAddressSection(sName, sPath, sb) != 0)
            {
                ret = true;
                sSecName = sb.ToString();
            }
            return ret;
        }
        /// <summary>
        /// Overload for callers that need only the yes/no answer. A 100-character buffer is still
        /// passed to the native call, and its contents are discarded.
        /// </summary>
        public bool HasSubmittalProceduresSection(string sName, string sPath)
        {
            StringBuilder sb = new StringBuilder(100);
            if (HasSubmittalSection(sName, sPath, sb) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Yes/no overload that passes and then discards the section name buffer, like its
        /// submittal counterpart.
        /// </summary>
        public bool HasReferenceAddressSection(string sName, string sPath)
        {
            StringBuilder sb = new StringBuilder(100);
            if (HasAddressSection(sName, sPath, sb) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #region Print Settings

        /// <summary>
        /// The file a job's default print settings are kept in.
        /// </summary>
        public static string GetDftProjName()
        {
            return Defaults.JOBPRINTFILE;
        }

        /// <summary>
        /// The file a master's default print settings are kept in.
        /// </summary>
        public static string GetDftMstrName()
        {
            return Defaults.MSTRPRINTFILE;
        }

        /// <summary>
        /// Builds a command-line switch string for the editor from the flags saved in lastprnt.dft.
        /// Each view option whose OFF flag is clear adds its switch.
        /// </summary>
        public string GetLastPrintSettingsAsEditorViewSwitches(string sProjName, string sProjPath, ProjectType siProjType = ProjectType.Job)
        {
            // First two switches for editor
            string sSwitches = " /f";
            // Only jobs get /e; masters start with just " /f".
            if (siProjType == ProjectType.Job)
            {
                sSwitches += "/e";
            }

            // Get print options switches.
            VIEWPREFS viewPrefs = ReadPrintSettings(sProjName, sProjPath, siProjType, "lastprnt.dft");

            // Add print options switches.
            if (!viewPrefs.HasFlag(VIEWPREFS.FMT_NTEOFF))
            {
                sSwitches += "/n";
            }
            if (!viewPrefs.HasFlag(VIEWPREFS.FMT_TAGSOFF))
            {
                sSwitches += "/t";
            }
            if (!viewPrefs.HasFlag(VIEWPREFS.FMT_DELOFF))
            {
                sSwitches += "/r";
            }
            // The units switch is chosen here: METOFF set gives /u1; METOFF clear with ENGOFF set
            // gives /u2; both clear gives /u3.
            if (!viewPrefs.HasFlag(VIEWPREFS.FMT_METOFF))
            {
                if (viewPrefs.HasFlag(VIEWPREFS.FMT_ENGOFF))
                {
                    sSwitches += "/u2";
                }
                else
                {
                    sSwitches += "/u3";
                }
            }
            else
            {
                sSwitches += "/u1";
            }

            // Example: a job with no VIEWPREFS flags set returns " /f/e/n/t/r/u3", and a master
            // with FMT_TAGSOFF and FMT_METOFF set returns " /f/n/r/u1".
            return sSwitches;
        }

        /// <summary>
        /// Reads the full print format and keeps only its Format field, cast to the VIEWPREFS flag
        /// enum.
        /// </summary>
        public VIEWPREFS ReadPrintSettings(string sProjName, string sProjPath, JOB_HDR_RECORD jobHeader, ProjectType siProjType = ProjectType.Job, string sFileName = "")
        {
            return (VIEWPREFS)(ReadPrintFormat(sProjName, sProjPath, jobHeader, siProjType, sFileName).Format);
        }

        /// <summary>
        /// Same as the overload above, but uses a new JOB_HDR_RECORD instead of one supplied by the
        /// caller.
        /// </summary>
        public VIEWPREFS ReadPrintSettings(string sProjName, string sProjPath, ProjectType siProjType = ProjectType.Job, string sFileName = "")
        {
            return (VIEWPREFS)(ReadPrintFormat(sProjName, sProjPath, new JOB_HDR_RECORD(), siProjType, sFileName).Format);
        }

        /// <summary>
        /// Only a positive native return counts as written; zero or a negative result gives false.
        /// </summary>
        public bool WriteJobHeader(string sFilePath, JOB_HDR_RECORD jobHeader)
        {
            if (WriteJobHeaderFile(sFilePath, ref jobHeader) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the saved print configuration through ReadPrntCnfg with ALLOPTS. sProjPath is
        /// passed as both the project path and the work path, and pInfo starts from
        /// Defaults.printInfo.
        /// </summary>
        public PRTFORMAT ReadPrintFormat(string sProjName, string sProjPath, JOB_HDR_RECORD jobHeader, ProjectType siProjType = ProjectType.Job, string sFileName = "", string sJobStatus = "")
        {
            try
            {
                PRTFORMAT pFormat = new PRTFORMAT();
                PRINTINFO pInfo = Defaults.printInfo;

                pFormat.Option = 0;

                ReadPrntCnfg((short)siProjType, ALLOPTS, sProjName, sProjPath, sProjPath, ref pFormat, ref pInfo, ref jobHeader, sFileName, sJobStatus);
                return pFormat;
            }
            catch (Exception ex)
            {
                // Unlike most wrappers in this class, this logs the exception and then rethrows
                // it, so callers must handle it.
                ErrorLog.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds a job header from the optional strings and then reads the configuration as the
        /// other overload does. Null and empty values both become string.Empty, so no null reaches
        /// the header fields.
        /// </summary>
        public PRTFORMAT ReadPrintFormat(string sProjName, string sProjPath, ProjectType siProjType = ProjectType.Job, string sFileName = "", string sJobTitle = "", string sJobSource = "", string sJobContract = "", string sJobStatus = "")
        {
            try
            {
                PRTFORMAT pFormat = new PRTFORMAT();
                JOB_HDR_RECORD jobHdr = new JOB_HDR_RECORD();

                jobHdr.Title = string.IsNullOrEmpty(sJobTitle) ? string.Empty : sJobTitle;
                jobHdr.Contract = string.IsNullOrEmpty(sJobContract) ? string.Empty : sJobContract;
                // sJobSource is stored in the disc field.
                jobHdr.disc = string.IsNullOrEmpty(sJobSource) ? string.Empty : sJobSource;
                PRINTINFO pInfo = Defaults.printInfo;
                pFormat.Option = 0;

                ReadPrntCnfg((short)siProjType, ALLOPTS, sProjName, sProjPath, sProjPath, ref pFormat, ref pInfo, ref jobHdr, sFileName, sJobStatus);
                return pFormat;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Asks the native DefaultHeader export for a default format instead of reading a saved
        /// file. The project type defaults to Master, and uOption is passed straight through.
        /// </summary>
        public PRTFORMAT DefaultPrintFormat(string sProjName, string sProjPath, ProjectType siProjType = ProjectType.Master, string sJobTitle = "", string sJobSource = "", string sJobContract = "", uint uOption = 0)
        {
            try
            {
                PRTFORMAT pFormat = new PRTFORMAT();
                PRINTINFO pInfo = Defaults.printInfo;
                JOB_HDR_RECORD jobHdr = new JOB_HDR_RECORD();

                jobHdr.Title = string.IsNullOrEmpty(sJobTitle) ? string.Empty : sJobTitle;
                jobHdr.Contract = string.IsNullOrEmpty(sJobContract) ? string.Empty : sJobContract;
                jobHdr.disc = string.IsNullOrEmpty(sJobSource) ? string.Empty : sJobSource;

                GetDefaultHeader((short)siProjType, sProjName, sProjPath, ref pFormat, ref pInfo, ref jobHdr, uOption);
                return pFormat;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the expected output file exists and was last written at or after
        /// the moment the save began. Any exception is logged and gives false.
        /// </summary>
        public bool SavePrintFormat(string sProjName, string sProjPath, PRTFORMAT pFormat, string sFileName = "")
        {
            bool bSavedOk = false;

            try
            {
                DateTime dtSaveStart = DateTime.Now;
                // The folder depends on pFormat.Type, not on a parameter. Example: sProjPath
                // "C:\Proj" with a Job format and an empty sFileName gives
                // "C:\Proj\pulldata\wjob.dft"; a non-job format gives
                // "C:\Proj\prntdata\wmaster.dft".
                string sSaveFile = sProjPath + (pFormat.Type == (short)ProjectType.Job ? "\\pulldata\\" : "\\prntdata\\"); // path to save file
                sSaveFile += (sFileName == String.Empty ? (pFormat.Type == (short)ProjectType.Job ? "wjob.dft" : "wmaster.dft") : sFileName); // full path and name of file.

                // Save the print settings.
                SavePrntCnfg(sProjName, sProjPath, ref pFormat, sFileName);

                // Print format file must have been written after the save started.
                if (File.Exists(sSaveFile) && DateTime.Compare(File.GetLastWriteTime(sSaveFile), dtSaveStart) >= 0)
                {
                    bSavedOk = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return bSavedOk;
        }
        #endregion

        /// <summary>
        /// A non-zero native return gives true. On zero, a non-zero Win32 error throws an exception
        /// that is not caught here, while an error code of 0 just gives false.
        /// </summary>
        public bool LaunchEditorAndWait(string strCommand, string strPath, short show = 0)
        {
            bool bDone = false;
            if (LaunchAndWaitEditor(strCommand, strPath, show) != 0)
            {
                bDone = true;
            }
            else
            {
                int nErrorCode = Marshal.GetLastWin32Error();
                if (nErrorCode != 0)
                {
                    throw new Exception(String.Format("Error {0} from LaunchAndWait.", nErrorCode));
                }
            }

            return bDone;
        }

        /// <summary>
        /// Returns the native code rather than a bool. A null or blank lpFile skips the call and
        /// returns 2. Results 0 and 1223 return quietly; any other code is logged through a thrown
        /// and locally caught exception and still returned, so a result of 5 is logged and returned
        /// as 5.
        /// </summary>
        public uint LaunchAndWaitAs(string lpFile, string lpParams = "", string lpDirectory = "", bool bRunAsElevated = true, int nShowCmd = 1, IntPtr hWnd = default(IntPtr))
        {
            uint uErrorCode = 2;  // File Not found uint16 ret code for all.
            try
            {
                if (!String.IsNullOrWhiteSpace(lpFile))
                {
                    if (hWnd == IntPtr.Zero)
                    {
                        // When no window handle is supplied, the application's main window handle
                        // is passed instead.
                        hWnd = Extensions.GetMainWindowHandle();
                    }


                    uErrorCode = LaunchAndWaitAsElev(hWnd, lpFile, lpParams, lpDirectory, bRunAsElevated ? 1 : 0, nShowCmd);
                    if (uErrorCode != 0 && uErrorCode != 1223)
                    {
                        throw new Exception(String.Format("Error {0} from LaunchAndWaitAs.", uErrorCode));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return uErrorCode;
        }

        /// <summary>
        /// Reads into a buffer of capacity characters with CR kept. The native return value is not
        /// checked, and the buffer's text is returned even after an exception.
        /// </summary>
        public string GetSIFile(string filename, int capacity = 512)
        {
            StringBuilder sb = new StringBuilder(capacity);
            try
            {
                CallGetFile(filename, sb, capacity, 0);
            }
            catch (Exception ex)
            {
                //Catch the MS misleading 'Val2BigReplacedByItsLess' stuff. 
                ErrorLog.LogException(ex);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns -1 for a null or empty path without calling native code; otherwise returns the
        /// native length unchanged.
        /// </summary>
        public int GetFileLength(string sFilePath)
        {
            int iLen = -1;
            if (!String.IsNullOrEmpty(sFilePath))
            {
                iLen = CallGetFileLength(sFilePath);
            }
            return iLen;
        }
        /// <summary>
        /// Sizes the buffer from the file length plus 5, so a 100-byte file gets a 105-character
        /// buffer. A length of 0 or -1 skips the read, and a non-positive read result also leaves
        /// the empty string.
        /// </summary>
        public string GetEntireFile(string filePath, bool bRemoveCRLF = false)
        {
            string sReturn = string.Empty;
            int iLen = GetFileLength(filePath);
            if (iLen > 0)
            {
                StringBuilder lpReturnString = new StringBuilder(iLen + 5); // In Bytes + CRLF and a little
                try
                {
                    if (CallGetFile(filePath, lpReturnString, iLen + 5, (bRemoveCRLF ? 1 : 0)) > 0)
                    {
                        sReturn = lpReturnString.ToString();
                    }
                }
                catch (Exception ex)
                {
                    //Catch the MS misleading 'Val2BigReplacedByItsLess' stuff.
                    ErrorLog.LogException(ex);
                }
            }
            return sReturn;
        }

        /// <summary>
        /// Returns null, not an empty array, when the file is missing or its text is empty. The
        /// file is read with CRLF kept and split on the given separators, which default to CRLF
        /// only. Example: "a\r\n\r\nb" splits to {"a","b"} when bRemoveEmptyLines is true, or to
        /// {"a","","b"} when it is false.
        /// </summary>
        public string[] GetFileAsArrayOfLines(string sFilePath, bool bRemoveEmptyLines = true, string[] sNewLineSeparators = null)
        {
            string[] sLinesArray = null;
            string[] sNewLine = new string[] { "\r\n" };

            if (sNewLineSeparators != null)
            {
                sNewLine = sNewLineSeparators;
            }
            if (File.Exists(sFilePath))
            {
                string sAllText = GetEntireFile(sFilePath);
                if (!string.IsNullOrEmpty(sAllText))
                {
                    sLinesArray = sAllText.Split(sNewLine, bRemoveEmptyLines ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
                }
            }
            return sLinesArray;
        }

        /// <summary>
        /// An exception is logged and gives 0, the same result as a directory whose size is 0.
        /// </summary>
        public int GetSIDirectorySize(string dirPath, bool includeSubDirs)
        {
            int nSize = 0;

            try
            {
                nSize = GetDirectorySize(dirPath, includeSubDirs ? 1 : 0);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return nSize;
        }

        /// <summary>
        /// Deleting any earlier output first means that File.Exists afterwards shows the native
        /// call produced the file. The native return value is ignored, and any exception, including
        /// one from the delete, gives false.
        /// </summary>
        public bool GenerateSupplementalFromMasterReference(string sSuppRefFile, string sMasterRefPath)
        {
            bool bReturn = false;
            try
            {
                if (File.Exists(sSuppRefFile))
                    File.Delete(sSuppRefFile);

                CallGenSuppFromMstr(
                    Extensions.GetMainWindowHandle(),
                    sSuppRefFile,
                    sMasterRefPath
                    );

                if (File.Exists(sSuppRefFile))
                    bReturn = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return bReturn;
        }

        /// <summary>
        /// Same approach as GenerateSupplementalFromMasterReference, but builds from a template
        /// through the GenSuppNoMstr export.
        /// </summary>
        public bool GenerateSupplementalfromTemplate(string sSuppRefFile, string sTemplatePath)
        {
            bool bReturn = false;
            try
            {
                if (File.Exists(sSuppRefFile))
                    File.Delete(sSuppRefFile);

                CallGenSuppNoMstr(
                    Extensions.GetMainWindowHandle(),
                    sSuppRefFile,
                    sTemplatePath
                    );

                if (File.Exists(sSuppRefFile))
                    bReturn = true;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return bReturn;
        }

        /// <summary>
        /// Success means the native call did not return -1; any other value, including 0, gives
        /// true. An exception is logged and gives false.
        /// </summary>
        public bool RenameInSection(
            string directoryPath, string oldSectionNumber, string newSectionNumber,
            bool chgHdr, bool chgScn)
        {
            bool bReturn = false;
            try
            {
                // The pattern holds two %s placeholders joined by a backslash and ending in .sec,
                // and is passed along with the directory and both section numbers.
                bReturn = (-1 != CallRenameInSec("%s\\%s.sec",
                        directoryPath, oldSectionNumber, newSectionNumber, 10000,
                        (chgHdr ? 1 : 0),
                        (chgScn ? 1 : 0)
                    ));
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bReturn;
        }

        /// <summary>
        /// The buffer receives native output that this method does not return. Only a positive
        /// result counts as found, and an exception gives false.
        /// </summary>
        public bool CheckForGhostscript()
        {
            Int32 iRet = 0;
            Int32 iSize = 512;
            StringBuilder sb = new StringBuilder(iSize);

            try
            {
                iRet = CallCheckForGhostScript(sb, iSize);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return (iRet > 0 ? true : false);
        }

        /// <summary>
        /// A positive native result means success; zero, a negative result or an exception gives
        /// false.
        /// </summary>
        public bool MakeFileWritable(string sfilePath)
        {
            Int32 iRet = 0;

            try
            {
                iRet = CallMakeReadWrite(sfilePath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return (iRet > 0 ? true : false);
        }

        /// <summary>
        /// Returns the native result, or -1 if the call could not be made.
        /// </summary>
        public int FileSwapFirst(string lpcPath, string lpcOld, string lpcNew)
        {
            int iRet = -1;
            try
            {
                // The length of lpcOld is passed as the option length. A null lpcOld throws here,
                // is logged, and leaves the result at -1.
                Int32 iOptLen = lpcOld.Length;
                iRet = CallFileSwapFirst(lpcPath, lpcOld, lpcNew, iOptLen);
                // Check for errors
                Int32 iError = Marshal.GetLastWin32Error();
                // The error code is read straight after the call, before this check. A zero result
                // with a positive code is logged through a locally caught exception, and 0 is
                // still returned.
                if (iRet == 0)
                {
                    if (iError > 0)
                    {
                        throw new Exception(String.Format("Error code {0} returned from DLL ", iError));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return iRet;
        }

        /// <summary>
        /// Returns 0 for a missing file or when the call throws, so a 0 result cannot be told apart
        /// from a file whose checksum is 0.
        /// </summary>
        public uint GetFileCRC(string sFullPath)
        {
            uint uRet = 0;

            try
            {
                if (File.Exists(sFullPath))
                {
                    uRet = CallGetCRC32File(sFullPath);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return uRet;

        }

        /// <summary>
        /// A non-zero native result means visible; an exception is logged and gives false.
        /// </summary>
        public bool AreCoordinatesVisible(int x, int y)
        {
            bool bRet = false;

            try
            {
                bRet = (CallAreCoordinatesVisible(x, y) != 0 ? true : false);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return bRet;
        }

        /// <summary>
        /// If the native call throws, the exception is logged and a default-constructed RECT is
        /// returned.
        /// </summary>
        public RECT MonitorRectangleFromCoordinates(int x, int y)
        {
            RECT rect = new RECT();

            try
            {
                rect = CallMonitorRectFromCoordinates(x, y);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return rect;
        }

        #endregion Public Methods for Native DLL Functions

        #region Implementation Detail

        /// <summary>
        /// Only resets pNativeObject. With bDisposing true it also suppresses finalization, which
        /// Dispose() relies on. Repeated calls leave the field at zero and change nothing else.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            // Release unmanaged resources.
            if (pNativeObject != IntPtr.Zero)
            {
                pNativeObject = IntPtr.Zero;
            }

            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #endregion
    }
}
