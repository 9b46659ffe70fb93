using System;
using System.Collections.Generic;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents an event data of the note version conflict background task.
  /// </summary>
  public sealed class NoteVersionConflictTaskEventData : IBackgroundTaskEventData
  {
    private readonly List<Guid> _noteIds;

    /// <summary>
    /// Gets the note version conflict background task type.
    /// </summary>
    public BackgroundTaskType TaskType
    {
      // Subscribers use this constant to pick this class out of BackgroundTaskEvent data.
      get { return BackgroundTaskType.NoteVersionConflict; }
    }

    /// <summary>
    /// Gets the ids of the notes to be conflicted the version.
    /// </summary>
    public List<Guid> NoteIds
    {
      get { return _noteIds; }
    }

    /// <summary>
    /// Initializes a new instance of the NoteVersionConflictTaskEventData class with ids of the notes to be conflicted the version.
    /// </summary>
    /// <param name="noteIds">
    /// The ids of the notes to be conflicted the version.
    ///</param>
    public NoteVersionConflictTaskEventData(List<Guid> noteIds)
    {
      // The caller's list is stored by reference. Later changes to that list are visible to
      // subscribers, and null is accepted.
      _noteIds = noteIds;
    }
  }
}
