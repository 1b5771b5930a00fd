using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for RestoreView.xaml
    /// </summary>
    public partial class RestoreView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RestoreView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
