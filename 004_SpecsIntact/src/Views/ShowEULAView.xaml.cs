using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ShowEULAView.xaml
    /// </summary>
    public partial class ShowEULAView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ShowEULAView()
        {
            InitializeComponent();
        }
    }
}
