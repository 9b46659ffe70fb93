namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a status of the user.
  /// </summary>
  public enum RemoteUserStatus
  {
    /// <summary>
    /// The user is not signed in.
    /// </summary>
    LoggedOut = 0,
    /// <summary>
    /// The user is signed in and avaiable.
    /// </summary>
    Good = 1,
    /// <summary>
    /// The user has invalid course values.
    /// </summary>
    InvalidCourse = 2,
    /// <summary>
    /// This is the only status without a description. Its value 3 lies between InvalidCourse and
    /// NoCourse and must not be reused.
    /// </summary>
    IsClientBackground = 3,
    /// <summary>
    /// The user can't get a course because of no cource is set by a teacher.
    /// </summary>
    NoCourse = 4
  }
}
