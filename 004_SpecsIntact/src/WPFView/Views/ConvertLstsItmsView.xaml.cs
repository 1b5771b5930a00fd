using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ConvertLstsItmsView.xaml
    /// </summary>
    public partial class ConvertLstsItmsView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConvertLstsItmsView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
