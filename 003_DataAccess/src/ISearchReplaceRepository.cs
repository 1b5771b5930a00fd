/*
 * Declares setting search keys in an ini file and exporting a collection of section search results
 * for a selected tree item to a file.
 */
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface ISearchReplaceRepository
    {
        void SetSearchKeys(string inifile, string searchTerm, string keytofind, string popKey);
        bool ExportSearch(System.Collections.ObjectModel.ObservableCollection<Section> results, TreeItem selectedTreeItem, string term, string fileName);
    }
}
