/*
 * Declares the operations on masters: listing, looking up, adding, removing and choosing a
 * default, plus editing their sections and pull tables. Masters can be found by name or by path. A
 * separate set of members handles offline masters. Section transfers between projects are
 * described by a source and a target project type, project name and section path.
 */
using System.Collections.Generic;
using System.Windows;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface IMasterRepository
    {
        /// <summary>
        /// In the pull-table members here, section titles are off by default, iAdd4More defaults to
        /// -1 and sAltFileName defaults to empty.
        /// </summary>
        bool GenerateProjectPullTable(string sPath, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");
        /// <summary>
        /// These three overloads take the same options and differ only in how the sections are
        /// supplied: as Section objects, as TreeItem objects, or as one double-null-terminated
        /// string.
        /// </summary>
        bool AdjustProjectPullTable(string sPath, List<Section> adjustSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");
        bool AdjustProjectPullTable(string sPath, List<TreeItem> adjustSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");
        bool AdjustProjectPullTable(string sPath, string doubleNullTerminatedSections, bool bAddSectionTitles = false, int iAdd4More = -1, string sAltFileName = "");

        List<Master> GetAll();
        List<Master> GetInActive();
        List<Master> SearchPath(string path);
		Master GetMaster(string name);
        Master GetMasterByPath(string sPath);
        /// <summary>
        /// sPath is optional and defaults to an empty string, so a caller can check by name alone.
        /// </summary>
        bool IsMasterConnected(string name, string sPath = "");
        Master GetUnconnectedMaster(string name, string path);
        Dictionary<string, string> GetMastersFromIni();

        void AddNew(Master master);
        void AddNew(string name, string path);
        /// <summary>
        /// bExisting tells whether the master is being saved or created, and the result comes back
        /// as a string rather than a bool.
        /// </summary>
        string CreateOrSaveMaster(Master master, bool bExisting);

        void Remove(Master master);
        void SetDefault(string name);
        bool IsDefaultMaster(Master master);
        /// <summary>
        /// Overloads let the default-master check take either a Master object or just its name.
        /// </summary>
        bool IsDefaultMaster(string sMaster);
        string GetDefaultMasterName();
        Master GetDefaultMaster();
        JOB_OTL_RECORD[] ReadJobOutline(string path);
        /// <summary>
        /// This overload works on tree items and returns a TreeItem list, while the next one takes
        /// full source and target project details and returns an int.
        /// </summary>
        List<TreeItem> AddSections(List<TreeItem> sections, string path, string basetype);
        int AddSections(List<Section> sections, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath);
        int AddSIDocuments(List<Section> siDocs, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath);
        void DeleteSections(Master master, List<Section> selectedSections);
        bool ChangeFolderLocation(Project jobOrMaster, string targetLocation, string fileExtention, bool moveExtingFiles);
        void AddOffLineMaster(Master master);
        List<Master> GetAllOffLine();
        bool DeleteMaster(Master master);
        bool IsWritable(string sPath);
    }
}
