using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectSpecifiersView.xaml
    /// </summary>
    public partial class ProjectSpecifiersView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectSpecifiersView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
