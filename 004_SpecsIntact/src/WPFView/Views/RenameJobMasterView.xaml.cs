using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for RenameJobMasterView.xaml
    /// </summary>
    public partial class RenameJobMasterView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RenameJobMasterView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
