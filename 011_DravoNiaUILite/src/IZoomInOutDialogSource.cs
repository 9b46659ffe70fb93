// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// ズーム イン/アウト ダイアログ ソースのインターフェースを提供します。
    /// </summary>
    public interface IZoomInOutDialogSource : IContentViewData, IKnownScreenRect
    {
        /// <summary>
        /// 表示状態の通知を受けるメソッドです。
        /// </summary>
        /// <param name="visibleState">表示状態。</param>
        /// <param name="isClipped">クリップされているかどうかを示す状態。</param>
        void NotifyVisibleState(VisibleState visibleState, bool isClipped);
    }
}
