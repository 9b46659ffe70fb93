using QuataTix.Models.Local.Entities;
using System.Collections.Generic;

namespace QuataTix.Models.Local.Views
{
    /// <summary>
    /// Mutable pair of a course view and its note entities. Both properties stay null until
    /// assigned.
    /// </summary>
    public sealed class LocalCourseNotesView
    {
        public LocalCourseView Course { get; set; }
        public List<LocalNote> Notes { get; set; }
    }
}
