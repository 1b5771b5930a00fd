/*
 * Fills a ProjectProperties set for a master. The constructor wraps seven strings as
 * ProjectProperty objects in the General category. GroupAllProperties then arranges them, together
 * with option and comment properties, into the groups the base class exposes.
 */
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class MasterProperties : ProjectProperties
    {
        // Constructors
        public MasterProperties()
        {
        }

        /// <summary>
        /// Each ProjectProperty receives a key, a display label, the given value and a category;
        /// the parameterless constructor does not create these objects.
        /// </summary>
        public MasterProperties(string strJobName, string strDateCreated, string strTitle, string strSource,
            string strVersion, string strPath, string strUSD)
        {
            JobName = new ProjectProperty("jobName", "Job name", strJobName, "General");
            DateCreated = new ProjectProperty("dateCreated", "Date created", strDateCreated, "General");
            Title = new ProjectProperty("title", "Title", strTitle, "General");
            Source = new ProjectProperty("source", "Source", strSource, "General");
            Version = new ProjectProperty("version", "Version", strVersion, "General");
            Path = new ProjectProperty("path", "Path", strPath, "General");
            Usd = new ProjectProperty("usd", "USD", strUSD, "General");
        }

        // Methods
        public override void GroupAllProperties()
        {
            GeneralProperties = new[]
            {
                JobName, DateCreated, Title, Source, Version, Path, Usd
            };
            OptionsProperties = new[]
            {
                UnitOfMeasure, UseRevisions, CSIMasterFormat, FormatForSections,
                SectionsManagedRemotely, RemoteLocation
            };
            CommentsProperties = new[] {Comments};
            // Schedules get an empty array rather than null, so code that iterates the groups
            // needs no null check for this one.
            ScheduleProperties = new ProjectProperty[0];
        }
    }
}
