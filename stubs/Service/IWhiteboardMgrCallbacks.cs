// Stands in for the maker's meeting SDK.
using NemoFramework.Module.WebSocket;
using WinXYSDK;

namespace NemoFramework.Service
{
    public interface IWhiteboardMgrCallbacks
    {
        void onWhiteboardStateChanged(WhiteboardStateInfoManaged info);
        void onWhiteboardServerConnChanged(WSConnectionStatus status);
        void onWhiteboardOpened(int width, int height);
        void onWhiteboardClosed();
        void onWhiteboardLineDrawed(DrawLineResponseData data);
        void onWhiteboardAllLinesCleared();
        void onWhiteboardStateChanged();
    }
}
