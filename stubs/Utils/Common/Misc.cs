// Stands in for the maker's meeting SDK.
using System.Text;

namespace NemoFramework.Utils.Common
{
    public static class GlobalDefs
    {
        /// <summary>
        /// The build's default server; the user sets the real one in the settings.
        /// </summary>
        public const string ServerHost = "localhost";
    }

    public static class StringEncoding
    {
        /// <summary>
        /// Text reaches the program already decoded, so it is handed back as UTF-8.
        /// </summary>
        public static Encoding DetectStringEncoding(string input, out string output, int maxLength)
        {
            output = input;
            return Encoding.UTF8;
        }
    }

    public class WhiteboardUrlData
    {
        public string action, ownerName;
    }
}
