/*
 * Builds the lists of reference and address sources shown as tree items, and hands reference
 * reconciliation to a print-processing wrapper. Both list methods walk every master from
 * MasterRepository, sorted by name. Each master becomes a TreeItem whose Path has a fixed file
 * name appended. The reference list also puts two fixed entries built from application settings
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Common;
using System.IO;


namespace Lorvavex.Solveno.SIExplorer.Data
{
    public class ReferenceProcessingRepository : IReferenceProcessingRepository
    {
        /// <summary>
        /// Result order is UMRL, then Supplemental, then masters by name. With includeAll false, a
        /// master appears only if its master.ref file exists on disk. The two fixed entries are
        /// added whether or not their files exist.
        /// </summary>
        public List<TreeItem> GetAllReferenceLists(bool includeAll)
        {
            List<TreeItem> coll = new List<TreeItem>();
            ApplicationSettingRepository repAppsetting = new ApplicationSettingRepository();
     
            TreeItem tRef = new TreeItem("UMRL", "Unified Master Reference List");
            tRef.Path = repAppsetting.GetSingleSetting("UMRL Path").ToString().ToLower() + "\\umrl.ref";
            coll.Add(tRef);

            TreeItem tRefSupp = new TreeItem("Supplemental Reference", "Supplemental Reference List");
            tRefSupp.Path = repAppsetting.GetSingleSetting("Supp Ref Path").ToString().ToLower() + "\\supp.ref";
            coll.Add(tRefSupp);

            var masters = ((IMasterRepository)new MasterRepository()).GetAll().OrderBy(x => x.Name).ToList();
            foreach (Master m in masters)
            {            
                var tItem = m.ToTreeitem();
                tItem.Path = tItem.Path.ToLower() + "\\master.ref";
                if (includeAll || (File.Exists(tItem.Path)))
                {
                    coll.Add(tItem);
                }
            }

            return coll;
        }

        /// <summary>
        /// Only masters whose folder holds a file named 01 42 00.sec are returned, still in name
        /// order.
        /// </summary>
        public List<TreeItem> GetAllAddressLists()
        {
            List<TreeItem> coll = new List<TreeItem>();            
            ApplicationSettingRepository repAppsetting = new ApplicationSettingRepository();

            var masters = ((IMasterRepository)new MasterRepository()).GetAll().OrderBy(x => x.Name).ToList();
            foreach (Master m in masters)
            {
                var tItem = m.ToTreeitem();
                tItem.Path = tItem.Path.ToLower() + "\\01 42 00.sec";
                if (File.Exists(tItem.Path)) coll.Add(tItem);
            }

            return coll;
        }

        
        /// <summary>
        /// Any exception is logged by its message and turned into ERROR_GENERAL, so callers only
        /// ever see the return code.
        /// </summary>
        public SIRetVal ReconcileReferences(Project proj, int flag, string referenceListPath, string sDisplayTxt = "")
        {
            

            SIRetVal sRetVal = SIRetVal.ERROR_GENERAL;            
            try
            {
                SIPrntProcWrapper wrap = new SIPrntProcWrapper();

                //Keep only Story Sections
                string sections = proj.Sections.Where(y => y.Type == SectionTypes.STORY).ToList().ToNullTerminatedString(y => y.Name);
                              

                // proj is Job tells the wrapper whether the project is a Job. Only story section
                // names are passed, as one string built by ToNullTerminatedString.
                sRetVal = wrap.ReconcileReferences(proj.Path, proj.SectionsPath, sections, proj is Job,
                                                   flag, referenceListPath, sDisplayTxt);
            }
            catch (Exception ex)
            {
                ErrorLog.LogException(ex.Message);
                sRetVal = SIRetVal.ERROR_GENERAL;
            }
            return sRetVal;
        }
    }
}
