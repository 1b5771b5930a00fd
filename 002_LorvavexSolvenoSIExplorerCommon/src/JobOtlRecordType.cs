namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Stored as short. Statuses (0–4) and line kinds (5–9) share one numbering, so a value is
    /// never both.
    /// </summary>
    public enum JobOtlRecordType : short
    {
        JOR_STATUS_UNKNOWN = 0,
        JOR_STATUS_IN_PROJ = 1,
        JOR_STATUS_ADD = 2,
        JOR_STATUS_DELETE = 3,
        JOR_STATUS_OVERWRITE = 4,
        SECT_TXT = 5,     // job.otl section line (marked '>')
        DIVISION = 6,     // job.otl line marked ' '
        SECT_PUL = 7,     // job.otl line marked '*'
        INVALID = 8,      // job.otl line with any other mark
        FALSELOAD = 9     // in the pull table but not in job.otl
    }
}
