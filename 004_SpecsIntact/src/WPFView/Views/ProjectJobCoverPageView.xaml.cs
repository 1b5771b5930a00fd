using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectJobCoverPageView.xaml
    /// </summary>
    public partial class ProjectJobCoverPageView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectJobCoverPageView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
