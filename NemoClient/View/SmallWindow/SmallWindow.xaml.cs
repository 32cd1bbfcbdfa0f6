/*
 * Shows the call's video in a small floating window with a hover toolbar for camera, mic,
 * mini-view and exit. The video is the local camera when the stream has no layouts, or otherwise
 * the element the call-session view model publishes. It is placed in a WinForms ElementHost inside
 * winVedio, and the view model pushes changes through its updateSmallVideo and removeChild events.
 * Three overlay grids show video, no video or holding, and OnholdProcess picks among them. Closing
 * only hides the window, so the same instance is reused. The toolbar host hides about two seconds
 * after the mouse leaves.
 */
using NemoClient.Locator;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using NemoFramework.Service;
using UICommons.Base;
using WinXYSDK;
using NemoClient.ViewModel;
using UICommons.CustomControl;
using Application = System.Windows.Application;

namespace NemoClient.View.SmallWindow {
    /// <summary>
    /// SmallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SmallWindow : OWindow {

        /// <summary>
        /// The same view model instance the rest of the client gets from the locator, so state set
        /// here is shared with the call window.
        /// </summary>
        private CallSessionViewModel vm = ViewModelLocator.Instance.CallSessionVM;
        /// <summary>
        /// Refreshed on load and again before each drag message, so it is read only after the
        /// window has a native handle.
        /// </summary>
        private IntPtr Handle = IntPtr.Zero; //Small winInfo handle
        /// <summary>
        /// The press position in window coordinates; Elemt_PreviewMouseMove measures each move
        /// against it.
        /// </summary>
        private Point pointDragposition = new Point();
        bool isinDrag = false;
        /// <summary>
        /// WinForms host for the video element; it is itself set as winVedio's child once an
        /// element arrives.
        /// </summary>
        System.Windows.Forms.Integration.ElementHost elemhost = new System.Windows.Forms.Integration.ElementHost();
        private FrameworkElement currentElelent = null;
        /// <summary>
        /// The hover flag, timer and countdown are static, so every SmallWindow instance shares one
        /// countdown.
        /// </summary>
        private static bool isMouseEnterSmallwindow = false;
        private static DispatcherTimer timer;
        public bool Holding = false;
        /// <summary>
        /// Ticks left before the toolbar hides. At 100 ms per tick, 20 ticks is about 2 seconds.
        /// </summary>
        private static int count = 20;

        public SmallWindow() {
            InitializeComponent();
            // The toolbar inside the ElementHost is a tree of its own and inherits nothing.
            DataContext = minigrid.DataContext = vm;
        }

        /// <summary>
        /// Resets every toolbar and overlay to its default: the hover bar is hidden, the no-video
        /// grid is shown and camera, mic and mini-view buttons follow the view model. The hand and
        /// speaker checks then override the mic buttons exactly as MuteStateChange does.
        /// </summary>
        private void InitToolBarState() {
            GridtoolbarSmallWindow.Visibility = Visibility.Visible;

            miniBarwindowHost.Visibility = Visibility.Hidden;

            btnToMiniwindow.Visibility = Visibility.Visible;
            closeCameraSmallWindow.Visibility = vm.CloseCameraVisible;
            openCameraSmallWindow.Visibility = vm.OpenCameraVisible;
            Mute.Visibility = vm.MuteMicVisible;
            UnMute.Visibility = vm.UnMuteVisible;
            exitSmallWindow.Visibility = Visibility.Visible;
            BorderMiniWindow.Visibility = vm.MiniWindowVisibility;
            GriShowNovideo.Visibility = Visibility.Visible;
            GridonHolding.Visibility = Visibility.Hidden;
            if ( vm.HandsUpBtnVisible == Visibility.Visible || vm.HandsDownBtnVisible == Visibility.Visible ) {
                UnMute.Visibility = Visibility.Visible;
            } else if ( vm.EndSpeakerBtnVisible == Visibility.Visible ) {
                Mute.Visibility = Visibility.Visible;
            }
        }

