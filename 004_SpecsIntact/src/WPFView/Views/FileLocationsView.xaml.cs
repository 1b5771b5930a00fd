using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for FileLocationsView.xaml
    /// </summary>
    public partial class FileLocationsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileLocationsView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
