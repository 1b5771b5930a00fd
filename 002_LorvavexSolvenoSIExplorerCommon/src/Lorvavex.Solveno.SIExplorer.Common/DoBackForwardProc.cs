namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum DoBackForwardProc
    {
        Yes = 0,
        No = 1
    }
}
