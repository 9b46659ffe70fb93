namespace QuataTix.Models.Local.Views
{
    /// <summary>
    /// Grouping method for course property.
    /// </summary>
    public enum LocalCourseGroupBy
    {
        /// <summary>
        /// Subject group.
        /// </summary>
        Subject,

        /// <summary>
        /// User group.
        /// </summary>
        UserGroup,
    }
}
