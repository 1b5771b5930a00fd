namespace Lorvavex.Solveno.SIExplorer.Data
{

    /// <summary>
    /// A SpecsIntact job
    /// </summary>
    public class Job : Project
    {

        #region Members

        // Review status names by ReviewStatusIndex; index 6 is the amendment level
        private static readonly string[] ReviewStatusNames = { string.Empty, "30%", "60%", "90%", "FINAL", "BID" };

        #endregion

        #region Public Properties and Fields

        private string contract;
        /// <summary>
        /// Contract number of the job
        /// </summary>
        public string Contract
        {
            get { return this.contract; }
            set
            {
                // Change notification fires only when the value differs; strings compare by value,
                // so assigning an equal string raises nothing.
                if (this.contract != value)
                {
                    this.contract = value;
                    this.RaisePropertyChanged("Contract");
                }
            }
        }

        private string location;
        /// <summary>
        /// Location of the job
        /// </summary>
        public string Location
        {
            get { return this.location; }
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    this.RaisePropertyChanged("Location");
                }
            }
        }

        private string source;
        /// <summary>
        /// Source (discipline) of the job
        /// </summary>
        public string Source
        {
            get { return this.source; }
            set
            {
                if (this.source != value)
                {
                    this.source = value;
                    this.RaisePropertyChanged("Source");
                }
            }
        }

        private string primaryMaster;
        /// <summary>
        /// Name of the master the job was created from
        /// </summary>
        public string PrimaryMaster
        {
            get { return this.primaryMaster; }
            set
            {
                if (this.primaryMaster != value)
                {
                    this.primaryMaster = value;
                    this.RaisePropertyChanged("PrimaryMaster");
                }
            }
        }

        private Master selectedMaster;
        /// <summary>
        /// Master chosen for a new job
        /// </summary>
        public Master SelectedMaster
        {
            get { return this.selectedMaster; }
            set
            {
                if (this.selectedMaster != value)
                {
                    this.selectedMaster = value;
                    this.RaisePropertyChanged("SelectedMaster");
                }
            }
        }

        private int reviewStatusIndex;
        /// <summary>
        /// Review status: 0 none, 1 30%, 2 60%, 3 90%, 4 final, 5 bid, 6 amendment
        /// </summary>
        public int ReviewStatusIndex
        {
            get { return this.reviewStatusIndex; }
            set
            {
                if (this.reviewStatusIndex != value)
                {
                    this.reviewStatusIndex = value;
                    this.RaisePropertyChanged("ReviewStatusIndex");
                    // JobStatus is computed from ReviewStatusIndex, so bindings to it are told of
                    // the change as well.
                    this.RaisePropertyChanged("JobStatus");
                }
            }
        }

        private string amendmentLevel;
        /// <summary>
        /// Amendment level, the review status when ReviewStatusIndex is 6
        /// </summary>
        public string AmendmentLevel
        {
            get { return this.amendmentLevel; }
            set
            {
                if (this.amendmentLevel != value)
                {
                    this.amendmentLevel = value;
                    this.RaisePropertyChanged("AmendmentLevel");
                    // JobStatus returns AmendmentLevel whenever the index falls outside
                    // ReviewStatusNames, so its change is raised here too.
                    this.RaisePropertyChanged("JobStatus");
                }
            }
        }

        private System.Nullable<System.DateTime> nextDueDate;
        /// <summary>
        /// Date the next review is due
        /// </summary>
        public System.Nullable<System.DateTime> NextDueDate
        {
            get { return this.nextDueDate; }
            set
            {
                if (this.nextDueDate != value)
                {
                    this.nextDueDate = value;
                    this.RaisePropertyChanged("NextDueDate");
                }
            }
        }

        private JobCycle[] jobCycleArray;
        /// <summary>
        /// Review cycles of the job schedule
        /// </summary>
        public JobCycle[] JobCycleArray
        {
            get { return this.jobCycleArray; }
            set
            {
                // Arrays compare by reference, so changing an element in place raises no
                // notification; only assigning a new array does.
                if (this.jobCycleArray != value)
                {
                    this.jobCycleArray = value;
                    this.RaisePropertyChanged("JobCycleArray");
                }
            }
        }

        private string coverPagePath;
        /// <summary>
        /// Cover page file, relative to the sections path
        /// </summary>
        public string CoverPagePath
        {
            get { return this.coverPagePath; }
            set
            {
                if (this.coverPagePath != value)
                {
                    this.coverPagePath = value;
                    this.RaisePropertyChanged("CoverPagePath");
                }
            }
        }

        private int hasCoverPage;
        /// <summary>
        /// 1 if the job has a cover page, otherwise 0
        /// </summary>
        public int HasCoverPage
        {
            get { return this.hasCoverPage; }
            set
            {
                if (this.hasCoverPage != value)
                {
                    this.hasCoverPage = value;
                    this.RaisePropertyChanged("HasCoverPage");
                }
            }
        }

        /// <summary>
        /// Review status of the job: the name of the review status, or the amendment level
        /// </summary>
        public string JobStatus
        {
            get
            {
                // Indexes 0 to 5 map to ReviewStatusNames: 0 gives an empty string and 4 gives
                // "FINAL". Index 6, and any other value out of range including negatives, gives
                // AmendmentLevel. When AmendmentLevel is null, the result is an empty string.
                if (this.ReviewStatusIndex >= 0 && this.ReviewStatusIndex < ReviewStatusNames.Length)
                {
                    return ReviewStatusNames[this.ReviewStatusIndex];
                }
                return this.AmendmentLevel ?? string.Empty;
            }
        }

        #endregion
    }
}
