namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum IsWD
    {
        No = 0,
        Inactive = 1,
        Active = 2
    }
}
