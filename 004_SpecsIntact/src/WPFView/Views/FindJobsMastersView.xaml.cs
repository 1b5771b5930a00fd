using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for FindJobsMastersView.xaml
    /// </summary>
    public partial class FindJobsMastersView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FindJobsMastersView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
