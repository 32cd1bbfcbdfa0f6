using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NemoClient.ViewModel;
using NemoFramework.Service;
using WinXYSDK;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// SharingCameraSettingWindow.xaml 的交互逻辑
    /// Picks the camera to share as content and starts the share; ShowDialog returns true when it
    /// did.
    /// </summary>
    public partial class SharingCameraSettingWindow : Window
    {
        private bool mStarted = false;
        private MediaDevInfoManaged[] mCameras;

        public SharingCameraSettingWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mCameras = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MDT_VIDEO_CAPTURE) ?? new MediaDevInfoManaged[0];
            cbCamera.ItemsSource = mCameras.Select(dev => dev.devFriendlyName).ToList();
            cbCamera.SelectedIndex = 0;
        }

        /// <summary>
        /// The chosen camera becomes the content camera. PrePlayDualStream stops a share of another
        /// kind first and restarts this one when that stop is done, so the stream is started here
        /// only when nothing is in the way.
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            MediaDevInfoManaged camera = mCameras.ElementAtOrDefault(cbCamera.SelectedIndex);
            if (camera == null) return;
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = MediaDevTypeManaged.MDT_VIDEO_CAPTURE;
            param.symbolicLink = camera.symbolicLink;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.VID_CAP_TYPE_CONTENT;
            NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.VID_CAP_TYPE_CONTENT);
            bool startNow = AppUIState.getIntance().PrePlayDualStream(UIDualStreamSharingType.Camera);
            AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Camera;
            if (startNow)
            {
                NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_SEND);
            }
            mStarted = true;
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
        }

        /// <summary>
        /// The result is set while closing, as AppUIState closes the dialog (left null when no
        /// share started); the call window, which the share menu disabled before opening this
        /// dialog, is enabled again.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (mStarted) DialogResult = true;
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
        }

        /// <summary>
        /// Also reached by Alt+F4; CloseSharingCameraSettingWindow drops it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
        }
    }
}
