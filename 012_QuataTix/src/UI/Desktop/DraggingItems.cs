/*
 * Supplies one shared dragging item that reports IsDesktop as true, marking a drag that began on
 * the desktop.
 */
namespace QuataTix.UI.Desktop
{

    // カードやテキストボックスといったコンテンツ外でドラッグが開始した開始地点。
    // 他の「ドラッグ先」と重複する場合にどちらを優先するかを決める際に使用する。
    public static class DraggingItems
    {
        /// <summary>
        /// This class is private, so Desktop is its only instance and can be compared by reference.
        /// </summary>
        private sealed class DesktopDraggingItem : IDraggingItem
        {
            public bool IsDesktop { get { return true; } }
        }

        public static readonly IDraggingItem Desktop = new DesktopDraggingItem();
    }
}
