// Stands in for the maker's meeting SDK.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NemoFramework.Module.Log;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;
using Newtonsoft.Json;
using WinXYSDK;

namespace NemoFramework.Service
{
    public class ProvisionInfo { public string uri; }

    /// <summary>
    /// The meeting service. Local data is kept for real; the servers and the media engine are not
    /// rebuilt: requests the program waits on are answered with values computed from the request,
    /// in order, on the service's own callback thread.
    /// </summary>
    public class NemoService
    {
        private readonly INemoServiceObserver mObserver;
        private readonly LocalStore mStore;
        private readonly BlockingCollection<Action> mCallbacks = new BlockingCollection<Action>();
        private UserProfile mProfile;
        private bool mAnonymous;
        private DBAddressInfo mServerAddress;
        private int mLastCallIndex;
        private readonly ConcurrentDictionary<int, string> mCallNumbers = new ConcurrentDictionary<int, string>();
        private int mWhiteboardCallIndex = -1;
        private string mAEDumperPath;
        private CloudMeetingRoom mRoom;
        private string mSitePathId = "";
        private readonly string mAppDataPath;
        private readonly DeviceConfig mDeviceConfig = new DeviceConfig { enableWhiteboard = true };

        internal NemoService(INemoServiceObserver observer, string appDataPath)
        {
            mObserver = observer;
            mAppDataPath = appDataPath;
            mStore = LocalStore.Load(appDataPath);
            new Thread(() =>
            {
                foreach (Action callback in mCallbacks.GetConsumingEnumerable())
                {
                    try { callback(); }
                    catch (Exception e) { Trace.TraceError(e.ToString()); }
                }
            }) { IsBackground = true, Name = "NemoService callbacks" }.Start();
        }

        private void post(Action callback)
        {
            if (!mCallbacks.IsAddingCompleted)
                mCallbacks.Add(callback);
        }

        public void shutdown()
        {
            mCallbacks.CompleteAdding();
        }

        #region local storage
        public List<DBLoginUserInfo> dbSyncGetLoginUserList()
        {
            lock (mStore) return mStore.loginUsers.OrderByDescending(u => u.date).Select(LocalStore.Copy).ToList();
        }

        public void dbGetLoginUserList()
        {
            List<DBLoginUserInfo> users = dbSyncGetLoginUserList();
            post(() => mObserver.onDBGetLoginUserListResult(users));
        }

        public void dbGetLoginUser(string userID)
        {
            DBLoginUserInfo user;
            lock (mStore) user = LocalStore.Copy(mStore.loginUsers.Find(u => u.userID == userID));
            if (user != null)
                post(() => mObserver.onDBGetLoginUserResult(user));
        }

        public void dbUpdateLoginUser(DBLoginUserInfo user)
        {
            lock (mStore)
            {
                mStore.loginUsers.RemoveAll(u => u.userID == user.userID);
                mStore.loginUsers.Add(LocalStore.Copy(user));
                mStore.Save();
            }
        }

        public void dbDeleteLoginUser(string userID)
        {
            lock (mStore) { mStore.loginUsers.RemoveAll(u => u.userID == userID); mStore.Save(); }
        }

        public void dbClearAllLoginUser()
        {
            lock (mStore) { mStore.loginUsers.Clear(); mStore.Save(); }
        }

        public DBAppSettingsInfo dbGetAppSettings(string userId)
        {
            lock (mStore)
                return mStore.appSettings.TryGetValue(userId, out DBAppSettingsInfo row) ? LocalStore.Copy(row) : new DBAppSettingsInfo { userId = userId };
        }

        public void dbUpdateAppSettings(DBAppSettingsInfo settings)
        {
            lock (mStore) { mStore.appSettings[settings.userId ?? ""] = LocalStore.Copy(settings); mStore.Save(); }
        }

        /// <summary>
        /// The proxy settings as the JSON text the program stored.
        /// </summary>
        public string dbGetProxyInfo()
        {
            lock (mStore) return mStore.proxyInfo;
        }

        public void dbUpdateProxyInfo(string proxyJson)
        {
            lock (mStore) { mStore.proxyInfo = proxyJson; mStore.Save(); }
        }

