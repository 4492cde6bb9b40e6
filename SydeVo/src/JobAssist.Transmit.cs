using System;
using System.Runtime.InteropServices;
using H2Send;

namespace SydeVo
{
    public partial class JobAssist
    {
        #region [TransmitData] 실행중인 프로그램 창에 WM_COPYDATA로 문자열 전달
        /// <summary>
        /// Sends sText to the window hWnd as WM_COPYDATA: lParam points to a ManageCopyData whose
        /// lpData holds an ArgsStruct with the text in args0, the layout frmMain.DefWndProc reads.
        /// With bActivate the window is brought to the front first. Returns SendMessage's result.
        /// </summary>
        public static int TransmitData(IntPtr hWnd, bool bActivate, string sText)
        {
            int nResult = 0;

            ArgsStruct args = new ArgsStruct();
            args.args0 = sText;

            int nArgsSize = Marshal.SizeOf(typeof(ArgsStruct));
            IntPtr ptrArgs = Marshal.AllocHGlobal(nArgsSize);
            Marshal.StructureToPtr(args, ptrArgs, false);

            ManageCopyData mc = new ManageCopyData();
            mc.dwData = IntPtr.Zero;
            mc.cbData = nArgsSize;
            mc.lpData = ptrArgs;

            IntPtr ptrCopyData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ManageCopyData)));
            Marshal.StructureToPtr(mc, ptrCopyData, false);

            try
            {
                if (bActivate)
                {
                    SetForegroundWindow(hWnd);
                }

                nResult = SendMessage(hWnd, CopyData.WM_COPYDATA, IntPtr.Zero, ptrCopyData);
            }
            finally
            {
                Marshal.FreeHGlobal(ptrCopyData);
                Marshal.FreeHGlobal(ptrArgs);
            }

            return nResult;
        }
        #endregion
    }
}
