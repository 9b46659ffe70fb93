/*
 * Immutable pair of a remote subject's numeric id and its name, stored as given.
 */
namespace QuataTix.Logic.Models.Remote;

public sealed class RemoteSubject
{
    private readonly long _subjectId;
    private readonly string _subjectName;

    public RemoteSubject(long subjectId, string subjectName)
    {
        _subjectId = subjectId;

        _subjectName = subjectName;
    }

    public long SubjectId
    {
        get { return _subjectId; }
    }

    public string SubjectName
    {
        get { return _subjectName; }
    }
}
