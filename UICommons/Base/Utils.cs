using Microsoft.Win32;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace UICommons.Base
{
    public static class Utils
    {
        /// <summary>
        /// Reads a value under root\subKey as a string; "" when the key or the value is absent.
        /// </summary>
        public static string ReadRegedit(RegistryKey root, string subKey, string name)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                object value = key?.GetValue(name);
                return value == null ? string.Empty : value.ToString();
            }
        }

        /// <summary>
        /// Writes a value under root\subKey, creating the key when it is absent.
        /// </summary>
        public static void WriteRegedit(RegistryKey root, string subKey, string name, string value, RegistryValueKind kind)
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value, kind);
            }
        }

        /// <summary>
        /// True for a host name of dot-separated labels (letters, digits, inner hyphens), such as
        /// a domain or an IPv4 address.
        /// </summary>
        public static bool isDomain(string address)
        {
            return !string.IsNullOrEmpty(address)
                && Regex.IsMatch(address, @"^([a-zA-Z0-9]([a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9]([a-zA-Z0-9-]*[a-zA-Z0-9])?$");
        }

        /// <summary>
        /// Decodes Base64 of UTF-8 text; a string that is not Base64 comes back as it is.
        /// </summary>
        public static string DecodeBase64String(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return string.Empty;
            }
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                return base64;
            }
        }
    }
}
