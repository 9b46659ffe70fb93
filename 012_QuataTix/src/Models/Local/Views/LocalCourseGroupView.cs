using System.Collections.Generic;

namespace QuataTix.Models.Local.Views
{
    /// <summary>
    /// Immutable header and grouping key around a list of course views. The list is kept by
    /// reference, so a caller that later changes it changes this group's contents too.
    /// </summary>
    public sealed class LocalCourseGroupView
    {
        private readonly LocalCourseGroupBy _groupBy;
        private readonly string _header;
        private readonly List<LocalCourseView> _courses;

        public LocalCourseGroupView(LocalCourseGroupBy groupBy, string header, List<LocalCourseView> courses)
        {
            _groupBy = groupBy;
            _header = header;
            _courses = courses;
        }

        public LocalCourseGroupBy GroupBy => _groupBy;
        public string Header => _header;
        public List<LocalCourseView> Courses => _courses;
    }
}
