using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for AboutBoxView.xaml
    /// </summary>
    public partial class AboutBoxView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AboutBoxView()
        {
            // Builds the controls declared in the XAML before the window appears.
            InitializeComponent();
        }
    }
}
