using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ReportsPrintProcessingView.xaml
    /// </summary>
    public partial class ReportsPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReportsPrintProcessingView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
