/*
 * Converts each file matching *.ps in the folder to a PDF through the Acrobat Distiller COM
 * object. It then deletes each source and its .log once the matching PDF exists. Returns how many
 * conversion calls did not return 1, or -1 on any exception, and always releases the COM object.
 */
using System;
using ACRODISTXLib;
using System.IO;
using System.Runtime.InteropServices;

namespace AcroDistill
{
	/// <summary>
	///  C# Parser for Output folders with Postscript Files
	/// </summary>
	public class AcroDistill
	{
		public Int32 DistillPSDocs(string sFolder)
		{
			Int32 iDistillErrors = 0;
			PdfDistiller objDist = null;

			try
			{
                Guid myCLSID = new Guid("1CD675B2-ECD1-11D1-B976-00600802DB86"); // CLSID for AcroDistiller
                objDist = (PdfDistiller)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(myCLSID));
				objDist.bShowWindow = 1;  // to show progress in Control Center

				// A missing folder skips all work and returns 0.
				if (Directory.Exists(sFolder))
				{
					string[] sPSFiles = Directory.GetFiles(sFolder, "*.ps");
					string[] sPDFFiles = new string[sPSFiles.Length];
					Int32 i = 0;

					foreach (string sPS in sPSFiles)
					{
						// Swaps the last two characters for "pdf", so "C:\out\a.ps" becomes
						// "C:\out\a.pdf".
						sPDFFiles[i] = sPSFiles[i].Left(sPSFiles[i].Length - 2) + "pdf";
						if (objDist.FileToPDF(sPSFiles[i], sPDFFiles[i], string.Empty) != 1)
							iDistillErrors += 1;
						i += 1;
					}

					// Cleanup runs only after every conversion and depends on the PDF existing,
					// not on FileToPDF's result.
					for (int iCompletedTasks = 0; iCompletedTasks < i; iCompletedTasks++)
					{
						if (File.Exists(sPDFFiles[iCompletedTasks]))
						{
							if (File.Exists(sPSFiles[iCompletedTasks]))
                                File.Delete(sPSFiles[iCompletedTasks]);

							string sLogFile = sPSFiles[iCompletedTasks].Left(sPSFiles[iCompletedTasks].Length - 2) + "log";
							if (File.Exists(sLogFile))
                                File.Delete(sLogFile);
						}
					}
				}
			}
			catch (Exception)
			{
				// Any exception discards the running count.
				iDistillErrors = -1;
			}
			finally
			{
				if (objDist != null)
				{
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(objDist);
					objDist = null;
				}

				GC.Collect();
			}

			return iDistillErrors;
		}
	}
}
