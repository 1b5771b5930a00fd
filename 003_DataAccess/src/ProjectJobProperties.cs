/*
 * Holds a job's properties as ProjectProperty entries, each with an id, a display name, a value
 * and a category. General values arrive either as ready-made ProjectProperty objects, through the
 * matching constructor or AddGeneralProperties, or as raw strings that the string constructor
 * wraps with fixed ids and display names in the "General" category. Specifier and option entries
 * are set separately through AddSpecifiersProperties and AddOptionsProperties, so they stay null
 * until those are called.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class ProjectJobProperties
    {
        /// <summary>
        /// Leaves every entry null; callers fill the groups through the Add methods.
        /// </summary>
        public ProjectJobProperties()
        {

        }

        /// <summary>
        /// Takes the general entries as given and stores the references; the specifier and option
        /// entries remain null.
        /// </summary>
        public ProjectJobProperties(ProjectProperty jobName, ProjectProperty dateCreated, ProjectProperty title, ProjectProperty contract, ProjectProperty location, ProjectProperty specifier, ProjectProperty source, ProjectProperty path, ProjectProperty primaryMaster, ProjectProperty usd)
        {
            this.JobName = jobName;
            this.DateCreated = dateCreated;
            this.Title = title;
            this.Contract = contract;
            this.Location = location;
            this.Specifier = specifier;
            this.Source = source;
            this.Path = path;
            this.PrimaryMaster = primaryMaster;
            this.Usd = usd;
        }

        /// <summary>
        /// Each string becomes the value of a new "General" entry with a camel-case id and a
        /// readable display name, for example strTitle gives id title and name Title; a null string
        /// becomes a null value, not a missing entry.
        /// </summary>
        public ProjectJobProperties(string strJobName, string strDateCreated, string strTitle, string strContract, string strLocation, string strSpecifier, string strSource, string strPath, string strPrimaryMaster, string strUSD)
        {
            this.JobName = new ProjectProperty("jobName", "Job name", strJobName, "General");
            this.DateCreated = new ProjectProperty("dateCreated", "Date created", strDateCreated, "General");
            this.Title = new ProjectProperty("title", "Title", strTitle, "General");
            this.Contract = new ProjectProperty("contract", "Contract", strContract, "General");
            this.Location = new ProjectProperty("location", "Location", strLocation, "General");
            this.Specifier = new ProjectProperty("specifier", "Specifier", strSpecifier, "General");
            this.Source = new ProjectProperty("source", "Source", strSource, "General");
            this.Path = new ProjectProperty("path", "Path", strPath, "General");
            this.PrimaryMaster = new ProjectProperty("primaryMaster", "Primary Master", strPrimaryMaster, "General");
            this.Usd = new ProjectProperty("usd", "USD", strUSD, "General");
        }

        // General
        public ProjectProperty JobName { get; set; }
        public ProjectProperty DateCreated { get; set; }
        public ProjectProperty Title { get; set; }
        public ProjectProperty Contract { get; set; }
        public ProjectProperty Location { get; set; }
        public ProjectProperty Specifier { get; set; }
        public ProjectProperty Source { get; set; }
        public ProjectProperty Path { get; set; }
        public ProjectProperty PrimaryMaster { get; set; }
        //Specifiers
        public ProjectProperty Specifier00 { get; set; }
        public ProjectProperty Specifier01 { get; set; }
        //Options
        public ProjectProperty UnitOfMeasure { get; set;}
        public ProjectProperty UseRevisions { get; set; }
        public ProjectProperty CSIMasterFormat { get; set; }
        public ProjectProperty FormatForSections { get; set; }
        public ProjectProperty SectionsManagedRemotely { get; set; }
        public ProjectProperty RemoteLocation { get; set; }

        // Managment
        public ProjectProperty Usd { get; set; }


        /************METHODS*************/
        public void AddGeneralProperties(ProjectProperty jobName, ProjectProperty dateCreated, ProjectProperty title, ProjectProperty contract, ProjectProperty location, ProjectProperty specifier, ProjectProperty source, ProjectProperty path, ProjectProperty primaryMaster, ProjectProperty usd)
        {
            // Replaces all ten general entries at once, Usd included; passing null for any
            // argument clears that entry.
            this.JobName = jobName;
            this.DateCreated = dateCreated;
            this.Title = title;
            this.Contract = contract;
            this.Location = location;
            this.Specifier = specifier;
            this.Source = source;
            this.Path = path;
            this.PrimaryMaster = primaryMaster;
            this.Usd = usd;
        }

        /// <summary>
        /// Only two specifier slots exist here, so specifiers beyond Specifier00 and Specifier01
        /// cannot be held by this class.
        /// </summary>
        public void AddSpecifiersProperties(ProjectProperty speci00, ProjectProperty speci01)
        {
            this.Specifier00 = speci00;
            this.Specifier01 = speci01;
        }

        /// <summary>
        /// Stores the six option entries as given, with no check of their category or value.
        /// </summary>
        public void AddOptionsProperties(ProjectProperty unit, ProjectProperty useRevision, ProjectProperty csiFormat, ProjectProperty formatSections, ProjectProperty sectionsManagedRemotely, ProjectProperty remoteLocation)
        {
            this.UnitOfMeasure = unit;
            this.UseRevisions = useRevision;
            this.CSIMasterFormat = csiFormat;
            this.FormatForSections = formatSections;
            this.SectionsManagedRemotely = sectionsManagedRemotely;
            this.RemoteLocation = remoteLocation;
        }

        public void AddCommentsProperties()
        {

        }

        public void AddScheduleProperties()
        {

        }
    }
}
