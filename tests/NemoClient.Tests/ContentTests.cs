using System.Collections.Generic;
using NemoClient.View.Utils;
using UICommons.Base;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// The rule of the share picker (job 15) that loads without WPF: a page of 12 cells, 4 columns
    /// by 3 rows in reading order, so that cell id i of the page sits at row i / 4, column i % 4.
    /// The picker itself, the sending toolbar, the content-only window, the annotation, whiteboard,
    /// media and camera windows and the upload popup hold WPF types: jobs 16-19 are followed by
    /// reading.
    /// </summary>
    public class ContentTests
    {
        [Theory]
        [InlineData(1001, 403)]
        public void PickerPageHasTwelveEqualCellsInReadingOrder(int areaWidth, int areaHeight)
        {
            // As ShareContentWindow.CreatePreset builds the page from the thumbnail area.
            Win32.RectThumbnail area = new Win32.RectThumbnail(28, 32, areaWidth - 28, areaHeight + 32);
            List<Win32.RectThumbnail> cells = RectUtils.SortRects(RectUtils.SplitVertically(RectUtils.SplitHorizontaly(area.AsList(), 4), 3));

            Assert.Equal(12, cells.Count);
            int width = (area.Right - area.Left) / 4, height = (area.Bottom - area.Top) / 3;
            for (int id = 0; id < 12; id++)
            {
                Assert.Equal(area.Left + id % 4 * width, cells[id].Left);
                Assert.Equal(area.Top + id / 4 * height, cells[id].Top);
                Assert.Equal(width, cells[id].Right - cells[id].Left);
                Assert.Equal(height, cells[id].Bottom - cells[id].Top);
                Assert.True(cells[id].Right <= area.Right && cells[id].Bottom <= area.Bottom);
            }
        }
    }
}
