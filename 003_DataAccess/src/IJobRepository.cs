using System.Collections.Generic;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Reads, creates, changes and deletes jobs.
    /// </summary>
    public interface IJobRepository
    {
        /// <summary>
        /// Gets the jobs of a working directory.
        /// </summary>
        List<Job> GetAll(string workingDirectory);

        /// <summary>
        /// Gets a job by its name and path.
        /// </summary>
        Job GetByNameandPath(string name, string path, bool bReadSections = true);

        /// <summary>
        /// Gets a job by its path.
        /// </summary>
        Job GetByPath(string sPath, bool bReadSections = true);

        /// <summary>
        /// Creates the folders and files of a new job.
        /// </summary>
        void CreateNewJob(Job job);

        /// <summary>
        /// Saves the header files and properties of an existing job.
        /// </summary>
        void SaveExistingJob(Job job);

        /// <summary>
        /// True when the job's folder exists in the working directory.
        /// </summary>
        bool JobExists(string workDirPath, string jobName);

        /// <summary>
        /// Saves the job's status.
        /// </summary>
        void UpdateJobStatus(Job job);

        /// <summary>
        /// Fills the job's title, contract, source and specifier from its header and returns the header.
        /// </summary>
        JOB_HDR_RECORD FillJobHeaderInfo(ref Job job, string jobName = null, string jobPath = null);

        /// <summary>
        /// Brings the job outline in line with the pull table.
        /// </summary>
        bool ProcessJobPullTableAndOutline(Project selectedJob);

        /// <summary>
        /// Reads the job outline (job.otl) of a sections folder.
        /// </summary>
        List<JOB_OTL_RECORD> ReadJobOutline(string path);

        /// <summary>
        /// Adds sections to a job; returns the submittals met.
        /// </summary>
        List<TreeItem> AddSections(List<TreeItem> sections, string path, string basetype);

        /// <summary>
        /// Adds restored sections to the job outline.
        /// </summary>
        void AddSectionstoJobOutline(List<Section> sections, string path);

        /// <summary>
        /// Removes sections from the job's pull table and outline.
        /// </summary>
        void RemoveSections(Job job, List<Section> selectedSections);

        /// <summary>
        /// Deletes a job's folder.
        /// </summary>
        bool DeleteJob(Job job);

        /// <summary>
        /// Copies a template into the project's sections folder.
        /// </summary>
        bool AddTemplateToJob(Template template, Project project);

        /// <summary>
        /// Changes the folder of the job's published (pdf or word) files.
        /// </summary>
        bool ChangeFolderLocation(Project jobOrMaster, string targetLocation, string fileExtention, bool moveExtingFiles);
    }
}
