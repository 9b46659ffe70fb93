/*
 * Stands in for the currently open note. IsCurrentNote and IsCurrentCourse test a Guid, and the
 * OnNotify methods take the same kind of id for deletions, while the course-added notice takes
 * none. GetView returns a LocalCourseNoteView, Closed is raised on close, and PrepareCopyAsync
 * takes the ids of the notes to copy.
 */
using QuataTix.Models.Cards;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Views;
using QuataTix.ViewModels.Cards;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuataTix.ViewModels.SelectNote
{
    public interface ICurrentNoteProxy
    {
        bool IsOpened { get; }

        event EventHandler Closed;

        LocalCourseNoteView GetView();

        bool IsCurrentNote(Guid noteId);
        Task OnNotifyNoteDeletedAsync(Guid noteId);
        bool IsCurrentCourse(Guid courseId);
        Task OnNotifyCourseDeletedAsync(Guid courseId);
        Task OnNotifyCourseAddedAsync();
        Task PrepareCopyAsync(IEnumerable<Guid> noteIds);
    }
}
