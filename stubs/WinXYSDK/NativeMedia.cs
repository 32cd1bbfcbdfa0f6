// Stands in for the maker's meeting SDK.
namespace WinXYSDK
{
    /// <summary>
    /// Audio levels of the media engine, which is not rebuilt: nothing is measured.
    /// </summary>
    public class NativeMedia
    {
        private static readonly NativeMedia sInstance = new NativeMedia();

        public static NativeMedia GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// -1: no reading.
        /// </summary>
        public int GetMicOutEnergy()
        {
            return -1;
        }

        public float GetCapturePeakMeter(AudioEndpointOrdinalManaged endpoint)
        {
            return 0f;
        }
    }
}
