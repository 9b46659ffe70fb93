/*
 * Notice of an upload event in a course: its UploadingNotificationType, the ids of the users it is
 * sent to and a duration value. Action is fixed to Uploading.
 */
using System.Collections.Generic;
using QuataTix.Logic.Services.Remotes;

namespace QuataTix.Logic.Models.Remote;

public sealed class UploadingNotification : IRemoteCourseNotification
{
    private readonly UploadingNotificationType _uploadingType;
    private readonly IEnumerable<long> _sendTo;
    private readonly double _duration;

    public RemoteCourseNotificationAction Action
    {
        get { return RemoteCourseNotificationAction.Uploading; }
    }

    public UploadingNotificationType UploadingType
    {
        get { return _uploadingType; }
    }

    public IEnumerable<long> SendTo
    {
        // The sequence passed in is returned as is, not copied.
        get { return _sendTo; }
    }

    public double Duration
    {
        get { return _duration; }
    }

    public UploadingNotification(UploadingNotificationType uploadingType, IEnumerable<long> sendTo, double duration)
    {
        _uploadingType = uploadingType;

        _sendTo = sendTo;

        _duration = duration;
    }
}
