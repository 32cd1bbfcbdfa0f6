// Stands in for the maker's meeting SDK.
namespace NemoFramework.Module.WebSocket
{
    public enum WSError { NORMAL_CLOSURE, UNAUTHORIZED, KICKOUT }

    public class WSConnectionStatus { public bool IsConnected; public WSError ErrorCode; public string LocalIP; }

    public enum ScheduledEventType { EVENT_CREATE, EVENT_MODIFY, EVENT_JOIN, EVENT_SEND_RING }
    public enum ScheduledMeetingMsgType { }
    public enum DeviceUpdateOp { }

    public class ScheduleMeetingContent { }
    public class InDRCNotify { public int gain; }
    public class DrawLineResponseData { public string color; public double width; public double[] points; }
}
