using System;
using System.Collections.Generic;
using System.IO.Compression;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
	/// <summary>
	/// Section-level reads and writes, keyed by file or folder paths.
	/// </summary>
	public interface ISectionRepository
	{
		/// <summary>
		/// This function returns a list of sections from a project.
		/// </summary>
		/// <param name="path">This is the path to a project.</param>
		/// <returns>Returns a list of sections.</returns>
		List<Section> GetMasterByPath(string path, Dictionary<string, string> iconColors, string name = null, bool bReloadSectionIfInComplete = true, Project mstrSaveRead = null, int iReadCommentsEditor = 0, TreeItem tiProj = null);
		/// <summary>
		/// bOtherFiles comes before bReloadSectionIfInComplete here, so positional arguments do not
		/// line up with GetMasterByPath.
		/// </summary>
		List<Section> GetJobByPath(string path, Dictionary<string, string> iconColors, string name = null, bool bOtherFiles = true, bool bReloadSectionIfInComplete = true, Project jobSaveRead = null, int iReadCommentsEditor = 0, TreeItem tiProj = null);
		/// <summary>
		/// bLoadedFromPull is ref, so it must be initialized and is read after the call.
		/// </summary>
		List<Section> GetPullTbl(string path, ref bool bLoadedFromPull, int iReadCommentsEditor = 0);
		List<Section> GetJobSectionsWithSources(string path);
		/// <summary>
		/// fileType is a single string, while filetypes is an optional array that defaults to null.
		/// </summary>
		List<Section> ReadDirectory(string path, string fileType, TreeItem parent, Dictionary<string, string> iconColors, string sectionPath = "", string[] filetypes = null, Project proj = null);
		string GetSectionTitle(string sPath);
		string GetSectionPreparingActivity(string sPath);
		string GetSectionDate(string sPath);
		string GetSectionScope(string sPath);

		/// <summary>
		/// This method retrieves the Comments, Discussion, Specifier, Summary, Changes, Last Editor, Selected, and Screen Display properties from a section.
		/// </summary>
		/// <param name="sPath">This is the full path to the section properties file.</param>
		/// <returns>Returns sLastEd, sSummary, sComment, and sSpecifier in this order.</returns>
		Tuple<string, string, string, string> GetAllSectPropFileProperties(string sPath);

		/// <summary>
		/// This method retrieves the sections last editor, summary, comments, and specifier.
		/// </summary>
		/// <param name="secPropPath">This is the section properties folder path.</param>
		/// <param name="sec">This is the section object being affected.</param>
		/// <returns>Returns true if successful.</returns>
		bool GetAllSectPropFileProperties(string secPropPath, Section sec);

		/// <summary>
		/// This method writes the last editor, summary, comments, and specifier given all of those details.
		/// </summary>
		/// <param name="sSecPropFilePath">This is the path of the section properties folder.</param>
		/// <param name="sLastEd">This is the Last Editor name.</param>
		/// <param name="sSummary">This is the section's summary.</param>
		/// <param name="sComments">This is the section's discussion.</param>
		/// <param name="sSpecifier">This is the section's specifier.</param>
		/// <returns>Returns true if the properties were written successfully.</returns>
		bool WriteAllSectPropFileProperties(string sSecPropFilePath, string sLastEd, string sSummary, string sComments, string sSpecifier);

		/// <summary>
		/// Returns an int rather than a bool, unlike the property writers above.
		/// </summary>
		int DeleteSectionPropertyFromPropFile(string sSecPropFilePath, string PropertyName);

		bool IsValidSectionNameOrPossibleSIDocument(string secStr);
		bool IsValidSectionName(string secStr);
		bool IsValidCurrentMFSectionName(string secStr);
		/// <summary>
		/// Unlike the three checks above, this returns a string instead of a bool.
		/// </summary>
		string IsValidSIFile(string sPath);

		/// <summary>
		/// The TreeItem overload returns a list, while AddSectionsOrSIDocs returns an int.
		/// </summary>
		List<TreeItem> AddSections(List<TreeItem> sectionsToAdd, string path, string basetype);
		int AddSectionsOrSIDocs(List<Section> sectionsToAdd, string sFromProjType, string sFromProjName, string sFromSecPath, string sToProjType, string sToProjName, string sToSecPath);

		/// <summary>
		/// Takes the new number and the new title together and returns an int.
		/// </summary>
		int RenumberRetitleSection(string sPath, string sNewNumber, string sNewTitle);

		/// <summary>
		/// Returns an array of strings instead of a status flag.
		/// </summary>
		string[] OverWriteSection(Project selectedProject, Section selectedSection);

		/// <summary>
		/// This function deletes a section.
		/// </summary>
		/// <param name="selectedProject">This is the project object affected.</param>
		/// <param name="selectedSections">The section being deleted.</param>
		/// <returns>Returns a tuple with both the werUnwritable and unableDeleteSections lists.</returns>
		Tuple<List<String>, List<String>> DeleteSections(Project selectedProject, List<Section> selectedSections);

		/// <summary>
		/// This function deletes a file in a folder.
		/// </summary>
		/// <param name="sFolder">This is the folder containing the file.</param>
		/// <param name="sFileName">This is the file to delete.</param>
		/// <returns>Returns a bool yes for success, no for failure to delete.</returns>
		bool DeleteFile(string sFolder, string sFileName);
		/// <summary>
		/// Single-path overload, taking the full path instead of a folder and a file name.
		/// </summary>
		bool DeleteFile(string sPath);

		bool ConvertSectionToXMLFormat(Project selectedProject, Section section);

		/// <summary>
		/// Method will reorder sections in a project or re-sequence SIDocument files in a list.
		/// </summary>
		/// <param name="secPath">This is the path to the working Project or DOC Documents directory.</param>
		/// <param name="currentSections">This is a list of section objects.</param>
		/// <returns>Returns an int telling if the renumbering succeeded; -1 for failure.</returns>
		int RenumberSections(string secPath, string sPrntDir, List<Section> currentSections);

		List<TreeItem> GetTailorTags(string path, string name);

		string FixPath(string path, string filename, string baseType);

		TreeItem CreateSectionTreeItem(string sSectionName, string sProjSource, string sFullPath);
		/// <summary>
		/// Builds the tree item from a zip archive entry instead of from names and a path.
		/// </summary>
		TreeItem CreateSectionTreeItem(ZipArchiveEntry entry);

		/// <summary>
		/// Pairs with SetListOfDeSelectedTailoringTags, which takes the same path and a list of the
		/// same shape.
		/// </summary>
		List<string> GetListOfDeSelectedTailoringTags(string path);
		void SetListOfDeSelectedTailoringTags(string path, List<string> tailorRemoved);

		/// <summary>
		/// This method is used to save comments and a summary for a section.
		/// </summary>
		/// <param name="sPath">This is the path to the project.</param>
		/// <param name="comments">Comments to be saved</param>
		/// <param name="summary">Summary to be saved</param>
		bool SaveCommentsSummaryForSection(string sPath, string comments, string summary);

		/// <summary>
		/// This method is used to save a section specifier for a section.
		/// </summary>
		/// <param name="sPath">The path of the project.</param>
		/// <param name="sectionSpecifier">This is the new section specifier being applied.</param>
		bool SaveSectionSpecifier(string sPath, string sectionSpecifier);

        List<Section> GetChangeRequests(string path);

		/// <summary>
		/// The tuple holds a bool, two strings, then a WPF MessageBoxButton and MessageBoxImage, in
		/// that order.
		/// </summary>
		Tuple<bool, string, string, System.Windows.MessageBoxButton, System.Windows.MessageBoxImage> CheckSecMasterFormatforProj(SgmlLibWrapper psgmllib, string sSecToAdd,
					string sDestProjName, string sDestProjType, string sDestSecPath, bool bToProjectUsesCurrentMF);
	}
}
