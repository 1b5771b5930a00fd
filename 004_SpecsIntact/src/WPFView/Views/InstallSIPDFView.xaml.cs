using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for InstallSIPDFView.xaml
    /// </summary>
    public partial class InstallSIPDFView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InstallSIPDFView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
