// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// パススルーの入口の配置を表します。
    /// </summary>
    public enum PassThroughEntrancePlacement
    {
        /// <summary>
        /// 左側配置。
        /// </summary>
        Left,
        /// <summary>
        /// 上側配置。
        /// </summary>
        Top,
        /// <summary>
        /// 右側配置。
        /// </summary>
        Right,
        /// <summary>
        /// 下側配置。
        /// </summary>
        Bottom,
    }
}
