namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum JobOtlRecordType : short
    {
        JOR_STATUS_UNKNOWN = 0,
        JOR_STATUS_IN_PROJ = 1,
        JOR_STATUS_ADD = 2,
        JOR_STATUS_DELETE = 3,
        JOR_STATUS_OVERWRITE = 4
    }
}
