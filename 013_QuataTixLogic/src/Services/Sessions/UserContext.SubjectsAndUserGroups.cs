/*
 * Handles the signed-in user's subjects (courses) and user groups: it calls the REST session to
 * create, join, leave, delete and check name conflicts, and mirrors the results into the local
 * SQLite store. Local writes are not made in the calling method. They are added to _publishQueue
 * as closures that open a repository transaction when they run, so a method can return before its
 * rows are stored. Reads go straight through a database handle opened from _localDatabaseService.
 * The same part also downloads the pages of a replied document into the temporary folder while
 * reporting progress, and tears the context down in a fixed order in DisposeAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Faye;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using DravoNia.UI.DX;
using QuataTix.Helpers;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Extent;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Models.Resources;
using QuataTix.Logic.Models.Users;
using QuataTix.Logic.Services.Assets;
using QuataTix.Logic.Services.Images;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Network;
using QuataTix.Logic.Services.Resources;
using QuataTix.Logic.Threading;

namespace QuataTix.Logic.Services.Sessions
{
    public sealed partial class UserContext :
        IAsyncDisposable,
        IUserContext,
        IUserTemporaryFileFactory,
        ISignedInToken,
        IResourceResolver,
        IAssetResolver,
        IDocumentResolver,
        IDocumentPublisher
    {
        /// <summary>
        /// Teardown order matters here: stop screen-sharing keep-alive, cancel the worker token,
        /// wait for both worker tasks, then dispose the token source and notification session, and
        /// only then the resources those workers use.
        /// </summary>
        public async Task DisposeAsync()
        {
            // The flag makes every call after the first a no-op; it is set before the first await.
            if (!_isDisposed)
            {
                _isDisposed = true;

                await StopKeepAliveScreenSharingAsync();

                // Cancelling before awaiting is what lets _resetScreenSharingTask and _publishTask
                // finish; without it Task.WhenAll could wait indefinitely.
                _workerCancellationTokenSource.Cancel();
                try
                {
                    // An OperationCanceledException from the cancelled workers is the expected
                    // outcome and is swallowed; any other exception is only logged, so disposal
                    // still goes on to release the remaining resources.
                    await Task.WhenAll(_resetScreenSharingTask, _publishTask);
                }
                catch (OperationCanceledException)
                { }
                catch (Exception exception)
                {
                    Log.Warn(exception);
                }
                // The token source is disposed only after the worker tasks have completed, so no
                // running task observes a disposed source.
                _workerCancellationTokenSource.Dispose();

                await _remoteNotificationSession.DisposeAsync();

                // NOTE: 各種スレッドが終了するのを待ってから、
                //       （スレッドによって途中で終了される場合もあるのか、
                //        その際資源がどのようにされてしまうのかが不明であるため）
                //       スレッドによって使用される資源を解放する。
                _publishQueue.Dispose();
                _shareScreenSemaphore.Dispose();
            }
        }

        /// <summary>
        /// Immutable pair of a note's header row and its card clip body; the constructor stores
        /// both as given, without null checks.
        /// </summary>
        class UploadingNoteEntry
        {
            public UploadingNoteEntry(LocalNote header, CardClip body)
            {
                Header = header;
                Body = body;
            }

            public LocalNote Header { get; }

            public CardClip Body { get; }
        }

        /// <summary>
        /// Hands the database service, repository, signed-in user and note id to
        /// UserTransaction.BeginAsync and returns its transaction unchanged.
        /// </summary>
        async Task<IUserTransaction> BeginTransactionAsync(Guid localNoteId, CancellationToken cancellationToken)
        {
            return await UserTransaction.BeginAsync(_localDatabaseService, _localDataRepository, _signedInUser, localNoteId, cancellationToken);
        }

        /// <summary>
        /// Runs one query per subject on the caller's handle, which it does not dispose, and looks
        /// up the user group row whose global id equals the subject's LocalUserGroupId. Subjects
        /// with no such row, or whose name is not a string, are dropped, and input order is kept.
        /// For example, with three subjects where the second group row is missing, two pairs come
        /// back.
        /// </summary>
        static async Task<List<KeyValuePair<LocalSubject, string>>> GetUserGroupsGroupBySubjectAsync(IEnumerable<LocalSubject> subjects, SQLiteConnectionHandle handle)
        {
            var results = new List<KeyValuePair<LocalSubject, string>>();
            foreach (var subject in subjects)
            {
                using (var cursor = await handle.QueryAsync(
                    UserGroupRowContract.Contract.Table,
                    columns: new[] { UserGroupRowContract.Contract.Name },
                    selection: $"{UserGroupRowContract.Contract.Global.Id}=?",
                    arguments: new object[] { subject.LocalUserGroupId }))
                {
                    // Only the first matching row is read; any further rows are ignored.
                    if (cursor.MoveNext())
                    {
                        // The "as" cast gives null for a database null or a non-string value, and
                        // the null check then skips that subject.
                        var name = cursor.CurrentRow[0] as string;
                        if (name != null)
                            results.Add(new KeyValuePair<LocalSubject, string>(subject, name));
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Reads every column of the user group rows whose global id equals subjectId. For each row
        /// it awaits GetSubjectsAsync with that row's UserGroupId on the same handle before
        /// building a LocalUserGroup.
        /// </summary>
        public async Task<List<LocalUserGroup>> ListUserGroupsBySubjectAsync(long subjectId, CancellationToken cancellationToken)
        {
            List<LocalUserGroup> locals;

            using (var handle = await _localDatabaseService.OpenOrCreateAsync(cancellationToken))
            using (var cursor = await handle.QueryAsync(
                UserGroupRowContract.Contract.Table,
                columns: null,
                selection: $"{UserGroupRowContract.Contract.Global.Id}=?",
                arguments: new[] { subjectId as object }))
            {
                // The projection is materialised with ToListAsync inside the using blocks because
                // each lambda still needs the open handle and cursor.
                locals = await cursor.Select(async x => new LocalUserGroup(x, await GetSubjectsAsync(x.UserGroupId, handle)))
                    .ToListAsync();
            }

            return locals;
        }

        /// <summary>
        /// Opens its own handle for the lookup and disposes it once the pairs are built.
        /// </summary>
        async Task<List<KeyValuePair<LocalSubject, string>>> GetTeachersOfSubjectAsync(IEnumerable<LocalSubject> subjects, CancellationToken cancellationToken)
        {
            using (var handle = await _localDatabaseService.OpenOrCreateAsync(cancellationToken))
            {
                return await GetUserGroupsGroupBySubjectAsync(subjects, handle);
            }
        }

        /// <summary>
        /// Returns normally when there is no conflict and signals one only by throwing
        /// ConflictSubjectsException. For a personal target it collects my subjects whose group is
        /// personal or shares the target's code, and whose name matches subjectName, both compared
        /// ignoring case.
        /// </summary>
        public async Task ThrowIfExistSameNameOwnSubjectAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
        {
            if (!userGroup.IsPersonal)
            {
                // Phase 7 では所属講座は公開講座の登録のみに使われるのでここでは検査しない
            }
            else
            {
                using (var response = await _restApiSession.ListMySubjectsAsync(false, cancellationToken))
                {
                    var conflictedSubjectByGroups = response.Data
                        .Where(
                            x =>
                                x.UserGroup.Ext.IsPersonal
                                || x.UserGroup.Code.Equals(userGroup.Code, StringComparison.InvariantCultureIgnoreCase))
                        .Where(x => x.Name.Equals(subjectName, StringComparison.InvariantCultureIgnoreCase))
                        .GroupBy(x => x.UserGroup, Ext.FuncEqualityComparer.Create<RemoteUserGroup>((x, y) => x.Code.Equals(y.Code, StringComparison.InvariantCultureIgnoreCase), x => x.Code.GetHashCode()))
                        .ToList();

                    if (conflictedSubjectByGroups.Count > 0)
                    {
                        // Flattens the groups into one (owner user id, group) pair per conflicting
                        // subject; OwnerUserId.Value throws if a subject has no owner id.
                        var groupByOwnerId = conflictedSubjectByGroups.SelectMany(x => x.Select(y => new KeyValuePair<long, RemoteUserGroup>(y.OwnerUserId.Value, x.Key))).ToList();
                        // The owner ids are made distinct so each user is requested only once,
                        // even if that user owns several conflicting subjects.
                        using (var userResponse = await _restApiSession.ListUsersAsync(groupByOwnerId.Select(x => x.Key).Distinct().ToList(), cancellationToken))
                        {
                            // This is an inner join, so pairs whose owner is absent from the user
                            // response are dropped, and an owner with several pairs yields several
                            // entries.
                            var conflictedSubjects = groupByOwnerId.Join(userResponse.Data, x => x.Key, y => y.UserId, (x, y) => new { GroupByOwner = x, User = y })
                                .Select(x =>
                                {
                                    // A personal group is replaced by a new RemoteUserGroup with
                                    // id 1 named after the owner's display name, with a null owner
                                    // and revision 0; id 1 is the personal-group convention
                                    // described in GetSameNameSubjectsAsync.
                                    if (x.GroupByOwner.Value.IsPersonal)
                                        return new KeyValuePair<long, RemoteUserGroup>(x.User.UserId, new RemoteUserGroup(1, x.User.DisplayName, null, 0));
                                    else
                                        return new KeyValuePair<long, RemoteUserGroup>(x.User.UserId, x.GroupByOwner.Value);
                                })
                                .ToList();

                            // Thrown inside the using block, so the user response is disposed as
                            // the exception propagates.
                            throw new ConflictSubjectsException(conflictedSubjects);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects remote subjects named subjectName, ignoring case, from my subjects, and also
        /// from userGroup when it is non-null and not personal. Subjects whose local group name is
        /// known come first, paired with that name; the rest follow paired with null. The boolean
        /// is true when any collected subject is not personal.
        /// </summary>
        public async Task<Tuple<List<KeyValuePair<LocalSubject, string>>, bool>> ListConflictSubjectsAsync(RemoteUserGroup userGroup, string subjectName, CancellationToken cancellationToken)
        {
            var subjects = new List<RemoteSubject>();

            using (var subjectResponse = await _restApiSession.ListMySubjectsAsync(false, cancellationToken))
            {
                subjects.AddRange(subjectResponse.Data.Where(x => x.Name.Equals(subjectName, StringComparison.InvariantCultureIgnoreCase)));
            }
            
            if (userGroup != null && !userGroup.IsPersonal)
            {
                using (var subjectResponse = await _restApiSession.ListSubjectsAsync(userGroup.Id, cancellationToken))
                    subjects.AddRange(subjectResponse.Data.Where(x => x.Name.Equals(subjectName, StringComparison.InvariantCultureIgnoreCase)));
            }

            var localConflictedSubjects = await GetTeachersOfSubjectAsync(subjects.Select(x => x.ToLocal()), cancellationToken);
            // A subject counts as already resolved when its LocalId matches the key of a local
            // pair; only the unmatched subjects get a null name.
            var remoteConflictedSubjects = subjects.Where(x => !localConflictedSubjects.Any(y => y.Key.LocalId == x.LocalId)).Select(x => new KeyValuePair<LocalSubject, string>(x.ToLocal(), null));

            return Tuple.Create(localConflictedSubjects.Concat(remoteConflictedSubjects).ToList(), subjects.Any(x => !x.IsPersonal));
        }

        #region Create a course and join courses

        /// <summary>
        /// Creating a group is announced through the same UserGroupJoinedEvent that
        /// JoinUserGroupAsync publishes, with the created entry as payload.
        /// </summary>
        public async Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken)
        {
            var entry = await _restApiSession.CreateUserGroupAsync(name, cancellationToken);

            _eventAggregator.GetEvent<UserGroupJoinedEvent>().Publish(entry.Data);
            
            return entry.Data;
        }

        public async Task<string> GetUserGroupCodeAsync(long groupId, CancellationToken cancellationToken)
        {
            using (var entry = await _restApiSession.GetUserGroupCodeAsync(groupId, cancellationToken))
            {
                return entry.Data;
            }
        }

        /// <summary>
        /// Caching is only queued, so the view is built from the subject's own local ids rather
        /// than from CacheCoursesAndGetView's result. Both LocalSubjectId and LocalUserGroupId must
        /// have values, otherwise .Value throws InvalidOperationException.
        /// </summary>
        public async Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.ListCoursesAsync(subject.UserGroupId, subject.CourseId, cancellationToken))
            {
                await CacheCoursesAndGetView(response.Data, userGroup, cancellationToken);
            }
            return new LocalCourseView { LocalSubjectId = subject.LocalSubjectId.Value, LocalUserGroupId = subject.LocalUserGroupId.Value };
        }

        public async Task<LocalCourseView> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.CreateCourseAsync(userGroup.Id, subjectName, cancellationToken))
            {
                return await ListNewCourseAndCacheAsync(subjectName, userGroup, response.Data, cancellationToken);
            }
        }

        /// <summary>
        /// The course is created in the subject's own group under the subject's name; userGroup is
        /// only passed on to the caching step.
        /// </summary>
        public async Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.CreateCourseAsync(subject.UserGroupId, subject.Name, cancellationToken))
            {
                return await ListNewCourseAndCacheAsync(subject.Name, userGroup, response.Data, cancellationToken);
            }
        }

        /// <summary>
        /// Opens the handle now but writes later on the publish queue. The group row is upserted
        /// only for a non-null, non-personal userGroup, and its values come from courses.UserGroup,
        /// not from the parameter. The returned view uses the first subject's local id and the
        /// group's local id, so it needs at least one subject (First throws on an empty list) and
        /// both ids set.
        /// </summary>
        private async Task<LocalCourseView> CacheCoursesAndGetView(RemoteCourseCategory<RemoteSubject, RemoteUserGroup> courses, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            var handle = await _localDatabaseService.OpenOrCreateAsync(cancellationToken);
            {
                // The queued action captures the open handle and disposes it once it has run.
                _publishQueue.Add(() =>
                {
                    using (handle)
                    using (var transaction = _localDataRepository.BeginTransaction())
                    {
                        // For a personal or null group no group row is written; only the subject
                        // rows below are stored.
                        if (userGroup != null && !userGroup.IsPersonal)
                        {
                            var upsertObj = new ContentValues();
                            upsertObj.Put(UserGroupRowContract.Contract.Global.Id, courses.UserGroup.Id);
                            upsertObj.Put(UserGroupRowContract.Contract.Global.Revision, courses.UserGroup.Revision);
                            upsertObj.Put(UserGroupRowContract.Contract.Name, courses.UserGroup.Name);
                            transaction.InsertOrUpdate(UserGroupRowContract.Contract.Table, upsertObj);
                        }

                        foreach (var subject in courses.Subjects)
                        {
                            var upsertObj = new ContentValues();
                            upsertObj.Put(SubjectRowContract.Contract.Global.Revision, subject.Revision);
                            upsertObj.Put(SubjectRowContract.Contract.Name, subject.Name);
                            upsertObj.Put(SubjectRowContract.Contract.Global.Id, subject.Id);

                            // A null query result means no row has this global id yet, so the else
                            // branch upserts by global id instead of updating by local id.
                            var subjectQueryResult = handle.Query(SubjectRowContract.Contract.Table, null, $"{SubjectRowContract.Contract.Global.Id}=?", new object[] { subject.Id });
                            if (subjectQueryResult != null)
                            {
                                var subjectCursor = new SQLitePrimitiveCursor(subjectQueryResult);
                                // The local id read from the existing row is the key for the
                                // update, so the row keeps its local identity while its revision
                                // and name are refreshed.
                                var localSubjectId = subjectCursor.TryGetInt32Value(SubjectRowContract.Contract.LocalId);
                                transaction.Update(SubjectRowContract.Contract.Table, upsertObj, $"{SubjectRowContract.Contract.LocalId}=?", new object[] { localSubjectId });
                            }
                            else
                                transaction.Upsert(SubjectRowContract.Contract.Table, upsertObj, $"{SubjectRowContract.Contract.Global.Id}=?", new object[] { subject.Id });
                        }
                    }
                });

                return new LocalCourseView()
                {
                    LocalSubjectId = courses.Subjects.First().LocalSubjectId.Value,
                    LocalUserGroupId = courses.UserGroup.LocalUserGroupId.Value
                };
            }
        }

        /// <summary>
        /// The local subject row with global id courseId is queued for deletion only after the
        /// remote delete returns without throwing.
        /// </summary>
        public async Task DeleteCourseAsync(long courseId, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.DeleteCourseAsync(courseId, cancellationToken))
            {
                _publishQueue.Add(() =>
                {
                    using (var connection = _localDataRepository.BeginTransaction())
                        connection.Delete(SubjectRowContract.Contract.Table, $"{SubjectRowContract.Contract.Global.Id}=?", new object[] { courseId });
                });
            }
        }

        #endregion

        #region For creating test data

        /// <summary>
        /// Returns the server's list of suggested subject names for the group as received.
        /// </summary>
        public async Task<List<string>> ListSubjectSuggestionNamesAsycn(long userGroupId, CancellationToken cancellationToken)
        {
            var response = await _restApiSession.ListSubjectSuggestionNamesAsycn(userGroupId);
            return response.Data;
        }

        #endregion

        #region User group related

        public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(string groupCode, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.GetUserGroupByCodeAsync(groupCode, cancellationToken))
            {
                return response.Data;
            }
        }

        /// <summary>
        /// The joined group from the response is published on UserGroupJoinedEvent while the
        /// response is still open.
        /// </summary>
        public async Task JoinUserGroupAsync(long groupId, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.JoinUserGroupAsync(groupId, cancellationToken))
            {
                _eventAggregator.GetEvent<UserGroupJoinedEvent>().Publish(response.Data);
            }
        }

        /// <summary>
        /// The queued transaction removes the subjects that reference the group's remote id, then
        /// the group row itself; both ids are taken from the server's response.
        /// </summary>
        public async Task DeleteUserGroupAsync(long userGroupId, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.DestroyUserGroupAsync(userGroupId, cancellationToken))
            {
                _publishQueue.Add(() =>
                {
                    using (var connection = _localDataRepository.BeginTransaction())
                    {
                        connection.Delete(SubjectRowContract.Contract.Table, $"{SubjectRowContract.Contract.UserGroup.RemoteId}=?", new object[] { response.Data.Id });
                        connection.Delete(UserGroupRowContract.Contract.Table, $"{UserGroupRowContract.Contract.Global.Id}=?", new object[] { response.Data.Id });
                    }
                });
            }
        }

        /// <summary>
        /// The member count is the number of users the server lists for the group.
        /// </summary>
        public async Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.ListUsersAsync(userGroupId, cancellationToken))
            {
                return response.Data.Count;
            }
        }

        #endregion

        #region Subject

        /// <summary>
        /// The empty using only disposes the response; the local row is queued for deletion only if
        /// the leave call did not throw.
        /// </summary>
        public async Task LeaveSubjectAsync(long subjectId, CancellationToken cancellationToken)
        {
            using (await _restApiSession.LeaveSubjectAsync(subjectId, cancellationToken)) { }
            _publishQueue.Add(() =>
            {
                using (var connection = _localDataRepository.BeginTransaction())
                {
                    connection.Delete(SubjectRowContract.Contract.Table, $"{SubjectRowContract.Contract.Global.Id}=?", new object[] { subjectId });
                }
            });
        }

        /// <summary>
        /// Returns the target group together with the groups that already hold a subject of this
        /// name; ConflictedUserGroups stays null when there are none. A real group (IsGroup) is
        /// preferred. Otherwise every hit is personal, and one entry with id 1 is built per
        /// distinct owner, named after that owner. For example, two personal subjects by the same
        /// owner give a single entry.
        /// </summary>
        public async Task<RemoteSameNameSubjects> GetSameNameSubjectsAsync(long targetUserGroupId, string subjectName, CancellationToken cancellationToken)
        {
            var curretUserGroup = await _restApiSession.GetUserGroupByIdAsync(targetUserGroupId, cancellationToken);
            var subjectsResponse = await _restApiSession.ListSubjectsOfUserGroupByNameAsync(targetUserGroupId, subjectName, cancellationToken);

            List<RemoteUserGroup> conflictedUserGroupEntries = null;
            if (subjectsResponse.Data.Count > 0)
            {
                // サーバ側の事情でgroup=1は個人講座であることを意識しなくてはいけない。
                {
                    // スコープの明示のために意図的にブロック記法を用いる
                    // 所属講座
                    var conflictedUserGroupEntry = subjectsResponse.Data.Select(x => x.UserGroup.Ext).FirstOrDefault(x => x.IsGroup);
                    if (conflictedUserGroupEntry != null)
                        conflictedUserGroupEntries = new List<RemoteUserGroup> { conflictedUserGroupEntry };
                }
                if (conflictedUserGroupEntries == null)
                {
                    // スコープの明示のために意図的にブロック記法を用いる
                    // 個人講座のため、個人講座の井戸端をかたりにいく
                    var conflictedUserGroupOwners = subjectsResponse.Data.Select(x => x.UserGroup.Ext.OwnerUserId.Value).Distinct().ToList();
                    // All owners are fetched in one request, and the entries follow the users
                    // returned in that response.
                    var conflictedUserGroupOwnersResponse = await _restApiSession.ListUsersAsync(conflictedUserGroupOwners, cancellationToken);
                    conflictedUserGroupEntries = conflictedUserGroupOwnersResponse.Data.Select(x => new RemoteUserGroup(id: 1, name: x.DisplayName, ownerUserId: x.UserId, revision: default(long))).ToList();
                }
            }

            return new RemoteSameNameSubjects { CurrentUserGroup = curretUserGroup.Data, ConflictedUserGroups = conflictedUserGroupEntries };
        }
        #endregion

        /// <summary>
        /// Queues an upsert of the document resource row, then downloads each page in turn. Each
        /// page is saved to the temporary folder as the document name plus the page URI's
        /// extension, and a reply row with a 1-based page number is queued. progress is used
        /// without a null check.
        /// </summary>
        public async Task ReplyDocumentAsync(long documentId, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> progress)
        {
            using (var response = await _restApiSession.ReplyDocumentAsync(documentId, cancellationToken))
            {
                _publishQueue.Add(() =>
                {
                    using (var transaction = _localDataRepository.BeginTransaction())
                    {
                        var data = new ContentValues();
                        data.Put(DocumentResourceRow.Contract.NoteId, response.Data.NoteId);
                        data.Put(DocumentResourceRow.Contract.Id, response.Data.Resource.NoteResource.Id);
                        data.Put(DocumentResourceRow.Contract.DocumentName, response.Data.Resource.NoteResource.DocumentName);
                        data.Put(DocumentResourceRow.Contract.ReportStatusCode, response.Data.Resource.NoteResource.ReportStatusCode);
                        data.Put(DocumentResourceRow.Contract.ResultReportsCount, response.Data.Resource.NoteResource.ResultReportsCount);
                        data.Put(DocumentResourceRow.Contract.ReportsCount, response.Data.Resource.NoteResource.ReportsCount);
                        data.Put(DocumentResourceRow.Contract.TeardownedAt, response.Data.Resource.NoteResource.TeardownedAt);
                        data.Put(DocumentResourceRow.Contract.PageCount, response.Data.Resource.NoteResource.PageCount);
                        transaction.InsertOrUpdate(DocumentResourceRow.Contract.Table, data);
                    }
                });

                var total = 0L;
                using (var stream = await _documentStorage.CreateFileAsync(response.Data.Resource.NoteResource.FileUrisAsArray, cancellationToken))
                {
                    // Pages are taken from indices 0 to PageCount-1, so FileUrisAsArray must hold
                    // at least PageCount entries.
                    foreach (var pageIndex in Enumerable.Range(0, response.Data.Resource.NoteResource.PageCount))
                    {
                        var fileUri = response.Data.Resource.NoteResource.FileUrisAsArray[pageIndex];
                        var fileName = response.Data.Resource.NoteResource.DocumentName + Path.GetExtension(fileUri.AbsolutePath);

                        // Progress is reported before and after each page, and total grows by
                        // ContentLength per page. For ContentLength 500 and three pages, the
                        // reported pairs are (0,500), (500,500), (500,500), (1000,500), (1000,500)
                        // and (1500,500).
                        progress.Report(new AmountOfDataTransferred((int)total, (int)response.ContentLength));
                        await stream.SaveToAsync(_temporaryFolder, fileName);

                        // The response's periodic timer is disabled only while the page is fetched
                        // into the stream and copied to the temporary folder.
                        using (response.DisablePeriodicTimer())
                        using (var httpResponse = await _restApiSession.GetResponseAsync(fileUri, stream, cancellationToken))
                        using (var assetStream = await stream.OpenAsync(cancellationToken))
                            await assetStream.CopyToAsync(_temporaryFolder, fileName, cancellationToken);

                        // A fresh ContentValues is made on each pass, so every queued closure
                        // captures its own page row instead of the last one.
                        var data = new ContentValues();
                        data.Put(DocumentResourceRow.Contract.NoteId, response.Data.NoteId);
                        data.Put(DocumentResourceRow.Contract.Id, response.Data.Resource.NoteResource.Id);
                        data.Put(DocumentResourceRow.Contract.PageNo, pageIndex + 1);

                        _publishQueue.Add(() =>
                        {
                            using (var transaction = _localDataRepository.BeginTransaction())
                                transaction.Insert(DocumentResourceReplyRow.Contract.Table, data, conflictAlgorithm: SQLiteConflictAlgorithm.Replace);
                        });

                        total += response.ContentLength;
                        progress.Report(new AmountOfDataTransferred((int)total, (int)response.ContentLength));
                    }
                }
            }
        }

        /// <summary>
        /// queryId and queryAfter are passed to the server unchanged, and the timeline is returned
        /// as received.
        /// </summary>
        public async Task<Timeline2> ListTimelineEntriesAsync(long courseId, long? queryId, bool? queryAfter, CancellationToken cancellationToken)
        {
            using (var response = await _restApiSession.ListTimelineEntriesAsync(courseId, queryId, queryAfter, cancellationToken))
            {
                return response.Data;
            }
        }

        /// <summary>
        /// The timeline is pinged first and that response is disposed at once; the result is the
        /// AllCount of the unread-count response.
        /// </summary>
        public async Task<int?> TryCountUnreadTimelineEntriesAsync(long courseId, CancellationToken cancellationToken)
        {
            using (await _restApiSession.PingTimelineAsync(courseId)) { }
            using (var response = await _restApiSession.GetUnreadCountAsync(courseId, cancellationToken))
            {
                return response.Data.AllCount;
            }
        }
    }
}
