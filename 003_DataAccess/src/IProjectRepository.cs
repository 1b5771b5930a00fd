/*
 * Declares project-level operations: checking for duplicate names, duplicating, renaming and
 * relocating projects, and converting sections to XML. It also covers building or adjusting pull
 * tables, reading publish folders and subfolder tree items, and release processing. Extended
 * properties are written and read back through a matching serialize/deserialize pair on the same
 * Project.
 */
using System.Collections.Generic;
using System.Windows;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface IProjectRepository
    {
        int AddSIDocuments(List<Section> siDocs, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath);
		bool ChangeFolderLocation(Project jobOrMaster, string targetLocation, string fileExtention, bool moveExtingFiles);
		/// <summary>
		/// Disconnected projects are left out of the duplicate-name check unless checkDisconnected
		/// is true, and any findings come back as a list of messages.
		/// </summary>
		List<Msg> CheckForDuplicateName(string name, string baseType, bool checkDisconnected = false);

        bool ConvertSectionsToXML(Project project);

        /// <summary>
        /// The optional flags for connecting the master and copying section comments both default
        /// to false.
        /// </summary>
        bool DuplicateProject(Project sourceProject, string newProjectName, string workingDirectoryPath, bool restorePrinttoDefault, bool connectMaster = false, bool duplicateSectionComments = false);
        /// <summary>
        /// The outcome comes back as a string rather than a bool, and print settings are not
        /// restored to default unless asked.
        /// </summary>
        string RenameProject(Project project, string newProjectName, string sPath, bool restorePrinttoDefault = false);


        /// <summary>
        /// These pull-table members repeat the IMasterRepository signatures exactly, with the same
        /// overloads and defaults.
        /// </summary>
        bool GenerateProjectPullTable(string sPath, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");
        bool AdjustProjectPullTable(string sPath, List<Section> adjustSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");
        bool AdjustProjectPullTable(string sPath, List<TreeItem> adjustSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");
        bool AdjustProjectPullTable(string sPath, string doubleNullTerminatedSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");

        string GetPublishFolder(Project jobOrMaster, string sType);

        List<TreeItem> GetSubFolders(Project jobOrMaster, TreeItem treeItemParent, string sImageColor, bool isroot);

        /// <summary>
        /// Each output is chosen by its own bool, with further options packed into uOptions and a
        /// sub-type passed as an int.
        /// </summary>
        bool ReleaseProcessing(string sPath, string sProjectName, bool includeTOC, bool includeScope, bool includePull, bool masterRef, bool revisionRef, uint uOptions, bool isMaster, int setSubType);

        bool SetMasterFormat(string sPath);
        string ChangeProjectWorkingDirectory(string source, string target, Project proj);

        bool SerializeExtendedProperties(Project pProject);
        bool DeserializeExtendedProperties(Project pProject);
    }
}
