using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for RenameSIDocView.xaml
    /// </summary>
    public partial class RenameSIDocView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RenameSIDocView()
        {
            // Builds the controls declared in the XAML before the window appears.
            InitializeComponent();
        }
    }
}
