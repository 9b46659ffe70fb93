// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// インフォ ボックスの配置を表します。
    /// </summary>
    public enum InfoBoxPlacement
    {
        /// <summary>
        /// 上側配置。
        /// </summary>
        Top,
        /// <summary>
        /// 下側配置。
        /// </summary>
        Bottom,
    }
}
