namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Reads and writes software change requests.
    /// </summary>
    public interface IChangeRequestRepository
    {
        /// <summary>
        /// Reads and parses a change request file.
        /// </summary>
        SoftwareChangeRequest ReadCR(string path);

        /// <summary>
        /// Writes a change request to a file; returns an empty string, or the message of what failed.
        /// </summary>
        string WriteCR(string sPath, SoftwareChangeRequest sCR);

        /// <summary>
        /// Gets the default change request folder.
        /// </summary>
        string GetDefaultChangeRequestFolder();
    }
}
