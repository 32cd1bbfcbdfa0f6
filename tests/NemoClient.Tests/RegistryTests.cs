using Xunit;

namespace NemoClient.Tests
{
    public class RegistryTests
    {
        [Fact]
        public void Placeholder()
        {
            Assert.True(true);
        }
    }
}
