namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Values shared with the Windows API and the native engine.
    /// </summary>
    public static class SI_GLOBALS
    {
        /// <summary>
        /// Drive type of a network drive, as GetDriveType returns it.
        /// </summary>
        public const int DRIVE_REMOTE = 4;
    }
}
