/*
 * Creates a course on the remote service, stores the returned course category in the local
 * database inside one transaction, and then reads back a local view of the course for the
 * requested user group. Deleting a course is only forwarded to the remote service.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Sessions;
using Microsoft.Graphics.Canvas;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
 
namespace QuataTix.Services.Sessions {
	partial class UserContext {
		public async Task<LocalCourseView> CreateCourseAndGetViewAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken) {
			var courses = await this._remoteClientService.CreateCourseAsync(this._signedInUser, subject, userGroup, cancellationToken);
			return await this.CacheCoursesAndGetView(courses, userGroup, cancellationToken);
		}

		public async Task DeleteCourseAsync(long courseId, CancellationToken cancellationToken) {
			await this._remoteClientService.DeleteCourseAsync(this._signedInUser, courseId, cancellationToken);
		}

		async Task<LocalCourseView> CacheCoursesAndGetView(RemoteCourseCategory<RemoteSubject, RemoteUserGroup> courses, RemoteUserGroup userGroup, CancellationToken cancellationToken) {
			using (var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken)) {
				using (var transaction = await connection.BeginTransactionAsync()) {
					// The subject header is stored once, and its Key is reused for every course in
					// the category.
					var subjectResult = await this.EnsureLocalSubjectAsync(connection.Connection, courses.Header);
					foreach (var course in courses) {
						var userGroupResult = await this.EnsureLocalUserGroupAsync(connection.Connection, course.Header);
						// Each course brings its own user group header, so the group is looked up
						// per course before the course row is written with both keys.
						await this.EnsureLocalCourseAsync(connection.Connection, course, subjectResult.Key, userGroupResult.Key, CourseQueryTypes.IsOwn);
					}
					await transaction.CommitAsync();
				}
				// The category can hold courses for several user groups, and only the one whose
				// header GroupId matches the requested group is returned. If groups 3 and 5 come
				// back but group 7 was requested, First throws InvalidOperationException.
				var courseId = courses.Where(entry => entry.Header.GroupId == userGroup.GroupId).Select(entry => entry.CourseId).First();
				// The view is read after the commit but while the connection lock is still held.
				return await connection.Connection.GetCourseViewAsync(this._signedInUser, courseId);
			}
		}
	}
}