        public DBAddressInfo dbGetServerAddress()
        {
            lock (mStore) return LocalStore.Copy(mStore.serverAddress) ?? new DBAddressInfo { mServerAddress = GlobalDefs.ServerHost };
        }

        public void dbUpdateServerAddress(DBAddressInfo address)
        {
            lock (mStore) { mStore.serverAddress = LocalStore.Copy(address); mStore.Save(); }
        }

        public DBServerRouteConfig dbGetServerRouteInfo()
        {
            lock (mStore) return LocalStore.Copy(mStore.routeConfig);
        }

        public void dbDeleteServerRouteInfo()
        {
            lock (mStore) { mStore.routeConfig = new DBServerRouteConfig(); mStore.Save(); }
        }

        public void dbGetCallRecordInfoList(string userID)
        {
            List<DBCallRecordInfo> records;
            lock (mStore) records = mStore.callRecords.TryGetValue(userID ?? "", out List<DBCallRecordInfo> list) ? list.Select(LocalStore.Copy).ToList() : new List<DBCallRecordInfo>();
            post(() => mObserver.onDBGetCallRecordInfoListResult(records));
        }

        public DBAutoRecallInfo dbGetAutoRecallInfo()
        {
            lock (mStore) return LocalStore.Copy(mStore.autoRecall);
        }

        public void dbUpdateAutoRecallInfo(DBAutoRecallInfo info)
        {
            lock (mStore) { mStore.autoRecall = LocalStore.Copy(info); mStore.Save(); }
        }

        public void dbAddCallRecordInfo(string userID, DBCallRecordInfo record)
        {
            lock (mStore)
            {
                if (!mStore.callRecords.TryGetValue(userID ?? "", out List<DBCallRecordInfo> list))
                    mStore.callRecords[userID ?? ""] = list = new List<DBCallRecordInfo>();
                // Text columns hold "" where the record gives none, as NOT NULL columns would.
                DBCallRecordInfo row = LocalStore.Copy(record);
                row.id = row.id ?? ""; row.displayName = row.displayName ?? ""; row.dialNumber = row.dialNumber ?? ""; row.portrailUrl = row.portrailUrl ?? "";
                list.Add(row);
                mStore.Save();
            }
        }
        #endregion

        #region settings handed to the engine
        public void setServerAddress(DBAddressInfo address) { mServerAddress = LocalStore.Copy(address); }
        /// <summary>
        /// These setters have empty bodies in this stub, so the proxy, key, display-name, device
        /// and network values are dropped. A real engine would apply them.
        /// </summary>
        public void setWebProxy(string host, int port, int flags) { }
        public void setMediaProxy(string host, int port) { }
        public void setSOCKS5ProxyParm(string host, int port, string user, string password) { }
        public void setCustomerKey(string key) { }
        public void setAudioPeakMeterEnabled(bool enabled) { }
        public void SetJsonConfig(string json) { }
        public void setDeviceConfig(DeviceConfigs config) { }
        public void setDisplayName(string name) { }
        public void setAudioInDRCParam(int gain) { }
        public void notifyCallMsgReceived(string msg, bool isSurv) { }
        public void notifyNetworkChanged(string ip, NetworkTypeManaged type, string tag) { }
        public void accessServerConnect() { }
        public void accessServerDisconnect() { }
        public void logMgrUpdateLogServer() { }
        #endregion

        #region server requests
        public void restGetCustomConfig()
        {
            post(() => mObserver.onRestCustomConfigResponse(new CustomConfigs()));
        }

        /// <summary>
        /// The latest version is the one the program has.
        /// </summary>
        public void restGetLatestVersion(string platform)
        {
            VersionResponse version = new VersionResponse { versionName = VersionUtil.getSoftwareVersion(), appUrl = "" };
            post(() => mObserver.onRestUpgradeEvent(version, RestAPIResults.OK));
        }

        /// <summary>
        /// The password argument is never read, so every account signs in with OK in this stub,
        /// unlike a real sign-in, which checks the password.
        /// </summary>
        public void restLogin(string account, string password)
        {
            login(account, false);
        }

