namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum UFGSDownloadStatus
    {
        NotStarted = 0,
        InProgress = 1,
        CompletedError = 2,
        CompletedSuccess = 3,
        CompletedNewInstall = 4
    }
}
