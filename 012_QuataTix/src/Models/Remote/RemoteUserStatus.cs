namespace QuataTix.Models.Remote 
{
    /// <summary>
    /// Session status.
    /// </summary>
    public enum RemoteUserStatus
    {
        /// <summary>
        /// Logged out.
        /// </summary>
        LoggedOut,
        /// <summary>
        /// All good.
        /// </summary>
        Good,
        /// <summary>
        /// Invalid course for the user.
        /// </summary>
        InvalidCourse,
        /// <summary>
        /// The application is not activated.
        /// </summary>
        IsClientBackground,
        /// <summary>
        /// No target course.
        /// </summary>
        NoCourse,
    }
}
