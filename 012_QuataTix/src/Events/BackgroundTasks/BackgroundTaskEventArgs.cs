namespace QuataTix.Events.BackgroundTasks
{
    /// <summary>
    /// Specifies background task type.
    /// </summary>
    public enum BackgroundTaskType
    {
        /// <summary>
        /// Specifies network status monitor task.
        /// </summary>
        Network,

        /// <summary>
        /// Specifies communication task.
        /// </summary>
        Communication,

        /// <summary>
        /// Specifies notification acceralator task.
        /// </summary>
        Notification,

        /// <summary>
        /// Specifies note uploader task.
        /// </summary>
        NoteUpload,

        /// <summary>
        /// Specifies note version confilict checker task.
        /// </summary>
        NoteVersionConflict,

        /// <summary>
        /// Specifies publisher task.
        /// </summary>
        Publish,
    }

    /// <summary>
    /// Basic event arguments for background task.
    /// </summary>
    public interface IBackgroundTaskEventData
    {
        /// <summary>
        /// Gets task type.
        /// </summary>
        BackgroundTaskType TaskType { get; }
    }
}
