namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a mark interface of the course notification.
  /// </summary>
  public interface IRemoteCourseNotification
  {
    /// <summary>
    /// Implementers must return one of the RemoteCourseNotificationAction values.
    /// </summary>
    RemoteCourseNotificationAction Action { get; }
  }
}
