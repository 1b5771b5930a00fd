using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SetupOptionsView.xaml
    /// </summary>
    public partial class SetupOptionsView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SetupOptionsView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
