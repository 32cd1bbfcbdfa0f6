namespace NemoClient.ViewModel
{
    /// <summary>
    /// One line of a call statistics table.
    /// </summary>
    public class CallStatictisLineItems
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
