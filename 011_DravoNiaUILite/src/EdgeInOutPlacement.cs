// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// エッジイン/アウトの配置を表します。
    /// </summary>
    public enum EdgeInOutPlacement
    {
        /// <summary>
        /// 無効。
        /// </summary>
        None,
        /// <summary>
        /// 左端からのエッジイン/アウト。
        /// </summary>
        Left,
        /// <summary>
        /// 上端からのエッジイン/アウト。
        /// </summary>
        Top,
        /// <summary>
        /// 右端からのエッジイン/アウト。
        /// </summary>
        Right,
        /// <summary>
        /// 下端からのエッジイン/アウト。
        /// </summary>
        Bottom,
    }
}
