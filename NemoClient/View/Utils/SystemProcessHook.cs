/*
 * Reports windows of other processes appearing and disappearing. The constructor first records
 * every top-level window that already exists, then installs one out-of-context hook for object
 * create and destroy events from all processes. OnWinEvent keeps only events about a window
 * itself: a create is reported when the window is top-level, and a destroy only when it is in the
 * recorded set. Raise queues the matching event on the captured dispatcher, and Dispose removes
 * the hook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Threading;
using UICommons.Base;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Reports top-level windows of other processes being created and destroyed, through a
    /// WinEvent hook. Events are raised on the thread that created the hook (the UI thread).
    /// </summary>
    public class SystemProcessHook : IDisposable
    {
        public delegate void WindowCreatedEventHandler(object sender, WindowEventArg e);
        public delegate void WindowDistroyedEventHandler(object sender, WindowEventArg e);

        public event WindowCreatedEventHandler WindowCreated;
        public event WindowDistroyedEventHandler WindowDistroyed;

        /// <summary>
        /// The two event codes are adjacent, so passing them as the minimum and maximum of the
        /// hook's range subscribes to exactly these two events.
        /// </summary>
        private const uint EVENT_OBJECT_CREATE = 0x8000;
        private const uint EVENT_OBJECT_DESTROY = 0x8001;
        private const uint WINEVENT_OUTOFCONTEXT = 0x0000;
        private const uint WINEVENT_SKIPOWNPROCESS = 0x0002;
        private const int OBJID_WINDOW = 0;
        private const int CHILDID_SELF = 0;
        private const uint GA_ROOT = 2;

        private delegate void WinEventDelegate(IntPtr hWinEventHook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint dwEventThread, uint dwmsEventTime);

        [DllImport("user32.dll")]
        private static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr hmodWinEventProc, WinEventDelegate lpfnWinEventProc, uint idProcess, uint idThread, uint dwFlags);

        [DllImport("user32.dll")]
        private static extern bool UnhookWinEvent(IntPtr hWinEventHook);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint gaFlags);

        private readonly Dispatcher mDispatcher = Dispatcher.CurrentDispatcher;
        // Kept in a field so the garbage collector does not take the callback from the hook.
        private readonly WinEventDelegate mProc;
        private IntPtr mHook;
        // Known top-level windows; a destroyed window is looked up here because it can no longer
        // be asked whether it was top-level.
        private readonly HashSet<IntPtr> mWindows = new HashSet<IntPtr>();

        public SystemProcessHook()
        {
            // Seeds the set before hooking, so windows that were open before the hook also raise
            // WindowDistroyed when they close.
            Win32.EnumWindows((hwnd, param) => { mWindows.Add(new IntPtr(hwnd)); return true; }, IntPtr.Zero);
            mProc = OnWinEvent;
            // Process and thread ids of 0 hook every process and thread, with this process's own
            // windows skipped. Out-of-context callbacks run on this thread and need it to pump
            // messages.
            mHook = SetWinEventHook(EVENT_OBJECT_CREATE, EVENT_OBJECT_DESTROY, IntPtr.Zero, mProc, 0, 0,
                WINEVENT_OUTOFCONTEXT | WINEVENT_SKIPOWNPROCESS);
        }

        private void OnWinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint thread, uint time)
        {
            // Create and destroy also fire for child objects such as carets and scroll bars, which
            // carry a nonzero idObject or idChild.
            if (idObject != OBJID_WINDOW || idChild != CHILDID_SELF || hwnd == IntPtr.Zero)
            {
                return;
            }
            // A window is top-level when it is its own root ancestor. Child windows fail this
            // test, are never added to the set, and so are never reported when destroyed.
            if (eventType == EVENT_OBJECT_CREATE && GetAncestor(hwnd, GA_ROOT) == hwnd)
            {
                mWindows.Add(hwnd);
                Raise(true, hwnd);
            }
            else if (eventType == EVENT_OBJECT_DESTROY && mWindows.Remove(hwnd))
            {
                Raise(false, hwnd);
            }
        }

        private void Raise(bool created, IntPtr hwnd)
        {
            // The argument is built before queuing, so the title and process name are read while
            // the window may still exist.
            WindowEventArg arg = new WindowEventArg(hwnd);
            mDispatcher.BeginInvoke(new Action(() =>
            {
                if (created)
                {
                    WindowCreated?.Invoke(this, arg);
                }
                else
                {
                    WindowDistroyed?.Invoke(this, arg);
                }
            }));
        }

        /// <summary>
        /// Zeroing the handle makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (mHook != IntPtr.Zero)
            {
                UnhookWinEvent(mHook);
                mHook = IntPtr.Zero;
            }
        }
    }

    public class WindowEventArg : EventArgs
    {
        public WindowEventArg(IntPtr hwnd)
        {
            WindowHandle = hwnd;
            // One extra character makes room for the terminating null. A window with no title gets
            // a capacity of 1, and the result is "".
            StringBuilder title = new StringBuilder(Win32.GetWindowTextLength(hwnd) + 1);
            Win32.GetWindowText(hwnd, title, title.Capacity);
            WindowTitle = title.ToString();
            ExeName = GetExeName(hwnd);
        }

        public IntPtr WindowHandle { get; private set; }
        /// <summary>
        /// "" when the window has no title or is already gone.
        /// </summary>
        public string WindowTitle { get; private set; }
        /// <summary>
        /// File name of the owning process, such as "notepad.exe"; "" when unknown.
        /// </summary>
        public string ExeName { get; private set; }

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        private static string GetExeName(IntPtr hwnd)
        {
            try
            {
                GetWindowThreadProcessId(hwnd, out uint pid);
                // ProcessName has no extension, so ".exe" is added. GetProcessById throws when the
                // process has already exited, and the catch turns that into "".
                return pid == 0 ? string.Empty : Process.GetProcessById((int)pid).ProcessName + ".exe";
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
