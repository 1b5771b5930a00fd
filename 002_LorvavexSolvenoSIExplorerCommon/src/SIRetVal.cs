namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Aliases share underlying values, so a switch cannot list an alias beside its original.
    /// </summary>
    public enum SIRetVal
    {
        SIError = -1,
        SIPartialSuccess = 0,
        SISuccess = 1,
        FAIL = SIError,           // same as SIError: returned when the native call fails
        ERROR_GENERAL = SIError,  // same as SIError
        OK = SIPartialSuccess,    // same as SIPartialSuccess: callers report "completed for some Sections"
        WARNING = 2               // no result yet (the callers' starting value)
    };
}
