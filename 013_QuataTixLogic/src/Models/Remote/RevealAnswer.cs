namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a reveal answer status.
  /// </summary>
  public enum RevealAnswer
  {
    /// <summary>
    /// Doesn't reveal.
    /// </summary>
    No = 0,
    /// <summary>
    /// Reveals.
    /// </summary>
    Yes = 1,
    /// <summary>
    /// Requires close the submission.
    /// </summary>
    YesIfClosed = 2
  }
}
