// Stands in for the maker's meeting SDK.
using WinXYSDK;

namespace NemoFramework.Service
{
    public class NemoServiceFactory
    {
        private static NemoService sService;

        /// <summary>
        /// Creates the one service; it keeps the observer and its data under appDataPath.
        /// </summary>
        public static NemoService createNemoService(INemoServiceObserver observer, string appDataPath, bool isOnline, WinDeviceType deviceType, int flags)
        {
            sService = new NemoService(observer, appDataPath);
            return sService;
        }

        public static NemoService getNemoService()
        {
            return sService;
        }
    }
}
