using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ProjectOptionsView.xaml
    /// </summary>
    public partial class ProjectOptionsView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProjectOptionsView()
        {
            // Creates this control's XAML content; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
