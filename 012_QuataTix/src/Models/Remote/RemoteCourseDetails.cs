/*
 * Immutable snapshot of one course's details: its name, teacher and student tables keyed by id,
 * the submission state, the material box root, and the tunnel and screen-lock flags. The
 * constructor stores every argument as given, and each property returns the matching field. The
 * two user tables are kept by reference, so edits made to them elsewhere are seen here too.
 */
using DravoNia.Foundation;
using System.Collections.Generic;

namespace QuataTix.Models.Remote
{
    using DravoNia.Foundation; // its OrderedDictionary, before the framework's
    public sealed class RemoteCourseDetails
    {
        #region Var fields

        private readonly string _name;
        /// <summary>
        /// Teachers and students live in separate tables, so one key may appear in both; nothing
        /// here checks for overlap.
        /// </summary>
        private readonly OrderedDictionary<long, RemoteUser> _teachers;
        private readonly OrderedDictionary<long, RemoteUser> _students;
        private readonly bool _isSubmissionOpened;
        private readonly string _submissionMessage;
        /// <summary>
        /// Stored apart from the open flag, and the class does not tie the two together. A number
        /// can therefore be present while submission is closed.
        /// </summary>
        private readonly long _currentSubmissionNumber;
        private readonly RemoteMaterialBoxRoot _materialBoxRoot;
        private readonly bool _isTunnelEnabled;
        private readonly bool _isScreenLocked;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="RemoteCourseDetails"/>.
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

        #endregion

        #region Public properties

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

        /// <summary>
        /// Returned as stored, and it is null if the constructor received null.
        /// </summary>
        public RemoteMaterialBoxRoot MaterialBoxRoot
        {
            get { return _materialBoxRoot; }
        }

        #endregion
    }
}
