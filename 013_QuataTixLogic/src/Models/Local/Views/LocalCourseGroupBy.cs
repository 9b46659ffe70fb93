namespace QuataTix.Logic.Models.Local.Views
{
  /// <summary>
  /// Represents the grouping type of the group-by course.
  /// </summary>
  public enum LocalCourseGroupBy
  {
    /// <summary>
    /// The explicit values keep the grouping stable if members are reordered.
    /// </summary>
    Subject = 0,
    UserGroup = 1
  }
}
