using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectJobScheduleView.xaml
    /// </summary>
    public partial class ProjectJobScheduleView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectJobScheduleView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
