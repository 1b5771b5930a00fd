using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SectionPropertiesMainView.xaml
    /// </summary>
    public partial class SectionPropertiesMainView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SectionPropertiesMainView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
