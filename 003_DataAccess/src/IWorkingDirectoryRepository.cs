using System;
using System.Collections.Generic;
using System.Windows;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Extends IDisposable, so every instance should be disposed after use.
    /// </summary>
    public interface IWorkingDirectoryRepository : IDisposable
    {
        /// <summary>
        /// Gets the Workingdirectories from the working directory xml file and 
        /// maps them into a new Workingdirectory.
        /// </summary>
        List<WorkingDirectory> GetAll();

        /// <summary>
        /// The list is passed by ref and a list is returned as well, so the caller's list may be
        /// replaced.
        /// </summary>
        List<WorkingDirectory> CheckforUnavailableDirectories(ref List<WorkingDirectory> wdList);

        List<WorkingDirectory> CheckforAvailableDirectories(ref List<WorkingDirectory> wdList);

        /// <summary>
        /// Both lists are ref; bMentionDefault defaults to true.
        /// </summary>
        string GetUnavailableDirectoriesMsg(ref List<WorkingDirectory> wdLostList, ref List<WorkingDirectory> wdAllList, bool bMentionDefault = true);

        string GetNowAvailableDirectoriesMsg(ref List<WorkingDirectory> wdFoundList);

        List<WorkingDirectory> GetActive();

        WorkingDirectory GetDefault();

        string GetDefaultPath();

        int CountActive();

        /// <summary>
        /// By default the new directory is added as active and available.
        /// </summary>
        void AddNew(WorkingDirectory workingDirectory, bool isActive = true, bool isUnavailable = false);

        void Remove(WorkingDirectory workingDirectory);

        /// <summary>
        /// Saves all working directory changes 
        /// </summary>
        /// <param name="workingDirectoryList">List of working directories to be saved</param>
        void SaveChanges(List<WorkingDirectory> workingDirectoryList);

        /// <summary>
        /// Sets the default working directory by setting the flag.
        /// </summary>
        void SetDefault(WorkingDirectory workingDirectory);

		/// <summary>
		/// Separate from SetDefault, which takes the same WorkingDirectory argument.
		/// </summary>
		void SetDefaultUnavailable(WorkingDirectory workingDirectory);

		/// <summary>
		/// This method creates a new default working directory in My Documents/SI Explorer/WorkingDirectory if there are no working directories in the file.
		/// </summary>
		bool CreateNewDefaultWorkingDirectory();

		/// <summary>
		/// Takes a path, unlike CreateNewDefaultWorkingDirectory, which takes none.
		/// </summary>
		bool CreateNewWorkingDirectory(string path);

        string CheckIfNestedOrRoot(string workingDir);

        string CheckForOneDrive(string workingDir);
	}
}
