using System;
using System.Windows.Media;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// One entry of the share picker: the whole screen (category 0) or an application window
    /// (category 4). Category 1 is the whiteboard; IsVisible "hide" hides an entry.
    /// </summary>
    public class AppInfoManagedWrapped
    {
        public string AppName { get; set; } = string.Empty;
        public int ProcessId { get; set; }
        public IntPtr HAppMainWnd { get; set; } = IntPtr.Zero;
        public ImageSource Thumbnail { get; set; }
        public string IsVisible { get; set; } = string.Empty;
        public int category { get; set; }
    }
}
