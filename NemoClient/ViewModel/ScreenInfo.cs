namespace NemoClient.ViewModel
{
    /// <summary>
    /// One entry of the in-call sharing menu. Tag is a MoreOptionTag value; IsOriginal "1" marks
    /// content that the chairman's content switch controls.
    /// </summary>
    public class ScreenInfo
    {
        public int Tag { get; set; }
        public string name { get; set; } = string.Empty;
        public System.Drawing.Rectangle rect { get; set; }
        public string IsOriginal { get; set; } = string.Empty;
        public bool IsCanUse { get; set; } = true;
    }
}
