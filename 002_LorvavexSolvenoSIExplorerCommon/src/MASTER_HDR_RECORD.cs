/*
 * Master header record laid out for VB-style binary file access. Each VBFixedString width sets how
 * many characters that field takes in the file, while the Int16 and Int32 fields keep their native
 * sizes. Every string has a fixed width, so the record's stored size does not depend on its
 * contents.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct MASTER_HDR_RECORD
    {
        public Int16 SubType;
        [VBFixedString(70)]
        public string Title;
        [VBFixedString(8)]
        public string tDate;
        [VBFixedString(2)]
        public string  SubRegFmt;
        [VBFixedString(10)]
        public string Version;
        [VBFixedString(22)]
        public string Source;
        [VBFixedString(50)]
        public string pSpecifier;
        [VBFixedString(510)]
        public string specifier;
        [VBFixedString(1024)]
        public string Comments;
        public Int32 ViewPrefs;
        [VBFixedString(990)]
        public string specifiers1749;         // 1749 expansion area
    };

}
