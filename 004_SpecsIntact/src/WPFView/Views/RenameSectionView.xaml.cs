using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for RenameSectionView.xaml
    /// </summary>
    public partial class RenameSectionView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RenameSectionView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
