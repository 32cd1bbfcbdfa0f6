/*
 * Hosts the logged-in view: dialling a typed number, a call record, a contact or the user's own
 * meeting number; the conference, folder and settings tabs; and device choice with a local camera
 * preview. AppUIState pushes SDK and REST results into the public methods, and most of them hand
 * the results on to DataManager or the general settings page. Dialling only sets call state and
 * asks AppUIState to look the number up. The answer comes back in onCallUrlInfo, which also
 * records the dialled device. A close is turned into a hide unless SetKickoutFlag(true) ran first;
 * a real close then releases the preview camera and the folder browser.
 */
using log4net;
using NemoClient.Locator;
using NemoClient.ViewModel;
using NemoFramework.Module.RestAPI;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using WinXYSDK;

namespace NemoClient.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// Main window after login: dial page with call records and contacts, the cloud meeting room,
    /// the conference and folder web pages, and the settings pages. AppUIState hands it the SDK
    /// results it owns through the public methods below.
    /// </summary>
    public partial class MainWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(MainWindow).Name);
        /// <summary>
        /// Follows IsVisible through Window_IsVisibleChanged, so it also turns false when
        /// Window_Closing hides the window.
        /// </summary>
        public bool mIsShow = false;
        /// <summary>
        /// Stays false while closes are cancelled and turned into hides; it becomes true only when
        /// a close really goes through.
        /// </summary>
        public bool mIsClosed = false;
        /// <summary>
        /// While false, Window_Closing cancels every close and hides instead. SetKickoutFlag and
        /// GeneralPage_LogoutClicked set it.
        /// </summary>
        private bool mKickout = false;
        /// <summary>
        /// True only while LoadDevices refills the three device boxes, so Device_SelectionChanged
        /// ignores the selections that FillDevices makes and does not send the saved devices back
        /// to the SDK and settings.
        /// </summary>
        private bool mFillingDevices = false;
        /// <summary>
        /// Both settings pages live as long as the window. The general page also receives the
        /// profile, email and server route results forwarded below.
        /// </summary>
        private SettingsGeneralPage mGeneralPage = new SettingsGeneralPage();
        private SettingsCloudMeetingPage mCloudMeetingPage = new SettingsCloudMeetingPage();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = DataManager.GetInstance();
            // A logout from the general page goes through GeneralPage_LogoutClicked, which marks
            // the coming close as real.
            mGeneralPage.LogoutClicked += GeneralPage_LogoutClicked;
            GeneralFrame.Content = mGeneralPage;
            CloudMeetingFrame.Content = mCloudMeetingPage;
        }

        #region called by AppUIState
        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            DeviceInfo lastDevice = AppUIState.getIntance().SelectedDevice;
            DataManager.GetInstance().onCallUrlInfo(urlInfo, AppUIState.getIntance().CallType, result);
            // DataManager sets a new SelectedDevice only for a number it dials, so only those are
            // recorded.
            DeviceInfo device = AppUIState.getIntance().SelectedDevice;
            if (device != null && device != lastDevice)
            {
                // The record is stored under the logged-in user name, and then the login view
                // model is asked to reload the record list.
                NemoServiceFactory.getNemoService().dbAddCallRecordInfo(ViewModelLocator.Instance.LoginVM.UserName, new CallRecord(device).convertToCallRecordInfo());
                ViewModelLocator.Instance.LoginVM.GetCallRecordInfoList();
            }
        }

        /// <summary>
        /// Rebuilds the list newest first by date. Each item shows name, number and time and keeps
        /// only the number in Tag for the double-click dial; an empty list leaves the box empty.
        /// </summary>
        public void onCallRecordListChanged(List<DBCallRecordInfo> callRecordList)
        {
            CallRecordList.Items.Clear();
            foreach (DBCallRecordInfo info in callRecordList.OrderByDescending(r => r.date))
            {
                CallRecord record = new CallRecord(info);
                AddDialItem(CallRecordList, record.Peer.DisplayName + "  " + record.Peer.Number + "  " + record.ShowTime, record.Peer.Number);
            }
        }

        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            // A failed or empty answer keeps the contacts already shown instead of clearing them.
            if (result != RestAPIResults.OK || enterpriseContacts == null || enterpriseContacts.contacts == null)
            {
                log.Warn("onEnterContactsEvent no contacts, result: " + result);
                return;
            }
            ContactList.Items.Clear();
            foreach (var contact in enterpriseContacts.contacts)
            {
                AddDialItem(ContactList, contact.displayName + "  " + contact.number, contact.number);
            }
        }

        public void onUserProfileChanged(UserProfile profile)
        {
            // The profile goes to DataManager for the bindings and to the general page for its own
            // fields.
            DataManager.GetInstance().onUserProfileChanged(profile);
            mGeneralPage.onUserProfileChanged(profile);
        }

        public void onCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {
            DataManager.GetInstance().onCloudMeetingListChanged(rooms, result);
        }

        /// <summary>
        /// The password window that the settings page opened is owned by this window.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            // ToList takes a copy first, because an OK result closes the window and so changes
            // OwnedWindows while the loop runs.
            foreach (ChangePasswordWindow window in OwnedWindows.OfType<ChangePasswordWindow>().ToList())
            {
                window.onRestChangedPasswordResult(result);
            }
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            // This method and the three after it only forward to the general settings page, which
            // owns the email binding and server route controls.
            mGeneralPage.onRestBindEmailResult(result);
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            mGeneralPage.onRestCheckRegisterFormatResult(result);
        }

        public void onAccessServerValidateMailSuccessed()
        {
            mGeneralPage.onAccessServerValidateMailSuccessed();
        }

        public void UpdateServerRouteSelected()
        {
            mGeneralPage.UpdateServerRouteSelected();
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            // The device lists are refreshed only while the video settings page is current; on
            // other pages they are filled when that page is next selected.
            if (AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
                LoadDevices();
        }

        public void OpenConferenceJoinWebBrowser()
        {
            string url = AppUIState.getIntance().Html5Urls.conferenceJoinUrl;
            // Without a join address from the server, the page already shown stays.
            if (!string.IsNullOrEmpty(url))
                ConferenceWeb.Source = new Uri(url);
        }

        public void setServerConnected(bool connected)
        {
            DataManager.GetInstance().ServerConnected = connected;
        }

        /// <summary>
        /// Set before AppUIState closes this window for a kick-out or a logout, so the close is not
        /// turned into a hide.
        /// </summary>
        public void SetKickoutFlag(bool kickout)
        {
            mKickout = kickout;
        }

        public void ReleaseLocalCamera()
        {
            // Returns early when no preview is hosted, so StopCamera runs only after
            // SetTabs_SelectionChanged has hosted one. Clearing Content turns a second call into a
            // no-op.
            if (PreviewHost.Content == null)
                return;
            NemoServiceFactory.getNemoService().StopCamera(VideoCaptureOrdinalManaged.LocalPreview);
            PreviewHost.Content = null;
        }

        public void CleanFolersWeb()
        {
            (FoldersHost.Content as WebBrowser)?.Dispose();
            FoldersHost.Content = null;
        }
        #endregion

        #region dial
        private void AddDialItem(ListBox list, string text, string number)
        {
            // Tag holds the bare number, so a double-click dials the number and not the display
            // text.
            list.Items.Add(new ListBoxItem() { Content = text, Tag = number });
        }

        /// <summary>
        /// Same preparation as a web-link call: the lookup answer comes back through onCallUrlInfo,
        /// which dials with the CallType set here.
        /// </summary>
        private void Dial(string number, UIDialType type)
        {
            // Blank or whitespace-only input is ignored before any call state changes.
            if (string.IsNullOrWhiteSpace(number))
                return;
            AppUIState state = AppUIState.getIntance();
            state.CallType = type;
            state.CallSessionMode = UICallSessionMode.CallOnly;
            state.IsScheduledMeeetingControl = false;
            state.mAnonymousCall = false;
            // The trimmed number is URL-encoded as GB2312: " 1234 " becomes "1234", and non-ASCII
            // characters become %XX escapes of their GB2312 bytes. This encoded form is both
            // stored in callNumber and passed to PrepareToMakeCall.
            string numberEncode = HttpUtility.UrlEncode(number.Trim(), Encoding.GetEncoding("GB2312"));
            DataManager.GetInstance().callNumber = numberEncode;
            state.PrepareToMakeCall(numberEncode);
        }

        private void Dial_Click(object sender, RoutedEventArgs e)
        {
            // Each dial button carries its UIDialType in Tag, so one handler serves buttons of
            // different call types.
            Dial(DialNumberTB.Text, (UIDialType)((Button)sender).Tag);
        }

        private void MyMeeting_Click(object sender, RoutedEventArgs e)
        {
            Dial(DataManager.GetInstance().MyCloudMeetingNumber, (UIDialType)((Button)sender).Tag);
        }

        private void DialList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on a record or contact always dials audio and video. With nothing
            // selected, the double-click does nothing.
            ListBoxItem item = ((ListBox)sender).SelectedItem as ListBoxItem;
            if (item != null)
                Dial((string)item.Tag, UIDialType.AudioVideo);
        }

        private void ScheduleMeeting_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenScheduleMeetingWindow();
        }

        private void HostLive_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().OpenHostLiveWindow();
        }
        #endregion

        #region pages
        private void MainTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tab = MainTabs.SelectedItem as TabItem;
            // Selection changes of the inner tabs and lists bubble up to here.
            if (e.OriginalSource != MainTabs || tab == null)
                return;
            // Each top tab's Tag is its MainWindowRoute. The route is stored in AppUIState before
            // any page-specific work.
            MainWindowRoute route = (MainWindowRoute)tab.Tag;
            AppUIState.getIntance().MainWindowLabel = route;
            if (route == MainWindowRoute.ConferencesPage)
            {
                // The conference page is navigated again on each visit to the tab.
                OpenConferenceJoinWebBrowser();
            }
            else if (route == MainWindowRoute.FoldersPage)
            {
                string url = AppUIState.getIntance().Html5Urls.shareCenterUrl;
                // The folder browser is created once and kept across visits until CleanFolersWeb
                // disposes it. Without an address the tab stays empty.
                if (FoldersHost.Content == null && !string.IsNullOrEmpty(url))
                    FoldersHost.Content = new WebBrowser() { Source = new Uri(url) };
            }
            else if (route == MainWindowRoute.SettingsPage)
            {
                // Entering settings reloads the app settings and replays the current settings tab
                // with a null event, which SetTabs_SelectionChanged accepts. So when the video
                // page was the last one shown, its device lists are filled and the preview
                // restarts.
                mGeneralPage.InitAppSettingsInfo();
                SetTabs_SelectionChanged(SetTabs, null);
            }
        }

        private void ConfTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tab = ConfTabs.SelectedItem as TabItem;
            // Same guard as on the main tabs: selections that bubble up from inner controls are
            // skipped.
            if (e.OriginalSource != ConfTabs || tab == null)
                return;
            AppUIState.getIntance().ConfPageLabel = (ConfPageRoute)tab.Tag;
            // Looking at the meeting page clears the new-schedule mark.
            if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfMeetingPage)
            {
                DataManager.GetInstance().HaveNewConf = false;
                DataManager.GetInstance().HaveNewLive = false;
            }
        }

        private void SetTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabItem tab = SetTabs.SelectedItem as TabItem;
            // A null e comes only from MainTabs_SelectionChanged and skips the source check.
            if ((e != null && e.OriginalSource != SetTabs) || tab == null)
                return;
            AppUIState.getIntance().SetPageLabel = (SetPageRoute)tab.Tag;
            if (AppUIState.getIntance().SetPageLabel == SetPageRoute.SetVideoPage)
            {
                LoadDevices();
                // Selecting the video page starts the local preview camera and hosts its element.
                // ReleaseLocalCamera is what stops it again.
                NemoServiceFactory.getNemoService().StartCamera(VideoCaptureOrdinalManaged.LocalPreview);
                PreviewHost.Content = NemoServiceFactory.getNemoService().getVideoElement4Camera(VideoCaptureOrdinalManaged.LocalPreview);
            }
        }

        private void LoadDevices()
        {
            // The device IDs saved in AppSettingsInfo preselect the matching entries in each box.
            var settings = AppUIState.getIntance().AppSettingsInfo;
            mFillingDevices = true;
            FillDevices(CameraList, settings.videoInID);
            FillDevices(MicList, settings.audioInID);
            FillDevices(SpeakerList, settings.audioOutID);
            mFillingDevices = false;
        }

        private void FillDevices(ComboBox list, string selectedId)
        {
            list.Items.Clear();
            // Each ComboBox's Tag holds its MediaDevTypeManaged, which chooses the SDK list to
            // read. A null list leaves the box empty, and a saved ID that matches no device leaves
            // nothing selected.
            MediaDevInfoManaged[] devices = NemoServiceFactory.getNemoService().GetMediaDevList((MediaDevTypeManaged)list.Tag);
            if (devices == null)
                return;
            foreach (MediaDevInfoManaged dev in devices)
            {
                // The symbolic link kept in Tag is what Device_SelectionChanged saves and sends to
                // the SDK.
                ComboBoxItem item = new ComboBoxItem() { Content = dev.devFriendlyName, Tag = dev.symbolicLink };
                list.Items.Add(item);
                if (dev.symbolicLink == selectedId)
                    list.SelectedItem = item;
            }
        }

        /// <summary>
        /// The chosen device goes to the SDK and is saved through the AppSettingsInfo setter.
        /// </summary>
        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox list = (ComboBox)sender;
            ComboBoxItem item = list.SelectedItem as ComboBoxItem;
            if (mFillingDevices || item == null)
                return;
            // The box's Tag decides which setting is updated. Any type other than video capture or
            // INPUT is taken as the speaker.
            MediaDevTypeManaged type = (MediaDevTypeManaged)list.Tag;
            var settings = AppUIState.getIntance().AppSettingsInfo;
            string id = (string)item.Tag;
            if (type == MediaDevTypeManaged.MDT_VIDEO_CAPTURE)
                settings.videoInID = id;
            else if (type == MediaDevTypeManaged.INPUT)
                settings.audioInID = id;
            else
                settings.audioOutID = id;

            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = type;
            param.symbolicLink = id;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.MEDIADEVIDX_REALCAPTURE;
            NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            // The device is chosen in the SDK first; writing the settings object back afterwards
            // runs the saving setter.
            AppUIState.getIntance().AppSettingsInfo = settings;
        }

        private void Version_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on the version text opens the AEC debug window.
            if (e.ClickCount == 2)
                AppUIState.getIntance().OpenAecDebugWindow();
        }

        private void CheckVersion_Click(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService().restGetLatestVersion("desktop_pc");
        }

        private void Feedback_Click(object sender, RoutedEventArgs e)
        {
            DataManager.GetInstance().UploadLog();
        }

        private void Download_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the download link in the system's default handler rather than inside this
            // window.
            Process.Start(e.Uri.AbsoluteUri);
        }
        #endregion

        #region window
        private void GeneralPage_LogoutClicked()
        {
            // The flag is set before Logout, so that Window_Closing lets the close that follows go
            // through instead of hiding.
            SetKickoutFlag(true);
            AppUIState.getIntance().Logout();
        }

        /// <summary>
        /// Closing by the user only hides the window to the tray; the tray icon shows it again.
        /// A real close counts as closed from here on, so the dialogs it owns, which close with it,
        /// do not show it again (SetMainWindowShadow).
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!mKickout)
            {
                e.Cancel = true;
                // The hidden state is recorded in AppUIState before the window leaves the screen.
                AppUIState.getIntance().ClientWindowStat = ClientWindowState.MainwindowHide;
                Hide();
            }
            else
            {
                mIsClosed = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Also covers closes that never pass through Window_Closing, such as an application
            // shutdown, where WPF does not raise Closing.
            mIsClosed = true;
            ReleaseLocalCamera();
            CleanFolersWeb();
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // mIsShow changes on every show and hide, including the Hide that Window_Closing
            // performs.
            mIsShow = IsVisible;
        }
        #endregion
    }
}
