using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// P/Invoke wrapper of SpecsIntact's native print-processing library (SIPrntProc.dll):
    /// print and release processing, pull tables, reference processing, section headers,
    /// section properties, search and tag clean-up in SpecsIntact section files.
    /// The native library is part of the SpecsIntact engine and is not in these sources.
    /// </summary>
    public class SIPrntProcWrapper : IDisposable
    {
        #region Constants

        private const int MAXBUFFERSIZE = 256;                          // Default size of a returned string buffer.
        private const int MAXPATHBUFFERSIZE = 1024;                     // Size of a returned path buffer.
        private const int MAXHEADERBUFFERSIZE = 2048;                   // Size of a returned section header text buffer.

        #endregion

        #region Private Fields

        /// <summary>
        /// Dispose only resets this field. Nothing here calls FreeLibrary, so SIPrntProc.dll stays
        /// loaded once the first P/Invoke call loads it.
        /// </summary>
        private IntPtr pNativeObject = IntPtr.Zero;

        #endregion

        #region DllImports

        //
        //  Print, release and pull table processing
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ProcessJob", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 ProcessJob(
            IntPtr hWnd,
            ref PRTFORMAT fmt,
            [MarshalAs(UnmanagedType.LPStr)] string lpcProjPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecList,                                 // Double null terminated list of sections
            [MarshalAs(UnmanagedType.LPStr)] string lpcOthList);                                // Double null terminated list of other documents

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ReleaseProc", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallReleaseProcess(
            [MarshalAs(UnmanagedType.LPStr)] string lpcProjPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcProjName,
            Int32 bIncludeTOC,
            Int32 bIncludeScope,
            Int32 bIncludePull,
            Int32 bMasterRef,
            Int32 bRevisionRef,
            UInt32 uOptions,
            Int32 bIsMaster,
            Int32 iSetSubType);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "SetMasterMF", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallSetMasterMF(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcFormat);                                 // Empty: determine from the sections

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GenPullTable", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGeneratePullTable(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            Int32 bAddSectionTitles,
            Int32 bNoSI4Compat,
            [MarshalAs(UnmanagedType.LPStr)] string lpcAltFileName);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "AdjustPullTable", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallAdjustPullTable(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecList,                                 // Double null terminated list of sections
            Int32 bAddSectionTitles,
            Int32 bNoSI4Compat,
            [MarshalAs(UnmanagedType.LPStr)] string lpcAltFileName);

        //
        //  Reference processing
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ReconcileRefs", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallReconcileReferences(
            IntPtr hWnd,
            [MarshalAs(UnmanagedType.LPStr)] string lpcProjPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecList,                                 // Double null terminated list of sections
            Int32 bIsJob,
            Int32 iFlag,
            [MarshalAs(UnmanagedType.LPStr)] string lpcRefListPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcDisplayText);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "BuildMstrRefList", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallBuildMasterReferenceList(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcRefFile,                                 // Empty: default reference list name
            [MarshalAs(UnmanagedType.LPStr)] string lpcWkyFile);                                // Empty: default work file name

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "BuildLocalAddrFrom014200", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallBuildLocalAddressFrom014200Section(
            [MarshalAs(UnmanagedType.LPStr)] string lpcMasterRefPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcNewAddrFilePath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcAddressSecPath);                         // Empty: no duplicate removal

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "MergeLocalAddrIntoAddrSect", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallMergeLocalAddressesIntoAddrSect(
            [MarshalAs(UnmanagedType.LPStr)] string lpcAddrSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSuppAddrFile);

        //
        //  Section renumbering
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "RenumberTemplate", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 RenumberTemplate(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcNewNumber,
            [MarshalAs(UnmanagedType.LPStr)] string lpcNewTitle);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "RenumberSections", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallRenumberSections(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPrntDir,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecList,                                 // Double null terminated list of sections
            Int32 nSections);

        //
        //  Section header text
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetAllSecHdrText", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetAllSectionHeaderText(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpTitle,
            Int32 iTitleLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpDate,
            Int32 iDateLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpPreparingActivity,
            Int32 iPreparingActivityLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpScope,
            Int32 iScopeLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetSecHdrText", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetSectionHeaderText(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcTag,                                     // Header tag name, e.g. PRA
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpText,
            Int32 iLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetSecTitle", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetSectionTitle(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpTitle,
            Int32 iLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetSecDate", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetSectionDate(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpDate,
            Int32 iLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetSecScope", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetSectionScope(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpScope,
            Int32 iLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "IsSIFile", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallIsSIFile(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpDocType,                  // Document type, e.g. SEC
            Int32 iLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetFileLine", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetFileLine(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpLine,
            Int32 iLen);

        //
        //  Divisions
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetSIDivNumber", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetSIDivisionNumber(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSection);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "GetSIDivTitle", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallGetSIDivisionTitle(
            Int32 iDiv,
            Int32 bCurMasterFormat,
            Int32 bUpperCase,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpTitle,
            Int32 iLen);

        //
        //  Section properties
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "WriteSecPropFileProperty", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallWriteSecPropFileProperty(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPropFilePath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPropertyName,
            [MarshalAs(UnmanagedType.LPStr)] string lpcValue);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "WriteSectionProperty", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallWriteSectionProperty(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcPropertyName,
            [MarshalAs(UnmanagedType.LPStr)] string lpcValue);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "WriteUserNameForSec", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallWriteUserNameForSec(
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath);

        //
        //  Search and tag processing in section files
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "SearchFile", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallSearchFile(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcFind,
            Int32 bSearchTags,
            Int32 bIgnoreCase,
            Int32 bExcludeRedlines,
            Int32 bExcludeNotes,
            Int32 bWholeWord,
            Int32 bStopAtFirstHit);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "RemoveTagFromFile", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallRemoveTagFromFile(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcTag);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "RemoveTagAndTextFromFile", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallRemoveTagAndTextFromFile(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcTag);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ExecuteRevisionsInFile", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallExecuteRevisionsInFile(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ReplaceHLTagsInFile", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallReplaceHLTagsInFile(
            [MarshalAs(UnmanagedType.LPStr)] string lpcPath);

        //
        //  Conversions
        //
        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ConvertToAutoNumberingEx", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallConvertToAutomaticNumberingEx(
            [MarshalAs(UnmanagedType.LPStr)] string lpcLogDir,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecList,                                 // Double null terminated list of sections
            Int32 nSections,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpConverted,                // Out: '|' separated converted sections
            Int32 iConvertedLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpErrors,                   // Out: '|' separated sections in error
            Int32 iErrorsLen);

        [DllImport("SIPrntProc.dll", SetLastError = true, EntryPoint = "ConvertManualListsToOLIs", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern Int32 CallConvertManuallyOrderedListsToOLIs(
            [MarshalAs(UnmanagedType.LPStr)] string lpcLogDir,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecPath,
            [MarshalAs(UnmanagedType.LPStr)] string lpcSecList,                                 // Double null terminated list of sections
            Int32 nSections,
            [In, Out] Int32[] arrFound,                                                         // Out: lists converted in each section
            Int32 iFoundLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpConverted,                // Out: '|' separated converted sections
            Int32 iConvertedLen,
            [In, Out, MarshalAs(UnmanagedType.LPStr)] StringBuilder lpErrors,                   // Out: '|' separated sections in error
            Int32 iErrorsLen);

        #endregion DllImports

        #region Constructors

        /// <summary>
        /// Creates the wrapper; the native library is loaded on the first call.
        /// </summary>
        public SIPrntProcWrapper()
        {
            // nothing for now
        }

        /// <summary>
        /// Runs only when Dispose was not called.
        /// </summary>
        ~SIPrntProcWrapper()
        {
            this.Dispose(false);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the wrapper.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion

        #region Public Methods for Print, Release and Pull Table Processing

        /// <summary>
        /// Print processes the given sections and other documents of a job or master.
        /// </summary>
        /// <param name="hWnd">Owner window handle.</param>
        /// <param name="pFormat">Print format settings.</param>
        /// <param name="sProjPath">Job or master path.</param>
        /// <param name="sSections">Double null terminated list of section names.</param>
        /// <param name="sOthers">Double null terminated list of other document names.</param>
        /// <returns>True when processing succeeded.</returns>
        public bool CallProcessJob(IntPtr hWnd, PRTFORMAT pFormat, string sProjPath, string sSections, string sOthers)
        {
            bool bRet = false;
            try
            {
                // Strings marshal as ANSI with one terminating null added, so sSections and
                // sOthers must already end in '\0' to arrive double null terminated: "A\0B\0"
                // arrives as "A\0B\0\0". Any nonzero result is success. pFormat is a copy, so
                // changes made through ref stay here. An exception is logged and gives false.
                bRet = ProcessJob(hWnd, ref pFormat, sProjPath, sSections, sOthers) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Release processing: generates the report data of a job or master.
        /// </summary>
        /// <param name="sPath">Project path.</param>
        /// <param name="sProjectName">Project name.</param>
        /// <param name="includeTOC">Generate Table of Contents data.</param>
        /// <param name="includeScope">Generate Scope Section data.</param>
        /// <param name="includePull">Generate Project Pull Table data.</param>
        /// <param name="masterRef">Generate Master Reference data.</param>
        /// <param name="revisionRef">Generate revision data.</param>
        /// <param name="uOptions">Report option bits.</param>
        /// <param name="isMaster">True for a master, false for a job.</param>
        /// <param name="setSubType">Project sub type.</param>
        /// <returns>True when processing succeeded.</returns>
        public bool ReleaseProcess(string sPath, string sProjectName, bool includeTOC, bool includeScope, bool includePull,
            bool masterRef, bool revisionRef, uint uOptions, bool isMaster, int setSubType)
        {
            bool bRet = false;
            try
            {
                // Each bool is sent as 1 or 0; an exception is logged and gives false.
                bRet = CallReleaseProcess(
                    sPath,
                    sProjectName,
                    includeTOC ? 1 : 0,
                    includeScope ? 1 : 0,
                    includePull ? 1 : 0,
                    masterRef ? 1 : 0,
                    revisionRef ? 1 : 0,
                    uOptions,
                    isMaster ? 1 : 0,
                    setSubType) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Sets the MasterFormat of a master.
        /// </summary>
        /// <param name="sPath">Master path.</param>
        /// <param name="sFormat">MasterFormat to set; empty to determine it from the sections.</param>
        /// <returns>True when set.</returns>
        public bool SetMasterMF(string sPath, string sFormat)
        {
            bool bRet = false;
            try
            {
                // A null format is sent as an empty string, which asks the library to work the
                // format out from the sections; null would reach it as a null pointer.
                bRet = CallSetMasterMF(sPath, sFormat ?? string.Empty) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Generates the pull table of the sections in a folder.
        /// </summary>
        /// <param name="sPath">Sections path.</param>
        /// <param name="bAddSectionTitles">Write the section titles into the pull table.</param>
        /// <param name="bNoSI4Compat">Do not keep SpecsIntact 4 compatibility.</param>
        /// <param name="sAltFileName">Alternate pull table file name; empty for the default.</param>
        /// <returns>True when generated.</returns>
        public bool GeneratePullTable(string sPath, bool bAddSectionTitles, bool bNoSI4Compat, string sAltFileName)
        {
            bool bRet = false;
            try
            {
                // A null alternate name becomes empty, which selects the default pull table name.
                bRet = CallGeneratePullTable(sPath, bAddSectionTitles ? 1 : 0, bNoSI4Compat ? 1 : 0, sAltFileName ?? string.Empty) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Adjusts the pull table entries of the given sections.
        /// </summary>
        /// <param name="sPath">Sections path.</param>
        /// <param name="doubleNullTerminatedSections">Double null terminated list of section names.</param>
        /// <param name="bAddSectionTitles">Write the section titles into the pull table.</param>
        /// <param name="bNoSI4Compat">Do not keep SpecsIntact 4 compatibility.</param>
        /// <param name="sAltFileName">Alternate pull table file name; empty for the default.</param>
        /// <returns>True when adjusted.</returns>
        public bool AdjustPullTable(string sPath, string doubleNullTerminatedSections, bool bAddSectionTitles, bool bNoSI4Compat, string sAltFileName)
        {
            bool bRet = false;
            try
            {
                // The section list must end in '\0' as for CallProcessJob. The alternate name
                // follows the same null-to-empty rule as GeneratePullTable.
                bRet = CallAdjustPullTable(
                    sPath,
                    doubleNullTerminatedSections,
                    bAddSectionTitles ? 1 : 0,
                    bNoSI4Compat ? 1 : 0,
                    sAltFileName ?? string.Empty) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        #endregion

        #region Public Methods for Reference Processing

        /// <summary>
        /// Reconciles the references of the given sections against a reference list.
        /// </summary>
        /// <param name="sProjPath">Job or master path.</param>
        /// <param name="sSectionsPath">Sections path.</param>
        /// <param name="sSections">Double null terminated list of section names.</param>
        /// <param name="bIsJob">True for a job, false for a master.</param>
        /// <param name="iFlag">Reference action.</param>
        /// <param name="sReferenceListPath">Reference list file.</param>
        /// <param name="sDisplayTxt">Text shown while processing.</param>
        /// <returns>The native result as an SIRetVal.</returns>
        public SIRetVal ReconcileReferences(string sProjPath, string sSectionsPath, string sSections, bool bIsJob,
            int iFlag, string sReferenceListPath, string sDisplayTxt)
        {
            // Starts at SIError so a thrown call reports an error. The cast back accepts any
            // native integer, including one with no SIRetVal member.
            int iRet = (int)SIRetVal.SIError;
            try
            {
                // A null display text is sent as empty; the other strings pass through as given,
                // null included.
                iRet = CallReconcileReferences(
                    Extensions.GetMainWindowHandle(),
                    sProjPath,
                    sSectionsPath,
                    sSections,
                    bIsJob ? 1 : 0,
                    iFlag,
                    sReferenceListPath,
                    sDisplayTxt ?? string.Empty);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return (SIRetVal)iRet;
        }

        /// <summary>
        /// Builds the list of all references used in the sections of a folder.
        /// </summary>
        /// <param name="sPath">Folder of the sections.</param>
        /// <param name="sRefFile">Reference list file name; empty for the default.</param>
        /// <param name="sWkyFile">Work file name; empty for the default.</param>
        /// <returns>True when the list was built.</returns>
        public bool BuildMasterReferenceList(string sPath, string sRefFile, string sWkyFile)
        {
            bool bRet = false;
            try
            {
                // Null names become empty strings, which select the default reference list and
                // work file.
                bRet = CallBuildMasterReferenceList(sPath, sRefFile ?? string.Empty, sWkyFile ?? string.Empty) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Builds a local address file from the addresses of a master's Section 01 42 00.
        /// </summary>
        /// <param name="sMasterRefPath">Master's Section 01 42 00 path.</param>
        /// <param name="sNewAddrFilePath">Address file to create.</param>
        /// <param name="sAddressSecPath">Address source whose entries are left out as duplicates; empty for none.</param>
        /// <returns>Number of addresses written; negative on error.</returns>
        public int BuildLocalAddressFrom014200Section(string sMasterRefPath, string sNewAddrFilePath, string sAddressSecPath)
        {
            // -1 is kept when the call throws, so callers see the documented negative error value.
            int iRet = -1;
            try
            {
                iRet = CallBuildLocalAddressFrom014200Section(sMasterRefPath, sNewAddrFilePath, sAddressSecPath ?? string.Empty);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Merges the local (supplemental) addresses into the address section.
        /// </summary>
        /// <param name="sAddrSecPath">Address section path.</param>
        /// <param name="sSuppAddrFile">Supplemental address file.</param>
        /// <returns>Number of addresses merged.</returns>
        public int MergeLocalAddressesIntoAddrSect(string sAddrSecPath, string sSuppAddrFile)
        {
            // 0 is returned when the call throws, the same as merging no addresses.
            int iRet = 0;
            try
            {
                iRet = CallMergeLocalAddressesIntoAddrSect(sAddrSecPath, sSuppAddrFile);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        #endregion

        #region Public Methods for Section Renumbering

        /// <summary>
        /// Renumbers and retitles a section or template file.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <param name="sNewNumber">New number.</param>
        /// <param name="sNewTitle">New title.</param>
        /// <returns>1 on success, -1 on failure.</returns>
        public int CallRenumberTemplate(string sPath, string sNewNumber, string sNewTitle)
        {
            // -1 stays when the call throws, matching the documented failure value.
            int iRet = -1;
            try
            {
                iRet = RenumberTemplate(sPath, sNewNumber, sNewTitle);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Renumbers the given sections.
        /// </summary>
        /// <param name="sSecPath">Sections path.</param>
        /// <param name="sPrntDir">Print directory.</param>
        /// <param name="sSections">Double null terminated list of section names.</param>
        /// <param name="nSections">Number of sections in the list.</param>
        /// <returns>Native result; negative on error.</returns>
        public int RenumberSections(string sSecPath, string sPrntDir, string sSections, int nSections)
        {
            int iRet = -1;
            try
            {
                // nSections must equal the number of names in the list, and the list ends in '\0'
                // as for CallProcessJob.
                iRet = CallRenumberSections(sSecPath, sPrntDir, sSections, nSections);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        #endregion

        #region Public Methods for Section Header Text

        /// <summary>
        /// Reads the header of a section.
        /// </summary>
        /// <param name="sPath">Section path.</param>
        /// <returns>Item1 title, Item2 section date, Item3 preparing activity, Item4 scope; empty strings when not found.</returns>
        public Tuple<string, string, string, string> GetAllSectionHeaderText(string sPath)
        {
            // The title buffer holds 2048 characters and the other three 256. Each length argument
            // must equal its buffer's capacity.
            StringBuilder sbTitle = new StringBuilder(MAXHEADERBUFFERSIZE);
            StringBuilder sbDate = new StringBuilder(MAXBUFFERSIZE);
            StringBuilder sbPreparingActivity = new StringBuilder(MAXBUFFERSIZE);
            StringBuilder sbScope = new StringBuilder(MAXBUFFERSIZE);
            try
            {
                // Any negative result clears all four fields, so a failed read never returns
                // partly filled text.
                if (CallGetAllSectionHeaderText(
                    sPath,
                    sbTitle, MAXHEADERBUFFERSIZE,
                    sbDate, MAXBUFFERSIZE,
                    sbPreparingActivity, MAXBUFFERSIZE,
                    sbScope, MAXBUFFERSIZE) < 0)
                {
                    sbTitle.Clear();
                    sbDate.Clear();
                    sbPreparingActivity.Clear();
                    sbScope.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                // The same clearing follows an exception, so the tuple always holds four non-null
                // strings.
                sbTitle.Clear();
                sbDate.Clear();
                sbPreparingActivity.Clear();
                sbScope.Clear();
            }
            return new Tuple<string, string, string, string>(
                sbTitle.ToString(), sbDate.ToString(), sbPreparingActivity.ToString(), sbScope.ToString());
        }

        /// <summary>
        /// Reads the text of one header tag of a section.
        /// </summary>
        /// <param name="sPath">Section path.</param>
        /// <param name="sTag">Header tag name, e.g. "PRA".</param>
        /// <returns>The tag's text; empty when not found.</returns>
        public string GetSectionHeaderText(string sPath, string sTag)
        {
            StringBuilder sb = new StringBuilder(MAXHEADERBUFFERSIZE);
            // The lambda captures sb, so ReadString reads the very buffer the native call filled.
            return this.ReadString(() => CallGetSectionHeaderText(sPath, sTag, sb, MAXHEADERBUFFERSIZE), sb);
        }

        /// <summary>
        /// Reads the title of a section.
        /// </summary>
        /// <param name="sPath">Section path.</param>
        /// <returns>The title; empty when not found.</returns>
        public string GetSectionTitle(string sPath)
        {
            StringBuilder sb = new StringBuilder(MAXHEADERBUFFERSIZE);
            return this.ReadString(() => CallGetSectionTitle(sPath, sb, MAXHEADERBUFFERSIZE), sb);
        }

        /// <summary>
        /// Reads the date of a section.
        /// </summary>
        /// <param name="sPath">Section path.</param>
        /// <returns>The section date; empty when not found.</returns>
        public string GetSectionDate(string sPath)
        {
            StringBuilder sb = new StringBuilder(MAXBUFFERSIZE);
            return this.ReadString(() => CallGetSectionDate(sPath, sb, MAXBUFFERSIZE), sb);
        }

        /// <summary>
        /// Reads the scope of a section.
        /// </summary>
        /// <param name="sPath">Section path.</param>
        /// <returns>The scope; empty when not found.</returns>
        public string GetSectionScope(string sPath)
        {
            StringBuilder sb = new StringBuilder(MAXBUFFERSIZE);
            return this.ReadString(() => CallGetSectionScope(sPath, sb, MAXBUFFERSIZE), sb);
        }

        /// <summary>
        /// Checks whether a file is a SpecsIntact document.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <returns>The document type (e.g. Defaults.SISectionDocType, "SEC"); empty when not a SpecsIntact file.</returns>
        public string IsSIFile(string sPath)
        {
            StringBuilder sb = new StringBuilder(MAXBUFFERSIZE);
            // Empty when the call fails or throws, and also when the library writes no type.
            return this.ReadString(() => CallIsSIFile(sPath, sb, MAXBUFFERSIZE), sb);
        }

        /// <summary>
        /// Reads the first line of a file, e.g. the folder named in a locator file.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <returns>The line; empty when not read.</returns>
        public string GetFileLine(string sPath)
        {
            StringBuilder sb = new StringBuilder(MAXPATHBUFFERSIZE);
            // Uses the 1024-character path buffer, as the line may hold a folder path.
            return this.ReadString(() => CallGetFileLine(sPath, sb, MAXPATHBUFFERSIZE), sb);
        }

        #endregion

        #region Public Methods for Divisions

        /// <summary>
        /// Gets the division number of a section.
        /// </summary>
        /// <param name="sSection">Section name.</param>
        /// <returns>Division number.</returns>
        public int GetSIDivisionNumber(string sSection)
        {
            int iRet = 0;
            try
            {
                // 0 is returned when the call throws; callers cannot tell that from a native 0.
                iRet = CallGetSIDivisionNumber(sSection);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Gets the title of a division.
        /// </summary>
        /// <param name="iDiv">Division number.</param>
        /// <param name="bCurMasterFormat">Current MasterFormat (else 1995).</param>
        /// <param name="bUpperCase">Return the title in upper case.</param>
        /// <returns>Division title; empty when unknown.</returns>
        public string GetSIDivisionTitle(int iDiv, bool bCurMasterFormat, bool bUpperCase)
        {
            StringBuilder sb = new StringBuilder(MAXBUFFERSIZE);
            // Both flags are sent as 1 or 0; the 256-character buffer bounds the title.
            return this.ReadString(
                () => CallGetSIDivisionTitle(iDiv, bCurMasterFormat ? 1 : 0, bUpperCase ? 1 : 0, sb, MAXBUFFERSIZE), sb);
        }

        #endregion

        #region Public Methods for Section Properties

        /// <summary>
        /// Writes one property into a section properties file.
        /// </summary>
        /// <param name="sSecPropFilePath">Section properties file path.</param>
        /// <param name="sPropertyName">Property name, e.g. "LastEditor".</param>
        /// <param name="sValue">Property value.</param>
        /// <returns>True when written.</returns>
        public bool WriteSecPropFileProperty(string sSecPropFilePath, string sPropertyName, string sValue)
        {
            bool bRet = false;
            try
            {
                // A null value is written as an empty string rather than passed as a null pointer.
                bRet = CallWriteSecPropFileProperty(sSecPropFilePath, sPropertyName, sValue ?? string.Empty) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Writes one property of a section into its properties.
        /// </summary>
        /// <param name="sSecPath">Section path.</param>
        /// <param name="sPropertyName">Property name, e.g. "Comments".</param>
        /// <param name="sValue">Property value.</param>
        /// <returns>True when written.</returns>
        public bool WriteSectionProperty(string sSecPath, string sPropertyName, string sValue)
        {
            bool bRet = false;
            try
            {
                // The same null-to-empty rule applies to the value; a null path or name is passed
                // through.
                bRet = CallWriteSectionProperty(sSecPath, sPropertyName, sValue ?? string.Empty) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        /// <summary>
        /// Records the current user as the last editor of a section.
        /// </summary>
        /// <param name="sSecPath">Section path.</param>
        /// <returns>True when written.</returns>
        public bool WriteUserNameForSec(string sSecPath)
        {
            bool bRet = false;
            try
            {
                bRet = CallWriteUserNameForSec(sSecPath) != 0;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return bRet;
        }

        #endregion

        #region Public Methods for Search and Tags

        /// <summary>
        /// Searches a section file for a string.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <param name="sFind">String to find; may contain tags.</param>
        /// <param name="bSearchTags">Search the tag markup as well as the text.</param>
        /// <param name="bIgnoreCase">Ignore case.</param>
        /// <param name="bExcludeRedlines">Skip deleted (redline) text.</param>
        /// <param name="bExcludeNotes">Skip notes.</param>
        /// <param name="bWholeWord">Match whole words only.</param>
        /// <param name="bStopAtFirstHit">Stop at the first hit instead of counting all.</param>
        /// <returns>Number of hits; 0 when none; negative on error.</returns>
        public int SearchFile(string sPath, string sFind, bool bSearchTags, bool bIgnoreCase, bool bExcludeRedlines,
            bool bExcludeNotes, bool bWholeWord, bool bStopAtFirstHit)
        {
            // -1 stays when the call throws, so an exception reads as an error, never as "no
            // hits".
            int iRet = -1;
            try
            {
                iRet = CallSearchFile(
                    sPath,
                    sFind,
                    bSearchTags ? 1 : 0,
                    bIgnoreCase ? 1 : 0,
                    bExcludeRedlines ? 1 : 0,
                    bExcludeNotes ? 1 : 0,
                    bWholeWord ? 1 : 0,
                    bStopAtFirstHit ? 1 : 0);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Removes a tag (start and end tags, keeping the text between) from a section file.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <param name="sTag">Tag name, e.g. "CHG".</param>
        /// <returns>1 when the file was changed.</returns>
        public int RemoveTagFromFile(string sPath, string sTag)
        {
            int iRet = 0;
            try
            {
                // 0, meaning the file was not changed, is returned when the call throws.
                iRet = CallRemoveTagFromFile(sPath, sTag);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Removes a tag and the text it encloses from a section file.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <param name="sTag">Tag name, e.g. "ENG".</param>
        /// <returns>1 when the file was changed.</returns>
        public int RemoveTagAndTextFromFile(string sPath, string sTag)
        {
            int iRet = 0;
            try
            {
                // 0 is returned when the call throws, the same as a file left unchanged.
                iRet = CallRemoveTagAndTextFromFile(sPath, sTag);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Executes the revisions of a section file: deletions are removed, additions kept without their tags.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <returns>Number of revisions executed.</returns>
        public int ExecuteRevisionsInFile(string sPath)
        {
            int iRet = 0;
            try
            {
                // 0 is returned when the call throws, the same as no revisions executed.
                iRet = CallExecuteRevisionsInFile(sPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Replaces the old font attribute and center tags of a section file with UND, ITA, BLD and CTR.
        /// </summary>
        /// <param name="sPath">File path.</param>
        /// <returns>Number of tags replaced.</returns>
        public int ReplaceHLTagsInFile(string sPath)
        {
            int iRet = 0;
            try
            {
                // 0 is returned when the call throws, the same as no tags replaced.
                iRet = CallReplaceHLTagsInFile(sPath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return iRet;
        }

        /// <summary>
        /// Removes every occurrence of a start tag through its matching end tag, with everything between.
        /// </summary>
        /// <param name="sText">Text to strip.</param>
        /// <param name="sStartTag">Start tag, e.g. "&lt;DEL&gt;"; its end tag is "&lt;/DEL&gt;".</param>
        /// <returns>The text without the tagged parts. A start tag without an end tag is left as it is.</returns>
        public string StripTagAndContents(string sText, string sStartTag)
        {
            // Null or empty text comes back as is, so null stays null; a blank tag leaves the text
            // untouched.
            if (string.IsNullOrEmpty(sText) || string.IsNullOrWhiteSpace(sStartTag))
            {
                return sText;
            }

            // "<DEL>", "DEL" and " <DEL> " all normalise to "DEL". Anything after the name, as in
            // "<DEL x>", stays part of it and must then appear in the text.
            string sName = sStartTag.Trim().TrimStart('<').TrimEnd('>').Trim();
            // An end tag such as "</DEL>" is not accepted as the start tag and leaves the text
            // unchanged.
            if (sName.Length == 0 || sName.StartsWith("/"))
            {
                return sText;
            }

            // sOpen has no '>', so start tags with attributes match too; FindStartTag checks what
            // follows the name.
            string sOpen = "<" + sName;
            string sClose = "</" + sName + ">";
            // The result is never longer than the input.
            StringBuilder sbResult = new StringBuilder(sText.Length);
            int iPos = 0;

            while (iPos < sText.Length)
            {
                int iStart = this.FindStartTag(sText, sOpen, iPos);
                if (iStart < 0)
                {
                    break;
                }

                // "x<DEL>a</DEL>y" gives "xy", and nested "<DEL>a<DEL>b</DEL>c</DEL>d" gives "d".
                int iEnd = this.FindMatchingEndTag(sText, sOpen, sClose, iStart);
                if (iEnd < 0)
                {
                    // A start tag without its end tag stops the loop. That tag and all text after
                    // it, later tagged parts included, are kept unchanged.
                    break;
                }

                // Copies the untagged text between the previous end tag and this start tag.
                sbResult.Append(sText, iPos, iStart - iPos);
                // Resumes just past the matching end tag.
                iPos = iEnd;
            }

            // Copies the tail, either after the last removed part or from an unmatched start tag
            // onward.
            if (iPos < sText.Length)
            {
                sbResult.Append(sText, iPos, sText.Length - iPos);
            }

            return sbResult.ToString();
        }

        #endregion

        #region Public Methods for Conversions

        /// <summary>
        /// Converts sections to automatic paragraph numbering.
        /// </summary>
        /// <param name="sLogDir">Folder of the conversion log.</param>
        /// <param name="sSecPath">Sections path.</param>
        /// <param name="sSections">In: double null terminated list of section names. Out: '|' separated names of the converted sections.</param>
        /// <param name="nSections">Number of sections in the list.</param>
        /// <param name="sErrMsg">Out: '|' separated names of the sections that could not be converted.</param>
        /// <returns>Number of sections converted; 0 when none or on error.</returns>
        public int ConvertToAutomaticNumberingEx(string sLogDir, string sSecPath, ref string sSections, int nSections, ref string sErrMsg)
        {
            int iRet = 0;
            // A null list is sent as an empty string.
            string sList = sSections ?? string.Empty;
            // Each output buffer holds the input list plus two characters, and never less than
            // 256. A 300-character list gives 302; a 50-character list gives 256.
            int iBufLen = Math.Max(sList.Length + 2, MAXBUFFERSIZE);
            StringBuilder sbConverted = new StringBuilder(iBufLen);
            StringBuilder sbErrors = new StringBuilder(iBufLen);
            try
            {
                // The same iBufLen is passed as both output lengths, matching the capacities
                // above.
                iRet = CallConvertToAutomaticNumberingEx(sLogDir, sSecPath, sList, nSections, sbConverted, iBufLen, sbErrors, iBufLen);
                // sSections is overwritten with the '|' separated converted names whatever the
                // result, so the input list is gone after the call.
                sSections = sbConverted.ToString();
                sErrMsg = sbErrors.ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                // After an exception sSections becomes empty, while sErrMsg keeps its previous
                // value, or becomes empty if it was null.
                iRet = 0;
                sSections = string.Empty;
                sErrMsg = sErrMsg ?? string.Empty;
            }
            return iRet;
        }

        /// <summary>
        /// Converts the manually ordered LST/ITM lists of sections to automatically numbered lists.
        /// </summary>
        /// <param name="sLogDir">Folder of the conversion log.</param>
        /// <param name="sSecPath">Sections path.</param>
        /// <param name="sSections">In: double null terminated list of section names. Out: '|' separated names of the converted sections.</param>
        /// <param name="nSections">Number of sections in the list.</param>
        /// <param name="arrFound">Out: number of lists converted in each section, in list order (negative when some were not).</param>
        /// <param name="sErrMsg">Out: '|' separated names of the sections that could not be converted.</param>
        /// <returns>Number of sections converted, negated when some lists were not converted.</returns>
        public int ConvertManuallyOrderedListsToOLIs(string sLogDir, string sSecPath, ref string sSections, int nSections, int[] arrFound, ref string sErrMsg)
        {
            int iRet = 0;
            string sList = sSections ?? string.Empty;
            // Without arrFound a private array of nSections + 1 elements is used (1 for a negative
            // count), and the counts are not returned. A caller's array is written in place, and
            // its real length is what the library is told.
            int[] arrCounts = arrFound ?? new int[Math.Max(nSections, 0) + 1];
            int iBufLen = Math.Max(sList.Length + 2, MAXBUFFERSIZE);
            StringBuilder sbConverted = new StringBuilder(iBufLen);
            StringBuilder sbErrors = new StringBuilder(iBufLen);
            try
            {
                iRet = CallConvertManuallyOrderedListsToOLIs(
                    sLogDir, sSecPath, sList, nSections, arrCounts, arrCounts.Length, sbConverted, iBufLen, sbErrors, iBufLen);
                // As in ConvertToAutomaticNumberingEx, the input list is replaced by the converted
                // names.
                sSections = sbConverted.ToString();
                sErrMsg = sbErrors.ToString();
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                iRet = 0;
                sSections = string.Empty;
                sErrMsg = sErrMsg ?? string.Empty;
            }
            return iRet;
        }

        #endregion

        #region Public Methods for Colours

        /// <summary>
        /// Decides whether a colour is light, from its perceived brightness.
        /// </summary>
        /// <param name="color">Colour to test.</param>
        /// <returns>True for a light colour (dark text reads well on it).</returns>
        public bool IsColorLight(System.Windows.Media.Color color)
        {
            // ITU-R BT.601 luma weights, 0 (black) to 255 (white).
            double dBrightness = ((299.0 * color.R) + (587.0 * color.G) + (114.0 * color.B)) / 1000.0;
            // The threshold is half of 255. Pure red gives 76.2 (dark), pure green 149.7 (light),
            // and grey 128,128,128 gives 128 (light).
            return dBrightness > 127.5;
        }

        #endregion

        #region Implementation Detail

        /// <summary>
        /// Releases the wrapper.
        /// </summary>
        /// <param name="bDisposing">True when called from Dispose.</param>
        protected virtual void Dispose(bool bDisposing)
        {
            // Only resets the field; the loaded library is not freed.
            if (this.pNativeObject != IntPtr.Zero)
            {
                this.pNativeObject = IntPtr.Zero;
            }

            // SuppressFinalize runs only on the Dispose path, so the finalizer does not run
            // afterwards.
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Runs a native call that fills a string buffer; a negative result or an error gives an empty string.
        /// </summary>
        private string ReadString(Func<int> nativeCall, StringBuilder sb)
        {
            string sReturn = string.Empty;
            try
            {
                // Zero counts as success, so a call that writes nothing still returns an empty
                // string. Exceptions such as a missing DLL or entry point are logged and give
                // empty.
                if (nativeCall() >= 0)
                {
                    sReturn = sb.ToString();
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            return sReturn;
        }

        /// <summary>
        /// Finds the next start tag ("&lt;NAME&gt;" or "&lt;NAME ...&gt;") at or after a position.
        /// </summary>
        private int FindStartTag(string sText, string sOpen, int iFrom)
        {
            // The search is ordinal and ignores case, so "<del>" matches "<DEL".
            int iIdx = sText.IndexOf(sOpen, iFrom, StringComparison.OrdinalIgnoreCase);
            while (iIdx >= 0)
            {
                int iAfter = iIdx + sOpen.Length;
                // The name must be followed by '>' or whitespace, so "<DELETE>" is not taken for
                // "<DEL". A "<DEL" that ends the text is not a start tag.
                if (iAfter < sText.Length && (sText[iAfter] == '>' || char.IsWhiteSpace(sText[iAfter])))
                {
                    return iIdx;
                }
                iIdx = sText.IndexOf(sOpen, iIdx + 1, StringComparison.OrdinalIgnoreCase);
            }
            return -1;
        }

        /// <summary>
        /// Finds the position just past the end tag that matches the start tag at iStart, allowing nesting.
        /// </summary>
        private int FindMatchingEndTag(string sText, string sOpen, string sClose, int iStart)
        {
            int iDepth = 1;
            // The start tag is taken to end at the first '>' after iStart, and a start tag with no
            // '>' gives -1.
            int iPos = sText.IndexOf('>', iStart);
            if (iPos < 0)
            {
                return -1;
            }
            iPos++;

            while (iPos < sText.Length)
            {
                // With no end tag left, the start tag is unmatched whatever the depth.
                int iNextClose = sText.IndexOf(sClose, iPos, StringComparison.OrdinalIgnoreCase);
                if (iNextClose < 0)
                {
                    return -1;
                }

                int iNextOpen = this.FindStartTag(sText, sOpen, iPos);
                // A start tag before the next end tag opens a nested level; the search resumes
                // just past its name.
                if (iNextOpen >= 0 && iNextOpen < iNextClose)
                {
                    iDepth++;
                    iPos = iNextOpen + sOpen.Length;
                }
                else
                {
                    // Otherwise the end tag closes one level. In "<DEL>a<DEL>b</DEL>c</DEL>" the
                    // first "</DEL>" brings the depth to 1 and the second to 0.
                    iDepth--;
                    iPos = iNextClose + sClose.Length;
                    if (iDepth == 0)
                    {
                        // The index just past the end tag: for "<DEL>a</DEL>b" this is 12, the
                        // position of 'b'.
                        return iPos;
                    }
                }
            }
            // Reached when the text ends with levels still open.
            return -1;
        }

        #endregion
    }
}
