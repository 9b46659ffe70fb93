namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  ///　Represents a mark interface of the back ground task event data object.
  /// </summary>
  public interface IBackgroundTaskEventData
  {
    /// <summary>
    /// バックグラウンド処理の種類を取得します。
    /// </summary>
    BackgroundTaskType TaskType { get; }
  }
}
