/*
 * Holds the session state of one course: its teachers and students, a user lookup cache, the
 * material box folders, the tunnel and screen-lock flags, a legacy submission counter and the list
 * of open submissions. LoadCourseDetails fills the members, folders, counter and flags in one
 * step. LoadOpenSubmissionList supplies the submission list separately, and Clear resets
 * everything to the unloaded state. All mutable state is read and written only while holding one
 * lock object. GetOpenSubmissionInfo condenses the submission list into one summary for display,
 * while UpdateSubmission, NotifySubmissionSubmitted, DeleteSubmission and UpdateSubmissionTime
 * edit the loaded headlines in place.
 */
using DravoNia.Foundation;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using Prism.Windows.AppModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Services.Sessions
{
    using DravoNia.Foundation; // its OrderedDictionary, before the framework's
    /// <summary>
    /// コースに参加してセッションを開始するために必要な情報を管理します。
    /// </summary>
    internal sealed class CourseData
    {
        private readonly IResourceLoader _resourceLoader;             // リソースローダー
        private readonly object _syncRoot;                            // ロックオブジェクト
        /// <summary>
        /// Lookup of every known user by Id. LoadCourseDetails fills it from teachers and students,
        /// and AddTemporaryUser adds to it, so it can hold users that IsMember does not count.
        /// </summary>
        private readonly Dictionary<long, RemoteUser> _users;         // ユーザーの管理用キャッシュ  アクセスにはロックが必要
        private bool _isCourseDetailsLoaded;                      // RemoteCourseDetails をロード済みか   アクセスにはロックが必要
        /// <summary>
        /// Null means no value has been loaded since construction or the last Clear;
        /// LoadCourseDetails copies both nullable flags from the course details.
        /// </summary>
        private bool? _isScreenLocked;                            // 生徒画面ロック  アクセスにはロックが必要
        private bool? _isTunnelEnabled;                           // トンネルのオンとオフ  アクセスにはロックが必要
        private SubmissionTag _legacyCurrentSubmission;               // 課題カウンター（レガシー）  アクセスにはロックが必要
        private MaterialBoxRoot _materialBoxRoot;                     // 教材箱ルート  アクセスにはロックが必要
        /// <summary>
        /// Null until LoadOpenSubmissionList runs; IsOpenSubmissionListLoaded, HasSubmissionExpiry
        /// and GetOpenSubmissionInfo all treat null as having no list.
        /// </summary>
        private OpenSubmissionList _openSubmissionList;               // 開設中の課題リスト  アクセスにはロックが必要
        private OrderedDictionary<long, RemoteUser> _students;        // 生徒  アクセスにはロックが必要
        private OrderedDictionary<long, RemoteUser> _teachers;        // 講師  アクセスにはロックが必要

        /// <summary>
        /// コンストラクター
        /// </summary>
        public CourseData(IResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
            _syncRoot = new Object();
            // Every other state field stays at its default until LoadCourseDetails, so the getters
            // return empty sequences, null or false until then.
            _users = new Dictionary<long, RemoteUser>();
        }

        /// <summary>
        /// 講師
        /// </summary>
        public IEnumerable<RemoteUser> Teachers
        {
            get
            {
                lock (_syncRoot)
                {
                    // Before LoadCourseDetails or after Clear there is no teacher collection, so
                    // callers get an empty sequence instead of null.
                    if (_teachers == null)
                    {
                        return Enumerable.Empty<RemoteUser>();
                    }
                    return _teachers;
                }
            }
        }

        /// <summary>
        /// 生徒
        /// </summary>
        public IEnumerable<RemoteUser> Students
        {
            get
            {
                lock (_syncRoot)
                {
                    // Same fallback as Teachers: an empty sequence while no course details are
                    // loaded.
                    if (_students == null)
                    {
                        return Enumerable.Empty<RemoteUser>();
                    }
                    return _students;
                }
            }
        }

        /// <summary>
        /// 教材箱リスト
        /// </summary>
        public MaterialBoxRoot MaterialBoxRoot
        {
            get
            {
                lock (_syncRoot)
                {
                    // Null until LoadCourseDetails builds the folders, and again after Clear.
                    return _materialBoxRoot;
                }
            }
        }

        /// <summary>
        /// 課題カウンター（後方互換用）
        /// </summary>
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
                    // Replaces the counter that LoadCourseDetails built from
                    // CurrentSubmissionNumber and SubmissionMessage; the legacy branch of
                    // GetOpenSubmissionInfo compares headlines against this value.
                    _legacyCurrentSubmission = value;
                }
            }
        }

        /// <summary>
        /// トンネルのオンとオフ
        /// </summary>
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
                    // Replaces the value loaded from the course details; Clear sets it back to
                    // null.
                    _isTunnelEnabled = value;
                }
            }
        }

        /// <summary>
        /// 生徒画面ロック
        /// </summary>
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

        /// <summary>
        /// RemoteCourseDetails ロード済みか
        /// </summary>
        public bool IsCourseDetailsLoaded
        {
            get
            {
                lock (_syncRoot)
                {
                    // Set only by LoadCourseDetails and reset by Clear.
                    return _isCourseDetailsLoaded;
                }
            }
        }

        /// <summary>
        /// OpenSubmissionList ロード済みか
        /// </summary>
        public bool IsOpenSubmissionListLoaded
        {
            get
            {
                lock (_syncRoot)
                {
                    // Derived from the list field rather than kept as a separate flag, so it
                    // becomes false again after Clear.
                    return _openSubmissionList != null;
                }
            }
        }

        /// <summary>
        /// 提出期限が存在するか
        /// </summary>
        public bool HasSubmissionExpiry
        {
            get
            {
                lock (_syncRoot)
                {
                    // True only when the server supports multiple submissions and at least one
                    // headline is unsubmitted. A null list makes the null-conditional yield null,
                    // and null == true is false, as is legacy single-submission mode.
                    return _openSubmissionList?.IsMultiSubmissionSupported == true &&
                        _openSubmissionList.Headlines.Any(it => !it.HasSubmitted);
                }
            } 
        }

        /// <summary>
        /// 状態を初期化
        /// </summary>
        public void Clear()
        {
            lock (_syncRoot)
            {
                // Returns the object to its state right after construction; temporary users in the
                // cache are dropped along with the loaded members.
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
        /// ユーザーがメンバーかどうか
        /// </summary>
        public bool IsMember(long userId)
        {
            lock (_syncRoot)
            {
                // Only the loaded teacher and student lists count here; users added through
                // AddTemporaryUser are found by PickupUser but are not members.
                if (_teachers != null &&
                    _teachers.ContainsKey(userId))
                {
                    return true;
                }
                if (_students != null &&
                    _students.ContainsKey(userId))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// ユーザー取得
        /// </summary>
        public RemoteUser PickupUser(long userId)
        {
            lock (_syncRoot)
            {
                RemoteUser user;
                // Searches the combined cache, so it finds teachers, students and temporary users
                // alike; an unknown Id gives null.
                if (_users.TryGetValue(userId, out user))
                {
                    return user;
                }
                return null;
            }
        }

        /// <summary>
        /// 一時的にコース（教室）に所属するユーザーを追加
        /// </summary>
        public void AddTemporaryUser(RemoteUser user)
        {
            lock (_syncRoot)
            {
                // Indexer assignment replaces any user already stored under the same Id instead of
                // throwing on a duplicate key.
                _users[user.Id] = user;
            }
        }

        /// <summary>
        /// RemoteCourseDetails をロード。セッション開始時に呼ばれる。
        /// </summary>
        /// <param name="courseDetails"></param>
        public void LoadCourseDetails(RemoteCourseDetails courseDetails)
        {
            lock (_syncRoot)
            {
                // _users is not emptied here, so entries from an earlier load or from
                // AddTemporaryUser stay unless Clear ran first.
                _teachers = courseDetails.Teachers;
                foreach (var entry in _teachers)
                {
                    _users[entry.Id] = entry;
                }
                // Students are cached after teachers, so an Id that appears in both lists ends up
                // mapped to the student entry.
                _students = courseDetails.Students;
                foreach (var entry in _students)
                {
                    _users[entry.Id] = entry;
                }
                var root = courseDetails.MaterialBoxRoot;
                // The course name fills the first placeholder of the resource format string to
                // give the home folder its name.
                var homeFolderName = String.Format(_resourceLoader.GetString("Code_MaterialBoxRootNameFormat"), courseDetails.Name);
                // 共有フォルダとして表示されるクラスフォルダは、名前が決まっているので書式を適用する。
                // ※ WinRTランタイムコンポーネントである MaterialBoxFolder の静的メソッドは StringFormatter を引数に出し入れできないため。
                var classFolderNameFormat = _resourceLoader.GetString("Code_ClassFolderNameFormat");
                // Builds one home folder from the common group plus one shared folder per class
                // group, in the order of root.ClassGroups. ToList runs the projection immediately,
                // while the lock is held.
                _materialBoxRoot = new MaterialBoxRoot(
                    MaterialBoxFolder.CreateHomeFolder(homeFolderName, root.CommonGroupId),
                    root.ClassGroups.Select(entry => MaterialBoxFolder.CreateSharedInClassFolder(String.Format(classFolderNameFormat, entry.Name), entry.Id)).ToList());
                // The legacy counter is rebuilt on every load, replacing any value set through
                // LegacyCurrentSubmission.
                _legacyCurrentSubmission = new SubmissionTag(courseDetails.CurrentSubmissionNumber, courseDetails.SubmissionMessage);
                _isTunnelEnabled = courseDetails.IsTunnelEnabled;
                _isScreenLocked = courseDetails.IsScreenLocked;
                // The loaded flag is set after every field above has been assigned, all within the
                // same lock.
                _isCourseDetailsLoaded = true;
            }
        }

        /// <summary>
        /// OpenSubmissionList をロード。RemoteSessionPhase.RoomJoined などの段階でロードされる。
        /// 参加しているときの通知を利用して更新される。課題カウンターの通知はサーバー側の互換措置。
        /// </summary>
        public void LoadOpenSubmissionList(OpenSubmissionList openSubmissionList)
        {
            lock (_syncRoot)
            {
                // The list is stored as given; the update methods below change its headlines in
                // place, and GetOpenSubmissionInfo reads those changes.
                _openSubmissionList = openSubmissionList;
            }
        }

        /// <summary>
        /// 開いている課題情報の取得
        /// </summary>
        public OpenSubmissionInfo GetOpenSubmissionInfo()
        {
            lock (_syncRoot)
            {
                // The whole list object is held here; its Headlines collection is what the
                // branches below count and search.
                var headlines = _openSubmissionList;

                // 課題なし
                if (headlines == null)
                {
                    return OpenSubmissionInfo.AllClosed;
                }

                // 課題一覧
                var openCount = headlines.Headlines.Count;
                // An empty headline list is treated the same as having no list.
                if (openCount <= 0)
                {
                    return OpenSubmissionInfo.AllClosed;
                }

                // レガシー（単一課題）処理
                if (!headlines.IsMultiSubmissionSupported)
                {
                    // In single-submission mode only the first headline is considered; any further
                    // entries are ignored.
                    var single = headlines.Headlines.First();
                    // The property getter locks _syncRoot again. A C# lock is reentrant on the
                    // same thread, so this nested call does not deadlock.
                    var legacy = LegacyCurrentSubmission;
                    // The headline is shown only when its number matches the legacy counter. For
                    // example, headline 5 with counter 5 gives one open entry with no time left,
                    // while counter 4 or a null counter gives AllClosed.
                    if (null != legacy &&
                        single.SubmissionNumber == legacy.Number)
                    {
                        return new OpenSubmissionInfo(
                            openCount: 1,
                            unsubmittedCount: 0,
                            submissionMessage: single.SubmissionMessage,
                            timeLeft: default(TimeSpan?),
                            hasCompletionCheckMark: false,
                            directPreviewSubmissionTag: single,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }
                    return OpenSubmissionInfo.AllClosed;
                }

                // 最新の全てに対して提出済みか
                var hasSubmitted = headlines.Headlines.All(it => it.HasSubmitted);

                // 未提出の課題
                var closedCount = headlines.Headlines.Count(it => !it.HasSubmitted);
                // closedCount is the number of headlines with HasSubmitted false; zero means every
                // open submission has been submitted.
                if (closedCount <= 0)
                {
                    // 全ての課題提出済み
                    // 提出済み表示は提出後は更新履歴ページの表示と矛盾するため、最新の課題のメッセージを表示する。
                    var last = headlines.Headlines.First();
                    // The message comes from the first headline in list order and falls back to a
                    // resource string when it is null or empty.
                    var message = String.IsNullOrEmpty(last.SubmissionMessage) ?
                        _resourceLoader.GetString("Code_DefaultSubmittedMessage") :
                        last.SubmissionMessage;

                    // With one open submission, the summary is that headline alone, with
                    // unsubmittedCount 0 and the check mark set.
                    if (openCount == 1)
                    {
                        return new OpenSubmissionInfo(
                            openCount: openCount,
                            unsubmittedCount: closedCount,
                            submissionMessage: message,
                            timeLeft: last.TimeLeft,
                            hasCompletionCheckMark: hasSubmitted,
                            directPreviewSubmissionTag: last,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }

                    // マルチ課題の場合は、他の課題が存在すれば専用の表示に変える。
                    var tag = headlines.Headlines
                        .OrderByDescending(it => it.SubmissionNumber)
                        .First();

                    // Counts the open headlines besides the one shown. For example, 3 open gives
                    // otherCount 2 and the plural format, and 12 open gives 11 and the more-than-9
                    // format. The message and time left still come from the first headline, while
                    // the preview tag is the one with the highest SubmissionNumber.
                    var otherCount = openCount - 1;
                    if (otherCount == 1)
                    {
                        return new OpenSubmissionInfo(
                            openCount: openCount,
                            unsubmittedCount: closedCount,
                            submissionMessage: String.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOneOther"), message, otherCount),
                            timeLeft: last.TimeLeft,
                            hasCompletionCheckMark: hasSubmitted,
                            directPreviewSubmissionTag: tag,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }
                    // otherCount is at least 2 here, so values 2 to 9 use this format and 10 or
                    // more fall through to the last one.
                    if (otherCount < 10)
                    {
                        return new OpenSubmissionInfo(
                            openCount: openCount,
                            unsubmittedCount: closedCount,
                            submissionMessage: String.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthers"), message, otherCount),
                            timeLeft: last.TimeLeft,
                            hasCompletionCheckMark: hasSubmitted,
                            directPreviewSubmissionTag: tag,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }
                    return new OpenSubmissionInfo(
                        openCount: openCount,
                        unsubmittedCount: closedCount,
                        submissionMessage: String.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthersMoreThan9"), message, otherCount),
                        timeLeft: last.TimeLeft,
                        hasCompletionCheckMark: hasSubmitted,
                        directPreviewSubmissionTag: tag,
                        serverClock: headlines.ServerClock,
                        isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                }
                else
                {
                    // 最も期限の早い未提出の課題を示す。
                    var tag = headlines.Headlines
                        .First(it => !it.HasSubmitted);
                    // The shown headline is the first unsubmitted one in list order. Its message,
                    // with a resource fallback when null or empty, and its time left feed every
                    // result in this branch.
                    var message = String.IsNullOrEmpty(tag.SubmissionMessage) ?
                        _resourceLoader.GetString("Code_DefaultUnsubmittedMessage") :
                        tag.SubmissionMessage; 

                    // A single unsubmitted headline is shown without a count suffix even if
                    // submitted ones are also open; hasCompletionCheckMark is false throughout
                    // this branch.
                    if (closedCount == 1)
                    {
                        return new OpenSubmissionInfo(
                            openCount: openCount,
                            unsubmittedCount: closedCount,
                            submissionMessage: message,
                            timeLeft: tag.TimeLeft,
                            hasCompletionCheckMark: hasSubmitted,
                            directPreviewSubmissionTag: tag,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }

                    // 他の提出期限ありが存在すれば専用の表示に変える。
                    var otherCount = closedCount - 1;
                    // Here the count leaves out submitted headlines: 5 open with 3 unsubmitted
                    // gives closedCount 3, otherCount 2 and the plural format.
                    if (otherCount == 1)
                    {
                        return new OpenSubmissionInfo(
                            openCount: openCount,
                            unsubmittedCount: closedCount,
                            submissionMessage: String.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOneOther"), message, otherCount),
                            timeLeft: tag.TimeLeft,
                            hasCompletionCheckMark: hasSubmitted,
                            directPreviewSubmissionTag: tag,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }
                    // Covers otherCount from 2 to 9; 10 or more uses the more-than-9 format below.
                    if (otherCount < 10)
                    {
                        return new OpenSubmissionInfo(
                            openCount: openCount,
                            unsubmittedCount: closedCount,
                            submissionMessage: String.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthers"), message, otherCount),
                            timeLeft: tag.TimeLeft,
                            hasCompletionCheckMark: hasSubmitted,
                            directPreviewSubmissionTag: tag,
                            serverClock: headlines.ServerClock,
                            isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                    }
                    return new OpenSubmissionInfo(
                        openCount: openCount,
                        unsubmittedCount: closedCount,
                        submissionMessage: String.Format(_resourceLoader.GetString("Code_AppendOpenSubmissionWithOthersMoreThan9"), message, otherCount),
                        timeLeft: tag.TimeLeft,
                        hasCompletionCheckMark: hasSubmitted,
                        directPreviewSubmissionTag: tag,
                        serverClock: headlines.ServerClock,
                        isMultiSubmissionSupported: headlines.IsMultiSubmissionSupported);
                }
            }
        }

        /// <summary>
        /// 課題メッセージを更新。
        /// </summary>
        /// <returns>対象課題が本状態に存在するか</returns>
        public bool UpdateSubmission(long submissionNumber, string submissionMessage)
        {
            lock (_syncRoot)
            {
                // Searches the loaded list by SubmissionNumber; a null list, null headlines or no
                // match returns false without changing anything.
                var tag = _openSubmissionList?.Headlines?.FirstOrDefault(it => it.SubmissionNumber == submissionNumber);
                if (null == tag)
                {
                    return false;
                }
                // A null message leaves the headline unchanged and also reports false, even though
                // the submission exists.
                if (null == submissionMessage)
                {
                    return false;
                }
                // Edits the headline object in place, so the next GetOpenSubmissionInfo shows the
                // new message.
                tag.SubmissionMessage = submissionMessage;
                return true;
            }
        }

        /// <summary>
        /// 課題を提出済み SubmissionSubmitted。
        /// </summary>
        /// <returns>対象課題が本状態に存在するか</returns>
        public bool NotifySubmissionSubmitted(long submissionNumber)
        {
            lock (_syncRoot)
            {
                var tag = _openSubmissionList?.Headlines?.FirstOrDefault(it => it.SubmissionNumber == submissionNumber);
                if (null == tag)
                {
                    return false;
                }
                // Marking it submitted removes it from the unsubmitted counts used by
                // GetOpenSubmissionInfo and HasSubmissionExpiry; repeating the call just returns
                // true again.
                tag.HasSubmitted = true;
                return true;
            }
        }

        /// <summary>
        /// 課題を削除 SubmissionDelete。
        /// </summary>
        /// <returns>対象課題が本状態に存在したか</returns>
        public bool DeleteSubmission(long submissionNumber)
        {
            lock (_syncRoot)
            {
                var headlines = _openSubmissionList;
                if (null == headlines)
                {
                    return false;
                }
                // Removes every headline with that number, duplicates included, and returns true
                // if at least one was removed.
                return headlines.Headlines.RemoveAll(it => it.SubmissionNumber == submissionNumber) > 0;
            }
        }

        /// <summary>
        /// 課題経過時間の更新。
        /// </summary>
        public void UpdateSubmissionTime()
        {
            lock (_syncRoot)
            {
                var headlines = _openSubmissionList;
                // Legacy single-submission lists are left untouched; only multi-submission lists
                // are updated and pruned.
                if (null == headlines ||
                    !headlines.IsMultiSubmissionSupported)
                {
                    return;
                }
                // The server time is read once and applied to all headlines, so every headline is
                // judged against the same instant.
                var serverNow = headlines.ServerClock.ServerNow;
                var rejects = new List<OpenSubmissionTag>();
                foreach (var tag in headlines.Headlines)
                {
                    tag.ServerNow = serverNow;
                    // Headlines that report they are no longer open after the time update are
                    // collected for removal.
                    if (!tag.IsOpened)
                    {
                        rejects.Add(tag);
                    }
                }
                // Removal happens in a second loop, so the headline collection is not changed
                // while the first loop enumerates it.
                foreach (var tag in rejects)
                {
                    headlines.Headlines.Remove(tag);
                }
            }
        }
    }
}
