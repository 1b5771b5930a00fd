using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SectionPrintProcessingView.xaml
    /// </summary>
    public partial class SectionPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SectionPrintProcessingView()
        {
            // Loads the XAML content, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
