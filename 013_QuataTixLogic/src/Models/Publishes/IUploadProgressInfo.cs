namespace QuataTix.Logic.Models.Publishes {
  /// <summary>
  /// Represents a common feature of upload progress information.
  /// </summary>
  public interface IUploadProgressInfo {
    /// <summary>
    /// Gets the total item count to be uploaded.
    /// </summary>
    int TotalItemCount { get; }

    /// <summary>
    /// Gets the last index of the upload items during the progress.
    /// </summary>
    int CurrentItemIndex { get; }

    /// <summary>
    /// Gets the progress percentage of the item uploading.
    /// </summary>
    double ItemProgressPercentage { get; }

    /// <summary>
    /// Gets the progress percentage of whole of the uploading act.
    /// </summary>
    double TotalProgressPercentage { get; }
  }
}
