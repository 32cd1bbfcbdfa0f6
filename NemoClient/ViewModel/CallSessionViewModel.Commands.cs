/*
 * Exposes the call window's bindable properties and commands, and turns state changes and button
 * presses into calls on the Nemo service, AppUIState and DataManager. Each property setter raises
 * a change notification, and the State setter also drives side effects: a camera preview and
 * calling popup when a call starts, a timed notice once connected, and a self-clearing error popup
 * on failure. Most commands are RelayCommands built on the first read of their property and kept
 * in a field, so bindings reuse one instance. LoadedCommand hands the window to setSrcWin and then
 * uses srcWin, which later popups and dialogs take as their owner. UnLoadedCommand stops the
 * timers, disposes layout cells and closes the calling popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using UICommons.Base;
using NemoClient.View.CallWindows;
using GalaSoft.MvvmLight.Command;
using NemoFramework.Service;
using WinXYSDK;
using NemoFramework.Utils.Common;
using NemoClient.View;
using NemoClient.Locator;
using System.IO.Packaging;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using NemoClient.View.Utils;
using System.Windows.Forms.Integration;
using NemoClient.ViewModel.Enums;



namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// Window title text. Null is ignored, and setting an equal string raises no notification.
        /// </summary>
        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                if (value != null
                    && !value.Equals(mTitle))
                {
                    mTitle = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Device number text, with the same rule as Title: null is dropped and an unchanged value
        /// raises no notification.
        /// </summary>
        public string DeveiceNumber
        {
            get
            {
                return mDeviceNumber;
            }
            set
            {
                if (value != null
                    && !value.Equals(mDeviceNumber))
                {
                    mDeviceNumber = value;
                    this.RaisePropertyChanged("DeveiceNumber");
                }
            }
        }
        

        /// <summary>
        /// Unlike the string properties, this setter raises PropertyChanged even when the value is
        /// unchanged, so bindings refresh on every assignment.
        /// </summary>
        public UICallSessionMode CallSessionMode
        {
            get
            {
                return mCallSessionMode;
            }
            set
            {
                mCallSessionMode = value;
                this.RaisePropertyChanged("CallSessionMode");
            }
        }

        /// <summary>
        /// Call state; changing it also refreshes CallSessionMode and runs state-specific side
        /// effects. Assigning the current value does nothing at all.
        /// </summary>
        public CallSessionState State
        {
            get
            {
                return mState;
            }
            set
            {
                if (mState != value)
                {
                    mState = value;
                    this.RaisePropertyChanged("State");
                    // The mode is copied from the global AppUIState on every real state change, so
                    // the view reflects whatever mode was set there before the transition.
                    CallSessionMode = AppUIState.getIntance().CallSessionMode;
                    if (State == CallSessionState.eCallConnected)
                    {
                        startNotifyTimer();
                    }

                    if (mState == CallSessionState.eCallFailure
                        || mState == CallSessionState.eCallLongInfoFailure)
                    {
                        // Both failure states show ErrorString in a popup owned by srcWin, and
                        // OnTimedFailureCleanCallBack is passed with FAILURE_CLEAN_INTERVAL so the
                        // failure gets cleaned up through that callback.
                        AppUIState.getIntance().popupNotify(ErrorString, srcWin, 250, FAILURE_CLEAN_INTERVAL, OnTimedFailureCleanCallBack,14,0.8,false);
                    }
                    // Entering eCalling selects the main camera from the configured video input,
                    // starts it and shows its preview in the outgoing-call area.
                    if (mState == CallSessionState.eCalling)
                    {
                        WinXYSDK.ChooseDevParamManaged vidParam = new WinXYSDK.ChooseDevParamManaged();
                        vidParam.devType = MediaDevTypeManaged.eVideoCapture;
                        vidParam.symbolicLink = AppUIState.getIntance().AppSettingsInfo.videoInID;
                        vidParam.vidCapOrdinal = VideoCaptureOrdinalManaged.eCameraMain;

                        NemoServiceFactory.getNemoService().ChooseMediaDev(vidParam);
                        NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.eCameraMain);
                        // The service returns the camera's preview element, which may still sit
                        // inside another container from an earlier call or the small window.
                        FrameworkElement element = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.eCameraMain);

                        // WPF lets an element have only one parent, so the preview is detached
                        // from its current Border before it is placed in OutgoingCallBd below;
                        // otherwise that assignment would fail.
                        if (element.Parent != null && element.Parent is Border)
                        {
                            (element.Parent as Border).Child = null;
                        }
                        else
                        {
                            
                            System.Windows.Forms.Integration.ElementHost elemhost = new System.Windows.Forms.Integration.ElementHost();
                            System.Windows.Forms.Integration.WindowsFormsHost winhost = new System.Windows.Forms.Integration.WindowsFormsHost();
                            Window smallWindow = null;
                            // Scans every open window for the one named "smallRoot". If more than
                            // one matched, the last one found would be used.
                            foreach (Window win1 in Application.Current.Windows)
                            {
                                if (win1.Name.Equals("smallRoot"))
                                {
                                    smallWindow = win1;
                                }

                            }
                            if (smallWindow != null)
                            {
                                if (element?.Parent != null)
                                {
                                    // Inside the small window the preview can sit in a
                                    // WindowsFormsHost named "winVedio" that wraps an ElementHost;
                                    // clearing that host's child frees the element for reuse.
                                    winhost = smallWindow.FindName("winVedio") as System.Windows.Forms.Integration.WindowsFormsHost;
                                    elemhost = winhost?.Child as System.Windows.Forms.Integration.ElementHost;
                                    if (elemhost != null)
                                    {
                                        elemhost.Child = null;
                                        log.Info("remove.elemhost.Child ");
                                    }
                                }
                            }

                        }
                        
                        // The same element is recorded as the small-window element and passed to
                        // updateSmallVideo before it becomes the child of OutgoingCallBd.
                        SmallWindowElement = element;
                        MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                        updateSmallVideo?.Invoke(element,false);
                        OutgoingCallBd.Child = element;

                        // The calling popup is skipped in NemoLive mode. Elsewhere it is shown
                        // modelessly, owned by srcWin and left off the taskbar, and
                        // UnLoadedCommand closes it.
                        if (AppUIState.getIntance().CallSessionMode != UICallSessionMode.NemoLive)
                        {
                            CallingPopWin = new CallingWindow();
                            CallingPopWin.Owner = srcWin;
                            CallingPopWin.ShowInTaskbar = false;
                            CallingPopWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            CallingPopWin.Show();
                        }
                        
                    }

                }
            }
        }

        /// <summary>
        /// Called when the state becomes eCallConnected. Three seconds later it shows a one-time
        /// notice made of two resource strings around UserDisplayName.
        /// </summary>
        public  void startNotifyTimer()
        {
            notifyTimer.Interval = TimeSpan.FromSeconds(3);
            // The handler stops the timer first so the notice fires once per start rather than
            // every three seconds.
            notifyTimer.Tick += (s, e) =>
            {
                notifyTimer.Stop();
                string firstmsg1 = (string)Application.Current.FindResource("firstJoinMeeting1");
                string firstmsg2 = (string)Application.Current.FindResource("firstJoinMeeting2");

                PopupNotify popui = new PopupNotify();
                popui.SetParameter(firstmsg1 + UserDisplayName + firstmsg2, srcWin, 300, 3000, null, 14, 0.8, false);
            };
            notifyTimer.Start();
        }

        /// <summary>
        /// Runs after a failure popup's interval. Assigning eCallInit goes through the State
        /// setter, which raises the change and refreshes the mode, but none of the branches for
        /// connected, failure or calling apply.
        /// </summary>
        private void OnTimedFailureCleanCallBack()
        {
            State = CallSessionState.eCallInit;
            AppUIState.getIntance().onCallErrorClean();
            // The app exits only if all three hold: it was not an online startup, quitting at call
            // end is requested, and this was not a scheme-triggered auto-login.
            if (!AppUIState.getIntance().IsOnlineStartup && AppUIState.getIntance().mQuitWhenCallFinish && !AppUIState.getIntance().IsSchemeCallAutoLogin )
            {
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// Popup callback for a password error. Resetting the flag lets the next failure raise the
        /// popup again, because the PasswordError setter only acts when the value actually changes.
        /// </summary>
        private void OnPasswordFailureCleanCallback()
        {
            PasswordError = false;
        }

        /// <summary>
        /// Stores the given string and show state for binding as they are. The string is not looked
        /// up as a resource key here.
        /// </summary>
        public void HintResourceStringShow(string resourceStr, MsgIncallShowState state)
        {
            try
            {
                MsgString = resourceStr;
                MsgIncallState = state;
            }
            catch (ResourceReferenceKeyNotFoundException)
            {
                log.Error("HintMessageShow Resource: " + resourceStr + " Not Found");
            }
        }

        /// <summary>
        /// Text shown by the failure popup in the State setter, so it should be set before State
        /// moves to a failure value. Null and unchanged values are ignored.
        /// </summary>
        public string ErrorString
        {
            get
            {
                return mErrorString;
            }
            set
            {
                if (value != null
                    && !value.Equals(mErrorString))
                {
                    mErrorString = value;
                    this.RaisePropertyChanged("ErrorString");
                }
            }
        }

        /// <summary>
        /// Setting true raises the change and shows the "MeetingPasswordError" popup. Its callback
        /// later sets the flag back to false, and that path only raises the change.
        /// </summary>
        public bool PasswordError
        {
            get
            {
                return mPasswordError;
            }
            set
            {
                if (value != mPasswordError)
                {
                    mPasswordError = value;
                    this.RaisePropertyChanged("PasswordError");
                    if (mPasswordError == true)
                    {
                        string passwordError = (string)Application.Current.FindResource("MeetingPasswordError");
                        AppUIState.getIntance().popupNotify(passwordError, srcWin, 224, FAILURE_CLEAN_INTERVAL, OnPasswordFailureCleanCallback, 14, 0.8, false);
                    }
                }
                 
            }
        }

        /// <summary>
        /// The four Visibility properties below store the value and always raise PropertyChanged,
        /// even when it is unchanged. The camera and volume commands switch each pair so only one
        /// button of the pair is visible.
        /// </summary>
        public Visibility OpenVolumnBtnVisible
        {
            get
            {
                return mOpenVolumnBtnVisible;
            }
            set
            {
                mOpenVolumnBtnVisible = value;
                this.RaisePropertyChanged("OpenVolumnBtnVisible");
            }
        }

        public Visibility CloseVolumeBtnVisible
        {
            get
            {
                return mCloseVolumeBtnVisible;
            }
            set
            {
                mCloseVolumeBtnVisible = value;
                this.RaisePropertyChanged("CloseVolumeBtnVisible");
            }
        }

        public Visibility CloseCameraVisible
        {
            get
            {
                return closeCameraVisible;
            }
            set
            {
                closeCameraVisible = value;
                this.RaisePropertyChanged("CloseCameraVisible");
            }
        }

        public Visibility OpenCameraVisible
        {
            get
            {
                return openCameraVisible;
            }
            set
            {
                openCameraVisible = value;
                this.RaisePropertyChanged("OpenCameraVisible");
            }
        }

        #region  AI识别命令处理接口

        /// <summary>
        /// Turns AI face detection off: closes the more-options popup, swaps the detect buttons,
        /// clears the stored AI parameters and user info, and closes every AI display popup, hidden
        /// or shown.
        /// </summary>
        public ICommand HandleCloseFaceDetect
        {
            get
            {
                if (mHandleCloseFaceDetect == null)
                {
                    mHandleCloseFaceDetect = new RelayCommand(() =>
                    {
                        pop_more.IsOpen = false;
                        btn_close_facedetect.Visibility = Visibility.Collapsed;
                        btn_open_facedetect.Visibility = Visibility.Visible;
                        mCallLayoutAiOn = false;
                        DataManager.GetInstance().mAiParam.Clear();
                        DataManager.GetInstance().mAiUserInfo.Clear();

                        // Every window is closed before its list is cleared. Clearing inside the
                        // loop would change the collection during the foreach and throw.
                        foreach (AiDisplayPopWin win in mCurHideAiDisplayPop)
                        {
                            win.Close();
                        }
                        foreach(AiDisplayPopWin win in mCurShowAiDisplayPopList)
                        {
                            win.Close();

                        }
                        mCurShowAiDisplayPopList.Clear();
                        mCurHideAiDisplayPop.Clear();
                    });

                }
                return mHandleCloseFaceDetect;

            }
        }

        /// <summary>
        /// Turning detection on only sets the flag and swaps the buttons. The AI data and popups
        /// are left as they are until results arrive elsewhere.
        /// </summary>
        public ICommand HandleOpenFaceDetect
        {
            get
            {
                if (mHandleOpenFaceDetect == null)
                {
                    mHandleOpenFaceDetect = new RelayCommand(() =>
                    {
                        pop_more.IsOpen = false;
                        btn_open_facedetect.Visibility = Visibility.Collapsed;
                        btn_close_facedetect.Visibility = Visibility.Visible;
                        mCallLayoutAiOn = true;

                    });

                }
                return mHandleOpenFaceDetect;
            }
         }
        #endregion
        /// <summary>
        /// Closes the more-options popup and asks the service for the share-conference information
        /// for the current UserNumber.
        /// </summary>
        public ICommand HandleInviteCall
        {
            get
            {
                if (mHandleInviteCall == null)
                {
                    mHandleInviteCall = new RelayCommand(() =>
                    {
                        pop_more.IsOpen = false;
                        NemoServiceFactory.getNemoService().restGetShareConference(UserNumber);
                    });

                }
                return mHandleInviteCall;
            }
        }

        /// <summary>
        /// Enters full screen. In NemoLive mode the side column is collapsed to width 0 and the web
        /// overlay hidden first.
        /// </summary>
        public ICommand BtnFullScreen_Click
        {
            get
            {
                if (btnFullScreen_Click == null)
                {
                    btnFullScreen_Click = new RelayCommand(() =>
                    {
                        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                        {
                            updateColumnNemoLiveWidth(0);
                            mWebBrowserOverlay.Hide();
                        }
                        // IsCancel makes Esc press the quit button while in full screen; the quit
                        // command and the maximize command both set it back to false.
                        quitFullScreenBtn.IsCancel = true;
                        quitFullScreenBtn.Visibility = Visibility.Visible;
                        fullScreenBtn.Visibility = Visibility.Collapsed;
                        SwitchWindowState(true);
                    });

                }
                return btnFullScreen_Click;
            }
        }

        /// <summary>
        /// Leaves full screen and mirrors BtnFullScreen_Click: the NemoLive column goes back to 380
        /// and the overlay is shown again. The top bar height is set back to 30.
        /// </summary>
        public ICommand BtnQuitFullScreen_Click
        {
            get
            {
                if (btnQuitFullScreen_Click == null)
                {
                    btnQuitFullScreen_Click = new RelayCommand(() =>
                    {
                        if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                        {
                            updateColumnNemoLiveWidth(380);
                            mWebBrowserOverlay.Show();
                        }
                        windowTopBar.Height = new GridLength(30);
                        quitFullScreenBtn.IsCancel = false;
                        quitFullScreenBtn.Visibility = Visibility.Collapsed;
                        fullScreenBtn.Visibility = Visibility.Visible;
                        SwitchWindowState(true);
                    });

                }
                return btnQuitFullScreen_Click;
            }
        }

        /// <summary>
        /// EndMeeting and DropCall each wrap Action_DropCall in their own command instance, so they
        /// behave the same.
        /// </summary>
        public ICommand EndMeeting
        {
            get
            {
                if (endMeeting == null)
                {                  
                    endMeeting = new RelayCommand(Action_DropCall);
                }
                return endMeeting;
            }
        }
        public ICommand SelectAppToShare
        {
            get
            {
                if (selectAppToShare == null)
                {
                    selectAppToShare = new RelayCommand(Action_SelectAppToShare);
                }
                return selectAppToShare;
            }
        }

        /// <summary>
        /// Parameterless form for the command, sharing whichever app is selected in
        /// ShareAppSelectedItem.
        /// </summary>
        public void Action_SelectAppToShare()
        {
            Action_SelectAppToShare(ShareAppSelectedItem);
        }

        /// <summary>
        /// Passes the routed event args on to Action_ScreenListBox_selete.
        /// </summary>
        public ICommand ScreenListBox_selete
        {
            get
            {
                if (screenListBox_selete == null)
                {
                    screenListBox_selete = new RelayCommand<RoutedEventArgs>((e) =>
                    {
                        Action_ScreenListBox_selete(e);
                    });
                }
                return screenListBox_selete;
            }
        }
        
        /// <summary>
        /// Handles a pick in the share list. It reads the position from screenListBox, but the
        /// action is chosen by the Tag of the item the locator's CallSessionVM has selected.
        /// </summary>
        public void Action_ScreenListBox_selete(RoutedEventArgs e)
        {

            int selectedIndex = screenListBox.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, for example after the list is reset,
            // so there is nothing to share.
            if (selectedIndex == -1) return;

            // 点击列表项之后要关闭弹出框，但是弹出框关闭后，会自动向下移动，所以此处关闭弹出框也会触发onItemClick事件，所以取消掉即可
            SharingPupup.IsOpen = false;

            switch (ViewModelLocator.Instance.CallSessionVM.ScreenListSelectedItem.Tag)
            {
                // Only document sharing sets mIsSharing here, and the selected index goes to
                // shareContentExecute. Media sharing also leaves the share button enabled.
                case MoreOptionTag.SHARE_DOC:
                    mIsSharing = true;
                    DisableSharingBtn();
                    shareContentExecute(selectedIndex);
                    break;
                case MoreOptionTag.SHARE_MEDIA:
                    OpenMediaFile();
                    break;
                case MoreOptionTag.SHARE_WHITEBOARD:
                    DisableSharingBtn();
                    // Starts a whiteboard on the current call index and records that this client
                    // opened it.
                    NemoServiceFactory.getNemoService().startWhiteboard(AppUIState.getIntance().CallIndex, "whiteboard");
                    AppUIState.getIntance().WhiteboardOpenBySelf = true;
                    break;
                case MoreOptionTag.SHARE_CAMERA:
                    // The call window is disabled before the camera-share settings window opens.
                    // Tags that match no case do nothing.
                    SetWindowEnableStatus(false);
                    AppUIState.getIntance().OpenSharingCameraSettingWindow_CallSession();//同时双流相机侧流
                    break;
            }
        }

        public ICommand SettingBtn_Click
        {
            get
            {
                if (settingBtn_Click == null)
                {
                    settingBtn_Click = new RelayCommand(Action_SettingBtn_Click);
                }
                return settingBtn_Click;
            }
        }
        
        /// <summary>
        /// Closes the more-options popup and disables the call window before opening the settings
        /// window.
        /// </summary>
        public void Action_SettingBtn_Click()
        {
            pop_more.IsOpen = false;
            SetWindowEnableStatus(false);
            AppUIState.getIntance().OpenSettingWindow();
        }

        /// <summary>
        /// Returns the stored command if one was set; otherwise a new RelayCommand for
        /// Action_StartRecordBtn_Click.
        /// </summary>
        public ICommand StartRecordBtn_Click
        {
            get
            {
                return startRecordBtn_Click ?? new RelayCommand(Action_StartRecordBtn_Click);
            }
        }
        
        /// <summary>
        /// Recording starts only with record permission, when no conference info is loaded or it
        /// allows recording, and when no other user is recording. Example: with permission,
        /// mConfInfo null and no other recorder, the storage check runs; if
        /// mConfInfo.recordIsDisabled is true, it returns at once.
        /// </summary>
        public void Action_StartRecordBtn_Click()
        {
            if (!(mIsHasPermissionToRecord && (mConfInfo == null || !mConfInfo.recordIsDisabled)) || mIsOtherUserRecorded)
            {
                return;
            }
            // This only asks the service to check charge storage against mRecordingUrl. Starting
            // the recording itself is not done in this method.
            NemoServiceFactory.getNemoService().restCheckChargeStorage(mRecordingUrl);
        }

        public ICommand StopRecordBtn_Click
        {
            get
            {
                return stopRecordBtn_Click ?? (stopRecordBtn_Click = new RelayCommand(Action_StopRecordBtn_Click));
            }
        }
        
        /// <summary>
        /// After asking to stop, the hint says where the file is saved: the user's folder when the
        /// cloud meeting room number equals UserNumber, otherwise the admin folder.
        /// </summary>
        public void Action_StopRecordBtn_Click()
        {
            RequestStopRecord();

            if (AppUIState.getIntance().CloudMeetingRoom.meetingNumber.Equals(UserNumber))
                HintMessageShow("recordSaveInMyFolder", MsgIncallShowState.MsgIncallShow);
            else
                HintMessageShow("recordSaveInAdminFolder", MsgIncallShowState.MsgIncallShow);
        }

        /// <summary>
        /// The only command property here with a setter, so the command can be replaced from
        /// outside.
        /// </summary>
        public ICommand SwitchLayoutModeBtn_Click
        {
            get
            {
                if (switchLayoutModeBtn_Click == null)
                {
                    switchLayoutModeBtn_Click = new RelayCommand(Action_SwitchLayoutModeBtn_click);
                }
                return switchLayoutModeBtn_Click;
            }
            set
            {
                switchLayoutModeBtn_Click = value;
            }
        }
        
        /// <summary>
        /// Cycles the layout. During content receiving it steps through the content layout modes;
        /// otherwise it toggles gallery mode. Label positions are then updated for the current
        /// full-screen state.
        /// </summary>
        public void Action_SwitchLayoutModeBtn_click()
        {
            UILayoutContentRecvMode crm = DataManager.GetInstance().ContentRecvLayoutMode;

            if (DataManager.GetInstance().IsContentRecv)
            {
                // 双流时，有三种模式
                // 1、按钮按一次，显示左一右二
                // 2、按钮按二次，显示上一下二
                // 3、按钮按三次，内容显示在第一行
                if (crm == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC)
                {
                    // TWO_PIC_SYMMETRIC wraps back to MULTI_PIC_CONTENT_HIGH_PRIORITY, and any
                    // other mode moves to the next enum value. For example, the value just before
                    // TWO_PIC_SYMMETRIC advances to it, and the next press wraps.
                    crm = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
                }
                else
                {
                    crm = crm + 1;
                }
                
                // The new mode is written back to DataManager before LayoutModeChanged runs, so
                // the redraw sees it.
                DataManager.GetInstance().ContentRecvLayoutMode = crm;

                LayoutModeChanged();

            }
            else
            {
                DataManager.GetInstance().IsLayoutIsGalleryMode = !DataManager.GetInstance().IsLayoutIsGalleryMode;
                LayoutModeChanged();
            }
            UpdateLabelPosition(mFullScreenState);
        }

        public ICommand DropCall
        {
            get
            {
                if (dropCall == null)
                {
                    dropCall = new RelayCommand(Action_DropCall);
                }
                return dropCall;
            }
        }
        
        /// <summary>
        /// Hangs up an active call. isRejectCall must be set before endCallExecute, which shares
        /// the end path with Action_RejectCall.
        /// </summary>
        public void Action_DropCall()
        {
            isRejectCall = false;
            endCallExecute();
        }

        public ICommand RejectCall
        {
            get
            {
                if (rejectCall == null)
                {
                    rejectCall = new RelayCommand(Action_RejectCall);
                }
                return rejectCall;
            }
        }
        
        /// <summary>
        /// Declines an incoming call through the same endCallExecute path, with isRejectCall set to
        /// true.
        /// </summary>
        public void Action_RejectCall()
        {
            isRejectCall = true;
            endCallExecute();
        }

        public ICommand AnswerCall
        {
            get
            {
                if (answerCall == null)
                {
                    answerCall = new RelayCommand(Action_AnswerCall);
                }
                return answerCall;
            }
        }
        
        /// <summary>
        /// In the failure and password-required states this button only resets State to eCallInit.
        /// In any other state it answers DataManager's incoming call session.
        /// </summary>
        public void Action_AnswerCall()
        {
                log.Info("AnswerCallExecute  State:" + State);
                if (CallSessionState.eCallFailure == State || CallSessionState.eCallRequirePassword == State)
                {
                    State = CallSessionState.eCallInit;
                    return;
                }
                else
                {
                    AppUIState.getIntance().AnswerCall(DataManager.GetInstance().IncomingCallSession);
                }
        }

        public ICommand BtnMainMinimize_Click
        {
            get
            {
                if (btnMainMinimize_Click == null)
                {
                    btnMainMinimize_Click = new RelayCommand(Action_BtnMainMinimize_Click);
                }
                return btnMainMinimize_Click;
            }
        }
        
        /// <summary>
        /// Minimizes the window. When no sharing is running it also switches to the small window
        /// and lays out labels for the non-full-screen state.
        /// </summary>
        public void Action_BtnMainMinimize_Click()
        {
            WindowState = WindowState.Minimized;
            if (!AppUIState.getIntance().isSharing)
            {
                Action_SmallWindow();
                UpdateLabelPosition(false);
            }

        }

        /// <summary>
        /// If the window is not Normal while in full screen, the max button images and the
        /// full-screen buttons are restored first. SwitchWindowState(false) runs in every case.
        /// </summary>
        public ICommand BtnMainMaximize_Click
        {
            get
            {
                if (btnMainMaximize_Click == null)
                {
                    btnMainMaximize_Click = new RelayCommand(() =>
                    {
                        if (WindowState != WindowState.Normal)
                        {
                            if (mFullScreenState)
                            {
                                AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
                                AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
                                AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
                                quitFullScreenBtn.IsCancel = false;
                                quitFullScreenBtn.Visibility = Visibility.Collapsed;
                                fullScreenBtn.Visibility = Visibility.Visible;
                            }
                        }
                        SwitchWindowState(false);
                    });

                }
                return btnMainMaximize_Click;
            }
        }

        public ICommand BtnMainClose_Click
        {
            get
            {
                if (btnMainClose_Click == null)
                {
                    // Asks for confirmation in a modal dialog centered on the call window. The
                    // window is closed only when the result is RET_CONFIRM; any other result
                    // leaves the call running.
                    btnMainClose_Click = new RelayCommand(() =>
                    {
                        TipWindow tipWin = new TipWindow((string)Application.Current.FindResource("Exitthemeeting"),
                            (string)Application.Current.FindResource("ExitthemeetingTip"));
                        tipWin.Owner = srcWin;
                        tipWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        tipWin.ShowDialog();
                        if (tipWin.tipWindowResult == TipWindowResult.RET_CONFIRM)
                        {
                            srcWin.Close();

                        }
                    });

                }
                return btnMainClose_Click;
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                if (mLoadedCommand == null)
                {
                    // Runs when the call window loads. setSrcWin must come before the code below,
                    // which reads srcWin.
                    mLoadedCommand = new RelayCommand<Window>((Window e) => {

                        Win32.BringWindowToTop(new WindowInteropHelper(e).Handle);

                        setSrcWin(e);
                        // Centers a window of 854 by 566 inside the work area. Example: with a
                        // 1920 by 1040 work area, Left = (1920 - 854) / 2 = 533 and Top = (1040 -
                        // 566) / 2 = 237.
                        e.Left = (SystemParameters.WorkArea.Width - 854)/2;
                        e.Top = (SystemParameters.WorkArea.Height - 566)/2;

                        // The resizer is created only once, so reloading the window keeps the
                        // first one.
                        if (mResizer == null)
                        {
                            mResizer = new WindowResizer(srcWin);
                        }
                        srcWin.ShowActivated = false;

                        // Initializes layout cell resources, the timers, speaker volume, call
                        // info, recording state and audio input timer before the content grid is
                        // shown.
                        InitMaxLayoutCellResource();
                        initTimer();
                        initRecordTimer();
                        initRecordIconTimer();
                        initSpeakerVolume();
                        initCallSessionInfo();
                        initRecrod();
                        initAudioInputTimer();

                        // Starts with the call content visible and the on-hold grid hidden, with
                        // no local parallel session and no active layout.
                        OnholdStateMsgTB.Text = DataManager.GetInstance().UserDisplayName;
                        CallSessionContent.Visibility = Visibility.Visible;
                        OnholdGrid.Visibility = Visibility.Collapsed;
                        DataManager.GetInstance().IsLocalParallelSession = false;
                        DataManager.GetInstance().ActiveLayoutInfo = null;
                        // Branded builds replace the NemoLive hint and the window title. The
                        // TorreRa key keeps both defaults.
                        if (!VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaCustomizedName))
                        {
                            NemoLiveTitle.Text = (string)Application.Current.FindResource("CUSTOM_HINT_NEMO_LIVE");
                            if (VersionUtil.CustomerizedKey.Equals(VersionUtil.RENREDEXCustomizedName))
                                srcWin.Title = (string)Application.Current.FindResource("CUSTOM_RENREDEX_TITLE");
                            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.LorleliaCustomizedName))
                                srcWin.Title = (string)Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.ValsaZaCustomizedName))
                                srcWin.Title = (string)Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.MitaRoCustomizedName))
                                srcWin.Title = (string)Application.Current.FindResource("CUSTOM_MITARO_TITLE");
                            else if (VersionUtil.CustomerizedKey.Equals(VersionUtil.PriteToCustomizedName))
                                srcWin.Title = (string)Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");                          

                        }
                        // Certain customization keys also hide the invite-call URL, whatever the
                        // title branch above chose.
                        if (VersionUtil.CustomerizedKey.Equals("renledex"))
                        {
                             InviteCallUrlVisible = Visibility.Collapsed;
                        }
                        if (VersionUtil.CustomerizedKey.Equals("Welratix")|| VersionUtil.CustomerizedKey.Equals("melmerix"))
                        {
                            InviteCallUrlVisible = Visibility.Collapsed;
                        }


                        log.Debug("LoadedCommand");
                        // Focusing is queued at Render priority so it runs after higher-priority
                        // dispatcher work, giving the password box time to be ready for focus.
                        srcWin.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => {
                            log.Debug("LoadedCommand0");
                            passwordBox.Focus();
                        }));

                        // Continuous together with SystemRequired and DisplayRequired asks Windows
                        // to keep the system and screen awake until the execution state is changed
                        // again.
                        Win32.SetThreadExecutionState(Win32.ExecutionFlag.SystemRequired | Win32.ExecutionFlag.DisplayRequired | Win32.ExecutionFlag.Continuous);

                        srcWin.SourceInitialized += new EventHandler(CallSessionWindow_SourceInitialized);
                        initVideoGrid();
                    });

                }
                return mLoadedCommand;
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {
                if (mUnLoadedCommand == null)
                {
                    // Teardown: stops every timer, clears the AI and connected flags, disposes
                    // each layout cell before clearing the map, closes the calling popup if open,
                    // and resets the call session state in DataManager.
                    mUnLoadedCommand = new RelayCommand(() =>
                    {
                        stopAllTimer();
                        mCallLayoutAiOn = false;
                        mIsConnected = false;
                        foreach (var item in mLayoutCellList)
                        {
                            item.Value.Dispose();
                        }
                        mLayoutCellList.Clear();
                        if (CallingPopWin != null)
                        {
                            CallingPopWin.Close();
                            CallingPopWin = null;
                        }
                        DataManager.GetInstance().ResetCallSessionSta();
                    });

                }
                return mUnLoadedCommand;
            }
        }

        public ICommand PrepareContent
        {
            get
            {
                if (prepareContent == null)
                {
                    prepareContent = new RelayCommand(prepareContentExecute);
                }
                return prepareContent;
            }
        }

        public ICommand OpenMeetingMgr
        {
            get
            {
                if (openMeetingMgr == null)
                {
                    openMeetingMgr = new RelayCommand(() =>
                    {
                        log.Info("openMeetingMgrExecute  ");
                        // The meeting manager opens only when a user number is known. Display name
                        // and room number are stored before the window opens, and NemoLive mode is
                        // passed as a flag.
                        if (mUserNumber.Length > 0) {
                            AppUIState.getIntance().SetMeetingMgrDisplayName(mUserDisplayName);
                            AppUIState.getIntance().SetMeetingRoomNumber(mUserNumber);//点击设置按钮打开会控窗口时获取与会方密码参数
                            bool isNemoLive = false;
                            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive) isNemoLive = true;
                            AppUIState.getIntance().OpenMeetingMgrWindow(isNemoLive, false);
                        }           
                    });
                }
                return openMeetingMgr;
            }
        }

        public ICommand OpenCamera
        {
            get
            {
                if (openCamera == null)
                {
                    openCamera = new RelayCommand(Action_OpenCamera);
                }
                return openCamera;
            }
        }
        
        /// <summary>
        /// Turns the local camera back on. The placeholder layout is redrawn only when connected
        /// and mMaxELemNum is below 1; video is unmuted only when a call is active, but the camera
        /// starts either way.
        /// </summary>
        public void Action_OpenCamera()
        {
            CloseCameraVisible = Visibility.Visible;
            OpenCameraVisible = Visibility.Hidden;
            mVideoMuteState = false;
            if (mMaxELemNum < 1 && mIsConnected) DrawCameraVideoLayout(false);
            log.Info("openCameraExecute  ");
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService().SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
            }

            NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.eCameraMain);
        }

        public ICommand CloseCamera
        {
            get
            {
                if (closeCamera == null)
                {
                    closeCamera = new RelayCommand(Action_CloseCamera);
                }
                return closeCamera;
            }
        }
        
        /// <summary>
        /// Mirror of Action_OpenCamera: it flags video as muted, redraws the placeholder under the
        /// same conditions, mutes video on an active call, and stops the main camera.
        /// </summary>
        public void Action_CloseCamera()
        {
            CloseCameraVisible = Visibility.Hidden;
            OpenCameraVisible = Visibility.Visible;

            mVideoMuteState = true;
            if (mMaxELemNum < 1 && mIsConnected) DrawCameraVideoLayout(false);
            log.Info("closeCameraExecute  ");
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService().SetVideoMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }

            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.eCameraMain);
        }

        public ICommand OpenVolumeBtn_Click
        {
            get
            {
                if (openVolumeBtn_Click == null)
                {
                    openVolumeBtn_Click = new RelayCommand(Action_openVolumeBtn_click);
                }
                return openVolumeBtn_Click;
            }
        }
        
        /// <summary>
        /// Restores the volume saved by Action_CloseVolumeBtn_Click. Example: closing at 60 saves
        /// 60 and shows 0; opening restores 60, unmutes and sets 60. If the saved value is 0, the
        /// speaker stays muted and the volume is set to 0.
        /// </summary>
        public void Action_openVolumeBtn_click()
        {
            VolumnValue = DataManager.GetInstance().VolumeValue;
            CloseVolumeBtnVisible = Visibility.Visible;
            OpenVolumnBtnVisible = Visibility.Collapsed;
            if (VolumnValue != 0)
                NemoServiceFactory.getNemoService().SetSpeakerMute(false);
            NemoServiceFactory.getNemoService().SetSpeakerVolume((int)VolumnValue); 
        }

        public ICommand CloseVolumeBtn_Click
        {
            get
            {
                if (closeVolumeBtn_Click == null)
                {
                    closeVolumeBtn_Click = new RelayCommand(Action_CloseVolumeBtn_Click);
                }
                return closeVolumeBtn_Click;
            }
        }
        
        /// <summary>
        /// Mutes the speaker and saves the current slider value to DataManager before zeroing it,
        /// so reopening can restore it.
        /// </summary>
        public void Action_CloseVolumeBtn_Click()
        {
            CloseVolumeBtn_Visibility = Visibility.Collapsed;
            OpenVolumnBtnVisible = Visibility.Visible;

            NemoServiceFactory.getNemoService().SetSpeakerMute(true);
            DataManager.GetInstance().VolumeValue = VolumnValue;
            VolumnValue = 0;
        }

        public ICommand UnMuteMic
        {
            get
            {
                if (unMuteMic == null)
                {
                    unMuteMic = new RelayCommand(Action_UnMuteMic);
                }
                return unMuteMic;
            }
        }
        
        /// <summary>
        /// Unmuting hides the end-speaker and hand buttons and shows the mute button. The
        /// placeholder is redrawn with true for the audio case, and the mic is unmuted only on an
        /// active call.
        /// </summary>
        public void Action_UnMuteMic()
        {
            EndSpeakerBtnVisible = Visibility.Collapsed;
            HandsDownBtnVisible = Visibility.Collapsed;
            HandsUpBtnVisible = Visibility.Collapsed;
            UnMuteVisible = Visibility.Collapsed;
            MuteMicVisible = Visibility.Visible;
            mAudioMuteState = false;
            if (mMaxELemNum < 1 && mIsConnected) DrawCameraVideoLayout(true);
            log.Info("unMuteMicExecute  ");
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
            }
        }

        public ICommand MuteMic
        {
            get
            {
                if (muteMic == null)
                {
                    muteMic = new RelayCommand(Action_MuteMic);
                }
                return muteMic;
            }
        }
        
        /// <summary>
        /// Mutes the mic on the active call and sets the hand and end-speaker button elements'
        /// visibility directly, rather than through the bound properties used by Action_UnMuteMic.
        /// </summary>
        public void Action_MuteMic()
        {
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }
            EndSpeakerBtn.Visibility = Visibility.Collapsed;
            HandsDownBtn.Visibility = Visibility.Collapsed;
            HandsUpBtn.Visibility = Visibility.Collapsed;
            MuteMicVisible = Visibility.Collapsed;
            UnMuteVisible = Visibility.Visible;
            mAudioMuteState = true;
            // Same redraw rule as the camera commands: only while connected and with mMaxELemNum
            // below 1.
            if (mMaxELemNum < 1 && mIsConnected)
            {
                DrawCameraVideoLayout(true);
            }
            log.Info("muteMicExecute  ");
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
               NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }
        }

        public ICommand HandsUpCmd
        {
            get
            {
                if (handsUpCmd == null)
                    handsUpCmd = new RelayCommand(Action_HandsUpCmd);
                return handsUpCmd;
            }
        }

        /// <summary>
        /// Raising a hand shows the hands-down button, shows the request hint, and sends the
        /// hands-up request for the current meeting id.
        /// </summary>
        private void Action_HandsUpCmd()
        {
            EndSpeakerBtn.Visibility = Visibility.Collapsed;
            HandsDownBtn.Visibility = Visibility.Visible;
            HandsUpBtn.Visibility = Visibility.Collapsed;
            HintMessageShow("handsUpRequest", MsgIncallShowState.MsgIncallShow);
            NemoServiceFactory.getNemoService().restHandsup(AppUIState.getIntance().CallMeetingId);
        }

        /// <summary>
        /// Built on first read and then reused, wrapping Action_HandsDownCmd.
        /// </summary>
        public ICommand HandsDownCmd
        {
            get
            {
                if (handsDownCmd == null)
                    handsDownCmd = new RelayCommand(Action_HandsDownCmd);
                return handsDownCmd;
            }
        }

    }
}
