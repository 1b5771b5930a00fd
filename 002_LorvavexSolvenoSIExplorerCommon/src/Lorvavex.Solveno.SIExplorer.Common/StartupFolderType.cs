namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum StartupFolderType
    {
        PDFFiles = 0,
        INIFiles = 1,
        UMRLFiles = 2,
        Templates = 3
    }
}
