/*
 * Declares the user32, kernel32 and dwmapi functions the client calls through P/Invoke, with the
 * structures, flags and callback type they marshal. Every structure uses sequential layout, so its
 * fields reach native code in the order they are declared; reordering or adding a field changes
 * what the native side reads. RectThumbnail also carries helpers that scale and inset the
 * rectangles handed to DwmUpdateThumbnailProperties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace UICommons.Base
{
    /// <summary>
    /// user32, kernel32 and dwmapi calls with their structures and constants.
    /// </summary>
    public static class Win32
    {
        #region user32

        public const int SW_RESTORE = 9;
        public const int WM_GETMINMAXINFO = 0x0024;

        public enum WindowMessage
        {
            WM_SYSCOMMAND = 0x0112,
        }

        public static class WindowOptions
        {
            /// <summary>
            /// GWL_EXSTYLE is the index that GetWindowLong and SetWindowLong take to read and write
            /// the extended style bits. WS_EX_TOOLWINDOW is one of those bits: OR it into the value
            /// that was read, then write the result back.
            /// </summary>
            public const int GWL_EXSTYLE = -20;
            public const int WS_EX_TOOLWINDOW = 0x00000080;
        }

        /// <summary>
        /// This tells MonitorFromPoint which monitor to return when the point lies on no monitor:
        /// the primary one, or the one nearest to the point.
        /// </summary>
        public enum MonitorOptions : uint
        {
            MONITOR_DEFAULTTOPRIMARY = 0x00000001,
            MONITOR_DEFAULTTONEAREST = 0x00000002,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        /// <summary>
        /// The edges are in screen pixels, and Right and Bottom lie just past the rectangle. Left
        /// 100 and Right 300 give a width of 300 - 100 = 200.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// The system passes a pointer to this structure in lParam with WM_GETMINMAXINFO. A handler
        /// may change ptMaxSize and ptMaxPosition to set how a maximised window fills the screen.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// A class, so GetMonitorInfo fills the instance it is given.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class MONITORINFO
        {
            /// <summary>
            /// GetMonitorInfo reads cbSize to learn which structure it was given. It is taken from
            /// the marshalled size of this class, so it stays correct if fields change.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            /// <summary>
            /// rcWork is the monitor rectangle without the taskbar and docked bars, in screen
            /// coordinates.
            /// </summary>
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        /// <summary>
        /// EnumWindows calls this once for each top-level window before it returns; returning false
        /// ends the enumeration early.
        /// </summary>
        public delegate bool CallBack(int hwnd, IntPtr param);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool OpenIcon(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// The StringBuilder must have a capacity of at least nMaxCount. The return value is the
        /// number of characters copied, and 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// The length excludes the terminating null. The GetWindowText buffer and its nMaxCount
        /// therefore need one more, so a 5-character title needs 6.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(POINT pt, MonitorOptions dwFlags);

        /// <summary>
        /// [In, Out] copies the filled fields back into the instance that was passed. This only
        /// works after cbSize is set, which the class initialiser does.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO lpmi);

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(CallBack lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        #endregion

        #region kernel32

        /// <summary>
        /// Continuous combined with another flag keeps that state until the next call; Continuous
        /// alone clears it. The function returns the previous state, or 0 on failure.
        /// </summary>
        [Flags]
        public enum ExecutionFlag : uint
        {
            SystemRequired = 0x00000001,
            DisplayRequired = 0x00000002,
            Continuous = 0x80000000,
        }

        [DllImport("kernel32.dll")]
        public static extern ExecutionFlag SetThreadExecutionState(ExecutionFlag esFlags);

        #endregion

        #region dwmapi

        /// <summary>
        /// A RECT (Left, Top, Right, Bottom) for thumbnail places.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RectThumbnail
        {
            /// <summary>
            /// The fields are in the same order as RECT, so the struct marshals as a native RECT
            /// inside DWM_THUMBNAIL_PROPERTIES.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// The parameters come top first, unlike the field order. new RectThumbnail(10, 20,
            /// 200, 100) gives Left 20, Top 10, Right 200, Bottom 100.
            /// </summary>
            public RectThumbnail(int top, int left, int right, int bottom)
            {
                Top = top;
                Left = left;
                Right = right;
                Bottom = bottom;
            }

            public List<RectThumbnail> AsList()
            {
                return new List<RectThumbnail> { this };
            }

            public RectThumbnail Scale(double scale)
            {
                // Each edge is multiplied and then truncated toward zero. Left 15 with scale 1.5
                // becomes (int)22.5 = 22.
                return new RectThumbnail((int)(Top * scale), (int)(Left * scale), (int)(Right * scale), (int)(Bottom * scale));
            }

            /// <summary>
            /// Inset by 15 on each side, inside a thumbnail's border.
            /// </summary>
            public RectThumbnail MakeSmaller()
            {
                // (0, 0, 200, 100) becomes Left 15, Top 15, Right 185, Bottom 85, shrinking the
                // width from 200 to 170. A rectangle narrower than 30 ends up with Right left of
                // Left.
                return new RectThumbnail(Top + 15, Left + 15, Right - 15, Bottom - 15);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PSIZE
        {
            /// <summary>
            /// DwmQueryThumbnailSourceSize fills x with the source width and y with the source
            /// height.
            /// </summary>
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DWM_THUMBNAIL_PROPERTIES
        {
            /// <summary>
            /// Bit mask that tells DwmUpdateThumbnailProperties which of the following fields to
            /// apply; fields whose bit is not set are ignored.
            /// </summary>
            public int dwFlags;
            public RectThumbnail rcDestination;
            public RectThumbnail rcSource;
            /// <summary>
            /// opacity runs from 0 (transparent) to 255 (opaque).
            /// </summary>
            public byte opacity;
            public bool fVisible;
            public bool fSourceClientAreaOnly;
        }

        /// <summary>
        /// Returns an HRESULT, which is 0 on success. Each handle from thumb must later be passed
        /// to DwmUnregisterThumbnail.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmRegisterThumbnail(IntPtr dest, IntPtr src, out IntPtr thumb);

        [DllImport("dwmapi.dll")]
        public static extern int DwmUnregisterThumbnail(IntPtr thumb);

        [DllImport("dwmapi.dll")]
        public static extern int DwmQueryThumbnailSourceSize(IntPtr thumb, out PSIZE size);

        [DllImport("dwmapi.dll")]
        public static extern int DwmUpdateThumbnailProperties(IntPtr hThumb, ref DWM_THUMBNAIL_PROPERTIES props);

        #endregion
    }
}
