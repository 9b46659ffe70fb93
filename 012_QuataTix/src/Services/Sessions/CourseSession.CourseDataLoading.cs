/*
 * Loads and refreshes a course's details and open submission list through the user context, and
 * keeps sending course attendance notices. Each load runs as a delegate passed to the course data
 * updater's RunAsync. LoadCourseDataAsync fetches only the parts not yet loaded, while
 * UpdateCourseDataAsync fetches both again. TryUpdateCourseDataAsync and ReloadCourseData wrap the
 * full update and log failures as warnings. The attendance handler posts itself back to the
 * attendance updater after each run and then waits 30 minutes.
 */
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.UI.Popups;

namespace QuataTix.Services.Sessions
{
	/// <summary>
	/// (en)Course session<br/>
	/// (ja)授業セッション
	/// </summary>
	public sealed partial class CourseSession : ICourseSession
	{
		public async Task<int> CountUsersInGroupAsync(CancellationToken cancellationToken)
		{
			return await this._userContext.CountUsersInGroupAsync(this.Course.RemoteUserGroupId, cancellationToken);
		}

		/// <summary>
		/// コース情報の更新を実行します。例外発生時は警告ログを記録します。
		/// </summary>
		/// <param name="cancellationToken"></param>
		/// <returns><c>true</c>:コース情報が既に読み込まれており、更新に成功した。<br/><c>false</c>:それ以外。</returns>
		public async Task<bool> TryUpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			try
			{
				// Returns false without fetching when details were never loaded, so the first load
				// is left to LoadCourseDataAsync.
				if (!this._courseData.IsCourseDetailsLoaded) return false;
				await this.UpdateCourseDataAsync(cancellationToken);
				return true;
			}
			catch (OperationCanceledException)
			{
				// Cancellation is rethrown to the caller instead of being logged and turned into
				// false.
				throw;
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
				return false;
			}
		}

		async Task<OpenSubmissionList> ListOpenSubmissionsAsync(SubmissionTag legacyCurrentSubmission, CancellationToken token)
		{
			if (this.SignedInUser.PersonalUser.Role == Role.Teacher)
			{
				// in case of teacher, we can always fetch current submissions.
				return await this._userContext.ListOpenSubmissionsAsync(this.Course.RemoteCourseId, token);
			}
			var capabilities = this.SignedInUser.GetCapabilities();
			if (capabilities.IsMultiSubmissionSupported)
			{
				return await this._userContext.ListOpenSubmissionsAsync(this.Course.RemoteCourseId, token);
			}
			// With no legacy submission, null is returned and then passed to
			// LoadOpenSubmissionList.
			if (legacyCurrentSubmission == null) return null;

			// In case of old server, we cannot fetch current submission, so we fake it.
			var clock = new ServerClock(DateTimeOffset.Now, null);
			// The single entry carries the legacy number and message and uses the clock's
			// ServerNow, which comes from local time here.
			var openSubmissions = new List<OpenSubmissionTag>
			{
				new OpenSubmissionTag(legacyCurrentSubmission.Number, legacyCurrentSubmission.Message, null, false, clock.ServerNow),
			};
			return new OpenSubmissionList(clock, openSubmissions, false);
		}

		async Task OnUpdateCourseAttendanceRequested(CancellationToken cancellationToken)
		{
			// Once disposed, the handler returns before reposting itself, which ends the
			// attendance loop.
			if (this._isDisposed) return;

			// Send! Attend(or Leave) Course Notification
			try
			{
				// Wait for connectivity...
				await this._networkStatusMonitor.WaitAvailableAsync(cancellationToken);

				// An activated window sends an attend notice; otherwise the user context is told
				// the session is in the background.
				if (this._windowActivityMonitor.IsActivated)
				{
					// This session is the active session.
					bool isSelfStudyAttendable;
					// The self-study attend call is used only when the session is self-study and
					// the signed-in user's capabilities allow it; every other case, self-study
					// included, calls AttendCourseAsync with the remote course id.
					if (this.IsSelfStudy)
					{
						var capability = this.SignedInUser.GetCapabilities();
						isSelfStudyAttendable = capability.IsAttendingSelfStudySupported;
					}
					else
					{
						isSelfStudyAttendable = false;
					}
					if (isSelfStudyAttendable)
					{
						await this._userContext.AttendSelfStudyCourseAsync(AttendCourseTimeoutMinutes, cancellationToken);
					}
					else
					{
						await this._userContext.AttendCourseAsync(this.Course.RemoteCourseId, AttendCourseTimeoutMinutes, cancellationToken);
					}
				}
				else
				{
					// 他のセッションがアクティブになっているらしい。
					await this._userContext.EnterBackgroundAsync(cancellationToken);
				}
			}
			catch (OperationCanceledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Other failures are only logged, so control still reaches the repost below and
				// the loop continues after a failed notice.
				Log.Warn(ex);
			}

			// Schedule next task.
			this._courseAttendanceUpdater.Post(this.OnUpdateCourseAttendanceRequested, this.OnUpdateCourseAttendanceCompleted);

			// wait 30 minutes...
			await SmartTask.Delay(TimeSpan.FromMinutes(30), cancellationToken);
		}

		async Task LoadCourseDataAsync(CancellationToken cancellationToken)
		{
			// A remote course id of 0 skips all fetching.
			if (this.Course.RemoteCourseId == 0) return;
			await this._courseDataUpdater.RunAsync(async () =>
			{
				if (!this._courseData.IsCourseDetailsLoaded)
				{
					var courseDetails = await this._userContext.GetCourseDetailsAsync(this.Course.RemoteCourseId, cancellationToken);
					this._courseData.LoadCourseDetails(courseDetails);
				}
				if (!this._courseData.IsOpenSubmissionListLoaded)
				{
					var openSubmissionList = await this.ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, cancellationToken);
					this._courseData.LoadOpenSubmissionList(openSubmissionList);
					// The countdown timer is synced only when the list was loaded in this call.
					this.SyncSubmissionCountDownTimer();
				}
			}, cancellationToken);
		}

		async Task UpdateCourseDataAsync(CancellationToken cancellationToken)
		{
			if (this.Course.RemoteCourseId == 0) return;
			await this._courseDataUpdater.RunAsync(async () =>
			{
				var courseDetails = await this._userContext.GetCourseDetailsAsync(this.Course.RemoteCourseId, cancellationToken);
				this._courseData.LoadCourseDetails(courseDetails);
				// The list is fetched after LoadCourseDetails so that it reads
				// LegacyCurrentSubmission from course data updated in this same pass.
				var openSubmissionList = await this.ListOpenSubmissionsAsync(this._courseData.LegacyCurrentSubmission, cancellationToken);
				this._courseData.LoadOpenSubmissionList(openSubmissionList);
				this.SyncSubmissionCountDownTimer();
			}, cancellationToken);
		}


		/// <summary>
		/// コース情報の読み込みを開始します。例外発生時は警告ログを記録します。
		/// </summary>
		async void ReloadCourseData()
		{
			// As an async void method, it catches every exception itself, because callers cannot
			// await it.
			if (this._isDisposed) return;
			try
			{
				this.IsRemoteRequestScheduled = true;
				await this.UpdateCourseDataAsync(CancellationToken.None);
			}
			catch (OperationCanceledException)
			{
				// 無視OK
			}
			catch (Exception ex)
			{
				Log.Warn(ex);
			}
			finally
			{
				// Runs on success, cancellation or failure, so the flag never stays set after the
				// update ends.
				this.IsRemoteRequestScheduled = false;
			}
		}
	}
}
