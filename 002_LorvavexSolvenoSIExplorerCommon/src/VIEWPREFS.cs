using System;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Bits combine with bitwise OR. Each VP_ name is an alias of an FMT_ bit, so both names test
    /// the same bit.
    /// </summary>
    [Flags]
    public enum VIEWPREFS : uint
    {
        FMT_NTEOFF = 0x00000001, // Don't display notes in the reports           
        FMT_METOFF = 0x00000002, // Don't display metric measurements            
        FMT_ENGOFF = 0x00000004, // Don't display english measurements           
        FMT_DELOFF = 0x00000008, // Don't display deletions ALWAYS on !          
        FMT_TAGSOFF = 0x00000020, // Don't display tags                           
        FMT_OPT_ALPHANUM = 0x00008000, // Boolean option for the U F C spec in sections and master
        FMT_FORMAT2004 = 0x10000000, // Use 2004 reporting format
        FMT_USEREV = 0x20000000, // Use Show Revisions checkbox
        FMT_VIEWFORPRINT = 0x40000000, // Only used in combination with above check box    
        /// <summary>
        /// VP_ENGLISH turns metric off and VP_METRIC turns English off, so setting both hides every
        /// measurement.
        /// </summary>
        VP_ENGLISH = FMT_METOFF, // same as FMT_METOFF: English project, metric off
        VP_METRIC = FMT_ENGOFF, // same as FMT_ENGOFF: metric project, English off
        VP_ALPHANUM = FMT_OPT_ALPHANUM, // same as FMT_OPT_ALPHANUM (0x8000)
        VP_CSI_CURRENT = FMT_FORMAT2004, // same as FMT_FORMAT2004 (1 << 28, mf2004)
        VP_REVISIONS = FMT_USEREV, // same as FMT_USEREV
        VP_PRINT_UOM = FMT_VIEWFORPRINT, // same as FMT_VIEWFORPRINT (new projects: 0x70000002)
    }
}
