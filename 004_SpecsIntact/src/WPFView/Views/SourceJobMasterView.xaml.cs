using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SourceJobMasterView.xaml
    /// </summary>
    public partial class SourceJobMasterView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SourceJobMasterView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
