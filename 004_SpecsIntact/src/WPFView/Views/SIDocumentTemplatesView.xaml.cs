using System.Windows;
using System.Windows.Controls;
using Lorvavex.Solveno.SIExplorer.WPFView.ViewModels;

namespace Lorvavex.Solveno.SIExplorer.WPFView.Views
{
    /// <summary>
    /// Interaction logic for SIDocumentTemplatesView.xaml
    /// </summary>
    public partial class SIDocumentTemplatesView : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SIDocumentTemplatesView()
        {
            // Must run before any selection event, because it creates the list whose handler below
            // casts DataContext to SIDocumentTemplatesViewModel.
            InitializeComponent();
        }

        // Hands the selected templates, however they were selected, to the view model.
        private void TemplateList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SIDocumentTemplatesViewModel)this.DataContext).SelectedItemsList.Execute(((ListBox)sender).SelectedItems);
        }
    }
}
