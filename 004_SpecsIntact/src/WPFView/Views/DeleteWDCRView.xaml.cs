using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for DeleteWDCRView.xaml
    /// </summary>
    public partial class DeleteWDCRView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteWDCRView()
        {
            // Builds the controls declared in the XAML before the window appears.
            InitializeComponent();
        }
    }
}
