using System.Linq;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// String functions for links and device ids.
    /// </summary>
    public static class StringHandle
    {
        /// <summary>
        /// Value of "key=" in a link or query, up to the next '&amp;'; "" when the key is absent.
        /// For example AnalysisCommon("?a=1&amp;code=42", "code=") gives "42".
        /// </summary>
        public static string AnalysisCommon(string text, string key)
        {
            int pos = text == null ? -1 : text.IndexOf(key);
            if (pos < 0)
            {
                return string.Empty;
            }
            int start = pos + key.Length;
            int end = text.IndexOf('&', start);
            return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
        }

        /// <summary>
        /// Keeps only letters and digits, so ids that differ in separators compare equal.
        /// </summary>
        public static string RemoveSpecialCharacters(this string str)
        {
            return new string(str.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// The last n characters, or the whole string when it is shorter.
        /// </summary>
        public static string GetLast(this string str, int n)
        {
            return str.Length <= n ? str : str.Substring(str.Length - n);
        }
    }
}
