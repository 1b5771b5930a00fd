using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for WordPrintProcessingView.xaml
    /// </summary>
    public partial class WordPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WordPrintProcessingView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
