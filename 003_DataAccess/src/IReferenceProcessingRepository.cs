/*
 * Declares access to the reference lists, optionally all of them, and the address lists as tree
 * items, plus a reconcile step that takes a project, an int flag and a list path and returns an
 * SIRetVal.
 */
using System.Collections.Generic;
using System.Windows;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public interface IReferenceProcessingRepository
    {
        List<TreeItem> GetAllReferenceLists(bool includeAll);
        List<TreeItem> GetAllAddressLists();
        SIRetVal ReconcileReferences(Project proj, int flag, string referenceListPath, string sDisplayTxt = "");
    }
}
