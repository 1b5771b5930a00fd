/*
 * Holds the schedule data edited for a job: five JobCycle rows, a next due date and a review
 * status. The status is chosen from a fixed list of keys 0 to 5 plus key 6, whose text carries an
 * amendment value. The constructor loads empty defaults, and LoadReviewStatus then applies a
 * stored key and amendment. AmendmentLevel is a text view of the key-6 entry. ValidateData checks
 * the row lengths and reports every violation before it returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class ProjectJobScheduleViewModel : ViewModelBase
    {
        DateTime? nextDueDate;
        JobCycle[] jobCycle;

        /// <summary>
        /// Template list that is never modified. Key 6 has empty text and stands in for the
        /// amendment entry.
        /// </summary>
        List<KeyValuePair<int, string>> reviewStatusList = new List<KeyValuePair<int, string>>
                                                           {
                                                               new KeyValuePair<int, string>(0, "NONE"),
                                                               new KeyValuePair<int, string>(1, "30%"),
                                                               new KeyValuePair<int, string>(2, "60%"),
                                                               new KeyValuePair<int, string>(3, "90%"),
                                                               new KeyValuePair<int, string>(4, "FINAL"),
                                                               new KeyValuePair<int, string>(5, "BID"),
                                                               new KeyValuePair<int, string>(6, string.Empty)
                                                           };
        KeyValuePair<int, string> selectedReviewStatus;

        /// <summary>
        /// Initializes a new instance of the ProjectJobScheduleViewModel class.
        /// </summary>
        public ProjectJobScheduleViewModel()
        {
            this.LoadSchedule();
        }

        public string AmendmentLevel
        {
            get
            {
                // The text is returned only when key 6 is selected. Any other status reads as
                // empty.
                return this.SelectedReviewStatus.Key != 6
                    ? string.Empty
                    : this.SelectedReviewStatus.Value;
            }

            set
            {
                // Null or empty input is ignored. Any other value replaces the selection with a
                // new key-6 entry, but it is not added to ReviewStatusList.
                if (!string.IsNullOrEmpty(value))
                {
                    if (this.SelectedReviewStatus.Value != value)
                    {
                        this.SelectedReviewStatus = new KeyValuePair<int, string>(6, value);
                        this.OnPropertyChanged("AmendmentLevel");
                    }
                }
            }
        }       

        public DateTime? NextDueDate
        {
            get
            {
                return this.nextDueDate;
            }

            set
            {
                if (this.nextDueDate != value)
                {
                    this.nextDueDate = value;
                    this.OnPropertyChanged("NextDueDate");
                }
            }
        }

        public JobCycle[] JobCycleArray
        {
            get
            {
                return this.jobCycle;
            }

            set
            {
                if (this.jobCycle != value)
                {
                    this.jobCycle = value;
                    this.OnPropertyChanged("JobCycleArray");
                }
            }
        }

        public ObservableCollection<KeyValuePair<int, string>> ReviewStatusList { get; set; }

        public KeyValuePair<int, string> SelectedReviewStatus
        {
            get
            {
                return this.selectedReviewStatus;
            }

            set
            {
                // Rejects a pair whose text is null, such as a default KeyValuePair from
                // FirstOrDefault, so the previous selection stays. Otherwise a change in either
                // the key or the text counts as a change.
                if (value.Value != null)
                {
                    if ((this.selectedReviewStatus.Key != value.Key) || (this.selectedReviewStatus.Value != value.Value))
                    {
                        this.selectedReviewStatus = value;
                        this.OnPropertyChanged("SelectedReviewStatus");
                    }
                }
            }
        }

        // Load Job Schedule, Due dates, dates received, hours, operators, review status
        private void LoadSchedule()
        {
            // Load job cycle
            this.JobCycleArray = new JobCycle[]
            {
                new JobCycle { Operator = string.Empty, Percentage = string.Empty, Hours = string.Empty, DateDelivered = null, DateDue = null, DateReceived = null },
                new JobCycle { Operator = string.Empty, Percentage = string.Empty, Hours = string.Empty, DateDelivered = null, DateDue = null, DateReceived = null },
                new JobCycle { Operator = string.Empty, Percentage = string.Empty, Hours = string.Empty, DateDelivered = null, DateDue = null, DateReceived = null },
                new JobCycle { Operator = string.Empty, Percentage = string.Empty, Hours = string.Empty, DateDelivered = null, DateDue = null, DateReceived = null },
                new JobCycle { Operator = string.Empty, Percentage = string.Empty, Hours = string.Empty, DateDelivered = null, DateDue = null, DateReceived = null }
            };

            // The five rows above have empty strings rather than null, which ValidateData relies
            // on when it reads Length.
            this.NextDueDate = null;

            // The bound collection is a copy, so the key-6 swaps in LoadReviewStatus leave the
            // template list intact.
            this.ReviewStatusList = new ObservableCollection<KeyValuePair<int, string>>(this.reviewStatusList);
            // The default selection is key 0, "NONE".
            this.SelectedReviewStatus = this.ReviewStatusList.First();
        }

        public void LoadReviewStatus(int currentIndex, string currentAmendment)
        {
            // Sets defalut value to NONE
            KeyValuePair<int, string> replace = this.reviewStatusList.First();

            // Keys 1 to 5 select their fixed entry. Key 6 with a non-empty amendment builds a new
            // entry. Anything else, including key 6 with no text, keeps NONE.
            if (currentIndex > 0 && currentIndex < 6)
            {
                replace = this.reviewStatusList.Where(y => y.Key == currentIndex).FirstOrDefault();
            }
            else if (currentIndex == 6 && !string.IsNullOrEmpty(currentAmendment))
            {
                // Creates an Amend statement with one of the alphabetical letters.
                replace = new KeyValuePair<int, string>(currentIndex, currentAmendment);

                // Removes existing A or B or C, ... cycle.
                KeyValuePair<int, string> obskey = this.reviewStatusList.First(y => y.Key == 6);
                // obskey always comes from the template list, so only the empty-text key-6 entry
                // can be removed here. The new entry is then appended at the end. For example, (6,
                // "B") replaces (6, "").
                this.ReviewStatusList.Remove(obskey);

                // Adds the cycle
                this.ReviewStatusList.Add(replace);
            }

            this.SelectedReviewStatus = replace;
        }

        /// <summary>
         /// Valida input detail
         /// </summary>
         /// <param name="listMsgs">This passes am err message to display</param>
         /// <returns></returns>
         public bool ValidateData(out List<Msg> listMsgs)
         {
             // Row numbers in the messages start at 1. Operator, Percentage and Hours are limited
             // to 21, 4 and 5 characters, and each row can add up to three messages. The method
             // returns true only when no messages were added.
             bool flag = false;
             listMsgs = new List<Msg>();

             int count = 0;
             foreach (JobCycle item in this.JobCycleArray)
             {
                 count++;
                 if (item.Operator.Length > 21)
                 {
                     listMsgs.Add(new Msg(string.Format("Operator for Line #{0} cannot be more than 21 characters", count), MsgCategory.Exclamation));
                 }
 
                 if (item.Percentage.Length > 4)
                 {
                    listMsgs.Add(new Msg(string.Format("Percentage for Line #{0} cannot be more than 4 characters", count), MsgCategory.Exclamation));
                 }

                 if (item.Hours.Length > 5)
                 {
                     listMsgs.Add(new Msg(string.Format("Hours for Line #{0} cannot be more than 5 characters", count), MsgCategory.Exclamation));
                 }
             }

             if (listMsgs.Count == 0)
             {
                 flag = true;
             }
 
             return flag;
         }
    }
}
