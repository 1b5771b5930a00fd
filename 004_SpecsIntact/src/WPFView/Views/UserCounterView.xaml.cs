using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for UserCounterView.xaml
    /// </summary>
    public partial class UserCounterView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UserCounterView()
        {
            // Builds the window from its XAML; named controls appear here.
            InitializeComponent();
        }
    }
}
