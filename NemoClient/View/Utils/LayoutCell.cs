using System.Windows;
using NemoFramework.Service;
using UICommons.Base;
using WinXYSDK;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// A tile of the call layout: a remote participant's video, or the local preview.
    /// </summary>
    public class LayoutCell : CommonLayoutCell
    {
        /// <summary>
        /// Participant shown in the tile; 0 for the local camera.
        /// </summary>
        public int pid { get; set; } = -1;

        /// <summary>
        /// Shows a remote layout entry (SDKLayoutInfoManaged): its video with the name, or the
        /// name with the round head while its video is muted. Content shows no name.
        /// </summary>
        public override void UpdateLayoutCell(object layoutInfo, bool isinSmall = false)
        {
            SDKLayoutInfoManaged info = layoutInfo as SDKLayoutInfoManaged;
            if (info == null)
            {
                return;
            }
            pid = (int)info.participantId;
            string name = UICommons.Base.Utils.DecodeBase64String(info.remoteName);
            if (info.isVideoMute && !info.isContent)
            {
                UpdateNotify(name, string.Empty, false, info.isActiveSpeaker, DefaultRoundHeadImage, false, isinSmall);
                return;
            }
            FrameworkElement element = NemoServiceFactory.getNemoService().getVideoElement(info.dataSourceID);
            UpdateFrameworkElement(element, name, "no video element for " + info.dataSourceID, false,
                info.isActiveSpeaker, false, !info.isContent, isinSmall);
        }

        /// <summary>
        /// Shows the local camera element, or the name with the round head when there is no
        /// element or the camera is muted.
        /// </summary>
        public override void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute, bool showDisplayname = true, bool isinSmall = false)
        {
            if (tartget == null || isVideoMute)
            {
                UpdateNotify(displayname, string.Empty, isAudioMute, false, DefaultRoundHeadImage, true, isinSmall);
            }
            else
            {
                UpdateFrameworkElement(tartget, displayname, "no local preview element", isAudioMute, false, true, showDisplayname, isinSmall);
            }
        }

        /// <summary>
        /// Shows the microphone level (local tile only); a negative level only refreshes the name
        /// and mute icons.
        /// </summary>
        public void UpdateAudioVolume(double dVolume)
        {
            if (dVolume < 0)
            {
                RefreshMic_Displayname(IsinSmallWindow);
            }
            else
            {
                UpdateVolume(dVolume);
            }
        }
    }
}
