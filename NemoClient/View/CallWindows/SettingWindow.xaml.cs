/*
 * Fills one combo box for each device type from the media engine's list and keeps each array, so
 * that a selected index maps back to its device. Picking an entry chooses that device in the
 * engine and stores its symbolic link in the app settings, and any device change reloads every
 * list. The mFillingDevices flag keeps the selection changes raised by setting ItemsSource and
 * SelectedIndex from counting as a user's pick.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NemoFramework.Service;
using NemoFramework.Service.Types;
using WinXYSDK;

namespace NemoClient.View.CallWindows
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// The devices used in the call (camera, microphone, speaker).
    /// </summary>
    public partial class SettingWindow : Window
    {
        private MediaDevInfoManaged[] mCameras;
        private MediaDevInfoManaged[] mMicrophones;
        private MediaDevInfoManaged[] mSpeakers;
        /// <summary>
        /// True only while LoadDevices runs, so Device_SelectionChanged ignores the selection
        /// changes that filling raises.
        /// </summary>
        private bool mFillingDevices = false;

        public SettingWindow()
        {
            InitializeComponent();
            LoadDevices();
        }

        /// <summary>
        /// A device came, went or became the default: the lists are read again.
        /// </summary>
        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            LoadDevices();
        }

        private void LoadDevices()
        {
            DBAppSettingsInfo settings = AppUIState.getIntance().AppSettingsInfo;
            mFillingDevices = true;
            mCameras = FillList(cbCamera, MediaDevTypeManaged.MDT_VIDEO_CAPTURE, settings.videoInID);
            mMicrophones = FillList(cbMicrophone, MediaDevTypeManaged.INPUT, settings.audioInID);
            mSpeakers = FillList(cbSpeaker, MediaDevTypeManaged.OUTPUT, settings.audioOutID);
            mFillingDevices = false;
        }

        private MediaDevInfoManaged[] FillList(ComboBox box, MediaDevTypeManaged type, string selectedLink)
        {
            // A null list from the service is treated as no devices.
            MediaDevInfoManaged[] list = NemoServiceFactory.getNemoService().GetMediaDevList(type) ?? new MediaDevInfoManaged[0];
            box.ItemsSource = list.Select(dev => dev.devFriendlyName).ToList();
            // Devices match the saved setting by symbolic link; with no match the index is -1 and
            // the box shows no selection.
            box.SelectedIndex = Array.FindIndex(list, dev => dev.symbolicLink == selectedLink);
            return list;
        }

        /// <summary>
        /// The picked device is chosen in the media engine and saved in the settings, as a camera
        /// plugged in during the call is (AppUIState.onMediaDeviceChanged).
        /// </summary>
        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = (ComboBox)sender;
            // Each array runs parallel to its box's items, so SelectedIndex indexes the matching
            // array.
            MediaDevInfoManaged[] list = box == cbCamera ? mCameras : box == cbMicrophone ? mMicrophones : mSpeakers;
            // A -1 index, as after a reload that found no saved device, chooses nothing.
            if (mFillingDevices || list == null || box.SelectedIndex < 0)
            {
                return;
            }
            DBAppSettingsInfo settings = AppUIState.getIntance().AppSettingsInfo;
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.symbolicLink = list[box.SelectedIndex].symbolicLink;
            if (box == cbCamera)
            {
                // Picking the device already saved returns early, so the engine is not asked again
                // and the settings are not saved again.
                if (param.symbolicLink == settings.videoInID) return;
                param.devType = MediaDevTypeManaged.MDT_VIDEO_CAPTURE;
                param.vidCapOrdinal = VideoCaptureOrdinalManaged.MEDIADEVIDX_REALCAPTURE;
                settings.videoInID = param.symbolicLink;
            }
            else if (box == cbMicrophone)
            {
                if (param.symbolicLink == settings.audioInID) return;
                param.devType = MediaDevTypeManaged.INPUT;
                settings.audioInID = param.symbolicLink;
            }
            else
            {
                if (param.symbolicLink == settings.audioOutID) return;
                param.devType = MediaDevTypeManaged.OUTPUT;
                settings.audioOutID = param.symbolicLink;
            }
            NemoServiceFactory.getNemoService().ChooseMediaDev(param);
            // Assigning the property saves the settings.
            AppUIState.getIntance().AppSettingsInfo = settings;
        }

        /// <summary>
        /// The call window was disabled while this window is open (SettingBtn_Click).
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The call window is enabled again before AppUIState is told that this window has
            // closed.
            AppUIState.getIntance().SetCallWindowEnableStatus(true);
            AppUIState.getIntance().CloseSettingWindow();
        }
    }
}
