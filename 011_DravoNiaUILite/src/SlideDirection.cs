// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// スライドの方向を表します。
    /// </summary>
    public enum SlideDirection
    {
        /// <summary>
        /// スライドなし。
        /// </summary>
        None,
        /// <summary>
        /// 左側へのスライド。
        /// </summary>
        Left,
        /// <summary>
        /// 上側へのスライド。
        /// </summary>
        Top,
        /// <summary>
        /// 右側へのスライド。
        /// </summary>
        Right,
        /// <summary>
        /// 下側へのスライド。
        /// </summary>
        Bottom,
    }
}
