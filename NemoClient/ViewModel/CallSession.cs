using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// A call the SDK reported: its index and call information.
    /// </summary>
    public class CallSession
    {
        public int mCallIndex;
        public CallInfoManaged mCallInfoManaged;
        /// <summary>
        /// True for a conference invitation, false for a point-to-point one.
        /// </summary>
        public bool mIsConfCall = false;

        public CallSession(CallInfoManaged callInfo, int callIndex)
        {
            mCallInfoManaged = callInfo;
            mCallIndex = callIndex;
        }
    }
}
