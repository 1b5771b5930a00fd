/*
 * Short-typed values matching the Win32 DEVMODE duplex, color and collate settings, so they fit
 * that structure's short fields directly.
 */
namespace Lorvavex.Solveno.SIExplorer.Common
{
    public enum DMDUP : short
    {
        DMDUP_UNKNOWN = 0,
        DMDUP_SIMPLEX = 1,
        DMDUP_VERTICAL = 2,
        DMDUP_HORIZONTAL =3
    }
     
    public enum DMCOLOR : short
    {
        DMCOLOR_UNKNOWN = 0,
        DMCOLOR_MONOCHROME = 1,
        DMCOLOR_COLOR = 2
    }
    
    public enum DMCOLLATE : short
    {
        DMCOLLATE_FALSE = 0,
        DMCOLLATE_TRUE = 1
    }
}
