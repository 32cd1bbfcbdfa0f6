/*
 * Drives the call-session window's centre area: window-state switching, tearing down a call,
 * placing video cells on the layout grid, caption labels, call and recording timers, screen-share
 * entries, hold display, default remote avatars and conference vote windows. Layout cells live in
 * mLayoutCellList keyed by name and are reused rather than destroyed: InitMaxLayoutCellResource
 * creates them, UpdateLayoutImageItem and AddLayoutCell place them in videoGrid, and
 * DeleteLayoutImageItem only hides them. onUpdateScreenList builds ScreenList, which
 * shareContentExecute then indexes into to start dual-stream sharing. Most work is handed to the
 * AppUIState, DataManager and NemoServiceFactory singletons, which hold the shared call index,
 * flags and sub-windows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using NemoClient.Controls;
using NemoClient.View;
using NemoClient.View.Utils;
using NemoFramework.Module.Log;
using NemoFramework.Service;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    partial class CallSessionViewModel
    {
        private void switch2MaxState()
        {
            // The state passes through Normal first so that Maximized is set as a new value even
            // when it was already the state, such as when leaving full screen.
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;
            // The three calls swap the maximize button's normal, hover and pressed images to the
            // restore set; switch2NormalState swaps them back.
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
            if (CallingPopWin != null)
            {
                // Centres the calling pop-up on the work area's right and bottom edges, e.g. Right
                // 1920 and ActualWidth 400 give Left = 960 - 200 = 760.
                CallingPopWin.Left = SystemParameters.WorkArea.Right / 2 - CallingPopWin.ActualWidth / 2;
                CallingPopWin.Top = SystemParameters.WorkArea.Bottom / 2 - CallingPopWin.ActualHeight / 2;
            }
            // Captions are repositioned for a non-full-screen parent; the full-screen path passes
            // true instead.
            UpdateLabelPosition(false);
        }

        private void switch2FullScreenState()
        {
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;

            // Unlike the maximized path, the maximize button's images are left unchanged here.
            UpdateLabelPosition(true);
        }

        private void switch2NormalState()
        {
            WindowState = WindowState.Normal;
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
            UpdateLabelPosition(false);
        }

        public void HideCallSessionToolbar()
        {
            // A row height of 0 collapses the bottom toolbar row; ShowCallSessionToolbar restores
            // it to 72.
            layoutBootomGrid.Height = new GridLength(0);
        }

        public void ShowCallSessionToolbar()
        {
            layoutBootomGrid.Height = new GridLength(72);
        }

        private void endCallExecute()
        {
            log.Info("endCall  State:" + State);
            // A failed or password-required call has no live call to drop, so it only returns to
            // eCallInit.
            if (CallSessionState.eCallFailure == State || CallSessionState.eCallRequirePassword == State)
            {
                State = CallSessionState.eCallInit;
            }
            else
            {
                // When isRejectCall is set, the incoming session is rejected by its own index and
                // remote URI rather than by AppUIState's current CallIndex.
                if (isRejectCall)
                {
                    if (!(DataManager.GetInstance().IncomingCallSession == null))
                    {
                        AppUIState.getIntance().RejectCall(DataManager.GetInstance().IncomingCallSession.mCallIndex, DataManager.GetInstance().IncomingCallSession.mCallInfoManaged.remoteURI);
                    }
                    else
                    {
                        log.Info("endCall IncommingCallsession is null ");                       
                    }
                }
                else
                {
                    // A CallIndex of -1 marks no active call. With a valid index the call is
                    // rejected and the state moves to eDropping; with none it goes straight back
                    // to eCallInit.
                    if (AppUIState.getIntance().CallIndex != -1)
                    {
                        AppUIState.getIntance().RejectCall(AppUIState.getIntance().CallIndex, string.Empty);
                        State = CallSessionState.eDropping;
                    }
                    else
                    {
                        log.Warn("endCall invalid callIndex ");
                        State = CallSessionState.eCallInit;
                    }                    
                }
            }
            // From here on, cleanup runs on every path. In-call mute flags are cleared and every
            // call-related sub-window is closed before the call window itself.
            DataManager.GetInstance().InCallMicMute = false;
            DataManager.GetInstance().InCallVideoMute = false;
            AppUIState.getIntance().CloseWhiteboardWindow();
            AppUIState.getIntance().CloseCallStatisticWindow();
            AppUIState.getIntance().CloseSettingWindow();
            AppUIState.getIntance().CloseSharingCameraSettingWindow();
            AppUIState.getIntance().CloseShareMediaWindow();
            AppUIState.getIntance().CloseMeetingManagerWindow();
            AppUIState.getIntance().CloseContentRecvWindow();
            AppUIState.getIntance().CloseContentSendWindow();
            AppUIState.getIntance().CloseCallSessionWindow();
            // An anonymous session ends in logout. Otherwise the main control window is reopened.
            if (AppUIState.getIntance().mAnonymousLogin)
            {
                AppUIState.getIntance().Logout();
            }
            else
                AppUIState.getIntance().OpenMainControlWindow();
            // The camera is stopped and the speaker is unmuted. The microphone is unmuted only if
            // DataManager still holds an active session to give the call index.
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.eVCM_Direct_Show);
            NemoServiceFactory.getNemoService().SetSpeakerMute(false);
            if (DataManager.GetInstance().ActiveCallSession != null)
            {
                NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, false);
            }
            // Meeting flags are cleared last so the next call starts with no participant count.
            AppUIState.getIntance().IsMeeting = false;
            DataManager.GetInstance().MeetingPeopleNumber = string.Empty;       
        }

        public void onIncommingCallReject()
        {
            log.Info("callsession incoming reject");
        }

        public void onIncommingCall()
        {
            // An incoming call that arrives while the meeting manager window is active closes the
            // incoming-call window.
            // The window is looked for, not taken from AppUIState's getter, which would make one.
            if (Application.Current.Windows.OfType<MeetingManagerWindow>().Any(w => w.IsActive))
            {
                AppUIState.getIntance().CloseIncomingCallWindow();
            }
            
            // Nothing else is done until srcWin exists, so the microphone, camera and volume
            // actions only run once the window source is set.
            if (null == srcWin)
                return;

            Action_UnMuteMic();
            Action_OpenCamera();
            Action_openVolumeBtn_click();
        }

        /**
         * 压缩 上传AEDumper文件
         * */
        private void UploadAEDumperData()
        {
            try
            {
                // An open upload pop-up means an upload is already running, so a second one is
                // skipped and only logged.
                if (!AppUIState.getIntance().PopUploadUC.IsOpen)
                {
                    // The old upload folder is removed first because Directory.Move throws when
                    // the destination already exists.
                    if (Directory.Exists(DataManager.GetInstance().AEDumperUploadPath))
                    {
                        Directory.Delete(DataManager.GetInstance().AEDumperUploadPath, true);
                    }
                    // The saved dump folder is moved into the upload path. Then the whole
                    // AEDumperPath tree is deleted and the upload is started from the moved copy.
                    Directory.Move(DataManager.GetInstance().AEDumperSavePath, DataManager.GetInstance().AEDumperUploadPath);                    
                    Directory.Delete(DataManager.GetInstance().AEDumperPath, true);
                    NemoServiceFactory.getNemoService().restUploadAudioEnhancement(DataManager.GetInstance().AEDumperUploadPath, LogType.AE_RESULT.ToString());
                    // The progress text and the pop-up on the main control window both show the
                    // PrepareZipLog resource while the upload runs.
                    DataManager.GetInstance().LogUploadProgress = (string)Application.Current.FindResource("PrepareZipLog");
                    AppUIState.getIntance().PopUploadUC.SetParameter(Application.Current.FindResource("PrepareZipLog").ToString(), AppUIState.getIntance().MainControlWindow, 250, 6 * 1000, null, 14, 0.8);
                }
                else
                {
                    log.Warn("UploadAEDumperData, running upload AEdumper.");
                }
            }catch(Exception e)
            {
                log.Error("UploadAEDumperData, e: " + e);
            }
        }

        
        private void CallSessionWindow_SourceInitialized(object sender, EventArgs e)
        {
            // The caption label needs the window's source, so it is built here with zero size,
            // centred; UpdateLabelPosition places it later.
            mCaptionVideoLabel = new VideoLabel(srcWin);
            mCaptionVideoLabel.SetPosition(0, 0, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center);
        }

        public void shareContentExecute(int index)
        {
            log.Info("shareContentExecute callIndex: " + AppUIState.getIntance().CallIndex + ", screen count: " + ScreenList.Count + ",index: " + index);

            // Sharing needs a live call (CallIndex not -1) and an index from 0 to Count - 2. With
            // four entries, for example, indexes 0 to 2 pass and the last entry of ScreenList is
            // never accepted here.
            if (-1 != AppUIState.getIntance().CallIndex && index < ScreenList.Count - 1 && index >= 0)
            {
                // The entry's rectangle and name select the captured screen area before the stream
                // starts.
                System.Drawing.Rectangle rc = ScreenList.ElementAt(index).rect;
                AppUIState.getIntance().setContentSharingScreen(ScreenList.ElementAt(index).name);
                NemoServiceFactory.getNemoService().setSeleteScreenRect(rc);
                AppUIState.getIntance().UIDualStreamSharingType = UIDualStreamSharingType.Screen;
                DualStreamModeManaged dualStreamMode = DualStreamModeManaged.eDSM_Screen;
                // With content audio enabled, the screen stream also carries audio
                // (eDSM_ScreenAudio); otherwise it is video only.
                if (AppUIState.getIntance().EnableContentAudio)
                    dualStreamMode = DualStreamModeManaged.eDSM_ScreenAudio;
                NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, dualStreamMode, DualStreamTypeManaged.eDST_Meeting_Rate);
            }
            else
            {
                log.Warn("endCall invalid AppState.getIntance().CallIndex ");
            }
        }

        /// <summary>
        /// Draw default camera video after enter chat UI
        /// </summary>
        private void drawDefaultCameraVideoLayout()
        {
            string cameraKey = "cameraCellName";
            log.Info("---video elemt--- DrawDefaultCameraVideoLayout");
            LayoutCell cell = null;
            // The camera always uses the key "cameraCellName"; UpdateLayoutImageItem resets its
            // pid to 0 by this key.
            cell = GetBorderFromList(cameraKey);
            // With no layout areas yet, the grid is set to a 16:9 ratio and one area covering rows
            // and columns 0 to 24 is added, so the camera fills the whole grid.
            if (mlayoutAreaList.Count <= 0)
            {
                UpdateVideoGridLayout((float)16.0 / 9);
                LayoutElemArea area;
                area = new LayoutElemArea(0, 0, 24, 24);
                mlayoutAreaList.Add(area);
            }

            // The camera cell always goes into the first layout area, whatever other areas exist.
            UpdateLayoutImageItem(cell, cameraKey, mlayoutAreaList[0]);

            FrameworkElement cameraElem = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.eVCM_Direct_Show);
            // Any mode other than NormalWindow counts as full screen for the preview cell.
            bool isFullScreen = (WindowShowMode != WindowMode.NormalWindow);
            cell.UpdateLocalPreview(cameraElem, AppUIState.getIntance().DisplayName, mAudioMuteState, mVideoMuteState, true, isFullScreen);
        }

        private void RmvCellParentRef(LayoutCell cell)
        {
            // A WPF element can have only one parent, so a cell still held by another grid is
            // detached before AddLayoutCell puts it into videoGrid. A cell already in videoGrid is
            // left where it is.
            if (cell.Parent != null && cell.Parent != videoGrid)
            {
                (cell.Parent as Grid)?.Children.Remove(cell);                
            }
        }

        /// <summary>
        /// update media element position
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="imgName"></param>
        /// <param name="elemArea"></param>
        private void UpdateLayoutImageItem(LayoutCell cell, string imgName, LayoutElemArea elemArea)
        {
            // Order matters: the cell is made visible and positioned, then detached from any
            // foreign grid, then registered under imgName.
            UpdateUIElementArea(cell, elemArea);

            RmvCellParentRef(cell);

            if (imgName.Equals("cameraCellName"))
            {
                cell.pid = 0;
            }

            AddLayoutCell(imgName, cell);
        }
                

        /// <summary>
        /// The first call creates the cells and later calls only re-attach the click handler, so
        /// the cell count stays at MAX_LAYOUT_CELL.
        /// </summary>
        private void InitMaxLayoutCellResource()
        {
            if(mLayoutCellList.Count > 0)
            {
                foreach(var pair in mLayoutCellList)
                {
                    // Passing true as handledEventsToo makes the handler run even when a child has
                    // already handled the mouse-down.
                    pair.Value.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(LayoutBorderMouseUp), true);                    
                }
                return;
            }

            // The images every cell shares: the mute icon, the round head of a cell without video
            // and the background behind it.
            LayoutCell.MicMuteImage = (BitmapImage)Application.Current.FindResource("imgMicMute");
            // These images are static on LayoutCell, so setting them once here covers every cell.
            LayoutCell.DefaultRoundHeadImage = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            LayoutCell.LayoutCellBgImage = (BitmapImage)Application.Current.FindResource("imgLayoutCellBg");
            for (int i = 0; i < MAX_LAYOUT_CELL; i++)
            {
                LayoutCell cell = new LayoutCell();
                cell.Name = "borderIndex" + i;
                cell.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(LayoutBorderMouseUp), true);
                string key = string.Empty;
                // Cell 0 is the local camera, keyed "cameraCellName" with pid 0. Cell i is keyed
                // "videoCell" + (i - 1), so i = 1 becomes "videoCell0".
                if (i == 0)
                {                    
                    key = "cameraCellName";
                    cell.pid = 0;
                }
                else
                {                    
                    key = "videoCell" + (i - 1);
                }
                AddLayoutCell(key, cell);
            }
        }

        /// <summary>
        /// Each key maps to one cell. Replacing a key's cell detaches and disposes the old one, and
        /// re-adding the same cell does nothing to the map.
        /// </summary>
        private void AddLayoutCell(string key, LayoutCell cell)
        {
            // The grid check runs before the map check, so even a cell already stored under this
            // key is put back into videoGrid if it was missing.
            if(videoGrid != null)
            {
                if (!videoGrid.Children.Contains(cell))
                {
                    videoGrid.Children.Add(cell);
                }
            }
            
            if (mLayoutCellList.ContainsKey(key))
            {
                // The same cell under the same key must not be disposed, so the method returns
                // here.
                if(mLayoutCellList[key] == cell)
                {
                    return ;
                }
                if(mLayoutCellList[key] != null)
                {
                    // The old cell is taken out of its grid before Dispose so no disposed element
                    // stays in the visual tree.
                    if (mLayoutCellList[key].Parent != null)
                    {
                        (mLayoutCellList[key].Parent as Grid).Children.Remove(mLayoutCellList[key]);                            
                    }
                    mLayoutCellList[key].Dispose();
                }                
            }
            mLayoutCellList[key] = cell;
        }

        /// <summary>
        /// 更新字幕位置。
        /// </summary>
        /// <param name="parentIsInFullScreen">字幕所在窗口是否是全屏状态，是则为true，否则为false。</param>
        private void UpdateLabelPosition(bool parentIsInFullScreen)
        {
            log.Debug("UpdateLabelPosition");
            // Work is queued at Render priority on the window's dispatcher, so labels are placed
            // after the pending layout of the state change rather than at once.
            srcWin.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new Action(() =>
                {
                    // The lock on mVideoLabList keeps the label dictionary from changing while it
                    // is walked. Null entries and a missing caption label are skipped.
                    lock (mVideoLabList)
                    {
                        log.Debug("UpdateLabelPosition0");
                        if (mCaptionVideoLabel != null)
                        {
                            mCaptionVideoLabel.SetParentFullScreenState(parentIsInFullScreen);
                            mCaptionVideoLabel.UpdatePosition();
                        }
                        foreach (KeyValuePair<String, VideoLabel> item in mVideoLabList)
                        {
                            if (item.Value != null)
                            {
                                item.Value.SetParentFullScreenState(parentIsInFullScreen);
                                item.Value.UpdatePosition();
                            }
                        }
                    }
                }));
        }

        private void DeleteLayoutImageItem(string elemName)
        {
            LayoutCell cell = null;
            // An unknown name leaves cell null, and the call does nothing.
            mLayoutCellList.TryGetValue(elemName, out cell);

            if (cell != null)
            {
                log.Info("---video elemt--- DeleteLayoutImageItem elemtNam: " + elemName);
                // The cell stays in mLayoutCellList and in videoGrid; it is only hidden, so a
                // later UpdateLayoutImageItem can show it again.
                if (videoGrid != null && videoGrid.Children.Contains(cell))
                {
                    HideLayoutCell(cell);
                }
            }
        }

        /**
         * Just hide the cell.
         * Cache the cell for reuse.
         * */
        private void HideLayoutCell(LayoutCell c)
        {
            // Clearing Child frees the video element for use elsewhere; the cell is parked at row
            // 0, column 0 with a 1x1 span.
            c.Child = null;
            c.Visibility = Visibility.Hidden;
            c.UpdateCellPosition(0, 0, 1, 1);
        }

        private void UpdateUIElementArea(LayoutCell cell, LayoutElemArea elemArea)
        {
            // The cell is made visible before positioning. If UpdateCellPosition throws, the error
            // is only logged and the cell stays visible at its earlier position.
            cell.Visibility = System.Windows.Visibility.Visible;
            try
            {
                cell.UpdateCellPosition(elemArea.row, elemArea.column, elemArea.rSpan, elemArea.cSpan);
            }
            catch (Exception e)
            {
                log.Error("UpdateUIElementArea, e: " + e);
            }
        }

        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            // Runs on each timer tick and marshals to the UI thread because Tb_Timer_Text is a
            // bound property.
            AppUtils.RunOnUIThread(
            delegate
            {
                String timerInfo = string.Empty;
                // The counter is a number of seconds. For 3725: hours = 3725 / 3600 = 1, giving
                // "1:". The DateTime is 01:02:05, so "mm:ss" gives "02:05", for "1:02:05" in
                // total. Under an hour only "mm:ss" is shown, e.g. 59 gives "00:59".
                DateTime timeDt = new DateTime(mTimerCounter * TimeSpan.TicksPerSecond);
                if (mTimerCounter >= 3600)
                {
                    timerInfo = (mTimerCounter / 3600) + ":";
                }
                timerInfo = timerInfo + timeDt.ToString("mm:ss");
                Tb_Timer_Text = timerInfo;
                // The counter is shown before it is incremented, so the first tick shows its
                // starting value.
                mTimerCounter++;

                // The AI-parameter expiry check piggybacks on this once-per-tick callback.
                DataManager.GetInstance().CheckAiParamExpire();
            });

        }

        private void videoLabelUpdateEvent(object sender, EventArgs e)
        {

        }

        private void RecordTimerEvent(object sender, EventArgs e)
        {
            AppUtils.RunOnUIThread(
            delegate
            {
                // Uses the same seconds-to-text rule as DateAndTimerEvent, e.g. 3725 gives
                // "1:02:05".
                String timerInfo = string.Empty;
                DateTime timeDt = new DateTime(mRecordTimerCounter * TimeSpan.TicksPerSecond);
                if (mRecordTimerCounter >= 3600)
                {
                    timerInfo = (mRecordTimerCounter / 3600) + ":";
                }
                timerInfo = timerInfo + timeDt.ToString("mm:ss");
                // When another user is recording, only the recording label is shown, with no
                // elapsed time; the counter still advances either way.
                if (mIsOtherUserRecorded)
                {
                    Tb_RecordTimer_Text = string.Format("{0} ", recording);
                }
                else
                {
                    Tb_RecordTimer_Text = string.Format("{0} ", recording) + timerInfo;
                }
                mRecordTimerCounter++;
            });
        }

        private void initRecordTimer()
        {
            // The timer is built with a one-second interval but not started here; whoever starts
            // recording must call Start. DispatcherTimer ticks on the dispatcher thread.
            mRecordTimer = new System.Windows.Threading.DispatcherTimer();
            mRecordTimer.Tick += new EventHandler(RecordTimerEvent);
            mRecordTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }

        private void InitNemoLiveWeb()
        {
            // The overlay is always created over bdNemoLive, but only shown when a URL can be
            // built.
            mWebBrowserOverlay = new WebBrowserOverlay(bdNemoLive);
            string url = GetNemoLiveUrl();
            if(url.Length != 0)
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }           
        }

        private string GetNemoLiveUrl()
        {
            // Both LiveInfoQuery and liveInfoUrl must be non-empty, or the result is empty and
            // InitNemoLiveWeb shows nothing.
            if (AppUIState.getIntance().LiveInfoQuery.Length != 0 && AppUIState.getIntance().Html5Urls.liveInfoUrl.Length != 0)
            {
                System.Random rd = new Random();
                // Random.Next's upper bound is exclusive, so the number is 1000 to 9998. It makes
                // each built URL differ from the previous one.
                int rdNumber = rd.Next(1000, 9999);
                String randomStr = string.Format("&random={0}&locale={1}&userInEnterprise={2}", rdNumber, AppUtils.sH5Locale, AppUIState.getIntance().UserInEnterprise);
                // liveInfoUrl is used as a format string with LiveInfoQuery filling {0}. The
                // random, locale and userInEnterprise parameters are appended after it, starting
                // with '&'.
                return string.Format(AppUIState.getIntance().Html5Urls.liveInfoUrl, AppUIState.getIntance().LiveInfoQuery) + randomStr;
            }
            return string.Empty;
        }

        /// <summary>
        /// open board window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void openBoard(object sender, RoutedEventArgs e)
        {
            // The "more" pop-up is closed before the DTMF board opens so the two don't overlap.
            pop_more.IsOpen = false;
            AppUIState.getIntance().OpenDTMFBoardWindow();
        }

        #region Meeting Operations

        /**
         * update share list
         * 
         */
        public void dealWithScreenList(ObservableCollection<ScreenInfo> screenList)
        {

            // App visibility is only adjusted for a chairman-mode conference. Otherwise the list
            // and buttons are left as they are.
            if (mConfInfo == null || !mConfInfo.isChairmanMode)
            {
                return;
            }

            bool bOpenContent = false;
            bool bOpenGseWB = false;


            // Categories 0, 2, 3 and 4 follow the content flag: "hide" when content is disabled,
            // empty string to show.
            if (mConfInfo.contentIsDisabled)
            {
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped info in AppList)
                    { 
                        if (info.category == 0 || info.category == 2 || info.category == 3 || info.category == 4)
                        {
                            info.IsVisible = "hide";
                        }
                    }
                }
            }
            else
            {
                bOpenContent = true;
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped info in AppList)
                    {
                        if (info.category == 0 || info.category == 2 || info.category == 3 || info.category == 4)
                        {
                            info.IsVisible = "";
                        }
                    }
                }
            }
            // Category 1 follows the whiteboard flag in the same way.
            if (mConfInfo.whiteboardIsDisabled)
            {
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped info in AppList)
                    {
                        if (info.category == 1)
                        {
                            info.IsVisible = "hide";
                        }
                    }
                }
            }
            else
            {
                bOpenGseWB = true;
                if (AppList?.Count > 0)
                {
                    foreach (AppInfoManagedWrapped info in AppList)
                    {
                        if (info.category == 1)
                        {
                            info.IsVisible = "";
                        }
                    }
                }
            }

            // Exactly one content button ends up visible: the normal one if content or whiteboard
            // is allowed, the forbidden one only when both are disabled.
            ContentNormalBtnVisible = Visibility.Collapsed;
            ContentForbiddenBtnVisible = Visibility.Collapsed;
            if (bOpenContent || bOpenGseWB)
            {
                ContentNormalBtnVisible = Visibility.Visible;
            }
            else
            {
                ContentForbiddenBtnVisible = Visibility.Visible;
            }

        }

        public void onUpdateScreenList(Dictionary<string,
          System.Drawing.Rectangle> scs)
        {
            // The list is rebuilt from scratch: one entry per screen in dictionary order, then
            // media file sharing, then camera sharing, then the whiteboard if enabled. With two
            // screens and no whiteboard it holds four entries.
            ScreenList.Clear();
            foreach (KeyValuePair<string, System.Drawing.Rectangle> screen
              in scs)
            {
                var sreenInfo = new ScreenInfo();
                sreenInfo.Tag = MoreOptionTag.SHARE_DOC;
                sreenInfo.name = screen.Key;
                sreenInfo.rect = screen.Value;
                sreenInfo.IsOriginal = "1";
                ScreenList.Add(sreenInfo);
            }


            var mediaInfo = new ScreenInfo();
            mediaInfo.IsOriginal = "1";
            mediaInfo.name = (string)Application.Current.FindResource("MEDIA_SHARING_FILE");
            mediaInfo.Tag = MoreOptionTag.SHARE_MEDIA;
            ScreenList.Add(mediaInfo);

            var cameraShareInfo = new ScreenInfo();
            cameraShareInfo.IsOriginal = "1";
            cameraShareInfo.name = (string)Application.Current.FindResource("OTHER_SHARING_VIDEO");
            cameraShareInfo.Tag = MoreOptionTag.SHARE_CAMERA;
            ScreenList.Add(cameraShareInfo);
            // The whiteboard entry needs both the client config switch and DataManager's
            // ShowWhiteboard; it is the only entry added without IsOriginal set.
            if (DataManager.GetInstance().ClientConfigs.enableWhiteboard && DataManager.GetInstance().ShowWhiteboard)
            {
                var whiteboardInfo = new ScreenInfo();
                whiteboardInfo.Tag = MoreOptionTag.SHARE_WHITEBOARD;
                whiteboardInfo.name = (string)Application.Current.FindResource("WHITE_BOARD");
                ScreenList.Add(whiteboardInfo);
            }
        }
        #endregion //Meeting Operation

        #region anonymous calling
        public bool reset(string disconnectReason)
        {
            // The call index is cleared first, so any later call-index check sees no active call.
            AppUIState.getIntance().CallIndex = -1;
            log.Info("reset disconnect reason: " + disconnectReason + " State: " + State);

            CloseCallingPopWin();

            // Only a call that was dialing or connected shows an error and moves to a failure
            // state; returning false tells the caller the failure screen is now shown. Any other
            // state returns true with State unchanged.
            if (State == CallSessionState.eCalling || State == CallSessionState.eCallConnected)
            {
                string showStr = string.Empty;
                try
                {
                    // The disconnect reason is used as a resource key; a missing key throws
                    // ResourceReferenceKeyNotFoundException and falls back to DefaultErrorTip.
                    showStr = (string)Application.Current.FindResource(disconnectReason);
                }
                catch (System.Windows.ResourceReferenceKeyNotFoundException e)
                {
                    log.Error("reset Resource: " + disconnectReason + " Not Found, Use Default" + e);
                    showStr = (string)Application.Current.FindResource("DefaultErrorTip");
                }
                ErrorString = showStr;

                // These balance, session-limit and permission reasons select eCallLongInfoFailure;
                // every other reason selects eCallFailure.
                if ((null != disconnectReason) && (disconnectReason.Equals("PSTN_CONF_CALL") || disconnectReason.Equals("PSTN_EN_CONF_LOW_BALANCE") ||
                  disconnectReason.Equals("PSTN_OFFICE_NEMO_LOW_BALANCE") || disconnectReason.Equals("PSTN_OFFICE_NEMO_UNSUPPORT_DISTRICT") || disconnectReason.Equals("PSTN_EN_NEMO_LOW_BALANCE")
                  || disconnectReason.Equals("OFFICE_NEMO_SESSION_EXCEED") || disconnectReason.Equals("CONF_SESSION_EXCEED") || disconnectReason.Equals("NORMAL_CONF_SESSION_EXCEED")
                  || disconnectReason.Equals("LARGE_CONF_SESSION_EXCEED") || disconnectReason.Equals("EN_NEMO_SESSION_EXCEED_LOW_BALANCE") || disconnectReason.Equals("EN_CONF_SESSION_EXCEED_LOW_BALANCE")
                  || disconnectReason.Equals("NORMAL_OFFICE_NEMO_SESSION_EXCEED") || disconnectReason.Equals("CONF_SESSION_EXCEED_LIMIT_TIME") || disconnectReason.Equals("NORMAL_EN_NEMO_SESSION_EXCEED")
                  || disconnectReason.Equals("NEN_NORMAL_CONF_SESSION_EXCEED") || disconnectReason.Equals("NOT_ALLOW_CONFERENCE_ANONYMOUS_CALL") || disconnectReason.Equals("NOT_ALLOW_CONFERENCE_CALL")
                  || disconnectReason.Equals("NOT_ALLOW_INVITE_EXTERNAL_CALL") || disconnectReason.Equals("NOT_ALLOW_CONFERENCE_EXTERNAL_CALL") || disconnectReason.Equals("EN_CONFERENCE_NO_BALANCE")))
                    State = CallSessionState.eCallLongInfoFailure;
                else
                    State = CallSessionState.eCallFailure;

                return false;
            }
            return true;
        }

        private void CloseCallingPopWin()
        {
            // A pop-up that exists but is not visible is neither closed nor cleared.
            if (CallingPopWin != null && CallingPopWin.IsVisible)
            {
                if (OutgoingCallBd != null)
                {
                    // The outgoing-call content is detached before Close so the child element can
                    // be hosted again elsewhere.
                    OutgoingCallBd.Child = null;
                }
                CallingPopWin.Close();
                CallingPopWin = null;
            }
        }
        #endregion //anonymous calling

        #region Hold
        /// <summary>
        /// mWaitRestartDualStream is a one-shot flag: it is cleared before restarting, so one
        /// pending restart leads to one dualStreamStart call. The result says whether a restart was
        /// issued.
        /// </summary>
        public bool CheckRestartDualStream()
        {
            if (mWaitRestartDualStream)
            {
                mWaitRestartDualStream = false;
                // The restart reuses the stored DualStreamMode, so the content type in use before
                // is kept.
                NemoServiceFactory.getNemoService().dualStreamStart(AppUIState.getIntance().CallIndex, AppUIState.getIntance().DualStreamMode, DualStreamTypeManaged.eDST_Meeting_Rate);
                return true;
            }
            return false;
        }

        public void onHoldMedia(int callIndex, bool onHold)
        {
            // The hold flag is stored first because the small-video callback below reads
            // mIsOnholdState.
            mIsOnholdState = onHold;
            AppUIState.getIntance().CloseWhiteboardWindow();

            if (onHold)
            {
                // On hold, the call content is hidden behind the hold grid, an enabled FECC window
                // is closed and the video layout is cleared.
                CallSessionContent.Visibility = Visibility.Hidden;
                OnholdGrid.Visibility = Visibility.Visible;
                if (AppUIState.getIntance().FECCWindow.IsEnabled)
                {
                    AppUIState.getIntance().FECCWindow.Close();
                }
                this.ClearLayout();
                var userProf = AppUIState.getIntance().UserProfile;
                if (userProf != null)
                {
                    // The hold screen shows the user's profile picture. Without a profile, neither
                    // the image nor the small-video callback is updated.
                    this.SetHoldHeaderImage(userProf.profilePicture);

                    if (WindowShowMode != WindowMode.NormalWindow)
                    {
                        updateSmallVideo?.Invoke(null, mIsOnholdState);
                    }
                }
            }
            else
            {
                // On resume, required streams are requested again and the current layout is
                // reapplied to rebuild the cleared cells.
                CallSessionContent.Visibility = Visibility.Visible;
                OnholdGrid.Visibility = Visibility.Hidden;
                this.mCustomLayoutMgr.UpdateRequiredStream();
                this.onVideoLayoutChanged(AppUIState.getIntance().LayoutInfo);
            }
        }

        public void SetHoldHeaderImage(string avtUrl)
        {
            // A null or empty URL leaves holdStateIconImg unchanged.
            if (avtUrl != null && avtUrl.Length > 0)
            {
                BitmapImage reslt = PortraitMgr.getInstance().getPortait(avtUrl, new Action<string, string>(onUserIamgeDownloadCompleted), true);
                // A ready, non-default portrait is used at once. Otherwise
                // onUserIamgeDownloadCompleted sets the image when the download finishes.
                if (!PortraitMgr.getInstance().isDefaultUserImage(reslt))
                {
                    this.holdStateIconImg = reslt;
                }
            }
        }

        private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            // The download callback may come off the UI thread, so decoding and the bound property
            // update are posted to the application dispatcher.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.holdStateIconImg = decodeImage(localFileName);
            }));
        }

        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage image = null;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                // The local file name must be an absolute path because the Uri is built with
                // UriKind.Absolute.
                image.UriSource = new Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception e)
            {
                //failed to decode that downloaded jpg. in civilize case.
                log.Warn("fail to decode image after download " + fileName, e);
                // Any decode failure falls back to the default contact image, so the method
                // returns a non-null image when the resource exists.
                image = (BitmapImage)Application.Current.FindResource("imageDefaulContact");
            }
            return image;
        }


        public void SetDefaultRemoteHeaderImage(EDeviceType type = EDeviceType.EDTAPP)
        {
            // Each device type maps to its large default avatar resource. EDTAPP and unknown types
            // both use imgDefaultContactBig.
            switch (type)
            {
                case EDeviceType.EDTNemo:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultNEBig");
                        break;
                    }
                case EDeviceType.EDTCloudMeetingRoom:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCloudBig");
                        break;
                    }
                case EDeviceType.EDTGroup:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultGroupBig");
                        break;
                    }
                case EDeviceType.EDTH323:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultH323Big");
                        break;
                    }
                case EDeviceType.EDTBRUCE:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultMEBig");
                        break;
                    }
                case EDeviceType.EDTTVBOX:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCEBig");
                        break;
                    }
                case EDeviceType.EDTAPP:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
                        break;
                    }
                default:
                    {
                        RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
                        break;
                    }
            }
        }

        public void SetDefaultRemoteHeaderImage(string numberType = "APP")
        {
            // String form of the mapping above: "CONFERENCE" matches the cloud image and the
            // comparison is case-sensitive, so unmatched text uses the contact image.
            if ("NEMO".Equals(numberType))
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultNEBig");
            }
            else if ("CONFERENCE".Equals(numberType))
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCloudBig");
            }
            else if ("H323".Equals(numberType))
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultH323Big");
            }
            else if ("BRUCE".Equals(numberType))
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultMEBig");
            }
            else if ("TVBOX".Equals(numberType))
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultCEBig");
            }
            else if ("APP".Equals(numberType))
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
            }
            else
            {
                RemoteHeaderImage = (BitmapImage)Application.Current.FindResource("imgDefaultContactBig");
            }
        }
        #endregion Hold

        public void ClearContentFrame()
        {
            // Clearing ContentImage drops the last shown content frame.
            ContentImage = null;
        }

        #region Conference vote
        public bool IsCurrentConference(string conferenceNo)
        {
            log.Info("get in IsCurrentConference, conferenceNo=" + conferenceNo);
            // With no current call info every conference number is treated as current, so vote
            // events are not filtered out.
            if (this.mCurrentCallInfo == null)
            {
                return true;
            }

            // String.Equals here is an ordinal, case-sensitive match of the call URL against the
            // conference number.
            if (!this.mCurrentCallInfo.callUrl.Equals(conferenceNo))
            {
                return false;
            }

            return true;
        }

        public void StartVote(NemoFramework.Module.RestAPI.ConfMgmtVoteSignature vo)
        {
            if (!IsCurrentConference(vo.conferenceNo))
                return;



            // Normal and register votes need no window. Enroll reopens the registration window and
            // answer reopens the quiz tip window, each given vo; other vote types are ignored.
            switch (vo.voteType)
            {
                case (int)WinXYSDK.EVoteType.eVT_normal:
                    break;
                case (int)WinXYSDK.EVoteType.eVT_register:
                    break;
                case (int)WinXYSDK.EVoteType.eVT_enroll:
                    {
                        // Closing first means the window opened next is fresh rather than an
                        // earlier one still showing.
                        AppUIState.getIntance().CloseRegistrationWindow();
                        AppUIState.getIntance().OpenRegistrationWindow();
                        AppUIState.getIntance().RegistrationWindow.SetVo(vo);
                        break;
                    }
                case (int)WinXYSDK.EVoteType.eVT_answer:
                    {
                        // Both quiz windows are closed before the tip opens, so only the tip
                        // window is left for this vote.
                        AppUIState.getIntance().CloseQuizTipWindow();
                        AppUIState.getIntance().CloseQuizWindow();
                        AppUIState.getIntance().OpenQuizTipWindow();
                        AppUIState.getIntance().QuizTipWindow.SetVo(vo);
                        break;
                    }
            }
        }
        public void StopVote(NemoFramework.Module.RestAPI.ConfMgmtVoteSignature vo)
        {
            try
            {
                // Uses the same conference filter and window sequence as StartVote, but inside a
                // try, so any failure is only logged.
                if (!IsCurrentConference(vo.conferenceNo))
                    return;
                switch (vo.voteType)
                {
                    case (int)WinXYSDK.EVoteType.eVT_normal:
                        break;
                    case (int)WinXYSDK.EVoteType.eVT_register:
                        break;
                    case (int)WinXYSDK.EVoteType.eVT_enroll:
                        {
                            AppUIState.getIntance().CloseRegistrationWindow();
                            AppUIState.getIntance().OpenRegistrationWindow();
                            AppUIState.getIntance().RegistrationWindow.SetVo(vo);
                            break;
                        }
                    case (int)WinXYSDK.EVoteType.eVT_answer:
                        {
                            AppUIState.getIntance().CloseQuizTipWindow();
                            AppUIState.getIntance().CloseQuizWindow();
                            AppUIState.getIntance().OpenQuizTipWindow();
                            AppUIState.getIntance().QuizTipWindow.SetVo(vo);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        public void VoteSignatureUser(NemoFramework.Module.RestAPI.ConfMgmtVoteSignatureUser user)
        {
            // A signature update for another conference is ignored. Otherwise the quiz windows are
            // reset and the tip window gets the user record.
            if (!IsCurrentConference(user.conferenceNo))
                return;

            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseQuizWindow();
            AppUIState.getIntance().OpenQuizTipWindow();
            AppUIState.getIntance().QuizTipWindow.SetVo(user);
        }
        #endregion
    }
}
