/*
 * Finds, lists, creates, copies, deletes and renames template files with the .tpl extension kept
 * under template folders on disk. The template root comes from the "Templates Path" application
 * setting when it is set, and otherwise from the working directories. The public listing methods
 * resolve a folder. They pass it to GetTemplates, which picks the wSection or wFormat subfolder
 * and hands the folder to CreateTemplateList to build Template objects. All instances share one
 * static settings repository created by the first constructor call. Failures are logged through
 * ErrorLog and turned into empty lists, empty strings or false results rather than exceptions.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// This class is used to retrieve, add, remove, modify, copy, rename, etc Templates from the data source
    /// </summary>
    public class TemplateRepository : ITemplateRepository
    {
        /// <summary>
        /// Static, so the settings repository is shared by every TemplateRepository instance and
        /// outlives any single one.
        /// </summary>
        private static IApplicationSettingRepository appSetRepo;
        /// <summary>
        /// Initializes a new instance of the TemplateRepository class.
        /// </summary>
        public TemplateRepository()
        {
            // Only the first instance creates the repository; later instances reuse it.
            if (appSetRepo == null)
            {
                appSetRepo = new ApplicationSettingRepository();
            }
        }
        /// <summary>
        /// returns the default template folder
        /// </summary>
        /// <param name="bFullPath">Gets or sets a value indicating whether full path is added.</param>
        /// <param name="bSections">Gets or sets a value indicating default is section or "CSI Format".</param>
        /// <returns>string containing folder path</returns>
        public string GetDefaultTemplateFolder(bool bFullPath = true, bool bSections = true)
        {
            // Stays empty if an exception is logged, so callers must handle an empty string
            // result.
            string sDefaultPath = string.Empty;
            try
            {
                dynamic retval = null;
                if (appSetRepo != null)
                {
                    retval = appSetRepo.GetSingleSetting("Templates Path");
                    if (retval != null && !string.IsNullOrEmpty(retval.ToString()))
                    {
                        // A set path is used as the root. For example, setting "T", bFullPath true
                        // and bSections false give "T\wFormat". With bFullPath false, "T" is
                        // returned unchanged.
                        sDefaultPath = bFullPath ? System.IO.Path.Combine(retval.ToString(), bSections ? "wSection" : "wFormat") : retval.ToString();

                    }
                    else
                    {
                         WorkingDirectoryRepository f = new WorkingDirectoryRepository();
                        // Without the setting, the folder falls back to the working directory
                        // default path plus "Template", with wSection or wFormat appended when
                        // bFullPath is true.
                        sDefaultPath = System.IO.Path.Combine(f.GetDefaultPath(), bFullPath ? ( bSections ? "Template\\wSection" : "Template\\wFormat") : "Template");
                    }
                }
                else
                {
                    WorkingDirectoryRepository f = new WorkingDirectoryRepository();
                    sDefaultPath = System.IO.Path.Combine(f.GetDefaultPath(), bFullPath ? (bSections ? "Template\\wSection" : "Template\\wFormat") : "Template");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return sDefaultPath;
        }

        /// <summary>
        /// Retrieves all Templates from the data source.
        /// </summary>
        /// <param name="workingDirectory">filter by working directory</param>
        /// <returns>List of Templates</returns>
        public List<Template> GetAll(string workingDirectory = "")
        {
            List<Template> lstTemplates = new List<Template>();

            try
            {
                // With no working directory given, the settings path wins. Its wSection folder is
                // listed, and workingDirectory stays empty so the block below is skipped. Only
                // when the setting is empty does the default working directory get listed below.
                if (string.IsNullOrEmpty(workingDirectory))
                {
                    dynamic retval = null;
                    if (appSetRepo != null)
                    {
                        retval = appSetRepo.GetSingleSetting("Templates Path");
                    }

                    if (retval != null && !string.IsNullOrEmpty(retval.ToString()))
                    {
                        string sPath = System.IO.Path.Combine(retval.ToString(), "wSection");
                        lstTemplates.AddRange(GetTemplates(sPath, "Section", true));
                    }
                    else
                    {
                         WorkingDirectoryRepository f = new WorkingDirectoryRepository();
                        workingDirectory = f.GetDefault().Path;
                    }
                }

                // An explicitly passed working directory bypasses the setting entirely. Its
                // Template\wSection folder is created if absent, so the listing always has a
                // folder to read.
                if (!string.IsNullOrEmpty(workingDirectory) && System.IO.Directory.Exists(workingDirectory))
                {
                    string sPath = System.IO.Path.Combine(workingDirectory, "Template\\wSection");
                    if (!System.IO.Directory.Exists(sPath))
                    {
                        System.IO.Directory.CreateDirectory(sPath);
                    }

                    lstTemplates.AddRange(GetTemplates(sPath, "Section", true));
                }
            }
            catch (Exception ex)
            {
                // Templates gathered before an exception are still returned.
                ErrorLog.LogException(ex);
            }

            return lstTemplates;
        }

        /// <summary>
        /// Retrieves all section Templates or "SIDoc" from the data source of all active working directories
        /// </summary>
        /// <param name="templateType">Section templates or "SIDoc" templates</param>
        /// <param name="activeWorkingDirectoriesOnly">active working directories only</param>
        /// <param name="proj">optional Master Section Templates</param>
        /// <returns>List of Templates</returns>
        public List<Template> GetAll(string templateType, bool activeWorkingDirectoriesOnly,Project proj = null)
        {
            List<Template> templateList = new List<Template>();
            try
            {
                dynamic retval = null;
                if (appSetRepo != null)
                {
                    retval = appSetRepo.GetSingleSetting("Templates Path");
                }

                // When the setting is set, only that folder is read and working directories are
                // ignored. Any templateType other than "Section" maps to wFormat here.
                if (retval != null && !string.IsNullOrEmpty(retval.ToString()))
                {
                    string sPath = System.IO.Path.Combine(retval.ToString(), templateType == "Section" ? "wSection" : "wFormat");
                    templateList.AddRange(GetTemplates(sPath, templateType, true));
                }
                else
                {
                     WorkingDirectoryRepository f = new WorkingDirectoryRepository();
                    List<WorkingDirectory> wdList = new List<WorkingDirectory>();
                    if (activeWorkingDirectoriesOnly)
                    {
                        wdList = f.GetActive();
                    }
                    else
                    {
                        wdList = f.GetAll();
                    }

                    // Each working directory is resolved by GetTemplates with bPathIsComplete
                    // false. A templateType other than "Section" or "SIDoc" therefore yields
                    // nothing from these directories.
                    foreach (WorkingDirectory wd in wdList)
                    {
                        templateList.AddRange(GetTemplates(wd.Path, templateType, false));
                    }
                }

                // Master section templates are appended after the other results, whichever source
                // was used. Duplicate names are not removed.
                if (proj != null && templateType == "Section")
                {
                     AddMasterSectionTemplates(templateList, proj);
                }

            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex);
            }

            return templateList;
        }


        /// <summary>
        ///  AddMasterSectionTemplates
        /// </summary>
        /// <param name="templateList"> list of Templates to maintain</param>
        /// <param name="proj">project whose Master to add Templates</param>
        /// <returns> number of Templates added; -1=Fail</returns>
        public  int AddMasterSectionTemplates(List<Template> templateList, Project proj)
        {
            // Stays -1 for null arguments, a missing master or master path, or an exception.
            // Otherwise it holds the number of templates added, which can be 0.
            int retval = -1;
            if (templateList != null && proj != null)
            {
                try
                {
                     IMasterRepository mrepo = new MasterRepository();
                    Master mMaster = null;
                    if (proj.IsJob)
                    {
                        // IsJob is trusted to mean the project is a Job, so the cast gives the job
                        // whose PrimaryMaster names the master. Other projects use the default
                        // master.
                        Job j = proj as Job;
                        mMaster = mrepo.GetMaster(j.PrimaryMaster);
                    }
                    else
                    {
                        mMaster = mrepo.GetDefaultMaster();
                    }

                    if (mMaster != null && !string.IsNullOrEmpty(mMaster.Path))
                    {
                        retval = 0;
                        int iPreliminaryCount = templateList.Count;
                        templateList.AddRange(GetTemplates(mMaster.Path, "Section", true));
                        // The count is the list growth. For example, 5 entries before and 8 after
                        // return 3.
                        retval = templateList.Count - iPreliminaryCount;
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                    retval = -1;
                }
            }

            return retval;
        }

        /// <summary>
        /// GetSIDocuments
        /// </summary>
        /// <param name="workingDirectory">whose templates to retrieve</param>
        /// <param name="sectionTemplateDoc">whether the document is a Section or "SIDoc"</param>
        /// <returns>List of Templates</returns>
        public List<Template> GetSIDocuments(string workingDirectory, bool sectionTemplateDoc)
        {
            List<Template> lstTemplates = new List<Template>();
            // A missing working directory returns an empty list.
            if (System.IO.Directory.Exists(workingDirectory))
            {
                if (sectionTemplateDoc)
                {
                    string templateFilePath = System.IO.Path.Combine(workingDirectory, "Template\\wSection\\");
                    // The section branch checks the folder first. The format branch relies on the
                    // same check inside CreateTemplateList, so both return an empty list for a
                    // missing folder.
                    if (System.IO.Directory.Exists(templateFilePath))
                    {
                        lstTemplates = CreateTemplateList(templateFilePath);
                    }
                }
                else
                {
                    string templateFilePath = System.IO.Path.Combine(workingDirectory, "Template\\wFormat\\");
                    lstTemplates = CreateTemplateList(templateFilePath);
                }
            }

            return lstTemplates;
        }

        /// <summary>
        /// Creates new blank SiDocument
        /// </summary>
        /// <param name="fullPath">where to create new SIDocument</param>
        /// <param name="name">new SIDocument's name</param>
        /// <param name="title">if not null or empty is SI Document title</param>
        /// <returns>true=Success, false otherwise</returns>
        public bool CreateNewSiDocument(string fullPath, string name, string title)
        {
            bool bIsSuccessful = true;
            // The folder is derived by removing name + ".tpl" from fullPath. For example,
            // "root\wFormat\Spec1.tpl" with name "Spec1" becomes "root\wFormat\".
            string templateFilePath = fullPath.Replace(name + ".tpl", string.Empty);
            string sDocText = string.Empty;
            // The header and footer are concatenated into a minimal DOC document. An optional
            // title goes between them.
            string sTopText = "<?xml version='1.0' encoding='windows-1252'?>"
                                + "<DOC xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' "
                                + "xsi:noNamespaceSchemaLocation='https://schemas.example/sidownloads/xml/specsintactDOC.xsd'>";
            string sBottomText = "<BRK/>\n"
                                + " <EOD/><BRK/>\n"
                                + "</DOC>";

            if (string.IsNullOrEmpty(title))
            {
                sDocText = sTopText + sBottomText;
            }
            else
            {
                // Escape replaces XML special characters such as & and < in the title, so it
                // cannot break the markup. The title is wrapped in square brackets inside STL.
                sDocText = sTopText + "<STL>[" + System.Security.SecurityElement.Escape(title) + "]</STL><BRK/>\n" + sBottomText;
            }

            try
            {
                // The folder is created first because StreamWriter fails on a missing directory.
                if (!System.IO.Directory.Exists(templateFilePath))
                {
                    System.IO.Directory.CreateDirectory(templateFilePath);
                }

                // This StreamWriter constructor overwrites any existing file at fullPath rather
                // than appending.
                using (System.IO.StreamWriter newTemplateFile = new System.IO.StreamWriter(fullPath))
                {
                    newTemplateFile.WriteLine(sDocText);
                }
            }
            catch (Exception ex)
            {
                bIsSuccessful = false;
                ErrorLog.LogException(ex);
            }

            return bIsSuccessful;
        }

        /// <summary>
        /// Copies a template.
        /// </summary>
        /// <returns>true=Success, false otherwise</returns>
        public bool CopyTemplate(string source, string destination)
        {
            bool bIsSuccessful = true;
            try
            {
                // The true argument overwrites an existing destination file.
                System.IO.File.Copy(source, destination, true);
            }
            catch (Exception x)
            {
                // Only the exception message is logged here, not the full exception.
                ErrorLog.LogException(x.Message);
                bIsSuccessful = false;
            }

            return bIsSuccessful;
        }

        /// <summary>
        /// Deletes a template.
        /// </summary>
        /// <returns>true=Success, false otherwise</returns>
        public bool DeleteTemplate(string path)
        {
            bool bIsSuccessful = true;
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception x)
            {
                bIsSuccessful = false;
                ErrorLog.LogException(x.Message);
            }

            return bIsSuccessful;
        }

        /// <summary>
        /// Renames a template.
        /// </summary>
        /// <param name="path">folder path</param>
        /// <param name="oldName">old templates name</param>
        /// <param name="newName">new templates name</param>
        /// <returns>true=Success, false otherwise</returns>
        [SuppressMessage("Microsoft.Performance", "C1806:ApplyHashCodeOnEnumTypes", Justification = "only checking enum value")]
        public bool RenameTemplate(string path, string oldName, string newName)
        {
            bool bIsSuccessful = true;
            string sOldName = string.Empty;
            string sNewName = string.Empty;

            try
            {
                // The path may be either a folder or a template file. A .tpl path is reduced to
                // its folder.
                if (path.ToLower().EndsWith(".tpl"))
                {
                    path = System.IO.Path.GetDirectoryName(path);
                }

                sOldName = path + "\\" + oldName;
                // The old name gets .tpl only when it lacks it, while the new name always gets it
                // appended. For example, folder "root", oldName "A" and newName "B" give
                // "root\A.tpl" and "root\B.tpl".
                if (!sOldName.ToLower().EndsWith(".tpl"))
                {
                    sOldName += ".tpl";
                }

                sNewName = path + "\\" + newName + ".tpl";
                // A read-only attribute is cleared before the move.
                if (sOldName.IsFileReadOnly())
                {
                    sOldName.SetFileReadOnly(false);
                }

                // File.Move throws if the target already exists; the catch below turns that into a
                // false result.
                System.IO.File.Move(sOldName, sNewName);
            }
            catch (Exception ex)
            {
                bIsSuccessful = false;
                ErrorLog.LogException("\nTemplate repository Line 196: ");
                ErrorLog.LogException(ex.Message);
            }

            return bIsSuccessful;
        }

        /// <summary>
        /// draft templates list
        /// </summary>
        /// <param name="templateFilePath">folder path to draft list</param>
        /// <returns>List of draft templates</returns>
        private List<Template> CreateTemplateList(string templateFilePath)
        {
            List<Template> lstTemplates = new List<Template>();
            try
            {
                if (System.IO.Directory.Exists(templateFilePath))
                {
                    SectionRepository secRepo = new SectionRepository();
                    // Only *.tpl files in this folder are listed; subfolders are not searched.
                    foreach (string file in System.IO.Directory.EnumerateFiles(templateFilePath, "*.tpl"))
                    {
                        // Don't allow user to manage SUPP.tpl
                        if (System.IO.Path.GetFileNameWithoutExtension(file).ToLower() != "supp")
                        {
                            Template template = new Template();

                            template.Name = System.IO.Path.GetFileNameWithoutExtension(file);
                            template.Path = file;
                            template.FullPath = templateFilePath;
                            // ModifiedOn is set to the current time at listing, not read from the
                            // file.
                            template.ModifiedOn = DateTime.Now.ToString("M/d/yy HH:mm");
                            template.IsSelected = true;
                            // The title is read from the template file itself.
                            template.Title = secRepo.GetSectionTitle(template.FullPath + "\\" + template.Name + ".tpl");
                            if (string.IsNullOrEmpty(template.Title) && !template.Path.ToLower().Contains("supp.tpl"))
                            {
                                // A template with no readable title gets this placeholder, so the
                                // list never shows a blank title.
                                template.Title = "[SECTION TITLE - MAXIMUM 64 CHARACTERS]";
                            }

                            lstTemplates.Add(template);
                        }
                    }
                }

            }
            catch (Exception exe)
            {
                // Templates built before the exception are returned as a partial list.
                ErrorLog.LogException(exe);
            }

            return lstTemplates;
        }

        /// <summary>
        /// Retrieves all Templates from the data source.
        /// </summary>
        /// <param name="pathOrWorkingDirectory"> path to directory or workingdirectory </param>
        /// <returns>List of Templates</returns>
        private List<Template> GetTemplates(string pathOrWorkingDirectory, string templateType, bool bPathIsComplete = false)
        {
            List<Template> lstTemplates = new List<Template>();
            string sPath = string.Empty;

            if (System.IO.Directory.Exists(pathOrWorkingDirectory))
            {
                // With bPathIsComplete true, the path is used as the template folder itself.
                // Otherwise it is treated as a working directory and the subfolder is chosen by
                // type.
                if (bPathIsComplete)
                {
                    sPath = pathOrWorkingDirectory;
                }
                else
                {
                     switch (templateType)
                    {
                        case "Section":
                            sPath = System.IO.Path.Combine(pathOrWorkingDirectory, "Template\\wSection\\");
                            break;
                        case "SIDoc":
                            sPath = System.IO.Path.Combine(pathOrWorkingDirectory, "Template\\wFormat\\");
                            break;
                        // An unknown type leaves sPath empty. The existence check below is then
                        // false, so an empty list is returned.
                        default:
                            break;
                    }
                }

                if (System.IO.Directory.Exists(sPath))
                {
                    lstTemplates = CreateTemplateList(sPath);
                }
            }

            return lstTemplates;
        }
    }
}
