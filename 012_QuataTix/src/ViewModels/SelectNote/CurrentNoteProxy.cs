/*
 * Stands in for "no note is open" behind ICurrentNoteProxy. The private constructor means
 * NotOpened is the only instance. Every query returns false and every notification returns an
 * already completed task, so callers can use it without null checks. GetView throws, so callers
 * must check IsOpened first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataTix.Models.Local.Views;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed class CurrentNoteProxy : ICurrentNoteProxy
    {
        private CurrentNoteProxy()
        {
        }

        public static readonly CurrentNoteProxy NotOpened = new CurrentNoteProxy();

        public bool IsOpened
        {
            get { return false; }
        }

        public LocalCourseNoteView GetView()
        {
            // No view exists when nothing is open, so check IsOpened before calling this.
            throw new NullReferenceException();
        }

        /// <summary>
        /// The empty starting handler keeps the delegate non-null, so raising the event needs no
        /// null check.
        /// </summary>
        public event EventHandler Closed = (a, c) => { };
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
    }
}
