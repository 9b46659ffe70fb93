/*
 * Tracks the selected course and caches its member roster, answering membership and user lookups
 * from that cache and asking the user context for users it does not know. SetCourse and
 * ResetCourse clear the cache and raise IsCourseSelectedChanged. LoadCourseDataAsync fills the
 * cache on first need, and TryUpdateCourseDataAsync refreshes it only once it is loaded. Both
 * loaders capture the Course reference before awaiting and drop the fetched details if Course was
 * replaced meanwhile, so one course's roster never fills the cleared cache of the next. A
 * RemoteCourseId of 0 means no course is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using Prism.Windows.AppModel;

namespace QuataTix.Services.Sessions
{
	public sealed class CourseUserGroupWatcher : ICourseUserGroupWatcher, ISignedInToken
	{
		private readonly CourseData _courseData;
		private readonly IUserContext _userContext;

		public CourseUserGroupWatcher(IResourceLoader resourceLoader, IUserContext userContext)
		{
			_userContext = userContext;

			// Holds the roster of the current Course; every course change clears it.
			_courseData = new CourseData(resourceLoader);
			Course = new LocalCourseView();
		}

		#region Watcher

		public async Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			try
			{
				// A refresh never performs the first load: before LoadCourseDataAsync has run,
				// this returns false without any remote call.
				if(!_courseData.IsCourseDetailsLoaded) return false;
				await UpdateCourseDataAsync(cancellationToken);
				return true;
			}
            catch(OperationCanceledException) { throw; }
			catch(Exception e)
			{
				// Cancellation still propagates; any other failure is logged and reported as
				// false.
				Log.Warn(e);
				return false;
			}
		}

        public bool IsCourseSelected => Course.RemoteCourseId != 0;

        public LocalCourseView Course { get; private set; }

        public ISignedInUser SignedInUser => _userContext.SignedInUser;

		/// <inheritdoc />
		public async Task<bool> IsCourseMemberAsync(long userId, CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken);
			return _courseData.IsMember(userId);
		}
		/// <inheritdoc />
	    public async Task<RemoteUserGroupEx> GetUserGroupDetailsAsync(CancellationToken cancellationToken)
	    {
	        // The group code is fetched on every call; only the id and name come from the local
	        // view.
	        string code = await _userContext.GetUserGroupCodeAsync(Course.RemoteUserGroupId, cancellationToken);
	        return new RemoteUserGroupEx(Course.RemoteUserGroupId, Course.UserGroupName, code);
	    }
	    #endregion

		#region RemoteDataContext

	    /// <inheritdoc />
	    public async Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken)
	    {
	        return await _userContext.CountUsersInGroupAsync(Course.RemoteUserGroupId, cancellationToken);
	    }
	    /// <inheritdoc />
		public async Task<RemoteUser> RetrieveUserAsync(long userId, CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken);

			try
			{
				// Cache misses are fetched remotely and stored as temporary entries, so a second
				// lookup of the same id skips the network until the roster is cleared.
				var entry = _courseData.PickupUser(userId);
				if(entry == null)
				{
					entry = await _userContext.GetUserAsync(userId, cancellationToken);
					_courseData.AddTemporaryUser(entry);
				}
				return entry;
			}
            catch(OperationCanceledException) { throw; }
			catch(Exception e)
			{
				Log.Warn(e);
				// A failed lookup yields null, so ListUserStatusAsync can add an entry whose user
				// is null.
				return null;
			}
		}
		/// <inheritdoc />
		public async Task<List<UserStatusInfo>> ListUserStatusAsync(bool withoutMe, CancellationToken cancellationToken)
		{
			if(Course?.RemoteCourseId == 0) return new List<UserStatusInfo>();

			var me = _userContext.SignedInUser.PersonalUser.Id;

			var teacherStatus = await _userContext.ListTeacherStatusAsync(
				Course.RemoteCourseId, cancellationToken);

			var studentStatus = await _userContext.ListStudentStatusAsync(
				Course.RemoteCourseId, cancellationToken);

			var list = new List<UserStatusInfo>();
			// Students come before teachers, and each user lookup is awaited in turn, so unknown
			// users cost one sequential request each.
			foreach(var status in studentStatus)
			{
				if(withoutMe && status.Id == me) continue;

				var user = await RetrieveUserAsync(status.Id, cancellationToken);
                list.Add(new UserStatusInfo(status.Id, user, status.Status));
			}
			foreach(var status in teacherStatus)
			{
				if(withoutMe && status.Id == me) continue;

				var user = await RetrieveUserAsync(status.Id, cancellationToken);
                list.Add(new UserStatusInfo(status.Id, user, status.Status));
			}
			return list;
		}
		/// <inheritdoc />
		public async Task<List<RemoteUser>> GetStudentsAsync(CancellationToken cancellationToken)
		{
			await LoadCourseDataAsync(cancellationToken);
			var me = _userContext.SignedInUser.PersonalUser.Id;
			// The signed-in user is dropped by id, so the list holds the other students only.
			return _courseData.Students.Where(entry => entry.Id != me).ToList();
		}

		#endregion

		#region CourseDataContext

        public void SetCourse(LocalCourseView course)
        {
            // Only the id is compared: a new view with the same id is ignored and raises no event.
            if(Course.RemoteCourseId == course.RemoteCourseId) return;
            _courseData.Clear();
            Course = course;
            IsCourseSelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ResetCourse()
        {
			// Unlike SetCourse, this always raises the event, even when no course was selected.
			_courseData.Clear();
            Course = new LocalCourseView();
            IsCourseSelectedChanged?.Invoke(this, EventArgs.Empty);
        }

	    public event EventHandler IsCourseSelectedChanged;

	    private async Task LoadCourseDataAsync(CancellationToken cancellationToken)
        {
            // With no course, nothing is loaded and IsMember answers from an empty cache.
            if(Course?.RemoteCourseId == 0) return;
            // 授業のメンバー情報を取得
			if(!_courseData.IsCourseDetailsLoaded)
			{
				var course = Course;
				var courseDetails = await _userContext.GetCourseDetailsAsync(course.RemoteCourseId, cancellationToken);
				// A course switched or reset meanwhile has its own roster to load.
				if(!ReferenceEquals(course, Course)) return;
				_courseData.LoadCourseDetails(courseDetails);
			}
		}

		private async Task UpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			// Unlike LoadCourseDataAsync, this refetches even when details are already loaded.
			if(Course?.RemoteCourseId == 0) return;
			// 授業のメンバー情報を取得
			var course = Course;
			var courseDetails = await _userContext.GetCourseDetailsAsync(course.RemoteCourseId, cancellationToken);
			if(!ReferenceEquals(course, Course)) return;
			_courseData.LoadCourseDetails(courseDetails);
		}
		#endregion
	}
}
