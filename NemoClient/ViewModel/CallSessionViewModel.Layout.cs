/*
 * Works out where each video goes in the call window and then places the local camera and the
 * remote streams in named cells. GetLayoutElemsPos rebuilds mlayoutAreaList from the call state
 * and mLayoutNumber. The call state is checked in a fixed order: content send, then content
 * receive and its sub-mode, then gallery or speaker mode. Area 0 of that list goes to the local
 * camera cell in DrawCameraVideoLayout, and area i + 1 goes to remote stream i through
 * DrawRemoteVideoLayout and DrawRemoteVideoLayoutElem. Both look cells up by name in
 * mLayoutCellList, so GetLayoutElemsPos has to run before either draw method. GetLayoutMode turns
 * the same state into a text key and sets mAiMode, and AnalyzeLayoutChangedInfo clears the cells a
 * shorter new stream list no longer fills.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using log4net;
using UICommons;
using WinXYSDK;
using Newtonsoft.Json;
using UICommons.Base;
using System.Windows.Forms;
using System.Windows.Interop;
using NemoClient.View.Utils;
using GalaSoft.MvvmLight;
using System.Diagnostics;
using NemoFramework.Service;
using System.Security.Cryptography;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 通话界面的ViewModel 
    /// </summary>
    public partial class CallSessionViewModel : CommonViewModel
    {
        #region 布局

        /// <summary>
        /// 布局每一个元素的位置列表
        /// </summary>
        private void GetLayoutElemsPos()
        {
            // The list is rebuilt from nothing on every call. The draw methods read area 0 for the
            // local camera and area i + 1 for remote stream i, so the order of the Add calls below
            // decides which video lands in which area. The four numbers of each area lie on a grid
            // whose full span is 24 units, as the single-element (0, 0, 24, 24) areas show.
            mlayoutAreaList.Clear();
            // Every pass first passes a 16/9 ratio. Branches that need another ratio call
            // UpdateVideoGridLayout again before adding their areas, so their value is the last
            // one passed.
            UpdateVideoGridLayout(16f / 9f); 
            // Content sending is tested first, so it decides the layout even when the receive or
            // gallery flags are also set.
            if (DataManager.GetInstance().IsContentSnd)
            {
                switch (mLayoutNumber)
                {
                    case 1:
                        {
                            // Only area 0 exists here, so the loop in DrawRemoteVideoLayout runs
                            // while i < Count - 1 = 0 and draws no remote stream. It then clears
                            // every remote cell from index 0 up.
                            LayoutElemArea contentSendBorderArea = new LayoutElemArea(0, 0, 24, 24);
                            mlayoutAreaList.Add(contentSendBorderArea);
                            break;
                        }
                    case 2:
                        {
                            // 16/4.5 is 32/9, the width of two 16:9 pictures side by side. The
                            // same ratio is passed below wherever the layout is two 12-unit
                            // halves.
                            UpdateVideoGridLayout(16f / 4.5f); 

                            LayoutElemArea contentSnd = new LayoutElemArea(0, 0, 24, 12);
                            mlayoutAreaList.Add(contentSnd);

                            LayoutElemArea camera = new LayoutElemArea(0, 12, 24, 24);
                            mlayoutAreaList.Add(camera);
                            break;
                        }
                    case 3:
                        {
                            // With three elements, area 0 (the local camera) is offset by 6 on its
                            // second coordinate. That centres it (6 + 12 + 6 = 24) beside the two
                            // 12-unit areas of remote streams 0 and 1 at offsets 0 and 12.
                            LayoutElemArea contentSnd = new LayoutElemArea(0, 6, 12, 12);
                            mlayoutAreaList.Add(contentSnd);

                            LayoutElemArea camera1 = new LayoutElemArea(12, 0, 12, 12);
                            mlayoutAreaList.Add(camera1);

                            LayoutElemArea camera2 = new LayoutElemArea(12, 12, 12, 12);
                            mlayoutAreaList.Add(camera2);
                            break;
                        }
                    default:
                        {
                            // Any count other than 1 to 3 lands here, including 0 or a negative
                            // count, and gets four 12x12 quadrants: area 0 for the local camera
                            // and areas 1 to 3 for remote streams 0 to 2.
                            // DrawRemoteVideoLayoutElem refuses i >= 3 while content is being
                            // sent, so no fourth remote stream ever gets a cell.
                            log.Info("layout element number is " + mLayoutNumber);
                            // 优化需求： 画中画 / 3P4P5P / 新增[2]和[3]情况下的默认布局
                            LayoutElemArea camera21 = new LayoutElemArea(0, 0, 12, 12);
                            mlayoutAreaList.Add(camera21);

                            LayoutElemArea camera22 = new LayoutElemArea(0, 12, 12, 12);
                            mlayoutAreaList.Add(camera22);

                            LayoutElemArea camera23 = new LayoutElemArea(12, 0, 12, 12);
                            mlayoutAreaList.Add(camera23);

                            LayoutElemArea camera24 = new LayoutElemArea(12, 12, 12, 12);
                            mlayoutAreaList.Add(camera24);
                            break;
                        }
                }
            }
            else if (DataManager.GetInstance().IsContentRecv)
            {
                // The receive sub-mode picks a family of layouts. DEFAULT and
                // MULTI_PIC_ACTIVE_HIGH_PRIORITY get the speaker-style layouts, then come
                // picture-in-picture and content only, and any other value gets a two-half split.
                UILayoutContentRecvMode layoutMode = DataManager.GetInstance().ContentRecvLayoutMode;
                // 接收模式下的讲者模式布局
                if (layoutMode == UILayoutContentRecvMode.DEFAULT || layoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                {
                    switch (mLayoutNumber)
                    {
                        case 1:
                            { 
                                
                                // A single element gets the whole grid, so DrawRemoteVideoLayout
                                // draws no remote stream.
                                LayoutElemArea layout = new LayoutElemArea(0, 0, 24, 24);
                                mlayoutAreaList.Add(layout);  

                                break;
                            }
                        case 2:
                            {
                                // 64/27 goes with the layouts built from one 24x18 region plus a
                                // strip of 8x6 areas, here and in the speaker-mode cases below.
                                UpdateVideoGridLayout(64f / 27); 
                                if (layoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                                {
                                    //内容和1路摄像头
                                    LayoutElemArea contentSnd = new LayoutElemArea(0, 18, 8, 6);
                                    mlayoutAreaList.Add(contentSnd);

                                    LayoutElemArea camera1 = new LayoutElemArea(0, 0, 24, 18);
                                    mlayoutAreaList.Add(camera1);
                                }
                                else
                                {
                                    // In this order area 0 is the (0, 0, 24, 18) region and area 1
                                    // the (0, 18, 8, 6) region. The local camera cell therefore
                                    // takes the large region and remote stream 0 the small one.
                                    LayoutElemArea camera1 = new LayoutElemArea(0, 0, 24, 18);
                                    mlayoutAreaList.Add(camera1);

                                    LayoutElemArea contentSnd = new LayoutElemArea(0, 18, 8, 6);
                                    mlayoutAreaList.Add(contentSnd);
                                }

                                break;
                            }
                        // Counts 3 and 4 share one four-area layout. For a count of 3,
                        // DrawRemoteVideoLayout stops after mLayoutNumber - 1 = 2 remote streams,
                        // so the last area is never drawn.
                        case 3:
                        case 4:
                            {
                                UpdateVideoGridLayout(64f / 27); 
                                LayoutElemArea contentSnd = new LayoutElemArea(0, 18, 8, 6);
                                mlayoutAreaList.Add(contentSnd);
                                if (layoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                                {
                                    LayoutElemArea camera1 = new LayoutElemArea(0, 0, 24, 18);
                                    mlayoutAreaList.Add(camera1);

                                    LayoutElemArea camera2 = new LayoutElemArea(8, 18, 8, 6);
                                    mlayoutAreaList.Add(camera2);
                                }
                                else
                                {
                                    // Traced in this order, the list is (0,18,8,6), (8,18,8,6),
                                    // (0,0,24,18), (16,18,8,6). Remote stream 1, at area 2, gets
                                    // the large region, and the local camera and remote streams 0
                                    // and 2 sit in the strip.
                                    LayoutElemArea camera2 = new LayoutElemArea(8, 18, 8, 6);
                                    mlayoutAreaList.Add(camera2);

                                    LayoutElemArea camera1 = new LayoutElemArea(0, 0, 24, 18);
                                    mlayoutAreaList.Add(camera1);
                                }

                                LayoutElemArea camera3 = new LayoutElemArea(16, 18, 8, 6);
                                mlayoutAreaList.Add(camera3);

                                // When mBCameraMax is set, the first two areas trade places, so
                                // the local camera cell and remote stream 0 swap regions. This
                                // case always adds four areas, so indexes 0 and 1 exist.
                                if (mBCameraMax)
                                {
                                    LayoutElemArea temp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = temp;
                                }

                                break;
                            }
                        case 5:
                            { 
                                // Five areas: the first 6x6 tile, then the 18x18 region and three
                                // more 6x6 tiles.
                                LayoutElemArea contentSnd = new LayoutElemArea(18, 0, 6, 6);
                                mlayoutAreaList.Add(contentSnd);


                                if (layoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                                {
                                    // The 18-unit region is offset by 3 on its second coordinate,
                                    // which centres it (3 + 18 + 3 = 24) beside the column of four
                                    // 6-unit tiles at 0, 6, 12 and 18 on that axis.
                                    LayoutElemArea camera1 = new LayoutElemArea(0, 3, 18, 18);
                                    mlayoutAreaList.Add(camera1);

                                    LayoutElemArea camera2 = new LayoutElemArea(18, 6, 6, 6);
                                    mlayoutAreaList.Add(camera2);
                                }
                                else
                                {
                                    LayoutElemArea camera2 = new LayoutElemArea(18, 6, 6, 6);
                                    mlayoutAreaList.Add(camera2);

                                    LayoutElemArea camera1 = new LayoutElemArea(0, 3, 18, 18);
                                    mlayoutAreaList.Add(camera1);
                                }

                                LayoutElemArea camera3 = new LayoutElemArea(18, 12, 6, 6);
                                mlayoutAreaList.Add(camera3);

                                LayoutElemArea camera4 = new LayoutElemArea(18, 18, 6, 6);
                                mlayoutAreaList.Add(camera4);

                                // The same swap as above. Five areas have been added, so indexes 0
                                // and 1 exist.
                                if (mBCameraMax)
                                {
                                    LayoutElemArea temp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = temp;
                                }
                                break;
                            }
                        default:
                            {
                                // Counts of 6 and up, and any count below 1, get eight areas: an
                                // 18x18 corner region and seven 6x6 tiles running along two of its
                                // edges. DrawRemoteVideoLayoutElem refuses i >= 7 while receiving
                                // content, which matches the seven areas after area 0.
                                LayoutElemArea contentRecvBorderArea = new LayoutElemArea(18, 0, 6, 6);
                                mlayoutAreaList.Add(contentRecvBorderArea);
                                if (layoutMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                                {
                                    // 如果是内容优先，要放在第一个
                                    LayoutElemArea layout = new LayoutElemArea(0, 0, 18, 18);
                                    mlayoutAreaList.Add(layout);

                                    LayoutElemArea contentSnd = new LayoutElemArea(18, 6, 6, 6);
                                    mlayoutAreaList.Add(contentSnd);
                                }
                                else
                                {
                                    LayoutElemArea contentSnd = new LayoutElemArea(18, 6, 6, 6);
                                    mlayoutAreaList.Add(contentSnd);

                                    LayoutElemArea layout = new LayoutElemArea(0, 0, 18, 18);
                                    mlayoutAreaList.Add(layout);
                                }

                                // The remaining tiles go at (18,12), (18,18), then back along the
                                // other edge at (12,18), (6,18) and (0,18), in that drawing order.
                                LayoutElemArea camera3 = new LayoutElemArea(18, 12, 6, 6);
                                mlayoutAreaList.Add(camera3);

                                LayoutElemArea camera4 = new LayoutElemArea(18, 18, 6, 6);
                                mlayoutAreaList.Add(camera4);

                                LayoutElemArea camera5 = new LayoutElemArea(12, 18, 6, 6);
                                mlayoutAreaList.Add(camera5);

                                LayoutElemArea camera6 = new LayoutElemArea(6, 18, 6, 6);
                                mlayoutAreaList.Add(camera6);

                                LayoutElemArea camera7 = new LayoutElemArea(0, 18, 6, 6);
                                mlayoutAreaList.Add(camera7);

                                if (mBCameraMax)
                                {
                                    LayoutElemArea temp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = temp;
                                }
                                 
                                break;
                            }
                    }
                }
                else if (layoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                {
                    // In picture-in-picture, area 0 (the local camera) is a 3x3 corner when the
                    // count is 2, and the (18, 0, 6, 6) tile for any other count.
                    if (mLayoutNumber == 2)
                    {
                        LayoutElemArea element = new LayoutElemArea(0, 0, 3, 3);
                        mlayoutAreaList.Add(element);
                    }
                    else
                    {
                        LayoutElemArea element = new LayoutElemArea(18, 0, 6, 6);
                        mlayoutAreaList.Add(element);
                    }

                    // A count of 1 gives remote stream 0 the whole grid. Any other count also adds
                    // a 6x6 inset at (18, 0). For a count of 2 the list is (0,0,3,3), (0,0,24,24),
                    // (18,0,6,6): remote stream 0 fills the grid and remote stream 1 sits in the
                    // inset.
                    switch (mLayoutNumber)
                    {
                        case 1:
                        {
                            LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 24);
                            mlayoutAreaList.Add(aElement);

                            break;
                        }
                        default:
                        {
                            LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 24);
                            mlayoutAreaList.Add(aElement);

                            LayoutElemArea bElement = new LayoutElemArea(18, 0, 6, 6);
                            mlayoutAreaList.Add(bElement);
                            break;
                        }
                    }

                }
                else if (layoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // Content only: the local camera gets a 3x3 corner and remote stream 0 the
                    // whole grid. DrawRemoteVideoLayoutElem refuses i >= 1 in this sub-mode, so no
                    // other remote stream is drawn.
                    LayoutElemArea aElement = new LayoutElemArea(0, 0, 3, 3);
                    mlayoutAreaList.Add(aElement);

                    LayoutElemArea element = new LayoutElemArea(0, 0, 24, 24);
                    mlayoutAreaList.Add(element);
                }
                // 普通布局
                else
                {
                    // With a count of 2 no corner area is added, so area 0 is the (0, 12, 24, 12)
                    // half for the local camera and area 1 the (0, 0, 24, 12) half for remote
                    // stream 0. For any other count the 3x3 corner holds the local camera and the
                    // two halves hold remote streams 0 and 1.
                    if (mLayoutNumber != 2)
                    {
                        LayoutElemArea element = new LayoutElemArea(0, 0, 3, 3);
                        mlayoutAreaList.Add(element);
                    }

                    switch (mLayoutNumber)
                    {
                        case 1:
                        {
                            // A count of 1 gives the list (0,0,3,3), (0,0,24,24), so the local
                            // camera is a corner over remote stream 0, which fills the grid.
                            LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 24);
                            mlayoutAreaList.Add(aElement);

                            break;
                        }
                        default:
                        {
                            UpdateVideoGridLayout(16f / 4.5f); 
                            if (mLayoutNumber == 2)
                            {
                                LayoutElemArea aElement = new LayoutElemArea(0, 12, 24, 12);
                                mlayoutAreaList.Add(aElement);

                                LayoutElemArea bElement = new LayoutElemArea(0, 0, 24, 12);
                                mlayoutAreaList.Add(bElement);

                            }
                            else
                            {
                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 12);
                                mlayoutAreaList.Add(aElement);

                                LayoutElemArea bElement = new LayoutElemArea(0, 12, 24, 12);
                                mlayoutAreaList.Add(bElement);                                
                            }

                            break;
                        }
                    }
                }
            }
            else
            {
                // 画廊模式
                if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    // Every gallery count gets tiles of equal size with no main region. Because of
                    // that, no branch here applies the mBCameraMax swap.
                    switch (mLayoutNumber)
                    {
                        case 1:
                            {
                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 24);
                                mlayoutAreaList.Add(aElement);
                                break;
                            }
                        case 2:
                            {
                                // Two 12-unit halves: the local camera takes the one at offset 0
                                // and remote stream 0 the one at offset 12.
                                UpdateVideoGridLayout(16f / 4.5f); 
                                LayoutElemArea aElement1 = new LayoutElemArea(0, 0, 24, 12);
                                mlayoutAreaList.Add(aElement1);
                                LayoutElemArea aElement = new LayoutElemArea(0, 12, 24, 12);
                                mlayoutAreaList.Add(aElement);
                                break;
                            }
                        case 3:
                            {
                                // For three elements the local camera takes (12, 0) and remote
                                // stream 1 takes (12, 12). Remote stream 0 is offset by 6, so it
                                // is centred beside them (6 + 12 + 6 = 24).
                                LayoutElemArea a1Element = new LayoutElemArea(12, 0, 12, 12);
                                mlayoutAreaList.Add(a1Element);

                                LayoutElemArea aElement = new LayoutElemArea(0, 6, 12, 12);
                                mlayoutAreaList.Add(aElement);
                                LayoutElemArea a2Element = new LayoutElemArea(12, 12, 12, 12);
                                mlayoutAreaList.Add(a2Element);
                                break;
                            }
                        case 4:
                            {
                                // Four quadrants in the order local camera (12,0), remote 0 (0,0),
                                // remote 1 (0,12), remote 2 (12,12).
                                LayoutElemArea a1Element = new LayoutElemArea(12, 0, 12, 12);
                                mlayoutAreaList.Add(a1Element);

                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 12, 12);
                                mlayoutAreaList.Add(aElement);

                                LayoutElemArea aaElement = new LayoutElemArea(0, 12, 12, 12);
                                mlayoutAreaList.Add(aaElement);

                                LayoutElemArea a2Element = new LayoutElemArea(12, 12, 12, 12);
                                mlayoutAreaList.Add(a2Element);

                                break;
                            }
                        case 5:
                        case 6:
                            {
                                // Counts 5 and 6 share six 12x8 tiles, two columns of three at
                                // offsets 0, 8 and 16, with a 64/24 ratio. For a count of 5 only
                                // four remote streams are drawn, so the sixth tile stays unused.
                                UpdateVideoGridLayout(64f / 24f); 
                                LayoutElemArea a1Element = new LayoutElemArea(12, 0, 12, 8);
                                mlayoutAreaList.Add(a1Element);
                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 12, 8);
                                mlayoutAreaList.Add(aElement);
                                LayoutElemArea aaElement = new LayoutElemArea(0, 8, 12, 8);
                                mlayoutAreaList.Add(aaElement);
                                LayoutElemArea aaaElement = new LayoutElemArea(0, 16, 12, 8);
                                mlayoutAreaList.Add(aaaElement);
                                LayoutElemArea a2Element = new LayoutElemArea(12, 8, 12, 8);
                                mlayoutAreaList.Add(a2Element);
                                LayoutElemArea a3Element = new LayoutElemArea(12, 16, 12, 8);
                                mlayoutAreaList.Add(a3Element);

                                break;
                            }
                        default:
                            {
                                // Seven or more elements, or a count below 1, get a 3x3 grid of
                                // 8x8 tiles, with the local camera at (16, 0).
                                // DrawRemoteVideoLayoutElem refuses i >= 8, so at most eight
                                // remote streams fill the other eight tiles.
                                LayoutElemArea a1Element = new LayoutElemArea(16, 0, 8, 8);
                                mlayoutAreaList.Add(a1Element);
                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 8, 8);
                                mlayoutAreaList.Add(aElement);
                                LayoutElemArea aaElement = new LayoutElemArea(0, 8, 8, 8);
                                mlayoutAreaList.Add(aaElement);
                                LayoutElemArea aaaElement = new LayoutElemArea(0, 16, 8, 8);
                                mlayoutAreaList.Add(aaaElement);
                                LayoutElemArea a2Element = new LayoutElemArea(8, 0, 8, 8);
                                mlayoutAreaList.Add(a2Element);
                                LayoutElemArea a3Element = new LayoutElemArea(8, 8, 8, 8);
                                mlayoutAreaList.Add(a3Element);
                                LayoutElemArea a31Element = new LayoutElemArea(8, 16, 8, 8);
                                mlayoutAreaList.Add(a31Element);
                                LayoutElemArea a32Element = new LayoutElemArea(16, 8, 8, 8);
                                mlayoutAreaList.Add(a32Element);
                                LayoutElemArea a33Element = new LayoutElemArea(16, 16, 8, 8);
                                mlayoutAreaList.Add(a33Element);
                                break;
                            }
                    }
                }
                // 演讲者
                else
                {
                    // Speaker mode: apart from a count of 1 and the nine-tile default, one large
                    // region goes to remote stream 0 and the rest are small tiles.
                    switch (mLayoutNumber)
                    {
                        case 1:
                            {
                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 24);
                                mlayoutAreaList.Add(aElement);
                                break;
                            }
                        case 2:
                        case 3:
                        case 4:
                            {
                                // Counts 2 to 4 share one layout. Area 0 (the local camera) is the
                                // (0, 18, 8, 6) strip slot and area 1 (remote stream 0) the (0, 0,
                                // 24, 18) main region. For a count of 2 only remote stream 0 is
                                // drawn and the other strip slots stay empty.
                                UpdateVideoGridLayout(64f / 27); 
                                LayoutElemArea a1Element = new LayoutElemArea(0, 18, 8, 6);
                                mlayoutAreaList.Add(a1Element);

                                LayoutElemArea aElement = new LayoutElemArea(0, 0, 24, 18);
                                mlayoutAreaList.Add(aElement);

                                LayoutElemArea aaElement = new LayoutElemArea(8, 18, 8, 6);
                                mlayoutAreaList.Add(aaElement);

                                LayoutElemArea aaaElement = new LayoutElemArea(16, 18, 8, 6);
                                mlayoutAreaList.Add(aaaElement);

                                // With mBCameraMax set, the local camera moves into the 24x18 main
                                // region and remote stream 0 into the first strip slot.
                                if (mBCameraMax)
                                {
                                    LayoutElemArea temp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = temp;
                                }
                                break;
                            }
                        case 5:
                            {
                                // Five areas: the local camera in the (18, 0) tile and remote
                                // stream 0 in the 18x18 region, centred by its offset of 3. Remote
                                // streams 1 to 3 take the tiles at 6, 12 and 18.
                                LayoutElemArea a5Element1 = new LayoutElemArea(18, 0, 6, 6);
                                mlayoutAreaList.Add(a5Element1);

                                LayoutElemArea a5Element2 = new LayoutElemArea(0, 3, 18, 18);
                                mlayoutAreaList.Add(a5Element2);

                                LayoutElemArea a5Element3 = new LayoutElemArea(18, 6, 6, 6);
                                mlayoutAreaList.Add(a5Element3);

                                LayoutElemArea a5Element4 = new LayoutElemArea(18, 12, 6, 6);
                                mlayoutAreaList.Add(a5Element4);

                                LayoutElemArea a5Element5 = new LayoutElemArea(18, 18, 6, 6);
                                mlayoutAreaList.Add(a5Element5);

                                // The swap puts the local camera in the 18x18 region and remote
                                // stream 0 in the (18, 0) tile.
                                if (mBCameraMax)
                                {
                                    LayoutElemArea temp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = temp;
                                }
                                break;
                            }
                        case 6:
                        case 7:
                        case 8:
                            {
                                // Counts 6 to 8 share eight areas: an 18x18 main region at (0, 0)
                                // for remote stream 0 and seven 6x6 tiles. The local camera takes
                                // the first tile. A count of 6 draws five remote streams, leaving
                                // the last two tiles unused.
                                LayoutElemArea a6Element = new LayoutElemArea(18, 0, 6, 6);
                                mlayoutAreaList.Add(a6Element);

                                LayoutElemArea a6ElementA = new LayoutElemArea(0, 0, 18, 18);
                                mlayoutAreaList.Add(a6ElementA);

                                LayoutElemArea a6Element1 = new LayoutElemArea(18, 6, 6, 6);
                                mlayoutAreaList.Add(a6Element1);

                                LayoutElemArea a6Element2 = new LayoutElemArea(18, 12, 6, 6);
                                mlayoutAreaList.Add(a6Element2);

                                LayoutElemArea a6Element3 = new LayoutElemArea(18, 18, 6, 6);
                                mlayoutAreaList.Add(a6Element3);

                                LayoutElemArea a6Element4 = new LayoutElemArea(12, 18, 6, 6);
                                mlayoutAreaList.Add(a6Element4);

                                LayoutElemArea a6Element5 = new LayoutElemArea(6, 18, 6, 6);
                                mlayoutAreaList.Add(a6Element5);

                                LayoutElemArea a6Element6 = new LayoutElemArea(0, 18, 6, 6);
                                mlayoutAreaList.Add(a6Element6);

                                if (mBCameraMax)
                                {
                                    LayoutElemArea temp = mlayoutAreaList[0];
                                    mlayoutAreaList[0] = mlayoutAreaList[1];
                                    mlayoutAreaList[1] = temp;
                                }

                                break;
                            }
                        default:
                            {
                                // Nine or more elements, or a count below 1, get nine equal 8x8
                                // tiles with no main region, so no swap is applied.
                                LayoutElemArea a8Element = new LayoutElemArea(16, 0, 8, 8);
                                mlayoutAreaList.Add(a8Element);
                                LayoutElemArea a8ElementA = new LayoutElemArea(0, 0, 8, 8);
                                mlayoutAreaList.Add(a8ElementA);
                                LayoutElemArea a8Element1 = new LayoutElemArea(0, 8, 8, 8);
                                mlayoutAreaList.Add(a8Element1);
                                LayoutElemArea a8Element2 = new LayoutElemArea(0, 16, 8, 8);
                                mlayoutAreaList.Add(a8Element2);
                                LayoutElemArea a8Element3 = new LayoutElemArea(8, 0, 8, 8);
                                mlayoutAreaList.Add(a8Element3);
                                LayoutElemArea a8Element4 = new LayoutElemArea(8, 8, 8, 8);
                                mlayoutAreaList.Add(a8Element4);
                                LayoutElemArea a8Element5 = new LayoutElemArea(8, 16, 8, 8);
                                mlayoutAreaList.Add(a8Element5);
                                LayoutElemArea a8Element6 = new LayoutElemArea(16, 8, 8, 8);
                                mlayoutAreaList.Add(a8Element6);
                                LayoutElemArea a8Element7 = new LayoutElemArea(16, 16, 8, 8);
                                mlayoutAreaList.Add(a8Element7);
                                break;
                            }
                    }
                }
            }
        }


        /// <summary>
        /// Builds a text key for the layout count passed in, using the same flag order as
        /// GetLayoutElemsPos. Along the way it records in mAiMode whether gallery or speaker mode
        /// applies.
        /// </summary>
        private string GetLayoutMode(int layoutNumber)
        {
            string ret = string.Empty;
            // mAiMode is cleared first. Only gallery counts 1 to 4 ("gallary") and every
            // speaker-mode count ("lecture") set it; content send, content receive and gallery
            // counts of 5 and up leave it empty.
            mAiMode = "";
            // 共享状态
            if (DataManager.GetInstance().IsContentSnd)
            {
                ret = "ContentSend_";
                switch (layoutNumber)
                {
                    // Counts 1 to 3 append their digit and all others append "default". For
                    // example, 4 gives "ContentSend_default", matching the case labels of the
                    // content-send layouts.
                    case 1: ret += layoutNumber.ToString();
                        break;
                    case 2: ret += layoutNumber.ToString();
                        break;
                    case 3: ret += layoutNumber.ToString();
                        break;
                    default: ret += "default";
                        break;
                }
            }
            // 内容接收模式
            else if (DataManager.GetInstance().IsContentRecv)
            {
                ret = "ContentRecv_";
                UILayoutContentRecvMode layoutMode = DataManager.GetInstance().ContentRecvLayoutMode;
                if (layoutMode == UILayoutContentRecvMode.DEFAULT || layoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                {
                    // This replaces the "ContentRecv_" prefix, so keys in these two sub-modes
                    // start with "LecturerMode_". For example, MULTI_PIC_ACTIVE_HIGH_PRIORITY with
                    // 7 gives "LecturerMode_A_6_7_8", and DEFAULT with 3 gives
                    // "LecturerMode_C_2_3_4".
                    ret = "LecturerMode_C_";
                    if (layoutMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY)
                        ret = "LecturerMode_A_";
                    switch (layoutNumber)
                    {
                        case 1:
                            ret += layoutNumber.ToString();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            ret += "2_3_4";
                            break;
                        case 5:
                            ret += layoutNumber.ToString();
                            break;
                        case 6:
                        case 7:
                        case 8:
                            ret += "6_7_8";
                            break;
                        default:
                            ret += "default";
                            break;
                    }
                }
                // 画中画
                else if (layoutMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                {
                    // For example, 1 gives "ContentRecv_TWO_PIC_PIP_1" and 4 gives
                    // "ContentRecv_TWO_PIC_PIP_default".
                    ret += "TWO_PIC_PIP_";
                    switch (layoutNumber)
                    {
                        case 1: ret += layoutNumber.ToString();
                            break;
                        default: ret += "default";
                            break;
                    }
                }
                // 仅内容
                else if (layoutMode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // The count is ignored here, so every count gives "ContentRecv_CONTENT_ONLY".
                    ret += "CONTENT_ONLY";
                }
                else
                {
                    // Any other sub-mode leaves no mode name in the key: "ContentRecv_1" for a
                    // count of 1, "ContentRecv_default" for anything else.
                    switch (layoutNumber)
                    {
                        case 1: ret += layoutNumber.ToString();
                            break;
                        default: ret += "default";
                            break;
                    }
                }
            }
            else
            {
                // 画廊模式
                if (DataManager.GetInstance().IsLayoutIsGalleryMode)
                {
                    ret = "GalleryMode_";
                    // The groups 1, 2, 3, 4, 5_6 and default match the case labels of the gallery
                    // layouts in GetLayoutElemsPos.
                    switch (layoutNumber)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                            ret += layoutNumber.ToString();
                            // Only counts 1 to 4 set mAiMode in gallery mode. A count of 5 gives
                            // "GalleryMode_5_6" with mAiMode left empty.
                            mAiMode = "gallary";
                            break;
                        case 5:
                        case 6:
                            ret += "5_6";
                            break;
                        default: ret += "default";
                            break;
                    }
                }
                // 讲者模式 
                else 
                {
                    ret = "LecturerMode_";
                    mAiMode = "lecture";
                    // The groups 1, 2_3_4, 5, 6_7_8 and default match the speaker-mode case labels
                    // in GetLayoutElemsPos. For example, 3 gives "LecturerMode_2_3_4" and 12 gives
                    // "LecturerMode_default".
                    switch (layoutNumber)
                    {
                        case 1:
                            ret += layoutNumber.ToString();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            ret += "2_3_4";
                            break;
                        case 5:
                            ret += "5";
                            break;
                        case 6:
                        case 7:
                        case 8:
                            ret += "6_7_8";
                            break;
                        default:
                            ret += "default";
                            break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 绘制每一个布局元素
        /// </summary>
        private void DrawRemoteVideoLayout()
        {
            // Both the area list from GetLayoutElemsPos and the current stream info must exist and
            // be non-empty. Otherwise nothing is drawn or cleared and only a log line is written.
            if (mlayoutAreaList == null || mStreamInfo == null)
            {
                log.Info("---layout---: mlayoutAreaList is null or mStreamInfo is null ");
                return;
            }

            if (mlayoutAreaList.Count <= 0 ||
                mStreamInfo?.layoutInfos == null || mStreamInfo.layoutInfos.Length == 0)
            {
                log.Info("---layout---: DrawRemoteVideoLayout layoutAreaList or layoutStreamInfo.layoutInfos not allow ");
                return;
            }

            int i = 0;
            // Area 0 belongs to the local camera, so at most Count - 1 remote streams fit. The
            // loop draws min(Count - 1, mLayoutNumber - 1) of them, leaving i at the first undrawn
            // index.
            for (; i < mlayoutAreaList.Count - 1 && i < mLayoutNumber - 1; i++)
            {
                DrawRemoteVideoLayoutElem(i);
            }

            // Every cell from the first undrawn index to the end of the stream list is cleared.
            // For example, a gallery count of 3 gives 3 areas, so with 5 streams it draws indexes
            // 0 and 1 and clears cells 2, 3 and 4.
            if (i < mStreamInfo.layoutInfos.Length)
            {
                for (; i < mStreamInfo.layoutInfos.Length; i++)
                {
                    ClearRemoteElem(i);
                }
            }
        }

        /// <summary>
        /// 绘制布局元素
        /// </summary>
        /// <param name="i">第几路视频</param>
        private void DrawRemoteVideoLayoutElem(int i)
        {
            // Index limits match the largest layouts: while sending content only three remote
            // areas exist (four quadrants), and otherwise the nine-tile layouts leave eight.
            if ((DataManager.GetInstance().IsContentSnd && i >= 3) || i >= 8)
            {
                log.Error("-------layout------: DrawRemoteVideoLayoutElem out of range i: " + i);
                return;
            }

            if (mlayoutAreaList == null || mStreamInfo == null)
            {
                log.Error("-------layout------: DrawRemoteVideoLayoutElem - mlayoutAreaList is null or mStreamInfo is null");
                return;
            }

            log.Info("-------layout------: drawremotelayout[" + i + "], mlayoutAreaList.Count=" + mlayoutAreaList.Count);

            if (mlayoutAreaList.Count - 1 < i)
            {
                log.Error("-------layout------: mlayoutAreaList count < index");
                return;
            }

            // While receiving content, the eight-area layout leaves seven remote areas, so indexes
            // 7 and up are refused. In CONTENT_ONLY only remote stream 0 has an area, so any later
            // index is refused.
            if (DataManager.GetInstance().IsContentRecv)
            {
                if (i >= 7)
                {
                    log.Info("---layout---: content recv DrawRemoteVideoLayoutElem out of range i: " + i);
                    return;
                }
                else if (DataManager.GetInstance().ContentRecvLayoutMode == UILayoutContentRecvMode.CONTENT_ONLY && i >= 1)
                {
                    log.Info("---layout---: content recv DrawRemoteVideoLayoutElem out of range i: " + i);
                    return;
                }
            }

            string name = string.Empty;
            if (mStreamInfo.layoutInfos != null && mStreamInfo.layoutInfos.Length > 0 && !string.IsNullOrEmpty(mStreamInfo.layoutInfos[i].remoteName))
            {
                byte[] bytes = Convert.FromBase64String(mStreamInfo.layoutInfos[i].remoteName);
                UTF8Encoding utf8 = new UTF8Encoding(false);
                name = utf8.GetString(bytes);
            }

            string paintElementName = "videoCell" + i; // Image element name in PainterWindow
            // Remote cells are registered under "videoCell" plus the stream index, for example
            // "videoCell2" for stream 2. GetBorderFromList returns null when no such cell is
            // registered.
            LayoutCell findImage = GetBorderFromList(paintElementName);
            if (mStreamInfo.layoutInfos == null || mStreamInfo.layoutInfos.Length == 0)
            {
                return;
            }
            bool IsMultiWindow = WindowShowMode != NemoClient.ViewModel.WindowMode.NormalWindow ? true : false;
            // The cell takes its content from the stream entry only in normal window mode. Its
            // position below is updated in every mode.
            if (WindowShowMode == WindowMode.NormalWindow)
            {
                findImage.UpdateLayoutCell(mStreamInfo.layoutInfos[i]);
            }
            // When this stream is received content, the cell is kept in mContentRecvViewBorder and
            // the size and window-move handlers are attached before OnContentRecvViewChanged runs.
            if (mStreamInfo.layoutInfos[i].layoutVideoState == LayoutVideoStateManaged.REMOTE_CONTENT_RECEIVING)
            {
                if (mStreamInfo.layoutInfos[i].isContent)
                {
                    mContentRecvViewBorder = findImage;
                    // Removing each handler before adding it keeps exactly one subscription across
                    // repeated draws. Removing a handler that was never attached does nothing.
                    findImage.SizeChanged -= ContentBdVideoCell_SizeChanged;
                    findImage.SizeChanged += ContentBdVideoCell_SizeChanged;

                    srcWin.LocationChanged -= CallSessionWindow_LocationChanged;
                    srcWin.LocationChanged += CallSessionWindow_LocationChanged;

                    OnContentRecvViewChanged();
                }
            }
            // Remote stream i uses area i + 1, because area 0 belongs to the local camera cell.
            UpdateLayoutImageItem(findImage, paintElementName, mlayoutAreaList[i + 1]);
        }

        /// <summary>
        /// 分析混屏信息，找到没有图像的布局元素，并清除
        /// </summary>
        /// <param name="info"></param>
        private void AnalyzeLayoutChangedInfo(LayoutChangedInfoManaged info)
        {
            // Needs both the new info and the previous mStreamInfo. If either one or its stream
            // list is missing, nothing is cleared.
            if (info == null || info.layoutInfos == null ||
                mStreamInfo == null || mStreamInfo.layoutInfos == null)
            {
                log.Info("AnalyzeLayoutChangedInfo new/old layoutStreamInfo is null ");
                return;
            }

            // The old length is read from mStreamInfo, so cells that are no longer needed are
            // found only if this runs before mStreamInfo is replaced with info.
            int oldLenth = mStreamInfo.layoutInfos.Length;
            int newLength = info.layoutInfos.Length;  //上次图像中实际填充的多少个，如果旧的图像超过实际填充的，要清掉。
            // Matching starts at index 0 only in gallery mode without content receive. In every
            // other state index 0 is skipped.
            int beginIndex = (DataManager.GetInstance().IsLayoutIsGalleryMode && !DataManager.GetInstance().IsContentRecv) ? 0 : 1;

            // 找出被拿走的位置
            int count = 0;// 给上移统计用的
            // Both loops stay below MAX_ELEM_NUM - 1 and within their own list lengths, so
            // indexing either stream list stays in range.
            for (int i = beginIndex; (i < MAX_ELEM_NUM - 1) && (i < newLength); i++)
            {
                // 先确定该坐标是否有效
                bool bFound = false;

                for (int j = beginIndex; j < MAX_ELEM_NUM - 1 && j < oldLenth; j++)
                {
                    if (info.layoutInfos[i].participantId == mStreamInfo.layoutInfos[j].participantId
                        && info.layoutInfos[i].isContent == mStreamInfo.layoutInfos[j].isContent)
                    {
                        if (i == j) continue;
                        int index1 = ((j < newLength) ? (j) : (newLength - 1));
                        // 不是第几个的问题，调的是第几的位置，该i上面的都已经处理转移，real表示真实的位置
                        int index2 = i;
                        // 匹配位置变化
                        if (index1 != index2)
                        {
                            if (index1 > index2)
                            {
                                if (info.layoutInfos[i].remoteType == DevTypeManaged.DEV_TYPE_PSTN)
                                {
                                    // 如果那个是电话，就不要动它了
                                    break;// 当前这个换位置了，则要找下一个空位(我在原来的地方被电话站着，我要去别的空位)
                                }
                            }
                            else
                            {
                                // index1 < index2
                                if (info.layoutInfos[index1].remoteType == DevTypeManaged.DEV_TYPE_PSTN)
                                {
                                    // 如果那个是电话，就不要动它了
                                    break;
                                }
                            }
                            break;
                        }

                    }

                }
                if (bFound)
                {
                    count++;
                    if ((count) >= newLength) break; // 所有空位处理完毕，break
                }
            }
            // 清除那些没有用到的画布
            if (newLength < oldLenth)
            {
                // Cells past the new length are cleared. For example, going from 5 streams to 3
                // clears cells 3 and 4, and an equal or longer new list clears nothing.
                for (int i = newLength; i < oldLenth; i++)
                {
                    ClearRemoteElem(i);
                }
            }
        }
        /// <summary>
        /// 在图像列表中查找名为 elemName 的元素是否存在
        /// </summary>
        /// <returns></returns>
        private bool FindLayoutImageItem(string elemName)
        {
            LayoutCell findImage = null;
            try
            {
                // Returns true only when the name is present with a non-null cell. Any exception
                // from the lookup is logged at debug level and reported as not found.
                mLayoutCellList.TryGetValue(elemName, out findImage);
                if (findImage != null)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                log.Debug("---layout---: FindLayoutImageItem elemName: " + elemName + "exception: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 在图像列表中查找名为 borderName 的元素
        /// </summary>
        private LayoutCell GetBorderFromList(string borderName)
        {
            LayoutCell findImage = null;
            try
            {
                // A missing name and a failed lookup both give null. A failed lookup is also
                // logged at debug level.
                mLayoutCellList.TryGetValue(borderName, out findImage);
                if (findImage != null)
                {
                    return findImage;
                }
                return null;
            }
            catch (Exception e)
            {
                log.Debug("---layout---: GetBorderFromList borderName: " + borderName + "exception: " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// 绘制通话图标
        /// </summary>
        /// <param name="UpdateVideoIconNow">是否立即显示</param>
        private void DrawCameraVideoLayout(bool UpdateVideoIconNow = false)
        {
            // The local camera always uses this one fixed cell name, whatever the layout.
            string elemName = "cameraCellName";  // Image element name in PainterWindow
            log.Info(string.Format($"---video elemt--- DrawCameraVideoLayout,mlayoutAreaList.count:{mlayoutAreaList?.Count}"));
            LayoutCell findImage = GetBorderFromList(elemName);
            // The cell is placed in area 0 only if the list has entries. Before GetLayoutElemsPos
            // has filled the list, this call does not position it.
            if (mlayoutAreaList != null && mlayoutAreaList.Count > 0)
            {
                UpdateLayoutImageItem(findImage, elemName, mlayoutAreaList[0]);

            }
            // With video muted, the preview gets no video element, only the display name and the
            // audio mute state.
            if (mVideoMuteState)
            {
                findImage.UpdateLocalPreview(null, AppUIState.getIntance().DisplayName, mAudioMuteState, true, true);
            }
            else
            {
                // With video on, only normal window mode attaches a camera element. In other
                // window modes no preview update is made at all.
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    // The video element for the CAMERA_OUTSIDE capture device is taken from the
                    // Nemo service and shown in the local cell.
                    FrameworkElement camera1 = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.CAMERA_OUTSIDE);
                    findImage.UpdateLocalPreview(camera1, AppUIState.getIntance().DisplayName, mAudioMuteState, false, true, WindowShowMode != NemoClient.ViewModel.WindowMode.NormalWindow ? true : false);
                }
            }

        }

        #endregion 布局
    }
}
