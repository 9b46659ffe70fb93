/*
 * Stands for the state where no note is open, through one shared instance, NotOpened, since the
 * constructor is private. Every query returns false, the notification and copy methods return
 * completed tasks, and GetView throws because there is no view.
 */
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuataTix.Logic.ViewModels.SelectNote
{
    public sealed class CurrentNoteProxy : ICurrentNoteProxy
    {
        public static readonly CurrentNoteProxy NotOpened = new CurrentNoteProxy();

        private CurrentNoteProxy() { }

        public bool IsOpened { get { return false; } }

        public LocalCourseNoteView GetView()
        {
            throw new NullReferenceException();
        }

        public Task OnNotifyNoteDeletedAsync(Guid noteId)
        {
            return Task.FromResult(0);
        }

        public bool IsCurrentNote(Guid noteId)
        {
            return false;
        }

        public bool IsCurrentCourse(Guid courseId)
        {
            return false;
        }

        public Task OnNotifyCourseDeletedAsync(Guid courseId)
        {
            return Task.FromResult(0);
        }

        public Task OnNotifyCourseAddedAsync()
        {
            return Task.FromResult(0);
        }

        public Task PrepareCopyAsync(IEnumerable<Guid> noteIds)
        {
            return Task.Delay(0);
        }

        /// <summary>
        /// The empty starting handler means the event is never null, so raising it needs no null
        /// check.
        /// </summary>
        public event EventHandler Closed = (a, c) => { };
    }
}
