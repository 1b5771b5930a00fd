namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum MsgCategory
    {
        Information = 0,
        Error = 1,
        Warning = 2,
        InternalError = 3,
        Unknown = 4
    }   
}
