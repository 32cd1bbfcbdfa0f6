using System;
using System.Windows;
using System.Windows.Interop;
using log4net;
using NemoClient.View.CallSessionComponents;
using NemoClient.ViewModel;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service;

namespace NemoClient.View
{
    /// <summary>
    /// AnnotationWindow.xaml 的交互逻辑
    /// Transparent overlay on which the lines of an annotation are drawn, sent and received.
    /// </summary>
    public partial class AnnotationWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(AnnotationWindow).Name);

        public AnnotationWindow()
        {
            InitializeComponent();
            mAnnotation.LineDrawn = line => NemoServiceFactory.getNemoService().annotationDrawLine(line);
        }

        /// <summary>
        /// Board of the size the annotation opened with, emptied. The sender's overlay covers the
        /// screen of the shared app (DataManager.RectAnotation); the receiver's, or a sender's with
        /// no screen recorded yet, the primary screen.
        /// </summary>
        public void Reset(int width, int height, bool isContentSending)
        {
            log.Info(string.Format("Reset width: {0}, height: {1}, isContentSending: {2}", width, height, isContentSending));
            mAnnotation.Width = width;
            mAnnotation.Height = height;
            mAnnotation.Children.Clear();
            System.Drawing.Rectangle r = isContentSending ? DataManager.GetInstance().RectAnotation : System.Drawing.Rectangle.Empty;
            if (r.IsEmpty) r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            SetWindowSize(new Rect(r.Left, r.Top, r.Width, r.Height));
        }

        public void SetWindowSize(Rect rect)
        {
            Left = rect.Left;
            Top = rect.Top;
            Width = rect.Width;
            Height = rect.Height;
        }

        public void SwithToolbar()
        {
            spToolbar.Visibility = spToolbar.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mAnnotation.DrawLine(data);
        }

        public void onWhiteboardAllLinesCleared()
        {
            mAnnotation.Children.Clear();
        }

        /// <summary>
        /// The overlay lies over the shared app; the capture must not take it for a window hiding
        /// that app.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            NemoServiceFactory.getNemoService().AppSharingIgnoreCoveredWindow(new WindowInteropHelper(this).Handle, true);
        }

        private void BtnPen_Click(object sender, RoutedEventArgs e)
        {
            mAnnotation.SwitchTool(new DrawTool(DrawObject.DrawObjectTools.Nothing));
        }

        private void BtnMark_Click(object sender, RoutedEventArgs e)
        {
            mAnnotation.SwitchTool(new MarkTool());
        }

        private void BtnPointer_Click(object sender, RoutedEventArgs e)
        {
            mAnnotation.SwitchTool(new PointerTool());
        }

        /// <summary>
        /// The SDK answers with onAnnotationClosed, which closes this window.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().StopAnnotation();
        }
    }
}