        /// <summary>
        /// Guest sign-in under the name given; call look-ups then answer as anonymous calls.
        /// </summary>
        public void restAnonymousLogin(string displayName)
        {
            login(displayName, true);
        }

        /// <summary>
        /// The account given becomes the profile, then the access server reports connected.
        /// </summary>
        private void login(string account, bool anonymous)
        {
            long id = account.Aggregate(17L, (h, c) => h * 31 + c) & 0xFFFFFFFFFFFL;
            UserProfile profile = new UserProfile
            {
                id = id, displayName = account,
                cellPhone = account.All(c => char.IsDigit(c) || c == '-' || c == '+') ? account : "",
                email = account.Contains("@") ? account : "", profilePicture = ""
            };
            UserDevice device = new UserDevice { id = id, displayName = account };
            LoginResponse response = new LoginResponse { userProfile = profile };
            string securityKey = Guid.NewGuid().ToString("N");
            mProfile = profile;
            mAnonymous = anonymous;
            post(() =>
            {
                mObserver.onRestLoginResult(response, RestAPIResults.OK);
                mObserver.onRestUserProfileChanged(profile, false, device, securityKey);
                mObserver.onAccessServerConnChanged(new WSConnectionStatus { IsConnected = true, LocalIP = localIP() });
            });
            mRoom = anonymous ? null : new CloudMeetingRoom { displayName = account, meetingNumber = id.ToString(), password = "", hostPassword = "" };
            if (!anonymous)
                postAccountData(profile);
        }

        /// <summary>
        /// What the servers send a signed-in account: the UI features the stand-in serves (the
        /// live, schedule and share-centre pages below, recording and the room's HD recording
        /// choice, the whiteboard, face labels), the device settings as the program last set
        /// them, its cloud meeting room (numbered by the account id), the web pages of the server
        /// it uses, and the enterprise contacts, which hold the account itself.
        /// </summary>
        private void postAccountData(UserProfile profile)
        {
            UICustomizationConfigs ui = new UICustomizationConfigs
            {
                showLive = true, enableCreateLive = true, showScheduleMeeting = true, enableCreateMeeting = true, showShareCenter = true,
                showRecordInCall = true, enableHrRecord = true, showInviteCall = true, showFaceDetect = true
            };
            DeviceConfigs device;
            lock (mDeviceConfig) device = new DeviceConfigs { config = LocalStore.Copy(mDeviceConfig) };
            List<CloudMeetingRoom> rooms = new List<CloudMeetingRoom> { LocalStore.Copy(mRoom) };
            DBAddressInfo server = mServerAddress ?? dbGetServerAddress();
            string web = "https://" + server.mServerAddress + ":" + server.mHttpsPort;
            Html5Urls urls = new Html5Urls
            {
                liveInfoUrl = web + "/live/info?{0}", conferenceJoinUrl = web + "/conference", shareCenterUrl = web + "/sharecenter",
                hostLiveUrl = web + "/live/host?{0}", meetingControlUrl = web + "/meeting/control?number={0}&live={1}&host={2}",
                scheduleMeetingUrl = web + "/meeting/schedule?number=" + mRoom.meetingNumber
            };
            EntContResponse contacts = new EntContResponse { contacts = new List<EntContact> { new EntContact { displayName = profile.displayName, number = mRoom.meetingNumber } } };
            post(() =>
            {
                mObserver.onRestUICustomConfigResponsse(ui);
                mObserver.onRestDeviceConfigResponse(device);
                mObserver.onRestCloudMeetingListChanged(rooms, RestAPIResults.OK);
                mObserver.onRestHtml5UrlChanged(urls);
                mObserver.onRestEnterpriseContactsResult(contacts, RestAPIResults.OK);
            });
        }

        public void restLogout(string account) { mProfile = null; }
        public void restAnonymousLogout() { mProfile = null; mAnonymous = false; }

        public ProvisionInfo restGetProvision()
        {
            return new ProvisionInfo { uri = mProfile == null ? "" : mProfile.id + "@DESK" };
        }

