using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ReconciliationReferenceProcView.xaml
    /// </summary>
    public partial class ReconciliationReferenceProcView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReconciliationReferenceProcView()
        {
            // Creates this control's XAML content. Named elements stay null until it has run.
            InitializeComponent();
        }
    }
}
