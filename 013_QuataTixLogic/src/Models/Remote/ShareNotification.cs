/*
 * Notice that a file was shared in a course: who published it, the file id, its extension and
 * frame count, and the ids of the users it went to. Action is fixed to Share.
 */
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Remote;

public sealed class ShareNotification : IDocumentNotification, IRemoteCourseNotification
{
    private readonly long _publisher;
    private readonly long _file;
    private readonly string _extension;
    private readonly int _frameCount;
    private readonly IEnumerable<long> _shareUsers;

    public RemoteCourseNotificationAction Action
    {
        get { return RemoteCourseNotificationAction.Share; }
    }

    public long Publisher
    {
        get { return _publisher; }
    }

    public long File
    {
        get { return _file; }
    }

    public string Extension
    {
        // Lowercased on read, as Document.Extension is, so values match whatever case the sender
        // used.
        get { return _extension?.ToLowerInvariant(); }
    }

    public IEnumerable<long> ShareUsers
    {
        // Returns the sequence reference passed to the constructor without copying it, so a lazy
        // sequence runs again on each enumeration.
        get { return _shareUsers; }
    }

    public int FrameCount
    {
        get { return _frameCount; }
    }

    public ShareNotification(long publisher, long file, string extension, int frameCount, IEnumerable<long> shareUsers)
    {
        _publisher = publisher;
        _file = file;
        _extension = extension;
        _frameCount = frameCount;
        _shareUsers = shareUsers;
    }
}
