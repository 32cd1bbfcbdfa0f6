// Stands in for the maker's meeting SDK.
using System.Collections.Generic;
using System.IO;
using NemoFramework.Service.Types;
using Newtonsoft.Json;

namespace NemoFramework.Service
{
    /// <summary>
    /// The local data (accounts, settings, proxy, server, route, call records, auto-recall),
    /// kept as one JSON file under the application-data folder.
    /// </summary>
    internal class LocalStore
    {
        public List<DBLoginUserInfo> loginUsers = new List<DBLoginUserInfo>();
        public Dictionary<string, DBAppSettingsInfo> appSettings = new Dictionary<string, DBAppSettingsInfo>();
        public string proxyInfo;
        public DBAddressInfo serverAddress;
        public DBServerRouteConfig routeConfig = new DBServerRouteConfig();
        public Dictionary<string, List<DBCallRecordInfo>> callRecords = new Dictionary<string, List<DBCallRecordInfo>>();
        public DBAutoRecallInfo autoRecall;

        private string mPath;

        public static LocalStore Load(string dir)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "NemoFramework.json");
            LocalStore store = File.Exists(path) ? JsonConvert.DeserializeObject<LocalStore>(File.ReadAllText(path)) : null;
            store = store ?? new LocalStore();
            store.mPath = path;
            return store;
        }

        public void Save()
        {
            File.WriteAllText(mPath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        /// <summary>
        /// Callers change what they get back, so rows go in and out as copies.
        /// </summary>
        public static T Copy<T>(T row)
        {
            return row == null ? row : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(row));
        }
    }
}