        public void restGetCallUrlInfo(string number)
        {
            CallUrlInfoResponse info = callUrlInfo(number);
            CallInfoType type = mAnonymous ? CallInfoType.ANONYMOUS_CALL : CallInfoType.NORMAL_CALL;
            post(() => mObserver.onRestCallUrlInfo(type, info, RestAPIResults.OK));
        }

        public void restGetUserIdCallUrlInfo(string userId)
        {
            CallUrlInfoResponse info = callUrlInfo(userId);
            post(() => mObserver.onRestCallUrlInfo(CallInfoType.NORMAL_CALL, info, RestAPIResults.OK));
        }

        public void restGetIncomingCallUrlInfo(string uri, bool isReplace)
        {
            CallUrlInfoResponse info = callUrlInfo(uri);
            post(() => mObserver.onRestCallUrlInfo(CallInfoType.INCOMING_CALL, info, RestAPIResults.OK));
        }

        public void restGetMeetingUserUrlInfo(string userId)
        {
            CallUrlInfoResponse info = callUrlInfo(userId);
            post(() => mObserver.onRestMeetingUserUrlInfo(info, RestAPIResults.OK));
        }

        /// <summary>
        /// The number dialled (URL-encoded in GB2312 by the program) becomes the meeting to call:
        /// "1234" gives the call URL "1234@" + the server address.
        /// </summary>
        private CallUrlInfoResponse callUrlInfo(string number)
        {
            string text = HttpUtility.UrlDecode(number ?? "", Encoding.GetEncoding("GB2312"));
            string plain = text.Split('@')[0];
            string host = (mServerAddress ?? dbGetServerAddress()).mServerAddress;
            return new CallUrlInfoResponse
            {
                number = plain, callNumber = plain, dialNumber = plain, displayName = plain, numberType = "CONFERENCE",
                callUrl = text.Contains("@") ? text : plain + "@" + host, alias = new string[0],
                enablePwd = mRoom != null && mRoom.meetingNumber == plain && !string.IsNullOrEmpty(mRoom.password)
            };
        }

        public void RestSetCallHistory2Server(CallHistory history) { }
        public void restSetCloudMeetingConfig(CloudMeetingRoom room) { mRoom = LocalStore.Copy(room); }

        /// <summary>
        /// The route chosen is also stored, under the account signed in, as the program reads it
        /// back from dbGetServerRouteInfo.
        /// </summary>
        public void restSetRouteSelectedOption(string sitePathId)
        {
            mSitePathId = sitePathId;
            lock (mStore) { mStore.routeConfig.mUserSelectedSiteCode[mProfile.displayName] = sitePathId; mStore.Save(); }
            post(() => mObserver.onRestSetRouteSelectedOption(sitePathId));
        }

        /// <summary>
        /// The one route is the server in use, by its one path; its network test server is that
        /// server's HTTPS port.
        /// </summary>
        public void restGetRouteOptions()
        {
            DBAddressInfo server = mServerAddress ?? dbGetServerAddress();
            SiteItem site = new SiteItem
            {
                enterpriseId = "default", displayName = server.mServerAddress, locationOfSiteCode = server.mServerAddress,
                pathList = new List<PathItem> { new PathItem { networkType = "1", sitePathId = server.mServerAddress } }
            };
            RouteOptionsResponse options = new RouteOptionsResponse { siteList = new List<SiteItem> { site }, currentSitePathId = mSitePathId };
            NetToolServerResponse testServer = new NetToolServerResponse { netTestServer = server.mServerAddress + ":" + server.mHttpsPort };
            post(() => mObserver.onRestGetRouteOptions(options));
            post(() => mObserver.onRestGetNetTestServer(testServer));
        }

        public void restGetcloudMeetingNum(string meetingNumber)
        {
            CloudMeetingNum number = new CloudMeetingNum { number = meetingNumber };
            post(() => mObserver.onRestGetMeetingNum(number, RestAPIResults.OK));
        }

        public void restCheckWssTime() { }
        public void restGetDefaultSite(string userName) { }

