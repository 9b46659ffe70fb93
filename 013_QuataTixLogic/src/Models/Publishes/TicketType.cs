namespace QuataTix.Logic.Models.Publishes {
  /// <summary>
  /// Classification of the ticket to be used in background uploading.
  /// </summary>
  public enum TicketType {
    /// <summary>
    /// No values are explicit, so inserting a member renumbers every member after it.
    /// </summary>
    Share,
    Submit,
    Distribute,
    PostMaterial,
  }
}
