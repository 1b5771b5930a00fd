using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for OtherDocPrintProcessingView.xaml
    /// </summary>
    public partial class OtherDocPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OtherDocPrintProcessingView()
        {
            // Creates this control's XAML content. Named elements stay null until it has run.
            InitializeComponent();
        }
    }
}
