using System.Windows;
using System.Windows.Controls;

namespace UICommons.Base
{
    /// <summary>
    /// A video layout cell: a Border placed in a Grid of the call window, showing one video element.
    /// </summary>
    public class OLayoutCell : Border
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(OLayoutCell).Name);

        public virtual void Dispose()
        {
        }

        public virtual void ValidatePopWinPostion()
        {
        }

        public virtual void UpdateLayoutCell(object layoutInfo, bool isinSmall = false)
        {
        }

        /// <summary>
        /// Places the cell in its Grid area.
        /// </summary>
        public void UpdateCellPosition(int row, int column, int rowSpan, int columnSpan)
        {
            Grid.SetRow(this, row);
            Grid.SetColumn(this, column);
            Grid.SetRowSpan(this, rowSpan);
            Grid.SetColumnSpan(this, columnSpan);
        }

        /// <summary>
        /// Shows the element in the cell, taking it from the Border that held it before: an element
        /// can have only one parent.
        /// </summary>
        protected virtual void UpdateFrameworkElement(FrameworkElement element, string displayname, string nullLog, bool isAudioMute, bool isAS = false, bool localView = false, bool showDisplayname = true, bool isinSmall = false)
        {
            if (element == null)
            {
                log.Info(nullLog);
            }
            else if (element.Parent != this && element.Parent is Border)
            {
                (element.Parent as Border).Child = null;
            }
            if (this.Child != element)
            {
                this.Child = element;
            }
        }
    }
}
