/*
 * Creates or joins courses on the remote service, then mirrors the result into the local database
 * and returns a view of one course. Each public method gets back a course category from the remote
 * client service, made of a subject header and a series of courses that each carry a user group
 * header. It then hands that category to CacheCoursesAndGetView. That helper writes the subject,
 * groups and courses in one transaction and, after commit, reads the view of the course whose
 * group matches the caller's userGroup.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using DravoNia.Foundation;
using QuataTix.Logic.Images;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Invariant;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Remote.Invariant;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Sessions;
using Faye;

namespace QuataTix.Logic.Services.Sessions
{
    /// <summary>
    /// ユーザーセッションのロジックを格納するクラスです。
    /// </summary>
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {

        /// <summary>
        /// 新しく、一つのグループ（コースカテゴリ）と、そのコースカテゴリ内の複数の科目をローカルデータベースへ格納して、UI が利用するためのビューを返します。
        /// 戻り値の LocalCourseView は、指定した科目に対応するコースや、ユーザーグループ名（コースグループ名）を格納します。
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="userGroup"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalCourseView> CreateCourseAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            // The remote call receives the signed-in user, subject and userGroup; its returned
            // category, not the inputs, drives what is cached.
            var courses = await this._remoteClientService.CreateCourseAsync(this._signedInUser, subject, userGroup, cancellationToken);
            return await CacheCoursesAndGetView(courses, userGroup, cancellationToken);
        }

        /// <summary>
        /// 新しく、コースカテゴリを作成し、そのフォルダにコースを作成します。コースは、科目を指定しますが、科目が存在しない場合は、科目も新規に作成します。
        /// 戻り値の LocalCourseView は、指定した科目に対応するコースや、ユーザーグループ名（コースグループ名）を格納します。
        /// </summary>
        /// <param name="subjectName"></param>
        /// <param name="userGroup"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalCourseView> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            // The subject is given only by name here, so the subject written locally comes from
            // the header the remote service returns.
            var courses = await this._remoteClientService.CreateSubjectAndCourseAsync(this._signedInUser, subjectName, userGroup, cancellationToken);
            return await CacheCoursesAndGetView(courses, userGroup, cancellationToken);
        }

        /// <summary>
        /// 他のグループで公開しているコースを、科目に参加する形式で、自身のアカウントにコピーを行います。
        /// 戻り値の LocalCourseView は、指定した科目に対応するコースや、ユーザーグループ名（コースグループ名）を格納します。
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="userGroup"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            // userGroup is not sent to the remote service here; it is only used afterwards to pick
            // which returned course becomes the view.
            var courses = await this._remoteClientService.JoinSubjectAsync(this._signedInUser, subject, cancellationToken);
            return await CacheCoursesAndGetView(courses, userGroup, cancellationToken);
        }

        /// <summary>
        /// ローカルデータベースへこれらの情報を格納します。
        /// </summary>
        async Task<LocalCourseView> CacheCoursesAndGetView(RemoteCourseCategory<RemoteSubject, RemoteUserGroup> courses, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
            // The locked connection is held for the whole method, so the view read after commit
            // still runs under the same lock.
            using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
            using (var t = await connection.BeginTransactionAsync())
            {
                // The subject's local key is fetched once and reused, so every course in the
                // category links to this one subject row.
                var sp = await this.EnsureLocalSubjectAsync(connection.Connection, courses.Header);
                foreach (var course in courses)
                {
                    // Each course's own group header is stored, so one call can write several
                    // groups.
                    var gp = await this.EnsureLocalUserGroupAsync(connection.Connection, course.Header);
                    // Every cached course is tagged IsOwn, whichever of the three public methods
                    // produced it.
                    await this.EnsureLocalCourseAsync(connection.Connection, course, sp.Key, gp.Key, CourseQueryTypes.IsOwn);
                }
                await t.CommitAsync();
                // First throws InvalidOperationException when no course's GroupId matches
                // userGroup. Because this runs after commit, the cached rows stay in the database
                // even then.
                var courseGroupId = courses.First(course => course.Header.GroupId == userGroup.GroupId).CourseId;
                var result = await connection.Connection.GetCourseViewAsync(this._signedInUser, courseGroupId);                
                return result;
            }
        }

    }
}
