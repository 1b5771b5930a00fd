/*
 * Ties each of the three page-number boxes of the print options to a range check from 1 to 65535,
 * and each box reports its error state to its own flag on the view model.
 */
using System.Windows.Controls;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for OptionsPrintProcessingView.xaml
    /// </summary>
    public partial class OptionsPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OptionsPrintProcessingView()
        {
            InitializeComponent();
            // Each callback casts DataContext when it runs, not here, so the view model may be set
            // after construction but must by then be an OptionsPrintProcessingViewModel, or the
            // cast throws.
            RangeValidationRule.Bind(this.fromPage, "FromPageNumber", 1, 65535, hasError => ((OptionsPrintProcessingViewModel)this.DataContext).HasFromPageValidationError = hasError);
            RangeValidationRule.Bind(this.toPage, "ToPageNumber", 1, 65535, hasError => ((OptionsPrintProcessingViewModel)this.DataContext).HasToPageValidationError = hasError);
            RangeValidationRule.Bind(this.startingPage, "StartingPageNumber", 1, 65535, hasError => ((OptionsPrintProcessingViewModel)this.DataContext).HasStartingPageValidationError = hasError);
        }
    }
}
