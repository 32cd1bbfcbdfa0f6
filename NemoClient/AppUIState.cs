/*
 * Receives callbacks from the native media layer, the log uploader and the REST client, and turns
 * them into changes to windows, view models and shared data. Most handlers log the event and then
 * post the real work to mAppDispatcher with BeginInvoke, so windows and view models are updated
 * from the dispatcher's thread; a few REST results that only store plain fields are written
 * directly on the calling thread. The handlers share this class's window references (call session,
 * content-only, main, settings and login windows), AppSettingsInfo and the DataManager singleton,
 * and forward results to whichever of those windows exists. Several interface methods have empty
 * bodies, so those events are accepted and ignored.
 */
namespace NemoClient
{
    using NemoClient.View.Utils;
    using log4net;
    using NemoClient.Controls;
    using NemoClient.View;
    using NemoClient.View.CallWindows;
    using NemoClient.ViewModel;
    using NemoFramework.Module.DataCenter;
    using NemoFramework.Module.Log;
    using NemoFramework.Module.RestAPI;
    using NemoFramework.Module.WebSocket;
    using NemoFramework.Service;
    using NemoFramework.Service.Types;
    using NemoFramework.Utils.Common;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.XPath;
    using WinXYSDK;

    internal partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        private NotifyIcon mNotifyIcon;
        private PopupUpload mPopUpload;
        public ScheduledMeetingReminderWindow mScheduledMeetingReminderWindow;
        private RegistrationWindow mRegistrationWindow;
        private QuizTipWindow mQuizTipWindow;
        private QuizWindow mQuizWindow;
        /// <summary>
        /// Static instance of this class; the handlers below reach shared state through
        /// AppUIState.getIntance() as well as through this.
        /// </summary>
        private static AppUIState gInstance;
        private WinNetTool mNNT;
        /// <summary>
        /// Dispatcher that almost every handler posts to; it must be assigned before any of these
        /// callbacks can fire, or the BeginInvoke calls fail.
        /// </summary>
        private Dispatcher mAppDispatcher;
        private NemoFramework.Service.Types.DBAddressInfo mAddressinfo;
        /// <summary>
        /// Filled by onRestLoginResult from the login reply; it becomes null when the reply object
        /// is not a LoginResponse.
        /// </summary>
        public LoginResponse mLoginResponse;
        private bool mIsChairmanMode;
        private string mChairmanPID;
        LayoutChangedInfoManaged mLayoutInfo;
        private NameValueCollection nvc;

