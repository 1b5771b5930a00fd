namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum ProjectType : short
    {
        Master = 0,
        Job = 1
    }
}
