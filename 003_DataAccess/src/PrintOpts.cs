namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// The table border choices of print processing, as shown in the options list and kept in PrintProcess.TableBorders.
    /// </summary>
    public static class PrintOpts
    {
        /// <summary>
        /// SetFormatSwitches compares these exact strings. Any other value is handled as the first
        /// choice.
        /// </summary>
        public const string tablesUseBordersInSecs = "Use borders as set in each section";
        public const string tablesNoBorders = "No borders on any table";
        public const string tablesthinBordersAll = "Thin borders on all tables";
    }
}
