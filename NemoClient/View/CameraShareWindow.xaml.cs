using System;
using System.Windows;
using System.Windows.Input;
using NemoFramework.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// CameraShareWindow.xaml 的交互逻辑
    /// Preview of the camera being shared as content. It has no frame; the share, and this window
    /// with it, ends from the sending toolbar.
    /// </summary>
    public partial class CameraShareWindow : Window
    {
        public CameraShareWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            videoCell.Child = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.VID_CAP_TYPE_CONTENT);
        }

        /// <summary>
        /// The window closes with the camera share. The content camera is released here, since the
        /// sending toolbar clears the share type before the stopped state arrives; the video element
        /// is detached, so it can be placed in another window later.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            videoCell.Child = null;
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.VID_CAP_TYPE_CONTENT);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
