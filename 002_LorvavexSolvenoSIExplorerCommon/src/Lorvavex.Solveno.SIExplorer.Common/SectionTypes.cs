namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum SectionTypes
    {
        ROOT = 0,
        SectionDoc = 1,
        OtherDoc = 2,
        PDFDoc = 3,
        PrintDoc = 4,
        ReportsDoc = 5,
        ScopeOrTOCDoc = 6,
        WordDoc = 7,
        htm = 8,
        txt = 9,
        xls = 10
    }
}
