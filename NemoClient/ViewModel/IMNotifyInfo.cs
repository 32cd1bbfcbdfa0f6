namespace NemoClient.ViewModel
{
    /// <summary>
    /// Instant-message notice sent as JSON; ccs lists the customer-service agents in the queue.
    /// </summary>
    public class IMNotifyInfo
    {
        public object[] ccs;
    }
}
