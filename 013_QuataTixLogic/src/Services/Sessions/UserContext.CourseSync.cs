/*
 * Keeps a local database cache of the signed-in user's course list in step with the remote
 * service. The three sync entry points differ only in which remote listing call they make: the two
 * teacher variants and the student variant. Each then hands the fetched categories to
 * CacheOwnCoursesAsync. That method runs all cache updates inside one locked connection and one
 * transaction, committed only after every step has finished. It returns true when any step reports
 * a change, telling the caller whether to show the result.
 */
using DravoNia.Foundation;
using QuataTix.Logic.Extensions;
using QuataTix.Logic.Helpers;
using QuataTix.Logic.Models.Launcher;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Properties;
using QuataTix.Logic.Services.Local;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Sessions {
    /// <summary>
    /// ユーザーコンテキストを表すインタフェースを提供します。
    /// </summary>
    public sealed partial class UserContext
    : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {

        /// <summary>
        /// 指定された講師のユーザーに対して、コース情報 (管理対象) の更新を試行します。
        /// </summary>
        /// <param name="archive">アーカイブされているコースを取得するかどうか。</param>
        /// <param name="cancellationToken">操作をキャンセルするのに使用する <see cref="CancellationToken" />。</param>
        /// <returns>
        /// 結果の表示を行うかどうかを示す値を返す非同期処理。
        /// </returns>
        public async Task<bool> SyncOwnCoursesAsync(bool archive, CancellationToken cancellationToken)
        {
            // サーバーからコース情報を取得します。
            var userCourses = await _remoteClientService.TryListCoursesForTeacherAsync(_signedInUser, archive, cancellationToken);

            // 取得した情報をキャッシュします。
            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// 指定された講師のユーザーに対して、コース情報 (管理対象) の更新を行います。
        /// </summary>
        /// <param name="archive">アーカイブされているコースを取得するかどうか。</param>
        /// <param name="cancellationToken">操作をキャンセルするのに使用する <see cref="CancellationToken" />。</param>
        /// <returns>
        /// 結果の表示を行うかどうかを示す値を返す非同期処理。
        /// </returns>
        public async Task<bool> SyncOwnCoursesRequierdAsync(bool archive, CancellationToken cancellationToken)
        {
            // サーバーからコース情報を取得します。
            var userCourses = await _remoteClientService.ListCoursesForTeacherAsync(_signedInUser, archive, cancellationToken);

            // 取得した情報をキャッシュします。
            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// 指定されたユーザーに対して、コース情報のキャッシュを行います。
        /// </summary>
        /// <param name="archive">アーカイブされているコースを取得するかどうか。</param>
        /// <param name="userCourses">管理するコースの情報。</param>
        /// <param name="cancellationToken">操作をキャンセルするのに使用する <see cref="CancellationToken" />。</param>
        /// <returns>
        /// 結果の表示を行うかどうかを示す値を返す非同期処理。
        /// </returns>
        public async Task<bool> CacheOwnCoursesAsync(bool archive
            , IEnumerable<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>> userCourses
            , CancellationToken cancellationToken)
        {
            // The result stays false unless a later step reports a change, so a run with nothing
            // to update tells the caller not to show anything.
            bool result = false;

            // A null list skips the database entirely, leaving the cache as it was, and returns
            // false. An empty but non-null list still runs every step below.
            if (userCourses != null) {

                // データベース接続からトランザクションを開始。
                using (var connection = await _localDatabaseService.LockConnectionAsync(cancellationToken))
                using (var db = await connection.BeginTransactionAsync()) {

                    // クエリー用フラグを作成。
                    var queryFlags = CourseQueryTypes.IsOwn;
                    // The flags scope the marking and clearing steps below. For example, archive =
                    // false gives IsOwn alone, while archive = true gives IsOwn | IsArchive, so
                    // only the matching set of cached courses is touched.
                    if (archive) {
                        // This flag is added to IsOwn rather than replacing it, so archived
                        // listings are still treated as the user's own courses.
                        queryFlags |= CourseQueryTypes.IsArchive;
                    }

                    // サーバー上にある情報のデータベースのキャッシュ
                    await connection.Connection.SetMissingToCoursesAsync(this._signedInUser, queryFlags);
                    // The flags are marked on the cached courses first, and only then are the
                    // fetched courses synchronized. The clear step that follows depends on this
                    // order to tell which entries the fetched list did not match.
                    if (await SynchronizeCourseCacheAsync(connection.Connection, userCourses, queryFlags)) {
                        // A true result from synchronization counts as a change, even if the clear
                        // and delete steps then find nothing to do.
                        result = true;
                    }

                    // サーバー上で削除された情報のデータベースからの削除
                    if ((await connection.Connection.ClearCoursesAsync(this._signedInUser, queryFlags)) > 0) {
                        // Any positive removal count counts as a change. For example, if
                        // synchronization returned false but two courses were cleared here, the
                        // method still returns true.
                        result = true;
                    }

                    // どこにも一致しなかったものをデータベースから削除
                    if (await connection.Connection.DeleteUnknownCoursesAsync(this._signedInUser)) {
                        // Unlike the earlier steps, this one receives only the user and not the
                        // query flags.
                        result = true;
                    }

                    // 欠落フラグのクリア
                    await connection.Connection.ClearCourseMissingAsync(this._signedInUser);

                    // コミット
                    await db.CommitAsync();
                }
            }

            // Returns true if at least one of the synchronize, clear or delete steps reported a
            // change, and false otherwise.
            return result;
        }

        /// <summary>
        /// 指定された受講者のユーザーに対して、コース情報 (管理対象) の更新を試行します。
        /// </summary>
        /// <param name="archive">アーカイブされているコースを取得するかどうか。</param>
        /// <param name="cancellationToken">操作をキャンセルするのに使用する <see cref="CancellationToken" />。</param>
        /// <returns>
        /// 結果の表示を行うかどうかを示す値を返す非同期処理。
        /// </returns>
        public async Task<bool> SyncOtherCoursesAsync(bool archive, CancellationToken cancellationToken)
        {
            // サーバーからコース情報を取得
            var userCourses = await _remoteClientService.TryListCoursesForStudentAsync(_signedInUser, archive, cancellationToken);

            // 取得した情報をキャッシュ
            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }
    }
}
