namespace NemoClient.ViewModel
{
    /// <summary>
    /// One line of the network test's receive or send results.
    /// </summary>
    public class NetTestResult
    {
    }
}
