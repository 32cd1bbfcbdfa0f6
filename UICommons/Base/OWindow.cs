using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Base window of the client's windows and of the child windows that follow them.
    /// </summary>
    public class OWindow : Window
    {
        /// <summary>
        /// True while the window is shown on screen.
        /// </summary>
        public bool IsShowing
        {
            get { return this.IsVisible; }
        }
    }
}
