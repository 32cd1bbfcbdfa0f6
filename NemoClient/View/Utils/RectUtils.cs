using System.Collections.Generic;
using System.Linq;
using UICommons.Base;

namespace NemoClient.View.Utils
{
    /// <summary>
    /// Splits thumbnail areas into equal cells.
    /// </summary>
    public static class RectUtils
    {
        /// <summary>
        /// Cuts each rectangle into count columns of equal width.
        /// </summary>
        public static List<Win32.RectThumbnail> SplitHorizontaly(List<Win32.RectThumbnail> rects, int count)
        {
            return rects.SelectMany(r => Enumerable.Range(0, count).Select(i =>
            {
                int width = (r.Right - r.Left) / count;
                return new Win32.RectThumbnail(r.Top, r.Left + i * width, r.Left + (i + 1) * width, r.Bottom);
            })).ToList();
        }

        /// <summary>
        /// Cuts each rectangle into count rows of equal height.
        /// </summary>
        public static List<Win32.RectThumbnail> SplitVertically(List<Win32.RectThumbnail> rects, int count)
        {
            return rects.SelectMany(r => Enumerable.Range(0, count).Select(i =>
            {
                int height = (r.Bottom - r.Top) / count;
                return new Win32.RectThumbnail(r.Top + i * height, r.Left, r.Right, r.Top + (i + 1) * height);
            })).ToList();
        }

        /// <summary>
        /// Reading order: top to bottom, then left to right.
        /// </summary>
        public static List<Win32.RectThumbnail> SortRects(List<Win32.RectThumbnail> rects)
        {
            return rects.OrderBy(r => r.Top).ThenBy(r => r.Left).ToList();
        }
    }
}
