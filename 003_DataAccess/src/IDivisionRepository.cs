using System.Collections.Generic;

namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Gives the divisions of sections and their titles.
    /// </summary>
    public interface IDivisionRepository
    {
        /// <summary>
        /// Gets the divisions with their specifiers for a job.
        /// </summary>
        List<Division> GetDivisionSpecifiersForJob(string[] specifiers, bool isCurrentMasterFormat);

        /// <summary>
        /// Gets the division number of a section.
        /// </summary>
        int GetDivisionNumber(string section);

        /// <summary>
        /// Gets the title of a division.
        /// </summary>
        string GetDivisionTitle(int iDiv, bool bCurMasterFormat, bool bUpperCase);

        /// <summary>
        /// Gets the divisions of a list of sections.
        /// </summary>
        List<Division> GetAllDivisions(List<Section> sections, bool curMasterFormat, bool toUpper);
    }
}