        public void restSetDefaultRouteOption()
        {
            mSitePathId = "";
            lock (mStore) { mStore.routeConfig.mUserSelectedSiteCode.Remove(mProfile.displayName); mStore.Save(); }
        }

        public void restSetDeviceConfig(string config) { lock (mDeviceConfig) JsonConvert.PopulateObject(config, mDeviceConfig); }
        public void restSetDisplayName(string name) { }

        /// <summary>
        /// The logs are the files of the program's log folder (the "log" folder under appDataPath);
        /// with none there the upload fails. Nothing is packed, and the comment is not kept.
        /// </summary>
        public void restUploadLog(string comment)
        {
            string logDir = Path.Combine(mAppDataPath, "log");
            bool sent = Directory.Exists(logDir) && Directory.GetFiles(logDir).Length > 0;
            if (sent)
                post(() => mObserver.onLogUploadProgress(LogType.LOG, 100));
            post(() => mObserver.onLogUploadResult(LogType.LOG, sent, sent ? 0 : -1));
        }

        /// <summary>
        /// The upload of the given folder (or file) goes through at once; one that is not there
        /// fails. The result carries the log type it was sent as.
        /// </summary>
        public void restUploadAudioEnhancement(string path, string type)
        {
            LogType logType = (LogType)Enum.Parse(typeof(LogType), type);
            bool sent = Directory.Exists(path) || File.Exists(path);
            if (sent)
                post(() => mObserver.onLogUploadProgress(logType, 100));
            post(() => mObserver.onLogUploadResult(logType, sent, sent ? 0 : -1));
        }

        /// <summary>
        /// The face service is not rebuilt: a face is known by its id.
        /// </summary>
        public void restGetAiUserInfo(int faceId)
        {
            AiUserInfoResponse info = new AiUserInfoResponse { userId = faceId, userName = faceId.ToString() };
            post(() => mObserver.onRestAiUserInfo(info, RestAPIResults.OK));
        }

        /// <summary>
        /// The invitation to a meeting is its name, its number and its call URL, and for the
        /// account's own room the password set last; name and password are Base64 UTF-8, as the
        /// program reads them (DataManager.ShareConfInfo).
        /// </summary>
        public void restGetShareConference(string number)
        {
            CallUrlInfoResponse call = callUrlInfo(number);
            string password = mRoom != null && mRoom.meetingNumber == call.number ? Convert.ToBase64String(Encoding.UTF8.GetBytes(mRoom.password)) : null;
            ShareConferenceInfoResponse info = new ShareConferenceInfoResponse { displayName = Convert.ToBase64String(Encoding.UTF8.GetBytes(call.displayName)), number = call.number, inviteUrl = call.callUrl, shareUrl = call.callUrl, password = password };
            post(() => mObserver.onRestShareConferenceInfo(info));
        }

        /// <summary>
        /// A signed-in (not anonymous) user may record a meeting; it is recorded at its call URL,
        /// where storage is then available.
        /// </summary>
        public void restCheckRecordAuth(string number)
        {
            RecordAuthor author = new RecordAuthor { authorize = mProfile != null && !mAnonymous, recordingUrl = callUrlInfo(number).callUrl };
            post(() => mObserver.onRestRecordAuthResult(author, RestAPIResults.OK));
        }

        public void restCheckChargeStorage(string recordingUrl)
        {
            ChargeStorage storage = new ChargeStorage { available = !string.IsNullOrEmpty(recordingUrl) };
            post(() => mObserver.onRestChargeStorageResult(storage, RestAPIResults.OK));
        }

        public void restHandsup(string meetingId) { }
        public void restHandsdown(string meetingId) { }
        public void restEndSpeaking(string meetingId) { }

        /// <summary>
        /// Only the signed-in account's cloud meeting room has a password: the one set last.
        /// </summary>
        public void restValidateCalleePassword(string number, string password)
        {
            bool right = mRoom == null || mRoom.meetingNumber != number || mRoom.password == password;
            post(() => mObserver.onRestValidatePasswordResult(right ? RestAPIResults.OK : RestAPIResults.PwdError));
        }
        #endregion

