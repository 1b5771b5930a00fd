using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for NewSectionTemplateView.xaml
    /// </summary>
    public partial class NewSectionTemplateView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NewSectionTemplateView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
