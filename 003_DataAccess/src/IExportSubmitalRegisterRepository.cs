namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Exports a job's submittal register to comma-delimited, web and Excel files.
    /// </summary>
    public interface IExportSubmitalRegisterRepository
    {
        /// <summary>
        /// Sets the export options.
        /// </summary>
        void ParameterInfo(WindowParameterPasser p, bool comma, string path, string fName, bool doNotColor, bool useColor, bool isSection, bool isEveryRow, int rownum, bool boldLines, Project project);

        /// <summary>
        /// Creates the web (HTML) file.
        /// </summary>
        bool CreateWebFile();

        /// <summary>
        /// Creates the comma-delimited file.
        /// </summary>
        bool CreateCSVFile(string randomFileName = null);

        /// <summary>
        /// Creates the Excel file from the comma-delimited file.
        /// </summary>
        bool CreateExcelFromCSV();
    }
}
