using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ReferenceProcessingView.xaml
    /// </summary>
    public partial class ReferenceProcessingView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ReferenceProcessingView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
