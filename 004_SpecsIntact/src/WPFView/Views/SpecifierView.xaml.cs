using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SpecifierView.xaml
    /// </summary>
    public partial class SpecifierView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SpecifierView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
