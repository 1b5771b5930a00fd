using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectGeneralView.xaml
    /// </summary>
    public partial class ProjectGeneralView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectGeneralView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
