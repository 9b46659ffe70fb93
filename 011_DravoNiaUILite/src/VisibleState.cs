// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// 表示状態を表します。
    /// </summary>
    public enum VisibleState
    {
        /// <summary>
        /// 非表示。
        /// </summary>
        Hidden,
        /// <summary>
        /// 表示中。
        /// </summary>
        Showing,
        /// <summary>
        /// 表示済み。
        /// </summary>
        Shown,
        /// <summary>
        /// 非表示中。
        /// </summary>
        Hiding,
    }
}
