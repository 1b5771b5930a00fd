namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum TreeViewType
    {
        Masters = 0,
        Jobs = 1,
        Sections = 2,
        ProcessedFiles = 3,
        FindProjectResults = 4
    }
}
