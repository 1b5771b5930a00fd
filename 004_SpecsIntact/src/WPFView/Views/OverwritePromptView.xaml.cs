using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for OverwritePromptView.xaml
    /// </summary>
    public partial class OverwritePromptView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OverwritePromptView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
