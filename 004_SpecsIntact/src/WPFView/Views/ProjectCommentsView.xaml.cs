using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectCommentsView.xaml
    /// </summary>
    public partial class ProjectCommentsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectCommentsView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
