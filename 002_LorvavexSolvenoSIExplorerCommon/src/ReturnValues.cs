namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Aliases share values, so one switch cannot have case labels for both Success and OK.
    /// </summary>
    public enum ReturnValues : short
    {
        Error = -1,
        Success = 0,
        Fail = 1,
        OK = Success,                     // same as Success
        SI_TRUE = Success,                // same as Success
        CompletedWithNoErrors = Success,  // same as Success
        ERROR = Error,                    // same as Error
        Failed = Fail,                    // same as Fail
        NotSet = 2                        // no result yet
    }
}
