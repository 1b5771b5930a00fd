/*
 * Pair of 32-bit integer coordinates, x then y.
 */
namespace Lorvavex.Solveno.SIExplorer.Common
{
    public struct POINTL
    {
        public int x;
        public int y;

    }
}
