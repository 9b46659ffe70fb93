/*
 * Formats a course's creation year as a string. The DateTime overload holds the logic; the three
 * extension overloads forward the CreatedAt of a course entity, a course view or a course-note
 * view.
 */
using QuataTix.Models.Local.Entities;
using System;
using System.Globalization;

namespace QuataTix.Models.Local.Views
{
    public static class LocalCourseExtension
    {
        public static string GetCourseCreationYear(DateTime createdAt)
        {
            // DateTime.MinValue yields "2014". Otherwise the year is taken after converting to
            // local time, so a UTC instant late on the last day of a year reports the next year in
            // a zone ahead of UTC. Invariant culture keeps the digits ASCII.
            return createdAt == DateTime.MinValue ? "2014" : createdAt.ToLocalTime().Year.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetCourseCreationYear(this LocalCourse course)
        {
            return GetCourseCreationYear(course.CreatedAt);
        }

        public static string GetCourseCreationYear(this LocalCourseView courseView)
        {
            return GetCourseCreationYear(courseView.CreatedAt);
        }

        public static string GetCourseCreationYear(this LocalCourseNoteView noteView)
        {
            return GetCourseCreationYear(noteView.CreatedAt);
        }
    }
}
