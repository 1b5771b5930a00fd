namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Only five values exist; each alias equals one of them, so a comparison against any alias
    /// matches, and a switch takes one name per value.
    /// </summary>
    public enum TreeViewType
    {
        Masters = 0,
        Jobs = 1,
        Sections = 2,
        ProcessedFiles = 3,
        FindProjectResults = 4,
        JOBS = Jobs,                       // same as Jobs
        AllJobs = Jobs,                    // same as Jobs
        MASTERS = Masters,                 // same as Masters
        AllMasters = Masters,              // same as Masters
        JOB_SECTION = Sections,            // same as Sections: a project's divisions and sections
        AllDivisions = Sections,           // same as Sections
        Division = Sections,               // same as Sections
        PROCESSED_FILES = ProcessedFiles,  // same as ProcessedFiles: a project's file folders
        ResultsDoc = ProcessedFiles        // same as ProcessedFiles
    }
}
