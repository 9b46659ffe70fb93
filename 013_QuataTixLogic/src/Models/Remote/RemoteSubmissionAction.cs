namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a action of the submission.
  /// </summary>
  public enum RemoteSubmissionAction
  {
    /// <summary>
    /// Unknown is 0, so an unset or unrecognised value reads as Unknown.
    /// </summary>
    Unknown = 0,
    Close = 1,
    Delete = 2,
    New = 3,
    UpdateMessage = 4
  }
}
