using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for PrintProcessingView.xaml
    /// </summary>
    public partial class PrintProcessingView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrintProcessingView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
