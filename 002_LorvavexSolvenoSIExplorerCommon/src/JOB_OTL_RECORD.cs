using System;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// One line of a job's outline (job.otl): a section, its title, where it came from and its status.
    /// </summary>
    [Serializable]
    public struct JOB_OTL_RECORD
    {
        /// <summary>
        /// The default record has Status JOR_STATUS_UNKNOWN (0) and null Source, Section and Title.
        /// </summary>
        public JobOtlRecordType Status;
        public string Source;
        public string Section;
        public string Title;
    }
}
