/*
 * Converts between the program's data types (TreeItem, Master, Job, Section, Template, Project and
 * JOB_OTL_RECORD), mostly by reflection. Each reflective converter walks the public properties of
 * the source's runtime type and copies every non-null value into the same-named writable property
 * of a freshly created target. A few names are skipped or renamed per conversion, and the Project
 * and JOB_OTL_RECORD converters map fields by hand instead. The list converters call the
 * single-item ones in order.
 */
using Lorvavex.Solveno.SIExplorer.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    public static class DataExtensions
    {
        /// <summary>
        /// Works on any object: properties with no same-named, writable TreeItem property are
        /// ignored, and null values are skipped so the TreeItem keeps its defaults. A value whose
        /// type cannot be assigned makes SetValue throw; that exception is logged and the loop
        /// moves on to the next property. Reference-type values are assigned as they are, so the
        /// TreeItem shares those objects with the source. A null obj throws before the loop,
        /// outside the try.
        /// </summary>
        public static TreeItem ToTreeitem(this Object obj)
        {
            var treeitem = new TreeItem();

            foreach (var objPpt in obj.GetType().GetProperties())
            {
                var objPptName = objPpt.Name;

                if (objPptName == "EditorNonSectionSwitches") continue;
               

                try
                {
                    // Looking the property up again by name on the runtime type throws if the name
                    // is ambiguous, for example when a derived type hides a base property; that
                    // exception also lands in the catch.
                    var objValue = obj.GetType().GetProperty(objPptName).GetValue(obj, null);
                    var treeitemPpt = typeof(TreeItem).GetProperty(objPptName);
                    if (treeitemPpt == null || objValue == null || !treeitemPpt.CanWrite) continue;
                    treeitemPpt.SetValue(treeitem, objValue, null);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return treeitem;
        }

        public static Master ToMaster(this TreeItem obj)
        {
            var master = new Master();

            foreach (var objPpt in obj.GetType().GetProperties())
            {
                var objPptName = objPpt.Name;

                // Children is left out, so the Master receives none of the tree node's child
                // items.
                if (objPptName == "Children") continue;


                try
                {
                    var objValue = obj.GetType().GetProperty(objPptName).GetValue(obj, null);
                    var masterPpt = typeof(Master).GetProperty(objPptName);
                    if (masterPpt == null || objValue == null || !masterPpt.CanWrite) continue;
                    masterPpt.SetValue(master, objValue, null);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return master;
        }

        public static Job ToJob(this TreeItem obj)
        {
            var job = new Job();

            foreach (var objPpt in obj.GetType().GetProperties())
            {
                var objPptName = objPpt.Name;

                if (objPptName == "Children") continue;


                try
                {
                    var objValue = obj.GetType().GetProperty(objPptName).GetValue(obj, null);
                    var jobPpt = typeof(Job).GetProperty(objPptName);
                    if (jobPpt == null || objValue == null || !jobPpt.CanWrite) continue;
                    jobPpt.SetValue(job, objValue, null);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return job;
        }


        public static Section ToSection(this TreeItem obj)
        {
            var section = new Section();

            foreach (var objPpt in obj.GetType().GetProperties())
            {
                var objPptName = objPpt.Name;

                if (objPptName == "Children") continue;
                if (objPptName == "ContextMenuName") continue;


                try
                {
                    var objValue = obj.GetType().GetProperty(objPptName).GetValue(obj, null);
                    var sectionPpt = typeof(Section).GetProperty(objPptName);
                    // GetSetMethod() returns only a public setter, so properties whose setter is
                    // private or internal are skipped here even though CanWrite is true for them.
                    if (sectionPpt == null || objValue == null || sectionPpt.GetSetMethod() == null || !sectionPpt.CanWrite || !objPpt.CanRead) continue;
                    sectionPpt.SetValue(section, objValue, null);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            return section;
        }


        public static Section ToSection(this Template obj)
        {
            var section = new Section();

            foreach (var objPpt in obj.GetType().GetProperties())
            {
                var objPptName = objPpt.Name;
           
                try
                {
                    var objValue = obj.GetType().GetProperty(objPptName).GetValue(obj, null);
                    var sectionPpt = typeof(Section).GetProperty(objPptName);
                    if (sectionPpt == null || objValue == null || sectionPpt.GetSetMethod() == null || !sectionPpt.CanWrite || !objPpt.CanRead) continue;
                    sectionPpt.SetValue(section, objValue, null);
                }
                catch (Exception ex)
                {
                    ErrorLog.LogException(ex);
                }
            }

            // Assigned after the copy loop, so the template's Path overrides any Source value
            // copied by name.
            section.Source = obj.Path;

            return section;
        }

        public static Section ToSection(this Project project)
        {
            var sec = new Section();
            
            sec.Name = project.Name;
            sec.IsReadOnly = false;
            sec.Type = SectionTypes.None;

            // Example: a path of C:\Specs\Jobs\Job1 gives PreparingActivity C:\Specs. With no
            // \Jobs\ segment, or with that segment at the very start, IndexOf yields -1 or 0 and
            // the whole path is used. The match ignores case under the current culture.
            int jobIdx = project.Path.IndexOf("\\Jobs\\", StringComparison.CurrentCultureIgnoreCase);
            sec.PreparingActivity = jobIdx > 0 ? project.Path.Substring(0, jobIdx) : project.Path;

            sec.Specifier = project.MainSpecifier;
            sec.SectionColor = project.ProjectIconColor;

            sec.FolderVisible = "Visible";
            sec.FileVisible = "Hidden";

            sec.Title = project.Title;
            // Left unset when CreateDate is null; otherwise it is formatted as a short date in the
            // current culture, so the text varies with machine settings.
            if (project.CreateDate != null) sec.SectionDate = ((DateTime)project.CreateDate).ToShortDateString();

            // IsJob is tested first, so a project flagged as both job and master gets the job
            // mapping; a project that is neither gets no Division.
            if (project.IsJob)
            {
                sec.Division = project.DisplayContract;
                sec.ModifiedOn = project.DisplayLocation;
                sec.DisplayStatus = project.DisplayJobStatus;
            }
            else if (project.IsMaster)
            {
                sec.Division = project.DisplayContract;
            }
       
            return sec;
        }

        public static Section ToSection(this JOB_OTL_RECORD jobOtlRecord)
        {
            // Hand-mapped: only these six members are set, and every record becomes an editable
            // Normal section.
            return new Section
            {
                Name = jobOtlRecord.Section,
                Title = jobOtlRecord.Title,
                Status = jobOtlRecord.Status,
                Source =  jobOtlRecord.Source,
                IsReadOnly = false,
                Type = SectionTypes.Normal
            };
        }


        /// <summary>
        /// Each call builds a new collection in the source order; an empty input gives an empty
        /// collection.
        /// </summary>
        public static ObservableCollection<Section> ToSections(this ObservableCollection<Project> projects)
        {
            var sections = new ObservableCollection<Section>();

            foreach (var project in projects)
            {
                sections.Add(project.ToSection());
            }

            return sections;
        }

        public static List<Section> ToSections(this List<JOB_OTL_RECORD> jobOutline)
        {
            var sections = new List<Section>();

            foreach (var jobOtlRecord in jobOutline)
            {
                sections.Add(jobOtlRecord.ToSection());
            }

            return sections;
        }

        public static List<Section> ToSections(this List<TreeItem> treeItemList)
        {
            var sectionList = new List<Section>();

            foreach (var item in treeItemList)
            {
                sectionList.Add(item.ToSection());
            }

            return sectionList;
        }

        /// <summary>
        /// Unlike the other reflection converters, this one has no try/catch, so a getter that
        /// throws or a type mismatch in SetValue aborts the whole conversion with an exception.
        /// </summary>
        public static Project ToProject(this Object obj)
        {
            var proj = new Project();

            foreach (var objPpt in obj.GetType().GetProperties().ToList())
            {
                var objPptName = objPpt.Name;

                if (objPptName == "EditorNonSectionSwitches") continue;


                var objValue = obj.GetType().GetProperty(objPptName).GetValue(obj, null);

                // The value has already been read under the source name and only the target name
                // changes, so a source Contract property is written to Project.DisplayContract,
                // and likewise for Location and JobStatus.
                if (objPptName == "Location" || objPptName == "Contract" || objPptName == "JobStatus")
                    objPptName = "Display" + objPptName;

                var projectPpt = typeof(Project).GetProperty(objPptName);
                if (projectPpt == null || objValue == null || !projectPpt.CanWrite) continue;
                projectPpt.SetValue(proj, objValue, null);

            }
            return proj;
        }

        


    }
}
