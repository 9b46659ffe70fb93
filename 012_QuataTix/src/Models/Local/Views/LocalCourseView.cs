using System;

namespace QuataTix.Models.Local.Views
{
    /// <summary>
    /// Mutable flat projection of a course with its subject and user group ids and names.
    /// LocalCourseNoteView copies all eleven of these properties.
    /// </summary>
    public sealed class LocalCourseView
    {
        public Guid LocalCourseId { get; set; }
        public long RemoteCourseId { get; set; }
        public Guid LocalSubjectId { get; set; }
        public long RemoteSubjectId { get; set; }
        public string SubjectName { get; set; }
        public Guid LocalUserGroupId { get; set; }
        public long RemoteUserGroupId { get; set; }
        public string UserGroupName { get; set; }
        public bool IsOwn { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool IsArchive { get; set; }
    }
}
