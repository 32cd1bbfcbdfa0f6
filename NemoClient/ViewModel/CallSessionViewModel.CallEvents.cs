/*
 * Reacts to call and layout events for one call-session window: it enlarges or restores a video
 * cell on double-click, keeps the annotation window aligned with the shared-content view, and
 * redraws the video layout when a layout-change notification arrives. It also fills in the title,
 * number, device type, meeting flags and button visibility from the calling, connected, incoming
 * and URL-info callbacks, and tracks recording state and permission. The enlarged cell is held in
 * mMaxELemNum (-1 none, 0 local camera, above 0 a 1-based remote entry), mirrored by
 * mCustomLayoutMgr.mForceId and AppUIState.ForceID/ForcedCap. Remote enlargement indexes
 * mStreamInfo, which is assigned only in onVideoLayoutChanged, so a layout change must have been
 * received first. onVideoLayoutChanged does nothing until onCallConnected has set mIsConnected.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;

using log4net;

using NemoFramework.Module.RestAPI;
using NemoClient.View.Utils;
using NemoClient.View;
using NemoClient.ViewModel;
using NemoClient.Locator;

using WinXYSDK;
using NemoFramework.Service;
using NemoFramework.Utils.Common;

namespace NemoClient.ViewModel
{
    /**
     * 整个窗口的GUI呈现完全交给了Xaml，我们不需要去维护View里面的代码，
     * 维护的是窗口之间的数据交互，这部分工作交给了UI VM模型
     **/
    public partial class CallSessionViewModel : CommonViewModel
    {
        #region LayoutManage
        /**
         * 双击当前窗口，则在其他布局状态下，将当前窗口最大化，
         * 若已经处于最大化，则切换为原始布局
         **/
        private void LayoutBorderMouseUp(Object sender, MouseButtonEventArgs e)
        {
            // Only a double-click acts; a single click (ClickCount 1) falls through without
            // effect.
            if (e.ClickCount == 2)
            {
                Border border = sender as Border;
                // The cell index is parsed from the Border's name starting at the twelfth
                // character, so the name must carry only digits from there on or Int32.Parse
                // throws; trailing "2" gives index 2, the second remote entry, and "0" the local
                // camera.
                int index = Int32.Parse(border.Name.Substring(11));
                handleDoubleClickLayoutElem(index);
                log.Info(String.Format("LayoutBorderMouseUp,the Border name is:{0}", border.Name));
            }
        }

        /// <summary>
        /// 处理双击布局中的某一视频窗口
        /// </summary>
        /// <param name="index">被双击窗口的索引,0表示本地窗口,不存在时用-1表示(从1开始)</param>
        private void handleDoubleClickLayoutElem(int index)
        {
            // Far-end camera control and all forced-target state are cleared before either branch,
            // so each branch re-derives them; an early return below leaves them cleared.
            ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
            AppUIState.getIntance().ForceID = -1;
            AppUIState.getIntance().ForcedCap = 0;
            AppUIState.getIntance().ForceLayoutIsVideoMute = false;
            ClearAllAiPopWin();

            // A non-negative mMaxELemNum means a cell is already enlarged, so this double-click
            // restores the normal layout whatever index was clicked; otherwise the clicked cell is
            // enlarged.
            if (mMaxELemNum >= 0)
            {
                NemoServiceFactory.getNemoService().setLayoutForceTarget(0);

                if (AppUIState.getIntance().FECCWindow != null)
                {
                    AppUIState.getIntance().FECCWindow.updatePidDevCapability();
                }
      
                // 如果当前有窗口被放大，则恢复布局
                mMaxELemNum = -1;

                // After restoring, camera control is re-enabled by the first matching rule: in
                // chairman mode with layout entries, from the chairman's entry; with exactly one
                // entry, from that entry; otherwise from DataManager's active layout info. A
                // nonzero feccOri turns it on.
                if (AppUIState.getIntance().IsChairmanMode && 
                    (AppUIState.getIntance().LayoutInfo?.layoutInfos.Length ?? 0) != 0)
                {
                    string pid = AppUIState.getIntance().ChairmanPID;
                    // Find returns null when no entry's remoteID equals the chairman PID, which
                    // leaves camera control off.
                    SDKLayoutInfoManaged chairmanInfo = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.remoteID == pid);
                    if (chairmanInfo != null && chairmanInfo.feccOri != 0)
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                    }
                }
                else if (AppUIState.getIntance().LayoutInfo?.layoutInfos.Length == 1)
                {
                    foreach (var item in AppUIState.getIntance().LayoutInfo.layoutInfos)
                    {
                        if (item.feccOri != 0)
                        {
                            ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                        }
                    }
                }
                else if(DataManager.GetInstance().ActiveLayoutInfo != null)
                {
                    if(DataManager.GetInstance().ActiveLayoutInfo.feccOri != 0) 
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                    }
                }
                // -1 is the no-forced-stream value that onVideoLayoutChanged tests to choose the
                // normal drawing path; it must be reset before UpdateRequiredStream so the normal
                // streams are requested.
                mCustomLayoutMgr.mForceId = -1;
                UpdateLabelPosition(mFullScreenState);
                // 恢复正常布局
                mCustomLayoutMgr.UpdateRequiredStream();   
            }
            else
            {
                // Index 0 enlarges the local camera: force id 0 makes UpdateRequiredStream request
                // the local stream, and no remote entry is consulted.
                if (index == 0) // 如果是本地窗口
                {
                    mMaxELemNum = 0;
                    mCustomLayoutMgr.mForceId = 0;
                    AppUIState.getIntance().ForceID = 0;
                    AppUIState.getIntance().ForcedCap = 0;
                    // force local stream
                    mCustomLayoutMgr.UpdateRequiredStream();
                }
                // 调用void onLayoutChanged(LayoutChangedInfoManaged info)后被完成赋值， 这可以通过快速模拟放大最小化来复现
                if (index > 0)
                {
                    // Remote indices are 1-based into mStreamInfo.layoutInfos, so with 3 entries
                    // index 3 is accepted and index 4 is rejected; with no layout received yet
                    // mStreamInfo is null and the method returns with mMaxELemNum still -1.
                    if (mStreamInfo == null || index > mStreamInfo.layoutInfos.Length)
                    {
                        log.Error(String.Format("Error in handleDoubleClickLayoutElem,the index is{0},and the length of layoutInfos is{1}", index, mStreamInfo == null ? 0 : mStreamInfo.layoutInfos.Length));
                        return;
                    }
                    mMaxELemNum = index;
                    //为resubscribe更新forceID值
                    mCustomLayoutMgr.mForceId = (Int32)mStreamInfo.layoutInfos[index - 1].participantId;
                    mCustomLayoutMgr.UpdateRequiredStream();
                    // AppUIState receives the same forced id plus the entry's camera-control
                    // capability and video-mute flag, which the restore branch later resets.
                    AppUIState.getIntance().ForceID = mCustomLayoutMgr.mForceId;
                    AppUIState.getIntance().ForcedCap = mStreamInfo.layoutInfos[index - 1].feccOri;
                    AppUIState.getIntance().ForceLayoutIsVideoMute = mStreamInfo.layoutInfos[index - 1].isVideoMute;
                    //判断放大终端能力属性如果是手簿、APP、软终端不支持远摇                 
                    if (mStreamInfo.layoutInfos[index - 1].remoteID.Contains("DESK") ||
                        mStreamInfo.layoutInfos[index - 1].remoteID.Contains("APP")  ||
                        mStreamInfo.layoutInfos[index - 1].remoteID.Contains("SOFT"))
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                    }
                    else
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                        // TV 盒子远摇不支持
                        if (mStreamInfo.layoutInfos[index - 1].remoteID.Contains("TVBOX") && AppUIState.getIntance().LayoutInfo != null)
                        {

                            var temp = AppUIState.getIntance().LayoutInfo.layoutInfos.ToList().Find(item => item.remoteID == mStreamInfo.layoutInfos[index - 1].remoteID);
                            if (temp != null && temp.feccOri == 0)
                            {
                                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false; 
                            }
                        }
                    }
                    // 如果窗口序号大于1，重新排序布局信息
                    // 将窗口序号0与index窗口上的对象交换, 解决放大当前点击的小图的时候会出现和index小图相应id的bug
                    if (index > 1)
                    {
                        // DrawMaxLayoutElem always draws remote element 0, so the clicked entry is
                        // swapped into slot 0; e.g. index 3 swaps layoutInfos[2] and
                        // layoutInfos[0]. The reordering stays in mStreamInfo until the next
                        // layout change replaces it.
                        var item = mStreamInfo.layoutInfos[index - 1];
                        mStreamInfo.layoutInfos[index - 1] = mStreamInfo.layoutInfos[0];
                        mStreamInfo.layoutInfos[0] = item;
                    }
                }
                // The camera-control window refreshes after ForceID and ForcedCap were set above,
                // so it reads the new target.
                AppUIState.getIntance().FECCWindow.updatePidDevCapability();
                // 绘制看到窗口的布局
                DrawMaxLayoutElem();
                // Labels are repositioned for the current full-screen state once the single-cell
                // layout is drawn.
                UpdateLabelPosition(mFullScreenState);
            }
        }

        /// <summary>
        /// 绘制只有一个视频窗口的布局
        /// </summary>
        private void DrawMaxLayoutElem()
        {
            // At least one area entry is required because slot 0 is always written when the local
            // camera is enlarged.
            if (mlayoutAreaList == null ||
                1 > mlayoutAreaList.Count)
            {
                log.Error("DrawMaxLayoutElem - mlayoutAreaList is null or count=0");
                return;
            }

            UpdateVideoGridLayout(1.7777778f);

            // Enlarging the local camera clears every remote cell from 0 to mLayoutNumber-1;
            // enlarging a remote keeps cell 0, which now holds the swapped-in participant, and
            // clears the rest.
            int start = mMaxELemNum == 0 ? 0 : 1;
            for (int i = start; i < mLayoutNumber; i++)
            {
                ClearRemoteElem(i);
            }
            mLayoutMode = "MaxPreview";
            if (mMaxELemNum == 0)//如果放大的是本地，设置区域大小
            {
                // Both branches give the single enlarged cell the same area value, 0,0,24,24; slot
                // 0 of the area list belongs to the local camera.
                mlayoutAreaList[0] = new LayoutElemArea(0, 0, 24, 24);
                DrawCameraVideoLayout(false);
            }
            else
            {
                // The camera cell is removed so only the enlarged remote cell is shown.
                DeleteLayoutImageItem("cameraCellName");
                if (mlayoutAreaList.Count >= 2)
                {
                    // Slot 1 of the area list belongs to remote element 0, which is drawn next; if
                    // the list holds only the local slot, no remote area is replaced.
                    mlayoutAreaList[1] = new LayoutElemArea(0, 0, 24, 24);
                }
                DrawRemoteVideoLayoutElem(0);
            }
        }
        #endregion

        /// <summary>
        /// Moving the window shifts the content view's screen position, so the annotation window is
        /// realigned.
        /// </summary>
        private void CallSessionWindow_LocationChanged(object sender, EventArgs e)
        {
            OnContentRecvViewChanged();
        }

        /// <summary>
        /// Resizing the content cell changes its size, so the annotation window is resized to
        /// match.
        /// </summary>
        private void ContentBdVideoCell_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnContentRecvViewChanged();
        }

        private void OnContentRecvViewChanged()
        {
            // A hidden annotation window is left as it is; it is aligned only while visible.
            if (AppUIState.getIntance().AnnotationWindow.Visibility == Visibility.Visible)
            {
                Rect rect = GetContentWindowRect();
                AppUIState.getIntance().AnnotationWindow.SetWindowSize(rect);
            }
        }

        /// <summary>  
        /// 获取共享内容窗口位置信息  
        /// </summary>  
        /// <returns></returns>  
        public Rect GetContentWindowRect()
        {
            // A zero rectangle is returned when the content border does not exist or the lookup
            // throws.
            Rect rect = new Rect(0, 0, 0, 0);
            try
            {
                if (mContentRecvViewBorder != null)
                {
                    // PointToScreen yields device pixels, and TransformFromDevice of srcWin's
                    // presentation source converts them to device-independent units; at 150%
                    // scaling a screen point of (300,150) becomes (200,100). ActualWidth and
                    // ActualHeight are already in those units.
                    Point point = mContentRecvViewBorder.PointToScreen(new Point(0, 0));
                    // 获取DPI缩放系数，获取正确的Point
                    PresentationSource source = PresentationSource.FromVisual(srcWin);
                    Point point2 = source.CompositionTarget.TransformFromDevice.Transform(point);

                    rect.X = point2.X;
                    rect.Y = point2.Y;
                    rect.Width = mContentRecvViewBorder.ActualWidth;
                    rect.Height = mContentRecvViewBorder.ActualHeight;
                }
            }
            catch (Exception e)
            {
                // Exceptions such as a visual not connected to a presentation source are logged
                // and the zero or partly filled rectangle is returned.
                log.Error(e.Message);
                log.Error(e.StackTrace);
             
            }
            return rect;
        }

        /// <summary>  
        /// 布局变化处理
        /// </summary>  
        /// <returns></returns>  
        public void onVideoLayoutChanged(LayoutChangedInfoManaged info)
        {
            log.Info("onVideoLayoutChanged"+ JsonUtil.toJson(info));

            // Layout notifications are dropped before onCallConnected sets mIsConnected and while
            // the call is on hold.
            if (!mIsConnected || mIsOnholdState)
                return;

            // 布局改变, 隐藏vmp掉线
            if (info?.participantsCount != 0)
            {
                // Any layout with participants stops notifyTimer, so its pending notice is not
                // shown.
                notifyTimer.Stop();
            }

            // 强制窗口先去掉
            if (mCustomLayoutMgr.mForceId > 0 && info.layoutInfos.Length == 0)
            {
                mlayoutAreaList.Clear();
                mCustomLayoutMgr.mForceId = -1;
                mMaxELemNum = -1;
                AppUIState.getIntance().ForceID = -1;
                AppUIState.getIntance().ForcedCap = 0;
                mCustomLayoutMgr.UpdateRequiredStream();
            }
            // The raw layout is published before processing so that the camera-control checks in
            // handleDoubleClickLayoutElem see the latest entries.
            AppUIState.getIntance().LayoutInfo = info;

            // 先处理能力集
            FeccCapProc(info);

            // 自定义布局状态下，对布局信息进行预排序
            PreSortLayoutInfos(info);

            // 对布局信息进行分析，并根据情况转换成规范布局信息
            AnalyzeLayoutChangedInfo(info);

            // mStreamInfo is replaced only after the capability, sorting and analysis steps have
            // run on info, so double-click indexing uses the processed list; the previous layout
            // is kept in mPrevLayoutInfo.
            mPrevLayoutInfo = mStreamInfo;
            mStreamInfo = info;

            // 如果没有强制布局，绘制普通自定义布局，否则绘制放大窗口布局
            if (mCustomLayoutMgr.mForceId == -1)
            {
                // With no forced stream, positions are computed, content is adjusted, and remote
                // and camera cells are drawn; a forced id of 0 (local) or above 0 takes the
                // enlarged-cell path instead.
                CacuLayoutElemsPos();
                ContentLayoutInfoAdjust();
                DrawRemoteVideoLayout();
                UpdateCameraVideoLayout();
            }
            else
            {
                DrawMaxLayoutElem();
            }
            if (mStreamInfo != null)
            {
                // The small-window elements are updated only once a layout exists.
                SmallWindowElementChanged();
            }            
        }

        public void onCallConnected(int callIndex, String vcNumber, DeviceInfo target)
        {
            // 是否是语音，是否是热静音，是否是静音
            log.Info(string.Format("-: {0} vcNumber: {1} target.type:{2} InCallVideoMute:{3} InCallMicMute:{4}",
            callIndex, vcNumber, (target != null ? target.Type.ToString() : "null"), DataManager.GetInstance().InCallVideoMute, DataManager.GetInstance().InCallMicMute));

            // Setting mIsConnected first lets later layout notifications be processed.
            mIsConnected = true;

            // 关闭正在呼叫弹窗
            CloseCallingPopWin(); 

            // 绘制本地摄像头视频窗口
            // 设置默认布局
            drawDefaultCameraVideoLayout();

            // 如果消息体里面的device是自己黏贴或呼出，那么直接显示，如果是被呼，还是需要通过restGetCallUrlInfo获取
            if (target != null)
            {
                // With a known target the window is filled at once; when target is null these
                // fields stay empty until onCallUrlInfo answers the request made below.
                UserNumber = target.Number;
                Title = CheckSchemeTopic(target.DisplayName);
                DeveiceNumber = String.Format("({0})", target.Number);
                ToolBarTitle = target.Number;
                if (target.Type != EDeviceType.EDTCloudMeetingRoom)
                {
                    // The record button is adjusted only for targets that are not cloud meeting
                    // rooms; rooms instead set the meeting flags and host button text.
                    AdjustRecordBtnVisibility();
                }
                if (target.Type == EDeviceType.EDTCloudMeetingRoom)
                {
                    InviteCallUrlVisible = Visibility.Visible;
                    AppUIState.getIntance().IsMeeting = true;
                    Object participantsText = Application.Current.FindResource("CtlParticipatefBtnTxt");
                    Object confText = Application.Current.FindResource("CtlConfBtnTxt");
                    Object liveText = Application.Current.FindResource("CtlLiveBtnTxt");
                    // 主持会议
                    if (target.Number.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                    {
                        // String.Concat of a single object yields that resource's text, or an
                        // empty string if the resource is null.
                        HostBtnTxt = String.Concat(confText);
                        AppUIState.getIntance().IsMeetingOwner = true;
                    }
                    else  // 参加会议
                    {
                        HostBtnTxt = String.Concat(participantsText);
                        AppUIState.getIntance().IsMeetingOwner = false;
                    }
                    // In live mode the live text replaces the owner or participant text chosen
                    // just before.
                    if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        HostBtnTxt = String.Concat(liveText);
                    }
                }
                else
                {
                    AppUIState.getIntance().IsMeeting = false;
                }
                // Meeting management is offered for every device type except APP, Unknown and
                // Group; onCallUrlInfo and onCalling apply the same rule.
                if (target.Type != EDeviceType.EDTAPP && target.Type != EDeviceType.EDTUnknown && target.Type != EDeviceType.EDTGroup) // 会管可用
                {
                    MeetingMgrBtnVisible = Visibility.Visible;
                    MeetingMgrForbiddenBtn = Visibility.Collapsed;
                }
                else // 会管不可用
                {
                    MeetingMgrBtnVisible = Visibility.Collapsed;
                    MeetingMgrForbiddenBtn = Visibility.Visible;
                }
                // 手机类型不能遥控
                if (target.Type == EDeviceType.EDTAPP)
                {
                    // APP targets cannot have their camera controlled, so control is turned off
                    // for them and on for every other type.
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                }
                else
                {
                    ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                }
            }

            // A non-empty conference number triggers a recording-permission check answered in
            // onRestRecordAuthResult; when it differs from the number already shown, URL info is
            // requested and answered in onCallUrlInfo.
            if (vcNumber != null && vcNumber != string.Empty)
            {
                // 发起检测是否可录像会话
                NemoServiceFactory.getNemoService().restCheckRecordAuth(vcNumber);

                // 查看会议信息是否被本机发起
                if (UserNumber != vcNumber)
                {
                    UserNumber = vcNumber;
                    NemoServiceFactory.getNemoService().restGetCallUrlInfo(vcNumber);
                }           
            }

            AppUIState.getIntance().CallIndex = callIndex;     
            State = CallSessionState.eCallConnected;
            DataManager.GetInstance().IsLayoutIsGalleryMode = false;
            // Video muted or no camera at connect time shows the open-camera button, records the
            // muted state and redraws the camera cell.
            if (DataManager.GetInstance().InCallVideoMute || DataManager.GetInstance().NoCameraAvailable)
            {
                CloseCameraVisible = Visibility.Hidden;
                OpenCameraVisible = Visibility.Visible;
                mVideoMuteState = true;
                DrawCameraVideoLayout(false);
            }
            // The stored mic-mute preference is applied through the same action as the user's mute
            // button.
            if (DataManager.GetInstance().InCallMicMute)
            {
                Action_MuteMic();
            }
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                // Anonymous logins collapse the record button and text columns to zero width.
                GridRecordBtn.Width = new GridLength(0);
                GridRecordTxt.Width = new GridLength(0);
            }

            // 诸如AecDump等会议中才需要的功能在此添加
            initAEDumper();
        }

        public void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults err)
        {
            // Without info or a display name nothing is updated and the error code is logged.
            if (info == null || info.displayName == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err);
                return;
            }

            mCurrentCallInfo = info;

            // Group calls may carry no number, so callNumber is used when number is null or empty.
            String cleanUri = info.number;
            if (cleanUri == null || cleanUri == string.Empty || cleanUri.Length <= 0)
                cleanUri = info.callNumber; // for group
            String tmpNumber = String.Empty;
            // Recording permission is checked again with the active session's conference number
            // when one is present.
            if (DataManager.GetInstance().ActiveCallSession != null &&
                DataManager.GetInstance().ActiveCallSession.mCallInfoManaged != null &&
                DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber != null &&
                 DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber.Length > 0)
            {
                tmpNumber = DataManager.GetInstance().ActiveCallSession.mCallInfoManaged.vcNumber;
                NemoServiceFactory.getNemoService().restCheckRecordAuth(tmpNumber);
            }
            // The call timer restarts from scratch; the recording timers are only re-created here
            // and are started by the recording notifications.
            StopTimer();
            initTimer();
            StartTimer();

            StopRecordTimer();
            initRecordTimer();
            initRecordIconTimer();

            // Number fields use cleanUri as it stood before analysisDeviceType receives it by
            // reference; only the device type it returns is used afterwards.
            UserNumber = cleanUri;
            Title = CheckSchemeTopic(info.displayName);
            DeveiceNumber = String.Format("({0})", cleanUri);
            ToolBarTitle = info.callNumber;
            EDeviceType eDeviceType = EDeviceType.EDTUnknown;
            AppUtils.analysisDeviceType(info, ref cleanUri, ref eDeviceType);
            DeviceType = eDeviceType;
        
            if (eDeviceType == EDeviceType.EDTCloudMeetingRoom)
            {
                AppUIState.getIntance().IsMeeting = true;
                Object participantsText = Application.Current.FindResource("CtlParticipatefBtnTxt");
                Object confText = Application.Current.FindResource("CtlConfBtnTxt");
                // 主持会议
                if (info.callNumber.Equals(DataManager.GetInstance().MyCloudMeetingNumber))
                {
                    HostBtnTxt = String.Concat(confText);
                    AppUIState.getIntance().IsMeetingOwner = true;
                }
                else  // 参加会议
                {
                    HostBtnTxt = String.Concat(participantsText);
                    AppUIState.getIntance().IsMeetingOwner = false;
                }
            }
            else
            {
                AppUIState.getIntance().IsMeeting = false;
            }
            // As in onCallConnected, only non-room devices adjust the record button.
            if (DeviceType != EDeviceType.EDTCloudMeetingRoom)
            {
                AdjustRecordBtnVisibility();
            }
            if (DeviceType != EDeviceType.EDTAPP && DeviceType != EDeviceType.EDTUnknown && DeviceType != EDeviceType.EDTGroup) // 会管可用
            {
                MeetingMgrBtnVisible = Visibility.Visible;
                MeetingMgrForbiddenBtn = Visibility.Collapsed;
            }
            else // 会管不可用
            {
                MeetingMgrBtnVisible = Visibility.Collapsed;
                MeetingMgrForbiddenBtn = Visibility.Visible;
            }
            // In live-only mode the browser overlay is disposed, closed and nulled, so this block
            // runs once; the normal call controls are then shown and the live controls hidden.
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.OnlyNemoLive && mWebBrowserOverlay != null)
            {
                HostBtnTxt = (String)Application.Current.FindResource("CtlConfBtnTxt");

                mWebBrowserOverlay._wb.Dispose();
                mWebBrowserOverlay.Close();
                mWebBrowserOverlay = null;

                DropCallBtn.Visibility = System.Windows.Visibility.Visible;
                CallOnlyTitle.Visibility = System.Windows.Visibility.Visible;
                deviceNo.Visibility = System.Windows.Visibility.Visible;
                StartRecordForbiddenBtn.Visibility = System.Windows.Visibility.Visible;
                NemoLiveTitle.Visibility = System.Windows.Visibility.Collapsed;
                EndLiveBtn.Visibility = System.Windows.Visibility.Collapsed;
                QuitLiveBtn.Visibility = System.Windows.Visibility.Collapsed;
                updateColumnNemoLiveWidth(0);
            }
        }

        public void onCalling(int callIndex, DeviceInfo target)
        {
            try
            {
                // Outgoing-call updates are ignored while an incoming call is being shown.
                if (this.State == CallSessionState.eIncomingCall)
                {
                    log.Info("onCalling is incoming calling ");
                    return;
                }

                if (target == null)
                {
                    log.Info("onCalling target is null ");
                    // A null target fails the call immediately.
                    State = CallSessionState.eCallFailure;
                    return;
                }
                if (target.Type != EDeviceType.EDTAPP && target.Type != EDeviceType.EDTUnknown && target.Type != EDeviceType.EDTGroup) // 会管可用
                {
                    MeetingMgrBtnVisible = Visibility.Visible;
                    MeetingMgrForbiddenBtn = Visibility.Collapsed;
                }
                else // 会管不可用
                {
                    MeetingMgrBtnVisible = Visibility.Collapsed;
                    MeetingMgrForbiddenBtn = Visibility.Visible;
                }
                //如果是是公众号直接加在好网页            
                if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                {
                    InitNemoLiveWeb();
                    // The window is centred horizontally in the work area; e.g. a work area 1920
                    // wide and a window 1200 wide give Left 360.
                    AppUIState.getIntance().mCallSessionWindow.Left = (SystemParameters.WorkArea.Width - AppUIState.getIntance().mCallSessionWindow.ActualWidth) / 2;
                }
                log.Info("onCalling " + callIndex + target.Number);
                // 设置远端头像，发起呼叫的时，设置设备类型决定图片，先设默认后重设URl
                SetDefaultRemoteHeaderImage(target.Type);
                // A default header image for the device type is set first, then replaced by the
                // portrait URL.
                AppUIState.getIntance().SetRemoteHeaderImage(target.PortrailUrl);
                UserNumber = target.Number;
                Title = CheckSchemeTopic(target.DisplayName);
                DeveiceNumber = String.Format("({0})", target.Number);
                DeviceType = target.Type;
                // Calling with video muted enters the audio-calling state instead of the
                // video-calling state.
                if (DataManager.GetInstance().InCallVideoMute)
                {                 
                    State = CallSessionState.eAudioCalling;  
                }
                else
                {
                    State = CallSessionState.eCalling;
                }
            }
            catch (Exception ex)
            {
                log.Error("CallSessionViewModel - onCalling - " + ex.Message);
                log.Error("CallSessionViewModel - onCalling - " + ex.StackTrace);
            }
        }

        public void onIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            // Setting Topmost on and then off brings the window to the front without keeping it
            // above other windows.
            Topmost = true;
            Topmost = false;
            if (result != RestAPIResults.SUCCESS)
            {
                log.Info("onIncomingCallUrlInfo info is null ");
                State = CallSessionState.eCallFailure;
                return;
            }

            // The state is set to incoming before the session check, which overrides it with
            // failure when the session or its call info is missing.
            State = CallSessionState.eIncomingCall;
            // 分两种情况要特别处理下，1.公网会议，2.点对点
            // 没有urlInfo表明没有跟信令交互
            CallSession session = DataManager.GetInstance().IncomingCallSession;
            if (session == null || session.mCallInfoManaged == null)
            {
                log.Info("onIncomingCall info is null ");
                State = CallSessionState.eCallFailure;
                return;
            }
            // Without URL info the header image, name and number come from the incoming session's
            // own call info.
            if (urlInfo == null)
            {
                // 需要拿来电的URI作为图片
                AppUIState.getIntance().SetRemoteHeaderImage(session.mCallInfoManaged.remoteURI);
                UserDisplayName = session.mCallInfoManaged.remoteName;
                UserNumber = session.mCallInfoManaged.remoteTel;
                Title = session.mCallInfoManaged.remoteName;
    
                DeveiceNumber = String.Format("({0})", session.mCallInfoManaged.remoteTel);
            }
            else
            {
                log.Info("onIncomingCallUrlInfo " + urlInfo.avatar+
                    urlInfo.callUrl+
                    urlInfo.dialNumber+
                    urlInfo.displayName+
                    urlInfo.number+
                    urlInfo.numberType);
                // 设置远端头像，发起呼叫的时，设置设备类型决定图片，先设默认后重设URl
                SetDefaultRemoteHeaderImage(urlInfo.numberType);
                AppUIState.getIntance().SetRemoteHeaderImage(urlInfo.avatar);
                UserDisplayName = urlInfo.displayName;
                UserNumber = urlInfo.number;
                // The current DeviceType seeds the by-reference argument, so it is kept if
                // analysisDeviceType does not change it.
                EDeviceType eDeviceType = DeviceType;
                String tmpUri = UserNumber;
                AppUtils.analysisDeviceType(urlInfo, ref tmpUri, ref eDeviceType);
                DeviceType = eDeviceType;
                Title = urlInfo.displayName;
                DeveiceNumber = String.Format("({0})", urlInfo.number);
            }
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            if (info == null || info.eventContent == null)
            {
                log.Info("onCallEventReport info or info.eventContent is null");
                return;
            }

            log.Info("onCallEventReport type: " + info.callEventType + " eventContent" + info.eventContent);
            // Only meeting-room hold events show their text in the long hint; every other event is
            // just logged.
            if (info.callEventType == CallEventTypeManaged.AVC_CALL_EVENT_MEETING_ROOM_HOLD)
            {
                HintMessageShow(info.eventContent, Enums.MsgIncallShowState.MsgIncallLongInfoShow);
            }
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            log.Info("onRecordingStateNotification isStart: " + info.isStart + " uri: " + info.uri);
            String uri = info.uri + " ";
            if (info.isStart == true)
            {
                // mIsOtherUserRecorded is read by onRestRecordAuthResult to decide whether to
                // adjust the record button.
                mIsOtherUserRecorded = true;
                AdjustRecordBtnVisibility();
                StartRecordTimer();
                uri += (String)Application.Current.FindResource("recordStart");
            }
            else
            {
                mIsOtherUserRecorded = false;
                StopRecordTimer();
                // 此时停止动画
                AdjustRecordBtnVisibility();
                uri += (String)Application.Current.FindResource("recordStop");
            }

        }

        //设置开启录播状态       
        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            log.Info("onRecordingStateChanged isRecorded: " + info.isRecorded + " state: " + info.state + " reason: " + info.reason);
            // Only start and stop are handled; any other recording state is logged and ignored.
            switch (info.state)
            {
                case RecordingStateManaged.AV_STREAM_RECORD_START:
                    StartRecordTimer();
                    IsRecording = true;
                    AdjustRecordBtnVisibility();
                    break;
                case RecordingStateManaged.AV_STREAM_RECORD_STOP:
                    // On stop the elapsed-time text is cleared and the reason is shown in a hint.
                    Tb_RecordTimer_Text = string.Empty;
                    // 此时停止动画
                    StopRecordTimer();
                    IsRecording = false;
                    AdjustRecordBtnVisibility();
                    HintMessageShow(info.reason, Enums.MsgIncallShowState.MsgIncallShow);
                    break;
            }
        }

        //电子录像开关
        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            log.Info("onChargeStorageResult result: " + result + " available: " + chargeStorage.available);
            // Success starts recording only when storage is available; failure re-adjusts the
            // record button and shows a hint only for offline enterprise recording or lack of
            // storage.
            if (result == RestAPIResults.SUCCESS)
            {
                if (chargeStorage.available)
                {
                    RequestStartRecord();
                }
            }
            else
            {
                AdjustRecordBtnVisibility();
                if (result == RestAPIResults.EntRecordOffline)
                {
                    HintMessageShow("recordNotInEnterprise", Enums.MsgIncallShowState.MsgIncallShow);
                }
                else if (result == RestAPIResults.NoRemainingSpace)
                {
                    HintMessageShow("recordNoStorageSpace", Enums.MsgIncallShowState.MsgIncallShow);
                }
            }
        }

        // 呼叫后检测是否可录像
        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {      
            log.Info("onRecordAuthorResult result: " + result + " authorize: " + recordAuthor.authorize);
            // Permission is stored only when authorized and recording is shown in calls; a denied
            // result leaves any earlier permission in place, and the button is left alone while
            // another user is recording.
            if (recordAuthor.authorize == true && DataManager.GetInstance().ShowRecordInCall)
            {
                mRecordingUrl = recordAuthor.recordingUrl;
                mIsHasPermissionToRecord = true;
                if (mIsOtherUserRecorded == false)
                {
                    AdjustRecordBtnVisibility();
                }
            }
        }
    }
}
