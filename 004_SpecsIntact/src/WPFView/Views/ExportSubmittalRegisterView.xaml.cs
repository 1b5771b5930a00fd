using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ExportSubmittalRegisterView.xaml
    /// </summary>
    public partial class ExportSubmittalRegisterView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExportSubmittalRegisterView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
