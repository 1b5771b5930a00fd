namespace Lorvavex.Solveno.SIExplorer.Common
{
}
