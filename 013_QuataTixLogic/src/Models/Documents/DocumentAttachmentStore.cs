namespace QuataTix.Logic.Models.Documents
{
  /// <summary>
  /// Represents masterdata of the attachment store.
  /// </summary>
  public enum DocumentAttachmentStore
  {
    /// <summary>
    /// 何もしない
    /// </summary>
    Nothing = 0,
    /// <summary>
    /// 最新キャッシュに格納
    /// </summary>
    Latest = 1,
    /// <summary>
    /// 静的キャッシュに格納
    /// </summary>
    Static = 2,
    /// <summary>
    /// スナップショットキャッシュに格納
    /// </summary>
    Snapshot = 3,
  }
}
