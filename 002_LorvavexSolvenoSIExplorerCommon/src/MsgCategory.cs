namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum MsgCategory
    {
        Information = 0,
        Error = 1,
        Warning = 2,
        InternalError = 3,
        Unknown = 4,
        None = Information,     // same as Information: no severity, shown with the information icon
        Exclamation = Warning,  // same as Warning (the exclamation icon is the warning icon)
        Critical = Error,       // same as Error
        FatalError = Error,     // same as Error: validation errors shown with the stop icon
        FAIL = Error,           // same as Error
        FunctionName = 5        // a name that cannot be used as a file name
    }   
}
