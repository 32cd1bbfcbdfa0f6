/*
 * Receives notifications from the server REST layer, the local database, the access server
 * connection, the native media engine, the annotation manager and the call manager, as one part of
 * the AppUIState partial class. Most handlers log what arrived and then queue the real work onto
 * the UI thread through mAppDispatcher, the MvvmLight DispatcherHelper, AppUtils.RunOnUIThread or
 * Application.Current.Dispatcher. The queued work either writes display flags and data into the
 * DataManager singleton, or passes the event to whichever windows are open. Those windows are
 * mCallSessionWindow, mContentOnlyWindow, mMainCtlWindow and mLoginWindow, and any of them may be
 * null. Several interface methods have empty bodies and ignore their notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using NemoClient.ViewModel;
using NemoClient.Locator;


using WinXYSDK;

using NemoClient.View.Utils;

using GalaSoft.MvvmLight.Messaging;
using NemoClient.View.CallWindows;
using NemoClient.View.CallSessionComponents;
using NemoClient.View;
using System.Windows.Controls;
using NemoFramework.Service;
using NemoFramework.Module.Log;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using NemoFramework.Module.DataCenter;
using NemoFramework.Utils.Common;
using NemoFramework.Service.Types;

namespace NemoClient
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
        #region ***Rest API Callbacks***

        /**
         * \brief 获取服务器定制化配置信息
         * \param 无
         * \return uiCfg 定制化UI信息体
         */
        public void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg)
        {
            // A null config is dropped and every flag keeps its value. Otherwise all flags, the
            // logo URL and the business name are written in one UI-thread action, so bound views
            // never see them written from the callback thread.
            if (uiCfg != null)
            {
                // CheckBeginInvokeOnUI runs the action at once when the callback already arrives
                // on the UI thread, and queues it on the dispatcher otherwise.
                GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {               
                    DataManager.GetInstance().ShowLive = uiCfg.showLive;                
                    DataManager.GetInstance().ShowShareCenter = uiCfg.showShareCenter;
                    DataManager.GetInstance().ShowJoinMeeting = uiCfg.showJoinMeeting;
                    DataManager.GetInstance().ShowInviteMeeting = uiCfg.showInviteMeeting;
                    DataManager.GetInstance().ShowHostMeeting = uiCfg.showHostMeeting;
                    DataManager.GetInstance().ShowScheduleMeeting = uiCfg.showScheduleMeeting;
                    DataManager.GetInstance().ShowCalendar = uiCfg.showCalendar;
                    DataManager.GetInstance().ShowRecordInCall = uiCfg.showRecordInCall;
                    DataManager.GetInstance().ShowInviteCall = uiCfg.showInviteCall;
                    DataManager.GetInstance().ShowWhiteboard = uiCfg.showInviteCall; //showWhiteboard没有添加到接口体 暂时用showInviteCall
                    DataManager.GetInstance().ShowImageShare = uiCfg.showImageShare;
                    DataManager.GetInstance().ShowUserName = uiCfg.showUserName;
                    DataManager.GetInstance().ShowPassword = uiCfg.showPassword;
                    DataManager.GetInstance().ShowMailbox = uiCfg.showMailbox;
                    DataManager.GetInstance().EnableChangeName = uiCfg.enableChangeName;
                    DataManager.GetInstance().EnableChangePassword = uiCfg.enableChangePassword;
                    DataManager.GetInstance().EnableChangeMail = uiCfg.enableChangeMail;
                    DataManager.GetInstance().EnableCreateLive = uiCfg.enableCreateLive;
                    DataManager.GetInstance().EnableCreateMeeting = uiCfg.enableCreateMeeting;
                    DataManager.GetInstance().EnableHrRecord = uiCfg.enableHrRecord;
                    DataManager.GetInstance().ShowFaceDetect = uiCfg.showFaceDetect;
                    //对接入POM 中客户定制化的整合
                    DataManager.GetInstance().CustomizedEnterpriseLogoUrl = uiCfg.customizedEnterpriseLogo4Desktop;
                    //内容动态显示
                    DataManager.GetInstance().BusinessName = uiCfg.customizedEnterpriseName;
                });
            }
        }
        
        /**
         * \brief 获取服务器信息测试结果
         * \param result UI需要提示的BDD自定义的错误码
         * \return 无
         */
        public void onRestReportConnectionTestResponse(RestAPIResults result)
        {
            // Only logs the result; a connection test reply changes no UI state.
            log.Info("onRestReportConnectionTestResponse RestAPIResults: " + result);
        }
        
        /**
         * \brief 分享显示信息
         * \param 分享信息体
         * \return 无
         */

        public void onRestShareConferenceInfo(ShareConferenceInfoResponse result)
        {
            log.Info("onRestShareConferenceInfo ");
            // The nine fields are copied into the shared SharedConfInfo before
            // OpenInviteCallWindow is called in the same action, so they are already set when the
            // invite window opens.
            AppUtils.RunOnUIThread(() =>
            {
                DataManager.GetInstance().SharedConfInfo.displayName = result.displayName;
                DataManager.GetInstance().SharedConfInfo.inviteUrl = result.inviteUrl;
                DataManager.GetInstance().SharedConfInfo.password = result.password;
                DataManager.GetInstance().SharedConfInfo.invokSchema = result.invokSchema;
                DataManager.GetInstance().SharedConfInfo.linkNumber = result.linkNumber;
                DataManager.GetInstance().SharedConfInfo.number = result.number;
                DataManager.GetInstance().SharedConfInfo.shareUrl = result.shareUrl;
                DataManager.GetInstance().SharedConfInfo.pstnNumber = result.pstnNumber;
                DataManager.GetInstance().SharedConfInfo.voiceNumber = result.voiceNumber;
                getIntance().OpenInviteCallWindow();
            });
        }

        public void onRestAiUserInfo(AiUserInfoResponse aiUserInfo, RestAPIResults result)
        {
            // The log line guards the userId read with its own null test, and the same null then
            // ends the method, so UpdateAiUserInfo is only ever handed a non-null body.
            log.Info("onRestAiUserInfo: result=" + result + ", aiUserInfo: " + (aiUserInfo == null ? "null" : aiUserInfo.userId.ToString()));
            if (aiUserInfo == null)
            {
                return;
            }
            // Queued with BeginInvoke, so the callback thread returns before DataManager is
            // updated.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DataManager.GetInstance().UpdateAiUserInfo(aiUserInfo);
            }));
        }




        /**
         * \brief 软签到信息
         * \param 软签到信息体
         * \return 无
         */
        public void onRestGetSoftSign(SignResponse rlt, RestAPIResults result)
        {
            log.Info("onRestGetSoftSign");
            // A null sign body is dropped after logging. The result status is not consulted, so
            // any non-null body is forwarded.
            if (rlt == null)
            {
                return;
            }
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The sign data goes to the registration window's CallBackForVoteSuccess on the UI
                // thread.
                getIntance().RegistrationWindow.CallBackForVoteSuccess(rlt);
            });
        }
        
        /**
         * \brief 获取服务器最新的日程信息
         * \param scheduledEvent 日程信息体数组
         * \return 无
         */

        public void onRestScheduledEventsResponse(ScheduledEvent[] scheduledEvent, RestAPIResults result)
        {
        }

        /**
         * \brief 监视当前用户的401错误信息
         * \param 无
         * \return 无
         */
        public void onRestResponseWith401Error()
        {
        }

        /**
         * \brief 电子投票短连接回调信息
         * \param resp 电子投票短连接信息体
         * \return 无
         */
        public void onRestVoteShortUrlResponse(VoteShortUrlResponse resp, RestAPIResults result)
        {
        }

        /**
         * \brief 获取一键呼叫信息
         * \param urlInfo 呼叫信息体
         * \return 无
         */
        public void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            // Both branches only log; the status is printed whether or not a body came back.
            if (urlInfo == null) log.Info(String.Format("onRestMeetingUserUrlInfo result:{0},urlInfo: NULL", result.ToString()));
            else
                log.Info(String.Format("onRestMeetingUserUrlInfo result:{0},urlInfo:{1}",
                 result.ToString(), urlInfo == null ? "NULL" : urlInfo.ToString()));

            // The action is posted even when urlInfo is null, so onMeetingCallUrlInfo_priv
            // receives both the body and the status and decides what a missing body means.
            mAppDispatcher.BeginInvoke(new Action(() => {
                onMeetingCallUrlInfo_priv(urlInfo, result);
            }));
        }

        /**
         * \brief 获取真人接听URL消息
         * \param 真人接听URL消息体
         * \return 
         */
        public void onRestGaosiAnswerUrlResponse(GaosiAnswerUrlResponse resp, RestAPIResults result)
        {
        }

        public void onRestNemoRoomResetResponse(RestAPIResults result)
        {
        }
        
        #endregion

        #region ***Local Database Callbacks***

        /**
         * \brief 本地数据库中获取登录列表本地缓存的回调
         * \param  List< DBLoginUserInfo> userList
         * \return 无
         */

        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            // The ?. prints an empty count for a null list instead of throwing before the check
            // below.
            log.Info("onGetLoginUserListResult size: " + userList?.Count);

            // Null or empty lists post nothing, so the login window keeps whatever user list it
            // already shows.
            if (userList != null && userList.Count != 0)
            {
                mAppDispatcher.BeginInvoke(new Action(() =>
                {
                    // mLoginWindow is checked inside the queued action because the window can
                    // close between the callback and the time the action runs; its DataContext is
                    // cast to LoginViewModel.
                    if (mLoginWindow != null) ((LoginViewModel)mLoginWindow.DataContext).onGetLoginUserListResult(userList);
                }));

            }

        }

        /**
         * \brief 本地数据库中查询本地用户缓存成功的回调
         * \param  DBLoginUserInfo userInfo
         * \return 无
         */
        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo)
        {
            // Only logs the user id and date; the found user is not passed on to any window.
            log.Info("onGetLoginUserResult userID: " + userInfo.userID + ",date: " + userInfo.date);
           
        }

        /**
         * \brief 本地数据库中查询通话记录缓存的回调
         * \param  List< DBCallRecordInfo> callRecordList
         * \return 无
         */

        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList)
        {
            // Unlike the login list, this list is forwarded even when empty, so the main window
            // receives an empty call history as well.
            log.Info("onGetCallRecordInfoListResult size: " + callRecordList.Count);
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The list reaches the main control window only if that window exists when the
                // queued action runs.
                if (null != mMainCtlWindow)
                    mMainCtlWindow.onCallRecordListChanged(callRecordList);
            }));
        }

        /**
         * \brief 本地数据库中获取日程信息的回调
         * \param  List< DBScheduleInfo> scheduleInfoList
         * \return 无
         */
        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList)
        {
        }
        #endregion

        #region ***Access Server Callbacks N***

        public void onAccessServerCallMsgReceived(string callMsg, bool isSurv)
        {

            // The call message is handed to the Nemo service on the callback's own thread, without
            // any UI dispatch, together with the isSurv flag.
            NemoServiceFactory.getNemoService().notifyCallMsgReceived(callMsg, isSurv);


        }

        /**
         * \brief 用户设备变化通知（设备签到）
         * \param type 操作类型
         * \param device 用户设备信息
         */
        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {

            // Device changes are only logged; the device body is not used.
            log.Info(String.Format("onUserDeviceChanged type: {0}", type.ToString()));
        }
        /**
         * \brief 长连接状态变化通知
         * \param status 长连接状态变化信息体，包含连接状态，连接异常代码，本机IP地址
         */
        public void onAccessServerConnChanged(WSConnectionStatus status)
        {

            // The status is logged on the callback thread before the UI work is queued, so the log
            // keeps the order in which changes arrived.
            log.Info(String.Format("onAccessServerConnChanged isConnected: {0}, ErrorCode:{1},  LocalIP: {2}",
                status.IsConnected, status.ErrorCode, status.LocalIP));

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // All reaction to the connection change happens in onAccessServerConnChanged_priv,
                // on the UI thread.
                onAccessServerConnChanged_priv(status);
            }));
        }

        /**
         * \brief 日程会议通知
         * \param smContent 日程信息体
         * \param type 日程会议消息类型
         */
        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type)
        {

        }

        /**
         * \brief 日程子事件通知
         * \param scheduleEvent 日程子事件消息体
         * \param 
         */
        public void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type)
        {
            // Logs only the event type before queuing the handling.
            log.Info("onAccessServerScheduleMeetingNotify type: " + type.ToString());

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Create, modify and join are all treated as new events that raise a badge flag.
                if ((type == ScheduledEventType.EVENT_CREATE) || (type == ScheduledEventType.EVENT_MODIFY)|| (type == ScheduledEventType.EVENT_JOIN))
                {
                    // An event of type 2 raises only HaveNewLive. Any other type raises
                    // HaveNewConf unless the user is both on the call page and on the conference
                    // meeting page. For example, a user in a call who is viewing another
                    // conference page still gets the flag.
                    if (scheduleEvent.type == 2) // 发布直播
                    {
                        DataManager.GetInstance().HaveNewLive = true;
                    }
                    //会议中（call中）
                    else if ((MainWindowLabel != MainWindowRoute.CallPage) || (ConfPageLabel != ViewModel.ConfPageRoute.ConfMeetingPage))
                        DataManager.GetInstance().HaveNewConf = true;
                }
                else if (type == ScheduledEventType.EVENT_SEND_RING)
                {
                    // The ring reminder is shown only while neither a call window nor a
                    // content-only window is open. A ring event that arrives during a call is
                    // dropped, not deferred.
                    if (mCallSessionWindow == null && mContentOnlyWindow == null)
                    {
                        // The event is stored in ScheduledEvent first, so it is already set when
                        // either reminder window is opened.
                        ScheduledEvent = scheduleEvent;
                        // With the main window visible, it is brought to the front and the
                        // reminder opens with a first argument of false. With the main window
                        // hidden, the reminder opens with true.
                        if (MainControlWindow.IsVisible)
                        {
                            MainControlWindow.Activate();
                            OpenScheduledMeetingReminderWindow(false,false);
                        }
                        else
                        {        
                            getIntance().OpenScheduledMeetingReminderWindow(true,false);
                        }
                    }
                }
            }));
        }

        /**
         * \brief 设备配置变更通知
         * \param devConfig 设备配置信息体
         * \return 无
         */
        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs devConfig)
        {
            log.Info("onAccessServerDeviceConfigChangedNotify ");
            // All config handling is done in onDeviceConfig_priv on the UI thread.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                onDeviceConfig_priv(devConfig);
            }));
        }

        /**
         * \brief 权限变更通知
         * \param provision 权限信息体
         * \return 无
         */
        public void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision)
        {
        }
        /**
         * \brief 自定义业务模块变化通知
         * \param features 自定义业务模块信息体
         * \return 无
         */

        public void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features)
        {
        }

        /**
         * \brief 呼叫通知
         * \param callInfo 呼叫信息体
         * \return 无
         */
        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo)
        {
            //切换虚机被叫会先收到一个取消的notify，如果之后请求不到URL。有可能会收到上一次会议的主持人挂断导致的会议结束的notify.
            log.Info("onAccessServerInviteCallNotify ");

            // The dial type, the session mode and the scheduled-meeting control flag are set, and
            // the meeting id is reset, before onCallUrlInfo_priv runs. This ensures they are in
            // place when it handles this invite.
            mAppDispatcher.BeginInvoke(new Action(() => {
                getIntance().CallType = UIDialType.AudioVideo;
                getIntance().CallSessionMode = UICallSessionMode.CallOnly;
                getIntance().IsScheduledMeeetingControl = true;
                getIntance().ScheduledMeeetingId = "";

                // The notify carries no status of its own, so RestAPIResults.OK is passed and the
                // invite is handled as a successful URL lookup.
                onCallUrlInfo_priv(callInfo, RestAPIResults.OK);
            }));
        }
        /**
         * \brief 重启通知
         * \param 无
         * \return 无
         */
        public void onAccessServerRebootNotify()
        {
        }

        /**
         * \brief 恢复出厂设置
         * \param 无
         * \return 无
         */
        public void onAccessServerRecoveryNotify()
        {
        }

        /**
         * \brief 版本升级通知
         * \param 无
         * \return 无
         */
        public void onAccessServerUpgradeNotify()
        {
            log.Info("onAccessServerUpgradeNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // The latest version is requested only when no call or content-only window is
                // open. An upgrade notice that arrives during a call is ignored.
                if (mCallSessionWindow == null && mContentOnlyWindow == null)
                    NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
            }));
        }
        /**
         * \brief 录制授权通知
         * \param isStart 是否授权开始录制
         * \return 无
         */


        public void onAccessServerRecordControlNotify(bool isStart)
        {
            log.Info(String.Format("onAccessServerRecordControlNotify start:{0}", isStart.ToString()));

            // Record start or stop reaches only an open call window; with none open, the notice is
            // only logged.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                    mCallSessionWindow.RecordControl(isStart);
            }));
        }
        /**
         * \brief 辅流通知
         * \param isStart 是否有内容流
         * \return 无
         */
        public void onAccessServerContentControlNotify(bool isStart)
        {
            log.Info("onAccessServerContentControlNotify ");
            // Logs without the flag value. Start and stop are decided inside the queued action.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (isStart)
                {
                    // Neither starting nor sending counts as not sharing, so a start notice makes
                    // this client begin sharing with a category 0 app item. The call window takes
                    // precedence over the content-only window.
                    if (mDualStreamState != DualStreamStateManaged.DUAL_STREAM_STARTING && mDualStreamState != DualStreamStateManaged.DUAL_STREAM_SENDING)  //接收方,自己没有在启动也没有在发送，此时收到通知，发起分享 
                    {
                        // ShareAppSelectedItem is set before Action_SelectAppToShare is called on
                        // the same view model, so the category 0 item is in place when the action
                        // runs.
                        if (mCallSessionWindow != null)
                        {
                            ((CallSessionViewModel)mCallSessionWindow.DataContext).ShareAppSelectedItem = new ViewModel.AppInfoManagedWrapped { category = 0 };
                            ((CallSessionViewModel)mCallSessionWindow.DataContext).Action_SelectAppToShare();
                        }else if(mContentOnlyWindow != null)
                        {
                            ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).ShareAppSelectedItem = new ViewModel.AppInfoManagedWrapped { category = 0 };
                            ((ContentOnlyViewModel)mContentOnlyWindow.DataContext).Action_SelectAppToShare();
                        }
                    }

                }
                else
                {
                    //停止时调用stop接口
                    NemoServiceFactory.getNemoService().dualStreamStop(this.CallIndex, DualStreamModeManaged.DUAL_STREAM_MODE_AA,
                DualStreamTypeManaged.REMOTE_VIDEO);
                }
            }));
        }

        public void onAccessServerCaptionNotify(CaptionNotify caption)
        {
            log.Info(String.Format("onAccessServerCaptionNotify  content:{0}", caption.content));
            // The call window is checked before queuing and checked again inside the action,
            // because it can close before the queued action runs.
            if (mCallSessionWindow != null)
            {
                AppUtils.RunOnUIThread(() =>
                {
                    if (mCallSessionWindow != null)
                    {
                        mCallSessionWindow.OnCaptionNotify(caption);
                    }
            });
            }

            // When both windows exist, the caption goes to both. The content-only path goes
            // through the locator's ContentRecvVM rather than the window itself.
            if (mContentOnlyWindow != null)
            {
                AppUtils.RunOnUIThread(() =>
                {
                    Locator.ViewModelLocator.Instance.ContentRecvVM.OnCaptionNotify(caption);
                });
            }
        }


        public void onAccessServerInDRCNotify(InDRCNotify inDRC)
        {
            log.Info("onAccessServerInDRCNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Only the gain of the notice is forwarded to the media service, on the UI thread.
                NemoServiceFactory.getNemoService().setAudioInDRCParam(inDRC.gain);
            }));
        }

        public void onAccessServerDeltaTimeNotify(long deltaTime)
        {
            log.Info("onAccessServerDeltaTimeNotify deltaTime:" + deltaTime);

            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                UserProfile profile = new UserProfile();
                profile = mUserProfile;
                // deltaTime is added to the profile's password expiry time. For example, an expiry
                // of 1000 and a delta of -200 give 800.
                profile.passwordExpireTime += deltaTime;
                // The adjusted profile is written back through the UserProfile property before
                // PasswordExpiredDays is read below.
                UserProfile = profile;

                log.Info(String.Format("onAccessServerDeltaTimeNotify PasswordEnhancementMode:{0}, PasswordExpiredDays: {1}",
                VersionUtil.PasswordEnhancementMode.ToString(),
                DataManager.GetInstance().PasswordExpiredDays
                ));

                // The countdown window opens only in password enhancement mode with 1 to 15 days
                // left. For example, 15 days opens it, while 16 or 0 days do not.
                if (VersionUtil.PasswordEnhancementMode && DataManager.GetInstance().PasswordExpiredDays <= 15 && DataManager.GetInstance().PasswordExpiredDays > 0)
                {
                    OpenPasswordExpiredCountDownWindow();
                }
            }));
        }


        public void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig)
        {
            // The whole vote body is logged as JSON before the UI work is queued.
            log.Info("onAccessServerVoteSignature : " + JsonUtil.toJson(votesig));
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // VoteSig is stored before either view model is told. The stop path passes
                // VoteSig, which at this point holds the same object as votesig.
                VoteSig = votesig;
                // stop selects StopVote and otherwise StartVote. Each open window's view model is
                // called, so both are updated when a call window and a content-only window are
                // open together.
                if (votesig.stop)
                {
                    if (mCallSessionWindow != null)
                    {
                        ViewModelLocator.Instance.CallSessionVM.StopVote(VoteSig);
                    }
                    if (mContentOnlyWindow != null)
                    {
                        ViewModelLocator.Instance.ContentRecvVM.StopVote(VoteSig);
                    }
                }
                else
                {
                    if (mCallSessionWindow != null)
                    {
                        ViewModelLocator.Instance.CallSessionVM.StartVote(votesig);
                    }
                    if (mContentOnlyWindow != null)
                    {
                        ViewModelLocator.Instance.ContentRecvVM.StartVote(VoteSig);
                    }
                }
            });
        }
        public void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The latest signing user is kept in VoteUser even when no window is open to
                // receive it.
                VoteUser = user;
                if (mCallSessionWindow != null)
                {
                    ViewModelLocator.Instance.CallSessionVM.VoteSignatureUser(user);
                }
                if (mContentOnlyWindow != null)
                {
                    ViewModelLocator.Instance.ContentRecvVM.VoteSignatureUser(user);
                }
            });
        }
        public void onAccessServerAnswerPublish(ConfMgmtAnswerPublish  result)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The latest answer is kept in AnswerPublish before it is forwarded, in the same
                // way as the vote handlers above.
                AnswerPublish =result;
                if (mCallSessionWindow != null)
                {
                    ViewModelLocator.Instance.CallSessionVM.AnswerPublish(result);
                }
                if (mContentOnlyWindow != null)
                {
                    ViewModelLocator.Instance.ContentRecvVM.AnswerPublish(result);
                }
            });
        }


        public void onAccessServerHandDownNotify()
        {
            log.Info("onAccessServerHandDownNotify ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Hands-down reaches only the call session view model, and only while the call
                // window is open.
                if (mCallSessionWindow != null)
                    ViewModelLocator.Instance.CallSessionVM.Action_HandsDownCmd();
            }));
        }
        public void onAccessServerValidateMailSuccessed()
        {
            log.Info("onAccessServerValidateMailSuccessed ");
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // Forwarded to the main control window if it exists when the action runs;
                // otherwise the notice is only logged.
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onAccessServerValidateMailSuccessed();
            }));
        }
        public void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays)
        {
        }
        /**
         * \brief 平台定制UI化状态变化通知
         * \param uiStateInfo UI化状态变化信息体
         * \return 无
         */
        public void onAccessServerUIStateNotify(string uiStateInfo)
        {
            log.Info("onAccessServerUIStateNotify  :" + uiStateInfo);
            // The first parse keeps only entries whose value is a bool. For example,
            // {"showLive":false,"customizedEnterpriseName":"A"} yields the flag map
            // {showLive:false}. A null parse result passes through ?. as null and skips every flag
            // update.
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                //compose显示内容
                Dictionary<string, bool> conponseInfo = ((Dictionary<string, object>)JsonUtil.toObject(uiStateInfo, typeof(Dictionary<string, object>)))
                    ?.Where(kv => kv.Value is bool).ToDictionary(kv => kv.Key, kv => (bool)kv.Value);
                // The same JSON is parsed twice: its bool values are the flags, and the string
                // parse below gives the logo and the name. Only keys present in the message change
                // a flag, and absent keys keep their current values.
                if (conponseInfo != null)
                {
                    if (conponseInfo.ContainsKey("showLive"))
                    {
                        DataManager.GetInstance().ShowLive = conponseInfo["showLive"];
                    }
                    if (conponseInfo.ContainsKey("showShareCenter"))
                    {
                        DataManager.GetInstance().ShowShareCenter = conponseInfo["showShareCenter"];
                    }
                    if (conponseInfo.ContainsKey("showJoinMeeting"))
                    {
                        DataManager.GetInstance().ShowJoinMeeting = conponseInfo["showJoinMeeting"];
                    }
                    if (conponseInfo.ContainsKey("showInviteMeeting"))
                    {
                        DataManager.GetInstance().ShowInviteMeeting = conponseInfo["showInviteMeeting"];
                    }
                    if (conponseInfo.ContainsKey("showHostMeeting"))
                    {
                        DataManager.GetInstance().ShowHostMeeting = conponseInfo["showHostMeeting"];
                    }
                    if (conponseInfo.ContainsKey("showScheduleMeeting"))
                    {
                        DataManager.GetInstance().ShowScheduleMeeting = conponseInfo["showScheduleMeeting"];
                    }
                    if (conponseInfo.ContainsKey("showCalendar"))
                    {
                        // showCalendar已经去掉了，保持兼容性
                    }
                    if (conponseInfo.ContainsKey("showRecordInCall"))
                    {
                        DataManager.GetInstance().ShowRecordInCall = conponseInfo["showRecordInCall"];
                    }
                    if (conponseInfo.ContainsKey("showInviteCall"))
                    {
                        DataManager.GetInstance().ShowInviteCall = conponseInfo["showInviteCall"];
                    }
                    if (conponseInfo.ContainsKey("showWhiteboard"))
                    {
                        // Here ShowWhiteboard is read from its own showWhiteboard key, while
                        // onRestUICustomConfigResponsse fills it from showInviteCall.
                        DataManager.GetInstance().ShowWhiteboard = conponseInfo["showWhiteboard"];
                    }
                    if (conponseInfo.ContainsKey("showImageShare"))
                    {
                        DataManager.GetInstance().ShowImageShare = conponseInfo["showImageShare"];
                    }
                    if (conponseInfo.ContainsKey("showUserName"))
                    {
                        DataManager.GetInstance().ShowUserName = conponseInfo["showUserName"];
                    }
                    if (conponseInfo.ContainsKey("showPassword"))
                    {
                        DataManager.GetInstance().ShowPassword = conponseInfo["showPassword"];
                    }
                    if (conponseInfo.ContainsKey("showMailbox"))
                    {
                        DataManager.GetInstance().ShowMailbox = conponseInfo["showMailbox"];
                    }
                    if (conponseInfo.ContainsKey("enableChangeName"))
                    {
                        DataManager.GetInstance().EnableChangeName = conponseInfo["enableChangeName"];
                    }
                    if (conponseInfo.ContainsKey("enableChangePassword"))
                    {
                        DataManager.GetInstance().EnableChangePassword = conponseInfo["enableChangePassword"];
                    }
                    if (conponseInfo.ContainsKey("enableChangeMail"))
                    {
                        DataManager.GetInstance().EnableChangeMail = conponseInfo["enableChangeMail"];
                    }
                    if (conponseInfo.ContainsKey("enableCreateLive"))
                    {
                        DataManager.GetInstance().EnableCreateLive = conponseInfo["enableCreateLive"];
                    }
                    if (conponseInfo.ContainsKey("enableCreateMeeting"))
                    {
                        DataManager.GetInstance().EnableCreateMeeting = conponseInfo["enableCreateMeeting"];
                    }
                    if (conponseInfo.ContainsKey("enableHrRecord"))
                    {
                        DataManager.GetInstance().EnableHrRecord = conponseInfo["enableHrRecord"];
                    }
                }

                // The second parse supplies only the logo URL and the enterprise name. A null
                // result, or a missing key, leaves the current value in place.
                Dictionary<string, string> updateInfo =
                    (Dictionary<string, string>)JsonUtil.toObject(uiStateInfo, typeof(Dictionary<string, string>));
                if (updateInfo != null)
                {
                    if (updateInfo.ContainsKey("customizedEnterpriseLogo4Desktop"))
                    {
                        DataManager.GetInstance().CustomizedEnterpriseLogoUrl = updateInfo["customizedEnterpriseLogo4Desktop"];
                    }
                    if (updateInfo.ContainsKey("customizedEnterpriseName"))
                    {
                        DataManager.GetInstance().BusinessName = updateInfo["customizedEnterpriseName"];
                    }
                }
            }));
        }
        /**
         * \brief 端口过期通知
         * \param 无
         * \return 无
         */
        public void onAccessServerPortExpireNotify()
        {

        }
        /**
         * \brief 签到巡检通知
         * \param start 开始/结束
         * \param inspectionid 巡检id
         * \return 无
         */
        public void onAccessServerInspection(bool start, string inspectionid)
        {

        }
        /**
         * \brief 外部终结呼叫
         * \param 无
         * \return 无
         */
        public void onAccessServerHangUp()
        {

        }

        #endregion // ***Access Server Callbacks***

        #region ***NativeMedia Callbacks***

        /**
         * \brief 人脸识别通知
         * \param info 人脸识别信息体
         * \return 无
         */
        public void onAiFaceRecv(AIParamManaged info)
        {
            // Builds a single log line holding the participant id and each face's id and box.
            string strFaceInfo = "onAiFaceRecv: " + info.participantId + ", ";
            foreach (FacePositionInfo facePosition in info.positionVec)
            {
                strFaceInfo += String.Format("{0}, {1}, {2}, {3}, {4}\t", facePosition.faceId, facePosition.left, facePosition.top, facePosition.right, facePosition.bottom);
            }
            log.Info(strFaceInfo);

            // 检测到的坐标，是左右镜像播放下的坐标，所以要调整回去
            if (getIntance().IsLocalPreviewFlip
                && info.participantId == 0) // 0 是自己
            {
                // Each box is mirrored as x becomes 10000 minus x, which swaps the roles of left
                // and right. For example, left 1000 and right 3000 (width 2000) become left 7000
                // and right 9000. The width is taken first because the new left needs the old
                // right.
                foreach (FacePositionInfo facePosition in info.positionVec)
                {
                    int width = facePosition.right - facePosition.left;
                    // The boxes are changed in place in info.positionVec, so the adjusted
                    // coordinates are what UpdateAiParam receives below.
                    facePosition.right = (ushort)(10000 - facePosition.left);
                    facePosition.left = (ushort)(10000 - (width + facePosition.left));
                }
            }
            // Queued only after the coordinates are adjusted on the callback thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                DataManager.GetInstance().UpdateAiParam(info);
            }));
        }
        #endregion


        #region ***Annotation Mgr Callbacks***

        /**
         * \brief 批注状态变化通知
         * \param infoManaged 批注状态信息体
         * \return 无
         */
        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            //UI线程
            mAppDispatcher.BeginInvoke(new Action(() => {
                // Nothing happens unless both the call window and the shared content window exist.
                // The new tool goes to mSharedContentWindow, and the clear at the end acts on
                // mCallSessionWindow.
                if (mCallSessionWindow != null&& mSharedContentWindow!=null)
                {
                    // The current colour and widths are saved here and put back after the tool
                    // switch. Color is set to Transparent and the widths to the remote mark size
                    // while SwitchTool runs, so a new tool picks up those widths instead of the
                    // user's choices; a tool takes the colour only when a line starts, so its
                    // lines have the colour put back.
                    Color colorBefore = AnnotationPropViewModel.GetInstance().Color;
                    int widthBefore = AnnotationPropViewModel.GetInstance().PenWidth;
                    int markWidthBefore = AnnotationPropViewModel.GetInstance().MarkWidth;
                    int eraserWidthBefore = AnnotationPropViewModel.GetInstance().EraserWidth;

                    AnnotationPropViewModel.GetInstance().Color = Colors.Transparent;

                    AnnotationPropViewModel.GetInstance().PenWidth = info.marksize;
                    AnnotationPropViewModel.GetInstance().MarkWidth = info.marksize;
                    AnnotationPropViewModel.GetInstance().EraserWidth = info.marksize;

                    switch (info.markmode)
                    {
                        case AnnotationModeManaged.ANNOT_MODE_MARK:
                        case AnnotationModeManaged.ANNOT_MODE_FIXEDMARK:
                            // MARK and FIXEDMARK share one case; isFixedMark decides which Mode
                            // value and which tool are used.
                            if (DrawingTools.isFixedMark(info.markmode))
                            {
                                AnnotationPropViewModel.GetInstance().Mode = AnnotationModeManaged.ANNOT_MODE_FIXEDMARK;
                                mSharedContentWindow.mAnnotation.SwitchTool(new FixedMarkTool());
                            }
                            else
                            {
                                AnnotationPropViewModel.GetInstance().Mode = AnnotationModeManaged.ANNOT_MODE_MARK;
                                mSharedContentWindow.mAnnotation.SwitchTool(new MarkTool());
                            }
                            break;
                        case AnnotationModeManaged.ANNOT_MODE_DRAW:
                            AnnotationPropViewModel.GetInstance().Mode = AnnotationModeManaged.ANNOT_MODE_DRAW;
                            // DRAW gets a DrawTool with Nothing. POLYGON and unknown modes both
                            // get a PointerTool, but only the default branch sets Mode to
                            // NOT_SUPPORT.
                            mSharedContentWindow.mAnnotation.SwitchTool(new DrawTool(DrawObject.DrawObjectTools.Nothing));
                            break;
                        case AnnotationModeManaged.ANNOT_MODE_POLYGON:
                            AnnotationPropViewModel.GetInstance().Mode = AnnotationModeManaged.ANNOT_MODE_POLYGON;
                            mSharedContentWindow.mAnnotation.SwitchTool(new PointerTool());
                            break;
                        default:
                            AnnotationPropViewModel.GetInstance().Mode = AnnotationModeManaged.ANNOT_MODE_NOT_SUPPORT;
                            mSharedContentWindow.mAnnotation.SwitchTool(new PointerTool());
                            break;
                    }

                    // Puts back the user's own colour and widths once the tool has been created.
                    // Moving this above the switch would let the new tool start with the user's
                    // widths rather than the remote ones.
                    AnnotationPropViewModel.GetInstance().Color = colorBefore;
                    AnnotationPropViewModel.GetInstance().PenWidth = widthBefore;
                    AnnotationPropViewModel.GetInstance().MarkWidth = markWidthBefore;
                    AnnotationPropViewModel.GetInstance().EraserWidth = eraserWidthBefore;

                    // The shared content rect is cleared only when the remote mode is exactly
                    // NOT_SUPPORT. Other unmatched modes set the same Mode value but keep what is
                    // drawn.
                    if (AnnotationModeManaged.ANNOT_MODE_NOT_SUPPORT == info.markmode)
                    {
                        mCallSessionWindow.dcSharedContentRect.Children.Clear();
                    }
                }
            }));
        }

        #endregion

        #region ***IWebSocketCallbacks Callbacks***

        /**
         * \brief 终端取消消息通知
         * \param info 取消信息体
         * \return 无
         */
        public void onAudioSinkReleased(SourceIDInfoManaged info)
        {

        }
        /**
         * \brief 远端音频码流请求通知
         * \param info 音频码流信息体
         * \return 无
         */
        public void onAudioSinkRequested(SourceIDInfoManaged info)
        {
          
        }
        /**
         * \brief  终端取消消息通知
         * \param info  终端取消消息通知信息体
         * \return 无
         */
        public void onAudioSourceReleased(SourceIDInfoManaged info)
        {
       
        }
        /**
         * \brief 本地音频码流请求通知
         * \param info 音频码流信息体
         * \return 无
         */
        public void onAudioSourceRequested(SourceIDInfoManaged info)
        {
          
        }

        /**
         * \brief 广播消息回调
         * \param info 广播消息
         * \return 无
         */
        public void onBroadcastRecv(string info)
        {
     

        }
        #endregion

        #region ***IWinCallMgrCallbacks Callbacks***

        /**
         * \brief 呼叫事件通知
         * \param info 呼叫事件信息体
         * \return 无
         */
      
        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            // Logs the event type, call index and content before queuing.
            log.Info(String.Format("onCallEventReport callEventType:{0},callIndex: {1} ,eventContent: {2}",
                info.callEventType, info.callIndex, info.eventContent));
            mAppDispatcher.BeginInvoke(new Action(() => {
                // The report reaches only an open call window; with none open, it is only logged.
                if (mCallSessionWindow != null)
                    mCallSessionWindow.onCallEventReport(info);
            }));
        }
        /**
         * \brief 呼叫异常通知
         * \param info 呼叫状态信息体
         * \return 无
         */
        public void onCallException(CallExceptionInfoManaged info)
        {
            log.Info(String.Format("onCallException, callIndex: {0}, exception:{1}", info.callIndex, info.exception));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                if (mCallSessionWindow != null)
                {
                    //Vline接口没有传ReleaseCause的信息体， Cline没有传CallIndex. Cline不可用
                    CallStateChangedInfoManaged callinfo = new CallStateChangedInfoManaged();
                    // The exception becomes a RELEASED state update for the same call index, with
                    // the exception as the reason. onCallStateUpdated then handles it as a call
                    // release.
                    callinfo.callIndex = info.callIndex;
                    callinfo.state = CallStateManaged.CALL_STATE_RELEASED;
                    callinfo.reason = info.exception;
                    onCallStateUpdated(callinfo);
                }
                else if (mAnonymousLogin)
                {
                    // Without a call window, only an anonymous login shows the error hint;
                    // otherwise the exception is only logged.
                    SetAnonymousCallErrorHint(false);
                }
            }));
        }

        /**
         * \brief  呼叫进入的通知
         * \param info 呼叫进入信息体
         * \return 无
         */
        public void onCallInvitation(IncomingCallInfoManaged info)
        {
            log.Info(String.Format("onCallInvitation callIndex: {0},remote name: {1},remote url: {2}, peer type: {3}",
                info.callIndex, info.callInfo.remoteName, info.callInfo.remoteURI, info.callInfo.peerType));
            mAppDispatcher.BeginInvoke(new Action(() =>
            {
                // A new session is built from the incoming info and marked as not a conference
                // call, and IsIncomingCall is set, before onCallInvitation_priv receives the
                // session.
                CallSession newCallSession = new CallSession(info.callInfo, info.callIndex);
                newCallSession.mIsConfCall = false;

                IsIncomingCall = true;

                // A remote URI containing SOFT or DESK sets mSoftCallInvitation. This method only
                // ever sets it to true and never clears it, so a URI with neither word leaves it
                // as it was.
                if (info.callInfo.remoteURI.Contains("SOFT") || info.callInfo.remoteURI.Contains("DESK"))
                {
                    mSoftCallInvitation = true;
                }

                onCallInvitation_priv(newCallSession);

            }));
        }

        public void onCallMsgSendRequest(SigMsgInfoManaged info, bool isSurv)
        {

        }
        #endregion
    }
}
