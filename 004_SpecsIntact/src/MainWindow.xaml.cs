using System.Windows;

namespace Lorvavex.Solveno.SIExplorer
{
    /// <summary>
    /// The main window of SpecsIntact Explorer: the tree of jobs and masters and their sections.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Members

        private static MainWindow instance;

        #endregion

        /// <summary>
        /// Creates the main window.
        /// </summary>
        public MainWindow()
        {
            instance = this;

            this.InitializeComponent();

            // DataContext: MainWindowViewModel. Its files are not built yet (the NotYetBuilt list of
            // SpecsIntact.csproj); once they are, set it here:
            // this.DataContext = new WPFView.ViewModels.MainWindowViewModel();
        }

        #region Public Methods

        /// <summary>
        /// Returns the main window.
        /// </summary>
        public static MainWindow GetInstance()
        {
            return instance;
        }

        #endregion
    }
}
