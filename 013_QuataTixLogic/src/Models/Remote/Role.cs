namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a role of a user.
  /// </summary>
  public enum Role
  {
    /// <summary>
    /// Student is 0, so an unset role reads as Student.
    /// </summary>
    Student = 0,
    Teacher = 1
  }
}
