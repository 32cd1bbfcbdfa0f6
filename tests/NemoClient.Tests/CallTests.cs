using System;
using System.Text;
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
        [InlineData("NEMO", EDeviceType.EDTNemo)]
        [InlineData("H323", EDeviceType.EDTH323)]
        [InlineData("BRUCE", EDeviceType.EDTBRUCE)]
        [InlineData("TVBOX", EDeviceType.EDTTVBOX)]
        [InlineData("APP", EDeviceType.EDTAPP)]
        [InlineData("conference", EDeviceType.EDTUnknown)]
        [InlineData(null, EDeviceType.EDTUnknown)]
        public void NumberTypeOfTheCallGivesItsDeviceType(string numberType, EDeviceType expected)
        {
            // As onCallUrlInfo does: the type starts unknown and the number is kept.
            CallUrlInfoResponse info = new CallUrlInfoResponse { number = "9001234", numberType = numberType };
            string number = info.number;
            EDeviceType type = EDeviceType.EDTUnknown;

            AppUtils.analysisDeviceType(info, ref number, ref type);

            Assert.Equal(expected, type);
            Assert.Equal("9001234", number);
        }

        [Fact]
        public void UnknownNumberTypeKeepsTheTypeAlreadyKnown()
        {
            // As onIncomingCallUrlInfo does, starting from the current DeviceType.
            string number = "1";
            EDeviceType type = EDeviceType.EDTNemo;

            AppUtils.analysisDeviceType(new CallUrlInfoResponse { numberType = "GROUP" }, ref number, ref type);
            AppUtils.analysisDeviceType(null, ref number, ref type);

            Assert.Equal(EDeviceType.EDTNemo, type);
        }

        [Theory]
        [InlineData("张三")]
        [InlineData("Meeting 9001234")]
        public void ParticipantNameArrivesAsBase64Utf8(string name)
        {
            string remoteName = Convert.ToBase64String(Encoding.UTF8.GetBytes(name));

            Assert.Equal(name, UICommons.Base.Utils.DecodeBase64String(remoteName));
        }

        [Theory]
        [InlineData("Bob$", "Bob$")]
        [InlineData("", "")]
        [InlineData(null, "")]
        public void NameThatIsNotBase64IsShownAsItCame(string remoteName, string expected)
        {
            Assert.Equal(expected, UICommons.Base.Utils.DecodeBase64String(remoteName));
        }

        [Theory]
        [InlineData("MTIzNDU2", "入会密码:123456", "123456")]
        [InlineData("123456", "123456", null)]
        [InlineData("", "", null)]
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
