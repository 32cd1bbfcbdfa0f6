using System.Windows;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service;

namespace NemoClient.View
{
    /// <summary>
    /// WhiteboardWindow.xaml 的交互逻辑
    /// Whiteboard shared in the call: draws the lines it receives and sends the lines drawn on it.
    /// It has no frame; the share, and this window with it, ends from the sending toolbar.
    /// </summary>
    public partial class WhiteboardWindow : Window
    {
        public WhiteboardWindow()
        {
            InitializeComponent();
            board.LineDrawn = line => NemoServiceFactory.getNemoService().whiteboardDrawLine(line);
        }

        /// <summary>
        /// Board of the size the whiteboard opened with, emptied.
        /// </summary>
        public void Reset(int width, int height)
        {
            board.Width = width;
            board.Height = height;
            board.Children.Clear();
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            board.DrawLine(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            board.Children.Clear();
        }
    }
}
