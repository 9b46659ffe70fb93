/*
 * Immutable course record with a numeric id, a creation time and a header of a caller-chosen type.
 * It does not override Equals, so two instances with the same id are still different objects to
 * collections.
 */
using System;

namespace QuataTix.Logic.Models.Remote;

public sealed class RemoteCourse<THeader> : IRemoteCourse
{
    private readonly long _courseId;
    private readonly DateTimeOffset _createdAt;
    private readonly THeader _header;

    public RemoteCourse(long courseId, DateTimeOffset createdAt, THeader header)
    {
        _courseId = courseId;
        _createdAt = createdAt;
        _header = header;
    }

    public long CourseId
    {
        get { return _courseId; }
    }

    public DateTimeOffset CreatedAt
    {
        get { return _createdAt; }
    }

    public THeader Header
    {
        get { return _header; }
    }
}
