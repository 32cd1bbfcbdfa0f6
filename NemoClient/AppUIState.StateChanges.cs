/*
 * Turns the native media service's call, content, dual-stream, whiteboard and microphone callbacks
 * into window changes on the shared AppUIState instance, such as opening, hiding, minimizing or
 * closing its windows. It also runs the side jobs tied to a call: the auto-recall record, the
 * network test, remote portraits and the calling-tip and remote-volume timers. The handlers share
 * state kept on the instance: the window fields, mCallState, CallIndex, CallType,
 * UIDualStreamSharingType, IsNeedRestartTag, mStreamInfo and mAutoRecallInfo. Order matters:
 * CONNECTING or RINGING opens the call window, and CONNECTED then configures it. CONNECTED writes
 * the recall record and starts its timer, disconnect stops the timer and records the reason, and
 * meetingResume later reads that record back to decide on redialling.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using log4net;
using NemoClient.View;
using NemoClient.ViewModel;
using NemoClient.Locator;
using NemoFramework.Service;
using WinXYSDK;
using UICommons.Base;
using NemoFramework.Service.Types;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.Log;
using NemoFramework.Utils.Common;
using NemoFramework.Module.WebSocket;

namespace NemoClient
{
	partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks,
						IDatabaseMgrCallbacks, IAccessMgrCallbacks, WinXYSDK.IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
		/// <summary>
		/// 校验会议密码结果
		/// </summary>
		private void onValidatePasswordResult_priv(NemoFramework.Module.RestAPI.RestAPIResults result)
		{
			// On success nothing is closed; only the view model that matches CallType and has an
			// open window is told the password was accepted.
			if (result == NemoFramework.Module.RestAPI.RestAPIResults.HTTP_OK)
			{
				// 先提交到服务器再弹对应窗口，避免先弹窗立马被踢出会议
				if (CallType == UIDialType.AudioVideo && mCallSessionWindow != null)
				{
					ViewModelLocator.Instance.CallSessionVM.onPasswordResult(true);
				}
				else if (CallType == UIDialType.ContentOnly && mContentOnlyWindow != null)
				{
					((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onPasswordResult(true);
				}
			}
			else
			{
				// notifyResult stays true when no matching window is open, so the fallback below
				// then runs. A view model returning true from onPasswordResult(false) has handled
				// the failure itself and keeps its window; returning false sends the user back to
				// the main window.
				bool notifyResult = true;
				if (CallType == UIDialType.AudioVideo && mCallSessionWindow != null)
				{
					notifyResult = !ViewModelLocator.Instance.CallSessionVM.onPasswordResult(false);
				}
				else if (CallType == UIDialType.ContentOnly && mContentOnlyWindow != null)
				{
					notifyResult = !((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onPasswordResult(false);
				}
				if (notifyResult)
				{
					// Both call windows are closed before the main control window is opened, so
					// the user lands on the main window with no call view left behind.
					CloseCallSessionWindow();
					CloseContentRecvWindow();
					OpenMainControlWindow();
				}
			}
		}

        /// <summary>
        /// mCallState follows only the active call, but the switch below runs for every callback,
        /// so each case must guard against a foreign callIndex itself.
        /// </summary>
        private void onCallStateUpdated_priv(int callIndex, CallInfoPureManaged callInfo)
		{
			CallSession callSession = NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession;
            // Example: the active session has index 2 and a callback arrives for index 3. It is
            // logged, mCallState keeps its old value, and the switch still acts on
            // callInfo.callState for index 3.
            if (callSession != null && callSession.mCallIndex != callIndex)//不是当前的会话
            {
				log.Info("active call session is not null or callIndex is not active call index ");
			}
			else
			{
				mCallState = callInfo.callState;
			}

			switch (callInfo.callState)
            {
                case CallStateManaged.CALL_STATE_DISCONNECTED:
                case CallStateManaged.CALL_STATE_CANCELLED:
					{
						// Disconnect and cancel share one path. The scheme password and topic are
						// cleared before the index check below, so this happens even for a call
						// that is not the active one.
						log.Info(String.Format("Call DISCONNECTED : CALL_STATE_DISCONNECTED,mCallState:{0},callIndex:{1}",mCallState,callIndex));

						SchemeCallHasPwd = false;
						SchemeCallPwd = String.Empty;
						getIntance().Topic = String.Empty;
						// The null-conditional yields null when there is no incoming session, and
						// the comparison is then false, so no ring is stopped for it.
						if (callIndex == NemoClient.ViewModel.DataManager.GetInstance().IncomingCallSession?.mCallIndex)
						{
							StopPlayRing();
						}
                        // The session lookup is only evaluated when an incoming-call window
                        // exists.
                        if (mIncomingCallWindow != null && callIndex == NemoClient.ViewModel.DataManager.GetInstance().IncomingCallSession.mCallIndex)
                            CloseIncomingCallWindow();
                        if (mCallType == UIDialType.ContentOnly && mCallSessionWindow != null)
                            CloseCallSessionWindow();
                        // For a call with a number, the repeating recall write stops and the final
                        // state and disconnect reason are saved; meetingResume later reads that
                        // reason.
                        if (!String.IsNullOrEmpty(callInfo.vcNumber))
                        {
                            stopRecallRecordTimer();
                            updateDBAutoRecallInfo(callInfo);
                        }
                        if (callSession != null)
                        {
                            // A disconnect for a call other than the active one stops here,
                            // leaving the active session, the send window and the call windows
                            // untouched.
                            if (callIndex != callSession.mCallIndex)
                            {
								log.Info("onCallStateChange disconnect callIndex: " + callIndex);
								break;
                            }
                            NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession = null;
                            StopPlayRing();
                        } else if(callIndex > 0)
						{
							StopPlayRing();
						}

                        CloseContentSendWindow();
                        string reason = callInfo.disconnectReason;

                        // reset(reason) returning true means the view model wants its window
                        // closed for this reason; false keeps it open, for example to show the
                        // reason.
                        if (mCallSessionWindow != null
                            && ViewModelLocator.Instance.CallSessionVM.reset(reason))
                        {
							CloseCallSessionWindow();
                        }
                        if (mContentOnlyWindow != null
                            && ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).reset(reason))
                        {
                            CloseContentRecvWindow();
                        }
						// When neither call window is open at this point and the meeting manager
						// is, the manager stays open and the shutdown check is skipped.
						if (mCallSessionWindow == null && mContentOnlyWindow == null && mMeetingManagerWindow != null)
						{
							break;
						}
						CloseMeetingManagerWindow();
						// The app quits only after a normal end (reason STATUS_OK), when
						// mQuitWhenCallFinish is set, and only if it was neither started online
						// nor auto-logged-in by a scheme call.
						if (reason.Equals("STATUS_OK") && !IsOnlineStartup && mQuitWhenCallFinish && !IsSchemeCallAutoLogin)
                        {
                            Application.Current.Shutdown();
                        }
						
					}
                    break;
                case CallStateManaged.CALL_STATE_CONNECTING:
                case CallStateManaged.CALL_STATE_RINGING:
					{
						// Connecting or ringing moves the user from the main and login windows to
						// the call window chosen by CallType; the callIndex is stored first so
						// later calls can use it.
						CloseMeetingManagerWindow();
						if ( mMainCtlWindow != null )
                            mMainCtlWindow.Hide();
						if (LoginWindow != null)
						{
							LoginWindow.Hide();
						}

                        CallIndex = callIndex;

                        if (CallType == UIDialType.AudioVideo)
                        {
                            OpenCallSessionWindow();
							// onCalling starts the outgoing-call view; incoming calls skip it
							// because the incoming-call window has already shown the caller.
							if(!IsIncomingCall)
								mCallSessionWindow.onCalling(callIndex, SelectedDevice);
						}
                        else if (CallType == UIDialType.ContentOnly)
                        {
                            OpenContentRecvWindow();
							if(!IsIncomingCall)
								((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onCalling(callIndex, SelectedDevice);
						}
					}
                    break;
                case CallStateManaged.CALL_STATE_CONNECTED:
                {
					NemoClient.ViewModel.DataManager.GetInstance().SharingLocalContent = false;
					StopPlayRing();

					// The active session is replaced on every connect and must be set before
					// SetVideoMute below, which reads its mCallIndex.
					NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession = new CallSession(callInfo, callIndex);
					if (CallType == UIDialType.AudioVideo)
                	{
						//音视频会议启动自动恢复机制
						if (!String.IsNullOrEmpty(callInfo.vcNumber))
						{
							updateDBAutoRecallInfo(callInfo);
							startRecallRecordTimer();
						}
						log.Info("---UI--- InCallVideoMute:" + NemoClient.ViewModel.DataManager.GetInstance().InCallVideoMute.ToString() + ", NoCameraAvailable: " + NemoClient.ViewModel.DataManager.GetInstance().NoCameraAvailable.ToString() );
						CallMeetingId = callInfo.meetingId;
						// Video goes out muted if the user muted it or no camera exists; otherwise
						// it is unmuted and the local camera is started.
						if (NemoClient.ViewModel.DataManager.GetInstance().InCallVideoMute || NemoClient.ViewModel.DataManager.GetInstance().NoCameraAvailable)
						{
							NemoServiceFactory.getNemoService().SetVideoMute(NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
						}
						else
						{
							NemoServiceFactory.getNemoService().SetVideoMute(NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
							NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.VID_CAP_TYPE_LOCAL);
						}

						// Only a visible call window gets its toolbar, call timer and connected
						// state; a hidden one is left as it is.
						if (mCallSessionWindow != null && mCallSessionWindow.IsVisible)
						{
							mCallSessionWindow.ShowToolBar();
							mCallSessionWindow.StartTimer();

							mCallSessionWindow.onCallConnected(callIndex, callInfo.vcNumber, SelectedDevice);
						}
                	}
                	else if (CallType == UIDialType.ContentOnly)
                	{   
						if (mContentOnlyWindow != null)
						{
							mContentOnlyWindow.ShowToolBar();
							mContentOnlyWindow.StartTimer();
							((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onCallConnected(callIndex, callInfo.vcNumber);
						}
                	}

					// The login window is hidden again here as well, in case it was shown while
					// the call was connecting.
					if (LoginWindow != null)
					{
						LoginWindow.Hide();
					}
                    break;
                }
                default:
                    log.Warn("receive invalid call state " + mCallState);
                    break;
            }
        }

        /// <summary>
        /// Handles content sharing inside the call: sending, receiving, or any other state treated
        /// as content stopped.
        /// </summary>
        private void onContentStateChange_priv(ContentStateInfoManaged contentStateInfo)
        {
            if (contentStateInfo.contentState == ContentStateManaged.CONTENT_SENDING)//you're send content
            {
                if (CallType == UIDialType.AudioVideo)
                {
                    if (mContentOnlyWindow != null)
                        mContentOnlyWindow.Hide();
                    if (mCallSessionWindow != null)
                        mCallSessionWindow.MinimizeWindow();
                }
                else
                    mContentOnlyWindow.MinimizeWindow();

                // The send window is closed and then reopened, so each new share starts from a
                // fresh window instead of reusing an old one.
                CloseContentSendWindow();
                OpenContentSendWindow();
            }
            else if (contentStateInfo.contentState == ContentStateManaged.CONTENT_RECVING)//you're receiving content
            {
                // Receiving content ends any local send window. Audio-video calls put the content
                // into the call layout through mStreamInfo, while content-only calls show it in
                // their own window.
                CloseContentSendWindow();
                if (CallType == UIDialType.AudioVideo)
                {
                    IsRecvImageContent = true;
                    InsertContentElemt(mStreamInfo);
                }
                else
                {
                    OpenContentRecvWindow();
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onContentRecving(contentStateInfo.contentState == ContentStateManaged.CONTENT_RECVING);
                }
            }
            else //stop content
            {
                if (CallType == UIDialType.AudioVideo)
                {
                    // On stop, the call window drops its content frame and rebuilds the layout
                    // from mStreamInfo, so the video streams take the content stream's place.
                    IsRecvImageContent = false;

                    if (mCallSessionWindow != null)
                    {
                        ((CallSessionViewModel)CallSessionWindow.DataContext).ClearContentFrame();
                        mCallSessionWindow.onVideoLayoutChanged(mStreamInfo); // 停止内容传输时跳过内容流继续播发视频布局中配置的视频流
                    }
                    if (mContentOnlyWindow != null)
                        mContentOnlyWindow.Hide();
                }
                else
                {
                    if (mContentOnlyWindow != null)
                        ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).clearContentImage();//清空界面内容图片
                }
            }
        }

        public void onWhiteboardStateChanged()
        {
        }

        /// <summary>
        /// Only index 0 or 1 is accepted, and only if the microphone list has that entry. Example:
        /// index 1 with a single microphone listed is ignored.
        /// </summary>
        private void onMicArrayBestMicChanged_priv(int index)
        {
            //获取列表
            MediaDevInfoManaged[] mediaDevList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MEDIA_DEV_MIC);
            if (index >= 0 && index < 2 && mediaDevList.Length > index)
            {
                //设置设备相关参数
                ChooseDevParamManaged param = new ChooseDevParamManaged();
                // The chosen microphone is identified to ChooseMediaDev by its symbolicLink from
                // the fresh device list.
                param.devType = MediaDevTypeManaged.MEDIA_DEV_MIC;
                param.symbolicLink = mediaDevList[index].symbolicLink;
                param.vidCapOrdinal = VideoCaptureOrdinalManaged.VID_CAP_TYPE_LOCAL;

                //设置使用的设备为指定的音频阵列列表设备
                NemoServiceFactory.getNemoService().ChooseMediaDev(param);
                //设置摄像头不是mute状态
                if (getIntance().CameraMuteStatus())
                {
                    // Unmuting needs a call index, so it is skipped outside a call, but the camera
                    // is still started.
                    if (NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession != null)
                    {
                        NemoServiceFactory.getNemoService().SetVideoMute(NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
                    }
                    //启动摄像头，为了避免摄像头启动较慢画面黑屏，迁移到摄像头mute状态判断流程中
                    NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.VID_CAP_TYPE_LOCAL);
                }
            }
        }

        public void onContentSendLargeDelayDetected(long sendDelay)
        {
            log.Info("onContentSendLargeDelayDetected " + sendDelay);
        }

        /// <summary>
        /// STARTING and STOPPING are ignored, SENDING starts the local share, and SENDING_FAIL
        /// shows a hint. Every other state, including STOPPED and RECVING, first tears down or
        /// restarts the local share and then handles receiving.
        /// </summary>
        private void onDualStreamStateChanged_priv(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            if (state == DualStreamStateManaged.DUAL_STREAM_STARTING || state == DualStreamStateManaged.DUAL_STREAM_STOPPING)
            {
                //ignore it;
            }
            else if (state == DualStreamStateManaged.DUAL_STREAM_SENDING)
            {
                //设置右侧视频订阅区域为content模式
                if (mCallSessionWindow != null)
                {
                    // SharingLocalContent and the smaller right-hand layout are only set when a
                    // call window exists.
                    NemoClient.ViewModel.DataManager.GetInstance().SharingLocalContent = true;
                    mCallSessionWindow.SetContentSendLayout(true);//缩小右侧小窗口高度
                }

                log.Info(String.Format("onDualStreamStateChanged, UIDualStreamSharingType:{0}", UIDualStreamSharingType.ToString()));
				// Screen and app sharing both use screen capture. An app share also restores its
				// window if it is minimized, brings it to the top and selects it as the captured
				// window.
				if (UIDualStreamSharingType == UIDualStreamSharingType.Screen || UIDualStreamSharingType == UIDualStreamSharingType.App)
                {
                    NemoServiceFactory.getNemoService().startScreenCapture();

                    if (ShareAppSelectedItem?.category == (int)ShareCategory.ShareAppWindow)
                    {
                        if (Win32.IsIconic(ShareAppSelectedItem.HAppMainWnd))
                        {
                            Win32.ShowWindow(ShareAppSelectedItem.HAppMainWnd, Win32.SW_RESTORE);
                        }
                        Win32.BringWindowToTop(ShareAppSelectedItem.HAppMainWnd);
                        NemoServiceFactory.getNemoService().SelectAppWindowToShare(ShareAppSelectedItem.HAppMainWnd);
                    }

                    // The app's own windows get out of the way so they are not captured:
                    // audio-video calls hide the content window and minimize the call window,
                    // while content-only calls minimize the content window.
                    if (CallType == UIDialType.AudioVideo)
                    {
                        mContentOnlyWindow?.Hide();
                        mCallSessionWindow?.MinimizeWindow();
                    }
                    else
                        mContentOnlyWindow?.MinimizeWindow();
                }
                else if(UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal || UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    log.Info("onDualStreamStateChanged, MediaSharingFilePath:" + MediaSharingFilePath);
                    // Media sharing prepares the file at MediaSharingFilePath before its player
                    // window opens.
                    NemoServiceFactory.getNemoService().mediaFilePrepare(MediaSharingFilePath, 0.5f);
                    OpenShareMediaWindow();
                }
                else
                {
                    // Any other sharing type is treated as camera sharing.
                    OpenShareCameraWindow();
                }

                // Whatever the sharing type, the send window opens last and the share button and
                // category are updated to show that sharing is on.
                OpenContentSendWindow();
                mContentOnlyWindow?.UpdateShareButtonState(true);
                CaptureContentWindow.SetShareCategory(currentShareCategory);
            }
            else if (state == DualStreamStateManaged.DUAL_STREAM_SENDING_FAIL)
            {
                //弹出共享失败提示框
                OpenContentSendFailHintWindow();
            }
            else
            {
                //update toolbar for stop share
                if (mContentSendWindow != null)
                {
                    // The send window's toolbar is reset to its not-sharing state before the
                    // type-specific teardown below.
                    mContentSendWindow.ResetToolBar();
                }

                mContentOnlyWindow?.UpdateShareButtonState(false);

                //设置右侧视频订阅区域为视频模式
                if (mCallSessionWindow != null)
                {
                    // This mirrors the SENDING branch, restoring the video layout and clearing
                    // SharingLocalContent only when a call window exists.
                    NemoClient.ViewModel.DataManager.GetInstance().SharingLocalContent = false;
                    mCallSessionWindow.SetContentSendLayout(false);//放大右侧小窗口高度
                }

                if (UIDualStreamSharingType == UIDualStreamSharingType.Screen || UIDualStreamSharingType == UIDualStreamSharingType.App)
                {
                    // IsNeedRestartTag 1 (screen, app or media) or 2 (camera) asks for a restart
                    // instead of a teardown. Setting it to -1 first lets each request restart only
                    // once.
                    if (IsNeedRestartTag == 1)
                    {
                        IsNeedRestartTag = -1;
                        if(UIDualStreamSharingType == UIDualStreamSharingType.App)
                        {
                            // A restarted app share always uses content-only mode, while a screen
                            // share reuses the configured DualStreamMode.
                            NemoServiceFactory.getNemoService().dualStreamStart(getIntance().CallIndex, DualStreamModeManaged.DUAL_STREAM_MODE_CONTENT_ONLY, DualStreamTypeManaged.DUAL_STREAM_SEND);
                        }
                        else
                        {
                            NemoServiceFactory.getNemoService().dualStreamStart(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_SEND);
                        }
                    }
                    else
                    {
                        // With no restart pending, screen capture stops, the send window closes
                        // and mStreamInfo is cleared.
                        NemoServiceFactory.getNemoService().stopScreenCapture();
                        CloseContentSendWindow();
                        mStreamInfo = null;
                    }
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal || UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl)
                {
                    // If the media window restarts the stream itself, the handler returns here.
                    // That keeps the media window open and skips the receive and cleanup steps
                    // below.
                    if (state == DualStreamStateManaged.DUAL_STREAM_STOPPED && mShareMediaWindow != null && mShareMediaWindow.CheckRestartDualStream())
                    {
                        return;
                    }
                    if (IsNeedRestartTag == 1)
                    {
                        IsNeedRestartTag = -1;
                        NemoServiceFactory.getNemoService().dualStreamStart(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_SEND);
                        
                    }

                    // The media window is closed even when a restart was just requested above.
                    CloseShareMediaWindow();
                }
                else if (UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    // Camera sharing uses tag value 2, not 1, for its restart.
                    if (IsNeedRestartTag == 2)
                    {
                        IsNeedRestartTag = -1;
                        NemoServiceFactory.getNemoService().dualStreamStart(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.DUAL_STREAM_SEND);
					}
                    else
                    {
                        // Only the content-capture camera is stopped; the local call camera is
                        // left running.
                        NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.VID_CAP_TYPE_CONTENT);
                    }
					CloseShareCameraWindow();
                }
                else
                {
                    CloseShareCameraWindow();
                }

                // RECVING reaches this branch too, so the local share has already been torn down
                // above before the received content is shown.
                if (state == DualStreamStateManaged.DUAL_STREAM_RECVING)//you're receiving content
                {
                    CloseContentSendWindow();
                    // The receiver of a call annotates from this menu; a layout without content
                    // video closes it (LayoutInfo).
                    if (CallType == UIDialType.AudioVideo)
                        OpenContentRecvAnnotationMenu();
                    // 禁止自己看到别人共享的窗口,下面的代码主要是为了快速关闭别人的内容界面
                    if ((mode == DualStreamModeManaged.DUAL_STREAM_MODE_CONTENT_ONLY || mode == DualStreamModeManaged.DUAL_STREAM_MODE_BOTH))
                    {
                        //不显示视频，文字为“对方正在共享内容”
                        if (CallType == UIDialType.ContentOnly)
                        {
                            // Content-only calls show the received content in their own window.
                            OpenContentRecvWindow();
                            ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onContentRecving(true);
                        }
                    }
                    // alreadyShow is cleared before notifyShare runs.
                    alreadyShow = false;
                    notifyShare();
                    mContentSendWindow?.SetShareCategory(currentShareCategory);
                }
                else
                {
                    // The inner if/else below runs only for STOPPED. Audio-video calls hide the
                    // content window, while content-only calls keep their window but clear its
                    // image.
                    if (state == DualStreamStateManaged.DUAL_STREAM_STOPPED)
                        if (CallType == UIDialType.AudioVideo)
                        {
                            if (mContentOnlyWindow != null)
                                mContentOnlyWindow.Hide();
                        }
                        else if (mContentOnlyWindow != null)
                        {
                            ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).clearContentImage();//清空界面内容图片
                        }
                }
            }
        }

        private void onWhiteboardStateChanged_priv(WhiteboardStateInfoManaged info)
        {
            log.Info(String.Format("onContentSendLargeDelayDetected{0} ", info));
            // Only the latest whiteboard state is kept, replacing any earlier one.
            WhiteBoardData = info;
        }

        //收到标准会议室模式指令，打开标注模式
        public void StartAnnotation()
        {
            //内容分享者显示暂停
            if (mContentSendWindow != null)
                mContentSendWindow.ShowPauseButton(false);
            // The sharer's pause button is hidden while annotating, and mIsAnnotationOpenBySelf
            // records that this client turned annotation on; StopAnnotation undoes both.
            NemoServiceFactory.getNemoService().startAnnotation(getIntance().CallIndex);
            mIsAnnotationOpenBySelf = true;
        }

        //收到标准会议室模式指令，关闭标注模式
        public void StopAnnotation()
        {
            //内容分享者显示暂停
            if (mContentSendWindow != null)
                mContentSendWindow.ShowPauseButton(true);
            // This reverses StartAnnotation for the same CallIndex.
            NemoServiceFactory.getNemoService().stopAnnotation(getIntance().CallIndex);
            mIsAnnotationOpenBySelf = false;
        }

        /// <summary>
        /// Returns true whenever Ping.Send completes within its 1000 ms timeout argument without
        /// throwing, whatever pingReply reports. Only an exception, such as an invalid address or a
        /// network failure, gives false.
        /// </summary>
        public static bool IsPingIP(string strIP)
        {
            try
            {
                using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                {
                    System.Net.NetworkInformation.PingReply pingReply = ping.Send(strIP, 1000);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first gateway address, across all interfaces in order, for which IsPingIP
        /// succeeds, or an empty string if none does. Each check can take up to a second.
        /// </summary>
        private string GetGateway()
        {
            //get gateway;(also used for set remote host mac address)
            string remoteHostIp = "";
            System.Net.NetworkInformation.NetworkInterface[] networkinfo = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface info in networkinfo)
            {
                System.Net.NetworkInformation.IPInterfaceProperties IPproperties = info.GetIPProperties();
                System.Net.NetworkInformation.GatewayIPAddressInformationCollection gatewayAddr = IPproperties.GatewayAddresses;
                foreach (System.Net.NetworkInformation.GatewayIPAddressInformation addrInfo in gatewayAddr)
                {
                    //test ip
                    if (IsPingIP(addrInfo.Address.ToString()))
                    {
                        remoteHostIp = addrInfo.Address.ToString();
                        // This break only leaves the gateway loop of the current interface; the
                        // length check below then stops the outer loop.
                        break;
                    }
                }

                if (remoteHostIp.Length > 0)
                {
                    break;
                }

            }
            return remoteHostIp;
        }

        public void NetTestStart()
        {
            //init server ip && port
            string serverip = mNetTestServer.ip;
			ushort serverport = mNetTestServer.port;
            // When routeOptions is set, the auto-detected test server replaces the configured one.
            if (routeOptions != null)
            {
                serverip = mNetTestServer_auto.ip;
                serverport = mNetTestServer_auto.port;
            }
			// The previous result is cleared before the test, so readers of NetTestData do not see
			// stale data while it runs.
			NetTestData.GetInstance().NetTestCompleted = false;
			NetTestData.GetInstance().NetTestResult = null;
            string remoteHostIp = GetGateway();

            log.Info("net test NetTestStart serverip:" + serverip + ", gwIp: " + remoteHostIp + ", serverPort: " + serverport);

            // No test starts without a server address and a non-zero port; the gateway may still
            // be empty.
            if (serverip != string.Empty && serverport != 0)
            {
                //create nettest params
                ClientParamManaged param = new ClientParamManaged();
                param.serverIp = serverip;
                param.serverPort = serverport;
                param.gwIp = remoteHostIp;
                // The user id is cast from mUserDevice.id to the unsigned type the native
                // parameters need.
                param.userId = (ulong)mUserDevice.id;

                param.startBitrate = 2097152;
                param.uploadBitrate = 2048000;
                param.uploadPkgSize = 400;
                param.downloadBitrate = 2048000;
                param.downloadPkgSize = 400;
                param.isAutoDetect = true;

                //start net test
                mNNT.start(param);
            }
        }

        public void NetTestStop()
        {
            log.Info("net test NetTestStop");
            mNNT.stop();
        }

        /// <summary>
        /// Null or empty URLs are ignored. A default image returned by PortraitMgr is not applied
        /// here; the downloaded file is applied later through onUserIamgeDownloadCompleted.
        /// </summary>
        public void SetRemoteHeaderImage(string avtUrl)// 加载个人会议远端头像
        {
            if (avtUrl != null && avtUrl.Length > 0)
            { 
                BitmapImage image = PortraitMgr.getInstance().getPortait(avtUrl, onUserIamgeDownloadCompleted, true);
                if (!PortraitMgr.getInstance().isDefaultUserImage(image))
                {
                    //remote user has portrait - show the portrait
                    setUserPortrait(image);
                }
            }
        }

        private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            // The download callback hands the work to mAppDispatcher, because the portrait is
            // decoded and bound to window view models.
            mAppDispatcher.BeginInvoke(
                new Action(() =>
                {
                    setUserPortrait(decodeImage(localFileName));
                }),
                new Object[] { });
        }

        /// <summary>
        /// Any failure to load the file is logged and replaced by the imageDefaulContact
        /// application resource, so callers get an image, not null, unless that resource lookup
        /// itself fails.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage image = null;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception ex)
            {
                log.Warn("fail to decode image after download " + fileName, ex);
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            return image;
        }

        /// <summary>
        /// Only one target receives the portrait, in the order incoming-call window, call session
        /// window, content-only window; with none open, the image is dropped. Exceptions are
        /// logged, not thrown.
        /// </summary>
        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                if (mIncomingCallWindow != null)
                    NemoClient.ViewModel.DataManager.GetInstance().IncomingDeviceImage = image;
                else if (mCallSessionWindow != null)
                    ((CallSessionViewModel)mCallSessionWindow.DataContext).RemoteHeaderImage = image;
                else if (mContentOnlyWindow != null)
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).RemoteHeaderImage = image;
            }
            catch (Exception exc)
            {
                log.Warn("bad portrait image " + exc.ToString());
            }
        }

        /// <summary>
        /// 远端头像
        /// </summary>
        private void onMeetingCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)// 加载会议远端头像
        {
            // Non-OK results are ignored. The image is cached under callUrl, and a null urlInfo
            // gives a null avatar URL, which SetRemoteHeaderUserImage skips.
            if (result == RestAPIResults.HTTP_OK)
            {
                // 加载远端头像。    
                // 使用UI缓存类保存图像信息，根据url的置改变来缓存远端头像图片；
                SetRemoteHeaderUserImage(urlInfo?.callUrl, urlInfo?.avatar);
            }
        }

        /// <summary>
        /// The value stored now is whatever PortraitMgr returns immediately for the URL; the
        /// download callback then updates the shown portrait through setUserPortrait, not this
        /// cache.
        /// </summary>
        private void SetRemoteHeaderUserImage(string key,string url)// 设置远端头像-加载资源到缓存类中CallSessionViewModel.LatoutCellUserImagelist
        {
            if (url != null && url.Length > 0)
            {
                setMeetingUserImage(key, PortraitMgr.getInstance().getPortait(url, onUserIamgeDownloadCompleted, true));
            }
        }

        /// <summary>
        /// 检验远端用头像是否下载
        /// </summary>
        /// <param name="key"></param>
        /// <returns>true 表示已经下载</returns>
        private bool CheckUserRemoteHeaderImageHasDownload(string key)
        {
            // An entry that exists but holds null counts as not downloaded.
            return CallSessionViewModel.LatoutCellUserImagelist.ContainsKey(key) &&
                CallSessionViewModel.LatoutCellUserImagelist[key]!=null;
        }

        /// <summary>
        /// 缓存服务器下载头像
        /// </summary>
        /// <param name="key"></param>
        /// <param name="image"></param>
        private void setMeetingUserImage(string key, BitmapImage image)// 设置用户头像CallSessionViewModel.LatoutCellUserImagelist中保存头像
        {
            // The key is either overwritten or added, so repeated calls for the same key keep one
            // entry holding the latest image.
            if (CallSessionViewModel.LatoutCellUserImagelist.ContainsKey(key))
            {
                CallSessionViewModel.LatoutCellUserImagelist[key] = image;
            }
            else
            {
                CallSessionViewModel.LatoutCellUserImagelist.Add(key, image);
            }
        }

        /// <summary>
        /// 如果在第一次通话连接中发生通话异常中断会启动自动恢复机制。
        /// 在两分钟时间间隔内系统会自动重新拨打第一次通话的号码。
        /// </summary>
        private void startRecallRecordTimer()
        {
            // Anonymous calls and clients with call recovery turned off get no timer.
            if (getIntance().mAnonymousCall)
                return;

            //通过配置开启此机制
            if (!NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableCallRecovery)
                return;

            log.Info("startRecallRecordTimer!");
            // The timer object is reused while it exists; stopRecallRecordTimer nulls it, so the
            // next start creates a new one.
            if (mRecallRecordTimer == null)
                mRecallRecordTimer = new System.Timers.Timer();
            mRecallRecordTimer.AutoReset = true;
            mRecallRecordTimer.Interval = 1000;//1秒钟为一个周期
            mRecallRecordTimer.Enabled = true;
            // Each tick runs onHandleRecallRecord, which rewrites the record to the database each
            // second while the call stays connected.
            mRecallRecordTimer.Elapsed += new System.Timers.ElapsedEventHandler(onHandleRecallRecord);
            mRecallRecordTimer.Start();
        }

        private void stopRecallRecordTimer()
        {
            // This mirrors the anonymous check in startRecallRecordTimer.
            if (getIntance().mAnonymousCall) return;
            log.Info("stopRecallRecordTimer!");
            if (mRecallRecordTimer != null)
            {
                // The timer is stopped and then dropped, so a later connect starts from a new
                // instance.
                mRecallRecordTimer.Stop();
                mRecallRecordTimer = null;
            }
        }

        /// <summary>
        /// Runs on a timer thread. The lock on mAutoRecallInfo keeps it from writing while
        /// updateDBAutoRecallInfo changes the record's fields.
        /// </summary>
        private void onHandleRecallRecord(object source, System.Timers.ElapsedEventArgs e)
        {
            lock (mAutoRecallInfo)
            {
                // Only the user name is refreshed before each write; the call time, number, state
                // and reason come from the last updateDBAutoRecallInfo.
                mAutoRecallInfo.mCurrentUser = LoginUserInfo.Name;
                log.Info("onHandleRecallRecord - " + JsonUtil.toJson(mAutoRecallInfo));
                NemoServiceFactory.getNemoService().dbUpdateAutoRecallInfo(mAutoRecallInfo);
            }
        }

        /// <summary>
        /// Captures when, where and how the call last stood. It sets mRecoveryingCall to false, so
        /// a call that connected or ended normally may be recovered again later.
        /// </summary>
        private void updateDBAutoRecallInfo(CallInfoManaged callInfo)
        {
            //通过配置开启此机制
            if (!NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableCallRecovery)
                return;

            lock (mAutoRecallInfo)
            {
                mAutoRecallInfo.mCurrentUser = LoginUserInfo.Name;
                // These ticks are the base for the two-minute window in meetingResume.
                mAutoRecallInfo.mLastIncallTime = DateTime.Now.Ticks;
                mAutoRecallInfo.mVcNumber = callInfo.vcNumber;
                mAutoRecallInfo.mDisconnectReason = callInfo.disconnectReason;
                mAutoRecallInfo.mRecoveryingCall = false;
                log.Info(String.Format("dbUpdateAutoRecallInfo - {0}", JsonUtil.toJson(callInfo)));
                mAutoRecallInfo.mCallState = callInfo.callState;
                NemoServiceFactory.getNemoService().dbUpdateAutoRecallInfo(mAutoRecallInfo);
            }
        }

		/// <summary>
		/// Redials the last call if its record is recent, belongs to this user and has not already
		/// been retried. For example, a record written 90 seconds ago (TotalMinutes 1.5) with state
		/// CONNECTED is redialled, while one written 3 minutes ago is not.
		/// </summary>
		private void meetingResume()
		{
			log.Info("meetingResume!");
			if (getIntance().mAnonymousCall)
				return;

			//通过配置开启此机制
			if (!NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableCallRecovery)
				return;

			// The stored record replaces the in-memory one. Nothing is recalled when there is none
			// (the in-memory one is kept) or when it belongs to a different logged-in user.
			DBAutoRecallInfo storedRecallInfo = NemoServiceFactory.getNemoService().dbGetAutoRecallInfo();
			if(storedRecallInfo == null)
				return;
			// The stored record replaces the in-memory one before the user check, so even a record
			// from another user becomes mAutoRecallInfo.
			mAutoRecallInfo = storedRecallInfo;
			if (mAutoRecallInfo.mCurrentUser != LoginUserInfo.Name)
				return;

			//将时间差格式化为分钟数
			var ts = new TimeSpan(DateTime.Now.Ticks - mAutoRecallInfo.mLastIncallTime);
			// mRecoveryingCall blocks a second redial of the same record until
			// updateDBAutoRecallInfo clears it on a later connect or disconnect.
			if (ts.TotalMinutes <= 2
				&& !String.IsNullOrEmpty(mAutoRecallInfo.mVcNumber)
				&& !mAutoRecallInfo.mRecoveryingCall)
			{
				//呼叫状态为已连接或者呼叫状态结束的原因属于用户与会议剥离则重新拨打 
				//（终止会议，踢出会议成员除外，结束录制时需要保证不外抛结束会议通知，不拨打对方，所以会议原因不加入恢复列表）
				if (mAutoRecallInfo.mCallState == CallStateManaged.CALL_STATE_CONNECTED
					|| (mAutoRecallInfo.mCallState != CallStateManaged.CALL_STATE_CONNECTED && DBAutoRecallInfo.IsReCallReason(mAutoRecallInfo.mDisconnectReason )))
				{
					// The call is placed with the number URL-encoded in GB2312, while callNumber
					// keeps the raw number for display.
					String number = System.Web.HttpUtility.UrlEncode(mAutoRecallInfo.mVcNumber, System.Text.Encoding.GetEncoding("GB2312"));
					NemoClient.ViewModel.DataManager.GetInstance().callNumber = mAutoRecallInfo.mVcNumber;
					CallType = UIDialType.AudioVideo;
					IsScheduledMeeetingControl = false;
					CallSessionMode = UICallSessionMode.CallOnly;
					mAnonymousCall = false;
					PrepareToMakeCall(number, false, true);
					log.Info("recall-------------callNumber: " + mAutoRecallInfo.mVcNumber);
					// Raising the retry count and setting mRecoveryingCall are saved right away,
					// so a second resume after a restart does not dial again.
					mAutoRecallInfo.mRetryCount++;
					mAutoRecallInfo.mRecoveryingCall = true;
					NemoServiceFactory.getNemoService().dbUpdateAutoRecallInfo(mAutoRecallInfo);
				}
				else
				{
					log.Info("meetingResume Failed - CallState=" + mAutoRecallInfo.mCallState + ",Reason=" + mAutoRecallInfo.mDisconnectReason);
				}
			}
			else
			{
				log.Info("meetingResume Failed - ts.Minutes=" + ts.Minutes + ",mRecoveryingCall=" + mAutoRecallInfo.mRecoveryingCall + ",mVcNumber=" + mAutoRecallInfo.mVcNumber);
			}
		}
		public void SetCurrentIsIncommintCall()
        {
            // This flag makes startCallingTipTimer do nothing, so the 'maybe offline' tip is not
            // shown for incoming calls.
            isIncommingCall = true;
        }

        public void startCallingTipTimer()
        {
            // isIncommingCall is cleared only inside stopCallingTipTimer's non-null branch.
            if (isIncommingCall)
                return;
            // The timer is created only once; a call made while it exists neither restarts nor
            // reschedules it.
            if (callingTipTimer == null)
            {
                callingTipTimer = new System.Timers.Timer();
                callingTipTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedCallingTipEvent);
                callingTipTimer.Interval = CALLING_TIP_INTERVAL;
                // Setting Enabled starts the one-shot countdown of CALLING_TIP_INTERVAL.
                callingTipTimer.AutoReset = false;//间隔时间后就停止
                callingTipTimer.Enabled = true;
            }
        }

        private void OnTimedCallingTipEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The tip attaches to the call session window, or else to the content-only window;
            // with neither open, nothing is shown.
            Window win = null;
            if (mCallSessionWindow != null) win = mCallSessionWindow;
            else if (mContentOnlyWindow != null) win = mContentOnlyWindow;
            if (win == null)
                return;
            // The popup is created through mAppDispatcher because this handler runs on a timer
            // thread.
            mAppDispatcher.BeginInvoke(
                new Action(() =>
                {
                    popupNotify((String)(Application.Current.FindResource("maybeOffline"))
                    , win, 180, CALLING_TIP_INTERVAL, null, 14, 0.8, false);
                }), new Object[] { });
        }

        public void stopCallingTipTimer()
        {
            if (callingTipTimer != null)
            {
                // The timer is stopped, released and nulled, so the next startCallingTipTimer
                // builds a new one, and the incoming-call flag is cleared along with it.
                callingTipTimer.Stop();
                callingTipTimer.Close();
                callingTipTimer = null;
                isIncommingCall = false;
            }
        }

        private void startSyncRemoteVolumeTimer()
        {
            // The timer instance is kept across stops, so each start reuses it with a 500 ms
            // repeating interval.
            if (mSyncRemoteVolumeTimer == null)
                mSyncRemoteVolumeTimer = new System.Timers.Timer();
            mSyncRemoteVolumeTimer.AutoReset = true;
            mSyncRemoteVolumeTimer.Interval = 500;//500毫秒为一个周期
            mSyncRemoteVolumeTimer.Enabled = true;
            // Removed first, so a restarted timer does not run the handler twice per tick.
            mSyncRemoteVolumeTimer.Elapsed -= new System.Timers.ElapsedEventHandler(onHandleSyncRemoteVolume);
            mSyncRemoteVolumeTimer.Elapsed += new System.Timers.ElapsedEventHandler(onHandleSyncRemoteVolume);
            mSyncRemoteVolumeTimer.Start();
        }

        private void stopSyncRemoteVolumeTimer()
        {
            // Stopping keeps the instance and its handler, so startSyncRemoteVolumeTimer can
            // restart it.
            if (mSyncRemoteVolumeTimer != null)
                mSyncRemoteVolumeTimer.Stop();
        }
    }
}
