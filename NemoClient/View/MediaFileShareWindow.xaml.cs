using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using NemoClient.ViewModel;
using NemoFramework.Service;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// MediaFileShareWindow.xaml 的交互逻辑
    /// Panel of a local media file share: its name, the volume, and another file to share. It has
    /// no frame; the share, and this window with it, ends from the sending toolbar.
    /// </summary>
    public partial class MediaFileShareWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MediaFileShareWindow).Name);
        private MediaFileShareViewModel mViewModel = new MediaFileShareViewModel();
        private bool mWaitRestartDualStream = false;

        public MediaFileShareWindow()
        {
            InitializeComponent();
            DataContext = mViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mViewModel.LoadedCommand.Execute(null);
        }

        /// <summary>
        /// LoadedCommand disabled the parent's share buttons; they come back with the window gone.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().ParentWindowResume();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// A file of another kind changes DualStreamMode without being prepared; the stream is
        /// stopped here and CheckRestartDualStream starts it again in the new mode.
        /// </summary>
        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            DualStreamModeManaged mode = AppUIState.getIntance().DualStreamMode;
            mViewModel.OpenMediaFileCommand.Execute(null);
            if (mode != AppUIState.getIntance().DualStreamMode)
            {
                mWaitRestartDualStream = true;
                NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex, mode, DualStreamTypeManaged.FILE);
            }
        }

        /// <summary>
        /// Asked when the dual stream has stopped: true when the stop was this window's own
        /// restart, which then starts the stream again and keeps the window open.
        /// </summary>
        public bool CheckRestartDualStream()
        {
            if (mWaitRestartDualStream)
            {
                mWaitRestartDualStream = false;
                NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.SDK_DUAL_STREAM_LOCAL_FILE);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The media engine reports on the file being shared; the name shown follows the file last
        /// chosen.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("onMediaFileEvent, file: " + AppUIState.getIntance().MediaSharingFileName);
            mViewModel.TitleName = AppUIState.getIntance().MediaSharingFileName;
        }
    }
}
