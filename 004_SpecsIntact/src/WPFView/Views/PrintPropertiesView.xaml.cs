using System.Windows;
using System.Windows.Controls;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for PrintPropertiesView.xaml: shows the report of a Job's or Master's properties
    /// and prints it.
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

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            // ShowDialog returns false or null on cancel or close, and then nothing prints.
            if (printDialog.ShowDialog() == true)
            {
                // Prints the report element as it is laid out; the window title becomes the job
                // description.
                printDialog.PrintVisual(this.report, this.Title);
            }
        }
    }
}
