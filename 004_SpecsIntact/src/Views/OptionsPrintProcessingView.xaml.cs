using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for OptionsPrintProcessingView.xaml
    /// </summary>
    public partial class OptionsPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OptionsPrintProcessingView()
        {
            InitializeComponent();
        }
    }
}
