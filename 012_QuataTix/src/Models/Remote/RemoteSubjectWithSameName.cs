/*
 * Defines the entries that RemoteSameNameSubjects lists: a course paired with a user group,
 * another teacher's subject with its teacher tags, and the caller's own subject. Both subject
 * classes hold a subject id plus a list of course/user-group pairs, so the same course data shape
 * serves both sides.
 */
using QuataTix.Models.Cards.Metadata;
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// This is a struct, so it is copied by value, but the RemoteUserGroup inside is a class
    /// reference shared by all copies. default(RemoteCourseUserGroup) has CourseId 0 and a null
    /// UserGroup.
    /// </summary>
    public struct RemoteCourseUserGroup
    {
        private readonly long _courseId;
        private readonly RemoteUserGroup _userGroup;

        public RemoteCourseUserGroup(long courseId, RemoteUserGroup userGroup)
        {
            _courseId = courseId;
            _userGroup = userGroup;
        }

        public long CourseId => _courseId;
        public RemoteUserGroup UserGroup => _userGroup;
    }

    public sealed class RemoteOtherTeachersSubject
    {
        private readonly long _subjectId;
        private readonly List<UserTag> _teachers;
        private readonly List<RemoteCourseUserGroup> _courseUserGroup;

        public RemoteOtherTeachersSubject(long subjectId, List<UserTag> teachers, List<RemoteCourseUserGroup> courseUserGroup)
        {
            _subjectId = subjectId;
            _teachers = teachers;
            _courseUserGroup = courseUserGroup;
        }

        public long SubjectId => _subjectId;
        public List<UserTag> Teachers => _teachers;
        public List<RemoteCourseUserGroup> CourseUserGroup => _courseUserGroup;
    }

    public sealed class RemoteMySubject
    {
        private readonly long _subjectId;
        private readonly List<RemoteCourseUserGroup> _courseUserGroup;

        public RemoteMySubject(long subjectId, List<RemoteCourseUserGroup> courseUserGroup)
        {
            _subjectId = subjectId;
            _courseUserGroup = courseUserGroup;
        }

        public long SubjectId => _subjectId;
        public List<RemoteCourseUserGroup> CourseUserGroup => _courseUserGroup;
    }
}
