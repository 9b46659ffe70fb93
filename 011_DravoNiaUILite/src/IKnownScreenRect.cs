using Windows.Foundation;

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 既知のスクリーン矩形のインターフェースを提供します。
    /// </summary>
    public interface IKnownScreenRect
    {
        /// <summary>
        /// スクリーンの矩形を取得します。
        /// </summary>
        /// <returns>スクリーンの矩形を返します。</returns>
        Rect GetScreenRect();
    }
}
