/*
 * Fixed-layout records for passing job headers and print settings to native code. Strings are
 * inline buffers; with no CharSet given, the marshaler uses ANSI at one byte per character and
 * keeps one slot for the terminating null, so the 66-slot Title holds at most 65 characters.
 * JOB_HDR_RECORD embeds its HDR_REV_LINE entries inline, so the two layouts must change together.
 */
using System;
using System.Runtime.InteropServices;

namespace Lorvavex.Solveno.SIExplorer.Common
{
    /// <summary>
    /// With Pack = 1 there is no padding: 66 + 17 + 22 + 5 × 57 + 51 = 441 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct JOB_HDR_RECORD
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 66)]
        public string Title;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string Contract;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
        public string disc;
        /// <summary>
        /// Five HDR_REV_LINE records sit inline here, 57 bytes each.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public HDR_REV_LINE[] hdrRevline;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 51)]
        public string pSpecifier;
    }

    /// <summary>
    /// Six inline buffers totalling 4 + 9 + 9 + 9 + 5 + 21 = 57 bytes, with no padding between
    /// them.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HDR_REV_LINE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string pct;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string dateRecvd;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string dateDue;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string dateDelvd;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string hours;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string soperator;
    }


    /// <summary>
    /// Pack = 4 lets the 32-bit Option and Format fields align to four bytes; with the fields as
    /// listed they fall at offsets 920 and 924 with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PRTFORMAT
    {
        public Int16 SizeOf;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]     
        public string Version;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]     
        public string ShortName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 66)]     
        public string Title;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]     
        public string Contract;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]     
        public string CCBDisc;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 265)]     
        public string Path;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]     
        public string Header1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]     
        public string Header2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]     
        public string Footer1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]     
        public string Footer2;
        public UInt16 HdrLine;
        public UInt16 FtrLine;
        public UInt16 PgStart;
        public Int16 AllPages;
        public UInt16 From;
        public UInt16 To;
        public Int16 Copies;
        public Int16 Type;
        public UInt32 Option;
        public UInt32 Format;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 96)]     
        public string Status;
        public Int16 iTableFontInc;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]     
        public string Name;
        public byte lastOpts;
    }


    /// <summary>
    /// Three 260-byte buffers (780 bytes) come before the handles; IntPtr is 4 or 8 bytes depending
    /// on process bitness, so the struct's size differs between 32- and 64-bit processes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PRINTINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]     
        public string Device;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]     
        public string Driver;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]     
        public string Port;
        public IntPtr Handle;
        public IntPtr Settings;
        public Int16 Status;
    }
}
