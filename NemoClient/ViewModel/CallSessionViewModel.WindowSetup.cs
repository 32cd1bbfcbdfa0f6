/*
 * Drives the call session window from its view model: button and mouse commands, window events,
 * the AI face overlay windows, a native hook that sizes the window when maximized, and setup
 * helpers run when the session opens. Each command is built lazily and cached in a backing field,
 * so bindings get the same instance on every read. Face overlays flow from UpdateAiUserInfo into
 * UpdateFacePopWin. That method sorts windows among three shared collections: the current shown
 * list, the caller's previous list and the hidden pool mCurHideAiDisplayPop. Windows in the hidden
 * pool are reused before new ones are created. Window-move and resize handlers keep the popup, the
 * calling window and the FECC window placed relative to srcWin.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using GalaSoft.MvvmLight.Command;
using UICommons.Base;
using WinXYSDK;
using NemoClient.View;
using NemoClient.View.Utils;

#region button operation
namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        #region Hands down
        /// <summary>
        /// Puts the speaking controls back to the hands-up state, then sends a hands-down request
        /// for the current meeting id. The buttons change before the request, whatever the service
        /// does with it.
        /// </summary>
        public void Action_HandsDownCmd()
        {
            EndSpeakerBtn.Visibility = Visibility.Collapsed;
            HandsDownBtn.Visibility = Visibility.Collapsed;
            HandsUpBtn.Visibility = Visibility.Visible;
            NemoFramework.Service.NemoServiceFactory.getNemoService().restHandsdown(AppUIState.getIntance().CallMeetingId);
        }
        #endregion

        #region stop speacker
        public ICommand EndSpeakerBtn_Click
        {
            get
            {
                return endSpeakerBtn_Click ?? (endSpeakerBtn_Click = new GalaSoft.MvvmLight.Command.RelayCommand(Action_EndSpeakerBtn_Click));
            }
        }

        /// <summary>
        /// Does the same button reset as hands-down. When a call is active, it also mutes that
        /// call's microphone before telling the service that speaking has ended. With no active
        /// call session, only the end-speaking request is sent.
        /// </summary>
        void Action_EndSpeakerBtn_Click()
        {
            EndSpeakerBtn.Visibility = Visibility.Collapsed;
            HandsDownBtn.Visibility = Visibility.Collapsed;
            HandsUpBtn.Visibility = Visibility.Visible;

            if (null != DataManager.GetInstance().ActiveCallSession)
            {
                NemoFramework.Service.NemoServiceFactory.getNemoService().SetMicMute(DataManager.GetInstance().ActiveCallSession.mCallIndex, true);
            }

            NemoFramework.Service.NemoServiceFactory.getNemoService().restEndSpeaking(AppUIState.getIntance().CallMeetingId);
        }
        #endregion

        #region 验证呼叫密码
        public ICommand ValidatePassword
        {
            get { return validatePassword ?? (validatePassword = new GalaSoft.MvvmLight.Command.RelayCommand(ValidateCalleePassword)); }
        }

        /// <summary>
        /// Clears PasswordError before the request, so an earlier failure stops showing while the
        /// new check runs. An empty password sends nothing.
        /// </summary>
        private void ValidateCalleePassword()
        {
            PasswordError = false;
            if (Password.Length > 0)
            {
                string pwd = Password.Replace("\"", "\\\"");
                NemoFramework.Service.NemoServiceFactory.getNemoService().restValidateCalleePassword(UserNumber, Password);
            }
        }
        #endregion

        #region incall timer
        public ICommand IncallTime_MouseLeftDown
        {
            // Only a double click (ClickCount 2) acts. It sets IsAEDump, marks the native dumper
            // and shows a localized notice over srcWin. Window_Closed later reads the flag to
            // decide whether to upload the dump.
            get { return incallTime_MouseLeftDown ?? (incallTime_MouseLeftDown = new GalaSoft.MvvmLight.Command.RelayCommand<MouseButtonEventArgs>((e) =>
            {
                if (2 == e.ClickCount)
                {
                    DataManager.GetInstance().IsAEDump = true;
                    NemoFramework.Service.NemoServiceFactory.getNemoService().markAEDumper();
                    string tipsInfo = (string)Application.Current.FindResource("AEDumperMark");
                    AppUIState.getIntance().popupNotify(tipsInfo, srcWin, 250, 6000);
                }
            })); }
        }
        #endregion

        #region show statistics information window
        public ICommand IncallTime_MouseRightDown
        {
            // A double right-click on the in-call timer opens the statistics window. Single clicks
            // are ignored.
            get { return incallTime_MouseRightDown ?? (incallTime_MouseRightDown = new GalaSoft.MvvmLight.Command.RelayCommand<MouseButtonEventArgs>((e) =>
            {
                if (2 == e.ClickCount)
                {
                    AppUIState.getIntance().ShowStatisticsWindow();
                }
            })); }
        }
        #endregion

        #region window deactivated
        public ICommand Window_Deactivated
        {
            get { return window_Deactivated ?? (window_Deactivated = new GalaSoft.MvvmLight.Command.RelayCommand<EventArgs>((e) =>
            {
            })); }
        }
        #endregion

        #region window activated
        public ICommand Window_Activated
        {
            get { return window_Activated ?? (window_Activated = new GalaSoft.MvvmLight.Command.RelayCommand<EventArgs>((e) =>
            {
            })); }
        }
        #endregion

        #region window location changed
        public ICommand Window_LocationChanged
        {
            get { return window_LocationChanged ?? (window_LocationChanged = new GalaSoft.MvvmLight.Command.RelayCommand<EventArgs>((e) =>
            {
                // WPF does not move an open Popup when its owner window moves, so the popup's
                // non-public UpdatePosition is called through reflection.
                if (pop_more.IsOpen)
                {
                    try
                    {
                        // get method("UpdatePosition") from popup class
                        System.Reflection.MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        // If reflection finds no such method, mi is null. The exception this
                        // raises is swallowed by the empty catch, and the popup stays where it
                        // was.
                        mi.Invoke(pop_more, null);
                    }
                    catch(Exception)
                    {

                    }
                }

                if (null != CallingPopWin && true == CallingPopWin.IsVisible)
                {
                    if (null != srcWin && true == srcWin.IsVisible)
                    {
                        // The formula reduces to srcLeft + srcWidth/2 - popWidth/2, which centers
                        // the calling window horizontally over srcWin. Example: src Left 100,
                        // width 800, popup width 200 gives 100 + 800 - 100 - 400 = 400, so both
                        // centers sit at 500. Top is computed the same way.
                        CallingPopWin.Left = srcWin.Left + srcWin.ActualWidth - (CallingPopWin.ActualWidth / 2.0) - (srcWin.ActualWidth / 2.0);
                        CallingPopWin.Top = srcWin.Top + srcWin.ActualHeight - (CallingPopWin.ActualHeight / 2.0) - (srcWin.ActualHeight / 2.0);
                    }
                }
            })); }
        }
        #endregion

        #region window size change
        public ICommand Window_SizeChanged
        {
            get
            {
                return window_SizeChanged ??
                       (window_SizeChanged = new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.SizeChangedEventArgs>(
                           (e) =>
                           {
                               var win = srcWin as CallSessionWindow;
                               // Places the FECC window 20 px to the left of the NemoLive column,
                               // against the right side of the call window. Example: Left 0, Width
                               // 1200, FECC width 200, column 380 gives 0 + 1200 - 20 - 200 - 380
                               // = 600. It uses Width and Height, not the Actual values.
                               AppUIState.getIntance().FECCWindow.Left = win.Left + win.Width - 20
                                                                         - AppUIState.getIntance().FECCWindow.Width
                                                                         - win.ColumnNemoLive.Width.Value;
                               // Centers the FECC window vertically within the call window's
                               // height.
                               AppUIState.getIntance().FECCWindow.Top = win.Top + (win.Height - AppUIState.getIntance().FECCWindow.Height) / 2;

                               // Re-centers the calling window, with the same formula as the
                               // location-changed handler, so it follows a resize too.
                               if (null != CallingPopWin && true == CallingPopWin.IsVisible)
                               {
                                   if (null != srcWin && true == srcWin.IsVisible)
                                   {
                                       CallingPopWin.Left = srcWin.Left + srcWin.ActualWidth - (CallingPopWin.ActualWidth / 2.0) - (srcWin.ActualWidth / 2.0);
                                       CallingPopWin.Top = srcWin.Top + srcWin.ActualHeight - (CallingPopWin.ActualHeight / 2.0) - (srcWin.ActualHeight / 2.0);
                                   }
                               }
                           }));
            }
        }
        #endregion

        #region window closed
        public ICommand Window_Closed
        {
            get { return window_Closed ?? (window_Closed = new GalaSoft.MvvmLight.Command.RelayCommand<EventArgs>((e) =>
            {
                // Ends the call first, then releases the web browser overlay, which exists only in
                // NemoLive mode.
                endCallExecute();
                if(AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                {
                    mWebBrowserOverlay._wb.Dispose();
                    mWebBrowserOverlay.Close();
                }
                // Resets the thread execution state to the continuous flag alone, dropping
                // whatever state flags were set earlier.
                Win32.SetThreadExecutionState(Win32.ExecutionFlag.Continuous);

                // The flag is cleared before the upload, so a dump marked during this call is
                // uploaded once.
                if(DataManager.GetInstance().IsAEDump) {
                    DataManager.GetInstance().IsAEDump = false;
                    UploadAEDumperData();
                }

                AppUIState.getIntance().CloseContentRecvAnnotationMenu();
            })); }
        }
        #endregion

        #region window size init
        public ICommand Window_SourceInitialized
        {
            // The native window handle first exists at SourceInitialized, so the command that adds
            // the window-procedure hook is bound to this event.
            get { return window_SourceInitialized ?? (window_SourceInitialized = new GalaSoft.MvvmLight.Command.RelayCommand(AddWindowProcHook)); }
        }
        #endregion

        public ICommand OpenMediaFilecmd
        {
            get { return openMediaFileShare ?? (openMediaFileShare = new GalaSoft.MvvmLight.Command.RelayCommand(Action_OpenMediaFileToShare)); }
        }

        public ICommand window_StateChangeed
        {
            // Only matters in NemoLive mode. Normal restores the 380 px live column and shows the
            // overlay. Maximized collapses the column to 0 and hides the overlay. Other states
            // such as Minimized change nothing.
            get { return windowStateChanged ?? (windowStateChanged = new GalaSoft.MvvmLight.Command.RelayCommand(() => 
            {
                switch(WindowState)
                {
                case WindowState.Normal:
                    if(AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        updateColumnNemoLiveWidth(380);
                        mWebBrowserOverlay.Show();
                    }
                    break;
                case WindowState.Maximized:
                    if(AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        updateColumnNemoLiveWidth(0);
                        mWebBrowserOverlay.Hide();
                    }
                    break;
                default:
                    break;
                }
            })); }
        }

        private void Action_OpenMediaFileToShare()
        {
            OpenMediaFile();
        }
    }
}
#endregion

#region function operation
namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel
    {

        public void UpdateAllAiUserInfo(WinXYSDK.AIParamManaged info)
        {
            UpdateAiUserInfo(info);
        }

        /// <summary>
        /// Chooses how face overlays are drawn. Gallery mode with more than three layout cells
        /// closes every overlay. Otherwise the current list is moved into tmpPopList and replaced
        /// with a new one, and UpdateFacePopWin moves the windows it keeps back into the new list.
        /// The gallery and lecture branches read info.participantId, so callers reaching them must
        /// pass a non-null info.
        /// </summary>
        public void UpdateAiUserInfo(WinXYSDK.AIParamManaged info = null)
        {
            if(true == mCallLayoutAiOn && null != mStreamInfo && mStreamInfo.layoutInfos.Length > 3 && true == DataManager.GetInstance().IsLayoutIsGalleryMode)
            {
                ClearAllAiPopWin();
            }
            else
            {
                // Swapping the list lets UpdateFacePopWin rebuild mCurShowAiDisplayPopList from
                // scratch while it can still look at the previous windows.
                var tmpPopList = mCurShowAiDisplayPopList;
                mCurShowAiDisplayPopList = new List<View.Utils.AiDisplayPopWin>();

                if(true == mCallLayoutAiOn)
                {
                    WinXYSDK.AIParamManaged aiParam;
                    // With no stream layout the overlays belong to the local camera, whose AI
                    // parameters are stored under participant id 0.
                    if(null == mStreamInfo || mStreamInfo.layoutInfos.Length == 0)
                    {
                        mAiMode = "local";
                        aiParam = DataManager.GetInstance().FindAiParam(0);
                        UpdateFacePopWin(aiParam, ref tmpPopList);
                    }
                    else
                    {
                        // Example: gallery with two cells takes this branch. Gallery with four
                        // cells was cleared above. Any non-gallery layout falls to lecture.
                        if(true == DataManager.GetInstance().IsLayoutIsGalleryMode && mStreamInfo.layoutInfos.Length <= 3)
                        {
                            mAiMode = "gallary";
                            aiParam = info;
                            if(mStreamInfo.layoutInfos.Length > 3) return;
                            // A participant id of 0 in gallery mode means the local view, so the
                            // local AI parameters are used instead of info.
                            if (0 == aiParam.participantId)
                            {
                                aiParam = DataManager.GetInstance().FindAiParam(0);
                                UpdateFacePopWin(aiParam, ref tmpPopList);
                            }
                            else
                            {
                                if(mStreamInfo.layoutInfos.Length <= 3){
                                    // Only updates overlays when info's participant is one of the
                                    // cells on screen.
                                    foreach (var it in mStreamInfo.layoutInfos)
                                    {
                                        if (aiParam.participantId == it.participantId)
                                        {
                                            UpdateFacePopWin(aiParam, ref tmpPopList);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            mAiMode = "lecture";
                            // In lecture mode only the first layout cell carries overlays. When
                            // its participant changes, all overlays are closed so none stay over
                            // the previous speaker, and none of them is handed on for reuse.
                            if (mLecturePid != mStreamInfo.layoutInfos.ElementAt(0).participantId)
                            {
                                mLecturePid = (int)mStreamInfo.layoutInfos.ElementAt(0).participantId;
                                ClearAllAiPopWin();
                                tmpPopList.Clear();
                            }
                            // An info with participant id 0 leaves lecture overlays as they were,
                            // by making the previous list current again.
                            if (0 == info.participantId)
                            {
                                mCurShowAiDisplayPopList = tmpPopList;
                                return;
                            }
                            // The lookup uses the first cell's participant, not info's, because
                            // only that cell carries overlays in lecture mode.
                            aiParam = DataManager.GetInstance().FindAiParam(mStreamInfo.layoutInfos[0].participantId);
                            UpdateFacePopWin(aiParam, ref tmpPopList);
                        }
                    }
                }
            }
        }

        private void ClearAllAiPopWin()
        {
            // Closes each AiDisplayPopWin the application still tracks, hidden ones included, then
            // empties both the hidden pool and the shown list.
            var windows = Application.Current.Windows.OfType<View.Utils.AiDisplayPopWin>();
            foreach(var window in windows)
            {
                window.Close();
            }
            mCurHideAiDisplayPop.Clear();
            mCurShowAiDisplayPopList.Clear();
        }

        /// <summary>
        /// Splits oldList into this participant's windows and everyone else's. Other participants'
        /// windows go straight back to the shown list. If there are no more faces than existing
        /// windows, each face updates one existing window and the extras are hidden into the pool.
        /// If there are more faces, each face takes an existing window, then a pooled one, then a
        /// newly created one. oldList is emptied at the end, so the caller's list is consumed.
        /// </summary>
        private void UpdateFacePopWin(WinXYSDK.AIParamManaged aiParam, ref List<View.Utils.AiDisplayPopWin> oldList)
        {
            // With no faces the windows of this participant are hidden below, the others stay shown.
            if(null == aiParam) return;

            var handleOldList = new List<View.Utils.AiDisplayPopWin>();
            for (int i = 0; i < oldList.Count; i++)
            {
                // A null entry stops the scan. Entries after it are neither kept nor handled, and
                // they are dropped when oldList is cleared.
                if (null == oldList[i]) { break; }

                if (oldList[i].pid == aiParam.participantId)
                {
                    handleOldList.Add(oldList[i]);
                }
                else
                {
                    mCurShowAiDisplayPopList.Add(oldList[i]);
                }
            }

            var posLen = aiParam.positionVec.Length;
            // Example: two windows for this participant and one face. The first window is updated
            // with that face, and the second is hidden below.
            if (posLen <= handleOldList.Count)
            {
                foreach (var item in aiParam.positionVec)
                {
                    // Each face is given the first non-null remaining window. That window is
                    // removed from handleOldList, and the break moves on to the next face.
                    for (int j = 0; j < handleOldList.Count; j++)
                    {
                        NemoFramework.Module.RestAPI.AiUserInfoResponse userInfo = null;
                        // A faceId of -1, an unknown user and a user with no name all fall back to
                        // an empty name with userId -1.
                        if (-1 == item.faceId)
                        {
                            userInfo = new NemoFramework.Module.RestAPI.AiUserInfoResponse { userName = string.Empty, userId = -1 };
                        }
                        else
                        {
                            userInfo = DataManager.GetInstance().FindAiUserInfo(item.faceId);
                            if (null == userInfo || null == userInfo.userName) { userInfo = new NemoFramework.Module.RestAPI.AiUserInfoResponse { userName = string.Empty, userId = -1 }; }
                        }

                        if (null != handleOldList[j])
                        {
                            UpdateAiDisplayWinInfo(handleOldList[j], item, userInfo);

                            mCurShowAiDisplayPopList.Add(handleOldList[j]);
                            handleOldList.RemoveAt(j);
                            break;
                        }
                    }
                }

                // 多余的原窗口设置成隐藏
                if (null != handleOldList && handleOldList.Count > 0)
                {
                    // Leftover windows lose their face area and pid and go into
                    // mCurHideAiDisplayPop, where FindIdleAiDisplayPopWinF can hand them out
                    // again.
                    foreach (var win in handleOldList)
                    {
                        win.FaceAreaPostion = null;
                        win.pid = -2;
                        win.Hide();
                        mCurHideAiDisplayPop.Add(win);
                    }
                    handleOldList.Clear();
                }
            }
            else
            {
                // Example: three faces and one existing window. The first face reuses that window.
                // The second and third take pooled windows if any are left, and new ones
                // otherwise.
                foreach (var item in aiParam.positionVec)
                {
                    View.Utils.AiDisplayPopWin aiDisplayWin = null;
                    if (null != handleOldList && handleOldList.Count > 0)
                    {
                        aiDisplayWin = handleOldList.First();
                        if (null != aiDisplayWin)
                        {
                            handleOldList.RemoveAt(0);
                            aiDisplayWin.pid = (int)aiParam.participantId;
                            var parentCell = FindLayoutCellFromPid((int)aiParam.participantId);
                            // If the participant has no layout cell, the method returns at once.
                            // The remaining faces are skipped, and so is the final
                            // oldList.Clear().
                            if (null == parentCell) return;
                            aiDisplayWin.ResetParentCellLayout(parentCell);
                        }
                    }

                    if (null == aiDisplayWin)
                    {
                        aiDisplayWin = FindIdleAiDisplayPopWinF();
                        if (null != aiDisplayWin)
                        {
                            aiDisplayWin.pid = (int)aiParam.participantId;
                            var parentCell = FindLayoutCellFromPid((int)aiParam.participantId);
                            if (null == parentCell) return;
                            aiDisplayWin.ResetParentCellLayout(parentCell);
                        }
                    }

                    if (null == aiDisplayWin)
                    {
                        // Where a new window attaches depends on mAiMode: the camera cell for
                        // local, the participant's own cell for gallery, and the first video cell
                        // for lecture. aiWinCnt is incremented after use, so every created window
                        // gets a distinct name suffix.
                        if (mAiMode.Equals("local"))
                        {
                            var layoutCell = GetBorderFromList("cameraCellName");
                            if (null == layoutCell) return;
                            aiDisplayWin = new View.Utils.AiDisplayPopWin("AiDisplayPopWin_" + aiWinCnt++, layoutCell, true);
                            aiDisplayWin.pid = 0;
                            log.Info("new local win");
                        }
                        else if (mAiMode.Equals("gallary"))
                        {
                            var layoutCell = FindLayoutCellFromPid((int)aiParam.participantId);
                            if (null == layoutCell) return;
                            aiDisplayWin = new View.Utils.AiDisplayPopWin("AiDisplayPopWin_" + aiWinCnt++, layoutCell, true);
                            aiDisplayWin.pid = (int)aiParam.participantId;
                            log.Info("new gallary win");
                        }
                        else
                        {
                            var layoutCell = GetBorderFromList("videoCell0");
                            if (null == layoutCell) return;
                            aiDisplayWin = new View.Utils.AiDisplayPopWin("AiDisplayPopWin_" + aiWinCnt++, layoutCell, true);
                            aiDisplayWin.pid = (int)mStreamInfo.layoutInfos[0].participantId;
                            log.Info("new lecture win");
                        }
                    }

                    NemoFramework.Module.RestAPI.AiUserInfoResponse userInfo = null;
                    if (-1 == item.faceId)
                    {
                        userInfo = new NemoFramework.Module.RestAPI.AiUserInfoResponse { userName = string.Empty, userId = -1 };
                    }
                    else
                    {
                        userInfo = DataManager.GetInstance().FindAiUserInfo(item.faceId);
                        if (null == userInfo || null == userInfo.userName) { userInfo = new NemoFramework.Module.RestAPI.AiUserInfoResponse { userName = string.Empty, userId = -1 }; }
                    }

                    // The window joins the shown list before its contents are updated and it is
                    // shown.
                    mCurShowAiDisplayPopList.Add(aiDisplayWin);
                    UpdateAiDisplayWinInfo(aiDisplayWin, item, userInfo);
                }
            }

            oldList.Clear();
        }

        /// <summary>
        /// Takes the oldest window from the hidden pool, first in, first out. Returns null when the
        /// pool is empty.
        /// </summary>
        private View.Utils.AiDisplayPopWin FindIdleAiDisplayPopWinF()
        {
            View.Utils.AiDisplayPopWin window = null;
            if (mCurHideAiDisplayPop.Count > 0)
            {
                window = mCurHideAiDisplayPop[0];
                mCurHideAiDisplayPop.RemoveAt(0);
            }
            return window;
        }

        /// <summary>
        /// Linear search over the layout cells. The first cell whose pid matches wins, and null
        /// means the participant has no cell.
        /// </summary>
        private View.Utils.LayoutCell FindLayoutCellFromPid(int pid)
        {
            foreach(var item in mLayoutCellList)
            {
                if (item.Value.pid == pid) { return item.Value; }
            }
            return null;
        }

        /// <summary>
        /// Walks the list from the end, discarding closed windows, and removes and returns the last
        /// open one. Example: [A open, B closed] drops B, returns A and leaves the list empty. It
        /// returns null when no open window remains.
        /// </summary>
        private View.Utils.AiDisplayPopWin FindIdleAiDisplayPopWin(ref List<View.Utils.AiDisplayPopWin> list)
        {
            View.Utils.AiDisplayPopWin window = null; 
            if (list.Count > 0)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i].IsClosed)
                    {
                        list.RemoveAt(i);
                    }
                    else
                    {
                        window = list[i];
                        list.RemoveAt(i);
                        break;
                    }
                }
            }
            return window;
        }

        /// <summary>
        /// Moves the overlay onto the face, then builds the detail text from nickname, id card,
        /// title and phone. Empty fields are skipped and the rest are joined with CRLF. Example:
        /// nickname "Ann", no id card, title "Lead" gives "Ann\r\nLead". The window is then shown
        /// and its layout forced.
        /// </summary>
        private void UpdateAiDisplayWinInfo(View.Utils.AiDisplayPopWin win, WinXYSDK.FacePositionInfo info, NemoFramework.Module.RestAPI.AiUserInfoResponse userInfo)
        {
            win.UpdateFaceAreaPosition(info);

            string displayInfo = String.Empty;
            if (false == String.IsNullOrEmpty(userInfo.userNickName)) { displayInfo = userInfo.userNickName; }
            if (false == String.IsNullOrEmpty(userInfo.userIdentifyCard)) { displayInfo += ((displayInfo.Length > 0) ? "\r\n" : "") + userInfo.userIdentifyCard; }
            if (false == String.IsNullOrEmpty(userInfo.userTitle)) { displayInfo += ((displayInfo.Length > 0) ? "\r\n" : "") + userInfo.userTitle; }
            if (false == String.IsNullOrEmpty(userInfo.userPhone)) { displayInfo += ((displayInfo.Length > 0) ? "\r\n" : "") + userInfo.userPhone; }
            win.UpdateUserInfo(userInfo.userName, displayInfo);

            win.Show();
            win.UpdateLayout();
        }

        #region WindowProc for max size and middle scrollbar issue
        // big windows will show to left top
        // scroll bar image can not update
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only WM_GETMINMAXINFO is acted on. handled is never set, so default processing still
            // runs on the MINMAXINFO that was edited in place.
            switch (msg)
            {
                case Win32.WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Maximized size and position come from the primary monitor, the one containing point
        /// (0,0), whatever monitor the window is on. In Normal state the method returns before
        /// StructureToPtr, so the structure in lParam is left unchanged.
        /// </summary>
        void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            Win32.POINT cursorPoint;
            Win32.GetCursorPos(out cursorPoint);

            IntPtr primaryMonitorHandle = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            Win32.MONITORINFO monitorInfo = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(primaryMonitorHandle, monitorInfo))
            {
                return;
            }

            IntPtr cursorWindowHandle = Win32.MonitorFromPoint(cursorPoint, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));
            mmi.ptMaxPosition.X = monitorInfo.rcWork.Left;
            mmi.ptMaxPosition.Y = monitorInfo.rcWork.Top;

            if(WindowState.Normal == WindowState) { return; }

            // Full-screen mode covers the whole monitor, taskbar included. Plain maximize uses
            // only the work area. Example: a 1920x1080 monitor with a 40 px bottom taskbar gives
            // 1920x1080 versus 1920x1040.
            if(true == mFullScreenState)
            {
                mmi.ptMaxSize.X = monitorInfo.rcMonitor.Right - monitorInfo.rcMonitor.Left;
                mmi.ptMaxSize.Y = monitorInfo.rcMonitor.Bottom - monitorInfo.rcMonitor.Top;
            }
            else
            {
                mmi.ptMaxSize.X = monitorInfo.rcWork.Right - monitorInfo.rcWork.Left;
                mmi.ptMaxSize.Y = monitorInfo.rcWork.Bottom - monitorInfo.rcWork.Top;
            }
            // Writes the edited structure back into the native buffer that Windows reads after the
            // message returns.
            Marshal.StructureToPtr(mmi, lParam, true);

            // While maximized, the maximize button shows the restore images for its normal, hover
            // and pressed states.
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            AppUtils.changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }
        #endregion

        #region TitleBar_MouseMove
        public RelayCommand<System.Windows.Input.MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                return titleBar_MouseMove ??
                    (titleBar_MouseMove = new RelayCommand<System.Windows.Input.MouseEventArgs>(
                        (e) =>
                        {
                            // DragMove throws unless the left mouse button is down, so other mouse
                            // moves are ignored.
                            if(e.LeftButton == MouseButtonState.Pressed)
                            {
                                srcWin.DragMove();
                            }
                        }));
            }
        }
        #endregion

        #region layout grid size change
        public ICommand LayoutGrid_SizeChanged
        {
            get
            {
                return layoutGrid_SizeChanged ??
                       (layoutGrid_SizeChanged = new GalaSoft.MvvmLight.Command.RelayCommand(() => { ReCalcVideoGridRatio(); }));
            }
        }
        #endregion
    }
}
#endregion

#region init
/***********************************************************************************************
 * 
 *  init function operation
 * 
 * *********************************************************************************************/
namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel
    {
        /// <summary>
        /// Null-conditional calls let this run even for timers that were never created.
        /// </summary>
        private void stopAllTimer()
        {
            mIncallTimer?.Stop();
            mRecordTimer?.Stop();
            mRecordIconTimer?.Stop();
            mAudioInputTimer?.Stop();
        }

        /// <summary>
        /// A non-empty session topic takes priority over the target name. The result is stored in
        /// UserDisplayName and returned.
        /// </summary>
        private string CheckSchemeTopic(string mTargetname)
        {
            if (!String.IsNullOrEmpty(AppUIState.getIntance().Topic))
            {
                UserDisplayName = AppUIState.getIntance().Topic;
            }
            else
            {
                UserDisplayName = mTargetname;
            }

            return UserDisplayName;
        }

        //--Redraw video layout——
        void RedrawVideoLayout()
        {
            // With fewer than two layout areas nothing happens. Otherwise the first two areas swap
            // places, the camera-maximized flag flips, and remote video is redrawn before the
            // camera view.
            if (mlayoutAreaList.Count > 1)
            {
                mBCameraMax = !mBCameraMax;

                LayoutElemArea temp = mlayoutAreaList[0];
                mlayoutAreaList[0] = mlayoutAreaList[1];
                mlayoutAreaList[1] = temp;

                DrawRemoteVideoLayout();
                DrawCameraVideoLayout(false);
            }
        }

        /// <summary>
        /// Creates a 700 ms blink timer but does not start it here.
        /// </summary>
        private void initRecordIconTimer()
        {
            mRecordIconTimer = new System.Windows.Threading.DispatcherTimer();
            mRecordIconTimer.Tick += new EventHandler(RecordIconTimerEvent);
            mRecordIconTimer.Interval = new TimeSpan(0, 0, 0, 0, 700);
        }

        private void RecordIconTimerEvent(object sender, EventArgs e)
        {
            log.Debug("RecordIconTimerEvent");
            this.srcWin.Dispatcher.Invoke(delegate ()
            {
                log.Debug("RecordIconTimerEvent0");
                // Each tick flips the icon between Visible and Hidden, giving a 1.4 s blink cycle.
                // Hidden keeps the icon's space, so the layout does not shift.
                if (mShowNow)
                    RecordIconVisible = System.Windows.Visibility.Visible;
                else
                    RecordIconVisible = System.Windows.Visibility.Hidden;

                mShowNow = !mShowNow;

            });
        }

        private void initVideoGrid()
        {
            videoGrid.RowDefinitions.Clear();
            videoGrid.ColumnDefinitions.Clear();
            videoGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            videoGrid.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

            // Builds a 24 by 24 grid of equal star-sized rows and columns. Video areas are placed
            // on it by row, column and span.
            for (int i = 0; i < 24; i++)
            {
                ColumnDefinition c1 = new ColumnDefinition();
                videoGrid.ColumnDefinitions.Add(c1);

                RowDefinition r1 = new RowDefinition();
                videoGrid.RowDefinitions.Add(r1);
            }
        }

        #region sounds source dump file
        private void initAEDumper()
        {
            log.Info("InitAEDumper, enter, mEnabledAEDumper: " + DataManager.GetInstance().EnabledAEDumper);

            // When dumping is enabled, the dump directory is deleted and recreated so each session
            // starts empty. File system errors are only logged, and dumping is enabled anyway.
            if(true == DataManager.GetInstance().EnabledAEDumper)
            {
                try
                {
                    if(System.IO.Directory.Exists(DataManager.GetInstance().AEDumperPath))
                    {
                        System.IO.Directory.Delete(DataManager.GetInstance().AEDumperPath, true);
                    }

                    System.IO.Directory.CreateDirectory(DataManager.GetInstance().AEDumperPath);
                }
                catch (Exception e)
                {
                    log.Warn("AEDumperPath e: " + e);
                }

                NemoFramework.Service.NemoServiceFactory.getNemoService().enableAEDumper(DataManager.GetInstance().AEDumperPath,500);
            }
            else
            {
                NemoFramework.Service.NemoServiceFactory.getNemoService().disableAEDumper();
            }

            log.Info("InitAEDumper, exit.");
        }
        #endregion


        #region timer init
        private void initTimer()
        {
            // The one-second in-call timer is created and its counter reset, but it is not started
            // here. The label timer below starts at once.
            mTimerCounter = 0;
            mIncallTimer = new System.Windows.Threading.DispatcherTimer();
            mIncallTimer.Tick += new EventHandler(DateAndTimerEvent);
            mIncallTimer.Interval = new TimeSpan(0, 0, 0, 1);

            // lable updated for 500ms
            mVideoLableUpdateTimer = new System.Windows.Threading.DispatcherTimer();
            mVideoLableUpdateTimer.Tick += new EventHandler(videoLabelUpdateEvent);
            mVideoLableUpdateTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            mVideoLableUpdateTimer.Start();
        }

        /// <summary>
        /// A GridLength that the view binds to. Setting it raises change notification so the level
        /// display redraws.
        /// </summary>
        public GridLength SpeakerValue
        {
            get { return mSpeakerValue; }
            set
            {
                mSpeakerValue = value;
                this.RaisePropertyChanged("SpeakerValue");
            }
        }

        private void initAudioInputTimer()
        {
            mAudioInputTimer = new System.Windows.Threading.DispatcherTimer();
            mAudioInputTimer.Tick += new EventHandler((s, e) =>
            {
                // Sampled every 200 ms. A result of -1 switches to the capture peak meter, scaled
                // as value × 100 × 18 / 100. Example: 0.5 gives 50, then 9. Otherwise integer math
                // applies: mic 45 gives 45 × 100 / 90 = 50, then 50 × 20 / 100 = 10.
                int mic = NativeMedia.GetInstance().GetMicOutEnergy();
                if (-1 == mic)
                {
                    float microphone = NativeMedia.GetInstance().GetCapturePeakMeter(AudioEndpointOrdinalManaged.AUDIO_DEVICE_CONSOLE) * 100;
                    float value = microphone * 18 / 100.0f;
                    SpeakerValue = new GridLength(value);
                }
                else
                {
                    int value = mic * 100 / 90;
                    SpeakerValue = new GridLength(value*20/100);
                }
            });

            mAudioInputTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            mAudioInputTimer.IsEnabled = true;
            mAudioInputTimer.Start();
        }
        #endregion

        #region record init 
        private void initRecrod()
        {
            // Hides all four record buttons when recording is not offered in calls. Otherwise
            // their visibility is left as it is.
            if (!DataManager.GetInstance().ShowRecordInCall)
            {
                StartRecordBtnVisible = System.Windows.Visibility.Collapsed;
                StartRecordForbiddenBtn.Visibility = Visibility.Collapsed;
                StopRecordBtnVisible = System.Windows.Visibility.Collapsed;
                StopRecordForbiddenBtnVisible = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion

        #region speaker volume init
        private void initSpeakerVolume()
        {
            log.Info("GetSpeakerVolume value: " + DataManager.GetInstance().VolumeValue);

            if (0 == VolumnValue)
            {
                CloseVolumeBtn_Visibility = Visibility.Collapsed;
                OpenVolumeBtn_Visibility = Visibility.Visible;
            }
            // The stored volume is cast to int when sent to the service, so a fraction is
            // truncated. Example: 37.6 becomes 37.
            VolumnValue = DataManager.GetInstance().VolumeValue;

            NemoFramework.Service.NemoServiceFactory.getNemoService().SetSpeakerVolume((int)VolumnValue);
        }
        #endregion

        #region window size init
        /// <summary>
        /// Sets the live panel column to a fixed width in device-independent pixels. 0 collapses
        /// it.
        /// </summary>
        private void updateColumnNemoLiveWidth(double width)
        {
            ColumnNemoLive.Width = new GridLength(width);
        }

        private void initCallSessionInfo()
        {
            // NemoLive uses the wider window, a 90 px drop-call column and the 380 px live panel.
            // When LiveAction is "start" the End Live button shows, otherwise Quit Live.
            if(UICallSessionMode.NemoLive == AppUIState.getIntance().CallSessionMode)
            {
                srcWin.Width = (double)Application.Current.FindResource("defaultCallSessionWindowWidth");
                srcWin.MinWidth = (double)Application.Current.FindResource("defaultCallSessionWindowWidth");

                toolBarDropCallColumn.Width = new GridLength(90);
                updateColumnNemoLiveWidth(380);

                if("start".Equals(AppUIState.getIntance().LiveAction))
                {
                    EndLiveBtn.Visibility = Visibility.Visible;
                    QuitLiveBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    EndLiveBtn.Visibility = Visibility.Collapsed;
                    QuitLiveBtn.Visibility = Visibility.Visible;
                }

                DropCallBtn.Visibility = Visibility.Collapsed;
                CallOnlyTitle.Visibility = Visibility.Collapsed;
                deviceNo.Visibility = Visibility.Collapsed;
                NemoLiveTitle.Visibility = Visibility.Visible;
                StartRecordForbiddenBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                srcWin.Width = (double)Application.Current.FindResource("minCallSessionWindowWidth");
                srcWin.MinWidth = (double)Application.Current.FindResource("minCallSessionWindowWidth");

                // Removes the second column of the call content grid, which shifts any later
                // columns down. It needs at least two columns, or RemoveAt throws
                // ArgumentOutOfRangeException.
                CallSessionContent.ColumnDefinitions.RemoveAt(1);
                HideToolBar();
            }
        }

        /// <summary>
        /// From Normal, the window goes to full screen or maximized and mFullScreenState records
        /// which one. From Maximized, full screen is entered only if it is requested and not
        /// already active; every other request restores Normal. Example: maximized, already full
        /// screen and asked for full screen again gives Normal. mFullScreenState is not reset on
        /// the way back, and WmGetMinMaxInfo reads it. Minimized is ignored.
        /// </summary>
        private void SwitchWindowState(bool fullScreen)
        {
            switch (WindowState)
            {
                case WindowState.Normal:
                     mFullScreenState = fullScreen;
                    if (fullScreen)
                    {
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2MaxState();
                    }
                    break;
                case WindowState.Maximized:
                    if (fullScreen && !mFullScreenState)
                    {
                        mFullScreenState = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
#endregion
