namespace NemoClient.ViewModel
{
    /// <summary>
    /// One server route offered in the settings; the list shows displayName.
    /// </summary>
    public class RouteItem
    {
        public string displayName { get; set; }
        public string currentSitePathId { get; set; }
        public string locationOfSiteCode { get; set; }
    }
}