        private void root_Loaded( object sender, RoutedEventArgs e ) {
            // The loaded command receives this window, so the view model can act on it before the
            // toolbar is reset.
            vm.SmallwindowLoadedCommand.Execute( this );
            this.InitToolBarState();
            // These subscriptions let the view model replace or detach the small window's video
            // without a reference to the view's internals.
            ViewModelLocator.Instance.CallSessionVM.updateSmallVideo += UpdateSmallVideoElement;
            ViewModelLocator.Instance.CallSessionVM.removeChild += RemoveWinVideoChild;
            // With no remote layouts, the small window shows the user's own camera, labelled with
            // the user's display name.
            if ( isInlocal ) {

                FrameworkElement elt = NemoServiceFactory.getNemoService().getVideoElement4Camera( VideoCaptureOrdinalManaged.VideoCaptureOrdinalManaged_LOCAL_CAMERA_CONTENT1 );
                vm.MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                UpdateSmallVideoElement( elt, Holding );
            } else {
                UpdateSmallVideoElement( vm?.SmallWindowElement, Holding );
            }
            // Handle is read last, after the window has loaded.
            Handle = new WindowInteropHelper( this ).Handle;
        }

        private void ChangeSmallMiniwindow_Click( object sender, RoutedEventArgs e ) {
            vm?.Action_SmallMiniWindowChange();
            // Reads the visibility back from the view model after the toggle has changed it.
            BorderMiniWindow.Visibility = vm.MiniWindowVisibility;
        }

        private void closeCameraSmallWindow_Click( object sender, RoutedEventArgs e ) {
            vm.Action_CloseCamera();
            if ( isInlocal ) {
                // Locally the camera view is hidden at once; CameraStateChanged then settles which
                // overlay grid is shown.
                Gridvideo.Visibility = Visibility.Hidden;
            }
            CameraStateChanged();
        }
        private void openCameraSmallWindow_Click( object sender, RoutedEventArgs e ) {
            vm.Action_OpenCamera();
            if ( isInlocal ) {
                FrameworkElement elt = NemoServiceFactory.getNemoService().getVideoElement4Camera( VideoCaptureOrdinalManaged.VideoCaptureOrdinalManaged_LOCAL_CAMERA_CONTENT1 );
                vm.MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                UpdateSmallVideoElement( elt, Holding );
            }
            CameraStateChanged();
        }
        private void CameraStateChanged() {
            openCameraSmallWindow.Visibility = vm.OpenCameraVisible;
            closeCameraSmallWindow.Visibility = vm.CloseCameraVisible;
            // Re-runs the overlay choice, because the local no-video/video choice depends on the
            // camera state just changed.
            OnholdProcess( this.Holding );
        }

