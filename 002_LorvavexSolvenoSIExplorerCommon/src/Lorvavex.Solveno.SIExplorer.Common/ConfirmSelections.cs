namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum ConfirmSelections
    {
        Cancel = 0,
        OK = 1,
        OKRemoveChange = 2,
        OKRemoveHighlight = 3,
        OKRemoveEnglish = 4,
        OKRemoveMetric = 5
    }

    public enum ConfirmSelectionsUnits
    {
        None = 0,
        English = 1,
        Metric = 2,
        Both = 3
    }

}
