using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SourceTemplateView.xaml
    /// </summary>
    public partial class SourceTemplateView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SourceTemplateView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