        #region account requests
        // The sign-in service accepts each account request as it is asked: the code is sent and
        // right, the e-mail well formed and bound, the account registered, the password changed.
        public void restVerficationCode(string account, bool isRegister)
        {
            post(() => mObserver.onRestGetVerficationCodeResult(RestAPIResults.OK));
        }

        public void restVerifyVerficationCode(string account, string code)
        {
            post(() => mObserver.onRestVerifyVerficationCodeResult(RestAPIResults.OK));
        }

        public void restCheckRegisterFormat(int type, string value)
        {
            post(() => mObserver.onRestCheckRegisterFormatResult(RestAPIResults.OK));
        }

        public void restRegisterAccountCode(string account, string name, string password, string email, string code)
        {
            post(() => mObserver.onRestRegisterResult(RestAPIResults.OK));
        }

        public void restModifyPassword(string oldPassword, string newPassword, string account, string code)
        {
            post(() => mObserver.onRestChangedPasswordResult(newPassword, RestAPIResults.OK));
        }

        public void restBindEmail(string email)
        {
            post(() => mObserver.onRestBindEmailResult(RestAPIResults.OK));
        }
        #endregion

        #region calls
        /// <summary>
        /// The call goes connecting, then connected, to the number in the callee address.
        /// </summary>
        public void startCall(MakeCallInfo info)
        {
            connect(Interlocked.Increment(ref mLastCallIndex), info.callee_uri);
        }

        public void acceptCall(AcceptCallInfo info)
        {
            connect(info.call_index, info.callee_uri);
        }

        private void connect(int callIndex, string uri)
        {
            string number = Regex.Replace((uri ?? "").Split('@')[0], @"\*\*.*$", "");
            mCallNumbers[callIndex] = number;
            post(() => mObserver.onCallStateUpdated(new CallStateChangedInfoManaged { callIndex = callIndex, state = CallStateManaged.CALL_STATE_CONNECTING, vcnumber = number, meetingId = number }));
            post(() => Thread.Sleep(500));
            post(() => mObserver.onCallStateUpdated(new CallStateChangedInfoManaged { callIndex = callIndex, state = CallStateManaged.CALL_STATE_CONNECTED, vcnumber = number, meetingId = number }));
            postLayout();
        }

        /// <summary>
        /// The layout shows the far end of each call in progress: the call index is its
        /// participant id, the number its name (Base64 UTF-8, as the engine names participants),
        /// the call URL its id; its camera can be steered.
        /// </summary>
        private void postLayout()
        {
            SDKLayoutInfoManaged[] tiles = mCallNumbers.OrderBy(c => c.Key).Select(c => new SDKLayoutInfoManaged
            {
                participantId = (uint)c.Key, remoteName = Convert.ToBase64String(Encoding.UTF8.GetBytes(c.Value)),
                remoteID = callUrlInfo(c.Value).callUrl, dataSourceID = "video" + c.Key, isActiveSpeaker = true, feccOri = 1,
                layoutVideoState = LayoutVideoStateManaged.SDK_VIDEO_STATE_RECEIVING_AND_DECODED
            }).ToArray();
            LayoutChangedInfoManaged layout = new LayoutChangedInfoManaged { layoutInfos = tiles, participantsCount = tiles.Length };
            post(() => mObserver.onVideoStreamChanged(layout));
        }

        /// <summary>
        /// The call is released as a normal end ("STATUS_OK"); an open whiteboard closes with it.
        /// </summary>
        public void hangup(int callIndex, string reason)
        {
            closeWhiteboard(callIndex);
            mCallNumbers.TryRemove(callIndex, out string number);
            post(() => mObserver.onCallStateUpdated(new CallStateChangedInfoManaged { callIndex = callIndex, state = CallStateManaged.CALL_STATE_RELEASED, reason = "STATUS_OK", vcnumber = number, meetingId = number }));
        }
        #endregion

