/*
 * Runs the client's window and session lifecycle on the WPF dispatcher. Startup calls
 * InitAppDispather and then init, which applies the stored proxy and server address before the
 * first REST requests and builds the tray icon. Link-driven joins (SchemeCall,
 * AnonymousCallNotify) parse their input, set call mode and DataManager mute flags, and start a
 * number lookup through PrepareToMakeCall. Call teardown, error cleanup and Logout close the
 * call-related windows and then reopen either the login window or the main window, depending on
 * mAnonymousLogin. Version replies arrive in updateVersionInfo, which may force an upgrade and
 * then resumes any pending automatic login.
 */
namespace NemoClient
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Forms; // NotifyIcon
    using System.Windows.Threading;
    using System.Web;
    using Microsoft.Win32;
    using log4net;
    using NemoFramework.Module.DataCenter;
    using NemoFramework.Module.Log;
    using NemoFramework.Module.RestAPI;
    using NemoFramework.Module.WebSocket;
    using NemoFramework.Service;
    using NemoFramework.Service.Types;
    using NemoFramework.Utils.Common;
    using NemoClient.Locator;
    using NemoClient.View;
    using NemoClient.View.Common;
    using NemoClient.View.Utils;
    using NemoClient.ViewModel;
    using UICommons.Base;
    using WinXYSDK;
    using Application = System.Windows.Application;

    partial class AppUIState :INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks,
        IWinNetToolCallbacks
    {
        /// <summary>
        /// The web cache is cleared while the window still exists. The field is then reset to null,
        /// so a second call does nothing and other null checks on mQuizWindow treat the quiz as
        /// closed.
        /// </summary>
        public void CloseQuizWindow()
        {
            if(null != mQuizWindow)
            {
                mQuizWindow.CleanWebCache();
                mQuizWindow.Close();
                mQuizWindow = null;
            }
        }

        /// <summary>
        /// Resetting the field to null lets a later incoming call create a fresh window instead of
        /// reusing a closed one, which WPF cannot show again.
        /// </summary>
        public void CloseIncomingCallWindow()
        {
            if (null != mIncomingCallWindow)
            {
                mIncomingCallWindow.Close();
                mIncomingCallWindow = null;
            }
        }

        /// <summary>
        /// Picks the content-only window for ContentOnly calls and the call session window for
        /// every other call type. Setting Topmost to true and straight back to false lifts the
        /// window above the others without leaving it pinned on top.
        /// </summary>
        public void ParentWindowBingaToTop()
        {
            if(ViewModel.UIDialType.ContentOnly == CallType)
            {
                if (null != mContentOnlyWindow)
                {
                    mContentOnlyWindow.Topmost = true;
                    mContentOnlyWindow.Topmost = false;
                }
            }
            else
            {
                if(null != mCallSessionWindow)
                {
                    mCallSessionWindow.Topmost = true;
                    mCallSessionWindow.Topmost = false;
                }
            }
        }

        /// <summary>
        /// Uses the same window choice as ParentWindowBingaToTop and turns off the sharing
        /// controls. ParentWindowResume turns them back on.
        /// </summary>
        public void ParentWindowBtnDisable()
        {
            if (ViewModel.UIDialType.ContentOnly == CallType)
            {
                if (null != mContentOnlyWindow)
                {
                    mContentOnlyWindow.DisableSharingStatus();;
                }
            }
            else
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.DisableSharingStatus();
                }
            }
        }

        /// <summary>
        /// Undoes ParentWindowBtnDisable. It returns the matching window to its normal state and
        /// re-enables sharing. If that window is null, nothing happens.
        /// </summary>
        public void ParentWindowResume()
        {
            if (ViewModel.UIDialType.ContentOnly == CallType)
            {
                if (null != mContentOnlyWindow)
                {
                    mContentOnlyWindow.NormalWindow();
                    mContentOnlyWindow.EnableSharingStatus();
                }
            }
            else
            {
                if (null != mCallSessionWindow)
                {
                    mCallSessionWindow.NormalWindow();
                    mCallSessionWindow.EnableSharingStatus();
                }
            }

        }

        /// <summary>
        /// Only the audio-video call window is affected. The content-only window keeps its state.
        /// </summary>
        public void SetCallWindowEnableStatus(bool isEnable)
        {
            if (null != mCallSessionWindow)
            {
                mCallSessionWindow.SetWindowEnableStatus(isEnable);
            }
        }

        public void SetCallWindowLayoutMode()
        {
            if (null != mCallSessionWindow)
            {
                mCallSessionWindow.LayoutModeChanged();
            }
        }

        /// <summary>
        /// Queued with BeginInvoke so non-UI threads can call it. The method returns before the
        /// camera is released, and the null check runs later, on the UI thread, when the action
        /// executes.
        /// </summary>
        public void ReleaseLocalCamera()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (null != mMainCtlWindow) mMainCtlWindow.ReleaseLocalCamera();
            }));
         }

        /// <summary>
        /// Same queued pattern as ReleaseLocalCamera. The main window may be gone by the time the
        /// action runs, and the null check covers that case.
        /// </summary>
        public void CleanFolersWeb()
        {
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (null != mMainCtlWindow) mMainCtlWindow.CleanFolersWeb();
            }));
        }

        /***********************************COMMON METHOD*********************************/
        public void SetMainWindowShadow(double value)
        {
            // While the login window is active, the main window is left untouched. Any value other
            // than exactly 1 dims and disables the main window, for example 0.5 while a dialog is
            // open. A value of 1 re-enables it, restores its normal state and shows it.
            if (null != mLoginWindow && mLoginWindow.IsActive)
            {
                return;
            }

            // mIsClosed guards against touching a window that has already closed, because showing
            // a closed WPF window throws.
            if (null != mMainCtlWindow && !mMainCtlWindow.mIsClosed)
            {
                mMainCtlWindow.Opacity = value;
                if (value != 1)
                {
                    mMainCtlWindow.IsEnabled = false;
                }
                else
                {
                    mMainCtlWindow.IsEnabled = true;
                    mMainCtlWindow.WindowState = WindowState.Normal;
                    mMainCtlWindow.Show();
                }
            }
        }

        /// <summary>
        /// Returns false when there is no call session window, so callers cannot tell "no call"
        /// apart from the camera state the window reports as false.
        /// </summary>
        public bool CameraMuteStatus()
        {
            if (null != mCallSessionWindow)
            {
                return mCallSessionWindow.GetCameraStatus();
            }
            return false;
        }

        /// <summary>
        /// Same opacity rule as SetMainWindowShadow, but without the active-window check: 1 enables
        /// the login window and anything else disables it.
        /// </summary>
        public void SetLoginWindowShadow(double value)
        {
            if(null != mLoginWindow)
            {
                mLoginWindow.Opacity = value;
                if (value != 1)
                    mLoginWindow.IsEnabled = false;
                else
                    mLoginWindow.IsEnabled = true;
            }
        }

        /***********************      LoginWindow      **********************/
        public void SetAnonymousCallErrorHint(bool isLoginFailed)
        {
            ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(isLoginFailed);
            // Requires mLoginWindow to be set with a LoginViewModel as its DataContext, because
            // the cast above throws otherwise. The view model records the failure flag before the
            // window is shown.
            mLoginWindow.Show();
        }
        /// <summary>
        /// Reads the stored proxy settings as JSON and applies each enabled proxy kind to the
        /// service on its own: HTTP, UDP media and SOCKS5.
        /// </summary>
        public void CheckProxyConfig()
        {
            string proxyStr = NemoServiceFactory.getNemoService().dbGetProxyInfo();
            // An empty stored string leaves ProxyInfo exactly as it was and applies no proxy.
            if (!string.IsNullOrEmpty(proxyStr))
            {
                ProxyInfo = JsonUtil.toObject(proxyStr, typeof(DBProxyInfo)) as DBProxyInfo;
                if (null != ProxyInfo)
                {
                    // HTTP proxying needs type 1, a non-empty host and a positive port. The same
                    // host:port text, for example host:8080, also goes to the embedded browser so
                    // that web views use the same route.
                    if (ProxyInfo.type == 1 && null != ProxyInfo.host && ProxyInfo.host.Length > 0 && ProxyInfo.port > 0)
                    {
                        NemoServiceFactory.getNemoService().setWebProxy(ProxyInfo.host, ProxyInfo.port, 1024);
                        AppUtils.SetWebbrowserProxy(ProxyInfo.host + ":" + ProxyInfo.port);
                    }
                    // The UDP media proxy has its own flag, host and port, so media can be proxied
                    // even when HTTP traffic is not.
                    if (ProxyInfo.udpType == 1 && null != ProxyInfo.udpHost && ProxyInfo.udpHost.Length > 0 && ProxyInfo.udpPort > 0)
                    {
                        NemoServiceFactory.getNemoService().setMediaProxy(ProxyInfo.udpHost, ProxyInfo.udpPort);
                    }

                    // SOCKS5 is applied whenever its flag is 1 and a host is set. The stored
                    // username and password are passed along as they are.
                    if (ProxyInfo.socks5Type == 1 &&
                        !string.IsNullOrEmpty(ProxyInfo.socks5Host) &&
                        !string.IsNullOrEmpty(ProxyInfo.socks5Port.ToString()))
                    {
                        NemoServiceFactory.getNemoService().setSOCKS5ProxyParm(ProxyInfo.socks5Host,
                                            ProxyInfo.socks5Port, ProxyInfo.username, ProxyInfo.password);
                    }
                }
                else
                {
                    // When the JSON cannot be parsed, ProxyInfo becomes a default object, so later
                    // readers never see null after a failed parse.
                    log.Error("The proxyStr from dbGetProxyInfo can not be parsed");
                    ProxyInfo = new DBProxyInfo();
                }
            }
        }

        /// <summary>
        /// Loads the stored server address, may replace it with the built-in host, and always hands
        /// the result to the service, on every call.
        /// </summary>
        public void CheckServerAddress()
        {
            //standard address
            mAddressinfo = NemoServiceFactory.getNemoService().dbGetServerAddress();
            var standardServerHostAddress = mAddressinfo.mServerAddress;
            var customerServerHostAddress = GlobalDefs.ServerHost;
            // In pub builds, the built-in GlobalDefs.ServerHost is written back to the database
            // when the stored address is empty or already equals it. Any other stored address is
            // left alone.
            if (AppUtils.s_IsPub)
            {
                if (customerServerHostAddress.Equals(standardServerHostAddress) || standardServerHostAddress == null || standardServerHostAddress == string.Empty)
                {
                    standardServerHostAddress = customerServerHostAddress;
#pragma warning disable CS0618 // 类型或成员已过时
                    mAddressinfo.mServerAddress = customerServerHostAddress;
#pragma warning restore CS0618 // 类型或成员已过时
                    NemoServiceFactory.getNemoService().dbUpdateServerAddress(mAddressinfo);
#pragma warning disable CS0618 // 类型或成员已过时
                    // standardServerHostAddress was set to the built-in host just above, so after
                    // the database update the in-memory address holds the built-in host as well.
                    mAddressinfo.mServerAddress = standardServerHostAddress;
#pragma warning restore CS0618 // 类型或成员已过时
                }
            }
            string httpPort = mAddressinfo.mHttpPort.ToString();
            string httpsPort = mAddressinfo.mHttpsPort.ToString();
            log.Info(string.Format("The server address is: {0},The server port is http port: {1},https port:{2} ",
                                   mAddressinfo.mServerAddress, httpPort, httpsPort));
            // The service only takes the address here. Callers needing the address in place before
            // REST calls must run this first, as init does.
            NemoServiceFactory.getNemoService().setServerAddress(mAddressinfo);
        }

        /// <summary>
        /// FindResource throws when the key is missing from every merged dictionary, so callers
        /// must pass an existing resource key.
        /// </summary>
        public string GetStringFromResource(string stringId)
        {
            return Application.Current.FindResource(stringId).ToString();
        }

        /// <summary>
        /// Sends the build's customer key to the service and returns the window title for it. Each
        /// known key maps to its own title resource, and any other key keeps the default
        /// UserWindowTitle.
        /// </summary>
        private string CheckCustomerKey()
        {
            #region 定制模式
            string sCustomerKey = VersionUtil.CustomerizedKey;
            NemoServiceFactory.getNemoService().setCustomerKey(sCustomerKey);
            string sTitle = (string)Application.Current.FindResource("UserWindowTitle");
            if (VersionUtil.YSXCustomizedName.Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("CUSTOM_YSX_TITLE");
            }
            else if (VersionUtil.VmeetingCustomizedName.Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("CUSTOM_VMEETING_TITLE");
            }
            else if (VersionUtil.RFLinkCustomizedName.Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("CUSTOM_RFLINK_TITLE");
            }
            else if (VersionUtil.CASLinkCustomizedName.Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("CUSTOM_CASLINK_TITLE");
            }
            else if (VersionUtil.RYTLinkCustomizedName.Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");
            }
            else if (("renledex").Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("custom_ChinaMobileOnline_titile");
            }
            else if (("Welratix").Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("custom_WelraTix_hlj_titile");
            } else if (("melmerix").Equals(sCustomerKey))
            {
                sTitle = (string)Application.Current.FindResource("custom_melmerix");
            }
            return sTitle;
            #endregion
        }

        /// <summary>
        /// Every BeginInvoke in this class goes through mAppDispatcher, so this must run before any
        /// of those methods are called.
        /// </summary>
        public void InitAppDispather()
        {
            mAppDispatcher = Application.Current.Dispatcher;
        }

        /// <summary>
        /// Applies the proxy first and the server address before restGetCustomConfig,
        /// restCheckWssTime and the login user list are requested, so those requests use the
        /// configured route and host.
        /// </summary>
        public void init()
        {
            CheckProxyConfig();
            LoginWindow.InitLoginWindow();
            mNNT = new WinNetTool(this);
            ConfigHandle.DeleteAecDebugConfigFile();
            ConfigHandle.CheckCommonDebugConfigFile();
            // The customer title is computed once here and reused below for the tray tooltip and
            // balloon text.
            string sTitle = CheckCustomerKey();
            #region server config
            CheckServerAddress();
            #endregion

            NemoServiceFactory.getNemoService().setAudioPeakMeterEnabled(true);

            NemoServiceFactory.getNemoService().restGetCustomConfig();

            NemoServiceFactory.getNemoService().restCheckWssTime();

            NemoServiceFactory.getNemoService().dbGetLoginUserList();

            // The tray icon takes its image from the running executable and shows the title in a
            // balloon for 2000 ms.
            mNotifyIcon = new NotifyIcon();
            mNotifyIcon.BalloonTipText = sTitle;
            mNotifyIcon.Text = sTitle;
            mNotifyIcon.Icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            mNotifyIcon.Visible = true;
            mNotifyIcon.ShowBalloonTip(2000);
            // The context menu has two items: one reopens the appropriate window through
            // NotifyIconShow, the other shuts the application down.
            MenuItem openMainWindow = new MenuItem((string)Application.Current.FindResource("NotifyIconOpenTxt"));
            openMainWindow.Click += new EventHandler(NotifyIconShow);
            MenuItem exit = new MenuItem((string)Application.Current.FindResource("NotifyIconExitTxt"));
            exit.Click += new EventHandler(NotifyIconClose);
            MenuItem[] childen = new MenuItem[] { openMainWindow, exit };
            mNotifyIcon.ContextMenu = new ContextMenu(childen);
            // Only a left double-click opens a window. Other buttons are ignored, so a right click
            // just shows the menu.
            mNotifyIcon.MouseDoubleClick += (o, e) =>
                {
                    if (e.Button == MouseButtons.Left)
                        NotifyIconShow(o, e);
                };
        }

        /// <summary>
        /// Replaces the language dictionary and records the chosen code in the current user's
        /// registry. A null or empty id leaves everything unchanged.
        /// </summary>
        public void SwitchLanguage(string localeId)
        {
            if (string.IsNullOrEmpty(localeId))
                return;
            // The previous language dictionary is removed first, so its strings cannot shadow the
            // new ones in the merged dictionaries.
            if (Application.Current.Resources.MergedDictionaries.Contains(mLanguageDict))
            {
                Application.Current.Resources.MergedDictionaries.Remove(mLanguageDict);
            }
            ResourceDictionary rd = new ResourceDictionary();
            string langCode = string.Empty;
            // The id is matched as text. For example, "1" loads the zh-CN strings and sets
            // slanguage to "CN" and the H5 locale to "zh-CN", while "0" selects English.
            if (localeId.Equals("1", StringComparison.OrdinalIgnoreCase))
            {
                langCode = "1";
                rd.Source = new Uri("..\\Resources\\string\\string.zh-CN.xaml", UriKind.Relative);
                AppUtils.slanguage = "CN";
                AppUtils.sH5Locale = "zh-CN";
            }
            else if (localeId.Equals("0", StringComparison.OrdinalIgnoreCase))
            {
                langCode = "0";
                rd.Source = new Uri("..\\Resources\\string\\string.zh-EN.xaml", UriKind.Relative);
                AppUtils.slanguage = "EN";
                AppUtils.sH5Locale = "en-US";
            }
            else if (localeId.Equals("2", StringComparison.OrdinalIgnoreCase))
            {
                langCode = "2";
                rd.Source = new Uri("..\\Resources\\string\\string.zh-TW.xaml", UriKind.Relative);
                AppUtils.slanguage = "TW";
                AppUtils.sH5Locale = "zh-TW";
            }
            // For an id other than "0", "1" or "2", a dictionary with no Source is added and an
            // empty language code is written to the registry.
            Application.Current.Resources.MergedDictionaries.Add(rd);
            // The language code is stored under a per-user key, so it applies only to the current
            // Windows user.
            Utils.WriteRegedit(
            Microsoft.Win32.Registry.CurrentUser,
            "SOFTWARE\\Classes\\torrera",
            "Language",
            langCode,
            RegistryValueKind.String);
        }

        /// <summary>
        /// Chooses which window the tray should bring back. While a call or content-only window
        /// exists, win stays null and nothing is shown.
        /// </summary>
        private void NotifyIconShow(object sender, EventArgs e)
        {
            Window win = null;
            if (null != mCallSessionWindow || null != mContentOnlyWindow)
            {
            }
            else
            if (null != mMainCtlWindow && !mAnonymousLogin)
            {
                ClientWindowStat = ClientWindowState.MainwindowShow;
                win = mMainCtlWindow;
            }
            else
            {
                win = mLoginWindow;
            }
            if (null != win)
            {
                // Showing a window that has already closed throws. The exception is logged here so
                // that a tray click cannot crash the application.
                try
                {
                    win.Visibility = Visibility.Visible;
                    win.ShowInTaskbar = true;
                    win.Activate();
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("NotifyIconShow, window state is error!     {0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// The icon is hidden before it is disposed so that it leaves the tray at once. Nulling the
        /// field makes repeated calls harmless.
        /// </summary>
        public void NotifyIconDelete()
        {
            if (null != mNotifyIcon)
            {
                mNotifyIcon.Visible = false;
                mNotifyIcon.Dispose();
                mNotifyIcon = null;
            }
        }

        /// <summary>
        /// Shutdown ends the whole WPF application, not just the visible window.
        /// </summary>
        private void NotifyIconClose(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Hides the main window and opens the window for the current call type. That window's view
        /// model then asks for the meeting password for target and callUrl. Other call types only
        /// hide the main window, and mMainCtlWindow must be non-null.
        /// </summary>
        public void onValidatePassword(DeviceInfo target, string callUrl)
        {
            CloseMeetingManagerWindow();
            mMainCtlWindow.Hide();
            if (ViewModel.UIDialType.AudioVideo == CallType)
            {
                OpenCallSessionWindow();
                ViewModelLocator.Instance.CallSessionVM.onValidatPassword(target, callUrl);
            }
            else if (ViewModel.UIDialType.ContentOnly == CallType)
            {
                OpenContentRecvWindow(false);
                ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).onValidatPassword(target, callUrl);
            }
        }

        /// <summary>
        /// Queued onto the UI thread, so another thread can ask for the window to be restored.
        /// NotifyIconShow accepts null sender and args.
        /// </summary>
        public void ResponseDoubleClickIcon()
        {
            log.Info("ResponseDoubleClickIcon ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                NotifyIconShow(null, null);
            }));
        }


        /// <summary>
        /// Uses Render priority, which the dispatcher runs ahead of lower-priority queued work such
        /// as input and background tasks.
        /// </summary>
        private void RunOnUIThread(Action action)
        {
            mAppDispatcher.BeginInvoke(DispatcherPriority.Render, action);
        }

#region 集成接口方法--------start------------
        /// <summary>
        /// The whole join runs later on the UI thread, so the method returns immediately. isPub
        /// does not affect anything in the shown body.
        /// </summary>
        public void SchemeCall(string url, bool isPub = true, bool isAnono = false)
        {
            var baseUrl = string.Empty;
            RunOnUIThread(() =>
            {
                // When the user is logged in and already in a meeting, they must confirm. OK ends
                // the current call through endCallExecute, and anything else drops the link.
                if (IsMeeting && mIsLoginSuccessed)
                {
                    string sTitle = GetStringFromResource("JoinMeeting");
                    string sMsg = GetStringFromResource("confirmJoinMeetingHint");
                    if (MessageBoxResult.OK == CustomMessageBox.Show(sTitle, sMsg))
                    {
                        endCallExecute();
                    }
                    else
                    {
                        return;
                    }
                }
                try
                {
                    // nvc is a shared field, so the parsed query stays available after this call.
                    // A parse failure only logs the error and stops.
                    nvc = AppUtils.ParseUrl(url, out baseUrl);
                }
                catch (Exception)
                {
                    log.Error(string.Format("Scheme---------- parseUrl error - url : {0}", url));
                    return;
                }

                #region 业务逻辑

                // uri is used only for the raw-query lookups of autoMute and closeCamera below.
                var uri = new Uri(url);

                var callNumber = "";
                var topic = "";
                var password = "";
                var displayName = "";
                var accessServer = "";
                var isautoAudioMute = false;
                var isautoVideoMute = false;
                if (!string.IsNullOrEmpty(nvc.Get("number")))
                    callNumber = nvc.Get("number");
                // The topic is URL-decoded only when it looks encoded, so plain text passes
                // through as it is.
                if (!string.IsNullOrEmpty(nvc.Get("topic")))
                    getIntance().Topic = AppUtils.IsUrlEncode(nvc.Get("topic")) ? AppUtils.UrlDecode2String(nvc.Get("topic")) : nvc.Get("topic");
                if (!string.IsNullOrEmpty(nvc.Get("pwd")))
                    password = nvc.Get("pwd");
                if (!string.IsNullOrEmpty(nvc.Get("displayName")))
                    displayName = nvc.Get("displayName");
                if (!string.IsNullOrEmpty(nvc.Get("accessServer")))
                    accessServer = nvc.Get("accessServer");

                var addressInfo = NemoServiceFactory.getNemoService().dbGetServerAddress();
                // A link's accessServer replaces the server address only before login. A logged-in
                // user keeps their current server.
                if (!string.IsNullOrEmpty(accessServer) && !accessServer.Equals(addressInfo.mServerAddress))
                {
                    if (!mIsLoginSuccessed) 
                    {
#pragma warning disable CS0618 // 类型或成员已过时
                        addressInfo.mServerAddress = accessServer;
#pragma warning restore CS0618 // 类型或成员已过时
                    }
                }
                // A port overrides the stored one only when it parses as an int. For example,
                // httpPort=abc keeps the stored HTTP port.
                var httpPortStr = nvc.Get("httpPort");
                    addressInfo.mHttpPort = (!string.IsNullOrEmpty(httpPortStr) && int.TryParse(httpPortStr, out int httpport)) ? httpport : addressInfo.mHttpPort;
                    var httpsPortStr = nvc.Get("httpsPort");
                    addressInfo.mHttpsPort = (!string.IsNullOrEmpty(httpsPortStr) && int.TryParse(httpsPortStr, out int httpsprot)) ? httpsprot : addressInfo.mHttpsPort;

                log.Info(addressInfo.ToString());
                // The link's server and ports serve this run only: the stored address stays the
                // user's, which the next login and the next start read back.
                NemoServiceFactory.getNemoService().setServerAddress(addressInfo);

                // Convert.ToBoolean returns false for a missing parameter and throws for text
                // other than true or false. The catch turns that case into false as well.
                if (!string.IsNullOrEmpty("autoAudioMute"))
                {
                    try
                    {
                        isautoAudioMute = System.Convert.ToBoolean(nvc.Get("autoAudioMute"));
                    }
                    catch (Exception e)
                    {
                        log.Error("EXCEPTION schemeCall ---> autoAudioMute " + e.Message);
                        isautoAudioMute = false;
                    }
                }
                if (!string.IsNullOrEmpty("auoVideoMute"))
                {
                    try
                    {
                        isautoVideoMute = System.Convert.ToBoolean(nvc.Get("autoVideoMute"));
                    }
                    catch (Exception e)
                    {
                        log.Error("EXCEPTION schemeCall ---> autoVideoMute " + e.Message);
                        isautoVideoMute = false;
                    }
                }
                // quitWhenCallFinish is compared without regard to case, so "TRUE" counts. A
                // missing parameter keeps the earlier value.
                if (!string.IsNullOrEmpty(nvc.Get("quitWhenCallFinish")))
                {
                    mQuitWhenCallFinish = (nvc.Get("quitWhenCallFinish").Equals("true", StringComparison.OrdinalIgnoreCase)) ? true : false;
                }


                // These raw-query flags feed the initial mute settings and the log line. Both
                // branches below then overwrite the mute flags with autoAudioMute and
                // autoVideoMute.
                var autoMuteStr = StringHandle.AnalysisCommon(uri.Query, "autoMute=");
                var closeCameraStr = StringHandle.AnalysisCommon(uri.Query, "closeCamera=");

                if (!string.IsNullOrEmpty(callNumber))
                {
                    // The number is URL-encoded as GB2312. The encoded form is what is stored,
                    // handed to the login view model and dialled.
                    var callNumberEncode = HttpUtility.UrlEncode(callNumber, System.Text.Encoding.GetEncoding("GB2312"));
                    DataManager.GetInstance().callNumber = callNumberEncode;
                    DataManager.GetInstance().InCallVideoMute = (closeCameraStr.Equals("true")) ? true : false;
                    DataManager.GetInstance().InCallMicMute = (autoMuteStr.Equals("true")) ? true : false;

                    // The password must be Base64. Otherwise the join stops here, even though
                    // DataManager already holds the number and mute flags. The decoded bytes are
                    // read as UTF-8.
                    if (!string.IsNullOrEmpty(password))
                    {
                        if (!AppUtils.IsBase64Formatted(password))
                        {
                            log.Error("Scheme call------------ password is not Base64 format");
                            return;
                        }
                        getIntance().SchemeCallHasPwd = true;
                        var decoderUTF8 = new UTF8Encoding(false);
                        var decbuff = System.Convert.FromBase64String(password);
                        getIntance().SchemeCallPwd = decoderUTF8.GetString(decbuff);
                    }
                    // An anonymous link does not dial here. It stores the full URL, the code and
                    // the anonymous flags for the login flow, and marks the meeting to be joined
                    // directly.
                    if (isAnono)
                    {
                        getIntance().mQuitWhenCallFinish = mQuitWhenCallFinish;
                        DataManager.GetInstance().InCallMicMute = isautoAudioMute;
                        DataManager.GetInstance().InCallVideoMute = isautoVideoMute;
                        getIntance().mAnonFulllStr = url;
                        getIntance().mAnonCodeStr = callNumberEncode;
                        getIntance().mAnonymousLogin = true;
                        getIntance().mAnonymousCall = true;
                        ViewModelLocator.Instance.LoginVM.AnonymousNumber = callNumberEncode;

                        // Both branches set a straight join. They differ only in the name used,
                        // which is either the link's displayName or the Windows user name.
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            getIntance().StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = displayName;
                            log.Info("Scheme call------------ anonymous ---have displayname");
                        }
                        else
                        {
                            getIntance().StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = Environment.UserName;
                            log.Info("Scheme call------------ anonymous ---have no displayname");
                        }
                    }
                    else
                    {
                        // A normal link dials at once as an audio-video, call-only session with
                        // the requested mute state.
                        CallType = ViewModel.UIDialType.AudioVideo;
                        IsScheduledMeeetingControl = false;
                        CallSessionMode = UICallSessionMode.CallOnly;
                        mAnonymousCall = false;
                        DataManager.GetInstance().InCallMicMute = isautoAudioMute;
                        DataManager.GetInstance().InCallVideoMute = isautoVideoMute;
                        PrepareToMakeCall(callNumberEncode);
                        log.Info("Scheme call----------- normal");
                    }
                    log.Info("Schemecall-------------callNumber: " + callNumberEncode + "  micMute: " + autoMuteStr + "  videoMute: " + closeCameraStr);
                }
                else
                {
                    log.Warn("Schemecall------------- number is null or empty");
                }
                
                #endregion
            });
        }

        /// <summary>
        /// Resets the in-call mute flags, closes every call-related window, and returns to the
        /// login or main screen. It then releases the local preview and unmutes the speaker and the
        /// active session's microphone.
        /// </summary>
        private void endCallExecute()
        {
            DataManager.GetInstance().InCallMicMute = false;
            DataManager.GetInstance().InCallVideoMute = false;
            getIntance().CloseWhiteboardWindow();
            getIntance().CloseCallStatisticWindow();
            getIntance().CloseSettingWindow();
            getIntance().CloseSharingCameraSettingWindow();
            getIntance().CloseShareMediaWindow();
            getIntance().CloseMeetingManagerWindow();
            getIntance().CloseContentRecvWindow();
            getIntance().CloseContentSendWindow();
            getIntance().CloseCallSessionWindow();
            getIntance().CloseQuizTipWindow();
            getIntance().CloseQuizWindow();
            // Anonymous sessions are logged out entirely, while signed-in users go back to the
            // main control window.
            if (getIntance().mAnonymousLogin)
            {
                getIntance().Logout();
            }
            else
                getIntance().OpenMainControlWindow();
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.LocalPreview);
            NemoServiceFactory.getNemoService().SetSpeakerMute(false);
            // The microphone is unmuted only when a session is still active, because its call
            // index is needed.
            if (null != DataManager.GetInstance().ActiveCallSession)
            {
                NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
            }
            getIntance().IsMeeting = false;
        }


        /// <summary>
        /// The link text is stored first, so the login window can read mAnonFulllStr when the user
        /// is not logged in yet.
        /// </summary>
        public void AnonymousCallNotify(string anonStr)
        {
            log.Info("AnonymousCallNotify anonStr: " + anonStr);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                mAnonFulllStr = anonStr;
                if (!mIsLoginSuccessed)
                {
                    mLoginWindow.AnonymousCallNotify();
                }
                else
                {
                    // When the user is logged in, the link is acted on only if no call or content
                    // window is open. A link without a code= value is ignored.
                    if ((null == mCallSessionWindow) && ((null == mContentOnlyWindow)))
                    {
                        var codeStr = StringHandle.AnalysisCommon(anonStr, "code=");
                        if (codeStr != string.Empty)
                        {
                            mAnonCodeStr = codeStr;
                            mAnonymousCall = true;
                            CallType = ViewModel.UIDialType.AudioVideo;
                            IsScheduledMeeetingControl = false;
                            CallSessionMode = UICallSessionMode.CallOnly;
                            getIntance().PrepareToMakeCall(codeStr);
                        }
                    }
                }
            }));
        }

        public void SetMeetingMgrDisplayName(string displayName)
        {
            MeetingRoomDisplayName = displayName;
        }

        public void SetMeetingRoomNumber(string vcNumber)
        {
            MeetingRoomNumber = vcNumber;
        }

        public void OpenMeetingMgrWindow(bool isLiveControl, bool isHostMyMeeting = false)
        {
            OpenMeetingManagerWindow();
            MeetingManagerWindow.OpenMeetingMgrWebBrowser(isLiveControl, isHostMyMeeting);
        }
