/*
 * Holds one course's session state behind a single lock, so that calls from different threads see
 * consistent values: the teacher and student rosters, a user lookup table, material box folders,
 * the tunnel and screen-lock flags, the legacy current submission and the list of open
 * submissions. LoadCourseDetails fills the rosters, folders and flags from a RemoteCourseDetails
 * and then marks the course as loaded. LoadOpenSubmissionList installs the submission list, which
 * GetOpenSubmissionInfo reads and the update, delete and time methods change in place. Clear
 * returns everything to the unloaded state, temporary users included. Folder names and
 * open-submission summaries are built from localized format strings fetched through the resource
 * loader.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Submissions;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuataTix.Logic.Services.Sessions
{
    internal sealed class CourseData
    {
        private readonly IResourceLoader _resourceLoader;
        /// <summary>
        /// Every member takes this lock before it reads or writes any field below.
        /// </summary>
        private readonly object _syncRoot;
        /// <summary>
        /// Maps user Id to user for PickupUser; it holds the teachers, the students and any users
        /// added through AddTemporaryUser.
        /// </summary>
        private readonly Dictionary<long, RemoteUser> _users;
        private bool _isCourseDetailsLoaded;
        /// <summary>
        /// Null until LoadCourseDetails sets it and again after Clear, so null means the state is
        /// not known.
        /// </summary>
        private bool? _isScreenLocked;
        private bool? _isTunnelEnabled;
        private SubmissionTag _legacyCurrentSubmission;
        private MaterialBoxRoot _materialBoxRoot;
        private OpenSubmissionList _openSubmissionList;
        private OrderedDictionary<long, RemoteUser> _students;
        private OrderedDictionary<long, RemoteUser> _teachers;

        public CourseData(IResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
            _syncRoot = new object();
            _users = new Dictionary<long, RemoteUser>();
        }

        public IEnumerable<RemoteUser> Teachers
        {
            get
            {
                lock (_syncRoot)
                {
                    return (_teachers == null) ? Enumerable.Empty<RemoteUser>() : _teachers;
                }
            }
        }

        public IEnumerable<RemoteUser> Students
        {
            get
            {
                lock (_syncRoot)
                {
                    return (_students == null) ? Enumerable.Empty<RemoteUser>() : _students;
                }
            }
        }

        public MaterialBoxRoot MaterialBoxRoot
        {
            get
            {
                lock (_syncRoot)
                {
                    return _materialBoxRoot;
                }
            }
        }

        public SubmissionTag LegacyCurrentSubmission
        {
            get
            {
                lock (_syncRoot)
                {
                    return _legacyCurrentSubmission;
                }
            }

            set
            {
                lock (_syncRoot)
                {
                    _legacyCurrentSubmission = value;
                }
            }
        }

        public bool? IsTunnelEnabled
        {
            get
            {
                lock (_syncRoot)
                {
                    return _isTunnelEnabled;
                }
            }

            set
            {
                lock (_syncRoot)
                {
                    _isTunnelEnabled = value;
                }
            }
        }

        public bool? IsScreenLocked
        {
            get
            {
                lock (_syncRoot)
                {
                    return _isScreenLocked;
                }
            }

            set
            {
                lock (_syncRoot)
                {
                    _isScreenLocked = value;
                }
            }
        }

        public bool IsCourseDetailsLoaded
        {
            get
            {
                lock (_syncRoot)
                {
                    return _isCourseDetailsLoaded;
                }
            }
        }

        public bool IsOpenSubmissionListLoaded
        {
            get
            {
                lock (_syncRoot)
                {
                    return _openSubmissionList != null;
                }
            }
        }

        /// <summary>
        /// This is true only when a list is loaded, it supports multiple submissions and at least
        /// one headline is not yet submitted.
        /// </summary>
        public bool HasSubmissionExpiry
        {
            get
            {
                lock (_syncRoot)
                {
                    var openSubmissionList = _openSubmissionList;
                    return (openSubmissionList == null) ? false :
                        (!openSubmissionList.IsMultiSubmissionSupported) ? false :
                            openSubmissionList.Headlines.Any(it => !it.HasSubmitted);
                }
            }
        }

        /// <summary>
        /// Empties _users as well, so temporary users are dropped along with the loaded rosters.
        /// </summary>
        public void Clear()
        {
            lock (_syncRoot)
            {
                _isCourseDetailsLoaded = false;
                _users.Clear();
                _teachers = null;
                _students = null;
                _materialBoxRoot = null;
                _legacyCurrentSubmission = null;
                _isTunnelEnabled = null;
                _isScreenLocked = null;
                _openSubmissionList = null;
            }
        }

        /// <summary>
        /// Checks only the teacher and student rosters; a user added only through AddTemporaryUser
        /// is not a member. Returns false before LoadCourseDetails.
        /// </summary>
        public bool IsMember(long userId)
        {
            lock (_syncRoot)
            {
                if (_teachers != null && _teachers.ContainsKey(userId))
                {
                    return true;
                }

                if (_students != null && _students.ContainsKey(userId))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Looks in _users, so it finds roster users and temporary users alike, and returns null
        /// for an unknown Id.
        /// </summary>
        public RemoteUser PickupUser(long userId)
        {
            RemoteUser user;
            lock (_syncRoot)
            {
                return (_users.TryGetValue(userId, out user)) ? user : null;
            }
        }

        /// <summary>
        /// An existing entry with the same Id is replaced.
        /// </summary>
        public void AddTemporaryUser(RemoteUser user)
        {
            lock (_syncRoot)
            {
                _users[user.Id] = user;
            }
        }

        /// <summary>
        /// _users is not cleared here, so temporary users remain. Because students are written
        /// after teachers, a student entry replaces a teacher entry that has the same Id.
        /// </summary>
        public void LoadCourseDetails(RemoteCourseDetails courseDetails)
        {
            lock (_syncRoot)
            {
                _teachers = courseDetails.Teachers;
                foreach (var item in _teachers)
                {
                    _users[item.Id] = item;
                }

                _students = courseDetails.Students;
                foreach (var item in _students)
                {
                    _users[item.Id] = item;
                }

                var remoteRoot = courseDetails.MaterialBoxRoot;
                // The root folder's name is the localized format filled with the course name. Each
                // class group then becomes a shared folder whose name comes from its own format
                // and whose Id comes from the group.
                var rootName = string.Format(_resourceLoader.GetString("Code_MaterialBoxRootNameFormat"), courseDetails.Name);
                var format = _resourceLoader.GetString("Code_ClassFolderNameFormat");
                _materialBoxRoot = new MaterialBoxRoot(
                    MaterialBoxFolder.CreateHomeFolder(rootName, remoteRoot.CommonGroupId),
                    remoteRoot.ClassGroups.Select(entry => MaterialBoxFolder.CreateSharedInClassFolder(string.Format(format, entry.Name), entry.Id)).ToList());
                _legacyCurrentSubmission = new SubmissionTag(courseDetails.CurrentSubmissionNumber, courseDetails.SubmissionMessage);
                _isTunnelEnabled = courseDetails.IsTunnelEnabled;
                _isScreenLocked = courseDetails.IsScreenLocked;

                // The loaded flag is set last, after every other field has been assigned inside
                // the same lock.
                _isCourseDetailsLoaded = true;
            }
        }

        public void LoadOpenSubmissionList(OpenSubmissionList openSubmissionList)
        {
            lock (_syncRoot)
            {
                _openSubmissionList = openSubmissionList;
            }
        }

        /// <summary>
        /// Builds a summary of the open submissions: the total number of headlines, the count not
        /// yet submitted, a message, the time left and whether all of them are submitted. Returns
        /// AllClosed when no list is loaded or the list is empty.
        /// </summary>
        public OpenSubmissionInfo GetOpenSubmissionInfo()
        {
            OpenSubmissionList openSubmissionList;
            int total;
            bool isSubmittedAll;
            int openedCount;

            lock (_syncRoot)
            {
                openSubmissionList = _openSubmissionList;
                if (openSubmissionList == null)
                {
                    return OpenSubmissionInfo.AllClosed;
                }

                total = openSubmissionList.Headlines.Count;
                if (total <= 0)
                {
                    return OpenSubmissionInfo.AllClosed;
                }
                else if (!openSubmissionList.IsMultiSubmissionSupported)
                {
                    var from = openSubmissionList.Headlines.First();
                    // This reads through the property, which takes _syncRoot a second time; the
                    // lock is reentrant on the same thread, so it does not block.
                    var subId = LegacyCurrentSubmission;
                    return (subId != null && from.SubmissionNumber == subId.Number) ? new OpenSubmissionInfo(1, 0, from.SubmissionMessage, null, false) : OpenSubmissionInfo.AllClosed;
                }

                isSubmittedAll = openSubmissionList.Headlines.All(it => it.HasSubmitted);
                openedCount = openSubmissionList.Headlines.Count(it => !it.HasSubmitted);
                // When every headline has been submitted, the first headline's message is shown
                // together with a count of the others. For example, total 2 gives others 1 and the
                // "one other" format, total 5 gives others 4 and the "others" format, and total 11
                // gives others 10 and the "more than 9" format.
                if (openedCount <= 0)
                {
                    var from = openSubmissionList.Headlines.First();
                    if (total == 1)
                    {
                        return new OpenSubmissionInfo(total, openedCount, from.SubmissionMessage, from.TimeLeft, isSubmittedAll);
                    }

                    var others = total - 1;
                    if (others == 1)
                    {
                        return new OpenSubmissionInfo(total, openedCount, string.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOneOther"), from.SubmissionMessage, others), from.TimeLeft, isSubmittedAll);
                    }
                    else if (others < 10)
                    {
                        return new OpenSubmissionInfo(total, openedCount, string.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthers"), from.SubmissionMessage, others), from.TimeLeft, isSubmittedAll);
                    }

                    return new OpenSubmissionInfo(total, openedCount, string.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthersMoreThan9"), from.SubmissionMessage, others), from.TimeLeft, isSubmittedAll);
                }

                // Otherwise the first unsubmitted headline leads, and the others are counted among
                // the unsubmitted only. For example, 4 open gives others0 3 and the "others"
                // format. There is no separate "one other" text on this path.
                var openingSubmission = openSubmissionList.Headlines.First(it => !it.HasSubmitted);
                if (openedCount == 1)
                {
                    return new OpenSubmissionInfo(total, openedCount, openingSubmission.SubmissionMessage, openingSubmission.TimeLeft, isSubmittedAll);
                }

                var others0 = openedCount - 1;
                if (others0 < 10)
                {
                    return new OpenSubmissionInfo(total, openedCount, string.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthers"), openingSubmission.SubmissionMessage, others0), openingSubmission.TimeLeft, isSubmittedAll);
                }

                return new OpenSubmissionInfo(total, openedCount, string.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthersMoreThan9"), openingSubmission.SubmissionMessage, others0), openingSubmission.TimeLeft, isSubmittedAll);
            }
        }

        /// <summary>
        /// Changes the message of the first headline with this number. It returns false and leaves
        /// everything unchanged when no list is loaded, no headline matches or the new message is
        /// null.
        /// </summary>
        public bool UpdateSubmission(long submissionNumber, string submissionMessage)
        {
            lock (_syncRoot)
            {
                var tag = _openSubmissionList?.Headlines?.FirstOrDefault(it => it.SubmissionNumber == submissionNumber);
                if (tag == null)
                {
                    return false;
                }

                if (submissionMessage == null)
                {
                    return false;
                }

                tag.SubmissionMessage = submissionMessage;
                return true;
            }
        }

        /// <summary>
        /// Marks the first matching headline as submitted. This affects HasSubmissionExpiry and the
        /// counts in GetOpenSubmissionInfo. Returns false if the list is not loaded or no headline
        /// matches.
        /// </summary>
        public bool NotifySubmissionSubmitted(long submissionNumber)
        {
            lock (_syncRoot)
            {
                var tag = _openSubmissionList?.Headlines?.FirstOrDefault(it => it.SubmissionNumber == submissionNumber);
                if (tag == null)
                {
                    return false;
                }

                tag.HasSubmitted = true;
                return true;
            }
        }

        /// <summary>
        /// Removes every headline with this number and returns true if at least one was removed.
        /// </summary>
        public bool DeleteSubmission(long submissionNumber)
        {
            lock (_syncRoot)
            {
                var list = _openSubmissionList;
                if (list == null)
                {
                    return false;
                }

                return list.Headlines.RemoveAll(it => it.SubmissionNumber == submissionNumber) > 0;
            }
        }

        /// <summary>
        /// Does nothing unless a multi-submission list is loaded. Each headline gets the current
        /// time from the list's server clock, and headlines that are no longer open after that
        /// update are dropped.
        /// </summary>
        public void UpdateSubmissionTime()
        {
            lock (_syncRoot)
            {
                var list = _openSubmissionList;
                if (list == null || !list.IsMultiSubmissionSupported)
                {
                    return;
                }

                var serverNow = list.ServerClock.ServerNow;
                var removing = new List<OpenSubmissionTag>();
                foreach (var tag in list.Headlines)
                {
                    tag.ServerNow = serverNow;
                    if (!tag.IsOpened)
                    {
                        removing.Add(tag);
                    }
                }

                // Removal waits until the loop above has finished, so Headlines does not change
                // while foreach is walking it.
                foreach (var removingTag in removing)
                {
                    list.Headlines.Remove(removingTag);
                }
            }
        }
    }
}