        /// <summary>
        /// 当分享窗口触发
        ///     1. 最小化有效共享窗口（可能是contentonly窗口也可能是主会议窗口）
        ///     2. 主窗口被遮挡的时候触发，此事件让主窗口ToolBar文字置为Content is paused（多进程共享PPT的时候出现屏幕抓拍为白的状态）
        ///     3. 恢复分享窗口触发，此时主窗口ToolBar显示会议号
        /// </summary>
        /// <param name="isClosed"></param>
        /// <param name="isOccluded"></param>
        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded)
        {
            // Both flags are logged on the calling thread; the toolbar changes below are posted,
            // and the capture stop at the end is not part of the posted block.
            log.Warn("OnAppWindowCaptureState: isClosed=" + isClosed.ToString() + "isOccluded=" + isOccluded.ToString());

            AppUtils.RunOnUIThread(() =>
            {
                // Occlusion only changes the toolbar while an application window is the current
                // share category; occlusion during any other kind of share leaves the title as it
                // is.
                if (isOccluded)
                {
                    if ((int)ShareCategory.ShareAppWindow == AppUIState.getIntance().currentShareCategory)
                    {
                        // The call session window takes precedence over the content-only window,
                        // and the two branches are never both applied.
                        if (null != this.mCallSessionWindow)
                        {
                            Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = (string)System.Windows.Application.Current.FindResource("shareAppOccluded");
                            Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e6a845"));
                        }
                        else if (null != this.mContentOnlyWindow)
                        {
                            Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = (string)System.Windows.Application.Current.FindResource("shareAppOccluded");
                            Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e6a845"));
                        }
                        // Set whenever an application-window share is occluded, even when neither
                        // window exists and no title was changed.
                        AppUIState.getIntance().bActiveUCToolBar = true;
                    }
                }
                else
                {
                    // Not occluded restores the meeting number and the normal tip colour on the
                    // existing window, without checking the share category.
                    if (null != this.mCallSessionWindow)
                    {
                        Locator.ViewModelLocator.Instance.CallSessionVM.ToolBarTitle = Locator.ViewModelLocator.Instance.CallSessionVM.UserNumber;
                        Locator.ViewModelLocator.Instance.CallSessionVM.ShareWindowTipBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2394dc"));
                    }
                    else if (null != this.mContentOnlyWindow)
                    {
                        Locator.ViewModelLocator.Instance.ContentRecvVM.ToolBarTitle = Locator.ViewModelLocator.Instance.ContentRecvVM.UserNumber;
                        Locator.ViewModelLocator.Instance.ContentRecvVM.ShareWindowTipBg = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2394dc"));
                    }
                }
            });

            // A closed shared window ends the share on the calling thread: screen capture is
            // stopped first, then the dual stream of the current call is stopped with DST_NONE.
            if (isClosed)
            {
                NemoFramework.Service.NemoServiceFactory.getNemoService().stopScreenCapture();
                NemoFramework.Service.NemoServiceFactory.getNemoService().dualStreamStop(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.DST_NONE);
            }
        }

        /// <summary>
        /// Interface methods with empty bodies, like this one, take the event and do nothing with
        /// it.
        /// </summary>
        public void onAudioDeviceReset(AudioDeviceTypeManaged devType, AudioDeviceParamManaged devParam)
        {
        }

        public void onAudioVolumeChanged(AudioDeviceTypeManaged devType, bool bySelf)
        {
        }

        public void onCameraCardHasContent(bool hasContent)
        {
        }

        public void onMediaDeviceChanged(MediaDevEventParamManaged evtParam)
        {
            // Type and event are copied before dispatching, so the log lines and the window
            // forwarding below use the values from this call.
            MediaDevTypeManaged type = evtParam.devType;
            MediaDevEventManaged evt = evtParam.devEvent;

            log.Info(string.Format("onMediaDeviceChanged type: {0}, evt: {1}", type.ToString(), evt.ToString()));

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // REMOVED events are dropped completely: no device is chosen and neither the
                    // main nor the settings window hears about them.
                    if(evtParam.devEvent != MediaDevEventManaged.REMOVED)
                    {
                        // A default-device change is handled first and then still falls through to
                        // the window forwarding at the end of this block.
                        if (evtParam.devEvent == MediaDevEventManaged.DEFAULT_DEVICE_CHANGED)
                        {
                            DefaultDeviceChangedIncall(evtParam);
                        }

                        // When a video camera is reported SELECTED during a call, the matching
                        // capture device is looked up and chosen in the SDK.
                        if (null != mCallSessionWindow && evtParam.devEvent == MediaDevEventManaged.SELECTED && evtParam.devType == MediaDevTypeManaged.MDT_VIDEO_CAPTURE)
                        {
                            MediaDevInfoManaged[] vidCaptrueDeviceList = NemoFramework.Service.NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MDT_VIDEO_CAPTURE);
                            ChooseDevParamManaged vidChooseParam = new ChooseDevParamManaged();
                            if (vidCaptrueDeviceList == null || vidCaptrueDeviceList.Length == 0)
                            {
                                log.Info("DefaultDeviceChangedIncall vidCaptrueDeviceList is null");
                                // This return leaves the whole posted block, so the main and
                                // settings windows are not told about this event either.
                                return;
                            }
                         
                            // The list is known to be non-empty here, so GetArrivedDeviceinfo
                            // always returns one of its entries.
                            MediaDevInfoManaged videoCaptureinfo = GetArrivedDeviceinfo(evtParam, vidCaptrueDeviceList);

                            AppSettingsInfo.videoInID = videoCaptureinfo.symbolicLink;

                            //sdk这边chooseDev忽略能力，固定使用MEDIADEVIDX_REALCAPTURE的摄像头
                            vidChooseParam.devType = MediaDevTypeManaged.MDT_VIDEO_CAPTURE;
                            vidChooseParam.symbolicLink = AppSettingsInfo.videoInID;
                            vidChooseParam.vidCapOrdinal = VideoCaptureOrdinalManaged.MEDIADEVIDX_REALCAPTURE;
                            NemoFramework.Service.NemoServiceFactory.getNemoService().ChooseMediaDev(vidChooseParam);
                            log.Info(" call ChooseMediaDev when onMediaDeviceChanged");
                            // Assigns the property to itself so that its setter runs again after
                            // videoInID was changed in place.
                            AppSettingsInfo = AppSettingsInfo;
                        }
                        else if (null != mCallSessionWindow && evtParam.devEvent == MediaDevEventManaged.DESELECTED && evtParam.devType == MediaDevTypeManaged.MDT_VIDEO_CAPTURE)
                        {
                            MediaDevInfoManaged[] videoCaptureDevices =  NemoFramework.Service.NemoServiceFactory.getNemoService().GetMediaDevList(MediaDevTypeManaged.MDT_VIDEO_CAPTURE);
                            ChooseDevParamManaged param = new ChooseDevParamManaged();
                            if (videoCaptureDevices == null || videoCaptureDevices.Length == 0)
                            {
                                // With no capture device left nothing is chosen, and the window
                                // forwarding below is skipped.
                                return;
                            }
                            AppSettingsInfo.videoInID = videoCaptureDevices.First().symbolicLink;

                            param.devType = MediaDevTypeManaged.MDT_VIDEO_CAPTURE;
                            param.symbolicLink = AppSettingsInfo.videoInID;
                            param.vidCapOrdinal = VideoCaptureOrdinalManaged.MEDIADEVIDX_REALCAPTURE;

                            NemoFramework.Service.NemoServiceFactory.getNemoService().ChooseMediaDev(param);
                            AppSettingsInfo = AppSettingsInfo;
                        }
                        // Both windows are optional; each one that exists receives the raw type
                        // and event.
                        mMainCtlWindow?.onMediaDeviceChanged(type, evt);
                        mSettingWindow?.onMediaDeviceChanged(type, evt);
                    }

                }
                catch(Exception )
                {
                    // Any exception in the handling above ends here; only the type and event are
                    // logged, not the exception.
                    log.Error(string.Format("onMediaDeviceChanged type: {0}, evt: {1}", type.ToString(), evt.ToString()));
                }
                               
            }));
        }
        /// <summary>
        /// Finds the listed capture device that belongs to a device-arrival event, in three passes
        /// over the list in its own order. First, an entry whose cleaned deviceId is contained in
        /// the cleaned devInstancePath, ignoring case; second, an entry whose last 17 deviceId
        /// characters, cleaned, are contained in it; otherwise the last entry of the list. The
        /// first hit of a pass is returned at once. The array must not be empty, because Last()
        /// throws on an empty sequence.
        /// </summary>
        private MediaDevInfoManaged GetArrivedDeviceinfo(MediaDevEventParamManaged evtParam, MediaDevInfoManaged[] VideoCaptureInfos)
        {
            log.Info(string.Format("Find MediaDevInfoManaged when Device arrived, evtParam.devInstancePath is:{0}", evtParam.devInstancePath));
            MediaDevInfoManaged mediaDevInfoManaged = new MediaDevInfoManaged();
            bool found = false;
            // The instance path is cleaned once with RemoveSpecialCharacters and compared against
            // each cleaned device id in lower case.
            string arrivedDevice = evtParam.devInstancePath.RemoveSpecialCharacters();
            for (int i = 0; i < VideoCaptureInfos.Length; i++)
            {
                log.Info(string.Format("Find MediaDevInfoManaged when Device arrived, evtParam.devInstancePath is:{0},VideoCaptureInfos[i] is:{1}", evtParam.devInstancePath, VideoCaptureInfos[i]));
                string destination = VideoCaptureInfos[i].deviceId.RemoveSpecialCharacters();
                if (arrivedDevice.ToLower().Contains(destination.ToLower()))
                {
                    found = true;
                    mediaDevInfoManaged = VideoCaptureInfos[i];
                    return mediaDevInfoManaged;
                }
            }
            if (!found)
            {
                // Second pass: only the tail of each device id is compared, for ids that do not
                // appear whole in the instance path.
                for (int i = 0; i < VideoCaptureInfos.Length; i++)
                {
                    string deviceIdTail = VideoCaptureInfos[i].deviceId.GetLast(17).RemoveSpecialCharacters();
                    if (arrivedDevice.ToLower().Contains(deviceIdTail.ToLower()))
                    {
                        found = true;
                        mediaDevInfoManaged = VideoCaptureInfos[i];
                        return mediaDevInfoManaged;
                    }
                }
            }
            if (!found)
            {
                // No entry matched in either pass, so the last listed device is used as the
                // fallback.
                mediaDevInfoManaged = VideoCaptureInfos.Last();
            }
            return mediaDevInfoManaged;
        }

        public void onMediaDeviceError(MediaDevErrorParamManaged errParam)
        {
        }

        /// <summary>
        /// Microphone connection changes are logged and cause no other action.
        /// </summary>
        public void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam)
        {
            log.Info(string.Format("onMicConnectionStatusChanged channel: {0}, status: {1}", statusParam.channel.ToString(), statusParam.status.ToString()));
        }

        public void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param)
        {
        }

        public void onLogUploadResult(LogType type, bool result, int errorCode)
        {
            try
            {
                log.Info("onLogUploadResult RestAPIResults: " + result.ToString() + ", errorCode: " + errorCode);
                // A failed audio-enhancement upload is started again at ApplicationIdle priority
                // while the AEDumperUpload folder exists, so each further failure schedules
                // another attempt.
                if (!result && type == LogType.AE_RESULT && Directory.Exists(NemoClient.Common.AppPathUtils.GetAppDataPath() + "//AEDumperUpload"))
                {
                    mAppDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        NemoFramework.Service.NemoServiceFactory.getNemoService().restUploadAudioEnhancement(DataManager.GetInstance().AEDumperUploadPath, LogType.AE_RESULT.ToString());
                    }));

                }

                // A successful audio-enhancement upload marks the upload popup as finished on the
                // dispatcher.
                if (result && type == LogType.AE_RESULT)
                {
                    mAppDispatcher.BeginInvoke(new Action(() =>
                    {
                        if (LogType.AE_RESULT == type)
                        {
                            AppUIState.getIntance().PopUploadUC.setFinished();
                        }
                    }));
                }

                // The logs sent from the feedback page show their result there.
                if (type == LogType.LOG)
                {
                    mAppDispatcher.BeginInvoke(new Action(() =>
                    {
                        // Feedback log uploads show their outcome as a resource string:
                        // "feedbackSent" on success, "feedbackSendFailed" otherwise.
                        DataManager.GetInstance().LogUploadProgress = GetStringFromResource(result ? "feedbackSent" : "feedbackSendFailed");
                    }));
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        public void onLogUploadProgress(LogType type, int progress)
        {
            // Progress of every upload type is logged, but only audio-enhancement progress moves
            // the upload popup.
            log.Info("onLogUploadProgress: type: " + type.ToString() + ", progress: " + progress);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (LogType.AE_RESULT == type)
                {
                    AppUIState.getIntance().PopUploadUC.setProgress(progress);
                }
            }));
        }

        public void onRestGetMeetingNum(object resp, RestAPIResults result)
        {
            CloudMeetingNum cloudMeetingNum = resp as CloudMeetingNum;
            // A failed request or a response of another type keeps the number shown so far.
            if (result != RestAPIResults.OK || cloudMeetingNum == null)
                return;
            // Both the whole reply and its number are stored, so readers of either one see the
            // same result.
            DataManager.GetInstance().CloudMeetingNumVO = cloudMeetingNum;
            DataManager.GetInstance().CloudMeetingNum = cloudMeetingNum.number;
        }

        /// <summary>
        /// Stores the default network-test server from the server's reply; a failed call or a reply
        /// of another type is ignored.
        /// </summary>
        public void onRestGetDefaultSite(object resp, RestAPIResults result)
        {
            AutonetTestServer autoServer = resp as AutonetTestServer;
            if (result != RestAPIResults.OK || autoServer == null)
                return;
            // The first entry of the net test list is pointed at the returned server and its site
            // code is cleared; an empty or missing list is left alone.
            if (NetTestList != null && NetTestList.Count > 0)
            {
                NetTestList[0].locationOfSitecode = "";
                NetTestList[0].nettoolserver = autoServer.netTestServer;
            }
            // The temporary server address is updated even when there is no list entry to change.
            mTempServerip = autoServer.netTestServer;
        }

        public void onRestLoginResult(object resp, RestAPIResults result)
        {
            // Stored before dispatching, so the posted block and the other handlers read the same
            // reply.
            mLoginResponse = resp as LoginResponse;

            log.Info(string.Format("---onLoginResult--- RestAPIResults: {0}, mAnonymousLogin:{1}", result, mAnonymousLogin.ToString()));

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Only a successful login sets the success flag and asks for the default site; a
                // failure goes straight to the handlers below.
                if (result == RestAPIResults.OK)
                {
                    mIsLoginSuccessed = true;
                    // With no login reply the expression gives null, and the name becomes just
                    // "@DESK"; for a profile id "1234" it is "1234@DESK".
                    string username = mLoginResponse?.userProfile.id +"@DESK";
                    NemoFramework.Service.NemoServiceFactory.getNemoService().restGetDefaultSite(username);//获取默认site
                }

                // The anonymous-login flag picks the handler, and both receive the result whether
                // or not it is OK.
                if (mAnonymousLogin)
                    onRestAnonLoginResult_priv(result);
                else
                    onRestLoginResult_priv(result);
            }));
        }

        public void onRestLogoutResult(RestAPIResults result)
        {
        }

        public void onRestLicenseActiveResult(object resp, RestAPIResults result)
        {
        }

        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (urlInfo == null)
                log.Info(string.Format("onRestCallUrlInfo type:{0},result:{1},urlInfo: NULL", type.ToString(), result.ToString()));
            else
                log.Info(string.Format("onRestCallUrlInfo type:{0},result:{1},urlInfo:{2}", type.ToString(), result.ToString(), urlInfo == null ? "NULL" : urlInfo.ToString()));

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Any open notification is closed before the reply is handled, whatever its type
                // or result.
                if (null != mNotify)
                {
                    mNotify.Close();
                }

                switch (type)
                {
                    case CallInfoType.NORMAL_CALL:
                        onCallUrlInfo_priv(urlInfo, result);
                        break;
                    // An H323 invitation is reported as a conference and is shown as incoming.
                    case CallInfoType.Conference:
                    // Incoming calls and conference invitations share this branch.
                    case CallInfoType.INCOMING_CALL:
                        CallSession incomeSession = ViewModel.DataManager.GetInstance().IncomingCallSession;

                        // If the lookup failed or returned nothing while an incoming session is
                        // still pending, the incoming call is still shown: missing info is rebuilt
                        // from the session's own call info and the result is forced to OK.
                        if ((result != RestAPIResults.OK || urlInfo == null) && IsIncomingCall && incomeSession != null)
                        {
                            if (urlInfo == null)
                            {
                                // A reply that came back but failed keeps its own fields; only a
                                // missing reply is built from the session.
                                urlInfo = new CallUrlInfoResponse();
                                urlInfo.number = GetCallerNumber(incomeSession.mCallInfoManaged.append);
                                urlInfo.callUrl = incomeSession.mCallInfoManaged.remoteURI;
                                urlInfo.displayName = incomeSession.mCallInfoManaged.remoteName;
                                urlInfo.numberType = incomeSession.mCallInfoManaged.remoteDeviceType;
                            }
                            result = RestAPIResults.OK;
                        }
                        onIncomingCallUrlInfo_priv(urlInfo, result);
                        break;
                    case CallInfoType.ANONYMOUS_CALL:
                        onAnonymousCallUrlInfo_priv(urlInfo, result);
                        break;
                    // Any other call-info type is only logged.
                    default:
                        log.Info(string.Format("onRestCallUrlInfo type: {0}", type.ToString()));
                        break;
                }
            }));
        }

        public void onRestNemoNumberChanged(string number, RestAPIResults result)
        {
        }

        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result)
        {
            log.Info(string.Format("onRestUserDeviceListChanged RestAPIResults: {0}", result));
            // Failed device-list updates are dropped before reaching the dispatcher, so the last
            // good list stays in use.
            if (result != RestAPIResults.OK)
                return;

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onUserDeviceListChanged_priv(devices);
            }));
        }

        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {
            log.Info(string.Format("onCloudMeetingListChanged RestAPIResults: {0}", result));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The first room becomes the current cloud meeting room; a null or empty list
                // keeps the previous one.
                if (rooms != null && rooms.Count > 0)
                {
                    CloudMeetingRoom = rooms[0];
                }
                // The list and result go to the main window even on failure, so it can show an
                // error or an empty list.
                MainControlWindow.onCloudMeetingListChanged(rooms, result);
            }));
        }

        public void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result)
        {
        }

        public void onRestHtml5UrlChanged(Html5Urls h5Urls)
        {
            log.Info("onRestHtml5UrlChanged");

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    // The URLs are stored before the browser opens, so the join page reads the new
                    // values; the block runs at Render priority.
                    mHtml5Urls = h5Urls;
                    if (null != mMainCtlWindow)
                        mMainCtlWindow.OpenConferenceJoinWebBrowser();
                }), DispatcherPriority.Render, null);
        }

        public void onRestServerConfigChanged(ServerConfigResponse serverConfig)
        {
            log.Info("onRestServerConfigChanged ");
            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // A reply without a net test server keeps the one already known.
                if (serverConfig.netTestServer != null)
                    mNetTestServer = serverConfig.netTestServer;

                Locator.ViewModelLocator.Instance.AboutVM.ClientDownloadUrl = serverConfig.clientDownloadUrl;

                // Disconnect comes before connect so the access server link is rebuilt with the
                // new server configuration; the log server is updated after that.
                NemoFramework.Service.NemoServiceFactory.getNemoService().accessServerDisconnect();
                NemoFramework.Service.NemoServiceFactory.getNemoService().accessServerConnect();
                NemoFramework.Service.NemoServiceFactory.getNemoService().logMgrUpdateLogServer();
            }));
        }

        public void onRestGetRouteOptions(RouteOptionsResponse _routeOptions)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    routeOptions = _routeOptions;
                    // A reply without a site list still replaces routeOptions, but the shown site
                    // list and the route selection stay as they were.
                    if (routeOptions?.siteList != null)
                    {
                        // The old collection is cleared before a new one is assigned, so anything
                        // still bound to the old collection also sees it empty.
                        SiteItemList.Clear();
                        SiteItemList = new ObservableCollection<SiteItem>(_routeOptions.siteList);
                        // Lets the main window show which route is now selected; an exception
                        // anywhere in this block is only logged by the catch below.
                        mMainCtlWindow.UpdateServerRouteSelected();
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                }
            }));
        }

        public void onRestSetRouteSelectedOption(string _sitePathId)
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Nothing is stored when no route options have arrived yet.
                if (routeOptions != null)
                {   //更新状态
                    routeOptions.currentSitePathId = _sitePathId;
                }
            }));
        }

        public void onRestGetNetTestServer(NetToolServerResponse netTestServerResp)
        {
            if (!string.IsNullOrEmpty(netTestServerResp.netTestServer))
            {
                string[] hostAndPort = netTestServerResp.netTestServer.Split(':');
                // A value with no colon leaves the previous automatic server unchanged; parts
                // after the second colon are ignored.
                if (hostAndPort.Length < 2)
                    return;
                mNetTestServer_auto.name = "nettest";
                mNetTestServer_auto.ip = hostAndPort[0];
                // A port that is not a number, or is outside 0 to 65535, makes ushort.Parse throw,
                // and there is no catch here.
                mNetTestServer_auto.port = ushort.Parse(hostAndPort[1]);
            }
        }

        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result)
        {
            // A missing version is logged as an error but is still passed on to updateVersionInfo,
            // together with the result.
            if (version == null)
            {
                log.Error("onRestUpgradeEvent version is null, RestAPIResults: " + result);
            }
            else
            {
                log.Info("onRestUpgradeEvent version " + version.versionName + ".appUrl: " + version.appUrl + ",RestAPIResults: " + result);
            }
            mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    updateVersionInfo(version, result);
                }));
        }

        public void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice, string secureKey)
        {
            // The logged time is the milliseconds since 1970-1-1 in local time, next to the
            // password expiry time from the profile.
            log.Info("onRestUserProfileChanged id: " + userProfile.id + ", profilePicture: " + userProfile.profilePicture + ", TotalMilliseconds: " + (DateTime.Now.Subtract(DateTime.Parse("1970-1-1"))).TotalMilliseconds + ", passwordExpireTime: " + userProfile.passwordExpireTime + ", roundPicture: " + userProfile.roundPicture);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // All profile data is stored on the dispatcher before the main window is told, so
                // it sees the new values.
                SecurityKey = secureKey;
                UserProfile = userProfile;
                mUserDevice = userDevice;

                mUserInEnterprise = isEnterprise;

                //控制录制功能是否显示
                DataManager.GetInstance().RecordSettingVisible = mUserInEnterprise;

                //判断终端认证还是个人认证
                if (!string.IsNullOrEmpty(userProfile.cellPhone))
                {
                    //判断手机号中是否是终极手机号
                    string CellPhone = userProfile.cellPhone.Substring(userProfile.cellPhone.IndexOf('-') + 1);
                    // A real mobile number takes the device's display name, any other phone value
                    // the profile's display name.
                    if (AppUtils.IsMobNum(CellPhone))
                    {
                        mDisplayName = userDevice.displayName;
                    }
                    else
                    {
                        mDisplayName = userProfile.displayName;
                    }
                }
                else
                {
                    mDisplayName = userProfile.displayName;
                }
                // App settings are reloaded for the ids "0" and "1"; the first set is then given
                // the user id "0".
                mAppSettngsInfo = NemoFramework.Service.NemoServiceFactory.getNemoService().dbGetAppSettings("0");
                mAppSettinsHistoryInfo = NemoFramework.Service.NemoServiceFactory.getNemoService().dbGetAppSettings("1");

                mAppSettngsInfo.userId = "0";

                MainControlWindow.onUserProfileChanged(userProfile);
                log.Info(string.Format("onRestUserProfileChanged PasswordEnhancementMode:{0}, PasswordExpiredDays: {1}", VersionUtil.PasswordEnhancementMode.ToString(),
                    DataManager.GetInstance().PasswordExpiredDays));
                // The countdown window opens only in password enhancement mode with 1 to 15 days
                // left; 15 days opens it, 16 or 0 do not.
                if (VersionUtil.PasswordEnhancementMode &&
                    DataManager.GetInstance().PasswordExpiredDays <= 15 &&
                    DataManager.GetInstance().PasswordExpiredDays > 0)
                {
                    OpenPasswordExpiredCountDownWindow();
                }
            }));
        }

        public void onRestValidatePasswordResult(RestAPIResults result)
        {
            log.Info("onValidatePasswordResult RestAPIResults: " + result);
            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The password check result is handled on the dispatcher by
                // onValidatePasswordResult_priv.
                onValidatePasswordResult_priv(result);
            }));
        }

        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            log.Info("onEnterpriseContactsResult RestAPIResults: " + result);
            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Contact results are dropped when no main window exists.
                if (null != mMainCtlWindow)
                    mMainCtlWindow.onEnterContactsEvent(enterpriseContacts, result);
            }));
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            log.Info("onRecordAuthorResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Recording authorisation results only reach a call in progress; with no call
                // session window they are dropped.
                if (null != mCallSessionWindow)
                    mCallSessionWindow.onRestRecordAuthResult(recordAuthor, result);
            }));
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            log.Info("onChargeStorageResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Storage results are dropped in the same way when no call session window exists.
                if (null != mCallSessionWindow)
                    mCallSessionWindow.onRestChargeStorageResult(chargeStorage, result);
            }));
        }

        public void onRestCustomizedFeaturesResponse(CustomedFeatures features, RestAPIResults result)
        {
        }

        public void onRestFeatureProvisionResponse(FeatureProvision provision, RestAPIResults result)
        {
        }

        public void onRestPortExpireResponse(PortExpire expire, RestAPIResults result)
        {
        }

        public void onRestLocalTimeError(RestAPIResults result)
        {
            log.Info("onRestLocaeTimeResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The time error window opens whatever the result value is.
                OpenTimeErrorWindow();
            }));
        }

        public void onRestChangedPasswordResult(string newPass, RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The stored password is only replaced on success, and before any window is told
                // the result.
                if (result == RestAPIResults.OK)
                    LoginPassword = newPass;

                // The shown window gets the result (its password dialog is the active one). If
                // neither the login nor the main window is shown, the result is only logged.
                if (null != mLoginWindow && mLoginWindow.IsVisible)
                {
                    mLoginWindow.onRestChangedPasswordResult(result);
                }
                else if (null != mMainCtlWindow && mMainCtlWindow.IsVisible)
                {
                    mMainCtlWindow.onRestChangedPasswordResult(result);
                }
            }));
        }

        public void onRestVerifyVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onRestVerifyVerficationCodeResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Verification results only reach the login window; they are lost while it does
                // not exist.
                if (null != mLoginWindow)
                    mLoginWindow.onRestVerifyVerificationCodeResult(result);
            }));
        }

        public void onRestGetVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onVerificationCodeResponse RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Same rule as above: without a login window the result is only logged.
                if (null != mLoginWindow)
                    mLoginWindow.onRestGetVerificationCodeResult(result);
            }));
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            log.Info("onRestRegisterResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Registration results also depend on the login window existing.
                if (null != mLoginWindow)
                    mLoginWindow.onRestRegisterResult(result);
            }));
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            log.Info("onRestBindEmailResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Email binding results go to the main window only.
                if (null != mMainCtlWindow)
                    mMainCtlWindow.onRestBindEmailResult(result);
            }));
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            log.Info("onRestCheckRegisterFormatResult RestAPIResults: " + result);

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The main window takes the format check first while it is shown (an anonymous
                // session leaves a hidden one), otherwise the login window gets it.
                if (null != mMainCtlWindow && mMainCtlWindow.IsVisible)
                    mMainCtlWindow.onRestCheckRegisterFormatResult(result);
                else if (null !=mLoginWindow)
                    mLoginWindow.onRestCheckRegisterFormatResult(result);

            }));
        }

        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err)
        {
        }

        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err)
        {
        }

        public void onRestDeviceConfigResponse(DeviceConfigs devConfig)
        {
            log.Info("onRestDeviceConfigResponse ");

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    // Device configuration is applied on the dispatcher by onDeviceConfig_priv.
                    onDeviceConfig_priv(devConfig);
                }));
        }

        public void onRestCustomConfigResponse(CustomConfigs customCfg)
        {
            log.Info("onRestCustomConfigResponse ");

            // Send the request to the main UI thread
            mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    // A missing custom configuration keeps the previous one, but the login window
                    // and the version request below still follow.
                    if (null == customCfg)
                    {
                        log.Error("customCfg is null on onRestCustomConfigResponse");
                    }
                    else
                    {
                        DataManager.GetInstance().CustomConfigs = customCfg;
                    }
                    // The login window is opened first, then the latest client version is
                    // requested with the fixed "desktop_pc" argument.
                    OpenLoginWindow();
                    NemoFramework.Service.NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
                }));
        }
    }
}
