using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for TailorSectionsView.xaml
    /// </summary>
    public partial class TailorSectionsView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TailorSectionsView()
        {
            // Builds the window from its XAML; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
