/*
 * Tracks the selected course and answers membership, user and status questions about it, loading
 * the course details into a CourseData cache the first time they are needed. SetCourse and
 * ResetCourse clear that cache and raise IsCourseSelectedChanged. A details request still in
 * flight when the course changes has its result dropped, because of a reference check after the
 * await. Users missing from the cache are fetched through the user context and stored as temporary
 * users.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using DravoNia.Logging;
using QuataTix.Logic.Models;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using Microsoft.Practices.Prism.StoreApps.Interfaces;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed class CourseUserGroupWatcher : ICourseUserGroupWatcher, ISignedInToken
	{
		#region - Fields & Properties -

		readonly CourseData _courseData;
		readonly IUserContext _userContext;

		public CourseUserGroupWatcher(IResourceLoader resourceLoader, IUserContext userContext)
		{
			_userContext = userContext;
			_courseData = new CourseData(resourceLoader);

			//UI側の利便性を考え、コース未選択時は プレースホルダー の LocalCourseView にする。
			this.Course = new LocalCourseView();
		}

		public bool IsCourseSelected
		{
			// Only the remote id decides selection, so any course view whose id is 0 reads as
			// unselected.
			get { return this.Course.RemoteCourseId != 0; }
		}

		public LocalCourseView Course { get; private set; }

		public ISignedInUser SignedInUser
		{
			get { return _userContext.SignedInUser; }
		}

		#endregion

		#region - ICourseUserGroupWatcher -

		public async Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			// A refresh is tried only after the first load has finished; before that it returns
			// false without fetching anything.
			if (!_courseData.IsCourseDetailsLoaded)
				return false;

			try
			{
				await UpdateCourseDataAsync(cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);
				return true;
			}
			catch (OperationCanceledException)
			{
				// Cancellation reaches the caller, while any other failure is logged and reported
				// as false.
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
				return false;
			}
		}

		public async Task<bool> IsCourseMemberAsync(long userId, CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			// When no course is selected, or the load was dropped after a course switch, this
			// checks whatever the cache currently holds.
			return _courseData.IsMember(userId);
		}

		public async Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken)
		{
			var userGroupCode = await _userContext.GetUserGroupCodeAsync(Course.RemoteUserGroupId, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			return new RemoteUserGroupEx(
				id: Course.RemoteUserGroupId,
				name: Course.UserGroupName,
				code: userGroupCode
			);
		}

		public async Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken)
		{
			var count = await _userContext.CountUsersInGroupAsync(Course.RemoteUserGroupId, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			return count;
		}

		public async Task<RemoteUser> RetrieveUserAsync(long userId, CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			try
			{
				// The cache is checked first. On a miss the user is fetched and cached, so looking
				// up the same id again, as ListUserStatusAsync may, needs no second request.
				var user = _courseData.PickupUser(userId);
				if (user == null)
				{
					user = await _userContext.GetUserAsync(userId, cancellationToken)
						.ConfigureAwait(continueOnCapturedContext: false);

					_courseData.AddTemporaryUser(user);
				}
				return user;
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
				// Any failure other than cancellation gives null, so callers such as
				// ListUserStatusAsync can end up holding entries with a null user.
				return null;
			}
		}

		public async Task<List<UserStatusInfo>> ListUserStatusAsync(bool withoutMe, CancellationToken cancellationToken)
		{
			// With no course selected, the result is empty and no remote calls are made.
			if (Course.RemoteCourseId == 0)
				return new List<UserStatusInfo>();

			var me = _userContext.SignedInUser.PersonalUser.Id;

			var teacherStatusList = await _userContext.ListTeacherStatusAsync(Course.RemoteCourseId, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			var studentStatusList = await _userContext.ListStudentStatusAsync(Course.RemoteCourseId, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			var items = new List<UserStatusInfo>();
			// Teachers are listed before students. Each entry awaits its own user lookup one after
			// another, so a course of 30 members may take up to 30 sequential lookups.
			foreach (var teacherStatus in teacherStatusList)
			{
				if (withoutMe && teacherStatus.Id == me)
					continue;

				var teacher = await RetrieveUserAsync(teacherStatus.Id, cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);

				items.Add(new UserStatusInfo(teacherStatus.Id, teacher, teacherStatus.Status));
			}
			foreach (var studentStatus in studentStatusList)
			{
				if (withoutMe && studentStatus.Id == me)
					continue;

				var student = await RetrieveUserAsync(studentStatus.Id, cancellationToken)
					.ConfigureAwait(continueOnCapturedContext: false);

				items.Add(new UserStatusInfo(studentStatus.Id, student, studentStatus.Status));
			}
			return items;
		}

		public async Task<List<RemoteUser>> GetStudentsAsync(CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			var me = _userContext.SignedInUser.PersonalUser.Id;
			// The signed-in user is left out of the student list.
			return _courseData.Students.Where(entry => entry.Id != me).ToList();
		}

		public void SetCourse(LocalCourseView course)
		{
			// The same remote id counts as the same course, even if a different view object is
			// passed. In that case the cache is kept and no event is raised.
			if (Course.RemoteCourseId == course.RemoteCourseId)
				return;

			//要求されたコースが別モノなので リクエスト中のデータを破棄します。
			_courseData.Clear();

			//要求されたコースをセット。
			Course = course;

			IsCourseSelectedChanged?.Invoke(this, EventArgs.Empty);
		}

		public void ResetCourse()
		{
			//リクエスト中のデータを破棄します。
			_courseData.Clear();

			//UI側の利便性を考え、コース未選択時は プレースホルダー の LocalCourseView にする。
			Course = new LocalCourseView();

			IsCourseSelectedChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler IsCourseSelectedChanged;
		#endregion

		#region - Privates -

		private async Task LoadCourseDataAsync(CancellationToken cancellationToken)
		{
			if (Course.RemoteCourseId == 0)
				return;
			if (_courseData.IsCourseDetailsLoaded)
				return;

			var course = Course;
			var result = await _userContext.GetCourseDetailsAsync(course.RemoteCourseId, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			// If the course changed during the await, these details belong to the old course and
			// are not loaded into the cleared cache.
			if (!ReferenceEquals(course, Course))
				return;

			_courseData.LoadCourseDetails(result);
		}

		private async Task UpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			// Unlike LoadCourseDataAsync, this skips the already-loaded check, so it always
			// fetches fresh details.
			if (Course.RemoteCourseId == 0)
				return;

			var course = Course;
			var result = await _userContext.GetCourseDetailsAsync(course.RemoteCourseId, cancellationToken)
				.ConfigureAwait(continueOnCapturedContext: false);

			if (!ReferenceEquals(course, Course))
				return;

			_courseData.LoadCourseDetails(result);
		}

		#endregion
	}
}
