namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a mark interface of the document notification.
  /// </summary>
  public interface IDocumentNotification : IRemoteCourseNotification
  {
    /// <summary>
    /// Gets the file id of the notification.
    /// </summary>
    long File { get; }

    /// <summary>
    /// Gets the extension of the notification.
    /// </summary>
    string Extension { get; }
  }
}
