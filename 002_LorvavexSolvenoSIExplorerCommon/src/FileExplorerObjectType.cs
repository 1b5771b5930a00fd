/*
 * Kinds of entry in a file explorer, from computer down to file.
 */
namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum FileExplorerObjectType
    {
        MyComputer = 0,
        DiskDrive = 1,
        Directory = 2,
        File = 3
    }
}
