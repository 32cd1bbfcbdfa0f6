/*
 * Win32 helpers for restoring another process's main window, used when a second instance hands
 * over to the first, plus user32 and kernel32 imports for a keyboard hook.
 */
using NemoClient.Common;
using NemoClient.View;
using NemoClient.View.Common;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.Log;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;
using System;
using System.Windows;
using UICommons.Base;
using WinXYSDK;


using log4net;

namespace NemoClient
{
    class NativeMethods
    {
        private const int SW_RESTORE = 9;

        /// <summary>
        /// OpenIcon brings the window out of its minimized state, then ShowWindow with SW_RESTORE
        /// (9) restores its earlier size and position.
        /// </summary>
        static public bool ShowMainWindow(IntPtr hWnd)
        {
            Win32.OpenIcon(hWnd);
            return Win32.ShowWindow(hWnd, SW_RESTORE);
        }

        #region keyboard hook
        /// <summary>
        /// SetLastError = true lets GetLastError below read this call's failure code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(int idHook, UICommons.Win32.HookHandlerDelegate lpfn, IntPtr hMod, uint dwThreadId);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        /// <summary>
        /// A hook procedure passes each event on through this so later hooks still receive it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int CallNextHookEx(IntPtr hhk, int nCode, int wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// The high bit of the result is set while the key is down.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// Error code left by the last call above that sets it (SetWindowsHookEx).
        /// </summary>
        public static uint GetLastError()
        {
            return (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();
        }
        #endregion
    }







}
