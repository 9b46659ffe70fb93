using QuataTix.Logic.Models.Publishes;
using System;

namespace QuataTix.Logic.Events.BackgroundTasks
{
  /// <summary>
  /// Represents an event data of the note upload background task.
  /// </summary>
  public sealed class NoteUploadTaskEventData : IBackgroundTaskEventData
  {
    private readonly Guid _noteId;
    private readonly UploadState _uploadState;

    /// <summary>
    /// Initializes a new instance of NoteUploadTaskEventData class with the id of the upload note and the uploading state.
    /// </summary>
    /// <param name="noteId">
    /// The id of the upload note.
    /// </param>
    /// <param name="uploadState">
    /// The uploading state.
    /// </param>
    public NoteUploadTaskEventData(Guid noteId, UploadState uploadState)
    {
      // The note ID and state are fixed at construction. Cancellation, error and progress are
      // settable afterwards.
      _noteId = noteId;
      _uploadState = uploadState;
    }

    /// <summary>
    /// Gets the note upload background task type.
    /// </summary>
    public BackgroundTaskType TaskType
    {
      // This constant separates note uploads from Publish data carrying the same UploadState
      // values.
      get { return BackgroundTaskType.NoteUpload; }
    }
    
    /// <summary>
    /// Gets the note upload state
    /// </summary>
    public UploadState UploadState
    {
      get { return _uploadState; }
    }

    /// <summary>
    /// Gets or sets the value indicating whether the publish has been cancelled.
    /// </summary>
    public bool IsCancelled { get; set; }

    /// <summary>
    /// Gets or sets the exception which might be caused by the publish.
    /// </summary>
    public System.Exception Exception { get; set; }

    /// <summary>
    /// Gets or sets the uploading progress information.
    /// </summary>
    public NamedUploadProgressInfo ProgressInfo { get; set; }

    /// <summary>
    /// Gets the id of the upload note.
    /// </summary>
    public Guid NoteId
    {
      get { return _noteId; }
    }
  }
}
