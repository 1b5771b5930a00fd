namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum ProjectType : short
    {
        Master = 0,
        Job = 1,
        MASTER = Master,  // same as Master
        M = Master,       // same as Master
        JOB = Job,        // same as Job
        SpecsIntact = 2   // neither a job nor a master (SpecsIntact's own lists)
    }
}
