using NemoClient.View;

namespace NemoClient.Controls
{
    /// <summary>
    /// Upload progress toast: shows its message with the progress percentage. Each progress report
    /// restarts the time-out, a finished upload closes it, and a stalled one closes at time-out.
    /// </summary>
    public class PopupUpload : PopupNotify
    {
        /// <summary>
        /// True while the toast shows, that is while an upload is running.
        /// </summary>
        public bool IsOpen
        {
            get { return IsVisible; }
        }

        public void setProgress(int progress)
        {
            mText.Text = mContent + " " + progress + "%";
            mTimer.Stop();
            mTimer.Start();
        }

        public void setFinished()
        {
            Close();
        }
    }
}
