using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for NewSIDocTemplateView.xaml
    /// </summary>
    public partial class NewSIDocTemplateView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewSIDocTemplateView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
