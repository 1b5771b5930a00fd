using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for BackupMasterView.xaml
    /// </summary>
    public partial class BackupMasterView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BackupMasterView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
