namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// default(IsWD) is No (nWD); each alias equals one of the first three values.
    /// </summary>
    public enum IsWD
    {
        No = 0,
        Inactive = 1,
        Active = 2,
        nWD = No,         // same as No: not a working directory yet
        iWD = Inactive,   // same as Inactive
        WD = Active       // same as Active
    }
}
