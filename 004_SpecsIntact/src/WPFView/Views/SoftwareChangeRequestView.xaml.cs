using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SoftwareChangeRequestView.xaml
    /// </summary>
    public partial class SoftwareChangeRequestView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SoftwareChangeRequestView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
