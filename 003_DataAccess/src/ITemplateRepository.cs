/*
 * Declares template access: the default template folder, listing templates by working directory or
 * type, adding master section templates, and creating, copying, deleting and renaming template
 * files and SI documents.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface ITemplateRepository
    {
        /// <summary>
        /// Both flags default to true, giving a full path for section templates unless the caller
        /// asks otherwise.
        /// </summary>
        string GetDefaultTemplateFolder(bool bFullPath = true, bool bSections = true);
        List<Template> GetAll(string workingDirectory = "");
        /// <summary>
        /// This overload filters by template type and active working directories, and can take an
        /// optional project, which is null when omitted.
        /// </summary>
        List<Template> GetAll(string templateType, bool activeWorkingDireectoriesOnly, Project proj = null);
        int AddMasterSectionTemplates(List<Template> templateList, Project proj);
        List<Template> GetSIDocuments(string workingDirectory, bool sectionTemplateDoc);
        bool CreateNewSiDocument(string fullPath, string name, string title);
        bool CopyTemplate(string source, string destination);
        bool DeleteTemplate(string path);
        bool RenameTemplate(string path, string oldName, string newName);
    }
}
