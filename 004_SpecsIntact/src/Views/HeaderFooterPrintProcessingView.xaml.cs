using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for HeaderFooterPrintProcessingView.xaml
    /// </summary>
    public partial class HeaderFooterPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HeaderFooterPrintProcessingView()
        {
            InitializeComponent();
        }
    }
}
