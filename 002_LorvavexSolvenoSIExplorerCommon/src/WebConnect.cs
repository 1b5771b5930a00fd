/*
 * Fetches web resources through SIExtendWrapper.DownloadURLToLocalFile. SendUserCount only reports
 * whether the call returned nonzero. The DownloadFile overloads join a URL and file name, add a
 * cache-busting query and save into a local folder, returning 0 on a caught exception.
 */
using System;
using System.Linq;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    public class WebConnect
    {
        public static bool SendUserCount(string url)
        {
            int retVal = 0;
            try
            {
                // GetTempFileName creates the empty file; its contents are discarded right after,
                // since only the call's result matters.
                string tempFile = System.IO.Path.GetTempFileName();
                SIExtendWrapper oSIExtend = new SIExtendWrapper();
                retVal = oSIExtend.DownloadURLToLocalFile(url, tempFile, false);
                
                // Delete the temp file
                if (System.IO.File.Exists(tempFile))
                {
                    System.IO.File.Delete(tempFile);
                }
            }
            catch(Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
            // If the delete throws after the download, retVal still holds the download result.
            return (retVal != 0);
        }

        public static int DownloadFile(string specsURL, string localFullPath, bool bShowProgress = false)
        {
            // For "base/dir/a.zip" this gives "base/dir/" and "a.zip"; localFullPath is then used
            // as the folder.
            string url = specsURL.Substring(0, specsURL.LastIndexOf("/")+1);
            string fileNameToDownload = specsURL.Substring(specsURL.LastIndexOf("/")+1);
            return WebConnect.DownloadFile(url, fileNameToDownload, localFullPath, bShowProgress);
        }

        public static int DownloadFile(string specsUrl, string fileNameToDownload, string localFolder, bool bShowProgress=false)
        {
            int retVal = 0;
            if (specsUrl.EndsWith("/") == false)
            {
                specsUrl = specsUrl + "/";
            }
            // This runs outside the try, so a failure here propagates to the caller.
            if (System.IO.Directory.Exists(localFolder) == false)
            {
                System.IO.Directory.CreateDirectory(localFolder);
            }
            string localPathToSave = System.IO.Path.Combine(localFolder, fileNameToDownload);
            try
            {
                SIExtendWrapper oSIExtend = new SIExtendWrapper();

                uint currentTick = (uint)oSIExtend.GetTickCount();
                // With tick 500 this gives "a.zip?nocache=500", or "a.asp?id=1&nocache=500" if the
                // name already has a query; the changing value keeps caches from serving old
                // copies.
                string cacheChar = fileNameToDownload.Contains('?') ? "&nocache=" : "?nocache=";
                string downloadPath = specsUrl + fileNameToDownload + cacheChar + currentTick.ToString();
                

                retVal = oSIExtend.DownloadURLToLocalFile(downloadPath, localPathToSave, bShowProgress);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
            return retVal;
        }

    }
}
