/*
 * Mutable pair that groups a course view with a list of note entities.
 */
using System.Collections.Generic;
using QuataTix.Logic.Models.Local;
using QuataTix.Logic.Models.Local.Entities;

namespace QuataTix.Logic.Models.Local.Views
{
    public sealed class LocalCourseNotesView
    {
        public LocalCourseView Course { get; set; }

        public List<LocalNote> Notes { get; set; }
    }
}
