using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for BackupSIDocView.xaml
    /// </summary>
    public partial class BackupSIDocView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BackupSIDocView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
