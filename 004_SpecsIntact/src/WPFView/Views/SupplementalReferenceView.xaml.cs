using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SupplementalReferenceView.xaml
    /// </summary>
    public partial class SupplementalReferenceView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SupplementalReferenceView()
        {
            // Loads the XAML content, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
