/*
 * Holds one saved login entry (name, password, two flags, a country code and a timestamp) as a
 * serializable record. Every constructor sets all six fields.
 */
using System;

namespace UICommons.Model
{
    [Serializable]
    public class UserLoginInfo
    {
        private string name;
        /// <summary>
        /// Binary serialization skips this field, and no constructor runs on deserialization, so a
        /// deserialized instance has a null password rather than an empty string.
        /// </summary>
        [NonSerialized]
        private string password;
        private bool storePassword;
        private bool autoLogin;
        private string countryCode;
        private long loginDate;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public bool StorePassword
        {
            get { return storePassword; }
            set { storePassword = value; }
        }

        public bool AutoLogin
        {
            get { return autoLogin; }
            set { autoLogin = value; }
        }

        public string CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }

        public long LoginDate
        {
            get { return loginDate; }
            set { loginDate = value; }
        }

        public UserLoginInfo()
        {
            this.name = string.Empty;
            this.password = string.Empty;
            this.storePassword = false;
            this.autoLogin = false;
            this.countryCode = "+86";
            // Ticks of the local clock at creation, in 100-nanosecond units.
            this.loginDate = DateTime.Now.Ticks;
        }

        public UserLoginInfo(string code)
        {
            this.name = string.Empty;
            this.password = string.Empty;
            this.storePassword = false;
            this.autoLogin = false;
            this.countryCode = code;
            this.loginDate = DateTime.Now.Ticks;
        }

        public UserLoginInfo(string name, string password, bool storePassword, bool autoLogin, string countryCode, long date)
        {
            this.name = name;
            this.password = password;
            this.storePassword = storePassword;
            this.autoLogin = autoLogin;
            // Turning on autoLogin forces storePassword on whatever was passed, so arguments (…,
            // false, true, …) end with StorePassword true. The property setters don't keep this
            // rule.
            if (autoLogin)
            {
                this.storePassword = true;
            }
            this.countryCode = countryCode;
            this.loginDate = date;
        }
    }
}
