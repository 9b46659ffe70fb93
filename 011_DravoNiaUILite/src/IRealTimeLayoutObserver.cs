// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// リアル タイム レイアウトの監視のインターフェースを提供します。
    /// </summary>
    public interface IRealTimeLayoutObserver
    {
        /// <summary>
        /// レイアウトが更新されたことの通知を受けるメソッドです。
        /// </summary>
        /// <param name="layout">対象とするグリッド レイアウト。</param>
        void NotifyLayoutChanged(GridLayout layout);
    }
}
