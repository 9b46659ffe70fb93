/*
 * Turns a course's creation timestamp into a year string. The overloads for the course entity, the
 * course view and the course-note view all call the DateTime version.
 */
using System;
using System.Globalization;
using QuataTix.Logic.Models.Local.Entities;

namespace QuataTix.Logic.Models.Local.Views
{
    public static class LocalCourseExtension
    {
        /// <summary>
        /// An unset value (DateTime.MinValue, zero ticks) gives the fixed "2014". Any other value
        /// is converted to local time first, so 2019-12-31 23:30 UTC read in a UTC+9 zone gives
        /// "2020".
        /// </summary>
        public static string GetCourseCreationYear(DateTime createdAt) => createdAt.Ticks == DateTime.MinValue.Ticks ? "2014" : createdAt.ToLocalTime().Year.ToString(CultureInfo.InvariantCulture);
        
        public static string GetCourseCreationYear(this LocalCourse course)
            => GetCourseCreationYear(course.CreatedAt);
        

        public static string GetCourseCreationYear(this LocalCourseView courseView)
            => GetCourseCreationYear(courseView.CreatedAt);
        
        
        public static string GetCourseCreationYear(this LocalCourseNoteView noteView)
            => GetCourseCreationYear(noteView.CreatedAt);
        
    }
}
