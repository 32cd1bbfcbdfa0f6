/*
 * Receives callbacks from the native SDK and service layer for calls, content sharing, whiteboard,
 * annotation, network speed tests and proxy checks, and exposes lazily built windows and settings
 * as properties of the partial AppUIState. Most handlers log on the thread that delivers the
 * callback, then queue their work onto mAppDispatcher with BeginInvoke. Windows and view models
 * are therefore mostly touched later, on the dispatcher thread. The queued work either calls a
 * matching private _priv method or forwards to whichever of mCallSessionWindow and
 * mContentOnlyWindow currently exists. Handlers with empty bodies accept the event and discard it.
 * Window properties build their window on first read and cache it in a field, and the callbacks
 * read those fields directly, so an event never creates a window.
 */
using log4net;
using NemoClient.Controls;
using System;
using NemoClient.View;
using System.Windows;
using WinXYSDK;
using System.Windows.Threading;
using System.Threading;
using NemoClient.ViewModel;
using NemoFramework.Service;
using NemoFramework.Module.Log;
using NemoFramework.Utils.Common;
using NemoFramework.Service.Types;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.WebSocket;
using NemoClient.View.Utils;
using NemoClient.View.CallWindows;
using NemoClient.Locator;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks,
         IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        #region Call & Content
        /// <summary>
        /// Rebinds the active call session to the call that replaces it. The session keeps the old
        /// call index and takes the new mode, remote URI, vc number and meeting id, and the URL
        /// info for the new target is requested. Apart from the log line, all of it runs later on
        /// the dispatcher.
        /// </summary>
        public void onCallReplace(CallReplaceInfoManaged info)
        {
            log.Info($"onCallReplace newRemoteUri: {info.newRemoteUri},callIndex: {info.callIndex}, callMode: {info.callMode}");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                //先停止播放振铃
                StopPlayRing();
                // With no active session, the replacement is only logged as an error, and neither
                // CallIndex nor the UI mode changes.
                var activeCall = DataManager.GetInstance().ActiveCallSession;
                if (activeCall != null)
                {
                    //新建的呼叫使用的是onCallStateChanged中返回的callIndex，更新为之前生成的那次呼叫的callIndex
                    activeCall.mCallIndex = info.oldCallIndex;
                    // If the session has no call info, the index is still rebound but the new
                    // mode, URI, vc number and meeting id are dropped, and an error is logged.
                    if (activeCall.mCallInfoManaged != null)
                    {
                        activeCall.mCallInfoManaged.callMode = info.callMode;
                        activeCall.mCallInfoManaged.remoteURI = info.newRemoteUri;
                        activeCall.mCallInfoManaged.vcNumber = info.vcNmuber;
                        activeCall.mCallInfoManaged.meetingId = info.newMeetingId;
                        
                    }
                    else
                    {
                        log.Error("onCallReplace, mCallInfoManaged of active call is null.");
                    }
                    // mSoftCallInvitation is cleared as soon as it is seen, so this reset of the
                    // meeting controls runs once per flagged invitation. It hides the meeting
                    // manager button, shows its forbidden variant, sets the device type to unknown
                    // and then recomputes the record button.
                    if (mSoftCallInvitation)
                    {
                        mSoftCallInvitation = false;
                        ViewModelLocator.Instance.CallSessionVM.MeetingMgrBtnVisible = System.Windows.Visibility.Collapsed;
                        ViewModelLocator.Instance.CallSessionVM.MeetingMgrForbiddenBtn = System.Windows.Visibility.Visible;
                        ViewModelLocator.Instance.CallSessionVM.DeviceType = EDeviceType.EDTUnknown;
                        ViewModelLocator.Instance.CallSessionVM.AdjustRecordBtnVisibility();
                    }
                    // Mirrors the old index into CallIndex as well. onHoldMedia instead matches
                    // events against ActiveCallSession.mCallIndex, so the two must stay equal.
                    CallIndex = info.oldCallIndex;
                    //激活呼叫
                    DataManager.GetInstance().ActiveCallSession = activeCall;
                    getIntance().CallSessionMode = UICallSessionMode.CallOnly;

                    // Null, empty and zero-length vc numbers all take the else branch, which looks
                    // the call up by the new remote URI with the flag set to true. Any other vc
                    // number is looked up by itself.
                    if (info.vcNmuber != null&&info.vcNmuber!=string.Empty && info.vcNmuber.Length >0) {
                        NemoServiceFactory.getNemoService().restGetCallUrlInfo(info.vcNmuber);
                    } else
                    {
                        NemoServiceFactory.getNemoService().restGetIncomingCallUrlInfo(info.newRemoteUri, true);
                    }
                    // A minimized call window is restored to Normal through the view model's
                    // WindowState binding. A normal or maximized window is left alone.
                    if (mCallSessionWindow != null)
                    {
                        if (mCallSessionWindow.WindowState == WindowState.Minimized)
                        {
                            ViewModelLocator.Instance.CallSessionVM.WindowState = WindowState.Normal;
                        }
                    }
                }
                else
                {
                    log.Error("onCallReplace, can not find active call.");
                }
            }));

        }
        /// <summary>
        /// A null info is only logged. Otherwise the state, reason, vc number and meeting id are
        /// copied into a new CallInfoPureManaged on the callback thread. That copy and
        /// info.callIndex are what onCallStateUpdated_priv later receives on the dispatcher.
        /// </summary>
        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {

            if (info == null)
            {
                log.Info("onCallStateUpdated info is null");
            }
            else
            {
                log.Info("onCallStateChange state: " + info.state + ", callIndex: " + info.callIndex);
                CallInfoPureManaged callInfo = new CallInfoPureManaged();
                callInfo.callState = info.state;
                callInfo.disconnectReason = info.reason;
                callInfo.vcNumber = info.vcnumber;
                callInfo.meetingId = info.meetingId;
                log.Info(string.Format("CallInfoPureManaged is:{0}", JsonUtil.toJson(callInfo)));
                mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    onCallStateUpdated_priv(info.callIndex, callInfo);
                }), new object[] { });
            }
        }

        /// <summary>
        /// Empty handlers such as this one fulfil the callback interfaces and ignore the event.
        /// </summary>
        public void onCDRReport(CDREventInfoManaged info)
        {
        }

        /// <summary>
        /// Wraps the conference invitation in a CallSession with mIsConfCall set. It then sends it
        /// down the same path as other invitations, onCallInvitation_priv, on the dispatcher.
        /// </summary>
        public void onConfCall(IncomingCallInfoManaged info)
        {
            log.Info("onConfCall callIndex: " + info.callIndex + ",remote name: "
                + info.callInfo.remoteName + ",remote url: " + info.callInfo.remoteURI
                + ", peer type: " + info.callInfo.peerType);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                CallSession callSession = new CallSession(info.callInfo, info.callIndex);
                callSession.mIsConfCall = true;
                IsIncomingCall = true;//自己为接听方
                onCallInvitation_priv(callSession);
            }), new object[] { });
        }

        /// <summary>
        /// Only logs. The conferee state is not applied anywhere here.
        /// </summary>
        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            log.Info("onConfereeStateChanged callIndex:" + info.callIndex);
        }

        /// <summary>
        /// Forwards to both the call window and the content-only window. Either may be null, and
        /// the null-conditional calls skip the missing one.
        /// </summary>
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            log.Info("onConfMgmtStateChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mCallSessionWindow?.onConfMgmtStateChanged(info);
                mContentOnlyWindow?.onConfMgmtStateChanged(info);
            }), new object[] { });
        }

        /// <summary>
        /// mDualStreamState is assigned before onDualStreamStateChanged_priv runs, so code reached
        /// from it already sees the new state. The work is queued at Render priority, which is
        /// below the Normal priority used by the other BeginInvoke calls here. The try only guards
        /// the queuing; an exception inside the queued action is not caught here.
        /// </summary>
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, DualStreamReasonManaged reason)
        {
            log.Info(string.Format("onDualStreamStateChanged callIndex：{0}, state: {1}, mode: {2}, reason: {3}", callIndex, state.ToString(), mode.ToString(), reason.ToString()));
            try
            {
                mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    mDualStreamState = state;
                    onDualStreamStateChanged_priv(callIndex, state, mode, reason);
                }), DispatcherPriority.Render, null);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public void onDummyKeyFrameRequest()
        {
        }

        public void onEVBiasChange()
        {
        }

        public void onEVBiasReset()
        {
        }

        public void onEventReport(EventReportInfoManaged info)
        {
        }

        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
        }

        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
        }

        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
        }

        public void onFaceDetected()
        {
        }

        public void onFileReady()
        {
        }

        /// <summary>
        /// The match against the active session's index is checked when the queued action runs, not
        /// when the event arrives. Events for any other call index, or with no call window, are
        /// dropped.
        /// </summary>
        public void onHoldMedia(int callIndex, bool onHold)
        {
            log.Info("onHoldMedia:");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null && DataManager.GetInstance().ActiveCallSession != null
                    && DataManager.GetInstance().ActiveCallSession.mCallIndex == callIndex)
                {
                    mCallSessionWindow.onHoldMedia(callIndex, onHold);
                }
            }), new object[] { });
        }

        public void onHowlingDetected()
        {
        }

        /// <summary>
        /// IM notifications go only to the call window. A content-only session does not receive
        /// them here.
        /// </summary>
        public void onIMNotification(IMNotificationManaged info)
        {
            log.Info("onIMNotification ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mCallSessionWindow?.onIMNotification(info);
            }), new object[] { });
        }

        public void onInspectionInfoChange(InspectionInfoManaged info)
        {
        }
        
        public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
        {
        }

        public void onMediaException()
        {
        }

        /// <summary>
        /// Uses the mShareMediaWindow field rather than the ShareMediaWindow property. Events that
        /// arrive before that window exists are therefore dropped instead of creating it. The work
        /// is queued at Render priority.
        /// </summary>
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            log.Info("onMediaFileEvent");
           
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mShareMediaWindow?.onMediaFileEvent(arg);
            }), DispatcherPriority.Render, null);
        }

        /// <summary>
        /// Passes only the best microphone index on to onMicArrayBestMicChanged_priv.
        /// </summary>
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            log.Info("onMicArrayBestMicChanged index:" + info.bestMic);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onMicArrayBestMicChanged_priv(info.bestMic);
            }), new object[] { });
        }

        public void onMicClippingDetected()
        {
        }

        public void onMotionDetected()
        {
        }

        /// <summary>
        /// Levels outside 1 to 4 are ignored before anything is queued. Level 3, for example,
        /// builds the resource key "imageNetworkst03". A missing resource key or a DataContext that
        /// is not a CallSessionViewModel throws inside the try and is logged as a warning.
        /// </summary>
        public void onNetworkIndicatorLevel(int level)
        {
            log.Info("onNetworkIndicatorLevel, level: " + level);
            if (level < 1 || level > 4)
            {
                return;
            }
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                string key = "imageNetworkst0" + level;
                try
                {
                    if (mCallSessionWindow != null)
                    {
                        ((CallSessionViewModel)mCallSessionWindow.DataContext).NetworkStImg = (BitmapImage)System.Windows.Application.Current.FindResource(key);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("onNetworkIndicatorLevel, e: " + ex);
                }
            }), new object[] { });
        }

        /// <summary>
        /// A null content state is logged as a warning and nothing is queued. Otherwise
        /// onContentStateChange_priv handles it on the dispatcher.
        /// </summary>
        public void onPictureSharingStateChanged(ContentStateInfoManaged contentStateInfo)
        {
            if (contentStateInfo == null)
            {
                log.Warn("onContentStateChange: contentStateInfo is null.");
                return;
            }
            log.Info("onContentStateChange contentState:" + contentStateInfo.contentState.ToString());
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onContentStateChange_priv(contentStateInfo);
            }), new object[] { });
        }

        public void onRecordExpired()
        {
        }

        /// <summary>
        /// Forwards the recording state change to the call window, if one exists.
        /// </summary>
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            log.Info("onRecordingStateChanged ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mCallSessionWindow?.onRecordingStateChanged(info);
            }), new object[] { });
        }

        /// <summary>
        /// Forwards the recording notification to the call window, if one exists.
        /// </summary>
        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            log.Info("onRecordingStateNotification ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mCallSessionWindow?.onRecordingStateNotification(info);
            }), new object[] { });
        }

        public void onRelayInfoChanged()
        {
        }

        /// <summary>
        /// Unlike most handlers, this one writes DataManager and the view model on the callback
        /// thread, before queuing. MeetingPeopleNumber is totalParticipants plus one, so 3 becomes
        /// "4". More than one participant shows the meeting manager button and hides its forbidden
        /// variant. With one or fewer, the buttons keep their current state.
        /// </summary>
        public void onRosterChanged(RosterInfoManaged rosterInfo)
        {
            log.Info("onRosterChanged ");
            log.Info(string.Format("MeetingNum->{0}", rosterInfo.totalParticipants));
            DataManager.GetInstance().MeetingPeopleNumber = (rosterInfo.totalParticipants + 1).ToString();
            if (rosterInfo.totalParticipants > 1)
            {
                ViewModelLocator.Instance.CallSessionVM.MeetingMgrBtnVisible = System.Windows.Visibility.Visible;
                ViewModelLocator.Instance.CallSessionVM.MeetingMgrForbiddenBtn = System.Windows.Visibility.Collapsed;
            }
            // The roster goes to the call window when one exists, otherwise to the content-only
            // window, and to neither when both are null.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                {
                    mCallSessionWindow.OnRosterChanged(rosterInfo);
                }
                else if (mContentOnlyWindow != null)
                {
                    mContentOnlyWindow.OnRosterChanged(rosterInfo);
                }
            }), new object[] { });
        }

        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
        }

        /// <summary>
        /// Treats "Ok" in any letter case, or exactly "SOCKS_ERROR_OK", as a passed proxy test. Any
        /// other code is mapped to a localized message and shown in the proxy window's feedback
        /// dialog.
        /// </summary>
        public void onSocksProxyValidateCompleted(string errorCode)
        {
            string msg;
            if (errorCode.Equals("Ok", StringComparison.OrdinalIgnoreCase)
                || errorCode.Equals("SOCKS_ERROR_OK"))
            {
                AppUtils.RunOnUIThread(new Action(() =>
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySettingSuccces");
                    getIntance().ProxySetWindow.TestSuccess();

                    // The timer is one-shot, so EndLoading runs once, about 3000 ms after
                    // TestSuccess. Elapsed is raised on a thread-pool thread, which is why it
                    // marshals back to the UI thread.
                    System.Timers.Timer t = new System.Timers.Timer();
                    t.Elapsed += new System.Timers.ElapsedEventHandler((s, e) =>
                    {
                        AppUtils.RunOnUIThread(new Action(() =>
                        {
                            getIntance().ProxySetWindow.EndLoading();
                        }));
                    });
                    t.AutoReset = false;  //设置是执行一次（false）还是一直执行(true)；              
                    t.Interval = 3000;   //设置执行时间间隔（单位为毫秒）；             
                    t.Enabled = true;    //是否执行System.Timers.Timer.Elapsed事件；  
                    t.Start();
                }));
            }
            else
            {
                // Failure codes are compared case-sensitively and matched exactly. Any code not
                // listed maps to the proxySetting_ERROR_UNKNOWN resource.
                if (errorCode.Equals("SOCK_ERROR_NETWORK"))
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySetting_ERROR_NETWORK");
                }
                else if (errorCode.Equals("SOCK_ERROR_AUTH_METHOD"))
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySetting_ERROR_AUTH_METHOD");
                }
                else if (errorCode.Equals("SOCK_ERROR_USER_PASSWORD"))
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySetting_ERROR_USER_PASSWORD");
                }
                else if (errorCode.Equals("SOCK_ERROR_SERVER_REFUSED"))
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySetting_ERROR_SERVER_REFUSED");
                } 
                else if (errorCode.Equals("SOCK_ERROR_TIMEOUT"))
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySetting_ERROR_TIMEOUT");
                }
                else
                {
                    msg = (string)System.Windows.Application.Current.FindResource("proxySetting_ERROR_UNKNOWN");
                }
                // The message is looked up on the callback thread, and only showing the feedback
                // is marshalled to the UI thread.
                AppUtils.RunOnUIThread(new Action(() =>
                {
                    // The getter is never null: once the proxy window has closed it builds a new one,
                    // never shown, which then shows the feedback without owning it.
                    if (getIntance().ProxySetWindow != null)
                    {
                        getIntance().ProxySetWindow.OpenTestFeedbackWindow(msg);
                    }
                }));
            }
        }

        public void onStartMotor(CameraOperateManaged info)
        {
        }

        public void onStopMotor()
        {
        }

        public void onStopTiltCamera()
        {
        }

        public void onStopZoom()
        {
        }

        /// <summary>
        /// Only logs the layout string; no layout is applied here.
        /// </summary>
        public void onSurveillanceLayoutInfoChanged(string layoutStr)
        {
            log.Info($"onSurveillanceLayoutInfoChanged-{layoutStr}");
        }

        /// <summary>
        /// Resets with the reason "MediaUdpBlock". The call session view model is preferred,
        /// through the locator; otherwise the content-only window's view model is used. Nothing
        /// happens when neither window exists.
        /// </summary>
        public void onUdpBlockReport()
        {
            log.Info("onUdpBlockReport ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                    ViewModelLocator.Instance.CallSessionVM.reset("MediaUdpBlock");
                else if (mContentOnlyWindow != null)
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).reset("MediaUdpBlock");
            }), new object[] { });
        }

        public void onUploadFile()
        {
        }

        /// <summary>
        /// Only logs the frozen and pure-colour flags.
        /// </summary>
        public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
        {
            log.Info("onVideoInputAbnormalDetected bFrozen=" + bFrozen + " bPureColor=" + bPureColor);
        }

        /// <summary>
        /// Hands the exception info to onVideoInputException_priv on the dispatcher.
        /// </summary>
        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            log.Info("onVideoInputException ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onVideoInputException_priv(info);
            }), new object[] { });
        }

        public void onVideoSourceReleased(SourceIDInfoManaged info)
        {
        }

        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
        {
        }

        public void onVideoStatusChange()
        {
        }

        /// <summary>
        /// Logs the layout as JSON on the callback thread, then applies it through
        /// onVideoStreamChanged_priv.
        /// </summary>
        public void onVideoStreamChanged(LayoutChangedInfoManaged info)
        {
            log.Info("onVideoStreamChanged " + JsonUtil.toJson(info));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onVideoStreamChanged_priv(info);
            }), new object[] { });
        }

        #endregion

        #region Whiteboard
        /// <summary>
        /// A null info is logged as a warning and ignored. DataManager is updated on the callback
        /// thread before the UI handler is queued, so onWhiteboardStateChanged_priv runs against
        /// data that already holds the new state.
        /// </summary>
        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            if (info == null)
            {
                log.Warn("onWhiteboardStateChanged: info is null.");
                return;
            }
            log.Info(string.Format("onWhiteboardStateChanged info: reason: {0}; data :{1}", info.reason, info.data));
            DataManager.GetInstance().onWhiteboardStateChanged(info);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onWhiteboardStateChanged_priv(info);

            }), new object[] { });
        }
        public void onWhiteboardServerConnChanged(WSConnectionStatus status)
        {
        }
        public void onWhiteboardOpened(int width, int height)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Share category 1 is stored and passed to the capture window before the content
                // send window and whiteboard open. The share button on a content-only window is
                // then set to its active state.
                currentShareCategory = 1;
                CaptureContentWindow.SetShareCategory(currentShareCategory);
                getIntance().OpenContentSendWindow();
                OpenWhiteboardWindow(width, height);
                mContentOnlyWindow?.UpdateShareButtonState(true);
            }), new object[] { });
        }
        public void onWhiteboardClosed()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mContentOnlyWindow?.UpdateShareButtonState(false);
                CloseWhiteboardWindow();
                // The next whiteboard is the far end's until this client opens one.
                WhiteboardOpenBySelf = false;
                // For App, Screen, MediaUrl, MediaLocal and Camera sharing, the content send
                // window stays open after the whiteboard closes. Any other sharing type closes it.
                if (UIDualStreamSharingType == UIDualStreamSharingType.App
                    || UIDualStreamSharingType == UIDualStreamSharingType.Screen
                    || UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl
                    || UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal
                    || UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                }
                else
                {
                    CloseContentSendWindow();
                }
            }), new object[] { });
        }
        /// <summary>
        /// Draws a line received from the whiteboard server into the whiteboard window.
        /// </summary>
        public void onWhiteboardLineDrawed(DrawLineResponseData data)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                WhiteboardWindow.onWhiteboardLineDrawed(data);
            }), new object[] { });
        }
        /// <summary>
        /// Clears every line from the whiteboard window.
        /// </summary>
        public void onWhiteboardAllLinesCleared()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                WhiteboardWindow.onWhiteboardAllLinesCleared();
            }), new object[] { });
        }
        #endregion

        #region Annotation
        public void onAnnotationServerConnChanged(WSConnectionStatus status)
        {
        }

        /// <summary>
        /// The overlay opens over the shared content; the sender's, which has the sending toolbar,
        /// over the screen of the shared app.
        /// </summary>
        public void onAnnotationOpened(int width, int height)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // mContentSendWindow is checked when the queued action runs. If it exists, the
                // sender's overlay is opened.
                OpenAnnotationWindow(width, height, mContentSendWindow != null);
            }), new object[] { });
        }

        /// <summary>
        /// Closes the annotation overlay on the dispatcher.
        /// </summary>
        public void onAnnotationClosed()
        {

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                CloseAnnotationWindow();
            }), new object[] { });
        }

        /// <summary>
        /// Annotation lines are drawn through the same whiteboard drawing methods, on
        /// AnnotationWindow.
        /// </summary>
        public void onAnnotationLineDrawed(DrawLineResponseData data)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                AnnotationWindow.onWhiteboardLineDrawed(data);
            }), new object[] { });
        }

        /// <summary>
        /// Clears all annotation lines through the whiteboard clearing method on AnnotationWindow.
        /// </summary>
        public void onAnnotationAllLinesCleared()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                AnnotationWindow.onWhiteboardAllLinesCleared();
            }), new object[] { });
        }
        #endregion

        #region SpeedTest
        /// <summary>
        /// Marks the network test finished in NetTestData on the dispatcher. The result itself
        /// comes through oBwTestResult.
        /// </summary>
        public void onComplete()
        {
            log.Info("net test onComplete");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                NetTestData.GetInstance().NetTestCompleted = true;
               
            }), new object[] { });

        }
        /// <summary>
        /// Display, ping, stat and traceroute reports are only logged and never stored in
        /// NetTestData.
        /// </summary>
        public void onDisplay(DisplayManaged display)
        {
            log.Info("net test onDisplay");

        }

        public void onPingResult(PingResultManaged result)
        {
            log.Info("net test onPingResult");

        }
        public void onPingException(PingExceptionManaged exception)
        {
            log.Info("net test onPingException");
        }
        public void onStatInfo(StateInfoManaged stateInfo)
        {
            log.Info("net test onStatInfo endpointId: " + stateInfo.endpointId + ", isSend: " + stateInfo.isSend);
        }

        public void onTracerouteResult(TracerouteResultManaged result)
        {
            log.Info("net test onTracerouteResult");

        }

        /// <summary>
        /// Every recv and send detail entry is logged only when the result and both arrays are
        /// non-null. The result is stored in NetTestData in every case, including a null result.
        /// </summary>
        public void oBwTestResult(BwTestResultManaged result)
        {
            log.Info("net test oBwTestResult");
            if (result != null && result.recvDetail != null && result.sendDetail != null)
            {
                log.Info("---net test result---: recvDetail.length: " + result.recvDetail.Length);
                for (int i = 0; i < result.recvDetail.Length; i++)
                {
                    log.Info("---net test result--- recvDetail bandWidth: " + result.recvDetail[i].bandwidth
                        + ", setBandwidth: " + result.recvDetail[i].setBandwidth + ", jitter: " + result.recvDetail[i].jitter +
                        ", lostRate: " + result.recvDetail[i].lostRate + ", missorder: " + result.recvDetail[i].missorder + ", pktNum: "
                        + result.recvDetail[i].pktNum + ", rtt: " + result.recvDetail[i].rtt);
                }
                log.Info("---net test result--- sendDetail.length: " + result.sendDetail.Length);
                for (int i = 0; i < result.sendDetail.Length; i++)
                {
                    log.Info("---net test result---: sendDetail bandWidth: " + result.sendDetail[i].bandwidth
                   + ", setBandwidth: " + result.sendDetail[i].setBandwidth + ", jitter: " + result.sendDetail[i].jitter +
                   ", lostRate: " + result.sendDetail[i].lostRate + ", missorder: " + result.sendDetail[i].missorder + ", pktNum: "
                   + result.sendDetail[i].pktNum + ", rtt: " + result.sendDetail[i].rtt);
                }

            }
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                NetTestData.GetInstance().NetTestResult = result;
            }), new object[] { });
        }

        /// <summary>
        /// The exception is stored and the result cleared before NetTestCompleted is set. Anything
        /// that reacts to completion therefore already sees the exception and an empty result.
        /// </summary>
        public void onBwTestException(BwTestExceptionManaged exception)
        {
            log.Info("net test onBwTestException");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                NetTestData.GetInstance().NetTestException = exception;
                NetTestData.GetInstance().NetTestResult = null;
                NetTestData.GetInstance().NetTestCompleted = true;

            }), new object[] { });
        }

        #endregion

        #region Properties
        public ScheduledEvent ScheduledEvent
        {
            get
            {
                return mScheduledEvent;
            }
            set
            {
                mScheduledEvent = value;
            }
        }

        /// <summary>
        /// Each assignment also asks the service for the cloud meeting number of the room's
        /// meetingNumber.
        /// </summary>
        public CloudMeetingRoom CloudMeetingRoom
        {
            get
            {
                return mCloudMeetingRoom;
            }
            set
            {
                mCloudMeetingRoom = value;
                NemoServiceFactory.getNemoService().restGetcloudMeetingNum(mCloudMeetingRoom.meetingNumber);
            }
        }

        /// <summary>
        /// Each assignment persists the settings through dbUpdateAppSettings right away.
        /// </summary>
        public DBAppSettingsInfo AppSettingsInfo
        {
            get
            {
                return mAppSettngsInfo;
            }
            set
            {
                mAppSettngsInfo = value;
                NemoServiceFactory.getNemoService().dbUpdateAppSettings(mAppSettngsInfo);
            }
        }

        /// <summary>
        /// Each assignment overwrites userId with "1" on the stored value before saving it through
        /// dbUpdateAppSettings, whatever userId it arrived with.
        /// </summary>
        public DBAppSettingsInfo AppsettingsHistory
        {
            get
            {
                return mAppSettinsHistoryInfo;
            }
            set
            {
                mAppSettinsHistoryInfo = value;
                mAppSettinsHistoryInfo.userId = "1";
                NemoServiceFactory.getNemoService().dbUpdateAppSettings(mAppSettinsHistoryInfo);
            }
        }

        public CommonDebugConfig CommonDebugConfig
        {
            get
            {
                return mCommonDebugConfig;
            }
            set
            {
                mCommonDebugConfig = value;
            }
        }

        /// <summary>
        /// Read-only here; mandatoryUpgrade is assigned elsewhere in AppUIState.
        /// </summary>
        public bool MandatoryUpgrade
        {
            get
            {
                return mandatoryUpgrade;
            }
        }

        /// <summary>
        /// Like most window properties below, this builds the window on first read and returns the
        /// same instance afterwards, even after that window has been closed.
        /// </summary>
        public LoginWindow LoginWindow
        {
            get
            {
                if (mLoginWindow == null)
                {
                    mLoginWindow = new LoginWindow();
                }
                return mLoginWindow;
            }
        }

        public ProxySetWindow ProxySetWindow
        {
            get
            {
                if (mProxySetWindow == null)
                {
                    mProxySetWindow = new ProxySetWindow();
                }
                return mProxySetWindow;
            }
        }

        /// <summary>
        /// Unlike most getters here, a main window that reports mIsClosed is replaced by a new one,
        /// so callers never get a closed instance.
        /// </summary>
        public MainWindow MainControlWindow
        {
            get
            {
                if (mMainCtlWindow == null || mMainCtlWindow.mIsClosed)
                {
                    mMainCtlWindow = new MainWindow();
                }
                return mMainCtlWindow;
            }
        }

        /// <summary>
        /// A popup whose IsClosed is set is replaced by a new instance on the next read.
        /// </summary>
        public PopupUpload PopUploadUC
        {
            get
            {
                if (mPopUpload == null || mPopUpload.IsClosed)
                {
                    mPopUpload = new PopupUpload();
                }
                return mPopUpload;
            }
        }

        public MeetingManagerWindow MeetingManagerWindow
        {
            get
            {
                if (mMeetingManagerWindow == null)
                {
                    mMeetingManagerWindow = new MeetingManagerWindow();
                }
                return mMeetingManagerWindow;
            }
        }

        /// <summary>
        /// Reading this property creates a call window. The callbacks above test mCallSessionWindow
        /// instead, so they never bring one into existence.
        /// </summary>
        public CallSessionWindow CallSessionWindow
        {
            get
            {
                if (mCallSessionWindow == null)
                {
                    mCallSessionWindow = new CallSessionWindow();
                }
                return mCallSessionWindow;
            }
        }

        public RegistrationWindow RegistrationWindow
        {
            get
            {
                if (mRegistrationWindow == null)
                {
                    mRegistrationWindow = new RegistrationWindow();
                }
                return mRegistrationWindow;
            }
        }

        public QuizTipWindow QuizTipWindow
        {
            get
            {
                if (mQuizTipWindow == null)
                {
                    mQuizTipWindow = new QuizTipWindow();
                }
                return mQuizTipWindow;
            }
        }

        public QuizWindow QuizWindow
        {
            get
            {
                if (mQuizWindow == null)
                {
                    mQuizWindow = new QuizWindow();
                }
                return mQuizWindow;
            }
        }

        private CallStatisticWindow CallStatisticWindow
        {
            get
            {
                if (mCallStatisticWindow == null)
                {
                    mCallStatisticWindow = new CallStatisticWindow();
                }
                return mCallStatisticWindow;
            }
        }

        /// <summary>
        /// Creation is done under ChildwindowlockObj. The constructor flag is false when a call
        /// window exists and true when only a content-only window does. With neither, nothing is
        /// created and null is returned. The field is read again after the lock is released.
        /// </summary>
        public ContentSendWindow CaptureContentWindow
        {
            get
            {
                lock (ChildwindowlockObj)
                {
                    if (mContentSendWindow == null)
                    {
                        if (mCallSessionWindow != null)
                        {
                            mContentSendWindow = new ContentSendWindow(false);
                        }
                        else if (mContentOnlyWindow != null)
                        {
                            mContentSendWindow = new ContentSendWindow(true);
                        }
                    }
                }
                return mContentSendWindow;
            }
        }

        private ContentOnlyWindow ContentOnlyWindow
        {
            get
            {
                if (mContentOnlyWindow == null)
                {
                    mContentOnlyWindow = new ContentOnlyWindow();
                }
                return mContentOnlyWindow;
            }
        }

        public UpgradeWindow UpgradeWindow
        {
            get
            {
                if (mUpgradeWindow == null)
                {
                    mUpgradeWindow = new UpgradeWindow();
                }
                return mUpgradeWindow;
            }
        }

        public HostLiveWindow HostLiveWindow
        {
            get
            {
                if (mHostLiveWindow == null)
                {
                    mHostLiveWindow = new HostLiveWindow();
                }
                return mHostLiveWindow;
            }
        }

        public ShareCenterPlayWindow ShareCenterPlayWindow
        {
            get
            {
                if (mShareCenterPlayWindow == null)
                {
                    mShareCenterPlayWindow = new ShareCenterPlayWindow();
                }
                return mShareCenterPlayWindow;
            }
        }

        public SettingWindow SettingWindow
        {
            get
            {
                if (mSettingWindow == null)
                {
                    mSettingWindow = new SettingWindow();
                }
                return mSettingWindow;
            }
        }

        public DTMFWindow DTMFWindow
        {
            get
            {
                if (mDTMFWindow == null)
                {
                    mDTMFWindow = new DTMFWindow();
                }
                return mDTMFWindow;
            }
        }

        public InviteCallWindow InviteCallWindow
        {
            get
            {
                if (mInviteCallWindow == null)
                {
                    mInviteCallWindow = new InviteCallWindow();
                }
                return mInviteCallWindow;
            }
        }

        public FeccOpWindow FECCWindow
        {
            get
            {
                if (mFeccWindow == null)
                {
                    mFeccWindow = new FeccOpWindow();
                }
                return mFeccWindow;
            }
        }

        /// <summary>
        /// Same choice of constructor flag as CaptureContentWindow, but without the lock. It
        /// returns null while neither the call window nor the content-only window exists.
        /// </summary>
        public ShareContentWindow ShareContenWindow
        {
            get
            {
                if (mShareContentWindow == null)
                {
                    if (mCallSessionWindow != null)
                    {
                        mShareContentWindow = new ShareContentWindow(false);
                    }
                    else if (mContentOnlyWindow != null)
                    {
                        mShareContentWindow = new ShareContentWindow(true);
                    }
                }
                return mShareContentWindow;
            }
        }

        public double FECC_gobal_Left { get; set; }

        public double FECC_gobal_Top { get; set; }

        /// <summary>
        /// The owner is set only when the settings window is first created, and only if a share
        /// content window exists then. One created later does not become its owner.
        /// </summary>
        public SharingCameraSettingWindow SharingCameraSettingWindow
        {
            get
            {
                if (mSharingCameraSettingWindow == null)
                {
                    mSharingCameraSettingWindow = new SharingCameraSettingWindow();
                    if (mShareContentWindow != null)
                    {
                        mSharingCameraSettingWindow.Owner = mShareContentWindow;
                    }
                }
                return mSharingCameraSettingWindow;
            }
        }

        /// <summary>
        /// Reading this creates the media share window. Until then, onMediaFileEvent finds the
        /// field null and drops events.
        /// </summary>
        public MediaFileShareWindow ShareMediaWindow
        {
            get
            {
                if (mShareMediaWindow == null)
                {
                    mShareMediaWindow = new MediaFileShareWindow();
                }
                return mShareMediaWindow;
            }
        }
        #endregion
    }
}
