using System.Windows;
using System.Windows.Controls;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// A web page shown over an element of a window. WebBrowser is a native control that WPF
    /// cannot draw inside its own layout, so it lives in a borderless owned window kept over the
    /// host element.
    /// </summary>
    public class WebBrowserOverlay : Window
    {
        public WebBrowser _wb = new WebBrowser();
        private readonly FrameworkElement mHost;

        public WebBrowserOverlay(FrameworkElement host)
        {
            mHost = host;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Content = _wb;
            Owner = Window.GetWindow(host);
            Owner.LocationChanged += (s, e) => UpdatePosition();
            mHost.SizeChanged += (s, e) => UpdatePosition();
            UpdatePosition();
        }

        public string Url
        {
            get { return _wb.Source?.ToString(); }
            set { _wb.Navigate(value); }
        }

        private void UpdatePosition()
        {
            PresentationSource source = PresentationSource.FromVisual(mHost);
            if (source == null)
            {
                return;
            }
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(mHost.PointToScreen(new Point(0, 0)));
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = mHost.ActualWidth;
            Height = mHost.ActualHeight;
        }
    }
}
