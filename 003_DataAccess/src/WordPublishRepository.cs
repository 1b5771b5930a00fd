/*
 * Converts a section's PDF into a Word .docx through a hidden Word instance driven over COM, and
 * reads and writes WordSpec settings in the registry through RegistryFunctions. The constructor
 * starts Word and locates the WrdSpc_4_G.dot template. PublishToWord then uses that instance,
 * briefly forcing Word's DisableConvertPdfWarning option to 1 and putting it back afterwards.
 * ExitWord quits Word and drops the typed reference, while Dispose releases the underlying COM
 * object. If Word cannot be created, publishing still runs but fails inside its own try block and
 * reports false.
 */
using Lorvavex.Solveno.SIExplorer.Common;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml.Linq;

using Word = Microsoft.Office.Interop.Word;
using VB = Microsoft.VisualBasic;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Defines a class which can act as a repository for publishing to Microsoft Word.
    /// </summary>
    public class WordPublishRepository : IWordPublishRepository
    {
        #region Private Fields

        private const String INIT_XML_STR = "<?xml version=";
        private const String INIT_YML_STR = "<?yml version=";
        private const String MACRO_FORMAT_STRING_ALPHA = "SICmdCnvt{0}_UseAlphaNumericFormat";
        private const String MACRO_FORMAT_STRING_NUMERIC = "SICmdCnvt{0}";
        private const String MACRO_COMBINE_RESTART = "CombineAllSectionsResetPageNumberingForEachSection";
        private const String MACRO_COMBINE_CONTINUOUS = "CombineAllSectionsWithContinuousPageNumbering";

        /// <summary>
        /// Raw COM object returned by Activator; wordApp is the typed view of the same object.
        /// ExitWord clears only wordApp, so this field keeps the object alive until
        /// DestructWordInterop releases it.
        /// </summary>
        private dynamic officeTypeInstance;
        private Word.Application wordApp;
        private SgmlLibWrapper sgmlLib;
        private readonly Object oTrue = true;
        private readonly Object oFalse = false;
        /// <summary>
        /// Full path of the WrdSpc_4_G.dot template beside the assembly, or empty when that file
        /// does not exist.
        /// </summary>
        private String wordSpecLocation = String.Empty;
        private String lastSectionName = String.Empty;

        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// If Word is not registered or cannot be started, wordApp stays null rather than the
        /// constructor throwing.
        /// </summary>
        public WordPublishRepository() : base() 
        {
            this.sgmlLib = new SgmlLibWrapper();
            this.wordSpecLocation = this.GetWordSpecPath();
            this.InstantiateWordInterop();
        }

        /// <summary>
        /// Dispose(false) releases nothing, so the Word COM object is freed only by an explicit
        /// Dispose.
        /// </summary>
        ~WordPublishRepository()
        {
            //the finalizer is here for sanity sake, but any subclass should implement IDisposable.
            this.Dispose(false);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This is a port of the AddWordPublishingRegisteryEntries()
        /// </summary>
        /// <param name="printProcess"></param>
        public void AddWordPublishingRegistryEntries(PrintProcess printProcess)
        {
            // The two header and footer flags are reset to 0 here, so
            // GetHeaderFooterWordInformation reports false unless they are later set to "1". Each
            // option is stored as the string "1" or "0".
            RegistryFunctions objSPReg = new RegistryFunctions();

            //Set the wash is truncated value in the registry
            objSPReg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "WasHeaderOrFooterTruncated", 0, Microsoft.Win32.RegistryValueKind.String);
            objSPReg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "WasHeaderOrFooterShifted", 0, Microsoft.Win32.RegistryValueKind.String);

            //'' * set shut off notes value 
            objSPReg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "ShowNotes", printProcess.ShowNotes ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
            objSPReg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "ShowSectionDate", printProcess.ShowSectionDates ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
            objSPReg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "ShowRevisions", printProcess.ShowRevisions ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
            objSPReg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "ShowColor", printProcess.ShowColor ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
        }

        /// <summary>
        /// This is a port of the GetHeaderFooterWordInformation() method.
        /// </summary>
        public void GetHeaderFooterWordInformation(ref bool headerTruncated, ref bool headerShifted)
        {
            RegistryFunctions oSPReg = new RegistryFunctions();
            // The "1" default means a missing value is reported as truncated or shifted.
            String truncString = oSPReg.GetSingleKeyValue(@"Software\SpecsIntact\WordSpec", "WasHeaderOrFooterTruncated", "1");
            String shiftedString = oSPReg.GetSingleKeyValue(@"Software\SpecsIntact\WordSpec", "WasHeaderOrFooterShifted", "1");

            // Only the exact string "1" counts as true; "0", "true" or any other text gives false.
            headerTruncated = (truncString == "1");
            headerShifted = (shiftedString == "1");
        }

        public void ExitWord()
        {
            if (this.wordApp != null)
            {
                // Quit(0) closes Word without saving changes. A failure is logged, and wordApp is
                // cleared either way so a second call does nothing.
                try
                {
                    ((Word._Application)wordApp).Quit(0);
                }
                catch (Exception exc)
                {
                    ErrorLog.LogException(exc);                    
                }

                this.wordApp = null;
            }
        }

        /// <summary>
        /// Opens &lt;PdfFilesPath&gt;\&lt;name&gt;.pdf in Word and saves it as
        /// &lt;WordFilesPath&gt;\&lt;name&gt;.docx; for example "01 10 00" reads "01 10 00.pdf" and
        /// writes "01 10 00.docx". Returns true only when no step throws.
        /// </summary>
        public Boolean PublishToWord(Project proj, String sSectionNameWithoutExt)
        {
            Boolean b_Success = true;

            var sProcessedAttribPath = proj.ProcessedFilesPath;
            var sWordDirIn           = proj.WordFilesPath;
            var sPDFDir              = proj.PdfFilesPath;

            try
            {
                if (!Directory.Exists(sWordDirIn))
                {
                    Directory.CreateDirectory(sWordDirIn);
                }

                RegistryFunctions objReg = new RegistryFunctions();
                // A null wordApp throws here, which the outer catch turns into a false result.
                var wordVersion = this.wordApp.Version;

                // Word's per-version options key; a version string of "16.0" gives
                // Software\Microsoft\Office\16.0\Word\Options.
                String regVersionPath = @"Software\Microsoft\Office\" + wordVersion + @"\Word\Options";
                String regValue = "DisableConvertPdfWarning";
                String regStringData = string.Empty;
                Boolean changedRegEdit = false;
                Boolean regValueWasMissing = false;

                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regVersionPath))
                {
                    try
                    {
                        // An absent key is treated the same as an absent value. A read error is
                        // logged and leaves both the saved data empty and the missing flag false.
                        Object currentValue = (key != null) ? key.GetValue(regValue) : null;
                        if (currentValue != null)
                        {
                            regStringData = currentValue.ToString();
                        }
                        else
                        {
                            regValueWasMissing = true;
                        }
                    }
                    catch (Exception exc)
                    {
                        ErrorLog.LogException(exc);
                    }
                }

                // Any value other than "1", including a missing one, is overwritten with DWORD 1,
                // and changedRegEdit records that it must be put back.
                if (regStringData != "1")
                {
                    objReg.AddNewKeyAndValue(regVersionPath, regValue, 1, Microsoft.Win32.RegistryValueKind.DWord);
                    changedRegEdit = true;
                }

                Object vEncoding = Microsoft.Office.Core.MsoEncoding.msoEncodingWestern;
                var sPDFOut      = Path.Combine(sPDFDir, (sSectionNameWithoutExt + ".pdf"));

                // First() throws when no installed converter can open files whose Extensions is
                // exactly "pdf"; the outer catch then returns false.
                Word.FileConverter sFileFormat = (from c in this.wordApp.FileConverters.OfType<Word.FileConverter>()
                                                  where c.CanOpen && c.Extensions == "pdf"
                                                  select c).First();

                Word._Document oDoc = (Word._Document)wordApp.Documents.OpenNoRepairDialog ( 
                    FileName: sPDFOut,
                    Format: sFileFormat.OpenFormat,
                    Encoding: vEncoding
                );

                var sDOCXOut = sSectionNameWithoutExt + ".docx";
                var oWordFilePreSP4G = Path.Combine(sWordDirIn, sDOCXOut);

                // wdFormatXMLDocument is the .docx format, matching the extension built above.
                oDoc.SaveAs(FileName: oWordFilePreSP4G, FileFormat: Word.WdSaveFormat.wdFormatXMLDocument);
                oDoc.Close();

                // Restores the option to its state before the call: a value that was missing is
                // deleted, and a value that was changed is written back from its saved text as a
                // DWORD.
                if (regValueWasMissing)
                {
                    objReg.RemoveKey(regVersionPath, regValue);
                }
                else if (changedRegEdit)
                {
                    objReg.AddNewKeyAndValue(regVersionPath, regValue, ulong.Parse(regStringData), Microsoft.Win32.RegistryValueKind.DWord);
                }


            }
            catch (Exception exc)
            {
                // Every failure in the steps above is logged and reported only through the false
                // return.
                b_Success = false;
                ErrorLog.LogException(exc);
            }

            return b_Success;
        }

        #endregion

        #region Private helper methods

        private void InstantiateWordInterop()
        {
            // Returns null when Word is not registered, in which case nothing is created.
            Type objWordType = Type.GetTypeFromProgID("Word.Application");

            if (objWordType != null)
            {
                try
                {
                    this.officeTypeInstance = Activator.CreateInstance(objWordType);

                    if (this.officeTypeInstance != null)
                    {
                        this.wordApp = (Word.Application)this.officeTypeInstance;
                        // Keeps Word hidden so the conversion shows no window.
                        this.wordApp.Visible = false;
                    }
                }
                catch (Exception exc)
                {
                    ErrorLog.LogException(exc);
                }
            }
        }

        private void DestructWordInterop()
        {
            if (this.officeTypeInstance != null)
            {
                // Drops every runtime reference to the COM object at once; the field itself is not
                // cleared.
                Marshal.FinalReleaseComObject(this.officeTypeInstance);
            }
        }

        /// <summary>
        /// FOR SOME REASON THIS IS HAVING ISSUES WITH THE INPUT THAT IS RECEIVED FROM COM, SO THE 
        /// INPUT MUST BE CLEANED TO REMOVE UNICODE CHARACTERS.
        /// </summary>
        private String CleanedUp(String input)
        {
            String output = String.Empty;
            // Encoding.ASCII turns each non-ASCII character into '?', which lies in 32..126 and is
            // kept. Control characters and DEL are dropped, so "a\tb" becomes "ab" and "é" becomes
            // "?".
            foreach (byte b in Encoding.ASCII.GetBytes(input))
            {
                if (b >= 32 && b <= 126)
                {
                    output += Convert.ToChar(b).ToString();
                }
            }
            return output;
        }

        private String GetWordSpecPath()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // Rebuilds the assembly's file name, using ".dll" when the name contains
            // "Lorvavex.Solveno.SIExplorer" and ".exe" otherwise. Removing that name from Location
            // leaves the folder, so C:\App\Lorvavex.Solveno.SIExplorer.Data.dll gives
            // C:\App\WrdSpc_4_G.dot.
            String fileName = executingAssembly.GetName().Name + (executingAssembly.GetName().Name.Contains("Lorvavex.Solveno.SIExplorer") ? ".dll" : ".exe");
            String path = Path.Combine(executingAssembly.Location.Replace(fileName, String.Empty), "WrdSpc_4_G.dot");

            if (!File.Exists(path))
            {
                path = String.Empty;
            }

            return path;
        }

        private String PipeCoherence(String input)
        {
            String output = input;

            // Strings with at most two '|' are returned unchanged. Otherwise everything from the
            // position IndexOfNth gives for '|' and 3 onward is removed.
            if (input.Count(c => c == '|') > 2)
            {
                var placeToCut = input.IndexOfNth('|', 3);
                output = input.Remove(placeToCut);
            }

            return output;
        }

        private Int32 GetNumberOfPagesInDocument()
        {
            Int32 numberOfPages = 1;
            try
            {
                RegistryFunctions reg = new RegistryFunctions();
                // A missing value reads as "1", but text that does not parse makes TryParse set
                // the result to 0, replacing the initial 1.
                Int32.TryParse(reg.GetSingleKeyValue(@"Software\SpecsIntact\WordSpec", "LastPageNumberUsedInMicrosoftWord", "1"), out numberOfPages);
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
            }
            return numberOfPages;
        }

        private void SetStatusCombining(Boolean isCombining)
        {
            try
            {
                RegistryFunctions reg = new RegistryFunctions();
                // The flag is stored as the string "1" or "0", like the other WordSpec options.
                reg.AddNewKeyAndValue(@"Software\SpecsIntact\WordSpec", "CurrentlyCombiningWordFiles", (isCombining ? "1" : "0"), Microsoft.Win32.RegistryValueKind.String);
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
            }
        }

        #endregion

        #region IDisposable Interface
        /// <summary>
        /// Implement the Dispose behavior defined in IDisposable
        /// </summary>
        /// <remarks>
        /// This method is the explicit way of disposing while is happening somewhat automatically
        /// in the finalizer defined in the destructor
        /// </remarks>
        public void Dispose()
        {
            // Do this to make sure to do actual dispose if
            // user explicitly calls dispose
            this.Dispose(true);
        }

        /// <summary>
        /// Only the explicit path releases the COM object and stops the finalizer from running.
        /// Quitting Word is left to ExitWord.
        /// </summary>
        protected virtual void Dispose(Boolean bDisposing)
        {
            if (bDisposing)
            {
                this.DestructWordInterop();
                GC.SuppressFinalize(this);
            }

            // if calling from the destructor
            // do not bother disposing, it will happen automatically
        }
        #endregion
    }
}
