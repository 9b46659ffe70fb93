/*
 * Joins or creates subjects, courses and user groups through the remote client service on behalf
 * of the signed-in user. After a remote join or create, the returned category is handed to
 * CacheCoursesAndGetView with the user group to produce the local course view. Joining by name
 * does not contact the service to join. It refreshes the local course caches, then searches the
 * locked local database to report matching subjects to the caller.
 */
using DravoNia.UI;
using DravoNiaDX;
using QuataTix.Models.Local;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Local.Views;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Services.Remote;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.Data.Json;
using Windows.Foundation.Metadata;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Microsoft.Graphics.Canvas;
using Windows.UI.Xaml.Input;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Series;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Microsoft.Graphics.Canvas.Text;

namespace QuataTix.Services.Sessions
{
	/// <summary>
	/// ユーザーコンテキスト
	/// </summary>
	public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
	{
		/// <summary>
		/// 授業に参加します
		/// </summary>
		/// <param name="subject"></param>
		/// <param name="userGroup"></param>
		/// <param name="cancellationToken"></param>
		public async Task<LocalCourseView> JoinSubjectAsync(RemoteSubject subject, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			// The remote join yields a category, which is cached locally together with the user
			// group and turned into the view that is returned.
			var category = await this._remoteClientService.JoinSubjectAsync(this._signedInUser, subject, cancellationToken);
			return await this.CacheCoursesAndGetView(category, userGroup, cancellationToken);
		}

		/// <summary>
		/// 授業を参加します
		/// </summary>
		/// <param name="subjectName"></param>
		/// <param name="userGroup"></param>
		/// <param name="cancellationToken"></param>
		public async Task<Tuple<List<KeyValuePair<LocalSubject, string>>, bool>> JoinSubjectAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			// Both course caches are refreshed first so the local database queries below see
			// current subjects.
			await this.UpdateCoursesForTeacherAsync(false, cancellationToken);
			await this.UpdateCoursesInSchoolAsync(false, cancellationToken);

			// The connection stays locked until the finally block disposes it, so every return and
			// throw below releases it.
			var db = await this._localDatabaseService.LockConnectionAsync(cancellationToken);
			try
			{
				// Owning a subject with this name in this group already is an error, and the
				// message is formatted with the group name first and the subject name second.
				if(await db.Connection.ExistsOwnSubjectsBySubjectNameInUserGroupAsync(this._signedInUser, subjectName, userGroup))
				{
					throw new ArgumentException(string.Format(this._resourceLoader.GetString("Code_AlreadyJoinToGroupFormat"), userGroup.GroupName, subjectName));
				}
				// Subjects with this name in the group that the user does not own are returned
				// with their teachers, and the flag is true.
				if((await db.Connection.ListNotOwnSubjectsBySubjectNameInUserGroupAsync(this._signedInUser, subjectName, userGroup)) is List<LocalSubject> subjects && 0 < subjects.Count)
				{
					var courses = await this.GetTeachersOfSubjectAsync(subjects, cancellationToken);
					return Tuple.Create(courses, true);
				}
				// Subjects with this name that the user owns in other groups are returned with
				// their groups and the flag false; the helper gets the already locked connection.
				if(await db.Connection.ListOwnSubjectsBySubjectNameInNotUserGroupAsync(this._signedInUser, subjectName, userGroup) is List<LocalSubject> otherCourses && 0 < otherCourses.Count)
				{
					var courses = await GetUserGroupsGroupBySubjectAsync(otherCourses, db);
					return Tuple.Create(courses, false);
				}
				// With no match the result is an empty list with the flag false, so an empty list
				// alone signals nothing found.
				return Tuple.Create(new List<KeyValuePair<LocalSubject, string>>(), false);
			}
			finally
			{
				db.Dispose();
			}
		}

		/// <summary>
		/// 授業と授業区分の作成
		/// </summary>
		/// <param name="subjectName"></param> 
        /// <param name="userGroup"></param>
		/// <param name="cancellationToken"></param> 
        public async Task<LocalCourseView> CreateSubjectAndCourseAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
        {
			// Creation follows the same path as joining: remote call, then local caching of the
			// returned category.
			var category = await this._remoteClientService.CreateSubjectAndCourseAsync(this._signedInUser, subjectName, userGroup, cancellationToken);
			return await this.CacheCoursesAndGetView(category, userGroup, cancellationToken);
		}

		/// <summary>
		/// ユーザーグループを作ります
		/// </summary>
		/// <param name="name"></param>
		/// <param name="cancellationToken"></param>
		public async Task<RemoteUserGroupEx> CreateUserGroupAsync(string name, CancellationToken cancellationToken)
		{
			var groups = await this.ListUserGroupAsync(cancellationToken);
			// string.Equals here is ordinal and case-sensitive, so names differing only in case
			// pass this duplicate check.
			if(groups.Exists(entry => string.Equals(entry.GroupName, name)))
			{
				throw new ArgumentException(this._resourceLoader.GetString("Code_AlreadyRegisteredGroupName"));
			}

			// The created group is returned as the service gives it, with no local caching in this
			// method.
			var userGroup = await this._remoteClientService.CreateUserGroupAsync(this._signedInUser, name, cancellationToken);

			return userGroup;
		}

		/// <summary>
		/// ユーザーグループに参加の為のコードを作ります
		/// </summary>
		/// <param name="groupId"></param>
		/// <param name="cancellationToken"></param>
		public async Task<string> GetUserGroupCodeAsync(long groupId, CancellationToken cancellationToken)
		{
			var code = await this._remoteClientService.GetUserGroupCodeAsync(this._signedInUser, groupId, cancellationToken);
			return code;
		}
	}
}
