/*
 * Holds the app-wide UI state of this partial class: lazily created windows, page-navigation
 * labels, call and sharing details, and the route lists shown for network tests and route
 * selection. The NetTestList and SiteItemList setters take server-supplied routes or sites,
 * relabel them with localized resource strings, and rebuild mNetTestList or mRouteItemList. Each
 * rebuilt list puts a "default" entry first, then own (non-"default") routes, then public ones.
 * NetTestList also reads the persisted route configuration to choose mNetTestServer for the
 * logged-in user, so LoginUserInfo must be set first. The navigation setters release the local
 * camera or clean the folders page when the user leaves those pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Windows;
using log4net;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.Log;
using WinXYSDK;
using System.Windows.Interop;
using NemoClient.View;
using NemoClient.ViewModel;

using System.Windows.Documents;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using System.Windows.Controls;
using System.Net.Sockets;


namespace NemoClient
{
    internal partial class AppUIState : INemoServiceObserver,
                                INativeMediaCallbacks,
                                ILogUploaderCallbacks,
                                IRestAPICallBacks,
                                IDatabaseMgrCallbacks,
                                IAccessMgrCallbacks,
                                IWinXYSDKCallbacks,
                                IWhiteboardMgrCallbacks,
                                IAnnotationMgrCallbacks,
                                IWinNetToolCallbacks

    {
        /// <summary>
        /// Created on first read and kept in mCameraShareWindow, so every later read returns that
        /// same window instance.
        /// </summary>
        public CameraShareWindow ShareCameraWindow
        {
            get
            {
                if(mCameraShareWindow == null)
                {
                    mCameraShareWindow = new CameraShareWindow();
                }
                return mCameraShareWindow;
            }
        }
        /// <summary>
        /// Same lazy pattern: the first read creates the hint window and later reads reuse it.
        /// </summary>
        public ContentSendFailHintWindow ContentSendFailHintWindow
        {
            get
            {
                if (mContentSendFailHintWindow == null)
                {
                    mContentSendFailHintWindow = new ContentSendFailHintWindow();
                }
                return mContentSendFailHintWindow;
            }
        }
        /// <summary>
        /// Lazily created on first read and then reused for every later read.
        /// </summary>
        public ScheduleMeetingWindow ScheduleMeetingWindow
        {
            get
            {
                if(mScheduleMeetingWindow == null)
                {
                    mScheduleMeetingWindow = new ScheduleMeetingWindow();
                }
                return mScheduleMeetingWindow;
            }
        }
        /// <summary>
        /// The getter returns the live mNetTestList collection, so bound views see it cleared and
        /// refilled whenever the setter runs.
        /// </summary>
        public ObservableCollection<SitePath> NetTestList
        {
            get
            {
                return this.mNetTestList;
            }
            set
            {
                // A null or empty list is ignored and the current entries stay. Items are
                // relabelled in place, so every holder of these objects sees the new displayName.
                // mNetTestList is emptied and rebuilt here; passing the same items again stacks a
                // second prefix.
                if (value == null || !(value.Count > 0))
                {
                    return;
                }
                // The old entries are removed before any new one is added, so the result never
                // mixes entries from two assignments.
                mNetTestList.Clear();
                // Numbers only public ("default") entries, in input order, starting at 1. Own
                // routes are numbered separately below.
                int index = 1;
                foreach (SitePath path in value)
                {
                    // An enterpriseid of "default" marks a public route. Only these entries get
                    // the public prefix and the region lookup.
                    if (path.enterpriseid.Equals("default"))
                    {
                        //增加公共线路显示标题
                        if (path.displayName.Equals("CHN"))
                        {
                            path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("中国") + "";
                        }
                        else if (path.displayName.Equals("DEU"))
                        {
                            path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("欧洲") + "";
                        }
                        else if (path.displayName.Equals("ARE"))
                        {
                            path.displayName = path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("中东") + "";
                        }
                        else if (path.displayName.Equals("SGP"))
                        {
                            path.displayName = path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("新加坡") + "";
                        }
                        else if (path.displayName.Equals("北美"))
                        {
                            path.displayName = path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("北美") + "";
                        }
                        else if (path.displayName.Equals("USA"))
                        {
                            path.displayName = path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("美国") + "";
                        }
                        else
                        {
                            // Any other code keeps its own text after the numbered public prefix.
                            path.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + path.displayName + "";
                        }

                        // Only public entries are marked isAdded here. Own routes keep whatever
                        // value they arrived with.
                        path.isAdded = true;

                        mNetTestList.Add(path);
                        index++;
                    }
                }
                
                // Own routes are taken from the original input in their input order, so their
                // numbering does not depend on where they sat among the public entries.
                List<SitePath> ownRoutes = new List<SitePath>(value).FindAll(v => !v.enterpriseid.Equals("default"));
                
                if (ownRoutes != null && ownRoutes.Count > 0)
                {
                    // The loop walks backwards and inserts each route at index 0, so own routes
                    // end up ahead of the public ones in their input order. For own routes A and
                    // B: B is inserted first as "2:B", then A as "1:A" goes in front of it, giving
                    // A, B, then the public routes.
                    for (int i = ownRoutes.Count - 1; i >= 0; i--)
                    {
                        SitePath v = ownRoutes.ElementAt(i);
                        if (!v.enterpriseid.Equals("default"))
                        {
                            v.displayName = Application.Current.FindResource("自有线路") + string.Format("{0}:", i + 1) + v.displayName;

                            mNetTestList.Insert(0, v);
                        }
                    }
                }

                // 只在第一行添加
                mNetTestList.Insert(0, new SitePath() { displayName =  Application.Current.FindResource("default")+"", locationOfSitecode = "" ,nettoolserver = mTempServerip });

                // Loads the route choice saved earlier. Its mUserSelectedSiteCode is looked up by
                // the logged-in user's name below.
                mNetTestDBConfig = NemoFramework.Service.NemoServiceFactory.getNemoService().dbGetServerRouteInfo();
                //初始化网络服务器地址采用先前结束程序时数据服务存储的
                try
                {
                    // Searches the input routes for the one whose site code matches the saved
                    // choice. The first match sets mNetTestServer and ends the loop. If nothing
                    // matches, mNetTestServer is left unchanged.
                    foreach (SitePath tmpPath in value)
                    {
                        if (tmpPath.locationOfSitecode == mNetTestDBConfig.mUserSelectedSiteCode[getIntance().LoginUserInfo.Name])
                        {
                            // nettoolserver is expected as "host:port", split at the first colon.
                            // For example, "host:5000" gives ip "host" and port 5000. Without a
                            // colon, IndexOf returns -1, Substring throws, and the catch below
                            // logs it.
                            string ip = tmpPath.nettoolserver.Substring(0, tmpPath.nettoolserver.IndexOf(":"));
                            string port = tmpPath.nettoolserver.Substring(tmpPath.nettoolserver.IndexOf(":") + 1);
                            mNetTestServer.ip = ip;
                            // ip is already written when the port is parsed. If parsing fails,
                            // mNetTestServer keeps the new ip with the old port.
                            mNetTestServer.port = (ushort)(int.Parse(port));

                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here, whether the user lookup or the address parsing, is only
                    // logged and the list built above stays in place.
                    log.Error("cant find key  mNetTestServer" + ex);
                }
                

            }
            
        }

        /// <summary>
        /// Plain accessor: the setter replaces the collection object outright, unlike SiteItemList,
        /// which refills mRouteItemList in place.
        /// </summary>
        public ObservableCollection<RouteItem> RouteItemList
        {
            get
            {
                return this.mRouteItemList;
            }
            set
            {
                this.mRouteItemList = value;
            }
        }

        /// <summary>
        /// The getter returns mSiteItemList, but the setter does not store value there. It uses the
        /// sites only to rebuild mRouteItemList, one RouteItem per path.
        /// </summary>
        public ObservableCollection<SiteItem> SiteItemList
        {
            get
            {
                return this.mSiteItemList;
            }
            set
            {
                if (value == null || !(value.Count > 0))
                {
                    return;
                }
                // index numbers public sites, not routes. routePrefix carries the site label into
                // every route built from that site's paths.
                int index = 1;
                string routePrefix = "";

                // A null or empty input returns before this point, so the existing route list is
                // kept in that case.
                mRouteItemList.Clear();
                foreach (SiteItem site in value)
                {
                    if (site.enterpriseId.Equals("default"))
                    {
                        //增加公共线路显示标题
                        if (site.displayName.Equals("CHN"))
                        {
                            site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("中国") + "";
                        }
                        else if (site.displayName.Equals("DEU"))
                        {
                            site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("欧洲") + "";
                        }
                        else if (site.displayName.Equals("ARE"))
                        {
                            site.displayName = site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("中东") + "";
                        }
                        else if (site.displayName.Equals("SGP"))
                        {
                            site.displayName = site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("新加坡") + "";
                        }
                        else if (site.displayName.Equals("北美"))
                        {
                            site.displayName = site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("北美") + "";
                        }
                        else if (site.displayName.Equals("USA"))
                        {
                            site.displayName = site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + Application.Current.FindResource("美国") + "";
                        }
                        else
                        {
                            site.displayName = "" + Application.Current.FindResource("公共线路") + "" + index + ":" + site.displayName + "";
                        }

                        // A public site with paths yields one route per site, suffixed by network
                        // type. A site without paths yields a single route with no
                        // currentSitePathId.
                        if (site.pathList.Count > 0)
                        {
                            routePrefix = site.displayName;
                            foreach (PathItem p in site.pathList)
                            {
                                RouteItem ri = new RouteItem();

                                // A networkType of "0" gets the "内网" resource as suffix. Any other
                                // value, including unexpected ones, gets the "外网" resource.
                                if (p.networkType.Equals("0"))
                                {
                                    ri.displayName = routePrefix + Application.Current.FindResource("内网");
                                }
                                else
                                {
                                    ri.displayName = routePrefix + Application.Current.FindResource("外网");
                                }
                                // currentSitePathId ties the route to one path of the site.
                                // locationOfSiteCode ties it back to the site itself.
                                ri.currentSitePathId = p.sitePathId;
                                ri.locationOfSiteCode = site.locationOfSiteCode;
                                mRouteItemList.Add(ri);
                            }


                        }
                        else
                        {
                            RouteItem ri = new RouteItem();
                            ri.displayName = site.displayName;
                            ri.locationOfSiteCode = site.locationOfSiteCode;
                            mRouteItemList.Add(ri);
                        }
                        // index increments once per public site, so all routes from one site share
                        // its number. For example, a second public site "CHN" with two paths
                        // yields two routes, both labelled with "2:" and the China resource.
                        index++;
                    }
                }

                // Own sites come from the original input in input order, and their numbering
                // starts again at 1.
                List<SiteItem> ownSites = new List<SiteItem>(value).FindAll(v => !v.enterpriseId.Equals("default"));

                if (ownSites != null && ownSites.Count > 0)
                {
                    // Iterating backwards with inserts at index 0 keeps own sites ahead of public
                    // routes in input order. Paths within one site are also each inserted at 0, so
                    // they appear reversed. For example, own site A with paths p1, p2 and site B
                    // with no paths give A-p2, A-p1, B.
                    for (int i = ownSites.Count - 1; i >= 0; i--)
                    {
                        SiteItem v = ownSites.ElementAt(i);

                        if (!v.enterpriseId.Equals("default"))
                        {
                            routePrefix = Application.Current.FindResource("自有线路") + string.Format("{0}:", i + 1) + v.displayName;

                            if (v.pathList.Count > 0)
                            {
                                foreach (PathItem p in v.pathList)
                                {
                                    RouteItem ri = new RouteItem();

                                    if (p.networkType.Equals("0"))
                                    {
                                        ri.displayName = routePrefix + Application.Current.FindResource("内网");
                                    }
                                    else
                                    {
                                        ri.displayName = routePrefix + Application.Current.FindResource("外网");
                                    }
                                    ri.currentSitePathId = p.sitePathId;
                                    ri.locationOfSiteCode = v.locationOfSiteCode;
                                    mRouteItemList.Insert(0, ri);
                                }
                            }
                            else
                            {
                                RouteItem ri = new RouteItem();
                                // A site with no paths gives a single route with no
                                // currentSitePathId, labelled by the numbered own-site prefix
                                // alone.
                                ri.displayName = routePrefix;
                                ri.locationOfSiteCode = v.locationOfSiteCode;
                                mRouteItemList.Insert(0, ri);
                            }

                        }
                    }
                }

                // 只在第一行添加
                mRouteItemList.Insert(0, new RouteItem() { displayName = Application.Current.FindResource("default") + "", currentSitePathId="", locationOfSiteCode = "" });

            }

        }

        /// <summary>
        /// Each read clears and refills the same collection, so bound views pick up the current
        /// language resources. The order is always the l_ch, l_tw and l_en resources. A resource
        /// that is not a string is added as null.
        /// </summary>
        public ObservableCollection<string> LanguageList
        {
            get
            {
                mLanguageList.Clear();

                mLanguageList.Add(Application.Current.FindResource("l_ch") as string);
                mLanguageList.Add(Application.Current.FindResource("l_tw") as string);
                mLanguageList.Add(Application.Current.FindResource("l_en") as string);

                return this.mLanguageList;
            }
        }

        /// <summary>
        /// Read-only access to the stored dispatcher that callers use to reach the UI thread.
        /// </summary>
        public System.Windows.Threading.Dispatcher AppDispatcher
        {
            get
            {
                return mAppDispatcher;
            }
        }

        /// <summary>
        /// Cleanup runs only on a real change and checks the old page before it is overwritten.
        /// Leaving the settings page while its video subpage is active releases the camera. Leaving
        /// the folders page cleans the folders web content.
        /// </summary>
        public MainWindowRoute MainWindowLabel
        {
            get { return mMainWindowRoute; }
            set
            {
                if (value != mMainWindowRoute)
                {
                    if( (mMainWindowRoute == MainWindowRoute.SettingsPage) && (mSetPageRoute == SetPageRoute.SetVideoPage) )
                        ReleaseLocalCamera();
                    if (mMainWindowRoute == MainWindowRoute.FoldersPage)
                        CleanFolersWeb();
                    mMainWindowRoute = value;
                }
            }
        }

        public ConfPageRoute ConfPageLabel
        {
            get { return mConfPageRoute; }
            set
            {
                if (value != mConfPageRoute)
                {
                    mConfPageRoute = value;
                }
            }
        }

        /// <summary>
        /// Leaving the video settings subpage releases the local camera, just as leaving the whole
        /// settings page does in MainWindowLabel.
        /// </summary>
        public SetPageRoute SetPageLabel
        {
            get { return mSetPageRoute; }
            set {
                if (value != mSetPageRoute)
                {
                    if ((mSetPageRoute == SetPageRoute.SetVideoPage))
                        ReleaseLocalCamera();
                    mSetPageRoute = value; 
                }
            }
        }

        /// <summary>
        /// A null assignment is ignored, so the previously selected device stays in place.
        /// </summary>
        public DeviceInfo SelectedDevice
        {
            get { return mSelectDevice; }
            set { 
                if(value!=null)
                    mSelectDevice = value; 
            }
        }

        public bool IsChairmanMode
        {
            get { return mIsChairmanMode; }
            set { mIsChairmanMode = value; }
        }
        public string ChairmanPID
        {
            get { return mChairmanPID; }
            set { mChairmanPID = value; }
        }

        public AppInfoManagedWrapped ShareAppSelectedItem
        {
            get {
                return shareAppSelectedItem;   
            }
            set
            {
                shareAppSelectedItem = value;
            }
        }


        /// <summary>
        /// The new value is stored before checks, so null clears the layout and nothing else
        /// happens. The annotation menu for received content closes unless the layout has content
        /// and that content is video.
        /// </summary>
        public LayoutChangedInfoManaged LayoutInfo
        {
            get { return mLayoutInfo; }
            set
            {
                mLayoutInfo = value;
                if (mLayoutInfo == null)
                    return;

                if (!mLayoutInfo.hasContent || !mLayoutInfo.hasVideoContent)
                {
                    getIntance().CloseContentRecvAnnotationMenu();
                }

                // For each participant in the layout, the user URL info is requested only if that
                // user's header image has not been downloaded yet. This keeps repeated layout
                // updates from requesting the same user again.
                if (mLayoutInfo.layoutInfos.Count() != 0)
                {
                    foreach (SDKLayoutInfoManaged item in mLayoutInfo.layoutInfos)
                    {
                        String userRemoteId = item.remoteID;
                        if (CheckUserRemoteHeaderImageHasDownload(userRemoteId))
                            continue;

                        NemoServiceFactory.getNemoService().restGetMeetingUserUrlInfo(userRemoteId);
                    }
                }
            }
        }

        public int CallIndex
        {
            get { return mCallIndex; }
            set { mCallIndex = value; }
        }
        public UIDialType CallType
        {
            get { return mCallType; }
            set { mCallType = value; }
        }
        public Html5Urls Html5Urls
        {
            get { return mHtml5Urls; }
        }

        public NemoClient.ViewModel.UIDualStreamSharingType UIDualStreamSharingType
        {
            get { return mUIDualStreamSharingType; }
            set { mUIDualStreamSharingType = value; }
        }

        /// <summary>
        /// Null is stored as an empty string, so readers never get null. The string properties
        /// below all follow the same rule.
        /// </summary>
        public String SharingLocalCameraLink
        {
            get { return mSharingLocalCameraLink; }
            set {
                if (value == null)
                    value = string.Empty;
                mSharingLocalCameraLink = value;
            }
        }
        public String ContentOnlyConnectNum
        {
            get { return mContentOnlyConnectNum; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mContentOnlyConnectNum = value;
            }
        }
        public String MediaSharingFileName
        {
            get { return mMediaSharingFile; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mMediaSharingFile = value;
            }
        }
        public String MediaSharingFilePath
        {
            get { return mMediaSharingPath; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mMediaSharingPath = value;
            }
        }

        public DualStreamModeManaged DualStreamMode
        {
            get { return mDualStreamMode; }
            set
            {
                mDualStreamMode = value;
            }
        }

        public String LiveInfoQuery
        {
            get { return mLiveConfNo; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mLiveConfNo = value;
            }
        }
        public String HostLiveQuery
        {
            get { return mHostLiveQuery; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mHostLiveQuery = value;
            }
        }
        public String NemoLiveId
        {
            get { return mLiveId; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mLiveId = value;
            }
        }
        public String LiveNumber
        {
            get { return mLiveNumber; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mLiveNumber = value;
            }
        }
        public String ShareCenterUrl
        {
            get { return mShareCenterUrl; }
            set {
                if (value == null)
                    value = string.Empty;
                mShareCenterUrl = value;
            }
        }

        public String MeetingRoomDisplayName
        {
            get { return mMeetingRoomDisplayName; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mMeetingRoomDisplayName = value;
            }
        }

        public String MeetingRoomNumber
        {
            get { return mMeetingRoomNumber; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mMeetingRoomNumber = value;
            }
        }

        public String ScheduledMeeetingId
        {
            get { return mScheduledMeeetingId; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mScheduledMeeetingId = value;
            }
        }

        public String ScheduledMeeetingTitle
        {
            get { return mScheduledMeeetingTitle; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mScheduledMeeetingTitle = value;
            }
        }
        public String EditScheduledMeeetingUrl
        {
            get { return mEditScheduledMeeetingUrl; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mEditScheduledMeeetingUrl = value;
            }
        }

        public bool IsScheduledMeeetingControl
        {
            get { return mIsScheduledMeeetingControl; }
            set { mIsScheduledMeeetingControl = value; }
        }
        public String SecurityKey
        {
            get { return mSecurityKey; }
            set
            {
                if (value == null)
                    value = string.Empty;
                mSecurityKey = value;
            }
        }

        /// <summary>
        /// A null profile throws after being stored, because passwordExpireTime is read right away.
        /// </summary>
        public UserProfile UserProfile
        {
            get { return mUserProfile; }
            set
            {
                mUserProfile = value;
                // passwordExpireTime is in milliseconds. The current local time is converted to
                // milliseconds since 1970-1-1, also taken as local time. The remaining time is
                // divided by 86,400,000 ms per day, truncating toward zero, and 1 is added. Expiry
                // 36 hours ahead gives 1 + 1 = 2 days. Expiry 12 hours past gives 0 + 1 = 1.
                NemoClient.ViewModel.DataManager.GetInstance().PasswordExpiredDays = (mUserProfile.passwordExpireTime - (long)DateTime.Now.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds) / (1000 * 60 * 60 * 24)+1;
            }
        }

        /// <summary>
        /// Read-only here. Only code inside AppUIState can change mUserInEnterprise.
        /// </summary>
        public bool UserInEnterprise
        {
            get { return mUserInEnterprise; }
        }

        /// <summary>
        /// The list instance itself is returned, so callers can change its contents but cannot
        /// replace it.
        /// </summary>
        public List<UserDevice> UserDeviceList
        {
            get { return mUserDeviceList; }
        }

        public UICallSessionMode CallSessionMode
        {
            get { return mCallSessionMode; }
            set { mCallSessionMode = value; }
        }

        public String LiveAction
        {
            get { return mLiveAction; }
            set { mLiveAction = value; }
        }

        public String LoginPassword
        {
            get { return mLoginPassword; }
            set { mLoginPassword = value; }
        }
        public String DisplayName
        {
            get { return mDisplayName; }
            set { mDisplayName = value; }
        }
        
        /// <summary>
        /// Auto-property with no side effects.
        /// </summary>
        public bool WhiteboardOpenBySelf
        {
            get;set;
        }

        /// <summary>
        /// Created on first read and reused afterwards. The whiteboard window is shared by all
        /// callers.
        /// </summary>
        public NemoClient.View.WhiteboardWindow WhiteboardWindow
        {
            get
            {
                if (mWhiteboardWindow == null)
                {
                    mWhiteboardWindow = new NemoClient.View.WhiteboardWindow();
                }
                return mWhiteboardWindow;
            }
        }
        /// <summary>
        /// Created on first read and then reused for every later read.
        /// </summary>
        public NemoClient.View.AnnotationWindow AnnotationWindow
        {
            get
            {
                if (mAnnotationWindow == null)
                {
                    mAnnotationWindow = new NemoClient.View.AnnotationWindow();
                }
                return mAnnotationWindow;
            }
        }

        /// <summary>
        /// This is the menu that the LayoutInfo setter closes when the layout holds no video
        /// content.
        /// </summary>
        public NemoClient.View.ContentRecvAnnotationMenu ContentRecvAnnotationMenu
        {
            get
            {
                if (mAnnotationMenu == null)
                {
                    mAnnotationMenu = new NemoClient.View.ContentRecvAnnotationMenu();
                }
                return mAnnotationMenu;
            }
        }

        /// <summary>
        /// The first read creates the window with the constructor argument false, and later reads
        /// return that same instance.
        /// </summary>
        public NemoClient.View.RegisterWindow RegisterWindow
        {
            get
            {
                if (mRegisterWindow == null)
                {
                    mRegisterWindow = new NemoClient.View.RegisterWindow(false);
                }
                return mRegisterWindow;
            }
        }


        
        /// <summary>
        /// Private, so the incoming-call window is only reached through AppUIState. It is created
        /// on first use and then reused.
        /// </summary>
        private NemoClient.View.IncomingCallWindow IncomingCallWindow
        {
            get
            {
                if (mIncomingCallWindow == null)
                {
                    mIncomingCallWindow = new NemoClient.View.IncomingCallWindow();
                }
                return mIncomingCallWindow;
            }
        }

        /// <summary>
        /// Backing field for WhiteBoardData, holding the last whiteboard state given to this
        /// object.
        /// </summary>
        WinXYSDK.WhiteboardStateInfoManaged wbInfo;
        public WinXYSDK.WhiteboardStateInfoManaged WhiteBoardData
        {
            get { return wbInfo; }
            set { wbInfo = value; }
        }
        public UICommons.Model.UserLoginInfo LoginUserInfo
        {
            get { return mLoginUserInfo; }
            set { mLoginUserInfo = value; }
        }

        /// <summary>
        /// Read-only: latestVersionUrl and latestVersionName are only set inside AppUIState.
        /// </summary>
        public String LatestVersionUrl
        {
            get
            {
                return latestVersionUrl;
            }
        }
        public String LatestVersionName
        {
            get
            {
                return latestVersionName;
            }
        }
        /// <summary>
        /// Plain pass-through to mAddressinfo with no checks.
        /// </summary>
        public NemoFramework.Service.Types.DBAddressInfo AddressInfo { get => mAddressinfo; set => mAddressinfo = value; }
        /// <summary>
        /// Read-only view of mStreamInfo. This is a separate layout object from LayoutInfo and
        /// changes nothing when read.
        /// </summary>
        public LayoutChangedInfoManaged StreamInfo => mStreamInfo;

        /// <summary>
        /// Auto-property with no side effects.
        /// </summary>
        public bool SharedByme { get; set; }
        /// <summary>
        /// The vote and answer data below can be read by anyone but set only from inside
        /// AppUIState.
        /// </summary>
        public ConfMgmtVoteSignature VoteSig { get; private set; }

        public ConfMgmtVoteSignatureUser VoteUser { get; private set; }

        public ConfMgmtAnswerPublish AnswerPublish { get; private set; }
    }     
}
