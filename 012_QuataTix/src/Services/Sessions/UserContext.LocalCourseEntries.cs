/*
 * Mirrors remote course listings into local SQLite rows that are scoped to the signed-in user's
 * server URI and user id. The two EnsureLocalCourseCategoriesAsync overloads walk categories
 * headed by either a subject or a group. For each category they ensure the header's row, then for
 * each course the other side's row, and then the course row that links the two. Every ensure step
 * reports whether it inserted or changed something, and those flags are ORed together. The subject
 * and group must be ensured before the course, because the course stores their LocalIds.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using SQLite;

#endregion

namespace QuataTix.Services.Sessions
{
    #region User Context Implementation

    /// <summary>
    /// ユーザー状態管理の実装クラス
    /// </summary>
    public sealed partial class UserContext : IUserContext
    {
        #region "専用"メソッド群

        /// <summary>
        /// リモートのグループに対応するローカルのデータベースレコードを初期化する (自身からの)
        /// </summary>
        /// <param name="connection">使用するデータベース接続</param>
        /// <param name="remoteUserGroup">リモートのグループ情報</param>
        /// <returns>ローカルのデータベースレコードと、有意な変化があったか (insert/update)</returns>
        private async Task<KeyValuePair<LocalUserGroup, bool>> EnsureLocalUserGroupAsync(
            SQLiteConnection connection,
            RemoteUserGroup remoteUserGroup)
        {
            // A row is matched on remote id, server URI and user id together, so the same remote
            // group seen under another server or user gets its own local row; a null result means
            // no match.
            var local = await connection.FindAsync<LocalUserGroup>(entry =>
                entry.RemoteId == remoteUserGroup.GroupId &&
                entry.ServerUri == this._signedInUser.ServerInformation.UriString &&
                entry.UserSerial == this._signedInUser.PersonalUser.Id);
            if (local == null)
            {
                // The fresh Guid becomes the LocalId that course rows reference through
                // LocalUserGroupId.
                local = new LocalUserGroup
                {
                    LocalId = Guid.NewGuid(),
                    RemoteId = remoteUserGroup.GroupId,
                    Name = remoteUserGroup.GroupName,
                    ServerUri = this._signedInUser.ServerInformation.UriString,
                    UserSerial = this._signedInUser.PersonalUser.Id,
                };

                await connection.InsertAsync(local);
                // An insert always counts as a significant change.
                return new KeyValuePair<LocalUserGroup, bool>(local, true);
            }
            else if (
                local.Name != remoteUserGroup.GroupName)
            {
                local.Name = remoteUserGroup.GroupName;

                await connection.UpdateAsync(local);
                return new KeyValuePair<LocalUserGroup, bool>(local, true);

            }

            // No write happens on this path, and the pair reports false.
            return new KeyValuePair<LocalUserGroup, bool>(local, false);
        }

        /// <summary>
        /// リモートのコースに対応するローカルのデータベースレコードを初期化する (自身からの)
        /// </summary>
        /// <param name="connection">使用するデータベース接続</param>
        /// <param name="remoteCourse">リモートのコース情報</param>
        /// <param name="localSubject">データベースレコードが特定されている科目</param>
        /// <param name="localUserGroup">データベースレコードが特定されているグループ</param>
        /// <param name="queryTypes">補足クエリ情報</param>
        /// <returns>ローカルのデータベースレコードに有意な変化があったか (insert/update)</returns>
        private async Task<bool> EnsureLocalCourseAsync(
            SQLiteConnection connection,
            IRemoteCourse remoteCourse,
            LocalSubject localSubject,
            LocalUserGroup localUserGroup,
            CourseQueryTypes queryTypes)
        {
            // The query flags are split into three booleans, which seed a new row or are merged
            // into an existing one below.
            var isOwn = queryTypes.HasFlag(CourseQueryTypes.IsOwn);
            var inSchool = queryTypes.HasFlag(CourseQueryTypes.InSchool);
            var isArchive = queryTypes.HasFlag(CourseQueryTypes.IsArchive);

            // This uses the same composite key as the group lookup: remote course id plus server
            // URI plus user id.
            var local = await connection.FindAsync<LocalCourse>(entry =>
                entry.RemoteId == remoteCourse.CourseId &&
                entry.ServerUri == this._signedInUser.ServerInformation.UriString &&
                entry.UserSerial == this._signedInUser.PersonalUser.Id);
            if (local == null)
            {
                // A new row takes the current flags as given and links to the already-ensured
                // subject and group rows by their LocalIds.
                local = new LocalCourse
                {
                    LocalId = Guid.NewGuid(),
                    RemoteId = remoteCourse.CourseId,
                    LocalUserGroupId = localUserGroup.LocalId,
                    LocalSubjectId = localSubject.LocalId,
                    ServerUri = this._signedInUser.ServerInformation.UriString,
                    UserSerial = this._signedInUser.PersonalUser.Id,
                    CreatedAt = remoteCourse.CreatedAt.UtcDateTime,
                    IsOwn = isOwn,
                    InSchool = inSchool,
                    IsArchive = isArchive,
                };

                await connection.InsertAsync(local);
                return true;
            }
            else
            {
                // This tracks only the changes reported to the caller; the row is written below
                // whether or not it is set.
                var modified = false;

                // If the remote side now files the course under a different group or subject, the
                // row is relinked to it.
                if (local.LocalUserGroupId != localUserGroup.LocalId)
                {
                    local.LocalUserGroupId = localUserGroup.LocalId;
                    modified = true;
                }

                if (local.LocalSubjectId != localSubject.LocalId)
                {
                    local.LocalSubjectId = localSubject.LocalId;
                    modified = true;
                }

                // CreatedAt is kept in UTC, so the remote offset value is compared after
                // conversion.
                if (local.CreatedAt != remoteCourse.CreatedAt.UtcDateTime)
                {
                    local.CreatedAt = remoteCourse.CreatedAt.UtcDateTime;
                    modified = true;
                }

                // IsOwn and InSchool are only ever raised here, never cleared. For example, a
                // stored row with IsOwn true that is queried with only InSchool keeps IsOwn true
                // and gains InSchool true.
                if (local.IsOwn == false && isOwn)
                {
                    local.IsOwn = true;
                    modified = true;
                }

                if (local.InSchool == false && inSchool)
                {
                    local.InSchool = true;
                    modified = true;
                }

                // Unlike the two flags above, IsArchive follows the current query both ways, so
                // true can turn back to false.
                if (local.IsArchive != isArchive)
                {
                    local.IsArchive = isArchive;
                    modified = true;
                }

                // Any course found again is marked present, but this does not count toward the
                // returned change flag.
                local.IsMissing = false;

                // The update runs on every match so that the IsMissing reset is saved, even when
                // modified stays false.
                await connection.UpdateAsync(local);

                return modified;
            }
        }

        /// <summary>
        /// リモートの科目とグループ(を含むコースコレクション)に対応するローカルのデータベースレコードを初期化する (自身からの)
        /// </summary>
        /// <param name="connection">使用するデータベース接続</param>
        /// <param name="remoteCourseCategories">リモートの科目とグループ(を含むコースコレクション)情報</param>
        /// <param name="queryTypes">補足クエリ履歴</param>
        /// <returns>ローカルのデータベースレコードに有意な変化があったか (insert/update)</returns>
        private async Task<bool> EnsureLocalCourseCategoriesAsync(
            SQLiteConnection connection,
            IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> remoteCourseCategories,
            CourseQueryTypes queryTypes)
        {
            // This becomes true if any subject, group or course step inserts or changes a row; an
            // empty sequence yields false.
            var result = false;
            foreach (var remoteCourseCategory in remoteCourseCategories)
            {
                // The subject header is ensured once per category, and its row is shared by every
                // course in that category.
                var localSubjectPair = await EnsureLocalSubjectAsync(connection, remoteCourseCategory.Header);
                var localSubject = localSubjectPair.Key;
                if (localSubjectPair.Value) result = true;

                foreach (var remoteCourse in remoteCourseCategory)
                {
                    // Each course carries its group as its own header, so the group is ensured
                    // once per course.
                    var localUserGroupPair = await EnsureLocalUserGroupAsync(connection, remoteCourse.Header);
                    var localUserGroup = localUserGroupPair.Key;
                    if (localUserGroupPair.Value) result = true;

                    // The course step runs last because it needs the LocalIds of both the subject
                    // and group rows.
                    if (await EnsureLocalCourseAsync(connection, remoteCourse, localSubject, localUserGroup, queryTypes))
                        result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// リモートの科目とグループ(を含むコースコレクション)に対応するローカルのデータベースレコードを初期化する (自身からの)
        /// </summary>
        /// <param name="connection">使用するデータベース接続</param>
        /// <param name="remoteCourseCategories">リモートの科目とグループ(を含むコースコレクション)情報</param>
        /// <param name="queryTypes">補足クエリ履歴</param>
        /// <returns>ローカルのデータベースレコードに有意な変化があったか (insert/update)</returns>
        private async Task<bool> EnsureLocalCourseCategoriesAsync(
            SQLiteConnection connection,
            IEnumerable<RemoteCourseCategory<RemoteUserGroup, RemoteSubject>> remoteCourseCategories,
            CourseQueryTypes queryTypes)
        {
            // This is the mirror of the overload above, with the group as the category header and
            // the subject per course.
            var result = false;
            foreach (var remoteCourseCategory in remoteCourseCategories)
            {
                var localUserGroupPair = await EnsureLocalUserGroupAsync(connection, remoteCourseCategory.Header);
                var localUserGroup = localUserGroupPair.Key;
                if (localUserGroupPair.Value) result = true;

                foreach (var remoteCourse in remoteCourseCategory)
                {
                    // The subject is ensured per course here, so the same subject may be looked up
                    // repeatedly across categories.
                    var localSubjectPair = await EnsureLocalSubjectAsync(connection, remoteCourse.Header);
                    var localSubject = localSubjectPair.Key;
                    if (localSubjectPair.Value) result = true;

                    // The course step receives the subject and group in the same argument order as
                    // the other overload, whatever the nesting.
                    if (await EnsureLocalCourseAsync(connection, remoteCourse, localSubject, localUserGroup, queryTypes))
                        result = true;
                }
            }

            return result;
        }

        #endregion
    }

    #endregion
}
