/*
 * Builds and stores a project's print settings and runs its printing, processing and PDF
 * publishing. SetPrntFormat packs a PrintProcess of user choices into a PRTFORMAT struct. That
 * struct's Option, Format and lastOpts words hold one choice per bit, and
 * GetPrintProcessFromFormat unpacks a saved struct back the same way. ReadPrintFormat and
 * SavePrintFormat load and store it through SgmlLibWrapper. Printing and processing pass the
 * struct, the main window handle and null-terminated name lists to native wrappers, and processing
 * first empties the project's processed-files folder. The PDF helpers wait for a working
 * PostScript file, convert it and then copy or move the resulting PDFs, returning an empty string
 * for success and a message for failure.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Threading;

namespace Lorvavex.Solveno.SIExplorer.Data
{
	/// <summary>
	/// Holds no instance state: each method creates the wrappers it needs. Calls share only the
	/// static Defaults.printInfo, which the printer dialog updates and the print calls read, and
	/// the files they read and write.
	/// </summary>
	public class PrintProcessRepository : IPrintProcessRepository
	{
		/// <summary>
		/// A one-character string holding the null character; ProcessSubmittals builds its empty
		/// other-documents list from two of these.
		/// </summary>
		protected const string CNULLSTR = "\0";
		protected const char CNULLCHAR = '\0';
		/// <summary>
		/// Names of PDF files this code recognises, each with a '?' on both sides so that
		/// IsOurPDFFile can test membership with Contains on "?NAME?" and match whole names only.
		/// For example "?VER.PDF?" is not found even though VER.PDF occurs inside ADDRVER.PDF.
		/// </summary>
		protected const string SIPDFFILES = "?ADDRVER.PDF?BRKTVER.PDF?REFVER.PDF?TTLDIFFS.PDF?REFKYLST.PDF?SECTVER.PDF?ATTACHMT.PDF?" +
							"SUBMVER.PDF?SUBMLIST.PDF?SUBMRPRT.PDF?SUBMREGS.PDF?TSTRQLST.PDF?SHELF.PDF?SCOPE.PDF?PROJECT.PDF?PROJSCP.PDF?" +
							"DUPEREF.PDF?REGISTER.PDF?PUBLISH.PDF?";
		/// <summary>
		/// These three device names are compared exactly, case included, by IsPDFPrinter,
		/// IsSIPDFPrinter and IsAdobePDFPrinter.
		/// </summary>
		public const string PDF_DISTILLER = "Distiller"; // Acrobat Distiller Printer
		public const string PDF_ADOBE = "Adobe PDF"; // Acrobat Distiller Printer
		public const string SI_PDF = "SpecsIntact PDF";  //SpecsIntact PDF Printer
		/// <summary>
		/// Length limit used by PrintSIXMLFile, where a longer header or footer is replaced by a
		/// single space rather than cut; SetPrntFormat instead truncates to 127 characters.
		/// </summary>
		public const int HDR_FTR_LEN = 128;

		/// <summary>
		/// Registry key and the second argument that SetAdobeOutputFile passes to
		/// WriteAnyUserRegistryString.
		/// </summary>
		public const string ADOBE_PRINTER_DIRECT_KEY = @"Software\Adobe\Acrobat Distiller\PrinterJobControl";
		public const string ADOBE_64BIT_APPNAME = @"C:\Windows\splwow64.exe";

		/// <summary>
		/// Returns the path of the cached dialog settings file if it exists, otherwise an empty
		/// string. Jobs keep it as wjob.dft in the sections folder; any other project keeps it as
		/// wmaster.dft in the processed-files folder.
		/// </summary>
		public string CheckReset(Project proj)
		{
			// print routines cache dialog selections.  reset and delete these.
			string retVal = string.Empty;
			string prPath = string.Empty;
			if (proj is Job)
			{
				prPath = proj.SectionsPath + @"\wjob.dft";  //KNOWN NAME
			}
			else
			{
				prPath = proj.ProcessedFilesPath + @"\wmaster.dft"; //KNOWN NAME
			}

			// if exists return path
			if(File.Exists(prPath))
			{
				retVal = prPath;
			}
			return retVal;
		}

		/// <summary>
		/// Deletes the file that CheckReset finds. Returns false when there is none, since
		/// File.Exists on CheckReset's empty string is false, and also when the delete throws, for
		/// example on a locked file.
		/// </summary>
		public bool ResetSettings(Project proj)
		{
			bool bRetVal = false;
			string prPath = CheckReset(proj);
			if (File.Exists(prPath))
			{
				try
				{
					File.Delete(prPath);
					bRetVal = true;
				}
				catch (Exception)
				{
					bRetVal = false;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Shows the printer dialog through the native wrapper, which receives Defaults.printInfo
		/// by ref and may change it in place, and returns the device name afterwards. The new
		/// device is saved as "Last Used Printer" only when bSetLastUsedPrinter is true and the
		/// name actually changed. Any exception leaves the name held before the call as the result.
		/// </summary>
		public string PrinterSetup(bool bSetLastUsedPrinter = true)
		{
			string sLastUsedPrinter = Defaults.printInfo.Device;
			try
			{
				SIPrintJobWrapper printjobWrapper = new SIPrintJobWrapper(@"Printjob32.dll");
				// write out last used printer to db - call this func even if printer is cancelled.
				bool bOk = printjobWrapper.SIPrinterSelect(ref Defaults.printInfo);
				if (bSetLastUsedPrinter && Defaults.printInfo.Device != sLastUsedPrinter)
				{
					sLastUsedPrinter = Defaults.printInfo.Device;
					IApplicationSettingRepository settings = new ApplicationSettingRepository();
					settings.SaveSingleSetting("Last Used Printer", sLastUsedPrinter);
				}
			}
			catch (Exception)
			{
			}
			return sLastUsedPrinter;
		}

		/// <summary>
		/// Sends the selected sections and other documents of the project to the native print job.
		/// SetPrntFormat fills the struct from the project and the dialog choices before the call.
		/// Any exception, including one raised while loading Printjob32.dll, becomes a false
		/// result.
		/// </summary>
		public bool PrintProject(Project proj, PrintProcess pp)
		{
			bool bRetVal = false;
			try
			{
				bool bIsJob = proj is Job;
				PRTFORMAT pformat = new PRTFORMAT();
				IntPtr hWnd = Common.Extensions.GetMainWindowHandle();

				SetPrntFormat(ref pformat, ref proj, pp);

				SIPrintJobWrapper printjobWrapper = new SIPrintJobWrapper(@"Printjob32.dll");

				// Section and other-document names are flattened into null-terminated strings, the
				// form the native calls take for their name lists.
				string sections = pp.SelectedSections.ToNullTerminatedString(section => section.Name);
				string others = pp.SelectedOtherDocs.ToNullTerminatedString(oth => oth.Name);

				//Here's the caller to SpecsINTACT printer
				bRetVal = printjobWrapper.PrintJobRet(hWnd, Defaults.printInfo, pformat, sections, others, bIsJob, proj.Path);
			}
			catch (Exception)
			{
				bRetVal = false;
			}
			return bRetVal;
		}

        /// <summary>
        /// Runs the native processing job on the selected sections, and the order matters.
        /// DeleteExistingPrintFiles empties the processed-files folder first, and processing is
        /// skipped if that fails. Only after processing succeeds is the format used saved as
        /// lastprnt.dft. Unlike PrintProject, exceptions are not turned into false but reach the
        /// caller.
        /// </summary>
        public bool ProcessProject(Project proj, PrintProcess pp)
        {
            bool bRetVal = false;
            try
            {
                PRTFORMAT pformat = new PRTFORMAT();
                SetPrntFormat(ref pformat, ref proj, pp);
                IntPtr hWnd = Common.Extensions.GetMainWindowHandle();
                SIPrntProcWrapper procWrapper = new SIPrntProcWrapper();
                 
                string sections = pp.SelectedSections.ToNullTerminatedString(section => section.Name);
                string others = pp.SelectedOtherDocs.ToNullTerminatedString(oth => oth.Name);

                bRetVal = DeleteExistingPrintFiles(proj);
                // if return is true call proc job
                if (bRetVal == true)
                {
                    bRetVal = procWrapper.CallProcessJob(hWnd, pformat, proj.Path, sections, others);

                    // record log file
                    if (bRetVal == true)
                    {
                        // Written only after a successful run, so a failed run does not overwrite
                        // lastprnt.dft here.
                        SgmlLibWrapper sgmlWrapper = new SgmlLibWrapper();
                        sgmlWrapper.SavePrintFormat(proj.Name, proj.Path, pformat, "lastprnt.dft");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return bRetVal;
        }

        /// <summary>
        /// Processes the whole project to produce the submittal register file navy4288.txt and,
        /// when sPath is given, copies it there with overwrite. The saved format is used with its
        /// Option and Format words rebuilt from scratch; only the reconcile-references bit (0x20)
        /// is carried over. Returns false if deleting old print files fails, if processing fails,
        /// or if the register file is missing afterwards.
        /// </summary>
        public bool ProcessSubmittals(Project proj, string sPath = "")
        {
            bool bRetVal = false;
            try
            {
                IntPtr hWnd = Common.Extensions.GetMainWindowHandle();
                SIPrntProcWrapper procWrapper = new SIPrntProcWrapper();

                // do not use selected sections here.  just get project section
                PRTFORMAT pformat = ReadPrintFormat(proj);
                // Read before the words are cleared, which would otherwise lose it.
                bool bReconcileReferences = CheckBit(pformat.Option, 0x20);
                // The bits set below match what SetOptionSwitches writes for submittal
                // verification (0x100) with the any-report flag (0x02), renumbered paragraphs
                // (0x800000) and the Navy register (0x200000). Format 0x100 is the bit
                // SetFormatSwitches fills from proj.SubType.
                pformat.Option = 0; //clear all
                pformat.Format = 0;  //clear all
                pformat.Format = SetBit(pformat.Format, 0x100, true);
                pformat.Option = SetBit(pformat.Option, 0x100, true);
                pformat.Option = SetBit(pformat.Option, 0x02, true);
                pformat.Option = SetBit(pformat.Option, 0x800000, true);   //0x8000 old hack
                // The alphanumeric view preference is copied from the project into bit 0x40000000,
                // the same way SetOptionSwitches does it.
                uint uiVal = proj.ViewPrefs & (uint)VIEWPREFS.VP_ALPHANUM;
                pformat.Option = SetBit(pformat.Option, 0x40000000, (uiVal != 0));
                pformat.Option = SetBit(pformat.Option, 0x20, bReconcileReferences);
                pformat.Option = SetBit(pformat.Option, 0x100000, false);
                pformat.Option = SetBit(pformat.Option, 0x400000, false);
                pformat.Option = SetBit(pformat.Option, 0x200000, true);  //always do for registers - includes addr

                string sections;
                // If no sections are loaded, GetPullTbl fills proj.Sections, and that list stays
                // on the caller's project object after this method returns.
                if (proj.Sections == null || proj.Sections.Count == 0)
                {
                    bool bRunAudit = false;
                    ISectionRepository sRepo = new SectionRepository();
                    proj.Sections = sRepo.GetPullTbl(proj.SectionsPath, ref bRunAudit); // get even if audit failed
                }
                sections = proj.Sections.ToNullTerminatedString(section => section.Name);
                // No other documents are passed: the list is just two null characters.
                string others = CNULLSTR + CNULLSTR; //always 2 here
                bRetVal = DeleteExistingPrintFiles(proj);

                if (bRetVal == true)
                {
                    bRetVal = procWrapper.CallProcessJob(hWnd, pformat, proj.Path, sections, others);
                    // The register file is looked for in the processed-files folder. A missing
                    // file turns a successful run into false, while an empty sPath skips the copy
                    // and still returns true.
                    string sSourceFile = proj.ProcessedFilesPath + "\\navy4288.txt";
                    if (bRetVal == true && File.Exists(sSourceFile))
                    {
                        if (!string.IsNullOrEmpty(sPath))
                        {
                            File.Copy(sSourceFile, sPath, true);
                        }
                    }
                    else
                    {
                        bRetVal = false;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return bRetVal;
        }
		
		/// <summary>
		/// Prints one file with a format built mostly from fixed values rather than from a
		/// PrintProcess. The printer dialog is shown only if bShowPrintDlg is true, and a cancelled
		/// dialog or an empty sFilePath returns without printing. With the dialog skipped and an
		/// empty path, the result is true. For the SI_PDF device, the PostScript output is
		/// converted, the user picks where to save the PDF, and it is opened with
		/// Launch.ExternalEditor. Any exception is logged and gives false.
		/// </summary>
		public bool PrintSIXMLFile(string sFilePath, PRTFORMAT pFormat, bool bShowPrintDlg = true, string sDefaultFileName = "", string sHeader1 = "", 
			string sHeader2 = "", string sFooter1 = "", string sFooter2 = "|Page {page}|")
		{
			bool bRetVal = true;
			try
			{
				SIPrintJobWrapper printjobWrapper = new SIPrintJobWrapper(@"Printjob32.dll");
				if(bShowPrintDlg)
				{
					bRetVal = printjobWrapper.SIPrinterSelect(ref Defaults.printInfo);
				}
				if (bRetVal == true && !string.IsNullOrEmpty(sFilePath))
				{
					bRetVal = false;
					pFormat.Path = sFilePath;
					pFormat.Name = String.Empty;

					//                       '16 line limit on headers/footers and length is 128
					pFormat.Header1 = string.IsNullOrEmpty(sHeader1) || sHeader1.Length > HDR_FTR_LEN ? " " : sHeader1;
					pFormat.Header2 = string.IsNullOrEmpty(sHeader2) || sHeader2.Length > HDR_FTR_LEN ? " " : sHeader2;
					pFormat.Footer1 = string.IsNullOrEmpty(sFooter1) || sFooter1.Length > HDR_FTR_LEN ? " " : sFooter1;
					pFormat.Footer2 = string.IsNullOrEmpty(sFooter2) || sFooter2.Length > HDR_FTR_LEN ? " " : sFooter2;

					// Fixed start lines, written to the same fields that SetPrntFormat fills from
					// HeaderStartLine and FooterStartLine.
					pFormat.HdrLine = 4;
					pFormat.FtrLine = 62;

					// In SetFormatSwitches, bit 0x20 is set when tags are not shown, so tags are
					// hidden for this file.
					pFormat.Format = SetBit(pFormat.Format, 0x20, true);
					// The name is lowercased first, so SUPP.REF or Supp.Ref match as well.
					string sFileName = Path.GetFileName(sFilePath).ToLower();
					if (sFileName == "supp.ref" || sFileName == "suppaddr.ref")
					{
						// if the file is supp.ref or suppaddr.ref we want to suppress the address text
						// this may have to change if the naming convention of the file changes
						pFormat.Format = SetBit(pFormat.Format, 0x80000, true);
					}

					// Option 1 is the bit SetOptionSwitches uses for PrintProcessSections alone;
					// this assignment clears every report, TOC and register bit. AllPages -1 is
					// the value SetPrntFormat writes for printing all pages.
					pFormat.Option = 1;//					'Print sections
					pFormat.PgStart = 1;
					pFormat.AllPages = -1;
					pFormat.Copies = 1;
					pFormat.Type = -1;

					// hook up new pdf printing functionality
					bRetVal = printjobWrapper.PrintSIFile(Common.Extensions.GetMainWindowHandle(), Defaults.printInfo, pFormat, Path.GetDirectoryName(sFilePath));
					// The PDF step runs only for the SI_PDF device; with any other device, the
					// result of PrintSIFile is returned as it is.
					if(bRetVal == true && IsSIPDFPrinter())
					{
						SIExtendWrapper si = new SIExtendWrapper();

						//check for pspp
						string sPdfFile = string.Empty;
						// Because sPdfFile is empty, PStillDefaultPSFile derives the output name
						// from the working PostScript file. If that working name is itself empty,
						// both sError and sPdfFile stay empty and the test below fails. The method
						// then logs an error with an empty message and returns false.
						string sError = PStillDefaultPSFile(ref sPdfFile);
						if (sError == string.Empty && sPdfFile != string.Empty)
						{
							string[] files = si.SaveOrOpenFile(sDefaultFileName, true, "Save PDF File",
											"PDF Documents (.pdf)|*.pdf|", "", 0);

							// A cancelled save dialog counts as failure and is logged; the
							// converted PDF is left where it was written.
							if (files == null || files.Length == 0 || string.IsNullOrEmpty(files[0]))
							{
								bRetVal = false;
								ErrorLog.LogException(string.Format("Error publishing PDF file: {0}", sPdfFile));
							}
							else
							{
								string ofile = files[0];
								// The extension test ignores case: "Report.PDF" is kept as it is,
								// while "report" becomes "report.pdf".
								if (!string.Equals(Path.GetExtension(ofile), ".pdf", StringComparison.CurrentCultureIgnoreCase))
								{
									ofile = ofile + ".pdf";
								}
								// The existing target is removed because File.Copy without the
								// overwrite flag throws when the destination exists.
								if (File.Exists(ofile))
								{
									File.Delete(ofile);
								}
								File.Copy(sPdfFile, ofile);
								// The converted file in the working folder is removed once it has
								// been copied, and then the copy is opened.
								File.Delete(sPdfFile);
								Launch.ExternalEditor(ofile, "", true);
							}
						}
						else
						{
							bRetVal = false;
							ErrorLog.LogException(string.Format("Error publishing to PDF:\n{0}", sError));
						}
					}
				}
			}
			catch(Exception x)
			{
				ErrorLog.LogException(x);
				bRetVal = false;
			}
			return bRetVal;
		}

		//REV1. - used to save print formats in sections.  gets run from quit. 
		public void SaveSettings(Project proj, PrintProcess pp)
		{
			// Builds the format from the current choices just as PrintProject does. It passes an
			// empty optional file name to SgmlLibWrapper.SavePrintFormat, unlike the
			// "lastprnt.dft" name used by ProcessProject.
			SgmlLibWrapper sgml = new SgmlLibWrapper();
			PRTFORMAT pformat = new PRTFORMAT();
			SetPrntFormat(ref pformat, ref proj, pp);

			sgml.SavePrintFormat(proj.Name, proj.Path, pformat, "");
		}

		//  used by always
		public PrintProcess ReadSettings(Project proj, string sOptionalFileName = "")
		{
			// Returns null if unpacking throws. ReadPrintFormat catches its own errors and returns
			// a default struct, so a failed read reaches this point as a PrintProcess unpacked
			// from default values rather than as null.
			try
			{
				// read binary blob and return pformat
				PRTFORMAT pformat = ReadPrintFormat(proj, sOptionalFileName);
				return GetPrintProcessFromFormat(pformat, proj);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Loads the saved format through SgmlLibWrapper, passing a job header record built from
		/// the project's title and, for jobs, its contract and source. Any exception returns the
		/// struct as it stands, which is a default PRTFORMAT when the native read itself fails.
		/// </summary>
		public PRTFORMAT ReadPrintFormat(Project proj, string sOptionalFileName = "")
		{
			// read binary blob and return pformat
			PRTFORMAT pformat = new PRTFORMAT();
			try
			{
				JOB_HDR_RECORD jhdr = new JOB_HDR_RECORD();

				jhdr.Title = proj.Title;
				if (proj is Job)
				{
					var job = (Job)proj;
					jhdr.Contract = job.Contract;
					jhdr.disc = job.Source;
				}

				SgmlLibWrapper sgml = new SgmlLibWrapper();
				pformat = sgml.ReadPrintFormat(proj.Name, proj.Path, jhdr, (proj is Job ? 
					ProjectType.Job : ProjectType.Master), sOptionalFileName);
				// Option bits 0x08 and 0x40000 are the project TOC choices that SetOptionSwitches
				// sets for jobs. When both are clear, Format bits 0x80
				// (ProjectTOC_ListUnusedDivisions) and 0x40000 (ProjectTOC_IncludeDivision00) are
				// cleared too, so they are not read back as chosen.
				if (!CheckBit(pformat.Option, 0x08) && !CheckBit(pformat.Option, 0x40000))
				{
					// no project toc options, remove the related formatting bits
					pformat.Format = SetBit(pformat.Format, 0x80, false);
					pformat.Format = SetBit(pformat.Format, 0x40000, false);
				}

				return pformat;
			}
			catch (Exception)
			{
				return pformat;
			}
		}

		/// <summary>
		/// Stores the struct through SgmlLibWrapper, passing sOptionalFileName on unchanged, even
		/// when empty. Exceptions give false.
		/// </summary>
		public bool SavePrintFormat(Project proj, PRTFORMAT pformat, string sOptionalFileName = "")
		{
			bool bRetVal = false;
			try
			{
				SgmlLibWrapper sgml = new SgmlLibWrapper();
				bRetVal = sgml.SavePrintFormat(proj.Name, proj.Path, pformat, sOptionalFileName);
			}
			catch (Exception)
			{
				bRetVal = false;
			}
			return bRetVal;
		}

		/// <summary>
		/// Rewrites the unit bits of the saved format from proj.UOM in a read, modify and save
		/// cycle. "English" sets 0x02 and "Metric" sets 0x04. Any other value clears both, which
		/// ReadFormatSwitches reads back as "Both".
		/// </summary>
		public bool SetPrintFormatUnitsofMeasure(Project proj)
		{
			// REV1. sync print format with project - by overwriting
			bool bRetVal = false;
			try
			{
				PRTFORMAT pformat = ReadPrintFormat(proj);

				// Update Proj
				pformat.Format = SetBit(pformat.Format, 0x02, (proj.UOM == "English"));
				pformat.Format = SetBit(pformat.Format, 0x04, (proj.UOM == "Metric"));

				bRetVal = SavePrintFormat(proj, pformat);

			}
			catch (Exception)
			{
				// nop
				bRetVal = false;
			}

			return bRetVal;
		}

		/// <summary>
		/// Packs the project data and the dialog choices in pp into pformat. Text fields are cut to
		/// 127 characters, and line and page numbers are cast to the struct's 16-bit fields.
		/// SetOptionSwitches runs before SetFormatSwitches; both write Option bit 0x10000 from
		/// ShowTailorTags with the same value, so their order does not change that bit.
		/// </summary>
		public void SetPrntFormat(ref PRTFORMAT pformat, ref Project proj, PrintProcess pp, bool btoPrinter = true, bool bExist = false)
		{

			// proj data
			SetPFormatProjData(ref pformat, ref proj);
			//   'pp data

			pformat.Header1 = Common.Extensions.Left(pp.HeaderLine1, 127);
			pformat.Header2 = Common.Extensions.Left(pp.HeaderLine2, 127);
			pformat.Footer1 = Common.Extensions.Left(pp.FooterLine1, 127);
			pformat.Footer2 = Common.Extensions.Left(pp.FooterLine2, 127);

			pformat.HdrLine = (ushort)pp.HeaderStartLine;
			pformat.FtrLine = (ushort)pp.FooterStartLine;
            pformat.Copies = 1;
			// All pages is stored as -1 and a range as 0. From and To are set only for a range, so
			// with all pages they keep whatever pformat already held.
			pformat.AllPages = pp.PrintRangeAllPages ? (short)-1 : (short)0;
			pformat.PgStart = (ushort)pp.PrintStartPageNumber;
			if (pp.PrintRangeAllPages == false)
			{
				pformat.From = (ushort)pp.PrintRangeFrom;
				pformat.To = (ushort)pp.PrintRangeTo;
			}

			pformat.iTableFontInc = (short)pp.TableFontSize;

			// Options and format flags
			// only options not defined previously specify "true"
			SetOptionSwitches(ref pformat, ref proj, pp);
			SetFormatSwitches(ref pformat, ref proj, pp);
		}

		/// <summary>
		/// Unpacks a saved struct into a new PrintProcess, the reverse of SetPrntFormat for the
		/// fields both handle. Returns null on any exception.
		/// </summary>
		public PrintProcess GetPrintProcessFromFormat(PRTFORMAT pformat, Project proj)
		{
			try
			{
				SgmlLibWrapper sgml = new SgmlLibWrapper();
				PrintProcess result = new PrintProcess();
				result.HeaderLine1 = pformat.Header1;
				result.HeaderLine2 = pformat.Header2;
				result.FooterLine1 = pformat.Footer1;
				result.FooterLine2 = pformat.Footer2;

				result.HeaderStartLine = pformat.HdrLine;
				result.FooterStartLine = pformat.FtrLine;
				// Any non-zero AllPages means all pages: -1, as written by SetPrntFormat, gives
				// true and 0 gives false. Only in the false case are From and To copied.
				result.PrintRangeAllPages = ((pformat.AllPages == 0) ? 0 : 1) != 0;
				result.PrintStartPageNumber = pformat.PgStart;
				if (result.PrintRangeAllPages == false)
				{
					result.PrintRangeFrom = pformat.From;
					result.PrintRangeTo = pformat.To;
				}

				result.TableFontSize = pformat.iTableFontInc;
				ReadOptionSwitches(ref result, pformat, proj);
				ReadFormatSwitches(ref result, pformat, proj);

				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}

		// Used by publish and close - set folder to read only to prevent modification!
		public bool SetFilesInFolderToReadOnly(string sFolder, string fileMaskToSet = "*")
		{
			// Sets the read-only attribute on each file matching the mask in the folder itself,
			// not in subfolders. Returns true only when the whole loop finishes. An error partway
			// leaves the earlier files read-only and returns false, and an empty folder name
			// returns false at once.
			bool retVal = false;
			if (string.IsNullOrEmpty(sFolder) == false)
			{
				try
				{
					DirectoryInfo dirInfo = new DirectoryInfo(sFolder);
					foreach (FileInfo info in dirInfo.GetFiles(fileMaskToSet, SearchOption.TopDirectoryOnly))
					{
						info.Attributes |= FileAttributes.ReadOnly;
					}
					retVal = true;
				}
				catch (Exception)
				{
					// do not have to do anything here.  it just won't get set RO.
				}
			}
			return retVal;
		}

		// Print Drivers
		//   PDF / Available Print Driver
		//   Determine if using PDF Driver
		//   Determine if use PDF distiller or SI
		//Distiller
		public bool IsPDFPrinter(string sOptionalPrinter = null)
		{
			// A null or empty argument means the current device in Defaults.printInfo. The result
			// is true for any of the three PDF device names.
			if (String.IsNullOrEmpty(sOptionalPrinter) == true)
			{
				sOptionalPrinter = Defaults.printInfo.Device;
			}
			return ((sOptionalPrinter == PDF_DISTILLER) || (sOptionalPrinter == PDF_ADOBE) || (sOptionalPrinter == SI_PDF));
		}

		public bool IsSIPDFPrinter(string sOptionalPrinter = null)
		{
			// Same default as IsPDFPrinter; true only for SI_PDF, the device on which
			// PrintSIXMLFile converts and saves a PDF.
			if (String.IsNullOrEmpty(sOptionalPrinter) == true)
			{
				sOptionalPrinter = Defaults.printInfo.Device;
			}
			return ((sOptionalPrinter == SI_PDF));
		}

		public bool IsAdobePDFPrinter(string sOptionalPrinter = null)
		{
			// Same default as IsPDFPrinter; true for the two PDF device names other than SI_PDF.
			if (String.IsNullOrEmpty(sOptionalPrinter) == true)
			{
				sOptionalPrinter = Defaults.printInfo.Device;
			}
			return ((sOptionalPrinter == PDF_DISTILLER) || (sOptionalPrinter == PDF_ADOBE));
		}

		public string GetSIPDFPrinter()
		{
			return SI_PDF;
		}

		public string GetAdobePDF()
		{
			return PDF_ADOBE;
		}
		public string GetAdobeDistiller()
		{
			return PDF_DISTILLER;
		}

		/// <summary>
		/// Decides whether a PDF name is one this code recognises, which DeletePDFFiles checks when
		/// bOursOnly is set. A name counts if its base, with any trailing SCP removed, passes
		/// IsValidSISectionName; otherwise the whole upper-cased name must appear in SIPDFFILES.
		/// For example, PROJSCP.PDF is first checked as PROJ, and if that is rejected,
		/// "?PROJSCP.PDF?" is found in the list.
		/// </summary>
		public bool IsOurPDFFile(string sFileName)
		{
			bool bRetVal = false;
			// determine is our pdf file type or not and if section file.  if not section file do not delete.
			sFileName = sFileName.ToUpper();
			string sCheckName = Path.GetFileNameWithoutExtension(sFileName);
			if (sCheckName.EndsWith("SCP"))
			{
				sCheckName = sCheckName.Substring(0, sCheckName.Length - 3);
			}

			SgmlLibWrapper sgml = new SgmlLibWrapper();
			if (sgml.IsValidSISectionName(sCheckName))
			{
				bRetVal = true;
			}
			else
			{
				//if not valid section name see if its on our approved array
				sFileName = "?" + sFileName + "?";
				if (SIPDFFILES.Contains(sFileName))
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Deletes PDF files at the top level of the folder: all of them when bOursOnly is false,
		/// otherwise only those IsOurPDFFile accepts. A missing folder does nothing, and delete
		/// errors are not caught, so they reach the caller.
		/// </summary>
		public void DeletePDFFiles(string sFolder, bool bOursOnly = false)
		{
			if (Directory.Exists(sFolder))
			{
				DirectoryInfo dirInfo = new DirectoryInfo(sFolder);
				foreach (FileInfo info in dirInfo.GetFiles("*.pdf"))
				{
					if (bOursOnly == false || IsOurPDFFile(info.Name.ToUpper()))
					{
						info.Delete();
					}
				}
			}
		}

		/// <summary>
		/// Returns the working folder path that SIExtendWrapper.CheckForPStillFonts fills in, or an
		/// empty string; callers treat an empty result as no usable PDF working folder. The default
		/// hWnd is a zero handle.
		/// </summary>
		public string CheckForPStillFonts(IntPtr hWnd = new IntPtr(), bool bForceCopy = false)
		{
			string sRetVal = string.Empty;
			SIExtendWrapper ex = new SIExtendWrapper();
			ex.CheckForPStillFonts(hWnd, ref sRetVal, false, bForceCopy);
			return sRetVal;
		}

		/// <summary>
		/// Converts a given PostScript file into a given PDF file, returning an empty string on
		/// success and a message otherwise. The font-folder check runs first so that PStillFile has
		/// a working folder to use.
		/// </summary>
		public string PStillFileExt(string sInputPSFile, string sOutPutPDFFile)
		{
			string sRetVal = string.Empty;
			// make sure the path to our pstill font stuff is set up correctly
			string sPDFWorkPath = CheckForPStillFonts();
			if (string.IsNullOrEmpty(sPDFWorkPath) == false)
			{
				try
				{
					SIExtendWrapper si = new SIExtendWrapper();
					sRetVal = PStillFile(ref si, sPDFWorkPath, sInputPSFile, sOutPutPDFFile);
				}
				catch (Exception)
				{
					// this should not happen
					sRetVal = string.Format("SpecsIntact encountered an unexpected error converting PostScript file \n{0}\n to PDF file\n{1}.\n\n." +
						" Please contact SpecsIntact support.", sInputPSFile, sOutPutPDFFile);
				}
			}
			else
			{
				// this should not happen
				sRetVal = string.Format("SpecsIntact was unable to find a suitable PDF working folder, and was unable to create PDF file\n{0}.\n\n" +
					" Please contact SpecsIntact support.\n", sOutPutPDFFile);
			}
			return sRetVal;

		}

		/// <summary>
		/// Converts the working PostScript file that SIExtendWrapper reports. If sOutPutPDFFile is
		/// empty, it is set to that path lowercased with "document.ps" replaced by "document.pdf",
		/// so C:\Work\Document.ps becomes c:\work\document.pdf. Conversion waits until the file is
		/// complete. An empty working file name returns an empty string and leaves the output
		/// unchanged.
		/// </summary>
		public string PStillDefaultPSFile(ref string sOutPutPDFFile)
		{
			string sRetVal = string.Empty;
			try
			{
				SIExtendWrapper si = new SIExtendWrapper();

				// get path and filename of the working postscript file
				string sDefaultPSName = si.GetPStillWorkingPostScriptFile();
				if (string.IsNullOrEmpty(sDefaultPSName) == false)
				{
					if (string.IsNullOrEmpty(sOutPutPDFFile))
					{
						sOutPutPDFFile = sDefaultPSName.ToLower().Replace("document.ps", "document.pdf");
					}

					// do not go any further until the file exists - wait first
					if (WaitForPSFile(sDefaultPSName) == false)
					{
						// this should not happen
						sRetVal = string.Format("SpecsIntact was unable to create PDF file\n{0}.\n\n Please contact SpecsIntact support.\n", sOutPutPDFFile);
					}
					else
					{
						// multithreaded this should not happen but double check font path setup
						string sPDFWorkPath = CheckForPStillFonts();
						if (string.IsNullOrEmpty(sPDFWorkPath) == false)
						{
							sRetVal = PStillFile(ref si, sPDFWorkPath, sDefaultPSName, sOutPutPDFFile);
						}
						else
						{
							// this should not happen
							sRetVal = string.Format("SpecsIntact was unable to find a suitable PDF working folder, and was unable to create PDF file\n{0}.\n\n" +
								" Please contact SpecsIntact support.\n", sOutPutPDFFile);
						}
					}
				}
			}
			catch (Exception)
			{
				sRetVal = string.Format("SpecsIntact encountered an unexpected error converting a PostScript file to PDF format.\nPlease contact SpecsIntact support.\n");
			}
			return sRetVal;
		}

		/// <summary>
		/// Deletes the working PostScript file if it is present, first setting its attributes to
		/// Normal so a read-only file can be deleted. Returns an empty string on success or when
		/// the file does not exist, and a message when no file name is reported or an error occurs.
		/// </summary>
		public string ClearWorkingPSFile()
		{
			string sRetVal = string.Empty;
			try
			{
				SIExtendWrapper si = new SIExtendWrapper();

				// get path and filename of the working postscript file
				string sDefaultPSName = si.GetPStillWorkingPostScriptFile();
				if (string.IsNullOrEmpty(sDefaultPSName) == true)
				{
					// this should not happen
					sRetVal = "SpecsIntact was unable to find a suitable PDF working folder.\n\n Please contact SpecsIntact support.\n";
				}
				else
				{
					if (File.Exists(sDefaultPSName))
					{
						File.SetAttributes(sDefaultPSName, FileAttributes.Normal);
						File.Delete(sDefaultPSName);
					}
				}
			}
			catch (Exception)
			{
				sRetVal = string.Format("SpecsIntact encountered an unexpected error converting a PostScript file to PDF format.\nPlease contact SpecsIntact support.\n");
			}
			return sRetVal;
		}

		/// <summary>
		/// Waits until the file exists and contains a line with the PostScript end marker %%EOF,
		/// showing a wait cursor meanwhile. It tries up to five times, sleeping 500, 1000, 2000,
		/// 4000 and 8000 ms before the tries, so it blocks the calling thread for at most 15.5
		/// seconds plus reading time. Read errors, such as a file still held by its writer, are
		/// ignored and retried. An empty name returns false without waiting.
		/// </summary>
		public bool WaitForPSFile(string sInPut)
		{
			bool bRetVal = false;

			//   ' A few seconds for the human eye to see
			System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

			if (string.IsNullOrEmpty(sInPut) == false)
			{
				int iSleepInterval = 500;
				for (int j = 0; j < 5 && !bRetVal; j++)
				{
					Thread.Sleep(iSleepInterval);
					iSleepInterval = iSleepInterval * 2;

					try
					{
						if (File.Exists(sInPut))
						{
							string[] lines = File.ReadAllLines(sInPut);
							foreach (string line in lines)
							{
								if (line.Contains("%%EOF"))
								{
									bRetVal = true;
									break;
								}
							}
						}
					}
					catch (Exception)
					{
						// move along
					}
				}
			}
			// Cleared so the normal cursor returns whether or not the marker was found.
			System.Windows.Input.Mouse.OverrideCursor = null;
			return bRetVal;
		}

		/// <summary>
		/// Runs the converter with options that SIGetPSCvtOpts builds from the working folder,
		/// output and input paths. On success it deletes the input PostScript file, but only if the
		/// PDF actually exists. A missing PDF or a failed run yields a message, with the
		/// converter's trimmed output appended as details when there is any. Empty options yield an
		/// internal-error message.
		/// </summary>
		public string PStillFile(ref SIExtendWrapper siExt, string sPDFWorkPath, string sInputPSFile, string sOutPutPDFFile)
		{
			string sRetVal = string.Empty;

			string parms = null;
			string sOut = string.Empty;

			// Based on the assumption that CheckForPStillFonts has been called prior to this method
			// and that the output location is correct and where the pstill ini is or we are in the
			// defautl working folder.

			parms = siExt.SIGetPSCvtOpts(sPDFWorkPath, sOutPutPDFFile, sInputPSFile);
			if (!string.IsNullOrEmpty(parms))
			{
				parms = parms.Trim();

				// run distill if call above succeeded
				if (siExt.PStillFile(parms, ref sOut))
				{
					if (File.Exists(sOutPutPDFFile))
					{
						File.Delete(sInputPSFile);
					}
					else
					{
						sRetVal = "Error creating PDF file " + sOutPutPDFFile + ".";
					}
				}
				else
				{
					sRetVal = "Error creating PDF file " + sOutPutPDFFile + ".\n";
					sOut = sOut.Trim();
					if (sOut != string.Empty)
					{
						sRetVal += "\nDetails: " + sOut;
					}
				}
			}
			else
			{
				sRetVal += "Internal error creating PDF file " + sOutPutPDFFile + ".  Please contact SpecsIntact support.";
			}
			return sRetVal;
		}

		/// <summary>
		/// Loads the AcroDistill assembly by name at run time and calls its DistillPSDocs(string)
		/// on the folder, returning that method's integer result. Returns 0 without calling when
		/// the folder name is empty, the folder is missing or the method is not found. Returns -1
		/// when loading, creating or invoking throws, which includes a type that is not found,
		/// since GetMethod is then called on null.
		/// </summary>
		public int DistillFiles(string sFolder)
		{
			int iRetVal = 0;
			if (string.IsNullOrEmpty(sFolder) == false)
			{
				try
				{
					if (Directory.Exists(sFolder))
					{
						Type type = Assembly.Load("AcroDistill").GetType("AcroDistill.AcroDistill");
						MethodInfo methodInfo = type.GetMethod("DistillPSDocs", new[] { typeof(string) });
						if (methodInfo != null)
						{
							object assemblyClass = Activator.CreateInstance(type);
							iRetVal = (int)methodInfo.Invoke(assemblyClass, new object[] { sFolder });
						}
					}
				}
				catch (Exception)
				{
					iRetVal = -1;
				}
			}
			return iRetVal;

		}

		/// <summary>
		/// Same result convention as PStillFile, but converts through
		/// SIExtendWrapper.GhostScriptFile. The input file is deleted only when the call succeeds
		/// and the PDF exists.
		/// </summary>
		public string GhostScriptFile(ref SIExtendWrapper siExt, string sPDFWorkPath, string sInputPSFile, string sOutPutPDFFile)
		{
			string sRetVal = string.Empty;
			if (siExt.GhostScriptFile(sInputPSFile, sOutPutPDFFile, false))
			{
				if (File.Exists(sOutPutPDFFile))
				{
					File.Delete(sInputPSFile);
				}
				else
				{
					sRetVal = "Error creating PDF file " + sOutPutPDFFile + ".";
				}
			}
			else
			{
				sRetVal = "Error creating PDF file " + sOutPutPDFFile + ".\n";
			}
			return sRetVal;
		}

		/// <summary>
		/// Copies the job's cover page into the PDF folder when its type fits the chosen output: a
		/// .pdf cover for PDF publishing, or a .doc or .docx cover for Word publishing. The
		/// extension is lowercased, so the test ignores case. A cover of any other type gives
		/// false, and errors are logged and also give false.
		/// </summary>
		public bool CopyPublishCoverPage(Job job, PrintProcess printProcess)
		{
			// copy the cover file into the pdf publish folder when appropriate
			bool bRetVal = false;
			try
			{
				string sExt = Path.GetExtension(job.CoverPagePath).ToLower();
				if ((printProcess.PublishToPDF == true && sExt == ".pdf") || (printProcess.PublishToWord == true && (sExt == ".doc" || sExt == ".docx")))
				{
					string sFileName = Path.GetFileName(job.CoverPagePath);
					string outFile = Path.Combine(job.PdfFilesPath, sFileName);
					// Path.Combine returns CoverPagePath unchanged when it is absolute, so the
					// cover may be a full path or a path relative to the sections folder.
					string inPath = Path.Combine(job.SectionsPath, job.CoverPagePath);
					// The old copy is deleted first because File.Copy without overwrite throws
					// when the target exists.
					if (File.Exists(outFile))
					{
						// no security - we don't care if it is readonly
						File.Delete(outFile);
					}
					File.Copy(inPath, outFile);
					bRetVal = true;
				}
			}
			catch (Exception x)
			{
				ErrorLog.LogException(x);
			}
			return bRetVal;
		}

		// keep this in case we need to change back.
		public bool SetAdobeOutputFile(Job job, PrintProcess printProcess)
		{
			// write the output file name to the registry for the adobe printer
			bool bRetVal = false;
			// Names the PDF output after the cover page: PdfFilesPath plus the cover's base name
			// plus .pdf, so Cover.docx gives Cover.pdf in that folder. Any existing PDF of that
			// name is deleted, and then the path is written with ADOBE_PRINTER_DIRECT_KEY and
			// ADOBE_64BIT_APPNAME. The result is whether that registry write succeeded; errors are
			// logged and give false.
			try
			{
				// Set the file name of the pdf file to print as the same as the cover page name
				string sOutFileName = Path.Combine(job.PdfFilesPath, Path.GetFileNameWithoutExtension(job.CoverPagePath));
				sOutFileName = sOutFileName + ".pdf";
				if (File.Exists(sOutFileName))
				{
					// no security - we don't care if it is readonly
					File.Delete(sOutFileName);
				}
				SgmlLibWrapper sgml = new SgmlLibWrapper();
				bRetVal = sgml.WriteAnyUserRegistryString(ADOBE_PRINTER_DIRECT_KEY, ADOBE_64BIT_APPNAME, sOutFileName);
			}
			catch (Exception x)
			{
				ErrorLog.LogException(x);
			}
			return bRetVal;
		}

		// Copy Distilled results files into pdfs folder
		// pre publish it.  user can copy/modify/other p-process.
		public string CopyPDFFilesToSubfolder(PDFFolderOpts pdfFldOpts)
		{
			// Copies every PDF in PdfFilesPath into the subfolder PdfSubFolder beneath it,
			// creating the subfolder if needed. Returns an empty string on success, or when
			// copying is turned off or a path is empty. Unless RetainExistingPDFFiles is set, all
			// PDFs already in the subfolder are deleted first, not only those IsOurPDFFile
			// accepts. Copies overwrite, and the first IOException stops the loop with a message,
			// leaving files copied before it in place.
			string sRetVal = string.Empty;
			if (pdfFldOpts.CopyToPDFSubFolder && !string.IsNullOrEmpty(pdfFldOpts.PdfSubFolder) && !string.IsNullOrEmpty(pdfFldOpts.PdfFilesPath))
			{
				try
				{

					// If PdfSubFolder is an absolute path, Path.Combine returns it alone, and the
					// copies go there instead of beneath PdfFilesPath.
					string sOutPutLocation = Path.Combine(pdfFldOpts.PdfFilesPath, pdfFldOpts.PdfSubFolder); //path.Combine fixes slashes
					string sPDFFolder = pdfFldOpts.PdfFilesPath;

					// make sure its there - doesn't hurt to recheck
					if (!Directory.Exists(sOutPutLocation))
					{
						Directory.CreateDirectory(sOutPutLocation);
					}

					if (Directory.Exists(sOutPutLocation) && Directory.Exists(sPDFFolder))
					{
						// may or may not wish to keep the old pdf files
						if (!pdfFldOpts.RetainExistingPDFFiles)
						{
							DeletePDFFiles(sOutPutLocation);
						}

						// overwrite the new against the old
						try
						{
							string[] files = Directory.GetFiles(sPDFFolder, "*.pdf");
							foreach (string s in files)
							{
								try
								{
									var sFilename = Path.GetFileName(s);
									string sOut = Path.Combine(sOutPutLocation, sFilename);
									// we actually created the new files so overwrite old any way possible
									File.Copy(s, sOut, true);
								}
								catch (IOException)
								{
									// happens if the file is locked - set message and exit
									sRetVal = "SpecsIntact could not copy PDF files to subfolder " + sOutPutLocation + ".  Please verify that this folder exists.\n";
									return sRetVal;
								}
							}
						}
						catch (Exception)
						{
							// if there's a prob getting dir info just return
							sRetVal = "SpecsIntact could not copy PDF files to subfolder " + sOutPutLocation + ".  Please verify that this folder exists.\n";
							return sRetVal;
						}
					}
					else
					{
						sRetVal = "SpecsIntact could not copy PDF files to subfolder " + sOutPutLocation + ".  Please verify that this folder exists.\n";
					}

				}
				catch (Exception)
				{
					sRetVal += "SpecsIntact encountered an error copying PDF files to the specified PDF subfolder.";
				}
			}
			return sRetVal;
		}

		/// <summary>
		/// Copies every PDF in PdfFilesPath to ExternalPdfFolder, creating the folder when needed
		/// and overwriting files of the same name. Returns an empty string on success, or when
		/// copying is turned off or a path is empty. Unlike the subfolder copy, nothing in the
		/// target is deleted first, and any exception in the loop, not only an IOException, stops
		/// it with a message.
		/// </summary>
		public string CopyPDFFilesToFolder(PDFFolderOpts pdfFldOpts)
		{
			string sRetVal = string.Empty;
			if (pdfFldOpts.CopyToExternalFolder && !string.IsNullOrEmpty(pdfFldOpts.ExternalPdfFolder) && !string.IsNullOrEmpty(pdfFldOpts.PdfFilesPath))
			{
				try
				{
					// make sure its there - doesn't hurt to recheck
					if (!Directory.Exists(pdfFldOpts.ExternalPdfFolder))
					{
						Directory.CreateDirectory(pdfFldOpts.ExternalPdfFolder);
					}

					if (Directory.Exists(pdfFldOpts.ExternalPdfFolder) && Directory.Exists(pdfFldOpts.PdfFilesPath))
					{
						// overwrite the new against the old
						try
						{
							string[] files = Directory.GetFiles(pdfFldOpts.PdfFilesPath, "*.pdf");
							foreach (string s in files)
							{
								var sFilename = Path.GetFileName(s);
								string sOut = Path.Combine(pdfFldOpts.ExternalPdfFolder, sFilename);
								// we actually created the new files so overwrite old any way possible
								File.Copy(s, sOut, true);
							}
						}
						catch (Exception)
						{
							// if there's a prob getting dir info just return
							sRetVal = "SpecsIntact could not copy PDF files to folder " + pdfFldOpts.ExternalPdfFolder +
								".  Please verify that this folder exists.\n";
							return sRetVal;
						}
					}
					else
					{
						sRetVal = "SpecsIntact could not copy PDF files to folder " + pdfFldOpts.ExternalPdfFolder + ".  Please verify that this folder exists.\n";
					}

				}
				catch (Exception)
				{
					sRetVal += "SpecsIntact encountered an error copying PDF files to the specified folder.";
				}
			}
			return sRetVal;
		}

		/// <summary>
		/// Moves each PDF from fromFolder to toFolder, creating toFolder when needed. Every error
		/// is logged and skipped, so the result is always an empty string. File.Move throws when a
		/// file of the same name already exists in toFolder, so such a file stays in fromFolder.
		/// </summary>
		public string MovePDFFilesToFolder(string fromFolder, string toFolder)
		{
			string retVal = string.Empty;
			if (!string.IsNullOrEmpty(fromFolder) && !string.IsNullOrEmpty(toFolder))
			{
				try
				{
					// make sure move-to folder is there
					if (!Directory.Exists(toFolder))
					{
						Directory.CreateDirectory(toFolder);
					}

					if (Directory.Exists(fromFolder) && Directory.Exists(toFolder))
					{
						// move files
						try
						{
							string[] files = Directory.GetFiles(fromFolder, "*.pdf");
							foreach (string fileToMove in files)
							{
								try
								{
									var sFilename = Path.GetFileName(fileToMove);
									string from = Path.Combine(fromFolder, sFilename);
									string to = Path.Combine(toFolder, sFilename);
									File.Move(from, to);
								}
								catch (Exception x)
								{
									ErrorLog.LogException(x);
								}
							}
						}
						catch (Exception x1)
						{
							ErrorLog.LogException(x1);
						}
					}
				}
				catch (Exception x2)
				{
					ErrorLog.LogException(x2);
				}
			}
			return retVal;
		}

		/// <summary>
		/// Marks in pp what the processed files in secList offer for printing, comparing names
		/// upper-cased. A name that CheckPrintOption recognises only sets its report or TOC flag.
		/// Otherwise, for jobs a .TPL file adds its base name to the other documents. A name whose
		/// base passes IsValidSISectionName sets a section TOC flag for .SCP or .TOC and is added
		/// once to the selected sections. Errors are logged and give false, leaving pp partly
		/// updated.
		/// </summary>
		public bool AddFilesFromProcessed(string sPath, ref PrintProcess pp, Project proj, ObservableCollection<Section> secList)
		{
			// look at file and determine what is there to print and select check boxes and add items to arrays
			// called by app.printprocesssettings.
			try
			{
				SgmlLibWrapper sgml = new SgmlLibWrapper();

				string sName = string.Empty;
				string sExt = string.Empty;
				string sFileName = string.Empty;
				foreach (Section sf in secList)
				{
					sFileName = sf.Name.ToUpper();
					if (!CheckPrintOption(sFileName, ref pp))
					{
						sName = Path.GetFileNameWithoutExtension(sFileName);
						sExt = Path.GetExtension(sFileName);

						if (proj is Job)
						{
							if (sExt == ".TPL")
							{
								pp.Print_SiDocs = true;
								Section tpl = new Section();
								tpl.Name = sName;
								pp.SelectedOtherDocs.Add(tpl);
							}
						}

						if (sgml.IsValidSISectionName(sName))
						{
							if (sExt == ".SCP")
							{
								//' generated files will remove the need for this
								pp.SectionTOC_IncludewithScope = true;
							}
							else if (sExt == ".TOC")
							{
								pp.SectionTOC_IncludewithoutScope = true;
							}

							// Existing names are upper-cased before comparing, so a section
							// already selected in any case is not added again. For example, two
							// files with the same base name and the extensions .SCP and .TOC give
							// one entry.
							if (pp.SelectedSections.Find(x => x.Name.ToUpper() == sName) == null)
							{
								TreeItem p = new TreeItem();
								p.Name = sName;
								pp.SelectedSections.Add(p);
							}
						}
					}
				}

				// The submittal register is marked only when some report is already selected and
				// one of the three register text files exists in sPath.
				if (AnyReportsSelected(ref pp))
				{
					if ((File.Exists(sPath + @"\army4288.txt") == true) || (File.Exists(sPath + @"\navy4288.txt") == true) || (File.Exists(sPath + @"\nasa4288.txt") == true))
					{
						pp.ReportsSubmitalRegister = true;
					}
				}
			}
			catch (Exception x)
			{
				ErrorLog.LogException(x);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps a known report or TOC file name, in any case, to its PrintProcess flag and returns
		/// true; any other name returns false and changes nothing. Several names share one flag:
		/// DUPEREF, REFVER and TTLDIFFS all set ReportsReferenceVerification, and SHELF.DOC and
		/// PROJECT.TOC both set ProjectTOC_IncludewithoutScope.
		/// </summary>
		public bool CheckPrintOption(string sFileName, ref PrintProcess pp)
		{
			bool bRetVal = true;
			sFileName = sFileName.ToUpper();
			switch (sFileName)
			{
				case "ADDRVER.RPT":
					pp.ReportsAddressVerification = true;
					break;
				case "BRKTVER.RPT":
					pp.ReportsBracketVerification = true;
					break;
				case "DUPEREF.RPT":
					pp.ReportsReferenceVerification = true;
					break;
				case "REFVER.RPT":
					pp.ReportsReferenceVerification = true;
					break;
				case "TTLDIFFS.RPT":
					pp.ReportsReferenceVerification = true;
					break;
				case "REFKYLST.RPT":
					pp.ReportsReferenceLocationList = true;
					break;
				case "SECTVER.RPT":
					pp.ReportsSectionVerification = true;
					break;
				case "SUBMVER.RPT":
					pp.ReportsSubmitalVerification = true;
					break;
				case "SUBMLIST.RPT":
					pp.ReportsSubmitalList = true;
					break;
				case "ATTACHMT.RPT":
					pp.ReportsAttachmentList = true;
					break;
				case "TSTRQLST.RPT":
					pp.ReportsTestRequirmentsList = true;
					break;
				case "SHELF.DOC":
					pp.ProjectTOC_IncludewithoutScope = true;
					break;
				case "SCOPE.DOC":
					pp.ProjectTOC_IncludewithScope = true;
					break;
				case "PROJECT.TOC":
					pp.ProjectTOC_IncludewithoutScope = true;
					break;
				case "PROJSCP.TOC":
					pp.ProjectTOC_IncludewithScope = true;
					break;
				case "NAVY4288.TXT":
				case "ARMY4288.TXT":
				case "LORVAVEX4288.TXT":
					pp.ReportsSubmitalRegister = true;
					break;
				default:
					bRetVal = false;
					break;
			}

			return bRetVal;
		}

		/// <summary>
		/// True when any report, project TOC, attachment list or submittal register flag in pp is
		/// set. The ref parameter is only read.
		/// </summary>
		public bool AnyReportsSelected(ref PrintProcess pp)
		{
			return ((pp.ReportsAddressVerification == true) ||
			(pp.ReportsBracketVerification == true) ||
			(pp.ReportsReferenceVerification == true) ||
			(pp.ReportsReferenceVerification == true) ||
			(pp.ReportsReferenceVerification == true) ||
			(pp.ReportsReferenceLocationList == true) ||
			(pp.ReportsSectionVerification == true) ||
			(pp.ReportsSubmitalVerification == true) ||
			(pp.ReportsSubmitalList == true) ||
			(pp.ReportsTestRequirmentsList == true) ||
			(pp.ProjectTOC_IncludewithoutScope == true) ||
			(pp.ProjectTOC_IncludewithScope == true) ||
			(pp.ProjectTOC_IncludewithoutScope == true) ||
			(pp.ProjectTOC_IncludewithScope == true) ||
			(pp.ReportsSubmitalRegister == true) ||
			(pp.ReportsAttachmentList == true));
		}

		// Convert legacy methods into more readable ones.

		private bool DeleteExistingPrintFiles(Project proj)
		{
			// remove old print files
			string rootPath = proj.ProcessedFilesPath + @"\wmaster.dft"; //KNOWN NAME
			// Empties the processed-files folder while keeping its wmaster.dft for non-job
			// projects. That file is first copied to the project folder, replacing an older copy
			// there, and is copied back after the folder is cleared. Jobs are recognised here by
			// ProjectTypeNoSpace and get no backup, so their wmaster.dft in that folder is deleted
			// with everything else.
			string deletePath = (proj.ProjectTypeNoSpace == "Job") ? string.Empty : proj.Path + @"\wmaster.dft";
			// if exists create a backup rename
			if (!string.IsNullOrEmpty(deletePath) && File.Exists(rootPath))
			{
				try
				{
					if (File.Exists(deletePath))
					{
						File.Delete(deletePath);
					}
					File.Copy(rootPath, deletePath);
				}
				catch (Exception)
				{
					// If the backup fails, the empty path turns off the restore below.
					deletePath = string.Empty;
				}
			}

			// clear out process dirs
			if (!Directory.Exists(proj.ProcessedFilesPath))
			{
				// Created outside any try, so a failure here reaches the caller.
				Directory.CreateDirectory(proj.ProcessedFilesPath);
			}

			try
			{
				// Each file is set to Normal before deletion so read-only files can be removed. A
				// locked file (IOException) returns false at once, leaving earlier files deleted
				// and skipping the restore. Any other error ends the loop through the outer catch,
				// after which the restore still runs and the result is true.
				string[] files = Directory.GetFiles(proj.ProcessedFilesPath);
				foreach (string s in files)
				{
					try
					{
						File.SetAttributes(s, FileAttributes.Normal);
						File.Delete(s);
					}
					catch (IOException)
					{
						// happens if the file is locked - set message and exit	
						return false;
					}
				}
			}
			catch (Exception)
			{
				// if there's a prob getting dir info just ignore for now
			}
			// restore dft file back
			if (!string.IsNullOrEmpty(deletePath) && File.Exists(deletePath))
			{
				try
				{
					// Copy without overwrite, with failures ignored; the backup in the project
					// folder is left in place afterwards.
					File.Copy(deletePath, rootPath);
				}
				catch (Exception)
				{
					// do nothing & move on
				}
			}
			return true;
		}

		/// <summary>
		/// Fills the project fields of pformat, cutting each string to its field's limit, for
		/// example a name to 16 characters and a short name to 13. SizeOf records the marshalled
		/// size of PRTFORMAT. For non-jobs the job-only fields are set empty, so values from an
		/// earlier job do not remain in a reused struct.
		/// </summary>
		private void SetPFormatProjData(ref PRTFORMAT pformat, ref Project proj)
		{
			int iStructSize = Marshal.SizeOf(typeof(PRTFORMAT));
			pformat.SizeOf = (short)iStructSize;
			pformat.Version = "V4.50"; //literal from old print app
			pformat.Name = proj.Name.Left(16);
			pformat.ShortName = proj.Name.Left(13);
			pformat.Path = proj.Path.Left(264);
			pformat.Title = proj.Title.Left(65);
			pformat.Type = (short)((proj is Job) ? ProjectType.Job : ProjectType.Master);
			if (proj is Job)
			{
				var job = (Job)proj;
				pformat.CCBDisc = job.Source.Left(21);
				pformat.Contract = job.Contract.Left(16);
				pformat.Status = job.JobStatus.Left(95);
			}
			else
			{
				pformat.CCBDisc = string.Empty;
				pformat.Contract = string.Empty;
				pformat.Status = string.Empty;
			}
		}

		/// <summary>
		/// Writes one Option bit per choice in pp. Project TOC choices go to different bits for
		/// jobs (0x08, 0x40000) and for masters (0x4000000, 0x8000000), and ReadOptionSwitches
		/// reads them back from the same pair for the same project type.
		/// </summary>
		private void SetOptionSwitches(ref PRTFORMAT pformat, ref Project proj, PrintProcess pp)
		{
			pformat.Option = SetBit(pformat.Option, 0x001, pp.PrintProcessSections);

			pformat.Option = SetBit(pformat.Option, 0x008, (proj is Job) && (pp.ProjectTOC_IncludewithoutScope));
			pformat.Option = SetBit(pformat.Option, 0x40000, (proj is Job) && (pp.ProjectTOC_IncludewithScope));
			pformat.Option = SetBit(pformat.Option, 0x4000000, (proj is Master) && (pp.ProjectTOC_IncludewithoutScope));
			pformat.Option = SetBit(pformat.Option, 0x8000000, (proj is Master) && (pp.ProjectTOC_IncludewithScope));

			pformat.Option = SetBit(pformat.Option, 0x0010, pp.SectionTOC_IncludewithoutScope);
			pformat.Option = SetBit(pformat.Option, 0x80000, pp.SectionTOC_IncludewithScope);

			pformat.Option = SetBit(pformat.Option, 0x0020, pp.ReconcileReferences);
			pformat.Option = SetBit(pformat.Option, 0x0040, pp.ReconcileSubmitals);
			pformat.Option = SetBit(pformat.Option, 0x0080, pp.ReconcileAddresses);

			pformat.Option = SetBit(pformat.Option, 0x20000, pp.ReportsAddressVerification);
			pformat.Option = SetBit(pformat.Option, 0x0200, pp.ReportsReferenceVerification);
			pformat.Option = SetBit(pformat.Option, 0x0100, pp.ReportsSubmitalVerification);
			pformat.Option = SetBit(pformat.Option, 0x0400, pp.ReportsBracketVerification);
			pformat.Option = SetBit(pformat.Option, 0x0800, pp.ReportsSectionVerification);
			pformat.Option = SetBit(pformat.Option, 0x2000, pp.ReportsReferenceLocationList);
			pformat.Option = SetBit(pformat.Option, 0x8000, pp.ReportsSubmitalList);
			pformat.Option = SetBit(pformat.Option, 0x1000, pp.ReportsTestRequirmentsList);
			pformat.Option = SetBit(pformat.Option, 0x10000000, pp.ReportsAttachmentList);
			pformat.Option = SetBit(pformat.Option, 0x10000, pp.ShowTailorTags);

			// any report selected
			uint m = (uint)(pformat.Option & ((uint)0x1002BF00));
			pformat.Option = SetBit(pformat.Option, 0x2, m > 0);

			pformat.Option = SetBit(pformat.Option, 0x04, pp.Print_SiDocs);
			pformat.Option = SetBit(pformat.Option, 0x20000000, pp.Print_RTFCoverPage);

			//		'// reports printing.  keep old format until we get pdf printing and alter these logic bits and offer the user the choice
			pformat.Option = SetBit(pformat.Option, 0x100000, false);
			pformat.Option = SetBit(pformat.Option, 0x200000, false);
			pformat.Option = SetBit(pformat.Option, 0x400000, false);


			if (pp.ReportsSubmitalRegister)
			{
				switch (proj.SubmittalRegisterFormat)
				{
					case (int)SubmittalRegister.Army:
						pformat.Option = SetBit(pformat.Option, 0x100000, true);
						break;
					case (int)SubmittalRegister.Navy:
						pformat.Option = SetBit(pformat.Option, 0x200000, true);
						break;
					case (int)SubmittalRegister.LORVAVEX:
						pformat.Option = SetBit(pformat.Option, 0x400000, true);
						break;
					// An unknown format falls back to the Navy bit, 0x200000. ReadOptionSwitches
					// only reads whether any of the three is set, so the format is taken from the
					// project on each save.
					default:
						pformat.Option = SetBit(pformat.Option, 0x200000, true);
						break;
				}
			}

			pformat.Option = SetBit(pformat.Option, 0x800000, pp.RenumberParagraphs);
			pformat.Option = SetBit(pformat.Option, 0x1000000, pp.SectionTOC_CombineSections);

			// 'new for PDF
			pformat.Option = SetBit(pformat.Option, 0x2000000, pp.PublishToPDF);

			// Taken from the project's view preferences, not from pp.
			uint uiVal = proj.ViewPrefs & (uint)VIEWPREFS.VP_ALPHANUM;
			pformat.Option = SetBit(pformat.Option, 0x40000000, uiVal != 0);
		}

		/// <summary>
		/// Writes the Format bits and lastOpts. Several display choices are stored inverted: bits
		/// 0x01, 0x08, 0x10, 0x20, 0x100000 and 0x80000 are set when notes, revisions, section
		/// dates, tags, color or orphan control are turned off. ReadFormatSwitches negates them
		/// back.
		/// </summary>
		private void SetFormatSwitches(ref PRTFORMAT pformat, ref Project proj, PrintProcess pp)
		{
			pformat.Format = SetBit(pformat.Format, 0x0001, !pp.ShowNotes);

			pformat.Format = SetBit(pformat.Format, 0x02, (pp.UOM == "English"));
			pformat.Format = SetBit(pformat.Format, 0x04, (pp.UOM == "Metric"));

			pformat.Option = SetBit(pformat.Option, 0x10000, pp.ShowTailorTags);

			pformat.Format = SetBit(pformat.Format, 0x0008, !pp.ShowRevisions);
			pformat.Format = SetBit(pformat.Format, 0x0010, !pp.ShowSectionDates);
			pformat.Format = SetBit(pformat.Format, 0x0020, !pp.ShowTags);
			pformat.Format = SetBit(pformat.Format, 0x100000, !pp.ShowColor);

			pformat.Format = SetBit(pformat.Format, 0x0040, pp.PrintRangeRestart);

			pformat.Format = SetBit(pformat.Format, 0x0080, pp.ProjectTOC_ListUnusedDivisions);
			pformat.Format = SetBit(pformat.Format, 0x100, proj.SubType);
			pformat.Format = SetBit(pformat.Format, 0x40000, pp.ProjectTOC_IncludeDivision00);

			pformat.Format = SetBit(pformat.Format, 0x200000, pp.PublishToPDF);

			pformat.Format = SetBit(pformat.Format, 0x4000, pp.CombineToOnePDF);
			pformat.Format = SetBit(pformat.Format, 0x0400, pp.SaveToPDFSubFolder);
			pformat.Format = SetBit(pformat.Format, 0x0800, pp.RetainExistingPDFFiles);

			pformat.Format = SetBit(pformat.Format, 0x2000, pp.BookmarkSections);
			pformat.Format = SetBit(pformat.Format, 0x8000, pp.CombineToOnePDFIncludeProjectTOC);
			pformat.Format = SetBit(pformat.Format, 0x10000, pp.BookmarkAddSectionNumberToSectionTOC);
			pformat.Format = SetBit(pformat.Format, 0x20000, pp.BookmarkAddSectionNumberToSectionBookMark);
			pformat.Format = SetBit(pformat.Format, 0x1000, pp.Print_OmitHeaderFooterOtherDocs);

			//' the following are changed to negative logic in the format bit
			pformat.Format = SetBit(pformat.Format, 0x80000, !pp.PrintRangeOrphanControl);
			pformat.Format = SetBit(pformat.Format, 0x80000000, pp.PrintBlankPagesForDSPrinting);

			// lastOpts is a byte while SetBit works on uint; the result fits because only the low
			// four bits are touched.
			pformat.lastOpts = (byte)SetBit(pformat.lastOpts, 0x01, pp.UseHeadersFooterForReportsTOCs); // toc switches, were never saved, put here in last opts
			pformat.lastOpts = (byte)SetBit(pformat.lastOpts, 0x02, pp.UseSIFirstFooterReportsTOCs); //" "
			pformat.lastOpts = (byte)SetBit(pformat.lastOpts, 0x04, pp.DoubleSpace);
			pformat.lastOpts = (byte)SetBit(pformat.lastOpts, 0x08, pp.PublishToWord);

			// Here we are changing our negtive logic.  We want to default to two
			if (pp.TableBorders == PrintOpts.tablesNoBorders)
			{
				// Two bits encode three border modes. No borders sets both 0x20000000 and
				// 0x40000000, thin borders on all sets only 0x40000000, and any other value clears
				// both. ReadFormatSwitches tests 0x20000000 first, so each mode reads back as
				// written.
				pformat.Format = SetBit(pformat.Format, 0x20000000, true);
				pformat.Format = SetBit(pformat.Format, 0x40000000, true);
			}
			else if (pp.TableBorders == PrintOpts.tablesthinBordersAll)
			{
				pformat.Format = SetBit(pformat.Format, 0x20000000, false);
				pformat.Format = SetBit(pformat.Format, 0x40000000, true);
			}
			else //(tablesUseBordersInSecs)
			{
				pformat.Format = SetBit(pformat.Format, 0x20000000, false);
				pformat.Format = SetBit(pformat.Format, 0x40000000, false);
			}

			// The CSI format flag comes from the project, and ReadFormatSwitches does not read it
			// back.
			pformat.Format = SetBit(pformat.Format, 0x10000000, proj.CSIFormatCurrent);
		}

		/// <summary>
		/// Returns uinVal with the mask bits set or cleared. For example, 0x05 with mask 0x04 gives
		/// 0x05 when setting and 0x01 when clearing. A mask with several bits changes all of them.
		/// </summary>
		private uint SetBit(uint uinVal, uint uiMask, bool bSet)
		{
			if (bSet)
			{
				uinVal = (uinVal | uiMask);
			}
			else
			{
				uinVal = (uinVal & ~uiMask);
			}
			return uinVal;
		}

		/// <summary>
		/// True if any bit of the mask is set in the value.
		/// </summary>
		private bool CheckBit(uint uinVal, uint uiMask)
		{
			return ((uinVal & uiMask) != 0);
		}

		/// <summary>
		/// Reverse of SetOptionSwitches. The submittal register choice is true if any of the three
		/// register bits is set. The any-report bit 0x2, the Option PDF bit and the alphanumeric
		/// bit are not read.
		/// </summary>
		private void ReadOptionSwitches(ref PrintProcess pp, PRTFORMAT pformat, Project proj)
		{
			pp.PrintProcessSections = CheckBit(pformat.Option, 0x001);

			pp.ProjectTOC_IncludewithoutScope = CheckBit(pformat.Option, ((proj is Job) ? (uint)0x0008 : (uint)0x4000000));
			pp.ProjectTOC_IncludewithScope = CheckBit(pformat.Option, ((proj is Job) ? (uint)0x40000 : (uint)0x8000000)); ;

			pp.SectionTOC_IncludewithoutScope = CheckBit(pformat.Option, 0x0010);
			pp.SectionTOC_IncludewithScope = CheckBit(pformat.Option, 0x80000);

			pp.ReconcileReferences = CheckBit(pformat.Option, 0x0020);
			pp.ReconcileSubmitals = CheckBit(pformat.Option, 0x0040);
			pp.ReconcileAddresses = CheckBit(pformat.Option, 0x0080);

			pp.ReportsAddressVerification = CheckBit(pformat.Option, 0x20000);
			pp.ReportsReferenceVerification = CheckBit(pformat.Option, 0x0200);
			pp.ReportsSubmitalVerification = CheckBit(pformat.Option, 0x0100);
			pp.ReportsBracketVerification = CheckBit(pformat.Option, 0x0400);
			pp.ReportsSectionVerification = CheckBit(pformat.Option, 0x0800);
			pp.ReportsReferenceLocationList = CheckBit(pformat.Option, 0x2000);
			pp.ReportsSubmitalList = CheckBit(pformat.Option, 0x8000);
			pp.ReportsTestRequirmentsList = CheckBit(pformat.Option, 0x1000);
			pp.ReportsAttachmentList = CheckBit(pformat.Option, 0x10000000);
			pp.ShowTailorTags = CheckBit(pformat.Option, 0x10000);

			pp.Print_SiDocs = CheckBit(pformat.Option, 0x04);
			pp.Print_RTFCoverPage = CheckBit(pformat.Option, 0x20000000);

			pp.ReportsSubmitalRegister = CheckBit(pformat.Option, 0x100000) || CheckBit(pformat.Option, 0x200000) || CheckBit(pformat.Option, 0x400000);

			pp.RenumberParagraphs = CheckBit(pformat.Option, 0x800000);
			pp.SectionTOC_CombineSections = CheckBit(pformat.Option, 0x1000000);
		}

		// 'and validate here or somewhere else
		private void ReadFormatSwitches(ref PrintProcess pp, PRTFORMAT pformat, Project proj)
		{

			// Reverse of SetFormatSwitches. Units read as "English" if 0x02 is set, otherwise
			// "Metric" if 0x04 is set, otherwise "Both", so a value with both bits set reads as
			// "English".
			pp.ShowNotes = !CheckBit(pformat.Format, 0x0001);
			pp.UOM = CheckBit(pformat.Format, 0x02) ? "English" : CheckBit(pformat.Format, 0x04) ? "Metric" : "Both";

			// Read from the Option word, giving the same value as in ReadOptionSwitches.
			pp.ShowTailorTags = CheckBit(pformat.Option, 0x10000);
			pp.ShowRevisions = !CheckBit(pformat.Format, 0x0008);
			pp.ShowSectionDates = !CheckBit(pformat.Format, 0x0010);
			pp.ShowTags = !CheckBit(pformat.Format, 0x0020);
			pp.ShowColor = !CheckBit(pformat.Format, 0x100000);

			pp.PrintRangeRestart = CheckBit(pformat.Format, 0x0040);

			pp.ProjectTOC_ListUnusedDivisions = CheckBit(pformat.Format, 0x0040);
			pp.ProjectTOC_IncludeDivision00 = CheckBit(pformat.Format, 0x40000);
			pp.ProjectTOC_ListUnusedDivisions = CheckBit(pformat.Format, 0x0080);

			pp.PublishToPDF = CheckBit(pformat.Format, 0x200000);

			pp.SaveToPDFSubFolder = CheckBit(pformat.Format, 0x0400);
			pp.RetainExistingPDFFiles = CheckBit(pformat.Format, 0x0800);

			pp.BookmarkSections = CheckBit(pformat.Format, 0x2000);

			pp.CombineToOnePDF = CheckBit(pformat.Format, 0x4000);
			pp.CombineToOnePDFIncludeProjectTOC = CheckBit(pformat.Format, 0x8000);
			// Not stored in the format; it is always the opposite of the include-project-TOC
			// choice.
			pp.CombineToOnePDFCreateSepatateTOC = !pp.CombineToOnePDFIncludeProjectTOC;

			pp.BookmarkAddSectionNumberToSectionTOC = CheckBit(pformat.Format, 0x10000);
			pp.BookmarkAddSectionNumberToSectionBookMark = CheckBit(pformat.Format, 0x20000);

			pp.Print_OmitHeaderFooterOtherDocs = CheckBit(pformat.Format, 0x1000);

			//' the following are changed to negative logic in the format bit
			pp.PrintRangeOrphanControl = !CheckBit(pformat.Format, 0x80000);
			pp.PrintBlankPagesForDSPrinting = CheckBit(pformat.Format, 0x80000000);

			pp.UseHeadersFooterForReportsTOCs = CheckBit(pformat.lastOpts, 0x01); // toc switches, never saved, are in last opts
			pp.UseSIFirstFooterReportsTOCs = CheckBit(pformat.lastOpts, 0x02);
			pp.DoubleSpace = CheckBit(pformat.lastOpts, 0x04);
			pp.PublishToWord = CheckBit(pformat.lastOpts, 0x08);
			if (CheckBit(pformat.Format, 0x20000000))
			{
				pp.TableBorders = PrintOpts.tablesNoBorders;
			}
			else if (CheckBit(pformat.Format, 0x40000000))
			{
				pp.TableBorders = PrintOpts.tablesthinBordersAll;
			}
			else
			{
				pp.TableBorders = PrintOpts.tablesUseBordersInSecs;
			}
		}
	}
}
