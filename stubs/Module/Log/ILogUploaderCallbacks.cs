// Stands in for the maker's meeting SDK.

namespace NemoFramework.Module.Log
{
    public interface ILogUploaderCallbacks
    {
        void onLogUploadResult(LogType type, bool result, int errorCode);
        void onLogUploadProgress(LogType type, int progress);
    }
}
