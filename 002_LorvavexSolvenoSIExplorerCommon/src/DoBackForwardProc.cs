namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Yes is 0, so an uninitialised field or default(DoBackForwardProc) reads as Yes, InUse and
    /// DoIt, not No.
    /// </summary>
    public enum DoBackForwardProc
    {
        Yes = 0,
        No = 1,
        DoIt = Yes,                // same as Yes
        DontDoIt = No,             // same as No
        ProcessForwardBack = Yes,  // same as Yes: a back/forward move is under way, the selection is not recorded
        InUse = Yes,               // same as Yes: set while a back/forward move is under way
        NotApplicable = No         // same as No: no back/forward move under way
    }
}
