/*
 * Win32 window style bits for the system menu and the minimize and maximize boxes.
 */
using System;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    [Flags]
    public enum WindowStyles : uint
    {
        WS_SYSMENU =            0x00080000,
        WS_MINIMIZEBOX =        0x00020000,
        WS_MAXIMIZEBOX =        0x00010000,
    }
}
