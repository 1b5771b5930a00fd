using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SIDocumentTemplatesView.xaml
    /// </summary>
    public partial class SIDocumentTemplatesView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SIDocumentTemplatesView()
        {
            InitializeComponent();
        }
    }
}
