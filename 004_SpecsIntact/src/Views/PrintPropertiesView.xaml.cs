using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for PrintPropertiesView.xaml
    /// </summary>
    public partial class PrintPropertiesView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrintPropertiesView()
        {
            InitializeComponent();
        }
    }
}
