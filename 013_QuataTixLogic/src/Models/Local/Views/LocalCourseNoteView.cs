/*
 * Flattens a course view and a note view into one read-only record, one per note with its course.
 * The constructor copies the field values out of both inputs, so later changes to those objects do
 * not reach this record. NoteView and CourseView go the other way: on every read they build a
 * fresh mutable view from the stored values, so edits to what they return are seen neither here
 * nor by the next reader.
 */
using System;

namespace QuataTix.Logic.Models.Local.Views
{
    /// <summary>
    /// ノート一覧表示用のノートに関する情報を表わします。
    /// </summary>
    public sealed class LocalCourseNoteView
    {
        /// <summary>
        /// Both arguments are read right away, so a null courseView or noteView throws
        /// NullReferenceException here.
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
        /// A new object is built on each access, so two reads are never the same reference,
        /// although their values are equal.
        /// </summary>
        public LocalNoteView NoteView
            =>
            new LocalNoteView()
            {
                LocalNoteId = LocalNoteId,
                RemoteNoteId = RemoteNoteId,
                NoteName = NoteName
            };


        /// <summary>
        /// Every course field goes back out, but nothing about the note, so the result matches the
        /// courseView given to the constructor.
        /// </summary>
        public LocalCourseView CourseView
            =>
            new LocalCourseView()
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
                IsArchive = IsArchive
            };
    }
}
