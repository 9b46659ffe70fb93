namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// These values identify the IBackgroundTaskEventData subclasses. Adding a task type needs a new
  /// distinct value here.
  /// </summary>
  public enum BackgroundTaskType
  {
    /// <summary>
    /// ネットワークバックグラウンド処理
    /// </summary>
    Network = 0x00,

    /// <summary>
    /// 通信バックグラウンド処理
    /// </summary>
    Communication = 0x01,

    /// <summary>
    /// 通知バックグラウンド処理
    /// </summary>
    Notification = 0x02,

    /// <summary>
    /// ノートのアップロードバックグラウンド処理
    /// </summary>
    NoteUpload = 0x03,

    /// <summary>
    /// ノートのバージョン競合バックグラウンド処理
    /// </summary>
    NoteVersionConflict = 0x04,

    /// <summary>
    /// 公開バックグラウンド処理
    /// </summary>
    Publish = 0x05
  }
}
