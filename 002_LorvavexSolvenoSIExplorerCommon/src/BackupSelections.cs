using System;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Values combine bitwise, e.g. BackupWord | BackupPDF is 0x6. BackupNONE (0) means nothing
    /// selected, and the later names only alias the first five.
    /// </summary>
    [Flags]
    public enum BackupSelections : uint
    {
        BackupNONE = 0,
        BackupProcessed = 0x00000001,
        BackupWord = 0x00000002,
        BackupPDF = 0x00000004,
        BackupExports = 0x00000008,
        BackupOthers = 0x00000010,
        None = BackupNONE,                 // same as BackupNONE
        ProcessedFiles = BackupProcessed,  // same as BackupProcessed
        WordFiles = BackupWord,            // same as BackupWord
        PdfFiles = BackupPDF,              // same as BackupPDF
        ExportFiles = BackupExports,       // same as BackupExports
        OtherFiles = BackupOthers          // same as BackupOthers
    }
}
