/*
 * Groups, under one subject name, the matching subjects of other teachers and the caller's own
 * subjects as two separate lists. Both lists are stored by reference as passed, so later edits to
 * them show through this object.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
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

        public string SubjectName => _subjectName;
        public List<RemoteOtherTeachersSubject> Others => _others;
        public List<RemoteMySubject> Mine => _mine;
    }
}
