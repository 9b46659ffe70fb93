/*
 * Flattens one course view and one note view into a single read-only object. NoteView and
 * CourseView rebuild the two separate views from the copied fields.
 */
using System;

namespace QuataTix.Models.Local.Views
{
    public sealed class LocalCourseNoteView
    {
        /// <summary>
        /// Copies every field at construction, so later edits to either source view are not
        /// reflected here. Passing null for either argument throws NullReferenceException on the
        /// first access.
        /// </summary>
        public LocalCourseNoteView(LocalCourseView courseView, LocalNoteView noteView)
        {
            LocalCourseId = courseView.LocalCourseId;
            RemoteCourseId = courseView.RemoteCourseId;
            LocalSubjectId = courseView.LocalSubjectId;
            RemoteSubjectId = courseView.RemoteSubjectId;
            SubjectName = courseView.SubjectName;
            LocalUserGroupId = courseView.LocalUserGroupId;
            RemoteUserGroupId = courseView.RemoteUserGroupId;
            UserGroupName = courseView.UserGroupName;
            IsOwn = courseView.IsOwn;
            CreatedAt = courseView.CreatedAt;
            IsArchive = courseView.IsArchive;

            LocalNoteId = noteView.LocalNoteId;
            RemoteNoteId = noteView.RemoteNoteId;
            NoteName = noteView.NoteName;
        }

        public Guid LocalCourseId { get; }
        public long RemoteCourseId { get; }
        public Guid LocalSubjectId { get; }
        public long RemoteSubjectId { get; }
        public string SubjectName { get; }
        public Guid LocalUserGroupId { get; }
        public long RemoteUserGroupId { get; }
        public string UserGroupName { get; }
        public bool IsOwn { get; }
        public DateTime CreatedAt { get; }
        public bool IsArchive { get; }

        public Guid LocalNoteId { get; }
        public long RemoteNoteId { get; }
        public string NoteName { get; }

        /// <summary>
        /// Returns a new LocalNoteView on every read, filled from all three note fields. Changing
        /// the returned object never changes this instance, and two reads are different references.
        /// </summary>
        public LocalNoteView NoteView =>
            new LocalNoteView
            {
                LocalNoteId = LocalNoteId,
                RemoteNoteId = RemoteNoteId,
                NoteName = NoteName,
            };

        /// <summary>
        /// Builds a fresh LocalCourseView on each access, copying all eleven course properties
        /// back. The result round-trips the course view that was passed in, but as a separate
        /// mutable object.
        /// </summary>
        public LocalCourseView CourseView =>
            new LocalCourseView
            {
                LocalCourseId = LocalCourseId,
                RemoteCourseId = RemoteCourseId,
                LocalSubjectId = LocalSubjectId,
                RemoteSubjectId = RemoteSubjectId,
                SubjectName = SubjectName,
                LocalUserGroupId = LocalUserGroupId,
                RemoteUserGroupId = RemoteUserGroupId,
                UserGroupName = UserGroupName,
                IsOwn = IsOwn,
                CreatedAt = CreatedAt,
                IsArchive = IsArchive,
            };
    }
}
