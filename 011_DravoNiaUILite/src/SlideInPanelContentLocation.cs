// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// スライド イン パネルのコンテントの配置を表します。
    /// </summary>
    public enum SlideInPanelContentLocation
    {
        /// <summary>
        /// 中心。
        /// </summary>
        Center,
        /// <summary>
        /// 左側。
        /// </summary>
        Left,
        /// <summary>
        /// 右側。
        /// </summary>
        Right,
    }
}
