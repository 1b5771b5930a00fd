using System;
using System.Collections.Generic;
using System.IO;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Reads folders of the file system for the views that browse it.
    /// </summary>
    public static class FileSystemExplorerService
    {
        #region Public Methods

        /// <summary>
        /// Returns the subfolders and then the files of a folder; empty when it cannot be read.
        /// </summary>
        public static IList<FileSystemInfo> GetChildFiles(string path)
        {
            List<FileSystemInfo> children = new List<FileSystemInfo>();

            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);

                if (directory.Exists)
                {
                    children.AddRange(directory.GetDirectories());
                    children.AddRange(directory.GetFiles());
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return children;
        }

        /// <summary>
        /// True when the folder exists and a file can be written into it.
        /// </summary>
        public static bool HasWriteAccessToFolder(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return false;
            }

            string probeFile = Path.Combine(path, Path.GetRandomFileName());

            try
            {
                using (FileStream stream = new FileStream(probeFile, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }

        #endregion
    }
}
