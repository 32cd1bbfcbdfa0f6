namespace NemoClient.ViewModel
{
    /// <summary>
    /// Saved geometry of the call window in normal ("N") or small ("S") mode. WindowState holds
    /// the name of a System.Windows.WindowState value, empty until set.
    /// </summary>
    public class WindowPositionStatus
    {
        public string window;
        public double Width;
        public double Height;
        public double Left;
        public double Top;
        public bool Topmost;
        public string WindowState = string.Empty;
    }
}
