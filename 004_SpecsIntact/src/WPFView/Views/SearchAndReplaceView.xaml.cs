using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SearchAndReplaceView.xaml
    /// </summary>
    public partial class SearchAndReplaceView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SearchAndReplaceView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
