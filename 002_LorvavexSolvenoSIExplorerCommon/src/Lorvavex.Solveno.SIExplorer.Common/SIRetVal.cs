namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum SIRetVal
    {
        SIError = -1,
        SIPartialSuccess = 0,
        SISuccess = 1
    };
}
