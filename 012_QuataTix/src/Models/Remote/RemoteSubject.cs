/*
 * An immutable pair of a subject id and a subject name; both values are fixed by the constructor
 * and exposed read-only.
 */
namespace QuataTix.Models.Remote
{
    public sealed class RemoteSubject
    {
        private readonly long _subjectId;
        private readonly string _subjectName;

        public RemoteSubject(long subjectId, string subjectName)
        {
            _subjectId = subjectId;
            _subjectName = subjectName;
        }

        public long SubjectId => _subjectId;
        public string SubjectName => _subjectName;
    }
}
