/*
 * Lets a chromeless window be resized and moved by handing the work to the system's own size and
 * move loop. A handle element's Name selects both its cursor and the edge code; resizeWindow adds
 * that code to SC_SIZE, and dragWindow sends SC_DRAGMOVE. Both release mouse capture first and
 * then send WM_SYSCOMMAND to the window's handle.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using UICommons.Base;

namespace NemoClient.View
{
    /// <summary>
    /// Resizing and moving for a window with its own chrome. The edge handles are elements named
    /// top, bottom, left, right, topLeft, topRight, bottomLeft and bottomRight.
    /// </summary>
    public class WindowResizer
    {
        private const int SC_SIZE = 0xF000;
        private const int SC_DRAGMOVE = 0xF012;

        // SC_SIZE plus this value starts a resize from that edge (WMSZ_* values).
        private static readonly Dictionary<string, int> sEdges = new Dictionary<string, int>
        {
            { "left", 1 }, { "right", 2 }, { "top", 3 }, { "topLeft", 4 },
            { "topRight", 5 }, { "bottom", 6 }, { "bottomLeft", 7 }, { "bottomRight", 8 }
        };

        /// <summary>
        /// Each corner uses the diagonal cursor that points along its own drag direction.
        /// </summary>
        private static readonly Dictionary<string, Cursor> sCursors = new Dictionary<string, Cursor>
        {
            { "left", Cursors.SizeWE }, { "right", Cursors.SizeWE }, { "top", Cursors.SizeNS }, { "bottom", Cursors.SizeNS },
            { "topLeft", Cursors.SizeNWSE }, { "bottomRight", Cursors.SizeNWSE }, { "topRight", Cursors.SizeNESW }, { "bottomLeft", Cursors.SizeNESW }
        };

        private readonly Window mWindow;

        public WindowResizer(Window window)
        {
            mWindow = window;
        }

        public void resizeWindow(object sender)
        {
            int edge;
            // A sender that is not a FrameworkElement, or whose Name is not a handle name, starts
            // nothing.
            if (sender is FrameworkElement element && sEdges.TryGetValue(element.Name, out edge))
            {
                SendSysCommand(SC_SIZE + edge);
            }
        }

        public void displayResizeCursor(object sender)
        {
            Cursor cursor;
            if (sender is FrameworkElement element && sCursors.TryGetValue(element.Name, out cursor))
            {
                mWindow.Cursor = cursor;
            }
        }

        public void resetCursor()
        {
            mWindow.Cursor = Cursors.Arrow;
        }

        public void dragWindow()
        {
            SendSysCommand(SC_DRAGMOVE);
        }

        private void SendSysCommand(int command)
        {
            // The pressed handle holds mouse capture, and the system's move and size loop needs
            // the mouse, so capture is released before the command is sent.
            Win32.ReleaseCapture();
            Win32.SendMessage(new WindowInteropHelper(mWindow).Handle, (int)Win32.WindowMessage.WM_SYSCOMMAND, command, 0);
        }
    }
}
