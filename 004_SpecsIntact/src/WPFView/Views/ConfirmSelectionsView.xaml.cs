using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ConfirmSelectionsView.xaml
    /// </summary>
    public partial class ConfirmSelectionsView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfirmSelectionsView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
