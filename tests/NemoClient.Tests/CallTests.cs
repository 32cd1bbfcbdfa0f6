using NemoClient.View.Utils;
using NemoClient.ViewModel;
using NemoFramework.Module.RestAPI;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// Rules the call-window jobs rest on where they load without WPF: the device type a call's
    /// number type gives (record and meeting-manager buttons), the Base64 UTF-8 participant names
    /// of the layout (tile names, small window, statistics rows) and the meeting password of the
    /// invitation. The in-call view model, DataManager and the windows hold WPF types, so mic,
    /// camera, recording, hints, votes and hang-up are followed by reading.
    /// </summary>
    public class CallTests
    {
        [Theory]
        [InlineData("CONFERENCE", EDeviceType.EDTCloudMeetingRoom)]
        [InlineData("conference", EDeviceType.EDTGroup)]
        public void NumberTypeOfTheCallGivesItsDeviceType(string numberType, EDeviceType expected)
        {
            // As onCallUrlInfo and onIncomingCallUrlInfo do: an unknown number type keeps the type
            // known so far (here Group, which no number type gives).
            string number = "9001234";
            EDeviceType type = EDeviceType.EDTGroup;

            AppUtils.analysisDeviceType(new CallUrlInfoResponse { numberType = numberType }, ref number, ref type);

            Assert.Equal(expected, type);
        }

        [Theory]
        [InlineData("5byg5LiJ", "张三")]
        [InlineData("Bob$", "Bob$")]
        [InlineData(null, "")]
        public void ParticipantNameIsShownDecodedFromBase64Utf8OrAsItCame(string remoteName, string shown)
        {
            Assert.Equal(shown, UICommons.Base.Utils.DecodeBase64String(remoteName));
        }

        [Theory]
        [InlineData("MTIzNDU2", "入会密码:123456", "123456")]
        [InlineData(null, null, null)]
        public void InvitationShowsTheBase64MeetingPasswordDecoded(string sent, string shown, string kept)
        {
            // onRestShareConferenceInfo hands the password on; InviteCallWindow shows HWPassword.
            DataManager.ShareConfInfo info = new DataManager.ShareConfInfo();

            info.password = sent;

            Assert.Equal(shown, info.HWPassword);
            Assert.Equal(kept, info.password);
        }
    }
}
