namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum ReturnValues : short
    {
        Error = -1,
        Success = 0,
        Fail = 1
    }
}
