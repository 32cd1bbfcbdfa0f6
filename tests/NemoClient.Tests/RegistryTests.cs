using Microsoft.Win32;
using UICommons.Base;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// The language choice is kept as HKCU\SOFTWARE\Classes\...\Language: SwitchLanguage writes it,
    /// App and the settings page read it and treat "" as "not chosen".
    /// </summary>
    public class RegistryTests
    {
        private const string TestKey = @"SOFTWARE\Classes\NemoClientTests";

        [Fact]
        public void WrittenLanguageReadsBackAndAbsentValueReadsEmpty()
        {
            Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            try
            {
                Assert.Equal("", Utils.ReadRegedit(Registry.CurrentUser, TestKey, "Language"));

                Utils.WriteRegedit(Registry.CurrentUser, TestKey, "Language", "2", RegistryValueKind.String);
                Assert.Equal("2", Utils.ReadRegedit(Registry.CurrentUser, TestKey, "Language"));
                Assert.Equal("", Utils.ReadRegedit(Registry.CurrentUser, TestKey, "Other"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            }
        }
    }
}
