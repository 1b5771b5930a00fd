namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Exports the Tailoring Options of a job's or master's Sections to files.
    /// </summary>
    public interface IExportTailoingRepository
    {
        /// <summary>
        /// Takes the Sections to export (with their Tailoring Options) and the choices of the Export Tailoring Options dialog.
        /// </summary>
        void ParameterInfo(WindowParameterPasser p, bool comma, string path, string fName, bool doNotColor, bool useColor, bool isSection, bool isEveryRow, int rownum);

        /// <summary>
        /// Writes the comma-delimited file (.txt); true when it was written.
        /// </summary>
        bool CreateCSVFile(string randomFileName = null);

        /// <summary>
        /// Writes the web file (.htm); true when it was written.
        /// </summary>
        bool CreateWebFile();
    }
}
