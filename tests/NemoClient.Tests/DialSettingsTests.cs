using NemoClient.ViewModel;
using UICommons.Base;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// Rules the dial, incoming-call and settings jobs rest on where they load without WPF: the
    /// device an incoming call shows (the H323 invitation has no lookup, its type comes from the
    /// signalling) and the server address the settings page accepts. The main window, its pages,
    /// DataManager, AppUIState and CallRecord hold WPF types, so main window data is followed by
    /// reading.
    /// </summary>
    public class DialSettingsTests
    {
        [Fact]
        public void IncomingH323CallerBecomesAnH323Device()
        {
            // As onIncomingCallUrlInfo_priv does with the lookup built from the pending session.
            DeviceInfo device = new DeviceInfo("0", "MCU", "9001234", null, "H323", "", false);

            Assert.Equal(EDeviceType.EDTH323, device.Type);
            Assert.Equal("9001234", device.Number);
        }

        [Theory]
        [InlineData("meeting.example.com", true)]
        [InlineData("10.0.0.1", true)]
        [InlineData("my-server.example", true)]
        [InlineData("localhost", false)]
        [InlineData("-bad.example.com", false)]
        [InlineData("meeting.example.com:443", false)]
        [InlineData("https://meeting.example.com", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ServerAddressMustBeAHostName(string address, bool kept)
        {
            // tbServerAddress_LostFocus keeps a host name and puts back the old text otherwise.
            Assert.Equal(kept, Utils.isDomain(address));
        }
    }
}
