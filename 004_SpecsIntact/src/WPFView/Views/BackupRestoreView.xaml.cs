using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for BackupRestoreView.xaml
    /// </summary>
    public partial class BackupRestoreView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BackupRestoreView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
