using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for JobMasterDuplicationView.xaml
    /// </summary>
    public partial class JobMasterDuplicationView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public JobMasterDuplicationView()
        {
            // Builds the window's controls from the XAML; named fields are null before this.
            InitializeComponent();
        }
    }
}
