using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ReleaseProcessingView.xaml
    /// </summary>
    public partial class ReleaseProcessingView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReleaseProcessingView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
