/*
 * Builds a job's properties for the print properties report and sorts them into the groups kept by
 * the ProjectProperties base. The nine-argument constructor makes each general property from a
 * key, a label, the given value and the group "General". The options, comments and schedule
 * properties are not set here. GroupAllProperties copies the current references into the group
 * arrays, so it must run after every property is set. It must run again after any property is
 * replaced.
 */
using System.Linq;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Properties of a job, grouped for the print properties report
    /// </summary>
    public class JobProperties : ProjectProperties
    {
        // Constructors
        /// <summary>
        /// Create empty job properties
        /// </summary>
        public JobProperties()
        {
        }

        /// <summary>
        /// Create the general properties of a job
        /// </summary>
        public JobProperties(string strJobName, string strDateCreated, string strTitle, string strContract,
            string strLocation, string strSource, string strPath, string strPrimaryMaster, string strUSD)
        {
            // Argument order is key, label shown in the report, value, then group. For example,
            // strJobName "ABC" gives key "jobName", label "Job name", value "ABC".
            this.JobName = new ProjectProperty("jobName", "Job name", strJobName, "General");
            this.DateCreated = new ProjectProperty("dateCreated", "Date created", strDateCreated, "General");
            this.Title = new ProjectProperty("title", "Title", strTitle, "General");
            this.Contract = new ProjectProperty("contract", "Contract", strContract, "General");
            this.Location = new ProjectProperty("location", "Location", strLocation, "General");
            this.Source = new ProjectProperty("source", "Source", strSource, "General");
            this.Path = new ProjectProperty("path", "Path", strPath, "General");
            this.PrimaryMaster = new ProjectProperty("primaryMaster", "Primary Master", strPrimaryMaster, "General");
            this.Usd = new ProjectProperty("usd", "USD", strUSD, "General");
        }

        // Methods
        /// <summary>
        /// Put the properties into their groups
        /// </summary>
        public override void GroupAllProperties()
        {
            // The array holds the references as they are at this call. A property left unset goes
            // in as a null element.
            this.GeneralProperties = new[]
            {
                this.JobName, this.DateCreated, this.Title, this.Contract, this.Location, this.Source, this.Path,
                this.PrimaryMaster, this.Usd
            };
            // The options are never set by this class, so they come from the base or a caller.
            this.OptionsProperties = new[]
            {
                this.UnitOfMeasure, this.UseRevisions, this.CSIMasterFormat, this.FormatForSections,
                this.SectionsManagedRemotely, this.RemoteLocation
            };
            this.CommentsProperties = new[] {this.Comments};

            // AddScheduleProperties leaves cycles without an operator empty
            this.ScheduleProperties = new[] {this.ReviewStatus, this.NextDueDate, this.JobCycleTitle}
                .Concat(this.JobCycleArray.Where(cycle => cycle != null))
                .ToArray();
        }
    }
}
