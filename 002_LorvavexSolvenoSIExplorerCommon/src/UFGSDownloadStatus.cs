namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Many names below are aliases sharing one of five values. Aliases compare equal and cannot
    /// sit as separate case labels in one switch, and ToString on a shared value may print any of
    /// its names. A stored status keeps only the number.
    /// </summary>
    public enum UFGSDownloadStatus
    {
        NotStarted = 0,
        InProgress = 1,
        CompletedError = 2,
        CompletedSuccess = 3,
        CompletedNewInstall = 4,
        None = NotStarted,                                  // same as NotStarted: no download recorded
        NotDownloading = NotStarted,                        // same as NotStarted
        DownloadDir_NotHere = NotStarted,                   // same as NotStarted
        DownloadStarted = InProgress,                       // same as InProgress
        Downloading = InProgress,                           // same as InProgress
        NewUFGSDownloading_Wait = InProgress,               // same as InProgress
        DownloadFailed = CompletedError,                    // same as CompletedError
        NotReady = CompletedError,                          // same as CompletedError: download incomplete or failed
        No_UFGS_No_URL = CompletedError,                    // same as CompletedError: callers offer the mirror download
        ConnectionError = CompletedError,                   // same as CompletedError: callers offer the mirror download
        UnsupportedSIVersion = CompletedError,              // same as CompletedError: callers offer the mirror download
        DownloadComplete = CompletedSuccess,                // same as CompletedSuccess
        Ready = CompletedSuccess,                           // same as CompletedSuccess
        NewVersionAvail_ReadyToInstall = CompletedSuccess,  // same as CompletedSuccess
        Available = CompletedSuccess,                       // same as CompletedSuccess
        Success = CompletedSuccess                          // same as CompletedSuccess
    }
}
