// Stands in for the maker's meeting SDK.
using NemoFramework.Module.DataCenter;
using NemoFramework.Module.Log;
using NemoFramework.Module.RestAPI;
using NemoFramework.Module.WebSocket;
using WinXYSDK;

namespace NemoFramework.Service
{
    /// <summary>
    /// The observer given to createNemoService; every callback of the service reaches it.
    /// </summary>
    public interface INemoServiceObserver : INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks,
        IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinNetToolCallbacks
    {
    }
}
