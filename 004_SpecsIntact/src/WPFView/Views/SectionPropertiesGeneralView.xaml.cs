using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SectionPropertiesGeneralView.xaml
    /// </summary>
    public partial class SectionPropertiesGeneralView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SectionPropertiesGeneralView()
        {
            // Loads the XAML content, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
