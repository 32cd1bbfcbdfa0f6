/*
 * Handles the call side of the application's UI state: placing outgoing calls, answering or
 * rejecting incoming ones, switching between kinds of content sharing, and reacting to events from
 * the media service, the access-server connection and REST lookups. Call actions go through the
 * service object returned by NemoServiceFactory.getNemoService(). MakeCall, AnswerCall and
 * RejectCall each report a CallHistory record: callType 0 for placed calls, 1 for answered calls
 * and 2 for rejected ones, and RejectCall reports only when it has a URL. An incoming invitation
 * enters at onCallInvitation_priv and is either answered or rejected at once, or stored as
 * IncomingCallSession while a URL-info lookup is requested for display. The handlers read and
 * write shared state such as CallIndex, UIDualStreamSharingType, CallSessionMode, the window
 * fields and the anonymous-call flags, so their order matters: for example, mAnonNeedCall is set
 * on anonymous login and consumed on the next server reconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows; 
using NemoFramework.Service;
using WinXYSDK;
using NemoFramework.Service.Types;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.WebSocket;
using System.Net.WebSockets;
using NemoFramework.Utils.Common;
using NemoClient.View;
using NemoClient.ViewModel;
using NemoFramework.Module.Log;
using System.Windows.Controls;
using Brushes = System.Windows.Media.Brushes;
using UICommons.Model;
using System.Web;
using System.Text.RegularExpressions;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, 
        INativeMediaCallbacks, ILogUploaderCallbacks,
        IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks
        , IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        /// <summary>
        /// Starts the ring sound through the service. MakeCall calls it right after startCall, and
        /// the incoming-call URL-info handler calls it once the call is shown; StopPlayRing ends
        /// it.
        /// </summary>
        public void StartPlayRing()
        {
            NemoServiceFactory.getNemoService().StartPlayRing("ring.wav", 0);
        }
        public void StopPlayRing()
        {
            NemoServiceFactory.getNemoService().StopPlayRing();
        }

        /// <summary>
        /// Decides whether a share of the given kind may start now. It returns true when no call is
        /// active or when nothing conflicting is being shared. Otherwise it stops the current
        /// share, sets IsNeedRestartTag (1 for a screen or app request, 2 for a camera request, -1
        /// when media replaces screen or app) and returns false. Switching from camera to media
        /// leaves the tag unchanged.
        /// </summary>
        public bool PrePlayDualStream(UIDualStreamSharingType type, DualStreamModeManaged mode = DualStreamModeManaged.SEARCH)
        {
            // A CallIndex of -1 means no call is in progress, so there is nothing to stop and the
            // share may start at once.
            if (-1 == getIntance().CallIndex)
            {
                return true;
            }

            if ((type == UIDualStreamSharingType.App) || (type == UIDualStreamSharingType.Screen))
            {
                // Screen or app sharing in a different DualStreamMode must be stopped first. In
                // the same mode no stop is made, so a Screen request while App is shared in that
                // mode falls through to return true.
                if (((getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen) || (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App)) && !(getIntance().DualStreamMode == mode))
                {
                    IsNeedRestartTag = 1;
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.SCREEN);
                    return false;
                }
                if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    IsNeedRestartTag = 1;
                    // Camera sharing has its own window, which is closed before the stream is
                    // stopped; the stop still uses the SCREEN stream type.
                    getIntance().CloseShareCameraWindow();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.SCREEN);
                    return false;
                }
                if ((getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal) || (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl))
                {
                    IsNeedRestartTag = 1;
                    // Media sharing is stopped with the FILE stream type, unlike screen, app and
                    // camera sharing.
                    getIntance().CloseShareMediaWindow();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.FILE);
                    return false;
                }
            }
            else if (type == UIDualStreamSharingType.Camera)
            {
                if ((getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App) || (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen))
                {
                    IsNeedRestartTag = 2;
                    // Leaving screen or app sharing for another kind also stops the screen capture
                    // itself, which the screen-to-screen branch above does not do.
                    NemoServiceFactory.getNemoService().stopScreenCapture();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.SCREEN);
                    return false;
                }
                if ((getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaLocal) || (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.MediaUrl))
                {
                    IsNeedRestartTag = 2;
                    getIntance().CloseShareMediaWindow();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode,DualStreamTypeManaged.FILE);
                    return false;
                }
            }
            else if ((type == UIDualStreamSharingType.MediaLocal) || (type == UIDualStreamSharingType.MediaUrl))
            {
                if ((getIntance().UIDualStreamSharingType == UIDualStreamSharingType.App) || (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Screen))
                {
                    NemoServiceFactory.getNemoService().stopScreenCapture();
                    // Marks the media-after-screen case with -1; the camera-to-media branch below
                    // does not touch IsNeedRestartTag.
                    IsNeedRestartTag = -1;
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.SCREEN);
                    return false;
                }
                if (getIntance().UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    getIntance().CloseShareCameraWindow();
                    NemoServiceFactory.getNemoService().dualStreamStop(getIntance().CallIndex, getIntance().DualStreamMode, DualStreamTypeManaged.SCREEN);
                    return false;
                }
            }
            // Reached when the current share does not conflict. This covers no share at all, the
            // same kind already active (camera to camera, media to media) and a Screen or App
            // request in the same mode.
            return true;
        }

        /// <summary>
        /// The statistics window is created once and kept in mStatistics; later calls only show the
        /// same instance again.
        /// </summary>
        public void ShowStatisticsWindow()
        {
            if (mStatistics == null)
            {
                mStatistics = new WindowStatistics();
            }

            mStatistics.Show();
        }

        /// <summary>
        /// Places an outgoing call. It builds a MakeCallInfo from the URL and the current
        /// DataManager state, logs it with the password masked, asks the service to start the call,
        /// starts the ring and records a placed-call history entry.
        /// </summary>
        public void MakeCall(string url, CallModeManaged callMode, string append, string liveId, string hideId = "", string associatedEntity = "", string password = "")
        {
            // A NemoLive call that starts or joins a live needs a liveId, and an empty one returns
            // here with no call and no ring. Only the exact empty string is caught by this
            // comparison.
            if (CallSessionMode == UICallSessionMode.NemoLive && (LiveAction.Equals("start") || LiveAction.Equals("join")) && liveId == string.Empty)
            {
                log.Info("NemoLive liveId is null");
                return;
            }
            IsIncomingCall = false;
            // The call carries this small JSON object, with the user's cellPhone as caller_number,
            // in its append field; the append argument itself is only written to the log below.
            string callSiteAppend = "{\"caller_number\":\"" + mUserProfile.cellPhone + "\"}";

            // Alias list of the looked-up call URL, joined with commas for the log; it is empty
            // when DataManager holds no CallUrlInfo.
            string remoteAliasUri = NemoClient.ViewModel.DataManager.GetInstance().CallUrlInfo == null ? "" : string.Join(",", NemoClient.ViewModel.DataManager.GetInstance().CallUrlInfo.alias);
            log.Info("startCall, url: " + url + ", callMode:" + callMode.ToString() + ", append:" + append + ", liveId:" + liveId + ", remoteAliasUri: " + remoteAliasUri);
            MakeCallInfo callInfo = new MakeCallInfo();
            if (string.IsNullOrEmpty(password))
            {
                callInfo.callee_uri = url;
            }
            else
            {
                // The password is embedded as "**" plus the password before the domain: url
                // "1234@host" with password "pw" gives "1234**pw@host". A URL without exactly one
                // '@' gets the suffix at its end, so "1234" becomes "1234**pw".
                string[] UrlArray = url.Split('@');
                if (UrlArray.Length == 2)
                {
                    callInfo.callee_uri = UrlArray[0] + "**" + password + "@" + UrlArray[1];
                }
                else
                {
                    callInfo.callee_uri = url + "**" + password;
                }
            }
            callInfo.call_mode = (int)callMode;
            callInfo.append = callSiteAppend;
            callInfo.live_id = liveId;
            callInfo.hide_id = hideId;
            callInfo.associated_entity = associatedEntity;
            // An empty array, not null, is sent when no CallUrlInfo is held.
            callInfo.callee_uri_alias = NemoClient.ViewModel.DataManager.GetInstance().CallUrlInfo == null ? new string[] { } : NemoClient.ViewModel.DataManager.GetInstance().CallUrlInfo.alias;

            string callInfoJson = NemoFramework.Utils.Common.JsonUtil.toJson(callInfo);
            // The password is masked only in the serialized JSON used for logging; callInfo still
            // carries it to startCall.
            if (!string.IsNullOrEmpty(password) && callInfoJson != null)
            {
                callInfoJson = callInfoJson.Replace("**" + password, "********");
            }
            log.Info(string.Format("Start to Makecall,call info:{0},ServerConnected status:{1}", callInfoJson, NemoClient.ViewModel.DataManager.GetInstance().ServerConnected));
            NemoServiceFactory.getNemoService().startCall(callInfo);
            StartPlayRing();

            // callType 0 records an outgoing call. The history entry keeps the URL as given,
            // without the embedded password.
            CallHistory restCallRecords = new CallHistory();
            restCallRecords.callType = 0;
            restCallRecords.callUrl = url;
            NemoServiceFactory.getNemoService().RestSetCallHistory2Server(restCallRecords);
        }

        /// <summary>
        /// Accepts an incoming call and marks it as a replacement when another call is active. It
        /// closes the whiteboard window and tells the call view model about the incoming call
        /// before acceptCall, then records an answered-call history entry.
        /// </summary>
        public void AnswerCall(CallSession callSession)
        {
            // A content-only session runs without mCallSessionWindow, so that session is ended
            // before the new call is accepted.
            if (mCallSessionWindow == null)
            {
                if (mContentOnlyWindow != null)
                {
                    ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).endCall();
                }
            }

            bool bReplace = false;

            CallSession activeCallSession = NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession;

            CloseWhiteboardWindow();

            // The accept request is sent with replace set when DataManager already holds an active
            // call session.
            if (activeCallSession != null)
            {
                bReplace = true;
            }

            NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.onIncommingCall();

            AcceptCallInfo callInfo = new AcceptCallInfo();

            callInfo.call_index = callSession.mCallIndex;
            // Every accepted call is sent with the SIP call mode, whatever the remote device type.
            callInfo.call_mode = (int)CallModeManaged.SIP;
            callInfo.callee_uri = callSession.mCallInfoManaged.remoteURI;
            callInfo.replace = bReplace;

            NemoServiceFactory.getNemoService().acceptCall(callInfo);

            CallHistory restCallRecords = new CallHistory();
            restCallRecords.callType = 1;
            restCallRecords.callUrl = callSession.mCallInfoManaged.remoteURI;
            NemoServiceFactory.getNemoService().RestSetCallHistory2Server(restCallRecords);

            // A call window shrunk to its small window is brought back out of it after the call is
            // accepted.
            if (mCallSessionWindow != null)
            {
                if (mCallSessionWindow.smWindow != null && mCallSessionWindow.smWindow.IsVisible)
                {
                    mCallSessionWindow.smWindow.ExitSmallWindow();
                }
            }

            onHoldMedia(CallIndex, false);
        }

        /// <summary>
        /// Hangs up the call at callIndex. The call view model is told about the rejection only in
        /// the video-call state with a call window present, and a rejected-call history entry
        /// (callType 2) is written only when a URL was given.
        /// </summary>
        public void RejectCall(int callIndex, string callUrl)
        {
            NemoServiceFactory.getNemoService().hangup(callIndex, "reject call");
            if (getIntance().ClientWindowStat == ClientWindowState.InVideoCall && CallSessionWindow != null)
            {
                NemoClient.Locator.ViewModelLocator.Instance.CallSessionVM.onIncommingCallReject();
            }
            // An empty URL writes no history entry; the Length test repeats the empty-string
            // check.
            if (callUrl != string.Empty && callUrl.Length > 0)
            {
                CallHistory restCallRecords = new CallHistory();
                restCallRecords.callType = 2;
                restCallRecords.callUrl = callUrl;
                NemoServiceFactory.getNemoService().RestSetCallHistory2Server(restCallRecords);
            }
        }

        /// <summary>
        /// Pause applies only to screen or app sharing; camera and media sharing are not touched.
        /// </summary>
        public void PauseContentShareSending()
        {
            if ((UIDualStreamSharingType == UIDualStreamSharingType.Screen) || (UIDualStreamSharingType == UIDualStreamSharingType.App))
            {
                NemoServiceFactory.getNemoService().pauseScreenCapture();
            }
        }
        /// <summary>
        /// Restarts the screen capture paused above, again only for screen or app sharing.
        /// </summary>
        public void StartContentShareSending()
        {
            if ((UIDualStreamSharingType == UIDualStreamSharingType.Screen) || (UIDualStreamSharingType == UIDualStreamSharingType.App))
            {
                NemoServiceFactory.getNemoService().startScreenCapture();
            }
        }

        /// <summary>
        /// Closes the content-send window. When a whiteboard window exists that this client did not
        /// open, the user is asked to confirm first, and any answer other than OK cancels the stop.
        /// </summary>
        public void StopShare()
        {
            if (getIntance().mWhiteboardWindow != null)
            {
                if (!getIntance().WhiteboardOpenBySelf)
                {
                    string titel = getIntance().GetStringFromResource("WHITE_BOARD_CLOSE_TITLE");
                    string prompt = getIntance().GetStringFromResource("WHITE_BOARD_CLOSE_PROMPT");
                    if (mWhiteboardWindow != null)
                    {
                        MessageBoxResult result = CustomMessageBox.Show(titel, prompt, mWhiteboardWindow);
                        if (result != MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                } 
            }

            getIntance().CloseContentSendWindow();
        }

        #region INemoServiceObserver
        /// <summary>
        /// Decides what happens to an incoming invitation. While a call is active, the new call is
        /// rejected in do-not-disturb mode or during a content-only session, or answered at once
        /// under auto-answer. With no active call, auto-answer also answers at once. Otherwise a
        /// second pending invitation, seen as an incoming window still open, is rejected, and the
        /// new call is stored while its caller info is fetched.
        /// </summary>
        private void onCallInvitation_priv(CallSession callSession)
        {
            if (NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession != null)
            {
                if (NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall || CallType == UIDialType.ContentOnly)
                {
                    log.Warn("onCallInvitation, Do not Disturb Incall, pc client reject call.");
                    RejectCall(callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI);
                    return;
                }
                if (NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableAutoAnswer)
                {
                    AnswerCall(callSession);
                    return;
                }
            }
            // Reached with no active call, or with an active call when neither do-not-disturb nor
            // auto-answer applies; in the second case this check is always false.
            if (NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableAutoAnswer)
            {
                AnswerCall(callSession);
            }
            else
            {
                if (mIncomingCallWindow != null)
                {
                    log.Warn("onCallInvitation, have an unhandled call, pc client reject call.");
                    RejectCall(callSession.mCallIndex, callSession.mCallInfoManaged.remoteURI);
                    return;
                }

                // A new incoming call is set up as audio-video. The session mode becomes CallOnly
                // unless another call is active, in which case the current mode is kept.
                CallType = UIDialType.AudioVideo;
                IsScheduledMeeetingControl = false;
                CallSessionMode = (NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession != null) ? CallSessionMode : UICallSessionMode.CallOnly;
                NemoClient.ViewModel.DataManager.GetInstance().IncomingCallSession = callSession;
                if (callSession.mCallInfoManaged.remoteDeviceType == "H323")
                {
                    //is h323 call incoming from h323 mcu, take is as conference and get the display name of the conference
 
                    onRestCallUrlInfo(CallInfoType.Conference, null, RestAPIResults.SUCCESS);
                }
                else
                {
                    string callInfoUri = callSession.mCallInfoManaged.remoteURI;
                    // Everything from the first ';' on is cut before the lookup, so
                    // "sip:1234@host;transport=tcp" becomes "sip:1234@host".
                    if (callSession.mCallInfoManaged.remoteURI.IndexOf(";") != -1)
                    {
                        callInfoUri = callSession.mCallInfoManaged.remoteURI.Substring(0, callSession.mCallInfoManaged.remoteURI.IndexOf(";"));
                    }
                    NemoServiceFactory.getNemoService().restGetIncomingCallUrlInfo(callInfoUri, false);
                }
            }
        }

        /// <summary>
        /// Recovers from a camera fault by stopping and restarting that capture device: the main
        /// camera only during a video call, and the auxiliary camera only while it is being shared.
        /// An auxiliary-camera fault while the camera is not shared falls through to the warning,
        /// and events with inException false are ignored.
        /// </summary>
        private void onVideoInputException_priv(VideoExceptionInfoManaged info)
        {
            if (info.inException)
            {
                if (info.dataSource == MediaSourceManaged.MEDIA_SOURCE_CAM_MAIN)
                {
                    if (ClientWindowStat == ClientWindowState.InVideoCall)
                    {

                        NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.MAIN_CAPTURE_INDEX);
                        NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.MAIN_CAPTURE_INDEX);
                    }
                }
                else if (info.dataSource == MediaSourceManaged.MEDIA_SOURCE_CAM_AUX && UIDualStreamSharingType == UIDualStreamSharingType.Camera)
                {
                    NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.VICE_CAPTURE_INDEX);
                    NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.VICE_CAPTURE_INDEX);
                }
                else
                {
                    log.Warn("dataSource is invaild, dataSource:" + info.dataSource);
                }

            }
        }

        /// <summary>
        /// Follows a change of the system default audio input or output. It picks the first device
        /// of that kind marked with the communications role, stores its symbolicLink in
        /// AppSettingsInfo, selects it in the service and pops up a notice naming it. With an empty
        /// list, or no device in that role, nothing changes; devEvent is only logged.
        /// </summary>
        private void DefaultDeviceChangedIncall(MediaDevEventParamManaged evtParam)
        {
            log.Info(string.Format("DefaultDeviceChangedIncall evtParam.devEvent:{0}  evtParam.devType:{1}", evtParam.devEvent, evtParam.devType));
            ChooseDevParamManaged p = new ChooseDevParamManaged();
            if (evtParam.devType == MediaDevTypeManaged.INPUT)
            {
                MediaDevInfoManaged[] audioInDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.INPUT);
                if (audioInDeviceList.Length == 0)
                {
                    log.Info("DefaultDeviceChangedIncall audioInDeviceList is null");
                    return;
                }
                for (int index = 0; index < audioInDeviceList.Length; index++)
                {
                    if (audioInDeviceList[index].audioDevInfo.bCommunicationsRole == true)
                    {
                        AppSettingsInfo.audioInID = audioInDeviceList[index].symbolicLink;
                        p.devType = MediaDevTypeManaged.INPUT;
                        p.symbolicLink = AppSettingsInfo.audioInID;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(p);

                        // The notice goes to the call window, or to the main window when no call
                        // window exists. If the chosen window is not active and a meeting-manager
                        // window exists, that window is used instead. With neither a call window
                        // nor a main window, no notice is shown.
                        Window targetWindow = null;
                        if (null != mCallSessionWindow)
                        {
                            targetWindow = mCallSessionWindow;
                        }
                        if (null != mCallSessionWindow && null != mMeetingManagerWindow && !mCallSessionWindow.IsActive)
                        {
                            targetWindow = mMeetingManagerWindow;
                        }
                        if (null == mCallSessionWindow && null != mMainCtlWindow)
                        {
                            targetWindow = mMainCtlWindow;
                        }
                        if (null == mCallSessionWindow && null != mMainCtlWindow && null != mMeetingManagerWindow && !mMainCtlWindow.IsActive)
                        {
                            targetWindow = mMeetingManagerWindow;
                        }

                        if (null != targetWindow)
                        {
                            string info = string.Format("{0}{1}", (string)Application.Current.FindResource("audioInDefaultDevHasChanged"), audioInDeviceList[index].devFriendlyName);
                            popupNotify(info, targetWindow, 400, 6000, null, 14, 0.8);
                        }
                        break;
                    }
                }
            }
            else if (evtParam.devType == MediaDevTypeManaged.OUTPUT)
            {
                // Same steps as the input branch, applied to the output device and audioOutID.
                MediaDevInfoManaged[] audioOutDeviceList = NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.OUTPUT);
                if (audioOutDeviceList.Length == 0)
                {
                    log.Info("DefaultDeviceChangedIncall audioOutDeviceList is null");
                    return;
                }
                for (int index = 0; index < audioOutDeviceList.Length; index++)
                {
                    if (audioOutDeviceList[index].audioDevInfo.bCommunicationsRole == true)
                    {
                        AppSettingsInfo.audioOutID = audioOutDeviceList[index].symbolicLink;
                        p.devType = MediaDevTypeManaged.OUTPUT;
                        p.symbolicLink = AppSettingsInfo.audioOutID;
                        NemoServiceFactory.getNemoService().ChooseMediaDev(p);

                        Window targetWindow = null;
                        if (null != mCallSessionWindow)
                        {
                            targetWindow = mCallSessionWindow;
                        }
                        if (null != mCallSessionWindow && null != mMeetingManagerWindow && !mCallSessionWindow.IsActive)
                        {
                            targetWindow = mMeetingManagerWindow;
                        }
                        if (null == mCallSessionWindow && null != mMainCtlWindow)
                        {
                            targetWindow = mMainCtlWindow;
                        }
                        if (null == mCallSessionWindow && null != mMainCtlWindow && null != mMeetingManagerWindow && !mMainCtlWindow.IsActive)
                        {
                            targetWindow = mMeetingManagerWindow;
                        }

                        if (null != targetWindow)
                        {
                            string info = string.Format("{0}{1}", (string)Application.Current.FindResource("audioOutDefaultDevHasChanged"), audioOutDeviceList[index].devFriendlyName);
                            popupNotify(info, targetWindow, 400, 6000, null, 14, 0.8);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the latest layout in mStreamInfo and routes it. The call window gets the layout
        /// directly, or with a content entry put first when IsRecvImageContent is set; a
        /// content-only window gets only the first entry marked as content. notifyShare runs in
        /// every case, even when no window exists.
        /// </summary>
        private void onVideoStreamChanged_priv(LayoutChangedInfoManaged info)
        {
            mStreamInfo = info;
            Window targetWindow = null;
            if (mCallSessionWindow != null)
            {
                targetWindow = mCallSessionWindow;
                if (IsRecvImageContent)
                    InsertContentElemt(info);
                else
                    mCallSessionWindow.onVideoLayoutChanged(info);
            }
            else if (mContentOnlyWindow != null)
            {
                targetWindow = mContentOnlyWindow;
                SDKLayoutInfoManaged contentInfo = new SDKLayoutInfoManaged();
                // If no entry is marked as content, the default-constructed SDKLayoutInfoManaged
                // is passed on.
                for (int index = 0; index < info.layoutInfos.Length; index++)
                {
                    if (info.layoutInfos[index].isContent == true)
                    {
                        contentInfo = info.layoutInfos[index];
                        break;
                    }
                }

                mContentOnlyWindow.SetContentVideoResource(contentInfo);
            }
            notifyShare();
        }

        /// <summary>
        /// Builds a new layout with a content tile added at index 0, marked as content and LARGE
        /// with an empty dataSourceID, and hands it to the call window; three video entries become
        /// four, with the content tile first. Only layoutInfos is set on the new object, so its
        /// other fields keep their defaults.
        /// </summary>
        private void InsertContentElemt(LayoutChangedInfoManaged info)
        {
            if (info != null)
            {
                LayoutChangedInfoManaged layoutInfo = new LayoutChangedInfoManaged();
                // ToList makes a copy, so the insert does not change the incoming info.layoutInfos
                // array.
                var layoutInfoList = info.layoutInfos.ToList();

                SDKLayoutInfoManaged contentLayOutInfo = new SDKLayoutInfoManaged();
                contentLayOutInfo.isContent = true;
                contentLayOutInfo.dataSourceID = "";
                contentLayOutInfo.layoutVideoState = LayoutVideoStateManaged.LARGE;
                layoutInfoList.Insert(0, contentLayOutInfo);

                layoutInfo.layoutInfos = layoutInfoList.ToArray();

                mCallSessionWindow.onVideoLayoutChanged(layoutInfo);
            }
        }

        /// <summary>
        /// Copies the server's device settings into ClientConfigs and DataManager, then forwards
        /// the whole devConfig to the service. A null inner config skips the copy but still
        /// forwards devConfig; a null devConfig does nothing.
        /// </summary>
        private void onDeviceConfig_priv(DeviceConfigs devConfig)
        {
            if (devConfig != null)
            {
                if (devConfig.config != null)
                {
                    NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableNotDisturbIncall = devConfig.config.noDisturbIncall;
                    NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableCallRecovery = devConfig.config.enableCallRecovery;
                    NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.showCallRecovery = devConfig.config.showCallRecovery;

                    // autoAnswer is a string: "0" turns auto-answer off, "1" turns it on, and "2",
                    // null or any other value leaves the current setting unchanged.
                    if (devConfig.config.autoAnswer != null)
                    {
                        if (devConfig.config.autoAnswer == "0")
                        {
                            NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableAutoAnswer = false;
                        }
                        else if (devConfig.config.autoAnswer == "1")
                        {
                            NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableAutoAnswer = true;
                        }
                        else if (devConfig.config.autoAnswer == "2")
                        {
                        }
                    }

                    if (devConfig.config.allowNemoNumberCall != null)
                    {
                        // Spaces are taken out before the value is parsed below.
                        devConfig.config.allowNemoNumberCall = devConfig.config.allowNemoNumberCall.Replace(" ", "");
                        // The value must parse as an int, so " 2 " becomes "2" and sets
                        // CanBeCalledIndex to 2. Negative numbers are ignored, and text that does
                        // not parse or overflows int only logs an error.
                        if (!string.IsNullOrEmpty(devConfig.config.allowNemoNumberCall))
                        {
                            try
                            {
                                int index = int.Parse(devConfig.config.allowNemoNumberCall);
                                if (index >= 0)
                                {
                                    NemoClient.ViewModel.DataManager.GetInstance().CanBeCalledIndex = index;
                                }
                            }
                            catch
                            {
                                log.Error("allowNemoNumberCall: " + devConfig.config.allowNemoNumberCall + " is invalid.");
                            }

                        }
                    }

                    NemoClient.ViewModel.DataManager.GetInstance().ClientConfigs.enableWhiteboard = devConfig.config.enableWhiteboard;
                }

                // Because allowNemoNumberCall was rewritten in place, the service receives the
                // space-stripped value.
                NemoServiceFactory.getNemoService().setDeviceConfig(devConfig);
            }
        }

        /// <summary>
        /// Turns d milliseconds since the Unix epoch into a local time: the epoch is first
        /// converted with TimeZone.CurrentTimeZone and the milliseconds are then added, so d =
        /// 60000 gives that local epoch plus one minute.
        /// </summary>
        private DateTime ConvertIntDateTime(double d)
        {
            return System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddMilliseconds(d);
        }
        #endregion

        #region IAccessMgrCallback
        /// <summary>
        /// Reacts to the access-server websocket going down or coming back. On loss it reports the
        /// network change and then acts on the error code: a normal closure is left alone;
        /// unauthorized and kickout close the call and main windows and return to login, with
        /// kickout also closing the live window and telling the login view; any other code marks
        /// the main window offline. On reconnect it marks the main window online, resumes the
        /// meeting, sets forceSite and places any pending anonymous call.
        /// </summary>
        private void onAccessServerConnChanged_priv(WSConnectionStatus status)
        {
            bool targetOffline = !status.IsConnected;
            if (targetOffline)
            {
                // Sent before the error code is examined, so the SDK hears of every loss, a normal
                // closure included.
                NemoServiceFactory.getNemoService().notifyNetworkChanged("", NetworkTypeManaged.IPV4, "WSCONN");
                WSError errorCode = status.ErrorCode;
                switch ((int)errorCode)
                { 
                    case (int)WSError.NORMAL_CLOSURE:
                        //目标端正常断开连接 - 因为发送了App通知消息，所以不需要处理
                        break;

                    case (int)WSError.UNAUTHORIZED:
                        //token失效，使用的是另一个串去连接服务器
                        //上次连接的会话窗口都关闭，回到登录界面，显示Token失效消息
                        CloseCallSessionWindow();
                        CloseContentRecvWindow();
                        // The kickout flag is set before the main window is closed, so it is
                        // already in place while that window shuts down.
                        MainControlWindow.SetKickoutFlag(true);
                        CloseMainControlWindow(); 
                        OpenLoginWindow();
                        break;
                    case (int)WSError.KICKOUT:
                        //token失效，使用的是另一个串去连接服务器  远端踢出  signal=KICKOUT
                        CloseHostLiveWindow();
                        CloseCallSessionWindow();
                        CloseContentRecvWindow();
                        MainControlWindow.SetKickoutFlag(true);
                        CloseMainControlWindow(); 
                        OpenLoginWindow();
                        ((LoginViewModel)mLoginWindow.DataContext).onKickout();
                        break;
                    default:
                        if (mMainCtlWindow != null)
                        {
                            mMainCtlWindow.setServerConnected(false);
                        }
                        break;
                }
            }
            else
            {
                //服务端重新上线，通知SDK
                NemoServiceFactory.getNemoService().notifyNetworkChanged(status.LocalIP, NetworkTypeManaged.IPV6, "WSCONN");
                if (mMainCtlWindow != null)
                {
                    mMainCtlWindow.setServerConnected(true);

                    meetingResume();
                }

                // A site code the user chose, stored in the route config under the login name, is
                // forced again after each reconnect.
                DBServerRouteConfig rc = NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
                if (rc.mUserSelectedSiteCode != null && getIntance().LoginUserInfo != null && rc.mUserSelectedSiteCode.ContainsKey(getIntance().LoginUserInfo.Name))
                {
                    NemoServiceFactory.getNemoService().SetJsonConfig("{\"forceSite\":\"" + rc.mUserSelectedSiteCode[getIntance().LoginUserInfo.Name] + "\"}");
                }
                else if(!mAnonNeedCall)//当匿名会议准备自动发起时，不能清除forceSite
                {
                    NemoServiceFactory.getNemoService().SetJsonConfig("{\"forceSite\":\"" + string.Empty + "\"}");
                }
                
                // mAnonNeedCall is set by a successful anonymous login and cleared here. The
                // anonymous call is therefore placed once, with mAnonCodeStr, on the first
                // reconnect after that login, and the loading indicator is hidden afterwards.
                if (mAnonNeedCall)
                {
                    mAnonymousCall = true;
                    mAnonNeedCall = false;
                    CallType = UIDialType.AudioVideo;
                    IsScheduledMeeetingControl = false;
                    CallSessionMode = UICallSessionMode.CallOnly;
                    getIntance().PrepareToMakeCall(mAnonCodeStr, false, true);
                    mLoginWindow.HideLoading();

                }
            }
        }

        #endregion

        #region IRestAPICallBack
        /// <summary>
        /// On success, hides the login window and opens the main window unless the upgrade window
        /// is active, then runs any pending scheme call. The login view model and window are told
        /// the result in every case, success or failure.
        /// </summary>
        private void onRestLoginResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.SUCCESS)
            {
                mLoginWindow.Hide();
                bool upgradeWindowActive = false;
                if (null != mUpgradeWindow) upgradeWindowActive = mUpgradeWindow.IsActive;
                /*
                 * if upgradeWindowActive == true, it means that login is triggered by upgrade, therefore there is no need to show main window 
                 * otherwise, the main window will popup immediately when user login in
                 */ 
                if (!upgradeWindowActive)
                {
                    OpenMainControlWindow();
                }
                // A web link given at start for a stored account (App.OnStartup) joins once, after
                // LoginViewModel.triggerAutoLogin has logged that account in. The flag stays until
                // logout, so the call's end does not quit the program (quitWhenCallFinish).
                if (IsSchemeCallAutoLogin && mSchemeCallURLStr.Length > 0)
                {
                    SchemeCall(mSchemeCallURLStr, true, false);
                    // Cleared after use, so the same link is not joined again on a later login.
                    mSchemeCallURLStr = string.Empty;
                }
            }

            ((LoginViewModel)mLoginWindow.DataContext).onLoginResult(result);
            mLoginWindow.onLoginResult();
        }

        /// <summary>
        /// Anonymous login does not call right away: success hides the login window and sets
        /// mAnonNeedCall, and the access-server handler places the call when the connection comes
        /// up. Failure shows the error hint with true and hides the loading indicator.
        /// </summary>
        private void onRestAnonLoginResult_priv(RestAPIResults result)
        {
            if(result == RestAPIResults.SUCCESS)
            {
                mLoginWindow.Hide();
                mAnonNeedCall = true;
            }
            else
            {
                SetAnonymousCallErrorHint(true);
                mLoginWindow.HideLoading();
            }
        }

        /// <summary>
        /// Refills the existing mUserDeviceList object instead of replacing it; a null or empty
        /// list leaves it empty.
        /// </summary>
        private void onUserDeviceListChanged_priv(List<UserDevice> deviceList)
        {
            mUserDeviceList.Clear();
            if (deviceList?.Count > 0)
            {
                foreach (UserDevice device in deviceList)
                {
                    mUserDeviceList.Add(device);
                }
            }
        }

        /// <summary>
        /// Pulls a number out of an append string that contains caller_number at any position after
        /// the first character. A run of digits, dots or '#' right after a '-' is used first,
        /// without the '-'; failing that, the first such run anywhere in the string is returned. So
        /// "{\"caller_number\":\"+86-1234\"}" gives "1234", and "{\"caller_number\":\"1234\"}"
        /// gives "1234". Any other input gives an empty string.
        /// </summary>
        private string GetCallerNumber(string append)
        {
            if (append.IndexOf("caller_number") > 0)
            {
                MatchCollection matches = Regex.Matches(append, "-[0-9.#]+");
                if (matches != null && matches.Count > 0)
                {
                    return matches[0].Value.Substring(1);
                }
                matches = Regex.Matches(append, "[0-9.#]+");
                if (matches != null && matches.Count > 0)
                {
                    return matches[0].Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Closes the meeting-manager and quiz windows, then sends the URL-info result to the
        /// connected call window, else to a connected content-only session, else to the main
        /// control window.
        /// </summary>
        private void onCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            CloseMeetingManagerWindow();
            CloseQuizTipWindow();
            CloseQuizWindow();
            if (mCallSessionWindow != null && mCallState == CallStateManaged.Connected)
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if (mContentOnlyWindow != null && mCallState == CallStateManaged.Connected)
            {
                ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onCallUrlInfo(urlInfo, result);
            }
            else
            {
                MainControlWindow.onCallUrlInfo(urlInfo, result);
            }
        }

        /// <summary>
        /// Shows an incoming call once its caller info arrives, and stores the caller as
        /// SelectedDevice. If the main window is on screen with no content-only or meeting-manager
        /// window, the main window is hidden and the call window is opened and given the info. If
        /// the main window is hidden, a call is active or a meeting manager is open, DataManager
        /// gets the info instead. Both paths start the ring, and any other state does neither.
        /// </summary>
        private void onIncomingCallUrlInfo_priv(CallUrlInfoResponse info, RestAPIResults result)
        {
            SelectedDevice = new DeviceInfo(string.Format("{0}", info.deviceId), info.displayName,  info.number, info.avatar, info.numberType, "",false);
            CallSession activeCallSession = NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession;

            if (ClientWindowStat == ClientWindowState.MainwindowShow  && mContentOnlyWindow == null && mMeetingManagerWindow == null)
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.Hide();
                OpenCallSessionWindow();
                mCallSessionWindow.onIncomingCallUrlInfo(info, result);
                StartPlayRing();
            }
            else if(ClientWindowStat == ClientWindowState.MainwindowHide || NemoClient.ViewModel.DataManager.GetInstance().ActiveCallSession != null || mMeetingManagerWindow != null)
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.Hide();
                NemoClient.ViewModel.DataManager.GetInstance().onIncomingCallUrlInfo(info, result);
                StartPlayRing();
            }

        }

        /// <summary>
        /// Checks the address looked up for an anonymous call: info whose numberType is neither
        /// CONFERENCE nor NEMO shows the error hint. Otherwise a connected call window gets the
        /// info, or, with no call window and no connected call, a successful non-null result goes
        /// to DataManager with the current CallType. A failed lookup or null info with no connected
        /// call window also ends in the error hint.
        /// </summary>
        private void onAnonymousCallUrlInfo_priv(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            string strConference = "CONFERENCE";
            string strNemo = "NEMO"; 
            //不等于会议和NEMO地址
            if (urlInfo != null && !strConference.Equals(urlInfo.numberType) && !strNemo.Equals(urlInfo.numberType))
            {
                SetAnonymousCallErrorHint(false);
            }
            else if (mCallSessionWindow != null && mCallState == CallStateManaged.Connected)
            {
                mCallSessionWindow.onCallUrlInfo(urlInfo, result);
            }
            else if (result == RestAPIResults.SUCCESS && mCallSessionWindow == null && mCallState != CallStateManaged.Connected && urlInfo != null)
            {
                NemoClient.ViewModel.DataManager.GetInstance().onCallUrlInfo(urlInfo, CallType, result);
            }
            else
            {
                SetAnonymousCallErrorHint(false);
            }
        }

        #endregion
    }
}
