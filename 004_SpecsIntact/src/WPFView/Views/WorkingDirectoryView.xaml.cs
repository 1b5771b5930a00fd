using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for WorkingDirectoryView.xaml
    /// </summary>
    public partial class WorkingDirectoryView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WorkingDirectoryView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
