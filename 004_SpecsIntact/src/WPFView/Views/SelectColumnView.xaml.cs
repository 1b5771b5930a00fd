using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SelectColumnView.xaml
    /// </summary>
    public partial class SelectColumnView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SelectColumnView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
