using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectNewView.xaml
    /// </summary>
    public partial class ProjectNewView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectNewView()
        {
            // Builds the controls declared in the XAML before the window appears.
            InitializeComponent();
        }
    }
}
