/*
 * Builds the archive views of courses: a list of the course years on record, and course lists
 * grouped by year for a teacher, for a teacher within a school, and for a student. Each Try method
 * first awaits a course refresh with the flag true and returns null if the refresh reports
 * failure. Only after a successful refresh does it read the stored courses for the given year. The
 * year list reads directly from the local database without any refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using DravoNia;
using DravoNia.Foundation;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Services.Local;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        #region アーカイブ：履修中講座一覧

        #endregion

        #region アーカイブ：担当中講座一覧：

        /// <summary>
        ///     【アーカイブ用　講座グループコレクション】/// 非同期で講座を更新してから取得します。
        /// </summary>
        /// <param name="year">講座年度。</param>
        /// <param name="cancellationToken">キャンセル要求です。</param>
        /// <remarks>
        ///     講座名のソートで使用します。
        /// </remarks>
        /// <returns>
        ///     読込済みの講座を講座年度およびグループの種別で統合しましたインスタンスです。
        ///     再読込に失敗した場合は null となります。　
        /// </returns>
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> TryListUpdateArchiveCoursesForTeacherAsync(string year, CancellationToken cancellationToken)
        {
            // Refreshing first means the grouped list is built from freshly loaded data rather
            // than whatever was stored earlier.
            var updated = await TryUpdateCoursesForTeacherAsync(true,cancellationToken);

            // Null means the refresh failed, which is not the same as no courses, so callers must
            // check for null before treating the result as an empty list.
            if (!updated)
                return null;

            // The same lister serves the school path, which passes false here; apart from which
            // refresh runs first, that flag is the only difference between the two teacher
            // methods.
            var fetched = await ListArchiveCoursesForTeacherAsync(year, true, cancellationToken);

            return fetched;
        }


        /// <summary>
        ///     【アーカイブ用　講座グループコレクション】/// 学校で、講座を担当する教師であるかの確認をしてから、読込済みの講座一覧を講座年度およびグループの種別で統合取得します。
        /// </summary>
        /// <param name="year">講座年度。</param>
        /// <param name="cancellationToken">キャンセル要求です。</param>
        /// <remarks>
        ///     講座名のソートで使用します。
        /// </remarks>
        /// <returns>
        ///     読込済みの講座を講座年度およびグループの種別で統合しました。
        ///     学校：教師でない場合は null となります。　
        /// </returns>
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> TryListArchiveCoursesInSchoolAsync(string year, CancellationToken cancellationToken)
        {
            // 学校で担当する講座がなければ null を返します。
            var updated = await TryUpdateCoursesInSchoolAsync(true, cancellationToken);
            if (!updated)
                return null;

            // 学校で担当する講座です。
            var schoolGourpView = await ListArchiveCoursesForTeacherAsync(year, false, cancellationToken);

            return schoolGourpView;
        }

        #endregion

        #region アーカイブ：講座年度：セレクター

        /// <summary>
        ///     【アーカイブ用】講座年度コレクション
        /// </summary>
        /// <param name="cancellationToken">キャンセル要求です。</param>
        /// <returns>講座年度コレクションです。</returns>
        public async Task<IReadOnlyCollection<string>> ListArchiveCourseCreationYearsAsync(CancellationToken cancellationToken)
        {
            // The using block disposes the handle even if the query throws, and the query is
            // awaited inside it so it runs while the connection lock is held.
            using (var connectionHandle = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                // Years are read only for the signed-in user, and no refresh runs first, so the
                // list shows whatever earlier updates stored.
                var list = await connectionHandle.Connection.SelectYearsAsync(_signedInUser);

                return list;
            }
        }

        #endregion

        #region アーカイブ：利用開始日～利用終了日。

        /// <summary>
        ///     講座を更新してから、読込済みの講座を講座年度で統合して返します。
        /// </summary>
        /// <param name="year">講座年度</param>
        /// <param name="cancellationToken">キャンセル要求です。</param>
        /// <returns>講座を年度で統合したインスタンスです。更新に失敗した場合は null となります。</returns>
        public async Task<IReadOnlyCollection<LocalCourseGroupView>> TryListArchiveCourseForStudentAsync(string year, CancellationToken cancellationToken)
        {
            var updated = await TryUpdateCoursesForStudentAsync(true, cancellationToken);

            if (updated)
            {
                // The student path uses its own lister, which takes the year but no extra flag.
                var list = await ListArchiveCoursesForStudentAsync(year, cancellationToken);

                return list;
            }

            return null;
        }



        #endregion

    }
}
