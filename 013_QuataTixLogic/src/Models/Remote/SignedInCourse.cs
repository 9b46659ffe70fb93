/*
 * Remote models around a signed-in course: notifications that each report a fixed
 * RemoteCourseNotificationAction, a course details snapshot, timeline activities for documents and
 * submissions, the material box root, and a page of timeline activities. Every type is filled only
 * through its constructor and exposes read-only properties. A receiver switches on Action to learn
 * which notification class it holds, then reads its payload. Extensions are lowercased on read,
 * and collections are kept by reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DravoNia.Foundation;
namespace QuataTix.Logic.Models.Remote
{
    /// <summary>
    /// Implements both IDocumentNotification and IRemoteCourseNotification. It can therefore be
    /// handled either as a course notification or as a document description of publisher, file id,
    /// extension and frame count.
    /// </summary>
    public sealed class DistributeNotification : IDocumentNotification, IRemoteCourseNotification
    {
        private readonly long _publisher;
        private readonly long _file;
        private readonly string _extension;
        private readonly int _frameCount;

        public RemoteCourseNotificationAction Action
        {
            // Constant per class; the Action value is what tells a receiver which concrete
            // notification it holds.
            get { return RemoteCourseNotificationAction.Distribute; }
        }

        public long Publisher
        {
            get { return _publisher; }
        }

        public long File
        {
            get { return _file; }
        }

        /// <summary>
        /// A null extension stays null; any other value is lowercased with the invariant culture
        /// each time it is read.
        /// </summary>
        public string Extension
        {
            get
            {
                if (_extension == null)
                {
                    return null;
                }
                return _extension.ToLowerInvariant();
            }
        }

        public int FrameCount
        {
            get { return _frameCount; }
        }

        public DistributeNotification(long publisher, long file, string extension, int frameCount)
        {
            _publisher = publisher;
            _file = file;
            _extension = extension;
            _frameCount = frameCount;
        }
    }

    /// <summary>
    /// Carries only the new on/off state of the tunnel setting named by its Action.
    /// </summary>
    public sealed class EnableTunnelNotification : IRemoteCourseNotification
    {
        private readonly bool _isEnabled;

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.EnableTunnel; }
        }
        
        public bool IsEnabled
        {
            get { return _isEnabled; }
        }

        public EnableTunnelNotification(bool isEnabled)
        {
            _isEnabled = isEnabled;
        }
    }

    /// <summary>
    /// Snapshot of a course as received: name, teachers and students in OrderedDictionary instances
    /// keyed by long, submission state with the current submission number, the material box root,
    /// and the tunnel and screen lock flags. Nothing here keeps these values in step with later
    /// notifications, which arrive as separate objects.
    /// </summary>
    public sealed class RemoteCourseDetails
    {
        private readonly string _name;
        /// <summary>
        /// Both user maps are the caller's instances, not copies.
        /// </summary>
        private readonly OrderedDictionary<long, RemoteUser> _teachers;
        private readonly OrderedDictionary<long, RemoteUser> _students;
        private readonly bool _isSubmissionOpened;
        private readonly string _submissionMessage;
        private readonly long _currentSubmissionNumber;
        private readonly RemoteMaterialBoxRoot _materialBoxRoot;
        private readonly bool _isTunnelEnabled;
        private readonly bool _isScreenLocked;
        /// <summary>
        /// Nine positional arguments, several of them bool, so the order here must match the order
        /// callers pass them in.
        /// </summary>
        public RemoteCourseDetails(
            string name,
            OrderedDictionary<long, RemoteUser> teachers,
            OrderedDictionary<long, RemoteUser> students,
            bool isSubmissionOpened,
            string submissionMessage,
            long currentSubmissionNumber,
            RemoteMaterialBoxRoot materialBoxRoot,
            bool isTunnelEnabled,
            bool isScreenLocked)
        {
            _name = name;
            _teachers = teachers;
            _students = students;
            _isSubmissionOpened = isSubmissionOpened;
            _submissionMessage = submissionMessage;
            _currentSubmissionNumber = currentSubmissionNumber;
            _materialBoxRoot = materialBoxRoot;
            _isTunnelEnabled = isTunnelEnabled;
            _isScreenLocked = isScreenLocked;
        }

        public string Name
        {
            get { return _name; }
        }

        public OrderedDictionary<long, RemoteUser> Teachers
        {
            get { return _teachers; }
        }

        public OrderedDictionary<long, RemoteUser> Students
        {
            get { return _students; }
        }

        public bool IsSubmissionOpened
        {
            get { return _isSubmissionOpened; }
        }

        public string SubmissionMessage
        {
            get { return _submissionMessage; }
        }

        public long CurrentSubmissionNumber
        {
            get { return _currentSubmissionNumber; }
        }

        public bool IsTunnelEnabled
        {
            get { return _isTunnelEnabled; }
        }

        public bool IsScreenLocked
        {
            get { return _isScreenLocked; }
        }

        public RemoteMaterialBoxRoot MaterialBoxRoot
        {
            get { return _materialBoxRoot; }
        }
    }

    /// <summary>
    /// Timeline entry for a shared document, with timestamp, id, extension, frame count, publisher,
    /// the ids it was shared with, an attachment and a read flag.
    /// </summary>
    public sealed class RemoteDocumentActivity : IRemoteActivity
    {
        private readonly DateTimeOffset _timestamp;
        private readonly long _id;
        private readonly string _extension;
        private readonly int _frameCount;
        private readonly long _publisher;
        /// <summary>
        /// Stored as the given IEnumerable; if a lazy query is passed, each enumeration of
        /// SharedWith runs it again.
        /// </summary>
        private readonly IEnumerable<long> _sharedWith;
        private readonly Documents.DocumentAttachment _attachment;
        /// <summary>
        /// Read state as given at construction; the class has no way to change it afterwards.
        /// </summary>
        private readonly bool _isRead;

        public DateTimeOffset Timestamp
        {
            get { return _timestamp; }
        }

        public long Id
        {
            get { return _id; }
        }

        public string Extension
        {
            get
            {
                if (_extension == null)
                {
                    return null;
                }
                return _extension.ToLowerInvariant();
            }
        }

        public long Publisher
        {
            get { return _publisher; }
        }
        
        public IEnumerable<long> SharedWith
        {
            get { return _sharedWith; }
        }

        public int FrameCount
        {
            get { return _frameCount; }
        }

        public bool IsRead
        {
            get { return _isRead; }
        }

        public Documents.DocumentAttachment Attachment
        {
            get { return _attachment; }
        }

        public RemoteDocumentActivity(
            DateTimeOffset timestamp,
            long id,
            string extension,
            int frameCount,
            long publisher,
            IEnumerable<long> sharedWith,
            Documents.DocumentAttachment attachment,
            bool isRead)
        {
            _timestamp = timestamp;
            _id = id;
            _extension = extension;
            _frameCount = frameCount;
            _publisher = publisher;
            _sharedWith = sharedWith;
            _attachment = attachment;
            _isRead = isRead;
        }
    }

    /// <summary>
    /// Root of a course's material box: one common group id plus a list of class-group folders,
    /// each an id and a name.
    /// </summary>
    public sealed class RemoteMaterialBoxRoot
    {
        private readonly long _commonGroupId;
        private readonly List<RemoteMaterialBoxFolder> _classGroups;

        public RemoteMaterialBoxRoot(long commonGroupId, List<RemoteMaterialBoxFolder> classGroups)
        {
            _commonGroupId = commonGroupId;
            _classGroups = classGroups;
        }

        public long CommonGroupId
        {
            get { return _commonGroupId; }
        }

        public List<RemoteMaterialBoxFolder> ClassGroups
        {
            get { return _classGroups; }
        }
    }

    /// <summary>
    /// Timeline entry for a submission, with two constructors. The six-argument one leaves Expiry
    /// and SubmitDate at default(DateTimeOffset), HasUserSubmitted false and RevealStatus 0, so
    /// readers cannot tell those defaults apart from real values by type alone.
    /// </summary>
    public sealed class RemoteSubmisionActivity : IRemoteActivity
    {
        private readonly DateTimeOffset _timestamp;
        private readonly string _message;
        private readonly long _number;
        private readonly long _publisher;
        private readonly bool _isActive;
        private readonly bool _hideAuthor;
        private readonly DateTimeOffset _expiry;
        private readonly DateTimeOffset _submitDate;
        private readonly bool _hasUserSubmitted;
        /// <summary>
        /// A long rather than the RevealAnswer enum used by the submission headline model; no
        /// conversion happens here.
        /// </summary>
        private readonly long _revealStatus;

        public DateTimeOffset Timestamp
        {
            get { return _timestamp; }
        }
        
        public string Message
        {
            get { return _message; }
        }

        public long Number
        {
            get { return _number; }
        }

        public long Publisher
        {
            get { return _publisher; }
        }
        
        public bool IsActive
        {
            get { return _isActive; }
        }

        public bool HideAuthor
        {
            get { return _hideAuthor; }
        }

        public DateTimeOffset Expiry
        {
            get { return _expiry; }
        }

        public DateTimeOffset SubmitDate
        {
            get { return _submitDate; }
        }

        public bool HasUserSubmitted
        {
            get { return _hasUserSubmitted; }
        }

        public long RevealStatus
        {
            get { return _revealStatus; }
        }
        
        /// <summary>
        /// Short form that sets only the common fields; the rest keep their type defaults.
        /// </summary>
        public RemoteSubmisionActivity(DateTimeOffset timestamp, string message, long number, long publisher, bool isActive, bool hideAuthor)
        {
            _timestamp = timestamp;
            _message = message;
            _number = number;
            _publisher = publisher;
            _isActive = isActive;
            _hideAuthor = hideAuthor;
        }

        /// <summary>
        /// Full form used when the expiry, submit date, the user's submitted flag and the reveal
        /// status are known.
        /// </summary>
        public RemoteSubmisionActivity(DateTimeOffset timestamp, string message, long number, long publisher, bool isActive, bool hideAuthor, DateTimeOffset expiry, DateTimeOffset submitDate, bool hasUserSubmitted, long revealStatus)
        {
            _timestamp = timestamp;
            _message = message;
            _number = number;
            _publisher = publisher;
            _isActive = isActive;
            _hideAuthor = hideAuthor;
            _expiry = expiry;
            _submitDate = submitDate;
            _hasUserSubmitted = hasUserSubmitted;
            _revealStatus = revealStatus;
        }
    }

    /// <summary>
    /// A page of activities plus the IsOldest flag, both stored as passed. The activities may mix
    /// document and submission entries, since both implement IRemoteActivity.
    /// </summary>
    public sealed class RemoteTimeline
    {
        private readonly bool _isOldest;
        private readonly IEnumerable<IRemoteActivity> _activities;

        public bool IsOldest
        {
            get { return _isOldest; }
        }

        public IEnumerable<IRemoteActivity> Activities
        {
            get { return _activities; }
        }

        public RemoteTimeline(bool isOldest, IEnumerable<IRemoteActivity> activities)
        {
            _isOldest = isOldest;
            _activities = activities;
        }
    }

    /// <summary>
    /// Carries whether the screen is locked; its Action is ScreenLock.
    /// </summary>
    public sealed class ScreenLockNotification : IRemoteCourseNotification
    {
        private readonly bool _isLocked;

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.ScreenLock; }
        }

        public bool IsLocked
        {
            get { return _isLocked; }
        }

        public ScreenLockNotification(bool isLocked)
        {
            _isLocked = isLocked;
        }
    }

    /// <summary>
    /// Carries an opaque string payload whose format is not interpreted here.
    /// ScreenSharingReadyNotification below has the same shape and differs only in its Action
    /// value.
    /// </summary>
    public sealed class ScreenSharingNotification : IRemoteCourseNotification
    {
        private readonly string _data;

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.ScreenSharing; }
        }

        public string Data
        {
            get { return _data; }
        }

        public ScreenSharingNotification(string data)
        {
            _data = data;
        }
    }
    
    /// <summary>
    /// Sent under its own Action so that a receiver can tell a readiness message apart from the
    /// sharing payload of ScreenSharingNotification.
    /// </summary>
    public sealed class ScreenSharingReadyNotification : IRemoteCourseNotification
    {
        private readonly string _data;

        public RemoteCourseNotificationAction Action
        {
            get { return RemoteCourseNotificationAction.ScreenSharingReady; }
        }

        public string Data
        {
            get { return _data; }
        }

        public ScreenSharingReadyNotification(string data)
        {
            _data = data;
        }
    }
}
