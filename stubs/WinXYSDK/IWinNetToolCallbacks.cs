// Stands in for the maker's meeting SDK.

namespace WinXYSDK
{
    public interface IWinNetToolCallbacks
    {
        void onComplete();
        void onDisplay(DisplayManaged display);
        void onPingResult(PingResultManaged result);
        void onPingException(PingExceptionManaged exception);
        void onStatInfo(StateInfoManaged stateInfo);
        void onTracerouteResult(TracerouteResultManaged result);
        void oBwTestResult(BwTestResultManaged result);
        void onBwTestException(BwTestExceptionManaged exception);
    }
}
