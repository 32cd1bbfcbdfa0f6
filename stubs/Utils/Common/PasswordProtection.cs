// Stands in for the maker's meeting SDK.
using System;
using System.Security.Cryptography;
using System.Text;

namespace NemoFramework.Utils.Common
{
    /// <summary>
    /// Protects stored passwords for the current Windows user (DPAPI), as Base64 text.
    /// </summary>
    public static class PasswordProtection
    {
        public static string protect(string text)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text ?? ""), null, DataProtectionScope.CurrentUser));
        }

        public static string unprotect(string text)
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
        }
    }
}
