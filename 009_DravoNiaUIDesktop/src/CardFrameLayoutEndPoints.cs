/*
 * Describes where a group's last row ends: its row and column numbers, its first bounds and its
 * last frame.
 */
using Windows.Foundation;

namespace DravoNia.UI.Desktop
{
    internal struct CardFrameLayoutEndPoints
    {
        /// <summary>
        /// Default value: both indices zero, a zero-size Rect at the origin, and no frame.
        /// </summary>
        public static readonly CardFrameLayoutEndPoints Empty;

        public Rect FirstBounds { get; }

        public CardFrameView LastFrame { get; }

        public int RowIndex { get; }

        public int ColIndex { get; }

        public CardFrameLayoutEndPoints(int rowIndex, int colIndex, Rect firstBounds, CardFrameView lastFrame)
        {
            RowIndex = rowIndex;
            ColIndex = colIndex;
            FirstBounds = firstBounds;
            LastFrame = lastFrame;
        }
    }
}
