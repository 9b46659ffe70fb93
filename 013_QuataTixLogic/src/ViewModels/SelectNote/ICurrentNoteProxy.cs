/*
 * Stands for the open note: open state, a Closed event, its local view, and id checks for note and
 * course. It also takes async deletion and course-added notifications, and prepares copies for a
 * set of note ids.
 */
using QuataTix.Logic.Models.Local.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.SelectNote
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
