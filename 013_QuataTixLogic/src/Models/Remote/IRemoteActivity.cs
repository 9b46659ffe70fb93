using System;

namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represets a feature of the acitivity.
  /// </summary>
  public interface IRemoteActivity
  {
    /// <summary>
    /// Gets a datetime with time zone of update.
    /// </summary>
    DateTimeOffset Timestamp { get; }
  }
}
