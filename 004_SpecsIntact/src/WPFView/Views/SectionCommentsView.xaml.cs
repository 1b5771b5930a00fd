using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SectionCommentsView.xaml
    /// </summary>
    public partial class SectionCommentsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SectionCommentsView()
        {
            // Loads the XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