        #region content
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            post(() => mObserver.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_STARTING, mode, default(DualStreamReasonManaged)));
            post(() => mObserver.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_SENDING, mode, default(DualStreamReasonManaged)));
        }

        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            closeWhiteboard(callIndex);
            post(() => mObserver.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_STOPPING, mode, default(DualStreamReasonManaged)));
            post(() => mObserver.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_STOPPED, mode, default(DualStreamReasonManaged)));
        }

        /// <summary>
        /// The whiteboard opens at the size of the primary screen.
        /// </summary>
        public void startWhiteboard(int callIndex, string name)
        {
            mWhiteboardCallIndex = callIndex;
            int width = (int)SystemParameters.PrimaryScreenWidth, height = (int)SystemParameters.PrimaryScreenHeight;
            post(() => mObserver.onWhiteboardOpened(width, height));
        }

        private void closeWhiteboard(int callIndex)
        {
            if (mWhiteboardCallIndex != callIndex)
                return;
            mWhiteboardCallIndex = -1;
            post(() => mObserver.onWhiteboardClosed());
        }

        public void startAnnotation(int callIndex)
        {
            int width = (int)SystemParameters.PrimaryScreenWidth, height = (int)SystemParameters.PrimaryScreenHeight;
            post(() => mObserver.onAnnotationOpened(width, height));
        }

        public void stopAnnotation(int callIndex)
        {
            post(() => mObserver.onAnnotationClosed());
        }

        public void annotationDrawLine(DrawLineResponseData line) { }
        public void whiteboardDrawLine(DrawLineResponseData line) { }

        public void startScreenCapture() { }
        public void stopScreenCapture() { }
        public void pauseScreenCapture() { }

        /// <summary>
        /// A window that is gone cannot be captured: the capture reports it closed.
        /// </summary>
        public void SelectAppWindowToShare(IntPtr hwnd)
        {
            if (!IsWindow(hwnd))
                post(() => mObserver.OnAppWindowCaptureState(true, false));
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        public void AppSharingIgnoreCoveredWindow(IntPtr hwnd, bool ignore) { }
        public void setSeleteScreenRect(System.Drawing.Rectangle rect) { }

        /// <summary>
        /// The kind of a media file, by its extension.
        /// </summary>
        public MediaFileInfoManaged getMediaFileType(string path)
        {
            string[] audio = { ".mp3", ".wav", ".wma", ".aac", ".m4a", ".flac" };
            bool isAudio = audio.Contains((Path.GetExtension(path) ?? "").ToLowerInvariant());
            return new MediaFileInfoManaged { type = isAudio ? MediaFileTypeManaged.SDK_M_F_T_AUDIO : MediaFileTypeManaged.SDK_M_F_T_BOTH };
        }

        public void mediaFilePrepare(string path, float volume)
        {
            post(() => mObserver.onMediaFileEvent(new MediaFileEventArgMananged()));
        }
        public void mediaFileAdjustVolume(float volume) { }
        #endregion

        #region media
        /// <summary>
        /// This stub returns a black Border for any source id and shows no video.
        /// </summary>
        public FrameworkElement getVideoElement(string dataSourceID)
        {
            return new Border { Background = Brushes.Black };
        }

        public FrameworkElement getVideoElement4Camera(VideoCaptureOrdinalManaged ordinal)
        {
            return new Border { Background = Brushes.Black };
        }

        /// <summary>
        /// The engine has one device of each kind, named after the kind.
        /// </summary>
        public MediaDevInfoManaged[] GetMediaDevList(MediaDevTypeManaged type)
        {
            string name = type.ToString();
            return new[] { new MediaDevInfoManaged { symbolicLink = name, deviceId = name, devFriendlyName = name, audioDevInfo = new AudioDevInfoManaged { bCommunicationsRole = true } } };
        }
        public AudioMeterInfoManaged[] GetRemoteAudioMeters() { return new AudioMeterInfoManaged[0]; }
        public void ChooseMediaDev(ChooseDevParamManaged param) { }
        public void StartCamera(VideoCaptureOrdinalManaged ordinal) { }
        public void StopCamera(VideoCaptureOrdinalManaged ordinal) { }
        public void SetVideoMute(int callIndex, bool mute) { }
        public void SetMicMute(int callIndex, bool mute) { }
        public void SetSpeakerMute(bool mute) { }
        public void SetSpeakerVolume(int volume) { }
        public void StartPlayRing(string file, int loop) { }
        public void StopPlayRing() { }
        public void setLayoutForceTarget(int target) { postLayout(); }
        public void requestLayoutInfo() { postLayout(); }

        /// <summary>
        /// Recording starts and stops as asked; a stop gives "recordStop" as its reason.
        /// </summary>
        public void requestStartRecording(int callIndex, string url, bool isAudioOnly)
        {
            post(() => mObserver.onRecordingStateChanged(new RecordStateChangedManaged { isRecorded = true, state = RecordingStateManaged.AV_STREAM_RECORD_START, reason = "" }));
        }

        public void requestStopRecording(int callIndex, string url)
        {
            post(() => mObserver.onRecordingStateChanged(new RecordStateChangedManaged { isRecorded = false, state = RecordingStateManaged.AV_STREAM_RECORD_STOP, reason = "recordStop" }));
        }

        /// <summary>
        /// A marked dump is saved in the audiodump.save folder of the dump folder, where the call
        /// window takes it from for upload.
        /// </summary>
        public void markAEDumper()
        {
            if (mAEDumperPath != null)
                Directory.CreateDirectory(Path.Combine(mAEDumperPath, "audiodump.save"));
        }

        public void sendDTMF(int callIndex, string key) { }
        public void farEndHardwareControl(int callIndex, int participantId, string command) { }
        public void enableAEDumper(string path, int size) { mAEDumperPath = path; }
        public void disableAEDumper() { mAEDumperPath = null; }
        #endregion

        #region proxy check
        /// <summary>
        /// Connects to the SOCKS5 proxy, greets it and signs in when a user is given; the answer
        /// is "SOCKS_ERROR_OK" or the SOCK_ERROR_* code of the step that failed.
        /// </summary>
        public void validateSocksProxy(string host, int port, string user, string password)
        {
            Task.Run(() =>
            {
                string code = socksCheck(host, port, user, password);
                post(() => mObserver.onSocksProxyValidateCompleted(code));
            });
        }

        private static string socksCheck(string host, int port, string user, string password)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (!client.ConnectAsync(host, port).Wait(5000))
                        return "SOCK_ERROR_TIMEOUT";
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = stream.WriteTimeout = 5000;
                    bool withUser = !string.IsNullOrEmpty(user);
                    byte[] greeting = withUser ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 };
                    stream.Write(greeting, 0, greeting.Length);
                    byte[] reply = readReply(stream);
                    if (reply[0] != 5 || reply[1] == 0xFF)
                        return "SOCK_ERROR_AUTH_METHOD";
                    if (reply[1] == 2)
                    {
                        byte[] name = Encoding.UTF8.GetBytes(user ?? ""), pass = Encoding.UTF8.GetBytes(password ?? "");
                        byte[] auth = new byte[] { 1, (byte)name.Length }.Concat(name).Concat(new[] { (byte)pass.Length }).Concat(pass).ToArray();
                        stream.Write(auth, 0, auth.Length);
                        if (readReply(stream)[1] != 0)
                            return "SOCK_ERROR_USER_PASSWORD";
                    }
                    return "SOCKS_ERROR_OK";
                }
            }
            catch (Exception e)
            {
                SocketException se = e.GetBaseException() as SocketException;
                if (se?.SocketErrorCode == SocketError.ConnectionRefused)
                    return "SOCK_ERROR_SERVER_REFUSED";
                if (se?.SocketErrorCode == SocketError.TimedOut)
                    return "SOCK_ERROR_TIMEOUT";
                return "SOCK_ERROR_NETWORK";
            }
        }

        private static byte[] readReply(NetworkStream stream)
        {
            byte[] reply = new byte[2];
            for (int read = 0; read < 2;)
            {
                int n = stream.Read(reply, read, 2 - read);
                if (n == 0)
                    throw new IOException("closed");
                read += n;
            }
            return reply;
        }
        #endregion

        private static string localIP()
        {
            IPAddress address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return address == null ? "" : address.ToString();
        }
    }
}
