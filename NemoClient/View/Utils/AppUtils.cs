using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using NemoFramework.Module.RestAPI;
using NemoClient.ViewModel;
using NemoFramework.Utils.Common;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Static methods shared by the windows and view models: UI-thread dispatch, link parsing,
    /// text checks, the browser proxy and the language and build settings.
    /// </summary>
    public static class AppUtils
    {
        /// <summary>
        /// Language code "CN", "EN" or "TW"; set by App and by the language switch.
        /// </summary>
        public static string slanguage = "CN";

        /// <summary>
        /// Locale passed to the web pages: "zh-CN", "en-US" or "zh-TW".
        /// </summary>
        public static string sH5Locale = "zh-CN";

        /// <summary>
        /// The public build is the default brand; every customized brand is a private build.
        /// </summary>
        public static bool s_IsPub = VersionUtil.CustomerizedKey.Equals(VersionUtil.TorreRaCustomizedName);

        public static string getVersionSpec()
        {
            return s_IsPub ? "public" : "private";
        }

        public static void RunOnUIThread(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Splits a link at '?' into its base and its query parameters. Values are kept as they
        /// stand in the link (not URL-decoded), so Base64 values keep their '+'.
        /// </summary>
        public static NameValueCollection ParseUrl(string url, out string baseUrl)
        {
            NameValueCollection nvc = new NameValueCollection();
            int pos = url.IndexOf('?');
            baseUrl = pos < 0 ? url : url.Substring(0, pos);
            if (pos >= 0)
            {
                foreach (string pair in url.Substring(pos + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                    {
                        nvc.Add(pair.Substring(0, eq), pair.Substring(eq + 1));
                    }
                }
            }
            return nvc;
        }

        public static bool IsUrlEncode(string str)
        {
            return !string.IsNullOrEmpty(str) && Regex.IsMatch(str, "%[0-9a-fA-F]{2}");
        }

        public static string UrlDecode2String(string str)
        {
            return HttpUtility.UrlDecode(str, Encoding.UTF8);
        }

        /// <summary>
        /// A mainland mobile number: 11 digits starting with 1 and a second digit from 3 to 9.
        /// </summary>
        public static bool IsMobNum(string number)
        {
            return !string.IsNullOrEmpty(number) && Regex.IsMatch(number, @"^1[3-9]\d{9}$");
        }

        public static bool IsBase64Formatted(string str)
        {
            if (string.IsNullOrEmpty(str) || str.Length % 4 != 0)
            {
                return false;
            }
            try
            {
                Convert.FromBase64String(str);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public static string Base64ToString(string str)
        {
            return UICommons.Base.Utils.DecodeBase64String(str);
        }

        /// <summary>
        /// Sets the device type from the number type the server reports; an unknown type leaves
        /// the given type and number as they are.
        /// </summary>
        public static void analysisDeviceType(CallUrlInfoResponse info, ref string number, ref EDeviceType type)
        {
            switch (info?.numberType)
            {
                case "NEMO": type = EDeviceType.EDTNemo; break;
                case "CONFERENCE": type = EDeviceType.EDTCloudMeetingRoom; break;
                case "H323": type = EDeviceType.EDTH323; break;
                case "BRUCE": type = EDeviceType.EDTBRUCE; break;
                case "TVBOX": type = EDeviceType.EDTTVBOX; break;
                case "APP": type = EDeviceType.EDTAPP; break;
            }
        }

        /// <summary>
        /// Shows the image resource resourceKey in the Image named partName of the button's
        /// template.
        /// </summary>
        public static void changeButtonImageSource(Button btn, string partName, string resourceKey)
        {
            btn.ApplyTemplate();
            if (btn.Template?.FindName(partName, btn) is Image image)
            {
                image.Source = (BitmapImage)Application.Current.FindResource(resourceKey);
            }
        }

        #region web browser proxy
        private const int INTERNET_OPTION_PROXY = 38;
        private const int INTERNET_OPEN_TYPE_DIRECT = 1;
        private const int INTERNET_OPEN_TYPE_PROXY = 3;

        [StructLayout(LayoutKind.Sequential)]
        private struct INTERNET_PROXY_INFO
        {
            public int dwAccessType;
            public IntPtr proxy;
            public IntPtr proxyBypass;
        }

        [DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
        private static extern int UrlMkSetSessionOption(int dwOption, ref INTERNET_PROXY_INFO pBuffer, int dwBufferLength, int dwReserved);

        /// <summary>
        /// Routes this process's WebBrowser controls through the proxy "host:port".
        /// </summary>
        public static void SetWebbrowserProxy(string proxy)
        {
            SetSessionProxy(INTERNET_OPEN_TYPE_PROXY, proxy);
        }

        public static void ClearWebbrowserProxy()
        {
            SetSessionProxy(INTERNET_OPEN_TYPE_DIRECT, null);
        }

        private static void SetSessionProxy(int accessType, string proxy)
        {
            INTERNET_PROXY_INFO info = new INTERNET_PROXY_INFO
            {
                dwAccessType = accessType,
                proxy = Marshal.StringToHGlobalAnsi(proxy),
                proxyBypass = Marshal.StringToHGlobalAnsi("local")
            };
            UrlMkSetSessionOption(INTERNET_OPTION_PROXY, ref info, Marshal.SizeOf(info), 0);
            Marshal.FreeHGlobal(info.proxy);
            Marshal.FreeHGlobal(info.proxyBypass);
        }
        #endregion
    }
}
