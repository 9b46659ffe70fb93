using System;

// ReSharper disable once CheckNamespace

namespace DravoNia.UI.Lite
{
    /// <summary>
    /// コア ウィンドウのポインター追跡機能のインターフェースを提供します。
    /// </summary>
    public interface ICoreWindowPointerTracker
    {
        /// <summary>
        /// ポインター軌跡の通知イベントの発生通知を受けるイベントです。
        /// </summary>
        event EventHandler<NotifyTrajectoryPointsEventArgs> NotifyTrajectoryPoints;
        /// <summary>
        /// 追跡機能を有効にするかどうかの状態を取得または設定します。
        /// </summary>
        bool IsEnabled { get; set; }
        /// <summary>
        /// 追跡機能が動作中かどうかの状態を取得します。
        /// </summary>
        bool IsActive { get; }
        /// <summary>
        /// 状態の変更通知を受けるイベントです。
        /// </summary>
        event EventHandler StateChanged;
    }
}
