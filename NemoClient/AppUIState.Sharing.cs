/*
 * Part of AppUIState that implements the service and SDK callback interfaces and tracks content
 * sharing. A timer callback reads remote audio meter levels on its own thread and queues the
 * window update on the UI dispatcher. notifyShare shows one popup when remote content sharing
 * begins. isSharing reports whether standard content or a started whiteboard is active.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using NemoClient.Common;
using NemoClient.Locator;
using NemoClient.View;
using NemoClient.View.Common;
using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.Log;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using NemoFramework.Utils.Common;
using WinXYSDK;
using UICommons.Base;
using System.Windows.Shell;
using log4net;
using Timer = System.Timers.Timer;

namespace NemoClient
{
    partial class AppUIState :  INemoServiceObserver,
        INativeMediaCallbacks,
        ILogUploaderCallbacks,
        IRestAPICallBacks,
        IDatabaseMgrCallbacks,
        IAccessMgrCallbacks,
        IWinXYSDKCallbacks,
        IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks,
        IWinNetToolCallbacks
    {
        private static ILog log = LogManager.GetLogger(typeof(AppUIState).Name);

        #region 单例模式
        private static volatile object lockObj = new object();
        #endregion

        #region 属性

        private static volatile object ChildwindowlockObj = new object();
        private static readonly int CALLING_TIP_INTERVAL = 10 * 1000;

        #endregion

        #region 私有方法

        /// <summary>
        /// Runs on a System.Timers thread: the meter read happens here, and only the window refresh
        /// is queued to mAppDispatcher with BeginInvoke, so this thread does not wait for the UI.
        /// </summary>
        private void onHandleSyncRemoteVolume(object source, ElapsedEventArgs e)
        {
           
            audioMeterInfos = NemoServiceFactory.getNemoService().GetRemoteAudioMeters();
            mAppDispatcher.BeginInvoke(new Action(() => {

                if (CallSessionWindow != null)
                {
                    CallSessionWindow.UpdateLayoutAudioValume();
                }
            }),null);
        }

        void notifyShare()
        {
            if (StreamInfo == null)
            {
                return;
            }
               
            // Same content test as the first case of isSharing; once alreadyShow is true, later
            // calls return without a popup until the flag is false again.
            if (StreamInfo.hasContent && StreamInfo.hasVideoContent&& StreamInfo.layoutInfos.Length>0)
            {
                if (alreadyShow == true) return;
                    foreach (SDKLayoutInfoManaged layout in StreamInfo.layoutInfos)
                    {

                        if (layout.isContent && !string.IsNullOrEmpty(layout.remoteName))
                        {
                            alreadyShow = true;
                            // The remote name arrives Base64-encoded; the localized shareStart
                            // text is appended after decoding, and the break below limits this to
                            // the first matching layout.
                            string showContent = Utils.DecodeBase64String(layout.remoteName)+ Application.Current.FindResource("shareStart");
                        Window parent = null;
                            if (mCallSessionWindow != null)
                            {
                                parent = mCallSessionWindow;
                            } else if (mContentOnlyWindow != null)
                            {
                                parent = mContentOnlyWindow;
                            }
                            getIntance().popupNotify(showContent, parent, 180, 3 * 1000, null);
                            break;
                        }


                    }
            }
        }

        #endregion

        public bool isSharing
        {
            get
            {


                bool isStartSharing = false;

                /* 有标准内容 */
                if (StreamInfo != null && StreamInfo.hasContent&& StreamInfo.hasVideoContent && StreamInfo.layoutInfos.Length > 0)
                {
                    isStartSharing = true;
                }
                /* 有白板内容 */
                else if (WhiteBoardData != null)
                {

                    // The whiteboard state is JSON whose action decides, ignoring case: "start"
                    // gives true, "stop" false, and any other action keeps the initial false.
                    WhiteboardUrlData urlData = JsonUtil.toObject(WhiteBoardData.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                    if (urlData.action.Equals("start", StringComparison.InvariantCultureIgnoreCase))
                    {
                        isStartSharing = true;
                    }
                    else if (urlData.action.Equals("stop", StringComparison.InvariantCultureIgnoreCase))
                    {
                        isStartSharing = false;
                    }
                } else
                {
                    isStartSharing = false;
                }


                return isStartSharing;
            }
        }
    }
}
