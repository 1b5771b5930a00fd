using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for AddSectionsMainView.xaml
    /// </summary>
    public partial class AddSectionsMainView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddSectionsMainView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
