using System;
using System.Collections.Generic;

using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// This interface provides methods for retrieving treeview information for projects and masters.
    /// </summary>
    public interface ITreeViewRepository
    {
        /// <summary>
        /// Only treeType is required; every other parameter defaults to null.
        /// </summary>
        TreeItem GetTreeViewOfType(TreeViewType treeType, string omitSelectedItem = null, TreeItem jobitem = null, string jobFolderColor = null, string masterFolderColor = null, List<Master> lstMst = null, string sPrimaryMst = null);
		/// <summary>
		/// Returns the Project and its TreeItem together.
		/// </summary>
		Tuple<Project, TreeItem> GetSingleProjectTreeItem(TreeItem tiRoot, string sPath); 
    }
}
