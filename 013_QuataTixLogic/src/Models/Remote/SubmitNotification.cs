/*
 * Notice that a file was submitted in a course: the publisher and file ids, the extension, the
 * frame count, the submission number it belongs to and a timestamp. Action is fixed to Submit, and
 * the class implements IDocumentNotification as ShareNotification does.
 */
using System;

namespace QuataTix.Logic.Models.Remote;

public sealed class SubmitNotification : IDocumentNotification, IRemoteCourseNotification
{
    private readonly long _publisher;
    private readonly long _file;
    private readonly string _extension;
    private readonly int _frameCount;
    private readonly long _submissionNumber;
    private readonly DateTimeOffset _timestamp;

    public RemoteCourseNotificationAction Action
    {
        get { return RemoteCourseNotificationAction.Submit; }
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
        // Lowercased on each read. A null extension stays null because of the ?. operator.
        get { return _extension?.ToLowerInvariant(); }
    }

    public long SubmissionNumber
    {
        get { return _submissionNumber; }
    }

    public int FrameCount
    {
        get { return _frameCount; }
    }

    public DateTimeOffset Timestamp
    {
        get { return _timestamp; }
    }

    public SubmitNotification(long publisher, long file, string extension, int frameCount, long submissionNumber, DateTimeOffset timestamp)
    {
        _publisher = publisher;
        _file = file;
        _extension = extension;
        _frameCount = frameCount;
        _submissionNumber = submissionNumber;
        _timestamp = timestamp;
    }
}
