namespace Lorvavex.Solveno.SIExplorer.Common
{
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
        AppData = 4,          // no copy step of its own yet
        Documents = 5,        // no copy step of its own yet
        ProgramData = 6,      // no copy step of its own yet
        Common = 7            // no copy step of its own yet
    }
}
