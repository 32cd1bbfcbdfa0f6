/*
 * Feeds fixed links, passwords and phone numbers to static helpers of AppUtils and StringHandle
 * and checks each return value.
 */
using NemoClient.View.Utils;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// Rules the start, link and account jobs rest on: how AppUIState.SchemeCall reads a web link
    /// (AppUtils.ParseUrl, StringHandle.AnalysisCommon, the Base64 check of its password) and how
    /// the profile of a mobile account is told apart (AppUtils.IsMobNum).
    /// </summary>
    public class StartAccountTests
    {
        [Fact]
        public void JoinLinkGivesItsParametersAsTheLinkCarriesThem()
        {
            // A bare name without '=' and an entry with an empty name are included, so the count
            // of five below shows that only named key=value pairs are kept.
            const string link = "torrera://joinMeeting?number=9001234&pwd=MTIz+w==&displayName=Bob&topic=%E5%91%A8%E4%BC%9A&autoMute=true&flag&=x";

            var nvc = AppUtils.ParseUrl(link, out string baseUrl);

            Assert.Equal("torrera://joinMeeting", baseUrl);
            Assert.Equal("9001234", nvc.Get("number"));
            // The '+' and the '=' padding survive, so ParseUrl does not URL-decode values.
            Assert.Equal("MTIz+w==", nvc.Get("pwd"));
            Assert.Equal("Bob", nvc.Get("displayName"));
            Assert.True(AppUtils.IsUrlEncode(nvc.Get("topic")));
            Assert.Equal("周会", AppUtils.UrlDecode2String(nvc.Get("topic")));
            Assert.Null(nvc.Get("accessServer"));
            Assert.Equal(5, nvc.Count);
        }

        [Theory]
        [InlineData("torrera://call?code=42", "42")]
        [InlineData("torrera://call?code=42&name=x", "42")]
        [InlineData("torrera://call?name=x", "")]
        public void HandedOverLinkGivesItsMeetingCode(string link, string expected)
        {
            // The value runs from just after "code=" to the next '&', so "code=42&name=x" gives
            // "42"; without "code=" the result is "", not null.
            Assert.Equal(expected, StringHandle.AnalysisCommon(link, "code="));
        }

        [Theory]
        [InlineData("MTIz+w==", true)]
        [InlineData("abc$defg", false)]
        public void LinkPasswordMustBeBase64(string pwd, bool expected)
        {
            // "abc$defg" fails although its length of 8 is a multiple of 4, because '$' is outside
            // the Base64 alphabet.
            Assert.Equal(expected, AppUtils.IsBase64Formatted(pwd));
        }

        [Theory]
        [InlineData("13800000000", true)]
        [InlineData("12800000000", false)]
        public void MobileAccountIsElevenDigitsFromThirteen(string number, bool expected)
        {
            // Eleven digits alone do not pass: the number starting with 12 is rejected.
            Assert.Equal(expected, AppUtils.IsMobNum(number));
        }
    }
}
