/*
 * Handles layout-change data for a call session and turns it into the tiles on screen, and also
 * shows published quiz answers. PreSortLayoutInfos reorders the layout array in place so the
 * preferred tile sits at index 0. It also resets and sets the shared DataManager flags
 * IsContentRecv and ActiveLayoutInfo. FeccCapProc reads that same index 0 and IsContentRecv, so
 * its result depends on whether the sort has run. CacuLayoutElemsPos derives the tile count and
 * mode string from mStreamInfo and recomputes positions only when either changes. The clear
 * helpers remove tiles by name, "videoCell" plus an index for remote tiles and "cameraCellName"
 * for the camera tile.
 */
using GalaSoft.MvvmLight;
using System.Windows.Controls;
using System.Windows.Threading;
using WinXYSDK;
using NemoFramework.Module.RestAPI;
using NemoClient.View.Utils;
using NemoClient.Locator;
using System.Windows.Media.Animation;
using System;
using System.Collections.Generic;
using System.Windows;
using log4net;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls.Primitives;

namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : CommonViewModel
    {
        /// <summary>
        /// Results for any other conference are dropped; for this one both quiz windows are closed
        /// before the tip window is opened, and the result is then handed to that window.
        /// </summary>
        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            if(!IsCurrentConference(result.conferenceNo))
                return;
            AppUIState.getIntance().CloseQuizTipWindow();
            AppUIState.getIntance().CloseQuizWindow();
            AppUIState.getIntance().OpenQuizTipWindow();
            AppUIState.getIntance().QuizTipWindow.AnswerPublish(result);
        }
        /// <summary>
        /// Swaps entries in place so one tile moves to index 0, choosing in branch order: content
        /// first, then the forced participant, then the active speaker, then the chairman.
        /// </summary>
        private void PreSortLayoutInfos(LayoutChangedInfoManaged info)
        {
            // Both flags are reset first so values from the previous layout event don't survive
            // when the new one has no content or speaker.
            DataManager.GetInstance().IsContentRecv = false;
            DataManager.GetInstance().ActiveLayoutInfo = null;
            // A null info or array skips the loop, leaving only the resets. Example with ForceID
            // set to C on [A, B(content), C]: i=1 swaps B to the front giving [B, A, C], and at
            // i=2 C stays put because slot 0 already holds content.
            for (int i = 0; info?.layoutInfos != null && i < info.layoutInfos.Length; i++)
            {
                SDKLayoutInfoManaged temp;
                if (info.layoutInfos[i].isContent)
                {
                    if (i > 0)
                    {
                        temp = info.layoutInfos[i];
                        info.layoutInfos[i] = info.layoutInfos[0];
                        info.layoutInfos[0] = temp;
                    }
                    DataManager.GetInstance().IsContentRecv = true;
                }
                else if (AppUIState.getIntance().ForceID > 0)
                {
                    if (info.layoutInfos[i].participantId == AppUIState.getIntance().ForceID && !info.layoutInfos[0].isContent)
                    {
                        temp = info.layoutInfos[i];
                        info.layoutInfos[i] = info.layoutInfos[0];
                        info.layoutInfos[0] = temp;
                    }
                }
                else if (info.layoutInfos[i].isActiveSpeaker && i >= 0)
                {
                    // The speaker is recorded whether or not the swap below happens.
                    DataManager.GetInstance().ActiveLayoutInfo = info.layoutInfos[i];
                    //不是会议内容&&非画廊模式&&是会议内容
                    if (!info.layoutInfos[0].isContent && !DataManager.GetInstance().IsLayoutIsGalleryMode
                        && DataManager.GetInstance().IsContentRecv
                        //非主席模式或者模式下当前选看的不是主席
                        && (!AppUIState.getIntance().IsChairmanMode
                            || info.layoutInfos[0].remoteID != AppUIState.getIntance().ChairmanPID))
                    {
                        temp = info.layoutInfos[i];
                        info.layoutInfos[i] = info.layoutInfos[0];
                        info.layoutInfos[0] = temp;
                    }
                }
                else if (AppUIState.getIntance().IsChairmanMode && i > 0 &&
                    info.layoutInfos[i].remoteID == AppUIState.getIntance().ChairmanPID)
                {
                    if (!info.layoutInfos[0].isContent &&
                        !DataManager.GetInstance().IsLayoutIsGalleryMode)//非内容插入
                    {
                        temp = info.layoutInfos[i];
                        info.layoutInfos[i] = info.layoutInfos[0];
                        info.layoutInfos[0] = temp;
                    }
                }
            }
        }
        /// <summary>
        /// FECC camera control capability processing
        /// </summary>
        private void FeccCapProc(LayoutChangedInfoManaged info)
        {
            // A null info leaves MaxCell, the FECC window and IsFeccEnable untouched.
            if (info == null)
            {
                return;
            }

            // A missing or empty layout list resets MaxCell to -1 and MaxCellOri to 0, so no tile
            // counts as the largest one.
            if (info != null && info.layoutInfos != null && info.layoutInfos.Length > 0)
            {
                // After sorting, index 0 is treated as the largest cell, so its participant id,
                // FECC orientation and video-mute state are copied to the shared UI state.
                AppUIState.getIntance().MaxCell = (int)info.layoutInfos[0].participantId;
                AppUIState.getIntance().MaxCellOri = info.layoutInfos[0].feccOri;
                AppUIState.getIntance().MaxCellIsVideoMute = info.layoutInfos[0].isVideoMute;
                if (AppUIState.getIntance().ForceID != 0)
                {
                    // Find returns null when the forced participant is not in this layout, and
                    // ForceLayoutIsVideoMute then keeps its previous value.
                    SDKLayoutInfoManaged forcedInfo = info.layoutInfos.ToList().Find(item => (int)item.participantId == AppUIState.getIntance().ForceID);
                    if (forcedInfo != null)
                    {
                        AppUIState.getIntance().ForceLayoutIsVideoMute = forcedInfo.isVideoMute;
                    }
                }
            }
            else
            {
                AppUIState.getIntance().MaxCell = -1;
                AppUIState.getIntance().MaxCellOri = 0;
            }
            // Runs in both branches, after MaxCell values are set, so the FECC window sees the new
            // values or the -1 reset.
            AppUIState.getIntance().FECCWindow.updatePidDevCapability();

            // Shown video content turns camera control off, whatever the tiles report.
            if (DataManager.GetInstance().IsContentRecv
                && info.hasContent
                && info.showContent
                && info.hasVideoContent)
            {
                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
            }
            else
            {
                // In chairman mode, with content present, or with a forced participant, and no
                // shown video content, IsFeccEnable keeps its previous value.
                if (!AppUIState.getIntance().IsChairmanMode
                    && !info.hasContent
                    && AppUIState.getIntance().ForceID <= 0)
                {
                    // Control is enabled if any tile reports an orientation above 0. Example:
                    // orientations [0, 3] gives true, and [0, 0] gives false.
                    if (info != null && info.participantsCount > 1)
                    {
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                        foreach (SDKLayoutInfoManaged eachInfo in info.layoutInfos)
                        {
                            if (eachInfo.feccOri > 0)
                            {
                                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                            }
                        }
                    }
                    //fecc control enabled when have connect only one remote party
                    if (info != null && info.participantsCount == 1)
                    {
                        // A participant count of 0 matches neither block, so the flag stays
                        // unchanged.
                        ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = false;
                        foreach (SDKLayoutInfoManaged eachInfo in info.layoutInfos)
                        {
                            if (eachInfo.feccOri > 0)
                            {
                                ViewModelLocator.Instance.CallSessionVM.IsFeccEnable = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 更新视频窗口布局
        /// </summary>
        private void UpdateCameraVideoLayout()
        {
            // 接收内容且为仅内容显示
            if (DataManager.GetInstance().IsContentRecv && (DataManager.GetInstance().ContentRecvLayoutMode ==
                UILayoutContentRecvMode.CONTENT_ONLY
                || (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC
                && mLayoutNumber > 2)))
            {
                // The camera tile is removed when received content is shown alone, or in symmetric
                // two-picture mode with a layout number above 2. Example: two entries give a
                // layout number of 3, so the tile is removed.
                DeleteLayoutImageItem("cameraCellName");
            }
            else
            {// 正常双流方式
                DrawCameraVideoLayout(false);
            }
        }

        /// <summary>
        /// 计算当前画面模式下的会议图像区域
        /// </summary>
        private void CacuLayoutElemsPos()
        {
            // The count is one more than the number of layout entries.
            mLayoutNumber = GetLayoutNumber(mStreamInfo);
            bool bNeedClearTempElem = false;// 取消并发会场显示处理
            // With a local parallel session, a count above 2, no content being sent and a
            // main-venue roster element present, the count is capped at 3 when receiving content
            // and 2 otherwise.
            if (DataManager.GetInstance().IsLocalParallelSession
                && mLayoutNumber > 2
                && !DataManager.GetInstance().IsContentSnd
                && mCustomLayoutMgr.GetMainVenueRosterElemId() != -1)
            {
                bNeedClearTempElem = true;
                mLayoutNumber = DataManager.GetInstance().IsContentRecv ? 3 : 2;
            }

            if (bNeedClearTempElem)
            {
                // Tiles beyond the cap are removed. Example: five entries give a full count of 6,
                // and a cap of 2 clears videoCell2 through videoCell5.
                int layoutNumber = GetLayoutNumber(mStreamInfo);
                for (int i = mLayoutNumber; i < layoutNumber; i++)
                {
                    ClearRemoteElem(i);
                }
            }
            string layoutMode = GetLayoutMode(mLayoutNumber);
            // "LecturerMode_C" also starts with "lecture" when case is ignored, so the inner check
            // re-enables the border for that family only.
            if (layoutMode.StartsWith("lecture", System.StringComparison.OrdinalIgnoreCase))
            {
                UICommons.Base.CommonLayoutCell.DrawActiveSpeakerBorder = false;
                if (layoutMode.StartsWith("LecturerMode_C", System.StringComparison.OrdinalIgnoreCase))
                {
                    UICommons.Base.CommonLayoutCell.DrawActiveSpeakerBorder = true;
                }
            }
            else
            {
                UICommons.Base.CommonLayoutCell.DrawActiveSpeakerBorder = true;
            }
            // Positions are recomputed only when the mode string changes (case ignored) or the
            // count differs from the last call; the first call always computes.
            if (mLayoutMode != null)
            {
                if (!(mLayoutMode.Equals(layoutMode, System.StringComparison.OrdinalIgnoreCase)) || mPreLayoutNumber != mLayoutNumber)
                {
                    mLayoutMode = layoutMode;
                    GetLayoutElemsPos();
                }
            }
            else
            {
                mLayoutMode = layoutMode;
                GetLayoutElemsPos();
            }

            // Kept for the comparison on the next call.
            mPreLayoutNumber = mLayoutNumber;
        }

        /// <summary>
        /// 清空 
        /// </summary>
        public void InitClearLayout()
        {
            ClearLayout();
            // The area list is emptied after the tiles are removed.
            mlayoutAreaList.Clear();
        }

        /// <summary>
        /// 获取画面类型数
        /// </summary>
        /// <returns></returns>
        private int GetLayoutNumber(LayoutChangedInfoManaged info)
        {
            // Returns 1 when there is no data; otherwise the entry count plus one. Example: 3
            // entries give 4.
            if (info == null || info.layoutInfos == null)
            {
                log.Info("GetMultPicMode info is null or info.layoutInfos is null");
                return 1;
            }
            else
                return info.layoutInfos.Length + 1;
        }
        /// 
        /// 更新videoGrid大小
        /// 
        private void UpdateVideoGridLayout(float ratio)
        {
            // Exact float comparison; only a different ratio triggers the grid resize.
            if (mRatioTemplate != ratio)
            {
                SetLayoutRatio(ratio);
                ReCalcVideoGridRatio();
            }
        }
        /// <summary>
        /// 更新会场图像音量状态
        /// </summary>
        public void UpdateLayoutAudioVolume()
        {
            // Null cells are skipped, and each remaining cell gets -1 rather than a measured
            // volume.
            foreach (KeyValuePair<string, LayoutCell> kvp in mLayoutCellList)
            {
                if (kvp.Value != null)
                {
                    LayoutCell cell = kvp.Value;
                    cell.UpdateAudioVolume(-1);
                }
            }
        }

        /// <summary>
        /// 更新本地会场图像音量状态
        /// </summary>
        private void UpdateLocalLayoutAudioVolume(double dVolume)
        {
            // Only the camera tile gets the real volume; if it is absent, nothing happens.
            LayoutCell cell = GetBorderFromList("cameraCellName");
            if (cell != null)
            {
                cell.UpdateAudioVolume(dVolume);
            }
        }
        /// <summary>
        /// 重新计算videoGrid的长宽，保证不变形
        /// </summary>
        private void ReCalcVideoGridRatio()
        {
            // Height comes from layoutVideoGrid and width from srcWin, less 380 in NemoLive while
            // the full-screen button is visible.
            double fGridHeight = layoutVideoGrid.ActualHeight;
            double fGridWidth = srcWin.ActualWidth;
            if (AppUIState.getIntance().CallSessionMode == UICallSessionMode.NemoLive && fullScreenBtn.IsVisible)
                fGridWidth = srcWin.ActualWidth - 380;
            float fScreenRatio = (float)fGridWidth / (float)fGridHeight;
            float fCurtWidth = (float)fGridWidth;
            float fCurtHeight = (float)fGridHeight;

            // The grid is fitted inside the area at the template ratio. Example: 1600x900 with 4/3
            // is wider (1.78 > 1.33), so the width becomes 900 × 4/3 = 1200 and the height stays
            // 900.
            if (fScreenRatio > mRatioTemplate)
                fCurtWidth = (float)fGridHeight * mRatioTemplate;
            else
                fCurtHeight = (float)fGridWidth / mRatioTemplate;

            videoGrid.Width = (double)fCurtWidth;
            videoGrid.Height = (double)fCurtHeight;
        }
        /// <summary>
        /// set ratio
        /// </summary>
        private void SetLayoutRatio(float ratio)
        {
            mRatioTemplate = ratio;
        }
        // 多画面&内容布局调整
        private void ContentLayoutInfoAdjust()
        {
            // With content neither sent nor received, the mode is reset to content-high-priority
            // and no tiles are cleared.
            if (!DataManager.GetInstance().IsContentSnd
                && !DataManager.GetInstance().IsContentRecv)
            {
                DataManager.GetInstance().ContentRecvLayoutMode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
                return;
            }
            int contentRecvLYNum;
            if (DataManager.GetInstance().IsContentSnd)
            {
                // Sending content caps the remote tiles at 4, whatever the receive mode.
                contentRecvLYNum = 4;
            }
            else
            {
                switch (DataManager.GetInstance().ContentRecvLayoutMode)
                {
                    case UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY:
                    case UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY:
                        contentRecvLYNum = 7;//7张图 组open，6为更多会场
                        break;
                    case UILayoutContentRecvMode.TWO_PIC_PIP:
                        contentRecvLYNum = 2;
                        break;
                    case UILayoutContentRecvMode.CONTENT_ONLY:
                        contentRecvLYNum = 1;
                        break;
                    default:
                        contentRecvLYNum = 2;
                        break;
                }
            }
            // Clears from the cap up to the layout number minus one, plus the camera tile.
            // Example: CONTENT_ONLY (cap 1) with 3 entries gives 4, so videoCell1 through
            // videoCell3 and the camera tile are removed; with a cap of 2 and 2 entries nothing is
            // cleared.
            if (contentRecvLYNum < GetLayoutNumber(mStreamInfo) - 1)// -1是内容行
            {
                for (int i = contentRecvLYNum; i < GetLayoutNumber(mStreamInfo); i++)
                {
                    ClearRemoteElem(i);
                }
                DeleteLayoutImageItem("cameraCellName");
            }
        }
        /// <summary>
        /// 清空视频窗口布局Border
        /// </summary>
        /// <param name="i"></param>

        private void ClearRemoteElem(int i)
        {
            // Remote tile names are "videoCell" followed by the index passed in.
            DeleteLayoutImageItem("videoCell" + i);
        }

        /// <summary>
        /// 清空视频窗口布局
        /// </summary>
        private void ClearLayout()
        {
            // Covers remote indexes 0 through 9 only, then the camera tile.
            for (int i = 0; i < 10; i++)
            {
                ClearRemoteElem(i);
            }
            DeleteLayoutImageItem("cameraCellName");
        }

        /// <summary>
        /// 去掉Recorder图标
        /// </summary>
        /// <param name="labName"></param>
        private void ResetVideoLabItem(string labName)
        {
            VideoLabel label = null;
            // A name with no label does nothing; a found label gets all-zero position values,
            // center alignment, null and false.
            mVideoLabList.TryGetValue(labName, out label);
            if (label != null)
            {
                label.SetPosition(0, 0, 0, 0,
                System.Windows.HorizontalAlignment.Center, System.Windows.VerticalAlignment.Center, null, false);
            }
        }
    }
}
