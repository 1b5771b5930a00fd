using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for HeaderFooterPrintProcessingView.xaml
    /// </summary>
    public partial class HeaderFooterPrintProcessingView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HeaderFooterPrintProcessingView()
        {
            // Must come first, because the text boxes bound below are created here.
            InitializeComponent();
            // Header start accepts 2 to 6 and footer start 60 to 65. The DataContext is cast each
            // time the rule reports, so it must be a HeaderFooterPrintProcessingViewModel by then.
            RangeValidationRule.Bind(this.headerStart, "HeaderStartLineNumber", 2, 6, hasError => ((HeaderFooterPrintProcessingViewModel)this.DataContext).HasHeaderValidationError = hasError);
            RangeValidationRule.Bind(this.footerStart, "FooterStartLineNumber", 60, 65, hasError => ((HeaderFooterPrintProcessingViewModel)this.DataContext).HasFooterValidationError = hasError);
        }

        /// <summary>
        /// The text box of a part took the focus: the part the user types in becomes the chosen one.
        /// </summary>
        private void Part_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus that does not come from a text box directly inside a DockPanel gives null and
            // is ignored.
            DockPanel part = (e.OriginalSource as TextBox)?.Parent as DockPanel;
            if (part != null)
            {
                // Each part's DockPanel must hold its RadioButton at index 0.
                RadioButton choice = (RadioButton)part.Children[0];
                choice.IsChecked = true;
                // Setting IsChecked in code does not run the button's Command, so it is executed
                // here.
                choice.Command.Execute(choice.CommandParameter);
            }
        }

        /// <summary>
        /// Before Add or Remove: hands the view model the chosen part, as the user left its text, and the caret position in it.
        /// </summary>
        private void Variable_Click(object sender, RoutedEventArgs e)
        {
            // Throws if no part's radio button is checked. The part's text box must sit at index 1
            // of its DockPanel.
            RadioButton choice = this.parts.Children.OfType<DockPanel>().Select(p => (RadioButton)p.Children[0]).First(r => r.IsChecked == true);
            choice.Command.Execute(choice.CommandParameter);
            ((HeaderFooterPrintProcessingViewModel)this.DataContext).CurrentCursorPosition = ((TextBox)((DockPanel)choice.Parent).Children[1]).CaretIndex;
        }
    }
}
