/*
 * Lists the signed-in user's archived courses and archive years, and the teachers' statuses for a
 * course. The list methods shown here hold the local database connection lock through a disposable
 * handle until their reads finish. The Update-and-list methods first refresh courses from the
 * server and return null if that refresh reports failure. Only after a successful refresh do they
 * read the local data. Teacher status comes from the remote client, or is an empty list when the
 * server's capabilities do not allow watching it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Local.Views;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Local;

namespace QuataTix.Logic.Services.Sessions
{
	public sealed partial class UserContext : IUserContext, IAsyncDisposable
	{
		public async Task<IReadOnlyCollection<LocalCourseGroupView>> ListArchiveCoursesForTeacherByUserGroupAsync( string year, CancellationToken cancellationToken )
		{
			// Disposing the handle at the end of the using block releases the lock, so every
			// per-group query below runs under one lock.
			using ( SQLiteConnectionHandle handle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
			{
				List<LocalUserGroup> groups = await handle.Connection.ListArchiveUserGroupsAsync( _signedInUser, year, true );
				List<LocalCourseGroupView> result = new List<LocalCourseGroupView>();
				foreach ( LocalUserGroup group in groups )
				{
					// Checked between groups so a long group list can stop early; the using block
					// still releases the lock.
					cancellationToken.ThrowIfCancellationRequested();
					List<LocalCourseView> courses = await handle.Connection.ListArchiveCoursesByUserGroupAsync( group.LocalId, year, true );
					// Adds one entry per group, in the order the groups were returned. For
					// example, three groups give three grouped views.
					result.Add( new LocalCourseGroupView( LocalCourseGroupBy.UserGroup, group.Name, courses ) );
				}
				return result;
			}
		}

		public async Task<IReadOnlyCollection<LocalCourseGroupView>> UpdateAndListArchiveCoursesForStudentAsync( string year, CancellationToken cancellationToken )
		{
			// Null rather than an empty collection tells the caller that the refresh failed, not
			// that no courses exist.
			if ( !await TryUpdateCoursesForStudentAsync( throwsException: true, cancellationToken: cancellationToken ) )
				return null;

			return await ListArchiveCoursesForStudentAsync( year, cancellationToken );
		}

		public async Task<IReadOnlyCollection<string>> ListArchiveCourseCreationYearsAsync( CancellationToken cancellationToken )
		{
			using ( SQLiteConnectionHandle handle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
				return await handle.Connection.ListArchiveCourseCreationYearsAsync( _signedInUser );
		}

		public async Task<IReadOnlyCollection<string>> UpdateAndListArchiveYearsAsync( CancellationToken cancellationToken )
		{
			// 先生ユーザは、学校配下にぶら下がっているクラス情報を更新
			// ※ 他の先生が作成したクラスも取得するために必要
			if ( _signedInUser.PersonalUser.Role == Role.Teacher )
			{
				if ( await TryUpdateCoursesInSchoolAsync( throwsException: true, cancellationToken: cancellationToken ) == false )
					return null;
			}
			else
			{
				// 現在ログイン中のアカウントに紐付いているクラスを更新
				if ( !await TryUpdateCoursesForStudentAsync( throwsException: true, cancellationToken: cancellationToken ) )
					return null;
			}
			return await ListArchiveYearsAsync( cancellationToken );
		}

		public async Task<List<RemoteUserStatusInfo>> ListTeacherStatusAsync( long courseId, CancellationToken cancellationToken = default(CancellationToken) )
		{
			ServerCapabilities serverCapabilities = _signedInUser.GetCapabilities();
			// Returns an empty list instead of null so callers can iterate without a null check.
			if ( !serverCapabilities.IsTeacherStatusWatchable )
				return new List<RemoteUserStatusInfo>();

			return await ( _remoteClientService.ListTeacherStatusAsync( _signedInUser, courseId, cancellationToken ) );
		}
	}
}
