/*
 * Caches the signed-in user's courses and material box in the local database and answers course
 * and material-box requests from that cache, calling the remote client service to fetch data or to
 * act on the server. Course listing is split by role: Role.Teacher goes through the teacher
 * helpers, and any other role goes through the student helpers or is refused. Each
 * "TryUpdateAndList" path first refreshes the cache and then reads it back through the plain list
 * helpers, and the archive variants add a year filter. Both the course refresh and the
 * material-box load read a stored major/minor/revision record for the tenant id divided by 10 and
 * rebuild their tables when their built-in version is newer. Schema upgrade runs first when
 * Database.Version is below 12.
 */
using System.Linq;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Materials;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Remote;

namespace QuataTix.Logic.Services.Sessions {
	public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher {
		/// <summary>
		/// Rebuilds the local course tables when the stored version record is older than 2.3.0, and
		/// returns true only if the rebuild branch ran and the completed-group query returned a
		/// non-null sequence. When the record is already current it returns false, and the callers
		/// below turn that into an exception.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> UpdateCoursesForTeacherAsync(bool archive, System.Threading.CancellationToken cancellationToken) {
			var groups = default(System.Collections.Generic.IEnumerable<long>);
			// An offline or limited connection throws UnauthorizedAccessException before any
			// database work, so callers that skip their own network check surface this exception
			// type.
			if (this._remoteClientService.NetworkAccessKind != NetworkAvailabilityKind.Online) {
				throw new System.UnauthorizedAccessException();
			}
			var majorVersion = 2;
			var minorVersion = 3;
			var revision = 0;
			var removed = false;
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			// The upgrade is recorded in removed so that the asset-reference table is also emptied
			// later, but only if the rebuild branch runs in this same call.
			if (data.Version < 12) {
				await data.UpgradeTableSchemaAsync(cancellationToken);
				removed = true;
			}
			// Integer division drops the last digit, so a TenantId of 1234 gives 123. Every cache
			// query in this file is keyed on this same value.
			var century = user.TenantId/10L;
			var groupVersion = await data.GetGroupVersionByYearAsync(century, cancellationToken);
			// Stored versions are compared field by field against 2.3.0. A missing major version,
			// or a stored 2.2.x, triggers the rebuild. A stored 2.3.0 matches unless its Revision
			// is null and this is not an archive refresh, so archive calls never rebuild just
			// because the revision is missing. A stored 3.0.0 skips the rebuild.
			if ((groupVersion.MajorVersion==default(int?))||(majorVersion>groupVersion.MajorVersion.Value )||((majorVersion==groupVersion.MajorVersion.Value )&&(minorVersion>groupVersion.MinorVersion.Value ))||((majorVersion==groupVersion.MajorVersion.Value )&&(minorVersion==groupVersion.MinorVersion.Value )&&(revision > groupVersion.Revision.GetValueOrDefault(-1)))||((groupVersion.Revision==default(int?))&&!archive)) {
				var data2 = await data.ListCompletedCourseGroupIdsByYearAsync(century, cancellationToken);
				groups=(data2);
				await data.TruncateTableAsync<QuataTix.Logic.Models.DataBase.Tables.LocalGroup>(cancellationToken);
				await data.TruncateTableAsync<QuataTix.Logic.Models.DataBase.Tables.LocalCourse>(cancellationToken);
				await data.TruncateTableAsync<QuataTix.Logic.Models.DataBase.Tables.LocalSubject>(cancellationToken);
				await data.TruncateTableAsync<QuataTix.Logic.Models.DataBase.Tables.LocalRepertoire>(cancellationToken);
				// Asset references are cleared only after a schema upgrade in this call, so
				// existing asset rows survive a normal version bump.
				if (removed) {
					await data.TruncateTableAsync<QuataTix.Logic.Models.DataBase.Tables.LocalAssetReference>(cancellationToken);
				}
				// The new record stamps 2.3.0, so the next call with the same century sees a
				// current version and skips the rebuild.
				await data.InsertOrReplaceAsync(new QuataTix.Logic.Models.DataBase.Tables.LocalGroupVersion
				{
					TenantCentury=century,
					MajorVersion=majorVersion,
					MinorVersion=minorVersion,
					Revision=revision,
				}, cancellationToken);
			}
			// Only the nullness of the completed-group query result is used. An empty but non-null
			// sequence still counts as success.
			return groups!=default(System.Collections.Generic.IEnumerable<long>);
		}
		/// <summary>
		/// Stores teacher course categories together with their child rows, then links each course
		/// to the user and its group. In archive mode only the child-row insert is done, and its
		/// non-null result decides the return value.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> CacheOwnCoursesAsync(bool archive, System.Collections.Generic.IEnumerable<QuataTix.Logic.Models.Remote.RemoteCourseCategory<QuataTix.Logic.Models.Remote.RemoteSubject, QuataTix.Logic.Models.Remote.RemoteUserGroup>> userCourses, System.Threading.CancellationToken cancellationToken) {
			var data = this.Database;
			var user = this._signedInUser.PersonalUser;
			// Child rows are written before the link rows. The overload below uses the opposite
			// order.
			var data2 = await data.InsertOrReplaceRangeWithMultiChildrenAsync(userCourses, cancellationToken);
			// Archive mode returns before any link rows or version stamps are written.
			if (archive) {
				return (bool)(data2 != null);
			} else {
				var data3 = await data.InsertOrReplaceRangeAsync(from course in userCourses select new QuataTix.Logic.Models.DataBase.Tables.LocalCourseGroup
				{
					CourseId=course.CourseId,
					UserId=user.UserId,
					GroupId=course.UserGroupId,
				}, cancellationToken);
				// Both inserts must return a non-null set before the version record is updated to
				// the same 2.3.0 that UpdateCoursesForTeacherAsync checks against. If either is
				// null the method returns false and leaves the version untouched.
				if (data2!=default(System.Collections.Generic.ISet<long>)) {
					if (data3!=default(System.Collections.Generic.ISet<long>)) {
						var data4 = archive ? user.TenantId/10L : user.TenantId/10L;
						await data.UpdateGroupVersionIfExistsAsync(data4, 2, 3, 0, cancellationToken);
						return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Downloads the student's course list and caches it with one link row per course. Unlike
		/// the teacher refresh, being offline yields false instead of an exception, and the archive
		/// flag does not change any step.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> TryUpdateCoursesForStudentAsync(bool archive, System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			// Returning false here makes the public student paths fail with their own exception
			// rather than UnauthorizedAccessException.
			if ((this._remoteClientService.NetworkAccessKind!=NetworkAvailabilityKind.Online)) {
				return false;
			}
			var data = await this._remoteClientService.ListCoursesForStudentAsync(this._signedInUser, cancellationToken);
			var data2 = this.Database;
			var data3 = await data2.InsertOrReplaceAsync(data, cancellationToken);
			// Student links carry a null GroupId because the remote student list is stored per
			// course, not per group.
			var data4 = await data2.InsertOrReplaceRangeAsync(from course in data select new QuataTix.Logic.Models.DataBase.Tables.LocalCourseGroup
			{
				CourseId=course.Id,
				UserId=user.UserId,
				GroupId=default(long?),
			}, cancellationToken);
			// The version update runs only when both inserts report a non-null set;
			// UpdateGroupVersionIfExistsAsync is expected to leave the record alone when none
			// exists.
			if (data3!=default(System.Collections.Generic.ISet<long>)) {
				if (data4!=default(System.Collections.Generic.ISet<long>)) {
					var century = user.TenantId/10L;
					await data2.UpdateGroupVersionIfExistsAsync(century, 2, 3, 0, cancellationToken);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same steps as the overload above for categories whose type arguments are in the other
		/// order, except that link rows are inserted first. In archive mode only those link rows
		/// are written, and their result decides the return value.
		/// </summary>
		private async System.Threading.Tasks.Task<bool> CacheOwnCoursesAsync(bool archive, System.Collections.Generic.IEnumerable<QuataTix.Logic.Models.Remote.RemoteCourseCategory<QuataTix.Logic.Models.Remote.RemoteUserGroup, QuataTix.Logic.Models.Remote.RemoteSubject>> userCourses, System.Threading.CancellationToken cancellationToken) {
			var data = this.Database;
			var user = this._signedInUser.PersonalUser;
			var data2 = await data.InsertOrReplaceRangeAsync(from course in userCourses select new QuataTix.Logic.Models.DataBase.Tables.LocalCourseGroup
			{
				CourseId=course.CourseId,
				UserId=user.UserId,
				GroupId=course.UserGroupId,
			}, cancellationToken);
			// In archive mode the category children are never inserted, so only the link rows
			// reach the database.
			if (archive) {
				return (bool)(data2 != null);
			} else {
				var data3 = await data.InsertOrReplaceRangeWithMultiChildrenAsync(userCourses, cancellationToken);
				if (data2!=default(System.Collections.Generic.ISet<long>)) {
					if (data3!=default(System.Collections.Generic.ISet<long>)) {
						var data4 = archive ? user.TenantId/10L : user.TenantId/10L;
						await data.UpdateGroupVersionIfExistsAsync(data4, 2, 3, 0, cancellationToken);
						return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// Reads the cached teacher course view for the user and century. isOwn selects the user's
		/// own courses or other teachers' courses, and the filtering is done by the database query.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListCoursesForTeacherAsync(bool isOwn, System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			var courses = default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>);
			// MinValue and MaxValue make the time window unbounded, so every cached start time
			// qualifies.
			var data2 = await data.ListCoursesGroupViewByUserIdAndCenturyAsync(user.UserId, user.TenantId/10L, System.DateTimeOffset.MinValue, System.DateTimeOffset.MaxValue, isOwn, cancellationToken);
			courses=(data2);
			// A null result is treated as a broken cache and becomes InvalidOperationException. An
			// empty collection is returned as is.
			if (courses==default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>)) {
				throw new System.InvalidOperationException();
			}
			return courses;
		}
		/// <summary>
		/// No network check is made here. Offline, UpdateCoursesForTeacherAsync throws
		/// UnauthorizedAccessException; online with a current cache, it returns false and this
		/// method throws InvalidOperationException.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListOwnCoursesForTeacherAsync(System.Threading.CancellationToken cancellationToken) {
			if (await this.UpdateCoursesForTeacherAsync(archive:false, cancellationToken)) {
				return await this.ListCoursesForTeacherAsync(isOwn:true, cancellationToken);
			} else {
				throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// The explicit online check means an offline call throws InvalidOperationException here,
		/// not the UnauthorizedAccessException of the own-courses path.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListOtherCoursesForTeacherAsync(System.Threading.CancellationToken cancellationToken) {
			if ((this._remoteClientService.NetworkAccessKind==NetworkAvailabilityKind.Online)&&(await this.UpdateCoursesForTeacherAsync(archive:false, cancellationToken))) {
				return await this.ListCoursesForTeacherAsync(isOwn:false, cancellationToken);
			} else {
				throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// Student counterpart of ListCoursesForTeacherAsync: an unbounded time window, and a null
		/// result becomes InvalidOperationException.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListCoursesForStudentAsync(System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			var courses = default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>);
			var data2 = await data.ListStudentAttendingCourseGroupViewByUserIdAndCenturyAsync(user.UserId, user.TenantId/10L, System.DateTimeOffset.MinValue, System.DateTimeOffset.MaxValue, cancellationToken);
			courses=(data2);
			if (courses==default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>)) {
				throw new System.InvalidOperationException();
			}
			return courses;
		}
		/// <summary>
		/// Offline, or a refresh that reports failure, both end in InvalidOperationException.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListOwnCoursesForStudentAsync(System.Threading.CancellationToken cancellationToken) {
			if ((this._remoteClientService.NetworkAccessKind==NetworkAvailabilityKind.Online)&&(await this.TryUpdateCoursesForStudentAsync(archive:false, cancellationToken))) {
				return await this.ListCoursesForStudentAsync(cancellationToken);
			} else {
				throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// Reads only the local cache, with no network use. Every role other than Role.Teacher is
		/// served as a student.
		/// </summary>
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListOwnCoursesAsync(System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.ListCoursesForTeacherAsync(isOwn:true, cancellationToken);
			} else {
				return this.ListCoursesForStudentAsync(cancellationToken);
			}
		}
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListOwnCoursesAsync(System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.TryUpdateAndListOwnCoursesForTeacherAsync(cancellationToken);
			} else {
				return this.TryUpdateAndListOwnCoursesForStudentAsync(cancellationToken);
			}
		}
		/// <summary>
		/// These role dispatchers are not async methods, so a non-teacher gets
		/// UnauthorizedAccessException thrown at call time, not from the returned task.
		/// </summary>
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListOtherCoursesAsync(System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.ListCoursesForTeacherAsync(isOwn:false, cancellationToken);
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListOtherCoursesAsync(System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.TryUpdateAndListOtherCoursesForTeacherAsync(cancellationToken);
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		/// <summary>
		/// Same database query as ListCoursesForTeacherAsync, then keeps the rows whose StartTime
		/// formatted with "yyyy" equals year. The comparison is an exact string match, so year must
		/// be a plain four-digit string.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListArchiveCoursesForTeacherAsync(string year, bool isOwn, System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			var courses = default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>);
			var data2 = await data.ListCoursesGroupViewByUserIdAndCenturyAsync(user.UserId, user.TenantId/10L, System.DateTimeOffset.MinValue, System.DateTimeOffset.MaxValue, isOwn, cancellationToken);
			courses=(data2);
			if (courses!=default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>)) {
				// ToArray fixes the filtered result so the returned collection is not re-evaluated
				// against courses.
				return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(courses,c=>c.StartTime.ToString("yyyy")==year));
			} else {
				throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// Archive refreshes pass archive:true, so a missing stored revision alone does not force a
		/// rebuild. Any false result from the refresh becomes UnauthorizedAccessException, unlike
		/// the InvalidOperationException of the non-archive path.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesForTeacherAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if (await this.UpdateCoursesForTeacherAsync(archive:true, cancellationToken)) {
				return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(await this.ListCoursesForTeacherAsync(isOwn:true, cancellationToken),c=>c.StartTime.ToString("yyyy")==year));
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		/// <summary>
		/// Same as the own-courses archive path, but it checks the network first and lists other
		/// teachers' courses.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesForTeacherAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if ((this._remoteClientService.NetworkAccessKind==NetworkAvailabilityKind.Online)&&(await this.UpdateCoursesForTeacherAsync(archive:true, cancellationToken))) {
				return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(await this.ListCoursesForTeacherAsync(isOwn:false, cancellationToken),c=>c.StartTime.ToString("yyyy")==year));
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		/// <summary>
		/// Student archive read: the full cached attendance view filtered to start times whose
		/// four-digit year string equals year.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListArchiveCoursesForStudentAsync(string year, System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			var courses = default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>);
			var data2 = await data.ListStudentAttendingCourseGroupViewByUserIdAndCenturyAsync(user.UserId, user.TenantId/10L, System.DateTimeOffset.MinValue, System.DateTimeOffset.MaxValue, cancellationToken);
			courses=(data2);
			if (courses!=default(System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>)) {
				return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(courses,c=>c.StartTime.ToString("yyyy")==year));
			} else {
				throw new System.InvalidOperationException();
			}
		}
		/// <summary>
		/// Goes offline-safe through TryUpdateCoursesForStudentAsync, but any failure, including
		/// being offline, becomes UnauthorizedAccessException.
		/// </summary>
		private async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesForStudentAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if ((this._remoteClientService.NetworkAccessKind==NetworkAvailabilityKind.Online)&&(await this.TryUpdateCoursesForStudentAsync(archive:true, cancellationToken))) {
				return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(await this.ListCoursesForStudentAsync(cancellationToken),c=>c.StartTime.ToString("yyyy")==year));
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		/// <summary>
		/// Like the non-archive dispatchers, these select the teacher or student helper
		/// synchronously; only the teacher helpers distinguish own from other courses.
		/// </summary>
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListArchiveOwnCoursesAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.ListArchiveCoursesForTeacherAsync(year, isOwn:true, cancellationToken);
			} else {
				return this.ListArchiveCoursesForStudentAsync(year, cancellationToken);
			}
		}
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListArchiveOwnCoursesAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.TryUpdateAndListArchiveOwnCoursesForTeacherAsync(year, cancellationToken);
			} else {
				return this.TryUpdateAndListArchiveOwnCoursesForStudentAsync(year, cancellationToken);
			}
		}
		/// <summary>
		/// Non-teachers get UnauthorizedAccessException thrown synchronously at call time.
		/// </summary>
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> ListArchiveOtherCoursesAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.ListArchiveCoursesForTeacherAsync(year, isOwn:false, cancellationToken);
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<QuataTix.Logic.Models.Local.Views.LocalCourseGroupView>> TryUpdateAndListArchiveOtherCoursesAsync(string year, System.Threading.CancellationToken cancellationToken) {
			if (this._signedInUser.PersonalUser.Role==Role.Teacher) {
				return this.TryUpdateAndListArchiveOtherCoursesForTeacherAsync(year, cancellationToken);
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		/// <summary>
		/// Builds the year list from cached start times that lie before CurrentTime, so courses
		/// that have not started yet never add a year.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<string>> ListArchiveYearsAsync(System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			// The start-time query is unbounded, and the CurrentTime filter is applied in memory
			// before ListArchiveYears receives the sequence.
			return QuataTix.Logic.Services.Sessions.UserContext.ListArchiveYears(System.Linq.Enumerable.Where(await data.ListStartTimesByUserIdAndCenturyAsync(user.UserId, user.TenantId/10L, System.DateTimeOffset.MinValue, System.DateTimeOffset.MaxValue, cancellationToken),st=>st<this.CurrentTime));
		}
		/// <summary>
		/// Uses the teacher refresh and the teacher own-course view for every role, since no role
		/// check is made here. Refresh failure becomes UnauthorizedAccessException.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyCollection<string>> TryUpdateAndListArchiveYearsAsync(System.Threading.CancellationToken cancellationToken) {
			if (await this.UpdateCoursesForTeacherAsync(archive:true, cancellationToken)) {
				return QuataTix.Logic.Services.Sessions.UserContext.ListArchiveYears(System.Linq.Enumerable.Where(await this.ListCoursesForTeacherAsync(isOwn:true, cancellationToken),c=>c.StartTime<this.CurrentTime));
			} else {
				throw new System.UnauthorizedAccessException();
			}
		}
		/// <summary>
		/// The calls from here to ListStudentStatusAsync forward to the remote service with the
		/// signed-in user. No local cache is read or written.
		/// </summary>
		public System.Threading.Tasks.Task AttendCourseAsync(long remoteCourseId, int timeoutMinutes, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.AttendCourseAsync(this._signedInUser, remoteCourseId, timeoutMinutes, cancellationToken);
		}
		public System.Threading.Tasks.Task EnterBackgroundAsync(System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.EnterBackgroundAsync(this._signedInUser, cancellationToken);
		}
		public System.Threading.Tasks.Task PingAsync(System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.PingAsync(this._signedInUser, cancellationToken);
		}
		/// <summary>
		/// Returns the remote list unchanged.
		/// </summary>
		public System.Threading.Tasks.Task<System.Collections.Generic.List<QuataTix.Logic.Models.Remote.RemoteUserStatusInfo>> ListStudentStatusAsync(long courseId, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.ListStudentStatusAsync(this._signedInUser, courseId, cancellationToken);
		}
		/// <summary>
		/// Fetches the teacher status list and, in one case, returns a reordered copy with
		/// PrimeTeacherStatus second. In every other case the remote list is returned as received.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Collections.Generic.List<QuataTix.Logic.Models.Remote.RemoteUserStatusInfo>> ListTeacherStatusAsync(long courseId, System.Threading.CancellationToken cancellationToken) {
			var data = await this._remoteClientService.ListTeacherStatusAsync(this._signedInUser, courseId, cancellationToken);
			var user = this._signedInUser.PersonalUser;
			// Reordering applies only when a prime teacher status is held and it belongs to
			// someone other than the signed-in user.
			if (this.PrimeTeacherStatus!=default(QuataTix.Logic.Models.Remote.RemoteUserStatusInfo)) {
				if (this.PrimeTeacherStatus.User.Id!=user.User.Id) {
					var array = new System.Collections.Generic.List<QuataTix.Logic.Models.Remote.RemoteUserStatusInfo>(data);
					// The copy is passed to the helper so the list from the remote service is
					// never modified. When the helper returns false, the unmodified original is
					// returned.
					if (QuataTix.Logic.Services.Sessions.UserContext.RemovePrimeFromTeacherListIfOnTop(array)) {
						// List.Insert at index 1 needs at least one element left after the helper
						// runs; with an empty list it throws ArgumentOutOfRangeException.
						array.Insert(1, this.PrimeTeacherStatus);
						return array;
					}
				}
			}
			return data;
		}
		public System.Threading.Tasks.Task LockScreenAsync(long courseId, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.LockScreenAsync(this._signedInUser, courseId, cancellationToken);
		}
		public System.Threading.Tasks.Task UnlockScreenAsync(long courseId, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.UnlockScreenAsync(this._signedInUser, courseId, cancellationToken);
		}
		public System.Threading.Tasks.Task SetEnableTunnelAsync(long courseId, bool isEnabled, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.SetEnableTunnelAsync(this._signedInUser, courseId, isEnabled, cancellationToken);
		}
		/// <summary>
		/// Stores a downloaded material-box folder tree in the local database and then reads the
		/// folder's contents back from it. The box tables are rebuilt when the stored version is
		/// older than 3.2.1; otherwise only the user's boxes are refreshed.
		/// </summary>
		public async System.Threading.Tasks.Task<MaterialBoxContents> TryGetMaterialBoxContentsAsync(MaterialBoxFolder folder, System.Threading.CancellationToken cancellationToken) {
			var user = this._signedInUser.PersonalUser;
			var data = this.Database;
			// Closures and files are copied to arrays before the first await, so later writes use
			// the folder's state at call time.
			var foldersForDB = folder.FolderClosures.ToArray();
			var filesForDB = folder.Files.ToArray();
			// Unlike the course refresh, the schema upgrade here does not cause any extra table to
			// be cleared.
			if (data.Version < 12) {
				await data.UpgradeTableSchemaAsync(cancellationToken);
			}
			var century = user.TenantId/10L;
			var groupVersion = await data.GetGroupVersionByYearAsync(century, cancellationToken);
			var majorVersion = 3;
			var minorVersion = 2;
			var revision = 1;
			// Same field-by-field test as the course refresh, against 3.2.1 and with no archive
			// clause. A stored 3.2.0 rebuilds (revision 1 > 0), a stored 3.2.1 does not, and a
			// missing Revision counts as -1, so 3.2 with no revision also rebuilds.
			if ((groupVersion.MajorVersion==default(int?))||(majorVersion>groupVersion.MajorVersion.Value )||((majorVersion==groupVersion.MajorVersion.Value )&&(minorVersion>groupVersion.MinorVersion.Value ))||((majorVersion==groupVersion.MajorVersion.Value )&&(minorVersion==groupVersion.MinorVersion.Value )&&(revision>groupVersion.Revision.GetValueOrDefault(-1)))) {
				await data.TruncateMaterialBoxChildTablesAsync(cancellationToken);
				groupVersion.MajorVersion=(majorVersion);
				groupVersion.MinorVersion=(minorVersion);
				groupVersion.Revision=(revision);
				await data.InsertOrReplaceMaterialBoxesAsync(folder.Roots.Concat(folder.User), cancellationToken);
				await data.InsertOrReplaceAsync(groupVersion, cancellationToken);
			} else {
				// Without a rebuild, the root box must already exist in the cache; otherwise the
				// method throws InvalidOperationException before writing anything.
				if (groupVersion.RootId == default(long?)) {
					throw new System.InvalidOperationException();
				}
				await data.InsertOrReplaceMaterialBoxesAsync(folder.User, cancellationToken);
			}
			// The last box of roots followed by user boxes becomes the box whose id is passed to
			// the final query.
			var all = folder.Roots.Concat(folder.User).LastOrDefault();
			var active = folder.GetFileParentOrClosureParent();
			// Closure rows are written synchronously and before the documents, so the final query
			// sees the whole tree.
			data.InsertOrReplaceFolderClosures(foldersForDB);
			// User assets are inserted before their document rows, and both steps are skipped when
			// the folder has no files.
			if (filesForDB.Length!=0) {
				await this.TryInsertUserAssetsAsync(filesForDB, cancellationToken);
				await data.InsertOrReplaceDocumentsAsync(filesForDB, cancellationToken);
			}
			// Contents are read from the database, not from the passed folder, so they reflect the
			// rows written above.
			return await data.TryGetMaterialBoxContentsAsync(user.UserId, all.Id, active.Id, cancellationToken);
		}
		/// <summary>
		/// Creates the folder on the server, records it locally under the parent returned by
		/// GetFileParentOrClosureParent, and returns the server's folder object.
		/// </summary>
		public async System.Threading.Tasks.Task<MaterialBoxFolder> AddMaterialBoxSubfolderAsync(MaterialBoxFolder toFolder, string name, System.Threading.CancellationToken cancellationToken) {
			var now = System.DateTimeOffset.Now;
			// The local time of the call is sent as the creation time. If the remote call throws,
			// nothing is written locally.
			var folder = await this._remoteClientService.AddMaterialBoxSubfolderAsync(this._signedInUser, toFolder.Folder.Id, name, now, cancellationToken);
			var parent = toFolder.GetFileParentOrClosureParent();
			// Two closure rows are written: one that links the parent to the new folder, and one
			// self-row for the new folder. The link has depth 1 and the self-row depth 0.
			this.Database.InsertOrReplaceFolderClosures(new QuataTix.Logic.Models.DataBase.Tables.FolderClosure
			{
				ParentId=parent.Id,
				ChildId=folder.Id,
				Depth=1,
			}, new QuataTix.Logic.Models.DataBase.Tables.FolderClosure
			{
				ParentId=folder.Id,
				ChildId=folder.Id,
				Depth=0,
			});
			// Links the returned folder to the same parent used for the closure rows, so later
			// calls on it can find that parent.
			folder.LocalClosureParentOrFileParent=(parent);
			return folder;
		}
		/// <summary>
		/// The rename, move, copy and delete calls below act only on the server; the local
		/// material-box cache is refreshed only through TryGetMaterialBoxContentsAsync.
		/// </summary>
		public System.Threading.Tasks.Task RenameMaterialBoxFolderAsync(long documentGroupId, string name, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.RenameMaterialBoxFolderAsync(this._signedInUser, documentGroupId, name, cancellationToken);
		}
		public System.Threading.Tasks.Task MoveMaterialBoxFoldersAsync(System.Collections.Generic.IEnumerable<long> documentGroupIds, string toDocumentGroupToken, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.MoveMaterialBoxFoldersAsync(this._signedInUser, documentGroupIds, toDocumentGroupToken, cancellationToken);
		}
		public System.Threading.Tasks.Task CopyMaterialBoxFoldersAsync(System.Collections.Generic.IEnumerable<long> documentGroupIds, string toDocumentGroupToken, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.CopyMaterialBoxFoldersAsync(this._signedInUser, documentGroupIds, toDocumentGroupToken, cancellationToken);
		}
		public System.Threading.Tasks.Task DeleteMaterialBoxFoldersAsync(System.Collections.Generic.IEnumerable<long> documentGroupIds, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.DeleteMaterialBoxFoldersAsync(this._signedInUser, documentGroupIds, cancellationToken);
		}
		public System.Threading.Tasks.Task RenameMaterialBoxFileAsync(long documentId, string name, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.RenameMaterialBoxFileAsync(this._signedInUser, documentId, name, cancellationToken);
		}
		public System.Threading.Tasks.Task MoveMaterialBoxFilesAsync(System.Collections.Generic.IEnumerable<long> documentIds, string toDocumentGroupToken, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.MoveMaterialBoxFilesAsync(this._signedInUser, documentIds, toDocumentGroupToken, cancellationToken);
		}
		public System.Threading.Tasks.Task CopyMaterialBoxFilesAsync(System.Collections.Generic.IEnumerable<long> documentIds, string toDocumentGroupToken, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.CopyMaterialBoxFilesAsync(this._signedInUser, documentIds, toDocumentGroupToken, cancellationToken);
		}
		public System.Threading.Tasks.Task DeleteMaterialBoxFileAsync(long documentId, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.DeleteMaterialBoxFileAsync(this._signedInUser, documentId, cancellationToken);
		}
		public System.Threading.Tasks.Task DeleteMaterialBoxFilesAsync(System.Collections.Generic.IEnumerable<long> documentIds, System.Threading.CancellationToken cancellationToken) {
			return this._remoteClientService.DeleteMaterialBoxFilesAsync(this._signedInUser, documentIds, cancellationToken);
		}
		/// <summary>
		/// Runs a download and, when a cancellation exception arrives while the caller's token is
		/// cancelled, rethrows it carrying that token with the original as inner exception. A
		/// cancellation from any other source propagates unchanged.
		/// </summary>
		private static async System.Threading.Tasks.Task<T> RunDownloadAsync<T>(System.Func<System.Threading.Tasks.Task<T>> func, System.Threading.CancellationToken cancellationToken) {
			try {
				return await func();
			} catch (System.OperationCanceledException ex) when (cancellationToken.IsCancellationRequested) {
				throw new System.OperationCanceledException(ex.Message, ex, cancellationToken);
			}
		}
		private static async System.Threading.Tasks.Task RunDownloadAsync(System.Func<System.Threading.Tasks.Task> func, System.Threading.CancellationToken cancellationToken) {
			try {
				await func();
			} catch (System.OperationCanceledException ex) when (cancellationToken.IsCancellationRequested) {
				throw new System.OperationCanceledException(ex.Message, ex, cancellationToken);
			}
		}
		/// <summary>
		/// Returns the local file for an asset and downloads it into the encrypted local store
		/// first if no local path exists. The download, write and database insert happen in one
		/// locked step, then the asset is checked again before the file is returned.
		/// </summary>
		public async System.Threading.Tasks.Task<Windows.Storage.StorageFile> GetAssetFileAsync(Asset asset, System.Threading.CancellationToken cancellationToken, System.IProgress<DravoNia.Foundation.AmountOfDataTransferred> downloadProgress) {
			// A null path means the asset is not cached. When a path exists, no network or lock is
			// used.
			if (this.AssetFile.TryGetFilePathAsyncContext(asset, false)==default(System.String)) {
				var data = this.Database;
				var connection = data.Connection;
				var data2 = await QuataTix.Logic.Services.Sessions.UserContext.RunDownloadAsync(()=>this._remoteClientService.GetAssetStreamAsync(this._signedInUser, asset.DocumentId, cancellationToken, downloadProgress), cancellationToken);
				// The connection lock is held across the file write and the asset insert, so no
				// other code holding this lock sees a written file without its row.
				using (connection.Lock()) {
					var file = this.AssetFile.CreateTemporaryFile();
					var task = file.WriteAsync(data2.Stream, QuataTix.Logic.Services.Sessions.UserContext.DefaultCopyBufferSize, this._storageFileOptions);
					// The continuation runs whether the write succeeds or fails, so the downloaded
					// stream is disposed either way. It is awaited after the write so disposal
					// finishes before the asset row is written.
					var data3 = task.ContinueWith(t=>data2.Dispose());
					await task;
					await data3;
					// The content type from the download is stored with the asset. The record is
					// written through this context, which is passed in as the first argument.
					await data.InsertOrReplaceAssetAsEncryptedAsync(this, asset, data2.ContentType, file, cancellationToken);
				}
				// This runs after the lock is released and is followed by a second path check. If
				// the asset still has no local path, a plain System.Exception is thrown.
				await this.EnsureLocalAssetAsync(connection, asset, false);
				if (this.AssetFile.TryGetFilePathAsyncContext(asset, false)==default(System.String)) {
					throw new System.Exception("ダウンロードに失敗しました");
				}
			}
			// Extension override is off, so the file is returned under the name the asset store
			// already uses.
			return await this.AssetFile.GetFileAsync(asset, forceExtensionOverride:false);
		}
	}
}
