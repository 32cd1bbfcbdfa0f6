// Stands in for the maker's meeting SDK.
using NemoFramework.Module.WebSocket;
using WinXYSDK;

namespace NemoFramework.Service
{
    public interface IAnnotationMgrCallbacks
    {
        void onAnnotationStateChanged(AnnotationStateInfoManaged info);
        void onAnnotationServerConnChanged(WSConnectionStatus status);
        void onAnnotationOpened(int width, int height);
        void onAnnotationClosed();
        void onAnnotationLineDrawed(DrawLineResponseData data);
        void onAnnotationAllLinesCleared();
    }
}
