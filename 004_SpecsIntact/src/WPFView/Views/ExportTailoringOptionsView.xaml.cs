using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ExportTailoringOptionsView.xaml
    /// </summary>
    public partial class ExportTailoringOptionsView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExportTailoringOptionsView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
