namespace Lorvavex.Solveno.SIExplorer.Data
{
    /// <summary>
    /// Whether loading sections also reads each section's comments and last editor from its properties file.
    /// </summary>
    public enum ReadCommentsEditor
    {
        /// <summary>
        /// No is what an unset field of this type holds.
        /// </summary>
        No = 0,
        Yes = 1,
        Ask = 2 // only when the sections are not loaded from the pull table
    }
}
