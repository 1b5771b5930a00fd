using System.Runtime.InteropServices;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// Win32 rectangle, as the native engine returns it (for example, a monitor's area).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
