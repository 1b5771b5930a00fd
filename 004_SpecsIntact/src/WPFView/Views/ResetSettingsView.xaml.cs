using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ResetSettingsView.xaml
    /// </summary>
    public partial class ResetSettingsView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ResetSettingsView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
