/*
 * Collects a project's displayable properties as ProjectProperty entries grouped into General,
 * Specifiers, Options, Comments and Schedule categories. Unlike the job variant, most Add methods
 * take raw values and build the entries themselves, turning flags into display text and giving
 * each division and each job cycle its own numbered id. Each Add method fills only its own group,
 * so they can be called in any order, and anything not yet added stays null.
 */
namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class ProjectProperties
    {

        public ProjectProperties()
        {

        }

        // General
        public ProjectProperty JobName { get; set; }
        public ProjectProperty DateCreated { get; set; }
        public ProjectProperty Title { get; set; }
        public ProjectProperty Contract { get; set; }
        public ProjectProperty Location { get; set; }
        public ProjectProperty Source { get; set; }
        public ProjectProperty Version { get; set; }
        public ProjectProperty Path { get; set; }
        public ProjectProperty PrimaryMaster { get; set; }

        //Options
        public ProjectProperty UnitOfMeasure { get; set;}
        public ProjectProperty UseRevisions { get; set; }
        public ProjectProperty CSIMasterFormat { get; set; }
        public ProjectProperty FormatForSections { get; set; }
        public ProjectProperty Comments { get; set; }

        //Schedule
        public ProjectProperty ReviewStatus { get; set; }
        public ProjectProperty Amendment { get; set; }
        public ProjectProperty Level { get; set; }
        public ProjectProperty NextDueDate { get; set; }
        public ProjectProperty JobCycleTitle { get; set; }
        public ProjectProperty SectionsManagedRemotely { get; set; }
        public ProjectProperty RemoteLocation { get; set; }

        public ProjectProperty[] JobCycleArray { get; set; }

        //Grouped Projects Properties
        public ProjectProperty[] GeneralProperties { get; set; }
        public ProjectProperty[] SpecifiersProperties { get; set; }
        public ProjectProperty[] OptionsProperties { get; set; }
        public ProjectProperty[] CommentsProperties { get; set; }
        public ProjectProperty[] ScheduleProperties { get; set; }

        public ProjectProperty Usd { get; set; }

        /************METHODS*************/
        public void AddSpecifiersProperties(string[] specifiers)
        {
            // A null array throws at Length, and an empty one gives an empty array. Ids are padded
            // to two digits below ten: i = 3 gives id specifier03 and name Division 03, while i =
            // 12 gives specifier12 and Division 12. Each call rebuilds the array, replacing any
            // earlier one.
            int count = specifiers.Length;
            this.SpecifiersProperties = new ProjectProperty[count];
            for (int i = 0; i < count; i++)
            {
                string divName, speci;
                if (i < 10)
                {
                    divName = "Division 0" + i.ToString();
                    speci = "specifier0" + i.ToString();
                }
                else
                {
                    divName = "Division " + i.ToString();
                    speci = "specifier" + i.ToString();
                }
                this.SpecifiersProperties[i] = new ProjectProperty(speci, divName, specifiers[i], "Specifiers");
            }
        }

        public void AddOptionsProperties(string strUnit, string strUseRevision, bool csiFormat, bool isAlphanumeric, string strSectionsManagedRemotely, string remoteLocation)
        {
            // The four string options are stored as given, with no conversion or check of their
            // text.
            this.UnitOfMeasure = new ProjectProperty("unit", "Unit", strUnit, "Options");
            this.UseRevisions = new ProjectProperty("useRevision", "Use Revisions", strUseRevision, "Options");
            this.SectionsManagedRemotely = new ProjectProperty("sectionsManagedRemotely", "Sections Managed Remotely", strSectionsManagedRemotely, "Options");
            this.RemoteLocation = new ProjectProperty("remoteLocation", "Remote Location", remoteLocation, "Options");

            string csiFormatString;
            // The flag becomes display text: true gives "current", false gives the fixed
            // alternative string.
            if (csiFormat)
            {
                csiFormatString = "current";
            }
            else
            {
                csiFormatString = "1995";
            }
            this.CSIMasterFormat = new ProjectProperty("csiFormat", "CSI Format", csiFormatString, "Options");

            string formatString;
            // true gives "Alphanumeric", false gives "Numeric".
            if (isAlphanumeric)
            {
                formatString = "Alphanumeric";
            }
            else
            {
                formatString = "Numeric";
            }
            this.FormatForSections = new ProjectProperty("formatSections", "Paragraph Format for Sections", formatString, "Options");
        }

        public void AddCommentsProperties(string comments)
        {
            this.Comments = new ProjectProperty("comments", "Comments", comments, "Comments");
        }

        public void AddScheduleProperties(string reviewStatus, string nextDueDate, JobCycle[] jobCycleArr)
        {
            this.ReviewStatus = new ProjectProperty("reviewStatus", "Review Status", reviewStatus, "Schedule");
            this.NextDueDate = new ProjectProperty("nextDueDate", "Next Due Date", nextDueDate, "Schedule");
            // JobCycleTitle has an empty value and serves as the heading entry above the cycle
            // list.
            this.JobCycleTitle = new ProjectProperty("jobCycle", "Job Cycle", string.Empty, "Schedule");

            int count = jobCycleArr.Length;
            // There is one slot per input cycle, but slots for cycles whose Operator is null or
            // empty stay null, so readers must skip nulls; three cycles with the middle operator
            // blank give entry, null, entry.
            this.JobCycleArray = new ProjectProperty[count];
            for (int i = 0; i < count; i++)
            {
                string cycleId = "jobCycle" + i.ToString();
                string cycleName = "-";
                JobCycle cycle = jobCycleArr[i];
                // Every cycle gets the same display name "-" and a multi-line value listing
                // operator, percentage, the received, due and delivered dates, and hours, ending
                // in a blank line; the text is built before the Operator check.
                string cycleValue = "Operator: " + cycle.Operator + "\n Percentage: " + cycle.Percentage + "\n Received: " + cycle.DateReceived.ToString() + "\n Due: " + cycle.DateDue.ToString() + "\n Delivered: " + cycle.DateDelivered.ToString() + "\n Hours: " + cycle.Hours.ToString() + "\n\n";
                if (cycle.Operator != null && cycle.Operator != string.Empty)
                {
                    this.JobCycleArray[i] = new ProjectProperty(cycleId, cycleName, cycleValue, "Schedule");
                }
            }
        }

        /// <summary>
        /// Virtual with an empty body, so on this class the grouped arrays are left as they are; a
        /// derived class can override it.
        /// </summary>
        public virtual void GroupAllProperties()
        {
        }
    }
}
