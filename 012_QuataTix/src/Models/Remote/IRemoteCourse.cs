using System;

namespace QuataTix.Models.Remote 
{
    /// <summary>
    /// Represents basic remote course information.
    /// </summary>
    public interface IRemoteCourse
    {
        /// <summary>
        /// Remote course information.
        /// </summary>
        long CourseId { get; }

        /// <summary>
        /// Remote course created date time.
        /// </summary>
        DateTimeOffset CreatedAt { get; }
    }
}
