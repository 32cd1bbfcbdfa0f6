using System;
using System.Windows.Media;
using NemoClient.ViewModel;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// One cell of the share picker page: the application window, its name and still image, and
    /// the DWM thumbnail registered for it.
    /// </summary>
    public class ListItemTemplate
    {
        public ListItemTemplate(int id, IntPtr handle, string windowName, ImageSource thumbnail, AppInfoManagedWrapped appInfo)
        {
            Id = id;
            Handle = handle;
            WindowName = windowName;
            Thumbnail = thumbnail;
            selectedAppinfo = appInfo;
        }

        /// <summary>
        /// Cell position on the page, 0 to 11.
        /// </summary>
        public int Id { get; private set; }
        public IntPtr Handle { get; private set; }
        public string WindowName { get; private set; }
        public ImageSource Thumbnail { get; private set; }
        public AppInfoManagedWrapped selectedAppinfo { get; private set; }
        public IntPtr ThumbnailHandle { get; set; } = IntPtr.Zero;
    }
}
