using System.Collections.Generic;
using System.IO.Compression;
using System.Xml.Linq;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Backs up jobs, masters and SI documents into archives and restores them.
    /// </summary>
    public interface IBackupRepository
    {
        /// <summary>
        /// Backs up a job or master into an archive.
        /// </summary>
        ReturnValues CompressFolder(Project project, string archiveName, string archivePath, string executingAssembly, string version, BackupSelections backupSelections);

        /// <summary>
        /// Backs up a list of templates into an archive.
        /// </summary>
        ReturnValues CompressTemplateList(List<Template> templateList, string archiveName, string archivePath, string executingAssembly, string version);

        /// <summary>
        /// Gets the title of a section inside an archive.
        /// </summary>
        string GetArchiveSectionTitle(string archiveName, string sectionName, string sectionExt);

        /// <summary>
        /// Gets an unused archive file name for section templates or supplemental references.
        /// </summary>
        string GetValidFilename(string archivePath, string archiveName, bool bIsSecTemplate = true);

        /// <summary>
        /// Gets an unused archive file name for a job or master.
        /// </summary>
        string GetValidFilename(string archivePath, string archiveName, string projectName, bool isJob);

        /// <summary>
        /// True when the archive holds a backup information (SIB) file.
        /// </summary>
        bool HasSIBInArchive(string archiveName);

        /// <summary>
        /// Reads the backup information (SIB) file of an archive.
        /// </summary>
        XDocument ReadSIBFromArchive(string archiveName);

        /// <summary>
        /// Lists the archive entries that already exist in the restore folder.
        /// </summary>
        List<ZipArchiveEntry> ReportExistingFilesInArchive(string archivePath, string fullRestorePath);

        /// <summary>
        /// Restores an archive into an existing folder, overwriting existing files or not.
        /// </summary>
        List<Section> UncompressFolderMerge(string archivePath, string fullRestorePath, bool isUFGS, bool isJob, bool overwriteExisting);

        /// <summary>
        /// Restores an archive into an existing folder, overwriting the listed files.
        /// </summary>
        List<Section> UncompressFolderMerge(string archivePath, string fullRestorePath, bool isUFGS, bool isJob, List<ZipArchiveEntry> listToOverwrite);

        /// <summary>
        /// Restores an archive, replacing the folder.
        /// </summary>
        ReturnValues UncompressFolderOverwrite(string archivePath, string fullRestorePath, bool isUFGS);

        /// <summary>
        /// Restores a supplemental reference archive.
        /// </summary>
        ReturnValues UncompressSupplementalReference(string archivePath, string restorePath);

        /// <summary>
        /// Restores a templates archive.
        /// </summary>
        ReturnValues UncompressTemplateFiles(string archivePath, string fullRestorePath);

        /// <summary>
        /// Fills the project's pdf or word files path when it is empty.
        /// </summary>
        ReturnValues CheckRemoteFilesPath(ref Project proj, string folderType);
    }
}
