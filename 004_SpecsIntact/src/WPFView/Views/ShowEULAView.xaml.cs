/*
 * Loads the agreement text into the rich text box when the window is built, and prints it each
 * time the view model's static PrintRTFEvent fires while the window is open.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for ShowEULAView.xaml: shows the usage agreement (SiEULA.rtf beside the program)
    /// and prints it when the view model raises ShowEULAViewModel.PrintRTFEvent.
    /// </summary>
    public partial class ShowEULAView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ShowEULAView()
        {
            InitializeComponent();

            // The file is looked for in the folder of the running assembly, not in the working
            // directory.
            string eulaPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Defaults.SIEULA);
            // When the file is absent, the box keeps whatever the XAML gave it and no error is
            // raised.
            if (File.Exists(eulaPath))
            {
                using (FileStream stream = File.OpenRead(eulaPath))
                {
                    new TextRange(this.eulaText.Document.ContentStart, this.eulaText.Document.ContentEnd).Load(stream, DataFormats.Rtf);
                }
            }

            ShowEULAViewModel.PrintRTFEvent += this.PrintEULA;
            // The event is static, so without this unsubscribe a closed window would stay
            // referenced and would still print on later events.
            this.Closed += (sender, e) => ShowEULAViewModel.PrintRTFEvent -= this.PrintEULA;
        }

        private void PrintEULA(object sender, StringEventArgs e)
        {
            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintDocument(((IDocumentPaginatorSource)this.eulaText.Document).DocumentPaginator, this.Title);
            }
        }
    }
}
