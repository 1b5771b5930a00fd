using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for NewUserView.xaml
    /// </summary>
    public partial class NewUserView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewUserView()
        {
            // Builds the controls declared in the XAML before the window appears.
            InitializeComponent();
        }
    }
}
