using UICommons.Base;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// The rule of the settings job that loads without WPF: the server address the settings page
    /// accepts. The device type a dialled or incoming number gives is in CallTests. The main
    /// window, its pages, DataManager, AppUIState and CallRecord hold WPF types, so dialling and
    /// main window data are followed by reading.
    /// </summary>
    public class DialSettingsTests
    {
        [Theory]
        [InlineData("meeting.example.com", true)]
        [InlineData("meeting.example.com:443", false)]
        [InlineData(null, false)]
        public void ServerAddressMustBeAHostName(string address, bool kept)
        {
            // tbServerAddress_LostFocus keeps a host name and puts back the old text otherwise.
            Assert.Equal(kept, Utils.isDomain(address));
        }
    }
}
