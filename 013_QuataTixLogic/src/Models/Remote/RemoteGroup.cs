/*
 * Read-only groupings of remote subjects that share a name. RemoteSameNameSubjects pairs a subject
 * name with a list of other teachers' subjects and a list of the caller's own. Each subject lists
 * the course and user-group pairs it spans. Constructors store the given lists by reference
 * without copying them, so a change made through a getter or by the caller shows up in every
 * holder of the same list.
 */
using System.Collections.Generic;
namespace QuataTix.Logic.Models.Remote
{
    public sealed class RemoteSameNameSubjects
    {
        private readonly string _subjectName;
        private readonly List<RemoteOtherTeachersSubject> _others;
        private readonly List<RemoteMySubject> _mine;

        public RemoteSameNameSubjects(string subjectName, List<RemoteOtherTeachersSubject> others, List<RemoteMySubject> mine)
        {
            _subjectName = subjectName;
            _others = others;
            _mine = mine;
        }

        public string SubjectName
        {
            get { return _subjectName; }
        }

        public List<RemoteOtherTeachersSubject> Others
        {
            get { return _others; }
        }

        public List<RemoteMySubject> Mine
        {
            get { return _mine; }
        }
    }

    /// <summary>
    /// A struct, so default(RemoteCourseUserGroup) has CourseId 0 and a null UserGroup; code that
    /// reads UserGroup must allow for that.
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

        public long CourseId
        {
            get { return _courseId; }
        }

        public RemoteUserGroup UserGroup
        {
            get { return _userGroup; }
        }
    }

    /// <summary>
    /// Holds UserTag entries from the card metadata model alongside the subject id and its course
    /// groups; null lists are stored as given.
    /// </summary>
    public sealed class RemoteOtherTeachersSubject
    {
        private readonly long _subjectId;
        private readonly List<Cards.Metadata.UserTag> _teachers;
        private readonly List<RemoteCourseUserGroup> _courseUserGroup;

        public RemoteOtherTeachersSubject(long subjectId, List<Cards.Metadata.UserTag> teachers, List<RemoteCourseUserGroup> courseUserGroup)
        {
            _subjectId = subjectId;
            _teachers = teachers;
            _courseUserGroup = courseUserGroup;
        }

        public long SubjectId
        {
            get { return _subjectId; }
        }

        public List<Cards.Metadata.UserTag> Teachers
        {
            get { return _teachers; }
        }

        public List<RemoteCourseUserGroup> CourseUserGroup
        {
            get { return _courseUserGroup; }
        }
    }

    /// <summary>
    /// Same shape as RemoteOtherTeachersSubject but without a teacher list; the course group list
    /// is kept by reference.
    /// </summary>
    public sealed class RemoteMySubject
    {
        private readonly long _subjectId;
        private readonly List<RemoteCourseUserGroup> _courseUserGroup;

        public RemoteMySubject(long subjectId, List<RemoteCourseUserGroup> courseUserGroup)
        {
            _subjectId = subjectId;
            _courseUserGroup = courseUserGroup;
        }

        public long SubjectId
        {
            get { return _subjectId; }
        }

        public List<RemoteCourseUserGroup> CourseUserGroup
        {
            get { return _courseUserGroup; }
        }
    }
}
