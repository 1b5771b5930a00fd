using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ApplicationSettingsView.xaml
    /// </summary>
    public partial class ApplicationSettingsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationSettingsView()
        {
            // Creates the controls declared in the XAML; must run before anything uses them.
            InitializeComponent();
        }
    }
}
