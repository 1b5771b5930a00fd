namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Only four values exist; a switch can take one name per value, and printing a value may show
    /// any alias.
    /// </summary>
    public enum StartupFolderType
    {
        PDFFiles = 0,
        INIFiles = 1,
        UMRLFiles = 2,
        Templates = 3,
        PDF = PDFFiles,       // same as PDFFiles
        IniFile = INIFiles,   // same as INIFiles
        UMRL = UMRLFiles,     // same as UMRLFiles
        Supp = Templates,     // same as Templates: copies the program's Templates folder
        AppData = INIFiles,   // WinLoaded's names for the same four copy steps
        Documents = Templates,
        ProgramData = UMRLFiles,
        Common = PDFFiles
    }
}
