using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using log4net;
using NemoClient.Controls.Animation;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// DataContext of ContentOnlyWindow: a call that only receives and sends content. It follows
    /// the same call steps as CallSessionViewModel, without video layout.
    /// </summary>
    public class ContentOnlyViewModel : CommonViewModel
    {
        private static ILog log = LogManager.GetLogger(typeof(ContentOnlyViewModel).Name);
        private static readonly int FAILURE_CLEAN_INTERVAL = 5000;

        private ContentOnlyWindow mWindow = null;
        private string mToolBarTitle = string.Empty;
        private string mUserNumber = string.Empty;
        private string mCallUrl = string.Empty;
        private Brush mShareWindowTipBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2394dc"));
        private Visibility mContentOnlyShareBtnVisible = Visibility.Visible;
        private BitmapImage mRemoteHeaderImage = null;
        private VideoLabel mCaptionVideoLabel = null;
        /// <summary>
        /// True from calling until the call ends; reset shows the disconnect reason only then.
        /// </summary>
        private bool mIsInCall = false;
        private int mPasswordRetryCount = 0;
        private string mPassword = string.Empty;
        private ICommand mPrepareContent;
        private ICommand mOpenMeetingMgr;

        /// <summary>
        /// Set by the window when it is built. When the window closes, AppUIState drops it, so a
        /// later disconnect does not close it a second time.
        /// </summary>
        public ContentOnlyWindow Window
        {
            get { return mWindow; }
            set
            {
                mWindow = value;
                srcWin = value;
                mWindow.Closed += (s, e) =>
                {
                    if (AppUIState.getIntance().mContentOnlyWindow == s)
                        AppUIState.getIntance().mContentOnlyWindow = null;
                };
            }
        }

        public string ToolBarTitle
        {
            get { return mToolBarTitle; }
            set
            {
                mToolBarTitle = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        public string UserNumber
        {
            get { return mUserNumber; }
            set
            {
                mUserNumber = value;
                RaisePropertyChanged("UserNumber");
            }
        }

        public Brush ShareWindowTipBg
        {
            get { return mShareWindowTipBg; }
            set
            {
                mShareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }
        }

        public Visibility ContentOnlyShareBtnVisible
        {
            get { return mContentOnlyShareBtnVisible; }
            set
            {
                mContentOnlyShareBtnVisible = value;
                RaisePropertyChanged("ContentOnlyShareBtnVisible");
            }
        }

        public BitmapImage RemoteHeaderImage
        {
            get { return mRemoteHeaderImage; }
            set
            {
                mRemoteHeaderImage = value;
                RaisePropertyChanged("RemoteHeaderImage");
            }
        }

        /// <summary>
        /// The sending toolbar's share button opens the share picker, as this window's own share
        /// buttons do.
        /// </summary>
        public ICommand PrepareContent
        {
            get { return mPrepareContent ?? (mPrepareContent = new RelayCommand(prepareContentExecute)); }
        }

        /// <summary>
        /// The sending toolbar's meeting manager button, as this window's own
        /// (ContentOnlyWindow.MeetingMgrBtn_Click).
        /// </summary>
        public ICommand OpenMeetingMgr
        {
            get
            {
                return mOpenMeetingMgr ?? (mOpenMeetingMgr = new RelayCommand(() =>
                {
                    AppUIState.getIntance().SetMeetingRoomNumber(UserNumber);
                    AppUIState.getIntance().OpenMeetingMgrWindow(false);
                }));
            }
        }

        public Visibility MeetingMgrBtnVisible { get; } = Visibility.Visible;
        public Visibility MeetingMgrForbiddenBtn { get; } = Visibility.Collapsed;

        /// <summary>
        /// A content-only call has no recording, speaker, camera, microphone or hands buttons, so
        /// the sending toolbar keeps them collapsed.
        /// </summary>
        public Visibility StartRecordBtnVisible { get; } = Visibility.Collapsed;
        public Visibility StartRecordForbiddenBtnVisible { get; } = Visibility.Collapsed;
        public Visibility StopRecordBtnVisible { get; } = Visibility.Collapsed;
        public Visibility StopRecordForbiddenBtnVisible { get; } = Visibility.Collapsed;
        public Visibility CloseVolumeBtnVisible { get; } = Visibility.Collapsed;
        public Visibility OpenVolumnBtnVisible { get; } = Visibility.Collapsed;
        public Visibility CloseCameraVisible { get; } = Visibility.Collapsed;
        public Visibility OpenCameraVisible { get; } = Visibility.Collapsed;
        public Visibility disableCameraVisible { get; } = Visibility.Collapsed;
        public Visibility MuteMicVisible { get; } = Visibility.Collapsed;
        public Visibility UnMuteVisible { get; } = Visibility.Collapsed;
        public Visibility HandsUpBtnVisible { get; } = Visibility.Collapsed;
        public Visibility HandsDownBtnVisible { get; } = Visibility.Collapsed;
        public Visibility EndSpeakerBtnVisible { get; } = Visibility.Collapsed;
        public Visibility HandsUpDisableBtnVisible { get; } = Visibility.Collapsed;

        public void Action_SelectAppToShare()
        {
            Action_SelectAppToShare(ShareAppSelectedItem);
        }

        public void onCalling(int callIndex, DeviceInfo target)
        {
            if (target == null)
            {
                log.Info("onCalling target is null ");
                return;
            }
            mIsInCall = true;
            UserNumber = target.Number;
            ToolBarTitle = target.Number;
            AppUIState.getIntance().SetRemoteHeaderImage(target.PortrailUrl);
        }

        /// <summary>
        /// As in the call window, a meeting number that differs from the dialled one is looked up
        /// again; onCallUrlInfo takes the answer.
        /// </summary>
        public void onCallConnected(int callIndex, string vcNumber)
        {
            mIsInCall = true;
            AppUIState.getIntance().CallIndex = callIndex;
            if (!string.IsNullOrEmpty(vcNumber) && UserNumber != vcNumber)
            {
                UserNumber = vcNumber;
                NemoServiceFactory.getNemoService().restGetCallUrlInfo(vcNumber);
            }
            ToolBarTitle = UserNumber;
        }

        public void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            if (info == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                return;
            }
            UserNumber = string.IsNullOrEmpty(info.number) ? info.callNumber : info.number;
            ToolBarTitle = info.callNumber;
        }

        /// <summary>
        /// A password given with a web link is checked at once; otherwise the window asks for it.
        /// The answer comes to onPasswordResult.
        /// </summary>
        public void onValidatPassword(DeviceInfo target, string callUrl)
        {
            mCallUrl = callUrl;
            UserNumber = target.Number;
            ToolBarTitle = target.Number;
            if (AppUIState.getIntance().SchemeCallHasPwd)
            {
                ValidatePassword(AppUIState.getIntance().SchemeCallPwd);
            }
            else
            {
                Window.spPassword.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// As in the call window, an empty password sends no request.
        /// </summary>
        public void ValidatePassword(string password)
        {
            mPassword = password;
            if (password.Length > 0)
                NemoServiceFactory.getNemoService().restValidateCalleePassword(UserNumber, password);
        }

        /// <summary>
        /// Same contract as the call window: false only on the third failure in a row.
        /// </summary>
        public bool onPasswordResult(bool succeed)
        {
            if (succeed)
            {
                mPasswordRetryCount = 0;
                Window.spPassword.Visibility = Visibility.Collapsed;
                AppUIState.getIntance().MakeCall(mCallUrl, CallModeManaged.CallModeManaged_Audio, "", "", "", "", mPassword);
                return true;
            }
            if (++mPasswordRetryCount >= 3)
            {
                mPasswordRetryCount = 0;
                return false;
            }
            Window.spPassword.Visibility = Visibility.Visible;
            AppUIState.getIntance().popupNotify((string)Application.Current.FindResource("MeetingPasswordError"), Window, 224, FAILURE_CLEAN_INTERVAL);
            return true;
        }

        /// <summary>
        /// Returns true when the caller may close the window. A call that was under way keeps the
        /// window while the disconnect reason is shown, then goes back as after any failed call.
        /// </summary>
        public bool reset(string disconnectReason)
        {
            AppUIState.getIntance().CallIndex = -1;
            log.Info("reset disconnect reason: " + disconnectReason + " inCall: " + mIsInCall);
            if (!mIsInCall)
                return true;
            mIsInCall = false;
            string showStr = Application.Current.TryFindResource(disconnectReason) as string ?? (string)Application.Current.FindResource("DefaultErrorTip");
            AppUIState.getIntance().popupNotify(showStr, Window, 250, FAILURE_CLEAN_INTERVAL, AppUIState.getIntance().onCallErrorClean);
            return false;
        }

        /// <summary>
        /// Hangs up and returns to the main window (an anonymous user is logged out). The window
        /// itself is closed by its owner or by the disconnect.
        /// </summary>
        public void endCall()
        {
            log.Info("endCall inCall: " + mIsInCall);
            mIsInCall = false;
            if (AppUIState.getIntance().CallIndex != -1)
            {
                AppUIState.getIntance().RejectCall(AppUIState.getIntance().CallIndex, string.Empty);
            }
            CloseCaptionNotifyPopWin();
            AppUIState.getIntance().CloseShareContentWindow();
            AppUIState.getIntance().CloseContentSendWindow();
            if (AppUIState.getIntance().mAnonymousLogin)
                AppUIState.getIntance().Logout();
            else
                AppUIState.getIntance().OpenMainControlWindow();
            AppUIState.getIntance().IsMeeting = false;
        }

        /// <summary>
        /// In chairman mode with content disabled the share button is hidden; it comes back when
        /// that ends, unless a share is running.
        /// </summary>
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            mConfInfo = info;
            if (info == null)
                return;
            bool limited = info.isChairmanMode && info.contentIsDisabled;
            ContentOnlyShareBtnVisible = (limited || AppUIState.getIntance().UIDualStreamSharingType != UIDualStreamSharingType.NONE) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// While content comes in, the "no content" hint with the share button gives way to it.
        /// </summary>
        public void onContentRecving(bool isRecving)
        {
            Window.contentBGHint.Visibility = isRecving ? Visibility.Collapsed : Visibility.Visible;
        }

        public void clearContentImage()
        {
            Window.contentCell.Source = null;
            Window.videoCell.Child = null;
            onContentRecving(false);
        }

        public void ShowToolBarWithAnimation()
        {
            AnimateToolBar(0, 56);
        }

        public void HideToolBarWithAnimation()
        {
            AnimateToolBar(56, 0);
        }

        private void AnimateToolBar(double from, double to)
        {
            GridLengthAnimation animation = new GridLengthAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(1000),
                From = new GridLength(from),
                To = new GridLength(to),
            };
            Window?.ContentToolBar.BeginAnimation(RowDefinition.HeightProperty, animation);
        }

        /// <summary>
        /// A "push" with text shows the caption at the top or bottom of the window; anything else
        /// removes it.
        /// </summary>
        public void OnCaptionNotify(CaptionNotify caption)
        {
            CloseCaptionNotifyPopWin();
            if (Window == null || caption == null || caption.action != "push" || string.IsNullOrEmpty(caption.content))
                return;
            mCaptionVideoLabel = new VideoLabel(Window);
            mCaptionVideoLabel.Background = Brushes.Transparent;
            mCaptionVideoLabel.SetChild(new TextBlock { Text = caption.content, Foreground = Brushes.White, FontSize = 20, FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap });
            bool atTop = caption.location == "top";
            mCaptionVideoLabel.SetPosition(0, atTop ? 50 : -(70 + 6), (int)Window.ActualWidth, 30 * caption.content.Split('\n').Length,
                HorizontalAlignment.Center, atTop ? VerticalAlignment.Top : VerticalAlignment.Bottom, Window, false);
            mCaptionVideoLabel.Show();
        }

        private void CloseCaptionNotifyPopWin()
        {
            mCaptionVideoLabel?.Close();
            mCaptionVideoLabel = null;
        }

        public void StartVote(ConfMgmtVoteSignature vo)
        {
            ViewModelLocator.Instance.CallSessionVM.StartVote(vo);
        }

        public void StopVote(ConfMgmtVoteSignature vo)
        {
            ViewModelLocator.Instance.CallSessionVM.StopVote(vo);
        }

        public void VoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            ViewModelLocator.Instance.CallSessionVM.VoteSignatureUser(user);
        }

        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            ViewModelLocator.Instance.CallSessionVM.AnswerPublish(result);
        }
    }
}