#endregion

#region UI 状态
        /// <summary>
        /// Queued to the UI thread. It closes the call, meeting-manager and content windows, then
        /// sends anonymous users back to login after a REST logout, and everyone else back to the
        /// main window.
        /// </summary>
        public void onCallErrorClean()
        {
            log.Info("---===---: call error clean, mAnonymousLogin: " + mAnonymousLogin);
            mAppDispatcher.BeginInvoke(new Action(() => {

                CloseCallSessionWindow();
                CloseMeetingManagerWindow();
                CloseContentRecvWindow();
                CloseContentSendWindow();

                if (mAnonymousLogin)
                {
                    NemoServiceFactory.getNemoService().restAnonymousLogout();
                    OpenLoginWindow();
                }
                else
                    OpenMainControlWindow();
            }));
        }

        /// <summary>
        /// mIsLoginSuccessed is cleared first, so code checking it during logout already sees a
        /// logged-out state.
        /// </summary>
        public void Logout()
        {
            log.Info("---===---: logout, mAnonymousLogin: " + mAnonymousLogin);
            mIsLoginSuccessed = false;
            if (null != updateScreenTimer)
            {
            }
            // Anonymous logout only calls the REST logout. Signed-in users also lose pending link
            // auto-login, their main and meeting windows, and the DataManager session. Both paths
            // end on the login window.
            if (mAnonymousLogin)
                NemoServiceFactory.getNemoService().restAnonymousLogout();
            else
            {
                IsSchemeCallAutoLogin = false;
                CloseMainControlWindow();
                CloseMeetingManagerWindow();
                DataManager.GetInstance().logout();
            }
            OpenLoginWindow();
        }
