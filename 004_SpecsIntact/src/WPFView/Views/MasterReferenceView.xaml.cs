using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for MasterReferenceView.xaml
    /// </summary>
    public partial class MasterReferenceView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MasterReferenceView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
