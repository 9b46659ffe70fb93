using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models;
using QuataTix.Models.Assets;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services.Remote;
using SQLite;
using Windows.Foundation;
using Windows.Storage;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
        : IAsyncDisposable,
            IUserContext,
            IUserTemporaryFileFactory,
            ISignedInToken,
            IResourceResolver,
            IAssetResolver,
            IDocumentResolver,
            IDocumentPublisher
    {
        /// <summary>
        /// Stores one list of courses (categories) with their classes and subjects in the local
        /// database. This overload takes categories typed &lt;RemoteSubject, RemoteUserGroup&gt;;
        /// the one below takes &lt;RemoteUserGroup, RemoteSubject&gt;. Both do the same writes, but
        /// this one counts classes and the other counts subjects. It returns true only when it
        /// committed a transaction it opened itself.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(
            bool archive,
            IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses,
            CancellationToken cancellationToken
        )
        {
            // The connection is opened per call and disposed at the end, so an open transaction
            // never outlives this method.
            using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
            {
                // Counts processed categories, new or existing. Used only for the trace line.
                int cachedCount = 0;

                // あらかじめデータをセットアップ
                int addedGroupCount = 0;
                // An empty sequence writes nothing, opens no transaction and returns false.
                foreach (var remoteCourseCategory in userCourses)
                {
                    // Checked once per category and once per class or subject. A cancel stops
                    // before the next row, and rows already written without a transaction stay in
                    // the database.
                    cancellationToken.ThrowIfCancellationRequested();

                    // 対象のカテゴリ用DBを読み取る
                    var remoteCourseCategoryId = remoteCourseCategory.Id;
                    // The category's local primary key is the remote category id, so Find looks it
                    // up directly.
                    var localCourseCategory = connection.Find<LocalCourseCategory>(remoteCourseCategoryId);
                    // An existing category with a LocalCachedAt value keeps its old subject and
                    // class rows. New rows are only merged into them.
                    if (localCourseCategory != null)
                    {
                        // キャッシュしていなければ古いデータをすべて削除する
                        if (localCourseCategory.LocalCachedAt == null)
                        {
                            // This is the only place this method opens a transaction. Whether the
                            // commit below runs depends on reaching this line at least once.
                            connection.StartTransaction();

                            // コースのカテゴリ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // 教科
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // グループ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalUserGroup)),
                                remoteCourseCategoryId
                            );
                        }
                    }
                    else
                    {
                        // A new category keeps Id 0 until the Insert at the end of the loop. That
                        // is how the Insert/Update choice below tells it apart.
                        localCourseCategory = new LocalCourseCategory();
                    }

                    // 必要な分だけDBを書き込む
                    foreach (var remoteGroup in remoteCourseCategory.Groups)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // クラスなしはクラスのリストに含めない
                        var remoteGroupId = remoteGroup.Id;
                        // Ids of zero or less mean "no class". They are skipped and neither stored
                        // nor counted.
                        if (remoteGroupId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                        // A class missing locally is created with base fields initialized before
                        // its remote values are copied in.
                        if (localGroup == null)
                        {
                            localGroup = new LocalUserGroup();
                            localGroup.InitializeBase();
                            UpdateClassInfo(localGroup, remoteGroup);
                            // After Insert, localGroup.Id is the value added to the category on
                            // the record step below.
                            connection.Insert(localGroup);
                        }
                        else if (!LocalUserGroupEqualityComparer.Default.Equals(localGroup, remoteGroup))
                        {
                            // The comparer checks the local row against the remote object.
                            // Unchanged classes are not rewritten, which saves a database write
                            // per row.
                            UpdateClassInfo(localGroup, remoteGroup);
                            connection.Update(localGroup);
                        }

                        // 通達済みのクラスであることを記録
                        localCourseCategory.AddUserGroup(localGroup.Id);

                        // カウントを加算
                        ++addedGroupCount;
                    }
                    // Subjects follow the same rules as classes: ids of zero or less are skipped,
                    // and rows are inserted or updated only when they differ.
                    foreach (var remoteSubject in remoteCourseCategory.Subjects)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // 教科なしは教科のリストに含めない
                        var remoteSubjectId = remoteSubject.Id;
                        // Ids of zero or less mean "no subject" and are skipped.
                        if (remoteSubjectId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                        // A subject missing locally is created and initialized the same way as a
                        // class.
                        if (localSubject == null)
                        {
                            localSubject = new LocalSubject();
                            localSubject.InitializeBase();
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Insert(localSubject);
                        }
                        else if (!LocalSubjectEqualityComparer.Default.Equals(localSubject, remoteSubject))
                        {
                            // Unchanged subjects are left untouched, the same as classes.
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Update(localSubject);
                        }

                        // 通達済みの教科であることを記録
                        localCourseCategory.AddSubject(localSubject.Id);
                    }

                    // コース項目を作成
                    localCourseCategory.RemoteCourseCategoryId = remoteCourseCategoryId;
                    // Setting LocalCachedAt marks the category as cached. Because of this, a later
                    // run skips the delete step for it.
                    localCourseCategory.LocalCachedAt = DateTimeOffset.Now;
                    localCourseCategory.CourseCategoryName = remoteCourseCategory.Name;
                    // The archive flag decides which list reads this category back: IsArchive
                    // false for active lists, true for archive lists.
                    localCourseCategory.IsArchive = archive;
                    // This runs after the name and flags are set, so UpdateCourseInfo sees the new
                    // values.
                    UpdateCourseInfo(localCourseCategory, remoteCourseCategory);
                    // Id <= 0 means the category was created in this call and has not been
                    // inserted yet.
                    if (localCourseCategory.Id <= 0)
                        connection.Insert(localCourseCategory);
                    else
                        connection.Update(localCourseCategory);

                    // カウントを加算
                    ++cachedCount;
                }
                // Example: 3 categories with 2 valid classes each log "Added 6 classes on 3
                // courses".
                Trace.WriteLine(
                    ("Added {0} classes on {1} courses, archive = {2}").FormatInvariant(addedGroupCount, cachedCount, archive)
                );

                // データを反映
                if (connection.IsInTransaction)
                {
                    // A cancel here leaves the open transaction uncommitted when the connection is
                    // disposed.
                    cancellationToken.ThrowIfCancellationRequested();
                    connection.Commit();
                    // True means the delete-and-rewrite path ran and was committed.
                    return true;
                }
                else
                {
                    // reset
                    return false;
                }
            }
        }

        /// <summary>
        /// Fetches the student's active or archived courses from the server and stores them
        /// locally. It returns false when no one is signed in, on a server error other than 403, or
        /// when the store step reports false.
        /// </summary>
        private async Task<bool> TryUpdateCoursesForStudentAsync(bool archive, CancellationToken cancellationToken)
        {
            // Without a personal user there is nothing to fetch, so false is returned instead of
            // an exception.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return false;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught. Any other failure, including cancellation, reaches the
            // caller.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = archive
                    ? await _remoteClientService.TryListArchiveCoursesForStudentAsync(
                        _signedInUser,
                        ListArchiveCoursesRequestType.Cache,
                        cancellationToken
                    ).ConfigureAwait(false)
                    : await _remoteClientService.TryListActiveCoursesForStudentAsync(
                        _signedInUser,
                        ListActiveCoursesRequestType.Cache,
                        cancellationToken
                    ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetStudentSchoolCourses(user).ToList();
            }
            catch (WebException ex)
            {
                // A WebException can come without a response, for example on a connection failure.
                // In that case it is treated as a plain failure.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // A 403 from the server is mapped to token expiry, so callers can sign in
                    // again instead of treating it as a missing list.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Any other web error ends the update quietly, and whatever is already cached
                // stays as it is.
                return false;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);

            // リストをデータベースに格納
            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// Overload for categories typed &lt;RemoteUserGroup, RemoteSubject&gt;, as built by the
        /// teacher listing below. Its writes are the same as the other overload, but here subjects
        /// are counted rather than classes.
        /// </summary>
        private async Task<bool> CacheOwnCoursesAsync(
            bool archive,
            IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses,
            CancellationToken cancellationToken
        )
        {
            // One connection per call, disposed before returning.
            using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
            {
                // Number of categories processed, for the trace line only.
                int cachedCount = 0;

                // あらかじめデータをセットアップ
                int addedSubjectCount = 0;
                // With no categories nothing is written and false is returned.
                foreach (var remoteCourseCategory in userCourses)
                {
                    // A cancel stops before the next category. Rows written outside a transaction
                    // are kept.
                    cancellationToken.ThrowIfCancellationRequested();

                    // 対象のカテゴリ用DBを読み取る
                    var remoteCourseCategoryId = remoteCourseCategory.Id;
                    // Looked up by remote category id, which is also the local key.
                    var localCourseCategory = connection.Find<LocalCourseCategory>(remoteCourseCategoryId);
                    // Categories that are already cached keep their rows and have them merged.
                    if (localCourseCategory != null)
                    {
                        // キャッシュしていなければ古いデータをすべて削除する
                        if (localCourseCategory.LocalCachedAt == null)
                        {
                            // The only transaction start in this method. The commit at the end
                            // depends on it.
                            connection.StartTransaction();

                            // コースのカテゴリ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // 教科
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalSubject)),
                                remoteCourseCategoryId
                            );

                            // グループ
                            connection.Execute(
                                @"
                                    delete from [{0}] where [RemoteCourseCategoryId] = ?
                                ".FormatInvariant(nameof(LocalUserGroup)),
                                remoteCourseCategoryId
                            );
                        }
                    }
                    else
                    {
                        // A new category keeps Id 0 until it is inserted at the end of the loop.
                        localCourseCategory = new LocalCourseCategory();
                    }

                    // 必要な分だけDBを書き込む
                    foreach (var remoteGroup in remoteCourseCategory.Groups)
                    {
                        // Checked once per class.
                        cancellationToken.ThrowIfCancellationRequested();

                        // クラスなしはクラスのリストに含めない
                        var remoteGroupId = remoteGroup.Id;
                        // Ids of zero or less mean "no class" and are skipped.
                        if (remoteGroupId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                        // Classes missing locally are created and inserted.
                        if (localGroup == null)
                        {
                            localGroup = new LocalUserGroup();
                            localGroup.InitializeBase();
                            UpdateClassInfo(localGroup, remoteGroup);
                            connection.Insert(localGroup);
                        }
                        else if (!LocalUserGroupEqualityComparer.Default.Equals(localGroup, remoteGroup))
                        {
                            // Only classes whose fields differ from the remote copy are written.
                            UpdateClassInfo(localGroup, remoteGroup);
                            connection.Update(localGroup);
                        }

                        // 通達済みのクラスであることを記録
                        localCourseCategory.AddUserGroup(localGroup.Id);
                    }
                    // Subjects are handled like classes. This overload counts them.
                    foreach (var remoteSubject in remoteCourseCategory.Subjects)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // 教科なしは教科のリストに含めない
                        var remoteSubjectId = remoteSubject.Id;
                        // Ids of zero or less mean "no subject" and are skipped.
                        if (remoteSubjectId <= 0)
                            continue;

                        // または、キャッシュしていなければ書き込む
                        var localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                        // Subjects missing locally are created and inserted.
                        if (localSubject == null)
                        {
                            localSubject = new LocalSubject();
                            localSubject.InitializeBase();
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Insert(localSubject);
                        }
                        else if (!LocalSubjectEqualityComparer.Default.Equals(localSubject, remoteSubject))
                        {
                            // Only changed subjects are written.
                            UpdateSubjectInfo(localSubject, remoteSubject);
                            connection.Update(localSubject);
                        }

                        // 通達済みの教科であることを記録
                        localCourseCategory.AddSubject(localSubject.Id);

                        // カウントを加算
                        ++addedSubjectCount;
                    }

                    // コース項目を作成
                    localCourseCategory.RemoteCourseCategoryId = remoteCourseCategoryId;
                    // Marks the category as cached, so a later call skips the delete step for it.
                    localCourseCategory.LocalCachedAt = DateTimeOffset.Now;
                    localCourseCategory.CourseCategoryName = remoteCourseCategory.Name;
                    // Decides whether the active lists or the archive lists read this category
                    // back.
                    localCourseCategory.IsArchive = archive;
                    // Applied after name and flags are set.
                    UpdateCourseInfo(localCourseCategory, remoteCourseCategory);
                    // Id <= 0 marks a category that is not stored yet.
                    if (localCourseCategory.Id <= 0)
                        connection.Insert(localCourseCategory);
                    else
                        connection.Update(localCourseCategory);

                    // カウントを加算
                    ++cachedCount;
                }

                // Example: 2 categories with 4 subjects each log "Added 8 subjects on 2 courses".
                Trace.WriteLine(
                    ("Added {0} subjects on {1} courses, archive = {2}").FormatInvariant(addedSubjectCount, cachedCount, archive)
                );

                // データを反映
                if (connection.IsInTransaction)
                {
                    // A cancel at this point leaves the transaction uncommitted.
                    cancellationToken.ThrowIfCancellationRequested();
                    connection.Commit();
                    // True only when the delete-and-rewrite path ran and committed.
                    return true;
                }
                else
                {
                    // reset
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds the teacher's course list. isOwn true keeps every enabled class; false drops
        /// classes whose teacher is the signed-in user. It reads the local database first, asks the
        /// server for a refresh under a separate throttled cache key, and falls back to a blocking
        /// server load when both give nothing. It throws KeyNotFoundException when no list can be
        /// produced.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForTeacherAsync(bool isOwn, CancellationToken cancellationToken)
        {
            // Teachers must be signed in here; unlike the TryUpdate methods this one throws
            // instead of returning null.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";

            // Own and other lists use separate cache keys. Their results are never shared, even
            // though both read the same tables.
            string activeCacheKey = (cacheKey + ((isOwn == true) ? "OwnActive" : "OtherActive"));
            // CacheTime is 1/3 second, about 333 ms. Calls closer together than that reuse the
            // last result instead of reading the database again. AllowsExpired lets an older
            // result stand in.
            var activeCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = activeCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // The database read runs on the thread pool, off the caller's context.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Only non-archived categories go into the active list. The key is the
                        // remote category id.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == false)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Subjects and classes are read in full and matched by id below, so rows
                        // of other categories are loaded as well.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must hold rows. With no subject row at all, even
                        // categories that have classes give no cached list, and the server path
                        // must supply it.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // When this is false the factory returns null, so activeCourses ends up null.
                if (data.IsDataPresent)
                {
                    // Cancellation is honored only after the read, before the views are built.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = data.LocalCourseCategories
                        .Select(p => p.Value)
                        .Select(category =>
                        {
                            // コースに属する教科
                            List<LocalSubjectView> courseSubjects;
                            {
                                // CourseSubjectList holds the subject ids recorded by AddSubject.
                                // Ids that have no row are dropped by the null check.
                                var localSubjects = category.CourseSubjectList;
                                if (localSubjects != null)
                                {
                                    // Subjects sort by name, then by website URI, so two subjects
                                    // with the same name still come out in a fixed order.
                                    courseSubjects = (
                                        from localSubjectId in localSubjects
                                        let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                        where localSubject != null
                                        where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                        select new LocalSubjectView(localSubject)
                                    ).ToList();
                                }
                                else
                                {
                                    courseSubjects = new List<LocalSubjectView>();
                                }
                            }

                            // コースに属するクラス
                            List<LocalUserGroupView> courseGroups;
                            {
                                var localGroups = category.CourseUserGroupList;
                                if (localGroups != null)
                                {
                                    // The own list keeps every enabled class in the category.
                                    if (isOwn)
                                    {
                                        courseGroups = (
                                            from localGroupId in localGroups
                                            let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                            where localGroup != null
                                            where localGroup.IsCourseEnabled
                                            orderby
                                                localGroup.CourseCategoryName,
                                                localGroup.GroupName
                                            select new LocalUserGroupView(localGroup)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        // Classes taught by the signed-in user are excluded, so
                                        // the "other" list shows only colleagues' classes.
                                        courseGroups = (
                                            from localGroupId in localGroups
                                            let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                            where localGroup != null
                                            where localGroup.IsCourseEnabled
                                            where localGroup.TeacherUserId != user.Id
                                            orderby
                                                localGroup.CourseCategoryName,
                                                localGroup.GroupName
                                            select new LocalUserGroupView(localGroup)
                                        ).ToList();
                                    }
                                }
                                else
                                {
                                    courseGroups = new List<LocalUserGroupView>();
                                }
                            }

                            // Categories whose class list ends up empty are removed by the
                            // HasClasses filter that follows.
                            return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                        })
                        .Where(courseGroup => courseGroup.HasClasses)
                        .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                        .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }
                else
                {
                    // Null here means "no local data", and it is what triggers the forced reload
                    // below.
                    return null;
                }
            }).ConfigureAwait(false))
            .DataOrNull;

            // The fetch key throttles the server refresh separately from the local read, with the
            // same 1/3 second window.
            string fetchCacheKey = (cacheKey + ((isOwn == true) ? "OwnFetch" : "OtherFetch"));
            // This factory always returns null. It refreshes the database as a side effect, so
            // fetchCourses carries no list from it.
            var fetchCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = fetchCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListActiveCoursesRequestType.NoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                List<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> userCourses;
                {
                    // Keeps only categories that have at least one teacher group for this user.
                    // Subjects are made distinct by website URI, so two subjects sharing a URI
                    // keep only the first.
                    var query = (
                        from category in courses
                        orderby category.Name descending
                        select new RemoteCourseCategory<RemoteUserGroup, RemoteSubject>
                            {
                                // The projection creates new category objects with the
                                // teacher-filtered groups and subjects. The original remote
                                // objects are not changed.
                                Id = category.Id,
                                Name = category.Name,
                                Groups = category.GetTeacherUserGroups(user).ToList(),
                                Subjects = category.GetTeacherSubjects(user).Distinct(RemoteSubjectByWebsiteUriEqualityComparer.Default).ToList(),
                                UpdatedAt = category.UpdatedAt,
                            }
                        into category
                        where category.Groups.Count > 0
                        select category
                    );

                    // 現在認められているコース
                    if (isOwn)
                    {
                        // 自分がたてたもの
                        userCourses = (
                            from category in query
                            from @group in category.Groups
                            where @group.IsTeacherUser
                            select category
                        ).ToList();
                    }
                    else
                    {
                        // 自分がたてたもの以外
                        userCourses = (
                            from category in query
                            from @group in category.Groups
                            where !@group.IsTeacherUser
                            select category
                        ).ToList();
                    }
                }
                // Removes a category when every group is null or disabled. A group with Id <= 0
                // stops the removal even if disabled. Example: groups {null, disabled id 5} remove
                // the category; {disabled id 5, id 0} keep it.
                userCourses.RemoveAll(category =>
                {
                    return category.Groups.All(@group =>
                    {
                        // Null groups count as "nothing to show" for the removal.
                        if (@group == null)
                            return true;
                        // Placeholder groups (Id <= 0) keep the category in the list.
                        if (@group.Id <= 0)
                            return false;

                        // Otherwise only the enabled flag decides.
                        return !@group.IsEnabled;
                    });
                });

                // わずかな待機時間を入れて心証をよくする
                await Task.Delay(300);

                // リストをデータベースに格納
                await CacheOwnCoursesAsync(false, userCourses, cancellationToken);

                // The refreshed rows are read on the next call through the active key, not
                // returned from here.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // キャッシュしていない分については強制的に取り直す
            if (activeCourses == null && fetchCourses == null)
            {
                // Both keys are cleared so the reload below runs its factory now, not a throttled
                // result.
                Cacheable.Clear(activeCacheKey);
                Cacheable.Clear(fetchCacheKey);

                // No CacheTime is given here; only the key and AllowsExpired are set. The list
                // built here is stored under the active key.
                activeCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
                {
                    CacheKey = activeCacheKey,
                    AllowsExpired = true
                },
                async () =>
                {
                    // この人がアクセスできるコースを取得する
                    var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                        _signedInUser,
                        ListActiveCoursesRequestType.CacheOrNoCache,
                        cancellationToken
                    ).ConfigureAwait(false);

                    // Here the whole server result is written in one transaction, instead of row
                    // by row.
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Subjects by remote id. A subject listed under several categories is
                        // merged into one entry.
                        var subjects = new Dictionary<long, LocalSubject>(); // 更新したものをマージ
                        // Classes by remote id, merged the same way as subjects.
                        var groups = new Dictionary<long, LocalUserGroup>(); // 更新したものをマージ
                        // Only categories not yet in the database are added here. Only these are
                        // written and returned below.
                        var categories = new Dictionary<long, LocalCourseCategory>(); // ここから記録を拾う

                        // データを列挙
                        int addedSubjectCount = 0;
                        int addedGroupCount = 0;
                        {
                            // Sorted by name, descending, to match the order used for the refresh
                            // query.
                            var remoteCategories = (
                                from category in courses
                                orderby category.Name descending
                                select category
                            );

                            // コース項目を作成
                            foreach (var remoteCategory in remoteCategories)
                            {
                                // The remote category id is the local key.
                                var remoteCategoryId = remoteCategory.Id;
                                // Categories that already exist are updated in memory but are not
                                // put into the categories map.
                                var localCategory = connection.Find<LocalCourseCategory>(remoteCategoryId);
                                if (localCategory == null)
                                {
                                    // New categories start with empty group and subject sets,
                                    // which the matching below fills in.
                                    localCategory = new LocalCourseCategory();
                                    localCategory.RemoteCourseCategoryId = remoteCategoryId;
                                    localCategory.GroupSet = new LongSet();
                                    localCategory.SubjectSet = new LongSet();
                                    // Marked as cached at creation, so CacheOwnCoursesAsync later
                                    // skips the delete step for them.
                                    localCategory.LocalCachedAt = DateTimeOffset.Now;
                                    categories[remoteCategoryId] = localCategory;
                                }
                                localCategory.CourseCategoryName = remoteCategory.Name;
                                // Applied to both new and existing categories.
                                UpdateCourseInfo(localCategory, remoteCategory);
                            }

                            // コースに属する教科
                            foreach (var remoteSubject in courses.SelectMany(category => category.Subjects))
                            {
                                // キャッシュを取得
                                var remoteSubjectId = remoteSubject.Id;
                                // The map is checked first, so a subject listed twice is fetched
                                // once and updated twice.
                                var localSubject = subjects.GetOrNull(remoteSubjectId);
                                // On a miss the database row is used, so local-only fields are
                                // kept.
                                if (localSubject == null)
                                {
                                    // データベースから取得
                                    localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                                }
                                // The remote values are merged into the existing object.
                                if (localSubject != null)
                                {
                                    // 情報をマージ
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localSubject = new LocalSubject();
                                    // Base fields are initialized before the remote values are
                                    // copied in.
                                    localSubject.InitializeBase();
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                // The last remote occurrence of a subject id wins.
                                subjects[remoteSubjectId] = localSubject;
                                // Counts every subject occurrence, duplicates included. Example:
                                // one subject in 3 categories counts 3.
                                ++addedSubjectCount;
                            }

                            // コースに属するクラス
                            foreach (var remoteGroup in courses.SelectMany(category => category.Groups))
                            {
                                // クラスなしはクラスのリストに含めない
                                var remoteGroupId = remoteGroup.Id;
                                // Ids of zero or less mean "no class" and are skipped.
                                if (remoteGroupId <= 0)
                                    continue;

                                // キャッシュを取得
                                var localGroup = groups.GetOrNull(remoteGroupId);
                                // Falls back to the stored row on a miss.
                                if (localGroup == null)
                                {
                                    // データベースから取得
                                    localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                                }
                                // Stored or already-merged classes get the remote values merged
                                // in.
                                if (localGroup != null)
                                {
                                    // 情報をマージ
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localGroup = new LocalUserGroup();
                                    // New classes are initialized first.
                                    localGroup.InitializeBase();
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                // The last occurrence of a class id wins.
                                groups[remoteGroupId] = localGroup;
                                // Counts occurrences, including repeats across categories.
                                ++addedGroupCount;
                            }

                            // 関連するコースごとにクラスを振り分ける
                            foreach (var group in groups.Values)
                            {
                                // Matches by id. A class that occurs in several remote categories
                                // is added to each of those that is in the map.
                                long groupId = group.Id;
                                // Every remote group is scanned for every local group, so the work
                                // grows with groups × groups.
                                foreach (var remoteGroup in courses.SelectMany(category => category.Groups))
                                {
                                    // 対象ではないか
                                    if (remoteGroup.Id != groupId)
                                        continue;

                                    // 存在しないコースか
                                    long categoryId = remoteGroup.CourseCategoryId;
                                    LocalCourseCategory category;
                                    // Categories that already existed in the database are not in
                                    // the map, so their classes are not linked here.
                                    if (!categories.TryGetValue(categoryId, out category))
                                        continue;

                                    // このグループが教師のもの
                                    category.AddUserGroup(group);

                                    // 同じコース内から探す
                                    var remoteSubjectByUri = courses.SelectMany(c => c.Subjects)
                                        .ToLookup(s => new Uri(s.WebsiteUri), s => s);

                                    // 対応する教科
                                    foreach (var webTag in remoteGroup.Tags)
                                    {
                                        RemoteSubject remoteSubject;
                                        // A tag whose URI matches no subject is skipped.
                                        if (!remoteSubjectByUri[new Uri(webTag.Uri)].Any())
                                            continue;
                                        // When several subjects share a URI, the first one in the
                                        // lookup is linked.
                                        remoteSubject = remoteSubjectByUri[new Uri(webTag.Uri)].First();

                                        // 見つけたものを登録
                                        var localSubject = subjects.GetOrNull(remoteSubject.Id);
                                        // Only subjects collected above are linked.
                                        if (localSubject != null)
                                            category.AddSubject(localSubject);
                                    }
                                }
                            }
                        }
                        // Example: 4 class occurrences, 6 subject occurrences and 2 new categories
                        // log "Added 4 classes on 6 subjects 2 courses".
                        Trace.WriteLine(
                            ("Added {0} classes on {1} subjects {2} courses").FormatInvariant(addedGroupCount, addedSubjectCount, categories.Count)
                        );

                        // データを反映
                        var wroteSQLite = false;
                        {
                            // Opened even when there is nothing to write. The commit runs only if
                            // some row was written.
                            connection.StartTransaction();
                            foreach (var category in categories.Values)
                            {
                                // ForceUpdate is used for every entity, new or existing, so
                                // categories are written first, then classes, then subjects.
                                ForceUpdate(connection, category);
                                wroteSQLite = true;
                            }
                            foreach (var group in groups.Values)
                            {
                                ForceUpdate(connection, group);
                                wroteSQLite = true;
                            }
                            foreach (var subject in subjects.Values)
                            {
                                ForceUpdate(connection, subject);
                                wroteSQLite = true;
                            }
                            // With no rows, the transaction is left open and ends when the
                            // connection is disposed.
                            if (wroteSQLite)
                            {
                                // A cancel just before the commit discards every write of this
                                // pass.
                                cancellationToken.ThrowIfCancellationRequested();
                                connection.Commit();
                            }
                        }

                        // クラス一覧のデータ確認 : データベースを利用
                        {
                            // Built from the in-memory maps just written, not read back from the
                            // database.
                            var localCourses = new List<LocalCourseGroupView>();
                            foreach (var category in categories.Values)
                            {
                                List<LocalSubjectView> courseSubjects;
                                {
                                    // The subject ids recorded on the category by the matching
                                    // above.
                                    var localSubjects = category.CourseSubjectList;
                                    if (localSubjects != null)
                                    {
                                        // Same filter and order as the local read: enabled
                                        // subjects, by name, then by URI.
                                        courseSubjects = (
                                            from localSubjectId in localSubjects
                                            let localSubject = subjects.GetOrNull(localSubjectId)
                                            where localSubject != null
                                            where localSubject.IsCourseEnabled
                                            orderby
                                                localSubject.SubjectName,
                                                localSubject.WebsiteUri
                                            select new LocalSubjectView(localSubject)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        courseSubjects = new List<LocalSubjectView>();
                                    }
                                }

                                List<LocalUserGroupView> courseGroups;
                                {
                                    var localGroups = category.CourseUserGroupList;
                                    if (localGroups != null)
                                    {
                                        // Own list: all enabled classes.
                                        if (isOwn)
                                        {
                                            courseGroups = (
                                                from localGroupId in localGroups
                                                let localGroup = groups.GetOrNull(localGroupId)
                                                where localGroup != null
                                                where localGroup.IsCourseEnabled
                                                orderby
                                                    localGroup.CourseCategoryName,
                                                    localGroup.GroupName
                                                select new LocalUserGroupView(localGroup)
                                            ).ToList();
                                        }
                                        else
                                        {
                                            // Other list: enabled classes not taught by the
                                            // signed-in user.
                                            courseGroups = (
                                                from localGroupId in localGroups
                                                let localGroup = groups.GetOrNull(localGroupId)
                                                where localGroup != null
                                                where localGroup.IsCourseEnabled
                                                where localGroup.TeacherUserId != user.Id
                                                orderby
                                                    localGroup.CourseCategoryName,
                                                    localGroup.GroupName
                                                select new LocalUserGroupView(localGroup)
                                            ).ToList();
                                        }
                                    }
                                    else
                                    {
                                        courseGroups = new List<LocalUserGroupView>();
                                    }
                                }

                                // Unlike the local read, empty categories are not filtered out and
                                // the list is not sorted by name.
                                localCourses.Add(new LocalCourseGroupView(category, courseGroups, courseSubjects));
                            }
                            return new TimeBoundData<LocalCourseGroupView[]>(localCourses.ToArray());
                        }
                    }
                }).ConfigureAwait(false))
                .DataOrNull;
            }

            // 古い方を返す
            if (activeCourses == null)
            {
                // The fetch entry only has data if a list was stored under its key by some other
                // path.
                if (fetchCourses != null)
                    return fetchCourses;
                // Nothing local and nothing from the server.
                throw new KeyNotFoundException("No local cache found.");
            }
            return activeCourses;
        }

        /// <summary>
        /// Refreshes the teacher's own active courses in the database. It always returns null;
        /// callers read the result through ListOwnCoursesAsync. A 403 raises
        /// SignedInTokenExpiredException.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesForTeacherAsync(CancellationToken cancellationToken)
        {
            // Returns null instead of throwing when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught here.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListActiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(user).ToList();

                Trace.WriteLine(
                    ("Teacher own {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are treated as plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors leave the cache as it is.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(false, userCourses, cancellationToken);
            // Null both on success and on failure, so the return value carries no status.
            return null;
        }

        /// <summary>
        /// Refreshes the teacher's courses that include colleagues' classes. It always returns
        /// null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesForTeacherAsync(CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListActiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListActiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(user).Where(course =>
                        {
                            // A course is kept when at least one class is not the user's own, has
                            // a real id and is enabled. Example: classes {own, other disabled,
                            // other id 7 enabled} keep the course.
                            return course.Groups.Any(group =>
                                {
                                    return !group.IsTeacherUser && group.Id > 0 && group.IsEnabled;
                                }
                            );
                        }
                ).ToList();

                Trace.WriteLine(
                    ("Teacher others {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are treated as plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 is turned into token expiry.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(false, userCourses, cancellationToken);
            // Always null; the data is read through ListOtherCoursesAsync.
            return null;
        }

        /// <summary>
        /// Student version of the course list. It uses the "Own" keys that the teacher own-list
        /// also uses, so both roles share those cache entries under the same keys. There is no
        /// own/other split.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            // Throws when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";

            // Same key text as the teacher own-active key.
            string activeCacheKey = (cacheKey + "OwnActive");
            // 1/3 second throttle, with expired results allowed.
            var activeCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = activeCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // The database read runs on the thread pool.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Active categories only.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == false)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Full tables, matched by id below.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must be non-empty for a cached list to count.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // Without local data the factory returns null.
                if (data.IsDataPresent)
                {
                    // Cancellation is checked after the read.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = data.LocalCourseCategories
                        .Select(p => p.Value)
                        .Select(category =>
                        {
                            // コースに属する教科
                            List<LocalSubjectView> courseSubjects;
                            {
                                // Subject ids stored on the category.
                                var localSubjects = category.CourseSubjectList;
                                if (localSubjects != null)
                                {
                                    // Enabled subjects, by name, then by URI.
                                    courseSubjects = (
                                        from localSubjectId in localSubjects
                                        let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                        where localSubject != null
                                        where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                        select new LocalSubjectView(localSubject)
                                    ).ToList();
                                }
                                else
                                {
                                    courseSubjects = new List<LocalSubjectView>();
                                }
                            }

                            // コースに属するクラス
                            List<LocalUserGroupView> courseGroups;
                            {
                                // Class ids stored on the category.
                                var localGroups = category.CourseUserGroupList;
                                if (localGroups != null)
                                {
                                    // Students see every enabled class; no teacher filter applies.
                                    courseGroups = (
                                        from localGroupId in localGroups
                                        let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                        where localGroup != null
                                        where localGroup.IsCourseEnabled
                                        orderby
                                            localGroup.CourseCategoryName,
                                            localGroup.GroupName
                                        select new LocalUserGroupView(localGroup)
                                    ).ToList();
                                }
                                else
                                {
                                    courseGroups = new List<LocalUserGroupView>();
                                }
                            }

                            // Categories without classes are dropped by the filter that follows.
                            return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                        })
                        .Where(courseGroup => courseGroup.HasClasses)
                        .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                        .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }
                else
                {
                    // Null marks "no local data".
                    return null;
                }
            }).ConfigureAwait(false))
            .DataOrNull;

            // Throttles the student refresh under its own key.
            string fetchCacheKey = (cacheKey + "OwnFetch");
            // This factory returns null, so fetchCourses stays null from this path.
            var fetchCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = fetchCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // The result is ignored. A failed refresh only shows as missing local data on the
                // next call.
                await TryUpdateCoursesForStudentAsync(false, cancellationToken);
                // The refreshed rows are read through the active key on a later call.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // キャッシュしていない分については強制的に取り直す
            if (activeCourses == null && fetchCourses == null)
            {
                // Both keys are cleared so the forced load runs now.
                Cacheable.Clear(activeCacheKey);
                Cacheable.Clear(fetchCacheKey);

                // Stored under the active key with no CacheTime set.
                var coursesFromRemote = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
                {
                    CacheKey = activeCacheKey,
                    AllowsExpired = true
                },
                async () =>
                {
                    // この人がアクセスできるコースを取得する
                    var courses = await _remoteClientService.TryListActiveCoursesForStudentAsync(
                        _signedInUser,
                        ListActiveCoursesRequestType.NoCache,
                        cancellationToken
                    ).ConfigureAwait(false);

                    // One transaction for the whole result.
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Subjects by remote id, merged across categories.
                        var subjects = new Dictionary<long, LocalSubject>(); // 更新したものをマージ
                        // Classes by remote id, merged across categories.
                        var groups = new Dictionary<long, LocalUserGroup>(); // 更新したものをマージ
                        // Only categories new to the database.
                        var categories = new Dictionary<long, LocalCourseCategory>(); // ここから記録を拾う

                        // データを列挙
                        int addedSubjectCount = 0;
                        int addedGroupCount = 0;
                        {
                            // Sorted by name, descending.
                            var remoteCategories = (
                                from category in courses
                                orderby category.Name descending
                                select category
                            );

                            // コース項目を作成
                            foreach (var remoteCategory in remoteCategories)
                            {
                                // Remote id equals local key.
                                var remoteCategoryId = remoteCategory.Id;
                                // Existing categories are updated in memory only.
                                var localCategory = connection.Find<LocalCourseCategory>(remoteCategoryId);
                                if (localCategory == null)
                                {
                                    // New categories start with empty sets. Unlike the teacher
                                    // path, no classes or subjects are linked to them afterwards.
                                    localCategory = new LocalCourseCategory();
                                    localCategory.RemoteCourseCategoryId = remoteCategoryId;
                                    localCategory.GroupSet = new LongSet();
                                    localCategory.SubjectSet = new LongSet();
                                    // Marked as cached at creation.
                                    localCategory.LocalCachedAt = DateTimeOffset.Now;
                                    categories[remoteCategoryId] = localCategory;
                                }
                                localCategory.CourseCategoryName = remoteCategory.Name;
                                // Applied to new and existing categories.
                                UpdateCourseInfo(localCategory, remoteCategory);
                            }

                            // コースに属する教科
                            foreach (var remoteSubject in courses.SelectMany(category => category.Subjects))
                            {
                                // キャッシュを取得
                                var remoteSubjectId = remoteSubject.Id;
                                // Map first, so repeats merge into one object.
                                var localSubject = subjects.GetOrNull(remoteSubjectId);
                                // Database row on a miss.
                                if (localSubject == null)
                                {
                                    // データベースから取得
                                    localSubject = connection.Find<LocalSubject>(remoteSubjectId);
                                }
                                // Merge remote values.
                                if (localSubject != null)
                                {
                                    // 情報をマージ
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localSubject = new LocalSubject();
                                    // Initialize a new subject.
                                    localSubject.InitializeBase();
                                    UpdateSubjectInfo(localSubject, remoteSubject);
                                }
                                // The last occurrence wins.
                                subjects[remoteSubjectId] = localSubject;
                                // Counts occurrences.
                                ++addedSubjectCount;
                            }

                            // コースに属するクラス
                            foreach (var remoteGroup in courses.SelectMany(category => category.Groups))
                            {
                                // クラスなしはクラスのリストに含めない
                                var remoteGroupId = remoteGroup.Id;
                                // Ids of zero or less are skipped.
                                if (remoteGroupId <= 0)
                                    continue;

                                // キャッシュを取得
                                var localGroup = groups.GetOrNull(remoteGroupId);
                                // Database row on a miss.
                                if (localGroup == null)
                                {
                                    // データベースから取得
                                    localGroup = connection.Find<LocalUserGroup>(remoteGroupId);
                                }
                                // Merge remote values.
                                if (localGroup != null)
                                {
                                    // 情報をマージ
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                else
                                {
                                    // 新しい情報を区別
                                    localGroup = new LocalUserGroup();
                                    // Initialize a new class.
                                    localGroup.InitializeBase();
                                    UpdateClassInfo(localGroup, remoteGroup);
                                }
                                // The last occurrence wins.
                                groups[remoteGroupId] = localGroup;
                                // Counts occurrences.
                                ++addedGroupCount;
                            }
                        }
                        // Trace counts, the same format as the teacher path.
                        Trace.WriteLine(
                            ("Added {0} classes on {1} subjects {2} courses").FormatInvariant(addedGroupCount, addedSubjectCount, categories.Count)
                        );

                        // データを反映
                        var wroteSQLite = false;
                        {
                            // Opened always; committed only if something was written.
                            connection.StartTransaction();
                            foreach (var category in categories.Values)
                            {
                                // Categories are written first, then classes, then subjects.
                                ForceUpdate(connection, category);
                                wroteSQLite = true;
                            }
                            foreach (var group in groups.Values)
                            {
                                ForceUpdate(connection, group);
                                wroteSQLite = true;
                            }
                            foreach (var subject in subjects.Values)
                            {
                                ForceUpdate(connection, subject);
                                wroteSQLite = true;
                            }
                            // An empty result leaves the transaction uncommitted.
                            if (wroteSQLite)
                            {
                                // A cancel here discards the whole pass.
                                cancellationToken.ThrowIfCancellationRequested();
                                connection.Commit();
                            }
                        }

                        // クラス一覧のデータ確認 : データベースを利用
                        {
                            // Built from memory, not from the database.
                            var localCourses = new List<LocalCourseGroupView>();
                            foreach (var category in categories.Values)
                            {
                                List<LocalSubjectView> courseSubjects;
                                {
                                    // Subject ids on the category.
                                    var localSubjects = category.CourseSubjectList;
                                    if (localSubjects != null)
                                    {
                                        // Enabled subjects, by name, then by URI.
                                        courseSubjects = (
                                            from localSubjectId in localSubjects
                                            let localSubject = subjects.GetOrNull(localSubjectId)
                                            where localSubject != null
                                            where localSubject.IsCourseEnabled
                                            orderby
                                                localSubject.SubjectName,
                                                localSubject.WebsiteUri
                                            select new LocalSubjectView(localSubject)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        courseSubjects = new List<LocalSubjectView>();
                                    }
                                }

                                List<LocalUserGroupView> courseGroups;
                                {
                                    // Class ids on the category.
                                    var localGroups = category.CourseUserGroupList;
                                    if (localGroups != null)
                                    {
                                        // Every enabled class, no teacher filter.
                                        courseGroups = (
                                            from localGroupId in localGroups
                                            let localGroup = groups.GetOrNull(localGroupId)
                                            where localGroup != null
                                            where localGroup.IsCourseEnabled
                                            orderby
                                                localGroup.CourseCategoryName,
                                                localGroup.GroupName
                                            select new LocalUserGroupView(localGroup)
                                        ).ToList();
                                    }
                                    else
                                    {
                                        courseGroups = new List<LocalUserGroupView>();
                                    }
                                }

                                // Not filtered by HasClasses, and not sorted.
                                localCourses.Add(new LocalCourseGroupView(category, courseGroups, courseSubjects));
                            }
                            // Stored under the active key.
                            return new TimeBoundData<LocalCourseGroupView[]>(localCourses.ToArray());
                        }
                    }
                }).ConfigureAwait(false))
                .DataOrNull;

                // The forced load result is returned directly.
                if (coursesFromRemote != null)
                    return coursesFromRemote;

                // Thrown when the forced load produced nothing.
                throw new KeyNotFoundException("No local cache found.");
            }

            // 古い方を返す
            if (activeCourses == null)
            {
                // Fetch data only exists if stored by another path.
                if (fetchCourses != null)
                    return fetchCourses;
                // No list from any source.
                throw new KeyNotFoundException("No local cache found.");
            }
            return activeCourses;
        }

        /// <summary>
        /// Refreshes the student's active courses. It returns null whether the refresh succeeded or
        /// not.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesForStudentAsync(CancellationToken cancellationToken)
        {
            // The result only decides which null is returned.
            if (!await TryUpdateCoursesForStudentAsync(false, cancellationToken).ConfigureAwait(false))
                return null;

            // キャッシュして返す
            return null;
        }

        /// <summary>
        /// Chooses the listing by role. Every role other than Teacher gets the student list.
        /// PersonalUser is used without a null check here.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOwnCoursesAsync(CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListCoursesForTeacherAsync(true, cancellationToken);

            return ListCoursesForStudentAsync(cancellationToken);
        } 

        /// <summary>
        /// Role switch for the refresh. Non-teachers get the student refresh.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return TryUpdateAndListOwnCoursesForTeacherAsync(cancellationToken);

            // クラスを教師から選ぶモードは使えないので、メインのタブでは受講者と同じ項目を返す
            return TryUpdateAndListOwnCoursesForStudentAsync(cancellationToken);
        }

        /// <summary>
        /// Only teachers have an "other" list. All other roles throw.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListOtherCoursesAsync(CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListCoursesForTeacherAsync(false, cancellationToken);

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// The refresh for the other list is only for teachers.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return TryUpdateAndListOtherCoursesForTeacherAsync(cancellationToken);

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// Archive list for one year, for teachers. isOwn works the same as for active lists. It
        /// reads the local database only and throws KeyNotFoundException when nothing is there.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForTeacherAsync(string year, bool isOwn, CancellationToken cancellationToken)
        {
            // Throws when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";
            // Own and other archive lists use separate keys. The year is not part of the key, so
            // within 1/3 second a second year can get the first year's result.
            string archiveCacheKey = cacheKey + ((isOwn == true) ? "OwnArchive" : "OtherArchive");
            // 1/3 second throttle, with expired results allowed.
            var archiveCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = archiveCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // Read on the thread pool.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Archived categories only.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == true)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Full tables, matched by id.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must hold rows.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // No local data gives null and then an exception.
                if (data.IsDataPresent)
                {
                    // Cancellation is checked after the read.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = (from category in data.LocalCourseCategories.Select(p => p.Value)
                        where category.ArchiveYear == year
                        select category
                    ).Select(category =>
                    {
                        // コースに属する教科
                        List<LocalSubjectView> courseSubjects;
                        {
                            // Subject ids on the category.
                            var localSubjects = category.CourseSubjectList;
                            if (localSubjects != null)
                            {
                                // Enabled subjects, by name, then by URI.
                                courseSubjects = (
                                    from localSubjectId in localSubjects
                                    let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                    where localSubject != null
                                    where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                    select new LocalSubjectView(localSubject)
                                ).ToList();
                            }
                            else
                            {
                                courseSubjects = new List<LocalSubjectView>();
                            }
                        }

                        // コースに属するクラス
                        List<LocalUserGroupView> courseGroups;
                        {
                            // Class ids on the category.
                            var localGroups = category.CourseUserGroupList;
                            if (localGroups != null)
                            {
                                // Own: all enabled classes.
                                if (isOwn)
                                {
                                    courseGroups = (
                                        from localGroupId in localGroups
                                        let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                        where localGroup != null
                                        where localGroup.IsCourseEnabled
                                        orderby
                                            localGroup.CourseCategoryName,
                                            localGroup.GroupName
                                        select new LocalUserGroupView(localGroup)
                                    ).ToList();
                                }
                                else
                                {
                                    // Other: enabled classes not taught by the signed-in user.
                                    courseGroups = (
                                        from localGroupId in localGroups
                                        let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                        where localGroup != null
                                        where localGroup.IsCourseEnabled
                                        where localGroup.TeacherUserId != user.Id
                                        orderby
                                            localGroup.CourseCategoryName,
                                            localGroup.GroupName
                                        select new LocalUserGroupView(localGroup)
                                    ).ToList();
                                }
                            }
                            else
                            {
                                courseGroups = new List<LocalUserGroupView>();
                            }
                        }

                        // Empty categories are removed by the filter that follows.
                        return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                    })
                    .Where(courseGroup => courseGroup.HasClasses)
                    .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                    .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }

                // Null leads to the KeyNotFoundException below.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // There is no server fallback here; callers refresh first through the TryUpdate
            // method.
            if (archiveCourses == null)
                throw new KeyNotFoundException("No local cache found.");

            return archiveCourses;
        }

        /// <summary>
        /// Refreshes the teacher's own archived courses for a year. It always returns null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesForTeacherAsync(string year, CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListArchiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListArchiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(year, user).ToList();

                Trace.WriteLine(
                    ("Archive teacher own {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(true, userCourses, cancellationToken);
            // The data is read through ListArchiveOwnCoursesAsync.
            return null;
        }

        /// <summary>
        /// Refreshes archived courses that include colleagues' classes. It always returns null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesForTeacherAsync(string year, CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses;
            // Only WebException is caught.
            try
            {
                // この人がアクセスできるコースを取得する
                var courses = await _remoteClientService.TryListArchiveCoursesForTeacherAsync(
                    _signedInUser,
                    ListArchiveCoursesRequestType.CacheOrNoCache,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                userCourses = courses.GetTeacherSchoolCourses(year, user).Where(course =>
                        {
                            // Kept when at least one class is someone else's, has a real id and is
                            // enabled.
                            return course.Groups.Any(group =>
                                {
                                    return !group.IsTeacherUser && group.Id > 0 && group.IsEnabled;
                                }
                            );
                        }
                ).ToList();

                Trace.WriteLine(
                    ("Archive teacher others {0} courses").FormatInvariant(userCourses.Count)
                );
            }
            catch (WebException ex)
            {
                // Errors without a response are plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null.
                return null;
            }

            // わずかな待機時間を入れて心証をよくする
            await Task.Delay(300);
        
            // リストをデータベースに格納
            await CacheOwnCoursesAsync(true, userCourses, cancellationToken);
            // Always null.
            return null;
        }

        /// <summary>
        /// Archive list for one year, for students. It shares the "OwnArchive" key with the teacher
        /// own archive list.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForStudentAsync(string year, CancellationToken cancellationToken)
        {
            // Throws when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                throw new UnauthorizedAccessException();

            // 結果を出力 : 連続して呼び出されないようにする
            const string cacheKey = "Services.UserContext.ListCoursesAsync/";

            // The year is not part of the key.
            string archiveCacheKey = (cacheKey + "OwnArchive");
            // 1/3 second throttle.
            var archiveCourses = (await Cacheable.TryGetAsync<LocalCourseGroupView[]>(new CacheParameters
            {
                CacheKey = archiveCacheKey,
                CacheTime = TimeSpan.FromSeconds(1 / 3.0),
                AllowsExpired = true
            },
            async () =>
            {
                // Read on the thread pool.
                var data = await Task.Run(async delegate
                {
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        // Archived categories only.
                        var localCourseCategories = connection.Table<LocalCourseCategory>()
                            .Where(category => category.IsArchive == true)
                            .ToDictionary(category => category.RemoteCourseCategoryId);

                        // Full tables.
                        var localSubjects = connection.Table<LocalSubject>().ToDictionary(subject => subject.Id);
                        var localGroups = connection.Table<LocalUserGroup>().ToDictionary(group => group.Id);

                        // All three tables must hold rows.
                        bool dataPresent = localCourseCategories.Any()
                        && localSubjects.Any()
                        && localGroups.Any();

                        return new
                        {
                            LocalCourseCategories = localCourseCategories,
                            LocalSubjects = localSubjects,
                            LocalGroups = localGroups,
                            IsDataPresent = dataPresent
                        };
                    }
                }).ConfigureAwait(false);

                // No local data gives null.
                if (data.IsDataPresent)
                {
                    // Cancellation is checked after the read.
                    cancellationToken.ThrowIfCancellationRequested();

                    // コースを取得する
                    var courseGroupViews = (from category in data.LocalCourseCategories.Select(p => p.Value)
                        where category.ArchiveYear == year
                        select category
                    ).Select(category =>
                    {
                        // コースに属する教科
                        List<LocalSubjectView> courseSubjects;
                        {
                            // Subject ids on the category.
                            var localSubjects = category.CourseSubjectList;
                            if (localSubjects != null)
                            {
                                // Enabled subjects, by name, then by URI.
                                courseSubjects = (
                                    from localSubjectId in localSubjects
                                    let localSubject = data.LocalSubjects.GetOrNull(localSubjectId)
                                    where localSubject != null
                                    where localSubject.IsCourseEnabled
                                        orderby
                                            localSubject.SubjectName,
                                            localSubject.WebsiteUri
                                    select new LocalSubjectView(localSubject)
                                ).ToList();
                            }
                            else
                            {
                                courseSubjects = new List<LocalSubjectView>();
                            }
                        }

                        // コースに属するクラス
                        List<LocalUserGroupView> courseGroups;
                        {
                            // Class ids on the category.
                            var localGroups = category.CourseUserGroupList;
                            if (localGroups != null)
                            {
                                // Every enabled class.
                                courseGroups = (
                                    from localGroupId in localGroups
                                    let localGroup = data.LocalGroups.GetOrNull(localGroupId)
                                    where localGroup != null
                                    where localGroup.IsCourseEnabled
                                    orderby
                                        localGroup.CourseCategoryName,
                                        localGroup.GroupName
                                    select new LocalUserGroupView(localGroup)
                                ).ToList();
                            }
                            else
                            {
                                courseGroups = new List<LocalUserGroupView>();
                            }
                        }

                        // Empty categories are filtered out afterwards.
                        return new LocalCourseGroupView(category, courseGroups, courseSubjects);
                    })
                    .Where(courseGroup => courseGroup.HasClasses)
                    .OrderBy(courseGroup => courseGroup.CourseCategoryName)
                    .ToList();

                    // 確認して終わる
                    return new TimeBoundData<LocalCourseGroupView[]>(courseGroupViews.ToArray());
                }

                // Null leads to the exception below.
                return null;
            }).ConfigureAwait(false))
            .DataOrNull;

            // Local data only; there is no server fallback.
            if (archiveCourses == null)
                throw new KeyNotFoundException("No local cache found.");

            return archiveCourses;
        }

        /// <summary>
        /// The year is not passed on; the student refresh loads every archived course. It always
        /// returns null.
        /// </summary>
        private async Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesForStudentAsync(string year, CancellationToken cancellationToken)
        {
            // The result only picks which null is returned.
            if (!await TryUpdateCoursesForStudentAsync(true, cancellationToken).ConfigureAwait(false))
                return null;

            // キャッシュして返す
            return null;
        }

        /// <summary>
        /// Role switch for archive listing.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListArchiveCoursesForTeacherAsync(year, true, cancellationToken);

            return ListArchiveCoursesForStudentAsync(year, cancellationToken);
        } 

        /// <summary>
        /// Role switch for archive refresh.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return TryUpdateAndListArchiveOwnCoursesForTeacherAsync(year, cancellationToken);

            return TryUpdateAndListArchiveOwnCoursesForStudentAsync(year, cancellationToken);
        }

        /// <summary>
        /// The other archive list is only for teachers.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return ListArchiveCoursesForTeacherAsync(year, false, cancellationToken);

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// The other archive refresh is only for teachers.
        /// </summary>
        public Task<IReadOnlyCollection<LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, CancellationToken cancellationToken)
        {
            if (_signedInUser.PersonalUser.Role == Role.Teacher)
                return TryUpdateAndListArchiveOtherCoursesForTeacherAsync(year, cancellationToken);

            throw new UnauthorizedAccessException();
        }

        /// <summary>
        /// Collects the archive years of all cached archived categories, without duplicates, in
        /// first-seen order. It returns null when no archived category is stored.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> ListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            // Read on the thread pool.
            var data = await Task.Run(async delegate
            {
                // キャッシュして返す
                using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                {
                    // Keyed by remote id. Only the values are used below.
                    var localCourseCategories = connection.Table<LocalCourseCategory>().Where(category => category.IsArchive == true).ToDictionary(category => category.RemoteCourseCategoryId);
                    bool dataPresent = localCourseCategories.Any();
                    return new
                    {
                        LocalCourseCategories = localCourseCategories,
                        IsDataPresent = dataPresent
                    };
                }
            }).ConfigureAwait(false);

            // Cancellation is checked after the read, before the list is built.
            cancellationToken.ThrowIfCancellationRequested();

            if (data.IsDataPresent)
            {
                var list = new List<string>();

                var categories = data.LocalCourseCategories.Select(category => category.Value);
                foreach (var category in categories)
                {
                    if (category == null)
                        continue;

                    var archiveYears = category.CourseArchiveYearList;
                    // Categories without years add nothing.
                    if (archiveYears == null || !archiveYears.Any())
                        continue;

                    foreach (var archiveYear in archiveYears)
                    {
                        // List.Contains keeps the first-seen order. The cost grows with the square
                        // of the number of years, which is fine for short lists.
                        if (list.Contains(archiveYear))
                            continue;
                        list.Add(archiveYear);
                    }
                }

                return list;
            }

            // Null, not an empty list, when no archived category exists.
            return null;
        }

        /// <summary>
        /// Fetches the archive years from the server and deletes cached archived categories whose
        /// year is no longer listed. Returns the years, or null on no user or on a web error other
        /// than 403.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(CancellationToken cancellationToken)
        {
            // Null when no one is signed in.
            var user = _signedInUser.PersonalUser;
            if (user == null)
                return null;

            // キャッシュして返す
            try
            {
                // この人がアクセスできるアーカイブを取得する
                var courses = await _remoteClientService.TryListArchiveYearsAsync(
                    _signedInUser,
                    ListArchiveYearsRequestType.Auto,
                    cancellationToken
                ).ConfigureAwait(false);

                // この人が受講者として受講できるコース一覧（公開されている一般のコース）
                var years = courses.ListStudentArchiveYears(user).ToList();

                // リストをデータベースに格納
                await Task.Run(async delegate
                {
                    // One transaction for all deletes.
                    using (var connection = await _signedInUser.OpenSQLiteConnectionAsync())
                    {
                        connection.StartTransaction();
                        {
                            // 消えたアーカイブ年を削除する
                            var query = connection.Table<LocalCourseCategory>().Where(category => category.IsArchive == true && years.Contains(category.ArchiveYear) == false);
                            foreach (var category in query)
                            {
                                // Only the category rows are deleted; their subject and class rows
                                // stay.
                                connection.Delete(category);
                            }
                        }
                        connection.Commit();
                    }
                }).ConfigureAwait(false);

                // Checked after the deletes are committed, so a cancel here does not undo them.
                cancellationToken.ThrowIfCancellationRequested();

                return years;
            }
            catch (WebException ex)
            {
                // Errors without a response are plain failures.
                var response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    // 403 means the token has expired.
                    if (response.StatusCode == HttpStatusCode.Forbidden)
                        throw new SignedInTokenExpiredException(ex.Message, ex);
                }

                // Other web errors return null and delete nothing.
                return null;
            }
        }

        /// <summary>
        /// Thin pass-throughs to the remote service for the signed-in user. Errors are not
        /// translated here, unlike the course listings.
        /// </summary>
        public Task AttendCourseAsync(long remoteCourseId, int timeoutMinutes, CancellationToken cancellationToken)
        {
            return _remoteClientService.AttendCourseAsync(_signedInUser, remoteCourseId, timeoutMinutes, cancellationToken);
        }

        public Task AttendSelfStudyCourseAsync(int timeoutMinutes, CancellationToken cancellationToken)
        {
            return _remoteClientService.AttendSelfStudyCourseAsync(_signedInUser, timeoutMinutes, cancellationToken);
        }

        public Task EnterBackgroundAsync(CancellationToken cancellationToken)
        {
            return _remoteClientService.EnterBackgroundAsync(_signedInUser, cancellationToken);
        }

        public Task PingAsync(CancellationToken cancellationToken)
        {
            return _remoteClientService.PingAsync(_signedInUser, cancellationToken);
        }

        public Task<List<RemoteUserStatusInfo>> ListStudentStatusAsync(long courseId, CancellationToken cancellationToken)
        {
            return _remoteClientService.ListStudentStatusAsync(_signedInUser, courseId, cancellationToken);
        }

        /// <summary>
        /// Returns an empty list instead of calling the server when no one is signed in.
        /// </summary>
        public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync(long courseId, CancellationToken cancellationToken)
        {
            var user = _signedInUser.PersonalUser;
            if (user != null)
            {
                return await _remoteClientService.ListTeacherStatusAsync(_signedInUser, courseId, cancellationToken);
            }
            return new List<RemoteUserStatusInfo>();
        }

        public Task LockScreenAsync(long courseId, CancellationToken cancellationToken)
        {
            return _remoteClientService.LockScreenAsync(_signedInUser, courseId, cancellationToken);
        }

        public Task UnlockScreenAsync(long courseId, CancellationToken cancellationToken)
        {
            return _remoteClientService.UnlockScreenAsync(_signedInUser, courseId, cancellationToken);
        }

        public Task SetEnableTunnelAsync(long courseId, bool isEnabled, CancellationToken cancellationToken)
        {
            return _remoteClientService.SetEnableTunnelAsync(_signedInUser, courseId, isEnabled, cancellationToken);
        }

        public Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken) => PrepareMaterialBoxContentsAsync(folder, cancellationToken);

        public Task<MaterialBoxFolder> AddMaterialBoxSubfolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken) => AddMaterialBoxFolderAsync(toFolder, name, cancellationToken);

        public Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, CancellationToken cancellationToken)
        {
            return _remoteClientService.RenameMaterialBoxFolderAsync(_signedInUser, documentGroupId, name, cancellationToken);
        }

        public Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.MoveMaterialBoxFoldersAsync(_signedInUser, documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        public Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.CopyMaterialBoxFoldersAsync(_signedInUser, documentGroupIds, toDocumentGroupToken, cancellationToken);
        }

        public Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteMaterialBoxFoldersAsync(_signedInUser, documentGroupIds, cancellationToken);
        }

        public Task RenameMaterialBoxFileAsync(long documentId, string name, CancellationToken cancellationToken)
        {
            return _remoteClientService.RenameMaterialBoxFileAsync(_signedInUser, documentId, name, cancellationToken);
        }

        public Task MoveMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.MoveMaterialBoxFilesAsync(_signedInUser, documentIds, toDocumentGroupToken, cancellationToken);
        }

        public Task CopyMaterialBoxFilesAsync(IEnumerable<long> documentIds, string toDocumentGroupToken, CancellationToken cancellationToken)
        {
            return _remoteClientService.CopyMaterialBoxFilesAsync(_signedInUser, documentIds, toDocumentGroupToken, cancellationToken);
        }

        public Task DeleteMaterialBoxFileAsync(long documentId, CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteMaterialBoxFileAsync(_signedInUser, documentId, cancellationToken);
        }

        public Task DeleteMaterialBoxFilesAsync(IEnumerable<long> documentIds, CancellationToken cancellationToken)
        {
            return _remoteClientService.DeleteMaterialBoxFilesAsync(_signedInUser, documentIds, cancellationToken);
        }

        private Task EnsureLocalAssetAsync(SQLiteConnection connection, Asset asset, bool forceExtensionOverride) => RecordLocalAssetAsync(asset, connection, forceExtensionOverride);

        /// <summary>
        /// Returns an asset's local file, downloading it when needed. Downloads run one at a time
        /// under Cacheable.ExclusiveAccess. With downloadProgress the fetch reports progress and
        /// can be cancelled; without it the file comes from GetStorageFileAsync.
        /// </summary>
        public async Task<StorageFile> GetAssetFileAsync(Asset asset, CancellationToken cancellationToken, IProgress<AmountOfDataTransferred> downloadProgress)
        {
            // 同期が完了しているなら返す
            if (asset.IsLocal)
            {
                // Fast path without taking the lock.
                var storageFile = asset.StorageFile;
                Debug.Assert(storageFile != null, asset.DownloadUri != null ? asset.DownloadUri.AbsoluteUri : "");
                return (StorageFile)storageFile;
            }

            // プロパティ名でキーを割り当て : ファイル名よりもキー
            const string propertyName = "DocumentResolver.GetFileAsync";

            // 同時に同一ファイルをダウンロードしないように逐次実行
            await Cacheable.ExclusiveAccess.WaitAsync();
            try
            {
                // 同期が完了していたなら中断
                if (asset.IsLocal)
                {
                    var storageFile = asset.StorageFile;
                    Debug.Assert(storageFile != null, asset.DownloadUri != null ? asset.DownloadUri.AbsoluteUri : "");
                    return (StorageFile)storageFile;
                }

                // 再ダウンロードの期限切れ
                if (asset.IsExpired)
                {
                    // データベースを更新した状態で編集
                    using (var connection = _signedInUser.OpenConnection())
                    {
                        // Caching state is reset before the refresh, so EnsureLocalAssetAsync does
                        // not return early.
                        asset.InitializeCaching();
                        await EnsureLocalAssetAsync(connection, asset, false);
                    }
                    // Calls itself to serve the refreshed file through the normal path.
                    return await GetAssetFileAsync(asset, cancellationToken, downloadProgress);
                }

                // キャンセルを検査
                cancellationToken.ThrowIfCancellationRequested();

                // ダウンロードするように指示を受けているか
                if (downloadProgress != null)
                {
                    try
                    {
                        Trace.WriteLine(string.Concat("BeginOperationAsync for Download : ", propertyName, " (", cancellationToken.IsCancellationRequested, ")"));
                        // AsyncInfo.Run gives the fetch its own token, and the Register below
                        // cancels the fetch operation when that token fires.
                        return (StorageFile)await AsyncInfo.Run(async token =>
                            {
                                // Progress values are converted with
                                // AmountOfDataTransferred.GetAccurate.
                                var fetchOperation = asset.GetFetchOperation((c, i) => AmountOfDataTransferred.GetAccurate(c, i));
                                // useSynchronizationContext false: the cancel callback runs on
                                // whatever thread signals, not on the UI context.
                                using (token.Register(() => fetchOperation.Cancel(), useSynchronizationContext: false))
                                {
                                    fetchOperation.Progress += delegate(IAsyncOperationWithProgress<IStorageFile, Loi.Lib.Net.FetchProgress> operation, Loi.Lib.Net.FetchProgress args)
                                    {
                                        // Progress is forwarded without switching threads.
                                        downloadProgress.Report(args.AmountOfDataTransferred);
                                    };

                                    // キャンセルチェック
                                    Debug.Assert(token.IsCancellationRequested == false);

                                    // Awaiting the operation gives the file or throws when the
                                    // fetch is cancelled.
                                    var storageFile = await fetchOperation;

                                    // キャンセルチェック
                                    if (token.IsCancellationRequested)
                                        await storageFile.DeleteAsync();

                                    return storageFile;
                                }
                            }
                        );
                    }
                    finally
                    {
                        Trace.WriteLine(string.Concat("FinishOperationAsync for Download : ", propertyName, " (", cancellationToken.IsCancellationRequested, ")"));
                    }
                }
                else
                {
                    // Waits for deployment to finish before reading the file.
                    await ApplicationCompat.AfterDeployment;
                    return (StorageFile)await asset.GetStorageFileAsync();
                }
            }
            finally
            {
                // Released in finally, so an exception never keeps the lock held.
                Cacheable.ExclusiveAccess.Pulse();
            }
        }

        /// <summary>
        /// Loads a thumbnail of one frame in the given size, creating it when needed. A Big
        /// thumbnail is made by copying the Small file; a Small one is downloaded from the server.
        /// newExtension is not read.
        /// </summary>
        private async Task EnsureLocalAssetThumbnailAsync(SQLiteConnection connection, Asset asset, ThumbnailSize size, uint frameIndex, string newExtension)
        {
            try
            {
                // ロードして取り出すのはまだ
                await asset.LoadLocalAssetThumbnailAsync(size, frameIndex);
                // An already-loaded thumbnail ends the work here.
                return;
            }
            catch (NullReferenceException)
            {
            }

            // Big thumbnails are not downloaded; the Small file is copied in their place. This
            // needs a local Small thumbnail for the same frame.
            if (size == ThumbnailSize.Big)
            {
                var smallAsset = asset.GetLocalAssetThumbnail(ThumbnailSize.Small, frameIndex);
                var bigAsset = asset.GetLocalAssetThumbnail(ThumbnailSize.Big, frameIndex);
                {
                    // Long-path support is enabled for source and target before the copy.
                    await DravoNiaFile.EnableLongPath(smallAsset.StorageFile.Path);

                    // The extension is removed from the target path. Example: "x/big.png" becomes
                    // "x/big".
                    var destinationPath = Path.ChangeExtension(bigAsset.StorageFile.Path, null);
                    await DravoNiaFile.EnableLongPath(destinationPath);

                    // ReplaceExisting overwrites any earlier copy.
                    await FileIOCompat.TryCopyAsync(
                        smallAsset.StorageFile.Path,
                        _signedInUser.UserDirectory.Documents.Path,
                        destinationPath,
                        NameCollisionOption.ReplaceExisting
                    );
                    var storageFile = bigAsset.SetLocal(
                        await FileIOCompat.GetFileFromPathAsync(destinationPath)
                    );
                    // The asset's download URI is recorded as the source of the copied file.
                    bigAsset.SetLocal(storageFile, asset.DownloadUri);
                }
                // The row is written in its own transaction.
                connection.RunInTransaction(delegate
                {
                    // assumed attached
                    bigAsset.ForceUpdate(_signedInUser, connection);
                });

                // ロードして終了
                await bigAsset.LoadLocalAssetThumbnailAsync(size, frameIndex);
                return;
            }

            // generate remote
            var source = size == ThumbnailSize.Big ? asset.GetRemoteThumbnailBigUri(_signedInUser.UserDirectory.Network, frameIndex) : asset.GetRemoteThumbnailSmallUri(_signedInUser.UserDirectory.Network, frameIndex);
            // The target path is relative to the user's Documents folder.
            var destinationPath = Path.Combine(_signedInUser.UserDirectory.Documents.Path, await asset.GenerateLocalAssetThumbnailPathAsync(size, frameIndex));
            // Enables long-path support before writing.
            await DravoNiaFile.EnableLongPath(destinationPath);
            // Not cancellable once started; a 403 becomes token expiry.
            await RunDownloadAsync(async delegate
            {
                var storageFile = await FileIOCompat.TryDownloadAsync(source, destinationPath);
                // Debug-only null check.
                Debug.Assert(storageFile != null);

                // register
                var thisAsset = asset.GetLocalAssetThumbnail(size, frameIndex);
                // Base fields are reset before the new file is recorded.
                thisAsset.InitializeBase();
                thisAsset.SetLocal(storageFile, source);
                // The row is written in its own transaction.
                connection.RunInTransaction(delegate
                {
                    // assumed attached
                    thisAsset.ForceUpdate(_signedInUser, connection);
                });

                // ロードして終了
                await thisAsset.LoadLocalAssetThumbnailAsync(size, frameIndex);
                return;
            }, CancellationToken.None);
        }
    }
}
