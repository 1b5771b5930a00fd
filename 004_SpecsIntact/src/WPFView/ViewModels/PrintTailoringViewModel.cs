/*
 * Holds the section tree items for a print tailoring view and exposes them through Sections with
 * change notification.
 */
using System.Collections.ObjectModel;
using Lorvavex.Solveno.SIExplorer.Common;
using Lorvavex.Solveno.SIExplorer.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView.ViewModels
{
    
    public class PrintTailoringViewModel : ViewModelBase
    {
        private ObservableCollection<TreeItem> sections;

        public PrintTailoringViewModel()
        {}

        public PrintTailoringViewModel(System.Collections.ObjectModel.ObservableCollection<TreeItem> sectionsFromDialog, string path)
        {
        }

        public ObservableCollection<TreeItem> Sections
        {
            get { return sections; }
            set
            {
                // Assigning the same collection instance again raises no notification; changes
                // inside the collection are reported by ObservableCollection itself.
                if (ReferenceEquals(sections, value))
                    return;
                sections = value;
                OnPropertyChanged(nameof(Sections));
            }
        }
    }
}