#endregion

#region Upgrade-----start------------
        /// <summary>
        /// Returns true only when the offered version is strictly newer. A missing version match,
        /// equal versions or a parse failure all give false.
        /// </summary>
        private bool checkNewVersionExists(string newVersionName)
        {
            string curVersion = VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local version:" + curVersion + ",new version: " + newVersionName);

            Match localMatch = verionReg.Match(curVersion);
            if (!localMatch.Success)
            {
                log.Warn("can not determine local version with " + curVersion);
                return false;
            }

            Match latestMatch = verionReg.Match(newVersionName);
            if (!latestMatch.Success)
            {
                log.Warn("can not determine latest version with " + newVersionName);
                return false;
            }

            try
            {
                // Groups are compared as numbers from left to right, and the first difference
                // decides. For example, local 2.10.1 against offered 2.9.7 stops at 10 > 9 and
                // returns false.
                for (int i = 1; i < localMatch.Groups.Count; ++i)
                {
                    long local = long.Parse(localMatch.Groups[i].Value);
                    long latest = long.Parse(latestMatch.Groups[i].Value);
                    if (local < latest)
                    {
                        return true;
                    }

                    if (local > latest)
                    {
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                // A parse failure is logged and falls through to false, so no upgrade is offered.
                log.Warn("fail to parse version " + e.Message);
            }

            return false;
        }
#endregion
#region CALL-------------START--------------

        /// <summary>
        /// Requests only the call URL lookup, without the waiting popup that PrepareToMakeCall
        /// shows.
        /// </summary>
        public void prepareMeetingMgrCall(string number)
        {
            NemoServiceFactory.getNemoService().restGetCallUrlInfo(number);
        }

        /// <summary>
        /// Shows a waiting notice over the main window and starts the asynchronous lookup. Its
        /// result does not come back through this method.
        /// </summary>
        public void PrepareToMakeCall(string numberEncode, bool isUserIdCall = false, bool isAppearNotify = true)
        {
            string titile = (string)Application.Current.FindResource("PrepareMakecall");
            if (isAppearNotify)
            {
                // The notice disables its parent and stays up to 30000 ms. If nothing replaces it
                // first, OnPrepareMakeCallTimeOut then shows a 3000 ms timeout notice.
                popupNotify(titile, MainControlWindow, 250, 30000, new PopupNotify.OnTimeOutCallBack(OnPrepareMakeCallTimeOut), 14, 0.8, true);
            }
            // A user-id call uses a separate REST lookup from a call by number.
            if (isUserIdCall)
            {
                NemoServiceFactory.getNemoService().restGetUserIdCallUrlInfo(numberEncode);
            }
            else
            {
                NemoServiceFactory.getNemoService().restGetCallUrlInfo(numberEncode);
            }
        }
        private void OnPrepareMakeCallTimeOut()
        {
            string titile = (string)Application.Current.FindResource("PrepareMakecallTimeOut");
            popupNotify(titile, MainControlWindow, 250, 3000);
        }
#endregion
#region Notify
        /// <summary>
        /// Only one notice exists at a time: the previous one is closed before a new one is
        /// created. With a null parent, the new notice is created but never configured, so nothing
        /// is displayed.
        /// </summary>
        public void popupNotify(string content, Window parentWin, int winWidth = 250, int timeout = 6000,
            PopupNotify.OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.8, bool disableParentWin = false)
        {
            if (null != mNotify)
            {
                mNotify.Close();
            }
            mNotify = new PopupNotify();
            if (null != parentWin)
            {
                mNotify.SetParameter(content, parentWin, winWidth, timeout, cb, fontSize, opacity, disableParentWin);
            }
        }
#endregion


#region Share Media
        public void setContentSharingScreen(string sc)
        {
            mSharingScreen = sc;
        }
#endregion

        /***********************      UpgradeWindow      **********************/
        public void updateVersionInfo(VersionResponse version, RestAPIResults err)
        {
            // Everything here is skipped when upgrades are disabled in the debug config. The
            // automatic-login steps below still run.
            if (CommonDebugConfig.upgradeEnable)
            {
                latestVersionUrl = string.Empty;
                // With no usable reply, the upgrade window opens only for a manual check.
                // Automatic checks stay silent.
                if (null == version || null == version.versionName)
                {
                    log.Error("updateVersionInfo version is null, error: " + err);
                    if (!mUpgradeCkeckAuto)
                        OpenUpgradeWindow();
                }
                else if (checkNewVersionExists(version.versionName))
                {
                    latestVersionUrl = version.appUrl;
                    latestVersionName = version.versionName;
                    log.Info("updateVersionInfo latest version url is " + latestVersionUrl + " version name is " + latestVersionName);
                    // A newer version is mandatory when the local version is below
                    // minSupportVersion. In that case the upgrade view model is put into the
                    // mandatory state before the window opens.
                    if (checkMiniSupportVersion(version.minSupportVersion))
                    {
                        mandatoryUpgrade = true;
                        log.Info("mandatory upgrade found. logout");
                        ((UpgradeViewModel) UpgradeWindow.DataContext).State = UpgradeState.E_MANDATORY_UPGRADE;
                    }
                    OpenUpgradeWindow();
                }
                else
                {
                    log.Error("updateVersionInfo checkNewVersionExists failure, Rest result: " + err);
                    if (!mUpgradeCkeckAuto)
                    OpenUpgradeWindow();
                }
            }

            // After an automatic check, login resumes here, whatever the outcome of the version
            // check.
            if (mUpgradeCkeckAuto)
                ((LoginViewModel)LoginWindow.DataContext).triggerAutoLogin();
            // A web link given at start for a stored account (App.OnStartup) logs that account in
            // here instead; onRestLoginResult_priv then joins the link's meeting.
            if (mUpgradeCkeckAuto && IsSchemeCallAutoLogin && latestVersionUrl.Length <= 0)
                ((LoginViewModel)LoginWindow.DataContext).reLogin();

            // The flag is cleared so that later replies are treated as manual checks.
            mUpgradeCkeckAuto = false;
        }

        /// <summary>
        /// Packs the first three version groups into one number at base 100 and returns true when
        /// it is below minSupportVersion.
        /// </summary>
        private bool checkMiniSupportVersion(int minSupportVersion)
        {
            string curVersion = VersionUtil.getSoftwareVersion();
            log.Info("checkNewVersionExists local " + curVersion + " minSupportVersion " + minSupportVersion);

            Match localMatch = verionReg.Match(curVersion);
            if (!localMatch.Success)
            {
                log.Warn("can not determine local version with " + curVersion);
                return false;
            }

            int local = 0;
            try
            {
                // For example, 3.2.5 becomes 3*10000 + 2*100 + 5 = 30205. A minSupportVersion of
                // 30300 then returns true, and one of 30205 returns false.
                for (int i = 1; i < 4; ++i)
                {
                    int cur = int.Parse(localMatch.Groups[i].Value);
                    local = local * 100 + cur;
                }
            }
            catch (Exception e)
            {
                // When a group fails to parse, local keeps the value built up to that point and is
                // still compared below.
                log.Warn("fail to parse version " + e.Message);
            }

            if (local < minSupportVersion)
            {
                return true;
            }

            return false;
        }
    }
}
