/*
 * Backs the media-file sharing window: it lets the user pick a media file, sends the volume slider
 * to the media service and sets the window title on load. Choosing a file records its name and
 * path in the shared AppUIState and asks the service for the file's type and size. Oversized video
 * is rejected; any other file's type is mapped to a dual-stream mode. If that mode matches the
 * current one, the file is prepared at once; otherwise the mode is written to AppUIState.
 */
namespace NemoClient.ViewModel
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Win32;
    using NemoClient.View;
    using NemoClient.View.Utils;
    using NemoFramework.Service;
    using System.Windows;
    using System.Windows.Input;
    using WinXYSDK;

    public class MediaFileShareViewModel : ViewModelBase
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(CallSessionWindow).Name);
        private string mTitleName;
        /// <summary>
        /// Slider position on a 0 to 100 scale. The service receives it divided by 100, so the
        /// default 50 becomes 0.5.
        /// </summary>
        private double mVolumnValue = 50;
        private ICommand mOpenMediaFileCommand;
        private ICommand mLoadedCommand;

        public MediaFileShareViewModel()
        {

        }

        public string TitleName
        {
            get
            {
                return mTitleName;
            }
            set
            {
                mTitleName = value;
                RaisePropertyChanged("TitleName");
            }
        }

        public double VolumnValue
        {
            get
            {
                return mVolumnValue;
            }
            set
            {
                mVolumnValue = value;
                // Each assignment pushes the new level straight to the service, so 75 is sent as
                // 0.75. No property change is raised here.
                NemoServiceFactory.getNemoService().mediaFileAdjustVolume((float)(mVolumnValue/100.0f));
            }
        }

        public ICommand OpenMediaFileCommand
        {
            get
            {
                return mOpenMediaFileCommand ?? (mOpenMediaFileCommand = new RelayCommand(() =>
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = "Media Files(*.wmv,*.mp4,*.mpeg,*.avi,*.mov,*.rmvb,*.mkv,*.3gp,*.mp3,*.wav,*.wma)|*.wmv;*.mp4;*.mpeg;*.avi;*.mov;*.rmvb;*.mkv;*.3gp;*.mp3;*.wav;*.wma|All Files(*.*)|*.*";
                    dialog.FilterIndex = 1;
                    // Multiselect is on, but only FileName and SafeFileName are read below, and
                    // these hold the first selected file.
                    dialog.Multiselect = true;

                    if (dialog.ShowDialog() == true)
                    {
                        AppUIState.getIntance().MediaSharingFileName = dialog.SafeFileName;
                        AppUIState.getIntance().MediaSharingFilePath = dialog.FileName;
                        // This starting value is replaced by every switch case and is never read
                        // on the rejection path.
                        DualStreamModeManaged dsMode = DualStreamModeManaged.DSMODE_MAX;
                        MediaFileInfoManaged info = NemoServiceFactory.getNemoService().getMediaFileType(dialog.FileName);
                        // A file is rejected only when both dimensions are over the limit: 2560 by
                        // 1440 is rejected, while 2560 by 1080 passes because its height is not
                        // over 1080.
                        if (info.width > 1920 && info.height > 1080)
                        {
                            log.Error("sharing media file resulution large than 1080, height: "+info.height + " width: "+ info.width);
                            MessageHint((string)Application.Current.FindResource("MEDIA_SHARING_VIDEO_OUTOFRANGE"));
                        }
                        else
                        {
                            switch (info.type)
                            {
                                // Each listed file type maps to one stream mode; any other type
                                // falls back to the mixed mode.
                                case MediaFileTypeManaged.MFT_CMP_VIDEOFILE:
                                    dsMode = DualStreamModeManaged.DSMODE_PPTH264_PPTH264;
                                    break;
                                case MediaFileTypeManaged.MFT_VIDEOFILE:
                                    dsMode = DualStreamModeManaged.DSMODE_SMALLFILE_H264;
                                    break;
                                case MediaFileTypeManaged.MFT_AUDIOFILE:
                                    dsMode = DualStreamModeManaged.DSMODE_AUDIO;
                                    break;
                                default:
                                    dsMode = DualStreamModeManaged.DSMODE_MIX;
                                    break;
                            }
                            // When the mode already matches, the file is prepared here at the
                            // slider's volume; otherwise only the mode is stored and the file is
                            // not prepared in this method.
                            if (dsMode == AppUIState.getIntance().DualStreamMode)
                            {
                                NemoServiceFactory.getNemoService().mediaFilePrepare(dialog.FileName, (float)(mVolumnValue/100.0f));
                            }
                            else
                            {
                                AppUIState.getIntance().DualStreamMode = dsMode;
                            }
                        }
                    }
                }));
            }
        }

        private void MessageHint(string message)
        {
            // Shows the hint over the media window for 3000 ms, which is three seconds.
            AppUIState.getIntance().popupNotify(message, AppUIState.getIntance().ShareMediaWindow, 224, 3000, null);
        }

        public ICommand LoadedCommand
        {
            get
            {
                return mLoadedCommand ?? (mLoadedCommand = new RelayCommand(() =>
                {
                    // Runs when the window loads. It shows the name the open command stored as the
                    // title and disables the parent window's buttons.
                    TitleName = AppUIState.getIntance().MediaSharingFileName;
                    AppUIState.getIntance().ParentWindowBtnDisable();
                }));
            }
        }
    }
}
