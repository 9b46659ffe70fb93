namespace QuataTix.Models.Remote
{
    /// <summary>
    /// Specifies user role.
    /// </summary>
    public enum Role
    {
        /// <summary>
        /// Student.
        /// </summary>
        Student,

        /// <summary>
        /// Teacher.
        /// </summary>
        Teacher,
    }
}
