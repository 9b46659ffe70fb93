/*
 * A course notification whose Action is always Uploading. It carries an upload type, the ids in
 * SendTo and a duration.
 */
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    public sealed class UploadingNotification : IRemoteCourseNotification
    {
        private readonly UploadingNotificationType _uploadingType;
        /// <summary>
        /// Kept as the sequence given, so a lazily evaluated source is evaluated again each time
        /// SendTo is enumerated.
        /// </summary>
        private readonly IEnumerable<long> _sendTo;
        private readonly double _duration;

        public RemoteCourseNotificationAction Action => RemoteCourseNotificationAction.Uploading;

        public UploadingNotificationType UploadingType => _uploadingType;

        public IEnumerable<long> SendTo => _sendTo;

        public double Duration => _duration;

        public UploadingNotification(UploadingNotificationType uploadingType, IEnumerable<long> sendTo, double duration)
        {
            _uploadingType = uploadingType;
            _sendTo = sendTo;
            _duration = duration;
        }
    }
}
