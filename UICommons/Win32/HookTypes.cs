using System;
using System.Runtime.InteropServices;

namespace UICommons.Win32
{
    /// <summary>
    /// The key event a low-level keyboard hook (WH_KEYBOARD_LL) receives in lParam.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KBDLLHOOKSTRUCT
    {
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    public delegate int HookHandlerDelegate(int nCode, int wParam, IntPtr lParam);
}
