/*
 * Holds a section's comment text and summary for binding. Each setter stores the value and raises
 * a change notification under the property's name with no equality check, so setting the same
 * value notifies again.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    public class SectionCommentsViewModel : ViewModelBase
    {
        #region Constructors

        public SectionCommentsViewModel()
        {
        }
        #endregion

        #region public string Comments
        private string comments;

        public string Comments
        {
            get { return comments; }
            set
            {
                comments = value;
                OnPropertyChanged("Comments");
            }
        }

        #endregion


        #region public string Summary
        private string summary;

        public string Summary
        {
            // A null summary reads back as an empty string, while Comments returns null as stored.
            get { return this.summary ?? string.Empty; }
            set
            {
                this.summary = value;
                OnPropertyChanged("Summary");
            }
        }

        public string LabelSummary
        {
            get
            {
                return "Section Summary";
            }
        }
        #endregion

    }

}
