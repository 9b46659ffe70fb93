using System;

namespace QuataTix.Logic.Models.Materials
{
  /// <summary>
  /// Represents a featrue of material box file.
  /// </summary>
  public partial interface IMaterialBoxFile
  {
    /// <summary>
    /// Gets a datetime with time zome of the file update.
    /// </summary>
    DateTimeOffset Timestamp { get; }

    /// <summary>
    /// Gets the id of the user who publish the file.
    /// </summary>
    long Publisher { get; }
  }
}
