using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lorvavex.Solveno.SIExplorer.Common;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Builds division lists from a job's specifier slots and from section listings. Division
    /// numbers and titles come from SIPrntProcWrapper.
    /// </summary>
    public class DivisionRepository : IDivisionRepository
    {

        /// <summary>
        /// Get list of specifiers for the divisions of a job
        /// </summary>
        /// <param name="specifiers"></param>
        /// <param name="isCurrentMasterFormat"></param>
        /// <returns></returns>
        public List<Division> GetDivisionSpecifiersForJob(string[]specifiers, bool isCurrentMasterFormat)
        {
            // Always returns Defaults.NUMBEROFDIVISIONS entries, one per slot index, whatever the
            // length of specifiers.
            var divisions = new List<Division>();

            var repository = new SpecifierRepository();
            // Returns the IDs of the Items in the SISpecifiers.XML file, not the Specifier ID in the Job
            List<Specifier> specifierList = repository.GetAll();
         
            // All Divisions with Specifiers Available
            for (var a = 0; a < Defaults.NUMBEROFDIVISIONS; a++)
            {
                // Each division gets its own collection copied from specifierList, so a specifier
                // added for one slot does not show up in the lists of other divisions.
                var division = new Division();
                Specifier jobSpecifier = null;
                string specifierName = string.Empty;
                // The d2 format pads to two digits, so slot 3 gives "Division 03".
                division.DivisionName = string.Format("Division {0:d2}", a);

                // Special case for disabled divisions 
                division.IsEnabled = isCurrentMasterFormat ? !Defaults.DISABLEDDIVISIONS.Contains(a) : !Defaults.DISABLEDDIVISIONSMF95.Contains(a);
                
                // Create a Specifier list for this this division
                division.DivisionSpecifiers = new ObservableCollection<Specifier>(specifierList);

                // Determine if the Job contains the specifier for this division
                if (specifiers.Count() > a)
                {
                    // So there is a specifier name in the specified Division slot for the job
                    specifierName = specifiers[a];
                    // SingleOrDefault gives null when no name matches and throws when two
                    // specifiers share the name.
                    jobSpecifier = division.DivisionSpecifiers.SingleOrDefault(y => y.Name == specifierName);
                }

                // Verify if Specifier was found in the Job's Division slot, add Specifier to the list if not found
                if (jobSpecifier != null)
                {
                    // Specifier was found in list of specifiers for the Job's division slot
                    division.SelectedSpecifier = jobSpecifier;
                }
                else      // Specifier was not found 
                {

                    // Create a New SpecifierId from the max id contained in the specifiers list
                    int id = division.DivisionSpecifiers.Max(y => y.Id).GetValueOrDefault();
                    // The new id is one above the highest id in this division's list. Example: ids
                    // 1 to 12 give 13. Max over nullable ids is null for an empty list, so the
                    // first id is then 1. Each division works this out on its own copy, so the
                    // same id can appear in several divisions. If the job has no entry for this
                    // slot, specifierName is still empty and an entry with that name is added and
                    // selected.
                    id++;

                    // Add the new Specifier Name to the Job's Specifier List
                    var newJobSpecifier = new Specifier
                    {
                        Id = id,
                        Name = specifierName,
                        IsNew = false
                    };


                    // Update the Specifier's List for this Division
                    division.DivisionSpecifiers.Add(newJobSpecifier);

                    // Update the current Job's Specifier Data for the Division
                    division.SelectedSpecifier = newJobSpecifier;
                }

                // Add the Division Info to the list of Divisions
                divisions.Add(division);
            }

            return divisions;
        }

        /// <summary>
        /// The catch rethrows unchanged, so wrapper exceptions reach the caller with their original
        /// stack.
        /// </summary>
        public int GetDivisionNumber(string section)
        {
            SIPrntProcWrapper wrapper = new SIPrntProcWrapper();
            int iDiv = 0;
            try
            {
                iDiv = wrapper.GetSIDivisionNumber(section);
            }
            catch
            {
                throw;
            }
            
            return iDiv;
        }

        public string GetDivisionTitle(int iDiv, bool bCurMasterFormat, bool bUpperCase)
        {
            SIPrntProcWrapper wrapper = new SIPrntProcWrapper();
            string divisionTitle = string.Empty;
            try
            {
                divisionTitle = wrapper.GetSIDivisionTitle(iDiv, bCurMasterFormat, bUpperCase);
            }
            catch
            {
                throw;
            }
            return divisionTitle;
        }

        /// <summary>
        /// Sections of one division must be next to each other. A division is added each time the
        /// first two characters differ from the previous section's. Example: "033000", "034100",
        /// "042000" give two divisions. A prefix that comes back later, not adjacent, adds a second
        /// entry. Names shorter than two characters are skipped and leave previousId unchanged.
        /// </summary>
        public List<Division> GetAllDivisions(List<Section> sections, bool curMasterFormat, bool toUpper)
        {
            string previousId = string.Empty;
            var divisions = new List<Division>();
           
            foreach (var section in sections)
            {
                if (section.Name.Length >= 2)
                {
                    // Only the first two digits refer to division number
                    if (previousId != section.Name.Substring(0, 2))
                    {
                        var division = new Division();
                        // The number comes from the wrapper using the full section name, not just
                        // the two-character prefix.
                        division.DivisionNumber = GetDivisionNumber(section.Name);
                        division.DivisionName = GetDivisionTitle(division.DivisionNumber, curMasterFormat, toUpper);
                        divisions.Add(division);
                    }
                    previousId = section.Name.Substring(0, 2);
                }
            }
            return divisions;
        }

    }
}
