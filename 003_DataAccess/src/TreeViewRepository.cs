using Microsoft.VisualBasic.FileIO;
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Retrieving items for the data source
    /// </summary>
    public class TreeViewRepository : ITreeViewRepository
    {
        #region Variables
        /// <summary>
        /// First throws if a key is missing, and field initializers run in every constructor. Both
        /// keys must exist in Defaults.DefaultIconColors before any repository is created.
        /// </summary>
        private string jobColor = Defaults.DefaultIconColors.Where(y => y.Key == "JobFoldersRGB").First().Value;
        private string masterColor = Defaults.DefaultIconColors.Where(y => y.Key == "MasterFoldersRGB").First().Value;
        private const string StringEmpty = "";
        private string caller { get; set; }

        #endregion

        /// <summary>
        /// GetTreeViewOfType
        /// </summary>
        /// <param name="treeType">whether tree of Jobs or Masters</param>
        /// <param name="omitSelectedItem"> whether to remove an item from list.  Use case: for copy TO dialog when copying from a job we don't want to see the job we are copying out of.  Vice versa holds true for masters.</param>
        /// <param name="jobitem">if not null only add folders</param>
        /// <param name="jobFolderColor">Specs color to set Job tree view folders</param>
        /// <param name="masterFolderColor">Specs color to set Masters tree view folders</param>
        /// <param name="lstMst"> list of files</param>
        /// <param name="sPrimaryMst">primary master path</param>
        /// <returns>TreeItem containing all Jobs/Masters in the system</returns>
        public TreeItem GetTreeViewOfType(Common.TreeViewType treeType, string omitSelectedItem = null, TreeItem jobitem = null, string jobFolderColor = null, string masterFolderColor = null, List<Master> lstMst = null, string sPrimaryMst = null)
        {
            // The override is stored in the field, so it also applies to later calls on this
            // instance that pass no colour.
            if (jobFolderColor != null)
            {
                jobColor = jobFolderColor;
            }

            if (masterFolderColor != null)
            {
                masterColor = masterFolderColor;
            }

            // This records the type that declares the method calling this one. CreateJobNode
            // chooses its children by this name. Calling through another helper changes the name
            // and so changes the tree that is built.
            caller = new StackFrame(1).GetMethod().DeclaringType.Name;
            TreeItem retval = new TreeItem();
            Job tJob = new Job();
            switch (treeType)
            {
                case Common.TreeViewType.JOBS:
                    retval = GetTreeofJobs(omitSelectedItem);
                    // The search results folder is added after GetTreeofJobs has sorted the
                    // children, so it stays at the end.
                    if (jobitem != null && jobitem.HasFoundFilesFolder)
                    {
                        JobRepository f = new JobRepository();
                        retval.Children.Add(f.GetSearchResultsFolder(jobitem, jobColor));
                    }
                    break;
                case Common.TreeViewType.MASTERS:
                    retval = GetTreeofMasters(omitSelectedItem, lstMst, sPrimaryMst);
                    if (jobitem != null && jobitem.HasFoundFilesFolder)
                    {
                        MasterRepository f = new MasterRepository();
                        retval.Children.Add(f.GetSearchResultsFolder(jobitem, masterColor));
                    }
                    break;
                case Common.TreeViewType.JOB_SECTION:
                    // JOB_SECTION and PROCESSED_FILES read jobitem directly, so a non-null jobitem
                    // is required for these tree types.
                    tJob.Name = jobitem.Name;
                    tJob.Path = jobitem.Path;               // isolate tree to just this job and all it's issues/revisions, etc.
                    retval.Children = AddSectionsSubTree(jobitem.BaseType, jobitem.Path, tJob, jobitem);
                    break;
                case Common.TreeViewType.PROCESSED_FILES:
                    // For a master, tJob stays an empty Job. AddProcessedFiles then looks the
                    // master up by jobitem.Name instead.
                    if (jobitem.BaseType == "Job")
                    {
                        JobRepository f = new JobRepository();
                        tJob = f.GetByNameandPath(jobitem.Name, jobitem.Path, true);
                    }

                    // The returned list is the same instance stored in jobitem.Children, so both
                    // trees share it.
                    retval.Children = AddProcessedFiles(jobitem.BaseType, jobitem.Path, tJob, jobitem);
                    break;
                default:
                    break;
            }

            return retval;
        }

        /// <summary>
        /// GetSingleProjectTreeItem to refresh for update of a single job or master
        /// </summary>
        /// <param name="tiRoot">existing root</param>
        /// <param name="sPath">single job or master path</param>
        ///  <returns>pair of updated Project and updated treeItem</returns> 
        public Tuple<Project, TreeItem> GetSingleProjectTreeItem(TreeItem tiRoot, string sPath)
        {
            TreeItem tiJobOrMaster = null;
            Job job = null;
            Master master = null;
            // The type is decided from the path alone, ignoring case. For example,
            // "C:\Data\Jobs\J1" is a job. Any path without "\jobs" is read as a master.
            bool isJob = sPath.ToLower().Contains(@"\jobs");
            try
            {

                if (isJob)
                {
                    JobRepository jrepo = new JobRepository();
                    job = jrepo.GetByPath(sPath, true); 
                    tiJobOrMaster = CreateJobNode(tiRoot, "Job", job.Path, job.Name, job.Title,
                        job.CSIFormatCurrent, false, job.CreateDate, job.MainSpecifier, job.IsLoaded, job.Contract, job.Location, job.JobStatus);
                }
                else
                {
                    MasterRepository mrepo = new MasterRepository();
                    master = mrepo.GetMasterByPath(sPath);
                    tiJobOrMaster = CreateJobNode(tiRoot, "Master", master.Path, master.Name, master.Title,
                        master.CSIFormatCurrent, master.IsDefaultMaster, master.CreateDate, master.MainSpecifier, master.IsLoaded, master.Version, "", "");
                }

                tiRoot.Children.Add(tiJobOrMaster);
                tiRoot.HasChildren = tiRoot.Children.Count < 0 ? false : true;
                // Only a level-0 "Result Files" item is taken out, so it can go back after the
                // name sort and stay last.
                var existingResultsFolder = tiRoot.Children.FirstOrDefault(x => x.Name == "Result Files" && x.ItemLevel == 0);
                if (existingResultsFolder != null)
                { 
                     tiRoot.Children.Remove(existingResultsFolder);
                }

                tiRoot.Children = tiRoot.Children.OrderBy(x => x.Name).ToList();
                if (existingResultsFolder != null)
                { 
                    tiRoot.Children.Add(existingResultsFolder);
                    tiRoot.Children = tiRoot.Children.ToList();
               }
                
            }
            catch (Exception x)
            {
                // On failure the pair can hold null for the project, the node, or both. The root
                // may already hold the new node.
                ErrorLog.LogException(x);
            }

            return new Tuple<Project, TreeItem>(isJob ? (Project)job : (Project)master, tiJobOrMaster);
        }

        /// <summary>
        /// Create Division Node For SourceJobMaster
        /// </summary>
        /// <param name="job">Job to build on</param>
        /// <param name="d">divisions to build</param>
        /// <param name="sections">sections to build</param>
        /// ///  <param name="basetype">Job or Master?</param>
        /// <returns>TreeItem of job to build on</returns>
        private TreeItem CreateDivisionNode(TreeItem job, Division d, List<Section> sections, string basetype, bool bCSIFormatCurrent)
        {
            job.CSIFormatCurrent = bCSIFormatCurrent;
            DivisionRepository drepo = new DivisionRepository();
            TreeItem childNode = new TreeItem();
            List<TreeItem> sectionsNode = new List<TreeItem>();
            foreach (Section sec in sections)
            {
                if (drepo.GetDivisionNumber(sec.Name) == d.DivisionNumber)
                {
                    childNode = new TreeItem()
                    {
                        IsCbx3State = true,
                        ItemLevel = 2,
                        ItemLevelName = "Division",
                        Name = d.DivisionName,
                        Path = job.Path,
                        Title = string.Empty,
                        Parent = job,
                        SectionsPath = job.Path + ((basetype == "Job") ? "\\pulldata" : string.Empty),
                        HasChildren = true,
                        BaseType = basetype,
                        IsChecked = false,
                        Visibility = "Visible",
                        ImageColor = this.GetFolderColor(basetype),
                        SingleFolderVisible = "Visible",
                        MultFolderVisible = "Collapsed",
                        IsLoaded = true
                    };
                    TreeItem sectionChildrenNode = new TreeItem()
                    {
                        Parent = childNode,
                        Name = sec.Name,
                        Title = sec.Title,
                        Path = job.Path,
                        ItemLevelName = "Section",
                        ItemLevel = 3,
                        IsCbx3State = false,
                        BaseType = basetype,
                        HasChildren = false,
                        Action = string.Empty,
                        Source = basetype.ToLower() == "job" ? sec.Source : job.Name,
                        ModifiedOn = sec.ModifiedOn,
                        SectionsPath = job.Path + ((basetype == "Job") ? "\\pulldata" : string.Empty),
                        Visibility = "Visible",
                        IsLoaded = true
                    };
                    sectionsNode.Add(sectionChildrenNode);
                }
            }

            // Sections sort by number as text within the division.
            sectionsNode = sectionsNode.OrderBy(x => x.Name).ToList();
            childNode.Children = sectionsNode;
            childNode.HasChildren = sectionsNode.Count < 0 ? false : true;

            if (childNode.HasChildren)
            {
                // A single section gets a wording without a count.
                if (childNode.Children.Count == 1)
                {
                    childNode.ToolTip = "Check the box to select/deselect the section in this division";
                }
                else
                {
                    childNode.ToolTip = string.Format("Check the box to select/deselect the {0} sections in this division", childNode.Children.Count);
                }
            }

            return childNode;
        }

        /// <summary>
        /// CreateJobNode
        /// </summary>
        /// <param name="masterTreeItem">parent</param>
        /// <param name="basetype">is job or master</param>
        /// <param name="path">full path to job or master</param>
        /// <param name="name">job or master name</param>
        /// <param name="title">job or master title</param>
        /// <param name="csiFormat">is csi or sicom format?</param>
        /// <param name="isDefaultMaster">if master is the default used</param>
        /// <param name="date">date job or master created</param>
        /// <param name="specifier">main specifier of the job or master, else null</param>
        /// <param name="isLoaded">whether the job or master is loaded</param>
        /// <param name="contract">job contract or master version</param>
        /// <param name="location">job location</param>
        /// <param name="jobstatus">job status</param>
        /// <returns>a single TreeItem node</returns>
        private TreeItem CreateJobNode(TreeItem masterTreeItem, string basetype, string path, string name, string title, bool csiFormat, bool isDefaultMaster = false, DateTime? date = null, string specifier = null, bool isLoaded = true, string contract = "", string location = "", string jobstatus = "")
        {
            TreeItem retval = new TreeItem()
            {
                IsCbx3State = true,
                ItemLevel = 1,
                ItemLevelName = basetype,
                Name = name,
                Path = path,
                Title = title,
                Parent = masterTreeItem,
                ProjectName = name,
                ProjectType = basetype,
                SectionsPath = path + ((basetype == "Job") ? "\\pulldata" : string.Empty),
                BaseType = basetype,
                Visibility = "Visible",
                ImageColor = this.GetFolderColor(basetype),
                SingleFolderVisible = "Visible",
                MultFolderVisible = "Collapsed",
                ChildrenLoaded = true,
                CSIFormatCurrent = csiFormat,
                ViewModelCalledFrom = caller,
                IsNodeSelected = (name == @"ANEWJOB") ? true : false,
                CreateDate = date,
                MainSpecifier = specifier,
                Contract = contract,
                Location = location,
                JobStatus = jobstatus,
                ParentName = masterTreeItem.Name,
                IsLoaded = isLoaded,
            };
            // The main window gets a placeholder child so the expander shows, and loads the real
            // children later. The source dialog expands and fills only the primary master. Every
            // other caller gets a node without children.
            switch (caller)
            {
                case "MainWindowViewModel":
                    retval.Children = CreateDummy();
                    retval.ChildrenLoaded = false;
                    break;
                case "SourceJobMasterViewModel":
                    retval.IsNodeExpanded = isDefaultMaster;
                    retval.IsNodeSelected = isDefaultMaster;
                    // Until the node is expanded, the placeholder stands in for the divisions.
                    List<TreeItem> lstChildNodes = CreateDummy();

                    retval.ToolTip = "Expand to see the available divisions";
                    retval.ChildrenLoaded = false;
                    if (isDefaultMaster) // don't waste user's time count how many sections the job or master has
                    {
                        lstChildNodes.Clear();
                        Job j = new Job();
                        j.Name = name;
                        j.Path = path;
                        lstChildNodes = AddSectionsSubTree(basetype, path, j, retval);
                        retval.ChildrenLoaded = true;
                    }

                    lstChildNodes = lstChildNodes.OrderBy(x => x.Name).ToList();
                    retval.Children = lstChildNodes;
                    retval.HasChildren = lstChildNodes.Count < 0 ? false : true;
                    if (retval.ChildrenLoaded)
                    {
                        if (lstChildNodes.Count == 1)
                        {
                            retval.ToolTip = string.Format("Check the box to select/deselect the sections within the division", lstChildNodes.Count);
                        }
                        else
                        {
                            retval.ToolTip = string.Format("Check the box to select/deselect the {0} divisions and all their sections.", lstChildNodes.Count);
                        }
                    }
                    break;
                default:
                    break;
            }
            
            return retval;
        }


        /// <summary>
        /// CreateTopNode
        /// </summary>
        /// <param name="basetype">Job or Master</param>
        /// <returns>to be populated TreeNode</returns>
        private TreeItem CreateTopNode(string basetype)
        {
            return new TreeItem()
            {
                Name = basetype,
                BaseType = basetype,
                Children = new List<TreeItem>(),
                CheckboxVisible = false,
                ItemLevelName = "Header",
                ItemLevel = 0,
                IsNodeExpanded = true,
                IsNodeSelected = false,
                Visibility = "Visible",
                ImageColor = this.GetFolderColor(basetype),
                IsRootNode = true,
                SingleFolderVisible = "Collapsed",
                MultFolderVisible = "Visible",
                ParentName = basetype,
                ChildrenLoaded = true,
                ViewModelCalledFrom = caller
            };
        }

        /// <summary>
        /// retrieve all job file system entries in all active working directories
        /// </summary>
        /// <param name="omitSelectedItem"> do not show an item other than root in this list</param>
        /// <returns>SpecsIntact Job tree or null</returns>
        private TreeItem GetTreeofJobs(string omitSelectedItem = null)
        {
            // Jobs come from every active working directory. Omitting matches by name only, so
            // same-named jobs in different directories are all left out.
            var wdList = new WorkingDirectoryRepository().GetAll().Where(y => y.IsActive == true);
            var jobrepo = new JobRepository();
            TreeItem retval = CreateTopNode("Jobs");
            foreach (WorkingDirectory dir in wdList)
            {
                foreach (Job job in jobrepo.GetAll(dir.Path))
                {
                    if (omitSelectedItem == null || job.Name != omitSelectedItem)
                    {
                        retval.Children.Add(CreateJobNode(retval, "Job", job.Path, job.Name, job.Title, job.CSIFormatCurrent, false, job.CreateDate, job.MainSpecifier,job.IsLoaded, job.Contract, job.Location, job.JobStatus));
                        retval.HasChildren = retval.Children.Count < 0 ? false: true;
                    }
                }
            }
            retval.Children = retval.Children.OrderBy(x => x.Name).ToList();
            var wdrepo = new WorkingDirectoryRepository();
            // The header's path is the default working directory, wherever the listed jobs
            // actually live.
            retval.Path = wdrepo.GetDefaultPath();
            return retval;
        }

        /// <summary>
        /// retrieve all master file system entries in the default working directory
        /// </summary>
        /// <param name="omitSelectedItem"> do not show an item other than root in this list</param>
        /// <param name="lstMst">optional list of Masters to add to tree</param>
        /// <param name="sPrimaryMst">optional default Master to bold in tree</param>
        /// <returns> SpecsIntact Master tree</returns>
        private TreeItem GetTreeofMasters(string omitSelectedItem = null, List<Master> lstMst = null, string sPrimaryMst = null)
        {
            var mastrepo = new MasterRepository();
            // An empty list is treated like null, and every master is loaded.
            if (lstMst == null || lstMst.Count() == 0)
            {
                lstMst = mastrepo.GetAll();
            }

            TreeItem retval = CreateTopNode("Masters");

            lstMst = lstMst.OrderBy(x => x.Name).ToList();

            // Without a usable primary name, each master's own default flag picks the primary. For
            // example, an sPrimaryMst of "M2" that is not in the list falls back to
            // IsDefaultMaster.
            bool bUseDefaultMaster = string.IsNullOrEmpty(sPrimaryMst) || lstMst.FirstOrDefault(x => x.Name == sPrimaryMst) == null;

            bool bIsPrimaryMaster = false;

            foreach (Master mstr in lstMst)
            {
                if (omitSelectedItem == null || mstr.Name != omitSelectedItem)
                {
                    // This flag makes the source dialog expand, select and fill that master right
                    // away.
                    bIsPrimaryMaster = bUseDefaultMaster ? mstr.IsDefaultMaster : (mstr.Name == sPrimaryMst);
                    retval.Children.Add(CreateJobNode(retval, "Master", mstr.Path, mstr.Name, mstr.Title, mstr.CSIFormatCurrent, bIsPrimaryMaster, mstr.CreateDate, mstr.MainSpecifier, mstr.IsLoaded, mstr.Version, "", ""));
                    retval.HasChildren = retval.Children.Count < 0 ? false : true;
                }
            }

            retval.Children.OrderBy(x => x.Name).ToList();

            WorkingDirectoryRepository wdrepo = new WorkingDirectoryRepository();
            retval.Path = wdrepo.GetDefaultPath();
            return retval;
        }

        /// <summary>
        /// retrieve color for master or job
        /// </summary>
        /// <param name="basetype">Job or null</param>
        /// <returns>master folder color or job folder color</returns>
        private string GetFolderColor(string basetype)
        {
            // Any type starting with "job", ignoring case, gets the job colour, for example "Jobs"
            // or "Job". Everything else gets the master colour. A null basetype throws.
            return basetype.ToLower().StartsWith("job") ? jobColor : masterColor;
        }

        /// <summary>
        /// AddSectionsSubTree to discover sections in a job or master pulldata folder
        /// </summary>
        ///  <param name="basetype">Job or Master?</param>
        ///  <param name="path">full path to job or master</param>
        /// <param name="proj">job or master to add sections from</param>
        /// <param name="jobItem">job or master to start tree view</param>
        /// <returns>retval of job sections</returns>
        private List<TreeItem> AddSectionsSubTree(string basetype, string path, Project proj, TreeItem jobItem)
        {
            List<TreeItem> lstSectionTreeItems = new List<TreeItem>();
            try
            {
                List<Section> lstSections = new List<Section>();
                // Only an exact "Job" reads sections from the job. Any other value, including
                // "job", takes the master branch.
                if (basetype == "Job")
                {
                    JobRepository jrepo = new JobRepository();
                    Job aJob = jrepo.GetByNameandPath(proj.Name, proj.Path, true);
                    jobItem.CSIFormatCurrent = aJob.CSIFormatCurrent;
                    lstSections = aJob.Sections;
                }
                else
                {
                    bool scip = false;
                    MasterRepository mrepo = new MasterRepository();
                    Master m = mrepo.GetMaster(proj.Name);
                    jobItem.CSIFormatCurrent = m.CSIFormatCurrent;
                    SectionRepository secrepo = new SectionRepository();
                    // A master's sections come from the pull table in its folder. The scip flag
                    // returned here is not used further.
                    lstSections = secrepo.GetPullTbl(path, ref scip, 0);
                }

                DivisionRepository drepo = new DivisionRepository();
                List<Division> lstDivisions = drepo.GetAllDivisions(lstSections, true, true);
                
                foreach (Division dv in lstDivisions)
                {
                    // Each division node receives all sections and keeps those whose division
                    // number matches its own.
                    lstSectionTreeItems.Add(CreateDivisionNode(jobItem, dv, lstSections, basetype, jobItem.CSIFormatCurrent));
                }

                lstSectionTreeItems =  lstSectionTreeItems.OrderBy(x => x.Name).ToList();
             }
            catch (System.Exception exception)
            {
                // On failure the method returns whatever division nodes were built before the
                // error, possibly none.
                ErrorLog.LogException(exception);
            }

            return lstSectionTreeItems;
        }

        /// <summary>
        /// create dummy node to allow expander arrow to show
        /// </summary>
        /// <returns> list containing dummy node</returns>
        private List<TreeItem> CreateDummy()
        {
            List<TreeItem> retval = new List<TreeItem>();
            TreeItem dummy = new TreeItem();
            dummy.ViewModelCalledFrom = caller;
            // The placeholder is only a marker for the expander. It has no path, level or type,
            // and is replaced once the real children load.
            dummy.Name = "dummy";
            retval.Add(dummy);
            return retval;
        }

        /// <summary>
        /// AddProcessedFiles communications in source job dialog
        /// </summary>
        /// <param name="basetype">in job or out master?</param>
        /// <param name="path">where is job or master?</param>
        /// <param name="job">job or master to add childnodes from</param>
        /// <param name="jobItem">this job or master's treeitem</param>
        /// <returns>retval of processed files (pdf & codes, etc.)</returns>
        private List<TreeItem> AddProcessedFiles(string basetype, string path, Job job, TreeItem jobItem)
        {
            List<TreeItem> retval = new List<TreeItem>();
            List<TreeItem> childlist = new List<TreeItem>();

            if (basetype == "Job")
            {
                JobRepository repo = new JobRepository();
                childlist = repo.GetSubFolders(job, jobItem, jobColor, false);
            }
            else
            {
                MasterRepository repo = new MasterRepository();
                Master master = repo.GetMaster(jobItem.Name);
                childlist = repo.GetSubFolders(master, jobItem, masterColor, false);
            }

            childlist = childlist.OrderBy(x => x.Name).ToList();
            // This replaces the project's children and marks them loaded, so a later expansion
            // does not reload them.
            jobItem.Children = childlist;
            jobItem.HasChildren = childlist.Count < 0 ? false : true;
            jobItem.ChildrenLoaded = true;
            retval.Add(jobItem);

            // The caller receives jobItem's own list, not a copy.
            return jobItem.Children;
        }
    }
}
