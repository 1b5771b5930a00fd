/*
 * Submittal register choices numbered from 1; zero matches no member.
 */
namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum SubmittalRegister
    {
        Army = 1,
        Navy = 2,
        LORVAVEX = 3,
        UFGS = 4
    }
}
