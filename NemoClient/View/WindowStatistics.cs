using System.ComponentModel;
using NemoClient.View.CallWindows;

namespace NemoClient.View
{
    /// <summary>
    /// The statistics window opened by a right double-click on the call timer. AppUIState creates
    /// it once and shows the same instance again, so closing it only hides it.
    /// </summary>
    public class WindowStatistics : CallStatisticWindow
    {
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }
    }
}
