/*
 * Guards run before registering, joining or creating groups for the signed-in user. They refresh
 * course data, then check the local database under a locked connection, and throw
 * ArgumentException with a localized message when a name clash is found. GetTeachersOfSubjectAsync
 * turns subjects into teacher-name strings fetched remotely, which the join guard returns so the
 * caller can choose an existing subject. Group creation and group code lookup pass the signed-in
 * user to the remote client.
 */
using Faye;
using DravoNia.Foundation;
using DravoNia.UI.Desktop;
using QuataTix.Extensions;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Cards.Metadata;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Models.Session;
using QuataTix.Logic.Services.Cards;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Network;
using QuataTix.Logic.Services.Network.Backends.TransferProtocol;
using QuataTix.Logic.Stockers;
using QuataTix.Net;
using QuataTix.Resources;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Services.Sessions
{
	/// <summary>
	/// サインインしたユーザーの実状態を管理する。
	/// </summary>
	public sealed partial class UserContext : IUserContext
	{
		/// <summary>
		/// One remote call per subject, awaited one after another. An empty input gives an empty
		/// list.
		/// </summary>
		public async Task<List<KeyValuePair<LocalSubject, string>>> GetTeachersOfSubjectAsync(IEnumerable<LocalSubject> subjects, CancellationToken cancellationToken)
		{
			// 先生名を結合する
			var list = new List<KeyValuePair<LocalSubject, string>>();
			foreach(var subject in subjects)
			{
				// 教科の先生を取得する
				var allTeachers = await this._remoteClientService.GetTeachersOfSubjectAsync(this._signedInUser, subject.RemoteId, cancellationToken);
				// Teachers are ordered with culture-sensitive comparison before joining, so
				// teachers named Sato and Abe become "Abe, Sato".
				allTeachers.Sort(((left, right) => string.Compare(left.Name, right.Name)));
				var names = string.Join(", ", allTeachers.Select(entry => entry.Name));
				list.Add(new KeyValuePair<LocalSubject, string>(subject, names));
			}
			// The result is ordered by the joined teacher string, not by subject.
			list.Sort(((left, right) => string.Compare(left.Value, right.Value)));
			return list;
		}

		/// <summary>
		/// Courses are refreshed before the lock is taken, so the existence check reads current
		/// local rows.
		/// </summary>
		public async Task GuardGroupSubjectRegisterAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			// 管理教科を更新する
			await this.UpdateCoursesForTeacherAsync(false, cancellationToken);

			// 管理教科の存在をチェックする
			using(var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				// 科目を参加しているグループで検査する
				if(await connection.Connection.ExistsOwnSubjectsBySubjectNameInUserGroupAsync(this._signedInUser, subjectName, userGroup))
				{
					// The message format takes the group name first, then the subject name.
					throw new ArgumentException(string.Format(this._resourceLoader.GetString("Code_AlreadyJoinToGroupFormat"), userGroup.GroupName, subjectName));
				}
			}
		}

		/// <summary>
		/// The checks run in a fixed order. If the user already owns the name in this group, it
		/// throws. If other users' subjects with this name are in the group, it returns them with
		/// teacher names and true. If the user's own subjects with this name are outside the group,
		/// it returns them with false. Otherwise it returns an empty list with false.
		/// </summary>
		public async Task<Tuple<List<KeyValuePair<LocalSubject, string>>, bool>> GuardGroupSubjectJoinAsync(string subjectName, RemoteUserGroup userGroup, CancellationToken cancellationToken)
		{
			// 管理教科を更新する
			await this.UpdateCoursesForTeacherAsync(false, cancellationToken);
			// 学校の教科を更新する
			await this.UpdateCoursesInSchoolAsync(false, cancellationToken);

			// 管理教科の存在をチェックする
			using(var connection = await this._localDatabaseService.LockConnectionAsync(cancellationToken))
			{
				// 科目を参加しているグループで検査する
				if(await connection.Connection.ExistsOwnSubjectsBySubjectNameInUserGroupAsync(this._signedInUser, subjectName, userGroup))
				{
					throw new ArgumentException(string.Format(this._resourceLoader.GetString("Code_AlreadyJoinToGroupFormat"), userGroup.GroupName, subjectName));
				}

				// 科目を作成グループを持ってないグループで検査する
				var ownSubjectInNotUserGroup = await connection.Connection.ListNotOwnSubjectsBySubjectNameInUserGroupAsync(this._signedInUser, subjectName, userGroup);
				if(ownSubjectInNotUserGroup.Count > 0)
				{
					// 新規グループに科目を参加する
					var list = await this.GetTeachersOfSubjectAsync(ownSubjectInNotUserGroup, cancellationToken);
					return Tuple.Create(list, true);
				}

				// 科目をグループ以外で検査する
				var ownSubjectInNotUserGroup2 = await connection.Connection.ListOwnSubjectsBySubjectNameInNotUserGroupAsync(this._signedInUser, subjectName, userGroup);
				if(ownSubjectInNotUserGroup2.Count > 0)
				{
					// 既存グループの科目を使用する
					var list = await UserContext.GetUserGroupsGroupBySubjectAsync(ownSubjectInNotUserGroup2, connection);
					return Tuple.Create(list, false);
				}

				// not found.
				return Tuple.Create(new List<KeyValuePair<LocalSubject, string>>(), false);
			}
		}

		public async Task<RemoteUserGroupEx> GuardGroupCreateAsync(string name, CancellationToken cancellationToken)
		{
			// 所属しているグループを取得する
			var exists = await this.ListUserGroupAsync(cancellationToken);
			// The name match is case-sensitive under the current culture and covers only groups
			// the user belongs to.
			if(exists.Exists(entry => string.Equals(entry.GroupName, name, StringComparison.CurrentCulture)))
			{
				throw new ArgumentException(this._resourceLoader.GetString("Code_AlreadyRegisteredGroupName"));
			}

			// グループを作成する
			return await this._remoteClientService.CreateUserGroupAsync(this._signedInUser, name, cancellationToken);
		}

		public async Task<string> GetUserGroupCodeAsync(long groupId, CancellationToken cancellationToken)
		{
			// グループコードを取得する
			return await this._remoteClientService.GetUserGroupCodeAsync(this._signedInUser, groupId, cancellationToken);
		}
	}
}
