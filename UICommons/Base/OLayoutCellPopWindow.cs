using System.Windows;

namespace UICommons.Base
{
    /// <summary>
    /// Child window glued over a layout cell (name label, mute icon). It shows only while CanShow
    /// is set and its cell is visible; Show hides it otherwise.
    /// </summary>
    public abstract class OLayoutCellPopWindow : ODyncChildWindow
    {
        public bool CanShow { get; set; } = true;

        public OLayoutCellPopWindow(string name, OLayoutCell cell, bool defaultDisplay)
            : base(name, Window.GetWindow(cell) as OWindow, cell, defaultDisplay)
        {
            this.Content = CreatePopWinContent();
        }

        protected abstract FrameworkElement CreatePopWinContent();

        protected void UpdatePopWinContent(FrameworkElement content)
        {
            if (this.Content != content)
            {
                this.Content = content;
            }
            RefreshPopWinPosition();
        }

        /// <summary>
        /// Places the window again after its content changed while the cell did not move.
        /// </summary>
        public void RefreshPopWinPosition()
        {
            mUnChangedUpdate = 3;
            OnParentFeSizeChanged(null, null);
        }

        public override void Show()
        {
            if (CanShow && mParentFe != null && mParentFe.IsVisible)
            {
                base.Show();
            }
            else
            {
                base.Hide();
            }
        }
    }
}
