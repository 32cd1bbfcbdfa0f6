// Stands in for the maker's meeting SDK.
using System;
using Newtonsoft.Json;

namespace NemoFramework.Utils.Common
{
    public static class JsonUtil
    {
        public static string toJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Returns null when the text does not parse into the type.
        /// </summary>
        public static object toObject(string json, Type type)
        {
            try
            {
                return JsonConvert.DeserializeObject(json, type);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
