using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for CopyTemplateView.xaml
    /// </summary>
    public partial class CopyTemplateView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public CopyTemplateView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
