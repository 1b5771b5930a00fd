using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for PdfPubPrintProcessingView.xaml
    /// </summary>
    public partial class PdfPubPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PdfPubPrintProcessingView()
        {
            // Creates this control's XAML content. Named elements stay null until it has run.
            InitializeComponent();
        }
    }
}