        private void MuteBtnSmallWindow_Click( object sender, RoutedEventArgs e ) {
            // While the end-speaker button is visible, muting is refused with a notice instead of
            // muting the mic.
            if ( vm.EndSpeakerBtnVisible == Visibility.Visible ) {
                var window = new NotifyWindow(
                     (string)Application.Current.FindResource( "exitContentWindowTitle" ),
                    (string)Application.Current.FindResource( "forceMuteinSmallwindowTomute" ) ) {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                window.ShowDialog();
            } else {
                vm.Action_MuteMic();
                this.MuteStateChange();
            }
        }

        private void UnMuteBtnSmallWindow_Click( object sender, RoutedEventArgs e ) {
            // While either hand button is visible, unmuting is refused with a notice instead.
            if ( vm.HandsUpBtnVisible == Visibility.Visible || vm.HandsDownBtnVisible == Visibility.Visible ) {
                var window = new NotifyWindow(
                       (string)Application.Current.FindResource( "exitContentWindowTitle" ),
                       (string)Application.Current.FindResource( "forceMuteinSmallwindow" ) ) {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                window.ShowDialog();
            } else {
                vm.Action_UnMuteMic();
                this.MuteStateChange();
            }

        }

        /// <summary>
        /// The view model's mute flags are applied first, then overridden. When a hand button is
        /// visible, UnMute is forced visible; otherwise, when the end-speaker button is visible,
        /// Mute is.
        /// </summary>
        private void MuteStateChange() {
            Mute.Visibility = vm.MuteMicVisible;
            UnMute.Visibility = vm.UnMuteVisible;
            if ( vm.HandsUpBtnVisible == Visibility.Visible || vm.HandsDownBtnVisible == Visibility.Visible ) {
                UnMute.Visibility = Visibility.Visible;
            } else if ( vm.EndSpeakerBtnVisible == Visibility.Visible ) {
                Mute.Visibility = Visibility.Visible;
            }
        }
        private void exitSmallWindow_Click( object sender, RoutedEventArgs e ) {

            ExitSmallWindow();
            // The call window gets back the state it had before it was minimized into the small
            // window; full screen is Maximized with its full-screen flag still set.
            if ( vm.LastWindowState == WindowState.Maximized ) {
                // Normal is assigned first, so the Maximized assignment is a change from the value
                // just stored rather than a repeat of it.
                vm.WindowState = WindowState.Normal;
                vm.WindowState = WindowState.Maximized;
            } else {
                vm.WindowState = WindowState.Normal;
            }
        }
        public void ExitSmallWindow() {
            // closing=true forces the current video element to be detached, even though it is the
            // current element, so the call window can take it back.
            ClearElementParent( currentElelent, true );
            vm.Action_SmallWindow();
            Hide();

        }
        private void GridMiniwindow_MouseMove( object sender, MouseEventArgs e ) {
            Control_MouseEnter();
        }
        private void MainSmallWindow_MouseEnter( object sender, MouseEventArgs e ) {
            Control_MouseEnter();
            e.Handled = false;
        }

        private void MainSmallWindow_MouseLeave( object sender, MouseEventArgs e ) {
            Control_MouseLeave();
            e.Handled = false;
        }

        private void Control_MouseEnter() {
            // Each entry refills the countdown, so leaving again always starts a full two-second
            // wait.
            count = 20;
            isMouseEnterSmallwindow = true;

            miniBarwindowHost.Visibility = Visibility.Visible;
        }

        private void Control_MouseLeave() {
            isMouseEnterSmallwindow = false;
            TimerWhenMouseLeave();
        }

        private void TimerWhenMouseLeave() {
            // Only one timer runs at a time; a leave while it is already running just lets that
            // countdown continue.
            if ( null == timer ) {
                timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds( 100 ) };
                timer.Start();
            } else {
                return;
            }
            timer.Tick += new EventHandler( ( s, arg ) => {
                // Each tick subtracts one, and adds it back while the mouse is inside. The count
                // therefore only falls while the pointer is outside, and re-entering also resets
                // it to 20.
                count--;
                if ( isMouseEnterSmallwindow ) {
                    count++;
                }
                if ( count == 0 ) {
                    timer.Stop();
                    // The timer is nulled so the next mouse leave creates a fresh one.
                    timer = null;

                    //Set navigation bar invisible.
                    miniBarwindowHost.Visibility = Visibility.Hidden;
                }
            } );
        }

        public void UpdateSmallVideoElement( FrameworkElement elemt, bool isholding ) {
            this.MuteStateChange();
            if ( elemt != null ) {
                // Removing before adding keeps this drag handler attached only once, however often
                // the element is passed in.
                elemt.MouseLeftButtonDown -= Elemt_MouseLeftButtonDownVerify;
                elemt.MouseLeftButtonDown += Elemt_MouseLeftButtonDownVerify;
            }
            // Nothing changes if the same element is already hosted under the same hold state, so
            // repeated view-model updates don't rebuild the host.
            if ( elemhost?.Child == elemt && currentElelent == elemt && Holding == isholding )
                return;

            Holding = isholding;
            // currentElelent records the element as passed in, before any local-camera
            // substitution below.
            InitToolBarState();
            currentElelent = elemt;

            this.OnholdProcess( Holding );

            // In local mode the passed element is ignored. A closed camera, shown by
            // OpenCameraVisible being Visible, yields no video; otherwise the local camera element
            // is detached from its old parent and used.
            if ( isInlocal ) {
                if ( vm.OpenCameraVisible == Visibility.Visible ) {
                    elemt = null;
                } else {
                    FrameworkElement elt = NemoServiceFactory.getNemoService().getVideoElement4Camera( VideoCaptureOrdinalManaged.VideoCaptureOrdinalManaged_LOCAL_CAMERA_CONTENT1 );
                    vm.MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                    ClearElementParent( elt );
                    elemt = elt;
                }
                // Cleared so a later remote update doesn't reuse the element from before local
                // mode.
                vm.SmallWindowElement = null;
            }
            if ( elemt != null ) {
                elemhost.Name = "Oelemhost";
                // A WPF element can have only one parent, so it is removed from any Border holding
                // it before it goes into the host.
                if ( elemt.Parent is Border && elemt.Parent != this ) {
                    ( (Border)elemt.Parent ).Child = null;
                }
                // Hovering the video must count as hovering the window, so enter and leave feed
                // the same toolbar countdown.
                elemt.IsHitTestVisible = true;
                elemt.MouseEnter -= Elemt_MouseEnter;
                elemt.MouseEnter += Elemt_MouseEnter;
                elemt.MouseLeave -= Elemt_MouseLeave;
                elemt.MouseLeave += Elemt_MouseLeave;
                //clear elt event firstly
                elemt.MouseLeftButtonDown -= Elemt_MouseLeftButtonDownVerify;
                elemt.MouseLeftButtonDown += Elemt_MouseLeftButtonDownVerify;
                // Press and release set the drag flag and start point that Elemt_PreviewMouseMove
                // uses. These lambdas are added on every call that reaches this point.
                elemt.MouseLeftButtonDown += new MouseButtonEventHandler( ( s, e ) => { pointDragposition = e.GetPosition( this ); } );
                elemt.MouseLeftButtonDown += new MouseButtonEventHandler( ( s, e ) => { isinDrag = true; } );
                elemt.MouseLeftButtonUp += new MouseButtonEventHandler( ( s, e ) => { isinDrag = false; } );
                elemt.MouseLeave += new MouseEventHandler( ( s, e ) => { isinDrag = false; } );
                elemhost.Child = elemt;
                winVedio.Child = elemhost;
            }
        }

        private void Elemt_MouseLeftButtonDown( object sender, MouseButtonEventArgs e ) {

            if ( e.LeftButton == MouseButtonState.Pressed ) {
                DragMove();
                e.Handled = false;
            }
        }
        private void Elemt_MouseLeftButtonDownVerify( object sender, MouseEventArgs e ) {
            if ( e.LeftButton == MouseButtonState.Pressed ) {
                // Mouse capture is released before a WM_SYSCOMMAND with value 0xF012 is sent to
                // this window's handle.
                UICommons.Base.Win32.ReleaseCapture();
                Handle = new WindowInteropHelper( this ).Handle;
                UICommons.Base.Win32.SendMessage( Handle, (int)UICommons.Base.Win32.WindowMessage.WM_SYSCOMMAND, 0xF012, 0 );
            }
        }
        private void Elemt_PreviewMouseMove( object sender, MouseEventArgs e ) {
            Point pointLocation = e.GetPosition( this );
            if ( isinDrag ) {
                pointLocation = e.GetPosition( this );

                // Only one axis moves per event: X if it changed, else Y. For example, pressing at
                // (50,40) and moving to (53,45) adds 3 to Left and leaves Top unchanged for that
                // event.
                if ( pointLocation.X != pointDragposition.X ) {
                    double dirVaue = pointLocation.X - pointDragposition.X;
                    this.Left += ( dirVaue );
                } else if ( pointLocation.Y != pointDragposition.Y ) {
                    double dirVaue = pointLocation.Y - pointDragposition.Y;
                    this.Top += ( dirVaue );
                }
            }

        }
        private void ClearElementParent( FrameworkElement element, bool closing = false ) {
            // The current element is left alone unless the window is closing or exiting, so
            // updates don't detach what is on show.
            if ( currentElelent == element && !closing ) {
                return;
            }

            if ( element == null ) {
                return;
            }
            // A Border parent has its Child cleared. Any other parent that isn't this window
            // empties the ElementHost instead.
            if ( element.Parent is Border || element.Parent != this ) {
                if ( element?.Parent is Border ) {
                    if ( (Border)element?.Parent != null ) {
                        ( (Border)element?.Parent ).Child = null;
                    }
                } else {
                    elemhost.Child = null;
                }
            }


        }


        private void Elemt_MouseLeave( object sender, MouseEventArgs e ) {
            Control_MouseLeave();
            e.Handled = false;
        }

        private void Elemt_MouseEnter( object sender, MouseEventArgs e ) {
            Control_MouseEnter();
            e.Handled = false;
        }
        /// <summary>
        /// Remove windows video child control
        /// </summary>
        public void RemoveWinVideoChild() {
            if ( elemhost != null ) {
                if ( elemhost.Child != null ) {
                    elemhost.Child = null;
                }
            }
        }

        /// <summary>
        /// Exactly one of the three overlay grids ends up visible. Hold shows the holding grid
        /// under the user's own name. Otherwise local mode follows the camera state, and remote
        /// mode follows whether an element is current.
        /// </summary>
        public void OnholdProcess( bool hoding ) {
            if ( hoding ) {
                vm.MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                Gridvideo.Visibility = Visibility.Hidden;
                GriShowNovideo.Visibility = Visibility.Hidden;
                GridonHolding.Visibility = Visibility.Visible;

            } else {
                if ( isInlocal ) {
                    if ( vm.OpenCameraVisible == Visibility.Visible ) {
                        Gridvideo.Visibility = Visibility.Hidden;
                        GriShowNovideo.Visibility = Visibility.Visible;
                        GridonHolding.Visibility = Visibility.Hidden;
                    } else {
                        Gridvideo.Visibility = Visibility.Visible;
                        GriShowNovideo.Visibility = Visibility.Hidden;
                        GridonHolding.Visibility = Visibility.Hidden;
                    }
                } else {
                    if ( currentElelent == null ) {
                        Gridvideo.Visibility = Visibility.Hidden;
                        GriShowNovideo.Visibility = Visibility.Visible;
                        GridonHolding.Visibility = Visibility.Hidden;
                    } else {
                        Gridvideo.Visibility = Visibility.Visible;
                        GriShowNovideo.Visibility = Visibility.Hidden;
                        GridonHolding.Visibility = Visibility.Hidden;
                    }
                }


            }
        }


        private void smallRoot_Closing( object sender, System.ComponentModel.CancelEventArgs e ) {
            // The video is detached before hiding so it can be given to another parent while this
            // window is hidden.
            RemoveWinVideoChild();
            if ( currentElelent != null ) {
                ClearElementParent( currentElelent, true );
            }
            Hide();
            // Cancelling turns close into hide, so the window and its subscriptions stay alive for
            // reuse.
            e.Cancel = true;
        }

        private bool isInlocal {
            get {
                // Local means StreamInfo is null or its layoutInfos array is empty. A non-null
                // StreamInfo with null layoutInfos gives false, because the null-conditional
                // length compares unequal to 0.
                if ( AppUIState.getIntance().StreamInfo?.layoutInfos.Length == 0 || AppUIState.getIntance().StreamInfo == null ) {
                    return true;
                } else {
                    return false;
                }

            }
        }

        private void smallRoot_IsVisibleChanged( object sender, DependencyPropertyChangedEventArgs e ) {
            // On show, without hold, the video is re-attached: the local camera only if it is
            // open, otherwise the view model's element.
            if ( IsShowing ) {
                if ( !Holding )
                {
                    if ( isInlocal ) {
                        if ( vm.OpenCameraVisible != Visibility.Visible ) {
                            FrameworkElement elt = NemoFramework.Service.NemoServiceFactory.getNemoService().getVideoElement4Camera( VideoCaptureOrdinalManaged.VideoCaptureOrdinalManaged_LOCAL_CAMERA_CONTENT1 );
                            vm.MiniWindowActiveSpeakername = AppUIState.getIntance().DisplayName;
                            UpdateSmallVideoElement( elt, Holding ); //是本地图像，发言人窗口显示摄像头的视图
                        }
                    } else {
                        UpdateSmallVideoElement( vm.SmallWindowElement, Holding );
                    }
                }
            }
            // The toolbar and overlays are reset on both show and hide.
            InitToolBarState();
            this.OnholdProcess( Holding );
        }
    }
}
