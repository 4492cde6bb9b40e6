// Stands in for the H2Send library (the WM_COPYDATA message and its data layout that SydeVo and the
// agent program pass between windows). Written from its callers: frmMain.DefWndProc reads it,
// JobAssist.TransmitData writes it.
using System;
using System.Runtime.InteropServices;

namespace H2Send
{
    public static class CopyData
    {
        /// <summary>Win32 message that carries a COPYDATASTRUCT in lParam.</summary>
        public const int WM_COPYDATA = 0x004A;
    }

    /// <summary>The COPYDATASTRUCT that lParam of WM_COPYDATA points to.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ManageCopyData
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    /// <summary>
    /// The data block lpData points to: the text travels inside the block itself, so that the
    /// receiving process can read it after the copy the system makes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ArgsStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string args0;
    }
}
