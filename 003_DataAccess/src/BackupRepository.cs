/*
 * Packs a project's folders, or a list of template files, into a zip archive with a generated .SIB
 * XML descriptor, and later inspects and unpacks such archives. Backups put section files under
 * pulldata\ for jobs (the root otherwise), optional print, PDF and Word files under prntdata\ and
 * exports under Exports\, and write the SIB entry last, once the folder sizes are summed. Every
 * restore goes through ExtractFiles, which filters entries, keeps writes inside the restore folder
 * and builds Section objects; job restores then take Source values from the archived job.otl.
 * Exceptions inside public methods' try blocks are logged and reported as Error, null, false or an
 * empty result.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using Extensions = Lorvavex.Solveno.SIExplorer.Common.Extensions;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Holds no fields: each method creates its own ZipArchive, SgmlLibWrapper and repository
    /// objects, so calls share nothing but the file system.
    /// </summary>
    public class BackupRepository : IBackupRepository
    {
        /// <summary>
        /// Writes a new archive at archivePath\archiveName from the project's folders, picking
        /// optional folders by the backupSelections flags. Optional folders that do not exist are
        /// skipped. The sections folder is listed without an existence check, so a missing
        /// SectionsPath ends in a logged exception and Error.
        /// </summary>
        public ReturnValues CompressFolder(Project project, string archiveName, string archivePath, string executingAssembly, string version, BackupSelections backupSelections)
        {
            var retVal = ReturnValues.Fail;
            ZipArchive zipArchive = null;

            try
            {
                // Used here only to measure folder sizes for the SIB.
                var sgmlWrapper = new SgmlLibWrapper();

                // Both lookups fill in PdfFilesPath or WordFilesPath when empty, so the PDF and
                // Word checks below see a resolved folder. They run before the archive is opened,
                // so a failed lookup leaves any existing archive file untouched.
                ReturnValues bPDF = CheckRemoteFilesPath(ref project, "pdf");
                ReturnValues bWORD = CheckRemoteFilesPath(ref project, "word");

                if (bPDF == ReturnValues.Success && bWORD == ReturnValues.Success)
                {
                    var isJob = project is Job;
                    // prntdata\ is shared by processed, PDF and Word files; this flag makes sure
                    // its directory entry is added only once, whichever of the three selections
                    // come first.
                    var isPrnDataCreated = false;
                    // The same name is skipped when copying section files, so a SIB already in the
                    // sections folder is not archived next to the freshly generated one.
                    string sibName = GetSIBName(archiveName);
                    // Running total written as the SIB Size value: it starts with the sections
                    // folder and each included folder adds its own GetSIDirectorySize result,
                    // which is why the SIB can only be written after every folder.
                    int backupSize = sgmlWrapper.GetSIDirectorySize(project.SectionsPath, false);

                    // GetArchiveSectionTitle reads back with the same rule, adding pulldata\ when
                    // the archive name ends in _J.
                    var zipEntryPath = isJob ? @"pulldata\" : string.Empty;

                    string zipFilePath = Path.Combine(archivePath, archiveName);
                    // ZipArchiveMode.Create needs a file that does not exist yet, so an older
                    // archive of the same name is removed first.
                    if (File.Exists(zipFilePath))
                    {
                        File.Delete(zipFilePath);
                    }

                    zipArchive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create);

                    //Section directory files
                    DirectoryInfo secDirInfo = new DirectoryInfo(project.SectionsPath);
                    if (isJob)
                    {
                        // Directory entries are names ending in a backslash; on restore they
                        // produce only a folder, because their file name is empty.
                        zipArchive.CreateEntry(zipEntryPath);
                    }

                    foreach (FileInfo file in secDirInfo.GetFiles())
                    {
                        if (file.Name != sibName)   //ignore the sib
                        {
                            ArchiveFiles(zipArchive, file, zipEntryPath);
                        }
                    }

                    //Properties files
                    if (Directory.Exists(project.PropertiesFilesPath))
                    {
                        // Appending to zipEntryPath puts properties under pulldata\properties\ for
                        // jobs and properties\ otherwise.
                        var tmpZipEntryPath = zipEntryPath + @"properties\";
                        zipArchive.CreateEntry(tmpZipEntryPath);

                        int propertiesSize = sgmlWrapper.GetSIDirectorySize(project.PropertiesFilesPath, false);
                        backupSize += propertiesSize;

                        DirectoryInfo propDirInfo = new DirectoryInfo(project.PropertiesFilesPath);
                        foreach (FileInfo file in propDirInfo.GetFiles())
                        {
                            ArchiveFiles(zipArchive, file, tmpZipEntryPath);
                        }
                    }

                    //Print files
                    if (backupSelections.HasFlag(BackupSelections.ProcessedFiles) && Directory.Exists(project.ProcessedFilesPath))
                    {
                        var printFolderPath = @"prntdata\";
                        zipArchive.CreateEntry(printFolderPath);
                        isPrnDataCreated = true;

                        var processedFilesSize = sgmlWrapper.GetSIDirectorySize(project.ProcessedFilesPath, false);
                        backupSize += processedFilesSize;

                        // Only files directly in the folder are archived; subfolders are not
                        // walked. The Word, export and properties folders follow the same rule.
                        DirectoryInfo procDirInfo = new DirectoryInfo(project.ProcessedFilesPath);
                        foreach (FileInfo file in procDirInfo.GetFiles())
                        {
                            ArchiveFiles(zipArchive, file, printFolderPath);
                        }
                    }

                    //PDF files
                    if (backupSelections.HasFlag(BackupSelections.PdfFiles) && Directory.Exists(project.PdfFilesPath))
                    {
                        // The PDF and Word branches create prntdata\ themselves when the
                        // processed-files branch did not.
                        if (!isPrnDataCreated)
                        {
                            var printFolderPath = @"prntdata\";
                            zipArchive.CreateEntry(printFolderPath);
                            isPrnDataCreated = true;
                        }

                        var pdfFolderPath = @"prntdata\pdf\";
                        zipArchive.CreateEntry(pdfFolderPath);

                        DirectoryInfo pdfDirInfo = new DirectoryInfo(project.PdfFilesPath);

                        var pdfFilesSize = sgmlWrapper.GetSIDirectorySize(project.PdfFilesPath, true);
                        backupSize += pdfFilesSize;

                        foreach (FileInfo file in pdfDirInfo.GetFiles())
                        {
                            ArchiveFiles(zipArchive, file, pdfFolderPath);
                        }

                        //Next Level
                        foreach (DirectoryInfo secondDir in pdfDirInfo.GetDirectories())
                        {
                            var secondDirFolderPath = pdfFolderPath + secondDir.Name + "\\";
                            zipArchive.CreateEntry(secondDirFolderPath);

                            foreach (FileInfo file in secondDir.GetFiles())
                            {
                                ArchiveFiles(zipArchive, file, secondDirFolderPath);
                            }
                        }
                    }

                    //Word files
                    if (backupSelections.HasFlag(BackupSelections.WordFiles) && Directory.Exists(project.WordFilesPath))
                    {
                        if (!isPrnDataCreated)
                        {
                            var printFolderPath = @"prntdata\";
                            zipArchive.CreateEntry(printFolderPath);
                            isPrnDataCreated = true;
                        }

                        var wordFolderPath = @"prntdata\word\";
                        zipArchive.CreateEntry(wordFolderPath);

                        DirectoryInfo wordDirInfo = new DirectoryInfo(project.WordFilesPath);

                        var wordFilesSize = sgmlWrapper.GetSIDirectorySize(project.WordFilesPath, false);
                        backupSize += wordFilesSize;

                        foreach (FileInfo file in wordDirInfo.GetFiles())
                        {
                            ArchiveFiles(zipArchive, file, wordFolderPath);
                        }
                    }

                    //Export files
                    if (backupSelections.HasFlag(BackupSelections.ExportFiles) && Directory.Exists(project.ExportsFilesPath))
                    {
                        // Exports sit in a top-level Exports\ folder, outside pulldata\ even for
                        // jobs.
                        var exportFolderPath = @"Exports\";
                        zipArchive.CreateEntry(exportFolderPath);

                        DirectoryInfo exportDirInfo = new DirectoryInfo(project.ExportsFilesPath);

                        var exportFilesSize = sgmlWrapper.GetSIDirectorySize(project.ExportsFilesPath, false);
                        backupSize += exportFilesSize;

                        foreach (FileInfo file in exportDirInfo.GetFiles())
                        {
                            ArchiveFiles(zipArchive, file, exportFolderPath);
                        }
                    }

                    //Create the SIB file
                    using (StreamWriter streamWriter = new StreamWriter(zipArchive.CreateEntry(sibName).Open()))
                    {
                        var sibDoc = CreateSIBDocument(project, backupSize, executingAssembly, version);
                        // Removes the space XDocument puts before a self-closing tag, so <A /> is
                        // stored as <A/>.
                        sibDoc = sibDoc.Replace(" />", "/>");
                        streamWriter.Write(sibDoc);
                    }

                    retVal = ReturnValues.Success;
                }
                else if (bWORD == ReturnValues.Error || bPDF == ReturnValues.Error)
                {
                    retVal = ReturnValues.Error;
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = ReturnValues.Error;
            }
            finally
            {
                // Disposing a ZipArchive opened in Create mode writes its central directory, so
                // the zip file is complete only after this runs.
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Stores each template file at the archive root under its bare file name, sums their
        /// lengths for the SIB Size and appends a SIB describing either section templates or a
        /// supplemental reference. A missing template path throws inside the loop and is logged and
        /// returned as Error.
        /// </summary>
        public ReturnValues CompressTemplateList(List<Template> templateList, string archiveName, string archivePath, string executingAssembly, string version)
        {
            var retVal = ReturnValues.Fail;
            ZipArchive zipArchive = null;
            var zipFilePath = string.Empty;

            try
            {
                var sibName = GetSIBName(archiveName);

                zipFilePath = Path.Combine(archivePath, archiveName);
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                zipArchive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create);

                // Summed as a long, unlike CompressFolder's int total, and written unchanged as
                // the SIB Size.
                var totalCalulatedSize = 0L;

                foreach (var item in templateList)
                {
                    zipArchive.CreateEntryFromFile(item.Path, Path.GetFileName(item.Path));
                    var fi = new FileInfo(item.Path);
                    totalCalulatedSize += fi.Length;
                }

                //Create the SIB file
                using (var streamWriter = new StreamWriter(zipArchive.CreateEntry(sibName).Open()))
                {
                    // The SIB name decides the kind: SECTION_T1.zip gives SECTION_T.SIB, which
                    // contains _T.SIB and marks a template archive, while SUPP_S1.zip gives
                    // SUPP_S.SIB and a supplemental one. The check is case-sensitive.
                    var templatesSIB = sibName.Contains("_T.SIB");
                    var sibDoc = CreateSIBDocument(totalCalulatedSize, executingAssembly, version, templatesSIB);
                    sibDoc = sibDoc.Replace(" />", "/>");
                    streamWriter.Write(sibDoc);
                }

                retVal = ReturnValues.Success;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = ReturnValues.Error;
            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Extracts one section from the archive at the path archiveName to the temp folder, reads
        /// its title through SectionRepository and deletes the temp copy. It returns an empty
        /// string when no entry is found or a step fails.
        /// </summary>
        public string GetArchiveSectionTitle(string archiveName, string sectionName, string sectionExt)
        {
            string title = string.Empty;
            ZipArchive zipArchive = null;
            string tempFile = string.Empty;
            string tempPath = Path.GetTempPath();

            var archiveFilename = Path.GetFileNameWithoutExtension(archiveName);
            // The text after the last underscore is the project type. ABC_J.zip gives J and a
            // pulldata\ prefix for .SEC lookups; ABC_J2.zip gives J2, so the direct lookup uses
            // the root path and the scan below takes over.
            var projectType = archiveFilename.Substring(archiveFilename.LastIndexOf("_") + 1);
            var archiveSectionName = Path.GetFileNameWithoutExtension(sectionName);

            try
            {
                zipArchive = ZipFile.OpenRead(archiveName);

                string zipEntryPath = string.Empty;
                // .PRN and .RPT files live under prntdata\ for either project type, and their scan
                // key keeps the extension. Any other extension leaves zipEntryPath empty, so the
                // direct lookup finds nothing and the scan runs.
                switch (sectionExt.ToUpper())
                {
                    case ".SEC":
                        zipEntryPath = (projectType == "J" ? "pulldata\\" : string.Empty) + sectionName;
                        break;
                    case ".PRN":
                    case ".RPT":
                        zipEntryPath = "prntdata\\" + sectionName;
                        archiveSectionName = sectionName;
                        break;
                    default:
                        break;
                }

                //Get file to extract
                ZipArchiveEntry foundFile = zipArchive.GetEntry(zipEntryPath);
                if (foundFile != null)
                {
                    // ExtractToFile without the overwrite flag throws when the temp file already
                    // exists; that is logged and the title stays empty.
                    tempFile = Path.Combine(tempPath, foundFile.Name.ToUpper());
                    foundFile.ExtractToFile(tempFile);
                }
                else
                {
                    //Try to find file by scanning - handles collisions
                    foreach (var item in zipArchive.Entries)
                    {
                        // The first entry in archive order whose upper-cased full path contains
                        // archiveSectionName wins. The file is extracted under its stored name,
                        // while the direct hit above is upper-cased.
                        if (item != null && item.FullName.ToUpper().Contains(archiveSectionName))
                        {
                            tempFile = Path.Combine(tempPath, item.Name);
                            item.ExtractToFile(tempFile);
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(tempFile))
                {
                    SectionRepository secRepo = new SectionRepository();
                    title = secRepo.GetSectionTitle(tempFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }
            finally
            {
                //Cleanup
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return title;
        }

        /// <summary>
        /// Returns a file name only, not a path. A free archiveName is returned unchanged.
        /// Otherwise the requested name is dropped and SECTION_T1.zip, SECTION_T2.zip and so on
        /// (SUPP_S1.zip and so on when bIsSecTemplate is false) are tried until one does not exist
        /// in archivePath.
        /// </summary>
        public string GetValidFilename(string archivePath, string archiveName, bool bIsSecTemplate = true)
        {
            string zipFilePath = Path.Combine(archivePath, archiveName);
            string archiveFilename = string.Empty;

            if (File.Exists(zipFilePath))
            {
                var ndx = 0;
                do
                {
                    ndx++;
                    archiveName = bIsSecTemplate ? string.Format("SECTION_T{0}.zip", ndx) : string.Format("SUPP_S{0}.zip", ndx);
                    zipFilePath = Path.Combine(archivePath, archiveName);
                }
                while (File.Exists(zipFilePath));
            }

            try
            {
                archiveFilename = Path.GetFileName(zipFilePath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return archiveFilename;
        }

        /// <summary>
        /// Same search for project backups. With projectName ABC, isJob false and ABC_M.zip taken,
        /// ABC_M1.zip, ABC_M2.zip and so on are tried. The J or M letter matches the Type value
        /// CreateSIBDocument writes.
        /// </summary>
        public string GetValidFilename(string archivePath, string archiveName, string projectName, bool isJob)
        {
            string zipFilePath = Path.Combine(archivePath, archiveName);
            string archiveFilename = string.Empty;

            if (File.Exists(zipFilePath))
            {
                var ndx = 0;
                do
                {
                    ndx++;
                    archiveName = string.Format("{0}_{1}{2}.zip", projectName, isJob ? "J" : "M", ndx);
                    zipFilePath = Path.Combine(archivePath, archiveName);
                }
                while (File.Exists(zipFilePath));
            }

            try
            {
                archiveFilename = Path.GetFileName(zipFilePath);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return archiveFilename;
        }

        /// <summary>
        /// True when any entry's full path ends in .SIB in any letter case. An archive that cannot
        /// be opened is logged and reported as false, the same as one without a SIB.
        /// </summary>
        public bool HasSIBInArchive(string archiveName)
        {
            bool retVal = false;

            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(archiveName))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.ToUpper().EndsWith(".SIB"))
                        {
                            retVal = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the archive's SIB as loaded by LoadSIBDocument, an empty XDocument when no .SIB
        /// entry exists, or null after a logged failure, so callers must handle both empty and
        /// null.
        /// </summary>
        public XDocument ReadSIBFromArchive(string archiveName)
        {
            XDocument sibDoc = new XDocument();
            ZipArchive zipArchive = null;
            string tempFile = string.Empty;
            string tempPath = Path.GetTempPath();

            var archiveFilename = Path.GetFileNameWithoutExtension(archiveName);
            // Drops the trailing counter, matching GetSIBName. For C:\bak\ABC_M1.zip the type is
            // M1, which is replaced by M, so the entry sought is ABC_M.SIB.
            var projectType = archiveFilename.Substring(archiveFilename.LastIndexOf("_") + 1);
            archiveFilename = archiveFilename.Replace(projectType, projectType.Substring(0, 1)) + ".SIB";

            try
            {
                zipArchive = ZipFile.OpenRead(archiveName);

                //Get file to extract
                ZipArchiveEntry foundFile = zipArchive.GetEntry(archiveFilename);
                if (foundFile != null)
                {
                    tempFile = Path.Combine(tempPath, foundFile.Name.ToUpper());
                    foundFile.ExtractToFile(tempFile);
                }
                else
                {
                    //Try to find file by scanning - handles collisions
                    foreach (var item in zipArchive.Entries)
                    {
                        // The fallback takes the first entry whose name ends in .SIB, in whatever
                        // folder it sits.
                        if (item.Name.ToUpper().EndsWith(".SIB"))
                        {
                            tempFile = Path.Combine(tempPath, item.Name);
                            item.ExtractToFile(tempFile);
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(tempFile))
                {
                    sibDoc = Extensions.LoadSIBDocument(tempFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                sibDoc = null;
            }
            finally
            {
                //Cleanup
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return sibDoc;
        }

        /// <summary>
        /// Lists the entries that would land on a file already present under fullRestorePath, or
        /// returns null after a logged failure. The archive is disposed before returning, so the
        /// entries cannot be opened; ExtractFiles reads only FullName from an overwrite list, which
        /// is all such a list needs.
        /// </summary>
        public List<ZipArchiveEntry> ReportExistingFilesInArchive(string archivePath, string fullRestorePath)
        {
            //Similar code is in the extract files method.
            List<ZipArchiveEntry> existingFileList = new List<ZipArchiveEntry>();
            ZipArchive zipArchive = null;

            try
            {
                zipArchive = ZipFile.OpenRead(archivePath);

                foreach (var entry in zipArchive.Entries)
                {
                    var entryPath = Path.Combine(fullRestorePath, entry.FullName);
                    // Entries that resolve outside the restore folder are not reported, matching
                    // ExtractFiles, which never writes them.
                    if (!IsInsideFolder(fullRestorePath, entryPath))
                    {
                        continue;
                    }
                    // Directory entries end in a separator and give an empty file name, so only
                    // real files are checked.
                    if (!string.IsNullOrEmpty(Path.GetFileName(entryPath)))
                    {
                        if (File.Exists(entryPath))
                        {
                            existingFileList.Add(entry);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                existingFileList = null;
            }
            finally
            {
                //Cleanup
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return existingFileList;
        }

        /// <summary>
        /// Extracts every entry except .SIB files into fullRestorePath, replacing existing files
        /// only when overwriteExisting is set. Returns the Section list from ExtractFiles, or null
        /// after a logged failure.
        /// </summary>
        public List<Section> UncompressFolderMerge(string archivePath, string fullRestorePath, bool isUFGS, bool isJob, bool overwriteExisting)
        {
            List<Section> sectionList = new List<Section>();
            ZipArchive zipArchive = null;

            try
            {
                zipArchive = ZipFile.OpenRead(archivePath);

                sectionList = ExtractFiles(zipArchive.Entries, fullRestorePath, overwriteExisting, isUFGS, null, false);

                //Need to update section sources if job
                if (isJob)
                {
                    // job.otl is read from the archive itself, not from the restored files, and
                    // its Source values replace the Backup default on matching standard sections.
                    var jobDataList = RestoreAndReadJobOutline(zipArchive.Entries);
                    UpdateSources(ref sectionList, jobDataList);
                }

                // A successful restore leaves a prntdata folder in place even when the archive
                // held no print files.
                if (!Directory.Exists(Path.Combine(fullRestorePath, @"prntdata")))
                {
                    Directory.CreateDirectory(Path.Combine(fullRestorePath, @"prntdata"));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                sectionList = null;
            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return sectionList;
        }

        /// <summary>
        /// Merge restore in two passes over the same entries. The Section lists of both passes are
        /// joined, so a file written in both passes is listed twice.
        /// </summary>
        public List<Section> UncompressFolderMerge(string archivePath, string fullRestorePath, bool isUFGS, bool isJob, List<ZipArchiveEntry> listToOverwrite)
        {
            List<Section> sectionList = new List<Section>();
            ZipArchive zipArchive = null;

            try
            {
                zipArchive = ZipFile.OpenRead(archivePath);

                //1st Non-Overwrite - so no confirmation dialogs pop
                //Ignore existing, but update file date
                sectionList = ExtractFiles(zipArchive.Entries, fullRestorePath, false, isUFGS, null, true);
                //2nd Explicit overwrite
                sectionList.AddRange(ExtractFiles(zipArchive.Entries, fullRestorePath, true, isUFGS, listToOverwrite, true));

                //Need to update section sources if job
                if (isJob)
                {
                    var jobDataList = RestoreAndReadJobOutline(zipArchive.Entries);
                    UpdateSources(ref sectionList, jobDataList);
                }

                if (!Directory.Exists(Path.Combine(fullRestorePath, @"prntdata")))
                {
                    Directory.CreateDirectory(Path.Combine(fullRestorePath, @"prntdata"));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                sectionList = null;
            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return sectionList;
        }

        /// <summary>
        /// Full restore: every entry, SIB included, is extracted over existing files. Success needs
        /// at least one recognised section or .hdr file, so an archive holding only other files
        /// returns Fail even though those files were written.
        /// </summary>
        public ReturnValues UncompressFolderOverwrite(string archivePath, string fullRestorePath, bool isUFGS)
        {
            var retVal = ReturnValues.Fail;
            ZipArchive zipArchive = null;

            try
            {
                zipArchive = ZipFile.OpenRead(archivePath);

                var sectionList = ExtractFiles(zipArchive.Entries, fullRestorePath, true, isUFGS);
                retVal = sectionList.Count > 0 ? ReturnValues.Success : ReturnValues.Fail;

                if (!Directory.Exists(Path.Combine(fullRestorePath, @"prntdata")))
                {
                    Directory.CreateDirectory(Path.Combine(fullRestorePath, @"prntdata"));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = ReturnValues.Error;
            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return retVal;
        }

        public ReturnValues UncompressSupplementalReference(string archivePath, string restorePath)
        {
            var retVal = ReturnValues.Fail;
            ZipArchive zipArchive = null;

            try
            {
                zipArchive = ZipFile.OpenRead(archivePath);

                //We are assuming the first zip file is the right one and that only
                //the ref and sib files are in the zip.
                if (zipArchive.Entries.Count == 2)
                {
                    // Besides SUPP.REF the archive must hold exactly one other entry of any name;
                    // any other layout returns Fail without writing.
                    var archiveEntry = zipArchive.Entries.FirstOrDefault(y => y.FullName.ToUpper() == "SUPP.REF");
                    if (archiveEntry != null)
                    {
                        string saveFile = Path.Combine(restorePath, archiveEntry.FullName);
                        if (!Directory.Exists(restorePath))
                        {
                            Directory.CreateDirectory(restorePath);
                        }
                        // Overwrites an earlier SUPP.REF in restorePath; the file keeps the
                        // entry's spelling.
                        archiveEntry.ExtractToFile(saveFile, true);
                        retVal = ReturnValues.Success;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = ReturnValues.Error;
            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Extracts all entries except .SIB files over existing files, without UFGS handling.
        /// Success requires at least one recognised section or .hdr file.
        /// </summary>
        public ReturnValues UncompressTemplateFiles(string archivePath, string fullRestorePath)
        {
            var retVal = ReturnValues.Fail;
            ZipArchive zipArchive = null;

            try
            {
                zipArchive = ZipFile.OpenRead(archivePath);

                var sectionList = ExtractFiles(zipArchive.Entries, fullRestorePath, true, false, null, false);
                retVal = sectionList.Count > 0 ? ReturnValues.Success : ReturnValues.Fail;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = ReturnValues.Error;
            }
            finally
            {
                if (zipArchive != null)
                {
                    zipArchive.Dispose();
                }
            }

            return retVal;
        }

        /// <summary>
        /// Fills in the PDF or Word publish folder from ProjectRepository.GetPublishFolder only
        /// when it is still empty; a folderType other than pdf, in any case, is treated as Word.
        /// Returns Success, or Error after a logged exception, and never Fail.
        /// </summary>
        public ReturnValues CheckRemoteFilesPath(ref Project proj, string folderType)
        {
            var retVal = ReturnValues.Fail;

            try
            {
                ProjectRepository projectRepo = new ProjectRepository();
                if (folderType.ToLower() == "pdf")
                {
                    if (string.IsNullOrEmpty(proj.PdfFilesPath))
                    {
                        proj.PdfFilesPath = projectRepo.GetPublishFolder(proj, folderType.ToLower());
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(proj.WordFilesPath))
                    {
                        proj.WordFilesPath = projectRepo.GetPublishFolder(proj, folderType.ToLower());
                    }
                }
                retVal = ReturnValues.Success;
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
                retVal = ReturnValues.Error;
            }

            return retVal;
        }

        #region Private Methods
        /// <summary>
        /// Builds the SIB text for a project backup: a BACKUP element named from the project, then
        /// META items for name, type, title and size, fixed single-disk zip settings, the creation
        /// date and time, software and version, and for jobs the status. Each text value taken from
        /// the project or arguments passes through NoControlChars first.
        /// </summary>
        private string CreateSIBDocument(Project project, int backupSize, string executingAssembly, string version)
        {
            XDocument doc = new XDocument();

            XElement projectXMLNode = "BACKUP".AddElementWithAttribute(project.Name.NoControlChars(), null);

            projectXMLNode.Add("META".AddElementWithAttribute("Name", project.Name.NoControlChars()));

            // The J or M type letter is the same one used in archive names by GetValidFilename and
            // read back by GetArchiveSectionTitle.
            projectXMLNode.Add("META".AddElementWithAttribute("Type", project is Job ? "J" : "M"));

            projectXMLNode.Add("META".AddElementWithAttribute("Title", string.IsNullOrEmpty(project.Title) ? string.Empty : project.Title.NoControlChars()));

            projectXMLNode.Add("META".AddElementWithAttribute("Size", backupSize.ToString()));

            projectXMLNode.Add("META".AddElementWithAttribute("SubType", (project.SubType ? "1" : "0")));

            projectXMLNode.Add("META".AddElementWithAttribute("Format", "Zip"));

            projectXMLNode.Add("META".AddElementWithAttribute("Removable", "No"));

            projectXMLNode.Add("META".AddElementWithAttribute("Count", "1"));

            projectXMLNode.Add("META".AddElementWithAttribute("LastDisk", "Yes"));

            // Date and time come from the local clock; the / separator and the AM/PM marker follow
            // the current culture.
            projectXMLNode.Add("META".AddElementWithAttribute("Date", DateTime.Now.ToString("M/d/yy")));

            projectXMLNode.Add("META".AddElementWithAttribute("Time", DateTime.Now.ToString("h:mm:ss tt")));

            projectXMLNode.Add("META".AddElementWithAttribute("Software", executingAssembly.NoControlChars()));

            projectXMLNode.Add("META".AddElementWithAttribute("Version", version.NoControlChars()));

            projectXMLNode.Add("META".AddElementWithAttribute("MasterFormat 2004", (project.CSIFormatCurrent ? "Yes" : "No")));

            projectXMLNode.Add("META".AddElementWithAttribute("MasterFormat 2010", (project.CSIFormatCurrent ? "Yes" : "No")));

            if (project is Job)
            {
                Job jobObj = (Job)project;
                projectXMLNode.Add("META".AddElementWithAttribute("Status", jobObj.JobStatus.NoControlChars()));
            }

            doc.Add(projectXMLNode);

            return doc.ToString();
        }

        /// <summary>
        /// SIB for template and supplemental archives. Apart from Size, Date, Time, Software and
        /// Version every value is fixed by isTemplates. Unlike the project version, Software and
        /// Version are stored without NoControlChars.
        /// </summary>
        private string CreateSIBDocument(long backupSize, string executingAssembly, string version, bool isTemplates)
        {
            XDocument doc = new XDocument();

            XElement projectXMLNode = "BACKUP".AddElementWithAttribute(isTemplates ? "SECTION" : "SUPP", null);

            projectXMLNode.Add("META".AddElementWithAttribute("Name", isTemplates ? "SECTION" : "SUPP"));

            projectXMLNode.Add("META".AddElementWithAttribute("Type", isTemplates ? "T" : "S"));

            projectXMLNode.Add("META".AddElementWithAttribute("Title", isTemplates ? "Section Template Files" : "Supplemental Reference File"));

            projectXMLNode.Add("META".AddElementWithAttribute("Size", backupSize.ToString()));

            projectXMLNode.Add("META".AddElementWithAttribute("SubType", "0"));

            projectXMLNode.Add("META".AddElementWithAttribute("Format", "Zip"));

            projectXMLNode.Add("META".AddElementWithAttribute("Removable", "No"));

            projectXMLNode.Add("META".AddElementWithAttribute("Count", "1"));

            projectXMLNode.Add("META".AddElementWithAttribute("LastDisk", "Yes"));

            projectXMLNode.Add("META".AddElementWithAttribute("Date", DateTime.Now.ToString("M/d/yy")));

            projectXMLNode.Add("META".AddElementWithAttribute("Time", DateTime.Now.ToString("h:mm:ss tt")));

            projectXMLNode.Add("META".AddElementWithAttribute("Software", executingAssembly));

            projectXMLNode.Add("META".AddElementWithAttribute("Version", version));

            projectXMLNode.Add("META".AddElementWithAttribute("MasterFormat 2004", "No"));

            projectXMLNode.Add("META".AddElementWithAttribute("MasterFormat 2010", "No"));

            doc.Add(projectXMLNode);

            return doc.ToString();
        }

        /// <summary>
        /// Core of every restore. For each entry it decides whether to write it, keeps the target
        /// inside fullRestorePath, creates folders, writes the file and builds Section objects for
        /// recognised section files and .HDR files; callers show these and use their count to judge
        /// success. Exceptions propagate to the public caller, which logs them.
        /// </summary>
        private List<Section> ExtractFiles(ReadOnlyCollection<ZipArchiveEntry> entries, string fullRestorePath, bool overwriteExisting, bool isUFGS, List<ZipArchiveEntry> overwriteList = null, bool includeSIB = true)
        {
            List<Section> sectionList = new List<Section>();
            SectionRepository secRepo = new SectionRepository();

            try
            {
                if (!Directory.Exists(fullRestorePath))
                {
                    Directory.CreateDirectory(fullRestorePath);
                }

                //You have to iterate through the list of items to extract files only.
                foreach (var entry in entries)
                {
                    // Order matters: the SIB rule and the header exclusions set writeFile first,
                    // and a non-null overwriteList then replaces that decision entirely.
                    bool writeFile = true;

                    if (!includeSIB)
                    {
                        //Performance reasons: we don't need to hit the disk to get information from
                        //the sib, and then do an unneccesary lookup to see if the file exists in the
                        //folder path.
                        writeFile = !entry.Name.ToUpper().EndsWith(".SIB");
                    }

                    // SiPDFDir.hdr and SiWSPDir.hdr are never restored unless an overwrite list
                    // names them; the match is a case-insensitive substring of the full path.
                    if (entry.FullName.ToUpper().Contains("SiPDFDir.hdr".ToUpper()) || entry.FullName.ToUpper().Contains("SiWSPDir.hdr".ToUpper()))
                    {
                        writeFile = false;
                    }

                    //When an overwrite list is given, only the entries in it are written.
                    if (overwriteList != null)
                    {
                        writeFile = overwriteList.Any(y => y.FullName == entry.FullName);
                    }

                    if (writeFile)
                    {
                        string fullFilename = Path.Combine(fullRestorePath, entry.FullName);

                        //Entries must resolve to a location within the restore folder.
                        if (!IsInsideFolder(fullRestorePath, fullFilename))
                        {
                            continue;
                        }

                        string path = Path.GetDirectoryName(fullFilename);
                        string filename = Path.GetFileName(fullFilename);
                        string ext = Path.GetExtension(fullFilename).ToUpper();

                        //If the archive contains sub-folder entries, make sure the path exists before
                        //trying to write to a location.
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }

                        //Create and stream out the section file data.
                        if (!string.IsNullOrEmpty(filename))
                        {
                            // Writes when overwriting is allowed or the file is absent; an
                            // existing file that is skipped yields no Section.
                            if ((overwriteExisting) || (!overwriteExisting && !File.Exists(fullFilename)))
                            {
                                //If the file exists and is not writable reset it.
                                if (Extensions.IsFileReadOnly(fullFilename))
                                {
                                    Extensions.SetFileReadOnly(fullFilename, false);
                                }

                                // The overwrite flag matters only for existing files, since absent
                                // files reach this line only when no overwrite is needed.
                                entry.ExtractToFile(fullFilename, overwriteExisting);

                                // For a recognised file named 011000.sec the Name is 011000 and
                                // the Type is Standard; any other extension gives a Guide. Source
                                // starts as Backup, and UpdateSources may replace it on job
                                // restores.
                                if (secRepo.IsValidSectionNameOrPossibleSIDocument(filename))
                                {
                                    //extract the title and the last saved date from the section itself
                                    Section sec = new Section();
                                    sec.Name = filename.ToUpper().Replace(".SEC", string.Empty);
                                    sec.Title = secRepo.GetSectionTitle(fullFilename);
                                    sec.ModifiedOn = secRepo.GetSectionDate(fullFilename);
                                    sec.Type = ext == ".SEC" ? SectionTypes.Standard : SectionTypes.Guide;
                                    sec.Source = "Backup";

                                    //Converting the string to date allows us to do a datetime compare to the database.
                                    DateTime dt;
                                    // ModifiedDateTime is set only when the section's date text
                                    // parses under the current culture; otherwise it keeps its
                                    // default.
                                    if (DateTime.TryParse(sec.ModifiedOn, out dt))
                                        sec.ModifiedDateTime = dt;

                                    //Add to the list for the UI to show the imported sections
                                    sectionList.Add(sec);
                                }

                                // .HDR files are listed by file name alone, without title, date or
                                // type, and because the test is a substring, any name containing
                                // .HDR counts.
                                if (filename.ToUpper().Contains(".HDR"))
                                {
                                    Section sec = new Section();
                                    sec.Name = filename;
                                    sectionList.Add(sec);
                                }

                                // For UFGS restores the UFGS_M.SIB in the restore root is renamed
                                // to UFGS_Last.SIB, replacing an older copy.
                                if (isUFGS)
                                {
                                    if (filename.ToUpper() == "UFGS_M.SIB")
                                    {
                                        string origPath = Path.Combine(fullRestorePath, "UFGS_M.SIB");
                                        string destPath = Path.Combine(fullRestorePath, "UFGS_Last.SIB");

                                        if (File.Exists(destPath))
                                        {
                                            File.Delete(destPath);
                                        }

                                        File.Move(origPath, destPath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return sectionList;
        }

        /// <summary>
        /// Both paths are made absolute and the base gets a trailing separator. C:\Restore then
        /// accepts C:\Restore\a.sec but rejects C:\Restore2\a.sec and C:\Restore\..\x.sec, which
        /// GetFullPath turns into C:\x.sec. An empty base means the current directory, and case is
        /// ignored.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fullPath)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keeps the name up to one character past the first underscore and adds .SIB. For
        /// ABC_M12.ZIP the underscore is at 3, the length is 11, and 8 &gt; 6 gives ABC_M.SIB. For
        /// ABC_M.ZIP, 9 − 3 = 6 keeps the Replace result ABC_M.SIB, and that Replace matches
        /// upper-case .ZIP only.
        /// </summary>
        private string GetSIBName(string archiveName)
        {
            var sibName = archiveName.Replace(".ZIP", ".SIB");
            var zipNameIndex = archiveName.IndexOf("_");

            if ((archiveName.Length - zipNameIndex) > 6)
            {
                sibName = archiveName.Substring(0, zipNameIndex + 2) + ".SIB";
            }

            return sibName;
        }

        /// <summary>
        /// Adds one file as zipEntryPath plus its name. If CreateEntryFromFile throws an
        /// IOException, the file is reopened for reading while other handles may still read, write
        /// or delete it, and its bytes are copied into a new entry. Other exceptions propagate.
        /// </summary>
        private void ArchiveFiles(ZipArchive zipArchive, FileInfo file, string zipEntryPath)
        {
            try
            {
                zipArchive.CreateEntryFromFile(file.FullName, zipEntryPath + file.Name);
            }
            catch (IOException)
            {
                using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
                {
                    using (Stream stream = zipArchive.CreateEntry(zipEntryPath + file.Name).Open())
                    {
                        fs.CopyTo(stream);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Extracts the first entry named job.otl, in any case and any folder, to the temp folder
        /// and passes ReadJobOutline the temp folder path rather than the file. Returns an empty
        /// list when the archive has none. The temp copy is deleted afterwards, and failures
        /// propagate to the caller.
        /// </summary>
        private List<JOB_OTL_RECORD> RestoreAndReadJobOutline(ReadOnlyCollection<ZipArchiveEntry> entries)
        {
            JobRepository jobRepo = new JobRepository();
            string tempFile = string.Empty;
            string tempPath = Path.GetTempPath();
            string fileToOutline = @"job.otl";
            List<JOB_OTL_RECORD> jobOutlineData = new List<JOB_OTL_RECORD>();

            try
            {
                foreach (ZipArchiveEntry entry in entries)
                {
                    if (entry.Name.ToUpper().Equals(fileToOutline.ToUpper()))
                    {
                        tempFile = Path.Combine(tempPath, entry.Name);
                        // ExtractToFile without overwrite throws when a job.otl is already in the
                        // temp folder.
                        entry.ExtractToFile(tempFile);
                        jobOutlineData = jobRepo.ReadJobOutline(tempPath);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //Cleanup
                if (File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }

            return jobOutlineData;
        }

        private void UpdateSources(ref List<Section> sectionList, List<JOB_OTL_RECORD> jobOutlines)
        {
            //NOTE: Do not use section repo as the ProjectPath may not have been updated at this point and it will use
            //the default folder which may not be where the SIB is located.

            foreach (Section sec in sectionList)
            {
                // Only Standard sections take an outline Source; other types keep theirs. The
                // lookup compares with the upper-cased name ExtractFiles gave the section, exactly
                // and case-sensitively.
                if (sec.Type == SectionTypes.Standard)
                {
                    JOB_OTL_RECORD joRec = jobOutlines.FirstOrDefault(y => y.Section == sec.Name);
                    // JOB_OTL_RECORD is compared with its default value because FirstOrDefault
                    // returns that default when no record matches.
                    if (!joRec.Equals(default(JOB_OTL_RECORD)))
                    {
                        sec.Source = joRec.Source;
                    }
                }
            }
        }
        #endregion
    }
}
