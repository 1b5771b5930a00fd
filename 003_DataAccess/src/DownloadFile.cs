/*
 * Downloads a file through WebConnect, reads all its lines into memory and deletes the local copy,
 * returning null when the download result is not positive or an exception is caught.
 */
using Lorvavex.Solveno.SIExplorer.Common;

using System;
using System.Collections.Generic;
using System.IO;
namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class DownloadFile
    {
        public string DownloadUrl { get; set; }
        public string LocalFile { get; set; }
        public string LocalFolder { get; set; }

        public IEnumerable<string> DownloadIt()
        {
            IEnumerable<string> lines = null;
            try
            {
                if (WebConnect.DownloadFile(this.DownloadUrl, this.LocalFile, this.LocalFolder, false) > 0)
                {
                    string localFile = Path.Combine(LocalFolder, LocalFile);
                    // ReadAllLines loads the whole file into an array first, so deleting the file
                    // afterwards leaves the returned lines intact.
                    lines = File.ReadAllLines(localFile);

                    if (File.Exists(localFile))
                    {
                        File.Delete(localFile);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorLog.LogException(exc);
            }

            return lines;
        }
    }
}
