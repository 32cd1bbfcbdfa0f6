/*
 * Handles conference-control events for the call-session window. These include server-pushed
 * caption overlays, IM hints, roster changes, conference-management state (chairman mode, far-end
 * camera control, admin mute), password-protected calls, recording and sharing buttons, the
 * toolbar, and window position. onConfMgmtStateChanged is the central path: it settles chairman
 * mode, FECC, the parallel-session flag, the sharing limit and the mute buttons, then calls
 * AdjustRecordBtnVisibility and UpdateConfMgrState, which copy the results into the bound
 * visibility properties. State is shared across calls through the mCaptionVideoLabel, mConfInfo
 * and mAudioMuteState fields and the AppUIState and DataManager singletons. Password calls run in
 * order: onValidatPassword enters the password state, then onPasswordResult either places the call
 * or counts a failed try.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;



using UICommons.Base;

using NemoClient.Controls;
using NemoClient.View.Utils;
using NemoClient.View;
using NemoClient.Locator;


using NemoFramework.Service;
using NemoFramework.Utils.Common;
using WinXYSDK;
using NemoClient.Controls.Animation;
using NemoClient.ViewModel.Enums;


namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// Shows, updates or removes the caption overlay. It needs srcWin, and takes it from
        /// AppUIState's call-session window when unset, returning without effect if there is none.
        /// Only the "push" action draws anything; every other action closes the overlay.
        /// </summary>
        public void OnCaptionNotify(NemoFramework.Module.RestAPI.CaptionNotify caption)
        {
            if (srcWin == null)
            {
                if (AppUIState.getIntance().mCallSessionWindow == null)
                    return;
                srcWin = AppUIState.getIntance().mCallSessionWindow;
            }
            // A null caption, or one whose action or content is null or empty, counts as a request
            // to clear the overlay.
            if (caption == null || (caption != null && (caption.action == null || caption.action.Length <= 0
                || caption.content == null || !(caption.content.Length > 0))))
            {
                CloseCaptionNotifyPopWin();
                return;
            }

            log.Info("---caption---: cation: " + caption.action + ", content: " + caption.content
                + ", location: " + caption.location + ", scroll: " + caption.scroll);

            // The action is compared exactly, so a different case such as "Push" falls to the
            // close branch.
            if (caption.action.Equals("push"))
            {
                OutlinedText captioContent = null;

                // Reuse path: when the label already holds an OutlinedText with the same action,
                // location and scroll, only the text changes and the label is shown again, with no
                // layout, position or animation work. Any difference falls through and builds a
                // new OutlinedText for the existing label.
                if (mCaptionVideoLabel != null)
                {
                    // The label content is cast to Grid; the first child is used only if it is an
                    // OutlinedText.
                    var captionGrid = (Grid)mCaptionVideoLabel.Content;
                    if (captionGrid.Children != null && captionGrid.Children.Count > 0)
                    {
                        captioContent = captionGrid.Children[0] as OutlinedText;
                        if (captioContent != null)
                        {
                            log.Info("captioContent !=NULL,return");
                            if (captioContent.action == caption.action
                             && captioContent.location == caption.location
                             && captioContent.scroll == caption.scroll)
                            {
                                captioContent.Text = caption.content;
                                captioContent.SetOutlinedText(caption.action, caption.content,
                                    caption.location, caption.scroll);
                                mCaptionVideoLabel.Show();
                                return;
                            }
                        }

                    }
                }
                else
                {
                    // The first push creates the label, attached to srcWin; later pushes reuse it
                    // until CloseCaptionNotifyPopWin sets it to null.
                    mCaptionVideoLabel = new VideoLabel(srcWin);
                }
                captioContent = new OutlinedText();
                captioContent.SetOutlinedText(caption.action, caption.content,
                                caption.location, caption.scroll);

                // Stays hidden until the queued dispatcher callback below has set up scrolling and
                // makes it visible.
                captioContent.Visibility = Visibility.Hidden;
                // lenth is one more than the number of pieces after splitting on CRLF. For
                // example, "a\r\nb" gives 2 pieces and lenth 3. Single-line text gives 1 piece and
                // lenth 2, and is then re-split on bare LF, so "a\nb" also ends with lenth 3.
                var strContent = caption.content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                var lenth = 1 + (strContent != null ? strContent.Length : 0);
                if (2 == lenth)
                {
                    if (caption.content.Contains('\n'))
                    {
                        strContent = caption.content.Split(new string[] { "\n" }, StringSplitOptions.None);
                        lenth = 1 + (strContent != null ? strContent.Length : 0);
                    }
                }
                captioContent.Text = caption.content;
                captioContent.Font = new FontFamily("Microsoft YaHei Bold");
                captioContent.FontSize = 20;
                captioContent.MaxTextWidth = this.Width;
                // Height from the line count: one line (lenth 2) gives 30, otherwise 30 per lenth.
                // For example, two lines give lenth 3 and a height of 90. The width is capped at
                // this view model's Width.
                captioContent.MaxTextHeight = (lenth == 2) ? 30 : 30 * lenth;
                log.Info(string.Format("captioContent.MaxTextWidth:{0},And this.Width:{1}",
                    captioContent.MaxTextWidth, this.Width));
                captioContent.Bold = true;
                captioContent.Fill = Brushes.White;
                captioContent.Stroke = (Brush)Application.Current.FindResource("WindowContentFontColor");
                captioContent.StrokeThickness = (ushort)1;

                captioContent.VerticalAlignment = VerticalAlignment.Top;
                captioContent.HorizontalAlignment = HorizontalAlignment.Center;
                // Scrolling captions are left-aligned so the margin animation below moves them
                // from the left edge; others stay centered. This replaces the alignment set on the
                // line above.
                if (0 < caption.scroll)
                    captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                else
                    captioContent.HorizontalAlignment = HorizontalAlignment.Center;

                // The label background is transparent, so only the outlined text covers the video.
                mCaptionVideoLabel.Background = Brushes.Transparent;
                mCaptionVideoLabel.Opacity = 1;
                mCaptionVideoLabel.SetChild(captioContent);
                // The label is shown only when the new text is non-empty.
                if (!string.IsNullOrEmpty(captioContent.Text))
                {
                    mCaptionVideoLabel.Show();
                }
                else
                {
                    mCaptionVideoLabel.Hide();
                }

                // Placement by location: "top" is offset 50 from the top edge, "bottom" is offset
                // -(70 + 6) = -76 against the bottom edge, and any other value, null included, is
                // centered with offset -(50 + 6) = -56. All three use the full Width and the
                // height computed above.
                if (caption.location == "top")
                    mCaptionVideoLabel.SetPosition(0, 50,
                        (int)Width,
                      (int)captioContent.MaxTextHeight,
                       HorizontalAlignment.Center,
                       VerticalAlignment.Top, srcWin, false);
                else if (caption.location == "bottom")
                    mCaptionVideoLabel.SetPosition(0, -(70 + 6),
                        (int)Width,
                       (int)captioContent.MaxTextHeight,
                       HorizontalAlignment.Center,
                       VerticalAlignment.Bottom, srcWin, false);
                else
                    mCaptionVideoLabel.SetPosition(0, -(50 + 6),
                         (int)Width,
                       (int)captioContent.MaxTextHeight,
                       HorizontalAlignment.Center,
                       VerticalAlignment.Center, srcWin, false);

                log.Info("OnCaptionNotify");

                // The rest runs later on the window's dispatcher. Exceptions there are caught and
                // logged inside the callback, since they arise after this method has returned.
                srcWin.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        log.Info("OnCaptionNotifyBeginInvoke ");

                        #region scroll animation
                        // The label is pinned to the window's left edge, and its grid's left
                        // margin animates from the label's full width to minus the text's width
                        // over 30 seconds, repeating forever. For example, with an 800-wide label
                        // and 300-wide text, the margin goes from 800 to -300, so the text enters
                        // at the right and leaves at the left. A non-scrolling caption stops any
                        // running scroll.
                        if (caption.scroll > 0)
                        {
                            captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                            mCaptionVideoLabel.Left = srcWin.Left;
                            var animation = new ThicknessAnimation();
                            animation.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);

                            animation.To = new Thickness(-captioContent.ActualWidth, 0, 0, 0);
                            animation.Duration = new Duration(TimeSpan.FromSeconds(30));

                            animation.RepeatBehavior = RepeatBehavior.Forever;
                            mCaptionVideoLabel?.RunGridThicknessAnimation(animation);
                        }
                        else
                        {
                            mCaptionVideoLabel?.EndThicknessScroll();
                        }
                        #endregion

                        // Visibility, the full-screen state and the final position are applied
                        // only here, after the scroll setup.
                        captioContent.Visibility = Visibility.Visible;
                        mCaptionVideoLabel?.SetParentFullScreenState(mFullScreenState);
                        mCaptionVideoLabel?.UpdatePosition();
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("Error in Dispatcher.begininvoke,error is: {0}", ex.ToString()));
                    }


                }));
            }
            else
            {
                CloseCaptionNotifyPopWin();
            }
        }

        /// <summary>
        /// Closes the current label and puts a new empty one on srcWin in its place. If srcWin is
        /// null, the closed label stays in the field. Any exception is logged with its stack trace
        /// only.
        /// </summary>
        public void RestCaptionNotifyPopWin()
        {
            try
            {
                if (mCaptionVideoLabel != null)
                {
                    mCaptionVideoLabel.Close();
                }

                if (srcWin != null)
                {
                    mCaptionVideoLabel = new VideoLabel(srcWin);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.StackTrace);
            }
        }

        /// <summary>
        /// Closes and drops the label, so the next push builds a new one; a second call does
        /// nothing.
        /// </summary>
        public void CloseCaptionNotifyPopWin()
        {
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
                mCaptionVideoLabel = null;
            }
        }

        /// <summary>
        /// Shows an in-call hint for an IM notification. The default text is the ImCssTransfer
        /// resource. When msg parses as IMNotifyInfo with a non-empty ccs array, the text becomes
        /// ImCssWait1, then the first ccs entry, then ImCssWait2.
        /// </summary>
        public void onIMNotification(IMNotificationManaged info)
        {
            string strMsg = (string)Application.Current.FindResource("ImCssTransfer");
            try
            {
                // A parse failure is caught below, logged as a warning, and no hint is shown.
                IMNotifyInfo notifyInfo = (IMNotifyInfo)JsonUtil.toObject(info.msg, typeof(IMNotifyInfo));
                if (notifyInfo != null)
                {
                    if (null != notifyInfo.ccs && 0 != notifyInfo.ccs.Length)
                    {
                        strMsg = (string)Application.Current.FindResource("ImCssWait1");
                        strMsg += notifyInfo.ccs[0].ToString();

                        strMsg += (string)Application.Current.FindResource("ImCssWait2");
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("onIMNotification, e: " + e);
                return;
            }

            HintResourceStringShow(strMsg, MsgIncallShowState.MsgIncallShow);
        }

        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            // Roster changes go straight to the custom layout manager.
            mCustomLayoutMgr.OnRosterChanged(rosterInfo);
        }

        /// <summary>
        /// Applies conference-management state. mConfInfo is stored before the null check, so a
        /// null info also clears it, and AdjustRecordBtnVisibility then treats recording as not
        /// disabled by the conference.
        /// </summary>
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            mConfInfo = info;

            if (info == null)
            {
                log.Error("onConfMgmtStateChanged info is null");
                return;
            }
            mConfMgrLog.Info("onConfMgmtStateChanged isChairmanMode: " + info.isChairmanMode + " muteIsDisabled: " + info.muteIsDisabled + " chaimanUri :" + info.chairmanUri 
                + " isContenRecv :" + DataManager.GetInstance().IsContentRecv + " eccIsDisabled :" + info.feccIsDisabled + " recordIsDisabled :" + info.recordIsDisabled + " whiteboardIsDisabled :" +info.whiteboardIsDisabled +
                " layoutMode :" + info.layoutMode + " operation :" + (info.operation != null ? info.operation : "null") + " contentIsDisabled :" + info.contentIsDisabled);

            // Chairman mode counts only with a non-empty chairmanUri and while no content is being
            // received. FECC then depends on the URI: DESK, APP or SOFT in it disables FECC,
            // others enable it. A TVBOX chairman whose layout entry reports feccOri 0 is disabled
            // too.
            if (info.isChairmanMode && info.chairmanUri != null && info.chairmanUri.Length > 0 && !DataManager.GetInstance().IsContentRecv)
            {
                AppUIState.getIntance().IsChairmanMode = true;
                AppUIState.getIntance().ChairmanPID = info.chairmanUri;

                if (info.chairmanUri.Contains("DESK") || info.chairmanUri.Contains("APP") 
                    || info.chairmanUri.Contains("SOFT"))
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                    if (info.chairmanUri.Contains("TVBOX") && AppUIState.getIntance().LayoutInfo != null)
                    {
                        // The layout entry is the first whose remoteID equals the chairman URI;
                        // with no match FECC stays enabled.
                        var chairmanSubInfo = AppUIState.getIntance().LayoutInfo?.layoutInfos.ToList().Find(item => 
                        item.remoteID == info.chairmanUri);
                        if (chairmanSubInfo != null && chairmanSubInfo.feccOri == 0)
                        {
                            ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                        }
                    }
                }

                mConfMgrLog.Info("is chairman mode , disable switchlayoutmode.");
                // Entering chairman mode turns gallery mode off, and LayoutModeChanged resets
                // forced-stream state and asks for fresh layout info.
                DataManager.GetInstance().IsLayoutIsGalleryMode = false;
                LayoutModeChanged();

            }
            else
            {
                // Outside chairman mode the chairman id is cleared and the switch-layout button is
                // enabled again.
                AppUIState.getIntance().IsChairmanMode = false;
                AppUIState.getIntance().ChairmanPID = string.Empty;

                EnableSwitchLayoutModeBtn();
            }

            // A conference-level FECC disable overrides the chairman rule above and closes the
            // FECC window if it is enabled.
            if (info.feccIsDisabled)
            {
                AppUIState.getIntance().IsConfMgrEnableFecc = false;
                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;

                if (AppUIState.getIntance().FECCWindow.IsEnabled)
                {
                    AppUIState.getIntance().FECCWindow.Close();
                }
            }
            else
            {
                AppUIState.getIntance().IsConfMgrEnableFecc = true;
                // In chairman mode the chairman rule above has already decided.
                if (!AppUIState.getIntance().IsChairmanMode)
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;

            }

            // The parallel-session flag is recomputed on every call. It is set in chairman mode
            // when the chairman URI differs from this device's provisioned uri, and ChairmanUri is
            // cleared first so it only holds a current remote chairman.
            bool isLocalParallelSession = false;
            DataManager.GetInstance().ChairmanUri = string.Empty;
            if (info.isChairmanMode && info.chairmanUri != null && info.chairmanUri.Length > 0 && info.chairmanUri != NemoServiceFactory.getNemoService().restGetProvision().uri)
            {
                isLocalParallelSession = true;
                DataManager.GetInstance().ChairmanUri = info.chairmanUri;
            }

            // Acts only on a change of the flag. On entry a "chairmanMode" hint appears unless
            // content is being sent or received. Either way the forced id is reset and the
            // required streams are recalculated.
            if (DataManager.GetInstance().IsLocalParallelSession != isLocalParallelSession)
            {
                if (isLocalParallelSession && !DataManager.GetInstance().IsContentRecv && !DataManager.GetInstance().IsContentSnd)
                {
                    HintMessageShow("chairmanMode", MsgIncallShowState.MsgIncallShow);
                }

                DataManager.GetInstance().IsLocalParallelSession = isLocalParallelSession;

                mCustomLayoutMgr.mForceId = -1;
                mCustomLayoutMgr.UpdateRequiredStream();
            }

            // Leaving chairman mode lifts the sharing limit; the sharing button comes back only
            // when not already sharing.
            if (!info.isChairmanMode)
            {
                mLimitSharing = false;

                if (!mIsSharing)
                    EnableSharingBtn();
            }

            // "mute" and "forcemute" mean muted, "unmute" means unmuted, and any other operation,
            // null included, keeps the current mAudioMuteState. For example, a null operation
            // while muted stays muted and shows no hint, because the state does not change.
            bool isMute = false;
            if (info.operation != null && (info.operation.Equals("mute") || info.operation.Equals("forcemute")))
            {
                isMute = true;
            }
            else if (info.operation != null && info.operation.Equals("unmute"))
            {
                isMute = false;
            }
            else
            {
                if (mAudioMuteState) isMute = true; else isMute = false;
            }

            // With chairman mode and mute disabled, the mic buttons are hidden and the raise-hand
            // flow is used: muted shows Hands Up, unmuted shows End Speaker. A hint appears only
            // when mAudioMuteState changes, but SetMicMute is sent on every call while a session
            // is active.
            if (info.isChairmanMode && info.muteIsDisabled)
            {
                Mute.Visibility = Visibility.Hidden;
                UnMute.Visibility = Visibility.Hidden;

                if (isMute)
                {
                    EndSpeakerBtn.Visibility = Visibility.Hidden;
                    HandsDownBtn.Visibility = Visibility.Hidden;

                    HandsUpBtn.Visibility = Visibility.Visible;
                    HandsUpBtnVisible = Visibility.Visible;
                    HandsDownBtnVisible = Visibility.Collapsed;
                    EndSpeakerBtnVisible = Visibility.Collapsed;

                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = true;

                        HintMessageShow("forceMuteByAdmin", MsgIncallShowState.MsgIncallShow);
                    }

                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                    }

                }
                else
                {
                    EndSpeakerBtn.Visibility = Visibility.Visible;
                    HandsDownBtn.Visibility = Visibility.Hidden;

                    HandsUpBtn.Visibility = Visibility.Hidden;
                    HandsUpBtnVisible = Visibility.Collapsed;
                    HandsDownBtnVisible = Visibility.Collapsed;
                    EndSpeakerBtnVisible = Visibility.Visible;
                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = false;

                        HintMessageShow("handsUpResponse", MsgIncallShowState.MsgIncallShow);
                    }

                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                }
            }
            else
            {
                // Otherwise the hand buttons are hidden and the mic pair shows the opposite
                // action: when muted, UnMute is visible.
                EndSpeakerBtn.Visibility = Visibility.Hidden;
                HandsDownBtn.Visibility = Visibility.Hidden;

                HandsUpBtn.Visibility = Visibility.Hidden;
                HandsUpBtnVisible = Visibility.Collapsed;
                HandsDownBtnVisible = Visibility.Collapsed;
                EndSpeakerBtnVisible = Visibility.Collapsed;

                if (isMute)
                {
                    Mute.Visibility = Visibility.Hidden;
                    UnMute.Visibility = Visibility.Visible;

                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = true;

                        HintMessageShow("muteByAdmin", MsgIncallShowState.MsgIncallShow);
                    }

                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
                    }

                }
                else
                {
                    Mute.Visibility = Visibility.Visible;
                    UnMute.Visibility = Visibility.Hidden;

                    if (mAudioMuteState != isMute)
                    {
                        mAudioMuteState = false;

                        HintMessageShow("unMuteByAdmin", MsgIncallShowState.MsgIncallShow);
                    }

                    if (DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                }
            }

            // A camera layout redraw is needed after LayoutModeChanged sets mMaxELemNum to -1, but
            // only while connected and in the normal window.
            if (mMaxELemNum < 1 && mIsConnected)
            {
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    DrawCameraVideoLayout(false);
                }
            }
            // These run after the mute block because UpdateConfMgrState copies the control
            // visibilities set above into the bound properties.
            AdjustRecordBtnVisibility();
            UpdateConfMgrState();
            // Outside the normal window the small-window video is refreshed with the new state.
            if (WindowShowMode != WindowMode.NormalWindow)
            {
                if (SmallWindowElement != null)
                {
                    updateSmallVideo?.Invoke(SmallWindowElement, false);
                }
            }
        }

        /// <summary>
        /// Stores the call URL and callee details and enters the password-required state. A scheme
        /// call that came with a password validates it at once; otherwise the password is cleared
        /// for the user to type.
        /// </summary>
        public void onValidatPassword(DeviceInfo target, string callUrl)
        {
            log.Info("onValidatPassword " + target.Number + "callUrl: " + callUrl);

            mCallUrl = callUrl;
            UserNumber = target.Number;
            Title = CheckSchemeTopic(target.DisplayName);
            DeveiceNumber = string.Format("({0})", target.Number);
            DeviceType = target.Type;

            State = CallSessionState.eCallRequirePassword;

            if (AppUIState.getIntance().SchemeCallHasPwd)
            {
                Password = AppUIState.getIntance().SchemeCallPwd;
                ValidateCalleePassword();
            }
            else
            {
                Password = string.Empty;
            }
        }

        /// <summary>
        /// true means keep the session, either because the call was placed or because another try
        /// is allowed. false comes after the third failure, and the counter is reset to 0. For
        /// example, fail and fail each set PasswordError and return true; the third failure returns
        /// false.
        /// </summary>
        public bool onPasswordResult(bool succeed)
        {
            log.Info("onPasswordResult " + succeed.ToString());

            if (succeed)
            {
                StringBuilder sb = new StringBuilder(UserNumber);
                string nemoLiveID = string.Empty;
                // The live id is passed only in NemoLive mode and stays empty otherwise.
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    nemoLiveID = AppUIState.getIntance().NemoLiveId;
                AppUIState.getIntance().MakeCall(mCallUrl, CallModeManaged.CALL_MODE_VIDEO, "", nemoLiveID, "", "", Password);

                ShowToolBar();

                // With in-call video muted, the session starts as an audio call.
                if (DataManager.GetInstance().InCallVideoMute)
                {
                    State = CallSessionState.eAudioCalling;
                }
                else
                {
                    State = CallSessionState.eCalling;
                }

                return true;
            }
            else
            {
                Password = string.Empty;

                State = CallSessionState.eCallRequirePassword;

                mPasswordRetryCount++;
                if (mPasswordRetryCount >= 3)
                {
                    mPasswordRetryCount = 0;
                    return false;
                }
                else
                {
                    PasswordError = true;
                    return true;
                }
            }
        }

        public void StartTimer()
        {
            // The timer is started only if it has been created.
            mIncallTimer?.Start();
        }

        public void ShowToolBar()
        {
            // Showing checks the toolbar for null; HideToolBar uses it directly.
            if (callSessionGToolBar != null)
            {
                callSessionGToolBar.Visibility = Visibility.Visible;
            }
        }
        public void HideToolBar()
        {
            callSessionGToolBar.Visibility = Visibility.Hidden;
        }
        public void ShowToolBarWithAnimation()
        {
            // Grows the bottom grid row from 0 to 56 over DURATION milliseconds;
            // HideToolBarWithAnimation runs the reverse. Nothing happens if the grid is null.
            GridLengthAnimation animation = new GridLengthAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(DURATION),
                From = new GridLength(0),
                To = new GridLength(56),

            };
            layoutBootomGrid?.BeginAnimation(RowDefinition.HeightProperty, animation);
        }

        public void HideToolBarWithAnimation()
        {

            GridLengthAnimation animation = new GridLengthAnimation()
            {
                Duration = TimeSpan.FromMilliseconds(DURATION),
                From = new GridLength(56),
                To = new GridLength(0),

            };
            layoutBootomGrid?.BeginAnimation(RowDefinition.HeightProperty, animation);
        }

        public void DualStreamNobandwidthHint()
        {
            // Display the pop up notification.
            string strPopupMsg = (string)Application.Current.FindResource("DUAL_STREAM_STATE_NOBANDWIDTH");
            // (int)3.0 * 1000 evaluates to 3000 milliseconds of display time.
            AppUIState.getIntance().popupNotify(strPopupMsg, srcWin, 224, (int)3.0 * 1000, null);
        }

        public void MinimizeWindow()
        {
            // WindowState set here is restored later by NormalWindow through LastWindowState.
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Acts only when minimized. It sets the top bar height to 30, then moves to Normal before
        /// LastWindowState, so a Maximized target is reached by way of Normal.
        /// </summary>
        public void NormalWindow()
        {
            if (WindowState == WindowState.Minimized)
            {
                windowTopBar.Height = new GridLength(30);
                WindowState = WindowState.Normal;
                WindowState = LastWindowState;
            }
        }

        /// <summary>
        /// The isReShareApp flag swallows one call and clears itself. A call that does not change
        /// IsContentSnd does nothing. Otherwise the window is restored and shrunk to the minimum
        /// size resources, the switch-layout button is disabled while sending, and the layout is
        /// reset.
        /// </summary>
        public void SetContentSendLayout(bool isContentSend)
        {
            if (isReShareApp)
            {
                isReShareApp = false;
                return;
            }

            if (DataManager.GetInstance().IsContentSnd == isContentSend)
            {
                return;
            }


            DataManager.GetInstance().IsContentSnd = isContentSend;
            NormalWindow();
            Width = (double)Application.Current.FindResource("minCallSessionWindowWidth");
            Height = (double)Application.Current.FindResource("minCallSessionWindowHeight");

            if (DataManager.GetInstance().IsContentSnd)
                DisableSwitchLayoutModeBtn();
            else
                EnableSwitchLayoutModeBtn();

            LayoutModeChanged();

        }

        /// <summary>
        /// Resets forced-layout state: ids go to -1 and the forced cap to 0. It also sets
        /// mMaxELemNum to -1, which lets onConfMgmtStateChanged redraw the camera layout.
        /// </summary>
        public void LayoutModeChanged()
        {
            mMaxELemNum = -1;
            AppUIState.getIntance().ForceID = -1;
            AppUIState.getIntance().ForcedCap = 0;
            AppUIState.getIntance().ForceLayoutIsVideoMute = false;

            AppUIState.getIntance().FECCWindow.updatePidDevCapability();

            ClearAllAiPopWin();

            // Layout info is requested only when no content is sent or received, or when receiving
            // in MULTI_PIC_ACTIVE_HIGH_PRIORITY mode.
            if (!(DataManager.GetInstance().IsContentRecv || DataManager.GetInstance().IsContentSnd)
                || DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                NemoServiceFactory.getNemoService().requestLayoutInfo();

            mCustomLayoutMgr.mForceId = -1;
            mCustomLayoutMgr.UpdateRequiredStream();
        }

        /// <summary>
        /// Clears the sharing flag; the share button is enabled only if mLimitSharing is not set.
        /// DisableSharingStatus always disables it.
        /// </summary>
        public void EnableSharingStatus()
        {
            IsEnabled = true;
            mIsSharing = false;

            if (!mLimitSharing)
            {
                EnableSharingBtn();
            }
        }

        public void DisableSharingStatus()
        {
            mIsSharing = true;
            DisableSharingBtn();
        }

        public void EnableCameraBtn()
        {
            // The close-camera and disabled-camera buttons are an exclusive pair; GetCameraStatus
            // reports true only for the enabled side.
            CloseCameraVisible = Visibility.Visible;
            disableCameraVisible = Visibility.Collapsed;
        }

        public void DisableCameraBtn()
        {
            CloseCameraVisible = Visibility.Collapsed;
            disableCameraVisible = Visibility.Visible;
        }

        public bool GetCameraStatus()
        {
            return CloseCameraVisible == Visibility.Visible;
        }

        /// <summary>
        /// Routes to the same handlers as the start and stop record buttons.
        /// </summary>
        public void RecordControl(bool isStart)
        {
            log.Info("---layout--- RecordControl isStart: " + isStart.ToString());
            if (isStart)
                Action_StartRecordBtn_Click();
            else
                Action_StopRecordBtn_Click();
        }

        public void HandsDown()
        {
            Action_HandsDownCmd();
        }

        /// <summary>
        /// Collapses all four bound record buttons, then shows one. Only cloud meeting room devices
        /// can record. Recording is allowed with permission, with the conference not disabling it
        /// (a null mConfInfo counts as not disabled), and with no other user recording. Every other
        /// device type gets the forbidden start button.
        /// </summary>
        public void AdjustRecordBtnVisibility()
        {

            StartRecordForbiddenBtnVisible = Visibility.Collapsed;
            StopRecordForbiddenBtnVisible = Visibility.Collapsed;
            StartRecordBtnVisible = Visibility.Collapsed;
            StopRecordBtnVisible = Visibility.Collapsed;


            if (DeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                if (!(mIsHasPermissionToRecord && !(mConfInfo != null && mConfInfo.recordIsDisabled))
                    || mIsOtherUserRecorded)
                {
                    // When recording is not allowed but already running, Stop stays available so
                    // the recording can still be ended. The forbidden button is set on the control
                    // itself, not through the bound property.
                    if (!IsRecording)
                        StartRecordForbiddenBtn.Visibility = Visibility.Visible;
                    else
                        StopRecordBtnVisible = Visibility.Visible;
                }
                else
                {
                    if (!IsRecording)
                        StartRecordBtnVisible = Visibility.Visible;
                    else
                        StopRecordBtnVisible = Visibility.Visible;
                }

            }
            else
            {
                StartRecordForbiddenBtn.Visibility = Visibility.Visible;
            }

            // Logs the inputs and the resulting buttons, with "v" for visible and "c" for anything
            // else.
            log.Info("AdjustRecordBtnVisibility : " +
                string.Format("\r\n     mIsHasPermissionToRecord :{0}", mIsHasPermissionToRecord) +
                string.Format("\r\n     mIsOtherUserRecorded :{0}", mIsOtherUserRecorded) +
                string.Format("\r\n     conf-recordIsDisabled :{0}", mConfInfo?.recordIsDisabled) +
                string.Format("\r\n     mRecordTimer is running :{0}", mRecordTimer?.IsEnabled) +
                string.Format("\r\n     StartRecordForbiddenBtn :{0}", StartRecordForbiddenBtn?.Visibility == Visibility.Visible ? "v" : "c") +
                 string.Format("\r\n     StartRecordBtn :{0} ", StartRecordBtnVisible == Visibility.Visible ? "v" : "c") +
                string.Format("\r\n     StopRecordBtn  :{0}", StopRecordBtnVisible == Visibility.Visible ? "v" : "c"));

        }

        private void StopTimer()
        {

            mIncallTimer?.Stop();
            // Resets the displayed in-call time along with stopping the timer.
            tbTimer.Text = "00:00:00";
        }

        private void StopRecordTimer()
        {
            // Resets the text to the recording label plus 00:00 and stops both timers. When
            // ShowRecordTip is Collapsed, the early return leaves SpRecordTimerVisible as it was.
            mTb_RecordTimer_Text = string.Format("{0} 00:00", recording);
            mRecordTimer.Stop();
            mRecordIconTimer.Stop();
            if (DataManager.GetInstance().ShowRecordTip == Visibility.Collapsed)
                return;
            SpRecordTimerVisible = Visibility.Collapsed;
        }

        private void StartRecordTimer()
        {
            // When another user is recording, the text drops the elapsed time and shows only the
            // recording label. The counter restarts at 0.
            mTb_RecordTimer_Text = string.Format("{0} 00:00", recording);
            if (mIsOtherUserRecorded)
            {
                mTb_RecordTimer_Text = string.Format("{0}", recording);
            }
            mRecordTimerCounter = 0;
            mRecordTimer.Start();
            mRecordIconTimer.Start();
            if (DataManager.GetInstance().ShowRecordTip == Visibility.Collapsed)
                return;
            SpRecordTimerVisible = Visibility.Visible;
        }

        private void RequestStartRecord()
        {
            log.Info("-----------start recording");
            // Requests recording for the current call index to mRecordingUrl.
            NemoServiceFactory.getNemoService().requestStartRecording(AppUIState.getIntance().CallIndex, mRecordingUrl, false);
        }

        private void RequestStopRecord()
        {
            log.Info("---------- stop recroding");
            // The local timer stops before the request is sent. Afterwards the forbidden start
            // button is shown under the same not-allowed rule used in AdjustRecordBtnVisibility.
            StopRecordTimer();

            NemoServiceFactory.getNemoService().requestStopRecording(AppUIState.getIntance().CallIndex, mRecordingUrl);
            if (!(mIsHasPermissionToRecord && !(mConfInfo != null && mConfInfo.recordIsDisabled)) || mIsOtherUserRecorded)
            {
                StartRecordForbiddenBtn.Visibility = Visibility.Visible;
            }



        }

        private void DisableSwitchLayoutModeBtn()
        {
            // The switch-layout buttons are an exclusive pair, as are the sharing pair below.
            SwitchLayoutModeBtnVisible = Visibility.Collapsed;
            SwitchLayoutModeForbiddenBtnVisible = Visibility.Visible;
        }

        /// <summary>
        /// Conference management sets the microphone buttons directly; the small window reads the
        /// bound visibilities, so they are copied over.
        /// </summary>
        private void UpdateConfMgrState()
        {
            MuteMicVisible = Mute.Visibility;
            UnMuteVisible = UnMute.Visibility;
            HandsUpBtnVisible = HandsUpBtn.Visibility;
            HandsDownBtnVisible = HandsDownBtn.Visibility;
            EndSpeakerBtnVisible = EndSpeakerBtn.Visibility;
        }

        private void EnableSwitchLayoutModeBtn()
        {
            SwitchLayoutModeBtnVisible = Visibility.Visible;
            SwitchLayoutModeForbiddenBtnVisible = Visibility.Collapsed;
        }

        private void DisableSharingBtn()
        {
            ContentForbiddenBtnVisible = Visibility.Visible;
            ContentNormalBtnVisible = Visibility.Collapsed;
        }

        private void EnableSharingBtn()
        {
            ContentForbiddenBtnVisible = Visibility.Collapsed;
            ContentNormalBtnVisible = Visibility.Visible;
        }



        public ICommand Resize
        {
            get
            {
                // Created on first read and cached in resize; resizing is ignored while maximized.
                return resize ??
                    (resize = new RelayCommand<MouseButtonEventArgs>(Action_Resize));
            }
        }
        private void Action_Resize(MouseButtonEventArgs e)
        {
            if (WindowState != WindowState.Maximized)
                mResizer.resizeWindow(e.Source);
        }

        public ICommand DisplayResizeCursor
        {
            get
            {
                // Shows a resize cursor over the source element except when maximized, where the
                // cursor is reset.
                return displayResizeCursor ??
                    (displayResizeCursor = new RelayCommand<MouseEventArgs>((e) =>
                    {
                        if (WindowState != WindowState.Maximized)
                            mResizer.displayResizeCursor(e.Source);
                        else
                            mResizer.resetCursor();
                    }));
            }
        }

        public ICommand ResetCursor
        {
            get
            {
                return resetCursor ??
                    (resetCursor = new RelayCommand<MouseEventArgs>((e) =>
                    {
                        mResizer.resetCursor();
                    }));
            }
        }


        /// <summary>
        /// The setter always stores and notifies. In the normal window it also writes the value
        /// into the "N" history entry. A missing entry is logged, but the new Left is already in
        /// effect.
        /// </summary>
        public double Left
        {
            get { return left; }
            set
            {
                left = value;
                RaisePropertyChanged("Left");

                if (windowHistoryStatus == null)
                    return;

                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus status;
                    if (!windowHistoryStatus.TryGetValue("N", out status))
                    {
                        log.Error(" get normal key from historyStatus failed when set left value");
                        return;
                    }

                    status.Left = left;
                    // The entry is written back after editing; if WindowPositionStatus is a value
                    // type, TryGetValue returned a copy and only this write keeps the change.
                    windowHistoryStatus["N"] = status;
                }
            }
        }


        /// <summary>
        /// Mirrors Left for the top edge, storing into the same "N" history entry only in the
        /// normal window.
        /// </summary>
        public double Top
        {
            get { return top; }
            set
            {
                top = value;
                RaisePropertyChanged("Top");

                if (windowHistoryStatus == null)
                    return;

                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus status;
                    if (!windowHistoryStatus.TryGetValue("N", out status))
                    {
                        log.Error(" get normal key from historyStatus failed when set Top value");
                        return;
                    }

                    status.Top = top;

                    windowHistoryStatus["N"] = status;
                }
            }
        }
    }
}
