using System;

namespace QuataTix.Services.Local
{
    /// <summary>
    /// Course query option.
    /// </summary>
    [Flags]
    public enum CourseQueryTypes
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Referring my own course.
        /// </summary>
        IsOwn = 0x1,

        /// <summary>
        /// Filter in <see cref="Models.Remote.IUserSessionState.SchoolName"/>.
        /// </summary>
        InSchool = 0x2,

        /// <summary>
        /// Only archived (get only 1 page).
        /// </summary>
        IsArchive = 0x4,
    }
}
