namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Several names share one value, so code must compare values, not names, and a switch can list
    /// only one alias per value.
    /// </summary>
    public enum ConfirmSelections
    {
        Cancel = 0,
        OK = 1,
        OKRemoveChange = 2,
        OKRemoveHighlight = 3,
        OKRemoveEnglish = 4,
        OKRemoveMetric = 5,
        None = Cancel,                         // same as Cancel: the dialog was not confirmed
        NULL = Cancel,                         // same as Cancel: no confirmation (yet)
        cnfYes = OK,                           // same as OK
        Delete = OK,                           // same as OK: the deletion was confirmed
        RemoveFirstChange = OKRemoveChange,    // same as OKRemoveChange: first choice, Change [CHG]
        RemoveNextChange = OKRemoveHighlight,  // same as OKRemoveHighlight: second choice, Highlight [HLS]
        ChangeTags = OKRemoveHighlight,        // same as OKRemoveHighlight: callers remove the HLS tags on it
        EnglishUnits = OKRemoveEnglish,        // same as OKRemoveEnglish: callers remove the ENG units on it
        MetricTag = OKRemoveEnglish,           // same as OKRemoveEnglish: first choice, English [ENG] removed, metric kept
        EnglishTag = OKRemoveMetric            // same as OKRemoveMetric: second choice, Metric [MET] removed, English kept
    }

    /// <summary>
    /// Both (3) equals English | Metric (1 | 2), though the enum is not marked Flags.
    /// </summary>
    public enum ConfirmSelectionsUnits
    {
        None = 0,
        English = 1,
        Metric = 2,
        Both = 3
    }

}
