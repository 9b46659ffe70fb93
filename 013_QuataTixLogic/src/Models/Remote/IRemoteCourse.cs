using System;

namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a feature of the course.
  /// </summary>
  public interface IRemoteCourse
  {
    /// <summary>
    /// Gets the course id of the notification.
    /// </summary>
    long CourseId { get; }

    /// <summary>
    /// Gets a datetime with time zone of the creation.
    /// </summary>
    DateTimeOffset CreatedAt { get; }
  }
}
