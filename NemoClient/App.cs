/*
 * Starts and stops the desktop client as a single-instance app. The first instance sets up crash
 * handling, daily log files, language resources and the service. It then reads a link from the
 * first command-line argument to decide how a meeting join or anonymous login begins, and finally
 * opens the named pipe and initializes AppUIState. A later instance brings the running one's
 * window forward, passes its link or a double-click message over the named pipe and exits. OnExit
 * tears down the pipe, tray icon, browser proxy and service in that order.
 */
using NemoClient.Common;
using GalaSoft.MvvmLight.Threading;
using log4net;
using Microsoft.Win32;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using UICommons.Base;
using WinXYSDK;
using Application = System.Windows.Application;

namespace NemoClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static ILog log = LogManager.GetLogger(typeof(App).Name);
        /// <summary>
        /// Name of the system-wide mutex that OnStartup uses to tell the first instance from later
        /// ones.
        /// </summary>
        public const string STARTUP_MUTEXT_NAME = "com.evsalio.windows.app.mutext";
        /// <summary>
        /// An argument counts as a link only if it contains this text anywhere.
        /// </summary>
        private const string ANONYMOUS_KEYWORD = "torrera";
        /// <summary>
        /// Held in a field so the named mutex stays open and owned while this instance runs.
        /// </summary>
        private Mutex mutex;

        #region crash dump
        [DllImport("WinXYSDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern void setup_crash_handler(string appPath);
        #endregion

        #region app start

        /// <summary>
        /// Order of teardown: named pipe, tray icon, browser proxy, then the service, before the
        /// base WPF exit handling.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            AppNamedPipes.GetInstance().UnInit();
            AppUIState.getIntance().NotifyIconDelete();
            AppUtils.ClearWebbrowserProxy();
            NemoServiceFactory.getNemoService().shutdown();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string logpath = AppPathUtils.GetLogDir();
            setup_crash_handler(logpath);
            //check path
            CheckLogPath(logpath);
            // log4net writes into that folder, a file per day.
            var appender = new log4net.Appender.RollingFileAppender
            {
                File = Path.Combine(logpath, "NemoClient.log"),
                RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Date,
                Layout = new log4net.Layout.PatternLayout("%date [%thread] %-5level %logger - %message%newline")
            };
            // log4net appenders apply their settings only after ActivateOptions; Configure then
            // attaches this appender to the root logger, so every logger, including the static
            // ones, writes to the file.
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);
            
            // Merges the language dictionaries into the application resources that
            // Application.Current.FindResource reads elsewhere, for example in notifyShare.
            SetLanguageDictionary();
            // Only logs the exception; it cannot keep the process alive.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // MvvmLight's DispatcherHelper captures the calling thread's dispatcher, so it must
            // run here on the UI thread.
            DispatcherHelper.Initialize();

            var csdk_version = "prd";

            log.Info("OnStartup version is " + csdk_version + " " + VersionUtil.getSoftwareVersion());
            log.Info("process name " + System.Diagnostics.Process.GetCurrentProcess().ProcessName);

            bool createdNew;
            // Asks for initial ownership of the named mutex; createdNew is false when another
            // process already created it, which leads to the second-instance branch.
            mutex = new Mutex(true, STARTUP_MUTEXT_NAME, out createdNew);
            if (createdNew)
            {
                log.Info("This is a new session");

                var appDataPath = AppPathUtils.GetAppDataPath();
                AppUIState.getIntance().InitAppDispather();
                NemoServiceFactory.createNemoService(AppUIState.getIntance(), appDataPath, false,
                    WinDeviceType.DEVICE_TYPE_PC_WIN, 0);

                if (e.Args.Length > 0)
                {
                    string strCallInfo = e.Args[0];
                    // Only the first stored login is checked below; it must have a user ID, a
                    // password and storePassword set to allow auto-login.
                    List<DBLoginUserInfo> loginUserList = NemoServiceFactory.getNemoService().dbSyncGetLoginUserList();

                    AppUIState.getIntance().mSchemeCallURLStr = strCallInfo;

                    log.Info("---anonymous call--- start Args: " + strCallInfo);

                    // Any argument containing the scheme keyword counts as a link; "joinMeeting"
                    // links join a meeting, others start an anonymous login with the full string
                    // kept (a bare private joinMeeting link is left to the block below).
                    if (strCallInfo.IndexOf(ANONYMOUS_KEYWORD) > -1)
                    {

                        if (strCallInfo.IndexOf("torrera://joinMeeting") > -1)
                        {
                           
                            if (strCallInfo.Length > ("torrera://joinMeeting").Length && AppUIState.getIntance().IsOnlineStartup)
                            {
                                AppUIState.getIntance().IsOnlineStartup = false;

                                AppUIState.getIntance().SchemeCall(strCallInfo, true, false);

                                return;
                            }
                            else if (strCallInfo.Equals("torrera://joinMeeting"))
                            {
                                //网站通过快捷键或者菜单命令启动
                            }
                            else if (strCallInfo.Length > ("torrera://joinMeeting").Length && loginUserList != null && loginUserList.Count > 0 && !string.IsNullOrEmpty(loginUserList[0].password) && !string.IsNullOrEmpty(loginUserList[0].userID) && loginUserList[0].storePassword)
                            {
                                AppUIState.getIntance().IsSchemeCallAutoLogin = true;

                            }
                            else
                            {
                                AppUIState.getIntance().SchemeCall(strCallInfo, true, true);
                            }
                        }
                        else if (!strCallInfo.Equals("torrera-private://joinMeeting"))
                        {
                            // A longer private join link also lands here, and is then handled
                            // again by the private block below.
                            AppUIState.getIntance().mAnonymousLogin = true;
                            AppUIState.getIntance().mAnonFulllStr = strCallInfo;
                        }
                    }
                    
                    // Same pattern as above without the saved-login case: online startup runs
                    // SchemeCall(…, true, false) and returns, the bare link does nothing, anything
                    // else calls SchemeCall(…, true, true).
                    if (strCallInfo.IndexOf("torrera-private://joinMeeting") > -1)
                    {
                        if (strCallInfo.Length > ("torrera-private://joinMeeting").Length && AppUIState.getIntance().IsOnlineStartup)
                        {
                            AppUIState.getIntance().IsOnlineStartup = false;
                            AppUIState.getIntance().SchemeCall(strCallInfo, true, false);
                            return;
                        }
                        else if (strCallInfo.Equals("torrera-private://joinMeeting"))
                        {
                           // 网站通过快捷键或者菜单命令启动
                        }
                        else
                        {
                            AppUIState.getIntance().SchemeCall(strCallInfo, true, true);
                        }
                    }
                }

                // Later instances write to this pipe with SendData.
                AppNamedPipes.GetInstance().Init();
                AppUIState.getIntance().init();
            }
            else
            {
                // Restores the window of the first other process with the same name; if none is
                // found, nothing is brought forward.
                Process proc = Process.GetCurrentProcess();
                var procs = Process.GetProcessesByName(proc.ProcessName);

                foreach (Process process in procs)
                {
                    if (process.Id != proc.Id)
                    {
                        Win32.SetForegroundWindow(process.MainWindowHandle);
                        NativeMethods.ShowMainWindow(process.MainWindowHandle);
                        break;
                    }
                }

                // Arguments without the keyword send nothing; no argument at all sends
                // DOUBLE_CLICK_ICON.
                if (e.Args.Length > 0)
                {
                    log.Info("---anonymous call--- Args: " + e.Args[0]);
                    string strCallInfo = e.Args[0];
                    if (strCallInfo.IndexOf(ANONYMOUS_KEYWORD) > -1)
                    {
                        AppNamedPipes.GetInstance().SendData(strCallInfo);
                    }
                }
                else
                {
                    log.Info("---named pipe--- send double click icon event ");
                    AppNamedPipes.GetInstance().SendData("DOUBLE_CLICK_ICON");
                }

               

                // Waits one second after the pipe write, then ends this process with exit code 1.
                Thread.Sleep(1000);
                Environment.Exit(1);
            }
        }
        #endregion
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.Error("app crash " + e.ExceptionObject.ToString());
        }

        private void SetLanguageDictionary()
        {
            ResourceDictionary dict = AppUIState.getIntance().mLanguageDict;
            ResourceDictionary dictcountryCode = AppUIState.getIntance().mCountryCode;

            // Certain customized builds read Language from another key instead, replacing this
            // first result.
            string language = Utils.ReadRegedit(Registry.CurrentUser, @"SOFTWARE\Classes\torrera", "Language");
            if(VersionUtil.CustomerizedKey.Equals("renledex"))
            {
                language = Utils.ReadRegedit(Registry.CurrentUser, @"SOFTWARE\Classes\BeldaNia", "Language");
            }
            else if(VersionUtil.CustomerizedKey.Equals("Welratix"))
            {
                language = Utils.ReadRegedit(Registry.CurrentUser, @"SOFTWARE\Classes\WelraTixClient", "Language");
            }
            else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
            {
                language = Utils.ReadRegedit(Registry.CurrentUser, @"SOFTWARE\Classes\melmerix", "Language");
            }
            // "zh-CN", "zh-Hans" and "1" select simplified Chinese, "0" English (files named
            // zh-EN, locale en-US), "2" traditional Chinese; a missing value (null) or any other
            // text takes the default, which matches simplified Chinese.
            switch (language)
            {
                case "zh-CN":
                case "zh-Hans":
                case "1":
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-CN.xaml", UriKind.Relative);
                    dictcountryCode.Source = new Uri("..\\Resources\\string\\CountryCode.zh-CN.xaml", UriKind.Relative);

                    NemoClient.View.Utils.AppUtils.slanguage = "CN";
                    NemoClient.View.Utils.AppUtils.sH5Locale = "zh-CN";
                    break;
                case "0"://en-GB //欧洲语系权且使用en-US
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-EN.xaml", UriKind.Relative);
                    dictcountryCode.Source = new Uri("..\\Resources\\string\\CountryCode.zh-EN.xaml", UriKind.Relative);
                    NemoClient.View.Utils.AppUtils.slanguage = "EN";
                    NemoClient.View.Utils.AppUtils.sH5Locale = "en-US";
                    break;
                case "2":
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-TW.xaml", UriKind.Relative);
                    dictcountryCode.Source = new Uri("..\\Resources\\string\\CountryCode.zh-TW.xaml", UriKind.Relative);
                    NemoClient.View.Utils.AppUtils.slanguage = "TW";
                    NemoClient.View.Utils.AppUtils.sH5Locale = "zh-TW";
                    break;
                  
                default:
                    dict.Source = new Uri("..\\Resources\\string\\string.zh-CN.xaml", UriKind.Relative);
                    dictcountryCode.Source = new Uri("..\\Resources\\string\\CountryCode.zh-CN.xaml", UriKind.Relative);
                    NemoClient.View.Utils.AppUtils.slanguage = "CN";
                    NemoClient.View.Utils.AppUtils.sH5Locale = "zh-CN";
                    break;
            }

            // Sources are set on the shared AppUIState dictionaries before merging, so the merged
            // copies already hold the chosen language.
            Resources.MergedDictionaries.Add(dict);
            Resources.MergedDictionaries.Add(dictcountryCode);
        }

        //非法路径检查
        private static void CheckLogPath(string logpath)
        {
            //The filename, directory name, or volume label syntax is incorrect. If directory named logpath no existed, Log4Net will failure.
            if (!Directory.Exists(logpath))
            {
                // A file at the log path would make CreateDirectory throw, so it is deleted first;
                // CreateDirectory also creates missing parent folders.
                if (File.Exists(logpath))
                {
                    File.Delete(logpath);
                }
                Directory.CreateDirectory(logpath);
            }
        }
    }
}
