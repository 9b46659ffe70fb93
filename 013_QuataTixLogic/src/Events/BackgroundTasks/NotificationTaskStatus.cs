namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Values that indicate the notification background task status.
  /// </summary>
  public enum NotificationTaskStatus
  {
    /// <summary>
    /// 通知サービス利用不可
    /// </summary>
    Disconnected = 0x00,

    /// <summary>
    /// 通知サービス接続中
    /// </summary>
    Connecting = 0x01,

    /// <summary>
    /// 通知サービス接続済み
    /// </summary>
    Connected = 0x02,

    /// <summary>
    /// 通知対象登録中
    /// </summary>
    Subscribing = 0x03,

    /// <summary>
    /// 通知対象登録済み
    /// </summary>
    Subscribed = 0x04
  }
}
