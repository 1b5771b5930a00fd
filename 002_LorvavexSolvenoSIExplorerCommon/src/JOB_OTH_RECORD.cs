/*
 * Record for VB-style binary file access. VBFixedString widths are honoured by the
 * Microsoft.VisualBasic file routines, not by the interop marshaler, which treats these strings as
 * pointers.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct JOB_OTH_RECORD
    {
        public Int16 SubType;
        [VBFixedString(50)]
        public string Location;
        [VBFixedString(1)]
        public string Coverpage;
        [VBFixedString(256)]
        public string CvrPgPath;
        [VBFixedString(1)]
        public string Editor;
        public Int32 ViewPrefs;
        [VBFixedString(1)]
        public string Status;
        [VBFixedString(30)]
        public string AmendLevel;
        [VBFixedString(10)]
        public string NextDate;
        [VBFixedString(510)]
        public string specifier;
        /// <summary>
        /// Cmnts alone has no fixed width, so its stored length follows its content.
        /// </summary>
        public string Cmnts;
        [VBFixedString(990)]
        public string specifiers1749;
    }
}
