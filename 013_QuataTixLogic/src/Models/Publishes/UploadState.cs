namespace QuataTix.Logic.Models.Publishes {
  /// <summary>
  /// Represents constants of the upload state.
  /// </summary>
  public enum UploadState {
    /// <summary>
    /// 送信開始時。
    /// </summary>
    Started,

    /// <summary>
    /// 送信進捗時。
    /// </summary>
    Progress,

    /// <summary>
    /// 送信完了時、送信対象が存在しない場合を含む。
    /// </summary>
    Completed,
    
    /// <summary>
    /// キューのエンキュー / デキューに伴う状態を更新時。
    /// </summary>
    QueueChanged
  }
}
